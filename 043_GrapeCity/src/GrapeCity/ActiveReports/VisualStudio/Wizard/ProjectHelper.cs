using EnvDTE;
using Microsoft;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    internal static class ProjectHelper
    {
        /// <summary>
        /// Returns an empty string for a null project, a missing property or any failed read.
        /// </summary>
        private static string GetPropertyValue(Project project, string name)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetPropertyValue));

            if (project == null)
            {
                return string.Empty;
            }

            try
            {
                return (string)project.Properties.Item(name).Value;
            }
            catch
            {
            }

            return string.Empty;
        }

        private static bool IsCpsProject(this IVsHierarchy hierarchy)
        {
            Requires.NotNull(hierarchy, nameof(hierarchy));
            return hierarchy.IsCapabilityMatch("CPS");
        }

        /// <summary>
        /// True only when the solution resolves the project (return code 0) and its hierarchy has
        /// the CPS capability.
        /// </summary>
        public static bool IsNewSdkStyle(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsNewSdkStyle));

            IVsHierarchy hv;

            return ((IVsSolution)Package.GetGlobalService(typeof(IVsSolution)))
                .GetProjectOfUniqueName(project.UniqueName, out hv) == 0 &&
                   hv.IsCpsProject();
        }

        /// <summary>
        /// Only SDK-style projects can count as netcoreapp. TargetFrameworks is checked first and
        /// TargetFrameworkMoniker is the single-target fallback.
        /// </summary>
        public static bool IsNetcoreApp(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsNetcoreApp));

            // not new csproj, not netcore
            if (!IsNewSdkStyle(project))
            {
                return false;
            }

            // There is an inconsistency in the OOB CSharpProjectService.Hierarchy.cs: the
            // 'TargetFrameworkMoniker' property can be outdated. As TargetFrameworkMoniker isn't written
            // back to the .csproj anymore, it can be stale by now.
            foreach (var moniker in GetTargetFrameworks(project))
            {
                // Case-insensitive prefix match: "netcoreapp3.1" matches, "netstandard2.0" does
                // not.
                if (moniker.StartsWith("netcoreapp", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            // this loop didn't find any netcoreapp to populate TargetFrameworks
            // need to check if netcoreapp is the single target
            return HasNetCoreAppTarget(project);
        }

        /// <summary>
        /// Returns an empty array when the property is missing or empty. "net472;netcoreapp3.1"
        /// gives two entries, and Split keeps any spaces.
        /// </summary>
        internal static string[] GetTargetFrameworks(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetTargetFrameworks));

            var targetFrameworks = GetPropertyValue(project, "TargetFrameworks");
            if (!string.IsNullOrEmpty(targetFrameworks))
            {
                // multiple target frameworks (eg netcoreapp1.1;netstandard1.6)
                return targetFrameworks.Split(';');
            }

            return new string[0];
        }

        private static bool HasNetCoreAppTarget(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(HasNetCoreAppTarget));
            // Substring match after lowercasing, so ".NETCoreApp,Version=v3.1" matches. A missing
            // property or null value throws to the caller.
            return project.Properties.Item("TargetFrameworkMoniker").Value.ToString().ToLower().Contains("netcoreapp");
        }
    }
}
