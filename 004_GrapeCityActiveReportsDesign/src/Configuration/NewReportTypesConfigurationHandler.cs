/*
 * Builds the report wizard's report type list from the newer ReportWizardReportTypes section. It
 * replays the section's clear, remove and add elements in document order on a copy of
 * ReportTypesConfigurator.DefaultReportTypesSequence. Element names match regardless of case, and
 * any other element raises ConfigurationErrorsException. The resulting list, possibly empty, goes
 * into a new ReportTypesConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.Design.Configuration
{
    /// <summary>
    /// Handles new settings file <b>ActiveReportsConfig.Desktop/ReportWizardReportTypes</b> for configuring the custom report types.
    /// </summary>
    internal sealed class NewReportTypesConfigurationHandler : IConfigurationSectionHandler
    {
        #region Constants
        private const string ElementAdd = "add";
        private const string ElementRemove = "remove";
        private const string ElementClear = "clear";

        private const string AttrName = "name";
        private const string AttrDefault = "default";
        #endregion

        #region Public API
        public object Create(object parent, object configContext, XmlNode section)
        {
            // ToList makes a new list, so the edits below never touch the shared default sequence
            // and every Create starts from the full defaults.
            var defaultSequence = ReportTypesConfigurator.DefaultReportTypesSequence.ToList();
            // section must be non-null; DesignReportingConfiguration calls handlers only with a
            // found node. Non-element children such as comments are skipped.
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
                            // Empties the list built so far; later add elements can rebuild it,
                            // e.g. <clear/><add name="X"/> leaves only X when X is a ReportTypes
                            // member.
                            defaultSequence.Clear();
                            break;

                        case ElementRemove:
                            // The attribute is located case-insensitively, but this Enum.TryParse
                            // overload is case-sensitive. A value differing in case from the
                            // member name, or a missing attribute, is ignored.
                            var removeValue = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrName);
                            if (Enum.TryParse(removeValue, out ReportTypes toRemove))
                            {
                                // List.Remove drops only the first matching value and does nothing
                                // when it is absent.
                                defaultSequence.Remove(toRemove);
                            }
                            break;

                        case ElementAdd:
                            var addValue = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrName);
                            if (Enum.TryParse(addValue, out ReportTypes toAdd))
                            {
                                // Appends at the end without a duplicate check, so adding a type
                                // already in the defaults lists it twice.
                                defaultSequence.Add(toAdd);
                            }
                            break;

                        default:
                            // The exception passes out of Create and surfaces from the
                            // ReportTypesConfiguration getter.
                            throw new ConfigurationErrorsException("Unknown element '" + node.Name + "' in <ReportWizardReportTypes> section.");
                    }
                }
            }

            return new ReportTypesConfiguration()
            {
                ReportTypes = defaultSequence
            };
        }
        #endregion
    }
}
