using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Rendering.IO.Mht {
	/// <summary>
	/// An implementation of the <see cref="IStreamProvider"/> interface that provides capability to create MHT document from pages and images.
	/// </summary>
	public sealed class MhtStreamProvider : StreamProvider
	{
		private readonly Uri _primaryUri;
		private readonly MimeMultipartDocument _mimeMultipartDocument;
		private readonly HashSet<string> _secondaryStreamsCache;
		private readonly List<StreamInfo> _secondaryStreams;
		private StreamInfo _primaryStream;

		/// <summary>
		/// Initializes a new instance of the <see cref="MhtStreamProvider"/> class.
		/// </summary>
		/// <param name="outputFileNamePrefix">The output file name prefix.</param>
		public MhtStreamProvider(string outputFileNamePrefix)
		{
			_primaryUri = new Uri(outputFileNamePrefix ?? "http://tempuri.org", UriKind.RelativeOrAbsolute);

			if (outputFileNamePrefix == null)
			{
				outputFileNamePrefix = string.Empty;
			}

			_mimeMultipartDocument = new MimeMultipartDocument(outputFileNamePrefix, string.Format(CommonResources.CreatedBy, ProductInfo.Copyright));
			_secondaryStreams = new List<StreamInfo>();
			_secondaryStreamsCache = new HashSet<string>();
		}

		/// <summary>
		/// Creates the primary stream with the provided <paramref name="suggestedFileExtension"/> extension.
		/// </summary>
		/// <param name="mimeType">Type of the MIME.</param>
		/// <param name="suggestedFileExtension">The suggested file extension.</param>
		/// <returns>The created primary stream.</returns>
		public override StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
		{
			if (_primaryStream != null)
			{
				throw new InvalidOperationException("primary stream already created.");
			}
			MhtStreamInfo stream = new MhtStreamInfo(
				fileInfo: GetFileInfo(null, mimeType, suggestedFileExtension),
				mimeType: mimeType,
				reportUri: _primaryUri);

			_primaryStream = stream;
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
		/// <returns>The created streams.</returns>
		public override StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension)
		{
			var fileName = GetFileInfo(relativeName, mimeType, suggestedFileExtension);
			int num = 0;

			while(_secondaryStreamsCache.Contains(fileName))
			{
				var file = Path.GetFileNameWithoutExtension(relativeName) + "_" + (num++);
				fileName = GetFileInfo(file, mimeType, suggestedFileExtension);
			}

			_secondaryStreamsCache.Add(fileName);
			var streamUri = new Uri(fileName, UriKind.RelativeOrAbsolute);
			var stream = new MhtStreamInfo(
				fileInfo: fileName,
				mimeType: mimeType,
				reportUri: streamUri);

			_secondaryStreams.Add(stream);
			return stream;
		}

		/// <summary>
		/// Writes all streams to the file.
		/// </summary>
		/// <param name="streamProvider">Stream provider used to create output file</param>
		/// <param name="mimeType">MimeType of ouput</param>
		/// <param name="fileExtension">File extension of the ouput.</param>
		public void Finish(StreamProvider streamProvider, string mimeType = "message/rfc822", string fileExtension = "mht") {
			streamProvider.CreatePrimaryStream(
				mimeType: mimeType,
				suggestedFileExtension: fileExtension);

			StreamWriter sw = null;
			try {
				Stream mimeStream = streamProvider.GetPrimaryStream().OpenStream();
				sw = WriteTo(mimeStream);
			}
			catch {
				streamProvider.CleanUpOnError();
				sw = null;
				throw;
			}
			finally {
				if (sw != null) {
					sw.Flush();
					sw.Close();
				}
			}
		}

		/// <summary>
		/// Writes content to the <see cref="Stream"/>.
		/// </summary>
		/// <param name="stream">The instance of the <see cref="Stream"/> to write content.</param>
		public StreamWriter WriteTo(Stream stream) {
			var streamWriter = new StreamWriter(stream);
			_mimeMultipartDocument.Parts.Insert(0, ((MhtStreamInfo)_primaryStream).Part);
			foreach (var item in _secondaryStreams) {
				if (item != null) {
					_mimeMultipartDocument.Parts.Add(((MhtStreamInfo)item).Part);
				}
			}
			_mimeMultipartDocument.WriteTo(streamWriter);
			return streamWriter;
		}

		/// <summary>
		/// Gets content id.
		/// </summary>
		/// <param name="extension">File extension</param>
		private static string GenContentID(string extension)
		{
			string contentID = Guid.NewGuid().ToString("N",CultureInfo.InvariantCulture);

			if (!extension.StartsWith("."))
			{
				return contentID + "." + extension;
			}
			return contentID + extension;
		}

		/// <summary>
		/// Gets the file info.
		/// </summary>
		/// <param name="relativeName">The relative name.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <param name="suggestedFileExtension">The suggested file extension.</param>
		/// <returns>File info.</returns>
		private static string GetFileInfo(string relativeName, string contentType, string suggestedFileExtension)
		{
			string prefix = string.Empty;

			if (contentType.StartsWith("image"))
			{
				prefix = "cid:";
			}

			return prefix + (string.IsNullOrEmpty(relativeName) ?
				GenContentID(suggestedFileExtension) : relativeName);
		}

		/// <summary>
		/// Gets the created primary <see cref="StreamInfo"/>.
		/// </summary>
		/// <returns>The created streams.</returns>
		public override StreamInfo GetPrimaryStream(){
			return _primaryStream;
		}

		/// <summary>
		/// Gets the created secondary <see cref="StreamInfo"/> objects,
		/// if available - otherwise an empty array.
		/// </summary>
		/// <returns>The created streams.</returns>
		public override StreamInfo[] GetSecondaryStreams(){
			return _secondaryStreams.ToArray();
		}

		private sealed class MhtStreamInfo : StreamInfo
		{
			private Stream _content;
			private MimePart _part;
			private readonly string _contentType = string.Empty;
			private readonly string _transferEncoding = string.Empty;
			private readonly string _contentID = string.Empty;

			public MhtStreamInfo(string fileInfo, Uri reportUri, string mimeType): base(reportUri, mimeType) {
				_contentType = mimeType;

				if (mimeType.StartsWith("text/"))
				{
					_transferEncoding = "quoted-printable";
				}

				else if (mimeType.StartsWith("image"))
				{
					_transferEncoding = "base64";

					if (fileInfo.StartsWith("cid:"))
					{
						fileInfo = fileInfo.Substring(4);
					}
				}
				else
				{
					_transferEncoding = "quoted-printable";
				}
				_contentID = fileInfo;
			}

			public override Stream OpenStream() {
				_content = new MemoryStream();
				_part = new MimePart(_contentType, _transferEncoding, _contentID, _content);
				return _content;
			}

			public MimePart Part {
				get {
					return _part;
				}
			}
		}
	}
}
