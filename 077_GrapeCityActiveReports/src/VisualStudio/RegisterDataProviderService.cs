/*
 * Registers a data provider extension in the project's ActiveReports.config. When no top-level
 * item has that name, it creates the file and adds it to the project. AddExtensionAsync switches
 * to the UI thread, locates or creates the file and loads it. It returns without writing when an
 * Extension with the same Name already sits under Extensions/Data. Otherwise it drops
 * commented-out entries mentioning the name, adds the new Extension element, appends commented-out
 * entries for external providers not yet registered, and saves. InitializeAsync fetches the DTE
 * and component-model services into fields.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.ComponentModelHost;
using System.Xml.Linq;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using System.Linq;
using System.IO;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal class RegisterDataProviderService : SRegisterDataProviderService, IRegisterDataProviderService
    {
        private IAsyncServiceProvider asyncServiceProvider;
        private _DTE _dte;
        private IComponentModel _componentModel;

        public RegisterDataProviderService(IAsyncServiceProvider provider)
        {
            asyncServiceProvider = provider;
        }

        /// <summary>
        /// Switches to the main thread before asking the async provider for services. The as casts
        /// leave a field null when a service isn't of the expected type.
        /// </summary>
        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
            object service = await asyncServiceProvider.GetServiceAsync(typeof(DTE));
            _dte = service as _DTE;
            service = await asyncServiceProvider.GetServiceAsync(typeof(SComponentModel));
            _componentModel = service as IComponentModel;
        }

        public async Task AddExtensionAsync(object project, string name, string displayName, string type)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            // The object is expected to be a DTE Project; anything else becomes null here.
            var vsProject = project as Project;
            var projectItems = CreateProjectItemsProvider(vsProject.ProjectItems).GetProjectItems();

            string activeReportsConfigPath = EnsureActiveReportsConfig(vsProject, projectItems);

            if (string.IsNullOrEmpty(activeReportsConfigPath))
            {
                return;
            }

            XDocument xdoc = XDocument.Load(activeReportsConfigPath);

            // An already registered name leaves the file untouched, including its commented
            // entries.
            if (IsProviderAlreadyAdded(xdoc, name))
            {
                return;
            }

            UpdateExtensions(xdoc, name, displayName, type);

            xdoc.Save(activeReportsConfigPath);
        }

        private string EnsureActiveReportsConfig(Project vsProject, IEnumerable<ProjectItem> projectItems)
        {
            // The comparison is ordinal and case-insensitive, so "activereports.config" is found
            // as well.
            var activeReports = projectItems.FirstOrDefault(item => string.Equals(Path.GetFileName(item.Name), "ActiveReports.config", System.StringComparison.OrdinalIgnoreCase));

            if (activeReports != null)
            {
                // The item's disk path comes from GetItemName. If both index lookups fail, the
                // path is taken to be ActiveReports.config beside the project file.
                return GetItemName(activeReports) ?? Path.Combine(Path.GetDirectoryName(vsProject.FileName), "ActiveReports.config");
            }

            // With no matching item, a fresh skeleton file is written and added to the project.
            return AddActiveReportsConfig(vsProject);
        }

        /// <summary>
        /// For each ProjectConfig.ExtenalProviders entry not registered as an Extension, adds a
        /// comment holding its markup to the first Data element, e.g. key "A" gives &lt;Extension
        /// Name="A" DisplayName="…" Type="…" /&gt;. An exact match with an existing trimmed comment
        /// prevents duplicates on repeated runs. Nothing is added when no Data element exists.
        /// </summary>
        private XDocument AddExternalProvidersAsComment(XDocument xdoc)
        {
            var dataElement = xdoc.Descendants("Data").FirstOrDefault();

            if (dataElement != null)
            {
                foreach (var ext in ProjectConfig.ExtenalProviders)
                {
                    if (!xdoc.Descendants("Extensions").Elements("Data").Elements("Extension").Any(ex => ex.Attribute("Name")?.Value == ext.Key))
                    {
                        var commentContent = $"<Extension Name=\"{ext.Key}\" DisplayName=\"{ext.Value.DisplayName}\" Type=\"{ext.Value.Type}\" />";

                        if (!dataElement.Nodes().OfType<XComment>().Any(c => c.Value.Trim() == commentContent))
                        {
                            XComment newComment = new XComment(commentContent);
                            dataElement.Add(newComment);
                        }
                    }
                }
            }

            return xdoc;
        }

        /// <summary>
        /// Removes every comment directly under the first Data element whose trimmed text contains
        /// the name as a substring. So a name such as "Sql" also removes comments for any provider
        /// whose markup contains "Sql".
        /// </summary>
        private void FindAndRemoveComments(XDocument xdoc, string name)
        {
            var dataElement = xdoc.Descendants("Data").FirstOrDefault();

            if (dataElement != null)
            {
                var commentsToRemove = dataElement.Nodes().OfType<XComment>().Where(c => c.Value.Trim().Contains(name));
                commentsToRemove?.Remove();
            }
        }

        private bool IsProviderAlreadyAdded(XDocument xdoc, string name)
        {
            return xdoc.Descendants("Extensions").Elements("Data").Elements("Extension")
                .Any(ex => ex.Attribute("Name")?.Value == name);
        }

        /// <summary>
        /// Creates Extensions with an empty Data child under the root when it is missing. Comments
        /// are removed before the element is added, so a commented copy of this provider gives way
        /// to the real entry, which AddExternalProvidersAsComment then skips as registered. A null
        /// name skips the add, but the comments are still refreshed.
        /// </summary>
        private void UpdateExtensions(XDocument xdoc, string name, string displayName, string type)
        {
            var extensionsElement = xdoc.Descendants("Extensions").FirstOrDefault();
            if (extensionsElement == null)
            {
                extensionsElement = new XElement("Extensions", new XElement("Data"));
                xdoc.Root.Add(extensionsElement);
            }

            if (name != null)
            {
                FindAndRemoveComments(xdoc, name);
                AddNewExtension(extensionsElement, name, displayName, type);
            }
            AddExternalProvidersAsComment(xdoc);
        }

        /// <summary>
        /// XAttribute rejects null values, so a null displayName or type throws here.
        /// </summary>
        private void AddNewExtension(XElement extensionsElement, string name, string displayName, string type)
        {
            var newExtension = new XElement("Extension",
                new XAttribute("Name", name),
                new XAttribute("DisplayName", displayName),
                new XAttribute("Type", type));

            // A Data child is created if an existing Extensions element has none.
            var dataElement = extensionsElement.Element("Data");
            if (dataElement == null)
            {
                dataElement = new XElement("Data");
                extensionsElement.Add(dataElement);
            }
            dataElement.Add(newExtension);
        }

        /// <summary>
        /// Writes the minimal Configuration/Extensions/Data skeleton beside the project file,
        /// replacing any file of that name on disk. It then adds the file to the project and
        /// returns its full path.
        /// </summary>
        private string AddActiveReportsConfig(Project activeProject)
        {
            XDocument xdoc = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                new XElement("Configuration",
                    new XElement("Extensions",
                        new XElement("Data")
                    )
                )
            );

            ThreadHelper.ThrowIfNotOnUIThread(nameof(AddActiveReportsConfig));
            string activeReportConfigName = Path.Combine(Path.GetDirectoryName(activeProject.FileName), "ActiveReports.config");
            xdoc.Save(activeReportConfigName);
            activeProject.ProjectItems.AddFromFile(activeReportConfigName);

            return activeReportConfigName;
        }

        /// <summary>
        /// Tries file name index 1, then index 0 when that throws. Returns null if both fail, which
        /// makes EnsureActiveReportsConfig fall back to the path beside the project file.
        /// </summary>
        private string GetItemName(EnvDTE.ProjectItem item)
        {
            string result = null;
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetItemName));
            try
            {
                result = item.get_FileNames(1);
            }
            catch
            {
                short fileIndex = 0;
                try
                {
                    result = item.get_FileNames(fileIndex);
                }
                catch { }
            }
            return result;
        }

        /// <summary>
        /// Virtual, so a subclass can supply another item source for AddExtensionAsync.
        /// </summary>
        protected virtual IProjectItemsProvider CreateProjectItemsProvider(ProjectItems projectItems)
        {
            return new ProjectItemsProvider(projectItems);
        }
    }
}
