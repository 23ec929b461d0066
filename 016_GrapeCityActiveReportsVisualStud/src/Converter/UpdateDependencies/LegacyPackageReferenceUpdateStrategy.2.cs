/*
 * Updates a legacy project that uses PackageReference: it uninstalls the current AR packages,
 * resolves what the required packages need, writes binding redirects from the resolved versions,
 * then installs the resolved updates and after them the required packages.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    /// <summary>
    /// Try to follow the same logic as nuget package manager do.
    /// </summary>
    internal class LegacyPackageReferenceUpdateStrategy : IProjectUpdateStrategy
    {
        public bool CanHandle(IProjectContext context)
        {
            // All four conditions must hold, so SDK-style, .NET Core, packages.config and AR 13 or
            // lower projects go to other strategies.
            return !context.IsNewSdkStyle && !context.IsNetcoreApp && context.UsesPackageReferences && !context.IsAr13OrLower;
        }

        public async Task UpdatePackagesAsync(ProjectUpdateContext projectUpdateContext, IEnumerable<string> currentArReferences)
        {
            var projectContext = projectUpdateContext.ProjectContext;
            await projectUpdateContext.PackageManager.UninstallPackagesAsync(projectContext, System.Linq.Enumerable.ToList<string>(currentArReferences));
            // The required pack is built from the reference names passed in, not from the project
            // as it is after uninstalling.
            var requiredPackages = InstallationPack.GetRequiredPackages(projectContext, currentArReferences);

            var required = await projectUpdateContext.DependencyResolver.ResolveAsync(projectContext, requiredPackages);

            // OrderBy puts specifications whose HaveDependencies is false before those where it is
            // true.
            var ordered = required.OrderBy(x => x.Value.HaveDependencies).ToDictionary(x => x.Key, x => x.Value);

            projectUpdateContext.ReferencesManager.UpdateBindingRedirects(projectContext, name =>
            {
                // Names with a resolved update get its package version; any other name gets an
                // empty string.
                if (ordered.ToDictionary(pair => pair.Key, pair => pair.Value).TryGetValue(name, out var redirect))
                {
                    return redirect.Version;
                }
                return string.Empty;
            });
            
            // Resolved updates are installed before the required packages themselves.
            await projectUpdateContext.PackageManager.InstallPackagesAsync(projectContext, ordered.ToDictionary(pair => pair.Key, pair => pair.Value.Version), projectUpdateContext.ReferencesManager, true);
            await projectUpdateContext.PackageManager.InstallPackagesAsync(projectContext, requiredPackages, projectUpdateContext.ReferencesManager, true);
        }
    }
}
