using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using GrapeCity.ActiveReports.QueryDesigner.Joins;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// The request side of <see cref="HttpContextAdapter"/>: reads the request line, the headers
    /// and a Content-Length body from the channel when it is created.
    /// </summary>
    internal sealed class HttpRequestImpl : IHttpRequest
    {
        private readonly NameValueCollection _headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
        private readonly MemoryStream _body;

        public HttpRequestImpl(IPacketChannel channel, HttpHostOptions settings)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            Stream input = channel.Receive();
            string[] requestLine = ReadLine(input).Split(' ');
            HttpMethod = requestLine[0];
            string target = requestLine.Length > 1 ? requestLine[1] : "/";
            for (string line = ReadLine(input); line.Length != 0; line = ReadLine(input))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    _headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
                }
            }

            string host = _headers.Get(HttpRequestHeader.Host) ?? "localhost:" + settings.Port;
            Url = new Uri("http://" + host + (target.StartsWith("/") ? target : "/" + target));
            QueryString = HttpUtility.ParseQueryString(Url.Query);
            Encoding = GetEncoding(ContentType) ?? Encoding.UTF8;

            _body = new MemoryStream();
            int.TryParse(_headers.Get(HttpRequestHeader.ContentLength), out int length);
            byte[] buffer = new byte[4096];
            while (length > 0)
            {
                int read = input.Read(buffer, 0, Math.Min(buffer.Length, length));
                if (read == 0)
                {
                    break;
                }
                _body.Write(buffer, 0, read);
                length -= read;
            }
            _body.Position = 0;
        }

        public string HttpMethod { get; }

        public Uri Url { get; }

        public NameValueCollection QueryString { get; }

        public string ContentType => _headers.Get(HttpRequestHeader.ContentType);

        public Stream InputStream => _body;

        public Stream Body => _body;

        public Encoding Encoding { get; set; }

        public NameValueCollection Headers => _headers;

        /// <summary>
        /// Reads up to CRLF (or LF) as ISO-8859-1; an empty string at the end of the input.
        /// </summary>
        private static string ReadLine(Stream input)
        {
            StringBuilder line = new StringBuilder();
            byte[] one = new byte[1];
            while (input.Read(one, 0, 1) == 1 && one[0] != '\n')
            {
                if (one[0] != '\r')
                {
                    line.Append((char)one[0]);
                }
            }
            return line.ToString();
        }

        private static Encoding GetEncoding(string contentType)
        {
            int index = contentType == null ? -1 : contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                return null;
            }
            try
            {
                return Encoding.GetEncoding(contentType.Substring(index + 8).Trim().Trim('"'));
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
