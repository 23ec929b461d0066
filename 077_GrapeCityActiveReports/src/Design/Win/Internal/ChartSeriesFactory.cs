/*
 * Assembles all data series for a chart. Range-type value settings go through SpanSeriesBuilder,
 * and default-type settings go through ChartDataSeriesBuilder with the chart's plot type. Range
 * series come first in the list, and settings of any other value type produce nothing.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ChartSeriesFactory
	{
		internal static IEnumerable<DataSeries> Build(ChartSettings settings)
		{
			List<DataSeries> list = new List<DataSeries>();
			// Missing settings yield an empty list instead of an exception.
			if (settings == null || settings.ValuesSettings == null)
			{
				return list;
			}
			IEnumerable<ChartValueSettingsBase> rangeValues = Enumerable.Where(settings.ValuesSettings.Values, (ChartValueSettingsBase e) => e.ValueType == ChartValueType.Range);
			if (Enumerable.Any(rangeValues))
			{
				list.AddRange(new SpanSeriesBuilder(rangeValues).CreateValues());
			}
			IEnumerable<ChartValueSettingsBase> defaultValues = Enumerable.Where(settings.ValuesSettings.Values, (ChartValueSettingsBase f) => f.ValueType == ChartValueType.Default);
			if (Enumerable.Any(defaultValues))
			{
				list.AddRange(new ChartDataSeriesBuilder(defaultValues, settings.PlotType).CreateValues());
			}
			return list;
		}
	}
}
