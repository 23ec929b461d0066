/*
 * Part of the table designer that keeps an empty action list class and the list of grid cells
 * built from the table's cells. TableCells.Add turns each table cell into a grid cell bound to the
 * designer of the cell's single report item. It also registers a matching TableCellDesigner with
 * InternalDesigner.Cells, so both lists grow together in the same order. The two GetCell overloads
 * look a grid cell up by its top-left position or by the report item it designates or whose
 * designer it holds.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Printing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.TableColumnSettings;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Mqs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Mqs.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Zoom;
using GrapeCity.ActiveReports.Design.InteractiveSizingGrid.Layout;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using DdrString=GrapeCity.ActiveReports.Design.DdrDesigner.Resources.Strings;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    /// <summary>
    /// This class defines TableDesigner.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
    {
        #region nested classes

        /// <summary>
        /// Controller of the action lists.
        /// </summary>
        internal sealed class TableActionList : GrapeCity.ActiveReports.Design.Win.Internal.ComponentActionList2
        {
        }

        /// <summary>
        /// Entries can be null, because CreateGridCell returns null for unusable cells and Add
        /// stores that result as is. Both lookups skip null entries.
        /// </summary>
        private sealed class TableCells : GrapeCity.ActiveReports.Design.Win.Internal.ItemListBase
        {
            private readonly TableDesigner _parent;

            public TableCells(TableDesigner designer)
            {
                _parent = designer;
            }

            /// <summary>
            /// Adds a cell to the collection.
            /// </summary>
            /// <param name="cell">Table cell.</param>
            /// <param name="rowIdx">Row index.</param>
            /// <param name="colIdx">Column index.</param>
            public void Add(TableCell cell, int rowIdx, int colIdx)
            {
                // Filled by CreateGridCell and left null whenever that method returns null.
                TableCellDesigner tableCellDesigner;
                Add(CreateGridCell(cell, rowIdx, colIdx, out tableCellDesigner));
                _parent.InternalDesigner.Cells.Add(tableCellDesigner);
            }

            /// <summary>
            /// Needs exactly one report item in the cell and a designer host. The item is sited
            /// first so the host can supply its designer, and a missing or non-ReportItemDesigner
            /// designer gives null.
            /// </summary>
            private GrapeCity.ActiveReports.Design.Win.Internal.GridCell CreateGridCell(TableCell cell, int rowIdx, int colIdx, out TableCellDesigner tableCellDesigner)
            {
                tableCellDesigner = null;

                if (cell == null || cell.ReportItems.Count != 1)
                    return null;

                var host = _parent.GetDesignerHost();
                if (host == null)
                    return null;

                DesignerHelper.SiteReportComponent(host, cell.ReportItems[0]);

                var itemDesigner = host.GetDesigner(cell.ReportItems[0]) as ReportItemDesigner;
                if (itemDesigner == null)
                    return null;

                tableCellDesigner = new TableCellDesigner(cell);
                // For a text box, the cell's AutoMerge property is placed in the item designer's
                // shadow properties under its own name, so it is handled with the text box's
                // properties.
                if (itemDesigner is TextBoxDesigner)
                {
                    PropertyDescriptor AutoMergeProperty = tableCellDesigner.AutoMergeProperty;
                    itemDesigner.ShadowProperties[AutoMergeProperty.Name] = AutoMergeProperty;
                }

                // The span comes from the table cell. For example, a cell at row 2, column 1 with
                // ColSpan 3 covers columns 1 through 3 of row 2.
                return new GrapeCity.ActiveReports.Design.Win.Internal.GridCell(itemDesigner, rowIdx, cell.RowSpan, colIdx, cell.ColSpan, GrapeCity.ActiveReports.Design.Win.Internal.GridCell.Designation.Default);
            }

            /// <summary>
            /// Matches only a cell's first row and first column. A cell spanning columns 1 to 3 of
            /// row 2 is found by (2, 1) but not by (2, 2), which returns null.
            /// </summary>
            public GrapeCity.ActiveReports.Design.Win.Internal.GridCell GetCell(int row, int column)
            {
                foreach(var cell in this)
                    if (cell != null)
                        if (cell.FirstRow == row && cell.FirstColumn == column)
                            return cell;
                return null;
            }

            public GrapeCity.ActiveReports.Design.Win.Internal.GridCell GetCell(ReportItem item)
            {
                foreach (var cell in this)
                {
                    if (cell == null)
                        continue;

                    // DesignatedItem takes priority, and the designer's component is compared only
                    // when no item is designated. The first cell that matches with == is returned.
                    var itemToFind = cell.DesignatedItem;
                    if (itemToFind == null)
                        itemToFind = cell?.Designer?.Component;

                    if (itemToFind == item)
                        return cell;
                }
                return null;
            }
        }

        #endregion
    }
}
