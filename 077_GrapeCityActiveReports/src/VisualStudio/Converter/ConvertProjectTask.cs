/*
 * Converts a whole Visual Studio project as a single conversion item. It decides whether a project
 * uses the report libraries, maps old assembly names to current ones, and updates project
 * properties, licenses.licx, web.config and the target framework. Modify does its work only when
 * the context has not yet recorded the project, and it subscribes CompleteConversion to the
 * context's ConversionCompleting event. That handler unsubscribes itself, removes backup items
 * from SDK-style or .NET Core projects and saves the project. Detection
 * (IsProjectShouldBeConvertedAsync) and renaming (MapAssembly) share the static tables built once
 * in the static constructor, and most DTE calls require the UI thread.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Shared.DI;
using GrapeCity.ActiveReports.Web.Design.Tools;
using Fennetix.ActiveReports.VisualStudio.Shared;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using VSLangProj;
using EnvironmentInfo = GrapeCity.ActiveReports.VisualStudio.Shared.EnvironmentInfo;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// Wraps one DTE project so the converter can treat it like a report item: it has no child
	/// files, cannot be skipped, and its main file is the project file itself.
	/// </summary>
	public class ConvertProjectTask : IConvertableProjectItem, IDisposable
	{
		private readonly Project _project;
		private readonly _DTE _dte;
		private readonly ProjectInfo _projectInfo;
		/// <summary>
		/// Case-insensitive table from an old assembly name to the name used after conversion;
		/// several old names collapse onto the same target.
		/// </summary>
		private static readonly IDictionary<string, string> _oldToNewRefsMap;
		/// <summary>
		/// Keyed by a version suffix such as ".v9"; each regex matches a prefixed name ending in
		/// that suffix, with an optional ".dll", ignoring case.
		/// </summary>
		private static readonly IDictionary<string, Regex> _oldReferencePatterns;
		/// <summary>
		/// Matches any non-blank dotted name under the same two-segment prefix this namespace
		/// starts with, optionally ending in ".dll"; this match is case-sensitive.
		/// </summary>
		private static readonly Regex _arReferencePattern;

		static ConvertProjectTask()
		{
			_oldToNewRefsMap = MakeOldToNewRefsMap();
			_oldReferencePatterns = new Dictionary<string, Regex>();
			_arReferencePattern = new Regex(@"^GrapeCity\.ActiveReports\.[\S]*(.dll)?$", RegexOptions.Compiled);
			// Only values 7 through 12 pass the inner check, so six suffix patterns are built; for
			// example, i = 9 adds the key ".v9".
			for (int i = 7; i <= 13; i++)
			{
				var iStr = i.ToString(CultureInfo.InvariantCulture);
				if (i <= 12)
				{
					_oldReferencePatterns.Add($".v{iStr}", new Regex(@"^GrapeCity\.ActiveReports\.[\S]*v" + iStr + @"(.dll)?$", RegexOptions.IgnoreCase | RegexOptions.Compiled));
				}
			}
		}

		/// <summary>
		/// projectInfo is not checked here, but callers must still supply it because Modify and
		/// UpdateLicenseFile read its viewer flags and framework version.
		/// </summary>
		public ConvertProjectTask( _DTE dte, Project project, ProjectInfo projectInfo)
		{
			if (dte == null) throw new ArgumentNullException(nameof(dte));
			if (project == null) throw new ArgumentNullException(nameof(project));
			_dte = dte;
			_project = project;
			_projectInfo = projectInfo;
		}

    /// <summary>
    /// Returns the full path of the project file; like MainFile, it must run on the UI thread
    /// because it reads a DTE property.
    /// </summary>
    public string GetDisplayName()
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(GetDisplayName));
			return _project.FileName;
		}

		public bool CanBeSkipped => false;

		public Project ContainingProject => _project;

		public string MainFile 
		{ 
			get 
			{ 
				ThreadHelper.ThrowIfNotOnUIThread(nameof(MainFile));
				return _project.FileName; 
			} 
		}

		/// <summary>
		/// Returns a new empty list on every call, because the project itself is the only file this
		/// item converts.
		/// </summary>
		public IList<string> ChildFiles => new List<string>();

		/// <summary>
		/// Subscribes before changing anything, so the project is saved when conversion completes.
		/// The project is registered as processed before the licence and framework steps run, so a
		/// failure in those steps is only shown as a message and the project still counts as done.
		/// Any other exception removes the subscription and is rethrown. Returns true on every path
		/// that does not throw.
		/// </summary>
		bool IConvertableProjectItem.Modify(IConvertationContext context)
		{
			if (!context.IsReportProcessed(_project))
			{
				context.ConversionCompleting += CompleteConversion;
				try
				{
					UpdateProjectSettings(_project);
					context.RegisterProcessedProject(_project, null);
					try
					{
            UpdateLicenseFile(_project);
						// The cast yields null if the context is some other IConvertationContext
						// implementation, and that null is passed through to the framework
						// helpers.
						UpdateTargetFramework(_project, context.EncodingToWrite, _projectInfo.RequiredFrameworkVersion, context as ConvertationContext);
					}
					catch (Exception e)
					{
						context.ShowMessage(string.Format(Resources.FailedToUpdateLicensesLicxFile, e.Message), string.Format(Resources.ARCONVERTER, AssemblyInfo1.MajorVersion));
					}
          // The web viewer licx edit sits outside the inner try, so its exceptions reach the outer
          // catch and abort the item.
          if (_projectInfo.HaveWebFormsViewer)
          {
            GrapeCity.ActiveReports.Web.Design.LicensesLicxEditor.EditLicx(_dte, _project);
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
		/// The sender must be an IConvertationContext; unsubscribing first makes the handler run
		/// only once. The project is saved first, and backup items are then removed for .NET Core
		/// or SDK-style projects. The same project is then looked up again in the solution by
		/// FullName and saved if it is still dirty, so the removals are written to disk.
		/// </summary>
		private void CompleteConversion(object sender, EventArgs args)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(CompleteConversion));
			((IConvertationContext)sender).ConversionCompleting -= CompleteConversion;
			if (!_project.Saved) _project.Save(string.Empty);

			bool saveNeeded = ProjectHelper.IsNetcoreApp(_project) || ProjectHelper.IsNewSdkStyle(_project);
			string projectname = _project.FullName;
			if (saveNeeded)
			{
				ExcludeBackupFolders(_project);
				
			}
			Project sameProj = null;
			// Only the solution's Projects collection is searched; if no entry has the same
			// FullName, the method returns without the second save.
			foreach (Project item in _dte.Solution.Projects)
			{
				if (projectname != item.FullName)
					continue;
				sameProj = item;
				break;
			}
			if (sameProj == null)
				return;
			if (!sameProj.Saved) sameProj.Save(string.Empty);
		}

		/// <summary>
		/// Checks only the project's direct items; any item whose name contains the backup marker
		/// is removed from the project.
		/// </summary>
		private void ExcludeBackupFolders(Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(ExcludeBackupFolders));
			foreach (ProjectItem item in project.ProjectItems)
			{
				if (item.Name.Contains("ARConverterBackup"))
				{
					item.Remove();
				}
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Switches to the main thread before touching DTE. Projects that are not VSProject return
		/// false. A reference counts if it has either prefix, is a key in the rename table, matches
		/// the general pattern or matches any versioned pattern. Only when no reference matches are
		/// the installed NuGet package names checked, and against just the two prefixes and the
		/// general pattern. For example, a reference named "ActiveReports6" matches through the
		/// table.
		/// </summary>
		public static async ValueTask<bool> IsProjectShouldBeConvertedAsync(Project project, INugetPackageQueryService nugetPackageQueryService)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
      if (!(project.Object is VSProject vsProject))
        return false;

      var referencesMap = _oldToNewRefsMap;
      // The brand is the first dot-separated segment of the package manager assembly's full name;
      // for a full name "X.Y, Version=..." it is "X".
      string brand = typeof(NugetPackageManager).Assembly.FullName.Split('.')[0];
      string databrand = brand;
      if (brand == "GrapeCity")
        databrand = "Fennetix";
			var isMatch = vsProject.References.Cast<Reference>().Any(reference =>
				reference.Name.StartsWith($"{databrand}.Data.", StringComparison.InvariantCultureIgnoreCase)
				|| reference.Name.StartsWith($"{brand}.ActiveReports.", StringComparison.InvariantCultureIgnoreCase)
				|| referencesMap.ContainsKey(reference.Name)
				|| _arReferencePattern.IsMatch(reference.Name)
				|| _oldReferencePatterns.Any(pattern => pattern.Value.IsMatch(reference.Name))
			);
			if (!isMatch)
			{
				var packageNames = await nugetPackageQueryService.GetInstalledPackageNamesAsync(project);
				isMatch = packageNames
					.Where(name => name.StartsWith($"{databrand}.Data.", StringComparison.InvariantCultureIgnoreCase)
				|| name.StartsWith($"{brand}.ActiveReports.", StringComparison.InvariantCultureIgnoreCase)
				|| _arReferencePattern.IsMatch(name)
				)
					.Any();
			}
			return isMatch;
		}

		/// <summary>
		/// System and Microsoft names are returned unchanged. Otherwise the first matching version
		/// suffix is removed; Replace removes every occurrence of that key, not just the trailing
		/// one. The result is looked up in the rename table, and failing that, the two known
		/// prefixes are swapped for the executing assembly's first name segment. Names that match
		/// none of these are returned as they are.
		/// </summary>
		internal static string MapAssembly(string name)
		{
			if (name.StartsWith(@"System.", StringComparison.InvariantCultureIgnoreCase)
			  || name.StartsWith(@"Microsoft.", StringComparison.InvariantCultureIgnoreCase))
				return name;

			foreach (var pattern in _oldReferencePatterns)
			{
				if (pattern.Value.IsMatch(name))
				{
					name = name.Replace(pattern.Key, string.Empty);
					break;
				}
			}

			if (_oldToNewRefsMap.TryGetValue(name, out var result))
				return result;

			string brand = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
			if (name.StartsWith("Fennetix.Data", StringComparison.InvariantCultureIgnoreCase))
				return name.Replace("Fennetix", brand);
			if (name.StartsWith("GrapeCity.ActiveReports", StringComparison.InvariantCultureIgnoreCase))
				return name.Replace("GrapeCity", brand);

			return name;
		}

		/// <summary>
		/// Keys are compared ignoring case. The target of the Document entry is a full assembly
		/// identity string rather than a bare name.
		/// </summary>
		private static IDictionary<string, string> MakeOldToNewRefsMap()
		{
			return new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
			{
				{ "ActiveReports.Interop", "SOLDENIX.ActiveReports.Interop" },
				{ "ActiveReports.Interop64", "SOLDENIX.ActiveReports.Interop" },
				{ "ActiveReports.Chart", "SOLDENIX.ActiveReports.Chart" },
				{ "ActiveReports.Document", "SOLDENIX.ActiveReports, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff" },
				{ "ActiveReports", "SOLDENIX.ActiveReports" },
				{ "ActiveReports3", "SOLDENIX.ActiveReports" },
				{ "ActiveReports6", "SOLDENIX.ActiveReports" },
				{ "ActiveReports.Viewer", "SOLDENIX.ActiveReports.Viewer.Win" },
				{ "ActiveReports.Viewer3", "SOLDENIX.ActiveReports.Viewer.Win" },
				{ "ActiveReports.Viewer6", "SOLDENIX.ActiveReports.Viewer.Win" },
				{ "ActiveReports.Design", "SOLDENIX.ActiveReports.Design.Win" },
				{ "ActiveReports.Design2", "SOLDENIX.ActiveReports.Design.Win" },
				{ "ActiveReports.Design3", "SOLDENIX.ActiveReports.Design.Win" },
				{ "ActiveReports.Design6", "SOLDENIX.ActiveReports.Design.Win" },
				{ "ActiveReports.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf" },
				{ "ActiveReports.HtmlExport", "SOLDENIX.ActiveReports.Export.Html" },
				{ "ActiveReports.RtfExport", "SOLDENIX.ActiveReports.Export.Word" },
				{ "ActiveReports.TextExport", "SOLDENIX.ActiveReports.Export.Xml" },
				{ "ActiveReports.TiffExport", "SOLDENIX.ActiveReports.Export.Image" },
				{ "ActiveReports.XlsExport", "SOLDENIX.ActiveReports.Export.Excel" },
				{ "ActiveReports.Web", "SOLDENIX.ActiveReports.Web" },
				{ "CalroRenamics.Reports", "SOLDENIX.ActiveReports" },
				{ "CalroRenamics.Reports.Calendar", "SOLDENIX.ActiveReports.Design.Win" },
				{ "CalroRenamics.Reports.Dashboard", "SOLDENIX.ActiveReports.Design.Win" },
				{ "CalroRenamics.Reports.Design", "SOLDENIX.ActiveReports.Design.Win" },
				{ "CalroRenamics.Reports.OracleClient", "SOLDENIX.ActiveReports" },
				{ "CalroRenamics.Reports.Diagnostics", "SOLDENIX.ActiveReports" },
				{ "CalroRenamics.Reports.Extensibility", "SOLDENIX.ActiveReports" },
				{ "CalroRenamics.Reports.Rendering.Excel", "SOLDENIX.ActiveReports.Export.Excel" },
				{ "CalroRenamics.Reports.Rendering.Graphics", "SOLDENIX.ActiveReports.Export.Image" },
				{ "CalroRenamics.Reports.Rendering.Graphics.Unsafe", "SOLDENIX.ActiveReports.Export.Image" },
				{ "CalroRenamics.Reports.Rendering.Html", "SOLDENIX.ActiveReports.Export.Html" },
				{ "CalroRenamics.Reports.Rendering.Pdf", "SOLDENIX.ActiveReports.Export.Pdf" },
				{ "CalroRenamics.Reports.Rendering.Word", "SOLDENIX.ActiveReports.Export.Word" },
				{ "CalroRenamics.Reports.Rendering.Xml", "SOLDENIX.ActiveReports.Export.Xml" },
				{ "CalroRenamics.Reports.Web", "SOLDENIX.ActiveReports.Web" },
				{ "CalroRenamics.Reports.Windows.Forms", "SOLDENIX.ActiveReports.Viewer.Win" },
				{ "GrapeCity.ActiveReports.Interop64", "SOLDENIX.ActiveReports.Interop" },
				{ "GrapeCity.ActiveReports.Calendar", "SOLDENIX.ActiveReports.Design.Win" },
				{ "GrapeCity.ActiveReports.Dashboard", "SOLDENIX.ActiveReports.Design.Win" },
				{ "GrapeCity.ActiveReports.ArsClient", "SOLDENIX.ActiveReports.Viewer.Win" },
				{ "GrapeCity.ActiveReports.OracleClient", "SOLDENIX.ActiveReports" },
				{ "GrapeCity.ActiveReports.Extensibility", "SOLDENIX.ActiveReports" },
				{ "GrapeCity.ActiveReports.Diagnostics", "SOLDENIX.ActiveReports" },
				{ "GrapeCity.ActiveReports.Export.Xaml", "SOLDENIX.ActiveReports" },
				{ "GrapeCity.ActiveReports.Export.Svg", "SOLDENIX.ActiveReports" },
				{ "GrapeCity.ActiveReports.Export.Document", "SOLDENIX.ActiveReports" },
				{ "GrapeCity.ActiveReports.Export.Image.Unsafe", "SOLDENIX.ActiveReports.Export.Image" },
				{ "GrapeCity.ActiveReports.Document", "SOLDENIX.ActiveReports" },
				{ "GrapeCity.ActiveReports.Core.Svg", "SOLDENIX.ActiveReports" },
				{ "GrapeCity.DataVisualization.Chart", "SOLDENIX.ActiveReports" },
				{ "Fennetix.Data.VBFunctionLib", "SOLDENIX.ActiveReports" },
				{ "Fennetix.Data.ExpressionInfo", "SOLDENIX.ActiveReports" },
				{ "Fennetix.Data.DataEngine", "SOLDENIX.ActiveReports" },
				{ "VELROVEX.Data.VBFunctionLib", "SOLDENIX.ActiveReports" },
				{ "VELROVEX.Data.ExpressionInfo", "SOLDENIX.ActiveReports" },
				{ "VELROVEX.Data.DataEngine", "SOLDENIX.ActiveReports" },
				{ "SOLDENIX.Data.VBFunctionLib", "SOLDENIX.ActiveReports" },
				{ "SOLDENIX.Data.ExpressionInfo", "SOLDENIX.ActiveReports" },
				{ "SOLDENIX.Data.DataEngine", "SOLDENIX.ActiveReports" }
			};
		}

		/// <summary>
		/// Runs once for each project reached by the recursive helper. Web application and web site
		/// projects get or create web.config and stop if none is available. They then update
		/// web.config, set the TargetFrameworkVersion property if needed, ignoring any failure, and
		/// write web.config again before returning. Other projects only call SetTargetFramework
		/// when NeedUpdateTargetFramework says so. For a required version of 4.6.2, the property
		/// value is "v4.6.2".
		/// </summary>
		internal static void UpdateTargetFramework(Project project, Encoding encodingToWrite, Version requiredFrameworkVersion, ConvertationContext context)
		{
			UpdateProjectSettings(project, foundProject =>
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateTargetFramework));
				bool isWebApplicationProject = WebProjectHelper.IsWebApplicationProject(foundProject);
				bool shouldUpdateTFM = ProjectHelper.NeedUpdateTargetFramework(foundProject);
				if (isWebApplicationProject || WebProjectHelper.IsWebSiteProject(foundProject))
				{
          ProjectItem webConfigFile = ProjectHelper.GetOrAddNewWebConfig(foundProject);
          if (webConfigFile == null) { return; }
          string path = webConfigFile.FileNames[0];
					ConvertProjectTask.SetWebConfigFramework(path, encodingToWrite, requiredFrameworkVersion.ToString());
					if (shouldUpdateTFM)
					{
						try
						{
              ProjectHelper.UpdateTargetFramework(foundProject, "TargetFrameworkVersion", $"v{requiredFrameworkVersion}", context);
						}
						catch { }
					}
						ConvertProjectTask.SetWebConfigFramework(path, encodingToWrite, requiredFrameworkVersion.ToString());
						return;
				}
				if (shouldUpdateTFM)
				{
          ProjectHelper.SetTargetFramework(foundProject, requiredFrameworkVersion, context);
				}
			});
		}

		/// <summary>
		/// Loads web.config through the converter's stream reader. The read stream is closed by its
		/// using block before the XmlWriter reopens the same path to overwrite it.
		/// </summary>
		private static void SetWebConfigFramework(string webConfigPath, Encoding encodingToWrite, string version)
		{
			var xdoc = new XmlDocument();
			using (var fileStream = new FileStream(webConfigPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var streamReader = ARReportConverter.CreateStreamReader(fileStream)) {
				xdoc.Load(streamReader);
      }

			XmlNamespaceManager ns = null;
			bool isNSExist = false;
			var webconfNS = xdoc.DocumentElement.NamespaceURI;
			// When the root element has a default namespace, unprefixed XPath names would not
			// match, so a "bs" prefix is bound to that namespace.
			if (!string.IsNullOrEmpty(webconfNS))
			{
				isNSExist = true;
				ns = new XmlNamespaceManager(xdoc.NameTable);
				ns.AddNamespace("bs", webconfNS);
			}
			XmlNode systemCompilationNode = isNSExist
				? xdoc.SelectSingleNode("//bs:system.web/bs:compilation", ns)
				: xdoc.SelectSingleNode("//system.web/compilation", ns);
			if (systemCompilationNode != null && systemCompilationNode.Attributes != null)
			{
				XmlAttribute targetFrameVersion = systemCompilationNode.Attributes["targetFramework"];
				if (targetFrameVersion == null)
				{
					targetFrameVersion = xdoc.CreateAttribute("targetFramework");
					systemCompilationNode.Attributes.Append(targetFrameVersion);
				}
				if (targetFrameVersion != null)
				{
					// The attribute is replaced when it is empty, lower than the required version,
					// or has a major version of 5 or more. For a required version of 4.8, "4.5"
					// becomes "4.8", "4.8.1" is kept and "5.0" is overwritten. A value that
					// Version cannot parse, such as "4" or "net48", makes the constructor throw.
					if (string.IsNullOrEmpty(targetFrameVersion.Value)
						|| new Version(targetFrameVersion.Value) < new Version(version)
						|| new Version(targetFrameVersion.Value).Major >= 5)
					{
						targetFrameVersion.Value = version;
					}
				}
			}

			// httpRuntime follows the same rule as compilation: the attribute is created if
			// missing and replaced under the same three conditions.
			XmlNode systemRuntimeNode = isNSExist
				? xdoc.SelectSingleNode("//bs:system.web/bs:httpRuntime", ns)
				: xdoc.SelectSingleNode("//system.web/httpRuntime", ns);
			if (systemRuntimeNode != null && systemRuntimeNode.Attributes != null)
			{
				XmlAttribute targetFrameVersion = systemRuntimeNode.Attributes["targetFramework"];
				if (targetFrameVersion == null)
				{
					targetFrameVersion = xdoc.CreateAttribute("targetFramework");
					systemRuntimeNode.Attributes.Append(targetFrameVersion);
				}
				if (targetFrameVersion != null)
				{
					if (string.IsNullOrEmpty(targetFrameVersion.Value)
						|| new Version(targetFrameVersion.Value) < new Version(version)
						|| new Version(targetFrameVersion.Value).Major >= 5)
					{
						targetFrameVersion.Value = version;
					}
				}
			}

			XmlNode systemWebPagesNode = isNSExist
				? xdoc.SelectSingleNode("//bs:system.web/bs:pages", ns)
				: xdoc.SelectSingleNode("//system.web/pages", ns);
			// controlRenderingCompatibilityVersion is removed from pages whenever it is present;
			// no value is written in its place.
			if (systemWebPagesNode != null && systemWebPagesNode.Attributes != null)
			{
				var controlRenderingCompatibilityVersion =
					systemWebPagesNode.Attributes["controlRenderingCompatibilityVersion"];

				if (controlRenderingCompatibilityVersion != null)
				{
					systemWebPagesNode.Attributes.Remove(controlRenderingCompatibilityVersion);
				}
			}

			// The file is written indented in the caller's encoding, and newlines inside values
			// are written as character entities.
			using (var xtw = XmlWriter.Create(webConfigPath, new XmlWriterSettings()
			{
				Indent = true,
				NewLineHandling = NewLineHandling.Entitize,
				Encoding = encodingToWrite
			}))
			{
				xdoc.Save(xtw);
			}
		}

		/// <summary>
		/// Web site projects are skipped. For the others, the old sample namespace text is replaced
		/// in RootNamespace and StartupObject. An ArgumentException from either lookup ends the
		/// update for that project silently, so StartupObject is not reached if the RootNamespace
		/// step throws.
		/// </summary>
		private static void UpdateProjectSettings(Project project)
		{
			if (WebProjectHelper.IsWebSiteProject(project)) return;
			UpdateProjectSettings(project, foundProject =>
			{
				ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateProjectSettings));
				try
				{
					var rootNamespaceProperty = foundProject.Properties.Item("RootNamespace");
					if (rootNamespaceProperty != null)
					{
						string value = (string)rootNamespaceProperty.Value;
						if (value.Contains("CalroRenamics.ActiveReports.Samples"))
							foundProject.Properties.Item("RootNamespace").Value =
								value.Replace("CalroRenamics.ActiveReports.Samples",
									"GrapeCity.ActiveReports.Samples");
					}
					var startupObjectProperty = foundProject.Properties.Item("StartupObject");
					if (startupObjectProperty != null)
					{
						string value = (string)startupObjectProperty.Value;
						if (value.Contains("CalroRenamics.ActiveReports.Samples"))
							foundProject.Properties.Item("StartupObject").Value =
								value.Replace("CalroRenamics.ActiveReports.Samples",
									"GrapeCity.ActiveReports.Samples");
					}
				}
				catch (ArgumentException) { }
			});
		}

		/// <summary>
		/// Projects whose Kind equals either listed GUID are treated as containers: each item with
		/// a SubProject is passed through recursively. The action runs only on projects of any
		/// other kind.
		/// </summary>
		private static void UpdateProjectSettings(Project project, Action<Project> updateAction)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateProjectSettings));
			if (project.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}" ||
					project.Kind == "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}")
			{
				foreach (ProjectItem item in project.ProjectItems)
				{
					if (item.SubProject != null)
						ConvertProjectTask.UpdateProjectSettings(item.SubProject, updateAction);
				}
			}
			else
				updateAction(project);
		}

		/// <summary>
		/// If licenses.licx exists, its lines are rewritten through GetUpdatedReferencesStrings,
		/// and an IOException while reading is treated as an empty file. The viewer entry is added
		/// only for projects with a WinForms viewer, and the PDF export entry whenever it is
		/// missing. Both checks compare against the rewritten lines, so an entry that the renaming
		/// already produced is not added a second time.
		/// </summary>
		private void UpdateLicenseFile(Project project)
		{
			var licxFile = project.FindFile("licenses.licx");
			if (licxFile != null)
			{
				string[] licxVer;
				try
				{ licxVer = File.ReadAllLines(licxFile); }
				catch (IOException) { licxVer = new string[0]; }
				var updated = ARReportConverter.GetUpdatedReferencesStrings(licxVer);
				File.WriteAllLines(licxFile, updated);

				var entry = ARReportConverter.FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Win.Viewer", "SOLDENIX.ActiveReports.Viewer.Win");
				if (!updated.Contains(entry) && _projectInfo.HaveWinFormsViewer)
					GrapeCity.ActiveReports.Web.Design.LicensesLicxEditor.AddLicxEntry(project, licxFile, "SOLDENIX.ActiveReports.Viewer.Win", entry);

				var peDef = ARReportConverter.FormatLicxEntry("GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf");
				if (!updated.Contains(peDef))
					GrapeCity.ActiveReports.Web.Design.LicensesLicxEditor.AddLicxEntry(project, licxFile, "SOLDENIX.ActiveReports.Export.Pdf", peDef);
			}
		}
	}
}
