/*
 * Represents one row of a matrix at design time, bound to a model data row, to a column grouping,
 * or to neither. Its global grid index selects the grid cells it owns when report items or the
 * minimum height are gathered. One Initialize overload must run before use, because Height,
 * Designer and Parent read the fields it sets. Setting Height resizes the grid row through the
 * matrix designer inside a transaction and then updates the stored component size.
 */
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	internal sealed class MatrixRow : GridRowColumn
	{
		private MatrixDesigner designer;
		private int globalIndex;
		private PageReportModel.Matrix matrix;
		private PageReportModel.MatrixRow row;
		private PageReportModel.ColumnGrouping columnGrouping;

		/// <summary>
		/// Only cells whose first row equals this row's index count, so a merged cell that starts
		/// in a row above is left out. Cells without a designer or report item are skipped.
		/// </summary>
		public override ReportItemCollection GetReportItems()
		{
			var result = new ReportItemCollection();
			var tablix = Designer as IGridAdapter;
			if (tablix == null)
				return result;

			foreach (var cellDesigner in tablix.Cells.Cast<ReportCellRange>())
			{
				if (cellDesigner.FirstRow == globalIndex && cellDesigner.Designer != null && cellDesigner.Designer.ReportItem != null)
					result.Add(cellDesigner.Designer.ReportItem);
			}
			return result;
		}

		public Length GetMinHeight()
		{
			var tablix = Designer as IGridAdapter;
			if (tablix == null)
				return Length.Zero;

			// Starts from the culture's minimum grid cell height and raises it to the tallest
			// minimal height among cells that start in this row.
			var minHeight = ((MatrixDesigner)Designer).DesignerCultureService.GridUIMinCellSize.Height;
			// check cells of this row
			foreach (var cellDesigner in tablix.Cells.Cast<ReportCellRange>())
			{
				if (cellDesigner.FirstRow != globalIndex || cellDesigner.Designer == null)
					continue;

				var cellHeight = cellDesigner.Designer.MinimalSize.Height;
				if (cellHeight > minHeight)
					minHeight = cellHeight;
			}

			return minHeight;
		}

		public override System.Windows.Forms.Control Designer
		{
			get
			{
				// Resolved lazily through the matrix's site and designer host. A null result is
				// not cached, so the lookup is tried again on the next access.
				if (this.designer == null)
				{
					System.ComponentModel.Design.IDesignerHost designerHost = (matrix == null || matrix.Site == null) ? null : matrix.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
					MatrixDesigner designer;
					if (designerHost == null || (designer = designerHost.GetDesigner(matrix) as MatrixDesigner) == null)
					{
						return null;
					}
					this.designer = designer;
				}
				return this.designer;
			}
		}

		[ShadowProperty("PropertyRowHeight", "PropertyRowHeightDescription"), Category("Layout")]
		public Length Height
		{
			get
			{
				if (this.row != null)
				{
					return this.row.Height;
				}
				if (this.columnGrouping != null)
				{
					return this.columnGrouping.Height;
				}
				// With neither a row nor a grouping, the height is the sum of all matrix rows; for
				// example, 0.25in plus 0.5in gives 0.75in.
				return this.matrix.MatrixRows.Cast<PageReportModel.MatrixRow>().Aggregate(new Length("0in"), (PageReportModel.Length current, PageReportModel.MatrixRow dataRow) => current + dataRow.Height);
			}
			set
			{
				var tablix = Designer as IGridAdapter;
				if (tablix == null || globalIndex < 0)
					return;

				designer.StartMatrixTransaction();
				try
				{
					// The change is passed as a delta from the current height, with GetMinHeight
					// as the lower limit; going from 0.5in to 0.75in passes 0.25in.
					tablix.IncreaseRowsHeight(new[] { globalIndex }, value - Height, GetMinHeight());
					CellRangeHelper.AdjustGridSizeForRows(designer);
					// Runs after AdjustGridSizeForRows, so the stored component size takes the
					// grid's original height as it stands after the adjustment.
					designer.SetShadowProperty("ComponentSize", new DesignSize(designer.ComponentWidth, tablix.GridUI.OriginalHeight));
				}
				finally
				{
					designer.EndTransaction();
				}
			}
		}

		public override PageReportModel.ReportItem Parent { get { return matrix; } }

		public override string GetComponentName()
		{
			// Names are one-based: index 0 gives MatrixRow1.
			return "MatrixRow" + (globalIndex + 1);
		}

		public override string GetClassName()
		{
			return string.Empty;
		}

		public PageReportModel.MatrixRow Row
		{
			get
			{
				return this.row;
			}
		}

		public PageReportModel.ColumnGrouping Grouping
		{
			get
			{
				return this.columnGrouping;
			}
		}

		public void Initialize(PageReportModel.Matrix matrix, PageReportModel.MatrixRow row, int globalIndex)
		{
			this.matrix = matrix;
			this.columnGrouping = null;
			this.row = row;
			this.globalIndex = globalIndex;
			ActionLists.Add(new StyleActionList(this));
			Initialize();
		}

		public void Initialize(PageReportModel.Matrix matrix, PageReportModel.ColumnGrouping columnGrouping, int globalIndex)
		{
			this.matrix = matrix;
			this.row = null;
			this.columnGrouping = columnGrouping;
			this.globalIndex = globalIndex;
			ActionLists.Add(new StyleActionList(this));
			Initialize();
		}

		public void Initialize(PageReportModel.Matrix matrix, int globalIndex)
		{
			this.matrix = matrix;
			this.globalIndex = globalIndex;
			this.columnGrouping = null;
			this.row = null;
			ActionLists.Add(new StyleActionList(this));
			Initialize();
		}

		/// <summary>
		/// Writes straight to the model without a transaction or grid update. A data row takes
		/// precedence over a grouping, and with neither the call does nothing.
		/// </summary>
		public void SetHeight(PageReportModel.Length value)
		{
			if (this.row != null)
			{
				this.row.Height = value;
				return;
			}
			if (this.columnGrouping != null)
			{
				this.columnGrouping.Height = value;
			}
		}
	}
}
