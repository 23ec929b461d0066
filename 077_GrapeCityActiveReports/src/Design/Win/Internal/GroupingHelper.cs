/*
 * Gives a table group its grouping expression, page break, generated name and optional sort, all
 * taken from one grouping's settings.
 */
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class GroupingHelper
    {
        internal static void AddGroupingToGroup(HeaderFooterGroupSettings settings, PageReportModel.TableGroup group, string tableName, int index, bool startOnNewPage)
        {
            PageReportModel.PageBreak pageBreak = PageBreakFactory.GetPageBreakForGroup(startOnNewPage);
            // The name fills ReportDefaults.TableGroupNamePattern with the table name and a
            // one-based index, so index 0 supplies "1".
            group.Grouping = new PageReportModel.Grouping
            {
                PageBreak = pageBreak,
                Name = string.Format(ReportDefaults.TableGroupNamePattern, tableName, (index + 1).ToString())
            };
            // The expression is built from the grouping's source field by
            // AggregationExpressionBuilder2 and is the only one added here.
            group.Grouping.GroupExpressions.Add(ExpressionInfo.FromString(AggregationExpressionBuilder2.CreateDefaultExpression(settings.SourceFieldName, true)));
        }
        internal static void AddSortingToGroup(HeaderFooterGroupSettings settings, PageReportModel.TableGroup group)
        {
            // A grouping with SortingType.None adds nothing, so the group keeps whatever sorting
            // it already had.
            if (settings.SortingItem.SortingType == SortingType.None) return;
            PageReportModel.SortBy sorting = SortingFactory.GetSorting(settings.SortingItem, settings.SourceFieldName);
            group.Sorting.Add(sorting);
        }
    }
}
