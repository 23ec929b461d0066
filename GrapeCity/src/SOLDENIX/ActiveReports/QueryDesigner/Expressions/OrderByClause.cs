/*
 * Represents one ORDER BY term: the expression to sort on and its direction.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal sealed class OrderByClause
	{
		public SqlExpression By { get; set; }

		public OrderByDirection Direction { get; set; }

		/// <summary>
		/// Leaves By null and Direction at the enum's default value.
		/// </summary>
		public OrderByClause()
		{
		}

		public OrderByClause(SqlExpression by, OrderByDirection direction)
		{
			By = by;
			Direction = direction;
		}
	}
}
