/*
 * Tells whether a DTE project is an SDK-style .NET Core app. It first requires the CPS capability
 * on the project's solution hierarchy, then looks for a "netcoreapp" prefix in the
 * TargetFrameworks list. It falls back to TargetFrameworkMoniker if none is found. Every method
 * asserts the UI thread.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
	internal static class ProjectHelper
	{
		/// <summary>
		/// Returns an empty string for a null project, or when reading or casting the property
		/// fails.
		/// </summary>
		private static string GetPropertyValue(EnvDTE.Project project, string name)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetPropertyValue");
			if (project == null)
				return String.Empty;
			try
			{
				return (string)project.Properties.Item(name).Value;
			}
			catch
			{
			}
			return String.Empty;
		}

		private static bool IsCpsProject(this IVsHierarchy hierarchy)
		{
			Microsoft.Requires.NotNull(hierarchy, "hierarchy");
			return hierarchy.IsCapabilityMatch("CPS");
		}

		public static bool IsNewSdkStyle(EnvDTE.Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread("IsNewSdkStyle");
			var solution = (IVsSolution)Package.GetGlobalService(typeof(IVsSolution));
			// The hierarchy is tested only when the lookup returns S_OK; any other result gives
			// false.
			return solution.GetProjectOfUniqueName(project.UniqueName, out var hierarchy) == VSConstants.S_OK && hierarchy.IsCpsProject();
		}

		public static bool IsNetcoreApp(EnvDTE.Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread("IsNetcoreApp");
			if (!IsNewSdkStyle(project))
				return false;

			// For example, "net48;netcoreapp3.1" splits into two entries, and the second matches,
			// giving true.
			var targetFrameworks = GetTargetFrameworks(project);
			foreach (var framework in targetFrameworks)
			{
				if (framework.StartsWith("netcoreapp", StringComparison.OrdinalIgnoreCase))
					return true;
			}

			// Reached when no listed framework matches or none is listed; a lowercased substring
			// check lets a moniker such as ".NETCoreApp,Version=v3.1" match.
			return HasNetCoreAppTarget(project);
		}

		internal static string[] GetTargetFrameworks(EnvDTE.Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetTargetFrameworks");
			var tfms = GetPropertyValue(project, "TargetFrameworks");
			if (!string.IsNullOrEmpty(tfms))
				return tfms.Split(';');

			return Array.Empty<string>();
		}

		private static bool HasNetCoreAppTarget(EnvDTE.Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread("HasNetCoreAppTarget");
			// This read is not wrapped in a try, so a missing property throws to the caller.
			return project.Properties.Item("TargetFrameworkMoniker").Value.ToString().ToLower().Contains("netcoreapp");
		}
	}
}
