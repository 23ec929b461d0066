/*
 * Base for the image payloads parsed inside an EMF+ image object. It holds the image data type,
 * the declared size and the starting stream offset, and builds the same hex-offset debug text as
 * the record and object bases.
 */
using System;
using System.Globalization;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Image object
	/// </summary>
	internal abstract class ImageDataBase
	{
		#region private fields

		private EmfPlusImageDataType imageType;
		private int dataSize;
		private int position;

		#endregion private fields

		public abstract void Render(IGraphicsContext renderDevice);

		/// <summary>
		/// Subclasses pass reader.BaseStream.Position before reading their own bytes. Because
		/// ImageObject has already read its two header fields by then, Position marks where the
		/// image data itself begins.
		/// </summary>
		public ImageDataBase(EmfPlusImageDataType imageType, int dataSize, long position)
		{
			this.imageType = imageType;
			this.dataSize = dataSize;
			this.position = (int)position;
		}
		public EmfPlusImageDataType ImageType
		{
			get { return imageType; }
		}

		public int DataSize
		{
			get { return dataSize; }
		}

		public int Position
		{
			get { return position; }
		}
		public override string ToString()
		{
			return BuildDescription();
		}

		#region helpers

		/// <summary>
		/// Returns "Name (DataValue)" string.
		/// </summary>
		/// <returns>Prepared string.</returns>
		protected string BuildDescription()
		{
			// DataSize - 8 matches the count that BitmapImageData, GenericImageData and
			// UnknownImageData read, so DataSize 72 shows 64.
			return FormatDescription(Convert.ToString(DataSize - 8));
		}

		/// <summary>
		/// Returns "Name (value)" string.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>Prepared string.</returns>
		protected string FormatDescription(string value)
		{
			return string.Format(CultureInfo.InvariantCulture, "0x{1:x4}: {0} ({2})",
				ImageType, Position, value);
		}

		#endregion helpers
	}
}
