using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Serializer
{
	/// <summary>
	/// Disposes an AppDomain created for preview, flushing assembly resolution
	/// diagnostics collected by the bundled VSIX assembly resolver before the unload.
	/// </summary>
	internal sealed class PreviewDomain : IDisposable
	{
		private readonly bool _resolverInstalled;

		/// <summary>
		/// All preview resolution notes (missing dependencies and fallback versions),
		/// errors first, then warnings. Used to enrich the run failure.
		/// </summary>
		public string[] ResolverMessages { get; private set; } = Array.Empty<string>();

		public PreviewDomain( AppDomain domain, bool resolverInstalled )
		{
			Domain = domain;
			_resolverInstalled = resolverInstalled;
		}

		public AppDomain Domain { get; }

		public void Dispose()
		{
			// Resolver messages are read before the unload, while the domain is still reachable.
			// Errors come first, then warnings.
			if( _resolverInstalled )
			{
				try
				{
					string[] errors = VsixAssemblyResolver.GetErrors( Domain );
					string[] warnings = VsixAssemblyResolver.GetWarnings( Domain );
					ResolverMessages = errors.Concat( warnings ).ToArray();
					WriteJoined( errors, warning: false );
					WriteJoined( warnings, warning: true );
				}
				catch( Exception ex )
				{
					ActivityLogWriter.Write( string.Format( "Cannot read the preview domain resolver errors: {0}", ex ) );
				}
			}
			// Unload failures are logged rather than thrown, so disposing in a finally block never
			// replaces the run error.
			try
			{
				AppDomain.Unload( Domain );
			}
			catch( Exception ex )
			{
				ActivityLogWriter.Write( string.Format( "Cannot unload the preview domain: {0}", ex ) );
			}
		}

		private static void WriteJoined( string[] messages, bool warning )
		{
			// Joins the messages with blank lines into one log entry per kind. An empty list logs
			// nothing.
			if( messages.Length > 0 )
				ActivityLogWriter.Write( string.Join( Environment.NewLine + Environment.NewLine, messages ), warning );
		}
	}
}
