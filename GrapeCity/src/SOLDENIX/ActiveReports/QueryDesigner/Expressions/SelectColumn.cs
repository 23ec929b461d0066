/*
 * Represents one output column of a SELECT: the expression it selects and the alias it is given.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal sealed class SelectColumn
	{
		public SqlExpression Expression { get; set; }

		public string Alias { get; set; }

		public SelectColumn()
		{
		}

		public SelectColumn(SqlExpression expression, string alias)
		{
			Expression = expression;
			Alias = alias;
		}
	}
}
