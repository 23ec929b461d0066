/*
 * Lazily turns each gauge range in the model into a data series that holds a single aggregated
 * value of the range's field, named after the range.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class RangeSeriesBuilder
    {
        private ChartDataRegion _model;

        public RangeSeriesBuilder(ChartDataRegion model) { _model = model; }

        /// <summary>
        /// Reads _model.ChartRangesSettings.Ranges on each enumeration. The caller in
        /// ChartPlotBuilder only creates this builder after checking that Ranges is not null.
        /// </summary>
        internal IEnumerable<DataSeries> BuildRanges()
        {
            foreach (GaugeRangeSettings range in _model.ChartRangesSettings.Ranges)
            {
                DataValue dataValue = new DataValue() { Value = ChartValueSeriesBuilder.GetExpressionValue(range.Aggregate, range.SchemaField.Name) };
                DataSeries dataSeries = new DataSeries() { Name= TitleCaseConverter.Convert(range.Name) };
                // A style is attached only when the range has a color; its background color is set
                // to the color's name.
                if (range.Color != null)
                    dataSeries.Style = new GrapeCity.ActiveReports.PageReportModel.Style() { BackgroundColor = range.Color?.Name };
                dataSeries.Values.Add(dataValue);
                yield return dataSeries;
            }
        }
    }
}
