/*
 * Updates a web project's web.config by removing configuration entries tied to older report
 * assemblies, handlers and settings sections. Modify acts only when the project references a web
 * assembly and is a web site or web application. It then calls ModifyWebConfigXml, which loads the
 * XML with DTDs prohibited, runs the removal passes in a fixed order and saves only when some pass
 * reports a change. Each XML pass reads the root element's namespace once and binds it to the "bs"
 * prefix, so the same XPath works with or without a namespace. The static sets filled in the
 * static constructor decide which handlers, sections and assembly names count as old.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using GrapeCity.ActiveReports.VisualStudio.Tools;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public class WebConfigFile : IConvertableProjectItem
	{
		/// <summary>
		/// Lowercase handler path patterns for versions 7 through 13, compared against lowercased
		/// path attributes in ModifyWebHandlers.
		/// </summary>
		private static readonly HashSet<string> _oldHandlers = new HashSet<string>();
		/// <summary>
		/// Section names such as ActiveReports7 that RemoveWebConfigCustomSections removes when
		/// they are declared with the settings section class as their type.
		/// </summary>
		private static readonly HashSet<string> _oldSections = new HashSet<string>();
		private const string ActiveReportsSettingsSectionClass = "GrapeCity.ActiveReports.Web.ActiveReportsSettingsSection";
		private const string StrykerHandler = "CalroRenamics.Reports.Web.CoreHandler";
		/// <summary>
		/// Substrings searched for by HasReferencesInWebConfig; the static constructor adds one
		/// versioned name per loop pass, so the set ends with ten entries.
		/// </summary>
		public static readonly HashSet<string> WebAssemblyNames = new HashSet<string>
		{
			"GrapeCity.ActiveReports.Web",
			"CalroRenamics.Reports.Web",
			"ActiveReports.Web",
		};

		private readonly string _mainFilePath;
		private readonly string _projectName;
		private readonly string _projectFilePath;
		private readonly string _projectKind;
		private readonly ProcessingMode _processingMode;
		private readonly bool _isWebSiteProject;
		private readonly bool _isWebApplicationProject;
		private readonly bool _hasReferenceToWeb;
		private readonly Encoding _encodingToWrite;

		/// <summary>
		/// Set to true only after Modify has processed web.config; it stays false when there is no
		/// web reference or the project is neither kind of web project.
		/// </summary>
		public bool ShouldRunVsEditors { get; private set; }

		static WebConfigFile()
		{
			// Seven passes; for example, i = 7 adds "*.ar7" and "*.ar7web" to the handler set,
			// "ActiveReports7" to the section set and "GrapeCity.ActiveReports.Web.v7" to the
			// assembly names.
			for (int i = 7; i <= 13; i++)
			{
				var ver = i.ToString(CultureInfo.InvariantCulture);
				_oldHandlers.Add("*.ar" + ver);
				_oldHandlers.Add("*.ar" + ver + "web");

				_oldSections.Add("ActiveReports" + ver);

				WebAssemblyNames.Add("GrapeCity.ActiveReports.Web.v" + i.ToString());
			}
		}

		public WebConfigFile(
			ProcessingMode processingMode, string mainFilePath,
			string projectName, string projectFilePath, string projectKind,
			bool isWebSiteProject, bool isWebApplicationProject, bool hasReferenceToWeb,
			Encoding encodingToWrite)
		{
			_processingMode = processingMode;
			_mainFilePath = mainFilePath;
			_projectName = projectName;
			_projectFilePath = projectFilePath;
			_projectKind = projectKind;
			_isWebSiteProject = isWebSiteProject;
			_isWebApplicationProject = isWebApplicationProject;
			_hasReferenceToWeb = hasReferenceToWeb;
			_encodingToWrite = encodingToWrite;
		}

		public void Dispose()
		{
		}

		public string ProjectName => _projectName;
		public string ProjectFilePath => _projectFilePath;
		public string ProjectKind => _projectKind;
		public string MainFile => _mainFilePath;

		/// <summary>
		/// A new empty list on every read, because web.config has no child files.
		/// </summary>
		public IList<string> ChildFiles => new List<string>();

		/// <summary>
		/// Only FullUpdate makes this item non-skippable.
		/// </summary>
		public bool CanBeSkipped => _processingMode != ProcessingMode.FullUpdate;

		public string GetDisplayName() => _mainFilePath;

		public override string ToString() => _mainFilePath;

		/// <summary>
		/// Always returns true; files without a web reference, or in other project kinds, are left
		/// untouched. removeGcAssemblies is passed as true, so for web applications, references
		/// starting with Fennetix or GrapeCity are also dropped.
		/// </summary>
		public bool Modify(IConversionContext context, CancellationToken ct = new CancellationToken())
		{
			if (_hasReferenceToWeb)
			{
				if (_isWebSiteProject || _isWebApplicationProject)
				{
					ModifyWebConfigXml(_mainFilePath, _isWebSiteProject, true, _encodingToWrite);
					ShouldRunVsEditors = true;
				}
			}

			return true;
		}

		/// <summary>
		/// Assembly references are removed only for projects that are not web sites, while web site
		/// projects get the netstandard compilation assembly added instead; the handler and section
		/// passes run for both. An empty path throws instead of returning quietly.
		/// </summary>
		internal static void ModifyWebConfigXml(string webConfigPath, bool isWebSiteProject, bool removeGcAssemblies, Encoding encodingToWrite)
		{
			if (string.IsNullOrEmpty(webConfigPath))
				throw new ApplicationException("Couldn't find or create the web.config file.");
			var doc = new XmlDocument();
			var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (var file = new FileStream(webConfigPath, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (var reader = Report.CreateStreamReader(file, null))
					using (var xmlReader = XmlReader.Create(reader, settings))
						doc.Load(xmlReader);

			var modified = !isWebSiteProject ? RemoveWebConfigAssemblyReferences(doc, removeGcAssemblies) : false;

			modified |= ModifyWebConfigHandlers(doc);

			modified |= RemoveWebConfigCustomSections(doc);

			if (isWebSiteProject)
			{
				modified |= AddRequiredCompilationAssemblies(doc);
			}

			// The file is rewritten only if at least one pass changed the document, so an already
			// converted web.config is not saved again.
			if (modified)
			{
                var xmlWriterSettings = new XmlWriterSettings()
                {
	                NewLineHandling = NewLineHandling.Entitize,
	                Encoding = encodingToWrite
                };
                using (var xw = XmlHelper.CreateXmlWriter(webConfigPath, xmlWriterSettings))
				{
					doc.Save(xw);
				}
			}
		}

		/// <summary>
		/// Plain substring search on the raw text, so a match anywhere counts, including inside
		/// comments or inside a longer name such as GrapeCity.ActiveReports.Web.v7. A missing or
		/// empty path returns false.
		/// </summary>
		public static bool HasReferencesInWebConfig(string webConfigPath)
		{
			if (string.IsNullOrEmpty(webConfigPath) || !File.Exists(webConfigPath))
				return false;
			var content = File.ReadAllText(webConfigPath);
			foreach (var webAssemblyName in WebAssemblyNames)
			{
				if (content.Contains(webAssemblyName))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Standalone variant that removes mapped references and also any starting with Fennetix or
		/// GrapeCity. It returns silently for a missing file and writes indented output only when
		/// something was removed.
		/// </summary>
		public static void RemoveWebConfigAssemblyReferences(string webConfigPath,Encoding encodingToWrite)
		{
			if (string.IsNullOrEmpty(webConfigPath) || !File.Exists(webConfigPath))
				return;
			var doc = new XmlDocument();
			var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (var file = new FileStream(webConfigPath, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (var reader = Report.CreateStreamReader(file, null))
					using (var xmlReader = XmlReader.Create(reader, settings))
						doc.Load(xmlReader);

			if (RemoveWebConfigAssemblyReferences(doc, true))
			{
				var xmlWriterSettings = new XmlWriterSettings
				{
					Indent = true,
					NewLineHandling = NewLineHandling.Entitize,
					Encoding = encodingToWrite
				};
                using (var xw = XmlWriter.Create(webConfigPath, xmlWriterSettings))
				{
					doc.Save(xw);
				}
			}
		}

		/// <summary>
		/// Appends a netstandard 2.0 assembly element under system.web/compilation/assemblies
		/// unless one with that name is already listed, returning true only when it appended.
		/// Nothing is created when the assemblies element is absent.
		/// </summary>
		private static bool AddRequiredCompilationAssemblies(XmlDocument doc)
		{
			if (doc == null)
				throw new ArgumentNullException(nameof(doc));

			XmlNamespaceManager nsmgr = null;
			var isNamespaceExist = false;
			var ns = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(ns))
			{
				isNamespaceExist = true;
				nsmgr = new XmlNamespaceManager(doc.NameTable);
				nsmgr.AddNamespace("bs", ns);
			}

			var assembliesNodes = isNamespaceExist
				? doc.SelectSingleNode("//bs:system.web/bs:compilation/bs:assemblies", nsmgr)
				: doc.SelectSingleNode("//system.web/compilation/assemblies", nsmgr);

			var assemblyNode = doc.CreateElement("add"); //can't create node with namespaceURI other than parent node's namespaceURI
			var assemblyAttributeAssemblyName = doc.CreateAttribute("assembly");
			assemblyAttributeAssemblyName.Value = "netstandard, Version=2.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51";
			assemblyNode.Attributes.SetNamedItem(assemblyAttributeAssemblyName);

			if (assembliesNodes != null)
			{
				var addAssembly = true;
				foreach (XmlNode assemblyNodeDef in assembliesNodes.ChildNodes)
				{
					if (assemblyNodeDef.Attributes != null)
					{
						var xmlAttribute = assemblyNodeDef.Attributes["assembly"];
						if ((xmlAttribute != null) && (xmlAttribute.Value != null))
						{
							var assemblyName = xmlAttribute.Value.Split(',')[0];
							if (assemblyName == "netstandard")
								addAssembly = false;
						}
					}
				}

				if (addAssembly)
				{
					assembliesNodes.AppendChild(assemblyNode);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Matching nodes are collected first and removed after the loop, so the ChildNodes
		/// enumeration is not changed while it runs. Returns true when at least one reference was
		/// removed.
		/// </summary>
		private static bool RemoveWebConfigAssemblyReferences(XmlDocument doc, bool removeGcAssemblies)
		{
			if (doc == null)
				throw new ArgumentNullException(nameof(doc));

			XmlNamespaceManager nsmgr = null;
			var isNamespaceExist = false;
			var ns = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(ns))
			{
				isNamespaceExist = true;
				nsmgr = new XmlNamespaceManager(doc.NameTable);
				nsmgr.AddNamespace("bs", ns);
			}

			var nodesToRemove = new List<XmlNode>();
			var assembliesNodes = isNamespaceExist
				? doc.SelectSingleNode("//bs:system.web/bs:compilation/bs:assemblies", nsmgr)
				: doc.SelectSingleNode("//system.web/compilation/assemblies", nsmgr);

			if (assembliesNodes != null)
			{
				foreach (XmlNode assemblyNode in assembliesNodes.ChildNodes)
				{
					if (assemblyNode.Attributes != null)
					{
						var xmlAttribute = assemblyNode.Attributes["assembly"];
						if ((xmlAttribute != null) && (xmlAttribute.Value != null))
						{
							var assemblyName = xmlAttribute.Value.Split(',')[0];
							// A reference is dropped when AssemblyNameMapper maps its simple name
							// to a different name; otherwise, with removeGcAssemblies set, a
							// case-insensitive Fennetix or GrapeCity prefix also drops it.
							if (AssemblyNameMapper.MapAssembly(assemblyName) != assemblyName)
								nodesToRemove.Add(assemblyNode);
							else if (removeGcAssemblies
								&& (assemblyName.StartsWith("Fennetix", StringComparison.InvariantCultureIgnoreCase) || assemblyName.StartsWith("GrapeCity", StringComparison.InvariantCultureIgnoreCase)))
								nodesToRemove.Add(assemblyNode);
						}
					}
				}

				foreach (var nodeToRemove in nodesToRemove)
				{
					assembliesNodes.RemoveChild(nodeToRemove);
				}
			}
			return nodesToRemove.Count > 0;
		}

		/// <summary>
		/// Checks both the system.web/httpHandlers list and the system.webServer/handlers list; the
		/// result is true if either list lost an entry.
		/// </summary>
		private static bool ModifyWebConfigHandlers(XmlDocument doc)
		{
			if (doc == null)
				throw new ArgumentNullException(nameof(doc));

			XmlNamespaceManager nsmgr = null;
			var isNamespaceExist = false;
			var ns = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(ns))
			{
				isNamespaceExist = true;
				nsmgr = new XmlNamespaceManager(doc.NameTable);
				nsmgr.AddNamespace("bs", ns);
			}

			var httpHandlersNode = isNamespaceExist
				? doc.SelectSingleNode("//bs:system.web/bs:httpHandlers", nsmgr)
				: doc.SelectSingleNode("//system.web/httpHandlers", nsmgr);
			var modified = false;
			if (httpHandlersNode != null)
			{
				modified = ModifyWebHandlers(httpHandlersNode);
			}

			var handlersNode = isNamespaceExist
				? doc.SelectSingleNode("//bs:system.webServer/bs:handlers", nsmgr)
				: doc.SelectSingleNode("//system.webServer/handlers", nsmgr);
			if (handlersNode != null)
			{
				modified |= ModifyWebHandlers(handlersNode);
			}

			return modified;
		}

		/// <summary>
		/// Removes entries whose lowercased path is a report file pattern or an old versioned
		/// pattern and that carry a type attribute. It also removes *.ashx entries whose type
		/// contains the StrykerHandler class name. Nodes without attributes, such as comments, are
		/// skipped.
		/// </summary>
		private static bool ModifyWebHandlers(XmlNode handlersNode)
		{
			var modified = false;

			var handlersToRemove = new List<XmlNode>();
			foreach (XmlNode node in handlersNode.ChildNodes)
			{
				if (node.Attributes == null)
					continue;

				var pathAttribute = node.Attributes["path"];
				var typeAttribute = node.Attributes["type"];
				if (pathAttribute != null && pathAttribute.Value != null)
				{
					// Lowercasing makes "*.RDLX" match "*.rdlx"; the combined "*.rdl,*.rdlx"
					// matches only as that exact string.
					var path = pathAttribute.Value.ToLowerInvariant();
					if (path == "*.rpx" || path == "*.activereport"
						|| path == "*.arcacheitem" || path == "*.rdf.rdfitem"
						|| path == "*.rdl" || path == "*.rdlx" || path == "*.rdl,*.rdlx"
						|| _oldHandlers.Contains(path))
					{
						// An entry with a matching path but no type attribute is kept.
						if (typeAttribute != null)
							handlersToRemove.Add(node);
					}
					else if (path == "*.ashx")
					{
						var handlerTypeAttribute = node.Attributes["type"];
						if (handlerTypeAttribute != null && handlerTypeAttribute.Value != null && handlerTypeAttribute.Value.Contains(StrykerHandler))
							handlersToRemove.Add(node);
					}
				}
			}
			if (handlersToRemove.Count > 0)
				modified = true;

			foreach (var nodeToRemove in handlersToRemove)
			{
				handlersNode.RemoveChild(nodeToRemove);
			}

			return modified;
		}

		/// <summary>
		/// Removes a declared section whose type is exactly the settings section class and whose
		/// name is in the old section set, together with the configuration child element of that
		/// name. The loop stops after the first pair it removes.
		/// </summary>
		private static bool RemoveWebConfigCustomSections(XmlDocument doc)
		{
			if (doc == null)
				throw new ArgumentNullException(nameof(doc));

			XmlNamespaceManager nsmgr = null;
			var isNamespaceExist = false;
			// A document with no root element reports no change.
			if (doc.DocumentElement == null)
				return false;
			var ns = doc.DocumentElement.NamespaceURI;
			if (!string.IsNullOrEmpty(ns))
			{
				isNamespaceExist = true;
				nsmgr = new XmlNamespaceManager(doc.NameTable);
				nsmgr.AddNamespace("bs", ns);
			}

			var configNode = isNamespaceExist
				? doc.SelectSingleNode("//bs:configuration", nsmgr)
				: doc.SelectSingleNode("//configuration", nsmgr);
			if (configNode == null)
				return false;

			var configSectionsNode = isNamespaceExist
				? doc.SelectSingleNode("//bs:configuration/bs:configSections", nsmgr)
				: doc.SelectSingleNode("//configuration/configSections", nsmgr);
			if (configSectionsNode == null)
				return false;
			var removedSettingsNodes = false;
			foreach (XmlNode node in configSectionsNode.ChildNodes)
			{
				if (node.Attributes == null)
					continue;

				var typeAttribute = node.Attributes["type"];
				if (typeAttribute == null || typeAttribute.Value == null || typeAttribute.Value != ActiveReportsSettingsSectionClass)
					continue;

				var nameAttribute = node.Attributes["name"];
				if (nameAttribute != null && !string.IsNullOrEmpty(nameAttribute.Value) && _oldSections.Contains(nameAttribute.Value))
				{
					removedSettingsNodes = true;
					// The section name is appended as an XPath step; for example, "ActiveReports7"
					// gives "//configuration/ActiveReports7".
					var settingsNode = isNamespaceExist
						? doc.SelectSingleNode("//bs:configuration/bs:" + nameAttribute.Value, nsmgr)
						: doc.SelectSingleNode("//configuration/" + nameAttribute.Value, nsmgr);
					if (settingsNode != null)
					{
						configSectionsNode.RemoveChild(node);
						configNode.RemoveChild(settingsNode);
						break;
					}
				}
			}

			return removedSettingsNodes;
		}
	}
}
