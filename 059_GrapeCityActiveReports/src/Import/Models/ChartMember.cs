/*
 * One node of a chart category or series hierarchy, with a label, data element settings, grouping
 * and sort expressions. Child members nest in ChartMembers to form a tree.
 */
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public class ChartMember
	{
		public ExpressionInfo Label = ExpressionInfo.EmptyString;

		public string DataElementName;

		public DataElementOutput DataElementOutput;

		public Grouping Grouping = new Grouping();

		public Collection<SortExpression> SortExpressions = new Collection<SortExpression>();

		public Collection<ChartMember> ChartMembers = new Collection<ChartMember>();
	}
}
