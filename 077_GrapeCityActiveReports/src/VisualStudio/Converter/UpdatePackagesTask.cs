/*
 * Converts a Visual Studio project's report-library references into a required set of NuGet
 * packages, taking one of three routes: SDK-style and .NET Core projects, legacy projects using
 * PackageReference, and legacy or web-site projects using packages.config. InitializeAsync must
 * run first, because it stores the project, managers and query service and sets IsAr13OrLower.
 * RunAsync checks that matching references exist and collects them. It then builds the required
 * id-to-version map through InstallationPack and hands it through ConvertAsync to
 * UpdateProjectAsync, which chooses the route. Each route removes old references, works out
 * dependency updates from dependency data cached in _jsonData, then installs or updates packages;
 * several steps move to the UI thread and reopen the project, replacing the Project field.
 */
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Shared.DI;
using Microsoft.VisualStudio.Shell;
using NuGet.VisualStudio.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Text.Json;
using System.Text;
using Task = System.Threading.Tasks.Task;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public class UpdatePackagesTask : IUpdatePackagesTask
	{
		private NugetPackageManager PkgManager;
		private ReferencesManager RefManager;
		private INugetPackageQueryService _nugetPackageQueryService;
		private INuGetPackageMsBuildService _nuGetPackageMsBuildService;
		/// <summary>
		/// Starts empty and is filled only by RunAsync, so ConvertAsync and
		/// UpdateLegacyProjectWithPackageRefsAsync see an empty list when reached through
		/// UpdatePackagesAsync or InstallPackagesAsync without a prior RunAsync.
		/// </summary>
		private IEnumerable<string> ArReferences = new List<string>();

		public virtual bool IsWebSite => WebProjectHelper.IsWebSiteProject(Project);
		/// <summary>
		/// Set once in InitializeAsync. True means no installed NuGet package name matched
		/// IsRelatedToActiveReports, so references are read from assembly references, or from a
		/// fixed name for web sites, instead of from NuGet.
		/// </summary>
		private bool IsAr13OrLower;
		public virtual bool IsNewSdkStyle => ProjectHelper.IsNewSdkStyle(Project);
		private bool UsesPackageReferences => ProjectHelper.UsesPackageReferences(Project);
		public virtual bool IsNetcore => ProjectHelper.IsNetcoreApp(Project);

		/// <summary>
		/// Replaced whenever ProjectHelper.CloseAndReopenProject runs, so later steps work on the
		/// reopened project object.
		/// </summary>
		private Project Project = null;

		/// <summary>
		/// Loaded lazily by GetDependencies from the local NuGet folder and shared by every
		/// dependency calculation. It is loaded only while it is still null.
		/// </summary>
		private Dependencies _jsonData = null;

		public virtual async Task InitializeAsync(_DTE dte, Project project, NugetPackageManager packageManager, ReferencesManager referencesManager)
		{
			PkgManager = packageManager;
			Project = project;
			RefManager = referencesManager;
			// Assumes the package manager's service instance is a NuGetPackageService; any other
			// type makes this cast throw InvalidCastException.
			_nugetPackageQueryService = ((NuGetPackageService) PkgManager.NuGetPackageServiceInstance).NugetPackageQueryServiceInstance;
			var referencesInstalled = await _nugetPackageQueryService.GetInstalledPackageNamesAsync(Project);
			_nuGetPackageMsBuildService = new NuGetPackageMsBuildService();
			// For example, an empty list of installed names makes Any false, so IsAr13OrLower
			// becomes true.
			IsAr13OrLower = !referencesInstalled.Any(IsRelatedToActiveReports);
		}

		public async Task<ProjectInfo> GetProjectInfoAsync()
		{
			var references = await GetArReferencesAsync();
			var info = InstallationPack.GetProjectInfo(Project, references);
			return info;
		}

		public async Task RunAsync()
		{
			// When no matching reference or package is found, the project is left untouched.
			if (!await HasArReferencesAsync())
				return;

			ArReferences = await GetArReferencesAsync();
			// Produces a map from package id to version string, which every update route consumes.
			var installationPack = InstallationPack.GetRequiredPackages(Project, ArReferences);
			await ConvertAsync(installationPack).ConfigureAwait(false);
		}

		public virtual async Task UpdatePackagesAsync(IDictionary<string, string> installationPack)
		{
			// Entry point for a ready-made package map; it moves to the UI thread before touching
			// the project model.
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			await UpdateProjectAsync(installationPack);
		}

		public async Task<IEnumerable<string>> GetArReferencesAsync()
		{
			if (IsAr13OrLower)
			{
				if (IsWebSite)
					return new[] { "SOLDENIX.ActiveReports.Web" };
				return RefManager.GetReferences(Project).Where(reference => IsRelatedToActiveReports(reference));
			}
			// NuGet-based projects are looked up by project GUID, resolved through the DI
			// container.
			var projectGuid = DIContainer.GetService<IProjectHelper>().GetProjectGuid(Project);
			var installed = await _nugetPackageQueryService.GetInstalledPackagesAsync(projectGuid);
			// For SDK-style projects only direct dependencies count, so packages pulled in
			// transitively are not reported as references.
			if (ProjectHelper.IsNewSdkStyle(Project))
				return installed
					.Where(x => x.DirectDependency && IsRelatedToActiveReports(x.Id))
					.Select(p => p.Id);
			return installed
				.Where(package => IsRelatedToActiveReports(package.Id))
				.Select(p => p.Id);
		}

		internal async Task InstallPackagesAsync(IEnumerable<string> packages)
		{
			var installationPack = InstallationPack.GetRequiredPackages(Project, packages);
			await ConvertAsync(installationPack).ConfigureAwait(false);
		}

		internal async Task<Dictionary<string, Specification>> GetDependenciesAsync(IDictionary<string, string> installationPack)
		{
			// An empty result means a single-target project. Its framework is then read from the
			// TargetFrameworkMoniker property, which needs the UI thread.
			string[] targetFramework = DIContainer.GetService<IProjectHelper>().GetTargetFrameworks(Project);
			Dictionary<string, Specification> updatePack = new Dictionary<string, Specification>();
			if (!targetFramework.Any())
			{
				await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
				updatePack = await GetDirectDependenciesForUpdateAsync(installationPack, ProjectHelper.ConvertTargetFrameworkName(Project.Properties.Item("TargetFrameworkMoniker").Value.ToString()));
				return updatePack;
			}
			foreach (var framework in targetFramework)
			{
				var fw = ProjectHelper.ConvertTargetFrameworkName(framework);
				var deps = await GetDirectDependenciesForUpdateAsync(installationPack, fw);
				foreach (var dep in deps)
				{
					// A package needed by several target frameworks is kept once, merged with
					// StringTools.TakeHighest. For example, if net6 lists one spec and net8
					// another for the same id, the pack keeps whichever TakeHighest returns.
					if (updatePack.TryGetValue(dep.Key, out var spec))
					{
						updatePack[dep.Key] = StringTools.TakeHighest(spec, dep.Value);
					}
					else
					{
						updatePack.Add(dep.Key, dep.Value);
					}
				}
			}
			return updatePack;
		}
		/// <summary>
		/// Differs from GetDependenciesAsync in two ways: it reads frameworks through the static
		/// ProjectHelper, and it uses GetAllDependenciesAsync, which also adds missing dependencies
		/// of the packages being installed.
		/// </summary>
		internal async Task<Dictionary<string, Specification>> GetDependenciesLegacyAsync(IDictionary<string, string> installationPack)
		{
			string[] targetFramework = ProjectHelper.GetTargetFrameworks(Project);
			Dictionary<string, Specification> updatePack = new Dictionary<string, Specification>();
			if (!targetFramework.Any())
			{
				await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
				updatePack = await GetAllDependenciesAsync(installationPack, ProjectHelper.ConvertTargetFrameworkName(Project.Properties.Item("TargetFrameworkMoniker").Value.ToString()));
				return updatePack;
			}
			foreach (var framework in targetFramework)
			{
				var fw = ProjectHelper.ConvertTargetFrameworkName(framework);
				var deps = await GetAllDependenciesAsync(installationPack, fw);
				foreach (var dep in deps)
				{
					if (updatePack.TryGetValue(dep.Key, out var spec))
					{
						updatePack[dep.Key] = StringTools.TakeHighest(spec, dep.Value);
					}
					else
					{
						updatePack.Add(dep.Key, dep.Value);
					}
				}
			}
			return updatePack;
		}

		internal Dependencies GetDependencies()
		{
			var pathToLocalPackages = InstallationPack.LocalNuGetRepository.NuGetFolder;
			var dependencies = UpdatableDependencies.GetDependeciesForUpdate(pathToLocalPackages);
			return dependencies;
		}

		/// <summary>
		/// A null map is rebuilt from ArReferences, so calling this before RunAsync fills that list
		/// yields a map built from no references.
		/// </summary>
		private async Task ConvertAsync(Dictionary<string, string> installationPack = null)
		{
			if (installationPack == null)
			{
				installationPack = InstallationPack.GetRequiredPackages(Project, ArReferences);
			}
			await UpdateProjectAsync(installationPack);
		}

		private async Task UpdateProjectAsync(IDictionary<string, string> installationPack)
		{
			// Web sites always fall through to the legacy branches, even when the SDK-style or
			// .NET Core checks would be true.
			if (!IsWebSite)
			{
				if (IsNewSdkStyle || IsNetcore)
				{
					await UpdateSdkProjectAsync(installationPack);
					return;
				}
			}

			if (UsesPackageReferences)
				await UpdateLegacyProjectWithPackageRefsAsync(installationPack, RefManager);
			else
				await UpdateLegacyProjectAsync(installationPack, RefManager);
		}

		private async Task PrepareWebSiteAsync(Dictionary<string, Specification> packagesToUpdate)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			// Cleans the web site in order: web.config assembly entries first, then the package
			// config entries and binding redirects (only in NuGet mode), then bin files, and
			// finally saves the project.
			WebConfigFile.RemoveWebConfigAssemblyReferences(Project, Encoding.UTF8);
			if (!IsAr13OrLower)
			{
				RefManager.DeleteFromPackageConfig(Project, IsRelatedToActiveReports);
				// The second pass also removes entries for dependency packages about to be
				// updated, not only those matching IsRelatedToActiveReports.
				RefManager.DeleteFromPackageConfig(Project, package => packagesToUpdate.ContainsKey(package));
				RefManager.UpdateBindingRedirects(Project, packagesToUpdate);
			}
			RefManager.DeleteFromWebSiteBin(Project, IsRelatedToActiveReports);
			// Bin files are matched by case-insensitive prefix on the package id, so an id "A.B"
			// removes both "A.B.dll" and "A.B.C.dll".
			RefManager.DeleteFromWebSiteBin(Project, file => packagesToUpdate.Any(pair => file.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase)));
			Project.Save(string.Empty);
		}

		private async Task PrepareLegacyAsync(Dictionary<string, Specification> packagesToUpdate)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			// Case-insensitive map from each removed package id to its version; it names the
			// assembly references removed below.
			var referencesisted = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (!IsAr13OrLower)
			{
				// The second removal's results are written through the indexer, so an id already
				// present is overwritten rather than causing a duplicate-key exception.
				InstallationPack.AddRange(referencesisted, RefManager.DeleteFromPackageConfig(Project, IsRelatedToActiveReports));
				foreach (var item in RefManager.DeleteFromPackageConfig(Project, package => packagesToUpdate.ContainsKey(package)))
				{
					referencesisted[item.Key] = item.Value;
				}
				// Added with an empty version so its reference is removed along with the others.
				// Skipped if package.config already supplied this key.
				if (!referencesisted.ContainsKey("BouncyCastle.Crypto"))
					referencesisted.Add("BouncyCastle.Crypto", string.Empty);
				RefManager.UpdateBindingRedirects(Project, packagesToUpdate);
				RefManager.RemoveReferenceMSBuild(Project, referencesisted);
				// Also removes the ".Win" companion references that GetAdditionalReferences
				// derives from the main ones.
				RefManager.RemoveReferenceMSBuild(Project, GetAdditionalReferences(referencesisted));
			}
			else
			{
				// Without NuGet packages there is no package config to read, so references are
				// removed directly by name predicate.
				RefManager.RemoveReferenceMSBuild(Project, IsRelatedToActiveReports);
				RefManager.RemoveReferenceMSBuild(Project, package => packagesToUpdate.ContainsKey(package));
			}
			// Reopening makes the later package steps see the edited project file; the returned
			// object replaces Project.
			Project = ProjectHelper.CloseAndReopenProject(Project);
		}

		/// <summary>
		/// Maps the main, Export.Image and Export.Pdf ids to their ".Win" counterparts with the
		/// same version. For example, "P.ActiveReports" at "1.0" yields "P.ActiveReports.Win" at
		/// "1.0". Absent ids are skipped, so the result can be empty.
		/// </summary>
		private static Dictionary<string, string> GetAdditionalReferences(Dictionary<string, string> mainReferences)
		{
			var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			var prefix = "GrapeCity";
			// SOLDENIX is checked last, so it wins if both keys exist. GrapeCity is used when
			// neither is present.
			if (mainReferences.ContainsKey("VELROVEX.ActiveReports"))
			{
				prefix = "VELROVEX";
			}
			if (mainReferences.ContainsKey("SOLDENIX.ActiveReports"))
			{
				prefix = "SOLDENIX";
			}
			var mainPackageName = prefix + ".ActiveReports";
			var imagePackageName = prefix + ".ActiveReports.Export.Image";
			var pdfPackageName = prefix + ".ActiveReports.Export.Pdf";
			if (mainReferences.ContainsKey(mainPackageName))
			{
				result.Add(prefix + ".ActiveReports.Win", mainReferences[mainPackageName]);
			}
			if (mainReferences.ContainsKey(imagePackageName))
			{
				result.Add(prefix + ".ActiveReports.Export.Image.Win", mainReferences[imagePackageName]);
			}
			if (mainReferences.ContainsKey(pdfPackageName))
			{
				result.Add(prefix + ".ActiveReports.Export.Pdf.Win", mainReferences[pdfPackageName]);
			}
			return result;
		}

		private async Task PrepareSdkAsync(IDictionary<string, string> installationPack)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			// Assembly references are stripped before the NuGet state is read, so only packages
			// remain to reconcile.
			RefManager.RemoveReferenceMSBuild(Project, IsRelatedToActiveReports);
			var projectId = DIContainer.GetService<IProjectHelper>().GetProjectGuid(Project);
			var installed = await _nugetPackageQueryService.GetInstalledPackagesAsync(projectId);
			var arInstalledPackages = installed.Where(p => p.DirectDependency && IsRelatedToActiveReports(p.Id)).ToDictionary(pair => pair.Id, pair => pair.Version);
			var updatePack = await GetDependenciesAsync(installationPack);
			Dictionary<string, string> uninstallPack = new Dictionary<string, string>();
			// Each installed direct package is sorted into one of three cases. If it has a
			// dependency update, it goes to the uninstall map carrying the update's version. If it
			// is a known base, extra or core package at a different version, it is queued for
			// update. Any other package is uninstalled at its current version.
			foreach (var installedPackage in arInstalledPackages)
			{
				if (updatePack.TryGetValue(installedPackage.Key, out var specification))
				{
					uninstallPack.Add(installedPackage.Key, specification.Version);
				}
				else
				{
					if (InstallationPack.ARBasePackages.TryGetValue(installedPackage.Key, out var ver) ||
						InstallationPack.ARExtraPackages.TryGetValue(installedPackage.Key, out ver) ||
						InstallationPack.CorePackages.TryGetValue(installedPackage.Key, out ver))
					{
						if (installedPackage.Value != ver)
						{
							// A known package already at the listed version is left unchanged.
							updatePack[installedPackage.Key] = new Specification { Version = ver, HaveDependencies = true };
						}
					}
					else
					{
						uninstallPack.Add(installedPackage.Key, installedPackage.Value);
					}
				}
			}

			// Removal runs before the update, and the update is skipped when nothing is queued.
			await PkgManager.RemovePackageReferenceAsync(Project, uninstallPack);
			if (updatePack.Any())
			{
				await PkgManager.UpdatePackageReferenceAsync(Project, updatePack.ToDictionary(pair => pair.Key, pair => pair.Value.Version));
			}
		}

		private async Task UpdateSdkProjectAsync(IDictionary<string, string> installationPack)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			await PrepareSdkAsync(installationPack);
			// The required packages are added only after the old references have been reconciled.
			await PkgManager.AddPackageReferenceAsync(Project, installationPack);
		}

		private async Task UpdateLegacyProjectWithPackageRefsAsync(IDictionary<string, string> installationPack, ReferencesManager referencesManager)
		{
			// Old report packages are uninstalled before the dependency updates and required
			// packages are installed.
			await PkgManager.UninstallPackagesAsync(Project, ArReferences.ToList());
			// Sorting on HaveDependencies puts entries whose flag is false before those whose flag
			// is true.
			var filtered = (await GetDependenciesAsync(installationPack)).OrderBy(entry => entry.Value.HaveDependencies);
			referencesManager.UpdateBindingRedirects(Project, filtered.ToDictionary(pair => pair.Key, pair => pair.Value));
			// Dependency updates are installed before the required pack, so the required packages
			// find them already in place.
			await PkgManager.InstallPackagesAsync(
				Project,
				filtered.ToDictionary(pair => pair.Key, pair => pair.Value.Version),
				referencesManager,
				true);
			await PkgManager.InstallPackagesAsync(
				Project,
				installationPack,
				referencesManager,
				true);
		}

		private async Task UpdateLegacyProjectAsync(IDictionary<string, string> installationPack, ReferencesManager referencesManager)
		{
			var packagesToUpdate = await GetDependenciesLegacyAsync(installationPack);
			var filtered = packagesToUpdate.OrderBy(entry => entry.Value.HaveDependencies);
			if (IsWebSite)
			{
				await PrepareWebSiteAsync(filtered.ToDictionary(pair => pair.Key, pair => pair.Value));
			}
			else
			{
				await PrepareLegacyAsync(filtered.ToDictionary(pair => pair.Key, pair => pair.Value));
			}
			// Loads the dependency data here if no earlier calculation has already cached it.
			if (_jsonData == null)
			{
				_jsonData = GetDependencies();
			}
			// When no dependency data is available, framework references are not added and the
			// project is not reopened before install.
			if (_jsonData != null)
			{
				foreach (var arPackage in _jsonData.FrameworkReferences)
				{
					// A framework assembly reference is added when its key is either a required
					// package or one of the dependency updates.
					if (installationPack.TryGetValue(arPackage.Key, out _))
					{
						RefManager.AddReferenceMSBuild(Project, arPackage.Value);
					}
					else
					{
						if (filtered.Any(x => x.Key == arPackage.Key))
						{
							RefManager.AddReferenceMSBuild(Project, arPackage.Value);
						}
					}
				}
				Project = ProjectHelper.CloseAndReopenProject(Project);
			}
			await PkgManager.InstallPackagesAsync(
				Project,
				filtered.ToDictionary(pair => pair.Key, pair => pair.Value.Version),
				referencesManager,
				true);
			await PkgManager.InstallPackagesAsync(
				Project,
				installationPack,
				referencesManager,
				true);
			// Runs after both installs so the binding redirects reflect the final package
			// versions.
			RefManager.EnsureBindingRedirects(Project);
		}

		private bool IsRelatedToActiveReports(string reference)
		{
			// Takes the first dot-separated segment of this assembly's full name. For example,
			// "Abc.Def, Version=…" gives "Abc", so the two prefixes below follow this assembly's
			// own name.
			var codeName = Assembly.GetExecutingAssembly().FullName.Split(new[] { '.' })[0];
			// All checks are case-insensitive prefix matches, so any id beginning with one of
			// these strings counts.
			return reference.StartsWith("Gcef.Data", StringComparison.InvariantCultureIgnoreCase) ||
				   reference.StartsWith(codeName + ".Data", StringComparison.InvariantCultureIgnoreCase) ||
			       reference.StartsWith(codeName + ".ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
				   reference.StartsWith("GrapeCity.ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
				   reference.StartsWith("GrapeCity.DataVisualization", StringComparison.InvariantCultureIgnoreCase) ||
				   reference.StartsWith("GrapeCity.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
				   reference.StartsWith("DS.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
				   reference.StartsWith("GcDocs.", StringComparison.InvariantCultureIgnoreCase) ||
				   reference.StartsWith("ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
				   reference.StartsWith("CalroRenamics", StringComparison.InvariantCultureIgnoreCase);
		}

		private async ValueTask<bool> HasArReferencesAsync()
		{
			// Any exception is swallowed, and the method reports whatever value was set before the
			// failure, false if none.
			var hasArReferences = false;
			try
			{
				if (IsWebSite)
				{
					// A web site in NuGet mode leaves this false and so goes on to the NuGet query
					// below.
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

				// When assembly references show nothing, installed NuGet package names are checked
				// as well.
				if (!hasArReferences)
				{
					var installed = await _nugetPackageQueryService.GetInstalledPackageNamesAsync(Project);
					hasArReferences = installed.Any(IsRelatedToActiveReports);
				}
			}
			catch { }

			return hasArReferences;
		}

		private async Task<Dictionary<string, Specification>> GetDirectDependenciesForUpdateAsync(
			IDictionary<string, string> installationPack, string framework)
		{
			if (_jsonData == null)
			{
				_jsonData = GetDependencies();
			}
			Dictionary<string, Specification> updatePack = new Dictionary<string, Specification>();
			// A framework missing from the data yields an empty map, meaning nothing to update.
			if (!_jsonData.Data.TryGetValue(framework, out var dependencies))
				return updatePack;
			var projectId = DIContainer.GetService<IProjectHelper>().GetProjectGuid(Project);
			var installedDependencies = await _nugetPackageQueryService.GetInstalledPackagesAsync(projectId);
			// Keeps direct, listed packages whose installed version differs from TakeHighest of
			// the installed and listed versions. For example, installed "1.0" and listed "2.0"
			// give "2.0", which differs, so the package is queued.
			installedDependencies = installedDependencies.Where(installedPackage => installedPackage.DirectDependency && dependencies.ContainsKey(installedPackage.Id)
				&& installedPackage.Version != (StringTools.TakeHighest(installedPackage.Version, dependencies[installedPackage.Id].Version))).Distinct().ToList();
			foreach (var package in installedDependencies)
			{
				updatePack.Add(package.Id, dependencies[package.Id]);
			}
			return updatePack;
		}

		private async Task<Dictionary<string, Specification>> GetAllDependenciesAsync(
			IDictionary<string, string> installationPack, string framework)
		{
			if (_jsonData == null)
			{
				_jsonData = GetDependencies();
			}
			Dictionary<string, Specification> updatePack = new Dictionary<string, Specification>();
			if (!_jsonData.Data.TryGetValue(framework, out var dependencies))
				return updatePack;
			var projectId = DIContainer.GetService<IProjectHelper>().GetProjectGuid(Project);
			var installed = await _nugetPackageQueryService.GetInstalledPackagesAsync(projectId);
			var installedDependencies = installed.Where(
					installedpackage => installedpackage.DirectDependency
					&& dependencies.ContainsKey(installedpackage.Id)
					&& installedpackage.Version != (StringTools.TakeHighest(installedpackage.Version, dependencies[installedpackage.Id].Version))).Distinct().ToList();
			foreach (var package in installedDependencies)
			{
				updatePack.Add(package.Id, dependencies[package.Id]);
			}
			// Without per-framework package info, only the version updates are returned.
			if (!_jsonData.Info.TryGetValue(framework, out var packageDependencies))
			{
				return updatePack;
			}
			// For each required package, its listed dependencies that are neither installed
			// (compared case-insensitively) nor already queued are added. The framework-wide spec
			// from Data is preferred over the per-package spec.
			foreach (var package in installationPack)
			{
				var packageList = packageDependencies.PackageDependencies;
				bool hasPackageListDependencies = packageList.TryGetValue(package.Key, out Dictionary<string, Specification> targetPackageList);				
				if (hasPackageListDependencies)
				{
					foreach (var dependency in targetPackageList)
					{
						if (!installed.Any(installedPackage => installedPackage.Id.Equals(dependency.Key, StringComparison.InvariantCultureIgnoreCase))
						&& !updatePack.TryGetValue(dependency.Key, out var updatePackage))
						{
							if (dependencies.TryGetValue(dependency.Key, out var packageFromList))
							{
								updatePack.Add(dependency.Key, packageFromList);
							}
							else
							{
								updatePack.Add(dependency.Key, dependency.Value);
							}
						}
					}
				}
			}
			return updatePack;
		}
	}
}
