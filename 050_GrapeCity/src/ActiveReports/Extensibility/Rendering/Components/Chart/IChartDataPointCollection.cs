/*
 * Grid of chart data points that can be enumerated or indexed, with category, series and total
 * counts.
 */
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IChartDataPointCollection : IEnumerable<IChartDataPoint>
	{
		int CategoryCount { get; }
		int SeriesCount { get; }
		int Count { get; }
		/// <summary>
		/// Series comes first and category second; swapping them addresses a different point.
		/// </summary>
		IChartDataPoint this[int series, int category] { get; }
	}
}
