/*
 * Adapts one caller-supplied stream to the StreamProvider interface used by rendering extensions,
 * so a renderer writes its single output straight into that stream. Only a primary stream is
 * supported: secondary requests get null, and the secondary list is always empty. Each OpenStream
 * call wraps the same underlying stream in a fresh wrapper whose Close only flushes. A renderer's
 * using or Close therefore leaves the stream open and still owned by the caller.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal sealed class SingleStreamStreamProvider : StreamProvider
    {
        private readonly Stream _stream;
        private StreamInfo _primaryStream;

        public SingleStreamStreamProvider(Stream stream)
        {
            _stream = stream;
        }

        public override StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
        {
            // Each call builds a new info and replaces the one that GetPrimaryStream returns;
            // every info opens the same underlying stream.
            return _primaryStream = new SingleStreamInfo(GetStreamUri(suggestedFileExtension), mimeType, this);
        }

        public override StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension)
        {
            // We are not supposed to create additional streams
            return null;
        }

        public override StreamInfo GetPrimaryStream()
        {
            return _primaryStream;
        }

        public override StreamInfo[] GetSecondaryStreams()
        {
            return new StreamInfo[0];
        }

        /// <summary>
        /// Builds a relative name from this provider's hash code and the extension, adding a
        /// leading dot if it is missing: hash 12345 with json gives 12345_.json.
        /// </summary>
        private Uri GetStreamUri(string @extension)
        {
            var randomPart = this.GetHashCode().ToString() + "_";
            if (!@extension.StartsWith("."))
                @extension = "." + @extension;
            return new Uri(randomPart + @extension, UriKind.Relative);
        }

        // This class prevents the underlying _stream from being closed by the export library
        private sealed class SingleStreamInfo : StreamInfo
        {
            public SingleStreamInfo(Uri uri, string mimeType, SingleStreamStreamProvider owner)
                : base(uri, mimeType)
            {
                Owner = owner;
            }

            private SingleStreamStreamProvider Owner { get; set; }

            public override Stream OpenStream()
            {
                return new NotClosingStream(Owner._stream);
            }

            private class NotClosingStream : Stream
            {
                private readonly Stream _stream;

                public NotClosingStream(Stream stream)
                {
                    _stream = stream;
                }

                /// <summary>
                /// Stream.Dispose calls Close, so disposing the wrapper also ends up here and only
                /// flushes. The wrapped stream stays open, at the position where the writer left
                /// it.
                /// </summary>
                public override void Close()
                {
                    _stream.Flush();
                }

                public override void Flush()
                {
                    _stream.Flush();
                }

                /// <summary>
                /// Seek and Position act on the shared stream, so wrappers opened from the same
                /// provider see each other's position.
                /// </summary>
                public override long Seek(long offset, SeekOrigin origin)
                {
                    return _stream.Seek(offset, origin);
                }

                public override void SetLength(long value)
                {
                    _stream.SetLength(value);
                }

                public override int Read(byte[] buffer, int offset, int count)
                {
                    return _stream.Read(buffer, offset, count);
                }

                public override void Write(byte[] buffer, int offset, int count)
                {
                    _stream.Write(buffer, offset, count);
                }

                public override bool CanRead => _stream.CanRead;

                public override bool CanSeek => _stream.CanSeek;

                public override bool CanWrite => _stream.CanWrite;

                public override long Length => _stream.Length;

                public override long Position
                {
                    get => _stream.Position;
                    set => _stream.Position = value;
                }
            }
        }
    }
}
