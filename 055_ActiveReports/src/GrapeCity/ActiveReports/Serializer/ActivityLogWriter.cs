/*
 * Posts a message to the Visual Studio activity log as an error, or as a warning when `warning` is
 * true, without blocking the caller; any exception thrown while scheduling is discarded.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;

namespace GrapeCity.ActiveReports.Serializer
{
	/// <summary>
	/// Writes runtime errors and warnings to the Visual Studio activity log.
	/// </summary>
	internal static class ActivityLogWriter
	{
		public const string Source = "ActiveReports";

		public static void Write( string message, bool warning = false )
		{
			try
			{
				ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
				{
					// The activity log is written on the main thread, so the task switches there
					// before logging.
					await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
					if( warning )
						ActivityLog.LogWarning( Source, message );
					else
						ActivityLog.LogError( Source, message );
				}).FileAndForget("activereports/activitylog/write");
			}
			catch
			{
			}
		}
	}
}
