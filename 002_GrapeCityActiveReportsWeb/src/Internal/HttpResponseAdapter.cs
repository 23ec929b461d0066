/*
 * Wraps a classic System.Web HttpResponse behind the IHttpResponse and IHeaders interfaces, so
 * code written against them can set status, content type, headers and body. Every member forwards
 * straight to the wrapped response. The only state kept is the headers adapter, which is created
 * on first use.
 */
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace GrapeCity.ActiveReports.Web.Internal
{
    internal class HttpResponseAdapter : IHttpResponse
    {
        private readonly System.Web.HttpResponse _contextResponse;
        private IHeaders _headers;

        public HttpResponseAdapter(System.Web.HttpResponse contextResponse)
        {
            _contextResponse = contextResponse;
        }

        public int StatusCode
        {
            get => _contextResponse.StatusCode;
            set => _contextResponse.StatusCode = value;
        }

        public string ContentType
        {
            get => _contextResponse.ContentType;
            set => _contextResponse.ContentType = value;
        }

        public Stream Body => _contextResponse.OutputStream;

        public Task WriteAsync(string serializeObject)
        {
            // GetBytes adds no byte order mark, and no charset is set here.
            var output = Encoding.UTF8.GetBytes(serializeObject);
            return _contextResponse.OutputStream.WriteAsync(output, 0, output.Length);
        }

        /// <summary>
        /// Created on first access and reused afterwards; it writes into the response's own header
        /// collection.
        /// </summary>
        public IHeaders Headers => _headers ?? (_headers = new HeadersAdapter(_contextResponse.Headers));
    }

    internal class HeadersAdapter : IHeaders
    {
        private readonly NameValueCollection _contextResponseHeaders;

        public HeadersAdapter(NameValueCollection contextResponseHeaders)
        {
            _contextResponseHeaders = contextResponseHeaders;
        }
        public string this[string key]
        {
            get => _contextResponseHeaders[key];
            set => _contextResponseHeaders[key] = value;
        }

        public void Add(string contentDisposition, string[] strings)
        {
            // Assignment replaces any existing value under that name instead of appending to it.
            // For example, ["attachment", "filename=a.pdf"] becomes "attachment;filename=a.pdf".
            _contextResponseHeaders[contentDisposition] = string.Join(";", strings);
        }
    }
}
