/*
 * Acts as the root designer serializer for reports. It resolves the root serializer registered for
 * Component through the designer host, hands loading and code generation to it, and wraps those
 * calls with project and resource handling. For non-web projects, Deserialize loads directly and
 * points the report's resource locator at the source folder. For web projects it temporarily
 * replaces IResourceService with a ReportResourceService bound to a .resx under
 * App_GlobalResources. Serialize mirrors this: it makes sure a .resx project item exists, patches
 * a resources variable into InitializeComponent, reorders that method's statements, and for open
 * section reports subscribes to save events that strip duplicate data entries from the companion
 * .resx.
 */
namespace GrapeCity.ActiveReports.Serializer
{
    using System;
    using System.CodeDom;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using EnvDTE;
    using GrapeCity.ActiveReports.Design.ArDesigner;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Project = EnvDTE.Project;

    public class ReportRootCodeDomSerializer : CodeDomSerializer
    {
        private const string AppGlobalResources = "App_GlobalResources";
        private const string AppCode = "App_Code";
        /// <summary>
        /// Created on the first Serialize of an open section report and reused afterwards; each
        /// ProjectItemInfo handler attaches to its Saved event.
        /// </summary>
        private DocumentEvents _documentEvents;
        /// <summary>
        /// Keyed by the report source file's full path; a later Serialize of the same path
        /// overwrites the entry, and save handlers act only when the saved path is a key here.
        /// </summary>
        private readonly IDictionary<string, ProjectItemInfo> _projectItems =
            new Dictionary<string, ProjectItemInfo>();

        /// <summary>
        /// A null item or an item with no open document is left alone; otherwise its editor is
        /// closed with the given save choice.
        /// </summary>
        private void CloseDocument(ProjectItem projectItem, vsSaveChanges saveChanges)
        {
            if (projectItem != null && projectItem.Document != null)
            {
                projectItem.Document.Close(saveChanges);
            }
        }

        /// <summary>
        /// Depth-first search that checks path itself, then each subdirectory in the order
        /// Directory.GetDirectories gives, and returns the first match. It returns string.Empty,
        /// never null, when nothing matches or path does not exist. Example: with A\B\x.resx,
        /// FindFile("A", "x.resx") misses A\x.resx, recurses into A\B and returns A\B\x.resx.
        /// </summary>
        private static string FindFile(string path, string fileName)
        {
            // serach recursively
            // return its path
            var fullPath = Path.Combine(path, fileName);
            if (File.Exists(fullPath))
            {
                return fullPath;
            }

            if (Directory.Exists(path))
            {
                var subFolders = Directory.GetDirectories(path);
                foreach (var folder in subFolders)
                {
                    var result = FindFile(folder, fileName);
                    if (result != string.Empty)
                    {
                        return result;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Replaces any registered ICodeDomPackageService with a new one bound to dte, so each call
        /// leaves exactly this instance registered. It then saves all documents. If an assembly
        /// file with a fixed name is absent from the first active project's output folder (project
        /// FullPath combined with the active configuration's OutputPath), it asks the service to
        /// build the project.
        /// </summary>
        private static void InitService(_DTE dte, IServiceContainer container)
        {
            ICodeDomPackageService codeDomPackageService = new CodeDomPackageService(dte);
            container.RemoveService(typeof(ICodeDomPackageService));
            container.AddService(typeof(ICodeDomPackageService), codeDomPackageService);

            dte.Documents.SaveAll();
            var activeSolutionProjects = (Array)dte.ActiveSolutionProjects;
            // With no active project there is no output folder to check, so only the save has
            // happened.
            if (activeSolutionProjects.Length == 0)
            {
                return;
            }

            var firstProject = (Project)activeSolutionProjects.GetValue(0);
            var outputPath = firstProject.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value
                .ToString();
            var targetPath = Path.Combine(
                Path.Combine(firstProject.Properties.Item("FullPath").Value.ToString(), outputPath),
                "SOLDENIX.ActiveReports, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff.dll");
            if (!File.Exists(targetPath))
            {
                codeDomPackageService.BuildProject();
            }
        }

        /// <summary>
        /// Returns null when no root serializer can be resolved. Any failure inside InitService,
        /// including a null dte or container, is swallowed so loading still proceeds.
        /// </summary>
        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            var serializer = GetSerializer(manager);
            if (serializer == null)
            {
                return null;
            }

            // The automation object may be registered under either _DTE or DTE; the first non-null
            // one wins.
            var dte = (manager.GetService(typeof(_DTE)) as _DTE) ?? (manager.GetService(typeof(DTE)) as _DTE);
            var container = (IServiceContainer)manager.GetService(typeof(IServiceContainer));
            var projectItem = GetProjectItem(manager);
            try
            {
                InitService(dte, container);
            }
            catch
            {
                // ignored
            }

            object result = null;
            // Non-web projects read resources without an App_GlobalResources .resx, so the
            // delegated serializer runs with the current IResourceService.
            if (!ProjectHelper.IsWebProject(manager))
            {
                // st-raf does not need resources...
                result = serializer.Deserialize(manager, codeObject);
                try
                {
                    var wrapper = SectionReportWrapper.FromObject(result);
                    if (wrapper != null)
                    {
                        // For a source file C:\Proj\Reports\R.cs, baseDir is C:\Proj\Reports. Any
                        // failure while setting the base is ignored, and the loaded report is
                        // still returned.
                        var baseDir = Path.GetDirectoryName(projectItem.GetFullPath());
                        Uri uri;
                        // The trailing separator matters for URI resolution: without it the last
                        // folder name would be treated as a file segment, and relative paths would
                        // resolve against its parent.
                        if (Uri.TryCreate(baseDir + Path.DirectorySeparatorChar, UriKind.RelativeOrAbsolute, out uri))
                        {
                            wrapper.SetBaseUri(uri);
                        }
                    }
                }
                catch
                {
                    // ignored
                }

                // Casts result to IComponent and reads its Site, so the delegated serializer must
                // have returned a sited component here.
                var service = ((IComponent)result).Site.GetService(typeof(IDesignerHost)) as IDesignerHost; 
                if (service != null)
                {
                    foreach (var item in service.Container.Components)
                    {
                        // Force fields initialization 
                        var component = item as ISupportInitialize;
                        if (component != null)
                        {
                            component.EndInit();
                        }
                    }
                }

                return result;
            }

            // Web path. The .resx name comes first from a string literal assigned to a local
            // called resourceFileName in InitializeComponent, then from the source file name, for
            // example Report1.cs gives Report1.resx.
            var codeTypeDeclaration = codeObject as CodeTypeDeclaration;
            var resourceFileName = GetResxFileName(codeTypeDeclaration);
            if (string.IsNullOrEmpty(resourceFileName))
            {
                resourceFileName = GetResxFileName(projectItem);
            }

            // The bare name is kept for the recursive search if the expected location is missing.
            var initialResxFileName1 = resourceFileName;
            resourceFileName = Path.Combine(AppGlobalResources, resourceFileName);
            // Expected location: <project folder>\App_GlobalResources\<name>.resx.
            resourceFileName = Path.Combine(projectItem.ContainingProject.GetFullPath(), resourceFileName);
            if (!File.Exists(resourceFileName))
            {
                //resx file may be located in 'out of place code'
                var foundResxFile = FindFile(
                    Path.Combine(projectItem.ContainingProject.GetFullPath(), AppGlobalResources),
                    initialResxFileName1);
                // if resx file doesn't exist, can't load resx resources...
                if (foundResxFile == string.Empty)
                {
                    // Without a .resx file the report is loaded with whatever resource service is
                    // already registered.
                    result = serializer.Deserialize(manager, codeObject);
                    return result;
                }

                resourceFileName = foundResxFile;
            }

            // The replacement IResourceService is in place only for the delegated call. The
            // finally block removes it, disposes it and restores the previous service if there was
            // one, even when deserialization fails. A failure is turned into a null result instead
            // of being thrown.
            var oldService = manager.GetService(typeof(IResourceService)) as IResourceService;
            container.RemoveService(typeof(IResourceService));
            var service1 = new ReportResourceService(resourceFileName, manager);
            container.AddService(typeof(IResourceService), service1);
            try
            {
                result = serializer.Deserialize(manager, codeTypeDeclaration);
            }
            catch
            {
                result = null;
            }
            finally
            {
                container.RemoveService(typeof(IResourceService));
                service1.Dispose();
                if (oldService != null)
                {
                    container.AddService(typeof(IResourceService), oldService);
                }
            }

            return result;
        }

        private CodeMemberMethod FindInitializeMethod(CodeTypeDeclaration codeTypeDeclaration)
        {
            // Looks up the generated designer method by its fixed name; null when the declaration
            // has none.
            return codeTypeDeclaration.FindMethod("InitializeComponent");
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private ProjectItem ForceResourceProjectItem(IServiceProvider serviceProvider)
        {
            var projectItem = GetProjectItem(serviceProvider);
            if (projectItem == null)
            {
                return null;
            }

            var resxFileName = this.GetResxFileName(projectItem);
            var realProjectItem = projectItem.ContainingProject.ProjectItems.OfType<ProjectItem>()
                .Select(x => x.FindProjectItem(resxFileName)).FirstOrDefault(x => x != null);
            if (realProjectItem == null)
            {
                var fileName = Path.ChangeExtension(projectItem.GetFullPath(), "resx");
                // The file is created empty and its handle closed at once so the project system
                // can add it from disk.
                File.Create(fileName).Close();
                realProjectItem = projectItem.Collection.AddFromFile(fileName);
            }

            return realProjectItem;
        }

        /// <summary>
        /// Finds or creates the App_GlobalResources folder at the project root. For a source under
        /// App_Code, the .resx goes in a matching subfolder. Example: C:\Site\App_Code\Reports\R.cs
        /// gives the subfolder "Reports\", so that folder is created and the name becomes
        /// Reports\R.resx.
        /// </summary>
        private ProjectItem ForceWebResourceProjectItem(IServiceProvider serviceProvider)
        {
            var projectItem = GetProjectItem(serviceProvider);
            var resxFileName = this.GetResxFileName(projectItem);
            var project = projectItem.ContainingProject;
            var folder = project.ProjectItems.GetProjectItem(AppGlobalResources) ??
                         project.ProjectItems.AddFolder(AppGlobalResources, "");
            // This lookup uses the bare name, before any App_Code subfolder prefix is added.
            var resourceFolderProjectItem = folder.FindProjectItem(resxFileName);
            string sourceFileDirectory = projectItem.GetFullPath();
            sourceFileDirectory = this.GetSourceFileDirectory(
                sourceFileDirectory, projectItem.GetFileName());
            var fullResourceFolderPath = folder.GetFullPath();
            if (!string.IsNullOrEmpty(sourceFileDirectory))
            {
                var resourceSubFolderPath = Path.Combine(fullResourceFolderPath, sourceFileDirectory);
                if (!Directory.Exists(resourceSubFolderPath))
                {
                    Directory.CreateDirectory(resourceSubFolderPath);
                }

                resxFileName = sourceFileDirectory + resxFileName;
            }

            if (resourceFolderProjectItem == null)
            {
                resxFileName = Path.Combine(fullResourceFolderPath, resxFileName);
                File.Create(resxFileName).Close();
                resourceFolderProjectItem = folder.ProjectItems.AddFromFile(resxFileName);
            }

            // Any open editor on the .resx is closed with its changes saved before the item is
            // handed back.
            CloseDocument(resourceFolderProjectItem, vsSaveChanges.vsSaveChangesYes);
            return resourceFolderProjectItem;
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private ProjectItem GetProjectItem(IServiceProvider serviceProvider)
        {
            // Null when the provider has no ProjectItem service or returns another type.
            return serviceProvider.GetService(typeof(ProjectItem)) as ProjectItem;
        }

        private string GetResxFileName(ProjectItem projectItem)
        {
            // Path.ChangeExtension replaces only the last extension: Report1.cs gives
            // Report1.resx, and Report1.Designer.cs gives Report1.Designer.resx.
            var initialResxFileName = projectItem.GetFileName();
            return Path.ChangeExtension(initialResxFileName, "resx");
        }

        /// <summary>
        /// Reads the generated statement string resourceFileName = "..." inside
        /// InitializeComponent. Any missing step returns string.Empty so the caller falls back to
        /// the file-based name: no method, no such variable, a non-literal initializer, or a
        /// non-string value.
        /// </summary>
        private string GetResxFileName(CodeTypeDeclaration typeDeclaration)
        {
            var method = this.FindInitializeMethod(typeDeclaration);
            if (method == null)
            {
                return string.Empty;
            }

            var resourceVariable = method.Statements.FindVariableDeclaration("resourceFileName");
            if (resourceVariable == null)
            {
                return string.Empty;
            }

            var expression = resourceVariable.InitExpression as CodePrimitiveExpression;
            if (expression == null)
            {
                return string.Empty;
            }

            if (!(expression.Value is string))
            {
                return string.Empty;
            }

            return expression.Value as string;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private CodeDomSerializer GetSerializer(IDesignerSerializationManager manager)
        {
            var attribute =
                TypeDescriptor.GetAttributes(typeof(Component))[typeof(RootDesignerSerializerAttribute)] as
                    RootDesignerSerializerAttribute;
            if (attribute == null)
            {
                return null;
            }

            var host = manager.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
            {
                return null;
            }

            var serializerType = host.GetType(attribute.SerializerTypeName);
            if (serializerType == null)
            {
                return null;
            }

            return Activator.CreateInstance(serializerType) as CodeDomSerializer;
        }

        /// <summary>
        /// Inserts a local named resources as the first statement of InitializeComponent,
        /// constructed from typeof(resourceType). For non-web code an existing resources
        /// declaration is kept, and the method returns false without changes. For web code any
        /// existing declaration is replaced.
        /// </summary>
        private bool PatchResourceStatements(CodeTypeDeclaration typeDeclaration, string resourceType, bool webProject)
        {
            if (typeDeclaration == null || string.IsNullOrEmpty(resourceType))
            {
                return false;
            }

            var method = this.FindInitializeMethod(typeDeclaration);
            if (method == null)
            {
                return false;
            }

            var variable = method.Statements.FindVariableDeclaration("resources");
            if (variable != null)
            {
                if (webProject)
                {
                    method.Statements.Remove(variable);
                }
                else
                {
                    return false;
                }
            }

            // For a web report whose file is Report1.cs this yields:
            // System.ComponentModel.ComponentResourceManager resources = new
            // System.ComponentModel.ComponentResourceManager(typeof(Resources.Report1)).
            var variableName = webProject ? "System.ComponentModel.ComponentResourceManager" : "System.Resources.ResourceManager";
            var resourceVariable = new CodeVariableDeclarationStatement(variableName,
                "resources", new CodeObjectCreateExpression(variableName, new CodeTypeOfExpression(resourceType)));
            method.Statements.Insert(0, resourceVariable);
            return true;
        }

        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            // With a null converter file name, the project item's file name is used to name the
            // web resource type.
            return this.Serialize(manager, value, null);
        }

        /// <summary>
        /// Removes inherited components from the container before delegating, so the root
        /// serializer sees only components declared in this class. AddInheritedComponents puts them
        /// back afterwards.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public object Serialize(IDesignerSerializationManager manager, object value, string converterFileName)
        {
            IComponent sectionReport = (IComponent)value;
            var service = manager.GetService(typeof(InheritanceService)) as InheritanceService;
            if (service != null)
            {
                if (((IComponent)value).Site != null)
                {
                    // Iterating from the end keeps indexes of components not yet visited stable
                    // while Remove shrinks the collection.
                    for (var i = sectionReport.Site.Container.Components.Count - 1; i >= 0; i--)
                    {
                        var component = sectionReport.Site.Container.Components[i];
                        if (service.GetInheritanceAttribute(component).InheritanceLevel !=
                            InheritanceLevel.NotInherited)
                        {
                            sectionReport.Site.Container.Remove(component);
                        }
                    }
                }
            }

            object result = null;
            var resourceProjectItem = this.GetProjectItem(manager);
            var converterFilename1 = converterFileName;
            // An explicit converterFileName wins. Otherwise the source file name is used, and its
            // name without extension forms the web resource type, for example Report1.cs gives
            // Resources.Report1.
            if (string.IsNullOrEmpty(converterFilename1) && resourceProjectItem != null)
            {
                converterFilename1 = resourceProjectItem.GetFileName();
            }

            var serializer = this.GetSerializer(manager);
            if (serializer == null)
            {
                return null;
            }

            var wrapper = SectionReportWrapper.FromObject(value);
            var webProject = ProjectHelper.IsWebProject(manager);
            if (!webProject)
            {
                // Ensures the companion .resx item exists before code generation. The report's
                // IsSerializing flag is raised only for the delegated call.
                this.ForceResourceProjectItem(manager);
                wrapper.IsSerializing = true;
                result = serializer.Serialize(manager, value);
                wrapper.IsSerializing = false;
                if (wrapper != null)
                {
                    var declaration = result as CodeTypeDeclaration;
                    if (declaration != null)
                    {
                        // The non-web resources type is the report's own Name, for example Report1
                        // gives typeof(Report1).
                        this.PatchResourceStatements(declaration, wrapper.Name, false);
                    }
                }
            }
            else
            {
                // Web path: IResourceService is swapped as in Deserialize, pointing at the forced
                // App_GlobalResources .resx. Here a failure is rethrown after the original service
                // is restored.
                var container = manager.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (container == null)
                {
                    return null;
                }

                var oldService = manager.GetService(typeof(IResourceService)) as IResourceService;
                if (oldService != null)
                {
                    container.RemoveService(typeof(IResourceService));
                }

                var service2 = new ReportResourceService(this.ForceWebResourceProjectItem(manager).GetFullPath(), manager);
                container.AddService(typeof(IResourceService), service2);
                try
                {
                    wrapper.IsSerializing = true;
                    result = serializer.Serialize(manager, value);
                    wrapper.IsSerializing = false;
                    var declaration = result as CodeTypeDeclaration;
                    if (declaration != null)
                    {
                        this.PatchResourceStatements(declaration,
                            "Resources." + Path.GetFileNameWithoutExtension(converterFilename1), webProject);
                    }
                }
                catch
                {
                    result = null;
                    throw;
                }
                finally
                {
                    container.RemoveService(typeof(IResourceService));
                    service2.Dispose();
                    if (oldService != null)
                    {
                        container.AddService(typeof(IResourceService), oldService);
                    }
                }
            }

            if (service != null)
            {
                service.AddInheritedComponents(sectionReport, sectionReport.Site.Container);
            }

            // Reorders InitializeComponent so each variable declaration is followed directly by
            // the statements that construct it.
            if (result != null)
            {
                var typeDeclaration = (CodeTypeDeclaration)result;
                var method = this.FindInitializeMethod(typeDeclaration);
                var codeStatementCollection = method?.Statements;
                if (codeStatementCollection != null)
                {
                    var orderInitializeStatements = this.OrderInitializeStatements(codeStatementCollection);
                    codeStatementCollection.Clear();
                    codeStatementCollection.AddRange(orderInitializeStatements);
                }
            }

            // Only open section reports get a save hook. Each such Serialize adds one more handler
            // to Saved, and each handler removes itself after its first matching save.
            if (resourceProjectItem != null
                && resourceProjectItem.Document != null
                && wrapper.IsSectionReport)
            {

                if (_documentEvents == null)
                {
                    _documentEvents = new DocumentEvents(manager, resourceProjectItem.ContainingProject);
                }
                var initialResxFileName = resourceProjectItem.GetFullPath();
                var projectItemInfo = _projectItems[initialResxFileName] =
                        new ProjectItemInfo(this, resourceProjectItem);
                _documentEvents.Saved += projectItemInfo.OnDocumentSaved;                
            }

            return result;
        }

        private void OnDocumentSavedImpl([System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")] ProjectItem projectItem)
        {
            // Goes over the source item's child items. Each one that is an existing .resx file is
            // parsed, stripped of duplicate data entries, and rewritten only when something was
            // removed.
            foreach (ProjectItem resxProjectItem in projectItem.ProjectItems)
            {
                string resxFileName = resxProjectItem.get_FileNames(0);
                if (!string.IsNullOrEmpty(resxFileName)
                    && resxFileName.EndsWith(".resx", StringComparison.InvariantCultureIgnoreCase)
                    && File.Exists(resxFileName))
                {
                    var encoding = Encoding.UTF8;
                    var doc = new XmlDocument();
                    using (var stream = new FileStream(resxFileName, FileMode.Open))
                    using (var streamReader = new StreamReader(stream, true))
                    {
                        // StreamReader detects a byte order mark only once it reads. Peek triggers
                        // that read, so CurrentEncoding then reports the detected encoding and the
                        // rewrite keeps it.
                        streamReader.Peek();
                        encoding = streamReader.CurrentEncoding;
                        using (var reader = XmlReader.Create(streamReader))
                        {
                            doc.Load(reader);
                        }
                    }

                    if (RemoveDuplicateNodes(doc, "data"))
                    {
                        using (var writer = XmlWriter.Create(resxFileName,
                            new XmlWriterSettings()
                            {
                                OmitXmlDeclaration = false,
                                Indent = true,
                                IndentChars = "  ",
                                NewLineHandling = NewLineHandling.None,
                                Encoding = encoding
                            }))
                        {
                            doc.Save(writer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the first element with each name and collects later ones. They are removed
        /// afterwards because GetElementsByTagName returns a live list that would shift if changed
        /// during enumeration. Elements with no name or an empty name are never treated as
        /// duplicates. Example: data a, data b, data a removes the third element and returns true.
        /// </summary>
        private static bool RemoveDuplicateNodes(XmlDocument doc, string tagName)
        {
            var names = new HashSet<string>();
            var dups = new List<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName(tagName))
            {
                if (node.Attributes != null)
                {
                    var nameAttr = node.Attributes["name"];
                    if (nameAttr != null && !string.IsNullOrEmpty(nameAttr.Value)
                        && !names.Add(nameAttr.Value))
                    {
                        dups.Add(node);
                    }
                }
            }
            foreach (var node in dups)
            {
                if (node.ParentNode != null)
                    node.ParentNode.RemoveChild(node);
            }
            return dups.Count > 0;
        }

        /// <summary>
        /// Builds a new collection. Each variable declaration comes first, followed by every
        /// assignment of a new object to a variable of that name, in original order. All other
        /// statements follow in their original order. Example: [x = new X(); X x; y.Foo();] becomes
        /// [X x; x = new X(); y.Foo();].
        /// </summary>
        private CodeStatementCollection OrderInitializeStatements(CodeStatementCollection col)
        {
            var list = new CodeStatementCollection();
            foreach (var statement in col)
            {
                if (statement is CodeVariableDeclarationStatement varDeclaration)
                {
                    list.Add(varDeclaration);

                    foreach (var statement2 in col)
                    {
                        if (statement2 is CodeAssignStatement statement1
                            && statement1.Left is CodeVariableReferenceExpression expression
                            && statement1.Right is CodeObjectCreateExpression
                            && expression.VariableName == varDeclaration.Name)
                        {
                            list.Add(statement1);
                        }
                    }
                }
            }

            foreach (CodeStatement statement in col)
            {
                // Statements already placed next to their declaration are skipped here, so each
                // appears only once from this pass.
                if (!list.Contains(statement))
                {
                    list.Add(statement);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the part of the path after App_Code with the file name removed, or null when
        /// there is no path or no App_Code segment. Examples: C:\Site\App_Code\Reports\R.cs with
        /// R.cs gives "Reports\", and C:\Site\App_Code\R.cs gives an empty string, which the caller
        /// treats as no subfolder.
        /// </summary>
        private string GetSourceFileDirectory(string sourceFullPath, string codeFileName)
        {
            if (sourceFullPath == null)
            {
                return null;
            }

            var appCodeIndex = sourceFullPath.IndexOf(AppCode);
            if (appCodeIndex == -1)
            {
                return null;
            }

            var resourceFullPath = appCodeIndex + AppCode.Length;
            if (resourceFullPath >= sourceFullPath.Length + 1)
            {
                return null;
            }

            return sourceFullPath.Substring(resourceFullPath + 1).Replace(codeFileName, string.Empty);
        }

        // to avoid bug with dups in *.resx
        private class DocumentEvents : IVsRunningDocTableEvents
        {
            /// <summary>
            /// Saved files.
            /// The argument is the document (file) path.
            /// </summary>
            public event Action<string> Saved;

            /// <summary>
            /// Running document table events arrive for every document in the environment;
            /// subscribers filter by the path passed to Saved.
            /// </summary>
            private IServiceProvider _serviceProvider;
            private readonly IVsRunningDocumentTable _rdt;
            private uint _rdtEventCookie;
            private Project _project;

            internal DocumentEvents(IServiceProvider serviceProvider, Project containingProject)
            {
                _serviceProvider = serviceProvider;
                _project = containingProject;
                _rdt = _serviceProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
                // Subscribes this object at construction. The returned cookie identifies the
                // subscription.
                _rdt.AdviseRunningDocTableEvents(this, out _rdtEventCookie);
            }

            /// <summary>
            /// Does nothing without subscribers. Otherwise it resolves the cookie to the document's
            /// moniker, its full path, and raises Saved. The document data pointer returned by
            /// GetDocumentInfo is a COM reference, released in finally.
            /// </summary>
            public int OnAfterSave(uint docCookie)
            {
                if (Saved != null)
                {
                    var docPtr = IntPtr.Zero;
                    try
                    {
                        string docPath;
                        uint flags, readLockCount, editLockCount, itemId;
                        _rdt.GetDocumentInfo(docCookie, out flags, out readLockCount, out editLockCount, out docPath, out var hierarchy, out itemId, out docPtr);
                        Saved.Invoke(docPath);
                    }
                    finally
                    {
                        if (docPtr != IntPtr.Zero)
                        {
                            System.Runtime.InteropServices.Marshal.Release(docPtr);
                        }
                    }
                }
                return VSConstants.S_OK;
            }

            public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
            {
                // Acts only when the last read and edit locks are gone. A .resx that is no longer
                // open and that DTEHelper reports as empty is removed from the project and disk.
                // The extension check is case-sensitive.
                if (dwReadLocksRemaining == 0 && dwEditLocksRemaining == 0)
                {
                    var documentPath = GetDocumentPath(docCookie);
                    if (IsDocumentOpen(documentPath) == false && documentPath.EndsWith(".resx") && DTEHelper.IsResxFileEmpty(documentPath))
                    {
                        DeleteFileFromProject(documentPath);
                    }
                }

                return VSConstants.S_OK;
            }

            private string GetDocumentPath(uint docCookie)
            {
                // Throws when called off the UI thread.
                ThreadHelper.ThrowIfNotOnUIThread(nameof(GetDocumentPath));
                var docPtr = IntPtr.Zero;
                try
                {
                    _rdt.GetDocumentInfo(docCookie, out var flags, out var readLocks, out var writeLocks, out var moniker, out var hierarchy, out var itemId, out docPtr);
                    return moniker;
                }
                finally
                {
                    if (docPtr != IntPtr.Zero)
                    {
                        System.Runtime.InteropServices.Marshal.Release(docPtr);
                    }
                }
            }

            private bool IsDocumentOpen(string documentPath)
            {
                // Returns false when the running document table service is unavailable. Lock type
                // 0 asks the table not to take a lock, and a found document yields S_OK with a
                // non-zero cookie.
                var runningDocumentTable = _serviceProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
                if (runningDocumentTable == null)
                {
                    return false;
                }

                IVsHierarchy hierarchy;
                uint itemid;
                var docPtr = IntPtr.Zero;

                try
                {
                    var result = runningDocumentTable.FindAndLockDocument(0, documentPath, out hierarchy, out itemid, out docPtr, out var docCookie);
                    return result == VSConstants.S_OK && docCookie != 0;
                }
                finally
                {
                    if (docPtr != IntPtr.Zero)
                    {
                        System.Runtime.InteropServices.Marshal.Release(docPtr);
                    }
                }
            }

            /// <summary>
            /// Does nothing when the solution has no item for the path. ProjectItem.Delete removes
            /// the item, and any file still on disk afterwards is deleted too.
            /// </summary>
            public void DeleteFileFromProject(string resxFileName)
            {
                var realProjectItem = _project.DTE.Solution.FindProjectItem(resxFileName);
                if (realProjectItem != null)
                {
                    realProjectItem.Delete();
                    if (File.Exists(resxFileName))
                    {
                        File.Delete(resxFileName);
                    }
                }
            }

            /// <summary>
            /// The remaining event callbacks need no action and only report success.
            /// </summary>
            public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
            {
                return VSConstants.S_OK;
            }

            public int OnAfterAttributeChange(uint docCookie, uint grfAttribs)
            {
                return VSConstants.S_OK;
            }

            public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
            {
                return VSConstants.S_OK;
            }

            public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
            {
                return VSConstants.S_OK;
            }
        }

        /// <summary>
        /// Links a report source item to its serializer so a save can clean that item's .resx
        /// files.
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
            /// Runs for every saved document but acts only when the saved path is a key in
            /// _projectItems. It uses the item stored under that key, then detaches itself so it
            /// runs at most once.
            /// </summary>
            public void OnDocumentSaved(string filePath)
            {
                if (_serializer._projectItems.TryGetValue(filePath, out var info))
                {
                    _serializer._documentEvents.Saved -= this.OnDocumentSaved;
                    _serializer.OnDocumentSavedImpl(info._projectItem);
                }
            }
        }
    }
}
