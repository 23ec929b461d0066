/*
 * Wraps one column of a table report item for the designer, exposing its width, auto width and
 * visibility as editable properties and mapping the column back to the table's grid cells. The
 * column's position is computed on each use from the table's column list, and the table designer
 * is found lazily through the designer host. Initialize must be called with the table and model
 * column first, since most members read those fields. Width edits run inside a table transaction
 * that resizes the grid without going below GetMinWidth.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	using Table = GrapeCity.ActiveReports.PageReportModel.Table;
	internal sealed class TableColumn : GridRowColumn
	{
		private TableDesigner designer;
		private Table table;
		private GrapeCity.ActiveReports.PageReportModel.TableColumn column;

		/// <summary>
		/// Collects the report items of cells whose first column is this column, so cells spanning
		/// in from an earlier column are left out; returns an empty collection when no grid
		/// designer is found.
		/// </summary>
		public override ReportItemCollection GetReportItems()
		{
			ReportItemCollection coll = new ReportItemCollection();
			IGridDesigner edit = Designer as IGridDesigner;
			if (edit == null)
				return coll;
			foreach (CellRange2 c in edit.Cells)
			{
				if(c.FirstColumn == Index && c.Designer != null && c.Designer.ReportItem != null)
					coll.Add(c.Designer.ReportItem);
			}
			return coll;
		}

		/// <summary>
		/// Starts from the culture's minimum grid cell size and raises it to the largest need among
		/// cells covering this column. A single-column cell needs its designer's minimal width. A
		/// spanning cell needs only the part of its minimal width not covered by the other spanned
		/// columns; for example, a 3in cell over this column plus two 1in columns needs 1in here.
		/// </summary>
		public Length GetMinWidth()
		{
			IGridDesigner edit = Designer as IGridDesigner;
			if (edit == null)
				return Length.Zero;
			Length min2 = designer.DesignerCultureService.GridUIMinCellSize.Width;
			foreach (CellRange2 c in edit.Cells)
			{
				if (c.Designer == null)
					continue;
				if ((c.NumberOfColumns == 1 && c.FirstColumn == Index) || (c.NumberOfColumns > 1 && c.FirstColumn <= Index && c.LastColumn >= Index))
				{
					Length m = c.NumberOfColumns == 1 ? c.Designer.MinimalSize.Width : designer.DesignerCultureService.GridUIMinCellSize.Width;
					if (c.NumberOfColumns > 1)
					{
						var lastCol = c.LastColumn;
						var firstCol = c.FirstColumn;
						// The sum starts at zero in the cell designer's own unit.
						Length w = new Length(0, c.Designer.MinimalSize.Width.OriginalUnit);
						w = table.TableColumns.Where(a => { var ind = table.TableColumns.IndexOf(a); return ind != Index && ind >= firstCol && ind <= lastCol; })
							.Aggregate(w, (a, b) => { return a + b.Width; });
						Length excess = c.Designer.MinimalSize.Width - w;
						// When the other spanned columns already cover the cell, m keeps the
						// minimum grid cell size.
						if (excess.ToTwips() >= 0f)
							m = excess;
					}
					if (m > min2)
						min2 = m;
				}
			}
			return min2;
		}

		/// <summary>
		/// Looked up once from the table's site and cached; null when the table is not sited or has
		/// no TableDesigner.
		/// </summary>
		public override Control Designer => designer ?? (designer = (table?.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.GetDesigner(table) as TableDesigner);

		[ShadowProperty("PropertyColumnWidth", "PropertyColumnWidthDescription")]
		[Category("Layout")]
		public Length Width
		{
			get
			{
				if (column == null)
					return default(Length);
				return column.Width;
			}
			set
			{
				if (column == null || column.Width == value)
					return;
				// The assignment is ignored without a grid designer or when the column is no
				// longer in the table.
				if (!(Designer is IGridDesigner editor))
					return;
				if (Index == -1)
					return;
				designer.StartTableTransaction();
				// All resize steps form one transaction, and EndTransaction runs even if a step
				// throws.
				try
				{
					// Changes this column by the difference from its current width, not below
					// GetMinWidth. The grid and the component's shadow size are then updated to
					// the new total width.
					editor.IncreaseColumnsWidth(new int[] { Index }, value - column.Width, GetMinWidth());
					GridController.AdjustGridSizeForColumns(designer);
					designer.SetShadowProperty("ComponentSize", new DesignSize(editor.GridUI.OriginalWidth, designer.ComponentHeight));
				}
				finally
				{
					designer.EndTransaction();
				}
			}
		}

		[ShadowProperty("ColumnAutoWidth", "ColumnAutoWidthDescription")]
		[LocalizedCategory("Layout")]
		internal AutoWidth AutoWidth
		{
			get
			{
				return column.AutoWidth;
			}
			set
			{
				column.AutoWidth = value;
			}
		}

		[ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription")]
		[Category("Appearance")]
		[DisplayName("Visibility")]
		public DesignVisibility ComponentVisibility
		{
			get
			{
				return new DesignVisibility(column.Visibility.Hidden, column.Visibility.ToggleItem);
			}
			set
			{
				// Both visibility parts are changed within one table transaction.
				designer.StartTableTransaction();
				column.Visibility.Hidden = value.Hidden;
				column.Visibility.ToggleItem = value.ToggleItem;
				designer.EndTransaction();
			}
		}

		public override ReportItem Parent => table;

		public override string GetComponentName()
		{
			// Names are one-based, so the first column is TableColumn1.
			return "TableColumn" + (Index + 1).ToString();
		}

		public override string GetClassName()
		{
			return string.Empty;
		}

		public override object GetPropertyOwner(PropertyDescriptor a)
		{
			// Visibility is edited on the model column itself, and every other property on this
			// wrapper.
			if (a != null)
			{
				if (a.Name == "Visibility")
					return this.column;
			}
			return this;
		}

		public GrapeCity.ActiveReports.PageReportModel.TableColumn Column => column;

		/// <summary>
		/// -1 before Initialize or when the column is not in the table; otherwise it follows the
		/// column's current position after reordering.
		/// </summary>
		public int Index => table == null ? -1 : table.TableColumns.IndexOf(column);

		public void Initialize(Table table, GrapeCity.ActiveReports.PageReportModel.TableColumn column)
		{
			this.table = table;
			this.column = column;
			ActionLists.Add(new ReportItemActionList(this));
			base.Initialize();
		}

		/// <summary>
		/// Sets the model width directly, with no transaction, grid resize or minimum check, unlike
		/// the Width property.
		/// </summary>
		public void SetWidth(Length value)
		{
			if (column == null)
				return;
			column.Width = value;
		}
	}
}
