/*
 * Registers ASP.NET Core routes whose handlers take one typed argument, or none, and return an
 * ApiResult that is then written to the response. POST handlers receive the request body
 * deserialized to T. GET and DELETE handlers receive the value of the route's placeholder.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	using System.Text.RegularExpressions;

	using GrapeCity.ActiveReports.Rdl.Json;

	using Microsoft.AspNetCore.Builder;
	using Microsoft.AspNetCore.Http;
	using Microsoft.AspNetCore.Routing;

	internal static class RouteBuilderExtensions
	{
		/// <summary>
		/// The match is greedy from the first "{" to the last "}", so these helpers rely on each
		/// route holding a single placeholder.
		/// </summary>
		private static Regex routeArgsExp = new Regex(@"\{.+\}", RegexOptions.Compiled);

		public static IRouteBuilder Post<T>(this IRouteBuilder builder, string route, System.Func<T, ApiResult> handler)
		{
			return builder.MapPost(route, async (context) =>
			{
				var obj = await context.Request.Body.DeserializeAsync<T>();
				await handler(obj).WriteTo(context.Response);
			});
		}

		public static IRouteBuilder Get<T>(this IRouteBuilder builder, string route, System.Func<T, ApiResult> handler)
		{
			// The name is computed once, at registration: "reports/{id}" gives "id".
			var routeArgumentName = routeArgsExp.Match(route).Groups[0].Value.Trim('{', '}');
			return builder.MapGet(route, async (context) =>
			{
				// This is a direct cast, so it throws InvalidCastException when the stored route
				// value is not a T. Values parsed from the URL are strings.
				var routeValue = (T)context.GetRouteValue(routeArgumentName);
				await handler(routeValue).WriteTo(context.Response);
			});
		}

		public static IRouteBuilder Delete<T>(this IRouteBuilder builder, string route, System.Func<T, ApiResult> handler)
		{
			var routeArgumentName = routeArgsExp.Match(route).Groups[0].Value.Trim('{', '}');
			return builder.MapDelete(route, async (context) =>
			{
				var routeValue = (T)context.GetRouteValue(routeArgumentName);
				await handler(routeValue).WriteTo(context.Response);
			});
		}

		public static IRouteBuilder Get(this IRouteBuilder builder, string route, System.Func<ApiResult> handler)
		{
			return builder.MapGet(route, async (context) => await handler().WriteTo(context.Response));
		}
	}
}
