/*
 * Finds convertible report-related items in the solution's supported projects, shows a conversion
 * UI for them, and then upgrades the items the user picks. RunConverterAsync collects projects
 * whose kind is in a fixed set. GetConvertibleItems then builds a list for each project through
 * PopulateConversionList, which yields reports, web, config, XAML, RDL and package.json items,
 * with code files as the last fallback. ProcessProjectsAsync must run before RunConversionAsync,
 * because it stores the item list, the shared ConversionContext and the cancellation token that
 * RunConversionAsync reuses. ConvertProjectItems checks backups, then modifies each item in turn
 * and raises events that the UI logs.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References;
using GrapeCity.ActiveReports.VisualStudio.Core.Converter.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// Implements IConversionRunner so that the UI built by _uiFactory can call back to start
	/// backup and conversion or package updates; the four events below carry progress back to that
	/// UI.
	/// </summary>
	public class ArReportConverter : IDisposable, IConversionRunner
	{
		private const string MsgNoProjects = "There are no projects in the solution.";
		private const string MsgConverterCaption = "ActiveReports Upgrade tool";
		/// <summary>
		/// Shown when CanBackupAll fails; answering no makes ConvertProjectItems return false
		/// before any item is touched.
		/// </summary>
		private const string MsgCannotBackup = "Converter cannot create backup copies for all files in the list. " +
											   "Possible reason is that the reports are deployed to Web Site.\r\nContinue upgrading without backup copies for converted files?";
		/// <summary>
		/// {0} is filled with the item object itself, so the text depends on its ToString; {1} is
		/// the exception message.
		/// </summary>
		private const string MsgFailedToConvert = "Exception thrown while upgrading {0} project. Reason: {1}";

		/// <summary>
		/// Only projects whose Kind is in this set are listed by GetAllProjects, and through it by
		/// BuildProjectsByName; projects of any other kind are never scanned or converted.
		/// </summary>
		private static readonly HashSet<Guid> _supportedProjectKinds = new HashSet<Guid>
		{
			new Guid("{E24C65DC-7377-472B-9ABA-BC803B73C61A}"),
			new Guid("{349c5851-65df-11da-9384-00065b846f21}"),
			new Guid("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}"),
			new Guid("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}")
		};

		private readonly ISolutionAdapter _solution;
		private readonly IConverterUIService _uiService;
		private readonly IConvertProjectTaskFactory _taskFactory;
		private readonly IConvertableItemFactory _itemFactory;
		private readonly IConversionUIFactory _uiFactory;
		private readonly IPackageUpdater _packageUpdater;
		private readonly IBackupFileSystem _backupFileSystem;
		private readonly ServiceContainer _svc;
		private readonly ProcessingMode _processingMode;

		private readonly ICodeBehindSerializer _codeBehindSerializer;

		/// <summary>
		/// Used to build every ConversionContext and as the fallback in GetEncodingForFiles when an
		/// item's files disagree or none has a detected encoding.
		/// </summary>
		private readonly Encoding _encodingToWrite = Encoding.UTF8;
		private readonly IFileSystemService _fs;

		/// <summary>
		/// Set by ProcessProjectsAsync; RunConversionAsync backs up this whole scanned list, not
		/// only the items the user selected.
		/// </summary>
		private IList<IConvertableProjectItem> _convertableItems;

		/// <summary>
		/// Created in ProcessProjectsAsync with its target-framework event wired to the UI, so
		/// RunConversionAsync must pass this same instance for those updates to be logged.
		/// </summary>
		private ConversionContext _context;

		/// <summary>
		/// Kept from ProcessProjectsAsync because RunConversionAsync is called later by the UI and
		/// takes no token of its own.
		/// </summary>
		private CancellationToken _ct;

		private ConversionContext CreateContext() => new ConversionContext(_encodingToWrite, _uiService);

		private BackupService CreateBackupService() => new BackupService(_uiService, _backupFileSystem);

		/// <summary>
		/// The seven dependencies before processingMode are required and throw
		/// ArgumentNullException when null; codeBehindSerializer may stay null and is handed to
		/// report creation as is, while the service container and file system service get defaults.
		/// </summary>
		public ArReportConverter(
			ISolutionAdapter solution,
			IConverterUIService uiService,
			IConvertProjectTaskFactory taskFactory,
			IConvertableItemFactory itemFactory,
			IConversionUIFactory uiFactory,
			IPackageUpdater packageUpdater,
			IBackupFileSystem backupFileSystem,
			ProcessingMode processingMode,
			ICodeBehindSerializer codeBehindSerializer = null,
			ServiceContainer serviceContainer = null,
			IFileSystemService fileSystemService = null)
		{
			_solution = solution ?? throw new ArgumentNullException(nameof(solution));
			_uiService = uiService ?? throw new ArgumentNullException(nameof(uiService));
			_taskFactory = taskFactory ?? throw new ArgumentNullException(nameof(taskFactory));
			_itemFactory = itemFactory ?? throw new ArgumentNullException(nameof(itemFactory));
			_uiFactory = uiFactory ?? throw new ArgumentNullException(nameof(uiFactory));
			_packageUpdater = packageUpdater ?? throw new ArgumentNullException(nameof(packageUpdater));
			_backupFileSystem = backupFileSystem ?? throw new ArgumentNullException(nameof(backupFileSystem));
			_processingMode = processingMode;
			_codeBehindSerializer = codeBehindSerializer;
			_svc = serviceContainer ?? new ServiceContainer();
			_fs = fileSystemService ?? new Infrastructure.FileSystemService();
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// When no supported project is found, only a message is shown and no UI is created.
		/// </summary>
		public async Task RunConverterAsync(CancellationToken ct = default)
		{
			var allprojects = GetAllProjects(_solution);
			if (allprojects == null || !allprojects.Any())
			{
				_uiService.ShowMessage(MsgNoProjects, MsgConverterCaption);
				return;
			}

			await ProcessProjectsAsync(allprojects, ct);
		}

		/// <summary>
		/// Returns an empty array for a null solution; otherwise walks the projects recursively and
		/// keeps those whose Kind is supported.
		/// </summary>
		public static IProjectAdapter[] GetAllProjects(ISolutionAdapter solution)
		{
			if (solution == null)
				return Array.Empty<IProjectAdapter>();

			return solution.GetProjectsRecursive().Where(p =>
				IsSupportedProject(p.Kind)).ToArray();
		}

		private static bool IsSupportedProject(Guid projectKind) =>
			_supportedProjectKinds.Contains(projectKind);

		/// <summary>
		/// Null or empty kinds count as unsupported; any other value is parsed with new Guid, which
		/// throws FormatException if the text is not a GUID.
		/// </summary>
		private static bool IsSupportedProject(string projectKind) =>
			!string.IsNullOrEmpty(projectKind) && IsSupportedProject(new Guid(projectKind));

		private async Task ProcessProjectsAsync(IEnumerable<IProjectAdapter> projects, CancellationToken ct = default)
		{
			// Falls back to the first project's path when the solution has no full name, and
			// solutionDir becomes the folder of that file; for a path ending in App/App.sln it is
			// the App folder, and it is empty when neither path exists.
			var solutionFullName = string.IsNullOrEmpty(_solution.FullName)
				? projects.FirstOrDefault()?.FullName
				: _solution.FullName;

			var solutionDir = solutionFullName is not null
				? new FileInfo(solutionFullName).Directory.FullName
				: string.Empty;

			// Scanning may save project items as a side effect, see GetConvertibleItems.
			_convertableItems = await GetConvertibleItems(projects, ct);

			//set context
			_context = CreateContext();
			_ct = ct;

			//show wizard page
			var ui = _uiFactory.Create(_convertableItems, this, solutionDir);
			OnItemProccessed += ui.LogItemConverted;
			OnFail += ui.LogItemFail;
			OnItemProccessing += ui.LogItemConverting;
			OnProjectSkipped += ui.LogProjectSkipped;
			_context.OnTargetFrameworkUpdated += ui.LogTargetFrameworkUpdated;
			ui.Show();
		}

		/// <summary>
		/// Raised after an item's Modify returns true.
		/// </summary>
		public event EventHandler<ReportConverterEventArgs> OnItemProccessed;

		/// <summary>
		/// Raised before each item is modified, with a 1-based ItemIndex and the total ItemsCount.
		/// </summary>
		public event EventHandler<ReportConverterEventArgs> OnItemProccessing;

		/// <summary>
		/// Raised when modifying an item throws; the args carry the exception in Error.
		/// </summary>
		public event EventHandler<ReportConverterEventArgs> OnFail;

		/// <summary>
		/// Raised while scanning, for each project whose list is entirely skippable.
		/// </summary>
		public event EventHandler<ReportConverterEventArgs> OnProjectSkipped;

		/// <summary>
		/// ConvertProjectItems runs synchronously here, so the returned ValueTask is already
		/// complete when this method returns.
		/// </summary>
		public ValueTask<bool> RunConversionAsync(IList<IConvertableProjectItem> selectedItems)
		{
			var backupService = CreateBackupService();
			backupService.CreateBackupFiles(_convertableItems);

			return new ValueTask<bool>(ConvertProjectItems(selectedItems, _context, _ct));
		}

		/// <summary>
		/// Passes the filter and UI unchanged to the package updater, together with the stored
		/// solution.
		/// </summary>
		public Task UpdatePackagesAsync(IEnumerable<string> projectFilter, IConversionUI ui)
		{
			return _packageUpdater.UpdateAsync(_solution, projectFilter, ui);
		}

		/// <summary>
		/// Converts one project outside the wizard with a fresh context. Packages for the whole
		/// solution (filter null) are updated only when conversion returned true; otherwise the
		/// package step is reported as Ok, so Success then equals Converted.
		/// </summary>
		public async Task<ConvertProjectResult> ConvertProjectAsync(IProjectAdapter project, IConversionUI ui, CancellationToken ct = default)
		{
			var items = await GetProjectConvertionListAsync(project, ct);
			var converted = ConvertProjectItems(items, ct: ct);

			PackageUpdateResult packageUpdate;
			if (converted)
			{
				packageUpdate = await _packageUpdater.UpdateAsync(_solution, filter: null, ui);
			}
			else
			{
				packageUpdate = PackageUpdateResult.Ok();
			}

			return new ConvertProjectResult(items, converted, packageUpdate);
		}

		/// <summary>
		/// Uses one unsavedItems list for all projects, checks cancellation between projects, and
		/// skips projects whose GetItems returns null.
		/// </summary>
		private async Task<List<IConvertableProjectItem>> GetConvertibleItems(
			IEnumerable<IProjectAdapter> allprojects, CancellationToken ct = default)
		{
			var convertableItems = new List<IConvertableProjectItem>();

			var unsavedItems = new List<IProjectItemAdapter>();

			foreach (var project in allprojects)
			{
				ct.ThrowIfCancellationRequested();

				if (project.GetItems() == null)
					continue;

				var list = await GetProjectConvertionListAsync(project, unsavedItems, ct);
				// All is true for an empty list, so a project that yields no items at all is
				// reported as skipped.
				if (list.All(report => report.CanBeSkipped))
				{
					OnProjectSkipped?.Invoke(this, new ReportConverterEventArgs
					{
						ProjectName = project.Name,
					});
				}
				else
				{
					// Items whose main file path contains the ARConverterBackup marker are kept
					// out of the list shown to the user.
					convertableItems.AddRange(list.Where(item => !item.MainFile.Contains("ARConverterBackup")));
				}
			}

			// Unsaved items that produced no convertible item are saved only after every project
			// is scanned; IsSaved is checked again because the same item may have been recorded
			// more than once or saved in the meantime.
			foreach (var unsavedItem in unsavedItems)
			{
				if (!unsavedItem.IsSaved)
				{
					unsavedItem.Save();
				}
			}

			return convertableItems;
		}

		/// <summary>
		/// A missing file returns false, and any .rpx file (in any case) returns true without
		/// reading it. Otherwise Report checks the main and child files and then the children
		/// alone; an IOException during these checks also returns false.
		/// </summary>
		private bool IsConvertableReport(IProjectItemAdapter item)
		{
			string filePath = item.GetFilePath();
			if (!File.Exists(filePath))
				return false;

			try
			{
				if (filePath.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
					return true;

				var childFilePaths = GetChildFilePaths(item);
				if (Report.ContainsReportToConvert(filePath, childFilePaths))
					return true;

				if (Report.ContainsResourceToConvert(childFilePaths))
					return true;
			}
			catch (IOException)
			{
			}

			return false;
		}

		/// <summary>
		/// Children whose GetFilePath throws are skipped, so the list can be shorter than the child
		/// collection.
		/// </summary>
		private static IList<string> GetChildFilePaths(IProjectItemAdapter item)
		{
			var childFilePaths = new List<string>();
			foreach (var child in item.GetChildren())
			{
				try
				{
					childFilePaths.Add(child.GetFilePath());
				}
				catch
				{
					// child may not have a file path
				}
			}

			return childFilePaths;
		}

		/// <summary>
		/// A null default namespace becomes "Default"; a project language equal to this identifier
		/// takes the VB factory and every other language takes the C# one, with the same arguments.
		/// </summary>
		private Report CreateReportFromItem(IProjectItemAdapter rpxItem, IEnumerable<string> childFilePaths, Encoding encoding)
		{
			var filePath = rpxItem.GetFilePath();
			var projectAdapter = rpxItem.ContainingProject;
			var projectName = projectAdapter.Name;
			var projectFileName = projectAdapter.FileName;
			var projectKind = projectAdapter.Kind;
			var isWebSiteProject = WebUtils.IsWebSiteProject(projectKind);
			var projectNamespace = projectAdapter.DefaultNamespace ?? "Default";
			var language = projectAdapter.GetLanguage();
			IReportProjectManagement projectManagement = _itemFactory.CreateProjectManagement(projectAdapter);

			if (language == "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}")
			{
				return Report.CreateVBReport(filePath, childFilePaths, false,
					_svc, _uiService, encoding, projectName, projectFileName, projectKind, projectNamespace,
					isWebSiteProject, projectManagement, _codeBehindSerializer, null);
			}
			else
			{
				return Report.CreateCSharpReport(filePath, childFilePaths, false,
					_svc, _uiService, encoding, projectName, projectFileName, projectKind, projectNamespace,
					isWebSiteProject, projectManagement, _codeBehindSerializer, null);
			}
		}

		/// <summary>
		/// Recurses into folder items and skips files that do not exist or already appear as a
		/// child of a listed item. A new item also replaces earlier entries whose main file is one
		/// of its children: if A.vb was listed as a code file and A.rpx later claims A.vb as a
		/// child, the A.vb entry is removed.
		/// </summary>
		private void PopulateConversionList(IEnumerable<IProjectItemAdapter> projectItems, List<IConvertableProjectItem> convertableProjectItems, List<IProjectItemAdapter> unsavedItems)
		{
			if (projectItems == null)
				return;

			foreach (var item in projectItems)
			{
				if (IsFolderKind(item.Kind))
				{
					//recursive call for nested items
					PopulateConversionList(item.GetChildren(), convertableProjectItems, unsavedItems);
					continue;
				}

				var filePath = item.GetFilePath();
				if (!File.Exists(filePath))
					continue;

				// Only the inner loop breaks on a match; the outer loop still runs, which does not
				// change the result.
				bool alreadyInList = false;
				foreach (var convItem in convertableProjectItems)
				{
					foreach (var childPath in convItem.ChildFiles)
					{
						if (childPath == filePath)
						{
							alreadyInList = true;
							break;
						}
					}
				}
				if (alreadyInList)
					continue;

				IConvertableProjectItem convertableItem;

				if (IsConvertableReport(item))
				{
					// The encoding is taken from all files belonging to the item, the same way in
					// both branches.
					var encoding = GetEncodingForFiles(item.GetProjectItemFiles(), _encodingToWrite);
					var childFilePaths = GetChildFilePaths(item);

					// For web site projects the nested code file is looked up among the sibling
					// items passed in, and it is added only if it is not already a child path.
					if (WebUtils.IsWebSiteProject(item.ContainingProject.Kind))
					{
						var nestedItemPath = item.GetNestedCodeFilePath(projectItems);
						if (nestedItemPath != null
						&& !childFilePaths.Contains(nestedItemPath))
						{
							childFilePaths.Add(nestedItemPath);
						}
					}

					convertableItem = CreateReportFromItem(item, childFilePaths, encoding);
				}
				else
				{
					var encoding = GetEncodingForFiles(item.GetProjectItemFiles(), _encodingToWrite);

					convertableItem = CreateConvertableItem(item, encoding);
				}

				// A null result means no factory recognized the file or an IOException occurred;
				// unsaved items of this kind are collected for saving later.
				if (convertableItem == null)
				{
					if (!item.IsSaved)
						unsavedItems.Add(item);

					continue;
				}

				// on files that were determined to be converted, converter will check if it is within the child files of an added convertible item
				// if so, do not process it
				foreach (var childPath in convertableItem.ChildFiles)
				{
					foreach (var cItem in convertableProjectItems)
					{
						if (cItem.MainFile == childPath)
						{
							// The break comes right after Remove, before the enumerator moves on,
							// so at most one entry is removed for each child path.
							convertableProjectItems.Remove(cItem);
							break;
						}
					}
				}

				convertableProjectItems.Add(convertableItem);
			}
		}

		/// <summary>
		/// Checks run in order: a .asmx name, then any name ending in web.config, then a chain of
		/// factories in which the first non-null result wins and the code file factory is the final
		/// fallback. An IOException yields null.
		/// </summary>
		private IConvertableProjectItem CreateConvertableItem(IProjectItemAdapter item, Encoding itemEncoding)
		{
			try
			{
				var filepath = item.GetFilePath();
				var fileName = Path.GetFileName(filepath);
				if (fileName.EndsWith(".ASMX", StringComparison.InvariantCultureIgnoreCase))
				{
					return new AsmxFile(_processingMode,
						item.GetFilePath(),
						item.ContainingProject?.Name,
						item.ContainingProject?.FileName,
						item.ContainingProject?.Kind);
				}
				else if (fileName.EndsWith("web.config", StringComparison.InvariantCultureIgnoreCase))
				{
					return _itemFactory.CreateWebConfigFile(_processingMode, item, itemEncoding);
				}
				else
				{
					return _itemFactory.CreateWebFile(_processingMode, item, itemEncoding)
					?? TryCreateXamlItem(item, filepath, itemEncoding)
					?? TryCreateConfigItem(item, filepath, itemEncoding)
					?? TryCreateRdlxItem(item, filepath, itemEncoding)
					?? TryCreatePackageJsonItem(item, filepath, itemEncoding)
					?? _itemFactory.CreateCodeFile(_processingMode, item, _uiService, itemEncoding);
				}
			}
			catch (IOException)
			{
				// continues
			}

			return null;
		}

		/// <summary>
		/// Unlike GetChildFilePaths, this does not catch an exception thrown by a child's
		/// GetFilePath.
		/// </summary>
		private static IConvertableProjectItem TryCreateXamlItem(IProjectItemAdapter item, string filePath, Encoding encoding)
		{
			var childFilePaths = item.GetChildren().Select(x => x.GetFilePath()).ToList();
			return XamlFile.TryCreate(filePath, item.ContainingProject.Name, item.ContainingProject.FileName, item.ContainingProject.Kind, childFilePaths, encoding, AssemblyNameMapper.MapAssembly);
		}

		private static IConvertableProjectItem TryCreateConfigItem(IProjectItemAdapter item, string filePath, Encoding encoding)
		{
			var childFilePaths = item.GetChildren().Select(x => x.GetFilePath()).ToList();
			return ActiveReportsConfigurationFile.TryCreate(filePath, item.ContainingProject.Name, item.ContainingProject.FileName, item.ContainingProject.Kind, childFilePaths, encoding);
		}

		/// <summary>
		/// Accepts only .rdl, .rdlx and .rdlx-master, in any case; anything else returns null so
		/// the chain moves on.
		/// </summary>
		private static IConvertableProjectItem TryCreateRdlxItem(IProjectItemAdapter item, string filePath, Encoding encoding)
		{
			if (!filePath.EndsWith(".RDL", StringComparison.InvariantCultureIgnoreCase) &&
				!filePath.EndsWith(".RDLX", StringComparison.InvariantCultureIgnoreCase) &&
				!filePath.EndsWith(".RDLX-MASTER", StringComparison.InvariantCultureIgnoreCase))
				return null;

			return new RdlxReport(filePath, item.ContainingProject.Name, item.ContainingProject.FileName, item.ContainingProject.Kind, encoding, ArReportConverterHelpers.DefaultConverterCodepage);
		}

		/// <summary>
		/// The encoding passed in is not used; the file's own encoding is detected again with false
		/// as the second argument. The last argument is the lower-cased text before the first dot
		/// of the running assembly's full name, so "Foo.Bar, Version=..." gives "foo".
		/// </summary>
		private static IConvertableProjectItem TryCreatePackageJsonItem(IProjectItemAdapter item, string filePath, Encoding encoding)
		{
			if (!IsConvertiblePackageJson(filePath))
				return null;

			return new PackagesJsonFile(
				filePath,
				item.ContainingProject.Name,
				item.ContainingProject.FileName,
				item.ContainingProject.Kind,
				ArReportConverterHelpers.GetEncodingForFile(filePath, false),
				InstallationPack.PackageSuffix,
				InstallationPack.JsViewerVersion ?? string.Empty,
				InstallationPack.WebDesignerVersion ?? string.Empty,
				Assembly.GetExecutingAssembly().FullName.Split('.')[0].ToLower());
		}

		/// <summary>
		/// The name must be package.json in any case, and no path segment may be node_modules:
		/// app/package.json is accepted and app/node_modules/x/package.json is not.
		/// </summary>
		internal static bool IsConvertiblePackageJson(string filePath)
		{
			if (string.IsNullOrEmpty(filePath) || !string.Equals(Path.GetFileName(filePath), "package.json", StringComparison.OrdinalIgnoreCase))
				return false;

			var directorySegments = filePath.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
			return !directorySegments.Any(segment => string.Equals(segment, "node_modules", StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Returns the common detected encoding and falls back to the default on any mismatch, on
		/// an empty list, or when nothing is detected. Two UTF-16 files give UTF-16, while UTF-16
		/// plus UTF-8 gives the default. A null detection counts as a mismatch only after a
		/// non-null one has been seen.
		/// </summary>
		internal static Encoding GetEncodingForFiles(IEnumerable<string> fileNames, Encoding defaultEncoding)
		{
			Encoding encoding = null;

			// for a multifile item, if all files do not share the same encoding, no encoding will be selected, and files will be saved in utf-8
			foreach (var file in fileNames)
			{
				var curEncoding = ArReportConverterHelpers.GetEncodingForFile(file, true);

				if (encoding == null)
				{
					encoding = curEncoding;
				}
				else if (!Equals(encoding, curEncoding))
				{
					return defaultEncoding;
				}
			}

			// if current encoding is default, null is not a valid value to return
			return encoding ?? defaultEncoding;
		}

		/// <summary>
		/// Items of these two kinds are treated as folders, so PopulateConversionList walks their
		/// children instead of treating them as files.
		/// </summary>
		private static bool IsFolderKind(string itemKind)
		{
			return itemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" || itemKind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
		}

		/// <summary>
		/// Gets the list of all items in the project that should be converted.
		/// </summary>
		public async Task<IList<IConvertableProjectItem>> GetProjectConvertionListAsync(IProjectAdapter project, CancellationToken ct = default)
		{
			return await GetProjectConvertionListAsync(project, new List<IProjectItemAdapter>(), ct);
		}

		/// <summary>
		/// The project-level task is inserted at index 0 when any item cannot be skipped or when
		/// the factory says the project needs conversion, so ConvertProjectItems runs it before the
		/// project's items.
		/// </summary>
		internal async Task<IList<IConvertableProjectItem>> GetProjectConvertionListAsync(IProjectAdapter project, List<IProjectItemAdapter> unsavedItems, CancellationToken ct = default)
		{
			var convertableItems = new List<IConvertableProjectItem>();

			PopulateConversionList(project.GetItems(), convertableItems, unsavedItems);

			bool shouldConvert = await _taskFactory.IsProjectShouldBeConvertedAsync(project);
			bool isAnyItemToConvert = convertableItems.Any(x => !x.CanBeSkipped);
			if (isAnyItemToConvert || shouldConvert)
			{
				// We have to update packaging for projects with our assemblies regardless of whether there are reports or not
				// because assembly can be a dependency of another project which uses AR
				var convertProjectTask = await _taskFactory.CreateAsync(project);
				convertableItems.Insert(0, convertProjectTask);
			}

			return convertableItems;
		}

		/// <summary>
		/// A null list throws; a refused backup, or a list that is empty or fully skippable,
		/// returns false. Each item is modified with change events suppressed for its files, and a
		/// failing item is reported and the loop continues. An exception outside the items,
		/// including cancellation, is shown and returns false.
		/// </summary>
		public bool ConvertProjectItems(IList<IConvertableProjectItem> projectItems, ConversionContext context = null, CancellationToken ct = default)
		{
			if (projectItems == null)
				throw new ArgumentNullException(nameof(projectItems));


			//backup projects
			var backupService = CreateBackupService();
			if (!backupService.CanBackupAll(projectItems)
			    && !_uiService.ShowConfirmation(MsgCannotBackup, MsgConverterCaption))
				return false;

			if (projectItems.All(report => report.CanBeSkipped))
				return false;

			try
			{
				if (context == null)
					context = CreateContext();

				// The name lookup is built once here and rebuilt only after a project-level task.
				var projectsByName = BuildProjectsByName();

				for (int index = 0; index < projectItems.Count; index++)
				{
					ct.ThrowIfCancellationRequested();

					//fire prepare for upgrade
					string projectName = projectItems[index].ProjectName;

					ReportConverterEventArgs itemEventInfo = new ReportConverterEventArgs()
					{
						ProjectName = projectName,
						ItemName = projectItems[index].GetDisplayName(),
						ItemIndex = index + 1,
						ItemsCount = projectItems.Count,
					};

					OnItemProccessing?.Invoke(this, itemEventInfo);

					try
					{
						projectsByName.TryGetValue(projectName, out var proj);
						if (proj != null)
						{
							// The value is discarded; only the act of reading the property matters
							// here.
							_ = proj.HasCodeModel;
						}

						var filesToSuppressChangeEvents = new[] { projectItems[index].MainFile }
							.Concat(projectItems[index].ChildFiles)
							.Where(f => !string.IsNullOrEmpty(f));

						bool cont;
						using (_fs.SuppressFileChanges(filesToSuppressChangeEvents))
						{
							cont = projectItems[index].Modify(context, ct);
						}

						// Modify returning false stops the loop, but the method still calls
						// Complete and returns true.
						if (!cont)
							break;

						//fire success
						OnItemProccessed?.Invoke(this, itemEventInfo);

						// After a project-level task the lookup is rebuilt from the solution, so
						// later items get a freshly fetched adapter instead of one from before
						// that task.
						if (projectItems[index] is IProjectConversionTask)
						{
							projectsByName = BuildProjectsByName();
						}
					}
					catch (Exception e)
					{
						_uiService.ShowError(e, string.Format(MsgFailedToConvert, projectItems[index], e.Message));
						itemEventInfo.Error = e;

						// fire fail
						OnFail?.Invoke(this, itemEventInfo);
					}
				}

				// Runs once after the loop, also after an early break, but not when the outer
				// catch is reached.
				context.Complete();
			}
			catch (Exception e)
			{
				_uiService.ShowError(e);
				return false;
			}

			return true; //all done
		}

		/// <summary>
		/// Matching ignores case; projects without a name are left out, and when two projects share
		/// a name the first one found wins.
		/// </summary>
		private Dictionary<string, IProjectAdapter> BuildProjectsByName()
		{
			var projectsByName = new Dictionary<string, IProjectAdapter>(StringComparer.OrdinalIgnoreCase);
			foreach (var p in GetAllProjects(_solution))
			{
				if (!string.IsNullOrEmpty(p.Name) && !projectsByName.ContainsKey(p.Name))
					projectsByName[p.Name] = p;
			}

			return projectsByName;
		}
	}

	/// <summary>
	/// Result of ConvertProjectAsync: the items that were considered, whether conversion ran to
	/// completion, and the outcome of the package update.
	/// </summary>
	public sealed class ConvertProjectResult
	{
		public ConvertProjectResult(IList<IConvertableProjectItem> items, bool converted, PackageUpdateResult packageUpdate)
		{
			Items = items;
			Converted = converted;
			PackageUpdate = packageUpdate;
		}

		public IList<IConvertableProjectItem> Items { get; }

		public bool Converted { get; }

		public PackageUpdateResult PackageUpdate { get; }

		/// <summary>
		/// Both conversion and package update must succeed; when nothing was converted, the package
		/// result is Ok, so this equals Converted.
		/// </summary>
		public bool Success => Converted && PackageUpdate.Success;
	}
}
