/*
 * Grid line settings: enabled and interval expressions that start null, plus a created style.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class GridLines
	{
		public ExpressionInfo Enabled;

		public ExpressionInfo Interval;

		public Style Style = new Style();
	}
}
