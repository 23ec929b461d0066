/*
 * Represents one column of a matrix in the grid designer. The column is backed by a data
 * MatrixColumn, by a RowGrouping, or by neither, in which case it stands for all data columns
 * together. One of the Initialize overloads chooses the backing and the grid index. Designer finds
 * the MatrixDesigner through the matrix's site on first use. GetReportItems and GetMinWidth scan
 * the grid cells that start at this index, and the Width setter resizes through the grid inside a
 * matrix transaction.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Interfaces;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
    internal sealed class MatrixColumn : GridRowColumn
    {
        /// <summary>
        /// Cached by the Designer getter after the first successful lookup.
        /// </summary>
        private MatrixDesigner designer;
        /// <summary>
        /// Zero-based grid column index, matched against each cell's FirstColumn; a negative value
        /// makes the Width setter do nothing.
        /// </summary>
        private int globalIndex;

        /// <summary>
        /// Each Initialize overload sets at most one of column and rowGrouping, and clears the
        /// other.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.Matrix matrix;
        private GrapeCity.ActiveReports.PageReportModel.MatrixColumn column;
        private GrapeCity.ActiveReports.PageReportModel.RowGrouping rowGrouping;

        public override ReportItemCollection GetReportItems()
        {
            var items = new ReportItemCollection();
            // When no grid designer can be resolved, an empty collection is returned instead of
            // null.
            if(!(Designer is GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner grid))
                return items;
            foreach (var cell in grid.Cells)
            {
                // A cell counts only when it starts in this column, so a merged cell that begins
                // to the left is not included.
                if (cell.FirstColumn == this.globalIndex && cell.Designer != null && cell.Designer.ReportItem != null)
                    items.Add(cell.Designer.ReportItem);
            }
            return items;
        }

        public Length GetMinWidth()
        {
            if (!(Designer is GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner grid))
                return Length.Zero;

            // The scan starts from the culture's minimum grid cell width, so the result is never
            // below that width.
            var result = designer.DesignerCultureService.GridUIMinCellSize.Width;

            foreach (var cell in grid.Cells)
            {
                if (cell.FirstColumn != this.globalIndex || cell.Designer == null)
                    continue;
                var width = cell.Designer.MinimalSize.Width;
                if (width > result)
                {
                    result = width;
                }
            }
            return result;
        }

        public override Control Designer
        {
            get
            {
                // When the matrix is not sited or has no MatrixDesigner, the getter returns null
                // and caches nothing, so the next access tries again.
                if (this.designer == null)
                {
                    if (this.matrix == null ||
                        this.matrix.Site == null ||
                        !(this.matrix.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host) ||
                        !(host.GetDesigner(this.matrix) is MatrixDesigner designer))
                        return null;
                    this.designer = designer;
                }
                return this.designer;
            }
        }

        [ShadowProperty("PropertyColumnWidth", "PropertyColumnWidthDescription"), Category("Layout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length Width
        {
            get
            {
                if (this.column != null)
                    return this.column.Width;
                if (this.rowGrouping != null)
                    return this.rowGrouping.Width;

                // With neither backing set, the width is the sum of all data columns; for example,
                // columns of 1in and 2in give 3in.
                return
                    this.matrix.MatrixColumns.Cast<GrapeCity.ActiveReports.PageReportModel.MatrixColumn>().Aggregate(
                        Length.Zero, (current, dataColumn) => current + dataColumn.Width);
            }
            set
            {
                if (!(Designer is GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner grid) || globalIndex < 0)
                    return;

                designer.StartMatrixTransaction();
                try
                {
                    // The grid takes a delta rather than a target; for example, going from 2in to
                    // 3in asks for +1in, limited by GetMinWidth.
                    grid.IncreaseColumnsWidth(new[] { globalIndex }, value - this.Width, this.GetMinWidth());
                    // After the column changes, the grid size is recomputed, and the new grid
                    // width is stored as ComponentSize with the height kept.
                    GrapeCity.ActiveReports.Design.Win.Internal.CellRangeHelper.AdjustGridSizeForColumns(designer);
                    designer.SetShadowProperty("ComponentSize", new DesignSize(grid.GridUI.OriginalWidth, designer.ComponentHeight));
                }
                finally
                {
                    // The transaction is closed in finally so that a failed resize does not leave
                    // it open.
                    designer.EndTransaction();
                }
            }
        }

        public override ReportItem Parent => this.matrix;

        public override string GetComponentName()
        {
            // The name is one-based, so index 0 gives "MatrixColumn1".
            return "MatrixColumn" + (this.globalIndex + 1);
        }

        public override string GetClassName()
        {
            return string.Empty;
        }

        public GrapeCity.ActiveReports.PageReportModel.MatrixColumn Column => this.column;
        public RowGrouping Grouping => this.rowGrouping;

        public void Initialize(GrapeCity.ActiveReports.PageReportModel.Matrix matrix,
            GrapeCity.ActiveReports.PageReportModel.MatrixColumn column, int globalIndex)
        {
            this.matrix = matrix;
            this.rowGrouping = null;
            this.column = column;
            this.globalIndex = globalIndex;
            // The style action list is added before the base Initialize runs.
            this.ActionLists.Add(new GrapeCity.ActiveReports.Design.Win.Internal.StyleActionList(this));
            this.Initialize();
        }

        public void Initialize(GrapeCity.ActiveReports.PageReportModel.Matrix matrix,
           GrapeCity.ActiveReports.PageReportModel.RowGrouping rowGrouping, int globalIndex)
        {
            this.matrix = matrix;
            this.column = null;
            this.rowGrouping = rowGrouping;
            this.globalIndex = globalIndex;
            this.ActionLists.Add(new GrapeCity.ActiveReports.Design.Win.Internal.StyleActionList(this));
            this.Initialize();
        }

        public void Initialize(GrapeCity.ActiveReports.PageReportModel.Matrix matrix, int globalIndex)
        {
            this.matrix = matrix;
            this.globalIndex = globalIndex;
            this.column = null;
            this.rowGrouping = null;
            this.ActionLists.Add(new GrapeCity.ActiveReports.Design.Win.Internal.StyleActionList(this));
            this.Initialize();
        }

        /// <summary>
        /// Writes the model width directly, with no grid resize or transaction, unlike the Width
        /// setter; it does nothing when neither backing is set.
        /// </summary>
        public void SetWidth(Length value)
        {
            if (this.column != null)
                this.column.Width = value;
            else if (this.rowGrouping != null)
                this.rowGrouping.Width = value;
        }
    }
}
