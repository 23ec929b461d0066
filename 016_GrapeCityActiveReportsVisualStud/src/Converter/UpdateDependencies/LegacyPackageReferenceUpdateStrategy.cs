/*
 * Updates packages for projects that are not SDK-style, do not target .NET Core, use
 * PackageReference, and have IsAr13OrLower false. It uninstalls the current references and builds
 * the installation pack. It then resolves the required dependencies and rewrites binding redirects
 * to their assembly versions, installs those dependencies, and installs the pack last.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;

internal class LegacyPackageReferenceUpdateStrategy : IProjectUpdateStrategy
{
  public bool CanHandle(IProjectContext context)
  {
    return !context.IsNewSdkStyle && !context.IsNetcoreApp && context.UsesPackageReferences && !context.IsAr13OrLower;
  }

  public async Task UpdatePackagesAsync(ProjectUpdateContext projectUpdateContext, IEnumerable<string> currentArReferences)
  {
    var projectContext = projectUpdateContext.ProjectContext;

    await projectUpdateContext.PackageManager.UninstallPackagesAsync(projectContext, currentArReferences.ToList());
    var installationPack = InstallationPack.GetRequiredPackages(projectContext, currentArReferences);
    var required = await projectUpdateContext.DependencyResolver.ResolveAsync(projectContext, installationPack);
    // Because false sorts before true, specifications without dependencies come first in the
    // sequence that builds this dictionary.
    var ordered = required.OrderBy(x => x.Value.HaveDependencies).ToDictionary(x => x.Key, x => x.Value);
    projectUpdateContext.ReferencesManager.UpdateBindingRedirects(projectContext, name =>
    {
      // A name that is not among the resolved dependencies maps to an empty string.
      if (ordered.ToDictionary(pair => pair.Key, pair => pair.Value).TryGetValue(name, out var spec))
        return spec.AssemblyVersion;
      return string.Empty;
    });
    // The resolved dependencies are installed before the installation pack itself.
    await projectUpdateContext.PackageManager.InstallPackagesAsync(projectContext, ordered.ToDictionary(pair => pair.Key, pair => pair.Value.Version), projectUpdateContext.ReferencesManager, true);
    await projectUpdateContext.PackageManager.InstallPackagesAsync(projectContext, installationPack, projectUpdateContext.ReferencesManager, true);
  }
}
