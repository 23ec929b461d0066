/*
 * Exposes an IPackageQueryService through the INugetPackageQueryService interface by forwarding
 * both queries to the wrapped service. The project GUID and cancellation token pass through
 * unchanged, so results and failures come straight from the inner service.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Core.DI
{
    using GrapeCity.ActiveReports.VisualStudio;
    using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
    using NuGet.VisualStudio.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    internal sealed class LegacyNugetPackageQueryServiceAdapter : INugetPackageQueryService
    {
        /// <summary>
        /// Supplied by DIContainer as the singleton package query service.
        /// </summary>
        private readonly IPackageQueryService _inner;

        public LegacyNugetPackageQueryServiceAdapter(IPackageQueryService inner)
        {
            _inner = inner;
        }

        public Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(Guid projectGuid,
            CancellationToken cancellationToken)
        {
            return _inner.GetInstalledPackagesAsync(projectGuid, cancellationToken);
        }

        public Task<IEnumerable<string>> GetInstalledPackageNamesAsync(Guid projectGuid,
            CancellationToken cancellationToken)
        {
            // The shown extension method for IPackageQueryService derives the names as the package
            // IDs, and returns an empty sequence when the package list is null.
            return _inner.GetInstalledPackageNamesAsync(projectGuid, cancellationToken);
        }
    }
}
