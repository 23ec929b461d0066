/*
 * Coordinates installing, uninstalling and reference updates of NuGet packages for a project, and
 * reports progress through events. For each package, install tries a registry-based local
 * repository if the installation pack has one, then the public-feed install without a source URL,
 * then the configured feed URL. A package the project already references also counts as installed.
 * Events carry the project name, package, version and position, and failures also carry an
 * exception. The feed URL and local repository are static and are rewritten by every constructor,
 * so the latest instance's settings apply to all instances.
 */
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using NuGet.VisualStudio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    public class NugetPackageManager
    {
        /// <summary>
        /// Used whenever the user setting cannot be read or is not a valid absolute URL.
        /// </summary>
        private const string NuGetDefaultFeedURL = "https://www.nuget.org/api/v2/";
        private static string nugetUri;
        private static NuGetRepository localNuGetRepository;
        private readonly INugetPackageService _packageService;
        private readonly INuGetPackageMsBuildService _msBuildService;

        public event EventHandler<PackageManagerEventArgs> OnPackageUninstalling;
        public event EventHandler<PackageManagerEventArgs> OnPackageUninstalled;
        public event EventHandler<PackageManagerEventArgs> OnPackageInstalling;
        public event EventHandler<PackageManagerEventArgs> OnPackageInstalled;
        public event EventHandler<PackageManagerEventArgs> OnFail;

        public NugetPackageManager(
            INugetPackageService packageService,
            INuGetPackageMsBuildService msBuildService = null) 
        {
            _packageService = packageService ?? throw new ArgumentNullException(nameof(packageService));
            // Without an injected service, the MSBuild-based implementation is created here.
            _msBuildService = msBuildService ?? new NuGetPackageMsBuildService();
            SetNugetSettings();
        }

        private void SetNugetSettings()
        {
            string uri = NuGetDefaultFeedURL;
            // Any exception while reading the user setting is swallowed, and the default stays in
            // place.
            try
            {
                uri = GlobalUserSettings.GetString("NuGetFeedURL", NuGetDefaultFeedURL);
            }
            catch 
            { 
            }
            // A relative or malformed value, such as "packages", falls back to the default feed.
            nugetUri = Uri.IsWellFormedUriString(uri, UriKind.Absolute) ? uri : NuGetDefaultFeedURL;

            localNuGetRepository = InstallationPack.LocalNuGetRepository;
        }

        public INugetPackageService NuGetPackageServiceInstance => _packageService;

        public async Task<Dictionary<string, string>> InstallPackagesAsync(IProjectContext projectContext, IDictionary<string, string> packages, ReferencesManager referencesManager,  bool ignoreDependencies = true)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var installedPackages = new Dictionary<string, string>();

            // ElementAt re-enumerates the dictionary from its start on each pass, and packages run
            // in the dictionary's enumeration order. Position i + 1 of Count goes into the event
            // args, so the third of five packages reports 3 and 5.
            for (var i = 0; i < packages.Count; i++)
            {
                var package = packages.ElementAt(i);
                string name = package.Key;
                string version = package.Value;
                // Each attempt overwrites ex, so after a failure it holds the exception from the
                // last source tried.
                Exception ex = null;
                var args = new PackageManagerEventArgs(projectContext.Name, name, version, i + 1, packages.Count);
                OnPackageInstalling?.Invoke(this, args);
                var packageInstalled = false;
                // A local repository of any other type is skipped, and installation goes straight
                // to the feeds.
                if (localNuGetRepository != null)
                {
                    if (localNuGetRepository is NuGetRegistryRepository)
                    {
                        // A one-entry dictionary is passed so that each package is installed, and
                        // reported, on its own.
                        packageInstalled = _packageService.InstallFromRegistry(((NuGetRegistryRepository)localNuGetRepository).RepositoryKey, false, ignoreDependencies, projectContext.ProjectGuid, new Dictionary<string, string>() { { name, version } }, out ex);
                    }
                }
                if (!packageInstalled)
                    packageInstalled = _packageService.InstallFromPublicFeed("", projectContext, name, version, ignoreDependencies, out ex); //try to install package from VS Public Feed
                if (!packageInstalled)
                    packageInstalled = _packageService.InstallFromPublicFeed(nugetUri, projectContext, name, version, ignoreDependencies, out ex); //try to install package from our resources(Public feed)
                // If every source failed but the project already references the package, it is
                // still counted as installed and no failure is raised.
                if (!packageInstalled && referencesManager.ReferenceExists(projectContext, name))
                    packageInstalled = true;
                if (packageInstalled)
                {
                    installedPackages.Add(name, version);
                    OnPackageInstalled?.Invoke(this, args);
                }
                else
                {
                    // The error attached here comes from the configured-feed attempt, the last one
                    // made.
                    args.Error = ex;
                    OnFail?.Invoke(this, args);
                }
            }
            return installedPackages;
        }

        public async Task<bool> UninstallPackagesAsync(IProjectContext projectContext, IEnumerable<string> packageNames)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var retVal = true;
            foreach (var package in packageNames)
            {
                // Uninstall events use position 0, and Count() enumerates packageNames again on
                // each pass.
                var args = new PackageManagerEventArgs(projectContext.Name, package, null, 0, packageNames.Count());
                OnPackageUninstalling?.Invoke(this, args);

                if (_packageService.UninstallPackage(projectContext.ProjectGuid, package, out Exception ex))
                {
                    OnPackageUninstalled?.Invoke(this, args);
                }
                else
                {
                    // One failure makes the result false, but the remaining packages are still
                    // processed.
                    retVal = false;
                    args.Error = ex;
                    OnFail?.Invoke(this, args);
                }
            }
            return retVal;
        }

        /// <summary>
        /// An empty dictionary returns before any project is loaded.
        /// </summary>
        internal async Task UpdatePackageReferenceAsync(IProjectContext context,  IDictionary<string, string> packages, IReferencesLogger logger = null)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            if (!packages.Any())
                return;

            // Removal must come first, because adding skips a reference that already exists.
            // Running remove and then add is what replaces an old version with the new one.
            await _msBuildService.RemovePackageReferencesAsync(context.FullPath, packages, logger);
            await _msBuildService.AddPackageReferencesAsync(context.FullPath, packages, logger);
        }

        internal async Task AddPackageReferencesAsync(IProjectContext context, IDictionary<string, string> packages,
            IReferencesLogger logger = null)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            // The list snapshot allows indexing and gives a fixed count for progress.
            var packagesList = packages.ToList();
            for (var i = 0; i < packagesList.Count; i++)
            {
                var package = packagesList[i];
                var args = new PackageManagerEventArgs(context.Name, package.Key, package.Value, i + 1, packagesList.Count);
                OnPackageInstalling?.Invoke(this, args);

                // Each package is added in its own call so that the Installing and Installed
                // events bracket exactly one package. An exception from the call propagates, and
                // no OnFail is raised for it.
                await _msBuildService.AddPackageReferencesAsync(context.FullPath,
                    new Dictionary<string, string>() {{package.Key, package.Value}}, logger);
                
                OnPackageInstalled?.Invoke(this, args);
            }
        }
    }
}
