/*
 * Installs, uninstalls and re-references NuGet packages for Visual Studio projects, and lists what
 * a project has installed. NugetPackageManager sends each package through an INugetPackageService,
 * trying the machine's local repository first and the configured public feed second, and reports
 * each step through its events. For PackageReference edits it hands the project path to
 * NuGetPackageMsBuildService, which loads the project file with MSBuild, changes its
 * PackageReference items, saves it and relays the manager's installed and uninstalled handlers.
 * NugetPackageQueryService answers installed-package queries through the NuGet project service
 * obtained from the service broker. The feed address and local repository are static, so the
 * settings read by the last constructed manager apply to every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Helper;
using GrapeCity.ActiveReports.VisualStudio.Shared.DI;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Exceptions;
using Microsoft.ServiceHub.Framework;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using NuGet.VisualStudio;
using NuGet.VisualStudio.Contracts;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    public class NugetPackageManager
    {
        /// <summary>
        /// Fallback feed, used when the user setting is missing, cannot be read or is not a
        /// well-formed absolute URI.
        /// </summary>
        private const string NuGetDefaultFeedURL = "https://www.nuget.org/api/v2/";

        private readonly INugetPackageService _packageService;
        /// <summary>
        /// Static and rewritten by every constructor, so all managers share the feed chosen by the
        /// one created most recently.
        /// </summary>
        private static string nugetUri;
        /// <summary>
        /// Taken from InstallationPack on construction. Its runtime type decides whether installs
        /// try a VS extension repository, a registry repository or neither.
        /// </summary>
        private static NuGetRepository localNuGetRepository;

        public event EventHandler<PackageManagerEventArgs> OnPackageUninstalling;
        public event EventHandler<PackageManagerEventArgs> OnPackageUninstalled;
        public event EventHandler<PackageManagerEventArgs> OnPackageInstalling;
        public event EventHandler<PackageManagerEventArgs> OnPackageInstalled;
        public event EventHandler<PackageManagerEventArgs> OnFail;

        /// <summary>
        /// A null service is rejected at once because every install, uninstall and restore goes
        /// through it.
        /// </summary>
        public NugetPackageManager(INugetPackageService packageService)
        {
            _packageService = packageService ?? throw new ArgumentNullException(nameof(packageService));
            SetNugetSettings();
        }

        /// <summary>
        /// Any exception while reading the "NuGetFeedURL" setting is swallowed and leaves the
        /// default in place. A value that is not a well-formed absolute URI, such as a bare host
        /// name, also falls back to the default.
        /// </summary>
        private void SetNugetSettings()
        {
            string repoUrl = NuGetDefaultFeedURL;
            try
            {
                repoUrl = GlobalUserSettings.GetString("NuGetFeedURL", NuGetDefaultFeedURL);
            }
            catch { }
            nugetUri = Uri.IsWellFormedUriString(repoUrl, UriKind.Absolute) ? repoUrl : NuGetDefaultFeedURL;
            localNuGetRepository = InstallationPack.LocalNuGetRepository;
        }

        public INugetPackageService NuGetPackageServiceInstance => _packageService;

        /// <summary>
        /// Resumes on the UI thread before touching the DTE project. Packages are handled one at a
        /// time in dictionary order: each raises OnPackageInstalling, then either
        /// OnPackageInstalled or OnFail with the error from the last attempt. The returned
        /// dictionary holds only the names and versions counted as installed, so callers can
        /// compare it with the request to find failures.
        /// </summary>
        public async Task<Dictionary<string, string>> InstallPackagesAsync(EnvDTE.Project project, IDictionary<string, string> packages, ReferencesManager referencesManager, bool ignoreDependencies = true)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var installedPackages = new Dictionary<string, string>();
            // An index loop supplies the 1-based position for the event args; for example, the
            // third of five packages reports position 3 of 5.
            for (int i = 0; i < packages.Count; i++)
            {
                var package = packages.ElementAt(i);
                var packageName = package.Key;
                var packageVersion = package.Value;
                Exception error = null;
                var args = new PackageManagerEventArgs(project.Name, packageName, packageVersion, i + 1, packages.Count);
                OnPackageInstalling?.Invoke(this, args);

                // trying to install package from user settings or from machine repository
                var isInstalled = false;
                // A repository of neither type skips straight to the public feed. Each call passes
                // a one-entry dictionary so that success is known per package, and isPreRelease is
                // passed as false.
                if (localNuGetRepository is NuGetExtensionRepository extensionRepository)
                {
                    isInstalled = _packageService.InstallFromVSExtension(extensionRepository.ExtensionId, false, ignoreDependencies, project, new Dictionary<string, string>() { { packageName, packageVersion } }, out error);
                }
                else if (localNuGetRepository is NuGetRegistryRepository registryRepository)
                {
                    isInstalled = _packageService.InstallFromRegistry(registryRepository.RepositoryKey, false, ignoreDependencies, project, new Dictionary<string, string>() { { packageName, packageVersion } }, out error);
                }
                // installing from nuget.org if no installed from offline repo
                if (!isInstalled)
                {
                    // Runs only when the local attempt failed or could not be made. It overwrites
                    // error, so OnFail reports the public-feed failure rather than the local one.
                    isInstalled = _packageService.InstallFromPublicFeed(nugetUri, project, packageName, packageVersion, ignoreDependencies, out error);
                }
                // A package that no installer could add but that the project already references
                // still counts as installed. It lands in the result and no error is raised.
                if (!isInstalled && referencesManager.RefernceExists(project, packageName, false))
                {
                    isInstalled = true;
                }

                if (isInstalled)
                {
                    installedPackages.Add(packageName, packageVersion);
                    OnPackageInstalled?.Invoke(this, args);
                }
                else
                {
                    args.Error = error;
                    OnFail?.Invoke(this, args);
                }
            }
            // One restore runs after the loop, even when nothing was installed.
            _packageService.Restore(project);
            return installedPackages;
        }

        /// <summary>
        /// Every package is attempted even after a failure, and the result is false if any
        /// uninstall failed. Events carry position 0 and a null version, and the total is recounted
        /// from the enumerable for each package.
        /// </summary>
        public async Task<bool> UninstallPackagesAsync(EnvDTE.Project project, IEnumerable<string> packageNames)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var success = true;
            foreach (var packageName in packageNames)
            {
                var args = new PackageManagerEventArgs(project.Name, packageName, null, 0, packageNames.Count());
                OnPackageUninstalling?.Invoke(this, args);
                if (_packageService.UninstallPackage(project, packageName, out Exception error))
                {
                    OnPackageUninstalled?.Invoke(this, args);
                }
                else
                {
                    success = false;
                    args.Error = error;
                    OnFail?.Invoke(this, args);
                }
            }
            return success;
        }

        /// <summary>
        /// Blocks the caller through JoinableTaskFactory.Run while it polls check for the package
        /// up to 10 times, 500 ms apart. That is a wait of about five seconds at most, plus the
        /// time the checks take. It returns nothing and gives no sign of whether check ever
        /// reported true.
        /// </summary>
        public void Confirm(EnvDTE.Project project, string package, Func<string, ValueTask<bool>> check)
        {
            ThreadHelper.JoinableTaskFactory.Run(async () =>
            {
                const int maxAttempts = 10;
                var attempts = 0;
                while (attempts < maxAttempts)
                {
                    var isFinished = await check(package);
                    if (isFinished)
                    {
                        break;
                    }

                    // The pause follows every false check, including the tenth, before the loop
                    // exits.
                    await Task.Delay(500);
                    attempts++;
                }
            });
        }

        /// <summary>
        /// Removing before adding is what changes versions. AddPackageReference skips a package
        /// that is already referenced, so without the removal an existing entry would keep its old
        /// version. An empty dictionary returns without loading the project file.
        /// </summary>
        internal async Task UpdatePackageReferenceAsync(EnvDTE.Project project, IDictionary<string, string> packages)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            if (!packages.Any())
            {
                return;
            }

            // Each call creates a new service, and each of its methods loads the project into its
            // own ProjectCollection. The removal is therefore saved to disk before the add reloads
            // the file.
            var nuGetPackageMsBuildService = new NuGetPackageMsBuildService();
            await nuGetPackageMsBuildService.RemovePackageReferencesAsync(project.FullName, packages, OnPackageUninstalled);
            await nuGetPackageMsBuildService.AddPackageReferencesAsync(project.FullName, packages, OnPackageInstalled);
        }

        internal async Task RemovePackageReferenceAsync(EnvDTE.Project project, IDictionary<string, string> removePackages)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            if (!removePackages.Any())
            {
                return;
            }

            var nuGetPackageMsBuildService = new NuGetPackageMsBuildService();
            await nuGetPackageMsBuildService.RemovePackageReferencesAsync(project.FullName, removePackages, OnPackageUninstalled);
        }

        internal async Task AddPackageReferenceAsync(EnvDTE.Project project, IDictionary<string, string> packages)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            if (!packages.Any())
            {
                return;
            }

            var nuGetPackageMsBuildService = new NuGetPackageMsBuildService();
            await nuGetPackageMsBuildService.AddPackageReferencesAsync(project.FullName, packages, OnPackageInstalled);
        }
    }

    /// <summary>
    /// Edits project files directly through MSBuild evaluation rather than through NuGet, and saves
    /// the file after each item it adds or removes.
    /// </summary>
    internal class NuGetPackageMsBuildService : INuGetPackageMsBuildService
    {
        /// <summary>
        /// onIninstalled fires for every entry, including those skipped because a reference already
        /// existed. Its args carry the project path, whereas the manager's own events carry the
        /// project name.
        /// </summary>
        public async Task AddPackageReferencesAsync(string projectPath, IDictionary<string, string> packages, EventHandler<PackageManagerEventArgs> onIninstalled = null)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var projectCollection = new Microsoft.Build.Evaluation.ProjectCollection();
            var project = projectCollection.LoadProject(projectPath);
            foreach (var package in packages)
            {
                AddPackageReference(project, package.Key, package.Value);
                onIninstalled?.Invoke(this, new PackageManagerEventArgs(projectPath, package.Key, package.Value));
            }
        }

        /// <summary>
        /// The uninstalled handler is passed down and fires only for packages that actually had a
        /// reference to remove.
        /// </summary>
        public async Task RemovePackageReferencesAsync(string projectPath, IDictionary<string, string> packages, EventHandler<PackageManagerEventArgs> onUninstalled = null)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var projectCollection = new Microsoft.Build.Evaluation.ProjectCollection();
            var project = projectCollection.LoadProject(projectPath);
            foreach (var package in packages)
            {
                RemovePackageReference(project, package.Key, onUninstalled);
            }
        }

        /// <summary>
        /// Throws FileNotFoundException when the project has no item ending in packages.config.
        /// Otherwise the package's version in that file is set, or a new package entry is appended.
        /// </summary>
        public async Task UpdatePackagesConfigAsync(string projectPath, string packageName, string packageVersion)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var projectCollection = new Microsoft.Build.Evaluation.ProjectCollection();
            var project = projectCollection.LoadProject(projectPath);

            // Get the packages.config path and update it
            string packagesConfigPath = GetPackagesConfigPath(project);
            if (string.IsNullOrEmpty(packagesConfigPath))
            {
                throw new FileNotFoundException("Could not find packages.config in the project.");
            }

            UpdatePackagesConfigFile(packagesConfigPath, packageName, packageVersion);
        }

        /// <summary>
        /// Matches any evaluated item whose include ends with packages.config, ignoring case, and
        /// resolves it against the project directory. Path.Combine returns the include unchanged
        /// when it is already absolute. Returns null when no item matches.
        /// </summary>
        private string GetPackagesConfigPath(Project project)
        {
            return (from item in project.AllEvaluatedItems
                    where item.EvaluatedInclude.EndsWith("packages.config", StringComparison.OrdinalIgnoreCase)
                    select System.IO.Path.Combine(project.DirectoryPath, item.EvaluatedInclude)).FirstOrDefault();
        }

        /// <summary>
        /// Uses the first packages element anywhere in the document and throws if there is none. An
        /// existing package entry has its version overwritten; otherwise a new entry with id and
        /// version is appended. The file is saved in every case, even when an existing entry had no
        /// version attribute and nothing changed.
        /// </summary>
        private void UpdatePackagesConfigFile(string packagesConfigPath, string packageName, string packageVersion)
        {
            var doc = new System.Xml.XmlDocument();
            doc.Load(packagesConfigPath);
            var packagesNode = doc.SelectSingleNode("//packages");
            if (packagesNode == null)
            {
                throw new InvalidOperationException("Invalid packages.config format.");
            }

            // The package name is placed verbatim inside the XPath id predicate, so the match is
            // exact and case-sensitive.
            var existingNode = packagesNode.SelectSingleNode($"package[@id='{packageName}']");
            if (existingNode != null)
            {
                var versionAttribute = existingNode.Attributes["version"];
                if (versionAttribute != null)
                {
                    versionAttribute.Value = packageVersion;
                }
            }
            else
            {
                var packageNode = doc.CreateElement("package");
                packageNode.SetAttribute("id", packageName);
                packageNode.SetAttribute("version", packageVersion);
                packagesNode.AppendChild(packageNode);
            }

            doc.Save(packagesConfigPath);
        }

        /// <summary>
        /// An existing reference is left as it is, whatever its version. The project is saved once
        /// for each item added.
        /// </summary>
        private void AddPackageReference(Project project, string packageName, string packageVersion)
        {
            var existingReference = GetPackageReference(project, packageName);
            if (existingReference == null)
            {
                project.AddItem("PackageReference", packageName, new[]
                {
                    new KeyValuePair<string, string>("Version", packageVersion),
                });
                project.Save();
            }
        }

        /// <summary>
        /// The event reports the removed item's first direct metadata value. For items written by
        /// AddPackageReference this is the Version, and it is null when the item has no metadata.
        /// </summary>
        private void RemovePackageReference(Project project, string packageName, EventHandler<PackageManagerEventArgs> onUninstalled = null)
        {
            var existingReference = GetPackageReference(project, packageName);
            if (existingReference != null)
            {
                project.RemoveItem(existingReference);
                project.Save();

                onUninstalled?.Invoke(this, new PackageManagerEventArgs(project.FullPath, packageName, existingReference.DirectMetadata.FirstOrDefault()?.EvaluatedValue));
            }
        }

        /// <summary>
        /// Compares item type and evaluated include with ordinal, case-sensitive equality, and
        /// returns the first match or null.
        /// </summary>
        private ProjectItem GetPackageReference(Project project, string packageName)
        {
            return (from item in project.Items
                    where item.ItemType == "PackageReference" && item.EvaluatedInclude == packageName
                    select item).FirstOrDefault();
        }

    }

    /// <summary>
    /// Resolves installed packages through NuGet's brokered project service.
    /// </summary>
    public sealed class NugetPackageQueryService : GrapeCity.ActiveReports.VisualStudio.Shared.DI.INugetPackageQueryService
    {
        private readonly IServiceBroker _serviceBroker;

        public NugetPackageQueryService(IServiceBroker serviceBroker)
        {
            _serviceBroker = serviceBroker;
        }


        /// <summary>
        /// The project GUID comes from the IProjectHelper registered in DIContainer. A null package
        /// list yields an empty sequence rather than null.
        /// </summary>
        public async Task<IEnumerable<string>> GetInstalledPackageNamesAsync(EnvDTE.Project project, CancellationToken cancellationToken)
        {
            var projectHelper = DIContainer.GetService<IProjectHelper>();
            var projectGuid = projectHelper.GetProjectGuid(project);
            var packages = await GetInstalledPackagesAsync(projectGuid, CancellationToken.None);
            return packages?.Select(x => x.Id) ?? Enumerable.Empty<string>();
        }


        /// <summary>
        /// The proxy is disposed after the call when it implements IDisposable, and the result's
        /// Packages collection is returned as is.
        /// </summary>
        public async Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(Guid projectGuild, CancellationToken cancellationToken)
        {
            InstalledPackagesResult packages;
            var service = await _serviceBroker.GetProxyAsync<INuGetProjectService>(NuGetServices.NuGetProjectServiceV1);
            using (service as IDisposable)
            {
                packages = await service.GetInstalledPackagesAsync(projectGuild, cancellationToken);
            }

            return packages.Packages;
        }
    }
}
