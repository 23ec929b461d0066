using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters;
using Microsoft.Owin;

namespace GrapeCity.ActiveReports.Aspnet.Viewer.Middleware
{
    /// <summary>
    /// The OWIN viewer's error step (declared nowhere: written from ViewerRegistration, which puts it before the viewer's
    /// routes, as a raw OWIN middleware like the OWIN designer's): an exception that a route's handler lets out (a body
    /// that is no JSON, for one) answers 500 with the viewer's error info as JSON, as the viewer's own errors answer.
    /// </summary>
    internal class ErrorHandlingMiddleware
    {
        private readonly Func<IDictionary<string, object>, Task> _next;

        public ErrorHandlingMiddleware(Func<IDictionary<string, object>, Task> next)
        {
            _next = next;
        }

        public async Task Invoke(IDictionary<string, object> environment)
        {
            try
            {
                await _next(environment);
            }
            catch (Exception ex)
            {
                var response = new OwinContext(environment).Response;
                response.ContentType = "application/json";
                response.StatusCode = 500;
                await response.WriteAsync(JsonSerializer.Serialize(ex.GetErrorInfo(), JsonOptions.JsonSerializerOptions));
            }
        }
    }
}
