/*
 * Exposes a chart's series, category and data-point counts, its no-rows message and its series
 * through the IChartDataLayout interface. Each value is read from the wrapped IChart on every call
 * and nothing is cached, so results follow the chart's state at the moment of the query.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ChartContextAdapter : IChartDataLayout
	{
		private readonly IChart chart;

		internal ChartContextAdapter(IChart chart)
		{
			if (chart == null)
			{
				throw new ArgumentNullException(nameof(chart));
			}
			this.chart = chart;
		}

		public int SeriesCount
		{
			get
			{
				return chart.SeriesCount;
			}
		}

		public int DataPointCategoryCount
		{
			get
			{
				return chart.DataPointCategoryCount;
			}
		}

		public int DataPointSeriesCount
		{
			get
			{
				return chart.DataPointSeriesCount;
			}
		}

		public int PlainCategoryMembersCount
		{
			get
			{
				return chart.PlainCategoryMembers.Length;
			}
		}

		public int PlainSeriesMembersCount
		{
			get
			{
				return chart.PlainSeriesMembers.Length;
			}
		}

		public string NoRowsMessage
		{
			get
			{
				// The chart's message is returned only when it reports no rows; otherwise an empty
				// string means there is nothing to show.
				if (!chart.NoRows)
				{
					return string.Empty;
				}
				return chart.NoRowsMessage;
			}
		}

		public bool IsDesignTimeEnvironment
		{
			get
			{
				return false;
			}
		}

		public int GetSeriesPointMemberIndex(int plainSeriesIndex)
		{
			// Maps a position in the flattened series member list to that member's
			// MemberDataPointIndex, which ChartMember takes from its definition's StaticIndex.
			return chart.PlainSeriesMembers[plainSeriesIndex].MemberDataPointIndex;
		}

		public IChartSeries GetSeries(int index)
		{
			return chart.ChartSeries[index];
		}
	}
}
