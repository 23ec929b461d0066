/*
 * Converts one Visual Studio project's package and assembly references to the set in an
 * installation pack, a map of package id to version. InitializeAsync must run first: it stores the
 * managers and sets IsAr13OrLower from the installed NuGet package names. RunAsync checks for
 * related references, stores them in ArReferences, builds the pack and passes it to
 * UpdateProjectAsync. UpdateProjectAsync takes one of three paths by project kind: SDK-style or
 * .NET Core, legacy with PackageReference, or legacy packages.config including web sites. Each
 * path removes old references, computes dependency updates per target framework from a lazily
 * cached dependency file, then installs. The legacy paths reassign Project when they close and
 * reopen it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;
using DTEProject = EnvDTE.Project;
using GrapeCity.ActiveReports.VisualStudio.Converter.ReportConvert;
using GrapeCity.ActiveReports.VisualStudio.DI;
using DI = GrapeCity.ActiveReports.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Web.Design;
using System.Collections;
using System.Net.NetworkInformation;
using NuGet.VisualStudio;
using Dependencies = GrapeCity.ActiveReports.VisualStudio.Converter.ConverterTool.UpdatePackages.Dependencies;
using System.Reflection;
using System.Text.Json;



namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// Until InitializeAsync has run, the managers, the query service and Project are null, so
	/// every other member depends on it.
	/// </summary>
	internal class UpdatePackagesTask : DI.IUpdatePackagesTask  
	{
		private NugetPackageManager PkgManager;
		private ReferencesManager RefManager;
		private DI.INugetPackageQueryService _nugetPackageQueryService;
		private INuGetPackageMsBuildService _nuGetPackageMsBuildService;
		/// <summary>
		/// True when no installed NuGet package name matches IsRelatedToActiveReports. Such
		/// projects are handled through plain assembly references, and packages.config cleanup is
		/// skipped for them.
		/// </summary>
		private bool IsAr13OrLower;
		private EnvDTE._DTE Dte;
		/// <summary>
		/// Starts empty and is filled only by RunAsync. ConvertAsync's default pack and the
		/// PackageReference legacy uninstall step read it, so reaching them by another entry point
		/// works with an empty list.
		/// </summary>
		private IEnumerable<string> ArReferences = new List<string>();
		/// <summary>
		/// Close-and-reopen steps replace this instance, and the properties below re-read it on
		/// each access, so they always see the current project.
		/// </summary>
		private EnvDTE.Project Project;
		public virtual bool IsWebSite => WebProjectHelper.IsWebSiteProject(Project);
		public virtual bool IsNewSdkStyle => ProjectHelper.IsNewSdkStyle(Project);
		private bool UsesPackageReferences => ProjectHelper.UsesPackageReferences(Project);
		public virtual bool IsNetcore => ProjectHelper.IsNetcoreApp(Project);

		public virtual async Task InitializeAsync(EnvDTE._DTE dte, EnvDTE.Project project, NugetPackageManager packageManager, ReferencesManager referencesManager)
		{
			PkgManager = packageManager;
			Project = project;
			RefManager = referencesManager;
			// The cast requires the manager's service to be a NuGetPackageService. Any other
			// implementation throws InvalidCastException here.
			_nugetPackageQueryService = ((NuGetPackageService)PkgManager.NuGetPackageServiceInstance).NugetPackageQueryServiceInstance;
			var installedPackages = await _nugetPackageQueryService.GetInstalledPackageNamesAsync(Project, CancellationToken.None);
			_nuGetPackageMsBuildService = new NuGetPackageMsBuildService();
			// For example, installed names {"Newtonsoft.Json"} give true, while
			// {"GrapeCity.ActiveReports"} gives false.
			IsAr13OrLower = !installedPackages.Any(IsRelatedToActiveReports);
		}

		public async Task<ProjectInfo> GetProjectInfoAsync()
		{
			var arReferences = await GetArReferencesAsync();
			return InstallationPack.GetProjectInfo(Project, arReferences);
		}

		public async Task RunAsync()
		{
			// A project with nothing related is left untouched.
			if (!await HasArReferencesAsync())
				return;
			ArReferences = await GetArReferencesAsync();
			var installationPack = InstallationPack.GetRequiredPackages(Project, ArReferences);
			await ConvertAsync(installationPack);
		}

		public virtual async Task UpdatePackagesAsync(IDictionary<string, string> installationPack)
		{
			// UpdateProjectAsync reads DTE project properties, which need the UI thread.
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			await UpdateProjectAsync(installationPack);
		}

		public async Task<IEnumerable<string>> GetArReferencesAsync()
		{
			if (IsAr13OrLower)
			{
				// With the flag set, a web site reports one fixed reference name instead of
				// scanning, since its references are not read through RefManager here.
				if (IsWebSite)
					return new List<string> { "SOLDENIX.ActiveReports.Web" };
				return RefManager.GetReferences(Project).Where(reference => IsRelatedToActiveReports(reference));
			}

			// Once packages are in use, the reference list is the ids of installed NuGet packages
			// that pass IsRelatedToActiveReports.
			var installedPackages = await _nugetPackageQueryService.GetInstalledPackagesAsync(Project, CancellationToken.None);

			if (ProjectHelper.IsNewSdkStyle(Project))
				return installedPackages.Where(x => IsRelatedToActiveReports(x.Id)).Select(p => p.Id);
			return installedPackages.Where(package => IsRelatedToActiveReports(package.Id)).Select(p => p.Id);
		}

		internal async Task InstallPackagesAsync(IEnumerable<string> packages)
		{
			var installationPack = InstallationPack.GetRequiredPackages(Project, packages);
			await ConvertAsync(installationPack).ConfigureAwait(false);
		}

		/// <summary>
		/// Collects the packages whose installed version needs raising, for each target framework
		/// the DI project helper reports. When the project reports none, the single
		/// TargetFrameworkMoniker property is read on the UI thread instead. If two frameworks list
		/// the same id, StringTools.TakeHighest chooses between the two specifications: net6.0
		/// wanting X 1.0 and net8.0 wanting X 2.0 keep whichever TakeHighest returns.
		/// </summary>
		internal async Task<Dictionary<string, Specification>> GetDependenciesAsync(IDictionary<string, string> installationPack)
		{
			var targetFrameworks = DIContainer.GetService<IProjectHelper>().GetTargetFrameworks(Project);
			var updatePack = new Dictionary<string, Specification>();
			if (!targetFrameworks.Any())
			{
				await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
				updatePack = await GetDirectDependenciesForUpdateAsync(installationPack, ProjectHelper.ConvertTargetFrameworkName((Project.Properties.Item("TargetFrameworkMoniker").Value).ToString()));
				return updatePack;
			}
			foreach (var targetFramework in targetFrameworks)
			{
				var dependencies = await GetDirectDependenciesForUpdateAsync(installationPack, ProjectHelper.ConvertTargetFrameworkName(targetFramework));
				foreach (var dependency in dependencies)
				{
					if (updatePack.TryGetValue(dependency.Key, out var value))
						updatePack[dependency.Key] = StringTools.TakeHighest(value, dependency.Value);
					else
						updatePack.Add(dependency.Key, dependency.Value);
				}
			}
			return updatePack;
		}

		/// <summary>
		/// Does the same job as GetDependenciesAsync for legacy projects, with two differences. It
		/// uses the static ProjectHelper for frameworks, and it uses GetAllDependenciesAsync, which
		/// also adds missing dependencies of the pack's packages.
		/// </summary>
		internal async Task<Dictionary<string, Specification>> GetDependenciesLegacyAsync(IDictionary<string, string> installationPack)
		{
			var targetFrameworks = ProjectHelper.GetTargetFrameworks(Project);
			var updatePack = new Dictionary<string, Specification>();
			if (!targetFrameworks.Any())
			{
				await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
				updatePack = await GetAllDependenciesAsync(installationPack, ProjectHelper.ConvertTargetFrameworkName((Project.Properties.Item("TargetFrameworkMoniker").Value).ToString()));
				return updatePack;
			}
			foreach (var targetFramework in targetFrameworks)
			{
				var dependencies = await GetAllDependenciesAsync(installationPack, ProjectHelper.ConvertTargetFrameworkName(targetFramework));
				foreach (var dependency in dependencies)
				{
					if (updatePack.TryGetValue(dependency.Key, out var value))
						updatePack[dependency.Key] = StringTools.TakeHighest(value, dependency.Value);
					else
						updatePack.Add(dependency.Key, dependency.Value);
				}
			}
			return updatePack;
		}

		internal Dependencies GetDependencies()
		{
			// Reads the dependency data from the local NuGet repository folder. The result is
			// cached in _jsonData by the callers.
			return UpdatableDependencies.GetDependeciesForUpdate(InstallationPack.LocalNuGetRepository.NuGetFolder);
		}

		async Task ConvertAsync(Dictionary<string, string> installationPack = null)
		{
			// A null pack is rebuilt from ArReferences, so callers other than RunAsync get a pack
			// built from an empty list.
			if (installationPack == null)
				installationPack = InstallationPack.GetRequiredPackages(Project, ArReferences);

			await UpdateProjectAsync(installationPack);
		}

		/// <summary>
		/// Web sites never take the SDK path, even when they report SDK style or .NET Core. They
		/// fall through to the two legacy branches like any old-style project.
		/// </summary>
		async Task UpdateProjectAsync(IDictionary<string, string> installationPack)
		{
			if(!IsWebSite)
				if(IsNewSdkStyle || IsNetcore)
				{
					await UpdateSdkProjectAsync(installationPack);
					return;
				}
			if (UsesPackageReferences)
				await UpdateLegacyProjectWithPackageRefsAsync(installationPack, RefManager);
			else
				await UpdateLegacyProjectAsync(installationPack, RefManager);
		}


		/// <summary>
		/// Strips a web site of its old references before the new packages are installed. It
		/// removes the web.config assembly entries, and in package mode it also removes the
		/// packages.config entries and updates binding redirects. It then deletes bin files whose
		/// names begin with a related prefix or with any update-pack id, so the key "System.Memory"
		/// removes "System.Memory.dll".
		/// </summary>
		async Task PrepareWebSiteAsync(Dictionary<string, Specification> packagesToUpdate)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			WebConfigFile.RemoveWebConfigAssemblyReferences(Project, Encoding.UTF8);
			if (!IsAr13OrLower)
			{
				RefManager.DeleteFromPackageConfig(Project, package => IsRelatedToActiveReports(package));
				RefManager.DeleteFromPackageConfig(Project, package => packagesToUpdate.ContainsKey(package));
				RefManager.UpdateBindingRedirects(Project, packagesToUpdate);
			}
			RefManager.DeleteFromWebSiteBin(Project, file => IsRelatedToActiveReports(file));
			RefManager.DeleteFromWebSiteBin(Project, file => packagesToUpdate.Any(pair => file.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase)));
			Project.Save("");
		}

		/// <summary>
		/// Gathers the id and version of every packages.config entry it deletes into a
		/// case-insensitive map. It removes MSBuild references for those ids and for the .Win
		/// companions derived from them. With the flag set, it removes references by name alone.
		/// The project is then closed and reopened so that DTE picks up the edited project file,
		/// and Project is replaced.
		/// </summary>
		async Task PrepareLegacyAsync(Dictionary<string, Specification> packagesToUpdate)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var toInstall = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (!IsAr13OrLower)
			{
				InstallationPack.AddRange(toInstall, RefManager.DeleteFromPackageConfig(Project, package => IsRelatedToActiveReports(package)));
				foreach (var deletedPackage in RefManager.DeleteFromPackageConfig(Project, package => packagesToUpdate.ContainsKey(package)))
				{
					toInstall[deletedPackage.Key] = deletedPackage.Value;
				}
				// BouncyCastle.Crypto is added with an empty version only so that its MSBuild
				// reference is removed along with the others; skipped if packages.config already
				// supplied it.
				if (!toInstall.ContainsKey("BouncyCastle.Crypto"))
					toInstall.Add("BouncyCastle.Crypto", string.Empty);
				RefManager.UpdateBindingRedirects(Project, packagesToUpdate);
				RefManager.RemoveReferenceMSBuild(Project, toInstall);
				RefManager.RemoveReferenceMSBuild(Project, GetAdditionalReferences(toInstall));
			}
			else
			{
				RefManager.RemoveReferenceMSBuild(Project, package => IsRelatedToActiveReports(package));
				RefManager.RemoveReferenceMSBuild(Project, package => packagesToUpdate.ContainsKey(package));
			}
			Project = ProjectHelper.CloseAndReopenProject(Project);
		}

		/// <summary>
		/// Maps the base, Export.Image and Export.Pdf packages of the chosen prefix to their .Win
		/// assembly names, carrying the version over. For example, "SOLDENIX.ActiveReports"+suffix
		/// mapped to "1.2.3" yields "SOLDENIX.ActiveReports.Win" mapped to "1.2.3". Packages with
		/// other prefixes add nothing.
		/// </summary>
		private static Dictionary<string, string> GetAdditionalReferences(Dictionary<string, string> mainReferences)
		{
			var additionalReferences = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			var suffix = NuGetHelper.PackageSuffix;
			var platformPrefix = "GrapeCity";
			// VELROVEX and SOLDENIX are checked in that order, so SOLDENIX wins when both base
			// packages are present. GrapeCity is used when neither is present.
			if (mainReferences.ContainsKey("VELROVEX.ActiveReports" + suffix))
				platformPrefix = "VELROVEX";
			if (mainReferences.ContainsKey("SOLDENIX.ActiveReports" + suffix))
				platformPrefix = "SOLDENIX";

			var basePackageName = $"{platformPrefix}.ActiveReports{suffix}";
			var exportImagePackageName = $"{platformPrefix}.ActiveReports.Export.Image{suffix}";
			var exportPdfPackageName = $"{platformPrefix}.ActiveReports.Export.Pdf{suffix}";
			if (mainReferences.ContainsKey(basePackageName))
				additionalReferences.Add($"{platformPrefix}.ActiveReports.Win", mainReferences[basePackageName]);
			if (mainReferences.ContainsKey(exportImagePackageName))
				additionalReferences.Add($"{platformPrefix}.ActiveReports.Export.Image.Win", mainReferences[exportImagePackageName]);
			if (mainReferences.ContainsKey(exportPdfPackageName))
				additionalReferences.Add($"{platformPrefix}.ActiveReports.Export.Pdf.Win", mainReferences[exportPdfPackageName]);
			return additionalReferences;
		}

		/// <summary>
		/// Rewrites an SDK project's PackageReferences. A related package that the update pack
		/// covers is removed and later updated to the pack's version. One listed in the base, extra
		/// or core tables stays, and only gets an update entry when its version differs from the
		/// table's. Any other related package is removed at its current version. Removal runs
		/// before the update, and the update is skipped when the pack is empty.
		/// </summary>
		async Task PrepareSdkAsync(IDictionary<string, string> installationPack)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			RefManager.RemoveReferenceMSBuild(Project, package => IsRelatedToActiveReports(package));
			var installedPackages = await _nugetPackageQueryService.GetInstalledPackagesAsync(Project, CancellationToken.None);
			var arInstalledPackages = installedPackages
				.Where(p => IsRelatedToActiveReports(p.Id))
				.ToDictionary(pair => pair.Id, pair => pair.VersionString);

			var updatePack = await GetDependenciesAsync(installationPack);
			var nuGetPackages = new Dictionary<string, string>();
			foreach (var package in arInstalledPackages)
			{
				if (updatePack.TryGetValue(package.Key, out var specification))
				{
					nuGetPackages.Add(package.Key, specification.Version);
					continue;
				}
				// The tables are tried in order, and the first hit supplies the target version.
				// For example, installed 1.0 against a table value of 2.0 adds an update entry for
				// 2.0 marked HaveDependencies, while an equal version is left as it is.
				if (InstallationPack.ARBasePackages.TryGetValue(package.Key, out var basePackage) || InstallationPack.ARExtraPackages.TryGetValue(package.Key, out basePackage) || InstallationPack.CorePackages.TryGetValue(package.Key, out basePackage))
				{
					if (package.Value != basePackage)
						updatePack[package.Key] = new Specification { Version = basePackage, HaveDependencies = true };
					continue;
				}
				nuGetPackages.Add(package.Key, package.Value);
			}
			await PkgManager.RemovePackageReferenceAsync(Project, nuGetPackages);

			if (updatePack.Any())
				await PkgManager.UpdatePackageReferenceAsync(Project, updatePack.ToDictionary(pair => pair.Key, pair => pair.Value.Version));
		}

		/// <summary>
		/// The installation pack is added only after PrepareSdkAsync has removed and updated the
		/// old references.
		/// </summary>
		async Task UpdateSdkProjectAsync(IDictionary<string, string> installationPack)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			await PrepareSdkAsync(installationPack);
			await PkgManager.AddPackageReferenceAsync(Project, installationPack);
		}

		/// <summary>
		/// Uninstalls ArReferences, then installs the dependency updates before the main pack.
		/// Sorting on HaveDependencies puts false first, so packages without dependencies install
		/// before those that have them. Binding redirects are written from the same ordered set
		/// before any install.
		/// </summary>
		async Task UpdateLegacyProjectWithPackageRefsAsync(IDictionary<string, string> installationPack, ReferencesManager referencesManager)
		{
			await PkgManager.UninstallPackagesAsync(Project, ArReferences.ToList());

			var updatePack = (await GetDependenciesAsync(installationPack)).OrderBy(entry => entry.Value.HaveDependencies);
			referencesManager.UpdateBindingRedirects(Project, updatePack.ToDictionary(pair => pair.Key, pair => pair.Value));
			await PkgManager.InstallPackagesAsync(Project, updatePack.ToDictionary(pair => pair.Key, pair => pair.Value.Version), referencesManager, true);
			await PkgManager.InstallPackagesAsync(Project, installationPack, referencesManager, true);
		}

		/// <summary>
		/// packages.config path. Dependency updates are computed first because the prepare step
		/// needs them to decide which entries and bin files to delete. Framework references from
		/// the dependency data are then added, the project is reopened, updates and the main pack
		/// are installed, and binding redirects are ensured last.
		/// </summary>
		async Task UpdateLegacyProjectAsync(IDictionary<string, string> installationPack, ReferencesManager referencesManager)
		{
			var updatePack = await GetDependenciesLegacyAsync(installationPack);
			var filtered = updatePack.OrderBy(entry => entry.Value.HaveDependencies);
			if (IsWebSite)
				await PrepareWebSiteAsync(filtered.ToDictionary(pair => pair.Key, pair => pair.Value));
			else
				await PrepareLegacyAsync(filtered.ToDictionary(pair => pair.Key, pair => pair.Value));
			// The load is normally done during the dependency lookup. If GetDependencies returns
			// null, the framework-reference step is skipped entirely.
			if (_jsonData == null)
				_jsonData = GetDependencies();
			if (_jsonData != null)
			{
				foreach (var arPackage in _jsonData.FrameworkReferences)
				{
					// The pack lookup uses the pack's own key comparer, while the update-set check
					// uses ordinal string equality.
					if (installationPack.TryGetValue(arPackage.Key, out var _) || filtered.Any(x => x.Key == arPackage.Key))
					{
						RefManager.AddReferenceMSBuild(Project, arPackage.Value);
					}
				}
				// Reopening lets the NuGet installs below see the references that were just added.
				Project = ProjectHelper.CloseAndReopenProject(Project);
			}
			await PkgManager.InstallPackagesAsync(Project, filtered.ToDictionary(pair => pair.Key, pair => pair.Value.Version), referencesManager, true);
			await PkgManager.InstallPackagesAsync(Project, installationPack, referencesManager, true);
			RefManager.EnsureBindingRedirects(Project);
		}

		
		/// <summary>
		/// Dependency data cached on first use by any of the three loaders and never refreshed
		/// during the task's lifetime.
		/// </summary>
		Dependencies _jsonData;

		/// <summary>
		/// Case-insensitive prefix test against fixed prefixes plus two built from the first
		/// dot-separated segment of the executing assembly's full name. If that name starts with
		/// "Abc.Def", then "Abc.Data.X" and "Abc.ActiveReports.Y" match. Because only the start is
		/// compared, "GrapeCity.ActiveReportsX" matches as well.
		/// </summary>
		bool IsRelatedToActiveReports(string reference)
		{
			var suffix = ".ActiveReports";
			var ns = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
			return reference.StartsWith("Gcef.Data", StringComparison.InvariantCultureIgnoreCase)
				|| reference.StartsWith(ns + ".Data", StringComparison.InvariantCultureIgnoreCase)
				|| reference.StartsWith(ns + suffix, StringComparison.InvariantCultureIgnoreCase)
				|| reference.StartsWith("GrapeCity" + suffix, StringComparison.InvariantCultureIgnoreCase)
				|| reference.StartsWith("GrapeCity.DataVisualization", StringComparison.InvariantCultureIgnoreCase)
				|| reference.StartsWith("GrapeCity.Documents.", StringComparison.InvariantCultureIgnoreCase)
				|| reference.StartsWith("DS.Documents.", StringComparison.InvariantCultureIgnoreCase)
				|| reference.StartsWith("GcDocs.", StringComparison.InvariantCultureIgnoreCase)
					|| reference.StartsWith("ActiveReports", StringComparison.InvariantCultureIgnoreCase)
				|| reference.StartsWith("CalroRenamics", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Web sites with the flag set consult only web.config. Other web sites skip the
		/// project-reference scan and go straight to NuGet names. All other projects check project
		/// references first and query NuGet names only when none match. Any exception is swallowed,
		/// and the method returns whatever was found before it, false at first.
		/// </summary>
		async ValueTask<bool> HasArReferencesAsync()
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
				if (!hasArReferences)
				{
					var installedPackages = await _nugetPackageQueryService.GetInstalledPackageNamesAsync(Project, CancellationToken.None);
					hasArReferences = installedPackages.Any(IsRelatedToActiveReports);
				}
			}
			catch { }

			return hasArReferences;
		}

		/// <summary>
		/// Returns an empty map when the framework name has no entry in the dependency data. It
		/// keeps installed packages listed for the framework where StringTools.TakeHighest of the
		/// installed and listed versions is not the installed version string. Installed "1.0.0"
		/// against a listed "2.0.0" is included whenever TakeHighest returns "2.0.0".
		/// </summary>
		async Task<Dictionary<string, Specification>> GetDirectDependenciesForUpdateAsync(IDictionary<string, string> installationPack, string framework)
		{
			if (_jsonData == null)
				_jsonData = GetDependencies();
			var updatePack = new Dictionary<string, Specification>();
			if (!_jsonData.Data.TryGetValue(framework, out var dependencies))
				return updatePack;

			var installedPackages = await _nugetPackageQueryService.GetInstalledPackagesAsync(Project, CancellationToken.None);

			var toUpdate = installedPackages.Where(installedPackage =>
				dependencies.ContainsKey(installedPackage.Id) &&
				installedPackage.VersionString != StringTools.TakeHighest(installedPackage.VersionString, dependencies[installedPackage.Id].Version));
			foreach (var package in toUpdate.Distinct())
			{
				updatePack.Add(package.Id, dependencies[package.Id]);
			}

			return updatePack;
		}

		/// <summary>
		/// Starts with the same outdated-package selection as GetDirectDependenciesForUpdateAsync.
		/// Then, when Info has the framework, each pack package's listed dependencies that are
		/// neither installed nor already queued are added. The framework's own specification is
		/// preferred, with the dependency list's entry as the fallback.
		/// </summary>
		async Task<Dictionary<string, Specification>> GetAllDependenciesAsync(IDictionary<string, string> installationPack, string framework)
		{
			if (_jsonData == null)
				_jsonData = GetDependencies();
			var updatePack = new Dictionary<string, Specification>();
			if (!_jsonData.Data.TryGetValue(framework, out var dependencies))
				return updatePack;

			var installedPackages = await _nugetPackageQueryService.GetInstalledPackagesAsync(Project, CancellationToken.None);

			var toUpdate = installedPackages.Where(installedpackage =>
				dependencies.ContainsKey(installedpackage.Id) &&
				installedpackage.VersionString != StringTools.TakeHighest(installedpackage.VersionString, dependencies[installedpackage.Id].Version));
			foreach (var package in toUpdate.Distinct())
			{
				updatePack.Add(package.Id, dependencies[package.Id]);
			}

			if (!_jsonData.Info.TryGetValue(framework, out var packageData))
				return updatePack;

			foreach (var package in installationPack)
			{
				if (packageData.PackageDependencies.TryGetValue(package.Key, out var dependency))
				{
					foreach (var deps in dependency)
					{
						// Installed ids are compared case-insensitively, while the updatePack
						// lookup uses the dictionary's default comparer.
						if (!installedPackages.Any(installedPackage => installedPackage.Id.Equals(deps.Key, StringComparison.InvariantCultureIgnoreCase))
							&& !updatePack.TryGetValue(deps.Key, out var value))
						{
							if (dependencies.TryGetValue(deps.Key, out var dependenceValue))
							{
								updatePack.Add(deps.Key, dependenceValue);
							} else
							{
								updatePack.Add(deps.Key, deps.Value);
							}
						}
					}
				}
			}
			return updatePack;
		}
	}
}
