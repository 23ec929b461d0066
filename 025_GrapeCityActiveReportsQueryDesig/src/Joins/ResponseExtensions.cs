/*
 * Runs one request from a packet channel through the router. It answers with a plain-text 404 when
 * the router returns false, and with 500 when handling throws.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal static class ResponseExtensions
{
    public static void ProcessRequest(this IPacketChannel connection, Expressions.IRequestHandler router, HttpHostOptions options)
    {
        HttpContextAdapter context = new HttpContextAdapter(connection, options);
        IHttpResponse response = context.Response;
        // The output stream is disposed on both the success path and the error path.
        using (response.OutputStream)
        {
            try
            {
                if (!router.ProcessRequest(context))
                {
                    response.StatusCode = 404;
                    response.StatusDescription = "Not found";
                    response.ContentType = "text/plain";
                    response.Write("Resource not found!");
                }
                response.Flush();
                response.End();
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, goes to stderr; the response body
                // carries only a generic message.
                Console.Error.WriteLine(ex);
                // The error path sets the status and writes text without calling Flush or End, and
                // then the stream is disposed.
                response.StatusCode = 500;
                response.ContentType = "text/plain";
                response.Write("Internal server error");
            }
        }
    }
}
