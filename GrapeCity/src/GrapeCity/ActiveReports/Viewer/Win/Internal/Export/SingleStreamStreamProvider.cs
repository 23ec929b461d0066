/*
 * Stream provider for exports that write into one stream supplied by the caller.
 * CreatePrimaryStream records a StreamInfo whose OpenStream wraps that stream in a wrapper whose
 * Close only flushes. The renderer can therefore close what it opened while the caller's stream
 * stays open. Secondary streams are not supported: creating one returns null and the list of them
 * is always empty. The primary URI is relative and built from the provider's hash code and the
 * extension.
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

		public SingleStreamStreamProvider(Stream s)
		{
			_stream = s;
		}

		public override StreamInfo CreatePrimaryStream(string mimetype, string extension)
		{
			// Each call replaces the recorded primary stream; GetPrimaryStream returns the latest
			// one, or null before any call.
			return _primaryStream = new SingleStreamInfo(GetStreamUri(extension), mimetype, this);
		}

		public override StreamInfo CreateSecondaryStream(string relativePath, string mimetype, string extension)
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

		private Uri GetStreamUri(string extension)
		{
			// Example: hash code 1234 and extension "pdf" give the relative URI "1234_.pdf".
			var path = GetHashCode() + "_";
			if (!extension.StartsWith("."))
				extension = "." + extension;
			return new Uri(path + extension, UriKind.Relative);
		}

		private sealed class SingleStreamInfo : StreamInfo
		{
			public SingleStreamInfo(Uri uri, string mimeType, SingleStreamStreamProvider owner) : base(uri, mimeType)
			{
				Owner = owner;
			}

			private SingleStreamStreamProvider Owner
			{
				get;
				set;
			}

			public override Stream OpenStream()
			{
				// Each open returns a new wrapper over the same inner stream, so all wrappers
				// share one position.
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
				/// Stream.Dispose calls Close, so disposing the wrapper also only flushes and
				/// leaves the inner stream open.
				/// </summary>
				public override void Close()
				{
					// cannot be closed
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

				public override long Position { get => _stream.Position; set => _stream.Position = value; }
			}
		}
	}
}
