/*
 * Keeps rendered output in memory instead of on disk. Each stream request produces a
 * MemoryStreamInfo named by a relative URI from GetStreamUri, and the provider records one primary
 * and a list of secondaries. The private CallBackMemoryStream records when it has been closed, so
 * OpenStream can hand out a fresh stream over the same bytes and the data stays readable after a
 * writer closes it.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using System;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Rendering.IO
{
    /// <summary>
    /// The provider used to create memory streams
    /// </summary>
    public class MemoryStreamProvider : StreamProvider
    {
        private MemoryStreamInfo _primaryStream;
        /// <summary>
        /// The counter increases with every name generated, so names from one provider differ even
        /// when the extension repeats.
        /// </summary>
        private int _streamCounter;
        private readonly List<MemoryStreamInfo> _secondaryStreams = new List<MemoryStreamInfo>();

        /// <summary>
        /// Base constructor
        /// </summary>
        public MemoryStreamProvider()
        {
        }

        /// <summary>
        /// Specifies the default name for the memory stream
        /// </summary>
        protected virtual string StreamBaseName
        {
            get { return "Memory"; }
        }

        /// <summary>
        /// Creates a primary stream based a generated name
        /// </summary>
        public override StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
        {
            // Unlike the file provider, a second call replaces the earlier primary stream instead
            // of throwing.
            _primaryStream = new MemoryStreamInfo(GetStreamUri(suggestedFileExtension), mimeType);
            return _primaryStream;
        }

        /// <summary>
        /// Creates a secondary stream based on a relative uri
        /// </summary>
        public override StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension)
        {
            // The URI is built by GetStreamUri in the same way as the primary's, and every
            // secondary is kept in creation order.
            var memStreamInfo = new MemoryStreamInfo(GetStreamUri(suggestedFileExtension), mimeType);
            _secondaryStreams.Add(memStreamInfo);
            return memStreamInfo;
        }

        /// <summary>
        /// The primary stream
        /// </summary>
        public override StreamInfo GetPrimaryStream()
        {
            return _primaryStream;
        }

        /// <summary>
        /// The secondary streams
        /// </summary>
        public override StreamInfo[] GetSecondaryStreams()
        {
            return _secondaryStreams.ToArray();
        }

        /// <summary>
        /// The name generator
        /// </summary>
        protected virtual Uri GetStreamUri(string extension)
        {
            string filename;
            // For example, a hash code of 1234 with counter 0 and extension "png" yields the
            // relative URI "Memory1234_0.png". The counter is read and then incremented, so the
            // next name uses 1.
            string prefix = GetHashCode() + "_" + _streamCounter++;

            if (!extension.StartsWith("."))
            {
                extension = "." + extension;
            }

            filename = prefix + extension;
            return new Uri(StreamBaseName + filename, UriKind.Relative);
        }

        private sealed class MemoryStreamInfo : StreamInfo
        {
            private CallBackMemoryStream _stream;
            public MemoryStreamInfo(Uri uri, string mimeType)
                : base(uri, mimeType)
            {
            }

            public override Stream OpenStream()
            {
                // The stream is created on first open and the same instance is returned by later
                // opens while it remains open.
                if (_stream == null)
                {
                    _stream = new CallBackMemoryStream();
                }
                // ToArray still works after a MemoryStream is closed, so the written bytes are
                // copied into a new writable stream positioned at the start. This lets a consumer
                // read output that the renderer has already closed.
                if (_stream.IsClosed)
                {
                    var buffer = _stream.ToArray();
                    _stream = new CallBackMemoryStream(buffer, 0, buffer.Length, true, true);
                }

                return _stream;
            }
        }

        /// <summary>
        /// Overrides Close method
        /// </summary>
        private sealed class CallBackMemoryStream : MemoryStream
        {
            private bool _isClosed;

            public CallBackMemoryStream()
            {
            }

            public CallBackMemoryStream(byte[] buffer, int index, int count, bool writable, bool publiclyVisible) :
                base(buffer, index, count, writable, publiclyVisible)
            {
            }

            /// <summary>
            /// Stream.Dispose routes through Close, so a using block also sets the flag.
            /// </summary>
            public override void Close()
            {
                base.Close();
                _isClosed = true;
            }

            public bool IsClosed
            {
                get { return _isClosed; }
            }
        }


    }
}
