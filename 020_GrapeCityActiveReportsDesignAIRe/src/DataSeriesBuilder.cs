/*
 * Yields one DataSeries per entry in the model's RangeSettings, each named by the
 * caption-converted range name. Each series holds a single value built from the range's
 * aggregation and field name.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal class DataSeriesBuilder
	{
		private ChartDefinition _model;

		public DataSeriesBuilder(ChartDefinition model)
		{
			_model = model;
		}

		/// <summary>
		/// The iterator is deferred, so the model is read only when the result is enumerated, and
		/// every enumeration creates new series objects.
		/// </summary>
		internal IEnumerable<DataSeries> BuildRanges()
		{
			foreach (var range in _model.RangeSettings)
			{
				var dataValue = new DataValue
				{
					Value = ValueSeriesBuilder.GetExpressionValue(range.Aggregation, range.Field.FieldName),
				};
				var series = new DataSeries
				{
					Name = CaptionConverter.Convert(range.Name),
				};
				series.Values.Add(dataValue);
				yield return series;
			}
		}
	}
}
