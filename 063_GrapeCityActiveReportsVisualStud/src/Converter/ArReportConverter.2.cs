/*
 * Collects the supported projects of a solution, builds a list of convertible items for each
 * (report files, web, config, XAML, RDL, package.json and code files, plus a project-level task),
 * shows that list in a conversion UI, and then converts the items chosen there. RunConverterAsync
 * gathers the projects and hands them to ProcessProjectsAsync. That method stores the item list, a
 * new ConversionContext and the cancellation token in fields, and wires the converter's events to
 * the UI's logging handlers before showing the UI. RunConversionAsync reads those fields, so it
 * only works after ProcessProjectsAsync has run. It backs up the whole stored list and then
 * converts the selection in order, with file-change notifications suppressed for each item's files
 * while that item is modified.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References;
using GrapeCity.ActiveReports.VisualStudio.Core.Converter.Tools;
using GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Hands itself to the UI factory in ProcessProjectsAsync, so the created UI receives this
    /// instance as its conversion runner.
    /// </summary>
    public class ArReportConverter : IDisposable, IConversionRunner
    {
        /// <summary>
        /// Written into every ConversionContext, and also the fallback encoding when a project
        /// item's files disagree on encoding or report none.
        /// </summary>
        private readonly Encoding _encodingToWrite = Encoding.UTF8;

        /// <summary>
        /// Raised in ConvertProjectItems after an item's Modify returns true; OnItemProccessing is
        /// raised before each item and OnFail when an item throws.
        /// </summary>
        public event EventHandler<ReportConverterEventArgs> OnItemProccessed;
        public event EventHandler<ReportConverterEventArgs> OnItemProccessing;
        public event EventHandler<ReportConverterEventArgs> OnFail;
        /// <summary>
        /// Raised while the lists are gathered, for each project whose items can all be skipped;
        /// that project's items are left out of the list.
        /// </summary>
        public event EventHandler<ReportConverterEventArgs> OnProjectSkipped;

        private const string MsgNoProjects = "There are no projects in the solution.";

        private const string MsgConverterCaption = "ActiveReports Upgrade tool";

        /// <summary>
        /// Shown as a yes/no confirmation when the backup service reports that not every item can
        /// be backed up; answering no makes ConvertProjectItems return false before anything is
        /// modified.
        /// </summary>
        private const string MsgCannotBackup = @"Converter cannot create backup copies for all files in the list. Possible reason is that the reports are deployed to Web Site.
Continue upgrading without backup copies for converted files?";

        /// <summary>
        /// Placeholder {0} receives the item object itself, formatted through its string form, and
        /// {1} receives the exception message.
        /// </summary>
        private const string MsgFailedToConvert = "Exception thrown while upgrading {0} project. Reason: {1}";

        private readonly ISolutionAdapter _solution;
        private readonly IConverterUIService _uiService;
        private readonly IConvertProjectTaskFactory _taskFactory;
        private readonly IConvertableItemFactory _itemFactory;
        private readonly IConversionUIFactory _uiFactory;
        private readonly IPackageUpdater _packageUpdater;
        private readonly IBackupFileSystem _backupFileSystem;
        /// <summary>
        /// Passed to every report created from an .rpx item; a new empty container is used when the
        /// caller gives none.
        /// </summary>
        private readonly ServiceContainer _svc;
        private readonly ProcessingMode _processingMode;
        private readonly ICodeBehindSerializer _codeBehindSerializer;
        /// <summary>
        /// Used only to suppress file-change notifications for an item's main and child files while
        /// that item is modified.
        /// </summary>
        private readonly IFileSystemService _fs;

        /// <summary>
        /// These four fields stay null or default until ProcessProjectsAsync assigns them;
        /// RunConversionAsync reads them later, when the UI calls back.
        /// </summary>
        private IList<IConvertableProjectItem> _convertableItems;
        private ConversionContext _context;
        private CancellationToken _ct;
        private IConversionUI _currentUI;

        /// <summary>
        /// Seven dependencies are required and throw ArgumentNullException when null. The
        /// code-behind serializer may stay null and is passed through unchanged, while the service
        /// container and the file-system service get default instances.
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
            _svc = serviceContainer ?? (new ServiceContainer());
            _fs = fileSystemService ?? new FileSystemService();
        }

        /// <summary>
        /// Returns a new context on each call; ConvertProjectItems creates its own when the caller
        /// passes none.
        /// </summary>
        ConversionContext CreateContext()
        {
            return new ConversionContext(_encodingToWrite, _uiService);
        }

        /// <summary>
        /// Builds a new backup service on each call; it serves both the CanBackupAll check and the
        /// actual backup of files.
        /// </summary>
        BackupService CreateBackupService()
        {
            return new BackupService(_uiService, _backupFileSystem);
        }

        public void Dispose()
        {
        }

        public async Task RunConverterAsync(CancellationToken ct = default)
        {
            // GetProjects is checked for null here because GetAllProjects enumerates its result
            // without a null check.
            var projects = _solution.GetProjects() != null ? GetAllProjects(_solution) : null;

            // With no supported projects, only a message box is shown and no UI is created.
            if (projects == null || !projects.Any())
            {
                _uiService.ShowMessage(MsgNoProjects, MsgConverterCaption);
                return;
            }

            await ProcessProjectsAsync(projects, ct);
        }

        /// <summary>
        /// Returns all supported projects from the specified solution, including projects nested inside solution folders.
        /// </summary>
        /// <param name="solution">Solution instance</param>
        /// <returns>All supported projects inside given solution</returns>
        public static IProjectAdapter[] GetAllProjects(ISolutionAdapter solution)
        {
            // A null solution gives an empty array rather than an exception.
            if (solution == null)
            {
                return Array.Empty<IProjectAdapter>();
            }

            var allProjects = new List<IProjectAdapter>();
            var projects = solution.GetProjects();
            foreach (var project in projects)
            {
                // A supported project is taken as it is and its items are not searched. Any other
                // top-level entry is searched through its items for nested projects.
                if (IsSupportedProject(project.Kind))
                {
                    allProjects.Add(project);
                }
                else
                {
                    var childItems = GetAllProjectsFromItems(project.GetItems());
                    if (childItems.Count > 0)
                    {
                        allProjects.AddRange(childItems);
                    }
                }
            }

            return allProjects.ToArray();
        }

        /// <summary>
        /// Walks items recursively. An item with a sub-project either contributes that project,
        /// when its kind is supported, or is searched through the sub-project's items. Any other
        /// item is searched through its children. Null items or null children add nothing.
        /// </summary>
        private static List<IProjectAdapter> GetAllProjectsFromItems(IEnumerable<IProjectItemAdapter> items)
        {
            var projectList = new List<IProjectAdapter>();
            if (items == null)
            {
                return projectList;
            }

            foreach (var item in items)
            {
                if (item.SubProject != null)
                {
                    if (IsSupportedProject(item.SubProject.Kind))
                    {
                        projectList.Add(item.SubProject);
                    }
                    else
                    {
                        var childItems = GetAllProjectsFromItems(item.SubProject.GetItems());
                        if (childItems.Count > 0)
                        {
                            projectList.AddRange(childItems);
                        }
                    }
                }
                else
                {
                    var children = item.GetChildren();
                    if (children != null)
                    {
                        var childItems = GetAllProjectsFromItems(children);
                        if (childItems.Count > 0)
                        {
                            projectList.AddRange(childItems);
                        }
                    }
                }
            }

            return projectList;
        }

        /// <summary>
        /// Guid equality compares values, so the mixed upper and lower case in these literals has
        /// no effect on matching.
        /// </summary>
        private static readonly HashSet<Guid> _supportedProjectKinds = new()
            {
                new("{E24C65DC-7377-472B-9ABA-BC803B73C61A}"),
                new("{349c5851-65df-11da-9384-00065b846f21}"),
                new("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}"),
                new("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}")
            };

        private static bool IsSupportedProject(Guid projectKind)
        {
            return _supportedProjectKinds.Contains(projectKind);
        }

        /// <summary>
        /// Null or empty kinds count as unsupported; any other string is parsed with the Guid
        /// constructor, which throws FormatException if the text is not a GUID.
        /// </summary>
        private static bool IsSupportedProject(string projectKind)
        {
            return !string.IsNullOrEmpty(projectKind) && IsSupportedProject(new Guid(projectKind));
        }

        async Task ProcessProjectsAsync(IEnumerable<IProjectAdapter> projects, CancellationToken ct = default)
        {
            // Falls back to the first project's file when the solution has no full name. For
            // example, a project at C:\src\App\App.csproj gives the directory C:\src\App. If no
            // path is found at all, an empty string is passed to the UI.
            var solutionPath = string.IsNullOrEmpty(_solution.FullName) ? projects.FirstOrDefault()?.FullName : _solution.FullName;
            var solutionDir = solutionPath != null ? new FileInfo(solutionPath).Directory.FullName : string.Empty;

            // The fields are filled before the UI is created, so a callback from the UI into
            // RunConversionAsync finds the list, the context and the token already set.
            _convertableItems = await GetConvertibleItems(projects, ct);
            _context = CreateContext();
            _ct = ct;
            
            var ui = _uiFactory.Create(_convertableItems, this, solutionDir);
            _currentUI = ui;
            // Each converter event, and the context's target-framework event, is routed to the
            // matching logging method of the UI just created.
            OnItemProccessed += ui.LogItemConverted;
            OnFail += ui.LogItemFail;
            OnItemProccessing += ui.LogItemConverting;
            OnProjectSkipped += ui.LogProjectSkipped;
            _context.OnTargetFrameworkUpdated += ui.LogTargetFrameworkUpdated;

            ui.Show();
        }

        /// <summary>
        /// Backs up every gathered item, not just the selected ones, and only then converts the
        /// selection. The conversion runs synchronously, and its bool result is wrapped in a
        /// completed ValueTask.
        /// </summary>
        public ValueTask<bool> RunConversionAsync(IList<IConvertableProjectItem> selectedItems)
        {
            CreateBackupService().CreateBackupFiles(_convertableItems);
            return new ValueTask<bool>(ConvertProjectItems(selectedItems, _context, _ct));
        }

        /// <summary>
        /// Delegates straight to the package updater, passing the solution, the project filter and
        /// the UI that reports progress.
        /// </summary>
        public Task UpdatePackagesAsync(IEnumerable<string> projectFilter, IConversionUI ui)
        {
            return _packageUpdater.UpdateAsync(_solution, projectFilter, ui);
        }

        /// <summary>
        /// Unsaved items are collected across all projects and saved only after every project has
        /// been scanned. Cancellation is checked before each project.
        /// </summary>
        private async Task<List<IConvertableProjectItem>> GetConvertibleItems(IEnumerable<IProjectAdapter> allprojects, CancellationToken ct = default)
        {
            var convertableItems = new List<IConvertableProjectItem>();
            var unsavedItems = new List<IProjectItemAdapter>();

            foreach (var project in allprojects)
            {
                ct.ThrowIfCancellationRequested();
                if (project.GetItems() != null)
                {
                    var list = await GetProjectConvertionListAsync(project, unsavedItems, ct);
                    // All returns true for an empty list too, so a project that yields no items
                    // raises OnProjectSkipped.
                    if (list.All(report => report.CanBeSkipped))
                    {
                        OnProjectSkipped?.Invoke(this, new ReportConverterEventArgs {ProjectName = project.Name});
                    }
                    else
                    {
                        // Items whose main file path contains "ARConverterBackup" are dropped from
                        // the list.
                        convertableItems.AddRange(list.Where(item => !item.MainFile.Contains("ARConverterBackup")));                        
                    }
                }
            }

            foreach (var item in unsavedItems)
            {
                // IsSaved is checked again here because an item may have been saved after it was
                // recorded.
                if (!item.IsSaved)
                {
                    item.Save();
                }
            }

            return convertableItems;
        }

        /// <summary>
        /// Returns true for an existing .rpx file (any case) without reading it. For other files
        /// the decision is left to the Report checks, given the item's child file paths. A missing
        /// file or an IOException during those checks gives false.
        /// </summary>
        private bool IsConvertableReport(IProjectItemAdapter item)
        {
            var rpxFilePath = item.GetFilePath();

            if (!File.Exists(rpxFilePath))
            {
                return false;
            }

            try
            {
                if (rpxFilePath.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }

                IList<string> childFilePaths = GetChildFilePaths(item);

                if (Report.ContainsReportToConvert(rpxFilePath, childFilePaths))
                {
                    return true;
                }

                if (Report.ContainsResourceToConvert(childFilePaths))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                // ignore converting
            }

            return false;
        }

        /// <summary>
        /// Null children give an empty list, and any exception from one child's GetFilePath skips
        /// only that child, so the remaining paths are still returned.
        /// </summary>
        private static IList<string> GetChildFilePaths(IProjectItemAdapter item)
        {
            var childFilePaths = new List<string>();
            foreach (var i in item.GetChildren() ?? Enumerable.Empty<IProjectItemAdapter>())
            {
                try
                {
                    childFilePaths.Add(i.GetFilePath());
                }
                catch
                {
                    // ignored
                }
            }

            return childFilePaths;
        }

        /// <summary>
        /// Collects the containing project's name, file, kind, namespace ("Default" when null),
        /// web-site flag and project management for the report. The project's language string picks
        /// the factory.
        /// </summary>
        private Report CreateReportFromItem(IProjectItemAdapter rpxItem, IEnumerable<string> childFilePaths, Encoding encoding)
        {
            var rpxFilePath = rpxItem.GetFilePath();
            var projectAdapter = rpxItem.ContainingProject;
            var projectName = projectAdapter.Name;
            var projectFileName = projectAdapter.FileName;
            var projectKind = projectAdapter.Kind;
            var isWebSite = WebUtils.IsWebSiteProject(projectKind);
            var projectNamespace = projectAdapter.DefaultNamespace ?? "Default";
            var language = projectAdapter.GetLanguage();
            var projectManagement = _itemFactory.CreateProjectManagement(projectAdapter);

            // Only this one language GUID selects the VB report; every other value, including
            // null, produces a C# report.
            if (language == "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}")
                return Report.CreateVBReport(rpxFilePath, childFilePaths, false, _svc, _uiService, encoding, projectName, projectFileName, projectKind, projectNamespace, isWebSite, projectManagement, _codeBehindSerializer);

            return Report.CreateCSharpReport(rpxFilePath, childFilePaths, false, _svc, _uiService, encoding, projectName, projectFileName, projectKind, projectNamespace, isWebSite, projectManagement, _codeBehindSerializer);
        }

        /// <summary>
        /// Fills the list in project order, recursing into folder items. Paths that are already
        /// listed as a child file of an earlier item are skipped. A new item takes over any earlier
        /// item whose main file is one of its child files, so the result depends on the order of
        /// the items in the project.
        /// </summary>
        private void PopulateConversionList(
            IEnumerable<IProjectItemAdapter> projectItems,
            List<IConvertableProjectItem> convertableProjectItems,
            List<IProjectItemAdapter> unsavedItems)
        {
            if (projectItems == null)
            {
                return;
            }

            foreach (var i in projectItems)
            {
                if (IsFolderKind(i.Kind))
                {
                    PopulateConversionList(i.GetChildren(), convertableProjectItems, unsavedItems);
                }
                else
                {
                    var itemPath = i.GetFilePath();

                    if (!File.Exists(itemPath))
                    {
                        continue;
                    }

                    var isAssignedForConversion = false;
                    // The break below exits only the inner loop, so the outer loop keeps scanning;
                    // the flag stays true once it is set.
                    foreach (var convertableItem in convertableProjectItems)
                    {
                        foreach (var childFile in convertableItem.ChildFiles)
                        {
                            if (childFile == itemPath)
                            {
                                isAssignedForConversion = true;
                                break;
                            }
                        }
                    }

                    if (isAssignedForConversion)
                    {
                        continue;
                    }

                    IConvertableProjectItem item;
                    if (IsConvertableReport(i))
                    {
                        var encoding = GetEncodingForFiles(i.GetProjectItemFiles(), _encodingToWrite);
                        var childFilePaths = GetChildFilePaths(i);
                        // For web-site projects, the code file found among the sibling items is
                        // added as a child when it is not already listed, so it is handled
                        // together with the report.
                        if (WebUtils.IsWebSiteProject(i.ContainingProject.Kind))
                        {
                            var codeFilePath = i.GetNestedCodeFilePath(projectItems);
                            if (codeFilePath != null && !childFilePaths.Contains(codeFilePath))
                            {
                                childFilePaths.Add(codeFilePath);
                            }
                        }
                        item = CreateReportFromItem(i, childFilePaths, encoding);
                    }
                    else
                    {
                        item = CreateConvertableItem(i, GetEncodingForFiles(i.GetProjectItemFiles(), _encodingToWrite));
                    }

                    // Null means no handler took the file or an IOException occurred; unsaved
                    // items of this kind are recorded so GetConvertibleItems can save them later.
                    if (item == null)
                    {
                        if (!i.IsSaved)
                        {
                            unsavedItems.Add(i);
                        }

                        continue;
                    }

                    // Example: if Form1.cs was listed earlier as a code item and Form1.rpx now
                    // lists Form1.cs as a child file, the code item is removed and only the report
                    // remains.
                    foreach (var file in item.ChildFiles)
                    {
                        foreach (var convertableItem in convertableProjectItems)
                        {
                            if (convertableItem.MainFile == file)
                            {
                                convertableProjectItems.Remove(convertableItem);
                                // The break is required because the list was just changed, and
                                // continuing the foreach would throw InvalidOperationException. It
                                // also means that at most one earlier item is removed per child
                                // file.
                                break;
                            }
                        }
                    }

                    convertableProjectItems.Add(item);
                }
            }
        }

        /// <summary>
        /// .asmx files and files ending in web.config get dedicated items. Every other file goes
        /// through a chain of factories in which the first non-null result wins, with a code-file
        /// item as the last resort. An IOException from any of them yields null.
        /// </summary>
        private IConvertableProjectItem CreateConvertableItem(IProjectItemAdapter item, Encoding itemEncoding)
        {
            try
            {
                var filePath = item.GetFilePath();
                var fileName = Path.GetFileName(filePath);
                if (fileName.EndsWith(".ASMX", StringComparison.InvariantCultureIgnoreCase))
                {
                    return new AsmxFile(_processingMode, item.GetFilePath(), item.ContainingProject?.Name, item.ContainingProject?.FileName, item.ContainingProject?.Kind);
                }
                else if (fileName.EndsWith("web.config", StringComparison.InvariantCultureIgnoreCase))
                {
                    return _itemFactory.CreateWebConfigFile(_processingMode, item, itemEncoding);
                }
                else
                {
                    return _itemFactory.CreateWebFile(_processingMode, item, itemEncoding)
                        ?? TryCreateXamlItem(item, filePath, itemEncoding)
                        ?? TryCreateConfigItem(item, filePath, itemEncoding)
                        ?? TryCreateRdlxItem(item, filePath, itemEncoding)
                        ?? TryCreatePackageJsonItem(item, filePath, itemEncoding)
                        ?? _itemFactory.CreateCodeFile(_processingMode, item, _uiService, itemEncoding);
                }
            }
            catch (IOException)
            {
            }

            return null;
        }

        /// <summary>
        /// Passes the paths of the item's children and the assembly-name mapping function to
        /// XamlFile.TryCreate, which returns null when it does not take the file.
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
        /// Matches the .rdl, .rdlx and .rdlx-master endings in any case; other files return null so
        /// the chain moves on.
        /// </summary>
        private static IConvertableProjectItem TryCreateRdlxItem(IProjectItemAdapter item, string filePath, Encoding encoding)
        {
            if (!(filePath.EndsWith(".RDL", StringComparison.InvariantCultureIgnoreCase) ||
                filePath.EndsWith(".RDLX", StringComparison.InvariantCultureIgnoreCase) ||
                filePath.EndsWith(".RDLX-MASTER", StringComparison.InvariantCultureIgnoreCase)))
            {
                return null;
            }

            return new RdlxReport(filePath, item.ContainingProject.Name, item.ContainingProject.FileName, item.ContainingProject.Kind, encoding, ArReportConverterHelpers.DefaultConverterCodepage);
        }

        private static IConvertableProjectItem TryCreatePackageJsonItem(IProjectItemAdapter item, string filePath, Encoding encoding)
        {
            if (!filePath.EndsWith("package.json", StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            // Encoding is detected directly from this file, ignoring the encoding passed in. The
            // last argument is the lowercased first dot-separated part of the executing assembly's
            // full name; for example, "Acme.Tools, Version=..." gives "acme".
            var codepage = ArReportConverterHelpers.GetEncodingForFile(filePath, false);
            return new PackagesJsonFile(filePath, item.ContainingProject.Name, 
                item.ContainingProject.FileName, item.ContainingProject.Kind, codepage, InstallationPack.PackageSuffix,
                InstallationPack.JsViewerVersion ?? string.Empty, 
                InstallationPack.WebDesignerVersion ?? string.Empty, Assembly.GetExecutingAssembly().FullName.Split('.')[0].ToLower());
        }

        /// <summary>
        /// Returns the shared encoding when every file reports the same one, and the default as
        /// soon as two files differ or when the sequence is empty. For example, two UTF-8 files
        /// give UTF-8, while one UTF-8 file and one ANSI file give the default.
        /// </summary>
        private static Encoding GetEncodingForFiles(IEnumerable<string> fileNames, Encoding defaultEncoding)
        {
            Encoding result = null;
            foreach (var fileName in fileNames)
            {
                var itemEncoding = ArReportConverterHelpers.GetEncodingForFile(fileName, keepDefaultEncodingIfASCII:true);
                if (result == null)
                {
                    result = itemEncoding;
                }
                else if (!Equals(result, itemEncoding))
                {
                    return defaultEncoding;
                }
            }

            return result ?? defaultEncoding;
        }

        /// <summary>
        /// Compares the kind as a plain string, so both the letter case and the brace format must
        /// match exactly, unlike the Guid-based project check.
        /// </summary>
        static bool IsFolderKind(string itemKind)
        {
            return itemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" || itemKind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
        }

        /// <summary>
        /// Public overload that passes a fresh list for unsaved items, so items found unsaved here
        /// are not saved afterwards.
        /// </summary>
        public async Task<IList<IConvertableProjectItem>> GetProjectConvertionListAsync(IProjectAdapter project, CancellationToken ct = default)
        {
            return await GetProjectConvertionListAsync(project, new List<IProjectItemAdapter>(), ct);
        }

        internal async Task<IList<IConvertableProjectItem>> GetProjectConvertionListAsync(IProjectAdapter project, List<IProjectItemAdapter> unsavedItems, CancellationToken ct = default)
        {
            var convertableItems = new List<IConvertableProjectItem>();

            PopulateConversionList(project.GetItems(), convertableItems, unsavedItems);

            // The factory can ask for a project task even when every file item could be skipped.
            var needTask = await _taskFactory.IsProjectShouldBeConvertedAsync(project);

            if (convertableItems.Any(x => !x.CanBeSkipped) || needTask)
            {
                var item = await _taskFactory.CreateAsync(project);
                // The project task is inserted first, so it runs before that project's files;
                // ConvertProjectItems rebuilds its project lookup after running it.
                convertableItems.Insert(0, item);
            }

            return convertableItems;
        }

        public bool ConvertProjectItems(IList<IConvertableProjectItem> projectItems, ConversionContext context = null, CancellationToken ct = default)
        {
            if (projectItems == null)
            {
                throw new ArgumentNullException(nameof(projectItems));
            }

            // The backup check comes first, so if the user declines, nothing is converted, even
            // when every item could be skipped.
            if (!CreateBackupService().CanBackupAll(projectItems) && !_uiService.ShowConfirmation(MsgCannotBackup, MsgConverterCaption))
            {
                return false;
            }

            if (projectItems.All(report => report.CanBeSkipped))
            {
                return false;
            }

            try
            {
                if (context == null)
                {
                    context = CreateContext();
                }

                // Maps names to top-level solution projects only; nested projects are not looked
                // up here.
                var byName = BuildProjectsByName();

                for (int i = 0; i < projectItems.Count; i++)
                {
                    // A cancellation raised here is outside the per-item try block, so the outer
                    // catch reports it and the method returns false.
                    ct.ThrowIfCancellationRequested();

                    var projectName = projectItems[i].ProjectName;

                    var args = new ReportConverterEventArgs() { ProjectName = projectName, ItemName = projectItems[i].GetDisplayName(), ItemIndex = i + 1, ItemsCount = projectItems.Count };
                    OnItemProccessing?.Invoke(this, args);
                    try
                    {
                        // An unknown project name leaves project null, and the following read is
                        // then skipped.
                        if (!byName.TryGetValue(projectName, out var project))
                        {
                            project = null;
                        }
                        _ = project?.HasCodeModel;

                        // The main file and the child files are collected, with empty paths
                        // removed, so notifications are suppressed only for real paths.
                        var suspendedFiles = new[] { projectItems[i].MainFile }
                            .Concat(projectItems[i].ChildFiles)
                            .Where(f => !string.IsNullOrEmpty(f));
                        bool converted;
                        // Disposing the returned scope ends the suppression even when Modify
                        // throws.
                        using (_fs.SuppressFileChanges(suspendedFiles))
                        {
                            converted = projectItems[i].Modify(context, ct);
                        }
                        // A false result stops the whole loop, and the remaining items are not
                        // processed. The context is still completed and the method still returns
                        // true.
                        if (!converted)
                        {
                            break;
                        }

                        OnItemProccessed?.Invoke(this, args);

                        // Running a project conversion task can change the solution's projects, so
                        // the lookup is rebuilt for the items that follow.
                        if (projectItems[i] is IProjectConversionTask)
                        {
                            byName = BuildProjectsByName();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing item is reported and logged through OnFail, and the loop moves
                        // on to the next item. An OperationCanceledException thrown inside Modify
                        // is also caught here, and cancellation then surfaces at the next loop
                        // check.
                        _uiService.ShowError(ex, string.Format(MsgFailedToConvert, projectItems[i], ex.Message));

                        args.Error = ex;
                        OnFail?.Invoke(this, args);
                    }
                }

                // Reached only when the loop ends normally, including after a break; an exception
                // escaping the loop skips it.
                context.Complete();
            }
            catch (Exception exception)
            {
                _uiService.ShowError(exception);
                return false;
            }

            return true;
        }

        private Dictionary<string, IProjectAdapter> BuildProjectsByName()
        {
            // Names are compared case-insensitively. The first project with a given name wins,
            // later duplicates are ignored, and projects with empty names are left out.
            var byName = new Dictionary<string, IProjectAdapter>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in _solution.GetProjects())
            {
                if (!string.IsNullOrEmpty(p.Name) && !byName.ContainsKey(p.Name))
                {
                    byName[p.Name] = p;
                }
            }
            return byName;
        }
    }
}
