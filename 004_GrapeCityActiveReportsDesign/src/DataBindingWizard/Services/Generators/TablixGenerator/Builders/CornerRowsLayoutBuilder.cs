/*
 * Builds the tablix corner block that sits above the row group header columns. Build adds one
 * header row and then columnLevelCount − 1 filler rows, all on the corner returned by
 * ElementsFactory.GetOrCreateCorner. The header row's first cell shows the camel-case-converted
 * data set name. When there are several column levels or row groups, that cell is stretched with
 * RowSpan and ColSpan to cover the whole block. Example: with 2 row groups and 3 column levels,
 * the header row holds the name cell (RowSpan 3, ColSpan 2) plus 1 empty cell, followed by 2 rows
 * of 2 empty cells each.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.TablixBuilder;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders
{
    internal class CornerRowsLayoutBuilder : TablixElementsBuilder, ITablixBuilder<TablixCorner>
    {
        private readonly string _dataSetName;
        private readonly int _rowGroupsCount;
        private readonly int _columnLevelCount;

        public CornerRowsLayoutBuilder(string dataSetName, int rowGroupsCount, int columnLevelCount, TablixElementsFactory factory) : base(factory)
        {
            _dataSetName = dataSetName;
            _rowGroupsCount = rowGroupsCount;
            _columnLevelCount = columnLevelCount;
        }

        private TablixCorner BuildTablixCorner()
        {
            var tablixCorner = ElementsFactory.GetOrCreateCorner();

            AddHeaderCornerRow(tablixCorner);
            AddEmptyCornerRows(tablixCorner);
            return tablixCorner;
        }

        private void AddEmptyCornerRows(TablixCorner tablixCorner)
        {
            // The header row already fills the first column level, so only the remaining levels
            // need filler rows; a count of 0 or 1 column levels gives no extra rows.
            var countEmptyCornerRows = _columnLevelCount - 1;
            if (countEmptyCornerRows <= 0)
            {
                return;
            }

            for (int i = 0; i < countEmptyCornerRows; i++)
            {
                var currentRow = ElementsFactory.CreateTablixCornerRow();
                // Each filler row gets one empty cell per row group, so every corner row has the
                // same cell count as the header row.
                for (int j = 0; j < _rowGroupsCount; j++)
                {
                    currentRow.TablixCornerCell.Add(ElementsFactory.CreateTablixCornerCell(string.Empty, string.Empty));
                }

                tablixCorner.TablixCornerRows.Add(currentRow);
            }
        }

        private void AddHeaderCornerRow(TablixCorner tablixCorner)
        {
            var tablixCornerRow = BuildHeaderTablixCornerRow();
            tablixCorner.TablixCornerRows.Add(tablixCornerRow);
        }

        private TablixCornerRow BuildHeaderTablixCornerRow()
        {
            var row = ElementsFactory.CreateTablixCornerRow();
            var cell = CreateDataSetNameTablixCornerCell();
            row.TablixCornerCell.Add(cell);

            // The loop runs rowGroupsCount − 1 times because the name cell already occupies the
            // first position; with 0 or 1 row groups the row holds only the name cell.
            for (int i = 0; i < _rowGroupsCount - 1; i++)
            {
                row.TablixCornerCell.Add(ElementsFactory.CreateTablixCornerCell(string.Empty, string.Empty));
            }

            return row;
        }

        private TablixCornerCell CreateDataSetNameTablixCornerCell()
        {
            var sourceDataSetName = CamelCaseConverter.CamelCaseConverter.Convert(_dataSetName);
            var cell = ElementsFactory.CreateTablixCornerCell(string.Empty, sourceDataSetName);
            TablixStyles.ApplyDefaultHeaderStyle(cell.CellContents?.ReportItem as TextBox);

            // The row span stretches the name cell down over the filler rows added later by
            // AddEmptyCornerRows, so the cell covers every column level.
            if (_columnLevelCount > 1 && cell.CellContents != null)
            {
                cell.CellContents.RowSpan = _columnLevelCount;
            }
            // The column span covers the empty cells padded after it in the header row, so the
            // name reads across all row group columns.
            if (_rowGroupsCount > 1 && cell.CellContents != null)
            {
                cell.CellContents.ColSpan = _rowGroupsCount;
            }

            return cell;
        }

        public TablixCorner Build()
        {
            return BuildTablixCorner();
        }
    }
}
