/*
 * Holds one chart area's style and its category and value axis lists, all created empty.
 */
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Import.Models
{
	public class ChartArea
	{
		public Style Style = new Style();

		public Collection<ChartAxis> CategoryAxes = new Collection<ChartAxis>();

		public Collection<ChartAxis> ValueAxes = new Collection<ChartAxis>();
	}
}
