/*
 * Fills a tablix's column and row hierarchies and its body columns. SetColumns adds body columns
 * of one width. SetColumnGroups and SetRowGroups each turn a group list into a single root group,
 * build hierarchy members from it and append them, then return the root so the caller can later
 * build the value matrix from the same hierarchies. An empty group list yields placeholder members
 * and a null root instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class TablixHierarchyBuilder
    {
        private readonly ConverterSettings _converterSettings;

        public TablixHierarchyBuilder(ConverterSettings converterSettings)
        {
            _converterSettings = converterSettings ?? throw new ArgumentNullException(nameof(converterSettings));
        }

        internal TablixGroup SetRowGroups(Tablix tablix,
            IEnumerable<TablixGroup> groups,
            Length columnWidth,
            TablixElementsFactory factory)
        {
            if(!groups.Any())
            {
                // With no row groups, a single member with no header is added and null is
                // returned, which later gives the value map exactly one row.
                tablix.TablixRowHierarchy.TablixMembers.Add(factory.CreateTablixMember(null));
                return null;
            }

            (TablixGroup firstRowGroup, int columnGroupsCount) = ReorganizeSequenceGroups(groups);

            // The count passed on is the number of groups in this list, whatever the local name
            // says.
            IEnumerable<TablixMember> rowsMembers = ((IBuilder<IEnumerable<TablixMember>>)new RowGroupBuilder(
                firstRowGroup,
                columnGroupsCount,
                columnWidth, tablix.Name, factory)).Build();

            foreach (var tablixMember in rowsMembers.ToList())
            {
                tablix.TablixRowHierarchy.TablixMembers.Add(tablixMember);
            }

            return firstRowGroup;
        }

        private (TablixGroup firstRowGroup, int columnGroupsCount) ReorganizeSequenceGroups(IEnumerable<TablixGroup> groups)
        {
            // Counted before layout so it reflects every group passed in; if the layout returns no
            // root, the pair becomes (null, 0).
            int columnGroupsCount = groups.Count();
            IBuilder<TablixGroup> rowsMembersStructure = new GroupLayoutBuilder(groups);
            var firstRowGroup = rowsMembersStructure.Build();
            if(firstRowGroup == null)
            {
                return (default(TablixGroup), 0);
            }
            return (firstRowGroup, columnGroupsCount);
        }

        internal TablixGroup SetColumnGroups(Tablix tablix,
            IEnumerable<TablixGroup> groups,
            int countValues,
            Length rowHeight,
            TablixElementsFactory factory)
        {
            //process empty case
            if (!groups.Any())
            {
                // One empty, centre-styled header member per value matches the flat value map,
                // where each value gets its own column; with zero values nothing is added.
                AddEmptySegmentsToColumnGroups(tablix, countValues, rowHeight, factory);
                return null;
            }

            (TablixGroup firstColumnGroup, int rowGroupsCount) = ReorganizeSequenceGroups(groups);

            IEnumerable<TablixMember> columnsMembers = ((IBuilder<IEnumerable<TablixMember>>)new ColumnGroupBuilder(
                factory,
                firstColumnGroup,
                rowGroupsCount,
                countValues,
                tablix.Name,
                rowHeight)).Build();

            foreach (var tablixMember in columnsMembers.ToList())
            {
                tablix.TablixColumnHierarchy.TablixMembers.Add(tablixMember);
            }

            return firstColumnGroup;
        }

        private void AddEmptySegmentsToColumnGroups(Tablix tablix, int countValues, Length rowHeight, TablixElementsFactory factory)
        {
            int emptyColumnMembersCount = 0;
            while (emptyColumnMembersCount < countValues)
            {
                var corner = factory.CreateTablixHeader(string.Empty, string.Empty, rowHeight);
                // The cast yields null if the cell holds another kind of report item, and the
                // style helper then does nothing.
                HeaderStyleHelper.ApplyDefaultHeaderStyle(corner.CellContents.ReportItem as TextBox);
                tablix.TablixColumnHierarchy.TablixMembers.Add(factory.CreateTablixMember(corner));
                emptyColumnMembersCount++;
            }
        }

        internal void SetColumns(Length columnWidth, int columnsCount, Tablix tablix, TablixElementsFactory factory)
        {
            // Converted once to the settings' measurement units, so every column gets this same
            // width; a count of zero adds no columns.
            Length computedWidth = UnitConverter.ConvertToUnit(columnWidth, _converterSettings.MeasurementUnits);
            for (int n = 0; n < columnsCount; n++)
            {
                tablix.TablixBody.TablixColumns.Add(factory.CreateTablixColumn(computedWidth));
            }
        }
    }
}
