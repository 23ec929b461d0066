/*
 * Reads and writes a chart's type-selector flag, which is kept as an optional entry named
 * DisplayTypeSelector in the chart's Properties collection. Reading returns false unless that
 * entry exists with a value, and otherwise converts its expression to a boolean. Writing does
 * nothing when the flag already matches, removes any existing entry, and adds a "true" entry only
 * when turning the flag on, so an off flag is stored as no entry at all.
 */
using System;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal static class ChartExtensions
    {
        /// <summary>
        /// Name of the Properties entry that both methods look up; a change here orphans flags
        /// already saved under the old name.
        /// </summary>
        private const string DisplayTypeSelectorProperty = "DisplayTypeSelector";

        public static bool DisplayTypeSelector(this PageReportModel.Chart chart)
        {
            // Only the first entry with this name is read, so a chart that somehow has two entries
            // reports the first one.
            var properties = chart.Properties.Cast<PageReportModel.Property>();
            var typeSelectorProperty =
                properties.FirstOrDefault(property => property.Name == DisplayTypeSelectorProperty);
            if (typeSelectorProperty != null &&
                typeSelectorProperty.Value != null)
            {
                // Invariant culture keeps the parse independent of the designer's locale; the
                // writer below only ever stores the literal "true".
                return Convert.ToBoolean(typeSelectorProperty.Value.Expression, CultureInfo.InvariantCulture);
            }

            // A missing entry or an entry with no value both mean the selector is hidden.
            return false;
        }
        
        public static void SetTypeSelectorVisibility(this PageReportModel.Chart chart, bool value)
        {
            // Returning early avoids touching the collection, so an unchanged flag leaves
            // Properties exactly as it was.
            if (value == chart.DisplayTypeSelector())
            {
                return;
            }

            var properties = chart.Properties.Cast<PageReportModel.Property>();
            // The copied list keeps the collection's order, so the index it finds is also the
            // entry's position in chart.Properties for RemoveAt.
            var propertiesList = properties.ToList();
            var propertyIndex = propertiesList.FindIndex(property => property.Name == DisplayTypeSelectorProperty);
            if (propertyIndex >= 0)
            {
                chart.Properties.RemoveAt(propertyIndex);
            }

            if (value)
            {
                chart.Properties.Add(new PageReportModel.Property(DisplayTypeSelectorProperty, "true"));
            }
        }
    }
}
