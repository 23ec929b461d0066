using EnvDTE;
using NuGet.VisualStudio.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Core.DI
{
    public interface INugetPackageQueryService
    {
        /// <summary>
        /// Retrieves the installed packages for the specified project.
        /// </summary>
        /// <param name="projectGuild">The unique identifier of the project.</param>
        /// <param name="cancellationToken"> The cancellation token.</param>
        /// <returns>A collection of installed NuGet packages.</returns>
        Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(Guid projectGuild, CancellationToken cancellationToken = default);

        /// <summary>
        ///  Retrieves the names of the installed packages for the specified project.
        /// </summary>
        /// <param name="projectGuild">The unique identifier of the project.</param>
        /// <param name="cancellationToken"> The cancellation token.</param>
        /// <returns>An enumerable of NET package names.</returns>
        Task<IEnumerable<string>> GetInstalledPackageNamesAsync(Guid projectGuild, CancellationToken cancellationToken = default);
    }
}
