/*
 * Builds span series in which each range value setting becomes one series holding two aggregated
 * values: the start field first, then the end field.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DataValue = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.DataValue;

    internal sealed class SpanValueSeriesBuilder : ValueSeriesBuilder
    {
        public SpanValueSeriesBuilder(IList<ChartValue> valuesSettings) : base(valuesSettings) { }

        /// <summary>
        /// Only range values (ChartValueType.Range) produce a filled series; any other setting
        /// yields an empty series, so the output count still equals the settings count.
        /// </summary>
        protected override DataSeries CreateDataSeries(ChartValue settings, DataSeries dataSeries = null)
        {
            // The pattern match both tests and casts. A Range value type whose object is not a
            // RangeChartValue still yields an empty series.
            if (settings.ValueType != DataBindingWizard.ViewModels.DataRegion.Chart.ChartValueType.Range || !(settings is RangeChartValue valueSettings))
                return new DataSeries();

            // The series name is the caption as entered. The two value captions are the
            // title-cased field names, and the value expressions use the raw names.
            var item = new DataSeries { Name = valueSettings.Caption };
            item.Values.Add(new DataValue
            {
                Caption = TitleCaseConverter.Convert(valueSettings.StartField.Name),
                Value = AggregationExpressionBuilder2.CreateDefaultExpression(valueSettings.StartField.Name)
            });
            item.Values.Add(new DataValue
            {
                Caption = TitleCaseConverter.Convert(valueSettings.EndField.Name),
                Value = AggregationExpressionBuilder2.CreateDefaultExpression(valueSettings.EndField.Name)
            });
            return item;
        }
    }
}
