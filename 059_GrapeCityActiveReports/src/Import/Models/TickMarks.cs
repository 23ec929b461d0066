/*
 * Tick mark settings: enabled, interval, type and length expressions that start null, plus a
 * created style.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class TickMarks
	{
		public ExpressionInfo Enabled;

		public ExpressionInfo Interval;

		public ExpressionInfo Type;

		public ExpressionInfo Length;

		public Style Style = new Style();
	}
}
