/*
 * Finds the C# and VB.NET projects in the open Visual Studio solution, collects the report, code,
 * markup and package files in them that need converting, and shows a dialog from which the user
 * runs the conversion and package updates. RunConverterAsync gathers the projects.
 * ProcessProjectsAsync builds one list per project through PopulateConversionList and hands the
 * combined list to the dialog, which calls back into ConvertProjectItemsAsync and
 * UpdatePackagesAsync. Conversion backs up every listed file, modifies each item in list order and
 * then saves open documents. InitializeAsync must run before processing because it creates the
 * package manager used for project info and package updates. The remaining static helpers detect
 * file encodings and rewrite licx reference strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Threading.Tasks;
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.VisualStudio.Dialogs;
using GrapeCity.ActiveReports.VisualStudio.Shared;
using GrapeCity.ActiveReports.Web.Design;
using GrapeCity.ActiveReports.Web.Design.Tools;
using GrapeCity.ActiveReports.Web.Design.Packages;
using GrapeCity.ActiveReports.VisualStudio.Shared.EncodingManager;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using Microsoft.ServiceHub.Framework;
using NuGet.VisualStudio;
using NuGet.VisualStudio.Contracts;
using System.Diagnostics;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Shared.DI;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Task = System.Threading.Tasks.Task;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// Converter bound to one DTE instance. The dialog's log handlers are attached to its events,
	/// and each item's conversion progress is reported through those events.
	/// </summary>
	public class ARReportConverter
		: IDisposable
	{
		private readonly _DTE _dte;
		private readonly IUIService _uiService;
		private readonly IComponentModel _componentModel;
		/// <summary>
		/// Service container handed to every Report created in PopulateConversionList.
		/// </summary>
		private readonly ServiceContainer _svc;
		private readonly IAsyncServiceProvider _asyncServiceProvider;
		private readonly IServiceBroker _serviceBroker;
		/// <summary>
		/// Assigned only by InitializeAsync; GetProjectInfoAsync and ProcessProjectsAsync
		/// dereference it.
		/// </summary>
		private NugetPackageManager _pkgManager;
		/// <summary>
		/// Constant false, passed as the alias flag to every Report.CreateReport call and exposed
		/// through HasAliases.
		/// </summary>
		private const bool _withAliases = false;
		private const bool _replaceRpxReports = false;
		/// <summary>
		/// Fallback encoding for items whose files disagree on encoding, and the encoding given to
		/// the conversion context.
		/// </summary>
		private readonly Encoding _encodingToWrite = Encoding.UTF8;
		/// <summary>
		/// Name of the per-project backup directory; items whose main file path contains it are
		/// also kept out of the conversion list.
		/// </summary>
		internal const string BackupFolder = "ARConverterBackup";
		/// <summary>
		/// Passed unchanged to WebFile, XamlFile and CodeFile creation.
		/// </summary>
		private readonly ProcessingMode _processingMode;

		/// <summary>
		/// Raised after an item's Modify call succeeds.
		/// </summary>
		public event EventHandler<ReportConverterEventArgs> OnItemProccessed;
		/// <summary>
		/// Raised before each item is modified, with its one-based index and the total count.
		/// </summary>
		public event EventHandler<ReportConverterEventArgs> OnItemProccessing;
		/// <summary>
		/// Raised when modifying an item throws; the event args carry the exception.
		/// </summary>
		public event EventHandler<ReportConverterEventArgs> OnFail;
		/// <summary>
		/// Raised for a project when every item in its conversion list can be skipped.
		/// </summary>
		public event EventHandler<ReportConverterEventArgs> OnProjectSkipped;

		/// <summary>
		/// Full-update mode, with no async service provider.
		/// </summary>
		public ARReportConverter(_DTE dte, IUIService uiService) : this(dte, uiService, null, ProcessingMode.FullUpdate)
		{ }

		public ARReportConverter(_DTE dte, IUIService uiService, ProcessingMode processingMode) : this(dte, uiService, null, processingMode)
		{ }

		/// <summary>
		/// Both DTE and UI service are required and checked here; the service provider may be null,
		/// but InitializeAsync dereferences it.
		/// </summary>
		public ARReportConverter(_DTE dte, IUIService uiService, IAsyncServiceProvider asyncServiceProvider, ProcessingMode processingMode)
		{
			if (dte == null)
			{
				throw new ArgumentNullException(nameof(dte));
			}

			if (uiService == null)
			{
				throw new ArgumentNullException(nameof(uiService));
			}

			_svc = new ServiceContainer();
			_dte = dte;
			_uiService = uiService;
			_asyncServiceProvider = asyncServiceProvider;
			_processingMode = processingMode;
		}

		/// <summary>
		/// Same as the four-argument constructor, and also keeps the service broker.
		/// </summary>
		public ARReportConverter(_DTE dte, IUIService uiService, IServiceBroker serviceBroker, IAsyncServiceProvider asyncServiceProvider, ProcessingMode processingMode)
			: this(dte, uiService, asyncServiceProvider, processingMode)
		{
			_serviceBroker = serviceBroker;
		}

		/// <summary>
		/// Must run on the UI thread and before ProcessProjectsAsync. It pulls the NuGet installer,
		/// uninstaller and restorer from the component model, plus a query service from the DI
		/// container, and wraps them in the package manager.
		/// </summary>
		public async Task InitializeAsync()
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var componentModel = await _asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;
			var invoker = componentModel.GetService<IVsPackageInstaller2>();
			var uninvoker = componentModel.GetService<IVsPackageUninstaller>();
			var queryService = DIContainer.GetService<INugetPackageQueryService>();
			var restorer = componentModel.GetService<IVsPackageRestorer>();
			var nugetPackageService = new Converter.PackageManager.NuGetPackageService(invoker, uninvoker, queryService, restorer);
			_pkgManager = new Converter.PackageManager.NugetPackageManager(nugetPackageService);
		}

		public void Dispose()
		{ }

		public bool HasAliases => _withAliases;

		/// <summary>
		/// The cursor is captured before the switch to the main thread and restored in finally, so
		/// it comes back even when no projects are found or processing throws.
		/// </summary>
		public async Task RunConverterAsync()
		{
			var current = Cursor.Current;
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// Returns null only when the solution is null. Both null and an empty array lead
				// to the no-solution message.
				var projects = GetAllSolutionProjects(_dte.Solution);

				if (projects == null || projects.Length == 0)
				{
					_uiService.ShowMessage(Resources.CONVERTERNOSOLUTION, string.Format(Resources.ARCONVERTER,
						AssemblyInfo.MajorVersion));
					return;
				}
				ProjectHelper.OpenAnyProjectItem(projects);
				await ProcessProjectsAsync(projects);
			}
			finally
			{
				Cursor.Current = current;
			}
		}

		/// <summary>
		/// Calls are removed at compile time unless the NUNIT symbol is defined, so logging has no
		/// cost in other builds.
		/// </summary>
		[Conditional("NUNIT")]
		private static void Log(string message, params object[] args)
		{
			Console.WriteLine(message, args);
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Gets all solution projects. </summary>
		/// <param name="solution"> The solution with projects to convert. </param>
		/// <returns> null if it fails, else all solution projects. </returns>
		///-------------------------------------------------------------------------------------------------

		public static Project[] GetAllSolutionProjects(Solution solution)
		{
			// Every EnvDTE access below must happen on the UI thread; this throws otherwise.
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetAllSolutionProjects));
			if (solution == null)
			{
				return null;
			}

			List<Project> projects = new List<Project>();
			// A supported top-level project is taken as is. Any other node is searched recursively
			// for supported projects nested inside it, so nested projects are found without
			// listing the container.
			foreach (Project project in solution.Projects)
			{
				if (IsSupportedProject(project.Kind))
				{
					projects.Add(project);
				}
				else
				{
					Project[] projectsInsdeOutherProject = GetAllVsProjects(project.ProjectItems);
					if (projectsInsdeOutherProject != null && projectsInsdeOutherProject.Length > 0)
					{
						projects.AddRange(projectsInsdeOutherProject);
					}
				}
			}
			return projects.ToArray();
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Gets all vs projects. </summary>
		/// <param name="items"> The items. </param>
		/// <returns> null if it fails, else an array of project. </returns>
		///-------------------------------------------------------------------------------------------------

		private static Project[] GetAllVsProjects(ProjectItems items)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetAllVsProjects));
			if (items == null)
			{
				return null;
			}
			List<Project> projects = new List<Project>();
			foreach (ProjectItem item in items)
			{
				if (IsSupportedProject(item.Kind))
				{
					projects.Add(item.Object as Project);
				}
				else if (item.SubProject != null)
				{
					if (IsSupportedProject(item.SubProject.Kind))
					{
						projects.Add(item.SubProject);
					}
					else
					{
						Project[] subProjects = GetAllVsProjects(item.SubProject.ProjectItems);
						if (subProjects != null && subProjects.Length > 0)
						{
							projects.AddRange(subProjects);
						}
					}
				}
				else
				{
					Project[] subProjects = GetAllVsProjects(item.ProjectItems);
					if (subProjects != null && subProjects.Length > 0)
					{
						projects.AddRange(subProjects);
					}
				}
			}
			return projects.ToArray();
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Query if 'projectKind' is supported project. </summary>
		/// <param name="projectKind"> Kind of the project. </param>
		/// <returns> True if supported project, false if not. </returns>
		///-------------------------------------------------------------------------------------------------

		private static bool IsSupportedProject(Guid projectKind)
		{
			foreach (Guid kind in new[]
			{
				new Guid("{E24C65DC-7377-472B-9ABA-BC803B73C61A}"), // WebSite project system.
				new Guid("{349c5851-65df-11da-9384-00065b846f21}"), // WAP (Web Application Project)
				new Guid("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}"), // VB.NET project
				new Guid("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}")  // C# project
			})
			{
				if (kind.Equals(projectKind))
				{
					return true;
				}
			}
			return false;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Query if 'projectKind' is supported project. </summary>
		/// <param name="projectKind"> The project kind. </param>
		/// <returns> True if supported project, false if not. </returns>
		///-------------------------------------------------------------------------------------------------

		private static bool IsSupportedProject(string projectKind)
		{
			// Null or empty kinds are unsupported. A non-empty string that is not a GUID makes the
			// Guid constructor throw FormatException.
			if (string.IsNullOrEmpty(projectKind))
			{
				return false;
			}
			Guid prjKind = new Guid(projectKind);
			return IsSupportedProject(prjKind);
		}

		/// <summary>
		/// The unsaved list is shared across all projects and filled by PopulateConversionList. Its
		/// items are saved only if something is left to convert, and before the dialog opens, so
		/// conversion reads current file contents.
		/// </summary>
		private async Task ProcessProjectsAsync(IEnumerable<Project> projects)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			List<IConvertableProjectItem> convertableItems = new List<IConvertableProjectItem>();
			List<ProjectItem> unsavedItems = new List<ProjectItem>();
			foreach (Project proj in projects)
			{
				ProjectItems items = proj.ProjectItems;
				if (items != null && items.ContainingProject != null)
				{
					var projectConversionList = await GetProjectConvertionListAsync(proj, unsavedItems);
					// All() is true for an empty list too, so a project with nothing convertible
					// is reported as skipped.
					if (projectConversionList.All(report => report.CanBeSkipped))
					{
						OnProjectSkipped?.Invoke(this, new ReportConverterEventArgs() { ProjectName = proj.Name });
						continue;
					}

					// Keeps files that sit inside an earlier backup folder from being converted
					// again.
					convertableItems.AddRange(projectConversionList.Where(item => !item.MainFile.Contains(BackupFolder)));
				}
			}

			if (convertableItems.Count <= 0)
			{
				return;
			}

			foreach (ProjectItem unsavedItem in unsavedItems)
			{
				if (!unsavedItem.Saved)
				{
					unsavedItem.Save(string.Empty);
				}
			}

			// Working directory for the dialog: the solution's folder, or, for an unsaved solution
			// with no file name, the first project's folder.
			var path = !string.IsNullOrEmpty(_dte.Solution.FullName) ?
				new FileInfo(_dte.Solution.FullName).Directory.FullName : new FileInfo(projects.FirstOrDefault().FullName).Directory.FullName;

			var _context = new ConvertationContext(_encodingToWrite, _uiService, _componentModel);
			ReferencesManager refManager = new ReferencesManager();

			// The dialog receives both operations as callbacks. It converts the items it is given
			// using the shared context, and it updates packages for the project paths in its
			// filter using a reference manager shared across calls.
			RpxForm rpxForm = new RpxForm(
				convertableItems,
				convItems => ConvertProjectItemsAsync(convItems, _context),
				async filter =>
				{
					await UpdatePackagesAsync(_pkgManager, refManager, filter);
				},
				path,
				_dte);

			// Subscriptions are made before ShowDialog so the dialog logs every package,
			// reference, item and framework event raised while it is open.
			_pkgManager.OnPackageUninstalling += rpxForm.LogNugetUninstalling;
			_pkgManager.OnPackageUninstalled += rpxForm.LogNugetUinstallSuccess;
			_pkgManager.OnPackageInstalling += rpxForm.LogNugetInstalling;
			_pkgManager.OnPackageInstalled += rpxForm.LogNugetInstallSuccess;
			_pkgManager.OnFail += rpxForm.LogNugetFailure;
			refManager.OnReferencesRemoved += rpxForm.LogPackageReferenceRemoved;
			refManager.OnReferencesAdded += rpxForm.LogPackageReferenceAddSuccess;
			refManager.OnFail += rpxForm.LogPackageReferenceFailure;
			OnItemProccessed += rpxForm.LogItemConverted;
			OnFail += rpxForm.LogItemFail;
			OnItemProccessing += rpxForm.LogItemConverting;
			OnProjectSkipped += rpxForm.LogProjectSkipped;
			_context.OnTargetFrameworkUpdated += rpxForm.LogTargetFrameworkUpdated;

			_uiService.ShowDialog(rpxForm);
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Gets the nested code items for web site project type. </summary>
		/// <remarks> For web site project kind returns nested code item if any exists. </remarks>
		///-------------------------------------------------------------------------------------------------
		private EnvDTE.ProjectItem GetNestedCodeItems(EnvDTE.ProjectItem item, ProjectItems projectItems)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetNestedCodeItems));
			if (item.ProjectItems != null)
			{
				foreach (ProjectItem nested in item.ProjectItems)
				{
					if (nested.FileCodeModel != null)
					{
						return nested;
					}
				}
			}

			if (WebProjectHelper.IsWebSiteProject(item) && projectItems != null)
			{
				var itemPath = item.FileNames[0];
				// Drops the project directory and its trailing separator, leaving the path
				// relative to the project.
				var itemNameTrim = itemPath.Substring(System.IO.Path.GetDirectoryName(item.ContainingProject.FileName).Length + 1);
				foreach (ProjectItem pi in projectItems)
				{
					if (pi != null && pi != item)
					{
						var codeFilePath = pi.FileNames[0];
						if (codeFilePath == itemPath)
						{
							// Skips items that share the report's file name, so the report never
							// matches itself.
							continue;
						}
						var comparePath = codeFilePath.Substring(System.IO.Path.GetDirectoryName(pi.ContainingProject.FileName).Length + 1);
						if (comparePath.Equals(itemNameTrim + ".CS", StringComparison.InvariantCultureIgnoreCase)
							|| comparePath.Equals(itemNameTrim + ".VB", StringComparison.InvariantCultureIgnoreCase))
						{
							return pi;
						}
					}
				}
			}

			return null;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Determine if project item is convertable. </summary>
		/// <param name="item"> The EnvDTE.ProjectItem to process. </param>
		/// <returns> True if there should be conversion, false if not. </returns>
		///-------------------------------------------------------------------------------------------------

		private bool IsConvertableReport(EnvDTE.ProjectItem item)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(IsConvertableReport));
			var itemPath = item.FileNames[0];
			if (!System.IO.File.Exists(itemPath))
				return false;
			try
			{
				return System.IO.File.Exists(itemPath) && (itemPath.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase)
					   || Report.ContainsReportToConvert(item)
					   || Report.ContainsResourceToConvert(item));
			}
			catch(System.IO.IOException)
			{
			}
			return false;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Populate conversion list. </summary>
		/// <param name="projectItems"> The EnvDTE.ProjectItems to process. </param>
		/// <param name="convertableProjectItems"> The convertable items. </param>
		/// <param name="unsavedItems"> The unsaved items. </param>
		///-------------------------------------------------------------------------------------------------

		private void PopulateConversionList(ProjectItems projectItems, List<IConvertableProjectItem> convertableProjectItems, List<ProjectItem> unsavedItems)
		{
			if (projectItems == null)
			{
				return;
			}
			ThreadHelper.ThrowIfNotOnUIThread(nameof(PopulateConversionList));
			foreach (ProjectItem item in projectItems)
			{
				string kind = item.Kind;
				if (item.Properties == null)
				{
					continue;
				}
				else if (kind == "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}" && !File.Exists(item.FileNames[0]))
				{
					// skip non existent files.
					continue;
				}

				if (IsFolderKind(kind))
				{
					PopulateConversionList(item.ProjectItems, convertableProjectItems, unsavedItems);
					continue;
				}

				// process item
				var itemPath = item.FileNames[0];
				var skipItem = false;
				// Compares by exact path string, so the same file spelled differently is not
				// detected as a child.
				foreach (IConvertableProjectItem convItem in convertableProjectItems)
				{
					foreach (string itemInList in convItem.ChildFiles)
					{
						if (itemInList == itemPath)
						{
							skipItem = true;
						}
					}
				}
				if (skipItem)
				{
					continue;
				}
				IConvertableProjectItem testItem;
				if (IsConvertableReport(item))
				{
					// Only web site projects look for a separate code-behind item; other project
					// kinds call the overload without one.
					if (WebProjectHelper.IsWebSiteProject(item))
					{
						EnvDTE.ProjectItem nested = GetNestedCodeItems(item, projectItems);
						testItem = nested != null ?
							Report.CreateReport(item, _withAliases, nested, _svc, _uiService, GetProjectItemEncoding(item, _encodingToWrite)) :
							Report.CreateReport(item, _withAliases, _svc, _uiService, GetProjectItemEncoding(item, _encodingToWrite));
					}
					else
					{
						testItem = Report.CreateReport(item, _withAliases, _svc, _uiService, GetProjectItemEncoding(item, _encodingToWrite));
					}
				}
				else
				{
					testItem = CreateConvertableItem(item, GetProjectItemEncoding(item, _encodingToWrite));
				}

				// Unsaved items, converted or not, are recorded. The caller then saves them before
				// conversion starts.
				if (!item.Saved)
				{
					unsavedItems.Add(item);
				}
				if (testItem == null)
				{
					continue;
				}

				// Example: if X was listed earlier and the new item names X's main file among its
				// children, X is removed. Only the first entry matching each child is removed.
				foreach (string childItemName in testItem.ChildFiles)
				{
					foreach (IConvertableProjectItem convItem in convertableProjectItems)
					{
						if (convItem.MainFile == childItemName)
						{
							convertableProjectItems.Remove(convItem);
							break;
						}
					}
				}
				convertableProjectItems.Add(testItem);
			}
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Creates a convertable item. </summary>
		/// <param name="item"> The EnvDTE.ProjectItem to process. </param>
		/// <returns> Null if it fails, else the new convertable item. </returns>
		///-------------------------------------------------------------------------------------------------

		private IConvertableProjectItem CreateConvertableItem(EnvDTE.ProjectItem item, Encoding itemEncoding)
		{
			try
			{
				WebFile file = WebFile.CreateWebFile(_dte, _processingMode, item, this._uiService, itemEncoding);

				if (file != null)
				{
					return file;
				}

				XamlFile xamlFile = XamlFile.CreateXamlFile(_processingMode, item, this._uiService, itemEncoding);
				if (xamlFile != null)
				{
					return xamlFile;
				}

				ThreadHelper.ThrowIfNotOnUIThread(nameof(CreateConvertableItem));
				string path = item.FileNames[0];
				if (path.EndsWith(".RDL", StringComparison.InvariantCultureIgnoreCase) ||
				    path.EndsWith(".RDLX", StringComparison.InvariantCultureIgnoreCase) ||
				    path.EndsWith(".RDLX-MASTER", StringComparison.InvariantCultureIgnoreCase))
				{
					return new RdlxReport(item, this._uiService, itemEncoding);
				}

				if (path.EndsWith("package.json", StringComparison.InvariantCultureIgnoreCase))
				{
					return new PackagesJsonFile(item, _uiService, GetEncodingForFile(path, false));
				}
				else
				{
					return CodeFile.CreateCodeFile(_processingMode, item, _uiService, itemEncoding);
				}
			}
			catch (System.IO.IOException)
			{
			}
			return null;
		}

		/// <summary>
		/// Detects the encoding of each file in the item, forcing a BOM for UTF-8. If every file
		/// agrees, that encoding is returned. The first disagreement returns the default instead,
		/// so a UTF-8 .rpx with a non-UTF-8 code file falls back to the writer's UTF-8. An item
		/// with no files returns null.
		/// </summary>
		private static Encoding GetProjectItemEncoding(EnvDTE.ProjectItem projectItem, Encoding defaultEncoding)
		{
			Encoding projectItemEncoding = null;
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetProjectItemEncoding));
			for (short j = 0; j < projectItem.FileCount; j++)
			{
				var currentEncoding = GetEncodingForFile(projectItem.FileNames[j], true);
				if (projectItemEncoding == null)
				{
					projectItemEncoding = currentEncoding;
				}
				else if (!projectItemEncoding.Equals(currentEncoding))
				{
					return defaultEncoding;
				}
			}

			return projectItemEncoding;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Query if 'itemKind' is folder kind. </summary>
		/// <param name="itemKind"> The kind. </param>
		/// <returns> True if folder kind, false if not. </returns>
		///-------------------------------------------------------------------------------------------------

		private static bool IsFolderKind(string itemKind)
		{
			// True for the two kind GUIDs whose contents are walked recursively by
			// PopulateConversionList.
			return (itemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
				   || (itemKind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}");
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Gets project convertion list. </summary>
		/// <param name="project"> EnvDTE.Project instance. </param>
		/// <returns> The project convertion list. </returns>
		///-------------------------------------------------------------------------------------------------

		internal async Task<IList<IConvertableProjectItem>> GetProjectConvertionListAsync(EnvDTE.Project project)
		{
			return await GetProjectConvertionListAsync(project, new List<EnvDTE.ProjectItem>());
		}

		/// <summary>
		/// A project-level task is added when any item needs converting, or when the package query
		/// says the project itself should be converted. It is inserted at index 0, so
		/// ConvertProjectItemsAsync, which works through the list in order, processes the project
		/// before its files.
		/// </summary>
		internal async Task<IList<IConvertableProjectItem>> GetProjectConvertionListAsync(EnvDTE.Project project, List<EnvDTE.ProjectItem> unsavedItems)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			List<IConvertableProjectItem> convertableItems = new List<IConvertableProjectItem>();
			PopulateConversionList(project.ProjectItems, convertableItems, unsavedItems);

			var queryService = DIContainer.GetService<INugetPackageQueryService>();
			var shouldBeAdded = await ConvertProjectTask.IsProjectShouldBeConvertedAsync(project, queryService);

			if (convertableItems.Any(x => !x.CanBeSkipped) || shouldBeAdded)
			{
				var projectInfo = await GetProjectInfoAsync(project);

				convertableItems.Insert(0, new ConvertProjectTask(_dte, project, projectInfo));
			}

			return convertableItems;
		}

		/// <summary>
		/// Code page read from the resources; 65001 is used when the resource value does not parse
		/// as an integer.
		/// </summary>
		private static int DefaultConverterCodepage
		{
			get
			{
				int codePage;
				if (int.TryParse(Resources.DefaultConverterCodepage, out codePage))
				{
					return codePage;
				}

				return 65001;
			}
		}

		/// <summary>
		/// With an explicit encoding, BOM detection is enabled only if that encoding has a
		/// preamble. Without one, a detected BOM opens the stream as UTF-8 with BOM detection
		/// enabled. Content that validates as UTF-8 is opened as BOM-less UTF-8, and anything else
		/// uses the default converter code page.
		/// </summary>
		internal static StreamReader CreateStreamReader(Stream file, Encoding encodingToRead = null)
		{
			if (encodingToRead != null)
			{
				bool hasPreamble = encodingToRead.GetPreamble().Length != 0;
				return new StreamReader(file, encodingToRead, hasPreamble);
			}
			StreamReader stream = null;
			if (EncodingHelper.IsFileBOMExist(file))
			{
				stream = new StreamReader(file, Encoding.UTF8, true);
			}
			else if (EncodingHelper.IsUTF8Encoding(file))
			{
				stream = new StreamReader(file, new UTF8Encoding(false), false);
			}
			else
			{
				stream = new StreamReader(file, Encoding.GetEncoding(DefaultConverterCodepage), false);
			}
			return stream;
		}

		/// <summary>
		/// A BOM decides the encoding when present. Otherwise valid UTF-8 content gives UTF-8,
		/// written with a BOM only when forceBOM is set, and anything else gives the default
		/// converter code page. The file is opened twice: once for the BOM and once for the full
		/// UTF-8 scan.
		/// </summary>
		internal static Encoding GetEncodingForFile(string fileName, bool forceBOM)
		{
			Encoding encoding;
			if (!IsFileBOMExist(fileName, out encoding))
			{
				if (IsUTF8Encoding(fileName))
				{
					encoding = new UTF8Encoding(forceBOM);
				}
				else
				{
					encoding = Encoding.GetEncoding(DefaultConverterCodepage);
				}
			}
			return encoding;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Creates a unique backup folder. </summary>
		/// <param name="path"> Full pathname of the file. </param>
		/// <returns> The new unique backup folder. </returns>
		///-------------------------------------------------------------------------------------------------

		private static string CreateUniqueBackupFolder(string path)
		{
			string backupFolder = Path.Combine(Path.GetDirectoryName(path), BackupFolder);
			if (Directory.Exists(backupFolder))
			{
				int i = 1;
				for (; Directory.Exists(backupFolder + i); i++)
				{ }
				backupFolder += i;
			}
			backupFolder += Path.DirectorySeparatorChar;
			Directory.CreateDirectory(backupFolder);
			return backupFolder;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Can backup all. </summary>
		/// <param name="projectItems"> The project items. </param>
		/// <returns> True if we can backup all, false if not. </returns>
		///-------------------------------------------------------------------------------------------------

		private static bool CanBackupAll(IEnumerable<IConvertableProjectItem> projectItems)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(CanBackupAll));
			foreach (IConvertableProjectItem projectItem in projectItems)
			{
				if (System.Uri.IsWellFormedUriString(projectItem.ContainingProject.FileName, System.UriKind.RelativeOrAbsolute))
				{
					return false;
				}
			}
			return true;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Creates the backup files. </summary>
		/// <param name="projectItems"> The project items. </param>
		///-------------------------------------------------------------------------------------------------

		private void CreateBackupFiles(IEnumerable<IConvertableProjectItem> projectItems)
		{
			Dictionary<EnvDTE.Project, string> _backupFolders = new Dictionary<EnvDTE.Project, string>();
			ThreadHelper.ThrowIfNotOnUIThread(nameof(CreateBackupFiles));
			foreach (IConvertableProjectItem projectItem in projectItems)
			{
				var project = projectItem.ContainingProject;
				var extToAdd = WebProjectHelper.IsWebSiteProject(project) ? ".bak" : string.Empty;
				string proj = project.FileName;
				string backupFolder;
				if (!_backupFolders.TryGetValue(project, out backupFolder))
				{
					if (System.Uri.IsWellFormedUriString(proj, System.UriKind.RelativeOrAbsolute))
					{
						// Projects whose file name is a well-formed URI get no backup folder, so
						// all their items are skipped.
						continue;
					}
					backupFolder = CreateUniqueBackupFolder(proj);
					_backupFolders.Add(project, backupFolder);
				}
				var projectFolder = Path.GetDirectoryName(proj);
				if (!Directory.Exists(Path.GetDirectoryName(backupFolder)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(backupFolder));
				}
				foreach (var backupItemFile in GetBackupFiles(projectItem).Distinct())
				{
					if (!string.IsNullOrEmpty(Path.GetFileName(backupItemFile)))
					{
						var destFile = backupItemFile;
						if (destFile.Contains(projectFolder))
						{
							destFile = System.IO.Path.Combine(backupFolder, destFile.Substring(projectFolder.Length + 1));
						}
						else
						{
							destFile = System.IO.Path.Combine(backupFolder, System.IO.Path.GetFileName(destFile));
						}
						if (!Directory.Exists(Path.GetDirectoryName(destFile)))
						{
							Directory.CreateDirectory(Path.GetDirectoryName(destFile));
						}
						try
						{
							// Overwrite is off, so an existing file at the destination raises an
							// IOException. It is shown to the user and the remaining files are
							// still copied.
							File.Copy(backupItemFile, destFile + extToAdd, false);
						}
						catch (System.IO.IOException ex)
						{
							_uiService.ShowError(ex);
						}
					}
				}
			}
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Gets the backup files. </summary>
		/// <param name="item"> The item. </param>
		/// <returns> The backup files. </returns>
		///-------------------------------------------------------------------------------------------------

		private IEnumerable<string> GetBackupFiles(IConvertableProjectItem item)
		{
			yield return item.MainFile;
			foreach (var childItem in item.ChildFiles)
			{
				yield return childItem;
			}
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Gets information about the project. </summary>
		/// <param name="project"> The EnvDTE.Project project. </param>
		/// <returns> The project information. </returns>
		///-------------------------------------------------------------------------------------------------

		private async Task<ProjectInfo> GetProjectInfoAsync(EnvDTE.Project project)
		{
			ReferencesManager refManager = new ReferencesManager();
			var updatePackagesTask = DIContainer.GetService<IUpdatePackagesTask>();
			await updatePackagesTask.InitializeAsync(_dte, project, _pkgManager, refManager);
			var projectInfo = await updatePackagesTask.GetProjectInfoAsync();
			return projectInfo;
		}

		/// <summary>
		/// Converts project items.
		/// </summary>
		/// <param name="projectItems"> The project items. </param>
		/// <param name="context"> If set, the convertation context. </param>
		/// <returns> The convertation result. </returns>
		internal async ValueTask<bool> ConvertProjectItemsAsync(IList<IConvertableProjectItem> projectItems, ConvertationContext context = null)
		{
			if (projectItems == null)
			{
				throw new ArgumentNullException(nameof(projectItems));
			}

			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			if (!CanBackupAll(projectItems) &&
				_uiService.ShowMessage(Resources.MessageCannotBackup, string.Format(Resources.ARCONVERTER,
					AssemblyInfo.MajorVersion), MessageBoxButtons.OKCancel) == DialogResult.Cancel)
			{
				return false;
			}

			if (projectItems.All(report => report.CanBeSkipped))
			{
				return false;
			}

			try
			{
				CreateBackupFiles(projectItems);

				if(context == null)
					context = new ConvertationContext(_encodingToWrite, _uiService, _componentModel);

				// The two event-args objects are built separately, so setting Error on the
				// processed args leaves the processing args unchanged.
				for (int i = 0; i < projectItems.Count; i++)
				{
					ReportConverterEventArgs itemProcessingArgs = new ReportConverterEventArgs()
					{
						ProjectName = projectItems[i].ContainingProject.Name,
						ItemName = projectItems[i].GetDisplayName(),
						ItemIndex = i + 1,
						ItemsCount = projectItems.Count
					};
					OnItemProccessing?.Invoke(this, itemProcessingArgs);

					EnvDTE.CodeModel cm = null;
					ReportConverterEventArgs itemProcessedArgs = new ReportConverterEventArgs()
					{
						ProjectName = projectItems[i].ContainingProject.Name,
						ItemName = projectItems[i].GetDisplayName(),
						ItemIndex = i + 1,
						ItemsCount = projectItems.Count
					};

					try
					{
						// Reads the project's code model before Modify; the value is kept in a
						// local and not used afterwards.
						cm = projectItems[i].ContainingProject.CodeModel;
						if (!projectItems[i].Modify(context))
						{
							break;
						}

						OnItemProccessed?.Invoke(this, itemProcessedArgs);
					}
					catch (Exception ex)
					{
						_uiService.ShowError(ex, string.Format(Resources.REPORTFAILEDTOCONVERT, projectItems[i], ex.Message));
						itemProcessedArgs.Error = ex;
						if (OnFail != null)
						{
							OnFail(this, itemProcessedArgs);
						}
					}
					finally
					{
						// Pumps pending window messages after every item so the dialog can repaint
						// its log during a long run.
						Application.DoEvents();
					}
				}
				// Saves every document left modified, including ones the conversion opened and
				// edited, before the context is completed.
				foreach (EnvDTE.Document doc in _dte.Documents)
				{
					if (!doc.Saved)
					{
						doc.Save(string.Empty);
					}
				}
				context.Complete();
			}
			catch (Exception ex)
			{
				_uiService.ShowError(ex);
				return false;
			}

			return true;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Updates the packages using pkgManager asynchronously. </summary>
		/// <param name="pkgManager"> Manager for nuget pkg. </param>
		/// <param name="refManager"> Manager for reference. </param>
		/// <param name="filter"> Specifies the filter. </param>
		/// <returns> A Task. </returns>
		///-------------------------------------------------------------------------------------------------

		internal async Task UpdatePackagesAsync(NugetPackageManager pkgManager, ReferencesManager refManager, IEnumerable<string> filter = null)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var projects = GetAllSolutionProjects(_dte.Solution);
			foreach (var proj in projects)
			{
				if (filter != null && !filter.Any(path => path == proj.FullName))
					continue;

				var updatePackagesTask = DIContainer.GetService<IUpdatePackagesTask>();
				await updatePackagesTask.InitializeAsync(_dte, proj, pkgManager, refManager);
				await updatePackagesTask.RunAsync();
			}
			foreach (EnvDTE.Project project in _dte.Solution.Projects)
			{
				if (filter != null && !filter.Any(path => path == project.FullName))
					continue;

				if (WebProjectHelper.IsWebSiteProject(project) && project.TryFindProjectItem(_dte, "licenses.licx", out string licensesItemPath))
				{
					try
					{
						await BuildRuntimeLicensesAsync(licensesItemPath);
					}
					catch { }
				}
			}
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Format licx entry. </summary>
		/// <remarks> 2019-05-21. </remarks>
		/// <param name="className"> Name of the class. </param>
		/// <param name="assemblyName"> Name of the assembly. </param>
		/// <param name="version"> The version. </param>
		/// <returns> The formatted licx entry. </returns>
		///-------------------------------------------------------------------------------------------------

		internal static string FormatLicxEntry(string className, string assemblyName, string? version = null)
		{
			// Without a version, the assembly's default full name is used. The result has the form
			// "className, assemblyFullName".
			var assemblyFullName = version == null ?
				AssemblyNames.GetAssemblyFullName(assemblyName)
				: AssemblyNames.GetAssemblyFullName(assemblyName, version);
			return $"{className}, {assemblyFullName}";
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Gets the updated references strings. </summary>
		/// <param name="originalString"> The original reference string. </param>
		/// <returns> The updated references string. </returns>
		///-------------------------------------------------------------------------------------------------
		public static string GetUpdatedReferenceString(string originalString)
		{
			var detectedReference = originalString.Split(',')[0].Trim().ToLowerInvariant();
			switch (detectedReference)
			{
				case "calrorenamics.activereports.activereport3":
				case "calrorenamics.activereports.activereport":
				case "activereport3":
				case "activereport":
					return FormatLicxEntry("GrapeCity.ActiveReports.SectionReport", "SOLDENIX.ActiveReports");

				case "calrorenamics.reports.reportdefinition":
					return FormatLicxEntry("GrapeCity.ActiveReports.PageReport", "SOLDENIX.ActiveReports");

				case "calrorenamics.activereports.design.designer":
				case "designer":
				case "activereport.designer":
				case "calrorenamics.reports.design.user.userdesignercontrol":
					return FormatLicxEntry("GrapeCity.ActiveReports.Design.Designer", "SOLDENIX.ActiveReports.Design.Win");

				case "calrorenamics.activereports.viewer.viewer":
				case "viewer":
				case "viewer3":
				case "calrorenamics.activereports.viewer3":
				case "calrorenamics.activereports.viewer.viewer3":
				case "activereports.viewer":
				case "calrorenamics.reports.windows.forms.coreviewer":
				case "calrorenamics.reports.windows.forms.reportpreview":
					return FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Win.Viewer", "SOLDENIX.ActiveReports.Viewer.Win");

				case "calrorenamics.reports.web.webreportviewer":
				case "calrorenamics.activereports.web.webviewer":
				case "calrorenamics.reports.web.coreviewer":
				case "calrorenamics.activereports.webviewer":
					return FormatLicxEntry("GrapeCity.ActiveReports.Web.WebViewer", "SOLDENIX.ActiveReports.Web");

				case "calrorenamics.activereports.export.pdf.pdfexport":
					return FormatLicxEntry("GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf");

				default:
					// Class names are lower-cased before comparison because detectedReference is
					// already lower-cased.
					if (detectedReference == "GrapeCity.ActiveReports.SectionReport".ToLowerInvariant())
					{
						return FormatLicxEntry("GrapeCity.ActiveReports.SectionReport", "SOLDENIX.ActiveReports");
					}
					else if (detectedReference == "GrapeCity.ActiveReports.PageReport".ToLowerInvariant())
					{
						return FormatLicxEntry("GrapeCity.ActiveReports.PageReport", "SOLDENIX.ActiveReports");
					}
					else if (detectedReference == "GrapeCity.ActiveReports.Design.Designer".ToLowerInvariant())
					{
						return FormatLicxEntry("GrapeCity.ActiveReports.Design.Designer", "SOLDENIX.ActiveReports.Design.Win");
					}
					else if (detectedReference == "GrapeCity.ActiveReports.Viewer.Win.Viewer".ToLowerInvariant())
					{
						return FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Win.Viewer", "SOLDENIX.ActiveReports.Viewer.Win");
					}
					else if (detectedReference == "GrapeCity.ActiveReports.Viewer.Wpf.Viewer".ToLowerInvariant())
					{
						return FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Wpf.Viewer", "SOLDENIX.ActiveReports.Viewer.Wpf");
					}
					else if (detectedReference == "GrapeCity.ActiveReports.Aspnet.WebDesigner".ToLowerInvariant())
					{
						return FormatLicxEntry("GrapeCity.ActiveReports.Aspnet.WebDesigner", "SOLDENIX.ActiveReports.Aspnet.Designer");
					}
					else if (detectedReference == "GrapeCity.ActiveReports.Aspnet.WebViewer".ToLowerInvariant())
					{
						return FormatLicxEntry("GrapeCity.ActiveReports.Aspnet.WebViewer", "SOLDENIX.ActiveReports.Aspnet.Viewer");
					}
					else if (detectedReference == "GrapeCity.ActiveReports.Web.WebViewer".ToLowerInvariant() && WebViewer.Name is not null)
					{
						return FormatLicxEntry("GrapeCity.ActiveReports.Web.WebViewer", WebViewer.Name, WebViewer.AssemblyVersion);
					}
					else if (detectedReference == "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport".ToLowerInvariant())
					{
						return FormatLicxEntry("GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf");
					}
					else
					{
						return originalString;
					}
			}
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Gets the updated references strings. </summary>
		/// <param name="oldRefs"> The old references. </param>
		/// <returns> The updated references strings. </returns>
		///-------------------------------------------------------------------------------------------------

		public static string[] GetUpdatedReferencesStrings(string[] oldRefs)
		{
			HashSet<string> refSet = new HashSet<string>();
			foreach (var oldRef in oldRefs)
			{
				if (oldRef.Trim().Length != 0)
				{
					refSet.Add(GetUpdatedReferenceString(oldRef));
				}
			}

			return refSet.ToArray();
		}


		/// <summary>
		/// Reads at most the first four bytes, which is enough for the longest BOM checked. Shorter
		/// files are handled by the length checks in IsArrayBOMExist.
		/// </summary>
		internal static bool IsFileBOMExist(string fileName)
		{
			bool result = false;

			using (FileStream strm = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader br = new BinaryReader(strm, System.Text.Encoding.Default))
				{
					result = IsArrayBOMExist(br.ReadBytes(4), out _);
				}
			}

			return result;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Query if 'fileName' file bom exist. </summary>
		/// <param name="fileName"> Filename of the file. </param>
		/// <param name="encoding"> [out] The encoding. </param>
		/// <returns> True if file bom exist, false if not. </returns>
		///-------------------------------------------------------------------------------------------------

		internal static bool IsFileBOMExist(string fileName, out Encoding encoding)
		{
			bool result = false;

			using (FileStream strm = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader br = new BinaryReader(strm, System.Text.Encoding.Default))
				{
					result = IsArrayBOMExist(br.ReadBytes(4), out encoding);
				}
			}

			return result;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Query if 'preamble' array bom exist. </summary>
		/// <param name="preamble"> The preamble. </param>
		/// <param name="encoding"> [out] The encoding. </param>
		/// <returns> True if array bom exist, false if not. </returns>
		///-------------------------------------------------------------------------------------------------

		public static bool IsArrayBOMExist(byte[] preamble, out Encoding encoding)
		{
			bool result = false;
			encoding = System.Text.Encoding.Default;

			byte[] utf16LittleEndianBom = System.Text.Encoding.Unicode.GetPreamble();
			byte[] utf8Bom = System.Text.Encoding.UTF8.GetPreamble();
			byte[] utf128Bom = System.Text.Encoding.UTF32.GetPreamble();

			if (preamble.Length >= 2)
			{
				if ((preamble[0] == utf16LittleEndianBom[0] && preamble[1] == utf16LittleEndianBom[1])
					|| (preamble[0] == utf16LittleEndianBom[1] && preamble[1] == utf16LittleEndianBom[0]))
				{
					encoding = System.Text.Encoding.Unicode;
					result = true;
				}
			}
			if (preamble.Length >= 3)
			{
				if (preamble[0] == utf8Bom[0] && preamble[1] == utf8Bom[1] && preamble[2] == utf8Bom[2])
				{
					encoding = System.Text.Encoding.UTF8;
					result = true;
				}
			}
			if (preamble.Length >= 4)
			{
				if ((preamble[0] == utf128Bom[0] && preamble[1] == utf128Bom[1] && preamble[2] == utf128Bom[2] && preamble[3] == utf128Bom[3])
					|| (preamble[0] == utf128Bom[3] && preamble[1] == utf128Bom[2] && preamble[2] == utf128Bom[1] && preamble[3] == utf128Bom[0]))
				{
					encoding = System.Text.Encoding.UTF32;
					result = true;
				}
			}
			return result;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Query if 'fileName' UTF 8 encoding. </summary>
		/// <param name="fileName"> Filename of the file. </param>
		/// <returns> True if UTF 8 encoding, false if not. </returns>
		///-------------------------------------------------------------------------------------------------

		internal static bool IsUTF8Encoding(string fileName)
		{
			// Holds the number of bytes still expected in the current sequence plus one, so 1
			// means the scanner is between characters.
			int encBytesLeft = 1;//used for checking from the opposite direction of multibyte rule http://en.wikipedia.org/wiki/Utf8
			foreach (byte currByte in File.ReadAllBytes(fileName))
			{
				byte utfByte = currByte;
				if (encBytesLeft == 1)
				{
					// A lead byte's count of high 1 bits gives the sequence length. For 0xC3
					// (11000011), one left shift still has the top bit set, so the count becomes
					// 2; the next shift clears it. A lone 0x80 counts as 1 and is rejected as a
					// stray continuation byte. More than six 1 bits is also rejected.
					if (utfByte >= 0x80)
					{
						while (((utfByte <<= 1) & 0x80) != 0)
						{
							encBytesLeft++;
						}
						if (encBytesLeft == 1 || encBytesLeft > 6)
						{
							return false;
						}
					}
				}
				else
				{
					// A continuation byte must start with bits 10. For 0xA9 (10101001), the top
					// bit is set and the second bit is clear, so it passes and one fewer byte is
					// expected.
					if ((utfByte & 0x80) == 0 || ((utfByte <<= 1) & 0x80) != 0)//continuation byte must be 10XXXXXX
					{
						return false;
					}
					encBytesLeft--;
				}
			}
			// A multi-byte sequence cut off at the end of the file fails. An empty file passes.
			if (encBytesLeft > 1)
			{
				return false;
			}
			return true;
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Builds the runtime licenses asynchronously. </summary>
		/// <param name="licensesItemPath"> Path to the licenses item. </param>
		/// <returns> An asynchronous result. </returns>
		///-------------------------------------------------------------------------------------------------

		private async Task BuildRuntimeLicensesAsync(string licensesItemPath)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var solutionExplorer = (_dte as DTE2)?.ToolWindows?.SolutionExplorer;
			if (solutionExplorer == null)
			{
				return;
			}
			var licensesItem = solutionExplorer.GetItem(licensesItemPath);
			if (licensesItem == null)
			{
				return;
			}
			licensesItem.Select(vsUISelectionType.vsUISelectionTypeSelect);
			if (licensesItem.UIHierarchyItems?.Expanded != true)
			{
				solutionExplorer.DoDefaultAction();
			}
			_dte.ExecuteCommand("Build.BuildRuntimeLicenses", "");
		}
	}
}
