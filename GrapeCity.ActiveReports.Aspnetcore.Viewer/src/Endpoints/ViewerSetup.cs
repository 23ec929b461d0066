/*
 * Registers the report viewer's HTTP API on an ASP.NET Core pipeline: an error-handling middleware
 * is added first, then a router whose routes, all under the given prefix, read ids from route
 * values, optionally deserialize a JSON body, call the matching ReportHandlers method with the
 * shared ReportingServices config and write the returned Response. Writing goes through private
 * adapters that expose HttpResponse and its headers as IHttpResponse and IHeaders. The toc, page
 * and delayed page routes request deflate when the client's Accept-Encoding mentions it; all other
 * routes pass false. Requests matching no route reach a default handler that echoes the request as
 * text.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Primitives;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer.Endpoints
{
	internal static class ViewerSetup
	{
		public static void Configure(IApplicationBuilder app, ReportingServices config, string prefix)
		{
			// Added before UseRouter, so in the pipeline it sits outside the router and every
			// routed request passes through it.
			app.UseMiddleware<ErrorHandlingMiddleware>();
			app.UseRouter(r =>
			{
				// Runs only when no mapped template matches, writing text such as "Verb =  GET -
				// Path = /x - Route values - ".
				r.DefaultHandler = new RouteHandler(context =>
				{
					var request = context.Request;

					return context.Response.WriteAsync(
						$"Verb =  {request.Method.ToUpperInvariant()} - " +
						$"Path = {request.Path} - Route values - {string.Join(", ", context.GetRouteData().Values)}");
				});

				// The null-forgiving operators rely on the template: a request reaches this
				// handler only if the reportId segment was present.
				r.MapGet(prefix + "/reports/{reportId}/info", async context => await ReportHandlers.GetReportInfo(context.GetRouteValue("reportId")!.ToString()!, config).WriteTo(context.Response));
				r.MapPost(prefix + "/reports/{reportId}/values", context => ReportParameter(context, config));
				r.MapPost(prefix + "/reports/{reportId}/render", async context => await ReportHandlers.Render(context.GetRouteValue("reportId")!.ToString()!, await TryGetRequestData<RenderSettings>(context.Request), config).WriteTo(context.Response));
				r.MapGet(prefix + "/reports/{renderTaskId}/progress", async context => await ReportHandlers.Progress(Id<RenderTask>.Parse(context.GetRouteValue("renderTaskId")!.ToString()!), config).WriteTo(context.Response));
				r.MapPost(prefix + "/reports/{renderTaskId}/cancel", async context => await ReportHandlers.Cancel((Id<RenderTask>)(string)context.GetRouteValue("renderTaskId"), config).WriteTo(context.Response));
				r.MapGet(prefix + "/view/{viewId}/toc", async context => await ReportHandlers.GetToc((Id<RenderTask>)(string)context.GetRouteValue("viewId"), config).WriteTo(context.Response, context.CanDeflate()));
				r.MapGet(prefix + "/view/{viewId}/bookmark/{bookmark}", async context => await ReportHandlers.ResolveBookmark(
					(Id<RenderTask>)(string)context.GetRouteValue("viewId"), context.GetRouteValue("bookmark")!.ToString()!, config).WriteTo(context.Response));
				// The int constraint means non-numeric page segments never match this route, so
				// GetRouteInt normally parses successfully here.
				r.MapGet(prefix + "/view/{viewId}/page/{pageIndex:int}", async context => await ReportHandlers.GetPage(
					(Id<RenderTask>)(string)context.GetRouteValue("viewId"), context.GetRouteInt("pageIndex"), config).WriteTo(context.Response, context.CanDeflate()));
				r.MapGet(prefix + "/view/{viewId}/page/{pageIndex:int}/delayed", async context => await ReportHandlers.RenderedDelayed((Id<RenderTask>)(string)context.GetRouteValue("viewId"), context.GetRouteInt("pageIndex"), config).WriteTo(context.Response, context.CanDeflate()));
				r.MapGet(prefix + "/view/{viewId}/resource/{resourceId}", async context => await ReportHandlers.Resource((Id<RenderTask>)(string)context.GetRouteValue("viewId"), context.GetRouteValue("resourceId")!.ToString()!, config, true).WriteTo(context.Response));

				r.MapPost(prefix + "/reports/{reportId}/export/{exportType}", async context => await ReportHandlers.ExportReport(context.GetRouteValue("reportId")!.ToString()!, context.GetRouteValue("exportType")!.ToString()!, await TryGetRequestData<RenderSettings>(context.Request), config).WriteTo(context.Response));
				r.MapPost(prefix + "/session/{documentId}/renderview", async context => await ReportHandlers.RenderView((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), await TryGetRequestData<RenderSettings>(context.Request), config).WriteTo(context.Response));
				r.MapPost(prefix + "/session/{documentId}/interactivity", async context => await ReportHandlers.GetInteractivity((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), await TryGetRequestData<RenderSettings>(context.Request), config).WriteTo(context.Response));
				r.MapPost(prefix + "/session/{documentId}/filters/values", async context => await ReportHandlers.GetUniqueValues((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), await TryGetRequestData<UniqueValuesQuery>(context.Request), config).WriteTo(context.Response));
				r.MapPost(prefix + "/session/{documentId}/export/{exportType}", async context => await ReportHandlers.ExportDocument((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), context.GetRouteValue("exportType")!.ToString()!, config, await TryGetRequestData<RenderSettings>(context.Request)).WriteTo(context.Response));
				r.MapPost(prefix + "/session/{documentId}/close", async context => await ReportHandlers.ClearSession((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), config).WriteTo(context.Response));
				r.MapPost(prefix + "/session/{documentId}/keepalive", async context => await ReportHandlers.KeepAlive((Id<DocumentTask>)(string)context.GetRouteValue("documentId"), config).WriteTo(context.Response));
				// The reportId segment must be present for the route to match, but only exportId
				// is passed to the handler.
				r.MapGet(prefix + "/export/{exportId}/{reportId}", async context => await ReportHandlers.ExportResult((Id<RenderTask>)(string)context.GetRouteValue("exportId"), config).WriteTo(context.Response));
				// Returns the first Accept-Language value with line-break sequences stripped, or
				// an empty string when the header is absent.
				r.MapGet(prefix + "/language", async context => await Response.Ok(new { language = context.Request.Headers["Accept-Language"].Count > 0 ? RemoveNewLines(context.Request.Headers["Accept-Language"][0]) : "" }).WriteTo(context.Response));
			});
		}

		/// <summary>
		/// Removes raw CR and LF, their two-character escape text and their percent-encoded forms
		/// in both letter cases. For example, "en-US%0D%0Ax" loses "%0D" and then "%0A", giving
		/// "en-USx".
		/// </summary>
		private static string RemoveNewLines(string input) => input
			.Replace("\r", string.Empty)
			.Replace("\\r", string.Empty)
			.Replace("%0d", string.Empty)
			.Replace("%0D", string.Empty)
			.Replace("\n", string.Empty)
			.Replace("\\n", string.Empty)
			.Replace("%0a", string.Empty)
			.Replace("%0A", string.Empty);

		/// <summary>
		/// Checks only the first header value, as a substring, so "gzip, deflate" yields true; a
		/// missing header yields false.
		/// </summary>
		private static bool CanDeflate(this HttpContext context) => context.Request.Headers["Accept-Encoding"].Count > 0 && RemoveNewLines(context.Request.Headers["Accept-Encoding"][0]).Contains("deflate");

		/// <summary>
		/// Reads the whole body into a string before deserializing with the shared options. Because
		/// the body stream can be read only once, each handler calls this at most once. Disposing
		/// the reader also disposes the request body stream. An empty body makes the deserializer
		/// throw, and exceptions are not caught here. A literal "null" body returns null despite
		/// the null-forgiving operator.
		/// </summary>
		private static async Task<T?> TryGetRequestData<T>(HttpRequest request)
		{
			using var reader = new StreamReader(request.Body);
			var bodyContent = await reader.ReadToEndAsync();
			return JsonSerializer.Deserialize<T>(bodyContent, JsonOptions.JsonSerializerOptions)!;
		}

		/// <summary>
		/// A missing or non-numeric value yields 0 instead of throwing.
		/// </summary>
		private static int GetRouteInt(this HttpContext context, string routeValue) => int.TryParse((string)context.GetRouteValue(routeValue), out var result) ? result : 0;
		/// <summary>
		/// Same flow as the inline routes: reportId from the route, parameter query from the JSON
		/// body, and the result written to the response.
		/// </summary>
		private static async Task ReportParameter(HttpContext context, ReportingServices config)
		{
			var reportIdValue = (string)context.GetRouteValue("reportId");
			var reportRoot = ReportHandlers.ReportParameterValues(reportIdValue, await TryGetRequestData<ReportHandlers.ParameterValuesQuery>(context.Request), config);
			await reportRoot.WriteTo(context.Response);
		}
		/// <summary>
		/// The overload for routes that never compress; it is equivalent to passing useDeflate
		/// false.
		/// </summary>
		private static Task WriteTo(this Response response, HttpResponse httpResponse) => response.WriteTo(new HttpResponseAdapter(httpResponse), false);
		private static Task WriteTo(this Response response, HttpResponse httpResponse, bool useDeflate) => response.WriteTo(new HttpResponseAdapter(httpResponse), useDeflate);

		/// <summary>
		/// A new adapter is created on each write and forwards status, content type, body and text
		/// writes directly to the wrapped HttpResponse.
		/// </summary>
		private class HttpResponseAdapter : IHttpResponse
		{
			private readonly HttpResponse _httpResponse;
			private IHeaders? _headers;

			public HttpResponseAdapter(HttpResponse httpResponse)
			{
				_httpResponse = httpResponse;
			}

			public int StatusCode
			{
				get => _httpResponse.StatusCode;
				set => _httpResponse.StatusCode = value;
			}

			public string ContentType
			{
				get => _httpResponse.ContentType;
				set => _httpResponse.ContentType = value;
			}

			public Stream Body => _httpResponse.Body;

			public Task WriteAsync(string serializeObject) => _httpResponse.WriteAsync(serializeObject);

			/// <summary>
			/// The header adapter is created on first access and reused for the rest of this
			/// response.
			/// </summary>
			public IHeaders Headers => _headers ??= new HeaderDictionaryAdapter(_httpResponse.Headers);
		}

		private class HeaderDictionaryAdapter : IHeaders
		{
			private readonly IHeaderDictionary _httpResponseHeaders;

			public HeaderDictionaryAdapter(IHeaderDictionary httpResponseHeaders)
			{
				_httpResponseHeaders = httpResponseHeaders;
			}

			/// <summary>
			/// Reads and writes replace the header through the underlying dictionary's indexer.
			/// </summary>
			public string this[string key]

			{
				get => _httpResponseHeaders[key];
				set => _httpResponseHeaders[key] = value;
			}

			/// <summary>
			/// Append adds values to any existing ones under the key rather than replacing them as
			/// the indexer setter does.
			/// </summary>
			public void Add(string contentDisposition, string[] strings) => _httpResponseHeaders.Append(contentDisposition, strings);
		}
	}
}
