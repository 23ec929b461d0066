/*
 * Gathers a project's current ActiveReports references from the GAC or NuGet provider chosen by
 * the selector. It optionally appends extra top-level package names, then hands the list to the
 * first strategy that accepts the project. Because the first match wins, the order of the
 * strategies argument decides which strategy runs when several could apply.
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
            var selector = new ArReferenceProviderSelector(gacProvider, nugetProvider);

            var packages = await GetArReferencesAsync(projectUpdateContext);
            if (topPackages != null)
            {
                // Only package names are appended; their versions are dropped and duplicates are
                // kept.
                packages = packages.Concat(topPackages.Keys);
            }

            // First throws InvalidOperationException when no strategy accepts the project.
            var strategy = strategies.First(s => s.CanHandle(projectUpdateContext.ProjectContext));
            await strategy.UpdatePackagesAsync(projectUpdateContext, packages);

        }

        public async Task<IEnumerable<string>> GetArReferencesAsync(ProjectUpdateContext projectUpdateContext)
        {
            var gacProvider = new GacArReferenceProvider();
            var nugetProvider = new NugetArReferenceProvider(projectUpdateContext.QueryService);
            var selector = new ArReferenceProviderSelector(gacProvider, nugetProvider);

            // The selector chooses the GAC or NuGet provider from the project context, and that
            // provider lists the reference names.
            var packages = await selector.Select(projectUpdateContext.ProjectContext).GetAsync(projectUpdateContext.ProjectContext);
            return packages;
        }
    }
}
