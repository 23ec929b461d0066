/*
 * Returns the value of the first attribute whose name matches ordinally, ignoring case, or null
 * when none matches.
 */
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class XmlAttributeLookup
	{
		internal static string FindAttributeIgnoreCase(XmlAttributeCollection attributes, string attributeName)
		{
			foreach (XmlAttribute attribute in attributes)
			{
				if (string.Equals(attribute.Name, attributeName, System.StringComparison.OrdinalIgnoreCase))
				{
					return attribute.Value;
				}
			}
			return null;
		}
	}
}
