/*
 * Fills a Tablix's row hierarchy, column hierarchy and body columns from wizard group settings.
 * SetRowGroups and SetColumnGroups each nest the flat group list with HierarchicalGroupBuilder and
 * hand the result to a layout builder. They then append the produced members to the matching
 * hierarchy and return the nested tree. That returned tree, or null when there are no groups, is
 * what TablixValues.SetValues passes into TablixValuesMap, where null means no grouping on that
 * axis. SetColumns adds the body columns separately, each with the same width.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.TablixBuilder.Builders.DesignTimeBuilders.GroupingsBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders.DesignTimeBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core
{
    internal static class TablixGroups
    {
        internal static GroupValue SetRowGroups(Tablix tablix, IEnumerable<GroupValue> groups, TypeOrderGroup typeOrderGroup, Length columnWidth, TablixElementsFactory factory)
        {
            // With no row groups, a single member with a null header is added, and the method
            // returns null; TablixValuesMap then produces exactly one row, scoped to the tablix
            // itself.
            if (groups.Any() == false)
            {
                tablix.TablixRowHierarchy.TablixMembers.Add(factory.CreateTablixMember(null));
                return null;
            }

            var reorganizeTreeHierarchy = ReorganizeSequenceGroups(groups);
            var tablixMembers = GetLayoutBuilder(typeOrderGroup, reorganizeTreeHierarchy.groupsTree, reorganizeTreeHierarchy.countLevels, columnWidth, tablix.Name, factory).Build();

            // Members are appended after any existing ones, in the order the layout builder
            // produced them.
            for (int i = 0; i < tablixMembers.Count(); i++)
            {
                tablix.TablixRowHierarchy.TablixMembers.Add(tablixMembers.ElementAt(i));
            }
            return reorganizeTreeHierarchy.groupsTree;
        }

        private static ITablixBuilder<IEnumerable<TablixMember>> GetLayoutBuilder(TypeOrderGroup typeOrderGroup, GroupValue groupsTree, int countLevels, Length columnWidth, string tablixName, TablixElementsFactory factory)
        {
            // Only Hierarchical gets the full level count. Every other order type uses the stepped
            // builder with a fixed level argument of 1.
            if (typeOrderGroup == TypeOrderGroup.Hierarchical)
            {
                return new RowGroupsLayoutBuilder(groupsTree, countLevels, columnWidth, tablixName, factory);
            }
            return new SteppedHierarchicalLayoutBuilder(groupsTree, 1, columnWidth, tablixName, factory);
        }
        private static (GroupValue groupsTree, int countLevels) ReorganizeSequenceGroups(IEnumerable<GroupValue> groups)
        {
            // The level count is the number of input groups, taken before nesting. If the builder
            // returns no tree, the pair (null, 0) is returned, so callers can get a null tree even
            // for a non-empty list.
            var countLevels = groups.Count();
            var groupsTree = ((ITablixBuilder<GroupValue>)new HierarchicalGroupBuilder(groups)).Build();
            if (groupsTree == null)
            {
                return (null, 0);
            }

            return (groupsTree, countLevels);
        }

        internal static GroupValue SetColumnGroups(Tablix tablix, IEnumerable<GroupValue> groups, int countValues, Length rowHeight, TablixElementsFactory factory)
        {
            if (groups.Any() == false)
            {
                // With no column groups, one empty header member is added per value, each using
                // the converted default row height; a countValues of 0 adds nothing and the method
                // returns null.
                AddEmptySegmentsToColumnGroups(tablix, countValues, factory);
                return null;
            }

            var reorganizeTreeHierarchy = ReorganizeSequenceGroups(groups);
            var tablixMembers = ((ITablixBuilder<IEnumerable<TablixMember>>)new ColumnGroupsLayoutBuilder(factory, reorganizeTreeHierarchy.groupsTree, reorganizeTreeHierarchy.countLevels, countValues, tablix.Name, rowHeight)).Build();

            for (int i = 0; i < tablixMembers.Count(); i++)
            {
                tablix.TablixColumnHierarchy.TablixMembers.Add(tablixMembers.ElementAt(i));
            }

            return reorganizeTreeHierarchy.groupsTree;
        }

        private static void AddEmptySegmentsToColumnGroups(Tablix tablix, int countValues, TablixElementsFactory factory)
        {
            for (int i = 0; i < countValues; i++)
            {
                tablix.TablixColumnHierarchy.TablixMembers.Add(factory.CreateTablixMember(factory.CreateTablixHeader(string.Empty, string.Empty, CommonTools.UnitConverter.ConvertToGlobalUnits(CommonTools.Constants.RowHeight))));
            }
        }
        internal static void SetColumns(Length columnWidth, int columnsCount, Tablix tablix, TablixElementsFactory factory)
        {
            // The width is converted to global units once and reused for every column; a
            // columnsCount of zero or less adds no columns.
            var globalColumnWidth = CommonTools.UnitConverter.ConvertToGlobalUnits(columnWidth);
            for (int i = 0; i < columnsCount; i++)
            {
                tablix.TablixBody.TablixColumns.Add(factory.CreateTablixColumn(globalColumnWidth));

            }
        }
    }
}
