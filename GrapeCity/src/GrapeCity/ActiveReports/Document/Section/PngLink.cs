/*
 * Represents a PNG image with a link, using the PINGLink canvas type and LinkItem's stream layout.
 * This class supplies the PNG format GUID and Bitmap type name used for pre-version-4 inline image
 * data.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for PngLink.
	/// </summary>
	public class PngLink : LinkItem
	{
		private PngLink(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.PINGLink)
		{
		}

		internal PngLink(Core.Document.IImageConverterService imageConverterService, ResourceKey resource, float left,
			float top,
			float width, float height, string strLink)
			: base(imageConverterService, CanvasType.PINGLink, left, top, width, height, strLink)
		{
			Resource = resource;
		}

		internal override ResourcedCanvasItem Clone(ResourceManager resourceMgr)
		{
			// LinkItem's constructor sets the copy's Title to StrLink, and the resource key comes
			// from cloning into resourceMgr.
			return
				new PngLink(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), _left, _top, _width, _height,
					StrLink);
		}

		protected override Guid ImageFormatGuid()
		{
			return Drawing.Imaging.ImageFormat.Png.Guid;
		}

		protected override string ImageTypeName()
		{
			return typeof(System.Drawing.Bitmap).ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static PngLink CreateRead(System.IO.BinaryReader reader, short fileVersion,
			Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
		{
			// Page goes in before Read, because LinkItem.Read needs ResourceMgr.
			var pngLink = new PngLink(imageConverterService) { Page = pageObj };
			pngLink.Read(reader, fileVersion);
			return pngLink;
		}
	}
}
