/*
 * Keeps the table designer's grid cells as a list of cell ranges. Adding a table cell sites its
 * single report item with the designer host, wraps that item's designer in a range at the given
 * row and column with the cell's spans, and registers a matching TableCellDesigner in the internal
 * designer's Cells collection. Lookups find a range by its top-left position or by the report item
 * it stands for.
 */
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    public sealed partial class TableDesigner
    {
        private sealed class TableCells : CellRangeList
        {
            private readonly TableDesigner designer;
            public TableCells(TableDesigner designer)
            {
                this.designer = designer;
            }
            public void Add(TableCell tableCell, int rowIndex, int columnIndex)
            {
                // This local shadows the field, which is why the owning table designer is reached
                // as this.designer.
                TableCellDesigner designer;
                // When CreateGridCell fails, both the range and the designer come back null and
                // both are still added; the lookups below skip null ranges.
                Add(CreateGridCell(tableCell, rowIndex, columnIndex, out designer));
                this.designer.InternalDesigner.Cells.Add(designer);
            }

            // InitComponent for tableCell.ReportItems
            private CellRange2 CreateGridCell(TableCell cell, int rowIndex, int columnIndex, out TableCellDesigner designer)
            {
                designer = null;
                // Only a cell holding exactly one report item gets a range; an empty cell or one
                // with several items yields null.
                if (cell == null || cell.ReportItems.Count != 1)
                    return null;
                var host = this.designer.GetDesignerHost();
                if (host == null)
                    return null;

                // The item is sited first so that host.GetDesigner can return its designer.
                ReportDesignHelpers.SiteReportComponent(host, cell.ReportItems[0]);
                var itemDesigner = host.GetDesigner(cell.ReportItems[0]) as ReportItemDesigner;
                if (itemDesigner == null)
                    return null;

                designer = new TableCellDesigner(cell);

                // Only text box items get the cell designer's AutoMerge property shadowed onto
                // them.
                if (itemDesigner is TextBoxDesigner)
                {
                    var property = designer.AutoMergeProperty;
                    itemDesigner.ShadowProperties[property.Name] = property;
                }

                return new CellRange2(itemDesigner, rowIndex, cell.RowSpan, columnIndex, cell.ColSpan, CellRange2.Designation.Default);
            }

            public CellRange2 GetCell(int row, int col)
            {
                // Only the range whose top-left corner is at the given row and column matches; a
                // position inside a spanned cell returns null.
                foreach (var gridCell in this)
                    if (gridCell != null && gridCell.FirstRow == row && gridCell.FirstColumn == col)
                        return gridCell;

                return null;
            }

            public CellRange2 GetCell(ReportItem reportItem)
            {
                foreach (var gridCell in this)
                {
                    // A range's DesignatedItem takes precedence over its designer's component; the
                    // first match in list order wins.
                    var item = gridCell?.DesignatedItem ?? gridCell?.Designer?.Component;
                    if (item == reportItem)
                        return gridCell;
                }

                return null;
            }
        }
    }
}
