/*
 * Adds a name-only view on top of IPackageQueryService by awaiting the full installed-package list
 * and projecting each package to its Id.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Core.DI
{
    using GrapeCity.ActiveReports.VisualStudio;
    using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    internal static class PackageQueryServiceExtensions
    {
        public static async Task<IEnumerable<string>> GetInstalledPackageNamesAsync(
            this IPackageQueryService service, Guid projectGuid, CancellationToken cancellationToken)
        {
            var packages = await service.GetInstalledPackagesAsync(projectGuid, cancellationToken);
            // The projection is lazy and runs when the result is enumerated. A null list gives an
            // empty sequence: three packages give three IDs in list order.
            return packages?.Select(p => p.Id) ?? Enumerable.Empty<string>();
        }
    }
}
