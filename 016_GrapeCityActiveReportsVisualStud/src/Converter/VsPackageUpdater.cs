/*
 * Updates package references for the projects of a solution and then rebuilds runtime licenses.
 * UpdateAsync switches to the main thread and subscribes the UI loggers and an error collector to
 * the package manager's events. For each project that passes the filter, it builds a project
 * context and an update context, and runs the orchestrator with the configured strategies only
 * when HasArReferencesAsync returns true. A second pass calls BuildRuntimeLicensesAsync for each
 * filtered project that contains licenses.licx. The handlers are removed in a finally block, and
 * the result reports success only when no OnFail event was raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies.Strategies;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using INuGetPackageMsBuildService = GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager.INuGetPackageMsBuildService;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal sealed class VsPackageUpdater : IPackageUpdater
	{
		private readonly NugetPackageManager _pkgManager;
		private readonly IProjectContextFactory _projectContextFactory;
		private readonly IFileSystemService? _fileSystemService;
		private readonly INuGetPackageMsBuildService _msBuildService;
		private readonly IDependencyResolver _dependencyResolver;
		private readonly IReadOnlyList<IProjectUpdateStrategy> _strategies;

		/// <summary>
		/// Each optional dependency falls back to a default: a DTE-based context factory,
		/// NuGetPackageMsBuildService, a DependencyResolver built on the package manager's query
		/// service, and DefaultStrategies. The file system service stays null when omitted and is
		/// replaced per call inside UpdateAsync.
		/// </summary>
		public VsPackageUpdater(NugetPackageManager pkgManager, IProjectContextFactory? projectContextFactory = null, IFileSystemService? fileSystemService = null,
			INuGetPackageMsBuildService? msBuildService = null, IDependencyResolver? dependencyResolver = null, IEnumerable<IProjectUpdateStrategy>? strategies = null)
		{
			_pkgManager = pkgManager;
			_projectContextFactory = projectContextFactory ?? new DteProjectContextFactory();
			_fileSystemService = fileSystemService;
			_msBuildService = msBuildService ?? new NuGetPackageMsBuildService();
			_dependencyResolver = dependencyResolver ?? new DependencyResolver(pkgManager.QueryService);
			// Materialized once, so the same strategy list in the same order is passed to every
			// orchestrator run.
			_strategies = (strategies ?? DefaultStrategies()).ToList();
		}

		/// <summary>
		/// The order of this array is the order in which the strategies are handed to
		/// UpdatePackagesOrchestrator.
		/// </summary>
		private static IEnumerable<IProjectUpdateStrategy> DefaultStrategies() => new IProjectUpdateStrategy[]
		{
			new SdkProjectUpdateStrategy(),
			new LegacyPackageReferenceUpdateStrategy(),
			new LegacyPackagesConfigUpdateStrategy(),
			new LegacyWithoutPackagesStrategy(),
			new WebSiteUpdateStrategy()
		};

		public async Task<PackageUpdateResult> UpdateAsync(ISolutionAdapter solution, IEnumerable<string>? filter, IConversionUI ui)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var errors = new List<string>();
			// Collects the message of each OnFail event. Only these messages decide the success
			// flag, so a project that throws is logged but still leaves the result successful if
			// no OnFail event fired.
			EventHandler<PackageManagerEventArgs> onFail = (a, e) => errors.Add(e.GetErrorMessage());
			// Handlers are attached only for the duration of this call and detached in finally, so
			// repeated calls do not stack handlers on the shared package manager.
			_pkgManager.OnPackageUninstalling += ui.LogNugetUninstalling;
			_pkgManager.OnPackageUninstalled += ui.LogNugetUninstalled;
			_pkgManager.OnPackageInstalling += ui.LogNugetInstalling;
			_pkgManager.OnPackageInstalled += ui.LogNugetInstalled;
			_pkgManager.OnFail += ui.LogNugetFailure;
			_pkgManager.OnFail += onFail;
			try
			{
				var projects = ArReportConverter.GetAllProjects(solution);
				// Without an injected file system service, two different defaults are used:
				// VsFileSystemService for the project-file and config services, and
				// FileSystemService for the references manager.
				var fs = _fileSystemService ?? new VsFileSystemService();
				var projectFileService = new XmlProjectFileService(fs);
				var configService = new ConfigService(fs);
				var packagesConfigService = new PackagesConfigService();
				var refManager = new Core.ReferencesManager(projectFileService, configService, packagesConfigService, _fileSystemService ?? new FileSystemService(), ui.Logger);
				foreach (var proj in projects)
				{
					// A null filter selects every project; otherwise a project is processed only
					// when its FullName equals one of the filter paths exactly, because string ==
					// is ordinal and case-sensitive.
					if (filter == null || filter.Any(path => path == proj.FullName))
					{
						try
						{
							// A new orchestrator is created per project, while the query service,
							// resolver, MSBuild service and references manager are shared across
							// projects.
							var orchestrator = new UpdatePackagesOrchestrator();
							var queryService = _pkgManager.QueryService;
							var context = await _projectContextFactory.CreateAsync(proj, queryService, ui.Logger);
							context.Refresh();
							var updateContext = new ProjectUpdateContext(context, _pkgManager, refManager, queryService, _msBuildService, _dependencyResolver, ui.Logger);
							if (await updateContext.HasArReferencesAsync())
							{
								await orchestrator.UpdateAsync(updateContext, _strategies);
							}
						}
						catch (Exception e)
						{
							// A failure in one project is logged under its name and the loop
							// continues with the next project.
							ui.Logger?.Error(proj.Name, e);
						}
					}
				}
				// Runs only after the package pass over every selected project has finished, and
				// uses the same filter rule.
				foreach (var projWithLicx in solution.FindProjectsWithFile("licenses.licx"))
				{
					var proj = projWithLicx.Item1;
					var fpath = projWithLicx.Item2;
					if (filter == null || filter.Any(path => path == proj.FullName))
					{
						try
						{
							// Exceptions are swallowed, so one failing license build neither stops
							// the remaining ones nor affects the result.
							await solution.BuildRuntimeLicensesAsync(fpath);
						}
						catch (Exception)
						{
							//VS may be busy
						}
					}
				}
			}
			finally
			{
				_pkgManager.OnPackageUninstalling -= ui.LogNugetUninstalling;
				_pkgManager.OnPackageUninstalled -= ui.LogNugetUninstalled;
				_pkgManager.OnPackageInstalling -= ui.LogNugetInstalling;
				_pkgManager.OnPackageInstalled -= ui.LogNugetInstalled;
				_pkgManager.OnFail -= ui.LogNugetFailure;
				_pkgManager.OnFail -= onFail;
			}
			return new PackageUpdateResult(errors.Count == 0, errors);
		}
	}

	/// <summary>
	/// Default factory: on the main thread it casts the adapter to DteProjectAdapter and its
	/// CurrentProject to EnvDTE.Project, which gives null for any other type, before delegating to
	/// ProjectContextAdapter.CreateAsync.
	/// </summary>
	internal sealed class DteProjectContextFactory : IProjectContextFactory
	{
		public async Task<IProjectContext> CreateAsync(IProjectAdapter project, GrapeCity.ActiveReports.VisualStudio.Core.DI.INugetPackageQueryService queryService, IReferencesLogger? logger)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			return await ProjectContextAdapter.CreateAsync(((DteProjectAdapter)project).CurrentProject as EnvDTE.Project, queryService, logger);
		}
	}
}
