/*
 * Builds DataSeries from Default-type chart values for one plot type. For most plot types each
 * value becomes its own series holding one value expression. For combined types such as Scatter,
 * Bubble, Gantt, Candlestick and the high-low variants, all values are appended to a single series
 * whose name joins their captions. Bubble types treat the last value as point size and leave it
 * out. Expressions come from AggregationExpressionBuilder2.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ChartValueSeriesBuilder : ValueSeriesBuilder
    {
        /// <summary>
        /// The same list is passed to the base class, and values are read by index in list order.
        /// </summary>
        private readonly IList<ChartValue> _valuesSettings;
        private readonly DvChartTemplateType _type;

        public ChartValueSeriesBuilder(IList<ChartValue> valuesSettings, DvChartTemplateType type) : base(valuesSettings)
        {
            _valuesSettings = valuesSettings;
            _type = type;
        }

        internal override IEnumerable<DataSeries> CreateValues()
        {
            var dataSeries = new List<DataSeries>();
            if (_valuesSettings.Count <= 0)
            {
                return dataSeries;
            }

            DataSeries complexSeries = null;
            // Example: a Bubble chart with three values gives countSimpleSeries 2, so the third
            // (size) value is left out of both the name and the loop.
            int countSimpleSeries = ContainsSizeValue() ? _valuesSettings.Count - 1 : _valuesSettings.Count;

            if (IsComplexChartValues())
            {
                // With captions "X", "Y" and "Size" on a Bubble chart, the series name is "X, Y".
                complexSeries =
                    new DataSeries
                    {
                        Name = string.Join(", ", _valuesSettings.Select(x => x.Caption).Take(countSimpleSeries).ToArray()),
                    };
            }

            for (int i = 0; i < countSimpleSeries; i++)
            {
                var settings = _valuesSettings[i];
                // In combined mode CreateDataSeries appends into complexSeries, and the returned
                // series is not added separately.
                var series = CreateDataSeries(settings, complexSeries);
                if (complexSeries == null)
                {
                    dataSeries.Add(series);
                }
            }

            // The shared series is added once after the loop, so combined mode returns exactly one
            // series.
            if (complexSeries != null)
            {
                dataSeries.Add(complexSeries);
            }

            return dataSeries;
        }

        /// <summary>
        /// Whether the values include a point size
        /// </summary>
        private bool ContainsSizeValue()
        {
            return
                _type == DvChartTemplateType.Bubble ||
                _type == DvChartTemplateType.RadarBubble;
        }

        /// <summary>
        /// For certain chart types, Values input is done as a combination.
        /// </summary>
        private bool IsComplexChartValues()
        {
			return _type == DvChartTemplateType.Gantt ||
				   _type == DvChartTemplateType.Scatter ||
				   _type == DvChartTemplateType.Bubble ||
				   _type == DvChartTemplateType.Candlestick ||
				   _type == DvChartTemplateType.RadarScatter ||
				   _type == DvChartTemplateType.RadarBubble ||
				   _type == DvChartTemplateType.HighLowClose ||
				   _type == DvChartTemplateType.HighLowOpenClose;
        }

        /// <summary>
        /// Creates the value expression for the series settings
        /// </summary>
        /// <param name="simpleSettings">Series settings</param>
        internal static string GetExpressionValue(AggregateChartValue simpleSettings)
        {
            if (simpleSettings == null)
            {
                return string.Empty;
            }
            // Field is dereferenced directly here; CreateDataSeries checks Field for null before
            // calling this.
            return GetExpressionValue(simpleSettings.Aggregate, simpleSettings.Field.Name);
        }

        internal static string GetExpressionValue(AggregateType aggregateType, string fieldName)
        {
            // A blank field name yields an empty string instead of an expression.
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                return string.Empty;
            }

            string expression;
            // With no aggregate the default field expression is used. Otherwise the aggregate type
            // is mapped to a method name and the call is prefixed with "=".
            if (aggregateType == AggregateType.None)
            {
                expression = AggregationExpressionBuilder2.CreateDefaultExpression(fieldName, true);
            }
            else
            {
                var methodName = AggregationExpressionBuilder2.GetAggregationMethodName(aggregateType);
                expression = "=" + AggregationExpressionBuilder2.CreateAggregationExpression(methodName, fieldName, "");
            }
            return expression;
        }

        protected override DataSeries CreateDataSeries(ChartValue settings, DataSeries dataSeries = null)
        {
            // Blank captions are normalised to the empty string.
            var caption = settings == null || string.IsNullOrWhiteSpace(settings.Caption) ? string.Empty : settings.Caption;
            // Non-Default values, values that are not AggregateChartValue, and values without a
            // field yield a series with a name but no values.
            if (settings.ValueType != ChartValueType.Default || !(settings is AggregateChartValue simpleSettings) || simpleSettings.Field == null)
            {
                return new DataSeries { Name = caption };
            }
            DataSeries result;
            // When a shared series is passed in, the value is appended to it; otherwise a new
            // series named by the caption is created.
            if (dataSeries != null)
            {
                result = dataSeries;
            }
            else
            {
                result = new DataSeries();
                result.Name = caption;
            }
            var value = GetExpressionValue(simpleSettings);
            // Each DataValue keeps its own caption, so a combined series still labels each value.
            result.Values.Add(new DataValue { Caption = caption,  Value = value });
            return result;
        }
    }
}
