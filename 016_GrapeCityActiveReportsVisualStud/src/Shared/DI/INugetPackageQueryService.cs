/*
 * Queries NuGet package state for a project, either as full installed-package records for a
 * project GUID or as package names for an EnvDTE project. Both calls accept a cancellation token.
 */
using EnvDTE;
using NuGet.VisualStudio.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Shared.DI
{
    public interface INugetPackageQueryService
    {
        Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(Guid projectGuild, CancellationToken cancellationToken);
        Task<IEnumerable<string>> GetInstalledPackageNamesAsync(Project project, CancellationToken cancellationToken);
    }
}
