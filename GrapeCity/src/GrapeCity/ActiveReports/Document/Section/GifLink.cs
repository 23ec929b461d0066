/*
 * Represents a GIF image with a link. The stream layout comes from LinkItem.Read and
 * LinkItem.Write. This class adds the GIFLink canvas type, plus the GIF format GUID and Bitmap
 * type name that GetImage attaches to pre-version-4 inline bytes.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for GifLink.
	/// </summary>
	public class GifLink : LinkItem
	{
		GifLink(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.GIFLink)
		{
		}

		internal GifLink(Core.Document.IImageConverterService imageConverterService, 
			ResourceKey resource, float left, float top, float width, float height, string strLink)
			: base(imageConverterService, CanvasType.GIFLink, left, top, width, height, strLink)
		{
			Resource = resource;
		}

		internal override ResourcedCanvasItem Clone(ResourceManager resourceMgr)
		{
			// Passing StrLink through LinkItem's constructor also sets the copy's Title to the
			// link, so a Title read from the stream is not carried over.
			return new GifLink(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), _left, _top, _width, _height, StrLink);
		}

		protected override Guid ImageFormatGuid()
		{
			return Drawing.Imaging.ImageFormat.Gif.Guid;
		}

		protected override string ImageTypeName()
		{
			return typeof(System.Drawing.Bitmap).ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static GifLink CreateRead(System.IO.BinaryReader reader, short fileVersion,
			Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
		{
			// Page must be set before Read, because LinkItem.Read reaches ResourceMgr.
			var gifLink = new GifLink(imageConverterService) { Page = pageObj };
			gifLink.Read(reader, fileVersion);
			return gifLink;
		}
	}
}
