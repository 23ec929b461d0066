/*
 * Wraps the NuGet services that Visual Studio exposes to install and uninstall packages in a
 * project one at a time, reporting progress through before, after and fail events rather than
 * throwing. The constructor resolves the services and reads a feed URL from user settings. It
 * stores the feed and the local repository in static fields, so the most recently built instance
 * sets them for all instances. InstallPackages tries the local repository, then the feed, then a
 * packages.config edit plus restore. After each install it polls through Confirm until the service
 * reports the package. The MSBuild methods edit PackageReference items in the project file
 * directly and must run on the UI thread.
 */
using System;
using System.Collections.Generic;
using NuGet.VisualStudio;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using System.Threading.Tasks;
using System.Linq;
using System.Xml;
using Microsoft.VisualStudio.ComponentModelHost;
using GrapeCity.ActiveReports.Design;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Wrapper for NuGet package manager services
    /// </summary>
    public sealed class PackageManager
    {
        /// <summary>
        /// Fallback feed, used when the user setting is missing, unreadable or not an absolute URI.
        /// </summary>
        private const string NuGetDefaultFeedURL = "https://www.nuget.org/api/v2/";        
        /// <summary>
        /// Static, so every instance shares it and each constructor overwrites it.
        /// </summary>
        private static string nugetUri;
        /// <summary>
        /// Its runtime type decides which local install InstallPackages tries first; any other kind
        /// goes straight to the feed.
        /// </summary>
        private static NuGetRepository localNuGetRepository;

        /// <summary>
        /// Event occurs before uninstalling package
        /// </summary>
        public event EventHandler<PackageManagerEventArgs> OnPackageUninstalling;
        /// <summary>
        /// Event occurs after uninstalling package
        /// </summary>
        public event EventHandler<PackageManagerEventArgs> OnPackageUninstalled;
        /// <summary>
        /// Event occurs before installing package
        /// </summary>
        public event EventHandler<PackageManagerEventArgs> OnPackageInstalling;
        /// <summary>
        /// Event occurs after installing package
        /// </summary>
        public event EventHandler<PackageManagerEventArgs> OnPackageInstalled;
        /// <summary>
        /// Event occurs when anny operation fails
        /// </summary>
        public event EventHandler<PackageManagerEventArgs> OnFail;

        #region Services
        private NuGet.VisualStudio.IVsPackageInstallerServices installerService;
        private NuGet.VisualStudio.IVsPackageInstaller packageInstaller;
        private NuGet.VisualStudio.IVsPackageUninstaller packageUninstaller;
        /// <summary>
        /// Only the first three services are checked in the constructor, so this one may be null;
        /// it is used only by the packages.config fallback.
        /// </summary>
        private NuGet.VisualStudio.IVsPackageRestorer packageRestorer;
        #endregion
        /// <summary>
        /// Create NugetPackageManager based on IComponentModel service
        /// </summary>
        /// <param name="model">Visual studio ComponentModel instance</param>
        public PackageManager(IComponentModel model)
        {
            installerService = model.GetService<NuGet.VisualStudio.IVsPackageInstallerServices>();
            packageInstaller = model.GetService<NuGet.VisualStudio.IVsPackageInstaller>();
            packageUninstaller = model.GetService<NuGet.VisualStudio.IVsPackageUninstaller>();
            packageRestorer = model.GetService<NuGet.VisualStudio.IVsPackageRestorer>();
            // The exception carries no parameter name, so callers cannot tell which service was
            // missing.
            if (installerService == null || packageInstaller == null || packageUninstaller == null)
                throw new ArgumentNullException();
            string feedUrl = NuGetDefaultFeedURL;
            // Any failure reading the setting is swallowed and the default feed is kept.
            try
            {
                feedUrl = GlobalUserSettings.GetString("NuGetFeedURL", NuGetDefaultFeedURL);
            }
            catch
            { }
            // A value that is not absolute, for example a relative path like "feeds/local", falls
            // back to the default feed.
            nugetUri = Uri.IsWellFormedUriString(feedUrl, UriKind.Absolute) ? feedUrl : NuGetDefaultFeedURL;
            localNuGetRepository = InstallationPack.LocalNuGetRepository;
        }

        /// <summary>
        /// Install packages in project
        /// </summary>
        /// <param name="project">Project</param>
        /// <param name="packages">Packages</param>
        /// <param name="referencesManager">References manager</param>
        /// <returns>List of installed packages</returns>
        public Dictionary<string, string> InstallPackages(Project project, Dictionary<string, string> packages, ReferencesManager referencesManager)
        {
            // Only packages that end up installed by some path are returned, keyed by name with
            // the requested version.
            var installedPkgs = new Dictionary<string, string>();
            // The loop is indexed so that the 1-based position and total can go into event args.
            // ElementAt walks the dictionary from the start on every call.
            for (int i = 0; i < packages.Count; i++)
            {
                KeyValuePair<string, string> package = packages.ElementAt(i);
                string pkgName = package.Key;
                string pkgVersion = package.Value;
                Exception err = null;
                // For example, the second of three packages reports Index 2 and Total 3.
                PackageManagerEventArgs e = new PackageManagerEventArgs(project.Name, pkgName, pkgVersion, i + 1, packages.Count);
                if (OnPackageInstalling != null) OnPackageInstalling(this, e);
                // Each local attempt runs only when the repository is of its kind; the && skips
                // the Safe call otherwise. A failed local attempt falls through to the feed, and
                // its error is overwritten.
                bool installedFromLocal = localNuGetRepository is NuGetRegistryRepository &&
                    Safe(() => packageInstaller.InstallPackagesFromRegistryRepository(((NuGetRegistryRepository)localNuGetRepository).RepositoryKey, false, false, true, project, new Dictionary<string, string>() { { pkgName, pkgVersion } }), out err);
                bool installedFromExtension = localNuGetRepository is NuGetExtensionRepository &&
                    Safe(() => packageInstaller.InstallPackagesFromVSExtensionRepository(((NuGetExtensionRepository)localNuGetRepository).ExtensionId, false, false, true, project, new Dictionary<string, string>() { { pkgName, pkgVersion } }), out err);
                if (installedFromLocal || installedFromExtension)
                {
                    installedPkgs.Add(pkgName, pkgVersion);
                    e = new PackageManagerEventArgs(project.Name, pkgName, pkgVersion, i + 1, packages.Count);
                    if (OnPackageInstalled != null) OnPackageInstalled(this, e);
                    // Blocks for up to about five seconds until the service sees the package.
                    // Confirm returns nothing, so a timeout does not undo adding the package to
                    // the result.
                    Confirm(project, new List<string>() { pkgName }, pkg => IsPackageInstalled(project, pkgName));
                }
                else
                {
                    // A feed failure leaves its exception in err. That exception is reported if no
                    // existing reference allows the fallback below.
                    if (Safe(() => packageInstaller.InstallPackage(nugetUri, project, pkgName, pkgVersion, false), out err))
                    {
                        installedPkgs.Add(pkgName, pkgVersion);
                        e = new PackageManagerEventArgs(project.Name, pkgName, pkgVersion, i + 1, packages.Count);
                        if (OnPackageInstalled != null) OnPackageInstalled(this, e);
                        Confirm(project, new List<string>() { pkgName }, pkg => IsPackageInstalled(project, pkgName));
                    }
                    else if (referencesManager.RefernceExists(project, pkgName, false))
                    {
                        if (Safe(() => UpdatePackagesConfig(project, packageRestorer, pkgName, pkgVersion), out err))
                        {
                            installedPkgs.Add(pkgName, pkgVersion);
                            e = new PackageManagerEventArgs(project.Name, pkgName, pkgVersion, i + 1, packages.Count);
                            if (OnPackageInstalled != null) OnPackageInstalled(this, e);
                        }
                        else
                        {
                            // Failure events use the short constructor, so Index and Total stay 0
                            // here.
                            e = new PackageManagerEventArgs(project.Name, pkgName, pkgVersion) { Error = err };
                            if (OnFail != null) OnFail(this, e);
                        }
                    }
                    else
                    {
                        e = new PackageManagerEventArgs(project.Name, pkgName, pkgVersion) { Error = err };
                        if (OnFail != null) OnFail(this, e);
                    }
                }
            }
            return installedPkgs;
        }

        /// <summary>
        /// Uninstall packages in project
        /// </summary>
        /// <param name="project">Project</param>
        /// <param name="packages">Packages names</param>
        public void UninstallPackages(Project project, List<string> packages)
        {
            var uninstalled = new List<string>();
            for (int i = 0; i < packages.Count; i++)
            {
                Exception err = null;
                // Only the before-event carries position and total; the after and fail events
                // below leave them 0.
                PackageManagerEventArgs e = new PackageManagerEventArgs(project.Name, packages[i])
                {
                    Index = i + 1,
                    Total = packages.Count
                };
                if (OnPackageUninstalling != null) OnPackageUninstalling(this, e);
                // A failure for one package does not stop the rest; each result goes to
                // OnPackageUninstalled or OnFail.
                if (Safe(() => packageUninstaller.UninstallPackage(project, packages[i], false), out err))
                {
                    e = new PackageManagerEventArgs(project.Name, packages[i]);
                    uninstalled.Add(packages[i]);
                    if (OnPackageUninstalled != null) OnPackageUninstalled(this, e);
                }
                else
                {
                    e = new PackageManagerEventArgs(project.Name, packages[i]) { Error = err };
                    if (OnFail != null) OnFail(this, e);
                }
            }
            // A single wait covers all requested packages, including any that failed to uninstall.
            // One package that stays installed makes it run all ten attempts.
            Confirm(project, packages, pkgName => !IsPackageInstalled(project, pkgName));
        }

        /// <summary>
        /// Return list of names of installed packages
        /// </summary>
        /// <param name="project">Project</param>
        /// <returns>List of installed packages</returns>
        public IEnumerable<string> GetInstalledPackagesNames(Project project)
        {
            // Projects package metadata down to ids only; use GetInstalledPackagesData for the
            // full records.
            return installerService.GetInstalledPackages(project).Select(x => x.Id);
        }

        /// <summary>
        /// Return list of installed packages
        /// </summary>
        /// <param name="project">Project</param>
        /// <returns>List of installed packages</returns>
        public IEnumerable<IVsPackageMetadata> GetInstalledPackagesData(Project project)
        {
            return installerService.GetInstalledPackages(project);
        }

        /// <summary>
        /// Checks if package with specific name installed
        /// </summary>
        /// <param name="project">Project to check</param>
        /// <param name="name">name of package</param>
        /// <returns>true - package installed / false - is not installed</returns>
        public bool IsPackageInstalled(Project project, string name)
        {
            return installerService.IsPackageInstalled(project, name);
        }

        /// <summary>
        /// Checks if package with specific name and version installed
        /// </summary>
        /// <param name="project">Project to check</param>
        /// <param name="name">name of package</param>
        /// <param name="version">Version of package</param>
        /// <returns>true - package installed / false - is not installed</returns>
        public bool IsPackageInstalled(Project project, string name, string version)
        {
            // Version-aware variant of the check above, delegated to IsPackageInstalledEx.
            return installerService.IsPackageInstalledEx(project, name, version);
        }
        /// <summary>
        /// Wait when changes will apply to UI and next installation will be possible
        /// </summary>
        /// <param name="project">Project</param>
        /// <param name="packages">Packages</param>
        /// <param name="check">Check function</param>
        public void Confirm(Project project, List<string> packages, Func<string, bool> check)
        {
            // JoinableTaskFactory.Run blocks the caller, including the UI thread, without the
            // deadlock a plain Wait could cause there. The polling itself runs on a thread-pool
            // thread through Task.Run.
            ThreadHelper.JoinableTaskFactory.Run(async () =>
            {
                await Task.Run(async () =>
                {
                    int attempts = 0;
                    while (attempts < 10)
                    {
                        if (packages.All(package => check(package)))
                            break;
                        await Task.Delay(500);
                        attempts++;
                    }
                });
            });
        }

        /// <summary>
        /// Turns any exception into a false result plus the exception, so the install and uninstall
        /// loops can branch and pass the error to OnFail.
        /// </summary>
        private bool Safe(Action action, out Exception error)
        {
            try
            {
                action();
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                error = ex;
                return false;
            }
        }
        /// <summary>
        /// Throws when the package is still not installed after the restore, so Safe in
        /// InstallPackages reports the failure with that exception.
        /// </summary>
        private void UpdatePackagesConfig(Project project, NuGet.VisualStudio.IVsPackageRestorer restorer, string packageName, string packageVersion)
        {
            foreach (ProjectItem pi in project.ProjectItems)
            {
                // Matches by substring, so an item named, for example, "packages.config.bak" would
                // also match; only the first match is edited.
                if (pi.Name.Contains("packages.config"))
                {
                    string fileName = pi.get_FileNames(0);
                    XmlDocument doc = new XmlDocument();
                    doc.Load(fileName);
                    // The new element is appended to the root "packages" node without looking for
                    // an existing entry with the same id.
                    XmlNode pkgs = doc.SelectSingleNode("packages");
                    XmlElement ele = doc.CreateElement("package");
                    ele.SetAttribute("id", packageName);
                    ele.SetAttribute("version", packageVersion);
                    pkgs.AppendChild(ele);
                    doc.Save(fileName);
                    break;
                }
            }
            // The restore runs even when no packages.config item was found.
            restorer.RestorePackages(project);
            Confirm(project, new List<string>() { packageName }, pkg => IsPackageInstalled(project, packageName));
            // This check turns a Confirm timeout into an exception.
            if (!IsPackageInstalled(project, packageName))
                throw new Exception(packageName + " not installed.");
        }

        /// <summary>
        /// Replaces PackageReference entries by removing each named package and then adding it back
        /// with the given version. Each step loads and saves the project file on its own.
        /// </summary>
        internal void UpdatePackageReference(Project project, IDictionary<string, string> packages)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdatePackageReference));
            if (!packages.Any())
                return;
            RemovePackageReferenceMSBuild(project, packages);
            AddPackageReferenceMSBuild(project, packages);
        }
        internal void RemovePackageReferenceMSBuild(Project proj, IDictionary<string, string> packages)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(RemovePackageReferenceMSBuild));
            if (!packages.Any())
                return;
            // Declared outside the try block so the catch can name the package being processed
            // when the failure happened.
            string currentPackage = string.Empty;
            try
            {
                // A new ProjectCollection loads the project file from disk, separate from any
                // collection Visual Studio holds.
                Microsoft.Build.Evaluation.ProjectCollection projects = new Microsoft.Build.Evaluation.ProjectCollection();
                var msbuildProj = projects.LoadProject(proj.FullName);
                int i = 0;
                foreach (var package in packages)
                {
                    currentPackage = package.Key;
                    // SingleOrDefault throws if two items share the same Include. That ends the
                    // loop through the catch and reports that package.
                    var projItem = msbuildProj.GetItems("PackageReference").SingleOrDefault(item => item.EvaluatedInclude == package.Key);
                    if (projItem != null)
                        msbuildProj.RemoveItem(projItem);
                    // The project is saved after each package, so removals made before a failure
                    // stay on disk.
                    msbuildProj.Save();
                    // Index is 0-based here, unlike the 1-based index in InstallPackages.
                    PackageManagerEventArgs e = new PackageManagerEventArgs(proj.Name, currentPackage, package.Value)
                    {
                        Index = i,
                        Total= packages.Count
                    };
                    // Raised even when the project had no matching item to remove.
                    if (OnPackageUninstalled != null) OnPackageUninstalled(this, e);
                    i++;
                }
            }
            catch (Exception ex)
            {
                if (OnFail != null) OnFail(this, new PackageManagerEventArgs(proj.Name, currentPackage) { Error = ex });
            }

        }
        /// <summary>
        /// Has no empty-input check, but an empty dictionary simply loads and leaves the project
        /// unchanged.
        /// </summary>
        internal void AddPackageReferenceMSBuild(Project proj, IDictionary<string, string> packages)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(AddPackageReferenceMSBuild));
            string currentPackage = string.Empty;
            try
            {
                Microsoft.Build.Evaluation.ProjectCollection projects = new Microsoft.Build.Evaluation.ProjectCollection();
                var msbuildProj = projects.LoadProject(proj.FullName);
                int i = 0;
                foreach (var package in packages)
                {
                    currentPackage = package.Key;
                    // Adds an item with Version metadata without checking for an existing one.
                    // This is why UpdatePackageReference removes first.
                    msbuildProj.AddItem("PackageReference", package.Key, new[] { new KeyValuePair<string, string>("Version", package.Value) });
                    msbuildProj.Save();
                    PackageManagerEventArgs e = new PackageManagerEventArgs(proj.Name, currentPackage, package.Value, i, packages.Count);
                    if (OnPackageInstalled != null) OnPackageInstalled(this, e);
                    i++;
                }
            }
            catch (Exception ex)
            {
                // One failure stops the remaining packages; items already added have been saved.
                if (OnFail != null) OnFail(this, new PackageManagerEventArgs(proj.Name, currentPackage) { Error = ex });
            }
        }

    }

    /// <summary>
    /// Provide data of event
    /// </summary>
    public class PackageManagerEventArgs : EventArgs
    {
        /// <summary>
        /// Project name
        /// </summary>
        public string ProjectName;
        /// <summary>
        /// Package name
        /// </summary>
        public string PackageName;

        /// <summary>
        /// Package version
        /// </summary>
        public string PackageVersion;

        /// <summary>
        /// Current index
        /// </summary>
        public int Index;

        /// <summary>
        /// Packages count
        /// </summary>
        public int Total;
        /// <summary>
        /// Status Message
        /// </summary>
        public string Message;
        /// <summary>
        /// Occurred Error
        /// </summary>
        public Exception Error;

        /// <summary>
        /// Default constructor
        /// </summary>
        public PackageManagerEventArgs() { }
        /// <summary>
        /// Create event arguments
        /// </summary>
        /// <param name="prjName">Project name</param>
        /// <param name="pkgName">Package name</param>
        /// <param name="pkgVer">Package version</param>
        /// <param name="index">Current index</param>
        /// <param name="total">Packages count</param>
        public PackageManagerEventArgs(string prjName, string pkgName, string pkgVer = null, int index = 0, int total = 0)
        {
            ProjectName = prjName;
            PackageName = pkgName;
            PackageVersion = pkgVer;
            Index = index;
            Total = total;
        }

        /// <summary>
        /// Get error message
        /// </summary>
        /// <returns>Error message, followed by the log messages of a package reference rollback</returns>
        public string GetErrorMessage()
        {
            // Error must be set, or this throws.
            var type = Error.GetType();
            string message = Error.Message + "\r\n";
            // The rollback exception is recognized by type name only, and its LogMessages are read
            // through reflection on Count and the Item indexer.
            if (type.Name == "PackageReferenceRollbackException")
            {
                var logPropery = type.GetProperty("LogMessages");
                if (logPropery != null)
                {
                    var logs = logPropery.GetValue(Error);
                    // "Item" is the reflected name of a C# indexer.
                    var itemProperty = logs.GetType().GetProperty("Item");                    
                    var count = (int)logs.GetType().GetProperty("Count").GetValue(logs);
                    for (int i = 0; i < count; i++)
                    {
                        var item = itemProperty.GetValue(logs, new object[] { i });                        
                        var nesPropery = item.GetType().GetProperty("Message");
                        // A null log message still adds a line break.
                        message += nesPropery.GetValue(item)?.ToString() + "\r\n";
                    }
                }
                // With two logs this returns the message and then each log, each followed by CRLF.
                // Other errors return just Message with no trailing newline.
                return message;
            }
            return Error.Message;
        }


        /// <summary>
        /// Get error stack trace
        /// </summary>
        /// <returns>Stack trace</returns>
        public string GetErrorStackTrace()
        {
            return Error.StackTrace;
        }
    }
}
