/*
 * Keeps the row, column and cell model of a list designer's grid in step with the report items,
 * the designer bounds, the selection and the adorners. Each cell points at a Row and a Column by
 * index and carries spans. Positions and sizes are summed from Rows and Columns in list order, so
 * Rows[i] and Columns[i] are taken to hold Index i. Edits run through PerformOperation or set
 * IsGridOperationInProgress, which makes Resize return early and skips adorner refresh on
 * selection changes. Update rebuilds the descriptors behind header selection, and
 * FixDesignerBounds pushes track sizes to each cell's designer and report item.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid
{
	using Action = System.Action;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Adorners;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Descriptors;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	internal class GridViewModel : IDisposable
	{
		/// <summary>
		/// Links this grid's columns to a parent grid; Update turns it on when the designer sits in
		/// a parent grid, and Dispose disposes it first.
		/// </summary>
		private GridSynchronizer _gridSync;
		/// <summary>
		/// While set, Resize returns at once and selection changes leave the adorners alone.
		/// </summary>
		public bool IsGridOperationInProgress { get; set; }

		public Rectangle LastResizeBounds { get; set; }

		public ListDesigner Designer { get; private set; }

		public ListDesigner.ListBodyGlyph Glyph { get; private set; }

		public GridBehavior Behavior { get; private set; }

		public List<Cell> Cells { get; private set; }

		public List<Column> Columns { get; private set; }

		public List<Row> Rows { get; private set; }

		public List<GridColumnDescriptor> ColumnDescriptors { get; private set; }

		public List<GridRowDescriptor> RowDescriptors { get; private set; }

		private CellSelectionAdorner DecorationAdorner { get; set; }
		private GridHeaderAdorner HeaderAdorner { get; set; }

		/// <summary>
		/// Size given to new default cells when the designer is not inside a parent grid.
		/// </summary>
		public Length DefaultCellWidth
		{
			get { return Designer.DesignerCultureService.MatrixCellDefaultWidth; }
		}

		public Length DefaultCellHeight
		{
			get { return Designer.DesignerCultureService.MatrixCellDefaultHeight; }
		}

		#region Constructors

		/// <summary>
		/// Glyph stays null when the designer's control glyph is not a list body glyph, and then
		/// CanSizeColumn and CanSizeRow return false. The size and selection handlers hooked here
		/// are removed in Dispose.
		/// </summary>
		public GridViewModel(ListDesigner designer)
		{
			Cells = new List<Cell>();
			Columns = new List<Column>();
			Rows = new List<Row>();
			Designer = designer;
			Glyph = designer.ControlGlyph as ListDesigner.ListBodyGlyph;
			Behavior = new GridBehavior(this);
			// Both adorners live as long as the model does and are only added to or removed from
			// the behavior service's adorner list.
			DecorationAdorner = new CellSelectionAdorner(this);
			HeaderAdorner = new GridHeaderAdorner(this);
			ColumnDescriptors = new List<GridColumnDescriptor>();
			RowDescriptors = new List<GridRowDescriptor>();
			_gridSync = new GridSynchronizer(this);

			Designer.SizeChanged += DesignerSizeChangedHandler;
			if(Designer.NotificationService != null)
				Designer.NotificationService.SelectionChanged += SelectionChangedCallback;

		}
		#endregion

		/// <summary>
		/// Concatenates, in the order of the given rows, the cells whose starting row is each row.
		/// A cell spanning several rows appears only under its first row, and a row given twice
		/// yields its cells twice.
		/// </summary>
		public IEnumerable<Cell> GetCellsForRows(List<Row> rows)
		{
			return rows.Aggregate(Enumerable.Empty<Cell>(), (cb, b) => { Row row = b; return cb.Concat(this.Cells.Where(by => by.Row == row)); });
		}

		/// <summary>
		/// Same as GetCellsForRows, matched on each cell's starting column.
		/// </summary>
		public IEnumerable<Cell> GetCellsForColumns(List<Column> columns)
		{
			return columns.Aggregate(Enumerable.Empty<Cell>(), (cb, b) => { Column column = b; return cb.Concat(this.Cells.Where(by => by.Column == column)); });
		}

		/// <summary>
		/// Finds the cell that currently holds oldReportItem and swaps srcRItem into it; returns
		/// false when no cell holds it.
		/// </summary>
		public bool AssignReportItemToCell(ReportItem srcRItem, ReportItem oldReportItem)
		{
			return AssignReportItemToCell(srcRItem, this.Cells.FirstOrDefault(by => by.ReportItem == oldReportItem));
		}

		/// <summary>
		/// Replaces a cell's report item. The new item takes the old one's position and size, the
		/// old one is removed from the grid's items and destroyed with its children, and the new
		/// one is sited, parented and added. During undo replay the using receives null and wraps
		/// nothing. Returns false for a null item, a cell without a designer or a cell with no
		/// item.
		/// </summary>
		public bool AssignReportItemToCell(ReportItem srcRItem, Cell destinationCell)
		{
			if (srcRItem == null || destinationCell?.ReportItemDesigner == null)
				return false;

			using (!this.Designer.UndoService.UndoInProgress ? new ComponentUpdate(this.Designer.ReportItem) : null)
			{
				if (destinationCell.ReportItem == null)
					return false;

				srcRItem.Left = destinationCell.ReportItem.Left;
				srcRItem.Top = destinationCell.ReportItem.Top;
				srcRItem.Width = destinationCell.ReportItem.Width;
				srcRItem.Height = destinationCell.ReportItem.Height;

				this.Designer.ReportItem.ReportItems.Remove(destinationCell.ReportItem);

				ReportDesignHelpers.DestroyRecursively(this.Designer.Host, destinationCell.ReportItem, null, true);

				destinationCell.ReportItem = null;

				ReportDesignHelpers.SiteReportComponent(this.Designer.Host, srcRItem);

				destinationCell.ReportItem = srcRItem;

				srcRItem.Parent = this.Designer.ReportItem;
				this.Designer.ReportItem.ReportItems.Add(destinationCell.ReportItem);

				// Clears cached type information for the new item so later property queries see
				// its new parent and size.
				TypeDescriptor.Refresh(srcRItem);
			}

			return true;
		}

		/// <summary>
		/// Binds a dragged data field to a cell holding a text box or an image. Returns false for
		/// any other cell item, a null source, or a source outside the ReportData category.
		/// </summary>
		public bool AssignDataToCell(DataObjectNavigator sourceDataObject, Cell destinationCell)
		{
			if (destinationCell == null)
				return false;

			ReportItemDesigner destinationCellDesigner = destinationCell.ReportItemDesigner;

			TextItemDesigner textItemDesigner = destinationCellDesigner as TextItemDesigner;
			ImageDesigner imageDesigner = destinationCellDesigner as ImageDesigner;
			if((imageDesigner == null && textItemDesigner == null) || sourceDataObject == null || sourceDataObject.ObjectCategory != DataObjectNavigator.Category.ReportData)
				return false;

			ReportItemDesigner targetDesigner = textItemDesigner;
			if(textItemDesigner == null)
				targetDesigner = imageDesigner;

			ReportItemDesigner reportItemDesigner = targetDesigner;

			string datasetName;
			string pathToField;
			// Builds the field expression and reports the dataset name and field path; the grid's
			// DataSetName is filled from it only while still empty, so an existing dataset binding
			// is kept.
			ExpressionInfo fieldExpressionInfo = ReportDesignHelpers.GetFieldValue(this.Designer.ReportItem, sourceDataObject, false, false, out _, out datasetName, out pathToField);

			using (new ComponentUpdate(this.Designer.Component))
			{
				if(string.IsNullOrEmpty(this.Designer.ReportItem.DataSetName))
					this.Designer.SetShadowProperty("DataSetName", datasetName);

				reportItemDesigner.SetShadowProperty("Value", fieldExpressionInfo);

				var reportItem = sourceDataObject.Nodes[0].GetObject() as SchemaField;
				// Numeric and date fields are right-aligned in text boxes.
				if (reportItem != null && textItemDesigner != null && ReportDesignHelpers.IsNumericOrDateField(reportItem) && textItemDesigner.StyleDesigner.TextAlignProperty != null)
					textItemDesigner.StyleDesigner.TextAlignProperty.SetValue(textItemDesigner.StyleDesigner,
						ExpressionInfo.FromString("Right"));

				// Text boxes are finished here; returning inside the using still ends the
				// ComponentUpdate.
				if((reportItemDesigner is ImageDesigner) != true)
					return true;

				// An image bound to an array-typed field, or to a node that is not a schema field,
				// reads from the database; any other field gets Embedded.
				ImageSource source = (reportItem == null || reportItem.DataType.IsArray == true)
					? ImageSource.Database
					: ImageSource.Embedded;
				reportItemDesigner.SetShadowProperty("Source", source);
				reportItemDesigner.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
			}

			return true;
		}

		/// <summary>
		/// Creates an item of the given type at the origin and sized to the cell's spanned tracks.
		/// For example, a cell over two columns of 1in and 0.5in gets width 1.5in. With no cell,
		/// the designer's preferred size is used. Returns null when the host, the item or its
		/// designer can't be obtained.
		/// </summary>
		public ReportItem CreateCellItem(Type type, Cell cell)
		{
			var host = this.Designer.Component.Site.GetService(typeof (IDesignerHost)) as IDesignerHost;

			if (host == null)
				return null;

			var reportItem = ReportDesignHelpers.CreateReportItem(host, type);

			if (reportItem == null)
				return null;

			reportItem.Left = this.Designer.DesignerCultureService.ZeroLength;
			reportItem.Top = this.Designer.DesignerCultureService.ZeroLength;

			var designer = host.GetDesigner(reportItem) as ReportItemDesigner;

			if (designer == null)
				return null;

			var size = cell != null ? new DesignSize(GetColumnIntervalLength(cell.StartColumnIndex, cell.EndColumnIndex), GetRowIntervalLength(cell.StartRowIndex, cell.EndRowIndex)) : designer.GetPreferableComponentSize();

			reportItem.Width = size.Width;
			reportItem.Height = size.Height;

			designer.InitializeComponentDefaults();

			return reportItem;
		}

		/// <summary>
		/// Runs a grid edit inside one ComponentUpdate with IsGridOperationInProgress set, then
		/// resyncs the designer and raises a component-changed notice. An
		/// ActionNotConfirmedException from the action rolls the update back and skips Update. On
		/// success, Update runs only after the flag is cleared, so Resize and selection handling
		/// respond again by then.
		/// </summary>
		public void PerformOperation(Action action, bool forceUpdate = false)
		{
			bool commited = false;
			IsGridOperationInProgress = true;
			using (var update = new ComponentUpdate(this.Designer.Component))
			{
				try
				{
					action.Invoke();
					this.Designer.SynchronizeWithComponent();
					IComponentChangeService componentChangeService = Designer.Host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					if (componentChangeService != null)
						componentChangeService.OnComponentChanged(Designer.Component, null, null, null);
					commited = true;
				}
				catch(ActionNotConfirmedException)
				{
					update.Rollback();
				}
			}
			IsGridOperationInProgress = false;
			if (commited)
			{
				Update(forceUpdate);
			}
		}

		/// <summary>
		/// Cells whose column span covers columnIndex, ordered by starting row; a spanning cell is
		/// returned for every column it covers.
		/// </summary>
		public IEnumerable<Cell> GetCellsPlasedInColumn(int columnIndex)
		{
			return Cells
				.Where(by => by.StartColumnIndex <= columnIndex && by.EndColumnIndex >= columnIndex)
				.OrderBy(cb => cb.Row.Index);
		}

		/// <summary>
		/// Cells whose row span covers rowIndex, ordered by starting column.
		/// </summary>
		public IEnumerable<Cell> GetCellsPlasedInRow(int rowIndex)
		{
			return Cells
				.Where(by => by.StartRowIndex <= rowIndex && by.EndRowIndex >= rowIndex)
				.OrderBy(cb => cb.Column.Index);
		}

		/// <summary>
		/// Adds a cell with a fresh text box at the given row and column and adds the item to the
		/// grid's items. No row or column is created and no bounds are refreshed.
		/// </summary>
		public void AddCell(int colSpan, int rowSpan, Row row, Column column)
		{
			Cell newCell = new Cell(column, row, Designer.Host, DefaultReportItem())
			{
				ColSpan = colSpan,
				RowSpan = rowSpan
			};
			Cells.Add(newCell);
			Designer.ReportItem.ReportItems.Add(newCell.ReportItem);
		}

		/// <summary>
		/// Builds a 2×2 grid of text-box cells. Each track takes the default cell size, or the
		/// parent cell's size when nested, and the designer is set to twice that: 1in by 0.25in
		/// cells give a 2in by 0.5in grid.
		/// </summary>
		public void CreateDefaultGrid()
		{
			GrapeCity.ActiveReports.PageReportModel.Length defaultCellWidth = DefaultCellWidth;
			GrapeCity.ActiveReports.PageReportModel.Length defaultCellHeight = DefaultCellHeight;

			if (Designer.IsParentGrid) // Get size from parent
			{
				Designer.GetParentCellSize(out defaultCellWidth, out defaultCellHeight);
			}

			Row row0 = new Row()
			{
				Index = 0,
				Height = defaultCellHeight
			};

			Row row1 = new Row()
			{
				Index = 1,
				Height = defaultCellHeight
			};

			Column col0 = new Column()
			{
				Index = 0,
				Width = defaultCellWidth
			};

			Column col1 = new Column()
			{
				Index = 1,
				Width = defaultCellWidth
			};

			Rows.Add(row0);
			Rows.Add(row1);

			Columns.Add(col0);
			Columns.Add(col1);

			Cells.Add(new Cell(col0, row0, Designer.Host, DefaultReportItem()) { ColSpan = 1, RowSpan = 1 });
			Cells.Add(new Cell(col1, row0, Designer.Host, DefaultReportItem()) { ColSpan = 1, RowSpan = 1 });
			Cells.Add(new Cell(col0, row1, Designer.Host, DefaultReportItem()) { ColSpan = 1, RowSpan = 1 });
			Cells.Add(new Cell(col1, row1, Designer.Host, DefaultReportItem()) { ColSpan = 1, RowSpan = 1 });


			Designer.SetWidth(GrapeCity.ActiveReports.PageReportModel.Length.Multiply(defaultCellWidth, 2));
			Designer.SetHeight(GrapeCity.ActiveReports.PageReportModel.Length.Multiply(defaultCellHeight, 2));

			Update();
			FixDesignerBounds();
		}

		private void ConvertToViewModel()
		{
		}

		public void SyncWithGridModel()
		{
		}


		/// <summary>
		/// Refreshes the descriptors and repaints the adorners for an existing grid.
		/// </summary>
		public void OpenGrid()
		{
			ConvertToViewModel();
			Update();
			Invalidate();
		}

		/// <summary>
		/// The flag keeps Resize inert while gaps are filled. The tracks are then scaled to the
		/// designer's current display size, converted to twips in the report item's own units,
		/// before bounds, descriptors and report items are rebuilt.
		/// </summary>
		public void ConvertToGrid()
		{
			IsGridOperationInProgress = true;
			ConvertToViewModel();
			AddCellsIfEmptySpaceExist();
			IsGridOperationInProgress = false;

			Resize(new DesignSize(Length.FromTwips(Designer.ConversionService.XToDesignTwips(Designer.Width),Designer.ReportItem.Width.OriginalUnit), Length.FromTwips(Designer.ConversionService.YToDesignTwips(Designer.Height), Designer.ReportItem.Height.OriginalUnit)));
			FixDesignerBounds();
			ReinitializeGrid();
			Update();
			Invalidate();
		}

		/// <summary>
		/// Fills each slot that no cell covers with a new 1×1 text-box cell; relies on Columns[col]
		/// and Rows[row] carrying those indices.
		/// </summary>
		private void AddCellsIfEmptySpaceExist()
		{
			GridCellDimensions[,] grid = GetGridCellDimensions(Cells);
			int numRows = grid.GetLength(0);
			int numColumns = grid.GetLength(1);

			for (int row = 0; row < numRows; ++row)
			for (int col = 0; col < numColumns; ++col)
			{
				if (grid[row, col] == null)
				{
					Cell cell = new Cell(Columns[col], Rows[row], Designer.Host, DefaultReportItem())
					{ ColSpan = 1, RowSpan = 1};
					Cells.Add(cell);
				}
			}
		}

        /// <summary>
        /// Creates a text box through the host so it is sited. It is placed at the origin on the
        /// grid's layer with the grid as parent, and then gets designer defaults. Returns null when
        /// there is no host.
        /// </summary>
        internal ReportItem DefaultReportItem()
		{
			if (Designer.Host == null)
				return null;

			var textbox = (TextBox)Designer.Host.CreateComponent(typeof(TextBox));
			InitializeNewItem(textbox);
			var itemDesigner = Designer.Host.GetDesigner(textbox) as ReportItemDesigner;
			itemDesigner?.InitializeComponentDefaults();
            return textbox;
        }

		private void InitializeNewItem(ReportItem reportItem)
		{
			reportItem.Top = reportItem.Left = Designer.DesignerCultureService.ZeroLength;
			reportItem.LayerName = Designer.LayerName;
			reportItem.Parent = Designer.ReportItem;
		}

		/// <summary>
		/// Like DefaultReportItem, but the text box carries a clone of the given style rather than
		/// the style object itself. It is added to the host container directly and gets no designer
		/// defaults.
		/// </summary>
		internal ReportItem StyledReportItem(Style style)
		{
			if (Designer.Host == null)
				return null;

            var textbox = new TextBox() {Style = (Style) ((ICloneable)style).Clone()};
			InitializeNewItem(textbox);
			Designer.Host.Container.Add(textbox);
			return textbox;
		}

		public void FixDesignerBounds()
		{
			foreach (var cell in Cells)
			{
				FixCellDesignerBounds(cell);
			}
		}

		/// <summary>
		/// Sets a cell designer's display bounds from the track sums. It then sets the model item's
		/// size from the parent cell size its designer reports, and its top and left from the
		/// preceding rows and columns. After that, nested designers with stale zero sizes are
		/// resynced. Null cells and cells without a designer are skipped.
		/// </summary>
		internal void FixCellDesignerBounds(Cell cell)
		{
			if (cell == null)
				return ;

			var designer = cell.ReportItemDesigner;

			if (designer == null)
				return ;
			designer.Bounds = GetCellBounds(cell);

            // update cell width/height
            if (designer.Component is ReportItem item)
            {
                Length w, h;
                designer.GetParentCellSize(out w, out h);
                item.Width = w;
                item.Height = h;
				item.Top = GetCellTop(cell);
				item.Left = GetCellLeft(cell);
				EnsureChildrenSize(item);
            }
        }

        /// <summary>
        /// Sum of the heights of the rows before the cell's starting row; row 0 gives an empty
        /// length. Rows of 0.25in and 0.3in put a row-2 cell at 0.55in.
        /// </summary>
        private Length GetCellTop(Cell cell)
        {
            var result = GrapeCity.ActiveReports.PageReportModel.Length.Empty;
            if(cell.Row.Index > 0)
            {
	            for(int i = 0; i < cell.Row.Index; i++)
		            result = result + Rows[i].Height;
            }
            return result;
        }

        /// <summary>
        /// Same sum over the widths of the columns before the cell's starting column.
        /// </summary>
        private Length GetCellLeft(Cell cell)
        {
            var result = GrapeCity.ActiveReports.PageReportModel.Length.Empty;
            if(cell.Column.Index > 0)
            {
	            for(int i = 0; i < cell.Column.Index; i++)
		            result = result + Columns[i].Width;
            }
            return result;
        }

		/// <summary>
		/// Display-unit rectangle of a cell: x and y sum the tracks before it, and width and height
		/// sum its spanned tracks. With column widths 100, 80 and 60, a cell at column 1 spanning 2
		/// gets x 100 and width 140. For column 0 the range 0..-1 gives 0. A null cell gives an
		/// empty rectangle.
		/// </summary>
		public Rectangle GetCellBounds(Cell cell)
		{
			return new Rectangle(
				cell == null ? 0 : this.GetColumnIntervalWidth(0, cell.Column.Index - 1),
				cell == null ? 0 : this.GetRowIntervalHeight(0, cell.Row.Index - 1),
				cell == null ? 0 : this.GetColumnIntervalWidth(cell.Column.Index, cell.Column.Index + cell.ColSpan - 1),
				cell == null ? 0 : this.GetRowIntervalHeight(cell.Row.Index, cell.Row.Index + cell.RowSpan - 1)
				);
		}

		/// <summary>
		/// Sums the display widths of columns start..end inclusive. Any out-of-range or reversed
		/// range returns 0, and a negative total is clamped to 0.
		/// </summary>
		public int GetColumnIntervalWidth(int start, int end)
		{
			if (start < 0 || start >= this.Columns.Count || start > end || end < 0 || end >= this.Columns.Count)
				return 0;
			int totalWidth = 0;
			for (int c = start; c <= end; c++)
				totalWidth += this.Designer.ConversionService.HorizontalLengthToDisplayUnits(this.Columns[c].Width);
			return (totalWidth >= 0) ? totalWidth : 0;
		}

		/// <summary>
		/// Same inclusive sum in model lengths, falling back to the culture's zero length.
		/// </summary>
		public Length GetColumnIntervalLength(int start, int end)
		{
			if (start < 0 || start >= this.Columns.Count || start > end || end < 0 || end >= this.Columns.Count)
				return Designer.DesignerCultureService.ZeroLength;
			var totalWidth = Designer.DesignerCultureService.ZeroLength;
			for (int c = start; c <= end; c++)
				totalWidth += this.Columns[c].Width;
			return (totalWidth  >= GrapeCity.ActiveReports.PageReportModel.Length.Zero)
				? totalWidth
				: Designer.DesignerCultureService.ZeroLength;
		}

		/// <summary>
		/// Inclusive sum of row heights in display units, with the same range and clamping rules as
		/// GetColumnIntervalWidth.
		/// </summary>
		public int GetRowIntervalHeight(int start, int end)
		{
			if (start < 0 || start >= this.Rows.Count || start > end || end < 0 || end >= this.Rows.Count)
				return 0;
			int totalHeight = 0;
			for (int r = start; r <= end; r++)
				totalHeight += this.Designer.ConversionService.VerticalLengthToDisplayUnits(this.Rows[r].Height);
			return (totalHeight >= 0) ? totalHeight : 0;
		}

		/// <summary>
		/// Inclusive sum of row heights in model lengths, with the same fallbacks as
		/// GetColumnIntervalLength.
		/// </summary>
		public Length GetRowIntervalLength(int start, int end)
		{
			if (start < 0 || start >= this.Rows.Count || start > end || end < 0 || end >= this.Rows.Count)
				return Designer.DesignerCultureService.ZeroLength;
			var totalHeight = Designer.DesignerCultureService.ZeroLength;
			for (int r = start; r <= end; r++)
				totalHeight += this.Rows[r].Height;
			return (totalHeight >= GrapeCity.ActiveReports.PageReportModel.Length.Zero)
				? totalHeight
				: Designer.DesignerCultureService.ZeroLength;
		}

		/// <summary>
		/// Walks the designer's child controls recursively and resyncs any child designer that
		/// shows zero width or height while its report item has a nonzero one. Returns early when
		/// the item is unsited or its designer is not a control.
		/// </summary>
		private static void EnsureChildrenSize(ReportItem container)
		{
			if (container == null || container.Site == null || (!(container.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host)) || !(host.GetDesigner(container) is System.Windows.Forms.Control designer))
				return;

			foreach (System.Windows.Forms.Control control in designer.Controls)
			{
				var child = control as ReportItemDesigner;
				if (child?.ReportItem == null)
					continue;
				var emptyLength = GrapeCity.ActiveReports.PageReportModel.Length.Zero;
				if ((child.Width == 0 && child.ReportItem.Width != emptyLength) ||
					(child.Height == 0 && child.ReportItem.Height != emptyLength))
					child.SynchronizeWithComponent();

				EnsureChildrenSize(child.ReportItem);
			}
		}

		/// <summary>
		/// First cell whose glyph bounds contain the point; null when none does.
		/// </summary>
		public Cell GetCellFromPoint(Point point)
		{
			return this.Cells.FirstOrDefault(by => by != null && by.ReportItemDesigner != null && by.ReportItemDesigner.ControlGlyph != null && by.ReportItemDesigner.ControlGlyph.Bounds.Contains(point));
		}

		/// <summary>
		/// Inserted at index 0 only when absent, so repeated calls add it once.
		/// </summary>
		public void ShowDecorationAdorner()
		{
			if (this.Designer.BehaviorService.Adorners.Contains(DecorationAdorner.Adorner))
				return;
			this.Designer.BehaviorService.Adorners.Insert(0, DecorationAdorner.Adorner);
			Invalidate();
		}

		/// <summary>
		/// Removes the selection adorner only when present and repaints.
		/// </summary>
		public void HideDecorationAdorner()
		{
			if (!this.Designer.BehaviorService.Adorners.Contains(DecorationAdorner.Adorner))
				return;
			this.Designer.BehaviorService.Adorners.Remove(DecorationAdorner.Adorner);
			Invalidate();
		}

		private void ShowHeaderAdorner()
		{
			if (!this.Designer.BehaviorService.Adorners.Contains(HeaderAdorner.Adorner))
			{
				this.Designer.BehaviorService.Adorners.Insert(0, HeaderAdorner.Adorner);
				Invalidate();
			}
			else
			{
				//temporary procedure for updating header selection.
				if (this.SelectedColumns.Any() || HeaderAdorner.ColumnsGlyph.HasSelectedColumns)
				{
					// Repaints the column header area while columns are or were selected, so the
					// highlight follows the new selection.
					this.Designer.BehaviorService.Invalidate(HeaderAdorner.ColumnsGlyph.Bounds);
					Invalidate();
				}

				if (this.SelectedRows.Any() || HeaderAdorner.RowsGlyph.HasSelectedRows)
				{
					this.Designer.BehaviorService.Invalidate(HeaderAdorner.RowsGlyph.Bounds);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Callers that repaint right after can pass false to skip a second invalidation.
		/// </summary>
		private void HideHeaderAdorner(bool invalidate)
		{
			if (!this.Designer.BehaviorService.Adorners.Contains(HeaderAdorner.Adorner))
				return;
			this.Designer.BehaviorService.Adorners.Remove(HeaderAdorner.Adorner);
			if (invalidate)
				Invalidate();
		}

		private void HideAllAdorners()
		{
			HideHeaderAdorner(true);
			HideDecorationAdorner();
		}

		internal void Invalidate()
		{
			this.Designer.BehaviorService.Invalidate();
		}

		/// <summary>
		/// Clears the track and cell lists and destroys every descriptor component in the host
		/// before emptying the descriptor lists; the cells' report items are left as they are.
		/// </summary>
		public void Reset()
		{
			Cells.Clear();
			Columns.Clear();
			Rows.Clear();
			for (int i = 0; i < RowDescriptors.Count; i++)
			{
				Designer.Host.DestroyComponent(RowDescriptors[i]);
			}
			for (int i = 0; i < ColumnDescriptors.Count; i++)
			{
				Designer.Host.DestroyComponent(ColumnDescriptors[i]);
			}
			RowDescriptors.Clear();
			ColumnDescriptors.Clear();
		}

		/// <summary>
		/// Disposes the column sync, clears the grid, removes both adorners, unhooks the handlers
		/// hooked in the constructor and repaints.
		/// </summary>
		public void Dispose()
		{
			_gridSync.Dispose();
			Reset();
			HideAllAdorners();
			Designer.SizeChanged -= DesignerSizeChangedHandler;
			if(Designer.NotificationService != null)
				Designer.NotificationService.SelectionChanged -= SelectionChangedCallback;
			Invalidate();
		}

		/// <summary>
		/// Both answers ignore the track given and depend only on whether the grid body glyph can
		/// be moved.
		/// </summary>
		internal bool CanSizeColumn(Column column)
		{
			return Glyph != null && Glyph.Behavior != null && Glyph.Behavior.CanMoveGlyph(Glyph);
		}

		internal bool CanSizeRow(Row row)
		{
			return Glyph != null && Glyph.Behavior != null && Glyph.Behavior.CanMoveGlyph(Glyph);
		}

		/// <summary>
		/// Adds offset to the row height, clamped to the larger of minHigh and the culture minimum
		/// cell height. With a 0.2in minimum, a 0.3in row and an offset of -0.25in, the row ends at
		/// 0.2in.
		/// </summary>
		public void ResizeRow(Row row, Length offset, Length minHigh)
		{
			var threshold = minHigh > this.Designer.DesignerCultureService.GridUIMinCellSize.Height ? minHigh : this.Designer.DesignerCultureService.GridUIMinCellSize.Height;
			var newSize = row.Height + offset;
			row.Height = newSize < threshold ? threshold : newSize;
		}

		/// <summary>
		/// Same clamp applied to a column width.
		/// </summary>
		public void ResizeColumn(Column column, Length offset, Length minWidth)
		{
			var threshold = minWidth > this.Designer.DesignerCultureService.GridUIMinCellSize.Width ? minWidth : this.Designer.DesignerCultureService.GridUIMinCellSize.Width;
			var newSize = column.Width + offset;
			column.Width = newSize < threshold ? threshold : newSize;
		}

		/// <summary>
		/// Applies a drag delta to the selected rows. Inside a parent grid the total height stays
		/// fixed, so space moves between the selected rows and the rows below the last selected
		/// one; nothing changes when no row, or the last row, is selected. Outside a parent grid
		/// each selected row is clamped to the threshold, and the designer height becomes the new
		/// sum of all rows.
		/// </summary>
		public void ResizeRows(Length delta, Length minHighLenght)
		{
			var threshold = (minHighLenght > this.Designer.DesignerCultureService.GridUIMinCellSize.Height)?minHighLenght: this.Designer.DesignerCultureService.GridUIMinCellSize.Height;

			if (this.Designer.IsParentGrid)
			{
				var currentIndex = this.SelectedRows.Any() ? this.SelectedRows.Max(by => by.Index) : -1;

				if(currentIndex == -1 || currentIndex == Rows.Count - 1) // Last seg or none seg
					return;

				// Shrinking: each selected row loses delta, or drops down to the threshold, and
				// the freed space is split evenly over the rows below. With delta -100 twips, a
				// 500-twip row and a 300 threshold, the row becomes 400 and two rows below each
				// gain 50.
				float dt = delta.ToTwips();
				if(dt < 0)
				{
					Length rest = this.Designer.DesignerCultureService.ZeroLength;
					foreach(var row in this.SelectedRows)
					{
						var newSize = row.Height + delta;
						if(newSize < threshold)
						{
							rest += row.Height - threshold;
							row.Height = threshold;
						}
						else
						{
							rest -= delta;
							row.Height = newSize;
						}
					}

					List<Row> underRows = this.Rows.Where(cc => cc.Index > currentIndex).ToList();
					var offset = Length.FromTwips((rest.ToTwips() / underRows.Count), delta.OriginalUnit);
					foreach(var ci in underRows)
					{
						ci.Height += offset;
					}
				}
				else
				{
					// Growing is refused when the rows below lack at least dt of spare height
					// above the threshold. Otherwise the selected rows grow and the rows below
					// give back dt from the top down. With dt 200 and rows below of 400 and 500
					// over a 300 threshold, the spare is 300; the first row drops to 300 and the
					// second to 400.
					List<Row> underRows = this.Rows.Where(ds => ds.Index > currentIndex).ToList();

					if(!underRows.Any()) // Last seg
						return;

					var totalSize = underRows.Aggregate(Designer.DesignerCultureService.ZeroLength, (dy, ei) => Length.Add(ei.Height - threshold, dy));
					if(totalSize.ToTwips() < dt) // Can't change
					{
						return;
					}

					foreach(var row in this.SelectedRows)
					{
						row.Height = row.Height + delta;
					}

					foreach(var ci in underRows)
					{
						if(dt <= 0)
							break;
						var underRowSize = (ci.Height - threshold).ToTwips(); // Size for min
						if(underRowSize >= dt)
						{
							ci.Height -= Length.FromTwips(dt, delta.OriginalUnit);
							dt = 0;
						}
						else
						{
							ci.Height -= Length.FromTwips(underRowSize, delta.OriginalUnit);
							dt -= underRowSize;
						}
					}
				}

				// Repaints and moves the cell designers to the new track sizes; the designer's own
				// size is left unchanged.
				Invalidate();
				FixDesignerBounds();
			}
			else
			{
				foreach (var row in SelectedRows)
				{
					var newSize = row.Height + delta;
					row.Height = newSize < threshold ? threshold : newSize;
				}

				Designer.Size = Designer.ConversionService.ToDisplaySize(
					Designer.ComponentWidth,
					Rows.Aggregate(Designer.DesignerCultureService.ZeroLength, (el, ex) => Length.Add(ex.Height, el))
				);
			}
		}

		/// <summary>
		/// Column counterpart of ResizeRows, with the same parent-grid redistribution and clamping
		/// rules applied to widths.
		/// </summary>
		public void ResizeColumns(Length delta, Length minWidthLenght)
		{
			var threshold = (minWidthLenght > this.Designer.DesignerCultureService.GridUIMinCellSize.Width) ? minWidthLenght : this.Designer.DesignerCultureService.GridUIMinCellSize.Width;
			if (Designer.IsParentGrid)
			{
				var currentIndex = this.SelectedColumns.Any() ? this.SelectedColumns.Max(by => by.Index) : -1;

				if(currentIndex == -1 || currentIndex == Columns.Count - 1) // Last seg or none seg
					return ;
				float dt = delta.ToTwips();
				if(dt < 0)
				{
					Length rest = this.Designer.DesignerCultureService.ZeroLength;
					foreach(var column in SelectedColumns)
					{
						var newSize = column.Width + delta;
						if(newSize < threshold)
						{
							rest += column.Width - threshold;
							column.Width = threshold;
						}
						else
						{
							rest -= delta;
							column.Width = newSize;
						}
					}

					List<Column> underCols = this.Columns.Where(cc => cc.Index > currentIndex).ToList();
					var offset = Length.FromTwips(rest.ToTwips() / underCols.Count, delta.OriginalUnit);
					foreach(var id in underCols)
					{
						id.Width += offset;
					}
				}
				else
				{
					List<Column> underCols = this.Columns.Where(ds => ds.Index > currentIndex).ToList();

					if(!underCols.Any()) // Last seg
						return;

					var totalSize = underCols.Aggregate(Designer.DesignerCultureService.ZeroLength, (dy, ei) => Length.Add(ei.Width - threshold, dy));

					if(totalSize.ToTwips() < dt) // Can't change
						return ;

					foreach(var column in SelectedColumns)
					{
						column.Width += delta;
					}

					foreach(var ci in underCols)
					{
						if(dt <= 0)
							break;
						var underColSize = (ci.Width - threshold).ToTwips(); // Size for min
						if(underColSize >= dt)
						{
							ci.Width -= Length.FromTwips(dt, delta.OriginalUnit);
							dt = 0;
						}
						else
						{
							ci.Width -= Length.FromTwips(underColSize, delta.OriginalUnit);
							dt -= underColSize;
						}
					}
				}

				Invalidate();
				FixDesignerBounds();
			}
			else
			{
				foreach (var column in SelectedColumns)
				{
					var newSize = column.Width + delta;
					column.Width = newSize < threshold ? threshold : newSize;
				}

				Designer.Size = Designer.ConversionService.ToDisplaySize(
					Columns.Aggregate(Designer.DesignerCultureService.ZeroLength, (el, ex) => Length.Add(ex.Width, el)),
					Designer.ComponentHeight
				);
			}
		}

		/// <summary>
		/// Rescales the tracks to the designer's new size. A standalone grid uses its displayed
		/// size, except while an undo replays. A nested grid takes its size from the parent cell,
		/// ignores a zero-by-zero answer, writes that size to its report item and rescales in the
		/// report designer's minimal sizing steps.
		/// </summary>
		private void DesignerSizeChangedHandler(object sender, EventArgs e)
		{
			if (!Designer.IsParentGrid && !Designer.UndoService.UndoInProgress)
			{
				Resize(new DesignSize(Length.FromTwips(Designer.ConversionService.XToDesignTwips(Designer.Width), Designer.ReportItem.Width.OriginalUnit), Length.FromTwips(Designer.ConversionService.YToDesignTwips(Designer.Height), Designer.ReportItem.Height.OriginalUnit)));
			}
			else if (Designer.IsParentGrid) //parentGrid
			{
				Length width, height;
				Designer.GetParentCellSize(out width, out height);
				if (width.IsZero && height.IsZero)
					return;

				Designer.ReportItem.Width = width;
				Designer.ReportItem.Height = height;
				this.Resize(new DesignSize(width, height), Designer.ReportDesigner.MinimalSizingIncrement);
				this.FixDesignerBounds();
				this.SyncWithGridModel();
			}
			Invalidate();
		}

		/// <summary>
		/// Rescales with no snapping step.
		/// </summary>
		public void Resize(DesignSize size)
		{
			Resize(size, Length.Zero);
		}

		/// <summary>
		/// Scales column widths and row heights so their sums match size; skipped while a grid
		/// operation runs. Widths change only when there are several columns and the sums differ by
		/// at least half a display unit. A single column simply takes the full width.
		/// </summary>
		internal void Resize(DesignSize size, GrapeCity.ActiveReports.PageReportModel.Length minIncrement)
		{
			if (IsGridOperationInProgress)
				return;

			Length oldWidth =
				Columns.Select(by => by.Width)
					.Aggregate(Designer.DesignerCultureService.ZeroLength, (cs, dy) => cs + dy);

			Length oldHeight =
				Rows.Select(el => el.Height)
					.Aggregate(Designer.DesignerCultureService.ZeroLength, (ex, ey) => ex + ey);

			if (Columns.Count > 1 && Math.Abs(Designer.ConversionService.ToDisplayWidth(oldWidth - size.Width)) >= 0.5)
			{
				Func<Length, Length> scale;
				// When the current total is zero, every column gets an equal share: 3in over 3
				// columns gives 1in each.
				if(ReportDesignHelpers.ApproxEquals(oldWidth, Length.Zero))
				{
					Length width = Length.Multiply(size.Width, 1f / this.Columns.Count);
					scale = (Length fk) => width;
				}
				else
				{
					// Otherwise each width scales by the new total over the old one, so 1in and
					// 3in scaled to 6in become 1.5in and 4.5in. With a positive minIncrement the
					// result is floored to whole steps, unless that would give zero steps.
					var scaleWidth = size.Width.ToTwips() / oldWidth.ToTwips();
					scale = fn =>
					{
						Length newLen = Length.Multiply(fn, scaleWidth);
						if(ReportDesignHelpers.ApproxGreater(minIncrement, Length.Zero))
						{
							Int32 mult = (Int32)Math.Floor(newLen.ToTwips() / minIncrement.ToTwips());
							if(mult > 0)
							{
								newLen = Length.FromTwips(minIncrement.ToTwips() * mult, fn.OriginalUnit);
							}
						}
						return newLen;
					};
				}

				foreach (var column in this.Columns)
				{
					var w = scale(column.Width);
					column.Width = w;
				}

				// Rounding and snapping leave a remainder. Up to 2×count+1 passes add it to a
				// column picked by a running minimum-width test, one minIncrement at a time when
				// the remainder is at least that step and all at once otherwise. The passes stop
				// once the sum approximately equals the target.
				for (int i = 0; i <= this.Columns.Count * 2; i++)
				{
					oldWidth =
						Columns.Select(fs => fs.Width)
							.Aggregate(Designer.DesignerCultureService.ZeroLength, (ft, fx) => ft + fx);

					var rest = size.Width - oldWidth;
					if(ReportDesignHelpers.ApproxEquals(rest, Length.Zero))
						break;

					var minWidth = oldWidth;
					var minCol = this.Columns.Last(fy =>
					{
						var b = ReportDesignHelpers.ApproxLessOrEquals(fy.Width, minWidth);
						if(b)
						{
							minWidth = fy.Width;
						}
						return b;
					});

					if(ReportDesignHelpers.ApproxGreater(minIncrement, Length.Zero) && ReportDesignHelpers.ApproxGreaterOrEquals(rest, minIncrement))
						minCol.Width += minIncrement;
					else
						minCol.Width += rest;
				}
			}
			else if(this.Columns.Count == 1)
			{
				this.Columns[0].Width = size.Width;
			}

			// Rows follow the same scaling, snapping and remainder steps as columns.
			if (Rows.Count > 1 && Math.Abs(Designer.ConversionService.ToDisplayHeight(oldHeight - size.Height)) >= 0.5)
			{
				Func<Length, Length> scale;
				if(ReportDesignHelpers.ApproxEquals(oldHeight, Length.Zero))
				{
					Length height = Length.Multiply(size.Height, 1f / this.Rows.Count);
					scale = (Length hd) => height;
				}
				else
				{
					var scaleHeight = size.Height.ToTwips() / oldHeight.ToTwips();
					scale = id =>
					{
						Length newLen = Length.Multiply(id, scaleHeight);
						if(ReportDesignHelpers.ApproxGreater(minIncrement, Length.Zero))
						{
							Int32 mult = (Int32)Math.Floor(newLen.ToTwips() / minIncrement.ToTwips());
							if(mult > 0)
							{
								newLen = Length.FromTwips(minIncrement.ToTwips() * mult, id.OriginalUnit);
							}
						}
						return newLen;
					};
				}

				foreach (var row in this.Rows)
				{
					var h = scale(row.Height);
					row.Height = h;
				}

				for (int i = 0; i <= this.Rows.Count * 2; i++)
				{
					oldHeight = Rows.Select(@in => @in.Height)
							.Aggregate(Designer.DesignerCultureService.ZeroLength, (@is, it) => @is + it);


					var rest = size.Height - oldHeight;
					if(ReportDesignHelpers.ApproxEquals(rest, Length.Zero))
						break;

					var minHeight = oldHeight;
					var minRow = this.Rows.Last(jc =>
					{
						var b = ReportDesignHelpers.ApproxLessOrEquals(jc.Height, minHeight);
						if(b)
						{
							minHeight = jc.Height;
						}
						return b;
					});

					if(ReportDesignHelpers.ApproxGreater(minIncrement, Length.Zero) && ReportDesignHelpers.ApproxGreaterOrEquals(rest, minIncrement))
						minRow.Height += minIncrement;
					else
						minRow.Height += rest;
				}
			}
			else if(this.Rows.Count == 1)
			{
				this.Rows[0].Height = size.Height;
			}
		}

		/// <summary>
		/// When the grid item is selected together with a cell's item, SetSelectedComponents is
		/// called with that cell's item alone. Adorners are refreshed only when no grid operation
		/// is in progress.
		/// </summary>
		private void SelectionChangedCallback(object sender, EventArgs e)
		{
			ICoreSelectionTrackService selectionService = Designer.SelectionService;
			if(selectionService.GetComponentSelected(Designer.ReportItem))
				foreach(Cell cell in Cells)
				{
					if(selectionService.GetComponentSelected(cell.ReportItem))
						selectionService.SetSelectedComponents(new object[] {cell.ReportItem});
				}

			if(!IsGridOperationInProgress)
				UpdateSelection();
		}

		/// <summary>
		/// Shows the header and selection adorners while any cell, row or column is selected, and
		/// removes both otherwise.
		/// </summary>
		private void UpdateSelection()
		{
			if (SelectedCells.Any() || SelectedColumns.Any() || SelectedRows.Any())
			{
				this.ShowHeaderAdorner();
				this.ShowDecorationAdorner();
			}
			else
			{
				this.HideAllAdorners();
			}
		}

		/// <summary>
		/// Marks, in a rows × columns matrix, every slot each given cell spans; unmarked slots stay
		/// null, which AddCellsIfEmptySpaceExist treats as gaps. A cell at row 0, column 1 with
		/// ColSpan 2 fills [0,1] and [0,2]. A span reaching past the grid throws
		/// IndexOutOfRangeException.
		/// </summary>
		public GridCellDimensions[,] GetGridCellDimensions(List<Cell> separateCells)
		{
			GridCellDimensions[,] grid = new GridCellDimensions[this.Rows.Count, this.Columns.Count];
			foreach (Cell cell in separateCells)
			{
				for (int col = 0; col < cell.ColSpan; col++)
				for (int row = 0; row < cell.RowSpan; row++)
					grid[cell.Row.Index + row, cell.Column.Index + col] = new GridCellDimensions(this, cell.Column.Index + col, cell.Row.Index + row);

			}
			return grid;
		}

		/// <summary>
		/// Read from the selection service on each access and returned as a new list; cells without
		/// an item are skipped.
		/// </summary>
		public List<Cell> SelectedCells
		{
			get
			{
				return this.Cells.Where(a => a != null && a.ReportItem != null).Where(a => this.Designer.SelectionService.GetComponentSelected(a.ReportItem)).ToList();
			}
		}

		/// <summary>
		/// Column i counts as selected when ColumnDescriptors[i] is selected, so descriptors must
		/// line up with column indices. The result is empty when either list is empty.
		/// </summary>
		public List<Column> SelectedColumns
		{
			get
			{
				return (Columns.Count <= 0 || ColumnDescriptors.Count <= 0)
					? new List<Column>()
					: this.Columns.Where(a => this.Designer.SelectionService.GetComponentSelected(this.ColumnDescriptors[a.Index])).ToList();
			}
		}

		/// <summary>
		/// Same rule for rows through RowDescriptors.
		/// </summary>
		public List<Row> SelectedRows
		{
			get
			{
				return (Rows.Count <= 0 || RowDescriptors.Count <= 0)
					? new List<Row>()
					: this.Rows.Where(a => this.Designer.SelectionService.GetComponentSelected(this.RowDescriptors[a.Index])).ToList();
			}
		}


		/// <summary>
		/// A nested grid turns on column synchronization with its parent once and hides the column
		/// header glyph. The descriptor lists are then matched to the track counts.
		/// </summary>
		public void Update(bool forceUpdate = true, bool updateSelection = false)
		{
			if (Designer.IsParentGrid && !_gridSync.IsEnabled)
			{
				_gridSync.EnabledSynchronizationColumnWithParent();
				HeaderAdorner.HideColumnHeaderGlyph();
			}

			SyncWithGridModel();
			UpdateRowColumnDescriptors();
			// The selected cells are refreshed too when asked (after a drop replaced cell items).
			if (updateSelection)
				UpdateSelection();
		}

		/// <summary>
		/// Matches the descriptor counts to Rows and Columns. Missing descriptors are created in
		/// the host and inserted at the index of one marked KeepSelected, or appended when none is
		/// marked. Surplus ones are removed from the front of the list. Every descriptor is then
		/// renumbered 0..n-1 and its KeepSelected mark is cleared. With 3 rows and 2 row
		/// descriptors, one is created.
		/// </summary>
		private void UpdateRowColumnDescriptors()
		{
			var rowDiff = Rows.Count - RowDescriptors.Count;
			var colDiff = Columns.Count - ColumnDescriptors.Count;

			if (rowDiff > 0)
			{
				while(rowDiff > 0)
				{
					var desc = Designer.Host.CreateComponent(typeof(GridRowDescriptor)) as GridRowDescriptor;
					desc.Initialize(this);
					var keepsel = RowDescriptors.FirstOrDefault(a => a.KeepSelected == true);
					if (keepsel != null)
						RowDescriptors.Insert(keepsel.Index, desc);
					else
						RowDescriptors.Add(desc);
					rowDiff--;
				}
			}
			else if (rowDiff < 0)
			{
				RowDescriptors.RemoveRange(0, Math.Abs(rowDiff));
			}

			if(colDiff > 0)
			{
				while (colDiff > 0)
				{
					var desc = Designer.Host.CreateComponent(typeof(GridColumnDescriptor)) as GridColumnDescriptor;
					desc.Initialize(this);
					var keepsel = ColumnDescriptors.FirstOrDefault(a => a.KeepSelected == true);
					if (keepsel != null)
						ColumnDescriptors.Insert(keepsel.Index, desc);
					else
						ColumnDescriptors.Add(desc);
					colDiff--;
				}
			}
			else if(colDiff < 0)
			{
				ColumnDescriptors.RemoveRange(0, Math.Abs(colDiff));
			}

			for (int i = 0; i < RowDescriptors.Count; i++)
			{
				RowDescriptors[i].Index = i;
				if (RowDescriptors[i].KeepSelected)
					RowDescriptors[i].KeepSelected = false;
			}

			for (int i = 0; i < ColumnDescriptors.Count; i++)
			{
				ColumnDescriptors[i].Index = i;
				if (ColumnDescriptors[i].KeepSelected)
					ColumnDescriptors[i].KeepSelected = false;
			}
		}

		/// <summary>
		/// Moves the selection off the components about to go. When nothing else is selected, the
		/// first cell whose item is not in the list is selected, or the grid itself. Report items
		/// are then destroyed with their children, and descriptors are dropped from their list and
		/// destroyed in the host.
		/// </summary>
		public void DestroyComponents(IEnumerable<IComponent> components)
		{
			var left = Designer.SelectionService.GetSelectedComponents().Cast<object>().ToList().Where(cp =>
			{
				var cpLocal = cp;
				return components.All(by => by != cpLocal);
			}).ToList();

			if(!left.Any())
			{
				var cell = Cells.FirstOrDefault(cr => components.All(by => by != cr.ReportItem));

				left.Add((IComponent)cell?.ReportItem ?? Designer.Component);
			}

			Designer.SelectionService.SetSelectedComponents(left, SelectionTypes.Replace);

			// Iterates a copy because ReinitializeGrid passes the descriptor lists themselves, and
			// the loop removes from them.
			foreach(IComponent component in components.ToList())
			{
				if(component is ReportItem)
				{
					ReportDesignHelpers.DestroyRecursively(Designer.Host, component as ReportItem, ReportDesignHelpers.GetFplDesigner(this.Designer), true);
				}
				else
				{
					if(component is GridColumnDescriptor)
						ColumnDescriptors.Remove(component as GridColumnDescriptor);
					else if(component is GridRowDescriptor)
						RowDescriptors.Remove(component as GridRowDescriptor);

					Designer.Host.DestroyComponent(component);
				}
			}

		}

		/// <summary>
		/// Destroys all descriptors, has the designer rebuild its report items, then creates a
		/// fresh descriptor set that matches the tracks.
		/// </summary>
		public void ReinitializeGrid()
		{
			DestroyComponents(this.ColumnDescriptors);
			DestroyComponents(this.RowDescriptors);
			Designer.ReinitializeReportItems();
			UpdateRowColumnDescriptors();
		}

	}
}
