using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Chart.Drawing
{
	/// <summary>
	/// Provides methods  to create, load, and save images.
	/// </summary>
	[Serializable]
	public sealed class Image : IDisposable, System.ICloneable
	{
		/// <summary>
		/// Image data.
		/// </summary>
		public byte[] Data
		{
			get;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Image" /> class.
		/// </summary>
		/// <param name="data">Image data.</param>
		/// <param name="format">Image format.</param>
		/// <param name="width">Image width.</param>
		/// <param name="height">Image height.</param>
		/// <param name="dpiX">Image horizontal resolution.</param>
		/// <param name="dpiY">Image vertical resolution.</param>
		private Image(byte[] data, ImageFormat format, int width, int height, float dpiX, float dpiY)
		{
			Data = data;
			RawFormat = format;
			Width = width;
			Height = height;
			HorizontalResolution = dpiX;
			VerticalResolution = dpiY;
		}

		/// <summary>
		/// Creates an <see cref="Image"/> from the specified data stream.
		/// </summary>
		/// <param name="stream">A System.IO.Stream that contains the image.</param>
		/// <returns>An <see cref="Image"/>.</returns>
		public static Image FromStream(System.IO.Stream stream)
		{
			// Takes everything from the current position to the end in a single Read call, so the
			// stream must report Length.
			var bytes = new byte[stream.Length - stream.Position];
			stream.Read(bytes, 0, bytes.Length);

			// Headers are parsed from a private copy of the bytes. An unrecognised format throws
			// NotSupportedException.
			var dimensions = ImageDimensionReader.GetDimensions(new System.IO.BinaryReader(new System.IO.MemoryStream(bytes)));
			return new Image(bytes, dimensions.RawFormat, dimensions.Width, dimensions.Height, dimensions.DpiX, dimensions.DpiY);
		}

		/// <summary>
		/// Saves this <see cref="Image"/> to the specified stream in the specified format.
		/// </summary>
		/// <param name="stream">The System.IO.Stream where the image will be saved.</param>
		/// <param name="format">An <see cref="ImageFormat"/> that represents the file format for this image.</param>
		/// <exception cref="NotSupportedException">If the format of this image differs from the specified output format and no image converter is registered.</exception>
		public void Save(System.IO.Stream stream, ImageFormat format)
		{
			// Formats are compared by GUID. When they match, the original bytes are written
			// unchanged; otherwise the registered converter must re-encode them.
			if (format.Guid.ToString() != RawFormat.Guid.ToString())
			{
				ImageConverterFactory.Convert(Data, stream, format);
			}
			else
			{
				stream.Write(Data, 0, Data.Length);
			}
		}

		public void Dispose()
		{
		}

		/// <inheritdoc cref="ICloneable.Clone"/>
		public object Clone()
		{
			// Every property is get-only, so the same instance serves as the clone.
			return this;
		}

		#region Properties

		/// <summary>
		/// Gets the file format of the image. 
		/// </summary>
		public ImageFormat RawFormat
		{
			get;
		}

		/// <summary>
		/// Gets the horizontal resolution for this image.
		/// </summary>
		public float HorizontalResolution
		{
			get;
		}

		/// <summary>
		/// Gets the vertical resolution for this image.
		/// </summary>
		public float VerticalResolution
		{
			get;
		}

		/// <summary>
		/// Gets the image width, in pixels.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Width
		{
			get;
		}

		/// <summary>
		/// Gets the image height, in pixels.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Height
		{
			get;
		}

		/// <summary>
		/// Gets the image size, measured in pixels.
		/// </summary>
		public Size Size => new Size(Width, Height);

		#endregion Properties
	}
}
