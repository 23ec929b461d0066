/*
 * Presents an IChart as an IChartDataSource, forwarding counts, the series list and member lookups
 * unchanged. The only exceptions are the no-rows message, which is empty unless the chart has no
 * rows, and the design-time flag, which is always false.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ChartModelAdapter : IChartDataSource
	{
		private readonly IChart chart;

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

		internal ChartModelAdapter(IChart chart)
		{
			if (chart == null)
			{
				throw new ArgumentNullException("chart");
			}
			this.chart = chart;
		}

		/// <summary>
		/// Looks up the series member at the given position in PlainSeriesMembers and returns its
		/// MemberDataPointIndex, which ChartMember takes from the definition's StaticIndex.
		/// </summary>
		public int GetSeriesPointMemberIndex(int index)
		{
			return chart.PlainSeriesMembers[index].MemberDataPointIndex;
		}

		public IChartSeries GetSeries(int index)
		{
			return chart.ChartSeries[index];
		}
	}
}
