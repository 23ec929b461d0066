/*
 * Reads ReportItem child elements of a section into a ReportItemsConfigurationDictionary of names
 * and types. Only direct children named exactly ReportItem are considered. Each needs non-empty
 * Name and Type attributes and a type that resolves; otherwise it is skipped without error, and
 * the dictionary is built with the two-argument constructor.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
	sealed class ReportItemsConfigurationSectionHandler : IConfigurationSectionHandler
	{
		object IConfigurationSectionHandler.Create(object parent, object configContext, XmlNode section)
		{
			var names = new List<string>();
			var types = new List<Type>();

			foreach (XmlNode node in section.SelectNodes(("ReportItem")))
			{
				var nameAttribute = node.Attributes["Name"];
				var typeAttribute = node.Attributes["Type"];
				if (IsValidAttribute(nameAttribute) && IsValidAttribute(typeAttribute))
				{
					var type = Type.GetType(typeAttribute.Value, throwOnError: false);
					if (type != null)
					{
						names.Add(nameAttribute.Value);
						types.Add(type);
					}
				}
			}

			return new ReportItemsConfigurationDictionary(names.ToArray(), types.ToArray());
		}

		private static bool IsValidAttribute(XmlAttribute attribute)
		{
			return (attribute != null) && !string.IsNullOrEmpty(attribute.Value);
		}
	}
}
