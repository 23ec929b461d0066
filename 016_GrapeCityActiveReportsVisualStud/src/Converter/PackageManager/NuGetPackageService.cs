/*
 * Wraps Visual Studio's NuGet installer and uninstaller so that each install or uninstall returns
 * a bool and passes any thrown exception back through an out parameter instead of propagating it.
 * Registry installs and uninstalls look up the DTE project by GUID through the project helper
 * taken from the DI container. Public-feed installs instead need a project context that is already
 * a ProjectContextAdapter. Installed-package checks go through the injected query service.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using Microsoft.ServiceHub.Framework;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;
using NuGet.VisualStudio.Contracts;
using NuGet.VisualStudio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
  internal class NuGetPackageService : Core.Abstractions.PackageManager.INugetPackageService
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

    /// <summary>
    /// Because this is virtual, a derived class can return a different query service from the one
    /// injected.
    /// </summary>
    public virtual INugetPackageQueryService NugetPackageQueryServiceInstance => _packageQuery;

    public bool InstallFromRegistry(string repositoryKey, bool isPreRelease, bool ignoreDependencies, Guid projectGuid, IDictionary<string, string> packages, out Exception error)
    {
      var projectHelper = DIContainer.GetService<IProjectHelper>();
      var project = projectHelper.GetDteProjectFromGuid(projectGuid);

      // Safe catches any exception thrown by the installer and returns it as error with a false
      // result; the project lookup above runs outside Safe, so its exceptions propagate to the
      // caller.
      return Safe(() => _packageInstaller.InstallPackagesFromRegistryRepository(repositoryKey, isPreRelease, false, ignoreDependencies, project, packages), out error);
    }

    public bool InstallFromPublicFeed(string source, Core.Abstractions.IProjectContext projectContext, string packageName, string version, bool ignoreDependencies, out Exception error)
    {
      // Only a ProjectContextAdapter carries the DTE project the installer needs; any other
      // implementation, or null, returns false with an InvalidOperationException in error and
      // nothing is thrown.
      if (projectContext is not ProjectContextAdapter adapter)
      {
        error = new InvalidOperationException("projectContext must be an instance of ProjectContextAdapter");
        return false;
      }
      return Safe(() => _packageInstaller.InstallPackage(source, adapter.Project, packageName, version, ignoreDependencies), out error);
    }

    public async ValueTask<bool> IsPackageInstalledAsync(Guid projectGuid, string packageName)
    {
      var packages = await _packageQuery.GetInstalledPackagesAsync(projectGuid);
      // The id comparison is ordinal and case-sensitive, so a package installed under a
      // differently cased id reports false.
      return packages.Any(x => x.Id == packageName);
    }

    public bool UninstallPackage(Guid projectGuid, string packageName, out Exception? error)
    {
      var projectHelper = DIContainer.GetService<IProjectHelper>();
      var project = projectHelper.GetDteProjectFromGuid(projectGuid);
      // Passing false for removeDependencies leaves the package's dependencies installed.
      return Safe(() => _packageUninstaller.UninstallPackage(project, packageName, false), out error);
    }

    /// <summary>
    /// Gives an action a try-pattern result: true with a null error when it completes, or false
    /// with the caught exception; every exception type is caught, so callers must check the result.
    /// </summary>
    private bool Safe(Action action, out Exception? error)
    {
      try
      {
        action();
        error = null;
        return true;
      }
      catch (Exception e)
      {
        error = e;
        return false;
      }
    }
  }
}
