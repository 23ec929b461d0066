using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    public interface IDependencyResolver
    {
        /// <summary>
        /// Maps package names to specifications for the target installation pack, and can be
        /// cancelled.
        /// </summary>
        Task<Dictionary<string, Specification>> ResolveAsync(IProjectContext context, IDictionary<string, string> targetInstallationPack,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the dependency set this resolver works with.
        /// </summary>
        Dependencies GetDependencies();

        /// <summary>
        /// Gets NuGet packages that has an AR reference and version changed after installation pack was changed
        /// </summary>
        Task<IEnumerable<ReferenceInfo>> GetVersionChangedPackagesAsync(IProjectContext context,
            CancellationToken cancellationToken = default);
    }
}
