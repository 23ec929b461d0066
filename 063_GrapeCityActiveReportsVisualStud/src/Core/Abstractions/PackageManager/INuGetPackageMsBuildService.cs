/*
 * Edits NuGet package references in a project file by path, and updates a packages config entry by
 * name and version.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager
{
    public interface INuGetPackageMsBuildService
    {
        /// <summary>
        /// The logger is optional and defaults to null, so callers that need no reports of
        /// reference changes can omit it.
        /// </summary>
        Task AddPackageReferencesAsync(
            string projectPath,
            IDictionary<string, string> packages,
            IReferencesLogger logger = null);

        Task RemovePackageReferencesAsync(
            string projectPath,
            IDictionary<string, string> packages,
            IReferencesLogger logger = null);

        Task UpdatePackagesConfigAsync(
            string projectPath,
            string packageName,
            string packageVersion);
    }
}
