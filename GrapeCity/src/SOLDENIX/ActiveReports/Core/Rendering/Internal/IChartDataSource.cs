/*
 * Supplies chart data: series by index, the series member index for a series, category and series
 * member counts, a no-rows message, and whether rendering runs at design time.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IChartDataSource
	{
		int SeriesCount { get; }

		int DataPointCategoryCount { get; }

		int DataPointSeriesCount { get; }

		int PlainCategoryMembersCount { get; }

		int PlainSeriesMembersCount { get; }

		string NoRowsMessage { get; }

		bool IsDesignTimeEnvironment { get; }

		int GetSeriesPointMemberIndex(int seriesIndex);

		IChartSeries GetSeries(int index);
	}
}
