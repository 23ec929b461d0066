/*
 * Sends a renderer's primary output into one stream that the caller owns. Secondary streams are
 * not supported: creating one returns null and the list is always empty. The primary stream info
 * opens a wrapper whose Close only flushes, so a renderer that closes or disposes what it opened
 * leaves the caller's stream open.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class SingleStreamProvider : StreamProvider
	{
		private readonly Stream _stream;
		/// <summary>
		/// Null until CreatePrimaryStream runs; each later call replaces it.
		/// </summary>
		private StreamInfo _primaryStream;

		public SingleStreamProvider(Stream stream)
		{
			_stream = stream;
		}
		public override StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
		{
			return _primaryStream = new PrimaryStreamInfo(GetStreamUri(suggestedFileExtension), mimeType, this);
		}

		public override StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension)
		{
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
		/// The name is built from this provider's hash code, with a dot added when missing; e.g.
		/// hash 1234 and "pdf" give the relative URI "1234_.pdf".
		/// </summary>
		private Uri GetStreamUri(string extension)
		{
			var name = GetHashCode() + "_";
			if (!extension.StartsWith("."))
				extension = "." + extension;
			return new Uri(name + extension, UriKind.Relative);
		}

		private sealed class PrimaryStreamInfo : StreamInfo
		{
			public PrimaryStreamInfo(Uri uri, string mimeType, SingleStreamProvider owner) : base(uri, mimeType)
			{
				Owner = owner;
			}

			private SingleStreamProvider Owner { get; set; }

			/// <summary>
			/// Each call wraps the same underlying stream, so all openers share one position.
			/// </summary>
			public override Stream OpenStream()
			{
				return new ForwardingStream(Owner._stream);
			}

			internal class ForwardingStream : Stream
			{
				private readonly Stream _stream;

				public ForwardingStream(Stream stream)
				{
					_stream = stream;
				}

				/// <summary>
				/// Flushes without closing; Stream.Dispose goes through Close, so disposing the
				/// wrapper also leaves the underlying stream open.
				/// </summary>
				public override void Close()
				{
					_stream.Flush();
				}

				public override void Flush()
				{
					_stream.Flush();
				}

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
					get { return _stream.Position; }
					set { _stream.Position = value; }
				}
			}
		}
	}
}
