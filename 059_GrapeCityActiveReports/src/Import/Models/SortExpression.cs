/*
 * One sort key: an expression that is empty by default, and a sort direction.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class SortExpression
	{
		public ExpressionInfo Value = ExpressionInfo.EmptyString;

		public SortByDirection Direction;
	}
}
