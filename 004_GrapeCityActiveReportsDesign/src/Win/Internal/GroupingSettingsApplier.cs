/*
 * Applies one wizard grouping's settings to a table group. It assigns a named grouping with a page
 * break chosen from the new-page flag and one group expression built from the source field. It
 * then adds a sort on that field unless sorting is None.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using DataBindingWizard.ViewModels.Grouping;
using DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.Enterprise.Data.Expressions;
using PageReportModel;

internal static class GroupingSettingsApplier
{
    internal static void AddGroupingToGroup(
        TableGroupSettings groupSettings,
        PageReportModel.TableGroup tableGroup,
        string tableName,
        int currentGroupIndex,
        bool startEachGroupOnNewPage)
    {
        var pageBreak = PageBreakFactory.GetPageBreakForGroup(startEachGroupOnNewPage);

        tableGroup.Grouping = new Grouping
        {
            PageBreak = pageBreak,
            Name = string.Format(ReportDefaults.TableGroupNamePattern, tableName, (currentGroupIndex + 1).ToString())
        };

        // Groups on the default expression built from the grouping's source field.
        tableGroup.Grouping.GroupExpressions.Add(ExpressionInfo.FromString(AggregationExpressionBuilder2.CreateDefaultExpression(groupSettings.SourceFieldName, true)));
    }

    internal static void AddSortingToGroup(
        TableGroupSettings groupSettings,
        PageReportModel.TableGroup tableGroup)
    {
        // None leaves the group's sort list untouched instead of adding an empty entry.
        if (groupSettings.SortingItem.SortingType == SortingType.None)
        {
            return;
        }

        // Builds a sort entry from the grouping's sorting item and field name.
        var sorting = ColumnSorts.GetSorting(
            groupSettings.SortingItem,
            groupSettings.SourceFieldName);

        tableGroup.Sorting.Add(sorting);
    }
}
