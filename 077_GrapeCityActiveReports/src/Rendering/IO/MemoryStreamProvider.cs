using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
#pragma warning disable 618

namespace GrapeCity.ActiveReports.Rendering.IO
{
	/// <summary>
	/// Provides memory stream managment.
	/// </summary>
	public class MemoryStreamProvider : StreamProvider
	{
		private int _streamCounter;
		private MemoryStreamInfo _primaryStream;
		private readonly List<MemoryStreamInfo> _secondaryStreams = new List<MemoryStreamInfo>();

		protected virtual string StreamBaseName => "Memory";

		/// <summary>
		/// Creates the primary output stream.
		/// </summary>
		/// <param name="mimeType">The MIME type.</param>
		/// <param name="suggestedFileExtension">The suggested file extension.</param>
		public override StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
		{
			_primaryStream = new MemoryStreamInfo(GetStreamUri(suggestedFileExtension), mimeType);
			return _primaryStream;
		}
		
		/// <summary>
		/// Creates the secondary output stream.
		/// </summary>
		/// <param name="relativeName">The relative name.</param>
		/// <param name="mimeType">The MIME type.</param>
		/// <param name="suggestedFileExtension">The suggested file extension.</param>
		public override StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension)
		{
			var secondaryStream = new MemoryStreamInfo(GetStreamUri(suggestedFileExtension), mimeType);
			_secondaryStreams.Add(secondaryStream);
			return secondaryStream;
		} 
		
		/// <summary>
		/// Gets the primary output stream.
		/// </summary>
		/// <returns></returns>
		public override StreamInfo GetPrimaryStream() => _primaryStream;

		/// <summary>
		/// Gets the secondary streams.
		/// </summary>
		/// <returns></returns>
		public override StreamInfo[] GetSecondaryStreams()
		{
			var result = _secondaryStreams.ToArray();
			return result;
		}
		
		/// <summary>
		/// Gets the stream URI.
		/// </summary>
		/// <returns></returns>
		protected virtual Uri GetStreamUri(string extension)
		{
			string fileName;

			// Names are unique per provider instance by a counter, e.g. "Memory" plus hash
			// "_0.html"; the relative name is ignored.
			fileName = GetHashCode() + "_" + _streamCounter++;

			if (!extension.StartsWith("."))
			{
				extension = "." + extension;
			}

			fileName += extension;
			
			return new Uri(StreamBaseName + fileName, UriKind.Relative);
		}
		
		
		private sealed class MemoryStreamInfo : StreamInfo
		{
			private CallBackMemoryStream _stream;

			public MemoryStreamInfo(Uri relativeUri, string mimeType) : base(relativeUri, mimeType)
			{
			}

			/// <summary>
			/// After the stream was closed, reopening copies its bytes into a new stream so the
			/// content can be read again.
			/// </summary>
			public override Stream OpenStream()
			{
				if (_stream == null)
				{
					_stream = new CallBackMemoryStream();
				}

				if (!_stream.IsClosed)
				{
					return _stream;	
				}
				
				var arr = _stream.ToArray();
				_stream = new CallBackMemoryStream(arr, 0, arr.Length, true, true);
					
				return _stream;
			}
		}
		
		/// <summary>
		/// Records closing so the content can be recovered by OpenStream.
		/// </summary>
		private sealed class CallBackMemoryStream : MemoryStream
		{
			private bool _isClosed;

			public CallBackMemoryStream()
			{
			}

			#pragma warning disable CS0612
			public CallBackMemoryStream(byte[] bytes, int index, int count, bool writeable, bool buffable) : base(bytes, index, count, writeable, buffable)
			{
			}
			#pragma warning restore CS0612

			public override void Close()
			{
				base.Close();
				_isClosed = true;
			}
			
			
			public bool IsClosed => _isClosed;
		}
	}
}
