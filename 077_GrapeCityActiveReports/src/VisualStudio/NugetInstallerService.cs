/*
 * Bridges ActiveReports package updates to Visual Studio's NuGet services. InitializeAsync must
 * run first: it takes DTE and the NuGet installer, uninstaller and restorer from the component
 * model, then wraps them in a package service and a manager kept in fields. UpdatePackagesAsync
 * and IsNewSdk each get a fresh IUpdatePackagesTask from the DI container. Each initializes that
 * task with the stored DTE, the project, the manager and a new ReferencesManager before asking it
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnvDTE;
using EnvDTE100;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Shared.DI;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using NuGet.VisualStudio;

namespace GrapeCity.ActiveReports.VisualStudio
{
#pragma warning disable CS0067
    internal class NugetInstallerService : SNugetInstallerService, INugetInstallerService
    {
        private IAsyncServiceProvider asyncServiceProvider;
        private NugetPackageManager _pkgManager;
        private NuGetPackageService _nugetPackageService;
        private INugetPackageQueryService _nugetPackageQueryService;
        private _DTE _dte;

        public NugetInstallerService(IAsyncServiceProvider provider)
        {
            asyncServiceProvider = provider;
        }

        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
            // All later service lookups run after switching to the main thread, and the token can
            // cancel that switch.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
            var dte = await asyncServiceProvider.GetServiceAsync(typeof(DTE));
            _dte = dte as _DTE;
            var componentModel = await asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;
            var installer = componentModel.GetService<IVsPackageInstaller2>();
            var uninstaller = componentModel.GetService<IVsPackageUninstaller>();
            var restorer = componentModel.GetService<IVsPackageRestorer>();

            _nugetPackageQueryService = DIContainer.GetService<INugetPackageQueryService>();
            _nugetPackageService = new NuGetPackageService(installer, uninstaller, _nugetPackageQueryService, restorer);
            _pkgManager = new NugetPackageManager(_nugetPackageService);
        }

        public async Task UpdatePackagesAsync(object project, IDictionary<string, string> packages)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var vsproject = project as EnvDTE.Project;
            // A null package map, or an object that is not a DTE project, makes the call a no-op.
            if (packages == null || vsproject == null)
                return;

            var filteredPackages = FilterPackages(packages).ToDictionary(p => p.Key, v => v.Value);
            var refManager = new ReferencesManager();

            IUpdatePackagesTask updatePackagesTask = DIContainer.GetService<IUpdatePackagesTask>();
            await updatePackagesTask.InitializeAsync(_dte, vsproject, _pkgManager, refManager);

            var arReferences = await updatePackagesTask.GetArReferencesAsync();
            var requiredPackages = InstallationPack.GetRequiredPackages(vsproject, arReferences);
            // Requested packages come first and required ones last, so on a shared id the required
            // version wins: requested {"X":"1.0"} with required {"X":"2.0"} becomes {"X":"2.0"}.
            var packagesUpd = filteredPackages.Concat(requiredPackages).GroupBy(kv => kv.Key).ToDictionary(g => g.Key, g => g.Last().Value);

            await updatePackagesTask.UpdatePackagesAsync(packagesUpd);
        }

        /// <summary>
        /// Lazily yields only the requested packages whose id is a key of
        /// InstallationPack.TopARPackages; the value found there is discarded, so the requested
        /// version is kept.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> FilterPackages(IDictionary<string, string> packages)
        {
            foreach (var pkg in packages)
            {
                if (InstallationPack.TopARPackages.TryGetValue(pkg.Key, out var _))
                    yield return pkg;
            }
        }

        public async ValueTask<bool> IsNewSdk(object project)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var vsproject = project as EnvDTE.Project;
            if (vsproject == null)
                return false;

            // Builds a manager from the stored package service when none exists yet.
            if (_pkgManager == null)
                _pkgManager = new NugetPackageManager(_nugetPackageService);

            var refManager = new ReferencesManager();
            IUpdatePackagesTask updatePackagesTask = DIContainer.GetService<IUpdatePackagesTask>();
            await updatePackagesTask.InitializeAsync(_dte, vsproject, _pkgManager, refManager);
            // True for an SDK-style or .NET Core project, but never for a web site project.
            return !updatePackagesTask.IsWebSite && (updatePackagesTask.IsNewSdkStyle || updatePackagesTask.IsNetcore);
        }
    }
#pragma warning restore CS0067
}
