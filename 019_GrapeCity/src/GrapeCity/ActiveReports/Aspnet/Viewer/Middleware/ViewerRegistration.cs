/*
 * Exposes the report viewer's HTTP API as OWIN routes in the System.Web route table. Configure
 * registers one route per endpoint under the caller's prefix. Each route's handler reads route
 * values and, for some endpoints, a JSON request body, then calls a ReportHandlers method with the
 * shared ReportingServices config. It writes the returned Response through the RH and Hds
 * adapters, which expose the OWIN response and its headers as the viewer's IResponse and IHeaders.
 * Route values are read back by matching the request against the route table again.
 */
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters;
using Microsoft.Owin;
using Owin;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web.Routing;
using IResponse = GrapeCity.ActiveReports.Aspnetcore.Viewer.IHttpResponse;

namespace GrapeCity.ActiveReports.Aspnet.Viewer.Middleware
{
    internal static class ViewerRegistration
    {
        /// <summary>
        /// The prefix is joined to every route pattern, so a prefix such as "/api" gives
        /// "/api/reports/{reportId}/info" before trimming.
        /// </summary>
        public static void Configure(IAppBuilder app, ReportingServices config, string prefix)
        {
            void ConfigRoute(string path, Func<IOwinContext, Task> handle)
            {
                // The leading '/' is trimmed because System.Web route URLs may not start with a
                // slash. Each route gets its own pipeline, and its last step never calls next, so
                // nothing runs after the handler.
                RouteCollectionExtensions.MapOwinRoute(RouteTable.Routes, path.TrimStart('/'), b => b.Use<ErrorHandlingMiddleware>().Use((context, next) => handle(context)));
            }

            // Registered on the app before any route; each route pipeline also adds this step,
            // so exceptions thrown by the handlers below pass through it.
            app.Use<ErrorHandlingMiddleware>();

            ConfigRoute(prefix + "/reports/{reportId}/info", async context =>
                await ReportHandlers.GetReportInfo((string)context.GetRouteValue("reportId"), config).WriteTo(context.Response));

            ConfigRoute(prefix + "/reports/{reportId}/values", async context =>
                await ReportHandlers.ReportParameterValues((string)context.GetRouteValue("reportId"), await context.Request.ReadAs<ReportHandlers.ParameterValuesQuery>(), config).WriteTo(context.Response));
            
            ConfigRoute(prefix + "/reports/{reportId}/render", async context =>
                await ReportHandlers.Render((string)context.GetRouteValue("reportId"), await context.Request.ReadAs<RenderSettings>(), config).WriteTo(context.Response));

            // These routes share the /reports/{x} shape with the report routes, but the segment is
            // a render task id, converted from string to Id<RenderTask>.
            ConfigRoute(prefix + "/reports/{renderTaskId}/progress", async context =>
                await ReportHandlers.Progress((Id<RenderTask>)(string)context.GetRouteValue("renderTaskId"), config).WriteTo(context.Response));

            ConfigRoute(prefix + "/reports/{renderTaskId}/cancel", async context =>
                await ReportHandlers.Cancel((Id<RenderTask>)(string)context.GetRouteValue("renderTaskId"), config).WriteTo(context.Response));
            
            // Deflate is used when the Accept-Encoding header contains "deflate" as a
            // case-sensitive substring, so "gzip, deflate" turns it on and a missing header gives
            // false.
            ConfigRoute(prefix + "/view/{viewId}/toc", async context =>
                await ReportHandlers.GetToc((Id<RenderTask>)(string)context.GetRouteValue("viewId"), config).WriteTo(context.Response, context.Request.Headers?["Accept-Encoding"]?.Contains("deflate") ?? false));
            
            ConfigRoute(prefix + "/view/{viewId}/bookmark/{bookmark}", async context =>
                await ReportHandlers.ResolveBookmark((Id<RenderTask>)(string)context.GetRouteValue("viewId"), (string)context.GetRouteValue("bookmark"), config).WriteTo(context.Response));

            // GetRouteValue compares only the part of a key before ':', so this segment is still
            // found under the name "pageIndex".
            ConfigRoute(prefix + "/view/{viewId}/page/{pageIndex:int}", async context =>
                await ReportHandlers.GetPage((Id<RenderTask>)(string)context.GetRouteValue("viewId"), context.GetRouteInt("pageIndex"), config).WriteTo(context.Response, context.Request.Headers?["Accept-Encoding"]?.Contains("deflate") ?? false));

            ConfigRoute(prefix + "/view/{viewId}/page/{pageIndex:int}/delayed", async context =>
                await ReportHandlers.RenderedDelayed((Id<RenderTask>)(string)context.GetRouteValue("viewId"), context.GetRouteInt("pageIndex"), config).WriteTo(context.Response, context.Request.Headers?["Accept-Encoding"]?.Contains("deflate") ?? false));

            ConfigRoute(prefix + "/view/{viewId}/resource/{resourceId}", async context =>
                await ReportHandlers.Resource((Id<RenderTask>)(string)context.GetRouteValue("viewId"), (string)context.GetRouteValue("resourceId"), config, true).WriteTo(context.Response));

            ConfigRoute(prefix + "/reports/{reportId}/export/{exportType}", async context =>
                await ReportHandlers.ExportReport((string)context.GetRouteValue("reportId"), (string)context.GetRouteValue("exportType"), await context.Request.ReadAs<RenderSettings>(), config).WriteTo(context.Response));

            ConfigRoute(prefix + "/session/{documentId}/renderview", async context =>
                await ReportHandlers.RenderView((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), await context.Request.ReadAs<RenderSettings>(), config).WriteTo(context.Response));

            ConfigRoute(prefix + "/session/{documentId}/interactivity", async context =>
                await ReportHandlers.GetInteractivity((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), await context.Request.ReadAs<RenderSettings>(), config).WriteTo(context.Response));

            ConfigRoute(prefix + "/session/{documentId}/filters/values", async context =>
                await ReportHandlers.GetUniqueValues((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), await context.Request.ReadAs<UniqueValuesQuery>(), config).WriteTo(context.Response));

            ConfigRoute(prefix + "/session/{documentId}/export/{exportType}", async context =>
                await ReportHandlers.ExportDocument((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), (string)context.GetRouteValue("exportType"), config, await context.Request.ReadAs<RenderSettings>()).WriteTo(context.Response));

            ConfigRoute(prefix + "/session/{documentId}/close", async context =>
                await ReportHandlers.ClearSession((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), config).WriteTo(context.Response));

            ConfigRoute(prefix + "/session/{documentId}/keepalive", async context =>
                await ReportHandlers.KeepAlive((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), config).WriteTo(context.Response));

            ConfigRoute(prefix + "/export/{exportId}/{reportId}", async context =>
                await ReportHandlers.ExportResult((Id<RenderTask>)(string)context.GetRouteValue("exportId"), config).WriteTo(context.Response));

            ConfigRoute(prefix + "/language", async context =>
                await Response.Ok(new ValueContainer<string>(context.Request.Headers.Get("Accept-Language"))).WriteTo(context.Response));
        }

        /// <summary>
        /// Finds the RequestContext stored in the OWIN environment under its type's full name, then
        /// matches the request's HttpContext against the route table again to get the route values.
        /// </summary>
        private static object GetRouteValue(this IOwinContext context, string name)
        {
            var requestContext = context.Get<RequestContext>(typeof(RequestContext).FullName);
            // The first key whose text before any ':' equals the name, ignoring case, wins. For
            // example, "pageIndex:int" matches "pageIndex". When no key matches, the default
            // pair's null Value is returned.
            return RouteTable.Routes.GetRouteData(requestContext.HttpContext).Values.FirstOrDefault(kv => string.Equals(kv.Key.Split(':')[0], name, StringComparison.InvariantCultureIgnoreCase)).Value;
        }
        /// <summary>
        /// A missing or non-numeric value yields 0. For example, "12" gives 12, while "abc" or null
        /// gives 0.
        /// </summary>
        private static int GetRouteInt(this IOwinContext context, string name) => int.TryParse((string)context.GetRouteValue(name), out var result) ? result : 0;
        private static async Task<T> ReadAs<T>(this IOwinRequest request)
        {
            // Disposing the StreamReader also disposes the request body stream, so the body can be
            // read only once per request.
            using var reader = new StreamReader(request.Body);
            // The whole body is read as text and deserialized with the shared options. An empty
            // body makes System.Text.Json throw, and the exception passes to the error-handling
            // step of the route pipeline.
            return JsonSerializer.Deserialize<T>(await reader.ReadToEndAsync(), JsonOptions.JsonSerializerOptions);
        }

        /// <summary>
        /// Wraps the OWIN response so Response can set the status, content type, headers and body
        /// through the IResponse interface.
        /// </summary>
        private static Task WriteTo(this Response response, IOwinResponse httpResponse, bool useDeflate)
        {
            return response.WriteTo(new RH(httpResponse), useDeflate); 
        }

        /// <summary>
        /// Used by every endpoint that does not look at Accept-Encoding, so those replies are
        /// written without deflate.
        /// </summary>
        private static Task WriteTo(this Response response, IOwinResponse httpResponse) => response.WriteTo(httpResponse, false);

        /// <summary>
        /// Each member reads or writes the wrapped OWIN response directly, so values set here go
        /// straight to the HTTP reply.
        /// </summary>
        private class RH : IResponse
        {
            public RH(IOwinResponse httpResponse) => _response = httpResponse;
            private readonly IOwinResponse _response;
            private IHeaders _headers;
            public int StatusCode { get => _response.StatusCode; set => _response.StatusCode = value; }
            public string ContentType { get => _response.ContentType; set => _response.ContentType = value; }
            public Stream Body => _response.Body;
            public Task WriteAsync(string serializeObject) => _response.WriteAsync(serializeObject);
            /// <summary>
            /// The header wrapper is created on first access and reused for the life of this RH
            /// instance.
            /// </summary>
            public IHeaders Headers => _headers ??= new Hds(_response.Headers);
        }

        private class Hds : IHeaders
        {
            public Hds(IHeaderDictionary httpResponseHeaders) => _responseHeaders = httpResponseHeaders;

            private readonly IHeaderDictionary _responseHeaders;

            /// <summary>
            /// The getter and setter pass the key straight through to the OWIN header dictionary.
            /// </summary>
            public string this[string key] { get => _responseHeaders[key]; set => _responseHeaders[key] = value; }

            /// <summary>
            /// Stores all given values under the header named by the first argument.
            /// </summary>
            public void Add(string contentDisposition, string[] strings) => _responseHeaders.Add(contentDisposition, strings);
        }
    }
}
