/*
 * Buffers an HTTP/1.1 response in memory and writes it to a packet channel in a single send. Text
 * goes through a StreamWriter into a MemoryStream, and headers live in a case-insensitive
 * collection. Nothing reaches the channel until End, which flushes the writer, builds the status
 * line and headers, and sends them followed by the body bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Specialized;
using System.Net;
using GrapeCity.ActiveReports.QueryDesigner.Joins;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal sealed class HttpResponse : IHttpResponse
    {
        private readonly IPacketChannel _channel;
        private readonly NameValueCollection _headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
        private TextWriter _output;
        private MemoryStream _body;

        public HttpResponse(IPacketChannel channel)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            _channel = channel;
            _body = new MemoryStream();
            // new StreamWriter(stream) encodes UTF-8 without a byte order mark and buffers its
            // input, so text written through Output reaches _body only after a flush.
            _output = new StreamWriter(_body);
        }

        public void Clear()
        {
            ClearContent();
            ClearHeaders();
        }

        /// <summary>
        /// Replaces both buffer objects rather than emptying them. A TextWriter or Stream fetched
        /// earlier from Output or OutputStream keeps writing into the discarded buffer, so fetch
        /// them again after clearing.
        /// </summary>
        public void ClearContent()
        {
            _body = new MemoryStream();
            _output = new StreamWriter(_body);
        }

        public void ClearHeaders()
        {
            _headers.Clear();
        }

        /// <summary>
        /// Sends at once, and nothing is reset or marked as sent, so a second call sends the
        /// buffered response again.
        /// </summary>
        public void End()
        {
            Send();
        }

        public void Flush()
        {
            _output.Flush();
            _body.Flush();
        }

        public void Write(string s)
        {
            Output.Write(s);
        }

        public Encoding ContentEncoding { get; set; }

        public string ContentType
        {
            get { return _headers.Get(HttpRequestHeader.ContentType); }
            set { _headers.Set(HttpRequestHeader.ContentType, value); }
        }

        public NameValueCollection Headers
        {
            get { return _headers; }
        }

        public Stream Body
        {
            get { return OutputStream; }
        }

        public Encoding Encoding
        {
            get { return ContentEncoding; }
            set { ContentEncoding = value; }
        }

        public TextWriter Output
        {
            get { return _output; }
        }

        public Stream OutputStream
        {
            get { return _body; }
        }

        public string Status { get; set; }

        public int StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public int SubStatusCode { get; set; }

        private void Send()
        {
            _output.Flush();
            _body.Flush();
            // Length is read after both flushes, so Content-Length counts the bytes the writer was
            // still holding. Example: Write("hi") then End sends Content-Length: 2.
            var length = _body.Length;
            // The reason phrase comes from GetStatusDescription(StatusCode), not from Status or
            // StatusDescription. The Date is the current UTC time in RFC 1123 form, using the
            // invariant culture so day and month names stay English.
            var sb = new StringBuilder()
                     .Append("HTTP/1.1 ").Append(StatusCode.ToString()).Append(' ').Append(GetStatusDescription(StatusCode)).Append("\r\n")
                     .Append("Server: ").Append(VersionInfo.MajorVersion.ToString()).Append("\r\n")
                     .Append("Date: ").Append(
                           DateTime.Now.ToUniversalTime().ToString(
                               "ddd, dd MMM yyyy HH:mm:ss \\G\\M\\T",
                               DateTimeFormatInfo.InvariantInfo)).Append("\r\n");
            if (length >= 0)
                sb.Append("Content-Length: ").Append(length.ToString()).Append("\r\n");
            // For a key set more than once, the indexer returns its values joined by commas, so
            // each key produces one header line. Keys in Headers are written after the built-in
            // lines, with no check against Server, Date or Content-Length.
            foreach (string key in _headers)
            {
                var values = _headers[key];
                sb.Append(key).Append(": ").Append(values).Append("\r\n");
            }

            sb.Append("\r\n");

            var headers = Encoding.UTF8.GetBytes(sb.ToString());
            var body = _body.ToArray();

            try
            {
                // The header block and the body go out as one byte array. Any exception from the
                // channel is caught and discarded, so End returns normally even when the send
                // fails.
                _channel.Send(headers.Concat(body).ToArray());
            }
            catch (Exception)
            {
            }
        }

        private static readonly string[][] HttpStatusDescriptions =
        {
            null,
            new[] { "Continue", "Switching Protocols", "Processing" },
            new[] { "OK", "Created", "Accepted", "Non-Authoritative Information", "No Content", "Reset Content", "Partial Content" ,"Multi-Status"},
            new[] { "Multiple Choices", "Moved Permanently", "Found", "See Other", "Not Modified", "Use Proxy", string.Empty, "Temporary Redirect" },
            new[] { "Bad Request", "Unauthorized", "Payment Required", "Forbidden", "Not Found", "Method Not Allowed", "Not Acceptable", "Proxy Authentication Required", "Request Timeout", "Conflict", "Gone", "Length Required", "Precondition Failed", "Request Entity Too Large", "Request-Uri Too Long", "Unsupported Media Type", "Requested Range Not Satisfiable", "Expectation Failed", string.Empty, string.Empty, string.Empty, string.Empty, "Unprocessable Entity", "Locked", "Failed Dependency" },
            new[] { "Internal Server Error", "Not Implemented", "Bad Gateway", "Service Unavailable", "Gateway Timeout", "Version Not Supported", string.Empty, "Routing Error" },
        };

        /// <summary>
        /// The row is code / 100 and the entry is code % 100: 404 gives row 4, entry 4, "Not
        /// Found", and 207 gives "Multi-Status". Codes outside 100–599, entries past a row's end
        /// (such as 299) and the empty placeholders (such as 306) all give an empty string. Row 0
        /// is never read, because class_code is at least 1.
        /// </summary>
        public static string GetStatusDescription(int code)
        {
            if (code >= 100 && code < 600)
            {
                int class_code = code / 100;
                int array_index1 = code % 100;
                if (array_index1 < HttpStatusDescriptions[class_code].Length)
                    return HttpStatusDescriptions[class_code][array_index1];
            }
            return string.Empty;
        }
    }
}
