/*
 * Collection editor for plot-area axes that labels each entry by its one-based position in the
 * PlotAreaDesigner's Axes collection, so the first axis shows as "Axis1".
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel.Design;

namespace
    GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class AxesCollectionEditor : ReportCollectionEditor
    {
        public AxesCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            var axes = ((PlotAreaDesigner)Context.Instance).Axes;

            return $"Axis{axes.IndexOf(value) + 1}";
        }

        protected override object CreateInstance(Type itemType)
        {
            // The instance made by the base editor is returned as an AxisDesigner, or null if it
            // is some other type.
            return base.CreateInstance(itemType) as AxisDesigner;
        }
    }
}
