/*
 * Wraps the rest of the request pipeline and turns exceptions whose Source ends with
 * "ActiveReports.Web.Viewer" into a JSON error response with status 500, while any other exception
 * propagates unchanged.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Wrappers;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer.Middleware
{
	internal class ErrorHandlingMiddleware
	{
		private readonly RequestDelegate _next;

		public ErrorHandlingMiddleware(RequestDelegate next)
		{
			_next = next;
		}

		public async Task Invoke(HttpContext context)
		{
			try
			{
				await _next(context);
			}
			catch (Exception ex)
			{
				if (ex.Source.EndsWith("ActiveReports.Web.Viewer"))
				{
					await HandleExceptionAsync(context, ex);
				}
				else
				{
					// A bare rethrow keeps the original stack trace for outer handlers.
					throw;
				}
			}
		}

		private static async Task HandleExceptionAsync(HttpContext context, Exception ex)
		{
			context.Response.ContentType = "application/json";
			context.Response.StatusCode = 500;
			// The body is the exception's error info, serialized with the viewer's shared JSON
			// options.
			await context.Response.WriteAsync(JsonSerializer.Serialize(
				ex.GetErrorInfo(), 
				JsonOptions.JsonSerializerOptions));
		}
	}
}
