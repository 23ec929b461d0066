/*
 * Starts a socket-based HTTP server on the given port that hosts the query designer and resolves
 * every request to the one supplied service; the caller owns the returned server.
 */
using System;
using System.Reflection;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
internal static class QueryDesignerLauncher
{
	public static IDisposable Start(
		IQueryService service,
		int port,
		Assembly resourceAssembly)
	{
		return new SocketServer(new QueryDesignerHost(context => service, resourceAssembly), new HttpHostOptions
		{
			Port = port
		});
	}
}
}
