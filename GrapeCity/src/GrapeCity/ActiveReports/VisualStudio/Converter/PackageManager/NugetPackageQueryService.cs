/*
 * Answers which NuGet packages a Visual Studio project has installed by asking the installer
 * services, which are resolved once from the component model in the constructor.
 * GetInstalledPackageNamesAsync builds on GetInstalledPackagesAsync and reduces each metadata
 * entry to its package Id.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.DI;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using NuGet.VisualStudio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    public class NugetPackageQueryService : INugetPackageQueryService
    {
        private readonly IComponentModel _model;
        private readonly IVsPackageInstallerServices _installerService;

        public NugetPackageQueryService(IComponentModel model)
        {
            this._model = model;
            this._installerService = model.GetService<IVsPackageInstallerServices>();
        }
        public async Task<IEnumerable<string>> GetInstalledPackageNamesAsync(Project project, CancellationToken cancellationToken)
        {
            var packages = await GetInstalledPackagesAsync(project, cancellationToken);

            // A null package list becomes an empty sequence, so callers can enumerate the result
            // without checking for null.
            return packages?.Select(x => x.Id) ?? Enumerable.Empty<string>();
        }
        public async Task<IEnumerable<IVsPackageMetadata>> GetInstalledPackagesAsync(Project project, CancellationToken cancellationToken)
        {
            // Switches to the UI thread before calling the NuGet service, and the rest of the
            // method runs there after the await.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            return _installerService.GetInstalledPackages(project);
        }
    }
}
