/*
 * Converts a legacy ActiveReports XML configuration string into the current layout: a
 * Configuration root holding an ActiveReportsConfig section and an ActiveReportsConfig.Desktop
 * section. ModifyConfig builds that empty skeleton. It first copies across any sections the input
 * already holds in the current format, then walks the input root's children and hands each
 * recognized legacy section to one converter method. Every converter writes into the shared target
 * document and returns early if its destination section already exists, so whatever reaches a
 * section first wins. The result is the serialized document, preceded by the input's XML
 * declaration when it had one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Modifies an older ActiveReports XML config file to fit with the current format.
    /// </summary>
    public static class ConfigProcessor
    {
        #region Methods
        /// <summary>
        /// Modifies a configuration file to fit with the current ActiveReports format.
        /// </summary>
        /// <param name="content">The string containing the old configuration information.</param>
        /// <returns>The string containing the modified configuration information.</returns>
        public static string ModifyConfig(string content)
        {
            // The try only translates XML parse errors from either Parse call; any other exception
            // raised by the converters passes through unchanged.
            try
            {
                // The skeleton gives CheckNewConfiguration and every converter fixed parents to
                // add into: runtime sections go under ActiveReportsConfig, and designer and wizard
                // sections go under ActiveReportsConfig.Desktop. Parsing content throws
                // XmlException for empty or malformed input, which is caught below; after a
                // successful parse config.Root is non-null.
                XDocument newConfig =
                    XDocument.Parse("<Configuration>\r\n<ActiveReportsConfig>\r\n</ActiveReportsConfig>\r\n<ActiveReportsConfig.Desktop>\r\n</ActiveReportsConfig.Desktop>\r\n</Configuration>"),
                          config = XDocument.Parse(content);
                // The declaration is copied so the output keeps the input's version, encoding and
                // standalone values; when the input has no declaration, none is written.
                if (config.Declaration != null)
                {
                    newConfig.Declaration = new XDeclaration(config.Declaration);
                }

                // This must run before the legacy loop. The converters skip a section that already
                // exists, so current-format sections present in the input take precedence over
                // sections converted from legacy data.
                CheckNewConfiguration(newConfig, config);

                // Only direct children of the input root are inspected; children with unrecognized
                // names are ignored.
                foreach (XElement setting in config.Root.Elements())
                {
                    // Sections without child elements have nothing to convert and are skipped, so
                    // an empty legacy section never creates an empty target section.
                    if (setting.HasElements)
                    {
                        string settingType = setting.Name.ToString();
                        // Name comparisons are ordinal and case-sensitive, so a differently cased
                        // name such as "extensions" is not matched.
                        if (settingType == "Extensions")
                        {
                            // Each Extensions child is dispatched by its exact name. A second
                            // child with the same name is also dispatched, but its converter
                            // returns early because the first call already created the target
                            // section.
                            foreach (XElement subSetting in setting.Elements())
                            {
                                if (subSetting.HasElements)
                                {
                                    string subSettingType = subSetting.Name.ToString();
                                    // Subsection names not listed here are ignored.
                                    switch (subSettingType)
                                    {
                                        case "Data":
                                            DataProvidersConvert(subSetting, newConfig);
                                            break;
                                        case "FontFactory":
                                            FontSettingsConvert(subSetting, newConfig);
                                            break;
                                        case "MapTileProviders":
                                            MapTileProvidersConvert(subSetting, newConfig);
                                            break;
                                        // ReportItems feeds a CustomReportItems section under
                                        // ActiveReportsConfig, while ReportItemDesigner feeds a
                                        // separate CustomReportItems section under
                                        // ActiveReportsConfig.Desktop, so neither blocks the
                                        // other.
                                        case "ReportItems":
                                            ReportItemsConvert(subSetting, newConfig);
                                            break;
                                        case "ReportItemDesigner":
                                            ReportItemDesignerConvert(subSetting, newConfig);
                                            break;
                                    }
                                }
                            }
                        }
                        else if (settingType == "ReportTypes")
                        {
                            // ReportTypes and DataSourceTypes are read from the input root itself,
                            // not from inside Extensions.
                            ReportWizardReportTypesConvert(setting, newConfig);
                        }
                        else if (settingType == "DataSourceTypes")
                        {
                            ReportWizardDataSourceTypesConvert(setting, newConfig);
                        }
                        else if (settingType == "appSettings")
                        {
                            // appSettings entries are split between both target sections by their
                            // key; see SettingsConvert.
                            SettingsConvert(setting, newConfig);
                        }
                    }
                }
                // XDocument.ToString leaves out the declaration, so it is prepended explicitly;
                // the null-conditional contributes nothing when no declaration was copied.
                return newConfig.Declaration?.ToString() + newConfig.ToString();
            }
            catch (XmlException ex)
            {
                // The original exception is kept as the inner exception, so its line and position
                // details stay available to the caller.
                throw new InvalidOperationException("Failed to parse configuration: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Converts the old DataProviders section of an ActiveReports config file to the current format.
        /// </summary>
        /// <param name="config">The element containing the old DataProviders config data.</param>
        /// <param name="newConfig">The document receiving the converted DataProviders config data.</param>
        public static void DataProvidersConvert(XElement config, XDocument newConfig)
        {
            // Returns without changes when a DataProviders section already exists, whether
            // CheckNewConfiguration copied it or an earlier Data subsection created it.
            if (newConfig.Root.Element("ActiveReportsConfig").Elements().Any(section => section.Name == "DataProviders"))
            {
                return;
            }

            // The section is created before the loop, so it exists even when no Extension
            // qualifies, which leaves an empty DataProviders element.
            newConfig.Root.Element("ActiveReportsConfig").Add(new XElement("DataProviders"));
            // Descendants searches at any depth, so Extension elements nested inside other
            // elements are found too.
            foreach (XElement element in config.Descendants())
            {
                IEnumerable<XAttribute> attributes = element.Attributes();
                if (element.Name == "Extension")
                {
                    if (attributes.Any(attr => attr.Name == "Name"))
                    {
                        if (attributes.Any(attr => attr.Name == "Type"))
                        {
                            // All three attributes are required, and an Extension lacking any of
                            // them is dropped silently. Example: Extension Name="A" Type="T"
                            // DisplayName="D" becomes add name="A" type="T" displayName="D".
                            if (attributes.Any(attr => attr.Name == "DisplayName"))
                            {
                                newConfig.Root.Element("ActiveReportsConfig").Element("DataProviders").Add(
                                    new XElement("add", new XAttribute("name", element.Attribute("Name").Value),
                                                        new XAttribute("type", element.Attribute("Type").Value),
                                                        new XAttribute("displayName", element.Attribute("DisplayName").Value)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the old FontFactory section of an ActiveReports config file to the current FontSettings format.
        /// </summary>
        /// <param name="config">The element containing the old FontFactory config data.</param>
        /// <param name="newConfig">The document receiving the converted FontSettings config data.</param>
        public static void FontSettingsConvert(XElement config, XDocument newConfig)
        {
            // Returns early when FontSettings already exists, so only the first FontFactory source
            // is converted.
            if (newConfig.Root.Element("ActiveReportsConfig").Elements().Any(section => section.Name == "FontSettings"))
            {
                return;
            }

            newConfig.Root.Element("ActiveReportsConfig").Add(new XElement("FontSettings"));
            // Unlike the other converters, this reads only the direct children of FontFactory, so
            // font entries nested deeper are not converted.
            IEnumerable<XElement> subElement = config.Elements();
            // Each container is created before the loop, and only if at least one entry of that
            // kind exists, so the Add calls in the loop always find their parent. Container order
            // in the output follows this sequence, not the input order.
            if (subElement.Any(fontSettingType => fontSettingType.Name == "AddFolder"))
            {
                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Add(new XElement("FontFolders"));
            }

            if (subElement.Any(fontSettingType => fontSettingType.Name == "Substitute"))
            {
                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Add(new XElement("FontSubstitutions"));
            }

            if (subElement.Any(fontSettingType => fontSettingType.Name == "SetFallbackFont"))
            {
                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Add(new XElement("FallbackFonts"));
            }

            if (subElement.Any(fontSettingType => fontSettingType.Name == "AddFontLink"))
            {
                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Add(new XElement("FontLinks"));
            }

            if (subElement.Any(fontSettingType => fontSettingType.Name == "AddEudcFont"))
            {
                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Add(new XElement("EudcFonts"));
            }

            if (subElement.Any(fontSettingType => fontSettingType.Name == "DefaultEudcFont"))
            {
                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Add(new XElement("DefaultEudcFonts"));
            }

            // Entries keep their input order within each container; children with any other name
            // are ignored.
            foreach (XElement element in subElement)
            {
                IEnumerable<XAttribute> attributes = element.Attributes();
                switch (element.Name.ToString())
                {
                    case "AddFolder":
                    {
                        // Both Path and Recurse are required; the Recurse text is copied as is,
                        // without checking that it is a boolean.
                        if (attributes.Any(attr => attr.Name == "Path"))
                        {
                            if (attributes.Any(attr => attr.Name == "Recurse"))
                            {
                                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Element("FontFolders").Add(
                                    new XElement("add", new XAttribute("path", element.Attribute("Path").Value),
                                                        new XAttribute("recurse", element.Attribute("Recurse").Value)));
                            }
                        }

                        break;
                    }

                    // Font maps to from and To maps to to. For example, Substitute Font="A" To="B"
                    // becomes add from="A" to="B"; an entry missing either attribute is dropped.
                    case "Substitute":
                        if (attributes.Any(attr => attr.Name == "Font"))
                        {
                            if (attributes.Any(attr => attr.Name == "To"))
                            {
                                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Element("FontSubstitutions").Add(
                                    new XElement("add", new XAttribute("from", element.Attribute("Font").Value),
                                                        new XAttribute("to", element.Attribute("To").Value)));
                            }
                        }

                        break;
                    // Only Font is required; any other attribute on the element is not carried
                    // over.
                    case "SetFallbackFont":
                        if (attributes.Any(attr => attr.Name == "Font"))
                        {
                            newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Element("FallbackFonts").Add(
                                new XElement("add", new XAttribute("font", element.Attribute("Font").Value)));
                        }

                        break;
                    // Font and List are both required, and the List value is copied verbatim.
                    case "AddFontLink":
                        if (attributes.Any(attr => attr.Name == "Font"))
                        {
                            if (attributes.Any(attr => attr.Name == "List"))
                            {
                                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Element("FontLinks").Add(
                                    new XElement("add", new XAttribute("font", element.Attribute("Font").Value),
                                                        new XAttribute("list", element.Attribute("List").Value)));
                            }
                        }

                        break;
                    // Font and File are both required and keep their meaning under lower-case
                    // names.
                    case "AddEudcFont":
                        if (attributes.Any(attr => attr.Name == "Font"))
                        {
                            if (attributes.Any(attr => attr.Name == "File"))
                            {
                                newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Element("EudcFonts").Add(
                                    new XElement("add", new XAttribute("font", element.Attribute("Font").Value),
                                                        new XAttribute("file", element.Attribute("File").Value)));
                            }
                        }

                        break;
                    // Only File is required, and the resulting add element carries just a file
                    // attribute.
                    case "DefaultEudcFont":
                        if (attributes.Any(attr => attr.Name == "File"))
                        {
                            newConfig.Root.Element("ActiveReportsConfig").Element("FontSettings").Element("DefaultEudcFonts").Add(
                                new XElement("add", new XAttribute("file", element.Attribute("File").Value)));
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Converts the old MapTileProviders section of an ActiveReports config file to the current format.
        /// </summary>
        /// <param name="config">The element containing the old MapTileProviders config data.</param>
        /// <param name="newConfig">The document receiving the converted MapTileProviders config data.</param>
        public static void MapTileProvidersConvert(XElement config, XDocument newConfig)
        {
            // Returns early when MapTileProviders already exists, so only the first source section
            // is converted.
            if (newConfig.Root.Element("ActiveReportsConfig").Elements().Any(section => section.Name == "MapTileProviders"))
            {
                return;
            }

            newConfig.Root.Element("ActiveReportsConfig").Add(new XElement("MapTileProviders"));
            // Descendants finds MapTileProvider elements at any depth under the source section.
            foreach (XElement element in config.Descendants())
            {
                IEnumerable<XAttribute> attributes = element.Attributes();
                if (element.Name == "MapTileProvider")
                {
                    if (attributes.Any(attr => attr.Name == "Name"))
                    {
                        // Name and DisplayName are required, but Type is optional.
                        if (attributes.Any(attr => attr.Name == "DisplayName"))
                        {
                            // A missing Type becomes type="" rather than causing the provider to
                            // be dropped.
                            XElement newMapProvider = new XElement("add", new XAttribute("name", element.Attribute("Name").Value),
                                                                          new XAttribute("displayName", element.Attribute("DisplayName").Value),
                                                                          new XAttribute("type", element.Attribute("Type")?.Value ?? string.Empty));
                            // The Settings child is attached under the new add element with its
                            // original element names and content. LINQ to XML copies an element
                            // that already has a parent when it is added elsewhere, so the input
                            // tree is not moved.
                            XElement settings = element.Element("Settings");
                            if (element.Descendants().Any(setting => setting.Name == "Settings"))
                            {
                                // A Settings element with no content below it is left out.
                                if (settings.Descendants().Any())
                                {
                                    newMapProvider.Add(settings);
                                }
                            }

                            // The provider is appended whether or not Settings were attached.
                            newConfig.Root.Element("ActiveReportsConfig").Element("MapTileProviders").Add(newMapProvider);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the old ReportItems section of an ActiveReports config file to the current CustomReportItems format.
        /// </summary>
        /// <param name="config">The element containing the old ReportItems config data.</param>
        /// <param name="newConfig">The document receiving the converted CustomReportItems config data.</param>
        public static void ReportItemsConvert(XElement config, XDocument newConfig)
        {
            // Returns early if the runtime CustomReportItems exists, for example when
            // CheckNewConfiguration copied it from the input.
            if (newConfig.Root.Element("ActiveReportsConfig").Elements().Any(section => section.Name == "CustomReportItems"))
            {
                return;
            }

            newConfig.Root.Element("ActiveReportsConfig").Add(new XElement("CustomReportItems"));
            // RuntimeComponents is created unconditionally, so it exists, empty, when no
            // ReportItem qualifies.
            newConfig.Root.Element("ActiveReportsConfig").Element("CustomReportItems").Add(new XElement("RuntimeComponents"));
            foreach (XElement element in config.Descendants())
            {
                IEnumerable<XAttribute> attributes = element.Attributes();
                if (element.Name == "ReportItem")
                {
                    if (attributes.Any(attr => attr.Name == "Name"))
                    {
                        // Name and Type are both required; any other attribute, such as
                        // BitmapResource, is not carried into the runtime entry.
                        if (attributes.Any(attr => attr.Name == "Type"))
                        {
                            newConfig.Root.Element("ActiveReportsConfig").Element("CustomReportItems").Element("RuntimeComponents").Add(
                                new XElement("add", new XAttribute("name", element.Attribute("Name").Value),
                                                    new XAttribute("type", element.Attribute("Type").Value)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the old ReportItemDesigner section of an ActiveReports config file to the current CustomReportItems format.
        /// </summary>
        /// <param name="config">The element containing the old ReportItemDesigner config data.</param>
        /// <param name="newConfig">The document receiving the converted CustomReportItems config data.</param>
        public static void ReportItemDesignerConvert(XElement config, XDocument newConfig)
        {
            // Checks only the Desktop section, so a runtime CustomReportItems does not stop this
            // conversion.
            if (newConfig.Root.Element("ActiveReportsConfig.Desktop").Elements().Any(section => section.Name == "CustomReportItems"))
            {
                return;
            }

            newConfig.Root.Element("ActiveReportsConfig.Desktop").Add(new XElement("CustomReportItems"));
            // DesignComponents is created unconditionally, so it exists even if no item qualifies.
            newConfig.Root.Element("ActiveReportsConfig.Desktop").Element("CustomReportItems").Add(new XElement("DesignComponents"));
            foreach (XElement element in config.Descendants())
            {
                IEnumerable<XAttribute> attributes = element.Attributes();
                if (element.Name == "ReportItem")
                {
                    if (attributes.Any(attr => attr.Name == "Name"))
                    {
                        if (attributes.Any(attr => attr.Name == "Type"))
                        {
                            // BitmapResource is required as well and is renamed toolboxIcon; an
                            // item lacking any of the three attributes is dropped.
                            if (attributes.Any(attr => attr.Name == "BitmapResource"))
                            {
                                newConfig.Root.Element("ActiveReportsConfig.Desktop").Element("CustomReportItems").Element("DesignComponents").Add(
                                    new XElement("add", new XAttribute("name", element.Attribute("Name").Value),
                                                        new XAttribute("type", element.Attribute("Type").Value),
                                                        new XAttribute("toolboxIcon", element.Attribute("BitmapResource").Value)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the old ReportTypes section of an ActiveReports config file to the current ReportWizardReportTypes format.
        /// </summary>
        /// <param name="config">The element containing the old ReportTypes config data.</param>
        /// <param name="newConfig">The document receiving the converted ReportWizardReportTypes config data.</param>
        public static void ReportWizardReportTypesConvert(XElement config, XDocument newConfig)
        {
            // Returns early when ReportWizardReportTypes already exists in the Desktop section.
            if (newConfig.Root.Element("ActiveReportsConfig.Desktop").Elements().Any(section => section.Name == "ReportWizardReportTypes"))
            {
                return;
            }

            newConfig.Root.Element("ActiveReportsConfig.Desktop").Add(new XElement("ReportWizardReportTypes"));
            foreach (XElement element in config.Descendants())
            {
                if (element.Name == "ReportType")
                {
                    // Only the Name attribute is carried over; other attributes on ReportType are
                    // dropped, and entries without Name are skipped.
                    if (element.Attributes().Any(attr => attr.Name == "Name"))
                    {
                        newConfig.Root.Element("ActiveReportsConfig.Desktop").Element("ReportWizardReportTypes").Add(
                            new XElement("add", new XAttribute("name", element.Attribute("Name").Value)));
                    }
                }
            }
        }

        /// <summary>
        /// Converts the old DataSourceTypes section of an ActiveReports config file to the current ReportWizardDataSourceTypes format.
        /// </summary>
        /// <param name="config">The element containing the old DataSourceTypes config data.</param>
        /// <param name="newConfig">The document receiving the converted ReportWizardDataSourceTypes config data.</param>
        public static void ReportWizardDataSourceTypesConvert(XElement config, XDocument newConfig)
        {
            // Returns early when ReportWizardDataSourceTypes already exists in the Desktop
            // section.
            if (newConfig.Root.Element("ActiveReportsConfig.Desktop").Elements().Any(section => section.Name == "ReportWizardDataSourceTypes"))
            {
                return;
            }

            newConfig.Root.Element("ActiveReportsConfig.Desktop").Add(new XElement("ReportWizardDataSourceTypes"));
            foreach (XElement element in config.Descendants())
            {
                if (element.Name == "DataSourceType")
                {
                    // As with report types, only Name is kept, and entries without it are skipped.
                    if (element.Attributes().Any(attr => attr.Name == "Name"))
                    {
                        newConfig.Root.Element("ActiveReportsConfig.Desktop").Element("ReportWizardDataSourceTypes").Add(
                            new XElement("add", new XAttribute("name", element.Attribute("Name").Value)));
                    }
                }
            }
        }

        /// <summary>
        /// Converts the old app settings section of an ActiveReports config file to the current Settings format.
        /// </summary>
        /// <param name="config">The element containing the old app settings config data.</param>
        /// <param name="newConfig">The document receiving the converted Settings config data.</param>
        public static void SettingsConvert(XElement config, XDocument newConfig)
        {
            // Returns if Settings exists in either section. A current-format Settings copied into
            // just one section therefore stops all appSettings conversion, including keys meant
            // for the other section.
            if (newConfig.Root.Element("ActiveReportsConfig").Elements().Any(section => section.Name == "Settings") ||
                newConfig.Root.Element("ActiveReportsConfig.Desktop").Elements().Any(section => section.Name == "Settings"))
            {
                return;
            }

            // Descendants covers every element at any depth; entries are matched only by their key
            // attribute, not by element name.
            IEnumerable<XElement> settings = config.Descendants();
            // Each Settings container is created only when at least one key belongs to that
            // section, so AddSetting always finds its target.
            if (settings.Any(setting => ARSettings.Any(x => x == setting.Attribute("key")?.Value)))
            {
                newConfig.Root.Element("ActiveReportsConfig").Add(new XElement("Settings"));
            }

            if (settings.Any(setting => ARDesktopSettings.Any(x => x == setting.Attribute("key")?.Value)))
            {
                newConfig.Root.Element("ActiveReportsConfig.Desktop").Add(new XElement("Settings"));
            }

            foreach (XElement setting in settings)
            {
                // Runtime keys keep their exact name in ActiveReportsConfig. Contains returns
                // false for null, so an element without a key never reaches the
                // Attribute("key").Value call below.
                if (ARSettings.Contains(setting.Attribute("key")?.Value))
                {
                    AddSetting(setting, newConfig, setting.Attribute("key").Value, false);
                }
                else if (setting.Attribute("key")?.Value == ARDesktopSettings[0])
                {
                    AddSetting(setting, newConfig, "Viewer." + ARDesktopSettings[0], true);
                }
                else if (setting.Attribute("key")?.Value == ARDesktopSettings[1])
                {
                    AddSetting(setting, newConfig, "Viewer." + ARDesktopSettings[1], true);
                }
                else if (setting.Attribute("key")?.Value == ARDesktopSettings[2])
                {
                    AddSetting(setting, newConfig, "Designer." + ARDesktopSettings[2], true);
                }
                else if (setting.Attribute("key")?.Value == ARDesktopSettings[3])
                {
                    // Example: key="EnableOleObject" (index 3) becomes
                    // key="Designer.Toolbox.EnableOleObject" in the Desktop Settings.
                    AddSetting(setting, newConfig, "Designer.Toolbox." + ARDesktopSettings[3], true);
                }
                else if (setting.Attribute("key")?.Value == ARDesktopSettings[4])
                {
                    AddSetting(setting, newConfig, "Designer.Toolbox." + ARDesktopSettings[4], true);
                }
                else if (setting.Attribute("key")?.Value == ARDesktopSettings[5])
                {
                    AddSetting(setting, newConfig, "Designer.Toolbox." + ARDesktopSettings[5], true);
                }
                else if (setting.Attribute("key")?.Value == ARDesktopSettings[6])
                {
                    AddSetting(setting, newConfig, "Designer.Toolbox." + ARDesktopSettings[6], true);
                }
                else if (setting.Attribute("key")?.Value == ARDesktopSettings[7])
                {
                    // Example: key="ShowReportsLibrary" (index 7) becomes
                    // key="Designer.Controls.ShowReportsLibrary".
                    AddSetting(setting, newConfig, "Designer.Controls." + ARDesktopSettings[7], true);
                }
                else if (setting.Attribute("key")?.Value == ARDesktopSettings[8])
                {
                    AddSetting(setting, newConfig, "Designer.Controls." + ARDesktopSettings[8], true);
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Adds a settings element to the settings section of the configuration.
        /// </summary>
        /// <param name="setting">The settings element containing the setting to be added.</param>
        /// <param name="newConfig">The config to add the setting to.</param>
        /// <param name="name">The name to use for the setting.</param>
        /// <param name="isDesktop">A boolean indicating whether or not the setting should be added to the Desktop section.</param>
        private static void AddSetting(XElement setting, XDocument newConfig, string name, bool isDesktop)
        {
            // The chosen section must already contain a Settings element; SettingsConvert creates
            // it before calling here.
            if (isDesktop)
            {
                // A missing value attribute becomes value="", so the key is kept with an empty
                // value rather than dropped.
                newConfig.Root.Element("ActiveReportsConfig.Desktop").Element("Settings").Add(
                    new XElement("add", new XAttribute("key", name),
                                        new XAttribute("value", setting.Attribute("value")?.Value ?? string.Empty)));
            }
            else
            {
                newConfig.Root.Element("ActiveReportsConfig").Element("Settings").Add(
                    new XElement("add", new XAttribute("key", name),
                                        new XAttribute("value", setting.Attribute("value")?.Value ?? string.Empty)));
            }
        }

        /// <summary>
        /// Copies the sections that the input already holds in the current format into the new
        /// document. It looks for ActiveReportsConfig and ActiveReportsConfig.Desktop only as
        /// direct children of the input root; an absent section yields null and is skipped.
        /// </summary>
        private static void CheckNewConfiguration(XDocument newConfig, XDocument oldConfig)
        {
            // The null-conditional with ?? false treats a missing section the same as an empty
            // one.
            if (oldConfig.Root.Element("ActiveReportsConfig")?.Elements().Any() ?? false)
            {
                // Only these child names are copied from the runtime section; any other child is
                // left behind.
                string[] voiceType =
                    new string[] { "DataProviders", "FontSettings", "MapTileProviders", "CustomReportItems", "Settings" };
                foreach (XElement setting in oldConfig.Root.Element("ActiveReportsConfig").Elements())
                {
                    // Sections without child elements are skipped, so an empty section in the
                    // input does not block the matching legacy converter.
                    if (voiceType.Contains(setting.Name.ToString()) && setting.HasElements)
                    {
                        // The XElement copy constructor makes a deep copy in input order; two
                        // same-named sections in the input are both copied.
                        newConfig.Root.Element("ActiveReportsConfig").Add(new XElement(setting));
                    }
                }
            }

            if (oldConfig.Root.Element("ActiveReportsConfig.Desktop")?.Elements().Any() ?? false)
            {
                // ReportDesignerAiProviders has no legacy converter here, so it reaches the output
                // only through this copy.
                string[] voice =
                    new string[] { "ReportWizardReportTypes", "ReportWizardDataSourceTypes",
                    "ReportDesignerAiProviders", "CustomReportItems", "Settings" };
                foreach (XElement setting in oldConfig.Root.Element("ActiveReportsConfig.Desktop").Elements())
                {
                    if (voice.Contains(setting.Name.ToString()) && setting.HasElements)
                    {
                        newConfig.Root.Element("ActiveReportsConfig.Desktop").Add(new XElement(setting));
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Keys of appSettings entries carried unchanged into ActiveReportsConfig/Settings;
        /// matching against them is exact and case-sensitive.
        /// </summary>
        internal static string[] ARSettings =
            new string[] { "ScriptExecutionPolicy", "LineBreakingAlgorithm", "SkipReportValidation", "EnableLegacyDeserialization", "EnableBinaryFormatterDeserialization", "LaunchDataSourceWizardWithCustomProviders" };

        /// <summary>
        /// SettingsConvert refers to these entries by index, 0 through 8, to choose each key's
        /// prefix, so reordering or inserting entries changes which prefix a key gets.
        /// </summary>
        internal static string[] ARDesktopSettings = new string[] {
            "EnableFontSmoothing", "PrintDialogStyle", "AutoInvokeDataRegionWizard",
            "EnableOleObject", "EnableMatrix", "EnableChartClassic", "EnableChart",
            "ShowReportsLibrary", "ReportPartsDirectory" };
    }
}
