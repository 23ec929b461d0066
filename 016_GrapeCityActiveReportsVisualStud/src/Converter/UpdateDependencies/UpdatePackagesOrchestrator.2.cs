/*
 * Drives a dependency update: it collects the ActiveReports package names a project currently
 * references, optionally adds extra top-level packages, and hands them to the first strategy that
 * accepts the project. GetArReferencesAsync lets ArReferenceProviderSelector choose between the
 * GAC and NuGet providers for the project.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Converter;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    internal class UpdatePackagesOrchestrator
    {
        public async Task UpdateAsync(ProjectUpdateContext projectUpdateContext, IEnumerable<IProjectUpdateStrategy> strategies, Dictionary<string, string> topPackages = null)
        {
            var gacProvider = new GacArReferenceProvider();
            var nugetProvider = new NugetArReferenceProvider(projectUpdateContext.QueryService);
            _ = new ArReferenceProviderSelector(gacProvider, nugetProvider);

            var uppackages = await GetArReferencesAsync(projectUpdateContext);
            if (topPackages != null)
            {
                // Concat keeps duplicates, so a name already found and also in topPackages appears
                // twice.
                uppackages = uppackages.Concat(topPackages.Keys);
            }
            // The order of strategies decides which one runs when several accept the project; if
            // none does, First throws InvalidOperationException.
            var strategy = strategies.First(s => s.CanHandle(projectUpdateContext.ProjectContext));
            await strategy.UpdatePackagesAsync(projectUpdateContext, uppackages);
        }

        public async Task<IEnumerable<string>> GetArReferencesAsync(ProjectUpdateContext projectUpdateContext)
        {
            var gacProvider = new GacArReferenceProvider();
            var nugetProvider = new NugetArReferenceProvider(projectUpdateContext.QueryService);
            var selector = new ArReferenceProviderSelector(gacProvider, nugetProvider);
            var provider = selector.Select(projectUpdateContext.ProjectContext);
            return await provider.GetAsync(projectUpdateContext.ProjectContext);
        }
    }
}
