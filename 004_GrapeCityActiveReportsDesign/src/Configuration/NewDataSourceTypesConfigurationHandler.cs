/*
 * Builds the wizard's data source type list from the newer ReportWizardDataSourceTypes section. It
 * replays the section's child elements as edits on a copy of a four-item default list. clear,
 * remove and add are applied in document order, element names are matched regardless of case, and
 * any other element aborts with ConfigurationErrorsException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Configuration
{
    /// <summary>
    /// Handles new settings file <b>ActiveReportsConfig.Desktop/ReportWizardDataSourceTypes</b> for configuring the custom report types.
    /// </summary>
    internal sealed class NewDataSourceTypesConfigurationHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// The default sequence; Create applies clear, remove and add to a copy of it, so a second
        /// Create starts again from these defaults.
        /// </summary>
        public static readonly List<DataSourceType> DefaultDataSourceTypesSequence = new List<DataSourceType>
        {
            DataSourceType.DataBase,
            DataSourceType.File,
            DataSourceType.WebAPI,
            DataSourceType.Programmatic
        };

        #region Constants
        private const string ElementAdd = "add";
        private const string ElementRemove = "remove";
        private const string ElementClear = "clear";

        private const string AttrName = "name";
        #endregion

        public object Create(object parent, object configContext, XmlNode section)
        {
            var dataSourceTypes = new List<DataSourceType>(DefaultDataSourceTypesSequence);
            // section must be non-null; DesignReportingConfiguration calls handlers only with a
            // node it has found. The element check skips comments, text and whitespace nodes.
            foreach (XmlNode node in section.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    // ToLowerInvariant
                    // http://www.codeproject.com/KB/locale/need_to_know_about_i18n.aspx#33
                    string name = node.Name.ToLowerInvariant();

                    switch (name)
                    {
                        case ElementClear:
                            dataSourceTypes.Clear();
                            break;

                        case ElementRemove:
                            // The attribute name is found case-insensitively, but this
                            // Enum.TryParse overload is case-sensitive. So name="File" parses
                            // while name="file" is ignored, and a missing attribute gives null,
                            // which is also ignored.
                            var removeValue = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrName);
                            if (Enum.TryParse(removeValue, out DataSourceType toRemove))
                            {
                                // List.Remove drops only the first matching value and does nothing
                                // when the value is absent.
                                dataSourceTypes.Remove(toRemove);
                            }
                            break;

                        case ElementAdd:
                            var addValue = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrName);
                            if (Enum.TryParse(addValue, out DataSourceType toAdd))
                            {
                                // Appends at the end without checking for duplicates. Example:
                                // <remove name="File"/><add name="File"/> turns DataBase, File,
                                // WebAPI, Programmatic into DataBase, WebAPI, Programmatic, File.
                                dataSourceTypes.Add(toAdd);
                            }
                            break;

                        default:
                            // The exception passes out of Create and surfaces from the
                            // ReportWizardDataSourceTypesConfiguration getter.
                            throw new ConfigurationErrorsException("Unknown element '" + node.Name + "' in <ReportWizardDataSourceTypes> section.");
                    }
                }
            }

            return new ReportWizardDataSourceTypesConfiguration()
            {
                DataSourceTypes = dataSourceTypes
            };
        }
    }
}
