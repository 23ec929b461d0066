/*
 * Represents one column of a matrix in the designer grid. It is backed by a model matrix column,
 * by a row grouping, or by neither, depending on which Initialize overload set it up with its
 * global index. The designer is looked up lazily from the matrix's site and cached. GetReportItems
 * and GetMinWidth scan that designer's grid cells whose first column equals the global index.
 * Setting Width runs a matrix transaction that resizes the grid column and updates the component
 * size.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
    internal sealed class MatrixColumn : GridRowColumn
    {
        private MatrixDesigner designer;
        private int globalIndex;
        private PageReportModel.Matrix matrix;
        private PageReportModel.MatrixColumn column;
        private RowGrouping rowGrouping;

        /// <summary>
        /// Returns an empty collection when the designer is unavailable or is not a grid designer.
        /// </summary>
        override public ReportItemCollection GetReportItems()
        {
            var items = new ReportItemCollection();
            var gridUi = Designer as IGridDesigner;
            if (gridUi == null)
                return items;
            // Only cells that begin at this column count, so a cell spanning in from an earlier
            // column is skipped.
            foreach (CellRegion item in gridUi.Cells)
                if (item.FirstColumn == globalIndex && item.Designer != null && item.Designer.ReportItem != null)
                    items.Add(item.Designer.ReportItem);
            return items;
        }

        /// <summary>
        /// Calculates the minimum width for the column.
        /// </summary>
        public Length GetMinWidth()
        {
            IGridDesigner gridUi = Designer as IGridDesigner;
            if (gridUi == null)
                return Length.Zero;

            // The culture's minimum cell width is the floor. For example, with a floor of 0.25in
            // and cells needing 0.4in and 0.3in, the result is 0.4in.
            Length minWidth = ((MatrixDesigner)Designer).DesignerCultureService.GridUIMinCellSize.Width;
            foreach (CellRegion item in gridUi.Cells)
            {
                if (item.FirstColumn == globalIndex && item.Designer != null)
                {
                    var cellSize = item.Designer.MinimalSize.Width;
                    if (cellSize > minWidth)
                        minWidth = cellSize;
                }
            }
            return minWidth;
        }

        override public Control Designer
        {
            get
            {
                // The designer is cached only after a successful lookup. A null result is not
                // stored, so the lookup is retried on the next access.
                if (designer == null)
                {
                    if (matrix == null || matrix.Site == null)
                        return null;
                    var host = matrix.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host == null)
                        return null;
                    designer = host.GetDesigner(matrix) as MatrixDesigner;
                    if (designer == null)
                        return null;
                }

                return designer;
            }

        }

        [ShadowProperty("PropertyColumnWidth", "PropertyColumnWidthDescription")]
        [Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length Width
        {
            get
            {
                if (column != null)
                    return column.Width;
                if (rowGrouping != null)
                    return rowGrouping.Width;
                // With neither a column nor a grouping, the width is the sum of all matrix column
                // widths; for example, 1in + 2in gives 3in.
                return matrix.MatrixColumns.Cast<PageReportModel.MatrixColumn>().Aggregate(Length.Zero, (a, b) => a + b.Width);
            }
            set
            {
                var gridUi = Designer as IGridDesigner;
                if (gridUi == null || globalIndex < 0)
                    return;

                // The designer field is non-null here because the Designer getter returned it as a
                // grid designer just above.
                designer.StartMatrixTransaction();
                try
                {
                    // The grid receives the change, not the target width. For example, going from
                    // 2in to 3in passes +1in, with GetMinWidth as the lower bound.
                    gridUi.IncreaseColumnsWidth(new[] { globalIndex }, value - Width, GetMinWidth());
                    GridController.AdjustGridSizeForColumns(designer);
                    // After the grid is adjusted, the component size is recorded from the grid's
                    // original width and the unchanged component height.
                    designer.SetShadowProperty("ComponentSize", new DesignSize(gridUi.GridUI.OriginalWidth, designer.ComponentHeight));
                }
                finally
                {
                    // The transaction is closed even if the resize throws.
                    designer.EndTransaction();
                }
            }
        }

        override public ReportItem Parent
        {
            get
            {
                return matrix;
            }
        }

        override public string GetComponentName()
        {
            // The name is one-based, so index 0 gives "MatrixColumn1".
            return $"MatrixColumn{globalIndex + 1}";
        }

        override public string GetClassName()
        {
            return string.Empty;
        }

        public PageReportModel.MatrixColumn Column
        {
            get { return column; }
        }

        /// <summary>
        /// Gets the row grouping of the matrix.
        /// </summary>
        public RowGrouping Grouping
        {
            get { return rowGrouping; }
        }

        /// <summary>
        /// Initialize the object by data.
        /// </summary>
        public void Initialize(PageReportModel.Matrix matrix, PageReportModel.MatrixColumn column, int index)
        {
            this.matrix = matrix;
            this.rowGrouping = null;
            this.column = column;
            globalIndex = index;
            // The style action list is registered before the base Initialize runs.
            ActionLists.Add(new StyleActionList(this));
            Initialize();
        }

        public void Initialize(PageReportModel.Matrix matrix, RowGrouping grouping, int index)
        {
            this.matrix = matrix;
            this.column = null;
            rowGrouping = grouping;
            globalIndex = index;
            ActionLists.Add(new StyleActionList(this));
            Initialize();
        }

        public void Initialize(PageReportModel.Matrix matrix, int index)
        {
            this.matrix = matrix;
            globalIndex = index;
            column = null;
            rowGrouping = null;
            ActionLists.Add(new StyleActionList(this));
            Initialize();
        }

        /// <summary>
        /// Writes straight to the model, without a transaction or grid resizing, unlike the Width
        /// setter. It does nothing when neither a column nor a grouping backs this object.
        /// </summary>
        public void SetWidth(Length newWidth)
        {
            if (column != null)
            {
                column.Width = newWidth;
                return;
            }
            if (rowGrouping != null)
                rowGrouping.Width = newWidth;
        }
    }
}
