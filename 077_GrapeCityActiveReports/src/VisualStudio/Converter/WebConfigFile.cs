/*
 * Updates a project's web.config during conversion by editing it as XML and then passing the
 * project to the config and Global.asax editors. Modify first decides whether the project uses any
 * of the known web assemblies. For projects that expose a VSProject it checks the project
 * references, and for web sites it searches the raw web.config text. Only then does it call
 * ModifyWebConfig, which loads the file and runs private passes that each return whether they
 * changed the document. The results are OR-ed, so the file is rewritten only when at least one
 * pass changed something. Static sets filled once in the static constructor hold the handler
 * paths, section names and assembly names that the passes match against.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Windows.Forms.Design;
	using System.Xml;

	using EnvDTE;
	using EnvDTE80;

	using GrapeCity.ActiveReports.Web.Design;
	using GrapeCity.ActiveReports.VisualStudio.Tools;

	using VSLangProj;
	using VSLangProj2;
	using VsWebSite;

	using GlobalAsaxEditor = GrapeCity.ActiveReports.Web.Design.GlobalAsaxEditor;
	using ThreadHelper = Microsoft.VisualStudio.Shell.ThreadHelper;
	using VSProject = VSLangProj.VSProject;

	internal class WebConfigFile : WebFile
	{
		/// <summary>
		/// Lower-case handler path patterns whose registrations are removed from both handler
		/// sections; ModifyWebHandlers compares them against the path attribute after lower-casing
		/// it.
		/// </summary>
		private static readonly HashSet<string> _oldHandlers = new HashSet<string>();
		/// <summary>
		/// Section names that, when declared in configSections with the settings section type, have
		/// both their declaration and their section element removed.
		/// </summary>
		private static readonly HashSet<string> _oldSections = new HashSet<string>();
		private const string ActiveReportsSettingsSectionClass = "GrapeCity.ActiveReports.Web.ActiveReportsSettingsSection";
		/// <summary>
		/// A handler of this type registered for "*.ashx" is removed; the match is a substring test
		/// on the type attribute, so assembly-qualified type strings also match.
		/// </summary>
		private const string StrykerHandler = "CalroRenamics.Reports.Web.CoreHandler";

		/// <summary>
		/// Reference names that mark a project as using the web viewer. Modify compares reference
		/// names against this set exactly, while HasReferencesInWebConfig matches these names as
		/// substrings of the file text.
		/// </summary>
		private static HashSet<string> webAssmeblyNames =
			new HashSet<string>
			{
				"GrapeCity.ActiveReports.Web",
				"CalroRenamics.Reports.Web",
				"ActiveReports.Web"
			};

		/// <summary>
		/// Fills the version-specific entries for i from 7 to 13. For i = 13, for example, it adds
		/// "*.ar13" and "*.ar13web" to the handlers, "ActiveReports13" to the sections, and the
		/// first web assembly name with a ".v13" suffix to the assembly names.
		/// </summary>
		static WebConfigFile()
		{
			for (int i = 7; i <= 13; i++)
			{
				var version = i.ToString(CultureInfo.InvariantCulture);

				_oldHandlers.Add("*.ar" + version);
				_oldHandlers.Add("*.ar" + version + "web");

				_oldSections.Add("ActiveReports" + version);

				webAssmeblyNames.Add("GrapeCity.ActiveReports.Web.v" + i);
			}
		}

		private readonly EnvDTE._DTE _dte;

		public WebConfigFile(EnvDTE._DTE dte, ProcessingMode processingMode, ProjectItem item, IUIService uiService, Encoding encodingToWrite) : 
			base(processingMode, item, uiService, encodingToWrite)
		{
			_dte = dte;
		}

		/// <summary>
		/// Never reached for web.config: this class overrides Modify and does not call the base
		/// Modify, which is the only shown caller of ProcessContent.
		/// </summary>
		protected override string ProcessContent(string content, string assemblyAlias)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Always returns true, so the caller treats web.config as handled even when no change was
		/// needed.
		/// </summary>
		public override bool Modify(IConvertationContext context)
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			// A web application project exposes VSProject through Object and has its references
			// checked by name. A web site project exposes no VSProject and falls through to the
			// text search of its web.config.
			var prj = ContainingProject.Object as VSProject;
			var hasReferencesInConfig = false;

			if (prj != null)
			{
				foreach (Reference reference in prj?.References)
				{
					if (reference != null && webAssmeblyNames.Contains(reference.Name))
					{
						hasReferencesInConfig = true;
					}
				}
			}
			else if (WebProjectHelper.IsWebSiteProject(ContainingProject))
			{
				hasReferencesInConfig = HasReferencesInWebConfig(ContainingProject);
			}

			// The project-kind check is repeated because a project with a VSProject object may be
			// neither a web site nor a web application, and then its config is left alone.
			if (hasReferencesInConfig)
			{
				if (WebProjectHelper.IsWebSiteProject(ContainingProject) ||
					(WebProjectHelper.IsWebApplicationProject(ContainingProject)))
				{
				    ModifyWebConfig(_dte, ContainingProject, context.EncodingToWrite, true);
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true when the raw text of web.config contains any of the known assembly names.
		/// The test is a plain case-sensitive substring search, so text containing
		/// "GrapeCity.ActiveReports.Web.v13" matches both that entry and "ActiveReports.Web".
		/// Returns false when the project has no web.config item.
		/// </summary>
		public static bool HasReferencesInWebConfig(Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			var projectItem = DTEHelper.GetProjectItem(project.ProjectItems, "web.config");
			string fileName = string.Empty;
			if (projectItem != null)
			{
				// An open editor is closed first, prompting the user to save, so that the file
				// read from disk reflects the latest edits.
				if (projectItem.IsOpen[EnvDTE.Constants.vsViewKindAny])
					projectItem.Document?.Close(vsSaveChanges.vsSaveChangesPrompt);
				fileName = projectItem.FileNames[0];
			}

			if (!string.IsNullOrEmpty(fileName))
			{
				var text = File.ReadAllText(fileName);

				foreach (var reference in webAssmeblyNames)
				{
					if (text.Contains(reference))
				    {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Loads web.config, applies the XML passes, writes the result only if a pass changed it,
		/// and then always runs the config editor and the Global.asax editor. Throws
		/// ApplicationException when no web.config file name can be obtained, even after an attempt
		/// to add one.
		/// </summary>
		private static void ModifyWebConfig(EnvDTE._DTE dte, Project project, Encoding encodingToWrite, bool removeGcAssemblies)
		{
			// Unlike the other entry points, this creates web.config when the project has none, so
			// the later steps always have a file to edit.
			var projectItem = ProjectHelper.GetOrAddNewWebConfig(project);
			ThreadHelper.ThrowIfNotOnUIThread();
			var fileName = string.Empty;
			if (projectItem != null)
			{
				if (projectItem.IsOpen[EnvDTE.Constants.vsViewKindAny])
					projectItem.Document?.Close(vsSaveChanges.vsSaveChangesPrompt);
				fileName = projectItem.FileNames[0];
			}

			if (string.IsNullOrEmpty(fileName))
			{
				throw new ApplicationException("Couldn't find or create the web.config file.");
			}

			var webConfigDocument = new XmlDocument();
			
			using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var sr = ARReportConverter.CreateStreamReader(stream))
			{
				webConfigDocument.Load(sr);
			}

			// Assembly entries are stripped only for non-web-site projects. Web sites keep their
			// compilation assemblies and instead get the netstandard entry added below.
			var modified = WebProjectHelper.IsWebSiteProject(project)
				? false
				: RemoveWebConfigAssemblyReferences(webConfigDocument, removeGcAssemblies);

			// The compound OR always evaluates the right-hand call, so every pass runs even after
			// an earlier one has already reported a change.
			modified |= ModifyWebConfigHandlers(webConfigDocument);
			modified |= RemoveWebConfigCustomSections(webConfigDocument);

			if (WebProjectHelper.IsWebSiteProject(project))
			{
				modified |= AddRequiredCompilationAssemblies(webConfigDocument);
			}

			// Saving happens before WebConfigEditor and GlobalAsaxEditor run, and those two run
			// even when the XML passes changed nothing.
			if (modified)
			{
				var webConfigText = fileName;

				// Entitize writes line breaks inside attribute values and text as character
				// references, so they are kept when the file is read back.
				var settings = new XmlWriterSettings() { NewLineHandling = NewLineHandling.Entitize, Encoding = encodingToWrite };
                using (var xw = XmlHelper.CreateXmlWriter(webConfigText, settings))
				{
					webConfigDocument.Save(xw);
				}
			}

			WebConfigEditor.EditConfig(dte, project, GetAssembliesVersion());
			GlobalAsaxEditor.AddBackendInitialization(dte, project, new FileSystem());

			// The project is saved only when DTE reports unsaved changes.
			if (!project.Saved)
				project.Save();
		}

		/// <summary>
		/// Removes only the compilation assembly entries, for callers that need just that step.
		/// Unlike ModifyWebConfig, it returns quietly when the project has no web.config and does
		/// not create one. It saves the project only when something was removed.
		/// </summary>
		internal static void RemoveWebConfigAssemblyReferences(Project project, Encoding encodingToWrite)
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			var projectItem = DTEHelper.GetProjectItem(project.ProjectItems, "web.config");
			string fileName = string.Empty;
			if (projectItem != null)
			{
				if (projectItem.IsOpen[EnvDTE.Constants.vsViewKindAny])
					projectItem.Document?.Close(vsSaveChanges.vsSaveChangesPrompt);
				fileName = projectItem.FileNames[0];
			}

			if (string.IsNullOrEmpty(fileName))
			{
				return;
			}

			var webConfigDocument = new XmlDocument();
			using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var sr = ARReportConverter.CreateStreamReader(stream))
			{
				webConfigDocument.Load(sr);
			}

			var modified = RemoveWebConfigAssemblyReferences(webConfigDocument, true);
			if (modified)
			{
				var webConfigText = fileName;

				// This writer indents its output, while ModifyWebConfig builds its writer through
				// XmlHelper without setting Indent.
				var settings = new XmlWriterSettings() { Indent = true, NewLineHandling = NewLineHandling.Entitize, Encoding = encodingToWrite };
				using (var xw = XmlWriter.Create(webConfigText, settings))
				{
					webConfigDocument.Save(xw);
				}

				if (!project.Saved)
					project.Save();
			}
		}

		/// <summary>
		/// For web sites, appends an add element for the netstandard assembly to
		/// system.web/compilation/assemblies, unless an entry whose name before the first comma is
		/// "netstandard" is already there. Returns false, and adds nothing, when the assemblies
		/// element is missing.
		/// </summary>
		private static bool AddRequiredCompilationAssemblies(XmlDocument doc)
		{
			if (doc == null)
			{
				throw new ArgumentNullException(nameof(doc));
			}

			XmlNamespaceManager namespaceManager = null;

			var useXmlNamespaceManager = false;
			// When the root element has a default namespace, unprefixed XPath names match only
			// elements with no namespace. The document namespace is therefore bound to the prefix
			// "bs" and the prefixed query is used instead.
			var docNamespaceURI = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(docNamespaceURI))
			{
				useXmlNamespaceManager = true;

				namespaceManager = new XmlNamespaceManager(doc.NameTable);
				namespaceManager.AddNamespace("bs", docNamespaceURI);
			}
			var assembliesNode = useXmlNamespaceManager
				? doc.SelectSingleNode("//bs:system.web/bs:compilation/bs:assemblies", namespaceManager)
				: doc.SelectSingleNode("//system.web/compilation/assemblies", namespaceManager);

			var newNode = doc.CreateElement("add");
			var assemblyAttribute = doc.CreateAttribute("assembly");
			assemblyAttribute.Value = "netstandard, Version=2.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51";
			newNode.Attributes.SetNamedItem(assemblyAttribute);

			if (assembliesNode != null)
			{
				// Despite its name, this flag stays true only while no netstandard entry has been
				// found; the scan clears it on a match.
				var standardAssemblyExist = true;
				foreach (XmlNode child in assembliesNode.ChildNodes)
				{
					if (child.Attributes != null)
					{
						XmlAttribute assemblyAttr = child.Attributes["assembly"];
						if (assemblyAttr != null && assemblyAttr.Value != null)
						{
							// The assembly attribute holds a full display name. For "netstandard,
							// Version=..., Culture=neutral" the split keeps just "netstandard" for
							// the comparison.
							string assemblyName = assemblyAttr.Value.Split(new char[] { ',' })[0];
							if (assemblyName == "netstandard")
							{
								standardAssemblyExist = false;
							}
						}
					}
				}
				if (standardAssemblyExist)
				{
					assembliesNode.AppendChild(newNode);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Removes compilation assembly entries whose simple name is mapped to a different name by
		/// ConvertProjectTask.MapAssembly, together with entries selected by their name prefix.
		/// Returns true when at least one entry was removed, and false when the assemblies element
		/// is absent.
		/// </summary>
		private static bool RemoveWebConfigAssemblyReferences(XmlDocument doc, bool removeGcAssemblies)
		{
			if (doc == null)
			{
				throw new ArgumentNullException(nameof(doc));
			}

			XmlNamespaceManager namespaceManager = null;

			var useXmlNamespaceManager = false;
			var docNamespaceURI = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(docNamespaceURI))
			{
				useXmlNamespaceManager = true;

				namespaceManager = new XmlNamespaceManager(doc.NameTable);
				namespaceManager.AddNamespace("bs", docNamespaceURI);
			}

			// Matching nodes are collected first and removed after the scan, because removing
			// children while enumerating ChildNodes would disturb the enumeration.
			var toRemove = new List<XmlNode>();

			var assembliesNode = useXmlNamespaceManager
				? doc.SelectSingleNode("//bs:system.web/bs:compilation/bs:assemblies", namespaceManager)
				: doc.SelectSingleNode("//system.web/compilation/assemblies", namespaceManager);
			if (assembliesNode != null)
			{
				foreach (XmlNode child in assembliesNode.ChildNodes)
				{
					if (child.Attributes != null)
					{
						XmlAttribute assemblyAttr = child.Attributes["assembly"];
						if (assemblyAttr != null && assemblyAttr.Value != null)
						{
							string assemblyName = assemblyAttr.Value.Split(new char[] { ',' })[0];
							// If the name maps to itself, the assembly has no replacement and is
							// kept unless the prefix test below selects it.
							if (ConvertProjectTask.MapAssembly(assemblyName) != assemblyName)
							{
								toRemove.Add(child);
							}
							else
							{
								if (removeGcAssemblies &&
									assemblyName.StartsWith("Gcef", StringComparison.InvariantCultureIgnoreCase) ||
									assemblyName.StartsWith("GrapeCity", StringComparison.InvariantCultureIgnoreCase))
								{
									toRemove.Add(child);
								}
							}
						}
					}
				}

				foreach (var node in toRemove)
				{
					assembliesNode.RemoveChild(node);
				}
			}

			return toRemove.Count > 0;
		}

		/// <summary>
		/// Applies ModifyWebHandlers to the classic system.web/httpHandlers section and to the
		/// system.webServer/handlers section. Either section may be missing, and the result is true
		/// if either one changed.
		/// </summary>
		private static bool ModifyWebConfigHandlers(XmlDocument doc)
		{
			if (doc == null)
			{
				throw new ArgumentNullException(nameof(doc));
			}

			XmlNamespaceManager namespaceManager = null;

			var useXmlNamespaceManager = false;
			var docNamespaceURI = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(docNamespaceURI))
			{
				useXmlNamespaceManager = true;

				namespaceManager = new XmlNamespaceManager(doc.NameTable);
				namespaceManager.AddNamespace("bs", docNamespaceURI);
			}

			var webHandlersNode = useXmlNamespaceManager
				? doc.SelectSingleNode("//bs:system.web/bs:httpHandlers", namespaceManager)
				: doc.SelectSingleNode("//system.web/httpHandlers", namespaceManager);

			bool res = false;
			if (webHandlersNode != null)
			{
				res = ModifyWebHandlers(webHandlersNode);
			}

			var webExtensionServerNode = useXmlNamespaceManager
				? doc.SelectSingleNode("//bs:system.webServer/bs:handlers", namespaceManager)
				: doc.SelectSingleNode("//system.webServer/handlers", namespaceManager);
			if (webExtensionServerNode != null)
			{
				res |= ModifyWebHandlers(webExtensionServerNode);
			}

			return res;
		}

		/// <summary>
		/// Removes report-file handler registrations from one handlers element. An entry is removed
		/// when its lower-cased path is one of the listed report extensions or an old versioned
		/// pattern and it has a type attribute, or when its path is "*.ashx" and its type contains
		/// the old core handler. Child nodes with no path attribute, such as clear or remove
		/// elements, are left untouched.
		/// </summary>
		private static bool ModifyWebHandlers(XmlNode handlersNode)
		{
			var modified = false;
			var toRemove = new List<XmlNode>();
			foreach (XmlNode child in handlersNode.ChildNodes)
			{
				if (child.Attributes != null)
				{
					var pathAttr = child.Attributes["path"];
					var typeAttr = child.Attributes["type"];
					if (pathAttr != null && pathAttr.Value != null)
					{
						// Lower-casing makes the comparison case-insensitive. For example, a path
						// of "*.AR13WEB" becomes "*.ar13web" and is found in _oldHandlers.
						var pathValue = pathAttr.Value.ToLowerInvariant();
						if (pathValue == "*.rpx" || pathValue == "*.activereport" || pathValue == "*.arcacheitem" ||
							pathValue == "*.rdf.rdfitem" || pathValue == "*.rdl" || pathValue == "*.rdlx" || pathValue == "*.rdl,*.rdlx" ||
							_oldHandlers.Contains(pathValue))
						{
							if (typeAttr != null)
							{
								toRemove.Add(child);
							}
						}
						else if (pathValue == "*.ashx")
						{
							var typeAttribute = child.Attributes["type"];
							if (typeAttribute != null && typeAttribute.Value != null)
							{
								if (typeAttribute.Value.Contains(StrykerHandler))
								{
									toRemove.Add(child);
								}
							}
						}
					}
				}
			}

			// The assignment records whether anything matched, and the nodes are then removed
			// outside the enumeration.
			if ((modified = toRemove.Count > 0) == true)
			{
				foreach (var node in toRemove)
				{
					handlersNode.RemoveChild(node);
				}
			}
			return modified;
		}

		/// <summary>
		/// Removes an old versioned settings section: its declaration in configSections and the
		/// matching element under configuration. A declaration qualifies only when its type equals
		/// the settings section class exactly and its name is in _oldSections. Returns false when
		/// the root, configuration or configSections is missing.
		/// </summary>
		private static bool RemoveWebConfigCustomSections(XmlDocument doc)
		{
			if (doc == null)
			{
				throw new ArgumentNullException(nameof(doc));
			}

			XmlNamespaceManager namespaceManager = null;

			var useXmlNamespaceManager = false;
			if (doc.DocumentElement == null)
				return false;

			var docNamespaceURI = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(docNamespaceURI))
			{
				useXmlNamespaceManager = true;

				namespaceManager = new XmlNamespaceManager(doc.NameTable);
				namespaceManager.AddNamespace("bs", docNamespaceURI);
			}

			var configurationNode = useXmlNamespaceManager
				? doc.SelectSingleNode("//bs:configuration", namespaceManager)
				: doc.SelectSingleNode("//configuration", namespaceManager);
			if (configurationNode == null)
			{
				return false;
			}

			var confSectionsNode = useXmlNamespaceManager
				? doc.SelectSingleNode("//bs:configuration/bs:configSections", namespaceManager)
				: doc.SelectSingleNode("//configuration/configSections", namespaceManager);
			if (confSectionsNode == null)
			{
				return false;
			}

			var modified = false;
			foreach (XmlNode child in confSectionsNode.ChildNodes)
			{
				if (child.Attributes == null)
				{
					continue;
				}

				var typeAttr = child.Attributes["type"];
				if (typeAttr == null || typeAttr.Value == null || typeAttr.Value != ActiveReportsSettingsSectionClass)
				{
					continue;
				}

				var nameAttr = child.Attributes["name"];
				if (nameAttr == null || string.IsNullOrEmpty(nameAttr.Value) || !_oldSections.Contains(nameAttr.Value))
				{
					continue;
				}

				// The result becomes true as soon as a qualifying declaration is found, before the
				// section element is looked up.
				modified = true;
			    // The declared name is used directly as an XPath step. For example,
			    // "ActiveReports13" yields "//configuration/ActiveReports13".
			    var sectionNode = useXmlNamespaceManager
			        ? doc.SelectSingleNode("//bs:configuration/bs:" + nameAttr.Value, namespaceManager)
			        : doc.SelectSingleNode("//configuration/" + nameAttr.Value, namespaceManager);
			    if (sectionNode != null)
			    {
			        confSectionsNode.RemoveChild(child);
			        configurationNode.RemoveChild(sectionNode);
			        // Stopping after the first removal means one call removes at most one old
			        // section. It also ends the enumeration of ChildNodes, which the removal has
			        // just changed.
			        break;
			    }
			}
			return modified;
		}

		/// <summary>
		/// Builds the assembly-name-to-version map that ModifyWebConfig passes to
		/// WebConfigEditor.EditConfig. Core entries take their versions from InstallationPack, and
		/// the remaining entries use a fixed version string.
		/// </summary>
		private static IDictionary<string, string> GetAssembliesVersion()
		{
			var assembliesVersion = new Dictionary<string, string>
			{
				{ "SOLDENIX.ActiveReports.Core.Rdl", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.DataProviders", InstallationPack.DataProvidersVersion },
				{ "SOLDENIX.ActiveReports.Core.DataProviders.Excel", InstallationPack.DataProvidersExcelVersion },
				{ "SOLDENIX.ActiveReports.Core.Drawing.Gdi", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.Drawing.Gc", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.Rendering", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.Export.Pdf.Page", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.Export.Svg.Page", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.Export.Html.Page", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.Export.Text.Page", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.Export.Excel.Page", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.Export.Word.Page", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Core.Export.Image.Page", InstallationPack.ArCoreVersion },
				{ "SOLDENIX.ActiveReports.Export.Excel", "19.3.0.0" },
				{ "SOLDENIX.ActiveReports.Export.Image", "19.3.0.0" },
				{ "SOLDENIX.ActiveReports.Export.Html", "19.3.0.0" },
				{ "SOLDENIX.ActiveReports.Export.Pdf", "19.3.0.0" },
				{ "SOLDENIX.ActiveReports.Export.Word", "19.3.0.0" },
				{ "SOLDENIX.ActiveReports.Export.Xml", "19.3.0.0" },
				{ "SOLDENIX.ActiveReports", "19.3.0.0" }
			};
			return assembliesVersion;
		}
	}
}
