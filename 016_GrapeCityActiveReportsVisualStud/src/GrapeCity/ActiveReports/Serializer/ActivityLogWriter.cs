/*
 * Logs a message to the Visual Studio activity log under the shared source name, as a warning when
 * asked and as an error otherwise.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.Serializer
{
	/// <summary>
	/// Writes to the Visual Studio <b>ActivityLog.xml</b>.
	///
	/// Strictly best-effort: failures are swallowed.
	/// </summary>
	internal static class ActivityLogWriter
	{
		public const string Source = "ActiveReports";

		public static void Write(string message, bool warning = false)
		{
			try
			{
				ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
				{
					// The log call runs after switching to the main thread; Write returns without
					// waiting, because the task is filed and forgotten.
					await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
					if (warning)
						ActivityLog.LogWarning(Source, message);
					else
						ActivityLog.LogError(Source, message);
				}).FileAndForget("activereports/activitylog/write");
			}
			catch { }
		}
	}
}
