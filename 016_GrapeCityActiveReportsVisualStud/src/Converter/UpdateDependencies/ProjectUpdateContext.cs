/*
 * Bundles a project with the package, reference, query, MSBuild and dependency services that
 * update strategies need, and rejects null for all of them except the logger. HasArReferencesAsync
 * decides whether the project uses ActiveReports at all. It checks installed NuGet package names
 * first, and then, for web sites, web.config assembly references read through the DTE project on
 * the main thread. For other projects it checks the project's assembly reference names. A failure
 * in these fallback checks is reported as false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using INuGetPackageMsBuildService = GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager.INuGetPackageMsBuildService;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    public class ProjectUpdateContext
    {
        public IProjectContext ProjectContext { get; }
        public NugetPackageManager PackageManager { get; }
        public Core.ReferencesManager ReferencesManager { get; }
        public INugetPackageQueryService QueryService { get; }
        public INuGetPackageMsBuildService MsBuildService { get; }
        public IDependencyResolver DependencyResolver { get; }
        /// <summary>
        /// May be null, because the constructor accepts it as optional without validation.
        /// </summary>
        public IReferencesLogger Logger { get; }

        public ProjectUpdateContext(
            IProjectContext context,
            NugetPackageManager packageManager,
            Core.ReferencesManager referencesManager,
            INugetPackageQueryService queryService,
            INuGetPackageMsBuildService msBuildService,
            IDependencyResolver dependencyResolver,
            IReferencesLogger logger = null)
        {
            ProjectContext = context ?? throw new ArgumentNullException(nameof(context));
            PackageManager = packageManager ?? throw new ArgumentNullException(nameof(packageManager));
            ReferencesManager = referencesManager ?? throw new ArgumentNullException(nameof(referencesManager));
            QueryService = queryService ?? throw new ArgumentNullException(nameof(queryService));
            MsBuildService = msBuildService ?? throw new ArgumentNullException(nameof(msBuildService));
            DependencyResolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
            Logger = logger;
        }

        public async ValueTask<bool> HasArReferencesAsync()
        {
            // This query is outside the try, so its exceptions propagate to the caller instead of
            // producing false.
            var installedPackages = await QueryService.GetInstalledPackageNamesAsync(ProjectContext.ProjectGuid);
            if (installedPackages.Any(ProjectHelper.IsRelatedToActiveReports))
            {
                return true;
            }

            try
            {
                if (ProjectContext.IsWebSite)
                {
                    // The DTE project lookup and the web.config read require the main thread.
                    await Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                    var project = DIContainer.GetService<IProjectHelper>().GetDteProjectFromGuid(ProjectContext.ProjectGuid);
                    return VsWebConfigFile.HasReferencesInWebConfig(project);
                }
                // For non-web projects, the project's assembly reference names are tested.
                return ProjectContext.GetReferences().Select(x => x.Name).Any(ProjectHelper.IsRelatedToActiveReports);
            }
            catch
            {
                // Any failure, including a failed project lookup or web.config read, is treated as
                // having no references.
                return false;
            }
        }
    }
}
