/*
 * Represents a JPEG image with a link, using LinkItem's stream layout. This class supplies the
 * JPEGLink canvas type, the JPEG format GUID and the Bitmap type name used when pre-version-4
 * inline bytes are decoded.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for JPEGLink.
	/// </summary>
	public class JPEGLink : LinkItem
	{
		private JPEGLink(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.JPEGLink)
		{
		}

		internal JPEGLink(Core.Document.IImageConverterService imageConverterService, ResourceKey resource, float left, float top, float width, float height, string strLink)
			: base(imageConverterService, CanvasType.JPEGLink, left, top, width, height, strLink)
		{
			Resource = resource;
		}

		internal override ResourcedCanvasItem Clone(ResourceManager resourceMgr)
		{
			// Title on the copy is reset to StrLink by LinkItem's constructor, and the resource
			// key comes from cloning into resourceMgr.
			return new JPEGLink(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), _left, _top, _width, _height, StrLink);
		}

		protected override Guid ImageFormatGuid()
		{
			return Drawing.Imaging.ImageFormat.Jpeg.Guid;
		}

		protected override string ImageTypeName()
		{
			return typeof(System.Drawing.Bitmap).ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static JPEGLink CreateRead(System.IO.BinaryReader reader, short fileVersion,
			Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
		{
			// Page must be assigned first, because LinkItem.Read registers or resolves the image
			// through ResourceMgr.
			var jpegLink = new JPEGLink(imageConverterService) { Page = pageObj };
			jpegLink.Read(reader, fileVersion);
			return jpegLink;
		}
	}
}
