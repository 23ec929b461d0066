/*
 * Brings ActiveReports NuGet references in SDK-style or .NET Core projects up to the required set.
 * UpdatePackagesAsync first removes AR assembly references, builds the required pack, and maps
 * directly installed AR packages to their versions. It then resolves dependencies, adds known
 * versions for installed packages that the resolution left out, and filters the result. Next it
 * removes stale package references through MSBuild and updates the filtered dependencies. Last, it
 * adds required packages that are neither updated nor already present at the wanted version.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using EnvDTE80;
using NuGet.VisualStudio;
using NuGet.VisualStudio.Contracts;
using Project = EnvDTE.Project;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class SdkProjectUpdateStrategy : IProjectUpdateStrategy
	{
		public bool CanHandle(IProjectContext context)
		{
			// Projects flagged AR13-or-lower are refused even when SDK-style, so another strategy
			// must handle them.
			return (context.IsNewSdkStyle || context.IsNetcoreApp) && !context.IsAr13OrLower;
		}

		public async Task UpdatePackagesAsync(ProjectUpdateContext projectUpdateContext, IEnumerable<string> currentArReferences)
		{
			projectUpdateContext.ReferencesManager.RemoveReferences(projectUpdateContext.ProjectContext, ProjectHelper.IsRelatedToActiveReports);

			var installationPack = InstallationPack.GetRequiredPackages(projectUpdateContext.ProjectContext, currentArReferences);
			var installedPackages = await projectUpdateContext.QueryService.GetInstalledPackagesAsync(projectUpdateContext.ProjectContext.ProjectGuid);
			// Maps package id to version; a null result counts as no packages, and when an id
			// appears more than once the first non-empty version is kept, falling back to the
			// first entry.
			var arInstalled = (installedPackages ?? System.Array.Empty<NuGetInstalledPackage>())
				.Where(p => p.DirectDependency && ProjectHelper.IsRelatedToActiveReports(p.Id))
				.GroupBy(p => p.Id)
				.ToDictionary(
					g => g.Key,
					g => (g.FirstOrDefault(p => !string.IsNullOrEmpty(p.Version)) ?? g.First()).Version);

			var dependencies = await projectUpdateContext.DependencyResolver.ResolveAsync(
				projectUpdateContext.ProjectContext,
				installationPack);

			AddMissingSpecificationsToUpdatePack(arInstalled, dependencies);

			// Keeps required and core packages plus every non-AR package; any other AR package
			// found by resolution is dropped.
			var filteredDependencies = dependencies
				.Where(kvp => installationPack.ContainsKey(kvp.Key) || InstallationPack.CorePackages.ContainsKey(kvp.Key) || !ProjectHelper.IsRelatedToActiveReports(kvp.Key))
				.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

			var packagesToRemove = BuildPackagesToRemove(arInstalled, installationPack, filteredDependencies);
			var logger = projectUpdateContext.Logger;
			await projectUpdateContext.MsBuildService.RemovePackageReferencesAsync(projectUpdateContext.ProjectContext.FullPath, packagesToRemove, logger);

			if (filteredDependencies.Any())
			{
				await projectUpdateContext.PackageManager.UpdatePackageReferenceAsync(projectUpdateContext.ProjectContext, filteredDependencies.ToDictionary(pair => pair.Key, pair => pair.Value.Version), logger);
			}

			// For example, required X 2.0 with X 1.0 installed and X absent from the filtered
			// dependencies is added; with X 2.0 already installed it is skipped.
			var missingToInstall = installationPack
				.Where(p => 
					!filteredDependencies.ContainsKey(p.Key) && 
					(!arInstalled.TryGetValue(p.Key, out var inst) || inst != p.Value))
				.ToDictionary(p => p.Key, p => p.Value);

			if (missingToInstall.Any())
			{
				await projectUpdateContext.PackageManager.AddPackageReferencesAsync(projectUpdateContext.ProjectContext, missingToInstall, logger);
			}
		}

		/// <summary>
		/// Only installed packages absent from the resolution, known to the pack tables, and at a
		/// different version are added, marked as having dependencies.
		/// </summary>
		private void AddMissingSpecificationsToUpdatePack(IReadOnlyDictionary<string, string> installedPackages, Dictionary<string, Specification> updatePack)
		{
			foreach (var installed in installedPackages)
			{
				if (!updatePack.ContainsKey(installed.Key) && TryGetKnownPackageVersion(installed.Key, out var knownVersion) && installed.Value != knownVersion)
				{
					updatePack[installed.Key] = new Specification
					{
						Version = knownVersion,
						HaveDependencies = true,
					};
				}
			}
		}

		/// <summary>
		/// An installed package is removed when it will be updated, when it is required at another
		/// version, or when it is neither required nor core. For example, required Y 3.0 with Y 3.0
		/// installed is kept, but with Y 2.5 installed it is removed.
		/// </summary>
		private Dictionary<string, string> BuildPackagesToRemove(
			IReadOnlyDictionary<string, string> installedPackages,
			IReadOnlyDictionary<string, string> installationPack,
			IReadOnlyDictionary<string, Specification> updatePack)
		{
			var result = new Dictionary<string, string>();

			foreach (var installed in installedPackages)
			{
				if (updatePack.ContainsKey(installed.Key))
				{
					result.Add(installed.Key, installed.Value);
				}
				else if (installationPack.TryGetValue(installed.Key, out var requiredVersion))
				{
					if (installed.Value != requiredVersion)
					{
						result.Add(installed.Key, installed.Value);
					}
				}
				else if (!InstallationPack.CorePackages.ContainsKey(installed.Key))
				{
					result.Add(installed.Key, installed.Value);
				}
			}

			return result;
		}

		/// <summary>
		/// Looks in the base, extra and core tables in that order, and the first table holding the
		/// name supplies the version.
		/// </summary>
		private bool TryGetKnownPackageVersion(string packageName, out string version)
		{
			return InstallationPack.ARBasePackages.TryGetValue(packageName, out version)
				|| InstallationPack.ARExtraPackages.TryGetValue(packageName, out version)
				|| InstallationPack.CorePackages.TryGetValue(packageName, out version);
		}
	}
}
