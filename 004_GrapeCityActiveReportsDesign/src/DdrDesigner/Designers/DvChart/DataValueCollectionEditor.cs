/*
 * Builds the labels a collection editor shows for chart data values. Each label is an optional
 * role key, such as high or lower, joined to a title taken from the value's caption or its
 * expression. The key depends on the plot type and on the value's position in the series that the
 * editor's context instance supplies.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class DataValueCollectionEditor : CollectionEditorBase
    {
        public DataValueCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            // The cast expects the collection to hold DataValueDesigner items. With key high and
            // caption Max the text is "high. Max"; with no key it is just "Max".
            var item = (DataValueDesigner)value;
            var key = GetKey(item);
            var title = GetTitle(item);

            return string.IsNullOrEmpty(key) ? title : key + ". " + title;
        }

        /// <summary>
        /// Prefers the caption text, falls back to the value expression, and yields an empty string
        /// when both are empty.
        /// </summary>
        private string GetTitle(DataValueDesigner value)
        {
            var item = value.Component;

            if (!item.Caption.IsNullOrEmpty())
            {
                return item.Caption;
            }

            if (!item.Value.IsNullOrEmpty())
            {
                return item.Value;
            }

            return string.Empty;
        }

        private string GetKey(DataValueDesigner value)
        {
            // The series designer being edited supplies the list used to find this value's index;
            // without it no key can be given.
            var dataSeriesDesigner = (DataSeriesDesigner)Context.Instance;
            if (dataSeriesDesigner == null)
            {
                return string.Empty;
            }

            var index = dataSeriesDesigner.DataValues.IndexOf(value);

            if (index >= 0)
            {
                // These plot types name positions 0 and 1 lower and upper; later positions get no
                // key.
                if (value.Plot.Type == PlotType.ErrorBar || value.Plot.Type == PlotType.Floating || value.Plot.Type == PlotType.SurfaceNormals)
                {
                    switch (index)
                    {
                        case 0: return "lower";
                        case 1: return "upper";
                    }
                }
                else if (value.Plot.Type == PlotType.Candlestick || value.Plot.Type == PlotType.LineBreak || value.Plot.Type == PlotType.ThreeLineBreak)
                {
                    // LineBreak names only three slots, so index 2 is close there and index 3 is
                    // blank, while Candlestick and ThreeLineBreak run high, low, open, close.
                    switch (index)
                    {
                        case 0: return "high";
                        case 1: return "low";
                        case 2: return value.Plot.Type != PlotType.LineBreak ? "open" : "close";
                        case 3: return value.Plot.Type != PlotType.LineBreak ? "close" : string.Empty;
                    }
                }
            }

            return string.Empty;
        }
    }
}
