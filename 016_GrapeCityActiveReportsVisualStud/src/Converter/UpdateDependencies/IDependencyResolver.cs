/*
 * Contract for resolving which packages a project must update, listing outdated installed packages
 * as assembly references, and exposing the dependency catalog.
 */
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    internal interface IDependencyResolver
    {
        Task<Dictionary<string, Specification>> ResolveAsync(IProjectContext context, IDictionary<string, string> targetInstallationPack, CancellationToken cancellationToken = default);
        Task<IEnumerable<ReferenceInfo>> GetVersionChangedPackagesAsync(IProjectContext context, CancellationToken cancellationToken = default);
        Dependencies GetDependencies();
    }
}
