/*
 * Represents a PNG bitmap on a page, using the PING canvas type. Read is inherited, and CreateRead
 * attaches the page before it runs. This class supplies the PNG format GUID and the Bitmap type
 * name, which GetImage stamps on decoded inline bytes.
 */
using System;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for PngImage.
	/// </summary>
	public class PngImage : BitmapImage
	{
		private PngImage(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.PING)
		{
		}

		internal PngImage(Core.Document.IImageConverterService imageConverterService, 
			ResourceKey resource, float left, float top, float width, float height)
			: base(imageConverterService, CanvasType.PING, left, top, width, height)
		{
			Resource = resource;
		}

		/// <summary>
		/// Splits rc into its X, Y, Width and Height and forwards them to the bounds constructor.
		/// </summary>
		private PngImage(Core.Document.IImageConverterService imageConverterService,
			ResourceKey resource, System.Drawing.RectangleF rc)
			: this(imageConverterService, resource, rc.X, rc.Y, rc.Width, rc.Height)
		{
		}

		internal override ResourcedCanvasItem Clone(ResourceManager resourceMgr)
		{
			// Needs Page on this item, because ResourceMgr resolves the source manager that clones
			// the resource into resourceMgr.
			return new PngImage(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), _left, _top, _width, _height);
		}

		protected override Guid ImageFormatGuid()
		{
			return Drawing.Imaging.ImageFormat.Png.Guid;
		}

		protected override string ImageTypeName()
		{
			return typeof(System.Drawing.Bitmap).ToString();
		}

		public static PngImage CreateRead(System.IO.BinaryReader reader, short fileVersion,
			Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
		{
			var pngImage = new PngImage(imageConverterService) { Page = pageObj };
			pngImage.Read(reader, fileVersion);
			return pngImage;
		}
	}
}
