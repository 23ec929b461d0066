/*
 * Catches exceptions thrown further down the request pipeline and writes those whose source ends
 * with the viewer name as a JSON error body with status 500; any other exception is rethrown.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Viewer.Endpoints
{
  using GrapeCity.ActiveReports.Export.Pdf.Page;
  using Microsoft.AspNetCore.Builder;
  using Microsoft.AspNetCore.Http;
  using System.Text.Json;
  using System.Threading.Tasks;
  using System;
  using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
  using GrapeCity.ActiveReports.Web.Viewer;
  using GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters;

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
        // The bare throw keeps the original stack trace for outer handlers.
        if (ex.Source.EndsWith("ActiveReports.Web.Viewer"))
          await HandleViewerException(context, ex);
        else
          throw;
      }
    }

    private static async Task HandleViewerException(HttpContext context, Exception ex)
    {
      // Content type and status must be set before WriteAsync starts sending the response.
      context.Response.ContentType = "application/json";
      context.Response.StatusCode = 500; // default: internal server error
      await context.Response.WriteAsync(JsonSerializer.Serialize(ex.GetErrorInfo(),
        JsonOptions.JsonSerializerOptions));
    }
  }
}
