using Microsoft.Owin;
using Owin;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web.Routing;
using GrapeCity.ActiveReports.Rdl.Json;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;

namespace GrapeCity.ActiveReports.Aspnet.Designer.Routing
{
	static class OwinRouteExtensions
	{
		static Regex routeArgsExp = new Regex(@"\{.+\}", RegexOptions.Compiled);

		public static IAppBuilder Delete<T>(this IAppBuilder builder, string route, Func<T, ApiResult> handler)
		{
			// The pattern is greedy, so with two placeholders the whole span from the first brace
			// to the last is taken and trimmed; these helpers expect exactly one route argument,
			// and a route without braces yields an empty name.
			var routeArgumentName = routeArgsExp.Match(route).Groups[0].Value.Trim('{', '}');
			return builder.MapDelete(route, async context =>
			{
				// A null route value casts to null for reference types but throws for value types.
				var input = (T)context.GetRouteValue(routeArgumentName);
				await handler(input).WriteTo(context.Response);
			});
		}

		public static IAppBuilder Get<T>(this IAppBuilder builder, string route, Func<T, ApiResult> handler)
		{
			var routeArgumentName = routeArgsExp.Match(route).Groups[0].Value.Trim('{', '}');
			return builder.MapGet(route, async context =>
			{
				var input = (T)context.GetRouteValue(routeArgumentName);
				await handler(input).WriteTo(context.Response);
			});
		}

		public static IAppBuilder Get(this IAppBuilder builder, string route, Func<ApiResult> handler)
		{
			return builder.MapGet(route, async context =>
			{
				await handler().WriteTo(context.Response);
			});
		}

		public static IAppBuilder Post<T>(this IAppBuilder builder, string route, Func<T, ApiResult> handler)
		{
			return builder.MapPost(route, async context =>
			{
				// The whole request body is read as JSON into the handler's argument type.
				var input = await ReportJsonSerializer.DeserializeAsync<T>(context.Request.Body);
				await handler(input).WriteTo(context.Response);
			});
		}

		/// <summary>
		/// Adds support for arbitrary HTTP method specific endpoints
		/// </summary>
		public static IAppBuilder MapHttpMethod(this IAppBuilder app, string method, string routeUri, Func<IOwinContext, Task> handler)
		{
			var route = RouteTable.Routes.MapOwinRoute(routeUri.TrimStart('/'), config =>
			{
				// The route runs in its own pipeline, apart from the app's, so the error step is
				// added here. The next middleware is never invoked, so the handler ends the
				// pipeline for this route.
				config.Use<ErrorHandlingMiddleware>().Use(async (context, next) => await handler(context));
			});

			// Without this constraint the route would match every HTTP method, not just the one
			// requested.
			route.Constraints = new RouteValueDictionary { { "httpMethod", new HttpMethodConstraint(method) } };

			return app;
		}

		/// <summary>
		/// Adds support for HTTP Get specific endpoints
		/// </summary>
		public static IAppBuilder MapGet(this IAppBuilder app, string routeUri, Func<IOwinContext, Task> handler) => app.MapHttpMethod("GET", routeUri, handler);

		/// <summary>
		/// Adds support for HTTP Put specific endpoints
		/// </summary>
		public static IAppBuilder MapPut(this IAppBuilder app, string routeUri, Func<IOwinContext, Task> handler) => app.MapHttpMethod("PUT", routeUri, handler);

		/// <summary>
		/// Adds support for HTTP Post specific endpoints
		/// </summary>
		public static IAppBuilder MapPost(this IAppBuilder app, string routeUri, Func<IOwinContext, Task> handler) => app.MapHttpMethod("POST", routeUri, handler);


		/// <summary>
		///  Adds support for HTTP Delete specific endpoints
		///  </summary>
		public static IAppBuilder MapDelete(this IAppBuilder app, string routeUri, Func<IOwinContext, Task> handler) => app.MapHttpMethod("DELETE", routeUri, handler);

		/// <summary>
		/// Writes the designer's result (its status, content type and body) to the OWIN response.
		/// </summary>
		public static Task WriteTo(this ApiResult result, IOwinResponse response) =>
			result.WriteTo((status, contentType) =>
			{
				response.StatusCode = status;
				if (contentType != null) response.ContentType = contentType;
			}, response.Body);

		/// <summary>
		/// Returns the value for the named route parameter from the HttpRequest
		/// </summary>
		public static object GetRouteValue(this IOwinContext context, string name)
		{
			// Route data is resolved again from the global route table using the request context
			// stored in the OWIN environment.
			var request = context.Get<RequestContext>(typeof(RequestContext).FullName);
			var routeData = RouteTable.Routes.GetRouteData(request.HttpContext);
			// Route keys are matched only on the part before a colon, ignoring case, so a name
			// like "id:int" still answers "id". An absent key yields null.
			return routeData.Values.FirstOrDefault(kv => String.Equals(kv.Key.Split(':')[0], name, StringComparison.InvariantCultureIgnoreCase)).Value;
		}
	}
}
