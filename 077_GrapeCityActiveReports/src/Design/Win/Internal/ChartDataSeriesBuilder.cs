/*
 * Builds chart data series from value settings whose values are aggregate expressions over report
 * fields. CreateValues uses the chart template type to decide whether each setting becomes its own
 * series or all settings feed one combined series. CreateDataSeries then adds one value per
 * setting to the chosen series. For Bubble and RadarBubble the last setting is treated as the size
 * value and left out. GetExpressionValue turns a field and its aggregate into the expression text
 * stored in each value.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ChartDataSeriesBuilder : DataSeriesBuilderBase
	{
		private IEnumerable<ChartValueSettingsBase> _valueSettings;

		private DvChartTemplateType _templateType;

		public ChartDataSeriesBuilder(IEnumerable<ChartValueSettingsBase> valueSettings, DvChartTemplateType templateType)
			: base(valueSettings)
		{
			_valueSettings = valueSettings;
			_templateType = templateType;
		}

		internal override IEnumerable<DataSeries> CreateValues()
		{
			List<DataSeries> list = new List<DataSeries>();
			// With no settings the result is an empty list.
			if (Enumerable.Count(_valueSettings) <= 0)
			{
				return list;
			}
			DataSeries dataSeries = null;
			// Example: a Bubble chart with settings captioned X, Y and Size gives seriesCount 2,
			// so Size gets no value here.
			int seriesCount = (ContainsSizeValue() ? (Enumerable.Count(_valueSettings) - 1) : Enumerable.Count(_valueSettings));
			// For these template types every value belongs to one shared series, named from the
			// joined captions, e.g. "X, Y".
			if (IsComplexChartValues())
			{
				dataSeries = new DataSeries
				{
					Name = string.Join(", ", Enumerable.ToArray(Enumerable.Take(Enumerable.Select(_valueSettings, (ChartValueSettingsBase settings) => settings.Caption), seriesCount)))
				};
			}
			for (int i = 0; i < seriesCount; i++)
			{
				ChartValueSettingsBase settings = Enumerable.ElementAt(_valueSettings, i);
				DataSeries result = CreateDataSeries(settings, dataSeries);
				// In combined mode the per-setting results are not listed, and the shared series
				// is added once after the loop. A setting that CreateDataSeries cannot turn into a
				// value therefore contributes nothing.
				if (dataSeries == null)
				{
					list.Add(result);
				}
			}
			if (dataSeries != null)
			{
				list.Add(dataSeries);
			}
			return list;
		}

		private bool ContainsSizeValue()
		{
			return _templateType == DvChartTemplateType.Bubble || _templateType == DvChartTemplateType.RadarBubble;
		}

		private bool IsComplexChartValues()
		{
			if (_templateType != DvChartTemplateType.Gantt && _templateType != DvChartTemplateType.Scatter && _templateType != DvChartTemplateType.Bubble && _templateType != DvChartTemplateType.Candlestick && _templateType != DvChartTemplateType.RadarScatter && _templateType != DvChartTemplateType.RadarBubble && _templateType != DvChartTemplateType.HighLowClose)
			{
				return _templateType == DvChartTemplateType.HighLowOpenClose;
			}
			return true;
		}

		internal static string GetExpressionValue(AggregateValueSettings settings)
		{
			// A null settings object or a blank field name yields an empty expression.
			if (settings == null)
			{
				return string.Empty;
			}
			return GetExpressionValue(settings.Aggregate, settings.Field.Name);
		}

		internal static string GetExpressionValue(AggregateType aggregate, string fieldName)
		{
			if (string.IsNullOrWhiteSpace(fieldName))
			{
				return string.Empty;
			}
			string expression;
			// No aggregate (None) uses the builder's default expression; any other aggregate is
			// wrapped as an aggregate call with a leading "=".
			if (aggregate == AggregateType.None)
			{
				expression = AggregationExpressionBuilder2.CreateDefaultExpression(fieldName, true);
			}
			else
			{
				string aggregationMethodName = AggregationExpressionBuilder2.GetAggregationMethodName(aggregate);
				expression = "=" + AggregationExpressionBuilder2.CreateAggregationExpression(aggregationMethodName, fieldName, "");
			}
			return expression;
		}

		protected override DataSeries CreateDataSeries(ChartValueSettingsBase settings, DataSeries series = null)
		{
			string caption = ((settings != null && !string.IsNullOrWhiteSpace(settings.Caption)) ? settings.Caption : string.Empty);
			AggregateValueSettings aggregateSettings;
			// A setting that is not of the default type, is not aggregate-based or has no field
			// gets a new caption-only series with no values, never the shared one.
			if (settings.ValueType != ChartValueType.Default || (aggregateSettings = settings as AggregateValueSettings) == null || aggregateSettings.Field == null)
			{
				return new DataSeries
				{
					Name = caption
				};
			}
			// When a shared series is passed in, the value is appended to it and that same series
			// is returned.
			DataSeries dataSeries = series ?? new DataSeries
			{
				Name = caption
			};
			string expressionValue = GetExpressionValue(aggregateSettings);
			dataSeries.Values.Add(new DataValue
			{
				Caption = (ExpressionInfo)caption,
				Value = (ExpressionInfo)expressionValue
			});
			return dataSeries;
		}
	}
}
