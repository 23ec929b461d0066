/*
 * Builds a RenderingExtensionInfoCollection from the Extension elements directly under the
 * Extensions/Render section. Each extension needs a non-empty Name and a Type string that
 * Type.GetType can resolve, and its Settings children become PropertyElement entries. An entry
 * that fails is skipped, without stopping the rest of the section.
 */
#pragma warning disable 618
#pragma warning disable 1591

using System;
using System.Configuration;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Handles xml data in "Extensions/Render" configuration file section.
    /// </summary>
    internal sealed class RenderingExtensionsSectionHandler : IConfigurationSectionHandler
    {
        private const string ExtensionNodeName = "Extension";
        private const string SettingsNodeName = "Settings";
        private const string NameAttributeName = "Name";
        private const string TypeAttributeName = "Type";

        public object Create(object parent, object configContext, XmlNode section)
        {
            var extensions = new RenderingExtensionInfoCollection();

            // Only direct children are examined; text and comment nodes have other names and are
            // passed over by the name check.
            foreach (XmlNode node in section.ChildNodes)
            {
                // Read all nodes named "Extension" 
                if (node.Name != ExtensionNodeName)
                    continue;

                // Read attributes from node "Extension"
                XmlAttribute nameAttribute = node.Attributes[NameAttributeName];
                XmlAttribute typeAttribute = node.Attributes[TypeAttributeName];

                // Both Name and Type must be present and non-empty, otherwise the element is
                // skipped.
                if (!IsValidAttribute(nameAttribute) || !IsValidAttribute(typeAttribute))
                    continue;

                var value = typeAttribute.Value;
                var menuName = nameAttribute.Value;

                try
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        // If extension type is defined as "<type name here>, <assembly name here>"
                        const bool ignoreCase = true;
                        const bool throwOnError = false;
                        // Without an assembly-qualified name, Type.GetType searches only the
                        // calling assembly and mscorlib; with throwOnError false an unresolved
                        // name gives null and the extension is silently dropped.
                        var type = Type.GetType(value, throwOnError, ignoreCase);

                        if (type != null)
                        {
                            // Read "Settings" node from node "Extension"
                            var propertyElements =
                                node.ChildNodes.Cast<XmlNode>()
                                    .Where(y => y.Name == SettingsNodeName)
                                    .SelectMany(y => y.ChildNodes.OfType<XmlElement>())
                                    .Select(y => new 
                                    {
                                        Name = y.Attributes[NameAttributeName], 
                                        Value = y.Attributes["Value"], 
                                        Type = y.Attributes[TypeAttributeName]
                                    })
                                    .Where(y => HasValue(y.Name) && HasValue(y.Value) && HasValue(y.Type))
                                    .Select(y => new PropertyElement(y.Name.Value, y.Value.Value, y.Type.Value));

                            // The settings query runs only when the RenderingExtensionInfo
                            // constructor calls ToList, so a failure while reading settings
                            // happens inside this try and drops just this extension. Setting
                            // elements lacking a non-empty Name, Value or Type are left out.
                            // Assembly and type names are taken from the resolved type, not from
                            // the raw attribute text.
                            var ndrie = new RenderingExtensionInfo(type.Assembly.FullName, type.FullName, menuName, propertyElements);
                            extensions.Add(ndrie);                              
                        }
                    }
                }
                catch (Exception)
                {
                }
            }            

            return extensions;
        }

        private static bool IsValidAttribute(XmlAttribute attribute)
        {
            return (attribute != null && !string.IsNullOrEmpty(attribute.Value));
        }

        /// <summary>
        /// Takes any XmlNode so it can check the possibly null attributes taken from setting
        /// elements.
        /// </summary>
        private static bool HasValue(XmlNode a)
        {
            return (a != null && !string.IsNullOrEmpty(a.Value));
        }
    }
}
#pragma warning restore 618
#pragma warning restore 1591
