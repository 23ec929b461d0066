/*
 * Works out which NuGet packages a project must upgrade, and to which versions, by comparing the
 * project's installed packages with a catalog of updatable dependencies keyed by target framework.
 * The catalog is loaded lazily on first use and cached for the resolver's lifetime. ResolveAsync
 * resolves each framework separately and, for multi-targeted projects, merges the results per
 * package id through TakeHighest. Projects that neither use PackageReference nor are SDK-style
 * also get the missing dependencies of the target installation pack.
 * GetVersionChangedPackagesAsync separately lists outdated packages with the assembly version and
 * public key token needed for binding redirects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using NuGet.VisualStudio.Contracts;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;

internal class DependencyResolver : IDependencyResolver
{
  private readonly INugetPackageQueryService _packageQueryService;
  private readonly Lazy<Dependencies> _dependencyCatalog;

  public DependencyResolver(INugetPackageQueryService packageQueryService)
  {
    _packageQueryService = packageQueryService;
    // The catalog is read from the local NuGet repository folder on the first call to
    // ResolveAsync, GetDependencies or GetVersionChangedPackagesAsync, not at construction.
    _dependencyCatalog = new Lazy<Dependencies>(() => UpdatableDependencies.GetDependeciesForUpdate(InstallationPack.LocalNuGetRepository.NuGetFolder));
  }

  internal DependencyResolver(INugetPackageQueryService packageQueryService, Dependencies? catalog)
  {
    _packageQueryService = packageQueryService;
    // The supplied catalog is returned unchanged on first access, even when it is null.
    _dependencyCatalog = new Lazy<Dependencies>(() => catalog!);
  }

  public async Task<Dictionary<string, Specification>> ResolveAsync(IProjectContext context, IDictionary<string, string> targetInstallationPack, CancellationToken cancellationToken = default)
  {

    var result = new Dictionary<string, Specification>();

    // A single-target project resolves only its first framework, so Frameworks must not be empty
    // or First throws.
    if (!context.IsMultiFrameworks)
    {
      var prs = await ResolveForFrameworkAsync(context, targetInstallationPack, context.Frameworks.First(), cancellationToken);
      result.AddRange(prs);
      return result;
    }

    foreach (var framework in context.Frameworks)
    {
      var required = await ResolveForFrameworkAsync(context, targetInstallationPack, framework, cancellationToken);
      foreach (var requiredPackage in required)
      {
        if (result.TryGetValue(requiredPackage.Key, out var visited))
        {
          // A package required by several frameworks keeps a single entry, combined from both
          // specifications with TakeHighest.
          result[requiredPackage.Key] = visited.TakeHighest(requiredPackage.Value);
        }
        else
        {
          result.Add(requiredPackage.Key, requiredPackage.Value);
        }
      }
    }

    return result;
  }

  private async Task<Dictionary<string, Specification>> ResolveForFrameworkAsync(IProjectContext context, IDictionary<string, string> targetInstallationPack, string framework, CancellationToken cancellationToken)
  {
    var dependencies = _dependencyCatalog.Value;
    if (!dependencies.Data.TryGetValue(framework, out var frameworkDependencies))
    {
      return new Dictionary<string, Specification>();
    }

    var packages = await _packageQueryService.GetInstalledPackagesAsync(context.ProjectGuid, cancellationToken);
    var required = new Dictionary<string, Specification>();
    // A package is required only when it is a direct dependency, appears in this framework's
    // catalog, and TakeHighest of its installed and catalog versions differs from the installed
    // version; installed 1.0.0 against catalog 2.0.0 qualifies, while installed 2.0.0 against
    // 2.0.0 does not.
    foreach (var item in (packages ?? Enumerable.Empty<NuGetInstalledPackage>()).Where(p => p.DirectDependency && frameworkDependencies.ContainsKey(p.Id) && p.Version != p.Version.TakeHighest(frameworkDependencies[p.Id].Version)))
    {
      required[item.Id] = frameworkDependencies[item.Id];
    }

    // Missing dependencies are added only for projects that neither use PackageReference nor are
    // SDK-style.
    if (!context.UsesPackageReferences && !context.IsNewSdkStyle)
    {
      AddTransitiveDependencies(targetInstallationPack, framework, dependencies, packages, required);
    }

    return required;
  }

  /// <summary>
  /// For each package in the target installation pack, walks that package's dependency list for
  /// this framework one level deep. It adds each dependency that is not installed (ids matched
  /// case-insensitively) and not already required. The version comes from the framework's update
  /// data when present, otherwise from the pack's own dependency entry.
  /// </summary>
  private void AddTransitiveDependencies(IDictionary<string, string> targetInstallationPack, string framework, Dependencies dependencies, IEnumerable<NuGetInstalledPackage> installedPackages, Dictionary<string, Specification> required)
  {
    if (!dependencies.Info.TryGetValue(framework, out var info))
      return;

    // Indexing directly is valid here because ResolveForFrameworkAsync has already confirmed that
    // Data contains this framework.
    var updateData = dependencies.Data[framework];
    foreach (var targetPackage in targetInstallationPack)
    {
      if (info.PackageDependencies.TryGetValue(targetPackage.Key, out var packageDependencies))
      {
        foreach (var dependedPackage in packageDependencies)
        {
          var packageInstalled = installedPackages.Any(p => p.Id.Equals(dependedPackage.Key, StringComparison.InvariantCultureIgnoreCase));
          if (!packageInstalled && !required.ContainsKey(dependedPackage.Key))
          {
            if (updateData.TryGetValue(dependedPackage.Key, out var updateDataPackage))
            {
              //This is a real version we assume to install
              required[dependedPackage.Key] = updateDataPackage;
            }
            else
            {
              // It was new introduced dependency in required pack
              required[dependedPackage.Key] = dependedPackage.Value;
            }
          }
        }
      }
    }
  }

  public Dependencies GetDependencies()
  {
    return _dependencyCatalog.Value;
  }

  /// <summary>
  /// Returns at most one ReferenceInfo per outdated package id, with ids matched case-insensitively
  /// across all frameworks, and skips packages whose catalog entry has no assembly version.
  /// </summary>
  public async Task<IEnumerable<ReferenceInfo>> GetVersionChangedPackagesAsync(IProjectContext context, CancellationToken cancellationToken = default)
  {
    var dependencyCatalog = _dependencyCatalog.Value;
    var list = new Dictionary<string, ReferenceInfo>(StringComparer.OrdinalIgnoreCase);
    // Installed packages are read once and reused for every framework.
    var installedPackages = await _packageQueryService.GetInstalledPackagesAsync(context.ProjectGuid, cancellationToken);
    foreach (var framework in context.Frameworks)
    {
      if (!dependencyCatalog.Data.TryGetValue(framework, out var updatablePackages))
        continue;

      foreach (var item in installedPackages)
      {
        if (updatablePackages.TryGetValue(item.Id, out var updatableDependecy) && item.Version != item.Version.TakeHighest(updatableDependecy.Version))
        {
          var arVersion = updatableDependecy.AssemblyVersion;
          if (string.IsNullOrEmpty(arVersion))
            continue;

          if (!list.TryGetValue(item.Id, out var dependency))
          {
            // This is a new reference
            list[item.Id] = new ReferenceInfo(item.Id, arVersion, updatableDependecy.PublicKeyToken);
            continue;
          }

          // This is a reference with higher version
          if (dependency.Version.TakeHighest(arVersion) == arVersion)
          {
            list[item.Id] = new ReferenceInfo(item.Id, arVersion, updatableDependecy.PublicKeyToken);
          }
        }
      }
    }

    return list.Values;
  }
}
