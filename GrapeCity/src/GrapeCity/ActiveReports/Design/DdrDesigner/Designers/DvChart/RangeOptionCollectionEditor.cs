using System;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

using GrapeCity.ActiveReports.Design.Win.Internal;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Designer for Range collection.
    /// </summary>
    class RangeOptionCollectionEditor : ReportCollectionEditor
    {
        /// <summary>
        /// Initializes the RangeOptionCollectionEditor class.
        /// </summary>
        /// <param name="type">The type of the collection, for which the editor should be constructed.</param>
        public RangeOptionCollectionEditor(Type type) : base(type) {}

        /// <summary>
        /// Gets the display text for the specified collecion member.
        /// </summary>
        /// <param name="value">The collection member to display.</param>
        /// <returns></returns>
        protected override string GetDisplayText(object value)
        {
            // This editor assumes it is opened from a LegendDesigner's Ranges property. From any
            // other context the cast throws.
            var designer = (LegendDesigner)Context.Instance;
            // The label is the item's 1-based position in Ranges, so it matches what
            // RangeOptionDesigner.ToString shows.
            return $"Range{EnumerableExtensions3.IndexOf<object>(designer.Ranges, value) + 1}";
        }
    }
}
