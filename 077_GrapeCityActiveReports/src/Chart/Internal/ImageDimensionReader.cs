using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using Math = System.Math;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal static class ImageDimensionReader
	{
		/// <summary>
		/// Turns pixels per meter into dpi: 3780 / 39.37008 ≈ 96.
		/// </summary>
		const float InchesPerMeter = 39.37008f;
		const int TwipsPerInch = 1440;
		const int DefaultDpi = 96;

		/// <summary>
		/// Signatures are tested in list order after each byte is read, so a marker matches as soon
		/// as all of its bytes are in.
		/// </summary>
		private static readonly IList<ImageSignature> ImageFormatInfoStore = new List<ImageSignature>
		{
			new ImageSignature(new byte[] { (byte)'B', (byte)'M' }, ReadBmpDimensions),                  // BMP
			new ImageSignature(new byte[] { 71, 73, 70, 56, 55, 97 }, ReadGifDimensions),                // GIF87a
			new ImageSignature(new byte[] { 71, 73, 70, 56, 57, 97 }, ReadGifDimensions),                // GIF89a
			new ImageSignature(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, ReadPngDimensions), // PNG
			new ImageSignature(new byte[] { 0xFF, 0xD8 }, ReadJpegDimensions),                            // JPEG
		};

		private const int MaxHeaderLength = 8;

		private static ImageSignature FindSignature(BinaryReader reader)
		{
			var fileHeader = new byte[MaxHeaderLength];

			// Stops at the first match, leaving the reader just past the marker, where the decoder
			// starts. If nothing matches in 8 bytes, the result is null. A stream that ends
			// earlier throws EndOfStreamException.
			for (var i = 0; i < MaxHeaderLength; i++)
			{
				fileHeader[i] = reader.ReadByte();

				foreach (var info in ImageFormatInfoStore)
				{
					// i + 1 is the number of bytes read so far, so each marker is tested only once
					// it is complete.
					if (i + 1 == info.Marker.Length && fileHeader.HasPrefix(info.Marker))
					{
						return info;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets image dimensions.
		/// </summary>
		/// <param name="reader">An input stream wrapped in <see cref="BinaryReader"/>.</param>
		/// <returns>Image dimensions.</returns>
		/// <exception cref="NotSupportedException">If format of the image is not supported.</exception>
		public static ImageDimensions GetDimensions(BinaryReader reader)
		{
			var info = FindSignature(reader);

			if (info == null || info.Decoder == null)
			{
				throw new NotSupportedException();
			}

			return info.Decoder(reader);
		}

		private static ImageDimensions ReadBmpDimensions(BinaryReader reader)
		{
			// After the 2-byte marker, 16 more bytes are skipped to land on the width at file
			// offset 18.
			reader.ReadBytes(16);
			double width = reader.ReadInt32();
			double height = Math.Abs((double)reader.ReadInt32());

			// skip planes, bitsPerPixel, compression, imageSize
			reader.ReadBytes(12);

			// parse horzResolution and vertResolution properly
			var xPelsPerMeter = reader.ReadInt32();
			var yPelsPerMeter = reader.ReadInt32();
			// Zero means the resolution is unspecified, so 96 is used. Example: 2835 / 39.37008 =
			// 72 dpi.
			var dpiX = xPelsPerMeter != 0 ? Math.Round(xPelsPerMeter / InchesPerMeter, MidpointRounding.AwayFromZero) : DefaultDpi;
			var dpiY = yPelsPerMeter != 0 ? Math.Round(yPelsPerMeter / InchesPerMeter, MidpointRounding.AwayFromZero) : DefaultDpi;
			return new ImageDimensions(ImageFormat.Bmp, (int)width, (int)height, (float)dpiX, (float)dpiY);
		}

		private static ImageDimensions ReadGifDimensions(BinaryReader reader)
		{
			// Width and height follow the 6-byte signature as little-endian 16-bit values. GIF
			// carries no resolution, so 96 is used.
			var width = reader.ReadInt16();
			var height = reader.ReadInt16();
			return new ImageDimensions(ImageFormat.Gif, width, height, 96, 96);
		}

		private static ImageDimensions ReadPngDimensions(BinaryReader reader)
		{
			// byte order is big-endian
			var headerLength = reader.ReadInt32BigEndian();

			if (headerLength > reader.BaseStream.Length - reader.BaseStream.Position)
			{
				throw new InvalidDataException();
			}

			reader.ReadBytes(4); // skip IHDR chunk type
			var pixelWidth = reader.ReadInt32BigEndian();
			var pixelHeight = reader.ReadInt32BigEndian();
			// With length 13, this skips 13 - 8 = 5 remaining data bytes plus the 4-byte CRC, 9
			// bytes in all.
			reader.ReadBytes(headerLength - 4); // skip bit depth, color type, compression, filter and interlace methods and CRC

			// Walks the chunks until pHYs, IEND or fewer than 4 bytes remain; only the first pHYs
			// is used.
			while (reader.BaseStream.Length - reader.BaseStream.Position >= 4) // Chunk: (4) – Length, (4) – Type, (*) - Data, (4) - CRC
			{
				var length = reader.ReadInt32BigEndian();

				// Only a zero-length IEND ends the scan cleanly; any other non-positive length is
				// treated as corrupt data.
				if (length <= 0)
				{
					var endChunkType = reader.ReadInt32BigEndian();
					if (endChunkType == 1229278788)
					{ // IEND chunk: (4) – Length = 0, (4) – Type = "IEND", (0) - Data, (4) - CRC = 0xAE 0x42 0x60 0x82
						break;
					}

					throw new InvalidDataException();
				}
				// A length past the end of the data is rejected before anything is skipped.
				if (length > reader.BaseStream.Length - reader.BaseStream.Position)
				{
					throw new InvalidDataException();
				}
				var chunkType = reader.ReadInt32BigEndian();
				if (chunkType == 1883789683)
				{ // pHYs chunk
					var pixelsPerUnitX = reader.ReadInt32BigEndian();
					var pixelsPerUnitY = reader.ReadInt32BigEndian();
					var unitSpecifier = reader.ReadByte();
					float dpiX = DefaultDpi;
					float dpiY = DefaultDpi;
					switch (unitSpecifier)
					{
						// Unit 0 gives only an aspect ratio: the width is scaled by X/Y and dpi
						// stays 96. Example: 100 px at 2:1 becomes 200.
						case 0:
							var ratio = (float)pixelsPerUnitX / pixelsPerUnitY;
							pixelWidth = (int)(pixelWidth * ratio);
							break;
						// Unit 1 means pixels per meter, e.g. 3780 gives 96 dpi.
						case 1:
							dpiX = (float)Math.Round(pixelsPerUnitX / InchesPerMeter, MidpointRounding.AwayFromZero);
							dpiY = (float)Math.Round(pixelsPerUnitY / InchesPerMeter, MidpointRounding.AwayFromZero);
							break;
					}

					return new ImageDimensions(ImageFormat.Png, pixelWidth, pixelHeight, dpiX, dpiY);
				}

				// Skips the data and the 4-byte CRC; the length and type fields are already
				// consumed.
				reader.ReadBytes(length + 4); // data and checksum
			}

			// Without pHYs, the resolution defaults to 96 dpi.
			return new ImageDimensions(ImageFormat.Png, pixelWidth, pixelHeight, 96, 96);
		}

		private static ImageDimensions ReadJpegDimensions(BinaryReader reader)
		{
			var width = 0;
			var height = 0;
			var density = 0;
			float dpiX = 96;
			float dpiY = 96;
			bool hasDensity = false;
			bool hasDimensions = false;
			JpegExifOrientation? orientation = null;

			// The 'length' field of a segment includes itself length and all the data, but not the 'marker' and 'length fields.
			// Data is big-endian.
			while (reader.ReadByte() == 255)
			{
				var marker = reader.ReadByte();
				var length = reader.ReadUInt16BigEndian();

				// Only the first long-enough JFIF segment supplies density. Its unit byte is 0 for
				// none, 1 for dots per inch, 2 for dots per cm.
				if (!hasDensity && marker == 0xE0 && length >= 14)
				{ // JFIF marker ('app0' segment)
					reader.ReadBytes(5);
					reader.ReadByte(); // major version
					reader.ReadByte(); // minor version
					density = reader.ReadByte();
					dpiX = reader.ReadUInt16BigEndian();
					dpiY = reader.ReadUInt16BigEndian();
					// 14 = 2 length + 5 identifier + 2 version + 1 unit + 4 density bytes; the
					// remainder is thumbnail data.
					reader.ReadBytes(length - 14);
					// A zero density leaves hasDensity false, so a later EXIF segment can still
					// supply it.
					hasDensity = dpiX > 0 && dpiY > 0;
					continue;
				}

				if (marker == 0xE1 && length >= 8)
				{ // EXIF marker ('app1' segment)
					var lengthOfExifData = 0;
					// Skips the 6-byte EXIF header; TIFF offsets are counted from the byte after
					// it.
					reader.ReadBytes(6);
					var info = ReadJpegExifHeader(reader, ref lengthOfExifData);
					if (info != null)
					{
						if (!hasDensity)
						{ // 'app0' segment is absent or has no density info
							if (info.XDensity.HasValue)
								dpiX = info.XDensity.Value;
							if (info.YDensity.HasValue)
								dpiY = info.YDensity.Value;
							if (info.Units.HasValue)
								density = info.Units.Value;
							hasDensity = true;
						}

						if (info.Orientation.HasValue)
						{
							orientation = (JpegExifOrientation)info.Orientation.Value;
						}
					}

					// 8 covers the 2 length bytes and the 6-byte header. Whatever the EXIF reader
					// consumed is also subtracted, so the reader lands on the next marker.
					reader.ReadBytes(length - 8 - lengthOfExifData);
					continue;
				}

				// Frame markers C0–CF, except C4, C8 and CC, which are not frame headers.
				if (!hasDimensions && (marker == 0xC0 || marker == 0xC1 || marker == 0xC2 || marker == 0xC3 ||
											marker == 0xC5 || marker == 0xC6 || marker == 0xC7 ||
											marker == 0xC9 || marker == 0xCA || marker == 0xCB ||
											marker == 0xCD || marker == 0xCE || marker == 0xCF)
					&& length >= 7)
				{
					// SOF marker (it has image dimension definitely) ('sofN' segment), N = 0 - 15  && N != 4, 8, 12
					reader.ReadByte(); // precision
					// SOF stores height before width.
					height = reader.ReadUInt16BigEndian();
					width = reader.ReadUInt16BigEndian();
					// 7 = 2 length + 1 precision + 2 height + 2 width bytes.
					reader.ReadBytes(length - 7);
					hasDimensions = true;
					continue;
				}

				// Stops once both values are known; the current segment's data is left unread.
				if (hasDimensions && hasDensity)
				{
					break;
				}

				// The length includes its own 2 bytes.
				reader.ReadBytes(length - 2);
			}

			if (!hasDimensions)
			{
				// With no frame header found, the size is zero and the resolution 96.
				return new ImageDimensions(ImageFormat.Jpeg, 0, 0, 96, 96);
			}

			// Unit 0 carries only an aspect ratio, so 96 is used. Unit 1 is already dpi. Unit 2 is
			// per cm: 38 becomes about 96.5. Any other unit throws.
			switch (density)
			{
				case 0:
					dpiX = DefaultDpi;
					dpiY = DefaultDpi;
					break;
				case 1:
					break;
				case 2:
					dpiX = ConvertCentimetersToInches(dpiX);
					dpiY = ConvertCentimetersToInches(dpiY);
					break;
				default:
					throw new ArgumentException();
			}

			if (orientation.HasValue)
			{
				switch (orientation.Value)
				{
					// These orientations turn the picture a quarter turn, so width and height
					// swap.
					case JpegExifOrientation.Rotated90:
					case JpegExifOrientation.Rotated90Mirrored:
					case JpegExifOrientation.Rotated270:
					case JpegExifOrientation.Rotated270Mirrored:
					{ // Orientations 5 - 8 means that the image should be rotated cw or ccw.
						// So we have to switch width and height of the original image
						var temp = width;
						width = height;
						height = temp;
					}
						break;
				}
			}

			// A zero density falls back to 96.
			return new ImageDimensions(ImageFormat.Jpeg, width, height, dpiX == 0 ? DefaultDpi : dpiX, dpiY == 0 ? DefaultDpi : dpiY);
		}

		private static ExifTagSet ReadJpegExifHeader(BinaryReader r, ref int length)
		{
			// https://partners.adobe.com/public/developer/en/photoshop/sdk/TIFF6.pdf

			const int tagResolutionUnit = 0x0128; // See http://www.awaresystems.be/imaging/tiff/tifftags/resolutionunit.html
			const int tagOrientation = 0x0112; // See http://www.awaresystems.be/imaging/tiff/tifftags/orientation.html
			const int tagXRes = 0x011a; // See http://www.awaresystems.be/imaging/tiff/tifftags/xresolution.html
			const int tagYRes = 0x011b; // See http://www.awaresystems.be/imaging/tiff/tifftags/yresolution.html

			// "MM" selects big-endian; anything else is read as little-endian. length counts the
			// bytes consumed since the TIFF header, so offsets turn into skips.
			var isBigEndian = r.ReadInt16BigEndian() == 0x4D4D;
			length += 2;
			var magic = r.ReadInt16(isBigEndian, ref length);
			if (magic != 42)
			{
				return null;
			}

			var offset = r.ReadInt32(isBigEndian, ref length);
			if (offset > r.BaseStream.Length)
			{
				return null;
			}

			// Skips from the current position to the first IFD; the offset is measured from the
			// TIFF header.
			r.ReadBytes(offset - length, ref length);

			var count = r.ReadInt16(isBigEndian, ref length);
			int? xDensity = null;
			int? yDensity = null;
			int? resolutionUnit = null;
			int? orientation = null;
			// Each entry is 12 bytes (tag 2, type 2, count 4, value or offset 4), and every branch
			// consumes exactly 12.
			for (var i = 0; i < count; ++i)
			{
				if (xDensity.HasValue && yDensity.HasValue && resolutionUnit.HasValue && orientation.HasValue)
				{
					break;
				}

				var tag = r.ReadInt16(isBigEndian, ref length);
				switch (tag)
				{
					case tagXRes:
						r.ReadInt16(isBigEndian, ref length); //skip field type
						r.ReadInt32(isBigEndian, ref length); //skip count field
						// For resolutions, this field is an offset to a rational value, not the
						// value itself.
						xDensity = r.ReadInt32(isBigEndian, ref length);
						break;
					case tagYRes:
						r.ReadInt16(isBigEndian, ref length); //skip field type
						r.ReadInt32(isBigEndian, ref length); //skip count field
						yDensity = r.ReadInt32(isBigEndian, ref length);
						break;
					case tagResolutionUnit:
						r.ReadInt16(isBigEndian, ref length); //skip field type
						r.ReadInt32(isBigEndian, ref length); //skip count field
						resolutionUnit = r.ReadInt16(isBigEndian, ref length);
						// A SHORT value sits in the first 2 bytes of the 4-byte slot.
						r.ReadBytes(2, ref length); // skip padding
						break;
					case tagOrientation:
						r.ReadInt16(isBigEndian, ref length); //skip field type
						r.ReadInt32(isBigEndian, ref length); //skip count field
						orientation = r.ReadInt16(isBigEndian, ref length);
						r.ReadBytes(2, ref length); // skip padding
						break;
					default:
						r.ReadBytes(10, ref length); // skip the rest of the field
						break;
				}
			}

			// if resolution unit isn't specified explicitly, inches should be used
			var result = new ExifTagSet
			{
				Orientation = orientation
			};

			// TIFF's default resolution unit is 2, inches.
			if (xDensity.HasValue && yDensity.HasValue && !resolutionUnit.HasValue)
			{
				resolutionUnit = 2;
			}

			if (!xDensity.HasValue || !yDensity.HasValue || !resolutionUnit.HasValue)
			{
				return result;
			}

			// Maps TIFF units to JFIF codes: 2 (inch) becomes 1, 3 (cm) becomes 2, and 1 (none)
			// becomes 0, which falls back to 96.
			result.Units = resolutionUnit - 1;

			// The reader only moves forward, so the rational at the lower offset is read first and
			// then assigned to its axis.
			var useXResolutionFirst = xDensity < yDensity;
			var firstValue = r.ReadResolution(xDensity.Value, ref length, isBigEndian);
			var secondValue = r.ReadResolution(yDensity.Value, ref length, isBigEndian);
			result.XDensity = useXResolutionFirst ? firstValue : secondValue;
			result.YDensity = useXResolutionFirst ? secondValue : firstValue;
			return result;
		}

		private static int ReadResolution(this BinaryReader r, int offset, ref int length, bool isBigEndian)
		{
			// l is the distance from the current position. A negative distance or an offset past
			// the end yields 96.
			var l = offset - length;
			if (offset > r.BaseStream.Length || l < 0)
			{
				// handle magically broken image
				return DefaultDpi;
			}

			r.ReadBytes(l, ref length);
			// Integer numerator / denominator, e.g. 300/1 = 300. A zero denominator throws
			// DivideByZeroException.
			return r.ReadInt32(isBigEndian, ref length) / r.ReadInt32(isBigEndian, ref length);
		}

		private static bool HasPrefix(this byte[] data, byte[] t)
		{
			for (var i = 0; i < t.Length; i++)
			{
				if (data[i] != (byte)t[i])
				{
					return false;
				}
			}

			return true;
		}

		private static short ReadInt16(this BinaryReader r, bool isBigEndian)
		{
			if (!isBigEndian)
			{
				return BitConverter.ToInt16(r.ReadBytes(2), 0);
			}

			return r.ReadInt16BigEndian();
		}

		/// <summary>
		/// These overloads add the bytes they consume to length, keeping the offset arithmetic
		/// aligned.
		/// </summary>
		private static short ReadInt16(this BinaryReader r, bool isBigEndian, ref int length)
		{
			length += 2;
			return r.ReadInt16(isBigEndian);
		}

		private static int ReadInt32(this BinaryReader r, bool isBigEndian)
		{
			if (!isBigEndian)
			{
				return BitConverter.ToInt32(r.ReadBytes(4), 0);
			}

			return r.ReadInt32BigEndian();
		}

		private static int ReadInt32(this BinaryReader r, bool isBigEndian, ref int length)
		{
			length += 4;
			return r.ReadInt32(isBigEndian);
		}

		private static byte[] ReadBytes(this BinaryReader r, int count, ref int length)
		{
			length += count;
			return r.ReadBytes(count);
		}

		/// <summary>
		/// Reverses the bytes so that BitConverter on a little-endian host yields the big-endian
		/// value.
		/// </summary>
		private static short ReadInt16BigEndian(this BinaryReader r)
		{
			var buf = new byte[2];
			for (var i = 0; i < 2; ++i)
			{
				buf[1 - i] = r.ReadByte();
			}

			return BitConverter.ToInt16(buf, 0);
		}

		private static ushort ReadUInt16BigEndian(this BinaryReader r)
		{
			var buf = new byte[2];
			for (var i = 0; i < 2; ++i)
			{
				buf[1 - i] = r.ReadByte();
			}

			return BitConverter.ToUInt16(buf, 0);
		}

		private static int ReadInt32BigEndian(this BinaryReader r)
		{
			var buf = new byte[4];
			for (var i = 0; i < 4; ++i)
			{
				buf[3 - i] = r.ReadByte();
			}

			return BitConverter.ToInt32(buf, 0);
		}

		#region Nested type: ImageDimensions

		/// <summary>
		/// Describes the size, resolution and format of an image.
		/// </summary>
		internal struct ImageDimensions
		{
			private readonly int _width;
			private readonly int _height;
			private readonly float _dpiX;
			private readonly float _dpiY;
			private readonly ImageFormat _rawFormat;

			/// <summary>
			/// Gets the width of the image.
			/// </summary>
			public readonly int Width => _width;

			/// <summary>
			/// Gets the height of the image.
			/// </summary>
			public readonly int Height => _height;

			/// <summary>
			/// Gets the horizontal pixel density of the image.
			/// </summary>
			public readonly float DpiX => _dpiX;

			/// <summary>
			/// Gets the vertical pixel density of the image.
			/// </summary>
			public readonly float DpiY => _dpiY;

			/// <summary>
			/// Gets image format.
			/// </summary>
			public readonly ImageFormat RawFormat => _rawFormat;

			/// <summary>
			/// Initializes a new instance of the <see cref="ImageDimensions"/> struct.
			/// </summary>
			/// <param name="rawFormat">An image format.</param>
			/// <param name="width">Image width.</param>
			/// <param name="height">Image height.</param>
			/// <param name="dpiX">Image horizontal resolution.</param>
			/// <param name="dpiY">Image vertical resolution.</param>
			public ImageDimensions(ImageFormat rawFormat, int width, int height, float dpiX, float dpiY)
			{
				_rawFormat = rawFormat;
				_width = width;
				_height = height;
				_dpiX = dpiX;
				_dpiY = dpiY;
			}
		}

		#endregion Nested type: ImageDimensions

		#region Nested type: ImageSignature

		private class ImageSignature
		{
			private byte[] _marker;
			private Func<BinaryReader, ImageDimensions> _decoder;

			/// <summary>
			/// Gets the value of the first bytes in the image file.
			/// </summary>
			public byte[] Marker
			{
				get => _marker;
				private set => _marker = value;
			}

			/// <summary>
			/// Gets the method to get image dimensions from the file of this type.
			/// </summary>
			public Func<BinaryReader, ImageDimensions> Decoder
			{
				get => _decoder;
				private set => _decoder = value;
			}

			/// <summary>Initializes a new instance of the <see cref="ImageSignature"/> class.</summary>
			/// <param name="marker">Encoded data at the start of the image file.</param>
			/// <param name="decoder">The method to get image dimensions.</param>
			public ImageSignature(byte[] marker, Func<BinaryReader, ImageDimensions> decoder)
			{
				Marker = marker;
				Decoder = decoder;
			}
		}

		#endregion

		#region Nested type: ExifTagSet

		private class ExifTagSet
		{
			public int? XDensity;
			public int? YDensity;
			public int? Units;
			public int? Orientation;
		}

		#endregion Nested type: ExifTagSet

		#region Nested type: JpegExifOrientation

		internal enum JpegExifOrientation
		{
			Normal = 1,
			Mirrored = 2,
			Rotated180 = 3,
			Rotated180Mirrored = 4,
			Rotated90 = 5,
			Rotated90Mirrored = 6,
			Rotated270 = 7,
			Rotated270Mirrored = 8
		}

		#endregion Nested type: JpegExifOrientation

		/// <summary>
		/// Dots per cm to dots per inch: 38 / 0.3937 ≈ 96.5.
		/// </summary>
		internal static float ConvertCentimetersToInches(float value) => value / 0.39370078f;
	}
}
