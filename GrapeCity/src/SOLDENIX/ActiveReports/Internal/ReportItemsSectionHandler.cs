/*
 * Collects report item names and their resolved types from the Extensions/ReportItems section into
 * two parallel arrays for ReportItemsConfigurationDictionary, where position i in the name array
 * pairs with position i in the type array.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Handles xml data in "Extensions/ReportItems" section of configuration file.
    /// </summary>
    sealed class ReportItemsSectionHandler : IConfigurationSectionHandler
    {
        #region IConfigurationSectionHandler Members

        object IConfigurationSectionHandler.Create(object parent, object configContext, XmlNode section)
        {
            List<string> itemsName = new List<string>();
            List<Type> itemsType = new List<Type>();

            // The relative XPath selects only direct ReportItem children of the section.
            XmlNodeList itemsNodes = section.SelectNodes("ReportItem");

            foreach (XmlNode itemNode in itemsNodes)
            {
                XmlAttribute nameAttribute = itemNode.Attributes["Name"];
                XmlAttribute typeAttribute = itemNode.Attributes["Type"];

                if (IsValidAttribute(nameAttribute) && IsValidAttribute(typeAttribute))
                {
                    // Name and type are added together only when the type resolves, which keeps
                    // both lists the same length; repeated names are not filtered here.
                    Type itemType = Type.GetType(typeAttribute.Value, false);
                    if (itemType != null)
                    {
                        itemsName.Add(nameAttribute.Value);
                        itemsType.Add(itemType);
                    }
                    // ignore unknown or missing types
                }
            }

            return new ReportItemsConfigurationDictionary(itemsName.ToArray(), itemsType.ToArray());
        }

        private static bool IsValidAttribute(XmlAttribute attribute)
        {
            return attribute != null && !string.IsNullOrEmpty(attribute.Value);
        }

        #endregion
    }
}
