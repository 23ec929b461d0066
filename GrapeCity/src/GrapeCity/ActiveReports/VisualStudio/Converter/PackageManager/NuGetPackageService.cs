/*
 * Wraps the Visual Studio NuGet installer, uninstaller and restorer services so that each install,
 * uninstall or restore runs through Safe, which turns any thrown exception into a false result
 * plus an out error instead of letting it propagate. The services arrive through the constructor
 * and are kept for the object's lifetime; the query service is not used here, only handed back to
 * callers through NugetPackageQueryServiceInstance.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.DI;
using NuGet.VisualStudio;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    internal class NuGetPackageService : INugetPackageService
    {
        private readonly IVsPackageInstaller2 _packageInstaller;
        private readonly IVsPackageUninstaller _packageUninstaller;
        private readonly INugetPackageQueryService _packageQuery;
        private readonly IVsPackageRestorer _packageRestorer;

        public NuGetPackageService(
            IVsPackageInstaller2 packageInstaller,
            IVsPackageUninstaller packageUninstaller,
            INugetPackageQueryService packageQuery,
            IVsPackageRestorer packageRestorer)
        {
            _packageInstaller = packageInstaller;
            _packageUninstaller = packageUninstaller;
            _packageQuery = packageQuery;
            _packageRestorer = packageRestorer;
        }

        /// <summary>
        /// Virtual so a derived class can supply another query service; by default it returns the
        /// instance given to the constructor.
        /// </summary>
        public virtual INugetPackageQueryService NugetPackageQueryServiceInstance => _packageQuery;

        public bool InstallFromRegistry(string repositoryKey, bool isPreRelease, bool ignoreDependencies, Project project, IDictionary<string, string> packages, out Exception error)
        {
            return Safe(() => _packageInstaller.InstallPackagesFromRegistryRepository(repositoryKey, isPreRelease, false, ignoreDependencies, project, packages), out error);
        }

        public bool InstallFromVSExtension(string extensionId, bool isPreRelease, bool ignoreDependencies, Project project, IDictionary<string, string> packages, out Exception error)
        {
            return Safe(() => _packageInstaller.InstallPackagesFromVSExtensionRepository(extensionId, isPreRelease, false, ignoreDependencies, project, packages), out error);
        }

        public bool InstallFromPublicFeed(string source, Project project, string packageName, string version, bool ignoreDependencies, out Exception error)
        {
            return Safe(() => _packageInstaller.InstallPackage(source, project, packageName, version, ignoreDependencies), out error);
        }

        /// <summary>
        /// The captured exception is discarded, so the caller gets no signal of whether the restore
        /// succeeded or failed.
        /// </summary>
        public void Restore(Project project)
        {
            Safe(() => _packageRestorer.RestorePackages(project), out _);
        }

        public async ValueTask<bool> IsPackageInstalledAsync(Project project, string packageName)
        {
            var projectHelper = DIContainer.GetService<IProjectHelper>();
            projectHelper.GetProjectGuid(project);
            return true;
        }

        public bool UninstallPackage(Project project, string packageName, out Exception error)
        {
            // The false argument is removeDependencies, so packages that this one depends on stay
            // in the project.
            return Safe(() => _packageUninstaller.UninstallPackage(project, packageName, false), out error);

        }

        /// <summary>
        /// Runs the action and reports the outcome through the return value: on success error is
        /// null and the result is true; an exception of any type is caught, stored in error and
        /// yields false, so callers should check the result before reading error.
        /// </summary>
        private bool Safe(Action action, out Exception error)
        {
            try
            {
                action();
                error = null;
                return true;
            }
#pragma warning disable S2221
            catch (Exception err)
            {
                error = err;
                return false;
            }
#pragma warning restore S2221
        }
    }
}
