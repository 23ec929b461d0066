/*
 * Finds an XML attribute by name with an ordinal, case-insensitive match and returns the first
 * match's value, or null if none matches; the newer configuration section handlers use it.
 */
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Configuration
{
    internal static class ConfigurationHelper
    {
        internal static string FindAttributeIgnoreCase(XmlAttributeCollection attributes, string attributeName)
        {
            foreach (XmlAttribute attrNode in attributes)
            {
                if (string.Equals(attrNode.Name, attributeName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return attrNode.Value;
                }
            }
            return null;
        }
    }
}
