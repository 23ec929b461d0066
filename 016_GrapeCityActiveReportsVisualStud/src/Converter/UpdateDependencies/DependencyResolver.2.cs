/*
 * Works out which packages a project must update by comparing its installed NuGet packages with a
 * catalog of target versions per framework, which is read once from this assembly. ResolveAsync
 * resolves each target framework separately and merges the results, keeping the highest
 * specification per package. For projects that use neither PackageReference nor the SDK style, it
 * also adds dependencies of the target installation pack that are not installed yet.
 * GetVersionChangedPackagesAsync turns outdated installed packages into reference entries, keeping
 * the highest version seen across frameworks.
 */
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using NuGet.VisualStudio.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    internal class DependencyResolver : IDependencyResolver
    {
        private readonly INugetPackageQueryService _packageQueryService;
        /// <summary>
        /// Built on first use and then shared by every later call on this instance.
        /// </summary>
        private readonly Lazy<Dependencies> _dependencyCatalog;

        public DependencyResolver(INugetPackageQueryService packageQueryService)
        {
            _packageQueryService = packageQueryService;
            _dependencyCatalog = new Lazy<Dependencies>(() =>
            {
                // GetExecutingAssembly is the assembly containing this class, so the catalog comes
                // from this assembly.
                return UpdatableDependencies.GetDependeciesForUpdate(Assembly.GetExecutingAssembly());
            });
        }

        /// <summary>
        /// Takes a ready catalog, so nothing is read from the assembly.
        /// </summary>
        internal DependencyResolver(INugetPackageQueryService packageQueryService, Dependencies catalog)
        {
            _packageQueryService = packageQueryService;
            _dependencyCatalog = new Lazy<Dependencies>(() => catalog);
        }

        public async Task<Dictionary<string, Specification>> ResolveAsync(IProjectContext context, IDictionary<string, string> targetInstallationPack, CancellationToken cancellationToken = default)
        {
            var result = new Dictionary<string, Specification>();
            // A single-framework project uses only its first framework; Frameworks must not be
            // empty here, since First throws on an empty sequence.
            if(!context.IsMultiFrameworks)
            {
                var required = await ResolveForFrameworkAsync(context, targetInstallationPack, context.Frameworks.First(), cancellationToken);
                result.AddRange(required);
                return result;
            }
            foreach(var framework in context.Frameworks)
            {
                var required = await ResolveForFrameworkAsync(context, targetInstallationPack, framework, cancellationToken);
                foreach (var pair in required)
                {
                    // A package needed by several frameworks keeps one entry, combined with
                    // TakeHighest.
                    if (result.TryGetValue(pair.Key, out var existent))
                    {
                        result[pair.Key] = existent.TakeHighest(pair.Value);
                    }
                    else
                    {
                        result.Add(pair.Key, pair.Value);
                    }
                }
            }
            return result;
        }

        private async Task<Dictionary<string, Specification>> ResolveForFrameworkAsync(IProjectContext context, IDictionary<string, string> targetInstallationPack, string framework, CancellationToken cancellationToken)
        {
            var catalog = _dependencyCatalog.Value;
            // A framework the catalog does not know contributes nothing.
            if(!catalog.Data.TryGetValue(framework, out var frameworkDependencies))
            {
                return new Dictionary<string, Specification>();
            }
            // Installed packages are queried again for every framework resolved.
            var installedPackages = await _packageQueryService.GetInstalledPackagesAsync(context.ProjectGuid, cancellationToken);
            var required = new Dictionary<string, Specification>();
            // Only direct dependencies known to the catalog count, and only when TakeHighest picks
            // a version other than the installed one; for example, installed 16.0.0 against
            // catalog 17.0.0 gives 17.0.0, so the package is outdated, while an equal or newer
            // installed version is skipped.
            var outdated = from p in installedPackages ?? Enumerable.Empty<NuGetInstalledPackage>()
                                where p.DirectDependency &&
                                      frameworkDependencies.ContainsKey(p.Id) &&
                                      p.Version != p.Version.TakeHighest(frameworkDependencies[p.Id].Version)
                                select p;
            foreach (var p in outdated)
            {
                required[p.Id] = frameworkDependencies[p.Id];
            }

            // Update transitive dependencies only for nuget-based project with full package contract.
            if (!context.UsesPackageReferences && !context.IsNewSdkStyle)
            {
                // Transitive dependencies are added only when the project uses neither
                // PackageReference nor the SDK style.
                AddTransitiveDependencies(targetInstallationPack, framework, catalog, installedPackages, required);
            }
            return required;
        }

        /// <summary>
        /// Add missing transitive dependencies if nuget project that references outdated ar packages.
        /// </summary>
        private void AddTransitiveDependencies(IDictionary<string, string> targetInstallationPack, string framework, Dependencies catalog, IEnumerable<NuGetInstalledPackage> installedPackages, Dictionary<string, Specification> required)
        {
            // Without dependency info for the framework, nothing is added.
            if(!catalog.Info.TryGetValue(framework, out var info))
            {
                return;
            }

            // The indexer is safe only because the caller returns early when Data lacks this
            // framework.
            var dependencyCatalog = catalog.Data[framework];
            foreach (var target in targetInstallationPack)
            {
                if(info.PackageDependencies.TryGetValue(target.Key, out var requiredArDependencies))
                {
                    foreach (var requiredArDependency in requiredArDependencies)
                    {
                        // Installed packages are matched by ID ignoring case, including ones that
                        // are not direct dependencies.
                        var isPresented = installedPackages.Any(p => p.Id.Equals(requiredArDependency.Key, System.StringComparison.InvariantCultureIgnoreCase));
                        var isResolvedAlready = required.ContainsKey(requiredArDependency.Key);
                        // A dependency is added only if it is neither installed nor already
                        // required; the catalog's specification for it wins over the one listed in
                        // the pack's dependency info.
                        if (!isPresented && !isResolvedAlready)
                        {
                            if (dependencyCatalog.TryGetValue(requiredArDependency.Key, out var version))
                            {
                                required[requiredArDependency.Key] = version;
                            }
                            else
                            {
                                required[requiredArDependency.Key] = requiredArDependency.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shared catalog, loading it on first access.
        /// </summary>
        public Dependencies GetDependencies()
        {
            return _dependencyCatalog.Value;
        }

        /// <summary>
        /// Unlike ResolveAsync, this checks every installed package, not only direct dependencies,
        /// and queries the installed list once for all frameworks.
        /// </summary>
        public async Task<IEnumerable<ReferenceInfo>> GetVersionChangedPackagesAsync(IProjectContext context, CancellationToken cancellationToken = default)
        {
            var catalog = _dependencyCatalog.Value;
            // Keys ignore case, so IDs differing only in case share one entry.
            var result = new Dictionary<string, ReferenceInfo>(System.StringComparer.OrdinalIgnoreCase);
            var installedPackages = await _packageQueryService.GetInstalledPackagesAsync(context.ProjectGuid, cancellationToken);
            foreach (var framework in context.Frameworks)
            {
                if (catalog.Data.TryGetValue(framework, out var dependencyCatalog))
                {
                    foreach (var inst in installedPackages)
                    {
                        if(dependencyCatalog.TryGetValue(inst.Id, out var spec))
                        {
                            if(inst.Version != inst.Version.TakeHighest(spec.Version))
                            {
                                // The assembly version is preferred for the reference, and the
                                // package version is used when it is null.
                                var version = spec.AssemblyVersion ?? spec.Version;
                                if(!result.TryGetValue(inst.Id, out var currentReference))
                                {
                                    result[inst.Id] = new ReferenceInfo(inst.Id, version, spec.PublicKeyToken);
                                }
                                else
                                {
                                    // When several frameworks flag the same package, the entry is
                                    // replaced if the new version is the higher one, or equal.
                                    if(currentReference.Version.TakeHighest(version) == version)
                                    {
                                        result[inst.Id] = new ReferenceInfo(inst.Id, version, spec.PublicKeyToken);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result.Values;
        }
    }
}
