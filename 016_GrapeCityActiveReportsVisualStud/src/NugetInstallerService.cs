/*
 * Installs or updates NuGet packages in a Visual Studio project. InitializeAsync must run first.
 * It takes the NuGet installer and uninstaller from the component model, and the query service,
 * update strategies and project-context factory from DIContainer. It then builds the package
 * service and manager used later. UpdatePackagesAsync keeps only the package keys found in
 * TopARPackages, shows a wait dialog driven by the manager's installing events, builds a
 * ProjectUpdateContext and hands it to UpdatePackagesOrchestrator. IsNewSdk tells whether a
 * project is SDK-style or .NET Core and not a web site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnvDTE;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using static GrapeCity.ActiveReports.VisualStudio.Converter.InstallationPack;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core;
using Microsoft;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using NuGet.VisualStudio;
using SComponentModel = Microsoft.VisualStudio.ComponentModelHost.SComponentModel;
using Task = System.Threading.Tasks.Task;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal class NugetInstallerService : SNugetInstallerService, INugetInstallerService
    {
        private IAsyncServiceProvider asyncServiceProvider;
        /// <summary>
        /// Null until InitializeAsync runs; UpdatePackagesAsync uses it without a check.
        /// </summary>
        private NugetPackageManager _pkgManager;
        private NuGetPackageService _nugetPackageService;
        private INugetPackageQueryService? _nugetPackageQueryService;
        private IEnumerable<IProjectUpdateStrategy>? _updateStrategies;
        /// <summary>
        /// When DIContainer returns no factory, project contexts are built with
        /// ProjectContextAdapter instead.
        /// </summary>
        private Func<EnvDTE.Project, IProjectContext>? _projectContextFactory;
        public NugetInstallerService(IAsyncServiceProvider provider)
        {
            asyncServiceProvider = provider;
        }

        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
            // The service provider and component model lookups that follow are made on the UI
            // thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
            IComponentModel? componentModel = await asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;
            // Throws when the component model service is unavailable, so the installer lookups
            // below never see null.
            Assumes.Present(componentModel);
            var installer = componentModel!.GetService<IVsPackageInstaller2>();
            var uninstaller = componentModel.GetService<IVsPackageUninstaller>();

            _nugetPackageQueryService = DIContainer.GetService<INugetPackageQueryService>();
            _updateStrategies = DIContainer.GetService<IEnumerable<IProjectUpdateStrategy>>();
            _projectContextFactory = DIContainer.GetService<Func<EnvDTE.Project, IProjectContext>>();

            _nugetPackageService = new NuGetPackageService(installer, uninstaller, _nugetPackageQueryService);
            _pkgManager = new NugetPackageManager(_nugetPackageService);
        }

        public async Task UpdatePackagesAsync(object project, IDictionary<string, string> packages)
        {
            var dialog = null as IVsThreadedWaitDialog2;

            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            // Null packages or a project that is not an EnvDTE.Project end the call quietly,
            // before any dialog is shown.
            if (packages == null || project is not EnvDTE.Project proj)
                return;

            // FilterPackages is lazy; ToDictionary runs it once and copies the kept entries, so
            // any key missing from TopARPackages is never passed to the orchestrator.
            Dictionary<string, string> filteredPackages = FilterPackages(packages).ToDictionary(p => p.Key, v => v.Value);

            var dialogFactory = Package.GetGlobalService(typeof(SVsThreadedWaitDialogFactory)) as IVsThreadedWaitDialogFactory;
            dialog = null;
            // The dialog stays null if the factory service is missing, and every later dialog call
            // is null-conditional, so updating still proceeds without one.
            dialogFactory?.CreateInstance(out dialog);
            // The arguments ask for a one-second delay before showing, no cancel button and
            // marquee progress.
            dialog?.StartWaitDialog("Installing NuGet Packages", "Installing required NuGet packages...", null, null, "Installing NuGet packages...", 1, false, true);
            EventHandler<PackageManagerEventArgs> onPackageInstalling = (s, e) =>
            {
                // Turns each installing event into progress text, e.g. Index 2 and Total 5 shows
                // "Package 2 of 5".
                _ = dialog?.UpdateProgress("Installing " + e.PackageName + " " + e.PackageVersion, string.Format("Package {0} of {1}", e.Index, e.Total), "Installing " + e.PackageName + "...", e.Index, e.Total, true, out _);
            };
            // The handler is attached to the shared manager and removed in finally, so it does not
            // stay attached after this call or keep writing to a closed dialog.
            _pkgManager.OnPackageInstalling += onPackageInstalling;
            try
            {
                var _orchestrator = new UpdatePackagesOrchestrator();
                // The cast relies on the manager wrapping the NuGetPackageService that
                // InitializeAsync created.
                var queryService = ((NuGetPackageService)_pkgManager.NuGetPackageServiceInstance).NugetPackageQueryServiceInstance;

                IProjectContext context;
                if (_projectContextFactory != null)
                {
                    context = _projectContextFactory(proj);
                }
                else
                {
                    context = await ProjectContextAdapter.CreateAsync(proj, _nugetPackageQueryService);
                }

                // The references manager gets project-file, config and packages.config services;
                // its last dependency is passed as null.
                var refManager = new Core.ReferencesManager(
                    new XmlProjectFileService(new VsFileSystemService()),
                    new ConfigService(new VsFileSystemService()),
                    new PackagesConfigService(),
                    new FileSystemService(),
                    null);

                var buildPackageService = new NuGetPackageMsBuildService();
                var resolver = new DependencyResolver(queryService);
                var updateContext = new ProjectUpdateContext(context, _pkgManager, refManager, queryService, buildPackageService, resolver);

                // The strategy list comes straight from DIContainer and may be null.
                await _orchestrator.UpdateAsync(updateContext, _updateStrategies, filteredPackages);
            }
            finally
            {
                _pkgManager.OnPackageInstalling -= onPackageInstalling;
                // The wait dialog is closed even when the update throws.
                _ = dialog?.EndWaitDialog(out var result);
            }
        }

        /// <summary>
        /// Yields the entries whose key is in TopARPackages; the value found there is not used.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> FilterPackages(IDictionary<string, string> packages)
        {
            foreach (var item in packages)
            {
                if (TopARPackages.TryGetValue(item.Key, out var id))
                {
                    yield return item;
                }
            }
        }

        public async ValueTask<bool> IsNewSdk(object project)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            if (project is not EnvDTE.Project proj)
                return false;

            var context = await ProjectContextAdapter.CreateAsync(proj, _nugetPackageQueryService);
            // A web site always gives false; otherwise an SDK-style project or a .NET Core app
            // gives true, and an older non-Core project gives false.
            return !context.IsWebSite && (context.IsNewSdkStyle || context.IsNetcoreApp);
        }
    }
}
