/*
 * Adapts Visual Studio's NuGet installer, uninstaller and restorer to INugetPackageService. A
 * single Safe helper turns every exception they throw into a false result plus an out error.
 * Installed-package checks go through the query service given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Shared.DI;
using Microsoft.VisualStudio.Shell;
using NuGet.VisualStudio;


namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
#pragma warning disable VSTHRD100

    internal class NuGetPackageService : INugetPackageService
    {
        private readonly IVsPackageInstaller2 _packageInstaller;
        private readonly IVsPackageUninstaller _packageUninstaller;
        private readonly GrapeCity.ActiveReports.VisualStudio.Shared.DI.INugetPackageQueryService _packageQuery;
        private readonly IVsPackageRestorer _packageRestorer;

        public NuGetPackageService(IVsPackageInstaller2 packageInstaller, IVsPackageUninstaller packageUninstaller, GrapeCity.ActiveReports.VisualStudio.Shared.DI.INugetPackageQueryService packageQuery, IVsPackageRestorer restorer)
        {
            _packageInstaller = packageInstaller;
            _packageUninstaller = packageUninstaller;
            _packageQuery = packageQuery;
            _packageRestorer = restorer;
        }

        public virtual GrapeCity.ActiveReports.VisualStudio.Shared.DI.INugetPackageQueryService NugetPackageQueryServiceInstance => _packageQuery;

        /// <summary>
        /// Success only means the installer call returned without throwing; nothing afterwards
        /// checks that the packages are actually present.
        /// </summary>
        public bool InstallFromRegistry(string repositoryKey, bool isPreRelease, bool ignoreDependencies, EnvDTE.Project project, IDictionary<string, string> packages, out Exception error)
        {
            return Safe(() => _packageInstaller.InstallPackagesFromRegistryRepository(repositoryKey, isPreRelease, false, ignoreDependencies, project, packages), out error);
        }

        public bool InstallFromVSExtension(string extensionId, bool isPreRelease, bool ignoreDependencies, EnvDTE.Project project, IDictionary<string, string> packages, out Exception error)
        {
            return Safe(() => _packageInstaller.InstallPackagesFromVSExtensionRepository(extensionId, isPreRelease, false, ignoreDependencies, project, packages), out error);
        }

        public bool InstallFromPublicFeed(string source, EnvDTE.Project project, string packageName, string version, bool ignoreDependencies, out Exception error)
        {
            return Safe(() => _packageInstaller.InstallPackage(source, project, packageName, version, ignoreDependencies), out error);
        }

        /// <summary>
        /// Needs a project GUID from the IProjectHelper in DIContainer. The id comparison is
        /// ordinal and case-sensitive, so an id that differs only in case counts as not installed.
        /// </summary>
        public async ValueTask<bool> IsPackageInstalledAsync(EnvDTE.Project project, string packageName)
        {
            var projectGuid = DIContainer.GetService<IProjectHelper>().GetProjectGuid(project);
            var installedPackages = await _packageQuery.GetInstalledPackagesAsync(projectGuid, CancellationToken.None);
            return installedPackages.Any(x => x.Id == packageName);
        }

        /// <summary>
        /// Passes false for removeDependencies, so the packages this one depends on stay in the
        /// project.
        /// </summary>
        public bool UninstallPackage(EnvDTE.Project project, string packageName, out Exception error)
        {
            return Safe(() => _packageUninstaller.UninstallPackage(project, packageName, false), out error);
        }

        /// <summary>
        /// Restore failures are caught and discarded, so callers never see them.
        /// </summary>
        public void Restore(EnvDTE.Project project)
        {
            Safe(() => _packageRestorer.RestorePackages(project), out Exception _);
        }

        /// <summary>
        /// For example, if action throws InvalidOperationException, error holds that exception and
        /// the result is false. If action returns normally, error is null and the result is true.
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
