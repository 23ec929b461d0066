/*
 * Exposes the report viewer's HTTP API through System.Web routing, under a prefix the caller
 * supplies. Configure registers each endpoint in the global RouteTable. On a request, a
 * DelegateRouteHandler builds a DelegateHttpHandler that binds the matched RouteData to the
 * endpoint's lambda. Each lambda pulls ids from URL segments, and some also deserialize a JSON
 * request body through ReadQueryParams. The lambda then calls ReportHandlers, and the WriteTo
 * overloads write the resulting Response through an adapter. Each call to Configure adds another
 * full set of routes.
 */
#region

using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using System.Web.Routing;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters;

#endregion

namespace GrapeCity.ActiveReports.Web.Internal
{
  internal static class ViewerRoutes
  {
    /// <summary>
    /// The prefix is joined directly to each template, so "api" yields
    /// "api/reports/{reportId}/info". System.Web route parsing throws if the combined URL starts
    /// with "/" or "~".
    /// </summary>
    public static void Configure(HttpApplication app, ReportingServices config, string prefix)
    {
      Route(prefix + "/reports/{reportId}/info", async (ctx, data) => {
        await ReportHandlers.GetReportInfo(data.Values["reportId"].ToString(), config).WriteTo(ctx.Response);
      });

      Route(prefix + "/reports/{reportId}/values", async (ctx, data) => {
        var reportId = (string) data.Values["reportId"];
        // The parameters come from the JSON request body, not from the URL.
        var query = await ReadQueryParams<ReportHandlers.ParameterValuesQuery>(ctx.Request);
        await ReportHandlers.ReportParameterValues(reportId, query, config).WriteTo(ctx.Response);
      });

      Route(prefix + "/reports/{reportId}/render", async (ctx, data) => {
        var reportId = (string) data.Values["reportId"];
        var settings = await ReadQueryParams<RenderSettings>(ctx.Request);
        await ReportHandlers.Render(reportId, settings, config).WriteTo(ctx.Response);
      });

      Route(prefix + "/reports/{viewId}/progress", async (ctx, data) => {
        // Routes under reports/{viewId} and view/ convert the segment to Id<RenderTask>. Routes
        // under session/ use Id<DocumentTask>.
        await ReportHandlers.Progress((Id<RenderTask>) (string) data.Values["viewId"], config).WriteTo(ctx.Response);
      });

      Route(prefix + "/reports/{viewId}/cancel", async (ctx, data) => {
        await ReportHandlers.Cancel((Id<RenderTask>) (string) data.Values["viewId"], config).WriteTo(ctx.Response);
      });

      Route(prefix + "/view/{viewId}/toc", async (ctx, data) => {
        // Compression is a plain substring test on Accept-Encoding. "gzip, deflate" gives true. A
        // missing header gives null and so false, and the response is then written without
        // deflate.
        var cp = ctx.Request.Headers["Accept-Encoding"]?.Contains("deflate") ?? false;
        await ReportHandlers.GetToc((Id<RenderTask>) (string) data.Values["viewId"], config).WriteTo(ctx.Response, cp);
      });

      Route(prefix + "/view/{viewId}/bookmark/{bookmark}", async (ctx, data) => {
        var rid = (string) data.Values["viewId"];
        var bid = (string) data.Values["bookmark"];
        await ReportHandlers.ResolveBookmark((Id<RenderTask>) rid, bid, config).WriteTo(ctx.Response);
      });

      Route(prefix + "/view/{viewId}/page/{pageIndex}", async (ctx, data) => {
        var cp = ctx.Request.Headers["Accept-Encoding"]?.Contains("deflate") ?? false;
        var vid = (string) data.Values["viewId"];
        // int.Parse throws FormatException on a non-numeric segment because the route has no
        // constraint; "3" becomes 3.
        var pidx = int.Parse((string) data.Values["pageIndex"]);
        await ReportHandlers.GetPage((Id<RenderTask>) vid, pidx, config).WriteTo(ctx.Response, cp);
      });

      // The extra "delayed" segment gives this template a different segment count from the plain
      // page route, so the two never match the same URL.
      Route(prefix + "/view/{viewId}/page/{pageIndex}/delayed", async (ctx, data) => {
        var cp = ctx.Request.Headers["Accept-Encoding"]?.Contains("deflate") ?? false;
        var vid = (string) data.Values["viewId"];
        var pidx = int.Parse((string) data.Values["pageIndex"]);
        await ReportHandlers.RenderedDelayed((Id<RenderTask>) vid, pidx, config).WriteTo(ctx.Response, cp);

      });

      // The catch-all parameter takes the remainder of the path, slashes included, so
      // ".../resource/img/a.png" gives "img/a.png".
      Route(prefix + "/view/{viewId}/resource/{*resourceId}", async (ctx, data) => {
        var vid = (string) data.Values["viewId"];
        var resID = (string) data.Values["resourceId"];
        await ReportHandlers.Resource((Id<RenderTask>) vid, resID, config, true).WriteTo(ctx.Response);
      });

      Route(prefix + "/reports/{reportId}/export/{exportType}", async (ctx, data) => {
        var reportId = (string) data.Values["reportId"];
        var exportType = (string) data.Values["exportType"];
        var settings = await ReadQueryParams<RenderSettings>(ctx.Request);
        await ReportHandlers.ExportReport(reportId, exportType, settings, config).WriteTo(ctx.Response);
      });

      Route(prefix + "/session/{documentId}/renderview", async (ctx, data) => {
        var documentId = (string) data.Values["documentId"];
        var settings = await ReadQueryParams<RenderSettings>(ctx.Request);
        await ReportHandlers.RenderView((Id<DocumentTask>) documentId, settings, config).WriteTo(ctx.Response);
      });

      Route(prefix + "/session/{documentId}/interactivity", async (ctx, data) => {
        var documentId = (string) data.Values["documentId"];
        var settings = await ReadQueryParams<RenderSettings>(ctx.Request);
        await ReportHandlers.GetInteractivity((Id<DocumentTask>) documentId, settings, config).WriteTo(ctx.Response);
      });

      Route(prefix + "/session/{documentId}/filters/values", async (ctx, data) => {
        var documentId = (string) data.Values["documentId"];
        var query = await ReadQueryParams<UniqueValuesQuery>(ctx.Request);
        await ReportHandlers.GetUniqueValues((Id<DocumentTask>) documentId, query, config).WriteTo(ctx.Response);
      });

      Route(prefix + "/session/{documentId}/export/{exportType}", async (ctx, data) => {
        var documentId = (string) data.Values["documentId"];
        var exportType = (string) data.Values["exportType"];
        var settings = await ReadQueryParams<RenderSettings>(ctx.Request);
        // Unlike ExportReport, this call passes config before settings.
        await ReportHandlers.ExportDocument((Id<DocumentTask>) documentId, exportType, config, settings).WriteTo(ctx.Response);
      });

      Route(prefix + "/session/{documentId}/close", async (ctx, data) => {
        await ReportHandlers.ClearSession((Id<DocumentTask>) (string) data.Values["documentId"], config).WriteTo(ctx.Response);
      });

      Route(prefix + "/session/{documentId}/keepalive", async (ctx, data) => {
        await ReportHandlers.KeepAlive((Id<DocumentTask>) (string) data.Values["documentId"], config).WriteTo(ctx.Response);
      });

      Route(prefix + "/export/{exportId}/{reportId}", async (ctx, data) => {
        await ReportHandlers.ExportResult((Id<RenderTask>) (string) data.Values["exportId"], config).WriteTo(ctx.Response);
      });

      Route(prefix + "/language", async (ctx, data) => {
        // The Accept-Language header is returned as is. Headers.Get yields null when the header is
        // absent.
        await Response.Ok(new {
          locale = ctx.Request.Headers.Get("Accept-Language")
        }).WriteTo(ctx.Response);
      });

      Route(prefix + "/windows/{webViewerId}/removeViewer", async (ctx, data) => {
        var id = (string) data.Values["webViewerId"];
        // TryRemove tolerates an unknown id, so removing an unregistered viewer still returns
        // Success.
        ReportRegistry.Instance.Reports.TryRemove(id, out _);
        ReportRegistry.Instance.Resolvers.TryRemove(id, out _);
        await Response.Success.WriteTo(ctx.Response);
      });
    }

  
    /// <summary>
    /// Routes are added without names, and System.Web tries them in registration order, using the
    /// first one that matches.
    /// </summary>
    private static void Route(string url, Func<HttpContext, RouteData, Task> route)
    {
      RouteTable.Routes.Add(new System.Web.Routing.Route(url, new DelegateRouteHandler(route)));
    }

    private class DelegateRouteHandler: IRouteHandler
    {
      private readonly Func<HttpContext, RouteData, Task> _routeHandler;
      public DelegateRouteHandler(Func<HttpContext, RouteData, Task> context)
      {
        _routeHandler = context;
      }

      /// <summary>
      /// Routing calls this for each matched request, so every request gets its own handler holding
      /// its own RouteData.
      /// </summary>
      public IHttpHandler GetHttpHandler(RequestContext requestContext)
      {
        return new DelegateHttpHandler(_routeHandler, requestContext.RouteData);
      }
    }

    private class DelegateHttpHandler : HttpTaskAsyncHandler
    {
      private readonly Func<HttpContext, Task> _routeHandler;
      public DelegateHttpHandler(Func<HttpContext, RouteData, Task> context, RouteData requestContextRouteData)
      {
        // The closure captures the RouteData, which lets ProcessRequestAsync pass the handler its
        // route values alongside the HttpContext.
        _routeHandler = c => context(c, requestContextRouteData);
      }

      public override Task ProcessRequestAsync(HttpContext context)
      {
        return _routeHandler(context);
      }
    }

    /// <summary>
    /// Endpoints that do not negotiate compression use this overload, which always writes without
    /// deflate.
    /// </summary>
    private static Task WriteTo(this Response resp, HttpResponse response)
    {
      return resp.WriteTo(new HttpResponseAdapter(response), false);
    }
    private static Task WriteTo(this Response resp, HttpResponse response, bool def)
    {
      return resp.WriteTo(new HttpResponseAdapter(response), def);
    }

    private static async Task<T> ReadQueryParams<T>(HttpRequest request)
    {
      // Disposing the reader also closes the request InputStream, so the body can be read only
      // once per request. An empty body makes JsonSerializer throw a JsonException, while a
      // literal "null" body yields default(T).
      using var reader = new StreamReader(request.InputStream);
      var str = await reader.ReadToEndAsync();
      return JsonSerializer.Deserialize<T>(str, JsonOptions.JsonSerializerOptions);
    }
  }
}
