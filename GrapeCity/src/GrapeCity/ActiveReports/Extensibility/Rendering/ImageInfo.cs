using System;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
    /// <summary>
    /// Provides properties for getting information about the stream for the file and the mimetype of the stream.
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// Stream of data for file.
        /// </summary>
        private readonly Stream _stream;

        /// <summary>
        /// Mime type of stream
        /// </summary>
        private readonly string _mimeType;

        /// <summary>
        /// Initializes new instance of the ImageInfo class.
        /// </summary>
        /// <param name="stream">Stream of data for file.</param>
        /// <param name="mimeType">Mime type of stream.</param>
        public ImageInfo(Stream stream, string mimeType)
        {
            _stream = stream;
            _mimeType = mimeType;
        }

        /// <summary>
        /// Initializes new instance of the ImageInfo class.
        /// </summary>
        public ImageInfo()
        {
        }

        /// <summary>
        /// Gets a Mime type of stream.
        /// </summary>
        public string MimeType
        {
            get { return _mimeType; }
        }

        /// <summary>
        /// Gets a Stream of data for file.
        /// </summary>
        public Stream Stream
        {
            get { return _stream; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="ImageInfo">ImageInfo</see> is equal to the current <see cref="ImageInfo">ImageInfo</see>.
        /// </summary>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        /// <param name="other">
        ///  The <see cref="ImageInfo">ImageInfo</see> to compare with the current <see cref="ImageInfo">ImageInfo</see>.
        /// </param>
        public bool Equals(ImageInfo other)
        {
            // Two instances are equal only when the MIME types match exactly by ordinal comparison
            // and the stream contents are equal byte for byte.
            return other != null && string.Equals(_mimeType, other._mimeType) && CompareStreams(_stream, other._stream);
        }

        /// <summary>
        /// Rewinds both streams to 0, reads them in full and then rewinds them to 0 again. Both
        /// streams must therefore be seekable and readable, and a caller's earlier position is
        /// lost.
        /// </summary>
        private static bool CompareStreams(Stream a, Stream b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // When only one side is null, the streams are unequal. When both are null, the
            // ReferenceEquals check above has already returned true.
            if (a == null && b != null)
            {
                return false;
            }
            if (a != null && b == null)
            {
                return false;
            }
            // If the lengths differ, the method returns before any stream is read or moved.
            if (a.Length != b.Length)
            {
                return false;
            }
            a.Position = 0;
            var arrA = new byte[a.Length];
            // A single Read call is trusted to fill the buffer, and lengths above int.MaxValue
            // overflow this cast.
            a.Read(arrA, 0, (int)a.Length);
            a.Position = 0;
            b.Position = 0;
            var arrB = new byte[b.Length];
            b.Read(arrB, 0, (int)b.Length);
            b.Position = 0;
            return arrA.SequenceEqual(arrB);
        }

        /// <summary>
        /// Get hash code for this <see cref="ImageInfo">ImageInfo</see>.
        /// </summary>
        /// <returns>Hash code value.</returns>
        public override int GetHashCode()
        {
            // The hash uses only the MIME type, since stream content can change. Objects that are
            // equal share a MIME type, so they also share a hash.
            return (_mimeType ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="ImageInfo">ImageInfo</see> is equal to the current <see cref="ImageInfo">ImageInfo</see>.
        /// </summary>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        /// <param name="other">
        /// The <see cref="ImageInfo">ImageInfo</see> to compare with the current <see cref="ImageInfo">ImageInfo</see>.
        /// </param>
        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }
            // Type-tests before casting, so objects of other types compare unequal without
            // throwing.
            return ReferenceEquals(this, other) || other is ImageInfo && Equals((ImageInfo)other);
        }
    }
}
