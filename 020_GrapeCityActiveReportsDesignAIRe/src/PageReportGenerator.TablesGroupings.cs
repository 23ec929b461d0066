/*
 * Gives a table group its Grouping: a page break chosen by the new-page flag, a name built from
 * the table name and group position, and one group expression on the source field.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class GroupingHelper
	{
		internal static void AddGroupingToGroup(GroupSettings groupSettings, TableGroup tableGroup, string tableName, int currentGroupIndex, bool startEachGroupOnNewPage)
			{
				PageBreak pageBreak = PageBreakFactory.GetPageBreakForGroup(startEachGroupOnNewPage);

				// The name uses a one-based position, so index 0 fills the pattern with the table
				// name and "1".
				tableGroup.Grouping = new Grouping()
				{
					PageBreak = pageBreak,
					Name = string.Format(ReportDefaults.TableGroupNamePattern, tableName, (currentGroupIndex + 1).ToString())
	
				};
				tableGroup.Grouping.GroupExpressions.Add(ExpressionInfo.FromString(
					ExpressionHelper.CreateDefaultExpression(groupSettings.SourceFieldName, true)));
			}
		}
}
