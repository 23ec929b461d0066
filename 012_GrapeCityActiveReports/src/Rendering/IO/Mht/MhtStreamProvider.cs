/*
 * Gathers rendered HTML and its images as MIME parts and writes them as one multipart MHT message.
 * CreatePrimaryStream and CreateSecondaryStream return MhtStreamInfo objects whose OpenStream
 * creates an in-memory MimeEntity part. Finish, or WriteTo directly, then puts the primary part
 * first and the secondaries after it and serializes the whole message. Parts are attached only at
 * write time, so all content should be written before Finish is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Rendering.IO.Mht
{
    /// <summary>
    /// The provider used to create MHT streams
    /// </summary>
    public sealed class MhtStreamProvider : StreamProvider
    {
        private readonly Uri _primaryUri;
        private readonly MimeMultipartMessage _mimeMultipartDocument;
        private readonly HashSet<string> _secondaryStreamsCache;
        private readonly List<StreamInfo> _secondaryStreams;
        private StreamInfo _primaryStream;

        /// <summary>
        /// Base constructor
        /// </summary>
        public MhtStreamProvider(string outputFileNamePrefix)
        {
            // The prefix becomes the primary part's URI; with no prefix, a fixed absolute
            // placeholder URI is used.
            _primaryUri = new Uri(outputFileNamePrefix ?? "http://tempuri.org", UriKind.RelativeOrAbsolute);

            if (outputFileNamePrefix == null)
            {
                outputFileNamePrefix = string.Empty;
            }

            _mimeMultipartDocument = new MimeMultipartMessage(
                outputFileNamePrefix,
                string.Format(CommonResources.CreatedBy, ProductInfo.Copyright));
            _secondaryStreams = new List<StreamInfo>();
            _secondaryStreamsCache = new HashSet<string>();
        }

        /// <summary>
        /// Creates the primary stream used for saving html output
        /// </summary>
        public override StreamInfo CreatePrimaryStream(string mimeType,
            string suggestedFileExtension)
        {
            if (_primaryStream != null)
            {
                throw new InvalidOperationException("primary stream already created.");
            }

            // The primary gets a generated content ID, because GetFileInfo receives a null
            // relative name.
            var si = new MhtStreamInfo(GetFileInfo(null, mimeType, suggestedFileExtension),
                _primaryUri, mimeType);

            _primaryStream = si;

            return si;
        }

        /// <summary>
        /// Creates a data stream for image output
        /// </summary>
        public override StreamInfo CreateSecondaryStream(string relativeName,
            string mimeType, string suggestedFileExtension)
        {
            string fileName = GetFileInfo(relativeName, mimeType, suggestedFileExtension);
            int i = 0;
            // Repeated names get a numbered suffix without an extension. For an image, "img.png"
            // first gives "cid:img.png", and a second request for "img.png" gives "cid:img_0".
            while (_secondaryStreamsCache.Contains(fileName))
            {
                fileName = GetFileInfo(
                    Path.GetFileNameWithoutExtension(relativeName) + "_" + i++,
                    mimeType,
                    suggestedFileExtension);
            }
            _secondaryStreamsCache.Add(fileName);
            var uri = new Uri(fileName, UriKind.RelativeOrAbsolute);
            var si = new MhtStreamInfo(fileName, uri, mimeType);
            _secondaryStreams.Add(si);
            return si;
        }

        /// <summary>
        /// Publish the mht data to the streamProvider specified. This method should only be called once.
        /// </summary>
        /// <param name="streamProvider">The stream provider to save the mht output to.</param>
        /// <param name="mimeType">The mime type to be used for mht output</param>
        /// <param name="fileExtension">the file extension to be used for the output</param>
        public void Finish(StreamProvider streamProvider, string mimeType = "message/rfc822", string fileExtension = "mht")
        {
            //Create the output for the mht data
            streamProvider.CreatePrimaryStream(mimeType, fileExtension);
            // The writer stays null if opening fails, so finally does not close a writer that was
            // never created.
            StreamWriter writer = null;
            try
            {
                Stream stream = streamProvider.GetPrimaryStream().OpenStream();
                writer = WriteTo(stream);
            }
            catch
            {
                // A failure removes whatever the target provider produced before the exception is
                // rethrown.
                streamProvider.CleanUpOnError();
                writer = null;
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Returns the writer unflushed, so the caller must flush and close it. Each call inserts
        /// the parts into the message again, which is why writing should happen only once. The
        /// primary stream must already have been created.
        /// </summary>
        public StreamWriter WriteTo(Stream stream)
        {
            StreamWriter writer = new StreamWriter(stream);
            // Inserting at index 0 puts the primary part first, ahead of the secondary parts in
            // their creation order.
            _mimeMultipartDocument.Parts.Insert(0, ((MhtStreamInfo)_primaryStream).Part);
            foreach (StreamInfo si in _secondaryStreams)
            {
                if (si != null)
                {
                    _mimeMultipartDocument.Parts.Add(((MhtStreamInfo)si).Part);
                }
            }
            _mimeMultipartDocument.WriteTo(writer);
            return writer;
        }

        private static string GenContentID(string postFix)
        {
            // Format "N" gives 32 hex digits without hyphens; the extension is appended with a
            // single dot, whether or not it already had one.
            string result = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
            return postFix.StartsWith(".") ? result + postFix : result + "." + postFix;
        }

        /// <summary>
        /// Returns a name string rather than a file object. Image MIME types get the "cid:" URL
        /// prefix, and an empty relative name is replaced by a generated unique name.
        /// </summary>
        private static string GetFileInfo(string relativeName, string mimeType, string suggestedFileExtension)
        {
            string result = string.Empty;
            if (mimeType.StartsWith("image"))
            {
                result = "cid:";
            }
            result += string.IsNullOrEmpty(relativeName)
                            ? GenContentID(suggestedFileExtension)
                            : relativeName;
            return result;
        }

        /// <summary>
        /// Returns the primery stream info
        /// </summary>
        public override StreamInfo GetPrimaryStream()
        {
            return _primaryStream;
        }

        /// <summary>
        /// Returns an array of all secondary streams currently present in this MHT providers
        /// </summary>
        public override StreamInfo[] GetSecondaryStreams()
        {
            return _secondaryStreams.ToArray();
        }

        private sealed class MhtStreamInfo : StreamInfo
        {
            private readonly string _contentType = string.Empty;
            private readonly string _transferEncoding = string.Empty;
            private readonly string _contentID = string.Empty;

            private Stream _content;
            private MimeEntity _part;

            public MhtStreamInfo(string cidName, Uri uri, string mimeType) : base(uri, mimeType)
            {
                _contentType = mimeType;
                // Text content is quoted-printable encoded. Images are base64 encoded, and their
                // content ID drops the "cid:" URL prefix. Any other type falls back to
                // quoted-printable.
                if (mimeType.StartsWith("text/"))
                {
                    _transferEncoding = "quoted-printable";
                }
                else if (mimeType.StartsWith("image"))
                {
                    _transferEncoding = "base64";
                    if (cidName.StartsWith("cid:"))
                    {
                        cidName = cidName.Substring(4);
                    }
                }
                else
                {
                    _transferEncoding = "quoted-printable";
                }
                _contentID = cidName;
            }

            public override Stream OpenStream()
            {
                // Each open replaces the buffer and the part, so Part reflects only the most
                // recent open and is null until OpenStream is called.
                _content = new MemoryStream();
                _part = new MimeEntity(_contentType, _transferEncoding, _contentID, _content);
                return _content;
            }

            public MimeEntity Part
            {
                get { return _part; }
            }
        }
    }
}
