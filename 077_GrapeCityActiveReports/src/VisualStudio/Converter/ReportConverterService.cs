/*
 * Runs the report converter on the first project of the open solution and then updates that
 * project's NuGet packages and references. InitializeAsync must complete first, because it fetches
 * the DTE and the NuGet installer, uninstaller and restorer that RunConverterAsync relies on.
 * Package and reference failures are not thrown. Their OnFail events set a flag and append text;
 * the flag decides RunConverterAsync's result, and GetErrors returns the text.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Shared.DI;
using Microsoft.Build.Construction;
using Microsoft.ServiceHub.Framework;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using NuGet.VisualStudio;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    using IUIService = System.Windows.Forms.Design.IUIService;

    public class ReportConverterService : SReportConverterService, IReportConverterService
    {
        private readonly IAsyncServiceProvider _asyncServiceProvider;
        private _DTE _dte;
        private readonly IServiceBroker _serviceBroker;

        private NugetPackageManager _pkgManager;
        private NuGetPackageService _nugetPackageService;
        private GrapeCity.ActiveReports.VisualStudio.Shared.DI.INugetPackageQueryService _nugetPackageQueryService;
        /// <summary>
        /// Holds the message and stack-trace text accumulated during the latest run, and is reset
        /// at the start of each RunConverterAsync.
        /// </summary>
        private string _errors = String.Empty;
        private bool hasErrors;

        public ReportConverterService(IAsyncServiceProvider provider, IServiceBroker serviceBroker)
        {
            _asyncServiceProvider = provider;
            _serviceBroker = serviceBroker;
        }

        /// <summary>
        /// Switches to the UI thread before requesting DTE and the component model. The query
        /// service comes from DIContainer, not from the component model.
        /// </summary>
        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
            var dte = await _asyncServiceProvider.GetServiceAsync(typeof(DTE)) as _DTE;
            _dte = dte;
            var model = await _asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;
            var packageInstaller = model.GetService<NuGet.VisualStudio.IVsPackageInstaller2>();
            var packageUninstaller = model.GetService<NuGet.VisualStudio.IVsPackageUninstaller>();
            var packageRestorer = model.GetService<NuGet.VisualStudio.IVsPackageRestorer>();
            _nugetPackageQueryService = DIContainer.GetService<GrapeCity.ActiveReports.VisualStudio.Shared.DI.INugetPackageQueryService>();
            _nugetPackageService = new NuGetPackageService(packageInstaller, packageUninstaller, _nugetPackageQueryService, packageRestorer);
        }

        public async ValueTask<bool> RunConverterAsync(IUIService uiService, ProcessingMode processingMode)
        {
            // Cleared before any await, so a repeated run does not report the previous run's
            // failures.
            hasErrors = false;
            _errors = String.Empty;

            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var converter = new ARReportConverter(_dte, uiService, _serviceBroker, _asyncServiceProvider, processingMode);
            await converter.InitializeAsync();
            // DTE collections are 1-based, so this is the first project; other projects in the
            // solution are not converted.
            var projectItem = _dte.Solution.Projects.Item(1);
            var convertList = await converter.GetProjectConvertionListAsync(projectItem);
            // Packages and references are updated only when item conversion reports success.
            if (await converter.ConvertProjectItemsAsync(convertList, null))
            {
                
                // A fresh manager is created for each run and wired to the failure handlers, so
                // any failed install or reference change makes the run return false.
                var pkgManager = new NugetPackageManager(_nugetPackageService);
                pkgManager.OnFail += PkgManager_OnFail;
                var references = new ReferencesManager();
                references.OnFail += RefManager_OnFail;
                await converter.UpdatePackagesAsync(pkgManager, references, null);
            }
            return !hasErrors;
        }

        /// <summary>
        /// Only builds the list of convertible items and counts it; nothing is converted. This
        /// converter is built without the service broker and is not initialized.
        /// </summary>
        public async ValueTask<int> GetCountReportItemsAsync(IUIService uiService, ProcessingMode processingMode)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var converter = new ARReportConverter(_dte, uiService, _asyncServiceProvider, processingMode);
            var projectItem = _dte.Solution.Projects.Item(1);
            var convertList = await converter.GetProjectConvertionListAsync(projectItem);
            return convertList.Count;
        }

        public string GetErrors()
        {
            return _errors;
        }


        /// <summary>
        /// Each failure adds two lines: the error message, then its stack trace.
        /// </summary>
        private void PkgManager_OnFail(object sender, PackageManagerEventArgs e)
        {
            hasErrors = true;
            _errors += e.GetErrorMessage() + Environment.NewLine;
            _errors += e.GetErrorStackTrace() + Environment.NewLine;
        }

        private void RefManager_OnFail(object sender, ReferencesManagerEventArgs e)
        {
            hasErrors = true;
            _errors += e.GetErrorMessage() + Environment.NewLine;
            _errors += e.GetErrorStackTrace() + Environment.NewLine;
        }
    }
}
