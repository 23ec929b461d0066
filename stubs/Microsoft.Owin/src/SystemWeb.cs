// Stand-in for Katana's System.Web host (see Microsoft.Owin.csproj): an OWIN pipeline behind a System.Web route
// (MapOwinRoute stands in System.Web.Routing, where its callers find it), and the application's pipeline before each
// request's handler (OwinHttpModule).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using System.Web.Configuration;
using System.Web.Routing;
using Microsoft.Owin.Host.SystemWeb;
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
                var environment = OwinEnvironment.Create(context, _requestContext);
                await _app(environment);
                OwinEnvironment.WriteBack(environment, context);
            }
        }
    }
}

namespace Microsoft.Owin.Host.SystemWeb
{
    /// <summary>
    /// A request's OWIN environment over System.Web: its RequestContext under its type's full name, method, path, query,
    /// body and headers; the response buffered, and written back (status, headers, body) when the pipeline ends.
    /// </summary>
    internal static class OwinEnvironment
    {
        public static Dictionary<string, object> Create(HttpContext context, RequestContext requestContext)
        {
            var request = context.Request;
            var requestHeaders = new HeaderDictionary();
            foreach (string name in request.Headers)
                requestHeaders[name] = request.Headers[name];
            return new Dictionary<string, object>
            {
                [typeof(RequestContext).FullName] = requestContext,
                ["owin.RequestMethod"] = request.HttpMethod,
                ["owin.RequestPathBase"] = "",
                ["owin.RequestPath"] = request.Path,
                ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
                ["owin.RequestBody"] = request.InputStream,
                ["owin.RequestHeaders"] = requestHeaders,
                ["owin.ResponseBody"] = new MemoryStream(),
                ["owin.ResponseHeaders"] = new HeaderDictionary(),
                ["owin.ResponseStatusCode"] = 200,
            };
        }

        public static void WriteBack(IDictionary<string, object> environment, HttpContext context)
        {
            var response = context.Response;
            response.StatusCode = (int)environment["owin.ResponseStatusCode"];
            foreach (var header in (HeaderDictionary)environment["owin.ResponseHeaders"])
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    response.ContentType = string.Join(",", header.Value);
                else
                    foreach (var value in header.Value)
                        response.AppendHeader(header.Key, value);
            }
            var body = (MemoryStream)environment["owin.ResponseBody"];
            body.Position = 0;
            body.CopyTo(response.OutputStream);
        }
    }

    /// <summary>
    /// Katana's integrated pipeline step (listed in web.config's httpModules): the application's OWIN pipeline, built
    /// once by the startup class that the owin:appStartup setting names (its Configuration(IAppBuilder)), runs on each
    /// request before the request's handler. A request that passes its end goes on to its handler (a System.Web route,
    /// a page); one that a middleware answers is ended with that answer.
    /// </summary>
    public sealed class OwinHttpModule : IHttpModule
    {
        private const string PassedOn = "host.PassedOn";
        private static readonly object Lock = new object();
        private static AppFunc _app;

        public void Init(HttpApplication application)
        {
            lock (Lock)
            {
                if (_app == null)
                {
                    var startup = BuildManager.GetType(WebConfigurationManager.AppSettings["owin:appStartup"], true);
                    var builder = new AppBuilder();
                    builder.Properties["builder.DefaultApp"] = (AppFunc)(environment =>
                    {
                        environment[PassedOn] = true;
                        return Task.FromResult(0);
                    });
                    startup.GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(Activator.CreateInstance(startup), new object[] { builder });
                    _app = (AppFunc)builder.Build(typeof(AppFunc));
                }
            }
            application.PreRequestHandlerExecute += (sender, e) =>
            {
                var context = application.Context;
                var environment = OwinEnvironment.Create(context, context.Request.RequestContext);
                // On a pool thread: the middleware's awaits do not come back to the request's thread, which waits here.
                Task.Run(() => _app(environment)).GetAwaiter().GetResult();
                if (environment.ContainsKey(PassedOn))
                    return;
                OwinEnvironment.WriteBack(environment, context);
                application.CompleteRequest();
            };
        }

        public void Dispose() { }
    }
}
