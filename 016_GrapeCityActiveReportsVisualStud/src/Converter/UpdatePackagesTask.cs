/*
 * Moves a project's report-related references onto NuGet packages by choosing one of three update
 * paths from the project's kind: SDK-style or .NET Core, legacy with PackageReference items, or
 * legacy with packages.config (web sites included). InitializeAsync must run first, because it
 * sets the managers, query services and Project that every other member reads. RunAsync checks for
 * matching references, collects their names, asks InstallationPack for the required package set
 * and passes it through ConvertAsync to UpdateProjectAsync. The dependency helpers read a lazily
 * loaded JSON dependency description, cached in _jsonData, and merge the required versions per
 * target framework.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Shared.DI;
using GrapeCity.ActiveReports.Web.Design;
using Microsoft.VisualStudio.Shell;
using NuGet.VisualStudio.Contracts;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class UpdatePackagesTask : IUpdatePackagesTask
    {
        /// <summary>
        /// Set by InitializeAsync; installs, uninstalls and updates package references.
        /// </summary>
        private NugetPackageManager PkgManager;
        private ReferencesManager RefManager;
        private INugetPackageQueryService _nugetPackageQueryService;
        private INuGetPackageMsBuildService _nuGetPackageMsBuildService;
        /// <summary>
        /// Starts empty and is only filled by RunAsync, so UpdatePackagesAsync called on its own
        /// uninstalls nothing in the PackageReference legacy path.
        /// </summary>
        private IEnumerable<string> ArReferences = new List<string>();
        private bool IsAr13OrLower;
        /// <summary>
        /// Replaced by the result of ProjectHelper.CloseAndReopenProject after legacy edits, so
        /// later steps must read this field rather than a saved copy of the project.
        /// </summary>
        private Project Project;
        /// <summary>
        /// Dependency data loaded from the local NuGet repository folder on first use, then shared
        /// by the legacy update and both dependency helpers.
        /// </summary>
        private Dependencies _jsonData;
        /// <summary>
        /// Recomputed from the current Project on each access, so the answer follows the project
        /// after it is reopened.
        /// </summary>
        public virtual bool IsWebSite => WebProjectHelper.IsWebSiteProject(Project);

        public virtual bool IsNewSdkStyle => ProjectHelper.IsNewSdkStyle(Project);

        private bool UsesPackageReferences => ProjectHelper.UsesPackageReferences(Project);

        public virtual bool IsNetcore => ProjectHelper.IsNetcoreApp(Project);

        /// <summary>
        /// Must be called before any other member. The flag is set to true when none of the
        /// installed NuGet package names matches IsRelatedToActiveReports, which sends later steps
        /// to the assembly-reference handling.
        /// </summary>
        public virtual async Task InitializeAsync(_DTE dte, Project project, NugetPackageManager packageManager, ReferencesManager referencesManager)
        {
            PkgManager = packageManager;
            Project = project;
            RefManager = referencesManager;
            _nugetPackageQueryService = ((NuGetPackageService)PkgManager.NuGetPackageServiceInstance).NugetPackageQueryServiceInstance;
            var installedPackageNames = await _nugetPackageQueryService.GetInstalledPackageNamesAsync(Project);
            _nuGetPackageMsBuildService = new NuGetPackageMsBuildService();
            // Example: if the installed package names are "Newtonsoft.Json" and
            // "ActiveReports.Core", the second matches a prefix, so the flag is false.
            IsAr13OrLower = !installedPackageNames.Any(IsRelatedToActiveReports);
        }

        public async Task<ProjectInfo> GetProjectInfoAsync()
        {
            var arPackageNames = await GetArReferencesAsync();
            return InstallationPack.GetProjectInfo(Project, arPackageNames);
        }

        /// <summary>
        /// Stops without changes when no matching reference is found. Otherwise it stores the
        /// matching names so that the later uninstall and default-pack steps can see them.
        /// </summary>
        public async Task RunAsync()
        {
            if (!await HasArReferencesAsync())
                return;
            ArReferences = await GetArReferencesAsync();
            var nugetPackages = InstallationPack.GetRequiredPackages(Project, ArReferences);
            await ConvertAsync(nugetPackages);
        }

        /// <summary>
        /// Entry point for a caller that already has the package-to-version map. It skips the
        /// reference check and does not refresh ArReferences.
        /// </summary>
        public virtual async Task UpdatePackagesAsync(IDictionary<string, string> installationPack)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            await UpdateProjectAsync(installationPack);
        }

        /// <summary>
        /// For the flagged case the names come from project references, or a single fixed package
        /// name for web sites. Otherwise they come from the packages that Visual Studio reports as
        /// installed.
        /// </summary>
        public async Task<IEnumerable<string>> GetArReferencesAsync()
        {
            if (IsAr13OrLower)
            {
                if (IsWebSite)
                    return new[] { "SOLDENIX.ActiveReports.Web" };

                return RefManager.GetReferences(Project).Where(reference => IsRelatedToActiveReports(reference));
            }

            var projectID = DIContainer.GetService<IProjectHelper>().GetProjectGuid(Project);
            var installedPackagesByVisualStudio = await _nugetPackageQueryService.GetInstalledPackagesAsync(projectID);
            var installedPackages = installedPackagesByVisualStudio;
            // SDK-style projects also list transitive packages, so only direct dependencies are
            // kept. The other branch keeps every installed match.
            if (ProjectHelper.IsNewSdkStyle(Project))
                return installedPackages.Where(x => x.DirectDependency && IsRelatedToActiveReports(x.Id)).Select(p => p.Id);
            return installedPackages.Where(package => IsRelatedToActiveReports(package.Id)).Select(p => p.Id);
        }

        internal async Task InstallPackagesAsync(IEnumerable<string> packages)
        {
            var nugetPackages = InstallationPack.GetRequiredPackages(Project, packages);
            await ConvertAsync(nugetPackages).ConfigureAwait(false);
        }

        /// <summary>
        /// Merges the direct-dependency updates of each target framework into one map. When two
        /// frameworks need the same package, StringTools.TakeHighest picks the version to keep.
        /// </summary>
        internal async Task<Dictionary<string, Specification>> GetDependenciesAsync(IDictionary<string, string> installationPack)
        {
            var targetFrameworks = DIContainer.GetService<IProjectHelper>().GetTargetFrameworks(Project);
            var updatePack = new Dictionary<string, Specification>();
            // A single-target project reports no framework list, so the moniker is read from the
            // project properties instead. The thread switch comes first because EnvDTE objects are
            // accessed from the main thread.
            if (!targetFrameworks.Any())
            {
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                updatePack = await GetDirectDependenciesForUpdateAsync(installationPack, ProjectHelper.ConvertTargetFrameworkName(Project.Properties.Item("TargetFrameworkMoniker").Value.ToString()));
                return updatePack;
            }

            foreach (var framework in targetFrameworks)
            {
                var dependencies = await GetDirectDependenciesForUpdateAsync(installationPack, ProjectHelper.ConvertTargetFrameworkName(framework));
                foreach (var dependency in dependencies)
                {
                    // Example: framework A needs X at 1.0 and framework B needs X at 2.0. The
                    // second visit finds X already present and stores TakeHighest("1.0"-spec,
                    // "2.0"-spec).
                    if (updatePack.TryGetValue(dependency.Key, out var version))
                        updatePack[dependency.Key] = StringTools.TakeHighest(version, dependency.Value);
                    else
                        updatePack.Add(dependency.Key, dependency.Value);
                }
            }

            return updatePack;
        }

        /// <summary>
        /// Same merge as GetDependenciesAsync, but frameworks come from the static ProjectHelper,
        /// and GetAllDependenciesAsync also adds missing dependencies of the packages being
        /// installed.
        /// </summary>
        internal async Task<Dictionary<string, Specification>> GetDependenciesLegacyAsync(IDictionary<string, string> installationPack)
        {
            var targetFrameworks = ProjectHelper.GetTargetFrameworks(Project);
            var updatePack = new Dictionary<string, Specification>();
            if (!targetFrameworks.Any())
            {
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                updatePack = await GetAllDependenciesAsync(
                    installationPack,
                    ProjectHelper.ConvertTargetFrameworkName(
                        Project.Properties.Item("TargetFrameworkMoniker").Value.ToString()));
                return updatePack;
            }

            foreach (var framework in targetFrameworks)
            {
                var dependencies = await GetAllDependenciesAsync(installationPack, ProjectHelper.ConvertTargetFrameworkName(framework));
                foreach (var dependency in dependencies)
                {
                    if (updatePack.TryGetValue(dependency.Key, out var version))
                        updatePack[dependency.Key] = StringTools.TakeHighest(version, dependency.Value);
                    else
                        updatePack.Add(dependency.Key, dependency.Value);
                }
            }

            return updatePack;
        }

        internal Dependencies GetDependencies()
        {            
            return UpdatableDependencies.GetDependeciesForUpdate(InstallationPack.LocalNuGetRepository.NuGetFolder);
        }

        /// <summary>
        /// A null pack falls back to the packages required for the stored ArReferences.
        /// </summary>
        private async Task ConvertAsync(Dictionary<string, string> installationPack = null)    
        {
            if (installationPack == null)
                installationPack = InstallationPack.GetRequiredPackages(Project, ArReferences);
            await UpdateProjectAsync(installationPack);
        }

        /// <summary>
        /// Web sites never take the SDK path, even when they look SDK-style. Other projects that
        /// are SDK-style or .NET Core return right after the SDK update.
        /// </summary>
        private async Task UpdateProjectAsync(IDictionary<string, string> installationPack)
        {
            if (!IsWebSite)
                if (IsNewSdkStyle || IsNetcore)
                {
                    await UpdateSdkProjectAsync(installationPack);
                    return;
                }

            // The legacy choice depends on whether the project already uses PackageReference items
            // instead of packages.config.
            if (UsesPackageReferences)
                await UpdateLegacyProjectWithPackageRefsAsync(installationPack, RefManager);
            else
                await UpdateLegacyProjectAsync(installationPack, RefManager);
        }

        /// <summary>
        /// Clears old report assemblies from a web site before new packages are installed:
        /// web.config assembly entries, then Bin files, and, when the flag is false,
        /// packages.config entries and binding redirects.
        /// </summary>
        private async Task PrepareWebSiteAsync(Dictionary<string, Specification> packagesToUpdate)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            WebConfigFile.RemoveWebConfigAssemblyReferences(Project, Encoding.UTF8);
            if (!IsAr13OrLower)
            {
                RefManager.DeleteFromPackageConfig(Project, IsRelatedToActiveReports);
                RefManager.DeleteFromPackageConfig(Project, package => packagesToUpdate.ContainsKey(package));
                RefManager.UpdateBindingRedirects(Project, packagesToUpdate);
            }

            RefManager.DeleteFromWebSiteBin(Project, file => IsRelatedToActiveReports(file));
            // Bin files are matched by a case-insensitive prefix against each package id to
            // update, so "Foo.Bar.dll" is removed when "Foo.Bar" is a key.
            RefManager.DeleteFromWebSiteBin(Project, file => packagesToUpdate.Any(pair => file.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase)));
            Project.Save("");
        }

        /// <summary>
        /// Removes old references from a non-web legacy project, then reopens it so that the
        /// installs that follow work on the reloaded project.
        /// </summary>
        private async Task PrepareLegacyAsync(Dictionary<string, Specification> arDependencies)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            if (!IsAr13OrLower)
            {
                var arPackageReferencesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // The removed packages.config entries are converted into the names that their
                // assembly references may carry, so that RemoveReferenceMSBuild can find them.
                arPackageReferencesMap = MapArPackageReferenceToProjectReferences(RefManager.DeleteFromPackageConfig(Project, IsRelatedToActiveReports));
                // Added with an empty value so that its assembly reference is removed even when no
                // packages.config entry named it.
                arPackageReferencesMap.Add("BouncyCastle.Crypto", string.Empty);
                string[] specialCases = { "Portable.BouncyCastle" };
                // Second pass over packages.config removes the dependencies being updated plus the
                // listed special case. Their returned values overwrite or add to the map.
                var bcPackageRefs = RefManager.DeleteFromPackageConfig(Project,
                    package => arDependencies.ContainsKey(package) || specialCases.Contains(package));
                foreach (var packageRef in bcPackageRefs)
                    arPackageReferencesMap[packageRef.Key] = packageRef.Value;
                RefManager.UpdateBindingRedirects(Project, arDependencies);
                RefManager.RemoveReferenceMSBuild(Project, arPackageReferencesMap);
            }
            else
            {
                RefManager.RemoveReferenceMSBuild(Project, IsRelatedToActiveReports);
                RefManager.RemoveReferenceMSBuild(Project, package => arDependencies.ContainsKey(package));
            }

            // The reload is needed for the edited references and packages.config to take effect
            // before installing.
            Project = ProjectHelper.CloseAndReopenProject(Project);
        }

        /// <summary>
        /// Maps each old package id to every reference name it may appear under: the id itself, the
        /// id without its suffix, and ".Win" names for the three main assemblies.
        /// </summary>
        private static Dictionary<string, string> MapArPackageReferenceToProjectReferences(Dictionary<string, string> oldArPackageRefs)
        {
            var projRefMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var oldBrand = ResolvePreviousBrand(oldArPackageRefs);
            // The suffix is added to the three main names only when the base package of the
            // resolved brand carried it.
            var jasSuffix = HasJasSuffix(oldArPackageRefs, oldBrand) ? NuGetHelper.PackageSuffix : string.Empty;

            var arWinRef = oldBrand + ".ActiveReports" + jasSuffix;
            var arWinExportImageRef = oldBrand + ".ActiveReports.Export.Image" + jasSuffix;
            var arWinExportPdfRef = oldBrand + ".ActiveReports.Export.Pdf" + jasSuffix;
            // Example with brand "SOLDENIX" and no suffix: the key "SOLDENIX.ActiveReports" adds
            // "SOLDENIX.ActiveReports.Win" with the same value.
            if (oldArPackageRefs.ContainsKey(arWinRef))
                projRefMap.Add(oldBrand + ".ActiveReports.Win", oldArPackageRefs[arWinRef]);
            if (oldArPackageRefs.ContainsKey(arWinExportImageRef))
                projRefMap.Add(oldBrand + ".ActiveReports.Export.Image.Win", oldArPackageRefs[arWinExportImageRef]);
            if (oldArPackageRefs.ContainsKey(arWinExportPdfRef))
                projRefMap.Add(oldBrand + ".ActiveReports.Export.Pdf.Win", oldArPackageRefs[arWinExportPdfRef]);

            // Copy existing package references to project reference map
            foreach (KeyValuePair<string, string> oldPkgRefId in oldArPackageRefs)
            {
                // Example with an empty suffix: "SOLDENIX.ActiveReports.Design.VS2022" splits to
                // "SOLDENIX.ActiveReports.Design", which is added only when not already present.
                var items = oldPkgRefId.Key.Split(new[] { NuGetHelper.PackageSuffix, ".VS2022" + jasSuffix }, StringSplitOptions.RemoveEmptyEntries);
                projRefMap.Add(oldPkgRefId.Key, oldPkgRefId.Value);
                if (!projRefMap.ContainsKey(items[0]))
                    projRefMap.Add(items[0], oldPkgRefId.Value);
            }

            return projRefMap;
        }

        private static bool HasJasSuffix(Dictionary<string, string> oldPkgReferences, string previousBrand)
        {
            return oldPkgReferences.ContainsKey(previousBrand + ".ActiveReports" + NuGetHelper.PackageSuffix);
        }

        private static string ResolvePreviousBrand(Dictionary<string, string> oldPkgReferences)
        {
            var oldBrand = "GrapeCity";
            // The later check wins, so SOLDENIX takes precedence over VELROVEX. Without either
            // name, the default brand is used.
            if (oldPkgReferences.ContainsKey("VELROVEX.ActiveReports"))
                oldBrand = "VELROVEX";
            if (oldPkgReferences.ContainsKey("SOLDENIX.ActiveReports") || oldPkgReferences.ContainsKey("SOLDENIX.ActiveReports" + NuGetHelper.PackageSuffix))
                oldBrand = "SOLDENIX";
            return oldBrand;
        }

        /// <summary>
        /// Removes assembly references, then splits the installed direct report packages into those
        /// to update and those to lock at a version before the package references are changed.
        /// </summary>
        private async Task PrepareSdkAsync(IDictionary<string, string> installationPack)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            RefManager.RemoveReferenceMSBuild(Project, IsRelatedToActiveReports);

            var projectID = DIContainer.GetService<IProjectHelper>().GetProjectGuid(Project);
            var installedPackagesByVisualStudio = await _nugetPackageQueryService.GetInstalledPackagesAsync(projectID);

            var arInstalledPackages = installedPackagesByVisualStudio
                .Where(p => p.DirectDependency && IsRelatedToActiveReports(p.Id)).ToDictionary(pair => pair.Id, pair => pair.Version);
            var updatePack = await GetDependenciesAsync(installationPack);
            var lockedPackagesVersion = new Dictionary<string, string>();
            // Packages in the update pack are locked at the update version. Packages in the base,
            // extra or core lists are updated only when their installed version differs from the
            // listed one. Any other package is locked at its installed version.
            foreach (var arPackage in arInstalledPackages)
                if (updatePack.TryGetValue(arPackage.Key, out var version))
                {
                    lockedPackagesVersion.Add(arPackage.Key, version.Version);
                }
                else
                {
                    if (InstallationPack.ARBasePackages.TryGetValue(arPackage.Key, out var nugetVersion) ||
                        InstallationPack.ARExtraPackages.TryGetValue(arPackage.Key, out nugetVersion) ||
                        InstallationPack.CorePackages.TryGetValue(arPackage.Key, out nugetVersion))
                    {
                        if (arPackage.Value != nugetVersion)
                        {
                            // HaveDependencies is set to true because these listed packages are
                            // treated as having their own dependencies.
                            updatePack[arPackage.Key] = new Specification { Version = nugetVersion, HaveDependencies = true };
                        }
                    }
                    else
                    {
                        lockedPackagesVersion.Add(arPackage.Key, arPackage.Value);
                    }
                }

            // The locked map goes to the MSBuild service by project file path, before the
            // package-reference update runs.
            await _nuGetPackageMsBuildService.RemovePackageReferencesAsync(Project.FullName, lockedPackagesVersion);

            // Skips the package manager call when no version changes are needed.
            if (updatePack.Any())
            {
                await PkgManager.UpdatePackageReferenceAsync(Project, updatePack.ToDictionary(pair => pair.Key, pair => pair.Value.Version));
            }
        }

        /// <summary>
        /// The installation pack is added as package references only after PrepareSdkAsync has run.
        /// </summary>
        private async Task UpdateSdkProjectAsync(IDictionary<string, string> installationPack)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            await PrepareSdkAsync(installationPack);
            await _nuGetPackageMsBuildService.AddPackageReferencesAsync(Project.FullName, installationPack);
        }

        /// <summary>
        /// Uninstalls the stored report packages first, then installs dependency updates before the
        /// installation pack itself.
        /// </summary>
        private async Task UpdateLegacyProjectWithPackageRefsAsync(IDictionary<string, string> installationPack, ReferencesManager referencesManager)
        {
            await PkgManager.UninstallPackagesAsync(Project, ArReferences.ToList());
            // OrderBy on a bool puts entries with HaveDependencies false before those with true.
            var filtered = (await GetDependenciesAsync(installationPack)).OrderBy(entry => entry.Value.HaveDependencies);
            referencesManager.UpdateBindingRedirects(Project, filtered.ToDictionary(pair => pair.Key, pair => pair.Value));
            await PkgManager.InstallPackagesAsync(Project, filtered.ToDictionary(pair => pair.Key, pair => pair.Value.Version), referencesManager, true);
            await PkgManager.InstallPackagesAsync(Project, installationPack, referencesManager, true);
        }

        /// <summary>
        /// packages.config path: computes the full dependency set, clears old references, adds
        /// framework assembly references from the JSON data, merges the nested dependency versions
        /// and installs everything.
        /// </summary>
        private async Task UpdateLegacyProjectAsync(IDictionary<string, string> installationPack, ReferencesManager referencesManager)
        {
            var arDependencies = await GetDependenciesLegacyAsync(installationPack);
            var filtered = arDependencies.OrderBy(entry => entry.Value.HaveDependencies);
            if (IsWebSite)
                await PrepareWebSiteAsync(filtered.ToDictionary(pair => pair.Key, pair => pair.Value));
            else
                await PrepareLegacyAsync(filtered.ToDictionary(pair => pair.Key, pair => pair.Value));
            if (_jsonData == null)
                _jsonData = GetDependencies();
            if (_jsonData != null)
            {
                // A framework reference is added when its key is in the installation pack or among
                // the filtered dependencies. Otherwise it is skipped.
                foreach (var arPackage in _jsonData.FrameworkReferences)
                {
                    if (installationPack.TryGetValue(arPackage.Key, out var version))
                    {
                        RefManager.AddReferenceMSBuild(Project, arPackage.Value);
                    }
                    else
                    {
                        if (filtered.Any(x => x.Key == arPackage.Key))
                            RefManager.AddReferenceMSBuild(Project, arPackage.Value);
                    }
                }

                // Reloads the project so that the newly added assembly references are present
                // before the installs.
                Project = ProjectHelper.CloseAndReopenProject(Project);
            }

            // Example: dependency A lists B 1.0 and dependency C lists B 1.5. B is first added at
            // 1.0, then set to TakeHighest("1.0", "1.5").
            var packagesToInstall = filtered.ToDictionary(pair => pair.Key, pair => pair.Value.Version);
            foreach (var package in filtered)
            {
                foreach (var dependency in package.Value.Dependencies)
                {
                    if (packagesToInstall.ContainsKey(dependency.Key))
                        packagesToInstall[dependency.Key] = StringTools.TakeHighest(packagesToInstall[dependency.Key], dependency.Value);
                    else
                        packagesToInstall.Add(dependency.Key, dependency.Value);
                }
            }

            // Dependencies are installed before the installation pack, and binding redirects are
            // checked after both installs.
            await PkgManager.InstallPackagesAsync(Project, packagesToInstall, referencesManager, true);
            await PkgManager.InstallPackagesAsync(Project, installationPack, referencesManager, true);
            RefManager.EnsureBindingRedirects(Project);
        }

        /// <summary>
        /// Case-insensitive prefix test on a package, reference or file name. Besides fixed
        /// prefixes, it builds two more from the first segment of the executing assembly's name.
        /// </summary>
        private bool IsRelatedToActiveReports(string reference)
        {
            // Example: for a full name "Abc.Def, Version=…" the first segment is "Abc", which adds
            // the prefixes "Abc.Data" and "Abc.ActiveReports".
            var part = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            return
                reference.StartsWith("Gcef.Data", StringComparison.InvariantCultureIgnoreCase) ||
                reference.StartsWith(part + ".Data", StringComparison.InvariantCultureIgnoreCase) ||
                reference.StartsWith(part + ".ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                reference.StartsWith("GrapeCity.ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                reference.StartsWith("GrapeCity.DataVisualization", StringComparison.InvariantCultureIgnoreCase) ||
                reference.StartsWith("GrapeCity.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                reference.StartsWith("DS.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                reference.StartsWith("GcDocs.", StringComparison.InvariantCultureIgnoreCase) ||
                reference.StartsWith("ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                reference.StartsWith("CalroRenamics", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// For web sites in the flagged case, only web.config is checked. Non-web projects check
        /// project references first. All other cases fall back to installed package names.
        /// </summary>
        private async ValueTask<bool> HasArReferencesAsync()
        {
            var hasArReferences = false;
            try
            {
                if (IsWebSite)
                {
                    if (IsAr13OrLower)
                    {
                        hasArReferences = WebConfigFile.HasReferencesInWebConfig(Project);
                        return hasArReferences;
                    }
                }
                else
                {
                    hasArReferences = RefManager.GetReferences(Project).Any(IsRelatedToActiveReports);
                }

                // Web sites whose flag is false reach this point with false, so they are checked
                // by package names only.
                if (!hasArReferences)
                {
                    var data = await _nugetPackageQueryService.GetInstalledPackageNamesAsync(Project);
                    hasArReferences = data.Any(IsRelatedToActiveReports);
                }
            }
            catch { }

            // Any exception is swallowed, so the value found before the exception is returned,
            // false if nothing matched yet.
            return hasArReferences;
        }

        /// <summary>
        /// Returns the direct dependencies whose JSON-required version is not the one TakeHighest
        /// keeps. A framework missing from the JSON data gives an empty map.
        /// </summary>
        private async Task<Dictionary<string, Specification>> GetDirectDependenciesForUpdateAsync(IDictionary<string, string> installationPack, string framework)
        {
            if (_jsonData == null)
                _jsonData = GetDependencies();
            var updatePack = new Dictionary<string, Specification>();
            var projectID = DIContainer.GetService<IProjectHelper>().GetProjectGuid(Project);
            if (!_jsonData.Data.TryGetValue(framework, out var dependencies))
                return updatePack;
            var installedPackagesByVisualStudio = await _nugetPackageQueryService.GetInstalledPackagesAsync(projectID);
            var installedPackages = installedPackagesByVisualStudio;
            // Example: installed X 1.0 with JSON X 2.0. If TakeHighest returns "2.0", it differs
            // from "1.0", so X is added with its JSON specification.
            foreach (var installedPackage in installedPackages.Where(installedPackage => installedPackage.DirectDependency && dependencies.ContainsKey(installedPackage.Id) && installedPackage.Version != StringTools.TakeHighest(installedPackage.Version, dependencies[installedPackage.Id].Version)).Distinct())
                updatePack.Add(installedPackage.Id, dependencies[installedPackage.Id]);
            return updatePack;
        }

        /// <summary>
        /// Starts like GetDirectDependenciesForUpdateAsync, then adds dependencies of the
        /// installation-pack packages that are not installed at all.
        /// </summary>
        private async Task<Dictionary<string, Specification>> GetAllDependenciesAsync(IDictionary<string, string> installationPack, string framework)
        {
            if (_jsonData == null)
                _jsonData = GetDependencies();
            var updatePack = new Dictionary<string, Specification>();
            if (!_jsonData.Data.TryGetValue(framework, out var dependencies))
                return updatePack;
            var projectID = DIContainer.GetService<IProjectHelper>().GetProjectGuid(Project);
            var installedPackagesByVisualStudio = await _nugetPackageQueryService.GetInstalledPackagesAsync(projectID);
            var installedPackages = installedPackagesByVisualStudio;
            foreach (var installedpackage in installedPackages.Where(installedpackage => installedpackage.DirectDependency && dependencies.ContainsKey(installedpackage.Id) && installedpackage.Version != StringTools.TakeHighest(installedpackage.Version, dependencies[installedpackage.Id].Version)).Distinct())
                updatePack.Add(installedpackage.Id, dependencies[installedpackage.Id]);
            // Without per-package dependency info for this framework, only the direct updates are
            // returned.
            if (!_jsonData.Info.TryGetValue(framework, out var packageData))
                return updatePack;
            foreach (var arPackage in installationPack)
            {
                if (!packageData.PackageDependencies.TryGetValue(arPackage.Key, out var packageDependencies))
                    continue;
                foreach (var dependency in packageDependencies)
                {
                    // The installed check ignores case, while the duplicate check against
                    // updatePack uses the dictionary's default comparer.
                    if (!installedPackages.Any(installedPackage => installedPackage.Id.Equals(dependency.Key, StringComparison.InvariantCultureIgnoreCase)) && !updatePack.TryGetValue(dependency.Key, out _))
                    {
                        // The JSON specification for the framework is preferred, and the
                        // dependency entry's own value is used otherwise.
                        if (dependencies.TryGetValue(dependency.Key, out var specification))
                            updatePack.Add(dependency.Key, specification);
                        else
                            updatePack.Add(dependency.Key, dependency.Value);
                    }
                }
            }

            return updatePack;
        }
    }
}
