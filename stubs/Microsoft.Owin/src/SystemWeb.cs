// Stand-in for Katana's System.Web host (see Microsoft.Owin.csproj): an OWIN pipeline behind a System.Web route
// (MapOwinRoute stands in System.Web.Routing, where its callers find it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Routing;
using Microsoft.Owin;
using Microsoft.Owin.Builder;
using Owin;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace System.Web.Routing
{
    public static class RouteCollectionExtensions
    {
        /// <summary>
        /// Adds a route whose requests run the pipeline that startup builds. The environment holds the request's
        /// RequestContext under its type's full name, its body and headers; the response is buffered and written back
        /// (status, headers, body) when the pipeline ends.
        /// </summary>
        public static Route MapOwinRoute(this RouteCollection routes, string routeUrl, Action<IAppBuilder> startup)
        {
            var builder = new AppBuilder();
            startup(builder);
            var route = new Route(routeUrl, new OwinRouteHandler((AppFunc)builder.Build(typeof(AppFunc))));
            routes.Add(route);
            return route;
        }

        private sealed class OwinRouteHandler : IRouteHandler
        {
            private readonly AppFunc _app;
            public OwinRouteHandler(AppFunc app) => _app = app;
            public IHttpHandler GetHttpHandler(RequestContext requestContext) => new OwinHandler(_app, requestContext);
        }

        private sealed class OwinHandler : HttpTaskAsyncHandler
        {
            private readonly AppFunc _app;
            private readonly RequestContext _requestContext;

            public OwinHandler(AppFunc app, RequestContext requestContext)
            {
                _app = app;
                _requestContext = requestContext;
            }

            public override async Task ProcessRequestAsync(HttpContext context)
            {
                var request = context.Request;
                var requestHeaders = new HeaderDictionary();
                foreach (string name in request.Headers)
                    requestHeaders[name] = request.Headers[name];
                var responseHeaders = new HeaderDictionary();
                var body = new MemoryStream();
                var environment = new Dictionary<string, object>
                {
                    [typeof(RequestContext).FullName] = _requestContext,
                    ["owin.RequestMethod"] = request.HttpMethod,
                    ["owin.RequestPath"] = request.Path,
                    ["owin.RequestBody"] = request.InputStream,
                    ["owin.RequestHeaders"] = requestHeaders,
                    ["owin.ResponseBody"] = body,
                    ["owin.ResponseHeaders"] = responseHeaders,
                    ["owin.ResponseStatusCode"] = 200,
                };
                await _app(environment);

                var response = context.Response;
                response.StatusCode = (int)environment["owin.ResponseStatusCode"];
                foreach (var header in responseHeaders)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        response.ContentType = string.Join(",", header.Value);
                    else
                        foreach (var value in header.Value)
                            response.AppendHeader(header.Key, value);
                }
                body.Position = 0;
                body.CopyTo(response.OutputStream);
            }
        }
    }
}
