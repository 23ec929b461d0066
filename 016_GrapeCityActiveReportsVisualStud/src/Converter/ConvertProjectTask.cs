/*
 * Decides whether a Visual Studio project refers to ActiveReports assemblies or packages, and
 * converts such a project as one step of a larger conversion. The conversion rewrites sample
 * namespaces in project properties, updates licenses.licx entries, raises the target framework in
 * the project and in web.config, and saves the project when the conversion completes. Modify runs
 * this work once per project name in a conversion context and subscribes CompleteConversion to
 * that context's completing event. The EnvDTE project object is cached; when reading it fails, it
 * is looked up again in the solution by the full path captured at construction. All project access
 * must happen on the UI thread.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.Web.Design.Tools;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.VisualStudio.Threading;
using Project = EnvDTE.Project;
using GrapeCity.ActiveReports.RoslynSerializer;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using VSLangProj;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class ConvertProjectTask : IProjectConversionTask
	{
		/// <summary>
		/// Old-to-new assembly name map; IsProjectShouldBeConvertedAsync counts a reference whose
		/// name is a key of this map as an ActiveReports reference.
		/// </summary>
		private static readonly IDictionary<string, string> _oldToNewRefsMap;
		/// <summary>
		/// Patterns for version-suffixed assembly names, keyed ".v7" through ".v12" and ignoring
		/// case; for example "GrapeCity.ActiveReports.Viewer.v9.dll" matches the ".v9" pattern.
		/// </summary>
		private static readonly IDictionary<string, Regex> _oldReferencePatterns;
		/// <summary>
		/// Case-sensitive match for any name that starts with the ActiveReports namespace prefix
		/// and contains no whitespace.
		/// </summary>
		private static readonly Regex _arReferencePattern;
		/// <summary>
		/// ReloadProject may replace this; _projectFullName keeps the path captured at
		/// construction, which is used to find the project again.
		/// </summary>
		private Project _project;
		private string _projectFullName;
		private readonly ISolutionAdapter _solution;
		private readonly ILicensesLicxEditorAdapter? _licxEditor;
		private readonly ProjectInfo? _projectInfo;

		static ConvertProjectTask()
		{
			_oldReferencePatterns = new Dictionary<string, Regex>();
			_arReferencePattern = new Regex(@"^GrapeCity\.ActiveReports\.[\S]*(.dll)?$", RegexOptions.Compiled);
			_oldToNewRefsMap = AssemblyNameMapper.MakeOldToNewRefsMap();
			// One pattern is added for each version from 7 through 12.
			for (int i = 7; i <= 13; i++)
			{
				string ver = i.ToString(CultureInfo.InvariantCulture);
				if (i <= 12)
				{
					_oldReferencePatterns.Add($".v{ver}", new Regex($@"^GrapeCity\.ActiveReports\.[\S]*v{ver}(.dll)?$", RegexOptions.IgnoreCase | RegexOptions.Compiled));
				}
			}
		}

		/// <summary>
		/// A null solution or project throws. projectInfo may be null here, but Modify reads its
		/// value. Must be constructed on the UI thread.
		/// </summary>
		public ConvertProjectTask(ISolutionAdapter solution, Project project, ProjectInfo? projectInfo,
			ILicensesLicxEditorAdapter? licxEditor)
		{
			if (solution == null)
				throw new ArgumentNullException(nameof(solution));
			if (project == null)
				throw new ArgumentNullException(nameof(project));
			ThreadHelper.ThrowIfNotOnUIThread();
			_solution = solution;
			_licxEditor = licxEditor;
			_project = project;
			_projectInfo = projectInfo;
			_projectFullName = project.FullName;
		}

		/// <summary>
		/// Returns the cached project while reading its FullName gives a non-empty value. If that
		/// read throws, the project is looked up again first. An empty FullName returns the cached
		/// object without a reload.
		/// </summary>
		private Project GetProject()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				if (!String.IsNullOrEmpty(_project.FullName))
					return _project;
			}
			catch
			{
				ReloadProject();
			}
			return _project;
		}

		private void ReloadProject()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				// Matches by the path recorded at construction; any failure, or no match, leaves
				// the cached project unchanged.
				var foundProject = ArReportConverter.GetAllProjects(_solution).Where(x => x.FullName == _projectFullName).FirstOrDefault();
				if (foundProject != null)
				{
					var possiblyProject = ((DteProjectAdapter)(object)foundProject).CurrentProject as Project;
					_project = possiblyProject ?? _project;
				}
			}
			catch
			{ }
		}

		public string GetDisplayName()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			return GetProject().FileName;
		}

		/// <summary>
		/// Always false: this task reports that it cannot be skipped.
		/// </summary>
		public bool CanBeSkipped
		{
			get { return false; }
		}

		public string ProjectName
		{
			get
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				return GetProject().Name;
			}
		}

		public string ProjectFilePath
		{
			get
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				return GetProject().FileName;
			}
		}

		public string ProjectKind
		{
			get
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				return GetProject().Kind;
			}
		}

		public string MainFile
		{
			get
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				return GetProject().FileName;
			}
		}

		/// <summary>
		/// A fresh empty list on each read; the project task has no child files.
		/// </summary>
		public IList<string> ChildFiles
		{
			get { return new List<string>(); }
		}

		bool IConvertableProjectItem.Modify(IConversionContext context, CancellationToken ct)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			var project = GetProject();
			// Keyed by project name, so a second Modify in the same context does nothing and still
			// returns true.
			if (!context.IsReportProcessed(project.Name))
			{
				// Subscribed before any change; if an exception escapes the steps below, the catch
				// removes the handler again.
				context.ConversionCompleting += CompleteConversion;
				try
				{
					UpdateProjectSettings(project);
					// Registered only after the settings update, so a failure there leaves the
					// project unregistered.
					context.RegisterProcessedProject(project.Name, null);
					try
					{
						UpdateLicenseFile(project);
						UpdateTargetFramework(project, context.EncodingToWrite, _projectInfo!.Value.RequiredFrameworkVersion, context as ConversionContext);
					}
					catch (Exception ex)
					{
						context.ShowMessage(String.Format(Resources.FailedToUpdateLicensesLicxFile, ex.Message), String.Format(Resources.ARCONVERTER, AssemblyInfo.MajorVersion));
					}
					// Outside the inner catch, a projectInfo without a value throws here, which
					// unhooks CompleteConversion and rethrows.
					if (_projectInfo!.Value.HaveWebFormsViewer)
					{
						_licxEditor?.EditLicx(project);
					}
				}
				catch
				{
					context.ConversionCompleting -= CompleteConversion;
					throw;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs once per subscription, since it unsubscribes itself from the sender, which must be
		/// the IConversionContext. It saves the cached project, then finds the project in the
		/// solution by its current full name and saves that object too if it reports unsaved
		/// changes. When no match is found, the first object is checked again.
		/// </summary>
		private void CompleteConversion(object sender, EventArgs args)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			((IConversionContext)sender).ConversionCompleting -= CompleteConversion;
			var project = GetProject();
			if (!project.Saved)
			{
				project.Save(String.Empty);
			}
			var projectName = project.FullName;
			var foundProject = _solution.GetProjects().FirstOrDefault(p => p.FullName == projectName);
			if (foundProject != null)
			{
				var possiblyProject = ((DteProjectAdapter)foundProject).CurrentProject as Project;
				if (possiblyProject != null)
				{
					project = possiblyProject;
				}
			}

			if (!project.Saved)
			{
				project.Save(String.Empty);
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Switches to the UI thread and returns true when any reference or installed package looks
		/// like an ActiveReports one. A project whose automation object is not a VSProject returns
		/// false.
		/// </summary>
		public static async ValueTask<bool> IsProjectShouldBeConvertedAsync(IProjectAdapter project)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var lproject = ((DteProjectAdapter)project).CurrentProject as Project;
			var vsproject = lproject?.Object as VSProject;
			if (vsproject == null)
				return false;
			var referencesMap = _oldToNewRefsMap;
			// The brand is the text before the first dot of the package manager assembly's full
			// name, e.g. "GrapeCity". That one brand value swaps to a different prefix for data
			// assemblies; any other brand serves as its own data prefix.
			var brand = typeof(GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager.NugetPackageManager).Assembly.FullName.Split('.')[0];
			var databrand = brand;
			databrand = brand == "GrapeCity" ? "Fennetix" : brand;
			// A reference counts when its name starts with the data or ActiveReports prefix
			// (ignoring case), is a key of the old-to-new map, or matches the unversioned or
			// version-suffixed patterns.
			var containsReference = vsproject.References.Cast<Reference>().Any(reference => reference.Name.StartsWith($"{databrand}.Data.", StringComparison.InvariantCultureIgnoreCase) ||
				reference.Name.StartsWith($"{brand}.ActiveReports.", StringComparison.InvariantCultureIgnoreCase) ||
				referencesMap.ContainsKey(reference.Name) ||
				_arReferencePattern.IsMatch(reference.Name) ||
				_oldReferencePatterns.Any(pattern => pattern.Value.IsMatch(reference.Name)));
			if (!containsReference)
			{
				// Installed packages are checked only when no reference matched. They use the same
				// prefixes and the unversioned pattern, but not the map or the versioned patterns.
				containsReference = ProjectHelper.GetInstalledPackages(lproject).Where(name => name.StartsWith($"{databrand}.Data.", StringComparison.InvariantCultureIgnoreCase) ||
					name.StartsWith($"{brand}.ActiveReports.", StringComparison.InvariantCultureIgnoreCase) ||
					_arReferencePattern.IsMatch(name)).Any();
			}
			return containsReference;
		}

		/// <summary>
		/// Applies to the project, or to each sub-project under a container kind. Web applications
		/// and web sites get targetFramework set in web.config. When needed, they also get the
		/// project's TargetFrameworkVersion set to "v" plus the version, e.g. "v4.8". Other
		/// projects have their target framework set only when needed. A web project without a
		/// web.config item is left unchanged.
		/// </summary>
		internal static void UpdateTargetFramework(Project project, Encoding encodingToWrite, Version requiredFrameworkVersion, ConversionContext? context)
		{
			UpdateProjectSettings(project, foundProject =>
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				var isApp = WebProjectHelper.IsWebApplicationProject(foundProject);
				var needUpdate = ProjectHelper.NeedUpdateTargetFramework(foundProject);
				if (isApp || WebProjectHelper.IsWebSiteProject(foundProject))
				{
					var configItem = ProjectHelper.GetOrAddNewWebConfig(foundProject);
					if (configItem == null)
						return;
					var configPath = configItem.FileNames[0];
					SetWebConfigFramework(configPath, encodingToWrite, requiredFrameworkVersion.ToString());
					if (needUpdate)
					{
						try
						{
							ProjectHelper.UpdateTargetFramework(foundProject, "TargetFrameworkVersion", $"v{requiredFrameworkVersion.ToString()}", context);
						}
						catch { }
					}
					// The file is rewritten once more after the property update, whose exceptions
					// are ignored.
					SetWebConfigFramework(configPath, encodingToWrite, requiredFrameworkVersion.ToString());
				}
				else
				{
					if (needUpdate)
					{
						ProjectHelper.SetTargetFramework(foundProject, requiredFrameworkVersion, context);
					}
				}
			});
		}
		/// <summary>
		/// Loads web.config with DTD processing off and no resolver. It updates targetFramework on
		/// system.web/compilation and system.web/httpRuntime and drops
		/// controlRenderingCompatibilityVersion from pages. It then saves the file indented, with
		/// newlines in text entitized and in the given encoding. Nodes that are not present are
		/// skipped.
		/// </summary>
		private static void SetWebConfigFramework(string webConfigPath, Encoding encodingToWrite, string version)
		{
			var xmlDoc = new XmlDocument();
			XmlReaderSettings settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
			};
			using (var fileStream = new FileStream(webConfigPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var reader = ArReportConverterHelpers.CreateStreamReader(fileStream, null))
			using (var xmlReader = XmlReader.Create(reader, settings))
			{
				xmlDoc.Load(xmlReader);
			}

			XmlNamespaceManager? manager = null;
			bool namespaceDefined = false;
			string? xmlNs = xmlDoc.DocumentElement!.NamespaceURI;
			// With a default namespace on the root, XPath only matches the elements through a
			// prefix bound to that namespace, so "bs" is registered; otherwise plain names are
			// used.
			if (!string.IsNullOrEmpty(xmlNs))
			{
				namespaceDefined = true;
				manager = new XmlNamespaceManager(xmlDoc.NameTable);
				manager.AddNamespace("bs", xmlNs);
			}

			XmlNode? compilationNode = namespaceDefined
				? xmlDoc.SelectSingleNode("//bs:system.web/bs:compilation", manager)
				: xmlDoc.SelectSingleNode("//system.web/compilation", manager);
			if (compilationNode != null && compilationNode.Attributes != null)
			{
				XmlAttribute? attribute = compilationNode.Attributes["targetFramework"];
				if (attribute == null)
				{
					attribute = xmlDoc.CreateAttribute("targetFramework");
					compilationNode.Attributes.Append(attribute);
				}
				// Replaced when empty (as a newly created attribute is), lower than the required
				// version, or of major 5 or more. With version "4.8": "4.5" becomes "4.8", "4.8.1"
				// stays, "6.0" becomes "4.8". A value Version cannot parse throws out of this
				// method.
				if (string.IsNullOrEmpty(attribute.Value) || new Version(attribute.Value) < new Version(version) || new Version(attribute.Value).Major >= 5)
				{
					attribute.Value = version;
				}
			}

			XmlNode? httpRuntimeNode = namespaceDefined
				? xmlDoc.SelectSingleNode("//bs:system.web/bs:httpRuntime", manager)
				: xmlDoc.SelectSingleNode("//system.web/httpRuntime", manager);
			if (httpRuntimeNode != null && httpRuntimeNode.Attributes != null)
			{
				XmlAttribute? attribute = httpRuntimeNode.Attributes["targetFramework"];
				if (attribute == null)
				{
					attribute = xmlDoc.CreateAttribute("targetFramework");
					httpRuntimeNode.Attributes.Append(attribute);
				}
				if (string.IsNullOrEmpty(attribute.Value) || new Version(attribute.Value) < new Version(version) || new Version(attribute.Value).Major >= 5)
				{
					attribute.Value = version;
				}
			}

			XmlNode? pagesNode = namespaceDefined
				? xmlDoc.SelectSingleNode("//bs:system.web/bs:pages", manager)
				: xmlDoc.SelectSingleNode("//system.web/pages", manager);
			if (pagesNode != null && pagesNode.Attributes != null)
			{
				XmlAttribute? attribute = pagesNode.Attributes["controlRenderingCompatibilityVersion"];
				if (attribute != null)
				{
					pagesNode.Attributes.Remove(attribute);
				}
			}
			// Creating the writer on the path overwrites the file with the updated document.
			using (var writer =
				XmlWriter.Create(webConfigPath, new XmlWriterSettings() { Indent = true, NewLineHandling = NewLineHandling.Entitize, Encoding = encodingToWrite }))
			{
				xmlDoc.Save(writer);
			}
		}

		/// <summary>
		/// Web site projects are skipped. For other projects, RootNamespace and StartupObject
		/// values containing the old samples namespace get it replaced by
		/// GrapeCity.ActiveReports.Samples. An ArgumentException from a property lookup ends the
		/// update silently and keeps any change already made.
		/// </summary>
		private static void UpdateProjectSettings(Project project)
		{
			if (WebProjectHelper.IsWebSiteProject(project))
				return;
			UpdateProjectSettings(project, (foundProject) =>
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				try
				{
					if (foundProject.Properties.Item("RootNamespace") != null)
					{
						string rootNamespace = (string)foundProject.Properties.Item("RootNamespace").Value;
						if (rootNamespace.Contains("CalroRenamics.ActiveReports.Samples"))
						{
							foundProject.Properties.Item("RootNamespace").Value = rootNamespace.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
						}
					}
					if (foundProject.Properties.Item("StartupObject") != null)
					{
						string startupObject = (string)foundProject.Properties.Item("StartupObject").Value;
						if (startupObject.Contains("CalroRenamics.ActiveReports.Samples"))
						{
							foundProject.Properties.Item("StartupObject").Value = startupObject.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
						}
					}
				}
				catch (ArgumentException)
				{ }
			});
		}

		/// <summary>
		/// Projects of the two listed kinds are containers: the action is applied recursively to
		/// each item's sub-project and never to the container itself. Any other project gets the
		/// action directly.
		/// </summary>
		private static void UpdateProjectSettings(Project project, Action<Project> updateAction)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (project.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}" || project.Kind == "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}")
			{
				foreach (ProjectItem item in project.ProjectItems)
				{
					if (item.SubProject != null)
						UpdateProjectSettings(item.SubProject, updateAction);
				}
			}
			else
			{
				updateAction(project);
			}
		}

		private void UpdateLicenseFile(Project project)
		{
			var licFile = project.FindFile("licenses.licx");
			if (licFile != null)
			{
				string[] entries;
				try
				{
					entries = File.ReadAllLines(licFile);
				}
				catch (IOException)
				{
					entries = new string[0];
				}
				var newEntries = ArReportConverterHelpers.GetUpdatedReferencesStrings(entries, () => "SOLDENIX.ActiveReports.Web", () => InstallationPack.JsViewerVersion.Split('-')[0] + ".0");
				File.WriteAllLines(licFile, newEntries);
				var viewerLicEntry = ArReportConverterHelpers.FormatLicxEntry(
					@"GrapeCity.ActiveReports.Viewer.Win.Viewer", "SOLDENIX.ActiveReports.Viewer.Win");
				if (!newEntries.Contains(viewerLicEntry) && _projectInfo!.Value.HaveWinFormsViewer)
				{
					_licxEditor?.AddLicxEntry(project, licFile, "SOLDENIX.ActiveReports.Viewer.Win", viewerLicEntry);
				}
				var pdfLicEntry = ArReportConverterHelpers.FormatLicxEntry(
					@"GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf");
				if (!newEntries.Contains(pdfLicEntry))
				{
					_licxEditor?.AddLicxEntry(project, licFile, "SOLDENIX.ActiveReports.Export.Pdf", pdfLicEntry);
				}
			}
		}
	}
}
