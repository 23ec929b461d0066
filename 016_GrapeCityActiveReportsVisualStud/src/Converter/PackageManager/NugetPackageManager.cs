using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using VSLangProj;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using NuGet.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Core;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
	/// <summary>
	/// Manages installation of nuget packages.
	/// </summary>
	public class NugetPackageManager
	{
		private const string NuGetDefaultFeedURL = "https://www.nuget.org/api/v2/";
		/// <summary>
		/// Static and overwritten by every constructor, so the latest instance's settings apply to
		/// all instances.
		/// </summary>
		private static string nugetUri;
		private static NuGetRepository localNuGetRepository;

		private readonly GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager.INugetPackageService _packageService;
		private readonly GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager.INuGetPackageMsBuildService _msBuildService;
		private readonly GrapeCity.ActiveReports.VisualStudio.Core.DI.INugetPackageQueryService _queryService;

		/// <summary>
		/// Occurs when a package is uninstalling.
		/// </summary>
		public event EventHandler<PackageManagerEventArgs> OnPackageUninstalling;

		/// <summary>
		/// Occurs when a package is uninstalled.
		/// </summary>
		public event EventHandler<PackageManagerEventArgs> OnPackageUninstalled;

		/// <summary>
		/// Occurs when a package is installing.
		/// </summary>
		public event EventHandler<PackageManagerEventArgs> OnPackageInstalling;

		/// <summary>
		/// Occurs when a package is installed.
		/// </summary>
		public event EventHandler<PackageManagerEventArgs> OnPackageInstalled;

		/// <summary>
		/// Occurs when an error occurs.
		/// </summary>
		public event EventHandler<PackageManagerEventArgs> OnFail;

		/// <summary>
		/// Creates a new instance of <see cref="NugetPackageManager"/>.
		/// </summary>
		/// <param name="packageService">The Nuget Package service.</param>
		public NugetPackageManager(GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager.INugetPackageService packageService, GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager.INuGetPackageMsBuildService msBuildService = null, GrapeCity.ActiveReports.VisualStudio.Core.DI.INugetPackageQueryService queryService = null)
		{
			_packageService = packageService ?? throw new ArgumentNullException(nameof(packageService));
			_msBuildService = msBuildService ?? new NuGetPackageMsBuildService();
			// Without an explicit query service, one is taken from a NuGetPackageService; for any
			// other service type it stays null.
			_queryService = queryService ?? (packageService as NuGetPackageService)?.NugetPackageQueryServiceInstance;
			SetNugetSettings();
		}

		/// <summary>
		/// Gets the package query service instance.
		/// </summary>
		public GrapeCity.ActiveReports.VisualStudio.Core.DI.INugetPackageQueryService QueryService => _queryService;

		private void SetNugetSettings()
		{
			string uri = NuGetDefaultFeedURL;
			try
			{
				// Any error while reading the setting keeps the default feed.
				uri = GlobalUserSettings.GetString("NuGetFeedURL", NuGetDefaultFeedURL);
			}
			catch { }
			// A relative or malformed value, such as "packages/feed", also falls back to the
			// default feed.
			nugetUri = Uri.IsWellFormedUriString(uri, UriKind.Absolute) ? uri : NuGetDefaultFeedURL;

			localNuGetRepository = InstallationPack.LocalNuGetRepository;
		}

		/// <summary>
		/// Gets the Nuget Package service instance.
		/// </summary>
		public GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager.INugetPackageService NuGetPackageServiceInstance => _packageService;

		/// <summary>
		/// Installs packages on the given project context.
		/// </summary>
		/// <param name="projectContext">The Project Context where the packages will be installed.</param>
		/// <param name="packages">The nuget packages.</param>
		/// <param name="referencesManager">Current Project References Manager.</param>
		/// <param name="ignoreDependencies">Ignore dependencies when install.</param>
		/// <returns>Succesfully installed packages.</returns>
		public async Task<Dictionary<string, string>> InstallPackagesAsync(GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.IProjectContext projectContext, IDictionary<string, string> packages, Core.ReferencesManager referencesManager, bool ignoreDependencies = true)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var installedPackages = new Dictionary<string, string>();
			// Packages are handled in the dictionary's enumeration order, and progress events
			// carry a 1-based position, for example 2 of 3.
			for (int i = 0; i < packages.Count; i++)
			{
				var packageItem = packages.ElementAt(i);
				var packageName = packageItem.Key;
				var packageVersion = packageItem.Value;
				Exception error = null;
				var eventState = new PackageManagerEventArgs(projectContext.Name, packageName, packageVersion, i + 1, packages.Count);
				OnPackageInstalling?.Invoke(this, eventState);

				// Sources are tried in order, each only if the previous one failed; error keeps
				// the last attempt's failure.
				var packageInstalled = false;
				// Prefer to read from repository folder when using local packages
				if (localNuGetRepository != null)
				{
					// A local repository of any other type skips the registry attempt.
					if (localNuGetRepository is GrapeCity.ActiveReports.VisualStudio.Converter.NuGetRegistryRepository repo)
					{
						packageInstalled = _packageService.InstallFromRegistry(repo.RepositoryKey, isPreRelease: false, ignoreDependencies, projectContext.ProjectGuid, new Dictionary<string, string> { { packageName, packageVersion } }, out error);
					}
				}
				// fallback to the repository folder if installation from registry keys have failed 
				if (!packageInstalled)
				{
					packageInstalled = _packageService.InstallFromPublicFeed("", projectContext, packageName, packageVersion, ignoreDependencies, out error);
				}
				// fallback to the public feed if installation from both the registry key and local repository have failed
				if (!packageInstalled)
				{
					packageInstalled = _packageService.InstallFromPublicFeed(nugetUri, projectContext, packageName, packageVersion, ignoreDependencies, out error);
				}

				// A reference already present in the project counts as installed even when every
				// attempt failed.
				if (!packageInstalled && referencesManager.ReferenceExists(projectContext, packageName))
				{
					packageInstalled = true;
				}

				if (packageInstalled)
				{
					installedPackages.Add(packageName, packageVersion);
					OnPackageInstalled?.Invoke(this, eventState);
				}
				else
				{
					// The same args object raised for OnPackageInstalling is raised again, now
					// with Error set.
					eventState.Error = error;
					OnFail?.Invoke(this, eventState);
				}
			}
			return installedPackages;
		}

		/// <summary>
		/// Uninstall packages on the given project context.
		/// </summary>
		/// <param name="projectContext">The Project Context where the packages will be uninstall.</param>
		/// <param name="packageNames">The nuget package names.</param>
		/// <returns>Succesfully uninstalled packages.</returns>
		public async Task<bool> UninstallPackagesAsync(GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.IProjectContext projectContext, IEnumerable<string> packageNames)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var ok = true;
			foreach (var packageName in packageNames)
			{
				// Uninstall events carry index 0 and no version; Count() enumerates packageNames
				// again for every package.
				var eventState = new PackageManagerEventArgs(projectContext.Name, packageName, null, 0, packageNames.Count());
				OnPackageUninstalling?.Invoke(this, eventState);
				if (_packageService.UninstallPackage(projectContext.ProjectGuid, packageName, out var error))
				{
					OnPackageUninstalled?.Invoke(this, eventState);
				}
				else
				{
					// A failure does not stop the loop; the result is false if any package failed,
					// and true for an empty list.
					ok = false;
					eventState.Error = error;
					OnFail?.Invoke(this, eventState);
				}
			}
			return ok;
		}

		internal async Task UpdatePackageReferenceAsync(GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.IProjectContext context, IDictionary<string, string> packages, GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.IReferencesLogger logger = null)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			// An empty dictionary leaves the project file untouched.
			if (!packages.Any())
				return;

			// ReferenceManager in AddPackageReferencesAsync will use this project's reference list to get packageFiles, so need to update them
			await _msBuildService.RemovePackageReferencesAsync(context.FullPath, packages, logger);
			await _msBuildService.AddPackageReferencesAsync(context.FullPath, packages, logger);
		}

		internal async Task AddPackageReferencesAsync(GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.IProjectContext context, IDictionary<string, string> packages, GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.IReferencesLogger logger = null)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var packagesList = packages.ToList();
			for (int j = 0; j < packagesList.Count; j++)
			{
				var packageItem = packagesList[j];
				var packageName = packageItem.Key;
				var packageVersion = packageItem.Value;
				var eventState = new PackageManagerEventArgs(context.Name, packageName, packageVersion, j + 1, packagesList.Count);
				OnPackageInstalling?.Invoke(this, eventState);
				// One call per package so each package gets its own event pair. OnPackageInstalled
				// fires whenever the call returns, and an exception propagates without raising
				// OnFail.
				await _msBuildService.AddPackageReferencesAsync(context.FullPath, new Dictionary<string, string>() { { packageName, packageVersion } }, logger);
				OnPackageInstalled?.Invoke(this, eventState);
			}
		}
	}
}
