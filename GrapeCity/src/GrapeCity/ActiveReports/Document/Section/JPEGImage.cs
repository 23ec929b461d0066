/*
 * Represents a JPEG bitmap on a page. Read is inherited and runs after CreateRead has attached the
 * page. This class supplies the JPEG canvas type and format GUID. Unlike GifImage and PngImage, it
 * inherits ImageTypeName instead of overriding it.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for JPEGImage.
	/// </summary>
	public class JPEGImage : BitmapImage
	{
		private JPEGImage(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.JPEG)
		{
		}

		internal JPEGImage(Core.Document.IImageConverterService imageConverterService,
			ResourceKey resource, float left, float top, float width, float height)
			: base(imageConverterService, CanvasType.JPEG, left, top, width, height)
		{
			Resource = resource;
		}

		/// <summary>
		/// The resource is cloned into resourceMgr through this item's own page manager, and the
		/// bounds are copied as they are.
		/// </summary>
		internal override ResourcedCanvasItem Clone(ResourceManager resourceMgr)
		{
			return
				new JPEGImage(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), _left, _top, _width,
					_height);
		}

		protected override Guid ImageFormatGuid()
		{
			return Drawing.Imaging.ImageFormat.Jpeg.Guid;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static JPEGImage CreateRead(System.IO.BinaryReader reader, short fileVersion,
			Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
		{
			var jpegImage = new JPEGImage(imageConverterService) { Page = pageObj };
			jpegImage.Read(reader, fileVersion);
			return jpegImage;
		}

	}
}
