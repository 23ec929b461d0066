/*
 * Collects rendered output streams in memory and packages them as one MHT archive. Each
 * Create*Stream call returns an MhtStreamInfo; its OpenStream hands out a MemoryStream and wraps
 * it in a MimePart. WriteTo places the primary part first and the secondary parts after it in
 * creation order, all inside a MimeMultipartDocument, and writes that document out. Finish sends
 * the archive into the primary stream of another provider. Image streams get "cid:" URLs so they
 * are referenced by Content-ID, while other streams use their relative name or a generated GUID
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.Rendering.Common;
#pragma warning disable 618

namespace GrapeCity.ActiveReports.Rendering.IO.Mht
{
	/// <summary>
	/// Provides Mht stream management.
	/// </summary>
	public sealed class MhtStreamProvider : StreamProvider
	{
		private readonly Uri _primaryUri;

		private readonly MimeMultipartDocument _mimeMultipartDocument;
		/// <summary>
		/// Holds every URL already given to a secondary stream, so collisions can be detected.
		/// </summary>
		private readonly HashSet<string> _secondaryStreamsCache;
		private readonly List<StreamInfo> _secondaryStreams;
		private StreamInfo _primaryStream;

		/// <summary>
		/// Initializes a new instance of the <see cref="MhtStreamProvider" /> class.
		/// </summary>
		/// <param name="outputFileNamePrefix">The output file name prefix.</param>
		public MhtStreamProvider(string outputFileNamePrefix)
		{
			// A null prefix falls back to a fixed absolute URI for the primary stream and leaves
			// the Subject header empty.
			_primaryUri = new Uri(outputFileNamePrefix ?? "http://tempuri.org", UriKind.RelativeOrAbsolute);
			outputFileNamePrefix = outputFileNamePrefix ?? string.Empty;
			_mimeMultipartDocument = new MimeMultipartDocument(outputFileNamePrefix,
				string.Format(CommonResources.CreatedBy,
					ProductInfo.Copyright));

			_secondaryStreams = new List<StreamInfo>();
			_secondaryStreamsCache = new HashSet<string>();
		}

		/// <summary>
		/// Creates the primary output stream.
		/// </summary>
		/// <param name="mimeType">The MIME type.</param>
		/// <param name="suggestedFileExtension">The suggested file extension.</param>
		/// <returns></returns>
		/// <exception cref="System.InvalidOperationException">primary stream already created</exception>
		public override StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
		{
			if (_primaryStream!=null)
			{
				throw new System.InvalidOperationException("primary stream already created.");
			}
			
			// No name is passed here, so the primary stream always gets a generated GUID content
			// ID.
			var streamInfo = new MhtStreamInfo( GetFileInfo(null, mimeType, suggestedFileExtension) ,_primaryUri,  mimeType);

			_primaryStream = streamInfo;
			return streamInfo;
		}

		/// <summary>
		/// Creates the secondary output stream.
		/// </summary>
		/// <param name="relativeName">The relative name.</param>
		/// <param name="mimeType">The MIME type.</param>
		/// <param name="suggestedFileExtension">The suggested file extension.</param>
		/// <returns></returns>
		public override StreamInfo CreateSecondaryStream(string relativeName, string mimeType,
			string suggestedFileExtension)
		{
			var url = GetFileInfo(relativeName, mimeType, suggestedFileExtension);

			int CollisionCounter = 0;
			// On a collision the extension is dropped and a counter is appended. For example, a
			// repeated image "chart.png" becomes "cid:chart_0", then "cid:chart_1".
			while (_secondaryStreamsCache.Contains(url))
			{
				url = GetFileInfo(Path.GetFileNameWithoutExtension(relativeName) + "_" + CollisionCounter++,
					mimeType, suggestedFileExtension);
			}
			_secondaryStreamsCache.Add(url);
			
			// For images the URI keeps the "cid:" form, while MhtStreamInfo strips it from the
			// Content-ID header.
			var uri= new Uri(url, UriKind.RelativeOrAbsolute);
			var streamInfo = new MhtStreamInfo(url, uri, mimeType);
			_secondaryStreams.Add(streamInfo);
			return streamInfo;
		}
		/// <summary>
		/// Creates the target's primary stream itself. If opening or writing fails, the target's
		/// CleanUpOnError runs and the exception is rethrown; nulling the writer stops finally from
		/// flushing it. On success the writer is flushed and closed, which also closes the target
		/// stream.
		/// </summary>
		public void Finish(StreamProvider streamProvider, string mimeType = "message/rfc822",
			string fileExtension = "mht")
		{
			streamProvider.CreatePrimaryStream(mimeType, fileExtension);

			StreamWriter streamWriter = null;
			try
			{
				var stream = streamProvider.GetPrimaryStream().OpenStream();
				streamWriter = WriteTo(stream);
			}
			catch
			{
				streamProvider.CleanUpOnError();
				streamWriter = null;
				throw;
			}
			finally
			{
				if (streamWriter != null)
				{
					streamWriter.Flush();
					streamWriter.Close();
				}
			}
		}
		/// <summary>
		/// Generates the MIME multipart archive document.
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public StreamWriter WriteTo(Stream stream)
		{
			// Call this only once, because each call inserts the primary part and appends the
			// secondary parts again. Every stream must have been opened first, since Part stays
			// null until OpenStream runs. A missing primary stream or an unopened part makes
			// writing throw. The writer is returned unflushed.
			var sw = new StreamWriter(stream);
			_mimeMultipartDocument.Parts.Insert(0, ((MhtStreamInfo)_primaryStream).Part);
			foreach (var streamInfo in _secondaryStreams)
			{
				if (streamInfo != null)
				{
					_mimeMultipartDocument.Parts.Add(((MhtStreamInfo) streamInfo).Part);
				}
			}

			_mimeMultipartDocument.WriteTo(sw);
			return sw;
		}
		
		private static string GenContentID(string fileExtension)
		{
			var id = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
			// Example: "png" and ".png" both give a 32-hex-digit GUID followed by ".png".
			return fileExtension.StartsWith(".") ? id + fileExtension : id + "." + fileExtension;
		}

		private static string GetFileInfo(string streamName, string mimeType, string suggestedFileExtension)
		{
			var url = string.Empty;

			if (mimeType.StartsWith("image"))
			{
				url = "cid:";
			}

			url += string.IsNullOrEmpty(streamName) ? GenContentID(suggestedFileExtension) : streamName;

			return url;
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
		public override StreamInfo[] GetSecondaryStreams() => _secondaryStreams.ToArray();


		private sealed class MhtStreamInfo : StreamInfo
		{
			private Stream _content;
			private MimePart _part;
			private readonly string _contentType         = string.Empty;
			private readonly string _transferEncoding    = string.Empty;
			private readonly string _contentID           = string.Empty;
			
			public MhtStreamInfo(string contentID, Uri uri, string contentType) : base(uri, contentType)
			{
				this._contentType = contentType;

				// Text and unrecognized types get quoted-printable and images get base64. The cid:
				// prefix is removed so the Content-ID header holds the bare id.
				if (contentType.StartsWith("text/"))
				{
					this._transferEncoding = "quoted-printable";
				}
				else if (contentType.StartsWith("image"))
				{
					this._transferEncoding = "base64";
					if (contentID.StartsWith("cid:"))
					{
						contentID = contentID.Substring(4);
					}
				}
				else
				{
					this._transferEncoding = "quoted-printable";
				}

				this._contentID = contentID;
			}

			public override Stream OpenStream()
			{
				// Each call starts a fresh MemoryStream and MimePart, so reopening a stream
				// discards what was written before.
				_content = new MemoryStream();	
				_part  = new MimePart(_contentType, _transferEncoding, _contentID, _content);
				return _content;
			}
			
			public MimePart Part => this._part;
		}
	}
}
