/*
 * Supports Visual Studio item templates that create ActiveReports reports: it runs the report
 * wizard, writes the chosen page or section report into the new project item, registers data
 * providers, installs NuGet packages, picks a unique file name and sets DependentUpon links for
 * designer and resource files. The static field _reportFileName is shared state: UpdateEmptyReport
 * sets it after writing a file, and IsNewReport reads and clears it. For SDK-style projects,
 * UpdateDependentUpon only queues its change, and ApplyDependentUponUpdates must be called later
 * to write the whole queue into the project file. Most methods must run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms.Design;
using System.Xml;
using System.Xml.Linq;
using EnvDTE;
using GrapeCity.ActiveReports.Expressions.Remote;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.ReportsCore.Data;
using Microsoft.VisualStudio.Shell;
using Property = EnvDTE.Property;
using Microsoft.VisualStudio.Shell.Interop;
using Task = System.Threading.Tasks.Task;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
	internal static class WizardHelper
	{
		/// <summary>
		/// Name of the last report file written by UpdateEmptyReport; empty means nothing is
		/// pending.
		/// </summary>
		private static string _reportFileName = string.Empty;
		internal static void UpdateReportFileName(string fileName)
		{
			_reportFileName = fileName;
		}
		/// <summary>
		/// Overwrites the item's first file with the serialized report, but only if that file
		/// already exists on disk. Then it records the name so that IsNewReport can recognize it.
		/// Any report that is neither a PageReport nor a SectionReport leaves the file truncated
		/// and empty.
		/// </summary>
		public static void UpdateEmptyReport(ProjectItem projectItem, object report)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateEmptyReport));
			var fileName = projectItem.FileNames[0];
			if (!File.Exists(fileName))
			{
				return;
			}

			// File.Create truncates the existing file, so the old template content is replaced.
			// CloseOutput is false on the writer because this using block owns and closes the
			// stream.
			using (var fileStream = File.Create(fileName))
			{
				var settings = new XmlWriterSettings() { Encoding = Encoding.UTF8, CloseOutput = false };
				using (var writer = XmlWriter.Create(fileStream, settings))
				{
					if (report is PageReport pageReport)
					{
						if (!pageReport.Report.IsFixedPageReport)
						{
							pageReport.Save(writer);
						}
						else
						{
							// Fixed-page reports are downgraded before saving, while other page
							// reports are saved as they are.
							pageReport.Report.Downgrade();
							pageReport.Save(writer);
						}
					}
					else if (report is SectionReport sectionReport)
					{
						sectionReport.SaveLayout(writer);
					}
				}
			}
			UpdateReportFileName(fileName);
		}

		/// <summary>
		/// One-shot check: it returns true only for the first call whose name matches the recorded
		/// file (ignoring case) and clears the record. For example, after "A.rdlx" is written, a
		/// first call with "a.rdlx" returns true and a second returns false. A null or blank name
		/// is always false.
		/// </summary>
		public static bool IsNewReport(string fileName)
		{
			var isNewReport = !string.IsNullOrWhiteSpace(fileName) && string.Equals(fileName, _reportFileName, StringComparison.OrdinalIgnoreCase);
			if (isNewReport)
			{
				_reportFileName = string.Empty;
			}
			return isNewReport;
		}

		/// <summary>
		/// Switches to the main thread before looking up the NuGet service. If no service is found,
		/// it does nothing.
		/// </summary>
		public static async Task UpdatePackagesAsync(Project project, IVsPackage packageSvc, IDictionary<string, string> nugetPackages)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

			var nuget = GetNugetService(packageSvc);
			if (nuget != null)
			{
				await nuget.UpdatePackagesAsync(project, nugetPackages);
			}
		}

		/// <summary>
		/// Fire-and-forget form of UpdatePackagesAsync: it returns before the packages are
		/// installed, and a failure is reported under the given fault event name instead of being
		/// thrown to the caller.
		/// </summary>
		public static void UpdatePackages(Project project, IVsPackage packageSvc, IDictionary<string, string> nugetPackages)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdatePackages));

			var _nugetService = GetNugetService(packageSvc);
			if (_nugetService != null)
			{
				ThreadHelper.JoinableTaskFactory
					.RunAsync(async () =>
					{
						await _nugetService.UpdatePackagesAsync(project, nugetPackages);
					})
					.FileAndForget("activereports/wizard/updatepackages");
			}
		}

		/// <summary>
		/// Returns null when the service is not registered or does not implement
		/// INugetInstallerService.
		/// </summary>
		private static INugetInstallerService GetNugetService(IVsPackage packageSvc)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetNugetService));

			return new ServiceProvider(packageSvc as Microsoft.VisualStudio.OLE.Interop.IServiceProvider).GetService(typeof(SNugetInstallerService)) as INugetInstallerService;
		}

		/// <summary>
		/// Finds the provider name the report uses and registers it in the containing project. A
		/// page report takes the first data source's provider, or null if it has no data sources. A
		/// section report checks IDbConnectionProperties before DbDataSource and uses null
		/// otherwise. Other report objects register nothing.
		/// </summary>
		public static void TryToRegisterProvider(object report, object packageSvc, ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(TryToRegisterProvider));

			if (report is PageReport pageReport)
			{
				var provider = pageReport.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider;
				ProjectConfig.RegisterProvider(projectItem.ContainingProject, provider, packageSvc as IPackageService);
			}
			else if (report is SectionReport sectionReport)
			{
				string provider = null;
				if (sectionReport.DataSource is IDbConnectionProperties connProp)
				{
					provider = connProp.ProviderName;
				}
				else if (sectionReport.DataSource is DbDataSource dbDataSource)
				{
					provider = dbDataSource.ProviderName;
				}
				ProjectConfig.RegisterProvider(projectItem.ContainingProject, provider, packageSvc as IPackageService);
			}
		}

		/// <summary>
		/// Registers with a null provider name for code files, but skips designer and resx files so
		/// that a code-based report registers only once.
		/// </summary>
		public static void TryToRegisterCodeBasedProvider(object packageSvc, ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(TryToRegisterCodeBasedProvider));

			// skip RegisterProvider for designer and resource files
			if (projectItem.Name.EndsWith(".Designer.cs", StringComparison.OrdinalIgnoreCase) ||
				projectItem.Name.EndsWith(".Designer.vb", StringComparison.OrdinalIgnoreCase) ||
				projectItem.Name.EndsWith(".resx", StringComparison.OrdinalIgnoreCase))
			{
				return;
			}
			ProjectConfig.RegisterProvider(projectItem.ContainingProject, null, packageSvc as IPackageService);
		}

		/// <summary>
		/// Anything that is not a PageReport, null included, yields the section report class name.
		/// </summary>
		public static string GetClassName(object report)
		{
			return report is PageReport ? "GrapeCity.ActiveReports.PageReport" : "GrapeCity.ActiveReports.SectionReport";
		}

		public static bool IsReportTypes(object report)
		{
			return report is ReportTypes;
		}

		public static void TryReload(IVsPackage package)
		{
			if (package is IPackageService packageService)
			{
				packageService.ReloadActiveDocument();
			}
		}

		/// <summary>
		/// Builds the service container the report wizard needs and returns whatever
		/// ReportWizard.CreateReport produces. With no settings, the project type is null and the
		/// resource locator gets no base URI. objPackageService must be an IPackageService, or the
		/// cast throws.
		/// </summary>
		public static object CreateReportUsingWizard(object objPackageService, NameValueCollection settings = null)
		{
			var packageService = (IPackageService)objPackageService;
			var projectType = settings?["$projecttype$"];
			var solutionDirectory = settings?["$solutiondirectory$"];

			var locator = new DefaultResourceLocator();
			if (!string.IsNullOrEmpty(solutionDirectory))
			{
				locator.BaseUri = new Uri(solutionDirectory, UriKind.RelativeOrAbsolute);
			}
			var container = new ServiceContainer();
			container.AddService(typeof(IUIService), new VsUiService());
			container.AddService(typeof(IPackageService), packageService);
			container.AddService(typeof(ResourceLocator), locator);
			container.AddService(typeof(IObjectDataSourceProvider), new ObjectDataSourceProvider(packageService));
			container.AddService(typeof(IConnectionStringsProvider), new ConnectionStringsProvider(packageService));
			container.AddService(typeof(IDIContainer), new DIContainer(null));
			// The design configuration is preferred, and the general configuration manager is used
			// only when the design one is not an IConfigurationManager.
			var configManager =
				GlobalServices.Instance.EnsureDesignConfiguration() as IConfigurationManager ??
				GlobalServices.Instance.EnsureConfigurationManager();
			container.AddService(typeof(IConfigurationManager), configManager);
			// Resolves a connection string name to its connection string by exact name match,
			// returning null when the package has no entry with that name.
			var dataProvidersFactory = new CustomDataProvidersFactory(configManager.DataProviders, (connectionString) =>
			  packageService.GetConnectionStringSettings().FirstOrDefault(x => x.Name == connectionString)?.ConnectionString);
			container.AddService(typeof(IDataProvidersFactory), dataProvidersFactory);
			// The evaluator is built over an empty Report, so it has no report-specific context.
			var evaluator = ReportEval.MakeEvaluator(ExpressionContextBuilder.Build(new Report(), null, new DefaultResourceLocator(), new ReportInformationService(null), null));
			container.AddService(typeof(IExpressionEvaluatorService), evaluator);
			// Called after every service has been added, so that it sees the configuration manager
			// registered above.
			container.EnsureConfigServices();
			var result = ReportWizard.CreateReport(container, projectType);
			return result;
		}
		private class ConnectionStringsProvider : IConnectionStringsProvider
		{
			private IPackageService packageService;

			public ConnectionStringsProvider(IPackageService packageService)
			{
				this.packageService = packageService;
			}
			/// <summary>
			/// A null package service, or a null result from it, yields an empty read-only list.
			/// </summary>
			public IReadOnlyCollection<System.Configuration.ConnectionStringSettings> GetConnectionStrings()
			{
				return (packageService?.GetConnectionStringSettings() ?? new List<System.Configuration.ConnectionStringSettings>()).ToList().AsReadOnly();
			}
		}
		/// <summary>
		/// Forwards object data source queries to the package service and wraps the results as
		/// read-only collections.
		/// </summary>
		private class ObjectDataSourceProvider : IObjectDataSourceProvider
		{
			private IPackageService packageService;

			public ObjectDataSourceProvider(IPackageService service)
			{
				packageService = service;
			}

			public IReadOnlyCollection<string> GetClasses(string assemblyPath)
			{
				return packageService.GetClasses(assemblyPath).ToList().AsReadOnly();
			}

			public IReadOnlyCollection<string> GetClassProperties(string assemblyLocation, string dataSetClassFullName)
			{
				return packageService.GetClassProperties(assemblyLocation, dataSetClassFullName).ToList().AsReadOnly();
			}
			
			public IReadOnlyCollection<ReferenceInfo> FindReferencedAssemblies()
			{
				return packageService.FindReferencedAssemblies();
			}
		}
		/// <summary>
		/// Registered as the wizard's IUIService. ShowDialog opens the form modally with
		/// Form.ShowDialog and returns its result.
		/// </summary>
		class VsUiService : IUIService
		{
			public bool CanShowComponentEditor(object component)
			{
				throw new NotImplementedException();
			}

			public System.Windows.Forms.IWin32Window GetDialogOwnerWindow()
			{
				throw new NotImplementedException();
			}

			public void SetUIDirty()
			{
				throw new NotImplementedException();
			}

			public bool ShowComponentEditor(object component, System.Windows.Forms.IWin32Window parent)
			{
				throw new NotImplementedException();
			}

			public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form form)
			{
				return form.ShowDialog();
			}

			public void ShowError(string message)
			{
				throw new NotImplementedException();
			}

			public void ShowError(Exception ex)
			{
				throw new NotImplementedException();
			}

			public void ShowError(Exception ex, string message)
			{
				throw new NotImplementedException();
			}

			public void ShowMessage(string message)
			{
				throw new NotImplementedException();
			}

			public void ShowMessage(string message, string caption)
			{
				throw new NotImplementedException();
			}

			public System.Windows.Forms.DialogResult ShowMessage(string message, string caption, System.Windows.Forms.MessageBoxButtons buttons)
			{
				throw new NotImplementedException();
			}

			public bool ShowToolWindow(Guid toolWindow)
			{
				throw new NotImplementedException();
			}
			public System.Collections.IDictionary Styles { get; }
		}

		/// <summary>
		/// Sets DependentUpon to the given name, but only for .Designer.cs, .Designer.vb and .resx
		/// items. The path used is relative to the project, with the item's folder prefixed. For
		/// example, Sales.Designer.cs in folder Reports\Sales becomes
		/// Reports\Sales\Sales.Designer.cs.
		/// </summary>
		public static void UpdateDependentUpon(EnvDTE.ProjectItem projectItem, string name, IList<(string itemFileName, string reportDesignerFileName)> sdkPendingUpdates = null)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateDependentUpon));

			// skip updating DependentUpon for files other than designer and resource files
			if (!projectItem.Name.EndsWith(".Designer.cs", StringComparison.OrdinalIgnoreCase) &&
				!projectItem.Name.EndsWith(".Designer.vb", StringComparison.OrdinalIgnoreCase) &&
				!projectItem.Name.EndsWith(".resx", StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			string itemFileName = projectItem.Name;
			// If the folder path cannot be computed, the bare item name is kept.
			try
			{
				var folderPath = GetRelativeFolderPath(projectItem);
				if (!string.IsNullOrEmpty(folderPath))
				{
					itemFileName = folderPath + "\\" + itemFileName;
				}
			}
			catch
			{
				// noop
			}

			// SDK-style changes are only queued here for ApplyDependentUponUpdates. When the queue
			// list is null, nothing is recorded for these projects.
			if (ProjectHelper.IsNewSdkStyle(projectItem.ContainingProject))
			{
				// new csproj/vbproj can be updated at the end
				sdkPendingUpdates?.Add((itemFileName, name));
			}
			else
			{
				// In older project formats, a missing DependentUpon property is silently skipped.
				if (projectItem.Properties.TryGetProperty("DependentUpon", out var dependentUpon) && dependentUpon != null)
				{
					dependentUpon.Value = name;
				}
			}
		}

		/// <summary>
		/// Properties.Item throws for an unknown name, so the exception becomes a false result with
		/// a null property.
		/// </summary>
		private static bool TryGetProperty(this Properties properties, string propertyName, out Property property)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(TryGetProperty));

			bool result = false;
			property = null;

			try
			{
				property = properties.Item(propertyName);
				result = true;
			}
			catch
			{
				// noop
			}

			return result;
		}

		/// <summary>
		/// Walks up the parent chain, putting each folder's name in front, so the outermost folder
		/// comes first. Non-folder parents are skipped, and the walk stops when the parent is no
		/// longer a ProjectItem. An item at the project root yields an empty string.
		/// </summary>
		private static string GetRelativeFolderPath(EnvDTE.ProjectItem item)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetRelativeFolderPath));

			// ProjectItem.FileNames(0) based on File path for svn folder, so here use parent path to calculate
			var relativeFolder = new List<string>();
			var parent = item.Collection?.Parent as EnvDTE.ProjectItem;
			while (parent != null)
			{
				// folder Kind GUID = {6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}
				if (parent.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
				{
					relativeFolder.Insert(0, parent.Name);
				}
				parent = parent.Collection?.Parent as EnvDTE.ProjectItem;
			}
			return string.Join("\\", relativeFolder);
		}

		/// <summary>
		/// Edits the project XML directly for the queued SDK-style updates and saves it once at the
		/// end.
		/// </summary>
		public static void ApplyDependentUponUpdates(Project project, IReadOnlyList<(string itemFileName, string dependentUpon)> updates)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(ApplyDependentUponUpdates));

			if (updates.Count == 0)
			{
				return;
			}

			// Saves unsaved changes first, so that loading the file from disk does not miss them,
			// and the later save does not overwrite them.
			if (!project.Saved)
			{
				project.Save();
			}
			string projectFileName = project.FileName;
			var projectXml = XDocument.Load(projectFileName);
			// Element names use the root's namespace, which is the empty namespace when the root
			// has none.
			var ns = projectXml.Root.Name.Namespace;
			foreach (var (itemFileName, dependentUpon) in updates)
			{
				// resx files are matched as EmbeddedResource by Include. Other files are matched
				// as Compile by Update, with Include as the fallback.
				var itemType = itemFileName.EndsWith(".resx", StringComparison.OrdinalIgnoreCase) ? "EmbeddedResource" : "Compile";
				var attributeName = itemType == "EmbeddedResource" ? "Include" : "Update";

				var itemElement = projectXml.Descendants(ns + itemType)
					.FirstOrDefault(e => String.Equals(e.Attribute(attributeName)?.Value, itemFileName, StringComparison.OrdinalIgnoreCase));

				if (itemElement == null && itemType == "Compile")
				{
					itemElement = projectXml.Descendants(ns + itemType)
					.FirstOrDefault(e => String.Equals(e.Attribute("Include")?.Value, itemFileName, StringComparison.OrdinalIgnoreCase));
				}

				if (itemElement != null)
				{
					var dependentUponElement = itemElement.Element(ns + "DependentUpon");
					if (dependentUponElement != null)
					{
						dependentUponElement.Value = dependentUpon;
					}
					else
					{
						itemElement.Add(new XElement(ns + "DependentUpon", dependentUpon));
					}
				}
				else
				{
					// When no element is found, a new one is created with an Update attribute,
					// even for resx. It goes into the last ItemGroup, or into a new ItemGroup when
					// the project has none.
					var newItemElement = new XElement(ns + itemType,
						new XAttribute("Update", itemFileName),
						new XElement(ns + "DependentUpon", dependentUpon));

					var itemGroupElement = projectXml.Descendants(ns + "ItemGroup").LastOrDefault();
					if (itemGroupElement != null)
					{
						itemGroupElement.Add(newItemElement);
					}
					else
					{
						projectXml.Root.Add(new XElement(ns + "ItemGroup", newItemElement));
					}
				}

			}

			projectXml.Save(projectFileName);
		}

		/// <summary>
		/// Reads the id and version of every package element in the vstemplate namespace. A
		/// duplicate id throws from Dictionary.Add, and a missing attribute throws when its Value
		/// is read.
		/// </summary>
		public static Dictionary<string, string> GetNugetPackages(string data)
		{
			var dataXml = XDocument.Parse(data);
			var ns = (XNamespace)"http://schemas.microsoft.com/developer/vstemplate/2005";
			var packagesElement = dataXml.Root.Descendants(ns + "package");

			var packages = new Dictionary<string, string>();

			foreach (var p in packagesElement)
			{
				packages.Add(p.Attribute("id").Value, p.Attribute("version").Value);
			}

			return packages;
		}

		/// <summary>
		/// Renames the report object to reportName and returns a file name based on the report's
		/// name with .rdlx or .rpx. Any other object gets an empty string.
		/// </summary>
		public static string GetUniqueName(object report, string reportName, object automationObject, Dictionary<string, string> replacements)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetUniqueName));

			var fileName = string.Empty;
			if (report is PageReport pageReport)
			{
				pageReport.Report.Name = reportName;
				fileName = GetUniqueName(automationObject, replacements, pageReport.ReportName, ".rdlx");
			}
			else if (report is SectionReport sectionReport)
			{
				sectionReport.Name = reportName;
				fileName = GetUniqueName(automationObject, replacements, sectionReport.Name, ".rpx");
			}
			return fileName;
		}

		/// <summary>
		/// Returns the cleaned prefix plus the extension, numbered if needed to avoid clashing with
		/// files in the project whose Name equals the default namespace, or the first word of the
		/// root namespace. Without a DTE or either replacement, no check is made.
		/// </summary>
		private static string GetUniqueName(object automationObject, Dictionary<string, string> replacements, string prefix, string extension)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetUniqueName));

			prefix = MakeValidName(prefix);
			var resultName = prefix + extension;
			if (!(automationObject is DTE dte))
			{
				return resultName;
			}

			// Get current project name
			string currentProjectName;
			string currentNamespace;
			if (replacements.TryGetValue("$defaultnamespace$", out currentNamespace))
			{
				currentProjectName = currentNamespace;
			}
			else if (replacements.TryGetValue("$rootnamespace$", out currentNamespace))
			{
				currentProjectName = currentNamespace.Split()[0];
			}
			else
			{
				return resultName;
			}

			// A trailing number in the prefix is removed and becomes the first number tried. For
			// example, "Report3.rdlx" is taken, so it tries Report3 again and then Report4.rdlx.
			// "Sales.rdlx" is taken, so it tries Sales1.rdlx, then Sales2.rdlx.
			var projectNameEndWithNumberPattern = @"\d+$";
			var projectNameEndWithNumber = Regex.Match(prefix, projectNameEndWithNumberPattern);
			prefix = Regex.Replace(prefix, projectNameEndWithNumberPattern, "");
			foreach (Project project in (Array)dte.ActiveSolutionProjects)
			{
				if (currentProjectName == project.Name)
				{
					int numberIndex = projectNameEndWithNumber.Success ? int.Parse(projectNameEndWithNumber.Value) : 1;
					while (IsReportNameExist(project.ProjectItems, resultName))
					{
						resultName = $"{prefix}{numberIndex}{extension}";
						numberIndex++;
					}
				}
			}

			return resultName;
		}

		/// <summary>
		/// Searches the items recursively, descending into items of either of the two Kind GUIDs,
		/// the first being the folder kind. It compares file names exactly, so case matters.
		/// </summary>
		private static bool IsReportNameExist(ProjectItems projectItems, string newReportName)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(IsReportNameExist));

			var result = false;
			foreach (ProjectItem projectItem in projectItems)
			{
				if (projectItem.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}"
				  || projectItem.Kind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}")
				{
					result = IsReportNameExist(projectItem.ProjectItems, newReportName);
					if (result)
					{
						return result;
					}
				}

				for (short i = 0; i < projectItem.FileCount; i++)
				{
					if (Path.GetFileName(projectItem.FileNames[i]) == newReportName)
					{
						return true;
					}
				}
			}
			return result;
		}

		// Follow Microsoft.VisualStudio.TemplateWizard.Wizard.MakeValidName()
		internal static string MakeValidName(string name)
		{
			// Runs of the characters <>:|?*" become a single underscore, and only the text after
			// the last slash or backslash is kept. For example, "a/b:c" becomes "b_c", and null
			// becomes an empty string.
			var validName = Regex.Replace(name ?? string.Empty, "[<>:|?*\"]+", "_");
			return validName.Substring(validName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
		}
	}
}
