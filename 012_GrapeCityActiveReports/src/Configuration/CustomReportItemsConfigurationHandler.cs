/*
 * Builds a ReportItemsConfigurationDictionary that pairs report item names with resolved types
 * from add and clear child elements, matching element and attribute names case-insensitively.
 * Elements are applied in order into two parallel lists that stay index-aligned.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
	class CustomReportItemsConfigurationHandler : IConfigurationSectionHandler
	{
		const string ElementAdd = "add";
		const string ElementClear = "clear";

		const string AttrName = "name";
		const string AttrType = "type";

		public object Create(object parent, object configContext, XmlNode section)
		{
			if (!(section is XmlElement))
				return null;

			// Stays true unless a clear element appears; after any clear it is false, and the flag
			// is passed to the dictionary.
			bool reportItemLookupReset = true;
			var names = new List<string>();
			var types = new List<Type>();

			foreach (XmlNode node in section)
			{
				if (node.NodeType != XmlNodeType.Element)
					continue;

				string elementName = node.Name.ToLowerInvariant();

				switch (elementName)
				{
					case ElementClear:
						{
							names.Clear();
							types.Clear();
							reportItemLookupReset = false;
						}
						break;
					case ElementAdd:
						{
							string name = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrName);
							string typeName = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrType);

							if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(typeName))
							{
								// A type name that does not resolve is skipped without error, so
								// names and types are only added together, on success.
								var type = Type.GetType(typeName, false);
								if (type != null)
								{
									names.Add(name);
									types.Add(type);
								}
							}
						}
						break;
					default:
						throw new ConfigurationErrorsException("Unknown element '" + node.Name + "' in <" + section.Name + ">.");
				}
			}

			return new ReportItemsConfigurationDictionary(names.ToArray(), types.ToArray(), reportItemLookupReset);
		}
	}
}
