/*
 * Turns the older DataSourceTypes section into a ReportWizardDataSourceTypesConfiguration. It
 * reads the Name attribute of each direct DataSourceType child as a DataSourceType value, ignoring
 * case. Entries whose name is missing or fails to parse are skipped, and the result keeps document
 * order, repeats included.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Configuration
{
    /// <summary>
    /// Handles old settings file <b>Extensions/ReportWizardDataSourceTypes</b> for configuring the custom report types.
    /// </summary>
    internal sealed class LegacyDataSourceTypesConfigurationHandler : IConfigurationSectionHandler
    {
        #region Constants
        /// <summary>
        /// The name of the data source type main section
        /// </summary>
        private const string DataSourceTypeSectionName = "DataSourceType";

        /// <summary>
        /// The name of the data source type attribute
        /// </summary>
        private const string DataSourceTypeNameAttribute = "Name";
        #endregion

        #region Public methods

        /// <summary>
        /// Always returns a configuration object; with a null section or no parsable entries its
        /// DataSourceTypes is an empty list.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            var configuration = new ReportWizardDataSourceTypesConfiguration()
            {
                DataSourceTypes = new List<DataSourceType>()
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
                configuration.DataSourceTypes = types;
            }

            return configuration;
        }

        #endregion

        #region Private code

        /// <summary>
        /// The relative XPath matches only direct DataSourceType children. A missing Name attribute
        /// gives a null value, which Enum.TryParse rejects.
        /// </summary>
        private IEnumerable<DataSourceType> GetSequenceReportTypes(XmlNode node)
        {
            var typeNodes = node.SelectNodes(DataSourceTypeSectionName);
            if (typeNodes != null && typeNodes.Count > 0)
            {
                for (int i = 0; i < typeNodes.Count; i++)
                {
                    var value = typeNodes[i]?.Attributes[DataSourceTypeNameAttribute]?.Value;
                    if (ParseEnumeration(value, out DataSourceType type))
                    {
                        yield return type;
                    }
                }
            }
        }

        /// <summary>
        /// Parses with ignoreCase true, so Name="webapi" yields DataSourceType.WebAPI.
        /// </summary>
        private bool ParseEnumeration<T>(string value, out T result) where T : struct
        {
            return Enum.TryParse(value, true, out result);
        }
        #endregion
    }
}
