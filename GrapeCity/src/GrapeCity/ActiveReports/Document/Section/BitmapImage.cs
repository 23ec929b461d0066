using System;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the BitmapImage render canvas item.
	/// This class is base for all render canvas items showing an image.
	/// </summary>
	public abstract class BitmapImage : ResourcedCanvasItem
	{
		#region construction and cleanup

		/// <summary>
		/// Initializes a new instance of the <see cref="BitmapImage"/> class.
		/// </summary>
		protected BitmapImage(IImageConverterService imageConverterService, CanvasType canvasType)
			: base(imageConverterService, canvasType)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BitmapImage"/> class.
		/// </summary>
		/// <param name="imageConverterService">Contains information about image.</param>
		/// <param name="canvasType">Canvas type.</param>
		/// <param name="left">Specifies left position of image.</param>
		/// <param name="top">Specifies top position of image.</param>
		/// <param name="width">Specifies width of image.</param>
		/// <param name="height">Specifies height of image.</param>
		protected BitmapImage(IImageConverterService imageConverterService, CanvasType canvasType, float left, float top, float width, float height)
			: base(imageConverterService, canvasType, left, top, width, height)
		{
		}
		#endregion // construction and cleanup

		#region Serialization
		/// <summary>
		/// Gets the type name string of the image.
		/// </summary>
		/// <returns>Type name string of the image.</returns>
		protected override string ImageTypeName()
		{
			return "System.Drawing.Bitmap";
		}
		
		/// <summary>
		/// Loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			ReadBounds(reader, fileVersion);
			if (fileVersion < 4) // load image directly
			{
				var image = GrapeCity.ActiveReports.Document.Drawing.Image.RdfRead(reader, false);
				Resource = ResourceMgr.Add(image);
			}
			else // read the key
			{
				Resource = ResourceMgr.ReadResourceKey(reader);
			}
			ReadTitleAndDescription(reader, fileVersion);
		}

		/// <summary>
		/// Saves data to the document using binary writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="fileVersion"></param>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			WriteBounds(writer, fileVersion);
			if (fileVersion < 4) // save image directly
			{
				var bytes = ResourceMgr.GetImageBytes(Resource);
				writer.WriteArray(bytes);
			}
			else // save key
			{
				ResourceMgr.WriteResourceKey(writer, Resource);
			}
			WriteTitleAndDescription(writer, fileVersion);
		}
		#endregion // serialization
	}
}
