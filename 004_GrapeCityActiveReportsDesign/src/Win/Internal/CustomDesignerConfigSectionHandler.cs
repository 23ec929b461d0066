/*
 * Parses a configuration section of add and clear child elements into a
 * CustomDesignerConfigurationDictionary. Elements are handled in document order, and non-element
 * nodes such as comments are ignored. Any other element name raises a configuration error. Unless
 * a clear element appears, the built-in defaults from DesignConfigurationManager precede the
 * parsed entries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Design.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class CustomDesignerConfigSectionHandler : IConfigurationSectionHandler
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
			if (!(section is XmlElement)) return null;
			var configList = new List<CustomDesignerConfig>();
			var collectDefaults = true;
			foreach (XmlNode node in section)
			{
				if (node.NodeType == XmlNodeType.Element)
				{
					switch (node.Name.ToLowerInvariant())
					{
						// Clear discards the entries added so far and drops the defaults, so only
						// adds after the last clear survive.
						case ElementClear:
							configList.Clear();
							collectDefaults = false;
							break;
						case ElementAdd:
							var name = XmlAttributeLookup.FindAttributeIgnoreCase(node.Attributes, AttrName);
							var type = XmlAttributeLookup.FindAttributeIgnoreCase(node.Attributes, AttrType);
							var iconPath = XmlAttributeLookup.FindAttributeIgnoreCase(node.Attributes, AttrToolboxIcon);
							if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(type))
							{
								// With throwOnError false, an unfound type gives null, so that
								// entry is skipped silently, as are entries missing a name or
								// type.
								var designerType = Type.GetType(type, false);
								if (designerType != null)
									configList.Add(new CustomDesignerConfig(name, designerType, iconPath));
							}
							break;
						default:
							throw new ConfigurationErrorsException($"Unknown element '{node.Name}' in <{section.Name}>.");
					}
				}
			}
			// Because the defaults come first, a parsed entry sharing a name or designer type
			// overwrites the default in the dictionary's maps.
			return new CustomDesignerConfigurationDictionary(
				collectDefaults
				? DesignConfigurationManager.GetDefaultConfigs().Concat(configList)
				: configList);
		}
	}
}
