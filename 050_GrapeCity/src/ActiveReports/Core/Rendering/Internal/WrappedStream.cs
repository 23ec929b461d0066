/*
 * Wraps another stream and forwards every read, write, seek, length and position call to it
 * unchanged. Disposing the wrapper only flushes the inner stream and leaves it open. This lets the
 * wrapper be handed to code that disposes its stream while the original owner keeps using the
 * inner stream and stays responsible for closing it.
 */
using System.IO;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class WrappedStream : Stream
    {
        private Stream innerStream;
        public WrappedStream(Stream internalStream)
        {
            this.innerStream = internalStream;
        }

        public override void Flush()
        {
            this.innerStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return this.innerStream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return this.innerStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            this.innerStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.innerStream.Write(buffer, offset, count);
        }

        public override bool CanRead { get { return this.innerStream.CanRead; } }

        public override bool CanSeek { get { return this.innerStream.CanSeek; } }

        public override bool CanWrite { get { return this.innerStream.CanWrite; } }

        public override long Length { get { return this.innerStream.Length; } }

        public override long Position
        {
            get { return this.innerStream.Position; }
            set { this.innerStream.Position = value; }
        }

        /// <summary>
        /// The base Dispose is not called and the inner stream is not disposed. After this runs,
        /// the inner stream is still open at its current position.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.innerStream.Flush();
        }
    }
}
