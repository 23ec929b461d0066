/*
 * Pairs a request and a response built over the same packet channel. Both are created once in the
 * constructor and returned unchanged by the properties, so everything holding this adapter writes
 * into one buffered response.
 */
using GrapeCity.ActiveReports.QueryDesigner.Joins;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal sealed class HttpContextAdapter : IHttpContext
    {
        private readonly HttpRequestImpl _request;
        private readonly HttpResponse _response;

        public HttpContextAdapter(
            IPacketChannel channel,
            HttpHostOptions settings)
        {
            _request = new HttpRequestImpl(channel, settings);
            _response = new HttpResponse(channel);
        }

        public IHttpResponse Response
        {
            get { return _response; }
        }

        public IHttpRequest Request
        {
            get { return _request; }
        }
    }
}
