/*
 * Legend text and hidden expressions for one chart item. Both start null.
 */
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class ChartItemInLegend
	{
		public ExpressionInfo LegendText;

		public ExpressionInfo Hidden;
	}
}
