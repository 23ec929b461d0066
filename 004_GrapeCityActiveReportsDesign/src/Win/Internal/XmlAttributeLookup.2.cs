/*
 * Finds an XML attribute by name, ignoring case, and returns the first match's value, or null when
 * none matches; the section handler uses it for name attributes.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.Design.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class XmlAttributeLookup
	{
		internal static string FindAttributeIgnoreCase(XmlAttributeCollection attributes, string attributeName)
		{
			foreach (XmlAttribute attribute in attributes)
			{
				if (string.Equals(attribute.Name, attributeName, StringComparison.OrdinalIgnoreCase))
					return attribute.Value;
			}
			return null;
		}

	}
}
