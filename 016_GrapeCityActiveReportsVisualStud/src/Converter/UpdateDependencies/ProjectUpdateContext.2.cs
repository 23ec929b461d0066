/*
 * Bundles the project and the services that update strategies use, so one object can be passed
 * through the whole dependency update. The constructor rejects null for every dependency except
 * the logger, which consumers must therefore treat as optional. HasArReferencesAsync answers
 * whether the project uses ActiveReports at all, checking installed NuGet packages first, then
 * web.config for web sites or the project's references otherwise.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    public class ProjectUpdateContext
    {
        public IProjectContext ProjectContext { get; }
        public GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager.NugetPackageManager PackageManager { get; }
        public ReferencesManager ReferencesManager { get; }
        public INugetPackageQueryService QueryService { get; }
        public Core.Abstractions.PackageManager.INuGetPackageMsBuildService MsBuildService { get; }
        public IDependencyResolver DependencyResolver { get; }
        public IReferencesLogger Logger { get; }

        public ProjectUpdateContext(IProjectContext context, 
            GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager.NugetPackageManager packageManager, 
            ReferencesManager referencesManager, 
            INugetPackageQueryService queryService, 
            Core.Abstractions.PackageManager.INuGetPackageMsBuildService msBuildService,
            IDependencyResolver dependencyResolver,
            IReferencesLogger logger = null)
        {
            ProjectContext = context ?? throw new ArgumentNullException(nameof(context));
            PackageManager = packageManager ?? throw new ArgumentNullException(nameof(packageManager));
            ReferencesManager = referencesManager ?? throw new ArgumentNullException(nameof(referencesManager));
            QueryService = queryService ?? throw new ArgumentNullException(nameof(queryService));
            MsBuildService = msBuildService ?? throw new ArgumentNullException(nameof(msBuildService));
            DependencyResolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
            // Stays null when no logger is supplied.
            Logger = logger;
        }
        
        public async ValueTask<bool> HasArReferencesAsync()
        {
            // This query sits outside the try, so its failures reach the caller; only the fallback
            // checks below are swallowed.
            var installedPackageNames = await QueryService.GetInstalledPackageNamesAsync(ProjectContext.ProjectGuid);
            var hasPackageReferences = installedPackageNames.Any(ProjectHelper.IsRelatedToActiveReports);
            if (hasPackageReferences)
            {
                return true;
            }

            try
            {
                if (ProjectContext.IsWebSite)
                {
                    // The DTE lookup and web.config read need the main thread; the method stays on
                    // it for the rest of its run.
                    await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                    var project = DIContainer.GetService<IProjectHelper>().GetDteProjectFromGuid(ProjectContext.ProjectGuid);
                    return VsWebConfigFile.HasReferencesInWebConfig(project);
                }
                return ProjectContext.GetReferences()
                    .Select(x => x.Name)
                    .Any(ProjectHelper.IsRelatedToActiveReports);
            }
            catch
            {
                // Any failure while reading web.config or references is treated as having no
                // ActiveReports references.
                return false;
            }
        }
    }
}
