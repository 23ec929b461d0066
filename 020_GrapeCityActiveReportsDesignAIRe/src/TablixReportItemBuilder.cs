/*
 * Builds one Tablix report item from a tablix definition. BuildReportItem sizes the tablix from
 * the counts of values, column groups with totals and row groups. It then adds the body columns,
 * the column hierarchy, the row hierarchy, the value rows, the corner when there are row groups,
 * and the data properties. The column and row hierarchy roots returned by TablixHierarchyBuilder
 * are handed to SetValues, so both hierarchies must be built before the values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class TablixReportItemBuilder
    {
        private readonly TablixDefinition _model;
        private readonly ConverterSettings _converterSettings;
        private TablixElementsFactory _tablixElementsFactory;

        public TablixReportItemBuilder(TablixDefinition model, ConverterSettings converterSettings)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _converterSettings = converterSettings ?? throw new ArgumentNullException(nameof(converterSettings));
            _tablixElementsFactory = new TablixElementsFactory(_converterSettings);
        }

        private void SetDataProperties(Tablix tablix)
        {
            tablix.DataSetName = _converterSettings.DataSetName;
            tablix.RepeatColumnHeaders = true;
            tablix.RepeatRowHeaders = true;
        }

        private (Length tablixWidth, Length tablixHeight, Length columnWidth, Length rowHeight) CalculateSizes(
            int totalColumnSlots, int columnGroupsCount, int rowsCount)
        {
            // With no column groups, the column hierarchy still has one header row of empty
            // members, so at least one row is counted.
            if (columnGroupsCount == 0)
            {
                columnGroupsCount = 1;
            }
            var componentSize = _converterSettings.ComponentSize;
            // With a valid component size, the tablix takes that size and splits it evenly: for 6
            // in × 3 in, 5 column slots, and 2 column groups plus 2 rows, each column is 1.2 in
            // and each row 0.75 in.
            if (componentSize != null && componentSize.IsValid)
            {
                var computedWidth = totalColumnSlots > 0 ?
                    new Length(componentSize.Width.ToInches() / totalColumnSlots, Length.Unit.Inches) :
                    ReportDefaults.ColumnWidth;
                var computedHeight = (columnGroupsCount + rowsCount) > 0 ?
                    new Length(componentSize.Height.ToInches() / (columnGroupsCount + rowsCount), Length.Unit.Inches) :
                    ReportDefaults.RowHeight;

                return (componentSize.Width, componentSize.Height, computedWidth, computedHeight);
            }

            // Otherwise the defaults size each cell, and the tablix grows with the counts.
            Length columnWidth = ReportDefaults.ColumnWidth;
            return (Length.Multiply(columnWidth, totalColumnSlots), Length.Multiply(ReportDefaults.RowHeight, columnGroupsCount + rowsCount), columnWidth, ReportDefaults.RowHeight);
        }

        private void SetTablixSize(Tablix tablix, Length tablixWidth, Length tablixHeight)
        {
            tablix.Width = UnitConverter.ConvertToUnit(tablixWidth, _converterSettings.MeasurementUnits);
            tablix.Height = UnitConverter.ConvertToUnit(tablixHeight, _converterSettings.MeasurementUnits);
        }

        private void SetDefaultLocation(Tablix tablix)
        {
            tablix.Top = UnitConverter.ConvertToUnit(new Length(0d, Length.Unit.Inches), _converterSettings.MeasurementUnits);
            tablix.Left = UnitConverter.ConvertToUnit(new Length(0d, Length.Unit.Inches), _converterSettings.MeasurementUnits);
        }

        private void SetValues(TablixGroup rowGroupsHierarchy, TablixGroup columnGroupsHierarchy, Tablix tablix, Length rowHeight)
        {
            var tablixValues = TablixValueConverter.Convert(_model.TablixValuesSettings).ToList();

            TablixValuesPopulator.SetValues(tablix, rowGroupsHierarchy, columnGroupsHierarchy, tablixValues, rowHeight, _tablixElementsFactory);
        }

        /// <summary>
        /// One row for the values plus one per row group.
        /// </summary>
        private int GetRowsCount(int totalCounts)
        {
            return 1 + totalCounts;
        }

        private void SetCorners(IEnumerable<TablixGroup> rowGroups, Tablix tablix, IEnumerable<TablixGroup> columnGroups, TablixElementsFactory factory)
        {
            if (!rowGroups.Any())
            {
                return;
            }
            var nEmptyCornerRows = rowGroups.Count();
            TablixCornerExtensions.AddTablixCorner(tablix, nEmptyCornerRows, columnGroups.Count(), _converterSettings.DataSetName, factory);
        }

        public ReportItem BuildReportItem()
        {
            Tablix tablix = _tablixElementsFactory.CreateTablix();
            SetDefaultLocation(tablix);

            int rowGroupsCount = _model.RowGroupingsSettings.Count();
            int countValues = _model.TablixValuesSettings.Count();
            List<TablixGroup> columnGroups = TablixGroupingConverter.Convert(_model.ColumnGroupingsSettings, _converterSettings.SourceFields).ToList();
            // Every column group with a total repeats the value columns once more: 2 values with
            // groups Year (total) and Quarter (no total) give 2 × (1 + 1) = 4 body columns.
            int totalColumnsCounts = columnGroups.Count(x => x.IncludeTotal);
            int columnGroupsCount = countValues * (totalColumnsCounts + 1);
            int rowsCount = GetRowsCount(rowGroupsCount);

            // Row-group header slots are counted in the width split alongside body columns, but
            // SetColumns below adds TablixColumns only for the body columns.
            var sizes = CalculateSizes(columnGroupsCount+ rowGroupsCount, columnGroups.Count, rowsCount);
            (Length tablixWidth, Length tablixHeight, Length columnWidth, Length rowHeight) = sizes;
            SetTablixSize(tablix, tablixWidth, tablixHeight);

            TablixHierarchyBuilder tablixColumnsCreator = new TablixHierarchyBuilder(_converterSettings);
            tablixColumnsCreator.SetColumns(columnWidth, columnGroupsCount, tablix, _tablixElementsFactory);
            // Runs after SetColumns; the returned root, or null when there are no column groups,
            // later decides whether the values map uses column segments or the flat layout.
            TablixGroup columnGroupsHierarchy = tablixColumnsCreator.SetColumnGroups(tablix, columnGroups, countValues, rowHeight, _tablixElementsFactory);

            List<TablixGroup> rowGroups = TablixGroupingConverter.Convert(_model.RowGroupingsSettings, _converterSettings.SourceFields).ToList();
            TablixGroup rowGroupsHierarchy = tablixColumnsCreator.SetRowGroups(tablix, rowGroups, columnWidth, _tablixElementsFactory);

            // Needs both roots, so it comes after the two hierarchy calls.
            SetValues(rowGroupsHierarchy, columnGroupsHierarchy, tablix, rowHeight);

            if (_model.RowGroupingsSettings.Any())
            {
                SetCorners(rowGroups, tablix, columnGroups, _tablixElementsFactory);
            }

            // Binds the tablix to the settings' data set and repeats both kinds of header.
            SetDataProperties(tablix);

            return tablix;
        }
    }
}
