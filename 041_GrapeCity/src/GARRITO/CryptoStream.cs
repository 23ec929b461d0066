using System;
using System.IO;

namespace GARRITO
{
    /// <summary>
    /// Reads a stream through an <see cref="ICryptoTransform"/>, as <see cref="Crypto"/> does to
    /// decrypt license data. Only <see cref="CryptoStreamMode.Read"/> exists: the whole source is
    /// transformed on the first read, the last block through TransformFinalBlock.
    /// </summary>
    internal sealed class CryptoStream : Stream
    {
        private readonly Stream _source;
        private readonly ICryptoTransform _transform;
        private MemoryStream _output;

        public CryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (transform == null)
                throw new ArgumentNullException(nameof(transform));
            if (mode != CryptoStreamMode.Read)
                throw new NotSupportedException();
            _source = stream;
            _transform = transform;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_output == null)
                _output = new MemoryStream(TransformAll());
            return _output.Read(buffer, offset, count);
        }

        private byte[] TransformAll()
        {
            byte[] input;
            using (var all = new MemoryStream())
            {
                _source.CopyTo(all);
                input = all.ToArray();
            }
            int blockSize = Math.Max(1, _transform.InputBlockSize);
            // Every whole block but the last goes through TransformBlock; the rest is the final block.
            int head = input.Length / blockSize * blockSize;
            if (head == input.Length && head > 0)
                head -= blockSize;
            using (var result = new MemoryStream())
            {
                if (head > 0)
                {
                    byte[] block = new byte[head + blockSize];
                    int written = _transform.TransformBlock(input, 0, head, block, 0);
                    result.Write(block, 0, written);
                }
                byte[] last = _transform.TransformFinalBlock(input, head, input.Length - head);
                result.Write(last, 0, last.Length);
                return result.ToArray();
            }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _source.Dispose();
            base.Dispose(disposing);
        }
    }
}
