/*
 * Builds conversion tasks for projects in the open solution. IsProjectShouldBeConvertedAsync hands
 * the decision to ConvertProjectTask. CreateAsync switches to the Visual Studio main thread and
 * unwraps the EnvDTE Project from the adapter. It then gathers the project's ActiveReports
 * references through an update orchestrator and gives the resulting ProjectInfo, together with the
 * shared solution and licx editor, to a new ConvertProjectTask. The injected services are stored
 * once and reused by every task this factory creates.
 */
using System.Threading.Tasks;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal sealed class DteConvertProjectTaskFactory : IConvertProjectTaskFactory
    {
        private readonly ISolutionAdapter _solution;
        private readonly NugetPackageManager _pkgManager;
        private readonly ILicensesLicxEditorAdapter _licxEditor;
        private readonly INugetPackageQueryService _nugetPackageQueryService;

        public DteConvertProjectTaskFactory(
            ISolutionAdapter solution,
            NugetPackageManager pkgManager,
            ILicensesLicxEditorAdapter licxEditor,
            INugetPackageQueryService nugetPackageQueryService)
        {
            _solution = solution;
            _pkgManager = pkgManager;
            _licxEditor = licxEditor;
            _nugetPackageQueryService = nugetPackageQueryService;
        }

        public Task<bool> IsProjectShouldBeConvertedAsync(IProjectAdapter project) =>
            ConvertProjectTask.IsProjectShouldBeConvertedAsync(project).AsTask();

        public async Task<IConvertableProjectItem> CreateAsync(IProjectAdapter project)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            // The hard cast requires a DteProjectAdapter; any other IProjectAdapter implementation
            // throws InvalidCastException here. If CurrentProject is not an EnvDTE Project, the
            // as-cast yields null.
            var rawProject = ((Adapters.DteProjectAdapter)project).CurrentProject as Project;
            var projectInfo = await GetProjectInfoAsync(rawProject);
            return new ConvertProjectTask(_solution, rawProject, projectInfo, _licxEditor);
        }

        /// <summary>
        /// Wires a ProjectUpdateContext with new file, config and packages.config services, asks
        /// the orchestrator for the project's ActiveReports references, and has InstallationPack
        /// combine the context and the references into a ProjectInfo.
        /// </summary>
        private async Task<ProjectInfo> GetProjectInfoAsync(Project project)
        {
            // Switches again so the DTE work below runs on the main thread even when this method
            // is reached from another caller.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var orchestrator = new UpdateDependencies.UpdatePackagesOrchestrator();
            // This query service is taken from the package manager's NuGetPackageService through a
            // hard cast, while the project context on the next line is built from the injected
            // _nugetPackageQueryService instead.
            var queryService = ((PackageManager.NuGetPackageService)_pkgManager.NuGetPackageServiceInstance).NugetPackageQueryServiceInstance;
            var context = await ProjectContextAdapter.CreateAsync(project, _nugetPackageQueryService);

            var projectUpdateContext = new UpdateDependencies.ProjectUpdateContext(
                context,
                _pkgManager,
                new Core.ReferencesManager(
                    new Infrastructure.XmlProjectFileService(
                        new Infrastructure.VsFileSystemService()),
                    new Infrastructure.ConfigService(
                        new Infrastructure.VsFileSystemService()),
                    new Infrastructure.PackagesConfigService(),
                    new Infrastructure.FileSystemService(),
                    null),
                queryService,
                new PackageManager.NuGetPackageMsBuildService(),
                new UpdateDependencies.DependencyResolver(queryService)
                );

            var references = await orchestrator.GetArReferencesAsync(projectUpdateContext);
            return InstallationPack.GetProjectInfo(projectUpdateContext.ProjectContext, references);
        }
    }
}
