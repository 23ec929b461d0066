/*
 * Runs the report converter against the first project of the open Visual Studio solution, either
 * converting it or only counting its convertible items. InitializeAsync has to complete first. It
 * fetches the DTE object and builds the NuGet package service, and both run methods pass these
 * into a freshly built set of adapters, factories and an ArReportConverter. During a conversion,
 * package failures raised by the package manager are collected into instance fields, which
 * GetErrors returns afterwards.
 */
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.ComponentModelHost;
using EnvDTE80;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using Microsoft;
using EnvDTE;
using System.Threading;
using NuGet.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// The <see cref="IReportConverterService"/> implementation.
	/// </summary>
	public class ReportConverterService : SReportConverterService, IReportConverterService
	{
		private readonly IComponentModel _componentModel;
		private readonly IAsyncServiceProvider _asyncServiceProvider;
		private _DTE _dte;
		private NuGetPackageService _nugetPackageService;
		private GrapeCity.ActiveReports.VisualStudio.Core.DI.INugetPackageQueryService _nugetPackageQueryService;

		/// <summary>
		/// Creates a new instance of <see cref="ReportConverterService"/>.
		/// </summary>
		/// <param name="componentModel">Provides access to the component model services.</param>
		/// <param name="provider">The Visual Studio asynchronous service provider.</param>
		public ReportConverterService(IComponentModel componentModel, IAsyncServiceProvider provider)
		{
			_componentModel = componentModel;
			_asyncServiceProvider = provider;
		}

		/// <inheritdoc/>
		public async Task InitializeAsync(CancellationToken cancellationToken)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
			// Assumes.Present throws when the service is unavailable, so later code can rely on
			// _dte being set.
			_dte = await _asyncServiceProvider.GetServiceAsync(typeof(DTE)) as _DTE;
			Assumes.Present(_dte);

			var componentModelResolved = await _asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;
			Assumes.Present(componentModelResolved);

			// The installer and uninstaller come from the component model resolved here. They are
			// wrapped, together with the query service from the DI container, into the package
			// service that every later run reuses.
			var packageInstaller = componentModelResolved.GetService<IVsPackageInstaller2>();
			var packageUninstaller = componentModelResolved.GetService<IVsPackageUninstaller>();

			_nugetPackageQueryService = DIContainer.GetService<GrapeCity.ActiveReports.VisualStudio.Core.DI.INugetPackageQueryService>();
			_nugetPackageService = new NuGetPackageService(packageInstaller, packageUninstaller, _nugetPackageQueryService);
		}

		/// <summary>
		/// Holds the failure state of one run. RunConverterAsync resets it at the start and
		/// PkgManager_OnFail fills it in; GetCountReportItemsAsync neither resets nor sets it.
		/// </summary>
		private bool hasErrors = false;
		private string _errors = string.Empty;

		/// <inheritdoc/>
		public async ValueTask<bool> RunConverterAsync(IUIService uiService, ProcessingMode processingMode)
		{
			hasErrors = false;
			_errors = string.Empty;
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			// A new package manager is built for each run, so the OnFail subscription below does
			// not pile up across runs.
			var nugetPackageManager = new NugetPackageManager(_nugetPackageService);
			nugetPackageManager.OnFail += PkgManager_OnFail;
			var converterUIService = new ConverterUIServiceAdapter(uiService);
			var solution = new DteSolutionAdapter(_dte);
			var licensesLicxEditor = new VsLicensesLicxEditorAdapter(_dte);

			var taskFactory = new DteConvertProjectTaskFactory(solution, nugetPackageManager, licensesLicxEditor, _nugetPackageQueryService);
			var itemFactory = new VsConvertableItemFactory(_dte);
			var uiFactory = new VsConversionUIFactory(_dte);
			var packageUpdater = new VsPackageUpdater(nugetPackageManager);
			var serializer = RoslynCodeBehindSerializer.Instance;
			var backupFileSys = new WindowsBackupFileSystem();
			var converter = new ArReportConverter(solution, converterUIService, taskFactory, itemFactory, uiFactory, packageUpdater, backupFileSys, processingMode, serializer, fileSystemService: new VsFileSystemService());
			// DTE collections are 1-based, so Item(1) is the first project in the solution; no
			// other project is processed.
			var project = _dte.Solution.Projects.Item(1);
			var projAdapter = new DteProjectAdapter(project);
			// The conversion gets the NullConversionUI instance and a token that is never
			// cancelled.
			var result = await converter.ConvertProjectAsync(projAdapter, new NullConversionUI(), CancellationToken.None);
			// Package failures do not stop the converter, so they are folded in here: a conversion
			// that reports success but had one failed package install returns false.
			return result.Success && !hasErrors;
		}

		/// <inheritdoc/>
		public async ValueTask<int> GetCountReportItemsAsync(IUIService uiService, ProcessingMode processingMode)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var nugetPackageManager = new NugetPackageManager(_nugetPackageService);
			var converterUIService = new ConverterUIServiceAdapter(uiService);
			var solution = new DteSolutionAdapter(_dte);
			var licensesLicxEditor = new VsLicensesLicxEditorAdapter(_dte);

			var taskFactory = new DteConvertProjectTaskFactory(solution, nugetPackageManager, licensesLicxEditor, _nugetPackageQueryService);
			var itemFactory = new VsConvertableItemFactory(_dte);
			var uiFactory = new VsConversionUIFactory(_dte);
			var packageUpdater = new VsPackageUpdater(nugetPackageManager);
			var serializer = RoslynCodeBehindSerializer.Instance;
			var backupFileSys = new WindowsBackupFileSystem();
			var converter = new ArReportConverter(solution, converterUIService, taskFactory, itemFactory, uiFactory, packageUpdater, backupFileSys, processingMode, serializer, fileSystemService: new VsFileSystemService());
			var project = _dte.Solution.Projects.Item(1);
			var projAdapter = new DteProjectAdapter(project);
			// Only the conversion list is built here, and its item count is the result.
			var items = await converter.GetProjectConvertionListAsync(projAdapter, CancellationToken.None);
			return items.Count;
		}

		/// <inheritdoc/>
		public string GetErrors()
		{
			return _errors;
		}

		private void PkgManager_OnFail(object sender, PackageManagerEventArgs e)
		{
			hasErrors = true;
			// Each failure appends two lines, the error message and then its stack trace, so two
			// failed packages yield four lines.
			_errors += e.GetErrorMessage() + Environment.NewLine;
			_errors += e.GetErrorStackTrace() + Environment.NewLine;
		}
	}
}
