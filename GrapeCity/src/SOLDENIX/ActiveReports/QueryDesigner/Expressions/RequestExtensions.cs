/*
 * Runs one request through a handler over a packet channel and always disposes the response stream
 * at the end. A handler that returns false gets a 404 reply, and an exception gets a 500 reply
 * that is logged to stderr.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal static class RequestExtensions
	{
		public static void ProcessRequest(this IPacketChannel channel, IRequestHandler handler, HttpHostOptions settings)
		{
			HostContext httpContext = new HostContext(channel, settings);
			HostResponse response = httpContext.Response;
			// The stream is captured before the handler runs so that the finally block can dispose
			// it even when the handler throws.
			Stream outputStream = response.OutputStream;
			try
			{
				if (!handler.ProcessRequest(httpContext))
				{
					response.StatusCode = 404;
					response.StatusDescription = StringResolver.GetString(60074);
					response.ContentType = StringResolver.GetString(60068);
					response.Write(StringResolver.GetString(60095));
				}
				response.Flush();
				response.End();
			}
			catch (Exception arg)
			{
				Console.Error.WriteLine(arg);
				response.StatusCode = 500;
				response.ContentType = StringResolver.GetString(60068);
				response.Write("Internal Server Error");
			}
			finally
			{
				if (outputStream != null)
				{
					outputStream.Dispose();
				}
			}
		}
	}
}
