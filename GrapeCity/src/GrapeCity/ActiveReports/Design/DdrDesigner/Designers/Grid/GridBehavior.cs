/*
 * GridBehavior turns mouse and drag-and-drop input on a grid designer into edits of the grid's
 * cells, using the GridViewModel for hit-testing, cell contents and the owning designer.
 * OnDragOver checks the cell under the pointer and stores a DragDropInfo. OnDragDrop rebuilds that
 * info at the drop point and calls DropItemToCell, which binds data to a text cell, builds,
 * deserializes, moves or copies a report item, and then places it through AssignReportItemToCell.
 * Mouse down and move build rectangular cell selections from an anchor cell. During size tracking,
 * mouse moves over header glyphs resize the selected rows or columns. The fields _startCell,
 * _lastCell and _prevSelectedCells carry anchor, hover and selection state between events.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid
{
	using CellRange = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models.CellRange;
	using System.Collections.Generic;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Linq;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Adorners;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
	using Rectangle = System.Drawing.Rectangle;

	internal class GridBehavior : DefaultControlBehavior
	{
		/// <summary>
		/// Supplies cells, point-to-cell lookup, resizing and the owning designer for every handler
		/// here.
		/// </summary>
		private GridViewModel _viewModel;
		/// <summary>
		/// Anchor for range selection. A left click replaces it unless Shift is held and an anchor
		/// already exists, so repeated Shift-clicks extend from the same cell.
		/// </summary>
		private Cell _startCell;
		/// <summary>
		/// Cell under the pointer at the last move. It detects entry into a new cell for
		/// drag-selection and for field-selector enter/leave, and OnMouseLeave clears it.
		/// </summary>
		private Cell _lastCell;
		/// <summary>
		/// Selection snapshot taken on left mouse down. A Shift-drag adds the dragged range to this
		/// list in place.
		/// </summary>
		private List<object> _prevSelectedCells;

		public GridBehavior(GridViewModel viewModel)
		{
			this._viewModel = viewModel;
		}
		public override void OnDragDrop(Glyph g, System.Windows.Forms.DragEventArgs e)
		{
			DragDropInfo dragInfo = this.DragDrop;

			// Anything other than a move-tracked drag that allows Copy or Move goes to the base
			// handling.
			if (!dragInfo.Dragging || !this.TrackingInfo.TrackMove || e == null || e.Data == null || ((e.AllowedEffect & (System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move)) == 0))
			{
				base.OnDragDrop(g, e);
				return;
			}

			// Handle grid only change of parent glyph
			if (!(g is ListDesigner.ListBodyGlyph))
			{
				base.OnDragDrop(g, e);
				return;
			}

			// ProcessingMove is reset in finally, so it is cleared even if the drop throws.
			this.ProcessingMove = true;

			try
			{
				// Rebuilt from the drop event so location and effects match the drop point rather
				// than the last drag-over.
				this.DragDrop = new DragDropInfo(this, g, e, false);
				this.DropItemToCell();
			}
			finally
			{
				this.ProcessingMove = false;
			}

			// Clears tracking and drag state so the next gesture starts fresh.
			this.TrackingInfo = new MouseTrackingInfo();
			this.DragDrop = new DragDropInfo();
		}

		public override void OnDragOver(Glyph g, System.Windows.Forms.DragEventArgs e)
		{
			if (e == null)
			{
				return;
			}

			if (!this.TrackingInfo.TrackMove || !(g is ListDesigner.ListBodyGlyph) || e.Data == null)
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
				return;
			}

			DragDropInfo dragInfo = new DragDropInfo(this, g, e, false);
			Cell cell = this._viewModel.GetCellFromPoint(dragInfo.Location);
			// With no dragged glyphs (external data), the container itself must accept the drop.
			if (cell == null || (dragInfo.Glyphs == null && !dragInfo.CanContainerAccept(true)))
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
				return;
			}
			var designer = cell.ReportItemDesigner;
			if (dragInfo.Glyphs != null)
			{
				// Only a composite designer may take more than one dragged glyph.
				if (!(designer is IReportItemCompositeDesigner) && dragInfo.Glyphs.Count > 1)
				{
					e.Effect = System.Windows.Forms.DragDropEffects.None;
					return;
				}
			}
			else if (dragInfo.DataObjectNavigator != null && designer != null)
				this._viewModel.Designer.SelectionService.LogicalSelection = designer.Component;

			this.DragDrop = dragInfo;
			e.Effect = this.DragDrop.Effects;
		}

		private void DropItemToCell()
		{
			// Bails out unless a drag with a usable effect and a behavior service is in progress.
			if (!this.DragDrop.Dragging || this.DragDrop.Effects == System.Windows.Forms.DragDropEffects.None || this.DragDrop.BehaviorService == null)
			{
				return;
			}

			// Glyph drops are handled only for exactly one glyph.
			if (this.DragDrop.Glyphs != null && this.DragDrop.Glyphs.Count != 1)
			{
				return;
			}

			Cell cell = this._viewModel.GetCellFromPoint(this.DragDrop.Location);
			if (cell == null)
				return;

			bool isImageData = this.DragDrop.DataObjectNavigator.IsDataSuitableForImage();
			// Image data takes precedence, so isTextData is false whenever isImageData is true.
			bool isTextData = 
				!isImageData &&
				this.DragDrop.DataObjectNavigator != null && 
				this.DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData;

			// Text data dropped on an existing text item binds the data without replacing the
			// item. For a Report or a parameter collection, AdjustDataBinding is tried first, and
			// AssignDataToCell runs only if it returns false.
			if (isTextData && cell.ReportItemDesigner is TextItemDesigner)
			{
				bool wasDataserApplied = false;
				object droppedObject = this.DragDrop.DataObjectNavigator.GetObject();
				if (droppedObject is Report || droppedObject is ReportParameterCollection)
					wasDataserApplied = cell.ReportItemDesigner.AdjustDataBinding(this.DragDrop.DataObjectNavigator);
				if (!wasDataserApplied)
					this._viewModel.AssignDataToCell(this.DragDrop.DataObjectNavigator, cell);

				this._viewModel.Designer.Focus();
				if (this._viewModel.Designer.SelectionService != null)
					this._viewModel.Designer.SelectionService.SetSelectedComponents(new object[] { cell.ReportItem }, SelectionTypes.Replace);

				return;
			}

			// Every other case replaces the cell's content with droppedItem.
			ReportItem droppedItem = null;
			IDesignerHost host = this._viewModel.Designer.Host;
			if (host == null)
			{
				return;
			}

			if (this.DragDrop.Glyphs != null)
			{
				droppedItem = this.DragDrop.Glyphs[0].Component as ReportItem;
			}
			else if (this.DragDrop.DataObjectNavigator != null)
			{
				// A library item is deserialized and renamed recursively against the report and
				// host container. Its dependencies are added, and a remote item's server URI is
				// copied only when the report is not already a server report.
				if (this.DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					using (new ComponentUpdate(this._viewModel.Designer.Component))
					{
						var reportData = (ReportItemEntry)this.DragDrop.DataObjectNavigator.SerializedData;
						SerializedReportItem serializedReportItem = reportData.Data;
						PageReport report = this._viewModel.Designer.ReportItem.GetReportDefinition();

						ReportItem reportItem = serializedReportItem.Deserialize(host, a =>
						{
							GrapeCity.ActiveReports.Design.Win.Internal.ReportItemRenamer.RenameRecursively(a, report, host.Container);
						});

						report.AddDependencies((ReportItemEntry)this.DragDrop.DataObjectNavigator.SerializedData, reportItem);

						this.AssignReportItemToCell(reportItem, cell);
						if (reportData.IsRemote && !report.Report.IsServerReport())
							report.Report.SetReportServerUri(reportData.ServerUri);
					}
					// Runs after the ComponentUpdate scope closes. Returning here skips the
					// move/copy path below.
					this._viewModel.Update(updateSelection: true); // update also selected cells
					return;
				}
				else if (this.DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
				{
					droppedItem = this._viewModel.CreateCellItem(this.DragDrop.DataObjectNavigator.ObjectType, cell);
				}
				else if (isImageData)
				{
					droppedItem = this._viewModel.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.Image), cell);
				}
				else if (isTextData)
				{
					droppedItem = this._viewModel.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.TextBox), cell);
				}
			}

			// Null when the navigator's category matches no branch or the glyph's component is not
			// a ReportItem.
			if (droppedItem == null)
			{
				return;
			}

			IReportItemCompositeDesigner parentDesigner = null;
			Rectangle displayBounds = new Rectangle();
			bool movedItem = false;
			SerializedLocalizationResources slr = null;
			Dictionary<string, ReportItem> llMap = null;

			if (this.DragDrop.MoveOrCopy)
			{
				// Inflated by the selection frame plus 2 pixels, so invalidating the old location
				// also repaints its frame.
				displayBounds = this.DragDrop.Glyphs[0].Bounds;
				displayBounds.Inflate(ControlBodyGlyph.SelectionFrameSize.Width + 2, ControlBodyGlyph.SelectionFrameSize.Height + 2);

				// When an item sits directly on a Page, the Page's parent owns it.
				parentDesigner = host.GetDesigner(droppedItem.Parent is Page ? droppedItem.Parent.Parent : droppedItem.Parent) as IReportItemCompositeDesigner;
				if (parentDesigner == null)
				{
					return;
				}
			}
			else if (this.DragDrop.Glyphs != null && (droppedItem = droppedItem.CopyItemRecursively()) == null)
			{
				return;
			}

			// ComponentUpdate is created only for a sited item. A null resource in using is
			// allowed.
			using (ComponentUpdate move = droppedItem.Site != null ? new ComponentUpdate(droppedItem) : null)
			{
				if (this.DragDrop.MoveOrCopy)
				{
					// Localization resources and their item map are captured before the item
					// leaves its old parent, then reapplied once it lands in the cell.
					slr = droppedItem.GetSerializedLocalizationResources();
					llMap = ReportDesignHelpers.GetItemsMapForLocalizationResources(slr, droppedItem);

					// Container designers drop the item from their Designers list; other parents
					// delete it.
					if (parentDesigner is IReportItemContainerDesigner pd && pd.Designers != null)
						pd.Designers.Remove(droppedItem);
					else
						parentDesigner.Delete(droppedItem);

					movedItem = true;
					this._viewModel.Designer.BehaviorService.Invalidate(displayBounds);
				}

				using (ComponentUpdate layout = new ComponentUpdate(this._viewModel.Designer.Component))
				{
					// Replacing Cell if needed
					if (!this.AssignReportItemToCell(droppedItem, cell))
					{
						// A moved item is already detached from its old parent, so a refused
						// assignment destroys it instead of leaving it orphaned.
						if (movedItem)
						{
							ReportDesignHelpers.DestroyRecursively(host, droppedItem, null, true);
						}

						return;
					}

					if (this.DragDrop.MoveOrCopy)
						ReportDesignHelpers.ApplyLocalizationResources(slr, droppedItem, llMap);

					// Runs inside the layout update so the grid model matches the new cell content
					// before the scope closes.
					this._viewModel.SyncWithGridModel();
				}
			}

			if (isImageData || isTextData)
			{
				// A new Image or TextBox created from data is bound only after it is placed in the
				// cell.
				this._viewModel.AssignDataToCell(this.DragDrop.DataObjectNavigator, cell);
			}

			this._viewModel.Invalidate();
			this._viewModel.FixDesignerBounds();

			this._viewModel.Designer.Focus();
			if (this._viewModel.Designer.SelectionService != null)
				this._viewModel.Designer.SelectionService.SetSelectedComponents(new object[] { droppedItem }, SelectionTypes.Replace);
		}

		public override bool OnMouseDown(Glyph g, System.Windows.Forms.MouseButtons b, Point p)
		{
			// Equality tests mean Ctrl+Shift counts as neither Shift nor Ctrl.
			bool shiftSelection = System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift;
			bool ctrlSelection = System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control;

			Cell clickCell = this._viewModel.GetCellFromPoint(p);

			if (b == System.Windows.Forms.MouseButtons.Left)
			{
				if (!shiftSelection || this._startCell == null)
				{
					this._startCell = clickCell;
				}

				if (shiftSelection)
				{
					// Shift-click replaces the selection with the range from the anchor to the
					// clicked cell, starting from an empty list.
					this._viewModel.Designer.SelectionService.SetSelectedComponents(this.GetIntermediateCells(this._startCell, clickCell, new List<object>()), SelectionTypes.Replace);
				}

				if (!ctrlSelection && !shiftSelection && this._startCell != null)
				{
					// A plain click selects only the anchor cell's item.
					this._viewModel.Designer.SelectionService.SetSelectedComponents(new object[] { this._startCell.ReportItemDesigner.ReportItem });
				}

				// This snapshot lets a later Shift-drag add to it.
				this._prevSelectedCells = this._viewModel.Designer.SelectionService.GetSelectedComponents().Cast<object>().ToList();
			}

			if (clickCell != null)
			{
				var clickedDesigner = clickCell.ReportItemDesigner;
				var designer = clickedDesigner;
				// Forwards the click to the cell item's own behavior, unless that item is itself a
				// grid, tablix or list, which fall through to the base handling.
				if (designer != null && designer.ControlGlyph != null && designer.ControlGlyph.Behavior != null && !(designer.ControlGlyph.ComponentDesigner is IGridDesigner) && !(designer.ControlGlyph.ComponentDesigner is TablixDesigner) && !(designer.ControlGlyph.ComponentDesigner is ListDesigner))
				{
					return designer.ControlGlyph.Behavior.OnMouseDown(designer.ControlGlyph, b, p);
				}
			}

			return base.OnMouseDown(g, b, p);
		}

		public override bool OnMouseMove(Glyph g, System.Windows.Forms.MouseButtons b, Point p)
		{
			ICoreSelectionTrackService selectionService = this._viewModel.Designer.SelectionService;
			Cell overCell = this._viewModel.GetCellFromPoint(p);
			if (overCell != null)
			{
				if (overCell != this._lastCell)
				{
					// A left-drag into a new cell reselects from the anchor. With Shift held and a
					// snapshot present, the range is appended to the snapshot. Returning true
					// skips resizing and base handling.
					if (b == System.Windows.Forms.MouseButtons.Left && this._startCell != null)
					{
						selectionService.SetSelectedComponents(this.GetIntermediateCells(this._startCell, overCell, System.Windows.Forms.Control.ModifierKeys != System.Windows.Forms.Keys.Shift || this._prevSelectedCells == null ? new List<object>() : this._prevSelectedCells), SelectionTypes.Replace);
						this._lastCell = overCell;
						return true;
					}

					// On a hover change, field-selector designers get leave and enter
					// notifications.
					if (this._lastCell != null && this._lastCell.ReportItemDesigner is IFieldSelectorDesigner)
					{
						this._lastCell.ReportItemDesigner.ControlGlyph.Behavior.OnMouseLeave(g);
					}

					if (overCell.ReportItemDesigner is IFieldSelectorDesigner)
					{
						overCell.ReportItemDesigner.ControlGlyph.Behavior.OnMouseEnter(g);
					}

					this._lastCell = overCell;
				}
			}

			// Resizing is tried only after cell tracking, and only while size tracking is active.
			if (this.ResizeColumnRow(g))
			{
				return true;
			}

			return base.OnMouseMove(g, b, p);
		}

		public override bool OnMouseLeave(Glyph g)
		{
			// if last cell is selector, we need to hide fieldselector
			if (this._lastCell != null && this._lastCell.ReportItemDesigner is IFieldSelectorDesigner selectorDesigner)
				selectorDesigner.ShowFieldSelector = false;

			this._lastCell = null;

			// Every cell with a control glyph gets a leave notification, not just the last hovered
			// one.
			foreach (Cell cell in this._viewModel.Cells)
			{
				if (cell == null)
					continue;

				var reportItemDesigner = cell.ReportItemDesigner;
				if (reportItemDesigner == null)
					continue;

				if (reportItemDesigner.ControlGlyph == null)
					continue;

				reportItemDesigner.ControlGlyph.Behavior.OnMouseLeave(g);
			}

			return base.OnMouseLeave(g);
		}

		private bool ResizeColumnRow(Glyph g)
		{
			if (!this.TrackingInfo.TrackSize)
			{
				return false;
			}

			// The header glyph type decides whether rows or columns resize; any other glyph does
			// nothing.
			bool rowGlyph = g is GridHeaderAdorner.GridHeaderRowsGlyph;
			bool colGlyph = g is GridHeaderAdorner.GridHeaderColumnsGlyph;

			if (rowGlyph)
			{
				return this.ResizeRow(g);
			}

			if (colGlyph)
			{
				return this.ResizeColumn(g);
			}

			return false;
		}

		private bool ResizeRow(Glyph g)
		{
			if (!this.TrackingInfo.TrackSize || g == null || this._viewModel.SelectedRows == null || this._viewModel.SelectedRows.Count == 0)
			{
				return false;
			}

			var designer = this._viewModel.Designer;

			ConversionService cs = ReportDesignHelpers.GetService<ConversionService>(g.Component.Site, "Unable to retrieve ConversionService");
			DesignSurfaceConstraintsService sl = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(g.Component.Site, "Unable to retrieve SizeMoveLayer");

			// Inside a parent grid, the baseline is the bounds from the previous move, so each
			// call applies only the change since then. Otherwise the baseline is the glyph's
			// current control bounds.
			Rectangle oldBounds = (designer.IsParentGrid && !this._viewModel.LastResizeBounds.IsEmpty)
				? this._viewModel.LastResizeBounds : this._viewModel.Glyph.ControlBounds;

			Rectangle newBounds = this.TrackingInfo.GetNewBounds(this._viewModel.Glyph, cs.ToDisplaySize(sl.ConstrainedDelta));
			int deltaHeight = newBounds.Height - oldBounds.Height;

			// No change still returns true, so the move counts as handled.
			if (deltaHeight == 0)
			{
				return true;
			}

			Length minIncrement = designer.ReportDesigner.MinimalSizingIncrement;
			// Integer division splits the pixel change evenly and truncates toward zero. For
			// example, +25 px over 2 rows gives 12 px each, and -25 gives -12; the remainder is
			// dropped.
			int incrementInPixels = deltaHeight / this._viewModel.SelectedRows.Count;
			// Converted in the component's original height unit, and ResizeRows is given the
			// designer's minimal sizing increment.
			Length inc = designer.ConversionService.YToDesignLength(incrementInPixels, designer.ComponentHeight.OriginalUnit);
			this._viewModel.ResizeRows(inc, minIncrement);
			if (designer.IsParentGrid)
				this._viewModel.LastResizeBounds = newBounds;
			return true;
		}

		private bool ResizeColumn(Glyph g)
		{
			if (!this.TrackingInfo.TrackSize || g == null || this._viewModel.SelectedColumns == null || this._viewModel.SelectedColumns.Count == 0)
			{
				return false;
			}

			var designer = this._viewModel.Designer;

			ConversionService cs = ReportDesignHelpers.GetService<ConversionService>(g.Component.Site, "Unable to retrieve ConversionService");
			DesignSurfaceConstraintsService sl = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(g.Component.Site, "Unable to retrieve SizeMoveLayer");

			// Same baseline rule as ResizeRow, applied to width.
			Rectangle oldBounds = (designer.IsParentGrid && !this._viewModel.LastResizeBounds.IsEmpty)
								? this._viewModel.LastResizeBounds : this._viewModel.Glyph.ControlBounds;

			Rectangle newBounds = this.TrackingInfo.GetNewBounds(this._viewModel.Glyph, cs.ToDisplaySize(sl.ConstrainedDelta));
			int deltaWidth = newBounds.Width - oldBounds.Width;

			if (deltaWidth == 0)
			{
				return true;
			}

			Length minIncrement = designer.ReportDesigner.MinimalSizingIncrement;
			// Same even split as rows. For example, 10 px over 3 columns gives 3 px each.
			int incrementInPixels = deltaWidth / this._viewModel.SelectedColumns.Count;
			Length inc = designer.ConversionService.XToDesignLength(incrementInPixels, designer.ComponentWidth.OriginalUnit);
			this._viewModel.ResizeColumns(inc, minIncrement);
			if (designer.IsParentGrid)
				this._viewModel.LastResizeBounds = newBounds;
			return true;
		}

		/// <summary>
		/// Grows a rectangle from the bounding range of first and second. Each cell that
		/// cr.IsInRange accepts and that is not yet listed is added. A cell reaching past the range
		/// joins the bounding set, and the loop repeats until no cell enlarges it. Cells already in
		/// selectedCells are skipped, so they never widen the range. The passed list is returned
		/// after being modified, and is unchanged if either cell is null.
		/// </summary>
		private List<object> GetIntermediateCells(Cell first, Cell second, List<object> selectedCells)
		{
			if (first == null || second == null)
			{
				return selectedCells;
			}

			List<Cell> cells = new List<Cell>
			{
				first,
				second,
			};

			bool changed = true;

			while (changed)
			{
				// For example, first at row 0 col 0 and second at row 1 col 1 give rows 0-1, cols
				// 0-1. A merged cell ending at row 2 pushes the next pass to rows 0-2.
				CellRange cr = new CellRange(cells.Min(a => a.StartColumnIndex), cells.Max(a => a.EndColumnIndex), cells.Min(a => a.StartRowIndex), cells.Max(a => a.EndRowIndex));

				changed = false;

				foreach (Cell cell in this._viewModel.Cells.Where(a => !selectedCells.Contains(a.ReportItem)).Where(cr.IsInRange))
				{
					selectedCells.Add(cell.ReportItem);
					if (cell.EndRowIndex > cr.EndRow || cell.EndColumnIndex > cr.EndColumn || cell.StartColumnIndex < cr.StartColumn || cell.StartRowIndex < cr.StartRow)
					{
						cells.Add(cell);
						changed = true;
					}
				}
			}

			return selectedCells;
		}

		/// <summary>
		/// Refuses a null cell, a cell without a designer, and Line items. Either layout-changing
		/// veto (adding the new item, deleting the current one) aborts before anything changes.
		/// After the view model swaps the item, the cell's new designer is wired to the adorner,
		/// its bounds fixed and its glyph reordered against the grid glyph. Changed events then
		/// fire, and the new item is selected.
		/// </summary>
		public bool AssignReportItemToCell(ReportItem item, Cell cell)
		{
			if (cell == null)
			{
				return false;
			}

			ReportItemDesigner va = cell.ReportItemDesigner;
			if (va == null)
			{
				return false;
			}

			if (item is Line)
			{
				// line is not supported in the grid
				return false;
			}

			var designer = this._viewModel.Designer;

			// Raise Layout Change Event.
			if (!designer.
				RaiseLayoutChanging(LayoutChangeType.ControlAdd, item.Name, item, null))
			{
				return false;
			}

			if (!designer.
				RaiseLayoutChanging(LayoutChangeType.ControlDelete, va.ReportItem.Name, null, null))
			{
				return false;
			}

			// The outgoing item is deselected so the selection does not point at a replaced
			// component.
			if (designer.SelectionService.GetComponentSelected(va.ReportItem))
			{
				designer.SelectionService.SetSelectedComponents(null);
			}

			if (!this._viewModel.AssignReportItemToCell(item, cell))
			{
				return false;
			}

			// Re-read because the assignment gives the cell a new designer for the new item.
			va = cell.ReportItemDesigner;
			designer.BehaviorService.AddToDefaultAdorner(va);
			this._viewModel.FixCellDesignerBounds(cell);
			va.UpdateGrid();
			designer.BehaviorService.SendGlyphToBack(va.ControlGlyph, this._viewModel.Glyph);

			// Raise Layout changed event.
			designer.RaiseLayoutChanged(LayoutChangeType.ControlDelete);
			// Changed events fire in reverse order of the changing events: delete, then add.
			designer.RaiseLayoutChanged(LayoutChangeType.ControlAdd);

			designer.BehaviorService.Invalidate(this._viewModel.GetCellBounds(cell));
			designer.SelectionService.SetSelectedComponents(
				new System.ComponentModel.IComponent[] { item },
				SelectionTypes.Replace);

			return true;
		}

		/// <summary>
		/// Applies a finished resize to the component inside a ComponentUpdate. It stops if the
		/// glyph cannot move or its designer is not a ReportComponentDesigner. A fixed-size glyph
		/// is updated twice: before sync with the offset of CurrentLocation from the old left/top,
		/// and after sync with the component's actual position change.
		/// </summary>
		protected override void ResizeComponent(Glyph g)
		{
			if (g?.Component?.Site == null)
			{
				return;
			}

			using (new ComponentUpdate(g.Component))
			{
				if (g?.Behavior != null && !g.Behavior.CanMoveGlyph(g))
				{
					return;
				}

				if (!(g?.ComponentDesigner is ReportComponentDesigner componentDesigner))
				{
					return;
				}

				if (g.Component?.Site == null)
				{
					return;
				}

				Length oldLeft = componentDesigner.ComponentLeft;
				Length oldTop = componentDesigner.ComponentTop;

				var fixedSizeDesigner = componentDesigner as IFixedSizeDesigner;
				FixedSizeGlyph fixedGlyph = fixedSizeDesigner?.FixedSizeGlyph;

				// update glyph bounds before resizing a component
				if (fixedGlyph != null)
				{
					var location = fixedSizeDesigner.CurrentLocation;
					fixedGlyph.MainGlyphUpdateBeforeResize(location.Left - oldLeft, location.Top - oldTop);
				}

				// Parent designers are updated before this component syncs with its designer.
				this.UpdateParentDesigners();

				// use synchroniztion that won't change size and locatin of the item in designer
				if (g is ListDesigner.ListBodyGlyph)
				{
					((ReportItemDesigner)componentDesigner).SynchronizeWithDesigner(false);
				}
				else
				{
					componentDesigner.SynchronizeWithDesigner();
				}

				// after resizing, check if bounds have changed and then update 
				if (fixedGlyph == null)
				{
					return;
				}

				fixedGlyph.MainGlyphUpdate(componentDesigner.ComponentLeft - oldLeft, componentDesigner.ComponentTop - oldTop);
			}
		}

		/// <summary>
		/// Returns the control glyph of the item in the cell under p, or null when there is no cell
		/// or designer.
		/// </summary>
		internal Glyph GetControlGlyphFromPoint(Point p)
		{
			Cell clickedCell = this._viewModel.GetCellFromPoint(p);
			if (clickedCell == null)
			{
				return null;
			}

			ReportItemDesigner reportItemDesigner = clickedCell.ReportItemDesigner;
			if (reportItemDesigner == null)
			{
				return null;
			}

			return reportItemDesigner.ControlGlyph;
		}
	}
}
