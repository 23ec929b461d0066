/*
 * Reads the newer custom report item section, the DesignComponents node, into a
 * CustomDesignerConfigurationDictionary. Each add element with non-empty name and type attributes
 * whose type resolves contributes one designer. A clear element discards the entries read so far
 * and also keeps the built-in defaults from being prepended. Any other element name raises
 * ConfigurationErrorsException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Configuration
{
    internal sealed class NewReportItemDesignerExtensionsConfigurationHandler : IConfigurationSectionHandler
    {
        private const string ElementAdd = "add";
        private const string ElementClear = "clear";
        private const string ElementRuntimeComponents = "RuntimeComponents";
        private const string ElementDesignComponents = "DesignComponents";
        private const string AttrName = "name";
        private const string AttrType = "type";
        private const string AttrToolboxIcon = "toolboxIcon";

        public object Create(object parent, object configContext, XmlNode section)
        {
            // A null or non-element section returns null, which makes DesignReportingConfiguration
            // try the legacy section.
            if (!(section is XmlElement))
            {
                return null;
            }
            var configList = new List<CustomDesignerConfig>();
            // Stays true unless a clear element appears; at the end it decides whether
            // GetDefaultConfigs comes first.
            bool append = true;
            foreach (XmlNode node in section)
            {
				if (node.NodeType == XmlNodeType.Element)
				{
                    string name = node.Name.ToLowerInvariant();
					switch (name)
					{
						// Example: <add name="A" .../><clear/><add name="B" .../> leaves only B,
						// with no defaults.
						case ElementClear:
                            configList.Clear();
							append = false;
							break;
						case ElementAdd:
							string itemName = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrName);
							string itedalteVik = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrType);
							string toolboxIcon = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrToolboxIcon);
                            if (!string.IsNullOrEmpty(itemName) && !string.IsNullOrEmpty(itedalteVik))
                            {
								// With throwOnError false an unresolvable name gives null, so the
								// entry is dropped silently; toolboxIcon may be null when that
								// attribute is missing.
								var componentType = Type.GetType(itedalteVik, false);
                                if (componentType != null)
                                {
                                    configList.Add(new CustomDesignerConfig(itemName, componentType, toolboxIcon, null, true));
                                }
                            }
							break;
						default:
							throw new ConfigurationErrorsException("Unknown element '" + node.Name + "' in <" + section.Name + ">.");
					}
				}
			}
            // Without clear, the eight defaults come first, followed by the added entries in
            // document order.
            var combinedList = append ? DesignReportingConfiguration.GetDefaultConfigs().Concat(configList) : configList;
            return new CustomDesignerConfigurationDictionary(combinedList);
        }
    }
}
