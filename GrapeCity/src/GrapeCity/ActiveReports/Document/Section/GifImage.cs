/*
 * Represents a GIF bitmap on a page. Read is inherited, and CreateRead sets Page before calling
 * it. This class supplies the GIF canvas type, the GIF format GUID and the Bitmap type name, which
 * GetImage attaches to any inline bytes it decodes.
 */
using System;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;
using GrapeCity.ActiveReports.Document.Drawing; // to see Drawing from Section namespace also

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for GifImage.
	/// </summary>
	public class GifImage : BitmapImage
	{
		private GifImage(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.GIF)
		{
		}

		internal GifImage(Core.Document.IImageConverterService imageConverterService, 
			ResourceKey resource, float left, float top, float width, float height)
			: base(imageConverterService, CanvasType.GIF, left, top, width, height)
		{
			Resource = resource;
		}

		/// <summary>
		/// Unpacks rc's X, Y, Width and Height into the bounds constructor.
		/// </summary>
		private GifImage(Core.Document.IImageConverterService imageConverterService, ResourceKey resource, System.Drawing.RectangleF rc)
			: this(imageConverterService, resource, rc.X, rc.Y, rc.Width, rc.Height)
		{
		}

		public static GifImage CreateRead(System.IO.BinaryReader reader, short fileVersion, 
			Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
		{
			var gifImage = new GifImage(imageConverterService) { Page = pageObj };
			gifImage.Read(reader, fileVersion);
			return gifImage;
		}

		/// <summary>
		/// Asks this page's manager to clone the resource into resourceMgr and builds the copy
		/// around the returned key, so Page must be set on the source.
		/// </summary>
		internal override ResourcedCanvasItem Clone(ResourceManager resourceMgr)
		{
			return new GifImage(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), _left, _top, _width, _height);
		}

		protected override Guid ImageFormatGuid()
		{
			return Drawing.Imaging.ImageFormat.Gif.Guid;
		}

		protected override string ImageTypeName()
		{
			return typeof(System.Drawing.Bitmap).ToString();
		}
	}
}
