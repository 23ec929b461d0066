/*
 * Wraps the injected IPackageQueryService behind the INugetPackageQueryService abstraction. Both
 * queries are forwarded unchanged, with the same project GUID and cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using NuGet.VisualStudio.Contracts;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    /// <summary>
    /// Implementation <see cref="INugetPackageQueryService"/>
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public sealed class NugetPackageQueryService : INugetPackageQueryService
    {
        private readonly IPackageQueryService _inner;

        public NugetPackageQueryService(IPackageQueryService inner)
        {
            // A null inner service fails here at construction rather than on the first query.
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
        }

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(Guid projectGuid, CancellationToken cancellationToken)
        {
            // The inner task is returned without awaiting, so results, exceptions and cancellation
            // reach the caller exactly as the inner service produces them.
            return _inner.GetInstalledPackagesAsync(projectGuid, cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IEnumerable<string>> GetInstalledPackageNamesAsync(Guid projectGuid, CancellationToken cancellationToken)
        {
            return _inner.GetInstalledPackageNamesAsync(projectGuid, cancellationToken);
        }
    }
}
