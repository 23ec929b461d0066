/*
 * Registers a data provider in a project's ActiveReports.config from inside Visual Studio.
 * InitializeAsync fetches the DTE and component model services on the main thread.
 * AddExtensionAsync then finds the config among the project's items, or writes one from the
 * embedded resource template and adds it to the project. It loads the config as XML and appends an
 * add element under ActiveReportsConfig/DataProviders unless an entry with that name already
 * exists. Comments under DataProviders that mention the same name are removed before the new
 * element is added.
 */
namespace GrapeCity.ActiveReports.VisualStudio
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Xml.Linq;
	using EnvDTE;
	using Microsoft.VisualStudio.ComponentModelHost;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;

	internal class RegisterDataProviderService : GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.SRegisterDataProviderService, GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.IRegisterDataProviderService
	{
		private Microsoft.VisualStudio.Shell.IAsyncServiceProvider asyncServiceProvider;

		/// <summary>
		/// DTE.
		/// </summary>
		private EnvDTE._DTE _dte;

		/// <summary>
		/// ComponentModel.
		/// </summary>
		private IComponentModel _componentModel;

		public RegisterDataProviderService(Microsoft.VisualStudio.Shell.IAsyncServiceProvider provider)
		{
			asyncServiceProvider = provider;
		}

		public async Task InitializeAsync(CancellationToken cancellationToken)
		{
			// The service requests run on the main thread, which the DTE and component model
			// services are fetched from.
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
			_dte = await this.asyncServiceProvider.GetServiceAsync(typeof(DTE)) as EnvDTE._DTE;
			_componentModel = await this.asyncServiceProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;
		}

		public async Task AddExtensionAsync(object project, string name, string displayName, string type)
		{
			// The DTE project objects are used here, and the helpers call ThrowIfNotOnUIThread, so
			// the main thread is required before any of them runs.
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			// If project is not an EnvDTE.Project, activeProject is null and the next line throws
			// a NullReferenceException.
			var activeProject = project as EnvDTE.Project;
			var projectItems = CreateProjectItemsProvider(activeProject.ProjectItems).GetProjectItems();
			string configPath = EnsureActiveReportsConfig(activeProject, projectItems);
			if (string.IsNullOrEmpty(configPath))
				return;
			XDocument xdoc = XDocument.Load(configPath);
			// This guard keeps a second add element with the same name out of the file; in that
			// case nothing is saved.
			if (IsProviderAlreadyAdded(xdoc, name))
				return;
			this.UpdateActiveReportsConfig(xdoc, name, displayName, type);
			xdoc.Save(configPath);
		}

		/// <summary>
		/// Returns the full path to the ActiveReports.config file.
		/// Adds a new ActiveReports.config if it does not already exist.
		/// </summary>
		/// <param name="vsProject">The VS project into which the config file will be added.</param>
		/// <param name="projectItems">All project items.</param>
		private string EnsureActiveReportsConfig(EnvDTE.Project vsProject, IEnumerable<EnvDTE.ProjectItem> projectItems)
		{
			ThreadHelper.ThrowIfNotOnUIThread("EnsureActiveReportsConfig");

			ProjectItem configItem = null;
			foreach (var item in projectItems)
			{
				// Only the first item whose file name equals ActiveReports.config, in any letter case,
				// is used.
				if (string.Equals(Path.GetFileName(item.Name), "ActiveReports.config", System.StringComparison.OrdinalIgnoreCase))
				{
					configItem = item;
					break;
				}
			}

			if (configItem != null)
			{
				// GetItemName returns null when both file name lookups throw; the fallback then
				// assumes the config sits in the project file's directory.
				return this.GetItemName(configItem) ?? Path.Combine(Path.GetDirectoryName(vsProject.FileName), "ActiveReports.config");
			}

			return AddActiveReportsConfig(vsProject);
		}

		private void FindAndRemoveComments(XDocument xdoc, string name)
		{
			var dataProvidersNode = xdoc.Descendants("DataProviders").FirstOrDefault();
			if (dataProvidersNode != null)
			{
				// Only comments that are direct children of the first DataProviders element are
				// checked. For example, a commented-out entry containing name="Json" is removed
				// when "Json" is added.
				var commentsToRemove = dataProvidersNode.Nodes().OfType<XComment>()
					.Where(c => c.Value.Trim().Contains($"name=\"{name}\"")).ToList();
				foreach (var comment in commentsToRemove)
					comment.Remove();
			}
		}

		private bool IsProviderAlreadyAdded(XDocument xdoc, string name)
		{
			// The match is case-sensitive, unlike the file name match. With a null name, any add
			// element lacking a name attribute counts as a match.
			return xdoc
				.Descendants("ActiveReportsConfig").Elements("DataProviders").Elements("add")
				.Any(ex => ex.Attribute("name")?.Value == name);
		}

		private void UpdateActiveReportsConfig(XDocument xdoc, string name, string displayName, string type)
		{
			var arConfigNode = xdoc.Descendants("ActiveReportsConfig").FirstOrDefault();

			if (arConfigNode == null)
			{
				arConfigNode = new XElement("ActiveReportsConfig");
				xdoc.Root.Add(arConfigNode);
			}

			var dataProvidersNode = arConfigNode.Element("DataProviders");
			if (dataProvidersNode == null)
			{
				// A missing DataProviders element is deep-copied from the embedded template, so
				// any entries the template holds come with it.
				dataProvidersNode = new XElement(GetConfigFromResources().Root.Element("ActiveReportsConfig").Element("DataProviders"));
				arConfigNode.Add(dataProvidersNode);
			}

			// With a null name, only the ActiveReportsConfig and DataProviders structure is
			// ensured, and no provider is added.
			if (name != null)
			{
				FindAndRemoveComments(xdoc, name);
				AddNewDataProvider(dataProvidersNode, name, displayName, type);
			}
		}

		private void AddNewDataProvider(XElement dataProvidersElement, string name, string displayName, string type)
		{
			XElement newProvider = new XElement("add",
				new XAttribute("name", name),
				new XAttribute("displayName", displayName),
				new XAttribute("type", type)
			);

			dataProvidersElement.Add(newProvider);
		}

		private string AddActiveReportsConfig(EnvDTE.Project activeProject)
		{
			var xel = GetConfigFromResources();
			ThreadHelper.ThrowIfNotOnUIThread("AddActiveReportsConfig");
			// The template is written beside the project file, replacing any file there with that
			// name, and is then registered as a project item.
			string filepath = Path.Combine(Path.GetDirectoryName(activeProject.FileName), "ActiveReports.config");
			xel.Save(filepath);
			activeProject.ProjectItems.AddFromFile(filepath);
			return filepath;
		}

		private string GetItemName(ProjectItem item)
		{
			string name = null;
			ThreadHelper.ThrowIfNotOnUIThread("GetItemName");
			try
			{
				// Index 1 is tried first and index 0 as a fallback; if both throw, null is
				// returned.
				name = item.get_FileNames(1);
			}
			catch
			{
				short index = 0;
				try
				{
					name = item.get_FileNames(index);
				}
				catch { }
			}
			return name;
		}

		/// <summary>
		/// Virtual, so a derived class can replace how the project's items are enumerated.
		/// </summary>
		protected virtual IProjectItemsProvider CreateProjectItemsProvider(EnvDTE.ProjectItems projectItems) =>
			new ProjectItemsProvider(projectItems);

		private XDocument GetConfigFromResources()
		{
			// The resource bytes are decoded as UTF-8 and parsed anew on each call, so every
			// caller gets its own document to modify.
			var xdoc = XDocument.Parse(System.Text.Encoding.UTF8.GetString(Resources.ActiveReportsConfig));
			return xdoc;
		}
	}
}
