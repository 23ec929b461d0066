using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    /// <summary>
    /// Designer for the page report <see cref="GrapeCity.ActiveReports.PageReportModel.Table" /> report item.
    /// </summary>
    [ToolboxItem(false)]
    public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        /// <summary>
        /// Collection of the grid cells that represent the table cells.
        /// </summary>
        private sealed partial class TableCells : BehaviorListBase
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="TableCells"/> class.
            /// </summary>
            /// <param name="designer"><see cref="TableDesigner" /> instance.</param>
            public TableCells(TableDesigner designer) => this.designer = designer;

            /// <summary>
            /// Add new <see cref="TableCell"/>.
            /// </summary>
            /// <param name="cell">New item.</param>
            /// <param name="row">Row number of table.</param>
            /// <param name="column">Column number of table.</param>
            public void Add(TableCell cell, int row, int column)
            {
                TableCellDesigner cellDesigner;
                // A null grid cell is still added to this list, while only a non-null cell
                // designer reaches the internal designer's cell list, so the two lists can differ
                // in length.
                Add(CreateGridCell(cell, row, column, out cellDesigner));
                designer.InternalDesigner.Cells.Add(cellDesigner);
            }

            private GridCell CreateGridCell(TableCell cell, int row, int column, out TableCellDesigner cellDesigner)
            {
                cellDesigner = null;
                // Only a cell that holds exactly one report item gets a grid cell; an empty cell
                // or a cell with several items yields null.
                if (cell == null || cell.ReportItems.Count != 1)
                {
                    return null;
                }

                var host = designer.GetDesignerHost();
                if (host == null)
                {
                    return null;
                }

                // The report item is sited first so that the host can return a designer for it on
                // the next line.
                host.SiteReportComponent(cell.ReportItems[0]);
                var reportItemDesigner = host.GetDesigner(cell.ReportItems[0]) as ReportItemDesigner;
                if (reportItemDesigner == null)
                {
                    return null;
                }

                cellDesigner = new TableCellDesigner(cell);
                // Only text box designers get the cell's AutoMerge property shadowed, so it is set
                // through the cell designer rather than on the text box.
                if (reportItemDesigner is TextBoxDesigner)
                {
                    var prop = cellDesigner.AutoMergeProperty;
                    reportItemDesigner.ShadowProperties[prop.Name] = prop;
                }

                // Row and column spans come from the table cell, so a merged cell covers several
                // grid positions but is recorded once at its first row and column.
                return new GridCell(reportItemDesigner, row, cell.RowSpan, column, cell.ColSpan, GridCell.Designation.Default);
            }

            /// <summary>
            /// Find cell grid item specified by index of the row and column.
            /// </summary>
            /// <param name="row">Row number of table.</param>
            /// <param name="column">Column number of table.</param>
            public GridCell GetCell(int row, int column)
            {
                // Null entries left by failed cell creation are skipped, and only a cell's
                // top-left position matches, so a position inside a span returns null.
                foreach (GridCell gt in this)
                {
                    if (gt == null) continue;
                    if (gt.FirstRow == row && gt.FirstColumn == column) return gt;
                }

                return null;
            }

            /// <summary>
            /// Find cell grid item specified by <see cref="ReportItem"/>.
            /// </summary>
            /// <param name="component">Report item specified in TableCell.ReportItems property.</param>
            public GridCell GetCell(ReportItem component)
            {
                foreach (GridCell gt in this)
                {
                    IComponent item = null;
                    if (gt != null)
                    {
                        item = gt.DesignatedItem;
                    }

                    // When no designated item is set, the cell falls back to the component of its
                    // designer; a null entry leaves item null and never matches a non-null
                    // component.
                    if (item == null)
                    {
                        item = gt?.Designer?.Component;
                    }

                    if (item == component)
                    {
                        return gt;
                    }
                }

                return null;
            }
        }
    }
}
