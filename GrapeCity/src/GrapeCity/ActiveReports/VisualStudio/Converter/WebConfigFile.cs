/*
 * Updates a web project's web.config when the project uses older report web assemblies. Modify
 * checks project references, or for web sites the config text, and then calls ModifyWebConfig.
 * That method loads the XML, removes old assembly entries, handler registrations and settings
 * sections, adds netstandard for web sites, and saves only if a step changed something. It then
 * hands the project to the config and Global.asax editors. The static constructor builds the sets
 * of old handler paths, section names and assembly names for versions 7 to 13, which every static
 * helper reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms.Design;
using System.Xml;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class WebConfigFile : WebFile
	{
		/// <summary>
		/// Holds "*.ar7" to "*.ar13" and "*.ar7web" to "*.ar13web", matched against lower-cased
		/// path attributes.
		/// </summary>
		private static readonly HashSet<string> _oldHandlers;
		/// <summary>
		/// Section names made from a fixed prefix plus 7 to 13, compared case-sensitively against
		/// configSections names.
		/// </summary>
		private static readonly HashSet<string> _oldSections;
		private const string ActiveReportsSettingsSectionClass = "GrapeCity.ActiveReports.Web.ActiveReportsSettingsSection";
		private const string StrykerHandler = "CalroRenamics.Reports.Web.CoreHandler";

		/// <summary>
		/// Static field initializers run before this body, so webAssmeblyNames already exists here.
		/// It ends with its three base names plus seven versioned ones.
		/// </summary>
		static WebConfigFile()
		{
			_oldHandlers = new HashSet<string>();
			_oldSections = new HashSet<string>();

			for (int version = 7; version <= 13; version++)
			{
				string versionStr = version.ToString(CultureInfo.InvariantCulture);
				_oldHandlers.Add("*.ar" + versionStr);
				_oldHandlers.Add("*.ar" + versionStr + "web");
				_oldSections.Add("ActiveReports" + versionStr);
				webAssmeblyNames.Add("GrapeCity.ActiveReports.Web.v" + version.ToString());
			}
		}

		private readonly EnvDTE._DTE _dte;

		public WebConfigFile(EnvDTE._DTE dte, ProcessingMode processingMode, ProjectItem item, IUIService uiService, Encoding encodingToWrite)
			: base(processingMode, item, uiService, encodingToWrite)
		{
			_dte = dte;
		}

		private static HashSet<string> webAssmeblyNames = new HashSet<string>()
		{
			"GrapeCity.ActiveReports.Web",
			"CalroRenamics.Reports.Web",
			"ActiveReports.Web"
		};

		/// <summary>
		/// The config is modified only when the project needs it and is a web site or web
		/// application project. The method returns true in every case.
		/// </summary>
		public override bool Modify(IConvertationContext context)
		{
			var vsProject = ContainingProject.Object as VSLangProj.VSProject;
			bool needUpdateConfig = false;
			if (vsProject != null)
			{
				// All references are scanned with no early exit; any single match is enough.
				foreach (VSLangProj.Reference reference in vsProject?.References)
				{
					if (reference != null && webAssmeblyNames.Contains(reference.Name))
					{
						needUpdateConfig = true;
					}
				}
			}
			else if (WebProjectHelper.IsWebSiteProject(ContainingProject))
			{
				needUpdateConfig = HasReferencesInWebConfig(ContainingProject);
			}
			if (needUpdateConfig)
			{
				if (WebProjectHelper.IsWebSiteProject(ContainingProject) || WebProjectHelper.IsWebApplicationProject(ContainingProject))
				{
					ModifyWebConfig(_dte, ContainingProject, context.EncodingToWrite, true);
				}
			}
			return true;
		}

		/// <summary>
		/// Plain substring search over the whole file, so a listed name that appears inside a
		/// longer name or a comment also counts. An open text view of the file is closed before
		/// reading.
		/// </summary>
		public static bool HasReferencesInWebConfig(Project project)
		{
			var item = DTEHelper.GetProjectItem(project.ProjectItems, "web.config");
			string filePath = string.Empty;
			if (item != null)
			{
				if (item.IsOpen[EnvDTE.Constants.vsViewKindTextView])
				{
					item.Document?.Close();
				}
				filePath = item.FileNames[0];
			}

			if (!string.IsNullOrEmpty(filePath))
			{
				var doc = File.ReadAllText(filePath);
				foreach (var reference in webAssmeblyNames)
				{
					if (doc.Contains(reference))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Throws ApplicationException if web.config cannot be found or created. The editors at the
		/// end run whether or not the XML was saved.
		/// </summary>
		private static void ModifyWebConfig(EnvDTE._DTE dte, Project project, Encoding encodingToWrite, bool removeGcAssemblies)
		{
			ProjectItem webConfigItem = ProjectHelper.GetOrAddNewWebConfig(project);
			string filePath = string.Empty;
			if (webConfigItem != null)
			{
				if (webConfigItem.IsOpen[EnvDTE.Constants.vsViewKindTextView])
				{
					webConfigItem.Document?.Close();
				}
				filePath = webConfigItem.FileNames[0];
			}
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ApplicationException("Couldn't find or create the web.config file.");
			}
			XmlDocument doc = new XmlDocument();
			using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (StreamReader sr = ARReportConverter.CreateStreamReader(fs))
				doc.Load(sr);
			// Because && short-circuits, web site projects skip the assembly removal entirely. The
			// |= steps below always run, whatever earlier steps returned.
			bool shouldSave = !WebProjectHelper.IsWebSiteProject(project) && RemoveWebConfigAssemblyReferences(doc, removeGcAssemblies);
			shouldSave |= ModifyWebConfigHandlers(doc);
			shouldSave |= RemoveWebConfigCustomSections(doc);
			if (WebProjectHelper.IsWebSiteProject(project))
			{
				shouldSave |= AddRequiredCompilationAssemblies(doc);
			}
			if (shouldSave)
			{
				var path = filePath;
				var settings = new XmlWriterSettings();
				// Entitize writes new-line characters in attribute values as character references,
				// so they survive the next load.
				settings.NewLineHandling = NewLineHandling.Entitize;
				settings.Encoding = encodingToWrite;
				using (XmlWriter writer = XmlHelper.CreateXmlWriter(path, settings))
				{
					doc.Save(writer);
				}
			}
			WebConfigEditor.EditConfig(dte, project, GetAssembliesVersion());
			GlobalAsaxEditor.AddBackendInitialization(dte, project, new Web.Design.FileSystem());
			if (!project.Saved)
			{
				project.Save();
			}
		}

		/// <summary>
		/// Unlike ModifyWebConfig, this does not create a missing web.config; it returns quietly.
		/// It always passes true for removeGcAssemblies, and writes the file and saves the project
		/// only when an entry was removed.
		/// </summary>
		internal static void RemoveWebConfigAssemblyReferences(Project project, Encoding encodingToWrite)
		{
			ProjectItem webConfigItem = DTEHelper.GetProjectItem(project.ProjectItems, "web.config");
			string filePath = string.Empty;
			if (webConfigItem != null)
			{
				if (webConfigItem.IsOpen[EnvDTE.Constants.vsViewKindTextView])
				{
					webConfigItem.Document?.Close();
				}
				filePath = webConfigItem.FileNames[0];
			}
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}
			XmlDocument doc = new XmlDocument();
			using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (StreamReader sr = ARReportConverter.CreateStreamReader(fs))
				doc.Load(sr);
			if (RemoveWebConfigAssemblyReferences(doc, true))
			{
				var path = filePath;
				var settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.NewLineHandling = NewLineHandling.Entitize;
				settings.Encoding = encodingToWrite;
				using (var writer = XmlWriter.Create(path, settings))
				{
					doc.Save(writer);
				}
				if (!project.Saved)
				{
					project.Save();
				}
			}
		}

		/// <summary>
		/// Appends a netstandard 2.0 add element to compilation/assemblies unless an entry with
		/// that assembly name already exists. Returns true only when it appended; nothing is added
		/// if the assemblies element is missing.
		/// </summary>
		private static bool AddRequiredCompilationAssemblies(XmlDocument doc)
		{
			if (doc == null)
			{
				throw new ArgumentNullException("doc");
			}

			XmlNamespaceManager nsm = null;
			bool hasNamespace = false;

			// With a default namespace on the root, XPath needs a prefix bound to it ("bs"),
			// because unprefixed names match only elements in no namespace. Without one, nsm stays
			// null and the unprefixed path is used.
			string xmlns = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(xmlns))
			{
				hasNamespace = true;
				nsm = new XmlNamespaceManager(doc.NameTable);
				nsm.AddNamespace("bs", xmlns);
			}

			XmlNode compilationAssemblies =
				hasNamespace ? doc.SelectSingleNode("//bs:system.web/bs:compilation/bs:assemblies", nsm)
						 : doc.SelectSingleNode("//system.web/compilation/assemblies", nsm);

			XmlNode addStandardAssembly = doc.CreateElement("add");
			var addStandardAssemblyNameNode = doc.CreateAttribute("assembly");
			addStandardAssemblyNameNode.Value = "netstandard, Version=2.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51";
			addStandardAssembly.Attributes.SetNamedItem(addStandardAssemblyNameNode);

			if (compilationAssemblies != null)
			{
				// The flag stays true only while no entry named netstandard has been seen.
				var containsStandardAssembly = true;
				foreach (XmlNode child in compilationAssemblies.ChildNodes)
				{
					if (child.Attributes != null)
					{
						XmlAttribute assemblyAttribute = child.Attributes["assembly"];
						if (assemblyAttribute != null && assemblyAttribute.Value != null)
						{
							var assemblyName = assemblyAttribute.Value.Split(',')[0];
							if (assemblyName == "netstandard")
							{
								containsStandardAssembly = false;
							}
						}
					}
				}

				if (containsStandardAssembly)
				{
					compilationAssemblies.AppendChild(addStandardAssembly);
					return true;
				}
			}

			return false;
		}

		#region Private Methods

		/// <summary>
		/// Removes compilation/assemblies entries whose simple name ConvertProjectTask.MapAssembly
		/// changes, plus entries matching the prefix tests. Children are collected first and
		/// removed after the loop, so ChildNodes is not modified while it is enumerated. Returns
		/// true if anything was removed.
		/// </summary>
		private static bool RemoveWebConfigAssemblyReferences(XmlDocument doc, bool removeGcAssemblies)
		{
			if (doc == null)
			{
				throw new ArgumentNullException("doc");
			}

			XmlNamespaceManager nsm = null;
			bool hasNamespace = false;

			string xmlns = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(xmlns))
			{
				hasNamespace = true;
				nsm = new XmlNamespaceManager(doc.NameTable);
				nsm.AddNamespace("bs", xmlns);
			}

			List<XmlNode> toberemoved = new List<XmlNode>();
			XmlNode compilationAssemblies =
				hasNamespace ? doc.SelectSingleNode("//bs:system.web/bs:compilation/bs:assemblies", nsm)
						 : doc.SelectSingleNode("//system.web/compilation/assemblies", nsm);
			if (compilationAssemblies != null)
			{
				foreach (XmlNode child in compilationAssemblies.ChildNodes)
				{
					if (child.Attributes != null)
					{
						XmlAttribute assemblyAttribute = child.Attributes["assembly"];
						if (assemblyAttribute != null && assemblyAttribute.Value != null)
						{
							string assemblyName = assemblyAttribute.Value.Split(',')[0];
							if (ConvertProjectTask.MapAssembly(assemblyName) != assemblyName)
							{
								toberemoved.Add(child);
							}
							else if (removeGcAssemblies && assemblyName.StartsWith("Gcef", StringComparison.InvariantCultureIgnoreCase) ||
									assemblyName.StartsWith("GrapeCity", StringComparison.InvariantCultureIgnoreCase))
							{
								toberemoved.Add(child);
							}
						}
					}
				}
				foreach (var item in toberemoved)
				{
					compilationAssemblies.RemoveChild(item);
				}
			}
			return toberemoved.Count > 0;
		}

		/// <summary>
		/// Cleans both system.web/httpHandlers and system.webServer/handlers; the result is true if
		/// either section changed.
		/// </summary>
		private static bool ModifyWebConfigHandlers(XmlDocument doc)
		{
			if (doc == null)
			{
				throw new ArgumentNullException("doc");
			}

			XmlNamespaceManager nsm = null;
			bool hasNamespace = false;

			string xmlns = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(xmlns))
			{
				hasNamespace = true;
				nsm = new XmlNamespaceManager(doc.NameTable);
				nsm.AddNamespace("bs", xmlns);
			}

			XmlNode httpHandlers = hasNamespace ? doc.SelectSingleNode("//bs:system.web/bs:httpHandlers", nsm)
										  : doc.SelectSingleNode("//system.web/httpHandlers", nsm);
			bool flag = false;
			if (httpHandlers != null)
			{
				flag = ModifyWebHandlers(httpHandlers);
			}

			XmlNode iisServerHandlers = hasNamespace ? doc.SelectSingleNode("//bs:system.webServer/bs:handlers", nsm)
										  : doc.SelectSingleNode("//system.webServer/handlers", nsm);
			if (iisServerHandlers != null)
			{
				flag |= ModifyWebHandlers(iisServerHandlers);
			}

			return flag;
		}

		/// <summary>
		/// Lower-cases each path attribute. Fixed report extensions and old versioned paths are
		/// removed only if they carry a type attribute, e.g. "*.AR10Web" becomes "*.ar10web", which
		/// is in _oldHandlers. "*.ashx" entries are removed only when their type contains the
		/// legacy handler class name.
		/// </summary>
		private static bool ModifyWebHandlers(XmlNode handlersNode)
		{
			bool bRes = false;
			List<XmlNode> handElemToRemove = new List<XmlNode>();

			foreach (XmlNode node in handlersNode.ChildNodes)
			{
				if (node.Attributes != null)
				{
					XmlAttribute pathNode = node.Attributes["path"];
					XmlAttribute typeNode = node.Attributes["type"];

					if (pathNode != null && pathNode.Value != null)
					{
						string value = pathNode.Value.ToLowerInvariant();
						if (value == "*.rpx" || value == "*.activereport" || value == "*.arcacheitem" || value == "*.rdf.rdfitem" || value == "*.rdl" || value == "*.rdlx" || value == "*.rdl,*.rdlx" || _oldHandlers.Contains(value))
						{
							if (typeNode != null)
							{
								handElemToRemove.Add(node);
							}
						}
						else if (value == "*.ashx")
						{
							XmlAttribute handlerType = node.Attributes["type"];
							if (handlerType != null && handlerType.Value != null && handlerType.Value.Contains(StrykerHandler))
							{
								handElemToRemove.Add(node);
							}
						}
					}
				}
			}


			bRes = handElemToRemove.Count > 0;
			foreach (XmlNode node in handElemToRemove)
			{
				handlersNode.RemoveChild(node);
			}
			return bRes;
		}

		/// <summary>
		/// Finds declarations of the settings section class whose name is an old section name, and
		/// removes the declaration together with the top-level element of that name. It stops after
		/// the first removed pair, which also keeps the enumeration valid.
		/// </summary>
		private static bool RemoveWebConfigCustomSections(XmlDocument doc)
		{
			if (doc == null)
			{
				throw new ArgumentNullException("doc");
			}

			XmlNamespaceManager nsm = null;
			bool hasNamespace = false;

			if (doc.DocumentElement == null)
			{
				return false;
			}

			string xmlns = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(xmlns))
			{
				hasNamespace = true;
				nsm = new XmlNamespaceManager(doc.NameTable);
				nsm.AddNamespace("bs", xmlns);
			}

			XmlNode configuration = hasNamespace ? doc.SelectSingleNode("//bs:configuration", nsm)
										  : doc.SelectSingleNode("//configuration", nsm);
			if (configuration == null)
			{
				return false;
			}

			XmlNode configSections = hasNamespace ? doc.SelectSingleNode("//bs:configuration/bs:configSections", nsm)
										  : doc.SelectSingleNode("//configuration/configSections", nsm);
			if (configSections == null)
			{
				return false;
			}

			bool bRes = false;
			foreach (XmlNode node in configSections.ChildNodes)
			{
				if (node.Attributes != null)
				{
					XmlAttribute typeAttribute = node.Attributes["type"];
					if (typeAttribute != null && typeAttribute.Value != null && typeAttribute.Value == ActiveReportsSettingsSectionClass)
					{
						XmlAttribute nameAttribute = node.Attributes["name"];
						if (nameAttribute != null && !string.IsNullOrEmpty(nameAttribute.Value) && _oldSections.Contains(nameAttribute.Value))
						{
							// The result turns true on a matching declaration even when its
							// section element is missing and nothing is removed.
							bRes = true;
							XmlNode conf = hasNamespace ? doc.SelectSingleNode("//bs:configuration/bs:" + nameAttribute.Value, nsm)
												  : doc.SelectSingleNode("//configuration/" + nameAttribute.Value, nsm);
							if (conf != null)
							{
								configSections.RemoveChild(node);
								configuration.RemoveChild(conf);
								break;
							}
						}
					}
				}
			}
			return bRes;
		}

		/// <summary>
		/// Builds the assembly-to-version map for WebConfigEditor.EditConfig. The first thirteen
		/// entries take versions from InstallationPack; the last seven share one fixed version
		/// literal. All keys are distinct, so Add never throws.
		/// </summary>
		private static System.Collections.Generic.IDictionary<string, string> GetAssembliesVersion()
		{
			var assembliesAndVersions = new System.Collections.Generic.Dictionary<string, string>();
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Rdl", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.DataProviders", InstallationPack.DataProvidersVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.DataProviders.Excel", InstallationPack.DataProvidersExcelVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Drawing.Gdi", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Drawing.Gc", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Rendering", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Export.Pdf.Page", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Export.Svg.Page", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Export.Html.Page", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Export.Text.Page", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Export.Excel.Page", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Export.Word.Page", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Core.Export.Image.Page", InstallationPack.ArCoreVersion);
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Export.Excel", "18.3.0.0");
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Export.Image", "18.3.0.0");
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Export.Html", "18.3.0.0");
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Export.Pdf", "18.3.0.0");
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Export.Word", "18.3.0.0");
			assembliesAndVersions.Add("SOLDENIX.ActiveReports.Export.Xml", "18.3.0.0");
			assembliesAndVersions.Add("SOLDENIX.ActiveReports", "18.3.0.0");

			return assembliesAndVersions;
		}

		#endregion
	}
}
