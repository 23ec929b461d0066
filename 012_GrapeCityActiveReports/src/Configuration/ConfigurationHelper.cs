/*
 * Looks up an attribute value by name with ordinal case-insensitive matching, returning the first
 * match's value or null when none matches.
 */
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
	internal static class ConfigurationHelper
	{
		internal static string FindAttributeIgnoreCase(this XmlAttributeCollection attributes, string attributeName)
		{
			foreach (XmlAttribute attr in attributes)
			{
				if (string.Equals(attr.Name, attributeName, System.StringComparison.OrdinalIgnoreCase))
				{
					return attr.Value;
				}
			}
			return null;
		}
	}
}
