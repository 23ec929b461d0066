/*
 * Serializes a report's designer root to CodeDom by handing the work to the serializer that the
 * host registers for Component roots, and wraps that call in project-specific resource handling.
 * For non-web projects it makes sure a .resx for the report exists in the project. For web
 * projects it makes sure one exists under App_GlobalResources, temporarily swaps in a
 * ReportResourceService that writes to it, and restores the previous resource service afterwards.
 * The result's InitializeComponent is then patched so that `resources` has the expected manager
 * type and variable declarations come first. For section reports a running-document-table listener
 * removes duplicate resx entries after a save, and deletes empty .resx files once their last lock
 * is released.
 */
using EnvDTE;
using GrapeCity.ActiveReports.Data;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Assumes= Microsoft.Assumes;

namespace GrapeCity.ActiveReports.Serializer
{
    /// <summary>
    /// Serializes the component to a code fragment object.
    /// </summary>
    public class ReportRootCodeDomSerializer : CodeDomSerializer
    {
        /// <summary>
        /// The web resource folder, created at the project root when it is missing.
        /// </summary>
        private const string AppGlobalResources = "App_GlobalResources";
        /// <summary>
        /// Marks where a report's relative subfolder begins in its full path; see
        /// GetSourceFileDirectory.
        /// </summary>
        private const string AppCode = "App_Code";
        /// <summary>
        /// A single table listener per serializer instance, created on the first section report
        /// that is serialized.
        /// </summary>
        private DocumentEvents _documentEvents;

        /// <summary>
        /// Keyed by the report's full path. Serializing the same file again replaces its entry, and
        /// ProjectItemInfo.OnDocumentSaved reads this map when a save arrives.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<string, ProjectItemInfo> _projectItems = new System.Collections.Generic.Dictionary<string, ProjectItemInfo>();

        private void CloseDocument(ProjectItem projectItem, vsSaveChanges saveChanges)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(CloseDocument));
            if (projectItem != null && projectItem.Document != null)
                projectItem.Document.Close(saveChanges);
        }

        /// <summary>
        /// Depth-first search that checks path itself before recursing into its subdirectories and
        /// returns the first full match, or an empty string when none is found.
        /// </summary>
        private static string FindFile(string path, string fileName)
        {
            var file = Path.Combine(path, fileName);
            if (File.Exists(file))
                return file;
            if (Directory.Exists(path))
            {
                var dirs = Directory.GetDirectories(path);
                for (int i = 0; i < dirs.Length; i++)
                {
                    var uri = FindFile(dirs[i], fileName);
                    if (uri != string.Empty)
                        return uri;
                }
            }
            return string.Empty;
        }
        private CodeMemberMethod FindInitializeMethod(CodeTypeDeclaration codeTypeDeclaration)
        {
            return codeTypeDeclaration.FindMethod("InitializeComponent");
        }

        /// <summary>
        /// Returns null when the designer has no ProjectItem. Otherwise it searches the whole
        /// project for a resx named after the report, and if none is found it creates an empty one
        /// next to the report and adds it as a sibling item (Report1.cs gives Report1.resx).
        /// </summary>
        private ProjectItem ForceResourceProjectItem(IServiceProvider serviceProvider)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ForceResourceProjectItem));
            var projectItem = GetProjectItem(serviceProvider);
            if (projectItem == null)
                return null;
            string resxFileName = GetResxFileName(projectItem);
            var project = projectItem.ContainingProject;
            var item = project.ProjectItems
                .OfType<ProjectItem>().Select(x => DTEHelper.FindProjectItem(x, resxFileName))
                .FirstOrDefault(x => x != null);
            if (item == null)
            {
                // The search uses only the file name; the new file gets the report's full path
                // with its extension changed.
                resxFileName = Path.ChangeExtension(DTEHelper.GetFullPath(projectItem), "resx");
                var stream = File.Create(resxFileName);
                stream.Close();
                item = projectItem.Collection.AddFromFile(resxFileName);
            }
            // Any open editor on the resx is closed, with its changes saved, before the serializer
            // writes resources.
            CloseDocument(item, vsSaveChanges.vsSaveChangesYes);
            return item;
        }

        /// <summary>
        /// Web variant. If the report sits under a subfolder of App_Code, that subfolder is
        /// mirrored inside App_GlobalResources. For example, ...\App_Code\Reports\Report1.cs gives
        /// the folder App_GlobalResources\Reports and the resx Reports\Report1.resx.
        /// </summary>
        private ProjectItem ForceWebResourceProjectItem(IServiceProvider serviceProvider)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ForceWebResourceProjectItem));
            var projectItem = GetProjectItem(serviceProvider);
            var resxFileName = GetResxFileName(projectItem);
            var project = projectItem.ContainingProject;
            var item = DTEHelper.GetProjectItem(project.ProjectItems, AppGlobalResources);
            if (item == null)
                item = project.ProjectItems.AddFolder(AppGlobalResources, string.Empty);
            // The existing item is looked up with the bare resx name, before any subfolder prefix
            // is added.
            var resxProjectItem = DTEHelper.FindProjectItem(item, resxFileName);
            var projectItemFile = DTEHelper.GetFullPath(projectItem);
            projectItemFile = GetSourceFileDirectory(projectItemFile, DTEHelper.GetFileName(projectItem));
            var resourcePath = DTEHelper.GetFullPath(item);
            if (!string.IsNullOrEmpty(projectItemFile))
            {
                var newFolderPath = Path.Combine(resourcePath, projectItemFile);
                if (!Directory.Exists(newFolderPath))
                    Directory.CreateDirectory(newFolderPath);
                // Plain concatenation works because GetSourceFileDirectory keeps the trailing
                // separator ("Reports\" + "Report1.resx").
                resxFileName = projectItemFile + resxFileName;
            }
            if (resxProjectItem == null)
            {
                resxFileName = Path.Combine(resourcePath, resxFileName);
                var stream = File.Create(resxFileName);
                stream.Close();
                resxProjectItem = item.ProjectItems.AddFromFile(resxFileName);
            }
            CloseDocument(resxProjectItem, vsSaveChanges.vsSaveChangesYes);
            return resxProjectItem;
        }

        private ProjectItem GetProjectItem(IServiceProvider serviceProvider)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetProjectItem));
            return serviceProvider.GetService(typeof(ProjectItem)) as ProjectItem;
        }
        /// <summary>
        /// Keeps the report's file name and swaps only its extension, so Report1.cs becomes
        /// Report1.resx.
        /// </summary>
        private string GetResxFileName(ProjectItem projectItem)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetResxFileName));
            string fileName = DTEHelper.GetFileName(projectItem);
            return Path.ChangeExtension(fileName, "resx");
        }
        /// <summary>
        /// Reads the string literal assigned to a local named resourceFileName in
        /// InitializeComponent. It returns an empty string when the method, the variable, or a
        /// string literal initializer is missing.
        /// </summary>
        private string GetResxFileName(CodeTypeDeclaration typeDeclaration)
        {
            var initializeMethod = FindInitializeMethod(typeDeclaration);
            if (initializeMethod == null)
                return string.Empty;
            var resourceFileName = initializeMethod.Statements.FindVariableDeclaration("resourceFileName");
            if (resourceFileName == null)
                return string.Empty;
            if (!(resourceFileName.InitExpression is CodePrimitiveExpression codePrimitive))
                return string.Empty;
            if (!(codePrimitive.Value is string))
                return string.Empty;
            return codePrimitive.Value as string;
        }

        /// <summary>
        /// Finds the host's root serializer for Component through its TypeDescriptor attribute and
        /// resolves the type name through the designer host, creating a new instance on every call.
        /// A null result makes Serialize return null.
        /// </summary>
        private CodeDomSerializer GetSerializer(IDesignerSerializationManager manager)
        {
            var attribute = TypeDescriptor.GetAttributes(typeof(Component))[typeof(RootDesignerSerializerAttribute)] as
                            RootDesignerSerializerAttribute;
            if (attribute == null)
                return null;
            if (!(manager.GetService(typeof(IDesignerHost)) is IDesignerHost host))
                return null;
            var type = host.GetType(attribute.SerializerTypeName);
            if (type == null)
                return null;
            return Activator.CreateInstance(type) as CodeDomSerializer;
        }

        /// <summary>
        /// In a non-web project, an existing `resources` declaration is kept and false is returned.
        /// In a web project it is always replaced. The new declaration is inserted at index 0 so it
        /// comes before every use, and true means it was inserted.
        /// </summary>
        private bool PatchResourceStatements(CodeTypeDeclaration typeDeclaration, string resourceType, bool webProject)
        {
            if (typeDeclaration == null || string.IsNullOrEmpty(resourceType))
                return false;
            var initializeMethod = FindInitializeMethod(typeDeclaration);
            if (initializeMethod == null)
                return false;
            var resources = initializeMethod.Statements.FindVariableDeclaration("resources");
            if (resources != null)
            {
                if (webProject)
                    initializeMethod.Statements.Remove(resources);
                else
                    return false;
            }
            // For example, a web report gives `ComponentResourceManager resources = new
            // ComponentResourceManager(typeof(Resources.Report1))`.
            var resourceManagerType = webProject ?
                "System.ComponentModel.ComponentResourceManager" :
                "System.Resources.ResourceManager";
            var resourceManager = new CodeVariableDeclarationStatement(resourceManagerType, "resources",
                new CodeObjectCreateExpression(resourceManagerType, new CodeTypeOfExpression(resourceType)));
            initializeMethod.Statements.Insert(0, resourceManager);
            return true;
        }

        /// <summary>
        /// Serializes the supplied object to CodeDom.
        /// </summary>
        /// <param name="manager">The manager to provide serialization context.</param>
        /// <param name="value">The object to serialize.</param>
        /// <returns>A CodeDom object that represents the serialized object.</returns>
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            // Passes a null file name, so the web resource type name comes from the project item's
            // file name.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(Serialize));
            return Serialize(manager, value, null);
        }

        /// <summary>
        /// Serializes the supplied object to CodeDom.
        /// </summary>
        /// <param name="manager">The manager to provide serialization context.</param>
        /// <param name="value">The object to serialize.</param>
        /// <returns>A CodeDom object that represents the serialized object.</returns>
        public object Serialize(IDesignerSerializationManager manager, object value, string converterFileName)
        {
            // A non-empty converterFileName takes the place of the project item's file name; only
            // the web branch uses it, to build the resource type name.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(Serialize));

            // Registered on every call, before the delegated serializer runs, so DbDataSource
            // components in the report are written by CustomDbDataSourceSerializer.
            TypeDescriptor.AddAttributes(typeof(DbDataSource), new DesignerSerializerAttribute(typeof(CustomDbDataSourceSerializer), typeof(CodeDomSerializer)));

            var report = (IComponent)value;
            var srv = manager.GetService(typeof(InheritanceService)) as InheritanceService;
            // Inherited components are taken out of the container so that only the report's own
            // components are serialized; AddInheritedComponents puts them back after
            // serialization. The loop runs backwards so that each removal leaves the indexes still
            // to be visited unchanged.
            if (srv != null && report.Site != null)
            {
                for (var i = report.Site.Container.Components.Count - 1; i >= 0; i--)
                {
                    var obj = report.Site.Container.Components[i];
                    if (srv.GetInheritanceAttribute(obj).InheritanceLevel != InheritanceLevel.NotInherited)
                        report.Site.Container.Remove(obj);
                }
            }
            object output = null;
            var projectItem = GetProjectItem(manager);
            var fileName = converterFileName;
            if (string.IsNullOrEmpty(fileName) && projectItem != null)
                fileName = DTEHelper.GetFileName(projectItem);
            var serializer = GetSerializer(manager);
            if (serializer == null)
                return null;
            var reportDescriptor = SectionReportWrapper.FromObject(value);
            var isWebProject = ProjectHelper.IsWebProject(manager);
            if (!isWebProject)
            {
                // The returned item is not needed here; the call only ensures that the resx exists
                // and is closed before serialization.
                ForceResourceProjectItem(manager);

                // The report's own IsSerializing flag is raised only for the duration of the
                // delegated call.
                reportDescriptor.IsSerializing = true;
                output = serializer.Serialize(manager, value);
                reportDescriptor.IsSerializing = false;

                // In non-web projects the resource type is the report's Name.
                if (reportDescriptor != null && output is CodeTypeDeclaration typeDeclaration)
                    PatchResourceStatements(typeDeclaration, reportDescriptor.Name, isWebProject);
            }
            else
            {
                if (!(manager.GetService(typeof(IServiceContainer)) is IServiceContainer container))
                    return null;
                // Any existing resource service is removed, and kept, so that the delegated
                // serializer finds only the temporary one; the finally block restores it.
                var resource = manager.GetService(typeof(IResourceService)) as IResourceService;
                if (resource != null)
                    container.RemoveService(typeof(IResourceService));
                var item = ForceWebResourceProjectItem(manager);
                var path = DTEHelper.GetFullPath(item);
                var service = new ReportResourceService(path, manager);
                container.AddService(typeof(IResourceService), service);
                try
                {
                    reportDescriptor.IsSerializing = true;
                    output = serializer.Serialize(manager, value);
                    reportDescriptor.IsSerializing = false;
                    if (output is CodeTypeDeclaration typeDeclaration)
                        PatchResourceStatements(typeDeclaration, "Resources." + Path.GetFileNameWithoutExtension(fileName), isWebProject);
                }
                catch
                {
                    // A serialization failure in a web project is passed on to the caller, as in
                    // other projects.
                    output = null;
                    throw;
                }
                finally
                {
                    // Order matters here: the temporary service is removed and disposed, which
                    // releases its writer, before the previous service is registered again.
                    container.RemoveService(typeof(IResourceService));
                    service.Dispose();
                    if (resource != null)
                    {
                        container.AddService(typeof(IResourceService), resource);
                    }
                }
            }
            srv?.AddInheritedComponents(report, report.Site.Container);

            // Rebuilding the statements lets each local variable be declared before other
            // statements use it.
            if (output != null)
            {
                var declaration = (CodeTypeDeclaration) output;
                var initializeMethod = FindInitializeMethod(declaration);
                var statements = initializeMethod?.Statements;
                if (statements != null)
                {
                    var collection = OrderInitializeStatements(statements);
                    statements.Clear();
                    statements.AddRange(collection);
                }
            }

            // Each call subscribes a new handler to Saved; the handler unsubscribes itself the
            // first time it handles a save.
            if (projectItem != null && projectItem.Document != null && reportDescriptor.IsSectionReport)
            {
                if (_documentEvents == null)
                    _documentEvents = new DocumentEvents(manager, projectItem.ContainingProject);
                var file = DTEHelper.GetFullPath(projectItem);
                var info = _projectItems[file] = new ProjectItemInfo(this, projectItem);
                _documentEvents.Saved += info.OnDocumentSaved;
            }

            return output;
        }

        /// <summary>
        /// Handles the resx files nested under the report item: each existing .resx child is
        /// loaded, and it is rewritten only if duplicate data entries were removed, keeping the
        /// encoding the file was read with.
        /// </summary>
        private void OnDocumentSavedImpl(ProjectItem projectItem)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(OnDocumentSavedImpl));
            foreach (ProjectItem child in projectItem.ProjectItems)
            {
                var path = child.get_FileNames(0);
                if (string.IsNullOrEmpty(path) || !path.EndsWith(".resx", StringComparison.InvariantCultureIgnoreCase) || !File.Exists(path))
                    continue;
                System.Text.Encoding converter = System.Text.Encoding.UTF8;
                var doc = new XmlDocument();
                using (var fs = new FileStream(path, FileMode.Open))
                using (var sr = new StreamReader(fs, true))
                {
                    // Peek makes the reader look at the byte-order mark, so that CurrentEncoding
                    // reports the file's actual encoding rather than the UTF-8 default.
                    sr.Peek();
                    converter = sr.CurrentEncoding;
                    using (var reader = XmlReader.Create(sr))
                    {
                        doc.Load(reader);
                    }
                }
                if (RemoveDuplicateNodes(doc, "data"))
                {
                    // The file is written back in the same encoding, indented with two spaces, and
                    // with the XML declaration kept.
                    var writer = XmlWriter.Create(path, new XmlWriterSettings { OmitXmlDeclaration = false, Indent = true, IndentChars = "  ", NewLineHandling = NewLineHandling.None, Encoding = converter });
                    try
                    {
                        doc.Save(writer);
                    }
                    finally
                    {
                        ((IDisposable)writer)?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the first element for each name and removes the later ones, skipping elements with
        /// no name or an empty one; names are compared case-sensitively. Removal happens after the
        /// loop because the element list is live. For example, data a, b, a loses the third element
        /// and returns true.
        /// </summary>
        private static bool RemoveDuplicateNodes(XmlDocument doc, string tagName)
        {
            var hashSet = new System.Collections.Generic.HashSet<string>();
            var collection = new System.Collections.Generic.List<XmlNode>();
            foreach (XmlNode item in doc.GetElementsByTagName(tagName))
            {
                if (item.Attributes == null)
                    continue;
                var attr = item.Attributes["name"];
                if (attr == null || string.IsNullOrEmpty(attr.Value))
                    continue;
                if (hashSet.Add(attr.Value))
                    continue;
                collection.Add(item);
            }
            foreach (var x in collection)
            {
                if (x.ParentNode != null)
                    x.ParentNode.RemoveChild(x);
            }
            return collection.Count > 0;
        }

        /// <summary>
        /// Builds a new order: each variable declaration, in its original order, is followed by
        /// every assignment of a `new` expression to a local with that name, and then all other
        /// statements follow in their original order. For example, [foo(); x = new A(); A x;]
        /// becomes [A x; x = new A(); foo();].
        /// </summary>
        private CodeStatementCollection OrderInitializeStatements(CodeStatementCollection col)
        {
            var result = new CodeStatementCollection();
            foreach (var item in col)
            {
                if (!(item is CodeVariableDeclarationStatement varDeclaration))
                    continue;
                result.Add(varDeclaration);
                foreach (var statement in col)
                {
                    if (!(statement is CodeAssignStatement assignStatement 
                        && assignStatement.Left is CodeVariableReferenceExpression leftExpression
                        && assignStatement.Right is CodeObjectCreateExpression))
                        continue;
                    if (leftExpression.VariableName == varDeclaration.Name)
                        result.Add(assignStatement);
                }
            }
            foreach (CodeStatement item in col)
            {
                // Contains compares statement objects by reference, so each statement that has
                // already been moved is added only once.
                if (!result.Contains(item))
                    result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Returns the part of the path after "App_Code" and its separator, with the file name
        /// removed. C:\Site\App_Code\Reports\Report1.cs gives "Reports\", a report directly in
        /// App_Code gives an empty string, and a path without App_Code gives null.
        /// </summary>
        private string GetSourceFileDirectory(string sourceFullPath, string codeFileName)
        {
            if (sourceFullPath == null)
                return null;
            var appCodeIndex = sourceFullPath.IndexOf(AppCode);
            if (appCodeIndex == -1)
                return null;
            var max = appCodeIndex + AppCode.Length;
            if (max >= sourceFullPath.Length + 1)
                return null;
            var projectItemRelativePath = sourceFullPath.Substring(max + 1);
            projectItemRelativePath = projectItemRelativePath.Replace(codeFileName, string.Empty);
            return projectItemRelativePath;
        }

        /// <summary>
        /// Registers with the running document table in its constructor and reports two things:
        /// saves, through the Saved event, and .resx files whose last lock was released, which it
        /// deletes when they are empty.
        /// </summary>
        private class DocumentEvents : IVsRunningDocTableEvents
        {
            private IServiceProvider _serviceProvider;
            private readonly IVsRunningDocumentTable _rdt;
            private uint _rdtEventCookie;
            private Project _project;
            internal DocumentEvents(IServiceProvider serviceProvider, Project containingProject)
            {
                ThreadHelper.ThrowIfNotOnUIThread(".ctor");
                _serviceProvider = serviceProvider;
                _project = containingProject;
                _rdt = _serviceProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
                Assumes.Present(_rdt);
                _rdt.AdviseRunningDocTableEvents(this, out _rdtEventCookie);
            }

            /// <summary>
            /// Carries the full path (moniker) of the saved document.
            /// </summary>
            public event Action<string> Saved;

            /// <summary>
            /// Document info is looked up only while there are subscribers, and the COM pointer it
            /// returns is released afterwards.
            /// </summary>
            public int OnAfterSave(uint docCookie)
            {
                if (Saved != null)
                {
                    IntPtr punk = IntPtr.Zero;
                    try
                    {
                        _rdt.GetDocumentInfo(docCookie, out var _, out var _, out var _, out string file, out var _, out var _, out punk);
                        Saved(file);
                    }
                    finally
                    {
                        if (punk != IntPtr.Zero)
                            Marshal.Release(punk);
                    }
                }
                return VSConstants.S_OK;
            }

            /// <summary>
            /// Acts only once both the read and the edit lock counts reach zero. The path check for
            /// .resx is case-sensitive.
            /// </summary>
            public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(OnBeforeLastDocumentUnlock));
                if (dwReadLocksRemaining == 0 && dwEditLocksRemaining == 0)
                {
                    var path = GetDocumentPath(docCookie);
                    if (!IsDocumentOpen(path) && path.EndsWith(".resx")
                        && DTEHelper.IsResxFileEmpty(path))
                    {
                        // The full path is passed so the exact project item and file are removed.
                        DeleteFileFromProject(path);
                    }
                }
                return VSConstants.S_OK;
            }

            private string GetDocumentPath(uint docCookie)
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(GetDocumentPath));
                IntPtr punk = IntPtr.Zero;
                try
                {
                    _rdt.GetDocumentInfo(docCookie, out var _, out var _, out var _, out string file, out var _, out var _, out punk);
                    return file;
                }
                finally
                {
                    if (punk != IntPtr.Zero)
                        Marshal.Release(punk);
                }
            }

            /// <summary>
            /// Asks the table on its own, and treats the document as open only when the lookup
            /// succeeds with a non-zero cookie.
            /// </summary>
            private bool IsDocumentOpen(string documentPath)
            {
                var service = _serviceProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
                if (service == null)
                    return false;
                IntPtr punk = IntPtr.Zero;
                try
                {
                    int result = service.FindAndLockDocument(0, documentPath, out var hierarchy, out var itemId, out punk, out uint docCookie);
                    return result == VSConstants.S_OK && docCookie != 0;
                }
                finally
                {
                    if (punk != IntPtr.Zero)
                        Marshal.Release(punk);
                }
            }

            /// <summary>
            /// Looks the full path up across the whole solution. If it is found, the project item
            /// is removed and then the file is deleted if it still exists; if not, nothing happens.
            /// </summary>
            public void DeleteFileFromProject(string resxFileName)
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(DeleteFileFromProject));
                ProjectItem result = _project.DTE.Solution.FindProjectItem(resxFileName);
                if (result != null)
                {
                    result.Delete();
                    if (File.Exists(resxFileName))
                    {
                        File.Delete(resxFileName);
                    }
                }
            }

            /// <summary>
            /// The remaining table callbacks do nothing and return S_OK.
            /// </summary>
            public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) => VSConstants.S_OK;

            public int OnAfterAttributeChange(uint docCookie, uint grfAttribs) => VSConstants.S_OK;

            public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame) => VSConstants.S_OK;

            public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame) => VSConstants.S_OK;
        }

        /// <summary>
        /// Binds a save handler to the serializer and the report item it was registered for.
        /// </summary>
        private class ProjectItemInfo
        {
            private readonly ReportRootCodeDomSerializer _serializer;
            private readonly ProjectItem _projectItem;
            public ProjectItemInfo(ReportRootCodeDomSerializer serializer, ProjectItem projectItem)
            {
                _serializer = serializer;
                _projectItem = projectItem;
            }

            /// <summary>
            /// Checks only whether the saved path is a key in _projectItems, not whether it is this
            /// entry's own file. It then cleans the item stored under that key.
            /// </summary>
            public void OnDocumentSaved(string filePath)
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(OnDocumentSaved));
                if (_serializer._projectItems.TryGetValue(filePath, out var item))
                {
                    _serializer._documentEvents.Saved -= OnDocumentSaved;
                    _serializer.OnDocumentSavedImpl(item._projectItem);
                }
            }
        }
    }
}
