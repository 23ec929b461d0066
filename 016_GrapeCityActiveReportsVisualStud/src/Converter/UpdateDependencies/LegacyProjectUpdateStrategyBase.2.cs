/*
 * Shared update flow for legacy projects: subclasses choose which projects they handle and prepare
 * the project through PrepareAsync. The base resolves required updates and outdated references,
 * calls PrepareAsync, refreshes the project context, adds framework references for AR packages
 * that are required or updated, installs the resolved updates merged with their own dependencies,
 * then the required packages, and finally ensures binding redirects.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    internal abstract class LegacyProjectUpdateStrategyBase : IProjectUpdateStrategy
    {
        public abstract bool CanHandle(IProjectContext context);

        protected abstract Task PrepareAsync(ProjectUpdateContext projectUpdateContext, Dictionary<string, Specification> arDependencies);

        public async Task UpdatePackagesAsync(ProjectUpdateContext projectUpdateContext, IEnumerable<string> currentArReferences)
        {
            var projectContext = projectUpdateContext.ProjectContext;
            var requiredPackages = InstallationPack.GetRequiredPackages(projectContext, currentArReferences);

            var required = await projectUpdateContext.DependencyResolver.ResolveAsync(projectContext, requiredPackages);
            // Outdated references are collected before PrepareAsync and the installs change the
            // project, so they reflect the versions installed at the start.
            var bindingRedirectRefs = await projectUpdateContext.DependencyResolver.GetVersionChangedPackagesAsync(projectContext);


            var ordered = required.OrderBy(x => x.Value.HaveDependencies).ToDictionary(x => x.Key, x => x.Value);

            await PrepareAsync(projectUpdateContext, ordered);
            // The project context is refreshed after preparation, before references are added and
            // packages installed.
            projectUpdateContext.ProjectContext.Refresh();

            var catalog = projectUpdateContext.DependencyResolver.GetDependencies();

            // Add references in any case if we're update AR package yourself or it uses in chart.
            if (catalog != null)
            {
                foreach (var arPackage in catalog.FrameworkReferences)
                {
                    // Framework references are added when the AR package is in the required pack,
                    // or otherwise when the resolver also flagged it for update; both branches add
                    // the same references.
                    if (requiredPackages.TryGetValue(arPackage.Key, out var _))
                    {
                        projectUpdateContext.ReferencesManager.AddReferences(projectContext, arPackage.Value);
                    }
                    else // if not updated but used in charting
                    if (ordered.Any(x => x.Key == arPackage.Key))
                    {
                        projectUpdateContext.ReferencesManager.AddReferences(projectContext, arPackage.Value);
                    }
                }
            }

            // Starts from the resolved package versions, keyed by package ID.
            var mergedUpdatesAndRequired = ordered.ToDictionary(pair => pair.Key, pair => pair.Value.Version);

            // Each resolved package's own dependencies are merged in; when a dependency is already
            // listed, TakeHighest keeps the higher version, so B at 17.0.0 required by A as 17.0.1
            // becomes 17.0.1.
            foreach (var req in ordered)
            {
                foreach (var reqDependency in req.Value.Dependencies)
                {
                    if (mergedUpdatesAndRequired.ContainsKey(reqDependency.Key))
                    {
                        mergedUpdatesAndRequired[reqDependency.Key] = mergedUpdatesAndRequired[reqDependency.Key].TakeHighest(reqDependency.Value);
                    }
                    else
                    {
                        mergedUpdatesAndRequired.Add(reqDependency.Key, reqDependency.Value);
                    }
                }
            }
            // The merged updates are installed before the required packages.
            await projectUpdateContext.PackageManager.InstallPackagesAsync(projectContext, mergedUpdatesAndRequired, projectUpdateContext.ReferencesManager, true);
            await projectUpdateContext.PackageManager.InstallPackagesAsync(projectContext, requiredPackages, projectUpdateContext.ReferencesManager, true);
            // Binding redirects come last, using the references gathered before any install ran.
            projectUpdateContext.ReferencesManager.EnsureBindingRedirects(projectContext, bindingRedirectRefs);
        }
    }
}
