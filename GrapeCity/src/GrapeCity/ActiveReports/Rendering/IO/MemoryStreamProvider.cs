using System;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rendering.IO
{
	/// <summary>
	/// An implementation of the <see cref="IStreamProvider"/> interface
	/// that provides capability to create output <see cref="MemoryStream"/>.
	/// </summary>
	public class MemoryStreamProvider : StreamProvider
	{
		private MemoryStreamInfo _primaryStream;
		private readonly List<MemoryStreamInfo> _secondaryStreams = new List<MemoryStreamInfo>();
		private int _streamCounter = 0;

		/// <summary>
		/// Gets the name of the stream base.
		/// </summary>
		/// <value>The name of the stream base.</value>
		protected virtual string StreamBaseName
		{
			get
			{
				return "Memory";
			}
		}

		/// <summary>
		/// Creates the primary stream with the provided <paramref name="suggestedFileExtension"/> extension.
		/// </summary>
		/// <param name="mimeType">Type of the MIME.</param>
		/// <param name="suggestedFileExtension">The suggested file extension.</param>
		/// <returns>The created primary stream.</returns>
		public override StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
		{
			_primaryStream = new MemoryStreamInfo(GetStreamUri(suggestedFileExtension), mimeType);
			return _primaryStream;
		}

		/// <summary>
		/// Creates the secondary stream with the provided <paramref name="relativeName"/> relative
		/// name and <paramref name="suggestedFileExtension"/> extension.
		/// </summary>
		/// <param name="relativeName">Relative name of the stream, e.g. relative
		/// file path, relative to the current working directory.</param>
		/// <param name="mimeType">Type of the MIME.</param>
		/// <param name="suggestedFileExtension">The suggested file extension.</param>
		/// <returns>The created secondary stream.</returns>
		public override StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension)
		{
			MemoryStreamInfo stream = new MemoryStreamInfo(GetStreamUri(suggestedFileExtension), mimeType);
			_secondaryStreams.Add(stream);
			return stream;
		}

		/// <summary>
		/// Gets the created primary <see cref="StreamInfo"/>.
		/// </summary>
		/// <returns>The created streams.</returns>
		public override StreamInfo GetPrimaryStream()
		{
			return _primaryStream;
		}

		/// <summary>
		/// Gets the created secondary <see cref="StreamInfo"/> objects,
		/// if available - otherwise an empty array.
		/// </summary>
		/// <returns>The created streams.</returns>
		public override StreamInfo[] GetSecondaryStreams()
		{
			var result = _secondaryStreams.ToArray();
			return result;
		}

		/// <summary>
		/// Gets the stream URI.
		/// </summary>
		/// <param name="extension">The extension.</param>
		/// <returns></returns>
		protected virtual Uri GetStreamUri(string extension)
		{
			var filename = GetHashCode() + "_" + (_streamCounter++).ToString();

			if(!extension.StartsWith("."))
			{
				extension = "." + extension;
			}

			extension = filename + extension;
			return new Uri(this.StreamBaseName + extension, UriKind.Relative);
		}

		private sealed class MemoryStreamInfo : StreamInfo
		{
			private CloseTrackingMemoryStream _stream;

			public MemoryStreamInfo(Uri reportUri, string mimeType)
				: base(reportUri, mimeType)
			{
			}

			public override Stream OpenStream()
			{
				if (_stream == null)
					_stream = new CloseTrackingMemoryStream();

				if (_stream.IsClosed)
				{
					byte[] buff = _stream.ToArray();
					_stream = new CloseTrackingMemoryStream(buff, 0, buff.Length, true /* writeable */, true /* visible */);
				}

				return _stream;
			}
		}

		private sealed class CloseTrackingMemoryStream : MemoryStream
		{
			private bool _isClosed;

			public CloseTrackingMemoryStream()
				: base()
			{
			}

			public CloseTrackingMemoryStream(byte[] buffer, int index, int count, bool writable, bool publiclyVisible)
				: base(buffer, index, count, writable, publiclyVisible)
			{
			}

			public override void Close()
			{
				base.Close();
				_isClosed = true;
			}

			public bool IsClosed
			{
				get
				{
					return _isClosed;
				}
			}
		}
	}
}
