using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Core.Document.Support;
using DrawingDocument = System.Drawing;
using DrawingImaging = GrapeCity.ActiveReports.Document.Drawing.Imaging;
using System.Linq;

namespace GrapeCity.ActiveReports.Document.Drawing
{
	/// <summary>
	/// Encapsulates a Bitmap, Metafile, Image, or Icon.
	/// </summary>
	[Serializable]
	public sealed class Image
	{
		/// <summary>
		/// Null until UniqueIdentifier first computes it, then cached for the lifetime of the
		/// instance.
		/// </summary>
		private byte[] _uniqueIdentifier;

		/// <summary>
		/// Gets binary data of current image.
		/// </summary>
		public byte[] Data { get; }

		/// <summary>
		/// Gets the format of current image.
		/// </summary>
		public DrawingImaging.ImageFormat RawFormat { get; }

		/// <summary>
		/// Gets the horizontal resolution, in pixels per inch, of current image.
		/// </summary>
		public float HorizontalResolution { get; }

		/// <summary>
		/// Gets the vertical resolution, in pixels per inch, of current image.
		/// </summary>
		public float VerticalResolution { get; }

		/// <summary>
		/// Returns the Width of the Image in pixels. The return value is non-browsable and can not be set in the Properties window. Get Only.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Width { get; }

		/// <summary>
		/// Returns the Height of the Image in pixels. The return value is non-browsable and can not be set in the Properties window. Get Only.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Height { get; }

		/// <summary>
		/// Returns the height and width of the Image in pixels as a Size type. Get Only.
		/// </summary>
		public Size Size
		{
			get { return new Size(Width, Height); }
		}

		internal byte[] UniqueIdentifier
		{
			get
			{
				// Computing a hash which when combined with Image Format and Width/Height can be used to compare images (Equality)
				if (_uniqueIdentifier == null)
					_uniqueIdentifier = Md5Hasher.ComputeSimpleHash(this.Data);
				return _uniqueIdentifier;
			}
		}

		/// <summary>
		/// Values are stored as given with no checks, so the size and resolution are whatever the
		/// factory method supplied.
		/// </summary>
		private Image(byte[] data, DrawingImaging.ImageFormat format, int width, int height, float dpiX, float dpiY)
		{
			Data = data;
			RawFormat = format;
			Width = width;
			Height = height;
			HorizontalResolution = dpiX;
			VerticalResolution = dpiY;
		}

		public override bool Equals(object obj)
		{
			var other = (obj as Image);
			return other != null && EqualsImpl(other);
		}

		public override int GetHashCode()
		{
			// Hashes the byte contents element by element, not the array reference, so equal bytes
			// give equal hashes; null data hashes to 0.
			return Data != null ? ((IStructuralEquatable)Data).GetHashCode(EqualityComparer<byte>.Default) : 0;
		}

		public static Image FromFile(string filename)
		{
			var data = File.ReadAllBytes(filename);
			return FromBytes(data);
		}

		public static Image FromStream(Stream stream)
		{
			// Rewinds first so that a stream just written to, as in the conversion from
			// System.Drawing.Image, is read from its start.
			stream.Position = 0;
			var data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			return FromBytes(data);
		}

		/// <summary>
		/// Skips format detection: the given format, width, height and resolution are stored as
		/// they are, with 96 dpi by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Image FromStream(Stream stream, DrawingImaging.ImageFormat format, int width, int height, float dpiX = 96, float dpiY = 96)
		{
			stream.Position = 0;
			var data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			return new Image(data, format, width, height, dpiX, dpiY);
		}

		internal static Image FromBytes(byte[] data)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				// The format is detected from the header bytes; an unrecognized format throws
				// NotSupportedException.
				var imageFormatInfo = ImageHelper.GetImageFormatInfo(reader);
				if (imageFormatInfo == null)
					throw new NotSupportedException();

				// A format with no decoder gives a default size: zero width, height and
				// resolution.
				var imageSize = imageFormatInfo.Decoder?.Invoke(reader) ?? default;

				// EMF and WMF take their size and resolution from GDI+, not from the header
				// decoder.
				if (imageFormatInfo.ImageFormat == DrawingImaging.ImageFormat.Emf
					|| imageFormatInfo.ImageFormat == DrawingImaging.ImageFormat.Wmf)
				{
					using (var stream = new MemoryStream(data))
					using (var image = DrawingDocument.Image.FromStream(stream, false, false))
					{
						return new Image(data, imageFormatInfo.ImageFormat,
							image.Width, image.Height,
							image.HorizontalResolution, image.VerticalResolution);
					}
				}

				return new Image(data, imageFormatInfo.ImageFormat, imageSize.Width, imageSize.Height, imageSize.DpiX, imageSize.DpiY);
			}
		}

		internal static Image RdfRead(BinaryReader reader, bool checkTypeOfPersistance = false)
		{
			var data = checkTypeOfPersistance ? reader.ReadData() : reader.ReadArray();
			return FromBytes(data);
		}

		internal static Image RdfReadMetafile(BinaryReader reader, Guid imageFormatGuid)
		{
			var data = reader.ReadArray();
			// The metafile is not parsed: size is 0 x 0 at 96 dpi, whatever the data holds.
			return new Image(data, new DrawingImaging.ImageFormat(imageFormatGuid), 0, 0, 96, 96);
		}

		private bool EqualsImpl(Image other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// The same array instance short-circuits to equal without comparing any fields.
			if (Data != null)
			{
				if (other.Data != null && Data == other.Data)
				{
					return true;
				}
			}

			// compare image sizes
			if (RawFormat.Guid != other.RawFormat.Guid ||
				Width != other.Width || Height != other.Height ||
				VerticalResolution != other.VerticalResolution || HorizontalResolution != other.HorizontalResolution)
			{
				return false;
			}

			// The length check is cheap and runs before hashing; each side's hash is then cached.
			if (this.Data.Length != other.Data.Length)
				return false;
			return this.UniqueIdentifier.SequenceEqual(other.UniqueIdentifier);
		}

		public static implicit operator Image(System.Drawing.Image image)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// Re-encodes into memory; FromStream rewinds before reading.
				ImageFormatExtensions.SaveImageCompatible(image, ms);
				return FromStream(ms);
			}
		}

		public static implicit operator System.Drawing.Image(Image image)
		{
			// The stream stays open for the lifetime of the returned image, as GDI+ requires.
			MemoryStream ms = new MemoryStream(image.Data);
			// Each conversion decodes a new System.Drawing.Image that the caller owns.
			return System.Drawing.Image.FromStream(ms);
		}
	}
}
