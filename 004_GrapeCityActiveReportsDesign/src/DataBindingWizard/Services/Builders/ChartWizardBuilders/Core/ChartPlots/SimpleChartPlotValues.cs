/*
 * Builds chart data series from default-type value settings for a given plot type. For most plot
 * types, each value becomes its own series holding one value. For plot types whose points combine
 * several values (Gantt, scatter, bubble, candlestick, high-low and radar scatter/bubble), all
 * values go into one shared series named after the joined captions. Bubble types treat the last
 * value as the size and skip it here. Each value expression is either the default field expression
 * or an aggregate call prefixed with "=".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots
{
    internal sealed class SimpleChartPlotValues : ChartPlotValues
    {
        /// <summary>
        /// Order matters, because position decides which value is the bubble size (the last one).
        /// </summary>
        readonly IList<ChartValueBaseModel> _valuesSettings;
        readonly DvChartTemplateType _type;

        public SimpleChartPlotValues(IList<ChartValueBaseModel> valuesSettings, DvChartTemplateType type)
            : base(valuesSettings)
        {
            this._valuesSettings = valuesSettings;
            this._type = type;
        }

        internal override IEnumerable<DataSeries> CreateValues()
        {
            var values = new List<DataSeries>();

            if (this._valuesSettings.Count <= 0)
            {
                return values;
            }

            DataSeries dataSeries = null;
            // Example: a Bubble chart with three values (X, Y, Size) gives entriesCount 2, so only
            // the first two values are added.
            int entriesCount = ContainsSizeValue() ? this._valuesSettings.Count - 1 : this._valuesSettings.Count;

            // Create series name from captions of all values
            if (IsComplexChartValues())
            {
                // Create name from all captions of the series
                string dataSeriesName = string.Join(", ", this._valuesSettings.Select(x => x.Caption).Take(entriesCount)
                                                        .ToArray<string>());
                // Example: captions "Open" and "Close" give the series name "Open, Close".
                dataSeries = new DataSeries() { Name = dataSeriesName };
            }

            for (int i = 0; i < entriesCount; i++)
            {
                var item = this._valuesSettings[i];
                // With a shared series, values are appended to it and the returned object is not
                // collected. Without one, each item's own series is collected.
                var dataSeriesForItem = CreateDataSeries(item, dataSeries);

                if (dataSeries == null)
                {
                    values.Add(dataSeriesForItem);
                }
            }

            // The shared series is added once, after all of its values.
            if (dataSeries != null)
            {
                values.Add(dataSeries);
            }

            return values;
        }

        /// <summary>
        /// For bubble types, the last entry is taken to be the size value.
        /// </summary>
        bool ContainsSizeValue()
        {
            return this._type == DvChartTemplateType.Bubble || this._type == DvChartTemplateType.RadarBubble;
        }

        bool IsComplexChartValues()
        {
            return _type == DvChartTemplateType.Gantt
                || _type == DvChartTemplateType.Scatter
                || _type == DvChartTemplateType.Bubble
                || _type == DvChartTemplateType.Candlestick
                || _type == DvChartTemplateType.RadarScatter
                || _type == DvChartTemplateType.RadarBubble
                || _type == DvChartTemplateType.HighLowClose
                || _type == DvChartTemplateType.HighLowOpenClose;
        }

        /// <summary>
        /// Null settings give an empty string.
        /// </summary>
        internal static string GetExpressionValue(ChartSimpleValueModel simpleSettings)
        {
            if (simpleSettings == null)
            {
                return string.Empty;
            }

            return GetExpressionValue(simpleSettings.Aggregate, simpleSettings.Field.Name);
        }

        /// <summary>
        /// A blank field name gives an empty expression. The None aggregate uses the factory's
        /// default expression. Any other aggregate is prefixed with "=" to make it an expression.
        /// </summary>
        internal static string GetExpressionValue(AggregateType aggregateType, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                return string.Empty;
            }

            string expr;
            if (aggregateType == AggregateType.None)
            {
                expr = AggregationFactoryBase.CreateDefaultExpression(fieldName);
            }
            else
            {
                // The factory supplies the function name and builds the call; only the leading "="
                // is added here.
                var aggregateFunc = AggregationFactoryBase.GetAggregationMethodName(aggregateType);
                expr = "=" + AggregationFactoryBase.CreateAggregationExpression(aggregateFunc, fieldName);
            }

            return expr;
        }

        /// <summary>
        /// Returns a caption-only series when the value is not a default simple value or has no
        /// field. That series is never attached to a shared series.
        /// </summary>
        protected override DataSeries CreateDataSeries(ChartValueBaseModel settings, DataSeries dataSeries = null)
        {
            var caption = settings == null || string.IsNullOrWhiteSpace(settings.Caption)
                ? string.Empty
                : settings.Caption;

#pragma warning disable S1067
            if (settings.ValueType != ChartValueType.Default || !(settings is ChartSimpleValueModel simpleSettings) || simpleSettings.Field == null)
            {
                return new DataSeries()
                {
                    Name = caption
                };
            }
#pragma warning restore S1067

            // Reuses the shared series when one is given, so complex charts collect all their
            // values in a single series.
            var dataSerie = dataSeries ?? new DataSeries { Name = caption };
            var valueExpr = GetExpressionValue(simpleSettings);

            // Each value gets the caption of the setting it was built from.
            dataSerie.Values.Add(new DataValue { Caption = caption, Value = valueExpr });
            return dataSerie;
        }
    }

}
