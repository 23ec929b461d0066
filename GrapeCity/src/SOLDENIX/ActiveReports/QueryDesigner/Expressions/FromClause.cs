/*
 * Holds the FROM part of a query: one base table and the joins that follow it, in list order, with
 * Joins starting empty rather than null.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal class FromClause
	{
		public FromClause()
		{
			Joins = new List<JoinClause>();
		}

		public TableReference BaseTable { get; set; }
		public List<JoinClause> Joins { get; set; }
	}
}
