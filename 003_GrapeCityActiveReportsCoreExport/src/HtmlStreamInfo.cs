using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    /// <summary>
    /// Represents the stream instance and uri associated with it.
    /// </summary>
    public class HtmlStream
    {
        /// <summary>
        /// Contains stream instance.
        /// </summary>
        public Stream Stream { get; set; }
        /// <summary>
        /// Contains stream uri.
        /// </summary>
        public Uri Uri { get; set; }

        /// <summary>
        /// Pairs a stream given by the caller with the URI used to build relative links to it.
        /// </summary>
        public HtmlStream(Stream stream, Uri uri)
        {
            Stream = stream;
            Uri = uri;
        }
    }

    /// <summary>
    /// Describes a requested stream: a name such as "_page1", or empty for the shared CSS, and its
    /// MIME type.
    /// </summary>
    public class HtmlStreamInfo
    {
        public string Name { get; set; }
        public string MimeType { get; set; }

        public HtmlStreamInfo(string name, string mimeType)
        {
            Name = name;
            MimeType = mimeType;
        }
    }
}
