/*
 * Connects the Visual Studio NuGet services to the report designer's package update flow.
 * InitializeAsync must run first. It fetches the DTE and the component model, builds a
 * NuGetPackageService from the NuGet installer, uninstaller and restorer plus a query service from
 * the DI container, and wraps that service in a NugetPackageManager. UpdatePackagesAsync and
 * IsNewSdk each resolve a fresh IUpdatePackagesTask and initialise it with the shared DTE, the
 * project and the manager. UpdatePackagesAsync then merges and applies package versions, while
 * IsNewSdk reads the project style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using EnvDTE;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.DI;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using NuGet.VisualStudio;
using Project = EnvDTE.Project;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal class NugetInstallerService : SNugetInstallerService, INugetInstallerService
    {
        private IAsyncServiceProvider asyncServiceProvider;
        private _DTE? _dte;
        private NugetPackageManager _pkgManager;
        private NuGetPackageService _nugetPackageService;
        private INugetPackageQueryService nugetPackageQueryService;
        public NugetInstallerService(IAsyncServiceProvider provider)
        {
            asyncServiceProvider = provider;
        }

        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
            // EnvDTE is a UI-thread COM API, so the method switches to the main thread before
            // fetching and using services.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
            _dte = await asyncServiceProvider.GetServiceAsync(typeof(DTE)) as _DTE;
            var componentModel = await asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;



            IVsPackageInstaller2 installerServices = componentModel.GetService<IVsPackageInstaller2>();
            IVsPackageUninstaller uninstallerServices = componentModel.GetService<IVsPackageUninstaller>();
            IVsPackageRestorer restorerServices = componentModel.GetService<IVsPackageRestorer>();
            nugetPackageQueryService = DIContainer.GetService<INugetPackageQueryService>();

            _nugetPackageService = new NuGetPackageService(installerServices,
                uninstallerServices, nugetPackageQueryService, restorerServices);
            _pkgManager = new NugetPackageManager(_nugetPackageService);

        }

        public async Task UpdatePackagesAsync(object project, IDictionary<string, string> packages)
        {
            // Switches to the main thread before touching the EnvDTE project.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var vsproject = project as Project;
            // A project that is not an EnvDTE Project, or a null package map, makes this a no-op.
            if (packages == null || vsproject == null)
                return;
            // Keeps only the caller's packages whose id is a key of
            // InstallationPack.TopARPackages.
            var filteredPackages = FilterPackages(packages);
            var dictPackages = filteredPackages.ToDictionary(p => p.Key, v => v.Value);
            var refmanager = new ReferencesManager();
            var task = DIContainer.GetService<IUpdatePackagesTask>();
            await task.InitializeAsync(_dte, vsproject, _pkgManager, refmanager);
            var arReferences = await task.GetArReferencesAsync();
            var requiredPackages = InstallationPack.GetRequiredPackages(vsproject, arReferences);

            // Merges the caller's versions with those required by the project's AR references; on
            // a duplicate id the later source wins. For example, caller {A:1.0} and required
            // {A:2.0, B:3.0} give {A:2.0, B:3.0}.
            var newPackages = dictPackages.Concat(requiredPackages).GroupBy(kv => kv.Key).
                ToDictionary(g => g.Key, g => g.Last().Value);

            await task.UpdatePackagesAsync(newPackages);
        }

        /// <summary>
        /// A lazy iterator, so the filtering runs when ToDictionary enumerates it.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> FilterPackages(IDictionary<string, string> packages)
        {
            foreach (var p in packages)
            {
                if (InstallationPack.TopARPackages.TryGetValue(p.Key, out _))
                {
                    yield return p;
                }
            }
        }

        /// <summary>
        /// True for SDK-style or .NET Core projects unless the task reports a web site; anything
        /// that is not an EnvDTE Project gives false.
        /// </summary>
        public async ValueTask<bool> IsNewSdk(object? project)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var vsproject = project as Project;
            if (vsproject == null)
                return false;
            // Builds the manager here if InitializeAsync has not already done so.
            if (_pkgManager == null) _pkgManager = new NugetPackageManager(_nugetPackageService);
            var refmanager = new ReferencesManager();

            var task = DIContainer.GetService<IUpdatePackagesTask>();
            await task.InitializeAsync(_dte, vsproject, _pkgManager, refmanager);
            return !task.IsWebSite && (task.IsNewSdkStyle || task.IsNetcore);
        }
    }
}
