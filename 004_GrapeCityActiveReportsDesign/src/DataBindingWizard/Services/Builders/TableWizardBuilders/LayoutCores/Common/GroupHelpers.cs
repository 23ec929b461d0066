/*
 * Fills a TableGroup from one grouping setting. AddGroupingToGroup sets the page break, a name
 * built from the table name and a one-based group index, and a single group expression on the
 * source field. AddSortingToGroup adds one sort unless the sorting type is None.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.Common
{
    internal static class GroupHelpers
    {
        internal static void AddGroupingToGroup(TableGroupingSettings groupSettings, TableGroup tableGroup, string tableName, int currentGroupIndex, bool startEachGroupOnNewPage)
        {
            var pageBreak = PageBreaksTools.GetPageBreakForGroup(startEachGroupOnNewPage);
            
            // The name uses the one-based position, so index 0 on a table named Table1 fills the
            // pattern with Table1 and "1". Names therefore differ per group only while each index
            // is passed once.
            tableGroup.Grouping = new Grouping()
            {
                PageBreak = pageBreak,
                Name = string.Format(CommonTools.Constants.TableGroupNamePattern, tableName, (currentGroupIndex + 1).ToString())
            };

            tableGroup.Grouping.GroupExpressions.Add(ExpressionInfo.FromString(AggregationFactoryBase.CreateDefaultExpression(groupSettings.SourceFieldName, true)));
        }

        internal static void AddSortingToGroup(TableGroupingSettings groupSettings, TableGroup tableGroup)
        {
            // With SortingType.None the group's sorting collection is left untouched.
            if (groupSettings.SortingItem.SortingType == SortingType.None)
            {
                return;
            }

            var sorting = SortingsTools.GetSorting(groupSettings.SortingItem, groupSettings.SourceFieldName);

            tableGroup.Sorting.Add(sorting);
        }
    }
}
