/*
 * Installs, checks and uninstalls NuGet packages for a project chosen by GUID, or installs one
 * package from a given feed source.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager
{
    public interface INugetPackageService
    {
        /// <summary>
        /// Success comes back as the bool and failure detail through the out error parameter, so
        /// callers check both.
        /// </summary>
        bool InstallFromRegistry(
            string repositoryKey,
            bool isPreRelease,
            bool ignoreDependencies,
            Guid projectGuid,
            IDictionary<string, string> packages,
            out Exception error);

        /// <summary>
        /// Unlike InstallFromRegistry, this targets the project through an IProjectContext rather
        /// than a GUID and takes one package name and version.
        /// </summary>
        bool InstallFromPublicFeed(
            string source,
            IProjectContext projectContext,
            string packageName,
            string version,
            bool ignoreDependencies,
            out Exception error);

        /// <summary>
        /// Only this member is asynchronous, returning ValueTask&lt;bool&gt;.
        /// </summary>
        ValueTask<bool> IsPackageInstalledAsync(
            Guid projectGuid,
            string packageName);

        bool UninstallPackage(
            Guid projectGuid,
            string packageName,
            out Exception error);
    }
}
