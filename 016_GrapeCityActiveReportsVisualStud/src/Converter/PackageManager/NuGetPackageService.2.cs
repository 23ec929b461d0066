/*
 * Installs and uninstalls NuGet packages through the Visual Studio installer and uninstaller
 * services, and checks whether a package is installed through the query service. Registry installs
 * and uninstalls resolve the DTE project from a GUID via the IProjectHelper in the DI container.
 * Public-feed installs take the project from a ProjectContextAdapter instead. Every installer call
 * runs inside Safe, which turns an exception into a false result and hands the exception back
 * through the out parameter.
 */
using NuGet.VisualStudio;
using System;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    internal class NuGetPackageService : INugetPackageService
    {
        private readonly IVsPackageInstaller2 _packageInstaller;
        private readonly IVsPackageUninstaller _packageUninstaller;
        private readonly INugetPackageQueryService _packageQuery;

        public NuGetPackageService(IVsPackageInstaller2 packageInstaller, IVsPackageUninstaller packageUninstaller, INugetPackageQueryService packageQuery)
        {
            _packageInstaller = packageInstaller;
            _packageUninstaller = packageUninstaller;
            _packageQuery = packageQuery;
        }

        public virtual INugetPackageQueryService NugetPackageQueryServiceInstance => _packageQuery;

        public bool InstallFromRegistry(string repositoryKey, bool isPreRelease, bool ignoreDependencies, Guid projectGuid, IDictionary<string, string> packages, out Exception error)
        {
            // The helper is resolved on each call and outside Safe, so a missing registration or a
            // failed GUID lookup throws to the caller instead of returning false.
            var _projectHelper = DIContainer.GetService<IProjectHelper>();
            var project = _projectHelper.GetDteProjectFromGuid(projectGuid);
            // All name-to-version entries in the dictionary go to the registry repository in a
            // single installer call.
            return Safe(() => _packageInstaller.InstallPackagesFromRegistryRepository(repositoryKey, isPreRelease, false, ignoreDependencies, project, packages), out error);
        }

        public bool InstallFromPublicFeed(string source, IProjectContext projectContext, string packageName, string version, bool ignoreDependencies, out Exception error)
        {
            // Only a ProjectContextAdapter carries the DTE project. Any other context returns
            // false with an InvalidOperationException, and the installer is never called.
            if (!(projectContext is ProjectContextAdapter adapter))
            {
                error = new InvalidOperationException("projectContext must be an instance of ProjectContextAdapter");
                return false;
            }
            return Safe(() => _packageInstaller.InstallPackage(source, adapter.Project, packageName, version, ignoreDependencies), out error);
        }

        public async System.Threading.Tasks.ValueTask<bool> IsPackageInstalledAsync(Guid projectGuid, string packageName)
        {
            var packages = await _packageQuery.GetInstalledPackagesAsync(projectGuid, default);
            // The id comparison is exact and case-sensitive, and the query runs with the default
            // token, so it cannot be cancelled.
            return Enumerable.Any(packages, x => x.Id == packageName);
        }

        public bool UninstallPackage(Guid projectGuid, string packageName, out Exception error)
        {
            var _projectHelper = DIContainer.GetService<IProjectHelper>();
            var project = _projectHelper.GetDteProjectFromGuid(projectGuid);
            return Safe(() => _packageUninstaller.UninstallPackage(project, packageName, false), out error);
        }

        /// <summary>
        /// On success the error is null; otherwise it holds whatever the action threw.
        /// </summary>
        private bool Safe(Action action, out Exception error)
        {
            try
            {
                action.Invoke();
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                error = ex;
                return false;
            }
        }
    }
}
