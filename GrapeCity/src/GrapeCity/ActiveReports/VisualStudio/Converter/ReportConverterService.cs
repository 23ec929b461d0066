/*
 * Runs report conversion as a Visual Studio service. InitializeAsync must run first: it gets the
 * DTE object and the NuGet installer, uninstaller and restorer, and builds the shared package
 * service from them. RunConverterAsync converts the solution's first project with
 * ARReportConverter and, only when conversion succeeds, updates its packages and references. Every
 * package or reference failure reaches an OnFail handler here and is appended to an error text
 * that GetErrors returns.
 */
using CancellationToken = System.Threading.CancellationToken;

namespace GrapeCity.ActiveReports.VisualStudio.Converter;

public class ReportConverterService : SReportConverterService, IReportConverterService
{
    private readonly IComponentModel _componentModel;
    private readonly Shell.IAsyncServiceProvider _asyncServiceProvider;
    private _DTE _dte;
    private PackageManager.NuGetPackageService _nugetPackageService;
    private GrapeCity.ActiveReports.VisualStudio.DI.INugetPackageQueryService _nugetPackageQueryService;

    /// <summary>
    /// Both fields are reset at the start of each run and are set only by the two OnFail handlers.
    /// </summary>
    private string _errors = String.Empty;
    private bool hasErrors;

    public ReportConverterService(IComponentModel componentModel,
        Shell.IAsyncServiceProvider provider)
    {
        _componentModel = componentModel;
        _asyncServiceProvider = provider;
    }

    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
        _dte = await _asyncServiceProvider.GetServiceAsync(typeof(DTE)) as _DTE;
        var cmsvc2 = await _asyncServiceProvider.GetServiceAsync(typeof(Microsoft.VisualStudio.ComponentModelHost.SComponentModel)) as IComponentModel;
        var installer = cmsvc2.GetService<NuGet.VisualStudio.IVsPackageInstaller2>();
        var uninstaller = cmsvc2.GetService<NuGet.VisualStudio.IVsPackageUninstaller>();
        var restorer = cmsvc2.GetService<NuGet.VisualStudio.IVsPackageRestorer>();
        _nugetPackageQueryService = GrapeCity.ActiveReports.VisualStudio.DI.DIContainer.GetService<GrapeCity.ActiveReports.VisualStudio.DI.INugetPackageQueryService>();

        // This one service instance is shared by every NugetPackageManager that RunConverterAsync
        // creates.
        _nugetPackageService = new PackageManager.NuGetPackageService(installer, uninstaller, _nugetPackageQueryService, restorer);
    }

    public async ValueTask<bool> RunConverterAsync(IUIService uiService, ProcessingMode processingMode)
    {
        // Resetting here keeps errors from an earlier run out of this run's result.
        hasErrors = false;
        _errors = String.Empty;

        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        ARReportConverter converter = new ARReportConverter(_dte, uiService, _componentModel, _asyncServiceProvider, processingMode);
        await converter.InitializeAsync();

        // EnvDTE collections are 1-based, so Item(1) is the first project in the solution.
        Project prj = _dte.Solution.Projects.Item(1);
        IList<IConvertableProjectItem> convertableProjects = await converter.GetProjectConvertionListAsync(prj);

        var converted = await converter.ConvertProjectItemsAsync(convertableProjects);

        // If conversion reports false, no package or reference work happens, and the method
        // returns true because hasErrors is still false.
        if (converted)
        {
            PackageManager.NugetPackageManager packageMan = new PackageManager.NugetPackageManager(_nugetPackageService);
            packageMan.OnFail += PkgManager_OnFail;

            ReferencesManager referenceManager = new ReferencesManager();
            referenceManager.OnFail += RefManager_OnFail;

            // Changing of the references and Nuget-packages
            await converter.UpdatePackagesAsync(packageMan, referenceManager);
        }

        // Reflects only failures raised through OnFail during package and reference updates.
        return !hasErrors;
    }

    /// <summary>
    /// Builds the same conversion list as RunConverterAsync but converts nothing, returning only
    /// the list's size.
    /// </summary>
    public async ValueTask<int> GetCountReportItemsAsync(IUIService uiService, ProcessingMode processingMode)
    {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        ARReportConverter converter = new ARReportConverter(_dte, uiService, _componentModel, _asyncServiceProvider, processingMode);

        Project prj = _dte.Solution.Projects.Item(1);
        IList<IConvertableProjectItem> convertableProjects = await converter.GetProjectConvertionListAsync(prj);

        return convertableProjects.Count;
    }

    public string GetErrors()
    {
        return _errors;
    }

    /// <summary>
    /// Each failure adds two lines to the error text: the message, then the stack trace.
    /// </summary>
    private void PkgManager_OnFail(object sender, PackageManager.PackageManagerEventArgs e)
    {
        hasErrors = true;
        _errors += e.GetErrorMessage() + System.Environment.NewLine;
        _errors += e.GetErrorStackTrace() + System.Environment.NewLine;
    }

    private void RefManager_OnFail(object sender, ReferencesManagerEventArgs e)
    {
        hasErrors = true;
        _errors += e.GetErrorMessage() + System.Environment.NewLine;
        _errors += e.GetErrorStackTrace() + System.Environment.NewLine;
    }
}
