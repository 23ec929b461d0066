/*
 * Holds the raw bytes of an EMF+ bitmap image payload. ImageObject creates it after reading its
 * own two header fields; this class reads the rest and draws nothing.
 */
using GrapeCity.Documents.Metafile.Emf.EmfPlus;
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class BitmapImageData : ImageDataBase
	{
		#region private fields

		private readonly byte[] data;

		#endregion private fields

		public BitmapImageData(BinaryReader reader, EmfPlusImageDataType imageType, int dataSize)
			: base(imageType, dataSize, reader.BaseStream.Position)
		{
			if (imageType != EmfPlusImageDataType.ImageDataTypeBitmap)
				throw new ArgumentOutOfRangeException("imageType");

			// Reads dataSize - 8 bytes, so dataSize 100 stores 92 bytes. With dataSize 8 or less
			// nothing is read and Data stays null.
			if (dataSize > 8)
				data = reader.ReadBytes(dataSize - 8);
		}

		/// <summary>
		/// Bitmap Data
		/// </summary>
		public byte[] Data
		{
			get { return data; }
		}

		public override void Render(IGraphicsContext renderDevice)
		{
		}
	}
}
