using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// Provides information about an image.
	/// </summary>
	public class ImageInfo
	{
		private readonly Stream _stream;
		private readonly string _mimeType;

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="stream">The image data.</param>
		/// <param name="mimeType">The MIME type.</param>
		public ImageInfo(Stream stream, string mimeType)
		{
			_stream = stream;
			_mimeType = mimeType;
		}

		/// <summary>
		/// Creates a default <see cref="ImageInfo" /> instance.
		/// </summary>
		public ImageInfo()
		{
		}

		/// <summary>
		/// Gets the MIME type.
		/// </summary>
		public string MimeType => _mimeType;

		/// <summary>
		/// Gets the image data.
		/// </summary>
		public Stream Stream => _stream;

		/// <inheritdoc cref="Equals(object)"/>
		public bool Equals(ImageInfo other)
		{
			// Two instances are equal when their MIME types match and their streams hold the same
			// bytes.
			return string.Equals(_mimeType, other._mimeType) && CompareStreams(_stream, other._stream);
		}

		private static bool CompareStreams(Stream s1, Stream s2)
		{
			if (s1 == s2) return true;
			if (s1 == null && s2 != null)
				return false;
			if (s1 != null && s2 == null)
				return false;

			// Streams of different length can never hold the same bytes, so this check skips
			// reading either one.
			if (s1.Length != s2.Length)
				return false;

			// Each stream is read in full into a buffer of its length and then rewound, so a
			// comparison leaves both positioned at the start.
			var b1 = new byte[s1.Length];
			s1.Position = 0;
			ReadFully(s1, b1);
			s1.Position = 0;

			var b2 = new byte[s2.Length];
			s2.Position = 0;
			ReadFully(s2, b2);
			s2.Position = 0;

			return b1.SequenceEqual(b2);
		}

		private static void ReadFully(Stream s, byte[] buffer)
		{
			int offset = 0;
			int read;
			while (offset < buffer.Length && (read = s.Read(buffer, offset, buffer.Length - offset)) > 0)
				offset += read;
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			// Only the MIME type feeds the hash, because equal instances must share a MIME type,
			// so hashing never has to read the streams.
			return (_mimeType ?? string.Empty).GetHashCode();
		}

		/// <inheritdoc/>
		public override bool Equals(object other)
		{
			// Anything that is not an ImageInfo is never equal to this instance.
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;

			if (other is ImageInfo otherImageInfo)
			{
				return Equals(otherImageInfo);
			}

			return false;
		}
	}
}
