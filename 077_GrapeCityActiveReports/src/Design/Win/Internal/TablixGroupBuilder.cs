/*
 * Fills a tablix's row and column hierarchies and its body columns from converted group
 * descriptors. Each side first combines its descriptor list into one descriptor via
 * GroupsLayoutBuilder and passes it to a layout builder. The members that builder produces are
 * appended to the hierarchy, and the combined descriptor is returned so the caller can build the
 * value grid against it. A side with no groups gets placeholder members instead and returns null,
 * which ValuesMapBuilder treats as the whole-tablix scope.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class TablixGroupBuilder
    {
        internal static GroupDescriptor SetRowGroups(Tablix tablix, IEnumerable<GroupDescriptor> rows, TypeOrderGroup typeOrderGroup, Length columnWidth, TablixBuilder generator)
        {
            if (!rows.Any()) //Добавить в ряды пустую ячейку
            {
                tablix.TablixRowHierarchy.TablixMembers.Add(TablixBuilder.CreateTablixMember());
                // A null result makes ValuesMapBuilder use a single row scoped to the tablix name.
                return null;
            }

            var reorganizedGroups = ReorganizeSequenceGroups(rows);

            var builder = GetLayoutBuilder(typeOrderGroup, reorganizedGroups.Group, reorganizedGroups.Levels, columnWidth, tablix.Name, generator);
            var tablixMembers = builder.Build();

            for (int i = 0; i < tablixMembers.Count(); i++)
            {
                tablix.TablixRowHierarchy.TablixMembers.Add(tablixMembers.ElementAt(i));
            }

            return reorganizedGroups.Group;
        }

        private static IBuilder<IEnumerable<TablixMember>> GetLayoutBuilder(TypeOrderGroup typeOrderGroup, GroupDescriptor group, int levels, Length columnWidth, string tablixName, TablixBuilder generator)
        {
            // Hierarchical groups get a layout that knows the level count, while stepped groups go
            // to TablixRowGroupBuilder with a level of 1.
            return typeOrderGroup == TypeOrderGroup.Hierarchical
               ? (IBuilder<IEnumerable<TablixMember>>)new RowGroupLayout(group, levels, columnWidth, tablixName, generator)
               : new TablixRowGroupBuilder(group, 1, columnWidth, tablixName, generator);
        }

        private static (GroupDescriptor Group, int Levels) ReorganizeSequenceGroups(IEnumerable<GroupDescriptor> rows)
        {
            // Levels is the number of input descriptors, counted before combining, so 3 groupings
            // give 3 levels. It becomes 0 when the combined group is null.
            int levels = rows.Count();

            var group = new GroupsLayoutBuilder(rows).Build();
            if(group == null)
                return (null, 0);

            return (group, levels);
        }

        internal static GroupDescriptor SetColumnGroups(Tablix tablix, IEnumerable<GroupDescriptor> columns, int valuesCount, Length columnHeight, TablixBuilder generator)
        {
            if (!columns.Any())
            {
                // One empty header per value matches the value columns Build adds when there are
                // no column groupings; for example, 3 values give 3 headers.
                AddEmptySegmentsToColumnGroups(tablix, valuesCount, generator);
                return null;
            }

            var reorganizedGroups = ReorganizeSequenceGroups(columns);

            var builder = new ColumnGroupLayout(generator, reorganizedGroups.Group, reorganizedGroups.Levels, valuesCount, tablix.Name, columnHeight);
            var tablixMembers = builder.Build();

            for (int i = 0; i < tablixMembers.Count(); i++)
            {
                tablix.TablixColumnHierarchy.TablixMembers.Add(tablixMembers.ElementAt(i));
            }

            return reorganizedGroups.Group;
        }

        private static void AddEmptySegmentsToColumnGroups(Tablix tablix, int count, TablixBuilder generator)
        {
            // A null generator falls back to the shared default builder.
            if (generator == null)
                generator = TablixBuilder.Default;

            for (int i = 0; i < count; i++)
            {
                tablix.TablixColumnHierarchy.TablixMembers.Add(TablixBuilder.CreateTablixMember(generator.CreateTablixHeader(string.Empty, string.Empty, ReportDefaults.RowHeight.ConvertToGlobalUnits())));
            }
        }

        internal static void SetColumns(Length columnWidth, int columnCounter, Tablix tablix)
        {
            // The width is converted once, and every added column gets that same width.
            var width = columnWidth.ConvertToGlobalUnits();

            for (int i = 0; i < columnCounter; i++)
            {
                tablix.TablixBody.TablixColumns.Add(TablixBuilder.CreateTablixColumn(width));
            }
        }
    }
}
