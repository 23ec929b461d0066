using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;

/// <summary>
/// Subclasses choose which projects they handle and supply the preparation step. The install order
/// below is shared.
/// </summary>
internal abstract class LegacyProjectUpdateStrategyBase : IProjectUpdateStrategy
{
  public abstract bool CanHandle(IProjectContext context);

  public async Task UpdatePackagesAsync(ProjectUpdateContext projectUpdateContext, IEnumerable<string> currentArReferences)
  {
    var projectContext = projectUpdateContext.ProjectContext;
    var requiredArPackages = InstallationPack.GetRequiredPackages(projectContext, currentArReferences);

    // Get list of packages, BindingRedirects for which we need to fix manually
    var bindingRedirectRefs = await projectUpdateContext.DependencyResolver.GetVersionChangedPackagesAsync(projectContext);
    // Resolution runs before PrepareAsync and before any install, so both results reflect the
    // project as it is now.
    var required = await projectUpdateContext.DependencyResolver.ResolveAsync(projectContext, requiredArPackages);
    var dependencies = required.ToDictionary(x => x.Key, x => x.Value);
    // PrepareAsync gets the same dictionary that is later turned into the install list, so a
    // subclass's changes carry through to it.
    await PrepareAsync(projectUpdateContext, dependencies, requiredArPackages);
    var updatableDependencies = projectUpdateContext.DependencyResolver.GetDependencies();
    // A framework reference is added when its key is either in the required pack or among the
    // resolved dependencies.
    if (updatableDependencies?.FrameworkReferences is { } references)
    {
      foreach (var arPackage in references)
      {
        if (requiredArPackages.TryGetValue(arPackage.Key, out var _))
        {
          projectUpdateContext.ReferencesManager.AddReferences(projectContext, arPackage.Value);
        }
        else if (dependencies.Any(x => x.Key == arPackage.Key))
        {
          projectUpdateContext.ReferencesManager.AddReferences(projectContext, arPackage.Value);
        }
      }
    }

    var dependenciesForInstall = GetDependenciesForInstall(dependencies, updatableDependencies, projectContext);

    // Dependencies are installed before the packs that need them.
    await projectUpdateContext.PackageManager.InstallPackagesAsync(projectContext, dependenciesForInstall, projectUpdateContext.ReferencesManager, true);

    await projectUpdateContext.PackageManager.InstallPackagesAsync(projectContext, requiredArPackages, projectUpdateContext.ReferencesManager, true);

    // Redirects are fixed last, after all installs have finished.
    projectUpdateContext.ReferencesManager.EnsureBindingRedirects(projectContext, bindingRedirectRefs);
  }

  /// <summary>
  /// Builds installation pack containing dependencies with supported versions.
  /// When Microsoft.CodeDom.Providers.DotNetCompilerPlatform exists within installation pack, we should resolve dependencies for individual NuGet packages within Roslyn(which is dependency for supported CodeDom.Providers.DotNetCompilerPlatform package).
  /// </summary>
  /// <param name="dependencies">Collection of <see cref="Specification"/>.</param>
  /// <param name="updatableDependencies">Collection of <see cref="Dependencies"/>.</param>
  /// <param name="context">Project context <see cref="IProjectContext"/></param>
  internal static Dictionary<string, string> GetDependenciesForInstall(Dictionary<string, Specification> dependencies, Dependencies? updatableDependencies, IProjectContext context)
  {
    // Each declared sub-dependency is raised to the highest of three versions: the declared one,
    // the catalog's, and any already listed. For example, B declared 1.0 with catalog 1.5 gives
    // 1.5, but an existing 3.0 stays 3.0.
    var result = dependencies.ToDictionary(pair => pair.Key, pair => pair.Value.Version);

    foreach (var dep in dependencies.SelectMany(dep => dep.Value.Dependencies))
    {
      var targetVersion = GetTargetVersion(updatableDependencies, context, dep.Key);
      string depVersion = targetVersion != null ? targetVersion.TakeHighest(dep.Value) : dep.Value;
      result[dep.Key] = result.TryGetValue(dep.Key, out var version) ? version.TakeHighest(depVersion) : depVersion;
    }

    return result;
  }

  /// <summary>
  /// Gets target version from supported dependencies <see cref="Dependencies"/> filtered by specified <paramref name="projectContext"/>.
  /// </summary>
  /// <param name="updatableDependencies">Instance of <see cref="Dependencies"/></param>
  /// <param name="projectContext">Instance of <see cref="IProjectContext"/>.</param>
  /// <param name="packageId">Package identge.</param>
  /// <returns>Target version</returns>
  private static string? GetTargetVersion(Dependencies? updatableDependencies, IProjectContext projectContext, string packageId)
  {
    // Without catalog data, the declared dependency version is used as is.
    if (updatableDependencies?.Data == null)
      return null;

    string? version = null;
    foreach (var framework in projectContext.Frameworks)
    {
      if (updatableDependencies.Data.TryGetValue(framework, out var specification) && specification.TryGetValue(packageId, out var item) && !string.IsNullOrEmpty(item.Version))
      {
        // The highest non-empty version across all project frameworks is kept.
        version = version == null ? item.Version : version.TakeHighest(item.Version);
      }
    }

    return version;
  }

  protected abstract Task PrepareAsync(ProjectUpdateContext projectUpdateContext, Dictionary<string, Specification> arDependencies, Dictionary<string, string> installationPack);
}
