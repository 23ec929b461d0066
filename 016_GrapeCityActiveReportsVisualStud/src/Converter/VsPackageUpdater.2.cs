/*
 * Updates NuGet packages for the projects of a solution and then rebuilds runtime licenses.
 * UpdateAsync switches to the main thread and routes the package manager's install, uninstall and
 * failure events to the UI log for the length of the call. It builds one set of shared services
 * and an ordered list of update strategies. Each project that passes the filter gets its own
 * context and is skipped when HasArReferencesAsync reports false; otherwise it goes through
 * UpdatePackagesOrchestrator. Afterwards, licenses are built for projects containing
 * licenses.licx. The finally block detaches the handlers so that repeated calls do not stack them.
 */
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies.Strategies;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal sealed class VsPackageUpdater : IPackageUpdater
    {
        private readonly NugetPackageManager _pkgManager;

        public VsPackageUpdater(NugetPackageManager pkgManager) => _pkgManager = pkgManager;

        /// <summary>
        /// A null filter selects every project. Otherwise a project's FullName must exactly equal
        /// one entry (ordinal ==), and an empty filter selects none.
        /// </summary>
        public async Task UpdateAsync(ISolutionAdapter solution, IEnumerable<string> filter, IConversionUI ui)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            // These subscriptions are undone in the finally block, even when an exception leaves
            // the method.
            _pkgManager.OnPackageUninstalling += ui.LogNugetUninstalling;
            _pkgManager.OnPackageUninstalled += ui.LogNugetUninstalled;
            _pkgManager.OnPackageInstalling += ui.LogNugetInstalling;
            _pkgManager.OnPackageInstalled += ui.LogNugetInstalled;
            _pkgManager.OnFail += ui.LogNugetFailure;
            try
            {
                var projs = solution.GetProjects();
                var fileService = new VsFileSystemService();
                // One ReferencesManager and one strategy list are created per call and shared by
                // every project processed below.
                var refManager = new ReferencesManager(new XmlProjectFileService(fileService), new ConfigService(fileService), new PackagesConfigService(), new FileSystemService(), ui.Logger);
                // The whole list is passed unchanged to the orchestrator for every project; the
                // orchestrator decides which strategy applies.
                var strategies = new List<IProjectUpdateStrategy>
                {
                    new SdkProjectUpdateStrategy(),
                    new LegacyPackageReferenceUpdateStrategy(),
                    new LegacyPackagesConfigUpdateStrategy(),
                    new LegacyWithoutPackagesStrategy(),
                    new WebSiteUpdateStrategy()
                };
                // For example, with filter null, "?? true" keeps every project; with filter = {}
                // Any returns false, so no project is updated.
                foreach (var proj in projs.Where(proj => filter?.Any(path => path == proj.FullName) ?? true))
                {
                    // The try sits inside the loop, so a failure in one project is logged under
                    // that project's name and the next project still runs.
                    try
                    {
                        var dte = (proj as DteProjectAdapter)!.CurrentProject as EnvDTE.Project;

                        var orchestrator = new UpdatePackagesOrchestrator();
                        var queryService = ((NuGetPackageService)_pkgManager.NuGetPackageServiceInstance).NugetPackageQueryServiceInstance;
                        var context = await ProjectContextAdapter.CreateAsync(dte, queryService, ui.Logger);
                        context.Refresh();
                        var updContext = new ProjectUpdateContext(context, _pkgManager, refManager, queryService, new NuGetPackageMsBuildService(), new DependencyResolver(queryService), ui.Logger);
                        // Projects without the references that HasArReferencesAsync checks for are
                        // left untouched.
                        if (!await updContext.HasArReferencesAsync()) continue;

                        await orchestrator.UpdateAsync(updContext, strategies);
                    }
                    catch (Exception ex)
                    {
                        ui.Logger?.Error(proj.Name, ex);
                    }
                }
                // Here "== false" gives the same selection as above: a null filter yields null and
                // is not skipped, and a non-matching or empty filter yields false and is skipped.
                foreach (var (proj, rulicx) in solution.FindProjectsWithFile("licenses.licx"))
                {
                    if (filter?.Any(path => path == proj.FullName) == false)
                        continue;
                    try
                    {
                        // Any exception from building licenses is swallowed, so the remaining
                        // licenses.licx projects are still processed.
                        await solution.BuildRuntimeLicensesAsync(rulicx);
                    }
                    catch { }
                }
            }
            finally
            {
                _pkgManager.OnPackageUninstalling -= ui.LogNugetUninstalling;
                _pkgManager.OnPackageUninstalled -= ui.LogNugetUninstalled;
                _pkgManager.OnPackageInstalling -= ui.LogNugetInstalling;
                _pkgManager.OnPackageInstalled -= ui.LogNugetInstalled;
                _pkgManager.OnFail -= ui.LogNugetFailure;
            }
        }
    }
}
