/*
 * Runs ActiveReports report conversion inside Visual Studio. InitializeAsync must run first: it
 * gets DTE and the component model from the async service provider, takes the NuGet installer and
 * uninstaller from the component model and the query service from the DI container, and builds the
 * package service the other methods use. RunConverterAsync and GetCountReportItemsAsync each wire
 * a new ArReportConverter over DTE adapters for the first project in the solution. The first
 * converts and then updates packages silently, while the second only counts. Package failures
 * gathered by the OnFail handler go into instance fields that GetErrors returns.
 */
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms.Design;
using Task = System.Threading.Tasks.Task;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using EnvDTE;

#pragma warning disable VSTHRD010

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class ReportConverterService :  SReportConverterService, IReportConverterService
    {
        private readonly IComponentModel _componentModel;
        private readonly IAsyncServiceProvider _asyncServiceProvider;
        private _DTE _dte;
        private NuGetPackageService _nugetPackageService;
        private Core.DI.INugetPackageQueryService _nugetPackageQueryService;
        /// <summary>
        /// Both fields are reset at the start of each run and appended to only by
        /// PkgManager_OnFail.
        /// </summary>
        private bool hasErrors;
        private string _errors = string.Empty;

        public ReportConverterService(IComponentModel componentModel, IAsyncServiceProvider provider)
        {
            (_componentModel , _asyncServiceProvider) = (componentModel, provider);        
        }

        [SuppressMessage("Usage", "VSTHRD010", Justification = "Provided by Framework")]
        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
           await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

            // Assumes.Present throws if the service is missing, so a failed lookup shows up here
            // rather than as a later null access.
            _dte = await _asyncServiceProvider.GetServiceAsync(typeof(EnvDTE.DTE)) as _DTE;
            Microsoft.Assumes.Present(_dte);

            var componentModel = await _asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;
            Microsoft.Assumes.Present(componentModel);
            var _installerServices = componentModel.GetService<NuGet.VisualStudio.IVsPackageInstaller2>();
            var _installerUninstaller = componentModel.GetService<NuGet.VisualStudio.IVsPackageUninstaller>();
            _nugetPackageQueryService = Core.DI.DIContainer.GetService<Core.DI.INugetPackageQueryService>();
            // If this has not run, the field is null and the NugetPackageManager constructor in
            // the run methods throws ArgumentNullException.
            _nugetPackageService = new NuGetPackageService(_installerServices, _installerUninstaller, _nugetPackageQueryService);
        }

        public async ValueTask<bool> RunConverterAsync(IUIService uiService, ProcessingMode processingMode)
        {
            // The error state is cleared before the thread switch so that results from a previous
            // run do not carry over.
            hasErrors = false;
            this._errors = string.Empty;
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            // Only this manager's OnFail is subscribed, so the return value reflects
            // package-manager failures alone.
            var nugetPackageManager = new NugetPackageManager(_nugetPackageService);
            nugetPackageManager.OnFail += PkgManager_OnFail;

            var uiAdapter = new ConverterUIServiceAdapter(uiService);
            var solution = new Adapters.DteSolutionAdapter(_dte);
            var licxAdapter = new VsLicensesLicxEditorAdapter(_dte);
            var taskFactory = new DteConvertProjectTaskFactory(solution, nugetPackageManager, licxAdapter, _nugetPackageQueryService);
            var packageUpdater = new VsPackageUpdater(nugetPackageManager);
            var converter = new ArReportConverter(
                solution,
                uiAdapter,
                taskFactory,
                new VsConvertableItemFactory(_dte),
                new VsConversionUIFactory(_dte),
                packageUpdater,
                backupFileSystem: new Infrastructure.WindowsBackupFileSystem(),
                processingMode,
                codeBehindSerializer: RoslynCodeBehindSerializer.Instance,
                fileSystemService: new Infrastructure.VsFileSystemService());

            // DTE collections are 1-based, so only the first project of the solution is examined.
            var project = _dte.Solution.Projects.Item(1);

            // ConfigureAwait(true) keeps the continuation on the main thread for the DTE work that
            // follows.
            var reportsConvertionList = await converter.GetProjectConvertionListAsync(new Adapters.DteProjectAdapter(project), CancellationToken.None).ConfigureAwait(true);
            var isConvereted = converter.ConvertProjectItems(reportsConvertionList);

            // Packages are updated only when conversion reports success. The null UI means no
            // progress is shown and no reference logger is used.
            if (isConvereted)
            {
                await packageUpdater.UpdateAsync(solution, null, new NullConversionUI());
            }
            // Returns true when no package failure was recorded during this run.
            return !hasErrors;
        }

        public async ValueTask<int> GetCountReportItemsAsync(IUIService uiService, ProcessingMode processingMode)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            // No OnFail handler is attached here, so failures while counting are not recorded in
            // the error fields.
            var nugetPackageManager = new NugetPackageManager(_nugetPackageService);
            var uiAdapter = new ConverterUIServiceAdapter(uiService);
            var solution = new Adapters.DteSolutionAdapter(_dte);
            var licxAdapter = new VsLicensesLicxEditorAdapter(_dte);
            var taskFactory = new DteConvertProjectTaskFactory(solution, nugetPackageManager, licxAdapter, _nugetPackageQueryService);
            var converter = new ArReportConverter(
                solution,
                uiAdapter,
                taskFactory,
                new VsConvertableItemFactory(_dte),
                new VsConversionUIFactory(_dte),
                new VsPackageUpdater(nugetPackageManager),
                backupFileSystem: new Infrastructure.WindowsBackupFileSystem(),
                processingMode,
                codeBehindSerializer: RoslynCodeBehindSerializer.Instance,
                fileSystemService: new Infrastructure.VsFileSystemService());

            var project = _dte.Solution.Projects.Item(1);
            var reportsConvertionList = await converter.GetProjectConvertionListAsync(new Adapters.DteProjectAdapter(project), CancellationToken.None).ConfigureAwait(true);

            // The result is the number of entries in the conversion list for the first project.
            return reportsConvertionList.Count;
        }

        public string GetErrors()
        {
            return _errors;
        }

        /// <summary>
        /// Each failure appends two lines: the error message and then its stack trace.
        /// </summary>
        private void PkgManager_OnFail(object sender, PackageManagerEventArgs e)
        {
            hasErrors = true;
            _errors += e.GetErrorMessage() + Environment.NewLine;
            _errors += e.GetErrorStackTrace() + Environment.NewLine;
        }
    }
}
