/*
 * Supports the report item and project template wizards in Visual Studio. It creates reports
 * through a service container handed to the report wizard, then saves them over an empty project
 * item and renames them to a unique name. It also registers data providers and NuGet packages, and
 * patches the project file. The path of a newly created report is kept in a static field so that
 * IsNewReport can recognize it once, when the report is opened. Designer and resx companions get
 * DependentUpon links either through the DTE property or, for SDK-style projects, through a list
 * that ApplyDependentUponUpdates writes in one XML rewrite. A marker property in the project file,
 * read as one of three states, records whether the project wizard finished, and references to a
 * renamed report file are rewritten in code and markup files.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Interfaces;
using GrapeCity.ActiveReports.Design.ArDesigner.Protocol;
using GrapeCity.ActiveReports.Design.ArDesigner.Protocol.Requests;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.Data;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.NavigationTree;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using Microsoft.VisualStudio.Threading;
using WizardResult = Microsoft.VisualStudio.TemplateWizard.WizardResult;
using EnvDTE;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering;
using Microsoft.VisualStudio;
using Project = EnvDTE.Project;
using INugetInstallerService = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.INugetInstallerService;
using SNugetInstallerService = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.SNugetInstallerService;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    /// <summary>
    /// Provides helper methods for ProjectItemWizard.
    /// </summary>
    public static class WizardHelper
    {
        /// <summary>
        /// Holds the full path of the most recently created report. UpdateEmptyReport sets it
        /// through UpdateReportFileName, and IsNewReport consumes it once and then clears it. Being
        /// static, it is shared by every wizard run in the process, so only the latest path is
        /// remembered.
        /// </summary>
        private static string _reportFileName = string.Empty;
        /// <summary>
        /// MSBuild property name whose value ClassifyMarker turns into a ReportWizardState.
        /// MarkReportWizardConfigured writes it as "true".
        /// </summary>
        private const string ReportWizardConfiguredProperty = "ArReportWizardConfigured";
        /// <summary>
        /// MSBuild property read by GetReportProjectType; nothing in this class writes it.
        /// </summary>
        private const string ReportProjectTypeProperty = "ArReportProjectType";
        /// <summary>
        /// Compared against ProjectItem.Kind to tell folders from files. Both folder kinds are
        /// descended into when searching items, but only this kind contributes names to the paths
        /// built by GetRelativeFolderPath.
        /// </summary>
        private const string PhysicalFolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
        private const string VirtualFolderKind = "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
        /// <summary>
        /// Passed unchanged as the options argument of IVsRunningDocumentTable.SaveDocuments in
        /// SaveProjectFile.
        /// </summary>
        private const uint SaveDocumentsOptions = 4;

        // .cs/.vb: code references; .razor/.cshtml: Blazor/Razor; .html: plain web viewer references.
        private static readonly string[] ReportReferenceExtensions = { ".cs", ".vb", ".razor", ".cshtml", ".html" };

        // Matches the default new item report names.
        private static readonly Regex s_defaultNewItemReportName = new Regex(@"^Report\d*$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        // Default name used by the new-item flow when the user does not enter a name.
        internal const string DefaultNewItemReportName = "Report";

        /// <summary>
        /// Updates the report file folder when creating a new report.
        /// </summary>
        /// <param name="fileName">The report file name.</param>
        internal static void UpdateReportFileName(string fileName)
        {
            // Overwrites any earlier path that IsNewReport never matched.
            _reportFileName = fileName;
        }

        /// <summary>
        /// Updates the empty report file.
        /// </summary>
        /// <param name="projectItem">Visual Studio Project Item.</param>
        /// <param name="report">ActiveReports Page/Section report.</param>
        /// <param name="desiredBaseName">User-entered new-item name. When provided, the report file is renamed to a unique variant of this name instead of keeping its current name.</param>
        /// <returns>The updated report file name.</returns>
        public static string UpdateEmptyReport(ProjectItem projectItem, object report, string desiredBaseName = null)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateEmptyReport));
            // The first file name is the item's full path on disk. If that file is missing, the
            // path is returned unchanged and nothing is saved or renamed.
            var currentFileName = projectItem.FileNames[0];
            var extension = Path.GetExtension(currentFileName);
            if (!File.Exists(currentFileName))
            {
                return currentFileName;
            }

            // File.Create truncates the existing file, so the template's placeholder content is
            // replaced by the serialized report. CloseOutput is false because the stream has its
            // own using block.
            using (var fileStream = File.Create(currentFileName))
            using (var writer = XmlWriter.Create(fileStream, new XmlWriterSettings { Encoding = System.Text.Encoding.UTF8, CloseOutput = false }))
            {
                // A page report is written as RDL layout, and a section report as its saved
                // layout; any other object leaves the file empty.
                if (report is PageReport pageReport)
                {
                    if (!pageReport.Report.IsFixedPageReport)
                    {
                        pageReport.Save(writer);
                    }
                    else
                    {
                        // A fixed page report is downgraded on the model before saving, and the
                        // in-memory report stays downgraded after this call.
                        pageReport.Report.Downgrade();
                        pageReport.Save(writer);
                    }

                    // The extension is set here without a leading dot, while the one read from the
                    // path keeps its dot. The dot is added back when newFileName is composed.
                    extension = "rdlx";
                }
                else if (report is SectionReport sectionReport)
                {
                    sectionReport.SaveLayout(writer);
                    extension = "rpx";
                }
            }

            // Example: for "C:\P\Report1.rdlx", a page report and desiredBaseName "Sales", the new
            // name is "Sales.rdlx", or "Sales1.rdlx" if another project file already uses
            // "Sales.rdlx".
            var newFileName = $"{ResolveReportBaseName(projectItem, desiredBaseName, currentFileName, extension)}.{extension}";
            projectItem.Name = newFileName;
            // Rename failures from the shell are swallowed. The returned path is still built from
            // newFileName even if the file kept its old name.
            try
            {
                projectItem.Save(string.Empty);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is COMException)
            {
                // skip rename error.
            }

            // Records the returned path, so IsNewReport matches the report as it is opened.
            var newFilePath = Path.Combine(Path.GetDirectoryName(currentFileName), newFileName);
            UpdateReportFileName(newFilePath); // Record the current report file.
            return newFilePath;
        }

        /// <summary>
        /// Picks the base name, without extension, for the renamed report. With no desired name the
        /// current file name is kept. Otherwise NextAvailableReportName finds a free variant, where
        /// a candidate only counts as taken when it differs from the item's own current file name
        /// and IsReportNameExist finds it in the project. If the project's item collection is
        /// unavailable, the desired name is used as given.
        /// </summary>
        private static string ResolveReportBaseName(ProjectItem projectItem, string desiredBaseName, string currentPath, string extension)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ResolveReportBaseName));
            if (string.IsNullOrWhiteSpace(desiredBaseName))
            {
                return Path.GetFileNameWithoutExtension(currentPath);
            }

            var currentFileName = Path.GetFileName(currentPath);
            var items = projectItem.ContainingProject?.ProjectItems;
            var availableName = NextAvailableReportName(
                desiredBaseName,
                "." + extension,
                name =>
                {
                    ThreadHelper.ThrowIfNotOnUIThread(nameof(ResolveReportBaseName));
                    return items != null
                        && !string.Equals(name, currentFileName, StringComparison.OrdinalIgnoreCase)
                        && IsReportNameExist(items, name);
                });
            return Path.GetFileNameWithoutExtension(availableName);
        }
        /// <summary>
        /// Returns True if its a new report file.
        /// </summary>
        /// <param name="fileName">The report file name.</param>
        public static bool IsNewReport(string fileName)
        {
            // The comparison ignores case, and a blank name never matches. Clearing the field on a
            // hit makes a second call with the same path return false, so new-report handling
            // happens only once.
            var isNewReport = !string.IsNullOrWhiteSpace(fileName) && string.Equals(fileName, _reportFileName, StringComparison.OrdinalIgnoreCase);
            if (isNewReport)
                _reportFileName = string.Empty;
            return isNewReport;
        }

        /// <summary>
        /// Updates required packages in the project.
        /// </summary>
        /// <param name="project">The selected project.</param>
        /// <param name="packageSvc">Visual Studio Package Service.</param>
        /// <param name="nugetPackages">Nuget Packages.</param>
        public static async Task UpdatePackagesAsync(EnvDTE.Project project, IVsPackage packageSvc, IDictionary<string, string> nugetPackages)
        {
            // Switches to the main thread first because GetNugetService asserts that it runs on
            // the UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            // When the installer service is not registered, the method completes without doing
            // anything.
            var _nugetService = GetNugetService(packageSvc);
            if (_nugetService != null)
                await _nugetService.UpdatePackagesAsync(project, nugetPackages);

            return;
        }

        /// <summary>
        /// Updates required packages in the project.
        /// </summary>
        /// <param name="project">The selected project.</param>
        /// <param name="packageSvc">Visual Studio Package Service.</param>
        /// <param name="nugetPackages">Nuget Packages.</param>
        public static void UpdatePackages(EnvDTE.Project project, IVsPackage packageSvc, IDictionary<string, string> nugetPackages)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdatePackages));
            var _nugetService = GetNugetService(packageSvc);
            if (_nugetService != null)
                ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
                {
                    await _nugetService.UpdatePackagesAsync(project, nugetPackages);
                }).FileAndForget("activereports/wizard/updatepackages");

            return;
        }

        private static INugetInstallerService GetNugetService(IVsPackage packageSvc)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetNugetService));
            // The package is cast to the OLE service provider interface, so a package that does
            // not implement it throws InvalidCastException. A missing or differently typed service
            // yields null through the as cast.
            var service = new ServiceProvider((global::Microsoft.VisualStudio.OLE.Interop.IServiceProvider)packageSvc);
            return service.GetService(typeof(SNugetInstallerService)) as INugetInstallerService;
        }

        /// <summary>
        /// Register data provider when page/section report is created.
        /// </summary>
        ///<param name="report">PageReport or SectionReport.</param>
        ///<param name="packageSvc">ActiveReports Visual Studio Package Service.</param>
        ///<param name="projectItem">Visual Studio Project Item.</param>
        public static void TryToRegisterProvider(object report, object packageSvc, ProjectItem projectItem)
        {
            // Objects that are neither report type register nothing.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(TryToRegisterProvider));
            if (report is PageReport pageReport)
            {
                // Only the first data source's provider is registered; a report with no data
                // sources passes null.
                string dataProvider = pageReport.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider;
                var project = projectItem.ContainingProject;
                ProjectConfig.RegisterProvider(project, dataProvider, packageSvc as IPackageService);
            }
            else if (report is SectionReport sectionReport)
            {
                string dataProvider = null;
                // A section report's DataSource is checked against two shapes in order. Any other
                // object leaves the provider null, and RegisterProvider is still called with it.
                if (sectionReport.DataSource is IDbConnectionProperties properties)
                    dataProvider = properties.ProviderName;
                else if (sectionReport.DataSource is DbDataSource dbDataSource)
                    dataProvider = dbDataSource.ProviderName;

                var project = projectItem.ContainingProject;
                ProjectConfig.RegisterProvider(project, dataProvider, packageSvc as IPackageService);
            }
        }

        /// <summary>
        /// Register data provider.
        /// </summary>
        ///<param name="packageSvc">ActiveReports Visual Studio Package Service.</param>
        ///<param name="projectItem">Visual Studio Project Item.</param>
        public static void TryToRegisterCodeBasedProvider(object packageSvc, ProjectItem projectItem)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(TryToRegisterCodeBasedProvider));
            // Designer and resx companions are skipped, so registration runs for the main code
            // item of a code-based report and not once per companion file.
            if (projectItem.Name.EndsWith(".Designer.cs", StringComparison.OrdinalIgnoreCase) ||
                projectItem.Name.EndsWith(".Designer.vb", StringComparison.OrdinalIgnoreCase) ||
                projectItem.Name.EndsWith(".resx", StringComparison.OrdinalIgnoreCase))
                return;

            var project = projectItem.ContainingProject;
            // A code-based report has no provider name to read, so null is passed.
            ProjectConfig.RegisterProvider(project, null, packageSvc as IPackageService);
        }

        /// <summary>
        /// Gets full class name of inherited report.
        /// </summary>
        /// <param name="report">PageReport or SectionReport.</param>
        public static string GetClassName(object report)
        {
            // Any object that is not a PageReport, including null, yields the section report class
            // name.
            return report is PageReport ? "GrapeCity.ActiveReports.PageReport" : "GrapeCity.ActiveReports.SectionReport";
        }

        /// <summary>
        /// Returns true if it is cloud report file.
        /// </summary>
        /// <param name="report">PageReport or SectionReport.</param>
        public static bool IsReportTypes(object report)
        {
            // True only for a ReportTypes instance; null gives false.
            return report is ReportTypes;
        }

        /// <summary>
        /// Try to refresh report designer.
        /// </summary>
        ///<param name="package">ActiveReports Visual Studio Package.</param>
        public static void TryReload(IVsPackage package)
        {
            // Packages that do not implement IPackageService are ignored, so the call does nothing
            // for them.
            var svc = package as IPackageService;
            svc?.ReloadActiveDocument();
        }

        /// <summary>
        /// Creates page/section report using UI wizard.
        /// </summary>
        /// <param name="objPackageService">ActiveReports Package Service.</param>
        /// <param name="settings">Report template settings.</param>
        public static object CreateReportUsingWizard(object objPackageService, NameValueCollection settings = null)
        {
            // Calls the full overload and discards the sample base name the wizard chose.
            return CreateReportUsingWizard(objPackageService, settings, out _);
        }

        /// <summary>
        /// Creates page/section report using UI wizard, surfacing the sample report's display
        /// base name chosen by the wizard (or null when no sample was chosen).
        /// </summary>
        /// <param name="objPackageService">ActiveReports Package Service.</param>
        /// <param name="settings">Report template settings.</param>
        /// <param name="sampleReportBaseName">Outputs the chosen sample report display base name (without extension).</param>
        public static object CreateReportUsingWizard(object objPackageService, NameValueCollection settings, out string sampleReportBaseName)
        {
            // The direct cast throws InvalidCastException when the argument is not an
            // IPackageService.
            var packageService = (IPackageService)objPackageService;
            // The keys are template wizard replacements. With null settings, both values are null,
            // the locator keeps its default base, and the wizard receives a null project type.
            string projectType = settings?["$projecttype$"];
            string solutionDir = settings?["$solutiondirectory$"];

            var locator = new DefaultResourceLocator();
            if (!string.IsNullOrEmpty(solutionDir))
                locator.BaseUri = new Uri(solutionDir, UriKind.RelativeOrAbsolute);

            // The services registered here are all the report wizard sees. The recording container
            // also exposes the sample base name that the wizard picked, which is read back after
            // CreateReport returns.
            var services = new RecordingServiceContainer();
            // This UI service supports only ShowDialog; every other member throws.
            services.AddService(typeof(System.Windows.Forms.Design.IUIService),
                new VsUiService());

            services.AddService(typeof(IPackageService), packageService);
            services.AddService(typeof(ResourceLocator), locator);
            services.AddService(typeof(IObjectDataSourceProvider),
                new ObjectDataSourceProvider(packageService));
            services.AddService(typeof(IConnectionStringsProvider),
                new ConnectionStringsProvider(packageService));

            services.AddService(typeof(IDIContainer), new DIContainer(null));

            // Configure configuration manager with data extensions.
            var configurationManager = GlobalServices.Instance.EnsureDesignConfiguration() as IConfigurationManager
                                       ?? GlobalServices.Instance.EnsureConfigurationManager();
            services.AddService(typeof(IConfigurationManager), configurationManager);

            // Connection-string names are resolved against the package's settings by exact,
            // case-sensitive name; an unknown name gives null.
            var daf = new CustomDataProvidersFactory(configurationManager.DataProviders, connectionString =>
                packageService.GetConnectionStringSettings().FirstOrDefault(x => x.Name == connectionString)
                    ?.ConnectionString
            );
            services.AddService(typeof(IDataProvidersFactory), daf);

            // Register expression evaluation service.
            var evalService = ReportEval.MakeEvaluator(ExpressionContextBuilder.Build(new PageReportModel.Report(),
                null, new DefaultResourceLocator(), new ReportInformationService(), null));
            services.AddService(typeof(IExpressionEvaluatorService), evalService);

            DesignerServices.EnsureConfigServices(services);

            // The wizard's result is passed on unchanged; callers test it as a PageReport or a
            // SectionReport.
            object result = ReportWizard.CreateReport(services, projectType);
            sampleReportBaseName = services.ChosenSampleBaseName;
            return result;
        }

        /// <summary>
        /// Updates Dependent-upon property of scripting item.
        /// </summary>
        /// <param name="projectItem">Scripting Project Item.</param>
        /// <param name="name">Designer Name.</param>
        /// <param name="sdkPendingUpdates">When non-null, Dependent-upon entries for SDK-style projects are aggregated here instead of being saved inline.</param>
        public static void UpdateDependentUpon(ProjectItem projectItem, string name, IList<(string ItemFileName, string DependentUponValue)> sdkPendingUpdates = null)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateDependentUpon));
            // Only designer and resx companions are linked; any other item returns at once.
            if (!projectItem.Name.EndsWith(".Designer.cs", StringComparison.OrdinalIgnoreCase) &&
                !projectItem.Name.EndsWith(".Designer.vb", StringComparison.OrdinalIgnoreCase) &&
                !projectItem.Name.EndsWith(".resx", StringComparison.OrdinalIgnoreCase))
                return;

            string itemFileName = projectItem.Name;
            try
            {
                // Example: "Report1.Designer.cs" inside physical folders Reports\Sales becomes
                // "Reports\Sales\Report1.Designer.cs", the form matched against csproj item paths
                // in ApplyDependentUponUpdates. If walking the parents throws, the bare file name
                // is kept.
                string relative = GetRelativeFolderPath(projectItem);
                if (!string.IsNullOrEmpty(relative))
                    itemFileName = relative + "\\" + itemFileName;
            }
            catch
            {
                // fall back to relative name only
            }

            // SDK-style projects get the link through the later project file rewrite instead of
            // the DTE property. With no list supplied, the update is dropped.
            if (ProjectHelper.IsNewSdkStyle(projectItem.ContainingProject))
            {
                if (sdkPendingUpdates != null)
                    sdkPendingUpdates.Add((itemFileName, name));
                return;
            }

            // Other projects set DependentUpon through the DTE property when the item exposes one;
            // otherwise nothing changes.
            if (projectItem.Properties.TryGetProperty("DependentUpon", out var property) && property != null)
                property.Value = name;
        }

        /// <summary>
        /// Properties.Item throws for an unknown name, so the lookup is wrapped. Any exception
        /// becomes false with a null property.
        /// </summary>
        private static bool TryGetProperty(this Properties properties, string propertyName, out Property property)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(TryGetProperty));
            bool isExists = false;
            property = null;
            try
            {
                property = properties.Item(propertyName);
                isExists = true;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
                // Ignore exception and return result.
            }
            return isExists;
        }

        private static string GetRelativeFolderPath(ProjectItem item)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetRelativeFolderPath));
            var list = new List<string>();
            // Walks up through Collection.Parent while the parent is still a ProjectItem; at the
            // top the parent is the project itself, which ends the loop. Virtual folders are
            // passed through but add nothing to the path.
            var projectItemParent = item.Collection?.Parent as ProjectItem;
            while (projectItemParent != null)
            {
                if (projectItemParent.Kind == PhysicalFolderKind)
                    list.Insert(0, projectItemParent.Name);

                projectItemParent = projectItemParent.Collection?.Parent as ProjectItem;
            }

            // Folder names are joined with backslashes, outermost first. An item at the project
            // root gives an empty string.
            return string.Join(@"\", list);
        }

        /// <summary>
        /// Saves the project file. Prefer flushing via the running document table; fall back to Save() otherwise.
        /// </summary>
        public static void SaveProjectFile(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SaveProjectFile));
            // An already saved project needs no work.
            if (project.Saved)
                return;

            // The project file is looked up in the running document table by its full path, so
            // that an open project document is saved through the shell.
            if (Package.GetGlobalService(typeof(SVsRunningDocumentTable)) is IVsRunningDocumentTable rdt &&
                ErrorHandler.Succeeded(rdt.FindAndLockDocument(0, project.FullName, out var hier, out var itemid, out var punkDocData, out var cookie)))
            {
                // FindAndLockDocument returns a counted COM pointer to the document data. It is
                // released here because it is not used.
                if (punkDocData != IntPtr.Zero)
                    Marshal.Release(punkDocData);

                // A zero cookie or a failed save falls through to project.Save.
                if (cookie != 0 && ErrorHandler.Succeeded(rdt.SaveDocuments(SaveDocumentsOptions, hier, itemid, cookie)))
                    return;
            }

            project.Save(string.Empty);
        }

        /// <summary>
        /// Writes Dependent-upon / file-attribute edits into an SDK-style csproj using a single XML rewrite.
        /// </summary>
        public static void ApplyDependentUponUpdates(EnvDTE.Project project, IReadOnlyList<(string ItemFileName, string DependentUponValue)> updates)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ApplyDependentUponUpdates));
            // An empty list leaves the project file untouched and unsaved.
            if (updates.Count == 0)
                return;

            // Ensure no pending project edits get clobbered by the rewrite below.
            if (!project.Saved)
                project.Save(string.Empty);

            // The file is reloaded from disk, edited in memory for every update, and then saved
            // once at the end.
            string projectFile = project.FileName;
            var xdoc = XDocument.Load(projectFile);
            XNamespace ns = xdoc.Root.Name.Namespace;

            foreach (var (itemFileName, dependentUpon) in updates)
            {
                // Each update is classified by its file name: .resx items are EmbeddedResource and
                // are matched on Include, and everything else is Compile, matched on Update first.
                string kind = itemFileName.EndsWith(".resx", StringComparison.OrdinalIgnoreCase)
                    ? "EmbeddedResource"
                    : "Compile";
                string attribute = kind == "EmbeddedResource" ? "Include" : "Update";
                // Matching ignores case on the attribute value, and the first match in document
                // order is used.
                var existing = xdoc.Descendants(ns + kind).FirstOrDefault(e =>
                    string.Equals(e.Attribute(attribute)?.Value, itemFileName, StringComparison.OrdinalIgnoreCase));

                // Fall back to Include="X" for compile items.
                if (existing == null && kind == "Compile")
                {
                    existing = xdoc.Descendants(ns + kind).FirstOrDefault(e =>
                        string.Equals(e.Attribute("Include")?.Value, itemFileName, StringComparison.OrdinalIgnoreCase));
                }

                // An existing item gets its DependentUpon child replaced, or one is added.
                if (existing != null)
                {
                    var dependentElement = existing.Element(ns + "DependentUpon");
                    if (dependentElement != null)
                    {
                        dependentElement.Value = dependentUpon;
                    }
                    else
                    {
                        existing.Add(new XElement(ns + "DependentUpon", dependentUpon));
                    }
                }
                else
                {
                    // An item with no matching element gets a new element using the Update
                    // attribute. It is appended to the last ItemGroup in the file, or to a new
                    // ItemGroup at the end of the root. Example: ("Reports\Report1.Designer.cs",
                    // "Report1.cs") adds a Compile Update="Reports\Report1.Designer.cs" element
                    // with DependentUpon Report1.cs.
                    var newItem = new XElement(
                        ns + kind,
                        new XAttribute("Update", itemFileName),
                        new XElement(ns + "DependentUpon", dependentUpon));
                    var lastItemGroup = xdoc.Descendants(ns + "ItemGroup").LastOrDefault();
                    if (lastItemGroup != null)
                    {
                        lastItemGroup.Add(newItem);
                    }
                    else
                    {
                        xdoc.Root.Add(new XElement(ns + "ItemGroup", newItem));
                    }
                }
            }

            xdoc.Save(projectFile);

        }

        /// <summary>
        /// Reads a raw MSBuild property value from the project file. Returns null when the property is absent.
        /// </summary>
        private static string ReadProjectProperty(EnvDTE.Project project, string propertyName)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ReadProjectProperty));
            try
            {
                // A missing or empty path yields null, as do the I/O, XML and argument errors
                // caught below.
                var projectFile = project.FileName;
                if (string.IsNullOrEmpty(projectFile) || !File.Exists(projectFile))
                    return null;
                var xdoc = XDocument.Load(projectFile);
                XNamespace ns = xdoc.Root.Name.Namespace;
                // Takes the first element with that name anywhere in the document, ignoring
                // conditions and property groups. An empty element returns an empty string rather
                // than null.
                return xdoc.Descendants(ns + propertyName).FirstOrDefault()?.Value;
            }
            catch (Exception ex) when (ex is IOException || ex is System.Xml.XmlException || ex is ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the current wizard marker state from the project file.
        /// </summary>
        public static ReportWizardState GetReportWizardState(EnvDTE.Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetReportWizardState));
            // Reads only the file on disk, so project edits that are not yet saved are not seen.
            var value = ReadProjectProperty(project, ReportWizardConfiguredProperty);
            return ClassifyMarker(value);
        }

        /// <summary>
        /// Reads the current wizard marker state from the builder-visible project property storage,
        /// falling back to the project file for older dependency projects.
        /// </summary>
        public static ReportWizardState GetReportWizardState(EnvDTE.Project project, IVsHierarchy hierarchy)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetReportWizardState));
            // Build property storage is tried first. If the hierarchy lacks the interface or the
            // call fails, the project file is read instead.
            if (hierarchy is IVsBuildPropertyStorage storage
                && ErrorHandler.Succeeded(storage.GetPropertyValue(ReportWizardConfiguredProperty, null, (uint)_PersistStorageType.PST_PROJECT_FILE, out var hierarchyValue)))
            {
                // An empty value from storage counts as absent and gives NotApplicable, while an
                // empty element read from the file gives Pending.
                return ClassifyMarker(string.IsNullOrEmpty(hierarchyValue) ? null : hierarchyValue);
            }

            return GetReportWizardState(project);
        }

        private static ReportWizardState ClassifyMarker(string value)
        {
            // An absent marker means NotApplicable. bool.TryParse ignores case and surrounding
            // white space, so "true" or " TRUE " gives Handled, while "false", "yes" or an empty
            // string gives Pending.
            if (value == null)
                return ReportWizardState.NotApplicable;
            bool ok;
            return bool.TryParse(value, out ok) && ok ? ReportWizardState.Handled : ReportWizardState.Pending;
        }

        /// <summary>
        /// Reads the project template type from ArReportProjectType if present.
        /// </summary>
        public static string GetReportProjectType(EnvDTE.Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetReportProjectType));
            // Returns null when the property is absent or the project file cannot be read.
            return ReadProjectProperty(project, ReportProjectTypeProperty);
        }

        /// <summary>
        /// Returns true if the report project wizard has already flushed its edits to the csproj.
        /// </summary>
        public static bool IsReportWizardConfigured(EnvDTE.Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsReportWizardConfigured));
            // Uses the file-only overload, so only the saved project file is consulted.
            return GetReportWizardState(project) == ReportWizardState.Handled;
        }

        /// <summary>
        /// Marks the project as configured by the report project wizard.
        /// </summary>
        public static void MarkReportWizardConfigured(EnvDTE.Project project, IVsHierarchy hierarchy = null)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(MarkReportWizardConfigured));
            // When the hierarchy exposes build property storage and accepts the value, the project
            // is saved so the marker reaches disk, and the XML rewrite below is skipped.
            if (hierarchy is IVsBuildPropertyStorage storage
                && ErrorHandler.Succeeded(storage.SetPropertyValue(ReportWizardConfiguredProperty, null, (uint)_PersistStorageType.PST_PROJECT_FILE, "true")))
            {
                project.Save(string.Empty);
                return;
            }

            // Pending edits are saved first because the rewrite below loads the file from disk and
            // would overwrite them.
            if (!project.Saved)
                project.Save(string.Empty);

            string projectFile = project.FileName;
            var xdoc = XDocument.Load(projectFile);
            XNamespace ns = xdoc.Root.Name.Namespace;
            // An existing marker is set to true wherever it sits. Otherwise it is added to the
            // first PropertyGroup, which is created at the top of the root when the file has none.
            var marker = xdoc.Descendants(ns + ReportWizardConfiguredProperty).FirstOrDefault();
            if (marker != null)
            {
                marker.Value = "true";
            }
            else
            {
                var propertyGroup = xdoc.Root.Element(ns + "PropertyGroup");
                if (propertyGroup == null)
                {
                    propertyGroup = new XElement(ns + "PropertyGroup");
                    xdoc.Root.AddFirst(propertyGroup);
                }

                propertyGroup.Add(new XElement(ns + ReportWizardConfiguredProperty, "true"));
            }

            xdoc.Save(projectFile);
        }

        /// <summary>
        /// Best-effort update of the paths written by the report project wizard.
        /// </summary>
        public static void UpdateReportReferences(EnvDTE.Project project, string oldFileName, string newFileName)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateReportReferences));
            // Nothing happens for a missing project or name, or when the two names differ only by
            // case.
            if (project?.ProjectItems == null || string.IsNullOrEmpty(oldFileName) || string.IsNullOrEmpty(newFileName)
                || string.Equals(oldFileName, newFileName, StringComparison.OrdinalIgnoreCase))
                return;

            var files = new List<string>();
            // The seen set removes duplicate paths across the whole walk, so a file reached
            // through two items is rewritten only once.
            CollectReportReferenceCandidates(project.ProjectItems, files, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
            UpdateReportReferences(files, oldFileName, newFileName);
        }

        internal static void UpdateReportReferences(IEnumerable<string> files, string oldFileName, string newFileName)
        {
            // The same guard is repeated because this overload can be called directly with any
            // file list and does not need the UI thread.
            if (files == null || string.IsNullOrEmpty(oldFileName) || string.IsNullOrEmpty(newFileName)
                || string.Equals(oldFileName, newFileName, StringComparison.OrdinalIgnoreCase))
                return;

            foreach (var path in files)
            {
                ReplaceInFile(path, oldFileName, newFileName);
            }
        }

        private static void CollectReportReferenceCandidates(EnvDTE.ProjectItems projectItems, List<string> result, HashSet<string> seen)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(CollectReportReferenceCandidates));
            foreach (EnvDTE.ProjectItem item in projectItems)
            {
                // Folders are descended into without looking at their own file names.
                if (item.Kind == PhysicalFolderKind ||
                    item.Kind == VirtualFolderKind)
                {
                    CollectReportReferenceCandidates(item.ProjectItems, result, seen);
                    continue;
                }

                // One item can map to several files. Only files whose extension is in
                // ReportReferenceExtensions are collected, compared without regard to case.
                for (short index = 0; index < item.FileCount; index++)
                {
                    string path = item.FileNames[index];
                    if (ReportReferenceExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase) && seen.Add(path))
                    {
                        result.Add(path);
                    }
                }

                // Also walk items nested inside leaf items.
                if (item.ProjectItems != null)
                {
                    CollectReportReferenceCandidates(item.ProjectItems, result, seen);
                }
            }
        }

        private static void ReplaceInFile(string path, string oldValue, string newValue)
        {
            try
            {
                // A missing file is skipped quietly.
                if (!File.Exists(path))
                    return;

                string content;
                System.Text.Encoding encoding;
                // Files without a byte order mark are read as UTF-8. CurrentEncoding is taken
                // after reading so it reflects any detected mark, and the file is written back in
                // that encoding.
                using (var reader = new StreamReader(path, new System.Text.UTF8Encoding(false), detectEncodingFromByteOrderMarks: true))
                {
                    content = reader.ReadToEnd();
                    encoding = reader.CurrentEncoding;
                }

                // This quick ordinal check avoids running the regex on files that never contain
                // the old name.
                if (content.IndexOf(oldValue, StringComparison.Ordinal) < 0)
                    return;

                // Replace only when the old path is preceded by a quote or path separator in code/markup.
                string pattern = "(?<=[\"'/\\\\])" + Regex.Escape(oldValue) + "(?![\\w.])";
                // The pattern needs a quote, apostrophe, slash or backslash right before the old
                // name and forbids a word character or dot right after it. Example with
                // "Report1.rdlx": "Reports/Report1.rdlx" changes, while "MyReport1.rdlx" and
                // "Report1.rdlx.bak" do not. Dollar signs in the new name are doubled so that
                // Regex.Replace keeps them literal instead of reading group references.
                string updated = Regex.Replace(content, pattern, newValue.Replace("$", "$$"));
                // The file is written only when something was actually replaced.
                if (updated != content)
                    File.WriteAllText(path, updated, encoding);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Best-effort; ignore file access errors.
            }
        }

        /// <summary>
        /// Gets Nuget packages from replacement parameters.
        /// </summary>
        /// <param name="data">Data.</param>
        public static Dictionary<string, string> GetNugetPackages(string data)
        {
            // Parses the template's package list. Each package element in the vstemplate namespace
            // adds its id mapped to its version.
            var xdoc = XDocument.Parse(data);
            XNamespace ns = "http://schemas.microsoft.com/developer/vstemplate/2005";
            var packages = xdoc.Root.Descendants(ns + "package");
            var dic = new Dictionary<string, string>();
            foreach (var pack in packages)
            {
                // A repeated id makes Dictionary.Add throw ArgumentException, and a package
                // element missing either attribute throws NullReferenceException.
                dic.Add(pack.Attribute("id").Value, pack.Attribute("version").Value);
            }

            return dic;
        }

        /// <summary>
        /// Normalizes the report name before the new items wizard constructs its report.
        /// When the user clears the name (or leaves the default "Report"), reuse the report name that
        /// report wizard chose for its sample report so everything resolves to the same display name.
        /// Otherwise the user-entered name is respected as-is.
        /// </summary>
        internal static string ResolveNewItemReportName(string enteredName, string sampleReportBaseName)
        {
            // Examples with sample "SalesSummary": "", "Report" or "report2" gives "SalesSummary",
            // while "Invoice" stays "Invoice". With no sample, a blank entry becomes "Report".
            if (string.IsNullOrWhiteSpace(enteredName))
                enteredName = DefaultNewItemReportName;

            if (string.IsNullOrWhiteSpace(sampleReportBaseName))
                return enteredName;

            // The regex accepts "Report" followed only by digits, in any case, so "Report_1" or
            // "MyReport" keep the user's entry.
            return s_defaultNewItemReportName.IsMatch(enteredName) ? sampleReportBaseName : enteredName;
        }

        /// <summary>
        /// Gets a Unique Report Name.
        /// </summary>
        /// <param name="report">The Report.</param>
        /// <param name="reportName">Report Name.</param>
        /// <param name="automationObject">The automation object.</param>
        /// <param name="replacements">Custom parameters passed from the template wizard.</param>
        public static string GetUniqueName(object report, string reportName, object automationObject, Dictionary<string, string> replacements)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetUniqueName));
            // Stays empty when the report is neither kind.
            string uniqueName = string.Empty;
            if (report is PageReport pageReport)
            {
                // The chosen name is written into the report model before the file name is derived
                // from it, so the report itself carries this name.
                pageReport.Report.Name = reportName;
                uniqueName = GetUniqueName(automationObject, replacements, pageReport.ReportName, ".rdlx");
            }
            else if (report is SectionReport section)
            {
                section.Name = reportName;
                uniqueName = GetUniqueName(automationObject, replacements, section.Name, ".rpx");
            }

            return uniqueName;
        }

        private static string GetUniqueName(object automationObject, Dictionary<string, string> replacements,
            string prefix, string extension)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetUniqueName));
            // MakeValidName cleans the name and strips any folder part before the extension is
            // added.
            prefix = MakeValidName(prefix);
            var uniqueName = prefix + extension;

            // Without a DTE object there is no project to check, so the cleaned name is returned
            // without a uniqueness check.
            if (!(automationObject is DTE dte))
            {
                return uniqueName;
            }

            // Handle built-in project Parameter
            if (!replacements.TryGetValue("$defaultnamespace$", out var nameSpace))
            {
                // $defaultnamespace$ is used as given, while $rootnamespace$ is cut to its first
                // white-space separated token. With neither key, no uniqueness check happens.
                if (!replacements.TryGetValue("$rootnamespace$", out nameSpace))
                {
                    return uniqueName;
                }

                nameSpace = nameSpace.Split()[0];
            }

            // The namespace is compared with each active project's Name as an exact string. Only
            // matching projects are searched, and if several match, the last result wins.
            foreach (Project project in (Array)dte.ActiveSolutionProjects)
            {
                if (nameSpace != project.Name)
                {
                    continue;
                }

                var currentProject = project;
                uniqueName = NextAvailableReportName(prefix, extension,
                    name =>
                    {
                        ThreadHelper.ThrowIfNotOnUIThread(nameof(GetUniqueName));
                        return IsReportNameExist(currentProject.ProjectItems, name);
                    });
            }

            return uniqueName;
        }

        /// <summary>
        /// Finds the first free file name for a prefix. Trailing digits on the prefix become the
        /// starting number and are stripped from the stem. Example with "Report" and ".rdlx": if
        /// "Report.rdlx" is taken, the loop tries "Report1.rdlx", then "Report2.rdlx", and returns
        /// the first one nameExists rejects. The callback alone decides what counts as taken, so
        /// callers set the search scope and case handling.
        /// </summary>
        internal static string NextAvailableReportName(string prefix, string extension, Func<string, bool> nameExists)
        {
            prefix = MakeValidName(prefix);
            var uniqueName = prefix + extension;
            var reportNameSuffix = @"\d+$";
            // Works on prefix without extension.
            var regex = new Regex(reportNameSuffix);
            var match = regex.Match(prefix);
            prefix = regex.Replace(prefix, "");
            int number = match.Success ? int.Parse(match.Value) : 1;
            while (nameExists(uniqueName))
            {
                uniqueName = $"{prefix}{number}{extension}";
                ++number;
            }

            return uniqueName;
        }

        //Checking the duplicate name
        private static bool IsReportNameExist(EnvDTE.ProjectItems projectItems, string newReportName)
        {
            // Searches the whole item tree, descending into both folder kinds, and compares each
            // file's name with ==, so the match is case-sensitive: "report1.rdlx" does not match
            // an existing "Report1.rdlx".
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsReportNameExist));
            bool isExist = false;
            foreach (EnvDTE.ProjectItem item in projectItems)
            {
                if (item.Kind == PhysicalFolderKind ||
                    item.Kind == VirtualFolderKind)
                {
                    isExist = IsReportNameExist(item.ProjectItems, newReportName);
                    if (isExist)
                        return isExist;
                }

                for (short i = 0; i < item.FileCount; i++)
                {
                    if (Path.GetFileName(item.FileNames[i]) == newReportName)
                        return true;
                }
            }

            return isExist;
        }

        internal static string MakeValidName(string name)
        {
            // Null becomes empty. Each run of the listed characters collapses to one underscore,
            // then everything up to the last slash or backslash is dropped: "Sub\My:Report"
            // becomes "Sub\My_Report", then "My_Report".
            var s = name ?? string.Empty;
            s = Regex.Replace(s, @"[<>:|?*""]+", "_");
            return s.Substring(s.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }

        /// <summary>
        /// Gives the wizard the package's connection strings as a read-only copy. A null service,
        /// or a null result from it, gives an empty collection.
        /// </summary>
        private class ConnectionStringsProvider : IConnectionStringsProvider
        {
            private readonly IPackageService ps;

            public ConnectionStringsProvider(IPackageService packageService)
            {
                ps = packageService;
            }

            public IReadOnlyCollection<System.Configuration.ConnectionStringSettings> GetConnectionStrings()
            {
                return (ps?.GetConnectionStringSettings() ?? new List<System.Configuration.ConnectionStringSettings>()).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Forwards class and assembly queries to the package service, copying the sequences into
        /// read-only lists. Unlike ConnectionStringsProvider, it does not guard against a null
        /// service.
        /// </summary>
        private class ObjectDataSourceProvider : IObjectDataSourceProvider
        {
            private readonly IPackageService s;

            public ObjectDataSourceProvider(IPackageService service)
            {
                s = service;
            }

            public IReadOnlyCollection<string> GetClasses(string assemblyPath)
            {
                return s.GetClasses(assemblyPath).ToList().AsReadOnly();
            }

            public IReadOnlyCollection<string> GetClassProperties(string assemblyLocation, string dataSetClassFullName)
            {
                return s.GetClassProperties(assemblyLocation, dataSetClassFullName).ToList().AsReadOnly();
            }

            public IReadOnlyCollection<ReferenceInfo> FindReferencedAssemblies()
            {
                return s.FindReferencedAssemblies();
            }
        }

        /// <summary>
        /// Minimal UI service for the wizard. ShowDialog shows the form modally with no owner
        /// window, and every other method throws NotSupportedException.
        /// </summary>
        private class VsUiService : System.Windows.Forms.Design.IUIService
        {
            public bool CanShowComponentEditor(object component)
            {
                throw new NotSupportedException();
            }

            public System.Windows.Forms.IWin32Window GetDialogOwnerWindow()
            {
                throw new NotSupportedException();
            }

            public void SetUIDirty()
            {
                throw new NotSupportedException();
            }

            public bool ShowComponentEditor(object component, System.Windows.Forms.IWin32Window parent)
            {
                throw new NotSupportedException();
            }

            public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form form)
            {
                return form.ShowDialog();
            }

            public void ShowError(string message)
            {
                throw new NotSupportedException();
            }

            public void ShowError(Exception ex)
            {
                throw new NotSupportedException();
            }

            public void ShowError(Exception ex, string message)
            {
                throw new NotSupportedException();
            }

            public void ShowMessage(string message)
            {
                throw new NotSupportedException();
            }

            public void ShowMessage(string message, string caption)
            {
                throw new NotSupportedException();
            }

            public System.Windows.Forms.DialogResult ShowMessage(string message, string caption,
                System.Windows.Forms.MessageBoxButtons buttons)
            {
                throw new NotSupportedException();
            }

            public bool ShowToolWindow(Guid toolWindow)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// The property has no setter or initializer, so it stays null.
            /// </summary>
            public System.Collections.IDictionary Styles { get; }
        }

        /// <summary>
        /// The state of the csproj report project wizard marker.
        /// </summary>
        public enum ReportWizardState {
            /// <summary>Legacy/unsupported project; no report project post-pass is needed. Must remain the default (value 0).</summary>
            NotApplicable,
            /// <summary>Marker present but not a true boolean value — the wizard did not finish its Update phase.</summary>
            Pending,
            /// <summary>Marker is the literal true.</summary>
            Handled,
        }
    }
}
