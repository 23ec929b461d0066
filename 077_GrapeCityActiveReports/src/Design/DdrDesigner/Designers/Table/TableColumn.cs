/*
 * Presents one column of a table report item in the designer's property grid by pairing the model
 * table with one model column. Initialize must run first. The table designer is found lazily
 * through the table's site and then cached. Width edits go through the grid designer inside a
 * table transaction, are bounded by the minimum that GetMinWidth derives from the cells covering
 * the column, and resize the whole grid. SetWidth and AutoWidth write the model directly.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	internal sealed class TableColumn : GridRowColumn
	{
		private TableDesigner designer;

		private PageReportModel.Table table;

		private PageReportModel.TableColumn column;

		/// <summary>
		/// Collects only the items of cells that start in this column, so a merged cell spanning in
		/// from the left is skipped. Without a grid designer the collection is empty.
		/// </summary>
		public override PageReportModel.ReportItemCollection GetReportItems()
		{
			ReportItemCollection reportItemCollection = new ReportItemCollection();
			IGridDesigner gridDesigner = this.Designer as IGridDesigner;
			if (gridDesigner == null)
			{
				return reportItemCollection;
			}
			foreach (CellRegion item in gridDesigner.Cells)
			{
				if (item.FirstColumn == Index && item.Designer != null && item.Designer.ReportItem != null)
				{
					reportItemCollection.Add(item.Designer.ReportItem);
				}
			}
			return reportItemCollection;
		}

		/// <summary>
		/// Returns the largest of the culture's minimum cell width and one candidate for each cell
		/// covering the column. A single-column cell offers its designer's minimal width. A
		/// spanning cell offers its minimal width minus the widths of its other columns, or the
		/// culture minimum when that difference is negative. For example, a 3in cell over columns
		/// 1..3, with columns 2 and 3 at 1in each, gives 1in for column 1.
		/// </summary>
		public Length GetMinWidth()
		{
			IGridDesigner gridDesigner = this.Designer as IGridDesigner;
			if (gridDesigner == null)
			{
				return Length.Zero;
			}
			// Reading the Designer property just above has already filled the designer field that
			// this line uses.
			Length length = this.designer.DesignerCultureService.GridUIMinCellSize.Width;
			foreach (CellRegion item in from CellRegion p in gridDesigner.Cells
			where p.Designer != null && (p.NumberOfColumns == 1 && p.FirstColumn == Index || p.NumberOfColumns > 1 && p.FirstColumn <= Index && p.LastColumn >= Index)
			select p)
			{
				Length length2 = (item.NumberOfColumns != 1) ? this.designer.DesignerCultureService.GridUIMinCellSize.Width : item.Designer.MinimalSize.Width;
				if (item.NumberOfColumns > 1)
				{
					int lastColumnIndex = item.LastColumn;
					int firstColumnIndex = item.FirstColumn;
					PageReportModel.TableColumn[] source = this.table.TableColumns.Where(delegate(PageReportModel.TableColumn a)
					{
						int num = this.table.TableColumns.IndexOf(a);
						return num != Index && num >= firstColumnIndex && num <= lastColumnIndex;
					}).ToArray();
					Length length3 = new Length(0.0, item.Designer.MinimalSize.Width.OriginalUnit);
					length3 = source.Aggregate(length3, (Length a, PageReportModel.TableColumn b) => a + b.Width);
					Length length4 = item.Designer.MinimalSize.Width - length3;
					if (length4.ToTwips() >= 0.0)
					{
						length2 = length4;
					}
				}
				if (length2 > length)
				{
					length = length2;
				}
			}
			return length;
		}

		public override System.Windows.Forms.Control Designer
		{
			get
			{
				// Resolves the designer through the table's site and IDesignerHost and caches it.
				// While any step yields null, null is returned and the lookup is retried on the
				// next read.
				if (this.designer == null)
				{
					IDesignerHost designerHost;
					if (this.table == null || this.table.Site == null || (designerHost = (this.table.Site.GetService(typeof(IDesignerHost)) as IDesignerHost)) == null || (this.designer = (designerHost.GetDesigner(this.table) as TableDesigner)) == null)
					{
						return null;
					}
				}
				return this.designer;
			}
		}

		[ShadowProperty("PropertyColumnWidth", "PropertyColumnWidthDescription")]
		[Category("Layout")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Length Width
		{
			get
			{
				if (this.column == null)
				{
					return default(Length);
				}
				return this.column.Width;
			}
			set
			{
				// Does nothing when there is no column or the width is unchanged. It also does
				// nothing without a grid designer or when the column is not in the table.
				if (this.column != null && !(this.column.Width == value))
				{
					IGridDesigner gridDesigner = this.Designer as IGridDesigner;
					if (gridDesigner != null && Index >= 0)
					{
						this.designer.StartTableTransaction();
						try
						{
							// Passes the change as a delta from the current width, bounded by the
							// minimum width, then updates the grid size and the ComponentSize
							// shadow property to match. The finally block ends the transaction
							// even if a step throws.
							gridDesigner.IncreaseColumnsWidth(new int[1]
							{
								Index
							}, value - this.column.Width, GetMinWidth());
							GridController.AdjustGridSizeForColumns(this.designer);
							this.designer.SetShadowProperty("ComponentSize", new DesignSize(gridDesigner.GridUI.OriginalWidth, this.designer.ComponentHeight));
						}
						finally
						{
							this.designer.EndTransaction();
						}
					}
				}
			}
		}

		[ShadowProperty("ColumnAutoWidth", "ColumnAutoWidthDescription")]
		[LocalizedCategory("Layout")]
		internal AutoWidth AutoWidth
		{
			get
			{
				return this.column.AutoWidth;
			}
			set
			{
				this.column.AutoWidth = value;
			}
		}

		[ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription")]
		[Category("Appearance")]
		[DisplayName("Visibility")]
		public DesignVisibility ComponentVisibility
		{
			get
			{
				// Builds a new value from the model on every read, so visibility changes must be
				// made by assigning this property.
				return new DesignVisibility(this.column.Visibility.Hidden, this.column.Visibility.ToggleItem);
			}
			set
			{
				this.designer.StartTableTransaction();
				this.column.Visibility.Hidden = value.Hidden;
				this.column.Visibility.ToggleItem = value.ToggleItem;
				this.designer.EndTransaction();
			}
		}

		public override PageReportModel.ReportItem Parent
		{
			get
			{
				return this.table;
			}
		}

		public PageReportModel.TableColumn Column
		{
			get
			{
				return this.column;
			}
		}

		public int Index
		{
			get
			{
				if (this.table == null)
				{
					return -1;
				}
				return this.table.TableColumns.IndexOf(this.column);
			}
		}

		public override string GetComponentName()
		{
			// Uses a one-based number, so index 0 gives "TableColumn1".
			return "TableColumn" + (Index + 1).ToString();
		}

		public override string GetClassName()
		{
			return string.Empty;
		}

		public override object GetPropertyOwner(PropertyDescriptor a)
		{
			// Visibility edits go to the model column, and every other property is owned by this
			// wrapper.
			if (a != null && a.Name == "Visibility")
			{
				return this.column;
			}
			return this;
		}

		/// <summary>
		/// Must be called before the other members, since most of them read the table or column
		/// field.
		/// </summary>
		public void Initialize(PageReportModel.Table a, PageReportModel.TableColumn b)
		{
			this.table = a;
			this.column = b;
			base.ActionLists.Add(new StyleActionList(this));
			Initialize();
		}

		/// <summary>
		/// Writes the model width directly, without the transaction, minimum-width bound or grid
		/// resize that the Width setter applies.
		/// </summary>
		public void SetWidth(Length a)
		{
			if (this.column != null)
			{
				this.column.Width = a;
			}
		}
	}
}
