/*
 * Contract for asynchronously listing the NuGet packages installed in a project, identified by its
 * GUID, with support for cancellation.
 */
using NuGet.VisualStudio.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions
{
    public interface IPackageQueryService
    {
        Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(
            Guid projectGuid,
            CancellationToken cancellationToken);
    }
}
