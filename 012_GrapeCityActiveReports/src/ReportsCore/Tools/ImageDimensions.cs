/*
 * Reads image width and height from the header bytes of BMP, PNG, GIF or JPEG streams without
 * decoding any pixels. TryGetSize chooses a reader from the first two bytes, always reads from
 * position 0, and restores the caller's position afterwards. ExceedsLimit uses TryGetSize to
 * compare the size against MaxDimension. A reader returns false on a short read, and TryGetSize
 * returns false for an unknown format; in both cases both sizes stay 0.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	/// <summary>
	/// Provides access to image size reading without decoding pixels.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ImageDimensions
	{
		/// <summary>
		/// Maximum allowed value for width or height before the image is skipped.
		/// </summary>
		public const int MaxDimension = 65535;

		/// <summary>
		/// Reads the image size from common raster formats (BMP, PNG, GIF, JPEG) and restores the stream position.
		/// </summary>
		public static bool TryGetSize(Stream stream, out int width, out int height)
		{
			width = height = 0;
			if (stream == null || !stream.CanSeek)
			{
				return false;
			}
			var originalPosition = stream.Position;
			try
			{
				stream.Position = 0;
				byte[] magic = new byte[2];
				if (stream.Read(magic, 0, 2) != 2)
				{
					return false;
				}

				stream.Position = 0;
				if (magic[0] == 'B' && magic[1] == 'M')
				{
					return TryReadBmp(stream, out width, out height);
				}
				if (magic[0] == 0x89 && magic[1] == 'P')
				{
					return TryReadPng(stream, out width, out height);
				}
				if (magic[0] == 'G' && magic[1] == 'I')
				{
					return TryReadGif(stream, out width, out height);
				}
				if (magic[0] == 0xFF && magic[1] == 0xD8)
				{
					return TryReadJpeg(stream, out width, out height);
				}
				return false;
			}
			finally
			{
				stream.Position = originalPosition;
			}
		}

		/// <summary>
		/// Indicates whether the image width or height exceeds <see cref="MaxDimension"/>.
		/// </summary>
		public static bool ExceedsLimit(Stream stream, out int width, out int height)
		{
			// A stream that cannot be read or is not recognised reports false, so it is not
			// treated as oversized.
			return TryGetSize(stream, out width, out height) &&
				(width > MaxDimension || height > MaxDimension);
		}

		private static bool TryReadBmp(Stream stream, out int width, out int height)
		{
			width = height = 0;
			byte[] header = new byte[26];
			if (stream.Read(header, 0, header.Length) != header.Length)
			{
				return false;
			}

			int dibHeaderSize = ReadInt32Le(header, 14);
			// A 12-byte DIB header is the core header with 16-bit sizes, while other headers hold
			// 32-bit values. The height is made positive because a negative height marks a
			// top-down bitmap.
			if (dibHeaderSize == 12)
			{
				width = ReadUInt16Le(header, 18);
				height = ReadUInt16Le(header, 20);
			}
			else
			{
				width = ReadInt32Le(header, 18);
				height = Math.Abs(ReadInt32Le(header, 22));
			}
			return true;
		}

		private static bool TryReadPng(Stream stream, out int width, out int height)
		{
			width = height = 0;
			byte[] ihdr = new byte[24];
			if (stream.Read(ihdr, 0, ihdr.Length) != ihdr.Length)
			{
				return false;
			}

			// Width and height sit in the IHDR chunk, right after the 8-byte signature and the
			// chunk's length and type fields.
			width = ReadInt32Be(ihdr, 16);
			height = ReadInt32Be(ihdr, 20);
			return true;
		}

		private static bool TryReadGif(Stream stream, out int width, out int height)
		{
			width = height = 0;
			byte[] header = new byte[10];
			if (stream.Read(header, 0, header.Length) != header.Length)
			{
				return false;
			}

			// The logical screen size follows the 6-byte signature as little-endian 16-bit values.
			width = ReadUInt16Le(header, 6);
			height = ReadUInt16Le(header, 8);
			return true;
		}

		private static bool TryReadJpeg(Stream stream, out int width, out int height)
		{
			width = height = 0;
			stream.Position = 2;
			byte[] segmentHeader = new byte[4];
			// Walks the segments that follow the start marker, reading one marker per pass. For a
			// segment with a length, the loop either reads a start-of-frame header or skips the
			// rest of the segment.
			while (stream.Position + 4 <= stream.Length)
			{
				if (stream.Read(segmentHeader, 0, 2) != 2 || segmentHeader[0] != 0xFF)
				{
					return false;
				}
				byte marker = segmentHeader[1];
				// Start, end and restart markers have no length field, so the loop moves straight
				// on to the next marker.
				if (marker == 0xD8 || marker == 0xD9 || (marker >= 0xD0 && marker <= 0xD7))
				{
					continue;
				}
				if (stream.Read(segmentHeader, 2, 2) != 2)
				{
					return false;
				}
				int length = (segmentHeader[2] << 8) | segmentHeader[3];
				if (length < 2)
				{
					return false;
				}
				// Start-of-frame markers, except the three codes in this range that are not
				// frames, hold precision, then height, then width, with height and width stored
				// big-endian.
				if ((marker >= 0xC0 && marker <= 0xCF) &&
					marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					byte[] frame = new byte[5];
					if (stream.Read(frame, 0, 5) != 5)
					{
						return false;
					}
					height = (frame[1] << 8) | frame[2];
					width = (frame[3] << 8) | frame[4];
					return true;
				}
				// The length includes its own two bytes, which have already been read, so only
				// length - 2 bytes remain to skip.
				stream.Position += length - 2;
			}
			return false;
		}

		private static int ReadInt32Le(byte[] b, int i) =>
			b[i] | (b[i + 1] << 8) | (b[i + 2] << 16) | (b[i + 3] << 24);
		private static int ReadUInt16Le(byte[] b, int i) => b[i] | (b[i + 1] << 8);
		private static int ReadInt32Be(byte[] b, int i) =>
			(b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
	}
}
