/*
 * Finds every supported project in the open solution, builds a list of files that need converting,
 * and shows a dialog that converts them and updates their NuGet packages. RunConverterAsync
 * collects projects and hands them to ProcessProjectsAsync. ProcessProjectsAsync gathers
 * per-project lists through PopulateConversionList and wires this class's events and the package
 * and reference managers into the dialog. The dialog calls back into ConvertProjectItemsAsync,
 * which backs files up and modifies each item in order, and UpdatePackagesAsync. InitializeAsync
 * must finish before any path that touches the package manager.
 */
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Diagnostics;
using GrapeCity.ActiveReports.VisualStudio.DI;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Dialogs;
using GrapeCity.ActiveReports.VisualStudio.Dialogs.Blazor;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using GrapeCity.ActiveReports.Web.Design.Tools;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using NuGet.VisualStudio;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using VSLangProj;
using Task = System.Threading.Tasks.Task;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class ARReportConverter : IDisposable
    {
        /// <summary>
        /// Name of the per-project backup folder. Items whose main file path contains it are kept
        /// out of conversion, so earlier backups are never converted again.
        /// </summary>
        internal const string BackupFolder = "ARConverterBackup";

        /// <summary>
        /// Fallback encoding for written files, used when a project item's files disagree on their
        /// encoding and for new conversion contexts.
        /// </summary>
        private readonly Encoding _encodingToWrite = Encoding.UTF8;
        private readonly _DTE _dte;
        private readonly IUIService _uiService;
        private readonly IComponentModel _componentModel;
        /// <summary>
        /// Shared service container handed to every report built by PopulateConversionList.
        /// </summary>
        private readonly ServiceContainer _svc;
        private readonly IAsyncServiceProvider _asyncServiceProvider;
        /// <summary>
        /// Assigned only by InitializeAsync; ProcessProjectsAsync, GetProjectInfoAsync and the
        /// dialog's package callback all dereference it.
        /// </summary>
        private NugetPackageManager _pkgManager;
        private const bool _withAliases = false;
        private const bool _replaceRpxReports = false;
        private readonly ProcessingMode _processingMode;
        /// <summary>
        /// The short constructors pass null for the component model and async service provider;
        /// InitializeAsync reads the provider, so it needs the five-argument constructor.
        /// </summary>
        public ARReportConverter(_DTE dte, IUIService uiService) : this(dte, uiService, null, null, ProcessingMode.FullUpdate) { }

        public ARReportConverter(_DTE dte, IUIService uiService, ProcessingMode processingMode) : this(dte, uiService, null, null, processingMode) { }

        /// <summary>
        /// Throws ArgumentNullException when dte or uiService is null; componentModel and
        /// asyncServiceProvider are stored as given, including null.
        /// </summary>
        public ARReportConverter(_DTE dte, IUIService uiService, IComponentModel componentModel, IAsyncServiceProvider asyncServiceProvider, ProcessingMode processingMode)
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
            _componentModel = componentModel;
            this._asyncServiceProvider = asyncServiceProvider;
            this._processingMode = processingMode;
        }

        /// <summary>
        /// Switches to the UI thread, resolves the installer, uninstaller, restorer and query
        /// service, and wraps them in the package manager used by later conversion and update
        /// steps.
        /// </summary>
        public async Task InitializeAsync()
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            var componentModel = await _asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;

            var packageInstaller = componentModel.GetService<IVsPackageInstaller2>();

            var packageUninstaller = componentModel.GetService<IVsPackageUninstaller>();

            INugetPackageQueryService nugetQueryService = DIContainer.GetService<INugetPackageQueryService>();

            var packageRestorer = componentModel.GetService<IVsPackageRestorer>();

            var packageService = new NuGetPackageService(packageInstaller, packageUninstaller, nugetQueryService, packageRestorer);
            this._pkgManager = new NugetPackageManager(packageService);
        }

        public void Dispose() { }

        public bool HasAliases => _withAliases;

        public event EventHandler<ReportConverterEventArgs> OnItemProccessed;

        public event EventHandler<ReportConverterEventArgs> OnItemProccessing;

        public event EventHandler<ReportConverterEventArgs> OnFail;

        public event EventHandler<ReportConverterEventArgs> OnProjectSkipped;

        /// <summary>
        /// The cursor is captured before the thread switch and restored in finally, so the wait
        /// cursor is cleared even when processing throws.
        /// </summary>
        public async Task RunConverterAsync()
        {
            var cur = Cursor.Current;
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                var solutionProjects = GetAllSolutionProjects(_dte.Solution);
                // A null result (no solution) and an empty array both end in the same message, and
                // the dialog is never shown.
                if (solutionProjects == null || solutionProjects.Length == 0)
                {
                    _uiService.ShowMessage(Resources.CONVERTERNOSOLUTION, string.Format(Resources.ARCONVERTER, AssemblyInfo.MajorVersion));
                    return;
                }

                ProjectHelper.OpenAnyProjectItem(solutionProjects);
                await ProcessProjectsAsync(solutionProjects);
            }
            finally
            {
                Cursor.Current = cur;
            }
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless the NUNIT symbol is defined.
        /// </summary>
        [Conditional("NUNIT")]
        private static void Log(string message, params object[] args)
        {
            System.Console.WriteLine(message, args);
        }

        /// <summary>
        /// Returns null for a null solution. Top-level projects of a supported kind are taken as
        /// they are; every other top-level entry, such as a container of projects, is searched
        /// through its items by GetAllVsProjects.
        /// </summary>
        public static Project[] GetAllSolutionProjects(Solution solution)
        {
            if (solution == null)
            {
                return null;
            }

            var vsProjects = new List<Project>();
            foreach (Project proj in solution.Projects)
            {
                if (IsSupportedProject(proj.Kind))
                {
                    vsProjects.Add(proj);
                }
                else
                {
                    var nestedProjects = GetAllVsProjects(proj.ProjectItems);
                    if (nestedProjects != null && nestedProjects.Length > 0)
                    {
                        vsProjects.AddRange(nestedProjects);
                    }
                }
            }

            return vsProjects.ToArray();
        }

        /// <summary>
        /// Recursive search of a project-item tree. An item that is itself a supported project is
        /// added, a subproject is added or searched, and any other item has its own children
        /// searched.
        /// </summary>
        private static Project[] GetAllVsProjects(ProjectItems items)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (items == null)
            {
                return null;
            }

            var projects = new List<Project>();
            foreach (ProjectItem item in items)
            {
                if (IsSupportedProject(item.Kind))
                {
                    // The cast yields null when the item's object is not a Project, and that null
                    // is still added to the list.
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
                        var p = GetAllVsProjects(item.SubProject.ProjectItems);
                        if (p != null && p.Length > 0)
                        {
                            projects.AddRange(p);
                        }
                    }
                }
                else
                {
                    var p = GetAllVsProjects(item.ProjectItems);
                    if (p != null && p.Length > 0)
                    {
                        projects.AddRange(p);
                    }
                }
            }

            return projects.ToArray();
        }

        /// <summary>
        /// Matches the kind against a fixed set of four project-type GUIDs; any other kind is
        /// treated as unsupported and its contents are searched instead.
        /// </summary>
        private static bool IsSupportedProject(Guid projectKind)
        {
            var supportedProjects = new[]
            {
                new Guid("{E24C65DC-7377-472B-9ABA-BC803B73C61A}"), new Guid("{349c5851-65df-11da-9384-00065b846f21}"),
                new Guid("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}"),
                new Guid("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}")
            };
            foreach (var kind in supportedProjects)
            {
                if (kind.Equals(projectKind))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Null or empty kinds give false; text that is not a valid GUID makes the Guid constructor
        /// throw FormatException.
        /// </summary>
        private static bool IsSupportedProject(string projectKind)
        {
            return !string.IsNullOrEmpty(projectKind) && IsSupportedProject(new Guid(projectKind));
        }

        /// <summary>
        /// A project whose list is entirely skippable, including an empty list, raises
        /// OnProjectSkipped and adds nothing. Unsaved items are saved only when at least one
        /// convertible item remains, just before the dialog opens.
        /// </summary>
        private async Task ProcessProjectsAsync(IEnumerable<Project> projects)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            var convertableItems = new List<IConvertableProjectItem>();
            List<ProjectItem> unsavedItems = new List<ProjectItem>();
            foreach (var project in projects)
            {
                if (project.ProjectItems is ProjectItems projectItem && projectItem.ContainingProject != null)
                {
                    var list = await GetProjectConvertionListAsync(project, unsavedItems);

                    if (list.All(report => report.CanBeSkipped))
                    {
                        OnProjectSkipped?.Invoke(this, new ReportConverterEventArgs { ProjectName = project.Name });
                    }
                    else
                    {
                        convertableItems.AddRange(list.Where(item => !item.MainFile.Contains(BackupFolder)));
                    }
                }
            }

            if (convertableItems.Count <= 0)
            {
                return;
            }

            foreach (var item in unsavedItems)
            {
                if (!item.Saved)
                {
                    item.Save(string.Empty);
                }
            }

            // When the solution has never been saved its FullName is empty, so the directory of
            // the first project is used instead.
            string solutionDirectory = new FileInfo(string.IsNullOrEmpty(_dte.Solution.FullName) ? projects.FirstOrDefault().FullName : _dte.Solution.FullName).Directory.FullName;
            var _context = new ConvertationContext(_encodingToWrite, _uiService, _componentModel);

            var refManager = new ReferencesManager();

            // The dialog receives two callbacks: one converts the chosen items with the shared
            // context, the other updates packages for the projects named in its filter.
            var frm = new RpxForm(convertableItems, (convItems) => ConvertProjectItemsAsync(convItems, _context), async (filter) =>
            {
                await UpdatePackagesAsync(_pkgManager, refManager, filter);
            }, solutionDirectory, _dte);

            // Package, reference and conversion events are routed to the dialog's log;
            // subscriptions are added on every call and are not removed here.
            _pkgManager.OnPackageUninstalling += frm.LogNugetUninstalling;
            _pkgManager.OnPackageUninstalled += frm.LogNugetUinstallSuccess;
            _pkgManager.OnPackageInstalling += frm.LogNugetInstalling;
            _pkgManager.OnPackageInstalled += frm.LogNugetInstallSuccess;
            _pkgManager.OnFail += frm.LogNugetFailure;

            refManager.OnReferencesRemoved += frm.LogPackageReferenceRemoved;
            refManager.OnReferencesAdded += frm.LogPackageReferenceAddSuccess;
            refManager.OnFail += frm.LogPackageReferenceFailure;

            OnItemProccessed += frm.LogItemConverted;
            OnFail += frm.LogItemFail;
            OnItemProccessing += frm.LogItemConverting;
            OnProjectSkipped += frm.LogProjectSkipped;

            // Shows the dialog modally; conversion and package updates run only through the
            // callbacks passed to it.
            _uiService.ShowDialog(frm);
        }

        /// <summary>
        /// Finds the code file belonging to a report. A nested child with a code model wins;
        /// otherwise, in web site projects, a sibling is matched by project-relative path. For
        /// example, Reports\Sales.rpx matches Reports\Sales.rpx.cs or Reports\Sales.rpx.vb,
        /// compared without case. Returns null when neither is found.
        /// </summary>
        private ProjectItem GetNestedCodeItems(ProjectItem item, ProjectItems projectItems)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (item.ProjectItems != null)
            {
                foreach (ProjectItem child in item.ProjectItems)
                {
                    if (child.FileCodeModel != null)
                    {
                        return child;
                    }
                }
            }

            if (WebProjectHelper.IsWebSiteProject(item))
            {
                if (projectItems != null)
                {
                    var mainFile = item.FileNames[0];
                    // Strips the project directory and its trailing separator so that the parent
                    // and child paths are compared relative to the project.
                    var parentFileFolder = mainFile.Substring(Path.GetDirectoryName(item.ContainingProject.FileName).Length + 1);
                    foreach (ProjectItem child in projectItems)
                    {
                        if (child != null && child != item)
                        {
                            var childFile = child.FileNames[0];
                            if (childFile != mainFile)
                            {
                                var childFileFolder = childFile.Substring(Path.GetDirectoryName(child.ContainingProject.FileName).Length + 1);
                                if (childFileFolder.Equals(parentFileFolder + ".CS", StringComparison.InvariantCultureIgnoreCase) ||
                                    childFileFolder.Equals(parentFileFolder + ".VB", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    return child;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A file missing on disk is never convertible. Otherwise an .rpx extension, or either
        /// Report check, is enough; an IOException during those checks gives false.
        /// </summary>
        private bool IsConvertableReport(ProjectItem item)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            var fileName = item.FileNames[0];
            if (!File.Exists(fileName))
            {
                return false;
            }

            try
            {
                return (File.Exists(fileName) && fileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
                    || Report.ContainsReportToConvert(item)
                    || Report.ContainsResourceToConvert(item);
            }
            catch (IOException)
            {
            }

            return false;
        }

        /// <summary>
        /// Walks the item tree recursively through folders and fills convertableProjectItems in
        /// place. It also collects items that are unsaved in the editor, whether or not they turned
        /// out to be convertible, so the caller can save them before converting.
        /// </summary>
        private void PopulateConversionList(ProjectItems projectItems, List<IConvertableProjectItem> convertableProjectItems, List<ProjectItem> unsavedItems)
        {
            if (projectItems == null)
            {
                return;
            }

            ThreadHelper.ThrowIfNotOnUIThread();

            foreach (ProjectItem item in projectItems)
            {
                if (item.Properties != null)
                {
                    // Physical files listed in the project but absent on disk are ignored, so
                    // later code can read FileNames[0] as an existing file.
                    if (item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFile && !File.Exists(item.FileNames[0]))
                    {
                        continue;
                    }

                    if (IsFolderKind(item.Kind))
                    {
                        PopulateConversionList(item.ProjectItems, convertableProjectItems, unsavedItems);
                    }
                    else
                    {
                        var fileName = item.FileNames[0];

                        // Skips a file already claimed as a child file of an item in the list, so
                        // a code-behind file is not also listed as an item of its own.
                        bool alreadyExist = false;
                        foreach (IConvertableProjectItem convertableItem in convertableProjectItems)
                        {
                            foreach (var childFile in convertableItem.ChildFiles)
                            {
                                if (childFile == fileName)
                                {
                                    alreadyExist = true;
                                    break;
                                }
                            }
                        }

                        if (alreadyExist)
                        {
                            continue;
                        }

                        IConvertableProjectItem convertedItem;
                        // Reports in web site projects may own a separate code file found by
                        // GetNestedCodeItems; all other reports are created without one.
                        if (IsConvertableReport(item))
                        {
                            if (WebProjectHelper.IsWebSiteProject(item))
                            {
                                ProjectItem codeItem = this.GetNestedCodeItems(item, projectItems);
                                convertedItem = codeItem != null
                                    ? Report.CreateReport(
                                        item,
                                        false,
                                        codeItem,
                                        _svc,
                                        _uiService,
                                        GetProjectItemEncoding(item, _encodingToWrite))
                                    : Report.CreateReport(
                                        item,
                                        false,
                                        _svc,
                                        _uiService,
                                        GetProjectItemEncoding(item, _encodingToWrite));
                            }
                            else
                            {
                                convertedItem = Report.CreateReport(item, false, _svc, _uiService, GetProjectItemEncoding(item, _encodingToWrite));
                            }
                        }
                        else
                        {
                            // Anything that is not a report goes through the chain of other file
                            // types; null means no converter applies or an IOException occurred.
                            convertedItem = CreateConvertableItem(item, GetProjectItemEncoding(item, _encodingToWrite));

                        }

                        if (convertedItem == null)
                        {
                            if (!item.Saved)
                            {
                                unsavedItems.Add(item);
                            }
                        }
                        else
                        {
                            if (!item.Saved)
                            {
                                unsavedItems.Add(item);
                            }

                            // If an earlier entry's main file is a child of this new item, that
                            // entry is removed, since the new item covers it. Only the first match
                            // per child is removed, and the break also keeps the inner loop from
                            // running on after the list changes.
                            foreach (var childFile in convertedItem.ChildFiles)
                            {
                                foreach (IConvertableProjectItem convertableItem in convertableProjectItems)
                                {
                                    if (convertableItem.MainFile == childFile)
                                    {
                                        convertableProjectItems.Remove(convertableItem);
                                        break;
                                    }
                                }
                            }

                            convertableProjectItems.Add(convertedItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries the converters in a fixed order: web file, XAML file, RDL/RDLX/RDLX-MASTER report,
        /// package.json, then code file. The first non-null result wins. An IOException anywhere in
        /// the chain yields null.
        /// </summary>
        private IConvertableProjectItem CreateConvertableItem(ProjectItem item, Encoding itemEncoding)
        {
            try
            {
                var webFile = WebFile.CreateWebFile(_dte, this._processingMode, item, _uiService, itemEncoding);
                if (webFile != null)
                {
                    return webFile;
                }

                var xamlFile = XamlFile.CreateXamlFile(this._processingMode, item, _uiService, itemEncoding);
                if (xamlFile != null)
                {
                    return xamlFile;
                }

                ThreadHelper.ThrowIfNotOnUIThread();
                var fileName = item.FileNames[0];
                if (fileName.EndsWith(".RDL", StringComparison.InvariantCultureIgnoreCase)
                    || fileName.EndsWith(".RDLX", StringComparison.InvariantCultureIgnoreCase)
                    || fileName.EndsWith(".RDLX-MASTER", StringComparison.InvariantCultureIgnoreCase))
                {
                    return new RdlxReport(item, _uiService, itemEncoding);
                }

                if (fileName.EndsWith("package.json", StringComparison.InvariantCultureIgnoreCase))
                {
                    // package.json is read with an encoding that does not force a BOM, unlike the
                    // other items, which use their files' detected encoding.
                    return new PackagesJsonFile(item, _uiService, GetEncodingForFile(fileName, false));
                }

                return CodeFile.CreateCodeFile(this._processingMode, item, _uiService, itemEncoding);
            }
            catch (IOException)
            {
            }

            return null;
        }

        /// <summary>
        /// Returns the encoding shared by every file of the item. When files disagree,
        /// defaultEncoding is returned; when the item has no files, the result is null. Detection
        /// forces a BOM on UTF-8 so that all files are compared the same way.
        /// </summary>
        private static Encoding GetProjectItemEncoding(ProjectItem projectItem, Encoding defaultEncoding)
        {
            Encoding result = null;
            ThreadHelper.ThrowIfNotOnUIThread();

            for (short i = 0; i < projectItem.FileCount; i++)
            {
                Encoding fileEncoding = GetEncodingForFile(projectItem.FileNames[i], true);
                if (result == null)
                {
                    result = fileEncoding;
                }
                else if (!result.Equals(fileEncoding))
                {
                    return defaultEncoding;
                }
            }

            return result;
        }

        private static bool IsFolderKind(string itemKind)
        {
            return (itemKind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder) || (itemKind == EnvDTE.Constants.vsProjectItemKindVirtualFolder);
        }

        /// <summary>
        /// Convenience overload that throws away the list of unsaved items.
        /// </summary>
        internal async Task<IList<IConvertableProjectItem>> GetProjectConvertionListAsync(Project project)
        {
            return await GetProjectConvertionListAsync(project, new List<ProjectItem>());
        }

        /// <summary>
        /// Builds one project's list. A ConvertProjectTask is put at index 0 when any item needs
        /// work or the project itself needs conversion, so the project-level task runs before its
        /// files in ConvertProjectItemsAsync's in-order loop.
        /// </summary>
        internal async Task<IList<IConvertableProjectItem>> GetProjectConvertionListAsync(Project project, List<ProjectItem> unsavedItems)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            var convertableItems = new List<IConvertableProjectItem>();
            PopulateConversionList(project.ProjectItems, convertableItems, unsavedItems);

            INugetPackageQueryService nugetService = DIContainer.GetService<INugetPackageQueryService>();

            bool projectShouldBeConverted = await ConvertProjectTask.IsProjectShouldBeConvertedAsync(project, nugetService);
            // The non-short-circuit OR is harmless here because projectShouldBeConverted has
            // already been awaited.
            if (convertableItems.Any(x => !x.CanBeSkipped) | projectShouldBeConverted)
            {
                var projectInfo = await GetProjectInfoAsync(project);
                convertableItems.Insert(0, new ConvertProjectTask(_dte, project, projectInfo));
            }

            return convertableItems;
        }

        /// <summary>
        /// Code page read from resources; when that text is not an integer, 65001 is returned.
        /// </summary>
        private static int DefaultConverterCodepage
        {
            get
            {
                if (int.TryParse(Resources.DefaultConverterCodepage, out int codepage))
                {
                    return codepage;
                }

                return 65001;
            }
        }
        
        /// <summary>
        /// With an explicit encoding, BOM detection is turned on only if that encoding has a
        /// preamble. Without one, the order is: a BOM means a UTF-8 reader that still detects the
        /// BOM, valid UTF-8 means BOM-less UTF-8, and anything else means the default code page.
        /// </summary>
        internal static StreamReader CreateStreamReader(Stream file, Encoding encodingToRead = null)
        {
            if (encodingToRead != null)
            {
                var detectBom = encodingToRead.GetPreamble().Length > 0;
                return new StreamReader(file, encodingToRead, detectBom);
            }

            StreamReader result = null;
            if (Tools.EncodingHelper.IsFileBOMExist(file))
            {
                result = new StreamReader(file, Encoding.UTF8, true);
            }
            else if (Tools.EncodingHelper.IsUTF8Encoding(file))
            {
                result = new StreamReader(file, new UTF8Encoding(false), false);
            }
            else
            {
                result = new StreamReader(file, Encoding.GetEncoding(DefaultConverterCodepage), false);
            }

            return result;
        }

        /// <summary>
        /// A BOM decides the encoding outright. Otherwise valid UTF-8 gives a UTF8Encoding whose
        /// BOM emission follows forceBOM, and any other content gives the default code page.
        /// </summary>
        internal static Encoding GetEncodingForFile(string fileName, bool forceBOM)
        {
            if (!IsFileBOMExist(fileName, out var result))
            {
                if (IsUTF8Encoding(fileName))
                {
                    result = new UTF8Encoding(forceBOM);
                }
                else
                    result = Encoding.GetEncoding(DefaultConverterCodepage);
            }

            return result;
        }

        /// <summary>
        /// Creates the first free backup folder beside the project file. When ARConverterBackup and
        /// ARConverterBackup1 already exist, the loop stops at i = 2 and creates
        /// ARConverterBackup2. The returned path ends with a directory separator.
        /// </summary>
        private static string CreateUniqueBackupFolder(string path)
        {
            string backupPath = Path.Combine(Path.GetDirectoryName(path), BackupFolder);
            if (Directory.Exists(backupPath))
            {
                int i = 1;
                while (Directory.Exists(backupPath + i.ToString()))
                {
                    i++;
                }

                backupPath += i.ToString();
            }

            backupPath += Path.DirectorySeparatorChar;

            Directory.CreateDirectory(backupPath);
            return backupPath;
        }

        /// <summary>
        /// Returns false as soon as any item's project file name is a well-formed URI string;
        /// CreateBackupFiles skips those same projects.
        /// </summary>
        private static bool CanBackupAll(IEnumerable<IConvertableProjectItem> projectItems)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            foreach (var item in projectItems)
            {
                if (Uri.IsWellFormedUriString(item.ContainingProject.FileName, UriKind.RelativeOrAbsolute))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// One backup folder per project is created on first use and cached by project object.
        /// Files under the project folder keep their relative layout, and any other file is copied
        /// flat by name. Web site projects append .bak to each copy. A copy that throws IOException
        /// is reported and the remaining files are still copied.
        /// </summary>
        private void CreateBackupFiles(IEnumerable<IConvertableProjectItem> projectItems)
        {
            var backupPaths = new Dictionary<object, string>();

            ThreadHelper.ThrowIfNotOnUIThread();

            foreach (var item in projectItems)
            {
                var project = item.ContainingProject;
                var projectExt = WebProjectHelper.IsWebSiteProject(project) ? ".bak" : string.Empty;
                var projectFile = project.FileName;
                if (!backupPaths.TryGetValue(project, out string projectBackupPath))
                {
                    if (Uri.IsWellFormedUriString(projectFile, UriKind.RelativeOrAbsolute))
                    {
                        continue;
                    }
                    projectBackupPath = CreateUniqueBackupFolder(projectFile);
                    backupPaths.Add(project, projectBackupPath);
                }

                var projectFolder = Path.GetDirectoryName(projectFile);
                if (!Directory.Exists(Path.GetDirectoryName(projectBackupPath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(projectBackupPath));
                }

                // Distinct keeps a file shared by the main and child lists from being copied
                // twice; a second copy to the same target would fail because File.Copy does not
                // overwrite.
                foreach (string file in GetBackupFiles(item).Distinct<string>())
                {
                    if (!string.IsNullOrEmpty(Path.GetFileName(file)))
                    {
                        string newFile = file;
                        if (file.Contains(projectFolder))
                            newFile = Path.Combine(projectBackupPath, file.Substring(projectFolder.Length + 1));
                        else
                            newFile = Path.Combine(projectBackupPath, Path.GetFileName(file));

                        if (!Directory.Exists(Path.GetDirectoryName(newFile)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(newFile));
                        }

                        try
                        {
                            File.Copy(file, newFile + projectExt);
                        }
                        catch (IOException e)
                        {
                            _uiService.ShowError(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields the main file first, then each child file.
        /// </summary>
        private IEnumerable<string> GetBackupFiles(IConvertableProjectItem item)
        {
            yield return item.MainFile;
            foreach (string childFile in item.ChildFiles)
            {
                yield return childFile;
            }
        }

        /// <summary>
        /// Uses a fresh update task and a throwaway reference manager only to read project
        /// information; it depends on the package manager set by InitializeAsync.
        /// </summary>
        private async Task<ProjectInfo> GetProjectInfoAsync(Project project)
        {
            var refManager = new ReferencesManager();

            var updatePackagesTask = DIContainer.GetService<IUpdatePackagesTask>();
            await updatePackagesTask.InitializeAsync(_dte, project, _pkgManager, refManager);
            return await updatePackagesTask.GetProjectInfoAsync();
        }

        /// <summary>
        /// Returns false when the user cancels the backup warning, when every item is skippable, or
        /// when an error escapes the loop. Errors from a single item are reported and raise OnFail,
        /// and the loop goes on. If Modify returns false, the loop stops, but documents are still
        /// saved, the context is completed, and true is returned.
        /// </summary>
        internal async ValueTask<bool> ConvertProjectItemsAsync(IList<IConvertableProjectItem> projectItems, ConvertationContext context = null)
        {

            if (projectItems == null)
            {
                throw new ArgumentNullException(nameof(projectItems));
            }

            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            // The OK/Cancel prompt appears only when some project cannot be backed up; choosing OK
            // goes on without backups for those projects.
            if (!CanBackupAll(projectItems) && _uiService.ShowMessage(Resources.MessageCannotBackup, string.Format(Resources.ARCONVERTER, AssemblyInfo.MajorVersion), MessageBoxButtons.OKCancel) == DialogResult.Cancel)
            {
                return false;
            }

            if (projectItems.All(report => report.CanBeSkipped))
            {
                return false;
            }

            try
            {
                // Backups are made before any item is modified, so the originals are copied
                // unchanged.
                CreateBackupFiles(projectItems);

                if (context == null)
                {
                    context = new ConvertationContext(_encodingToWrite, _uiService, _componentModel);
                }

                for (int i = 0; i < projectItems.Count; ++i)
                {
                    // ItemIndex is one-based: for three items the events report 1 of 3, 2 of 3 and
                    // 3 of 3.
                    var args = new ReportConverterEventArgs()
                    {
                        ProjectName = projectItems[i].ContainingProject.Name,
                        ItemName = projectItems[i].GetDisplayName(),
                        ItemIndex = i + 1,
                        ItemsCount = projectItems.Count
                    };

                    OnItemProccessing?.Invoke(this, args);

                    CodeModel model = null;
                    var convertionEventArgs = new ReportConverterEventArgs()
                    {
                        ProjectName = projectItems[i].ContainingProject.Name,
                        ItemName = projectItems[i].GetDisplayName(),
                        ItemIndex = i + 1,
                        ItemsCount = projectItems.Count
                    };
                    try
                    {
                        model = projectItems[i].ContainingProject.CodeModel;

                        if (!projectItems[i].Modify(context))
                        {
                            break;
                        }
                        OnItemProccessed?.Invoke(this, convertionEventArgs);
                    }
                    catch (Exception e)
                    {
                        _uiService.ShowError(e, string.Format(Resources.REPORTFAILEDTOCONVERT, projectItems[i], e.Message));

                        convertionEventArgs.Error = e;
                        if (OnFail != null)
                        {
                            OnFail(this, convertionEventArgs);
                        }
                    }
                    finally
                    {

                        // Pumps pending Windows messages after each item, whatever the outcome, so
                        // the dialog's log can update during a long run.
                        Application.DoEvents();
                    }
                }

                // Every dirty editor document is saved before the context is completed, so changes
                // made through open editors reach disk.
                foreach (Document doc in _dte.Documents)
                {
                    if (!doc.Saved)
                    {
                        doc.Save(string.Empty);
                    }
                }

                context.Complete();
            }
            catch (Exception e)
            {
                _uiService.ShowError(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null filter processes every supported project; otherwise only projects whose FullName
        /// exactly matches a filter entry are processed. Each project gets its own update task from
        /// the DI container, initialized and run in turn.
        /// </summary>
        internal async Task UpdatePackagesAsync(NugetPackageManager pkgManager, ReferencesManager refManager, IEnumerable<string> filter = null)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            EnvDTE.Project[] allProjects = GetAllSolutionProjects(_dte.Solution);
            foreach (EnvDTE.Project proj in allProjects)
            {
                if (filter != null && !filter.Any(path => path == proj.FullName))
                {
                    continue;
                }

                var updatePackagesTask = DIContainer.GetService<IUpdatePackagesTask>();
                await updatePackagesTask.InitializeAsync(_dte, proj, pkgManager, refManager);
                await updatePackagesTask.RunAsync();
            }

            string licensesItemPath = null;
            // This pass only looks at top-level solution projects. Web site projects that contain
            // licenses.licx get their runtime licenses rebuilt, and any failure there is ignored.
            foreach (EnvDTE.Project project in _dte.Solution.Projects)
            {
                if (filter != null && !filter.Any(path => path == project.FullName))
                {
                    continue;
                }

                if (WebProjectHelper.IsWebSiteProject(project) && ProjectExtensions.TryFindProjectItem(project, _dte, "licenses.licx", ref licensesItemPath))
                {
                    try
                    {
                        await BuildRuntimeLicensesAsync(licensesItemPath);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Produces "ClassName, AssemblyFullName", using the versioned lookup only when a version
        /// is given.
        /// </summary>
        internal static string FormatLicxEntry(string className, string assemblyName, string version = null)
        {
            var fullName = version == null
                ? AssemblyNames.GetAssemblyFullName(assemblyName)
                : AssemblyNames.GetAssemblyFullName(assemblyName, version);
            return className + ", " + fullName;
        }

        /// <summary>
        /// Only the text before the first comma is examined, trimmed and lowercased. Known old
        /// class names, and current names in any letter case, are rewritten as a fresh licx entry
        /// for their assembly; any other text is returned unchanged. For example, "ActiveReport3,
        /// x" becomes the section report entry.
        /// </summary>
        public static string GetUpdatedReferenceString(string originalString)
        {
            var split = originalString.Split(',');
            var className = split[0].Trim().ToLowerInvariant();
            switch (className)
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
                    if (className == "GrapeCity.ActiveReports.SectionReport".ToLowerInvariant())
                    {
                        return FormatLicxEntry("GrapeCity.ActiveReports.SectionReport", "SOLDENIX.ActiveReports");
                    }

                    if (className == "GrapeCity.ActiveReports.PageReport".ToLowerInvariant())
                    {
                        return FormatLicxEntry("GrapeCity.ActiveReports.PageReport", "SOLDENIX.ActiveReports");
                    }

                    if (className == "GrapeCity.ActiveReports.Design.Designer".ToLowerInvariant())
                    {
                        return FormatLicxEntry("GrapeCity.ActiveReports.Design.Designer", "SOLDENIX.ActiveReports.Design.Win");
                    }

                    if (className == "GrapeCity.ActiveReports.Viewer.Win.Viewer".ToLowerInvariant())
                    {
                       return FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Win.Viewer", "SOLDENIX.ActiveReports.Viewer.Win");
                    }

                    if (className == "GrapeCity.ActiveReports.Viewer.Wpf.Viewer".ToLowerInvariant())
                    {
                        return FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Wpf.Viewer", "SOLDENIX.ActiveReports.Viewer.Wpf");
                    }

                    if (className == "GrapeCity.ActiveReports.Aspnet.WebDesigner".ToLowerInvariant())
                    {
                        return FormatLicxEntry("GrapeCity.ActiveReports.Aspnet.WebDesigner", "SOLDENIX.ActiveReports.Aspnet.Designer");
                    }

                    if (className == "GrapeCity.ActiveReports.Aspnet.WebViewer".ToLowerInvariant())
                    {
                        return FormatLicxEntry("GrapeCity.ActiveReports.Aspnet.WebViewer", "SOLDENIX.ActiveReports.Aspnet.Viewer");
                    }

                    // The web viewer entry is rewritten only when the package name is known;
                    // otherwise the original string is kept.
                    if (className == "GrapeCity.ActiveReports.Web.WebViewer".ToLowerInvariant() && Web.Design.Packages.WebViewer.Name != null)
                    {
                        return FormatLicxEntry("GrapeCity.ActiveReports.Web.WebViewer", Web.Design.Packages.WebViewer.Name, Web.Design.Packages.WebViewer.AssemblyVersion);
                    }

                    if (className == "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport".ToLowerInvariant())
                    {
                        return FormatLicxEntry("GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf");
                    }

                    return originalString;
            }
        }

        /// <summary>
        /// Blank and whitespace-only lines are dropped, and lines that map to the same entry
        /// collapse into one, since the result comes from a HashSet, which does not promise any
        /// order.
        /// </summary>
        public static string[] GetUpdatedReferencesStrings(string[] oldRefs)
        {
            var set = new HashSet<string>();
            foreach (string str in oldRefs)
            {
                if (str.Trim().Length != 0)
                {
                    string str2 = GetUpdatedReferenceString(str);
                    set.Add(str2);
                }
            }
            return set.ToArray();
        }

        /// <summary>
        /// Reads at most the first four bytes; shorter files give shorter arrays, which
        /// IsArrayBOMExist handles by length.
        /// </summary>
        internal static bool IsFileBOMExist(string fileName)
        {
            bool result = false;
            using (var s = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                using (var reader = new BinaryReader(s, Encoding.Default))
                {
                    result = IsArrayBOMExist(reader.ReadBytes(4), out var _);
                }
            }

            return result;
        }

        internal static bool IsFileBOMExist(string fileName, out Encoding encoding)
        {
            bool result = false;
            using (var s = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                using (var reader = new BinaryReader(s, Encoding.Default))
                {
                    result = IsArrayBOMExist(reader.ReadBytes(4), out encoding);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the UTF-16 mark in either byte order, then UTF-8, then UTF-32 in either order.
        /// Later matches overwrite earlier ones, so bytes FF FE 00 00 first match UTF-16 and end as
        /// UTF32. With no match, the result is false and the encoding is Encoding.Default.
        /// </summary>
        public static bool IsArrayBOMExist(Byte[] preamble, out Encoding encoding)
        {
            bool result = false;
            encoding = Encoding.Default;

            var byteOrderMarkUnicodeLittle = Encoding.Unicode.GetPreamble();
            var byteOrderMarkUtf8 = Encoding.UTF8.GetPreamble();
            var byteOrderMarkUtf32 = Encoding.UTF32.GetPreamble();

            if (preamble.Length >= 2)
            {
                if ((preamble[0] == byteOrderMarkUnicodeLittle[0] && preamble[1] == byteOrderMarkUnicodeLittle[1]) ||
                       (preamble[0] == byteOrderMarkUnicodeLittle[1] && preamble[1] == byteOrderMarkUnicodeLittle[0]))
                {
                    encoding = Encoding.Unicode;
                    result = true;
                }
            }

            if (preamble.Length >= 3)
            {
                if (preamble[0] == byteOrderMarkUtf8[0] && preamble[1] == byteOrderMarkUtf8[1] && preamble[2] == byteOrderMarkUtf8[2])
                {
                    encoding = Encoding.UTF8;
                    result = true;
                }
            }

            if (preamble.Length >= 4)
            {
                if (preamble[0] == byteOrderMarkUtf32[0] && preamble[1] == byteOrderMarkUtf32[1] && preamble[2] == byteOrderMarkUtf32[2] && preamble[3] == byteOrderMarkUtf32[3] ||
                    preamble[0] == byteOrderMarkUtf32[3] && preamble[1] == byteOrderMarkUtf32[2] && preamble[2] == byteOrderMarkUtf32[1] && preamble[3] == byteOrderMarkUtf32[0])
                {
                    encoding = Encoding.UTF32;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Validates the whole file as UTF-8. count holds how many bytes of the current sequence
        /// are still expected, counting the lead byte. A file ending in the middle of a sequence
        /// fails through the final check.
        /// </summary>
        internal static bool IsUTF8Encoding(string fileName)
        {
            byte b;
            int count = 1;
            byte[] buffer = File.ReadAllBytes(fileName);

            foreach (byte item in buffer)
            {
                b = item;

                if (count == 1)
                {
                    // Counts the lead byte's leading one bits; the byte compound shift truncates
                    // to eight bits. For 0xC3: 0x86 has its high bit set, so count becomes 2, then
                    // 0x0C stops the loop. A lone continuation byte such as 0x80 leaves count at 1
                    // and fails.
                    if (b >= 0x80)
                    {
                        while (((b <<= 1) & 0x80) != 0)
                        {
                            count++;
                        }

                        if (count == 1 || count > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // Continuation bytes must have the form 10xxxxxx: for 0xA9 the high bit is set
                    // and the next bit is clear, so it passes and count drops toward 1.
                    if ((b & 0x80) == 0 || ((b << 1) & 0x80) != 0)
                    {
                        return false;
                    }
                    count--;
                }
            }

            if (count > 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Needs the DTE2 Solution Explorer and returns quietly if it or the item is not found. The
        /// licenses item is selected, and expanded by the default action when not already expanded,
        /// before the build-runtime-licenses command runs.
        /// </summary>
        private async Task BuildRuntimeLicensesAsync(string licensesItemPath)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            var toolWindows = (_dte as DTE2)?.ToolWindows;
            var solutionExplorer = toolWindows?.SolutionExplorer;
            if (solutionExplorer == null)
                return;

            var uiItem = solutionExplorer.GetItem(licensesItemPath);
            if (uiItem == null)
                return;

            uiItem.Select(vsUISelectionType.vsUISelectionTypeSelect);
            if (uiItem.UIHierarchyItems?.Expanded != true)
                solutionExplorer.DoDefaultAction();

            _dte.ExecuteCommand("Build.BuildRuntimeLicenses", "");
        }
    }
}
