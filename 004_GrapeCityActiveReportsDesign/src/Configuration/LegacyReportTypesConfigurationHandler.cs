/*
 * Turns the older ReportTypes section into a ReportTypesConfiguration. It reads the Name attribute
 * of each direct ReportType child as a ReportTypes enum value, ignoring case. Unparsable or
 * missing names are skipped, and the parsed values keep document order, repeats included.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Configuration
{
    /// <summary>
    /// Handles old settings file <b>Extensions/ReportTypes</b> for configuring the custom report types.
    /// </summary>
    internal sealed class LegacyReportTypesConfigurationHandler : IConfigurationSectionHandler
    {
        #region Constants
        /// <summary>
        /// The name of the report type main section
        /// </summary>
        private const string ReportTypeSectionName = "ReportType";

        /// <summary>
        /// The name of the report type attribute
        /// </summary>
        private const string ReportTypeNameAttribute = "Name";
        #endregion

        #region Public methods

        /// <summary>
        /// Always returns a configuration object; with a null section or no parsable entries,
        /// ReportTypes stays an empty list.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            var configuration = new ReportTypesConfiguration()
            {
                ReportTypes = new List<ReportTypes>()
            };

            if (section == null)
            {
                return configuration;
            }

            var types = GetSequenceReportTypes(section);

            // types is a deferred iterator, and Count() runs it once here only to learn whether
            // any entry parsed.
            if (types != null && types.Count() > 0)
            {
                configuration.ReportTypes = types;
            }

            return configuration;
        }

        #endregion

        #region Private code

        /// <summary>
        /// Only direct ReportType children match the relative XPath; a missing Name attribute
        /// yields null, which Enum.TryParse rejects.
        /// </summary>
        private IEnumerable<ReportTypes> GetSequenceReportTypes(XmlNode node)
        {
            var typeNodes = node.SelectNodes(ReportTypeSectionName);
            if (typeNodes != null && typeNodes.Count > 0)
            {
                for (int i = 0; i < typeNodes.Count; i++)
                {
                    var value = typeNodes[i]?.Attributes[ReportTypeNameAttribute]?.Value;
                    if (ParseEnumeration(value, out ReportTypes type))
                    {
                        yield return type;
                    }
                }
            }
        }
        /// <summary>
        /// Uses ignoreCase true, so a name written in lower case still matches the enum member.
        /// </summary>
        private bool ParseEnumeration<T>(string value, out T result) where T : struct
        {
            return Enum.TryParse(value, true, out result);
        }

        #endregion
    }
}
