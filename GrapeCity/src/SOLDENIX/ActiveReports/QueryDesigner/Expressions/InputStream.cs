using System;
using System.IO;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// The bytes a client connection receives, read through a <see cref="ReadDelegate"/> (for a
    /// socket, SocketExtensions.Read). A read of 0 bytes is the end: the connection sent nothing
    /// more within its wait.
    /// </summary>
    internal sealed class InputStream : Stream
    {
        private readonly ReadDelegate _read;

        public InputStream(ReadDelegate read)
        {
            _read = read ?? throw new ArgumentNullException(nameof(read));
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return count == 0 ? 0 : _read(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
