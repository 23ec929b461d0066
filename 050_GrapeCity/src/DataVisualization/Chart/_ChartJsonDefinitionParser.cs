/*
 * Turns each series view's pseudo item options into extra area series views built by the render
 * subtype and appends them to the same list. The loop and the appends share one list and Count is
 * read on every pass, so appended views are visited as well.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using GrapeCity.DataVisualization.TypeScript;

    public static partial class _ChartJsonDefinitionParser
    {
        public static void _appendAreaPseudoSeries(List<ISeriesView> seriesViews, IAreaBaseChartRenderSubType subType)
        {
            var series = seriesViews;
            for (var i = 0; i < series.Count; i++)
            {
                var seriesView = series[i];

                if (seriesView._pseudoItemOptions == null)
                    continue;

                foreach (var pseudoItemOption in seriesView._pseudoItemOptions)
                {
                    // Each pseudo view pairs the source series option and its stacked option with
                    // one pseudo item option.
                    seriesViews.Add(subType._buildSeriesView(seriesView._plotArea, new _AreaPseudoSeriesOption(seriesView._option, pseudoItemOption), new _AreaBasePseudoSeriesOption(seriesViews[i]._stackedSeriesOption, pseudoItemOption)));
                }
            }
        }
    }
}
