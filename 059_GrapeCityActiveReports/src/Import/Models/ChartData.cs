/*
 * Wraps the chart's list of series, which starts empty.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.Import.Models
{
	public class ChartData
	{
		public Collection<ChartSeries> ChartSeriesCollection = new Collection<ChartSeries>();
	}
}
