/*
 * Serves as the base for canvas items whose image lives in the page's resource manager, not in the
 * item itself. It holds the bounds, a ResourceKey, Title and Desc, plus helpers that subclasses
 * call from Read and Write in a fixed order: bounds, then image bytes or key, then title and
 * description. Every resource access goes through ResourceMgr, which needs Page to be set.
 * Subclasses supply the copy into another manager, along with the format GUID and type name that
 * GetImage stamps on decoded bytes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for ResourcedCanvasItem.
	/// </summary>
	public abstract class ResourcedCanvasItem : CanvasItem, IBordered
	{
		/// <summary>
		/// This is the only supported copy path; the parameterless Clone below throws.
		/// </summary>
		internal abstract ResourcedCanvasItem Clone(ResourceManager targetResourceMgr);
		protected abstract Guid ImageFormatGuid();
		protected abstract string ImageTypeName();

		/// <summary>
		/// Image Size
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Size { get; protected set; }
		/// <summary>
		/// Starts as ResourceKey.Empty and stays that way when EnhMeta or EnhMetaLink fail to load
		/// inline bytes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal ResourceKey Resource { get; set; } = ResourceKey.Empty;

		internal ResourceManager ResourceMgr
		{
			get
			{
				// The bounds constructors do not set Page, so callers must attach it before Write,
				// Clone, GetImageStream, ConvertImageData or InnerKey.
				if (Page == null)
					throw new InvalidOperationException("Resource is not attached to any page");
				return Page.Resources;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Title { get; set; } = string.Empty;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Desc { get; set; } = string.Empty;

		protected float _left;
		protected float _top;
		protected float _width;
		protected float _height;
		protected readonly Core.Document.IImageConverterService ImageConverterService;

		protected ResourcedCanvasItem(Core.Document.IImageConverterService imageConverterService, CanvasType canvasType) : base(canvasType)
		{
			ImageConverterService = imageConverterService;
		}

		protected ResourcedCanvasItem(Core.Document.IImageConverterService imageConverterService, CanvasType canvasType,
			float left, float top, float width, float height) : this(imageConverterService, canvasType)
		{
			_left = left;
			_top = top;
			_width = width;
			_height = height;
		}

		public MemoryStream GetImageStream() => ResourceMgr.GetImageStream(Resource);
		public ImageData ConvertImageData(GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat[] allowedFormats, bool fixRotation)
		{
			return ImageConverterService.Convert(ResourceMgr.GetImageStream(Resource), allowedFormats, fixRotation);
		}

		public int InnerKey => ResourceMgr.LocateInnerKey(Resource).Id;

		/// <summary>
		/// Gets the rectangle's position on the document page.
		/// </summary>
		public System.Drawing.RectangleF Bounds => new System.Drawing.RectangleF(_left, _top, _width, _height);

		public sealed override CanvasItem Clone()
		{
			throw new Exception("The method or operation is not available for resource canvas items.");
		}

		/// <summary>
		/// The override is for debug purpose
		/// </summary>
		public override string ToString()
		{
			// Uses invariant culture with four decimals, so a left of 1.5 prints as 1.5000
			// whatever the current culture.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"{0} Left: {1:0.0000} Top: {2:0.0000} Width: {3:0.0000} Height: {4:0.0000}",
				GetType().Name, _left, _top, _width, _height);
		}

		/// <summary>
		/// Reads _left, _top, _width, _height according to fileVersion
		/// </summary>
		protected void ReadBounds(BinaryReader reader, short fileVersion)
		{
			// bounds
			if (fileVersion < 3)
			{
				// Before version 3 each bound is an Int32 passed through the Globals twips
				// helpers, X for left and width and Y for top and height; later versions store raw
				// Singles.
				_left = Globals.TwipsToInchesX(reader.ReadInt32());
				_top = Globals.TwipsToInchesY(reader.ReadInt32());
				_width = Globals.TwipsToInchesX(reader.ReadInt32());
				_height = Globals.TwipsToInchesY(reader.ReadInt32());
			}
			else
			{
				_left = reader.ReadSingle();
				_top = reader.ReadSingle();
				_width = reader.ReadSingle();
				_height = reader.ReadSingle();
			}
		}

		/// <summary>
		/// Writes _left, _top, _width, _height according to fileVersion
		/// </summary>
		protected void WriteBounds(BinaryWriter writer, short fileVersion)
		{
			// bounds
			if (fileVersion < 3)
			{
				// Must keep the same order and helper pairing as ReadBounds, or reads of
				// old-version streams shift.
				writer.Write(Globals.InchesToTwipsX(_left));
				writer.Write(Globals.InchesToTwipsY(_top));
				writer.Write(Globals.InchesToTwipsX(_width));
				writer.Write(Globals.InchesToTwipsY(_height));
			}
			else
			{
				writer.Write(_left);
				writer.Write(_top);
				writer.Write(_width);
				writer.Write(_height);
			}
		}

		protected void ReadTitleAndDescription(BinaryReader reader, short fileVersion)
		{
			// Read Title and Description for file versions >= 6
			// 5.x - not supported
			if (fileVersion <= 5)
				return;

			Title = reader.ReadString();
			Desc = reader.ReadString();
		}

		protected void WriteTitleAndDescription(BinaryWriter writer, short fileVersion)
		{
			// Write Title and Description for file versions >= 6
			// 5.x - not supported
			if (fileVersion <= 5)
				return;

			writer.Write(Title);
			writer.Write(Desc);
		}

		/// <summary>
		/// Decodes the bytes with Image.FromBytes and wraps them with a fixed assembly name and the
		/// subclass's type name and format GUID; the readers call it only on the pre-version-4
		/// inline path.
		/// </summary>
		private protected GrapeCity.ActiveReports.Core.Document.ResourceStorage.ResourceManager.ImageResource GetImage(byte[] imageBytes)
			=> new Core.Document.ResourceStorage.ResourceManager.ImageResource(GrapeCity.ActiveReports.Document.Drawing.Image.FromBytes(imageBytes), "System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51", ImageTypeName(), ImageFormatGuid());
	}
}
