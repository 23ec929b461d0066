/*
 * A designer-side row of a matrix grid that stands for one of three things: a model MatrixRow, a
 * ColumnGrouping, or neither, in which case Height is the sum of all matrix row heights. It finds
 * its grid designer lazily through the IDesignerHost on the matrix's site. It then uses
 * globalIndex to pick the grid cells whose FirstRow matches, both for collecting report items and
 * for the minimum height. Setting Height resizes the grid rows inside a matrix transaction and
 * then updates the designer's ComponentSize. One of the Initialize overloads must run first,
 * because matrix stays null until then.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Control = System.Windows.Forms.Control;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	internal sealed class MatrixRow : GridRowColumn
	{
		#region Fields
        private MatrixDesigner designer;

        /// <summary>
        /// Row position across the whole grid, matched against CellRange2.FirstRow. A negative
        /// value makes the Height setter do nothing.
        /// </summary>
        private int globalIndex;

		private GrapeCity.ActiveReports.PageReportModel.Matrix matrix;

		private GrapeCity.ActiveReports.PageReportModel.MatrixRow row;

		private GrapeCity.ActiveReports.PageReportModel.ColumnGrouping columnGrouping;
		#endregion

		#region Public members

		/// <summary>
		/// Retrieves a collection of report items for this row
		/// </summary>
		public override ReportItemCollection GetReportItems()
		{
            ReportItemCollection reportItemCollection = new ReportItemCollection();
            // When the designer is missing or is not a grid designer, an empty collection is
            // returned rather than null.
            if (!(Designer is IGridDesigner uIGrid))
            {
                return reportItemCollection;
            }
            foreach (CellRange2 cell in uIGrid.Cells)
            {
                // Only cells that start in this row count, so a cell merged down from an earlier
                // row is not collected here.
                if (cell.FirstRow == globalIndex && cell.Designer != null && cell.Designer.ReportItem != null)
                {
                    reportItemCollection.Add(cell.Designer.ReportItem);
                }
            }
            return reportItemCollection;
		}

        public Length GetMinHeight()
        {
            if (!(Designer is IGridDesigner UIGrid))
            {
                return Length.Zero;
            }
            // Starting from the culture service's minimal cell height means the result never falls
            // below it, even when no cell starts in this row.
            Length length = ((MatrixDesigner)Designer).DesignerCultureService.GridUIMinCellSize.Height;
            foreach (CellRange2 cell in UIGrid.Cells)
            {
                if (cell.FirstRow == globalIndex && cell.Designer != null)
                {
                    Length height = cell.Designer.MinimalSize.Height;
                    if (height > length)
                    {
                        length = height;
                    }
                }
            }
            return length;
        }

        public override Control Designer
        {
            get
            {
                // A found designer is cached. A failed lookup is not cached, so it is retried on
                // the next get.
                if (designer == null)
                {
                    if (matrix == null || matrix.Site == null)
                    {
                        return null;
                    }
                    System.ComponentModel.Design.IDesignerHost service = matrix.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
                    if (service == null)
                    {
                        return null;
                    }
                    designer = service.GetDesigner(matrix) as MatrixDesigner;
                    if (designer == null)
                    {
                        return null;
                    }
                }
                return designer;
            }
        }

        [Category("Layout")]
		[ShadowProperty("PropertyRowHeight", "PropertyRowHeightDescription")]
		public Length Height
		{
			get
			{
				if (row != null)
				{
					return row.Height;
				}
				if (columnGrouping != null)
				{
					return columnGrouping.Height;
				}
				// With neither a row nor a grouping, the height is the sum of every matrix row,
				// starting from 0in; rows of 0.25in and 0.5in give 0.75in.
				return matrix.MatrixRows.Cast<GrapeCity.ActiveReports.PageReportModel.MatrixRow>().Aggregate(new Length("0in"), (Length a, GrapeCity.ActiveReports.PageReportModel.MatrixRow b) => a + b.Height);
			}
			set
			{
                IGridDesigner uIGrid = Designer as IGridDesigner;
                if (uIGrid == null || globalIndex < 0)
                {
                    return;
                }
                // Uses the field, which the Designer getter above has just filled. The finally
                // block ends the transaction even when resizing throws.
                designer.StartMatrixTransaction();
                try
                {
                    // Passes the change rather than the target height: a current height of 0.5in
                    // set to 0.75in grows the row by 0.25in, with GetMinHeight as the floor.
                    uIGrid.IncreaseRowsHeight(new int[1]
                    {
                        globalIndex
                    }, value - Height, GetMinHeight());
                    GridController.AdjustGridSizeForRows(designer);
                    // The component height is taken from the grid UI after the resize, and the
                    // current width is kept.
                    designer.SetShadowProperty("ComponentSize", new DesignSize(designer.ComponentWidth, uIGrid.GridUI.OriginalHeight));
                }
                finally
                {
                    designer.EndTransaction();
                }
            }
		}

		public override ReportItem Parent
		{
			get
			{
				return matrix;
			}
		}

		public override string GetComponentName()
		{
			// The name is 1-based, so globalIndex 0 gives "MatrixRow1".
			return "MatrixRow" + (globalIndex + 1);
		}

		public override string GetClassName()
		{
			return string.Empty;
		}

		#endregion

		#region Internal members

		public GrapeCity.ActiveReports.PageReportModel.MatrixRow Row
		{
			get
			{
				return row;
			}
		}

		public GrapeCity.ActiveReports.PageReportModel.ColumnGrouping Grouping
		{
			get
			{
				return columnGrouping;
			}
		}

		/// <summary>
		/// Each overload sets exactly one source, or none, and clears the others. Every call adds
		/// another ReportItemActionList.
		/// </summary>
		public void Initialize(GrapeCity.ActiveReports.PageReportModel.Matrix m, GrapeCity.ActiveReports.PageReportModel.MatrixRow row, int globalIndex)
		{
			matrix = m;
			columnGrouping = null;
			this.row = row;
			this.globalIndex = globalIndex;
			ActionLists.Add(new ReportItemActionList(this));
			Initialize();
		}

		public void Initialize(GrapeCity.ActiveReports.PageReportModel.Matrix m, ColumnGrouping columnGrouping, int globalIndex)
		{
			matrix = m;
			row = null;
			this.columnGrouping = columnGrouping;
			this.globalIndex = globalIndex;
			ActionLists.Add(new ReportItemActionList(this));
			Initialize();
		}

		public void Initialize(GrapeCity.ActiveReports.PageReportModel.Matrix m, int globalIndex)
		{
			matrix = m;
			this.globalIndex = globalIndex;
			columnGrouping = null;
			row = null;
			ActionLists.Add(new ReportItemActionList(this));
			Initialize();
		}

		/// <summary>
		/// Writes the model height directly, with no grid resize and no transaction. It does
		/// nothing when neither a row nor a grouping is set.
		/// </summary>
		public void SetHeight(Length value)
		{
			if (row != null)
			{
				row.Height = value;
			}
			else if (columnGrouping != null)
			{
				columnGrouping.Height = value;
			}
		}

		#endregion
	}
}
