/*
 * Represents one column of a matrix in the designer grid, so that it can be selected and edited as
 * a component of its own. A column is backed by one of three sources: a model MatrixColumn, a
 * RowGrouping, or neither, and the Initialize overload that is called picks the source. The matrix
 * designer is looked up through the matrix's site and then cached. Report items, the minimum width
 * and width edits all come from the grid cells whose FirstColumn equals this column's index. Width
 * edits are applied through the designer, inside a matrix transaction.
 */
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
    internal sealed class MatrixColumn : GridRowColumn
    {
        #region private fields

        /// <summary>
        /// Filled lazily by the Designer getter; the Width setter uses this field directly, after
        /// it has read Designer.
        /// </summary>
        private MatrixDesigner designer;
        /// <summary>
        /// Grid column index that is matched against each cell's FirstColumn; a negative value
        /// makes the Width setter do nothing.
        /// </summary>
        private int globalIndex;

        private PageReportModel.Matrix matrix;
        private PageReportModel.MatrixColumn column;
        private PageReportModel.RowGrouping rowGrouping;

        #endregion

        /// <summary>
        /// Only cells that start at this column are counted, so a cell spanning in from an earlier
        /// column is left out; the result is empty when no grid designer can be resolved.
        /// </summary>
        public override ReportItemCollection GetReportItems()
        {
            var reportItems = new ReportItemCollection();
            if (!(Designer is IGridDesigner matrix)) return reportItems;
            foreach (var cell in matrix.Cells)
            {
                if (cell.FirstColumn == globalIndex && cell.Designer != null && cell.Designer.ReportItem != null)
                    reportItems.Add(cell.Designer.ReportItem);
            }
            return reportItems;
        }

        /// <summary>
        /// Takes the largest of the culture's minimum grid cell width and the minimal widths of the
        /// cell designers starting here; for example, with a culture minimum of 0.25in and cells
        /// needing 0.5in and 0.4in, the result is 0.5in.
        /// </summary>
        public Length GetMinWidth()
        {
            if (!(Designer is IGridDesigner designer))
                return Length.Zero;

            var min = ((MatrixDesigner)Designer).DesignerCultureService.GridUIMinCellSize.Width;

            foreach (var cell in designer.Cells)
            {
                if (cell.FirstColumn == globalIndex && cell.Designer != null)
                {
                    var cellMinWidth = cell.Designer.MinimalSize.Width;
                    if (cellMinWidth > min)
                        min = cellMinWidth;
                }
            }

            return min;
        }

        /// <summary>
        /// Resolves the MatrixDesigner through the IDesignerHost on the matrix's site and caches it
        /// only on success, so a null result is looked up again on the next access.
        /// </summary>
        public override Control Designer
        {
            get
            {
                if (designer == null)
                {
                    if (matrix == null || matrix.Site == null
                        || !(matrix.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost))
                            is System.ComponentModel.Design.IDesignerHost host)
                        || !((designer = host.GetDesigner(matrix) as MatrixDesigner) != null))
                        return null;
                }

                return designer;
            }
        }

        [ShadowPropertyAttribute("PropertyColumnWidth", "PropertyColumnWidthDescription")]
        [System.ComponentModel.Category("Layout")]
        public Length Width
        {
            get
            {
                // A model column wins over a row grouping; with neither, the width is the sum of
                // every MatrixColumn in the matrix.
                if (column != null) return column.Width;
                if (rowGrouping != null) return rowGrouping.Width;
                return matrix.MatrixColumns.Cast<PageReportModel.MatrixColumn>().Aggregate(Length.Zero, (a, b) => a + b.Width);
            }

            set
            {
                // The local name matrix here shadows the model field and refers to the grid
                // designer.
                if (!(Designer is IGridDesigner matrix) || globalIndex < 0)
                    return;

                designer.StartMatrixTransaction();
                try
                {
                    // Passes the difference from the current width, so changing 1in to 1.5in
                    // widens the column by 0.5in, never below GetMinWidth.
                    matrix.IncreaseColumnsWidth(new[] { globalIndex }, value - Width, GetMinWidth());
                    GridController.AdjustGridSizeForColumns(designer);
                    // Stores the new grid width as the component size and keeps the height the
                    // designer already has.
                    designer.SetShadowProperty(
                        "ComponentSize", new DesignSize(matrix.GridUI.OriginalWidth, designer.ComponentHeight));
                }
                finally
                {
                    // The transaction is ended even when resizing throws.
                    designer.EndTransaction();
                }
            }
        }

        public override PageReportModel.ReportItem Parent
        {
            get { return matrix; }
        }

        public override string GetComponentName()
        {
            // The index is zero-based, so index 0 yields "MatrixColumn1".
            return "MatrixColumn" + (globalIndex + 1);
        }

        public override string GetClassName()
        {
            return string.Empty;
        }

        #region public methods

        public PageReportModel.MatrixColumn Column
        {
            get { return column; }
        }

        public RowGrouping Grouping
        {
            get { return rowGrouping; }
        }

        /// <summary>
        /// Backs the column with a model MatrixColumn and clears rowGrouping, so Width and SetWidth
        /// read and write the column. Each Initialize overload appends one more
        /// ReportItemActionList.
        /// </summary>
        public void Initialize(PageReportModel.Matrix a_matrix, PageReportModel.MatrixColumn a_col, int a_index)
        {
            matrix = a_matrix;
            rowGrouping = null;
            column = a_col;
            globalIndex = a_index;

            ActionLists.Add(new ReportItemActionList(this));

            Initialize();
        }

        /// <summary>
        /// Backs the column with a row grouping and clears column, so Width and SetWidth use the
        /// grouping's width.
        /// </summary>
        public void Initialize(PageReportModel.Matrix a_matrix, RowGrouping a_rowGrouping, int a_index)
        {
            matrix = a_matrix;
            column = null;
            rowGrouping = a_rowGrouping;
            globalIndex = a_index;

            ActionLists.Add(new ReportItemActionList(this));

            Initialize();
        }

        /// <summary>
        /// With no column and no grouping, Width reports the total of all matrix columns and
        /// SetWidth changes nothing.
        /// </summary>
        public void Initialize(PageReportModel.Matrix a_matrix, int a_index)
        {
            matrix = a_matrix;
            globalIndex = a_index;
            column = null;
            rowGrouping = null;

            ActionLists.Add(new ReportItemActionList(this));

            Initialize();
        }

        /// <summary>
        /// Writes the model width directly, without the transaction, grid adjustment or size update
        /// that the Width setter performs.
        /// </summary>
        public void SetWidth(Length a_width)
        {
            if (column != null)
            {
                column.Width = a_width;
                return;
            }

            if (rowGrouping != null)
            {
                rowGrouping.Width = a_width;
            }
        }

        #endregion
    }
}
