/*
 * Declares counts and lookups that a chart renderer reads to walk its data: series, category and
 * series member counts, a mapping from a plain series index to its series and point member index,
 * a no-rows message and a design-time flag.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Helper that simplifies iteration through chart data.
	/// </summary>
	internal interface IChartDataLayout
	{
		int SeriesCount
		{
			get;
		}

		int DataPointCategoryCount
		{
			get;
		}

		int DataPointSeriesCount
		{
			get;
		}

		/// <summary>
		/// Takes the same plain series index as GetSeries below.
		/// </summary>
		int GetSeriesPointMemberIndex(int plainSeriesIndex);

		Extensibility.Rendering.Components.Chart.IChartSeries GetSeries(int plainSeriesIndex);

		int PlainCategoryMembersCount
		{
			get;
		}

		int PlainSeriesMembersCount
		{
			get;
		}

		string NoRowsMessage { get; }

		bool IsDesignTimeEnvironment { get; }

	}
}
