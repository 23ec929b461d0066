/*
 * Draws columns through the marker pipeline of MarkerLegendRenderer by supplying its own value
 * views and point range. X positions come from a generated range rather than from the data, and
 * the drawn points follow the horizontal axis limits.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    using GrapeCity.ActiveReports.Chart.Core;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
    using System;

    internal sealed class ColumnLegendRenderer : MarkerLegendRenderer
    {
        public ColumnLegendRenderer(LabelLayer layer)
            : base(layer)
        {
        }

        protected override void GetValueSeries(SeriesDescriptor series, out SeriesView xValues, out SeriesView yValues, out SeriesView sizes)
        {
            // With fewer than two entry views this throws InvalidOperationException, built from a
            // resource string and the required count.
            int count = series.Entries.Count;
            if (count < this.GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count))
            {
                throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ResourceStringTable.GetResourceString(7891), this.GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count)));
            }

            // X values are a SeriesView over a ValueRange from 0.5 to the axis maximum plus 0.5. Y
            // values come from entry 0 and sizes from entry 1.
            xValues = new SeriesView(new ValueRange(0.5, this.Model.HorizontalAxis.ActualMaximum + 0.5));
            yValues = series.Entries[0];
            sizes = series.Entries[1];
        }

        protected override void GetPointRange(SeriesDescriptor series, out int first, out int last)
        {
            // Example: an axis from 0 to 5 over 8 points gives first 0 and last 4. A negative axis
            // minimum is raised to 0.
            first = System.Math.Max((int)this.Model.HorizontalAxis.ActualMinimum, 0);
            // The range is inclusive, so the upper end here stops at boro.Count - 1.
            last = System.Math.Min((int)this.Model.HorizontalAxis.ActualMaximum - 1, series.boro.Count - 1);
        }

        public override int GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes index)
        {
            // XValue is not mapped and yields -1, because GetValueSeries here never looks it up by
            // index.
            switch (index)
            {
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count:
                    return 2;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value:
                    return 1;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue:
                    return 1;
                default:
                    break;
            }

            return -1;
        }
    }
}
