/*
 * Adds a named data provider extension to the ActiveReports.config file of a project, creating
 * that file when the project has none. InitializeAsync must run first: it switches to the main
 * thread and fetches the DTE and component model services, and AddExtension does nothing while the
 * DTE is still null. The config is edited with LINQ to XML and saved back to the same path.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EnvDTE;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;
using System.Xml.Linq;
using EnvDTE80;
using System.Threading;
using Constants = EnvDTE.Constants;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal class RegisterDataProviderService : GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.SRegisterDataProviderService, IRegisterDataProviderService
    {
        private IAsyncServiceProvider asyncServiceProvider;
        private EnvDTE._DTE _dte;
        private Microsoft.VisualStudio.ComponentModelHost.IComponentModel _componentModel;
        public RegisterDataProviderService(IAsyncServiceProvider provider)
        {
            this.asyncServiceProvider = provider;
        }

        /// <summary>
        /// Switches to the thread pool, then to the UI thread before querying the services. The
        /// token can cancel the wait for the UI thread.
        /// </summary>
        async public Task InitializeAsync(CancellationToken cancellationToken)
        {
            await TaskScheduler.Default;
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

            _dte = await asyncServiceProvider.GetServiceAsync(typeof(EnvDTE.DTE)) as EnvDTE._DTE;
            _componentModel = await asyncServiceProvider.GetServiceAsync(typeof(Microsoft.VisualStudio.ComponentModelHost.SComponentModel)) as Microsoft.VisualStudio.ComponentModelHost.IComponentModel;
        }

        /// <summary>
        /// The config path comes from the first top-level item whose name ends with
        /// ActiveReports.config; when there is none, a new file is created and added. If an
        /// Extension with the same Name already sits under Extensions/Data, the method returns
        /// without writing. Otherwise the element is appended to the Data child of the first
        /// Extensions element, each created when missing, and the file is saved.
        /// </summary>
        public void AddExtension(object project, string name, string displayName, string type)
        {
            EnvDTE.Project activeProject = project as EnvDTE.Project;
            if (_dte == null) return;

            string acrPath = activeProject.ProjectItems.OfType<ProjectItem>().Where(item =>
              item.Name.EndsWith("ActiveReports.config", StringComparison.OrdinalIgnoreCase))
              .Select(item => GetItemName(item)).FirstOrDefault();

            if (string.IsNullOrEmpty(acrPath))
            {
                acrPath = AddActiveReportsConfig(activeProject);
                if (string.IsNullOrEmpty(acrPath))
                    return;
            }

            var xdoc = XDocument.Load(acrPath);

            if (xdoc.Descendants("Extensions").Elements("Data").Elements("Extension").Any(ex => ex.Attribute("Name")?.Value == name))
                return;

            var extensions = xdoc.Descendants("Extensions").FirstOrDefault();
            if (extensions == null)
            {
                extensions = new XElement("Extensions", new XElement("Data"));
                xdoc.Root.Add(extensions);
            }

            var XEextension = new XElement("Extension",
                new XAttribute("Name", name),
                new XAttribute("DisplayName", displayName),
                new XAttribute("Type", type));

            var data = extensions.Element("Data");
            if (data == null)
            {
                data = new XElement("Data");
                extensions.Add(data);
            }
            data.Add(XEextension);
            xdoc.Save(acrPath);
        }

        /// <summary>
        /// Writes a minimal Configuration/Extensions/Data document beside the project file,
        /// replacing any file of that name. It then adds the file to the project and returns the
        /// path.
        /// </summary>
        private string AddActiveReportsConfig(EnvDTE.Project activeProject)
        {
            var doc = new XDocument(
                          new XDeclaration("1.0", "utf-8", null),
                          new XElement("Configuration",
                            new XElement("Extensions",
                              new XElement("Data"))));

            var path = Path.Combine(Path.GetDirectoryName(activeProject.FileName), "ActiveReports.config");
            doc.Save(path);

            activeProject.ProjectItems.AddFromFile(path);
            return path;
        }

        /// <summary>
        /// Reads FileNames at index 1 and, if that throws, retries at index 0. Returns empty when
        /// both fail. The indexer takes a short, hence the typed variable.
        /// </summary>
        private string GetItemName(ProjectItem item)
        {
            string name = string.Empty;
            try
            {
                name = item.FileNames[1];
            }
            catch
            {
                short index = 0;
                try
                {
                    name = item.FileNames[index];
                }
                catch
                {
                }
            }
            return name;
        }
    }

}
