/*
 * Adds the settings a report viewer needs to a web project's Web.config through the Visual Studio
 * automation model, and supplies a property-grid converter that lists report classes and report
 * files in the project. EditConfig finds or creates the config item and loads it with DTD
 * processing prohibited. It then passes the XmlDocument to ModifyWebConfig, which runs the handler
 * step and, when an assembly map is given, the binding-redirect step, and the file is written back
 * only when a step reports a change. When the root element carries a namespace URI, every helper
 * queries through the "bs" prefix of one shared XmlNamespaceManager and creates new elements in
 * that namespace. WebReportObjectConverter walks project items recursively, collecting class names
 * matched by CodeElementFilterType and report file paths labelled "res: ", "link: " or "file: ".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EnvDTE;
using System.IO;
using EnvDTE80;
using System.ComponentModel;
using System.Reflection;

namespace GrapeCity.ActiveReports.Web.Design
{
    /// <summary>
    /// Contains method that allows add to the project Web.config file settings necessary for Viewer executing.
    /// </summary>
    public static class WebConfigEditor
    {
        /// <summary>
        /// Handler name compared with HttpHandlerDescription.HandlerName in AddHttpHandlersImpl; on
        /// the branch without additional attributes, a handler with this name gets validate="false"
        /// when it is inserted or updated.
        /// </summary>
        internal const string AsmxHandler = "AsmxHandler";

        /// <summary>
        /// Default handlers for ARWebViewer
        /// </summary>
        internal static readonly HttpHandlerDescription[] ArHttpHandlers = {
                                                 new HttpHandlerDescription("nostaticfile", "api/reporting/*", "System.Web.Handlers.ScriptModule")
                                             };

        /// <summary>
        /// Obsolete handlers for remove
        /// </summary>
        internal static readonly HttpHandlerDescription[] OldArHttpHandlers = {
                                                 new HttpHandlerDescription("nostaticfile", "/api/reporting/*", "System.Web.Handlers.ScriptModule")
                                             };

        /// <summary>
        /// Edit project Web.config file settings: Request handlers, assembly references etc.
        /// </summary>
        /// <param name="dte">The _DTE Interface represents the root of the Visual Studio automation object model.</param>
        /// <param name="project">The Project Interface is explicitly designed to wrap the contents of a project file, such as the .csproj file.</param>
        /// <param name="assemblies">Sets of assembies names and full names.</param>
        public static void EditConfig(_DTE dte, Project project, IDictionary<string, string> assemblies = null)
        {
            // Any exception from finding, loading, modifying or saving the file ends up in the
            // catch below, so the caller gets an error report through dte instead of an exception.
            try
            {
                // Only the project's top-level items are searched, and the name comparison ignores
                // case, so "web.config" and "Web.Config" both match; a null ProjectItems also
                // yields null and leads to the creation path.
                var projectItem =
                    project.ProjectItems?.Cast<ProjectItem>().
                        FirstOrDefault(
                            item => ("Web.config").Equals(item.Name, StringComparison.InvariantCultureIgnoreCase));
                if (projectItem == null)
                {
                    // Try to add webconfig if not exists
                    try
                    {
                        // If ProjectItems is null this leaves projectItem null, which is reported
                        // as CouldNotFindWebConfig below; a throwing template call is reported as
                        // CouldNotAddWebConfig, and the method returns without editing anything.
                        projectItem = project.ProjectItems?.AddFromTemplate("webconfig.vstemplate", "web.config");
                    }
                    catch (Exception)
                    {
                        dte.ReportError(Resources.CouldNotAddWebConfig);
                        return;
                    }

                    if (projectItem == null)
                    {
                        dte.ReportError(Resources.CouldNotFindWebConfig);
                        return;
                    }
                }

                string webConfigFile=projectItem.FileNames[0];
                XmlDocument xmlDocWebConfig = new XmlDocument();
                // Prohibiting DTDs and clearing the resolver keeps the reader from processing a
                // DOCTYPE or fetching external resources; a file that contains a DOCTYPE makes
                // Load throw, and the outer catch reports it.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                // The reader is disposed before Save runs, so the file is no longer held open for
                // reading when it is written back to the same path.
                using (XmlReader reader = XmlReader.Create(webConfigFile, readerSettings))
                {
                    xmlDocWebConfig.Load(reader);
                }
                // Saving only on a reported change leaves an already configured file untouched on
                // disk; Save rewrites the whole document from the in-memory tree.
                bool modified = ModifyWebConfig(dte, project, xmlDocWebConfig, assemblies);
                if (modified)
                {
                    xmlDocWebConfig.Save(webConfigFile);
                }
            }
            catch (Exception ex)
            {
                dte.ReportError("ActiveReports could not edit your web.config file. Please search for \"Manually Configuring Web Samples\" in the help file for information on making the changes manually.\n" + ex.Message);
            }
        }

        /// <summary>
        /// Runs the handler step and, when an assembly map is supplied, the binding-redirect step,
        /// and returns true if either of them reports a change to the document.
        /// </summary>
        private static bool ModifyWebConfig(_DTE dte, Project project, XmlDocument xmlDocWebConfig, IDictionary<string, string> assemblies)
        {
            if (xmlDocWebConfig == null || xmlDocWebConfig.DocumentElement == null)
            {
                return false;
            }

            XmlNamespaceManager mainNsMgr = null;
            const string defaultNSmgrName = "bs";
            bool nameSpaceUsed = false;
            // Despite its name this holds the root element's namespace URI; for a root written as
            // configuration with an xmlns attribute it is non-empty, and unprefixed XPath names
            // would then find no elements, so a prefix must be registered.
            string localName = xmlDocWebConfig.DocumentElement.NamespaceURI;
            if (!string.IsNullOrEmpty(localName))
            {
                nameSpaceUsed = true;
                mainNsMgr = new XmlNamespaceManager(xmlDocWebConfig.NameTable);
                // Every later absolute XPath query in the handler and redirect steps uses this
                // "bs" prefix whenever nameSpaceUsed is true.
                mainNsMgr.AddNamespace(defaultNSmgrName, localName);
            }

            bool modified = false;

            // Each step has its own try block, so a failure while adding handlers is reported but
            // still lets the binding redirects be updated, and the reverse.
            try
            {
                if (AddHandlersToSystemWebServer(xmlDocWebConfig, nameSpaceUsed, mainNsMgr))
                {
                    modified = true;
                }
            }
            catch (Exception ex)
            {
                dte.ReportError("There was an error adding HttpHandlers to your Web.config file. Additional Information:\n" + ex.Message);
            }

            try
            {
                // A null map skips the redirect step entirely because of the short-circuit, so
                // EditConfig called without assemblies only touches handlers.
                if (assemblies != null && UpdateBindingRedirect(xmlDocWebConfig, nameSpaceUsed, mainNsMgr, assemblies))
                {
                    modified = true;
                }
            }
            catch (Exception ex)
            {
                dte.ReportError("There was an error update BindingRedirects in your Web.config file. Additional Information:\n" + ex.Message);
            }

            return modified;
        }

        /// <summary>
        /// Rewrites the version range of binding redirects that already exist under
        /// configuration/runtime for assemblies named in the map; it adds no new dependentAssembly
        /// entries.
        /// </summary>
        private static bool UpdateBindingRedirect(XmlDocument xmlDocWebConfig, bool nameSpaceUsed, XmlNamespaceManager mainNsMgr, IDictionary<string, string> assemblies)
        {
            XmlNode runtimeNode = nameSpaceUsed
                ? xmlDocWebConfig.SelectSingleNode("//bs:configuration/bs:runtime", mainNsMgr)
                : xmlDocWebConfig.SelectSingleNode("//configuration/runtime");
            // When the root had a namespace, the same manager is reused, so the "ab" prefix below
            // is registered alongside "bs"; otherwise a fresh manager is made only to hold "ab".
            var nsMgr = mainNsMgr ?? new XmlNamespaceManager(xmlDocWebConfig.NameTable);
            const string defaultNSmgrName = "ab";

            // Once runtime has children and the map is not empty, the method returns true even if
            // no attribute actually changed, which makes EditConfig save the file.
            if (runtimeNode != null && runtimeNode.HasChildNodes && assemblies.Any())
            {
                // Only the first child of runtime is examined, as the assemblyBinding element; its
                // namespace URI decides whether child lookups go through the "ab" prefix.
                var assemblyBinding = runtimeNode.ChildNodes[0];
                bool useNsMgr = !string.IsNullOrEmpty(assemblyBinding.NamespaceURI);
                if (useNsMgr)
                {
                    nsMgr.AddNamespace(defaultNSmgrName, assemblyBinding.NamespaceURI);
                }

                foreach (XmlNode depAssembly in assemblyBinding)
                {
                    // Both children must be present and carry name, oldVersion and newVersion
                    // before anything is changed; entries missing any of these are left as they
                    // are.
                    var assemblyIdentity = depAssembly.GetChildNodeByName("assemblyIdentity", useNsMgr, nsMgr);
                    var bindingRedirect = depAssembly.GetChildNodeByName("bindingRedirect", useNsMgr, nsMgr);

                    if (assemblyIdentity != null && bindingRedirect != null)
                    {
                        var nameAttribute = assemblyIdentity.Attributes?["name"];
                        var oldVersionAttribute = bindingRedirect.Attributes?["oldVersion"];
                        var newVersionAttribute = bindingRedirect.Attributes?["newVersion"];

                        if (nameAttribute != null && oldVersionAttribute != null && newVersionAttribute != null)
                        {
                            // The entry's name attribute must equal a key of the map as the map
                            // compares keys; names not in the map keep their existing redirect.
                            var newVersion = assemblies.ContainsKey(nameAttribute.Value) ? assemblies[nameAttribute.Value] : null;
                            if (newVersion != null)
                            {
                                newVersionAttribute.Value = newVersion;

                                var majorVersion = System.Version.Parse(newVersion).Major.ToString();
                                var oldVersion = majorVersion + ".0.0.0";
                                oldVersionAttribute.Value = oldVersion + "-" + newVersion;

                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the first child element with the given name by a relative XPath; in the
        /// namespaced case it relies on the caller having registered the "ab" prefix in nsmgr, as
        /// UpdateBindingRedirect does.
        /// </summary>
        private static XmlNode GetChildNodeByName(this XmlNode parentNode, string childNameNode, bool nameSpaceUsed, XmlNamespaceManager nsmgr)
        {
            if (!nameSpaceUsed)
            {
                return parentNode.SelectSingleNode(childNameNode);
            }

            return parentNode.SelectSingleNode("ab:" + childNameNode, nsmgr);
        }

        /// <summary>
        /// The description holds only verb="*" and the handler's Extension as path, not its type;
        /// it is what existing add elements are checked against with Matches, and type and the
        /// other attributes are set afterwards by AddHttpHandlersImpl.
        /// </summary>
        private static XmlNodeDescription HandlerToNode(HttpHandlerDescription handler)
        {
            return new XmlNodeDescription("add", new Dictionary<string, string>
                                                     {
                                                         {"verb", "*"},
                                                         {"path", handler.Extension}
                                                     });
        }

        /// <summary>
        /// Adds the HTTP handlers to system.webServer node of given web.config file. 
        /// If system.webServer or handlers nodes are not present, they would be created.
        /// If handlers with given verb and path already present, nothing would happen.
        /// </summary>
        /// <param name="xmlDocWebConfig">The XML doc web config.</param>
        /// <param name="nameSpaceUsed">if set to <c>true</c> [name space used].</param>
        /// <param name="nsMgr">The namespac manager instance</param>
        /// <returns><c>true</c> if modifications could be done in web.config, <c>false</c> otherwise</returns>
        internal static bool AddHandlersToSystemWebServer(XmlDocument xmlDocWebConfig, bool nameSpaceUsed,
                                                          XmlNamespaceManager nsMgr)
        {
            // A document with no root element is left alone and reported as unchanged.
            if (xmlDocWebConfig == null || xmlDocWebConfig.DocumentElement == null)
            {
                return false;
            }

            bool modified = false;
            var nameSpace = xmlDocWebConfig.DocumentElement.NamespaceURI;
            // Creates configuration and system.webServer when they are missing, so the handlers
            // and validation nodes below always have a parent to be appended to.
            var systemWebServerNode = FindOrCreateSystemWebServerNode(xmlDocWebConfig, nameSpaceUsed, nsMgr, nameSpace);

            // Looked up by absolute path from the root, so a validation element nested anywhere
            // else is not found and a new one is appended under system.webServer.
            var validationNode = nameSpaceUsed
                      ? xmlDocWebConfig.SelectSingleNode(
                          "//bs:configuration/bs:system.webServer/bs:validation", nsMgr)
                      : xmlDocWebConfig.SelectSingleNode(
                          "//configuration/system.webServer/validation");

            if (validationNode == null)
            {
                // New elements get an empty prefix and the root's namespace, so in a namespaced
                // file the prefixed queries used later find them like the existing elements.
                validationNode = systemWebServerNode.AppendChild(
                           xmlDocWebConfig.CreateElement(string.Empty, "validation", nameSpace));
                modified = true;
            }

            // Setting validateIntegratedModeConfiguration to "false" counts as a change only when
            // the attribute was missing or held a different value.
            if (AddOrSetXmlNodeAttribute(validationNode, "validateIntegratedModeConfiguration", "false"))
            {
                modified = true;
            }

            var httpHandlersNode = nameSpaceUsed
                      ? xmlDocWebConfig.SelectSingleNode(
                          "//bs:configuration/bs:system.webServer/bs:handlers", nsMgr)
                      : xmlDocWebConfig.SelectSingleNode(
                          "//configuration/system.webServer/handlers");

            if (httpHandlersNode == null)
            {
                httpHandlersNode = systemWebServerNode.AppendChild(
                           xmlDocWebConfig.CreateElement(string.Empty, "handlers", nameSpace));
                modified = true;
            }

            // Old entries are removed before the current ones are checked; the two arrays differ
            // only in the leading slash of the path, so the stale entry is not left next to the
            // new one.
            if (RemoveOldHttpHandlers(httpHandlersNode))
            {
                modified = true;
            }

            if (AddHttpHandlersImpl(xmlDocWebConfig, nameSpace, httpHandlersNode, true))
            {
                modified = true;
            }

            return modified;
        }

        /// <summary>
        /// Works on a list copy of the children so that RemoveChild does not disturb the
        /// enumeration; for each old description only the first matching child is removed.
        /// </summary>
        private static bool RemoveOldHttpHandlers(XmlNode httpHandlersNode)
        {
            bool modified = false;
            var childNodes = httpHandlersNode.ChildNodes.Cast<XmlNode>().ToList();
            foreach (HttpHandlerDescription oldArHttpHandler in OldArHttpHandlers)
            {
                XmlNodeDescription pathAndVerb = HandlerToNode(oldArHttpHandler);
                var child = childNodes.FirstOrDefault(node => node.Matches(pathAndVerb));
                if (child != null)
                {
                    httpHandlersNode.RemoveChild(child);
                    modified = true;
                }
            }

            return modified;
        }

        /// <summary>
        /// Works in two passes: existing matches are updated in place while missing handlers are
        /// only collected, and the collected ones are appended afterwards, so new nodes never enter
        /// the childNodes snapshot being searched.
        /// </summary>
        private static bool AddHttpHandlersImpl(XmlDocument xmlDocWebConfig, string nameSpace, XmlNode httpHandlersNode, bool withAdditionalAttributes)
        {
            bool modified = false;
            var childNodes = httpHandlersNode.ChildNodes.Cast<XmlNode>().ToList();
            var handlersToInsert = new List<HttpHandlerDescription>();
            foreach (HttpHandlerDescription arHttpHandler in ArHttpHandlers)
            {
                XmlNodeDescription pathAndVerb = HandlerToNode(arHttpHandler);
                var exitingNode = childNodes.FirstOrDefault(node => node.Matches(pathAndVerb));
                if (exitingNode == null)
                {
                    handlersToInsert.Add(arHttpHandler);
                    modified = true;
                }
                else
                {
                    // An existing entry keeps its position, but its type is overwritten with the
                    // handler's TypeName whenever it differs.
                    if (AddOrSetXmlNodeAttribute(exitingNode, "type", arHttpHandler.TypeName))
                    {
                        modified = true;
                    }
                    // The only caller in this class passes true, so existing entries get name,
                    // resourceType="Unspecified" and preCondition="integratedMode" added or
                    // corrected.
                    if (withAdditionalAttributes)
                    {
                        if (AddOrSetXmlNodeAttribute(exitingNode, "resourceType", "Unspecified"))
                        {
                            modified = true;
                        }
                        if (AddOrSetXmlNodeAttribute(exitingNode, "preCondition", "integratedMode"))
                        {
                            modified = true;
                        }
                        if (AddOrSetXmlNodeAttribute(exitingNode, "name", arHttpHandler.HandlerName))
                        {
                            modified = true;
                        }
                    }
                    else if ((arHttpHandler.HandlerName == AsmxHandler) && AddOrSetXmlNodeAttribute(exitingNode, "validate", "false"))
                    {
                        modified = true;
                    }
                }
            }

            // Each inserted add element gets verb, path and type, plus either the three additional
            // attributes or, for the handler named by AsmxHandler, validate="false".
            foreach (HttpHandlerDescription handler in handlersToInsert)
            {
                var attributes = new Dictionary<string, string>
                                 {
                                     {"verb", "*"},
                                     {"path", handler.Extension},
                                     {"type", handler.TypeName}
                                 };

                if (withAdditionalAttributes)
                {
                    attributes.Add("name", handler.HandlerName);
                    attributes.Add("resourceType", "Unspecified");
                    attributes.Add("preCondition", "integratedMode");
                }
                else if (handler.HandlerName == AsmxHandler)
                {
                    attributes.Add("validate", "false");
                }
                var addHandlerNode = new XmlNodeDescription("add", attributes);

                // New handler elements are appended after any existing children of handlers, in
                // the order of ArHttpHandlers.
                httpHandlersNode.AppendChild(xmlDocWebConfig.CreateFromDescription(addHandlerNode, nameSpace));
            }

            return modified;
        }

        /// <summary>
        /// Adds a specified XML attribute to an XML node. If node already has attribute with given name, 
        /// the value of attribute would be replaced with the given one.
        /// </summary>
        /// <param name="node">The XML node.</param>
        /// <param name="attributeName">Name of an attribute to add or update.</param>
        /// <param name="attributeValue">The value for attribute.</param>
        /// <returns><c>true</c> if node was modified, <c>false</c> otherwise</returns>
        private static bool AddOrSetXmlNodeAttribute(XmlNode node, string attributeName, string attributeValue)
        {
            // Attributes is null for non-element nodes such as text or comments, so such nodes are
            // left unchanged and reported as not modified.
            if (node == null || node.Attributes == null)
            {
                return false;
            }

            var attribute = node.Attributes[attributeName];
            if (attribute == null)
            {
                node.Attributes.Append(node.OwnerDocument.CreateAttributeSimple(attributeName, attributeValue));
                return true;
            }
            // Comparison is ordinal and case-sensitive, so "False" is replaced with "false"; an
            // equal value returns false, which keeps an already correct file from being saved.
            if (attribute.Value != attributeValue)
            {
                attribute.Value = attributeValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a map from short assembly names to full names, rewrites matching add entries
        /// under system.web/compilation/assemblies to those full names, and appends entries for the
        /// names not found.
        /// </summary>
        private static bool AddAssemblyReferences(_DTE dte, Project project, XmlDocument xmlDocWebConfig, bool nameSpaceUsed, XmlNamespaceManager nsMgr)
        {
            if (xmlDocWebConfig == null || xmlDocWebConfig.DocumentElement == null)
            {
                return false;
            }

            string nameSpace = xmlDocWebConfig.DocumentElement.NamespaceURI;

            // take assembly full name, cut away exact version information and return just assembly name
            Func<string, KeyValuePair<string, string>> makeShortName = (fullName) =>
                    new KeyValuePair<string, string>(fullName.Split(new[] { ',' }, 2, StringSplitOptions.RemoveEmptyEntries)[0], fullName);

            IDictionary<string, string> references = new Dictionary<string, string>
                                                                 {
                                                                     makeShortName(AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports.Chart")),
                                                                     makeShortName(AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Html")),
                                                                     makeShortName(AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Pdf")),
                                                                     makeShortName(AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Image")),
                                                                     makeShortName(AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports")),
                                                                     makeShortName(AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports.Web")),
                                                                     makeShortName("System.Web.Extensions, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31BF3856AD364E35")
                                                                 };

            // A working copy from which found names are removed, so that afterwards it holds only
            // the references still missing from the file.
            IDictionary<string, string> referencesToCheck = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> reference in references)
            {
                referencesToCheck.Add(reference);
            }

            XmlNode assembliesNode = nameSpaceUsed
                ? xmlDocWebConfig.SelectSingleNode(
                    "//bs:configuration/bs:system.web/bs:compilation/bs:assemblies", nsMgr)
                : xmlDocWebConfig.SelectSingleNode("//configuration/system.web/compilation/assemblies",
                    nsMgr);
            if (assembliesNode == null)
            {
                // A freshly created assemblies element has no children, so every reference stays
                // in referencesToCheck and is appended.
                assembliesNode = CreateAssembliesNode(xmlDocWebConfig, nameSpaceUsed, nsMgr, nameSpace);
            }
            else
            {
                // if references exists - the first thing we need is to remove it from references
                // the second thing - update references to newly versioned
                CheckAssemblyReferencesExists(assembliesNode, references, referencesToCheck);
            }

            // if not all of the references have been added previously add only not presented previously
            if (referencesToCheck.Count == 0)
            {
                return false;
            }

            foreach (var assemblyToAdd in referencesToCheck)
            {
                XmlAttribute assemblyAttribute = xmlDocWebConfig.CreateAttribute(string.Empty, "assembly", string.Empty);

                // try to load the assembly
                try
                {
                    // Loading is used only to report assemblies that cannot be resolved; the add
                    // element below is appended whether or not the load succeeds.
                    var assembly = Assembly.Load(assemblyToAdd.Value);
                    if (assembly == null)
                    {
                        dte.ReportError("There was an error adding assembly references to your web.config file. Additional Information:\nCannot load assembly: " + assemblyToAdd.Value);
                    }

                }
                catch (Exception ex)
                {
                    dte.ReportError("There was an error adding assembly references to your web.config file. Additional Information:\n" + ex.Message);
                }

                XmlElement addAssemblyNode = xmlDocWebConfig.CreateElement(string.Empty, "add", nameSpace);
                assemblyAttribute.Value = assemblyToAdd.Value;
                addAssemblyNode.Attributes.Append(assemblyAttribute);
                assembliesNode.AppendChild(addAssemblyNode);
            }

            return referencesToCheck.Count > 0;
        }

        /// <summary>
        /// Removed those items from referencesRequired that exists in web.config, change value for them if needed.
        /// </summary>
        private static void CheckAssemblyReferencesExists(XmlNode asmNode, IDictionary<string, string> referencesRequired, IDictionary<string, string> referencesDontExists)
        {
            // Only add elements with a non-blank assembly attribute are considered; other
            // children, such as remove, clear or comments, are skipped.
            foreach (XmlNode node in asmNode.ChildNodes)
            {
                string asmName;
                if (!("add").Equals(node.Name, StringComparison.InvariantCultureIgnoreCase) || node.Attributes == null)
                {
                    continue;
                }

                var attribute = node.Attributes["assembly"];
                if (attribute == null || string.IsNullOrWhiteSpace(attribute.Value))
                {
                    continue;
                }

                asmName = attribute.Value.Split(new[] { ',' }, 2, StringSplitOptions.RemoveEmptyEntries)[0];
                foreach (var reference in referencesRequired.Where(reference => asmName.Equals(reference.Key, StringComparison.InvariantCultureIgnoreCase)))
                {
                    referencesDontExists.Remove(reference.Key);
                    attribute.Value = reference.Value;
                }
            }
        }

        /// <summary>
        /// Called only when no assemblies element was found; it reuses or creates system.web and
        /// compilation and always appends a new assemblies element.
        /// </summary>
        private static XmlNode CreateAssembliesNode(XmlDocument xmlDocWebConfig, bool nameSpaceUsed, XmlNamespaceManager nsMgr, string nameSpace)
        {
            var systemWebNode = FindOrCreateSystemWebNode(xmlDocWebConfig, nameSpaceUsed, nsMgr, nameSpace);

            var compilationNode = nameSpaceUsed
                ? xmlDocWebConfig.SelectSingleNode("//bs:configuration/bs:system.web/bs:compilation", nsMgr)
                : xmlDocWebConfig.SelectSingleNode("//configuration/system.web/compilation");

            if (compilationNode == null)
            {
                compilationNode = systemWebNode.AppendChild(xmlDocWebConfig.CreateElement(string.Empty, "compilation",
                    nameSpace));
            }

            return compilationNode.AppendChild(xmlDocWebConfig.CreateElement(string.Empty, "assemblies", nameSpace));
        }

        private static XmlNode FindOrCreateSystemWebNode(XmlDocument xmlDocWebConfig, bool nameSpaceUsed, XmlNamespaceManager nsMgr, string nameSpace)
        {
            // The configuration lookup runs first so that system.web has a parent to be appended
            // to when it is missing.
            var configNode = CreateConfigurationNode(xmlDocWebConfig, nameSpaceUsed, nsMgr, nameSpace);

            var systemWebNode = nameSpaceUsed
                                        ? xmlDocWebConfig.SelectSingleNode(
                                                "//bs:configuration/bs:system.web",
                                                nsMgr)
                                        : xmlDocWebConfig.SelectSingleNode("//configuration/system.web");
            if (systemWebNode == null)
            {
                systemWebNode = configNode.AppendChild(xmlDocWebConfig.CreateElement(string.Empty, "system.web",
                    nameSpace));
            }

            return systemWebNode;
        }

        private static XmlNode FindOrCreateSystemWebServerNode(XmlDocument xmlDocWebConfig, bool nameSpaceUsed, XmlNamespaceManager nsMgr, string nameSpace)
        {
            // Same lookup and creation pattern as for system.web, applied to system.webServer.
            var configNode = CreateConfigurationNode(xmlDocWebConfig, nameSpaceUsed, nsMgr, nameSpace);

            var systemWebNode = nameSpaceUsed
                                        ? xmlDocWebConfig.SelectSingleNode(
                                                "//bs:configuration/bs:system.webServer", nsMgr)
                                        : xmlDocWebConfig.SelectSingleNode("//configuration/system.webServer");
            if (systemWebNode == null)
            {
                systemWebNode = configNode.AppendChild(xmlDocWebConfig.CreateElement(string.Empty, "system.webServer",
                    nameSpace));
            }

            return systemWebNode;
        }

        private static XmlNode CreateConfigurationNode(XmlDocument xmlDocWebConfig, bool nameSpaceUsed, XmlNamespaceManager nsMgr, string nameSpace)
        {
            // The "//" query finds a configuration element at any depth; when one is found it is
            // returned as is.
            XmlNode configNode = nameSpaceUsed
                ? xmlDocWebConfig.SelectSingleNode("//bs:configuration", nsMgr)
                : xmlDocWebConfig.SelectSingleNode("//configuration");
            if (configNode == null)
            {
                configNode = xmlDocWebConfig.AppendChild(xmlDocWebConfig.CreateElement(string.Empty, "configuration",
                    nameSpace));
            }

            return configNode;
        }
    }

    /// <summary>
    /// Describes an element by name and attributes; it serves as the match template for existing
    /// handlers and as the input to CreateFromDescription when new ones are added.
    /// </summary>
    public class XmlNodeDescription : IXmlNodeDescription
    {
        public XmlNodeDescription(string name, IDictionary<string, string> attributes)
        {
            // A description needs a non-empty name and at least one attribute; the dictionary is
            // stored as given, so later changes by the caller show through Attributes.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("xml node name can't be null or empty");
            }
            if (attributes == null)
            {
                throw new ArgumentNullException("attributes");
            }
            if (attributes.Count < 1)
            {
                throw new ArgumentException("attributes dictionary is empty");
            }

            Name = name;
            Attributes = attributes;
        }

        public string Name { get; private set; }
        public IDictionary<string, string> Attributes { get; private set; }

        /// <summary>
        /// Example: name "add" with verb="*" and path="x" gives &lt;add verb="*" path="x" /&gt;;
        /// attributes appear in the dictionary's enumeration order and values are inserted as they
        /// are.
        /// </summary>
        public override string ToString()
        {
            Func<KeyValuePair<string, string>, string> keyPairToString = (kvp) => $"{kvp.Key}=\"{kvp.Value}\" ";

            return $"<{Name} {Attributes.Aggregate(new System.Text.StringBuilder(), (bld, pair) => bld.Append(keyPairToString(pair)))}/>";
        }
    }

    /// <summary>
    /// String converter for a property-grid dropdown that offers report class names found in the
    /// containing project, followed by report file entries; TypeConverter's default leaves the list
    /// non-exclusive, so free text can still be typed.
    /// </summary>
    public sealed class WebReportObjectConverter : StringConverter
    {
        public WebReportObjectConverter()
        {
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Any exception while scanning the project is written to the console and null is
            // returned in place of a values collection.
            try
            {
                // ITypeDescriptorContext is an IServiceProvider, so the context is passed straight
                // through to the project lookups.
                var reports = GetReportClassNamesFromProject(context);
                var rdlFiles = GetTemplatesFromProject(context);

                // A null result from either lookup counts as empty, so class names and file
                // entries are each optional.
                var accumulatedValues = reports == null ? new List<string>() : new List<string>(reports);
                if (rdlFiles != null)
                {
                    accumulatedValues.AddRange(rdlFiles);
                }
                return new StandardValuesCollection(accumulatedValues);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return null;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        /// <summary>
        /// The destination type is ignored: any value is returned as its ToString text, and null
        /// becomes the empty string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object val, Type destinationType)
        {
            if (val != null)
            {
                return val.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Collects, without duplicates, the full names of classes deriving from either of the two
        /// base types named in the calls below, searching every code file of the project that owns
        /// the edited item.
        /// </summary>
        private static IEnumerable<string> GetReportClassNamesFromProject( IServiceProvider provider )
        {
            if ( provider == null )
                return null;

            // Without a ProjectItem service in the context there is no project to search, and null
            // is returned.
            var item = provider.GetService( typeof( ProjectItem ) ) as ProjectItem;
            if ( item == null )
                return null;

            Project project = item.ContainingProject;
            var items = new List<string>();
            FindCodeElements( project.ProjectItems, items, new CodeElementFilterType( "GrapeCity.ActiveReports.SectionReport" ) );
            FindCodeElements( project.ProjectItems, items, new CodeElementFilterType( "GrapeCity.ActiveReports.PageReport" ) );
            return items;
        }

        /// <summary>
        /// Visits project items depth first, scanning each file's code model and then recursing
        /// into the item's own ProjectItems, which covers folders and dependent files.
        /// </summary>
        internal static void FindCodeElements( ProjectItems projectItems, IList<string> items, ICodeElementFilter filter )
        {
            if ( projectItems == null )
                return;

            foreach ( ProjectItem item in projectItems )
            {
                FileCodeModel fileCodeModel = item.FileCodeModel;
                if ( fileCodeModel != null )
                {
                    CodeElements codeElements = fileCodeModel.CodeElements;
                    if ( codeElements != null )
                    {
                        FindCodeElements( codeElements, items, filter );
                    }
                }
                FindCodeElements( item.ProjectItems, items, filter );
            }
        }

        /// <summary>
        /// Recurses through namespaces via Members and through every other element via Children, so
        /// nested namespaces and nested classes are reached.
        /// </summary>
        private static void FindCodeElements( CodeElements codeElements, IList<string> itemList, ICodeElementFilter filter )
        {
            if ( codeElements == null )
                return;

            foreach ( CodeElement element in codeElements )
            {
                if ( element == null )
                {
                    continue;
                }

                if ( filter.MatchFilter( element ) )
                {
                    string name = element.FullName;
                    // The same full name can be met more than once, for example a partial class
                    // split across files, and Contains keeps only its first occurrence.
                    if ( !itemList.Contains( name ) )
                    {
                        itemList.Add( name );
                    }
                }

                CodeElements children = null;
                try
                {
                    var ns = element as CodeNamespace;
                    // An exception while reading members or children is swallowed and leaves
                    // children null, which ends recursion for that element.
                    children = ns != null ? ns.Members : element.Children;
                }
                catch ( Exception )
                {
                }
                FindCodeElements( children, itemList, filter );
            }
        }

        /// <summary>
        /// Starts from the project's top-level items; AddTemplatesFromItem then descends into their
        /// children.
        /// </summary>
        private static IEnumerable<string> GetTemplatesFromProject( IServiceProvider provider )
        {
            if ( provider == null )
                return null;

            var item = provider.GetService( typeof( ProjectItem ) ) as ProjectItem;
            if ( item == null )
                return null;

            Project project = item.ContainingProject;
            if ( project.ProjectItems == null )
                return null;

            IList<string> strings = new List<string>();

            foreach ( ProjectItem i in project.ProjectItems )
            {
                AddTemplatesFromItem( project, i, strings );
            }

            return strings;
        }

        private static void AddTemplatesFromItem( Project project, ProjectItem item, ICollection<string> names )
        {
            if ( project == null )
                throw new ArgumentNullException( "project" );
            
            if ( item == null )
                return;

            // The extension check ignores case, so ".RDLX" is recognised as well as ".rdlx"; any
            // other item is not listed, but its children are still searched.
            string path = item.Properties.GetPropertyValueSafe( "FullPath" );
            string[] reportExts = new string[] { ".rpx", ".rdl", ".rdlx" };

            bool hasReport = false;
            foreach ( var reportExt in reportExts )
            {
                if ( Path.GetExtension( path ).Equals( reportExt, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    hasReport = true;
                    break;
                }
            }
            
            if ( !hasReport )
            {
                AddTemplatesFromChildren( project, item, names );
                return ;
            }

            // Example: a project path "C:\Proj\" is trimmed to "C:\Proj", so a report at
            // "C:\Proj\Reports\A.rdlx" gets the relative path "Reports\A.rdlx"; a file outside the
            // project folder keeps its full path.
            string rootPath = project.Properties.GetPropertyValueSafe( "FullPath" );
            string relPath = path;
            if ( !string.IsNullOrEmpty( rootPath ) )
            {
                string subPath = Path.GetDirectoryName( path );
                if ( !string.IsNullOrEmpty( subPath ) )
                {
                    rootPath = rootPath.TrimEnd( Path.DirectorySeparatorChar );
                    if ( subPath.StartsWith( rootPath ) )
                    {
                        relPath = path.Remove( 0, rootPath.Length ).TrimStart( '\\' );
                    }
                }
            }

            // The build action picks the entry's form: embedded resources get a "res: " manifest
            // name, other items "link: " or "file: ", and items without a build action "file: ".
            string value = item.Properties.GetPropertyValueSafe( "BuildAction" );
            if ( !string.IsNullOrEmpty( value ) )
            {
                if ( value == "EmbeddedResource" )
                {
                    // Manifest names depend on language: VB keeps only the file name ("A.rdlx"),
                    // C# turns folders into dots ("Reports.A.rdlx"); either is prefixed with the
                    // default namespace, e.g. "res: MyApp.Reports.A.rdlx". Other languages throw,
                    // and GetStandardValues catches it and returns null.
                    if ( project.CodeModel.Language == CodeModelLanguageConstants.vsCMLanguageVB )
                    {
                        relPath = new FileInfo( path ).Name;
                    }
                    else if ( project.CodeModel.Language == CodeModelLanguageConstants.vsCMLanguageCSharp )
                    {
                        relPath = relPath.Replace( '\\', '.' );
                    }
                    else
                        throw new ApplicationException( Resources.InvalidProjectExceptionMessage );

                    relPath = project.Properties.GetPropertyValueSafe( "DefaultNamespace" ) + '.' + relPath;
                    relPath = "res: " + relPath;
                }
                else
                {
                    bool isLink;
                    // An IsLink value that cannot be parsed leaves isLink false, so the entry is
                    // labelled "file: ".
                    bool.TryParse( item.Properties.GetPropertyValueSafe( "IsLink" ), out isLink );
                    relPath = ( isLink ? "link: " : "file: " ) + relPath;
                }
            }
            else
            {
                relPath = "file: " + relPath;
            }

            names.Add( relPath );

            // Children of a report item are scanned as well, so report files nested under another
            // item are listed too.
            AddTemplatesFromChildren(project, item, names);
        }

        private static void AddTemplatesFromChildren( Project p, ProjectItem parent, ICollection<string> names )
        {
            if ( parent != null && parent.ProjectItems != null )
            {
                foreach ( ProjectItem i in parent.ProjectItems )
                {
                    AddTemplatesFromItem( p, i, names );
                }
            }
        }
    }

    /// <summary>
    /// Matches code elements that are classes deriving from a given full type name; the cast to
    /// CodeType runs only after Kind has been checked as a class.
    /// </summary>
    class CodeElementFilterType : ICodeElementFilter
    {
        /// <summary>
        /// Full name of the base type, compared against each class through get_IsDerivedFrom.
        /// </summary>
        readonly string _fullTypeName;

        public CodeElementFilterType( string fullTypeName )
        {
            _fullTypeName = fullTypeName;
        }

        public virtual bool MatchFilter( CodeElement codeElement )
        {
            return codeElement.Kind == vsCMElement.vsCMElementClass && ((CodeType)codeElement).get_IsDerivedFrom( _fullTypeName );
        }
    }
}
