/*
 * Handles mouse, drag-and-drop and resize input for the inner tablix grid of the report designer.
 * A left press records anchors (start cell, header column or row) and a size snapshot. Later moves
 * stretch the selection from those anchors to the cell or header under the pointer, or resize the
 * selected rows or columns while size tracking is on. Release either commits the resize or
 * restores the snapshot. Drag-over checks whether the cell under the pointer can take the dragged
 * items, and drop moves, copies, creates or data-binds the item in that cell. The anchor and
 * last-seen fields are shared state, so OnMouseDown must seed them before OnMouseMove can extend a
 * selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Adorners;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.Updates;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	// Behavior for internal tablix
	// Table headers, columns and cells selection is processed in this behavior
	internal class TxBehavior : DefaultControlBehavior
	{
		/// <summary>
		/// Row and column sizes captured on each left press and, if still null, when a header
		/// resize starts; a release with any button but left restores them.
		/// </summary>
		private TxSizesSnapshot _sizesSnapshot;
		/// <summary>
		/// Anchor cell for range selection; a shift-click keeps it, a plain click replaces it, and
		/// designer Leave and ResetSelectionInfo clear it.
		/// </summary>
		private TxCell _startCell;
		/// <summary>
		/// Cell last seen under the pointer. OnMouseMove uses it to skip work while the pointer
		/// stays in one cell and to send enter and leave to field selector designers.
		/// OnFieldSelected uses it as the binding target.
		/// </summary>
		private TxCell _lastCell;
		/// <summary>
		/// Header column where a column drag started; _lastColumn stops the selection from being
		/// rebuilt while the pointer stays on one column.
		/// </summary>
		private TxColumn _startColumn;
		private TxColumn _lastColumn;
		/// <summary>
		/// Header row where a row drag started; _lastRow plays the same role for rows as
		/// _lastColumn does for columns.
		/// </summary>
		private TxRow _startRow;
		private TxRow _lastRow;
		/// <summary>
		/// Selection taken at the end of a left press; a shift-drag adds its range to this list in
		/// place, and OnMouseUp sets it to null.
		/// </summary>
		private List<object> _prevSelectedCells;

		public TxBehavior(TxViewModel viewModel)
		{
			ViewModel = viewModel;
			// Anchors are dropped when the designer loses focus, so a later shift-click starts a
			// new range instead of extending a stale one.
			viewModel.Designer.Leave += DesignerOnLeave;
		}

		private void DesignerOnLeave(object sender, EventArgs e)
		{
			_startCell = null;
			// The view model's first selected cell is kept equal to the anchor, so it is cleared
			// here too.
			ViewModel.FirstSelectedCell = _startCell;
			_startColumn = null;
			_startRow = null;
		}

		private TxViewModel ViewModel { get; set; }

		private static bool IsHeaderGlyph(Glyph glyph)
		{
			return glyph is TxHeaderAdorner.TxHeaderGlyph;
		}

		// Get all cell (report items) that intersect cell range
		private List<object> GetIntermediateCells(TxCell startCell, TxCell lastCell, List<object> selectedCells)
		{
			// The caller's list is extended in place and returned, not copied, so passing
			// _prevSelectedCells grows that field itself.
			var allSelectedCells = selectedCells;
			if (startCell == null || lastCell == null)
			{
				return allSelectedCells;
			}

			// The range starts as the bounding box of the two cells and grows whenever a merged
			// cell sticks out of it.
			var cellList = new List<TxCell> { startCell, lastCell };
			var rescan = true;
			// Example: anchors at column 0, row 0 and column 1, row 1, with a merged cell spanning
			// columns 1–2 in row 1. That cell is in range but ends at column 2, so it joins
			// cellList. The next pass covers columns 0–2 and picks up the other cells of column 2.
			// The loop stops on a pass that adds nothing outside the range.
			while (rescan)
			{
				var range = new CellRange(
					cellList.Min(i => i.StartColumnIndex),
					cellList.Max(i => i.EndColumnIndex),
					cellList.Min(i => i.StartRowIndex),
					cellList.Max(i => i.EndRowIndex));

				rescan = false;
				// Items already in the list, including those added in earlier passes, are skipped.
				foreach (var cell in from cell in ViewModel.Cells where !selectedCells.Contains(cell.ReportItem) where range.IsInRange(cell) select cell)
				{
					allSelectedCells.Add(cell.ReportItem);

					// A cell lying fully inside the current range cannot widen it, so it needs no
					// rescan.
					if (cell.EndRowIndex <= range.EndRow && cell.EndColumnIndex <= range.EndColumn &&
						cell.StartColumnIndex >= range.StartColumn && cell.StartRowIndex >= range.StartRow)
					{
						continue;
					}

					cellList.Add(cell);
					rescan = true;
				}
			}

			return allSelectedCells;
		}

		/// <summary>
		/// Returns the column or row descriptors over the inclusive index interval, in either
		/// order; start 4 and last 2 give descriptors 2, 3 and 4.
		/// </summary>
		private List<object> GetGridRowColumnsFromInterval(int startColIndex, int lastColIndex, bool isColumn)
		{
			var list = new List<object>();
			var min = Math.Min(startColIndex, lastColIndex);
			var max = Math.Max(startColIndex, lastColIndex);
			for (var i = min; i <= max; i++)
			{
				list.Add(isColumn ? (object)ViewModel.ColumnDescriptors[i] : ViewModel.RowDescriptors[i]);
			}

			return list;
		}

		internal void ResetSelectionInfo()
		{
			_startCell = _lastCell = null;
			_startColumn = _lastColumn = null;
			_startRow = _lastRow = null;
			// An empty list rather than null lets a following shift-drag extend an empty base
			// selection.
			_prevSelectedCells = new List<object>();
		}

		public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point point)
		{
			// The modifier test is exact, so Shift and Ctrl held together count as neither.
			var shiftClicked = Control.ModifierKeys == Keys.Shift;
			var ctrlClicked = Control.ModifierKeys == Keys.Control;

			var clickedCell = ViewModel.GetCellFromPoint(point);
			if (button == MouseButtons.Left)
			{
				var clickedHeaderColumn = GetColumnFromHeaderGlyph(glyph, point);
				var clickedHeaderRow = GetRowFromHeaderGlyph(glyph, point);

				// Taken on every left press so a non-left release after a resize can roll back to
				// these sizes.
				_sizesSnapshot = ViewModel.GetSizesSnapshot();

				// A shift-click keeps an existing anchor; otherwise the clicked cell becomes the
				// anchor, which is null when the click misses every cell.
				if (!shiftClicked || _startCell == null)
				{
					_startCell = clickedCell;
					ViewModel.FirstSelectedCell = _startCell;
				}

				if (shiftClicked)
				{
					ViewModel.FirstSelectedCell = _startCell;
					// Shift-click replaces the selection with the range from the anchor to the
					// clicked cell. If the clicked cell is null, the empty list comes back and the
					// selection is cleared.
					ViewModel.Designer.SelectionService.SetSelectedComponents(GetIntermediateCells(_startCell, clickedCell, new List<object>()), SelectionTypes.Replace);
				}

				// A plain click selects only the anchor's report item; a ctrl-click leaves
				// selection to the forwarded cell behavior or the base behavior.
				if (!ctrlClicked && !shiftClicked && _startCell != null)
				{
					ViewModel.FirstSelectedCell = _startCell;
					ViewModel.Designer.SelectionService.SetSelectedComponents(new []{_startCell.ReportItemDesigner.ReportItem});
				}

				// The header anchor is re-seeded from the click when no modifier is held, or when
				// no anchor exists and at most one item is selected; any other shift/ctrl click
				// clears it.
				_startColumn = CanChangeStartColumnRow(_startColumn == null) ? clickedHeaderColumn : null;
				_startRow = CanChangeStartColumnRow(_startRow == null) ? clickedHeaderRow : null;

				// The selection after this press becomes the base that a later shift-drag in
				// OnMouseMove adds to.
				_prevSelectedCells = ViewModel.Designer.SelectionService.GetSelectedComponents().Cast<object>().ToList();
			}

			// Presses on an ordinary item in a cell go to that item's own glyph behavior. Nested
			// grids, tablixes and lists fall through to the base behavior instead.
			if (clickedCell != null)
			{
				var regDesigner = clickedCell.ReportItemDesigner;
				if (regDesigner != null &&
					regDesigner.ControlGlyph != null &&
					regDesigner.ControlGlyph.Behavior != null &&
					!(regDesigner.ControlGlyph.ComponentDesigner is IGridDesigner) &&
					!(regDesigner.ControlGlyph.ComponentDesigner is TablixDesigner) &&
					!(regDesigner.ControlGlyph.ComponentDesigner is ListDesigner)
					)
				{
					return regDesigner.ControlGlyph.Behavior.OnMouseDown(regDesigner.ControlGlyph, button, point);
				}
			}

			return base.OnMouseDown(glyph, button, point);
		}

		private bool CanChangeStartColumnRow(bool isStartNull)
		{
			return Control.ModifierKeys != Keys.Shift && Control.ModifierKeys != Keys.Control || (isStartNull && ViewModel.Designer.SelectionService.SelectionCount <= 1);
		}

		public override bool OnMouseUp(Glyph glyph, MouseButtons button)
		{
			// The shift-drag base selection lasts only for one press.
			_prevSelectedCells = null;
			// Left release commits the tracked resize to the whole tablix. Any other button
			// restores the sizes captured at press.
			if (TrackingInfo.TrackSize)
			{
				ClearDraggedGlyphs(glyph);
				if (button == MouseButtons.Left)
				{
					ResizeComponent(ViewModel.Glyph);
				}
				else
				{
					ViewModel.RestoreSizes(_sizesSnapshot);
				}
			}
			else
			{
				return base.OnMouseUp(glyph, button);
			}

			// Tracking is reset and LastResizeBounds emptied so the next resize measures from the
			// control bounds again.
			TrackingInfo = new MouseTrackingInfo();
			ViewModel.LastResizeBounds = Rectangle.Empty;
			return true;
		}

		public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point point)
		{
			var selectionService = ViewModel.Designer.SelectionService;

			var currItem = ViewModel.GetCellFromPoint(point);
			if (currItem != null)
			{
				if (currItem != _lastCell)
				{
					// Left drag from an anchor rebuilds the selection up to the current cell. With
					// Shift held and a base selection from the press, the range is added to that
					// base; otherwise it starts from an empty list.
					if ((MouseButtons.Left == button) && (_startCell != null))
					{
						ViewModel.FirstSelectedCell = _startCell;
						selectionService.SetSelectedComponents(
							GetIntermediateCells(_startCell, currItem,
								Control.ModifierKeys != Keys.Shift || _prevSelectedCells == null
									? new List<object>()
									: _prevSelectedCells),
							SelectionTypes.Replace);
						_lastCell = currItem;
						return true;
					}
					else
					{
						// Hovering without a drag only moves field selector visibility: leave goes
						// to the old cell, enter to the new one.
						if (_lastCell != null)
						{
							var regDesigner = _lastCell.ReportItemDesigner;
							if (regDesigner is IFieldSelectorDesigner)
							{
								regDesigner.ControlGlyph.Behavior.OnMouseLeave(glyph);
							}
						}

						var reportDesigner = currItem.ReportItemDesigner;
						if (reportDesigner is IFieldSelectorDesigner)
						{
							reportDesigner.ControlGlyph.Behavior.OnMouseEnter(glyph);
						}

						_lastCell = currItem;
					}
				}
			}

			if (MouseButtons.Left == button)
			{
				// The index check ignores an anchor column that no longer exists. The current
				// column comes from the cell under the pointer, or else from a header hit test.
				if ((_startColumn != null) && (_startColumn.Index < ViewModel.Columns.Count))
				{
					var currColumn = currItem != null ? currItem.Column : GetColumnFromHeaderGlyph(glyph, point);
					if (currColumn != null && currColumn != _lastColumn)
					{
						selectionService.SetSelectedComponents(GetGridRowColumnsFromInterval(_startColumn.Index, currColumn.Index, true), SelectionTypes.Replace);
						_lastColumn = currColumn;
						return true;
					}
				}
				// The row drag is reached only when the column branch did not already handle this
				// move.
				if ((_startRow != null) && (_startRow.Index < ViewModel.Rows.Count))
				{
					var currRow = currItem != null ? currItem.Row : GetRowFromHeaderGlyph(glyph, point);
					if (currRow != null && currRow != _lastRow)
					{
						selectionService.SetSelectedComponents(GetGridRowColumnsFromInterval(_startRow.Index, currRow.Index, false), SelectionTypes.Replace);
						_lastRow = currRow;
						return true;
					}
				}
			}

			// Resizing runs only when no selection branch above returned, and only while size
			// tracking is on.
			if (ResizeColumnRow(glyph))
				return true;

			return base.OnMouseMove(glyph, button, point);
		}

		public override bool OnMouseLeave(Glyph glyph)
		{
			// Insert adorners are hidden on leaving a header, unless an insert adorner is in use.
			if (IsHeaderGlyph(glyph) && !ViewModel.IsInsertAdornerActive)
			{
				ViewModel.HideInsertAdorners();
			}

			if (_lastCell != null)
			{
				var fieldSelectorDesigner = _lastCell.ReportItemDesigner as IFieldSelectorDesigner;
				if (fieldSelectorDesigner != null)
				{
					fieldSelectorDesigner.ShowFieldSelector = false;
				}
			}

			// Clearing the last-seen cell, column and row makes the next move treat every position
			// as new.
			_lastCell = null;
			_lastColumn = null;
			_lastRow = null;

			// Each cell's own glyph behavior also gets the leave, so hover state inside child
			// items is reset.
			foreach (var item in ViewModel.Cells)
			{
				var regDesigner = item?.ReportItemDesigner;
				regDesigner?.ControlGlyph?.Behavior.OnMouseLeave(glyph);
			}

			return base.OnMouseLeave(glyph);
		}

		/// <summary>
		/// The drop effect is None unless a move is being tracked, the target is the tablix glyph
		/// and drag data exists.
		/// </summary>
		public override void OnDragOver(Glyph glyph, DragEventArgs ea)
		{
			if (ea == null) return;

			if (!TrackingInfo.TrackMove || !(glyph is TxGlyph) || (ea.Data == null))
			{
				ea.Effect = DragDropEffects.None;
				return;
			}

			var ddInfo = new DragDropInfo(this, glyph, ea, true);
			var cell = ViewModel.GetCellFromPoint(ddInfo.Location);
			// The cell under the pointer must exist. When no designer glyphs are dragged, the
			// container must also accept the data.
			if (cell == null || (ddInfo.Glyphs == null && !ddInfo.CanContainerAccept(true)))
			{
				ea.Effect = DragDropEffects.None;
				return;
			}

			var reportDesigner = cell.ReportItemDesigner;
			if (ddInfo.Glyphs != null)
			{
				// More than one dragged item can target a cell only if its designer is composite.
				if (!(reportDesigner is IReportItemCompositeDesigner) && ddInfo.Glyphs.Count > 1)
				{
					ea.Effect = DragDropEffects.None;
					return;
				}
			}
			else if (ddInfo.DataObjectNavigator != null)
			{
				if (reportDesigner != null)
				{
					// Dragging data from the navigator over a cell makes that cell's component the
					// logical selection.
					ViewModel.Designer.SelectionService.LogicalSelection = reportDesigner.Component;
				}
			}

			// Stored so OnDragDrop can check that a drag was accepted here.
			DragDrop = ddInfo;
			ea.Effect = DragDrop.Effects;
		}

		public override void OnDragLeave(Glyph glyph, EventArgs e)
		{
			base.OnDragLeave(glyph, e);
		}

		public override void OnDragDrop(Glyph glyph, DragEventArgs ea)
		{
			var prevDragInfo = DragDrop;
			// Without an accepted drag that allows copy or move, the drop is left to the base
			// behavior.
			if (!prevDragInfo.Dragging || !TrackingInfo.TrackMove || (ea == null) || ea.Data == null ||
				((ea.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0))
			{
				base.OnDragDrop(glyph, ea);
				return;
			}

			if (!(glyph is TxGlyph))
			{
				base.OnDragDrop(glyph, ea);
				return;
			}

			try
			{
				// ProcessingMove is set for the whole drop and cleared in finally, even if
				// DropItemToCell throws.
				ProcessingMove = true;
				DragDrop = new DragDropInfo(this, glyph, ea, true);
				DropItemToCell();
			}
			finally
			{
				ProcessingMove = false;
			}

			// Tracking and drag info are reset so later input is not taken as part of this drop.
			TrackingInfo = new MouseTrackingInfo();
			DragDrop = new DragDropInfo();
		}

		private TxColumn GetColumnFromHeaderGlyph(Glyph glyph, Point point)
		{
			var headerColumns = glyph as TxHeaderAdorner.TxHeaderColumnsGlyph;
			var ht = headerColumns?.GetHitTestResult(point);
			// A hit on a resize handle or a negative index selects no column.
			if (ht != null && ht.HitState != HeaderHitStates.Resize && ht.Index >= 0)
			{
				return ViewModel.Columns[ht.Index];
			}

			return null;
		}

		private TxRow GetRowFromHeaderGlyph(Glyph glyph, Point point)
		{
			var headerRows = glyph as TxHeaderAdorner.TxHeaderRowsGlyph;
			var ht = headerRows?.GetHitTestResult(point);
			// As with columns, resize-handle hits and negative indexes give no row.
			if (ht != null && ht.HitState != HeaderHitStates.Resize && ht.Index >= 0)
			{
				return ViewModel.Rows[ht.Index];
			}

			return null;
		}

		/// <summary>
		/// Text data dropped on a text cell only rebinds it. A library item is deserialized into
		/// the cell. Anything else is moved, copied or created, then assigned to the cell and
		/// selected.
		/// </summary>
		private void DropItemToCell()
		{
			if (!DragDrop.Dragging || DragDrop.Effects == DragDropEffects.None || DragDrop.BehaviorService == null) return;
			if (DragDrop.Glyphs != null && DragDrop.Glyphs.Count != 1) return; //do nothing if there are many items selected
			var hostObj = ViewModel.Designer;
			var cell = ViewModel.GetCellFromPoint(DragDrop.Location);
			if (cell == null)
			{
				return;
			}

			// Image data is checked first. Text data is any report data that is not image data and
			// not a single embedded image node.
			var isImageData = ReportDesignHelpers.IsDataSuitableForImage(DragDrop.DataObjectNavigator);

			var isTextData = isImageData == false && DragDrop.DataObjectNavigator != null &&
							 DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData &&
							 (DragDrop.DataObjectNavigator.Nodes.Count != 1 ||
							  DragDrop.DataObjectNavigator.Nodes[0].ObjectType != typeof(ActiveReports.PageReportModel.EmbeddedImage));
			// Dropping text onto an existing text item creates no new item; a report or parameter
			// source is first tried through AdjustDataBinding, and AssignDataToCell is the
			// fallback.
			if (isTextData && cell.ReportItemDesigner is TextItemDesigner)
			{
				var dataHandled = false;
				var dataSet = DragDrop.DataObjectNavigator.GetObject();
				if (dataSet is Report || dataSet is ReportParameterCollection)
				{
					dataHandled = ReportDesignHelpers.AdjustDataBinding(cell.ReportItemDesigner, DragDrop.DataObjectNavigator);
				}
				if (!dataHandled)
				{
					ViewModel.Designer.AssignDataToCell(DragDrop.DataObjectNavigator, cell);
				}
				ViewModel.Designer.Focus();
				if (ViewModel.Designer.SelectionService != null)
				{
					ViewModel.Designer.SelectionService.SetSelectedComponents(new object[] { cell.ReportItem },
						SelectionTypes.Replace);
				}

				return;
			}


			var reportItem = (ReportItem)null;
			var host = ViewModel.Designer.Host;
			if (host == null) return;

			// The item comes from the single dragged glyph, or is created from the navigator's
			// category: report item type, image or text box.
			if (DragDrop.Glyphs != null)
			{
				reportItem = DragDrop.Glyphs[0].Component as ReportItem;
			}
			else
			{
				// The library item is deserialized with names made unique in this report, and its
				// dependencies are added. A remote entry copies its server address unless the
				// report is already a server report. The view is refreshed and the method returns
				// without changing the selection.
				if (DragDrop.DataObjectNavigator != null && DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					using (var cd = new ComponentUpdate(ViewModel.Designer.Component))
					{
						var serializedData = (ReportItemEntry)DragDrop.DataObjectNavigator.SerializedData;
						var item = serializedData.Data;

						var pageReport = ReportDesignHelpers.GetReportDefinition(ViewModel.Designer.ReportItem);
						var newItem = item.Deserialize(host, deserialized => ReportItemRenamer.RenameRecursively(deserialized, pageReport, host.Container));
						DependencyRenamingExtensions.AddDependencies(pageReport, (ReportItemEntry)DragDrop.DataObjectNavigator.SerializedData, newItem);
						ViewModel.AssignReportItemToCell(newItem, cell);
						if (serializedData.IsRemote && !ReportServerHelper.IsServerReport(pageReport.Report))
						{
							ReportServerHelper.SetReportServerUri(pageReport.Report, serializedData.ServerUri);
						}
					}

					ViewModel.Update(false, false);
					return;
				}
				if (DragDrop.DataObjectNavigator != null && DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
				{
					reportItem = ViewModel.CreateCellItem(DragDrop.DataObjectNavigator.ObjectType, cell);
				}
				else if (isImageData)
				{
					reportItem = ViewModel.CreateCellItem(typeof(ActiveReports.PageReportModel.Image), cell);
				}
				else if (isTextData)
				{
					reportItem = ViewModel.CreateCellItem(typeof(ActiveReports.PageReportModel.TextBox), cell);
				}
			}

			if (reportItem == null) return;

			IReportItemCompositeDesigner dest = null;
			var moveRect = Rectangle.Empty;
			var isSourceModified = false;
			var srcLocalization = (SerializedLocalizationResources)null;
			var map = (Dictionary<string, ReportItem>)null;

			// For a move, the old bounds plus the selection frame and 2 extra pixels are
			// repainted. The item is removed through its parent's designer, skipping a Page
			// parent.
			if (DragDrop.MoveOrCopy)
			{
				moveRect = DragDrop.Glyphs[0].Bounds;
				moveRect.Inflate(ControlBodyGlyph.SelectionFrameSize.Width + 2, ControlBodyGlyph.SelectionFrameSize.Height + 2);
				var parentComponent = reportItem.Parent is Page
					? reportItem.Parent.Parent
					: reportItem.Parent;
				dest = host.GetDesigner(parentComponent) as IReportItemCompositeDesigner;
				if (dest == null) return;
			}
			else if (DragDrop.Glyphs != null)
			{
				// A dragged glyph that is not being moved is deep-copied, and the copy is placed
				// in the cell.
				var clone = ReportDesignHelpers.CopyItemRecursively(reportItem);
				if (clone == null)
				{
					return;
				}

				reportItem = clone;
			}

			// A ComponentUpdate is opened only for a sited item; newly created items may have no
			// site.
			using (var cd = reportItem.Site != null ? new ComponentUpdate(reportItem) : null)
			{
				if (DragDrop.MoveOrCopy)
				{
					// Localization resources are read before the item leaves its parent, then
					// reapplied with the item map after it lands in the cell.
					srcLocalization = ReportDesignHelpers.GetSerializedLocalizationResources(reportItem);
					map = ReportDesignHelpers.GetItemsMapForLocalizationResources(srcLocalization, reportItem);
					var designers = dest as IReportItemContainerDesigner;
					if (designers?.Designers != null)
					{
						designers.Designers.Remove(reportItem);
					}
					else
					{
						dest.Delete(reportItem);
					}

					isSourceModified = true;
					ViewModel.Designer.BehaviorService.Invalidate(moveRect);
				}

				using (new ComponentUpdate(ViewModel.Designer.Component))
				{
					if (!ViewModel.AssignReportItemToCell(reportItem, cell))
					{
						// The moved item is already detached from its source, so a failed
						// assignment destroys it.
						if (isSourceModified)
						{
							ReportDesignHelpers.DestroyRecursively(host, reportItem, null, true);
						}

						return;
					}

					if (DragDrop.MoveOrCopy)
					{
						ReportDesignHelpers.ApplyLocalizationResources(srcLocalization, reportItem, map);
					}
				}
			}

			// A new image or text box is then bound to the dropped data.
			if (isImageData || isTextData)
			{
				hostObj.AssignDataToCell(DragDrop.DataObjectNavigator, cell);
			}

			ViewModel.Designer.Focus();

			if (ViewModel.Designer.SelectionService != null)
			{
				ViewModel.Designer.SelectionService.SetSelectedComponents(new object[] { reportItem },
					SelectionTypes.Replace);
			}
		}

		public override bool OnFieldSelected(Glyph glyph, IDataObject dataObject)
		{
			if (glyph.Component == null || glyph.Component.Site == null)
			{
				return base.OnFieldSelected(glyph, dataObject);
			}

			DataObjectNavigatorService2 selectionService = glyph.Component.Site.GetService(typeof(DataObjectNavigatorService2)) as DataObjectNavigatorService2;
			if (selectionService == null)
			{
				return base.OnFieldSelected(glyph, dataObject);
			}

			var dataObjectNav = selectionService.GetDataObjectNavigator(dataObject);
			// The field is bound to the last hovered cell; if that fails, the base behavior
			// handles it.
			return ViewModel.Designer.AssignDataToCell(dataObjectNav, _lastCell) || base.OnFieldSelected(glyph, dataObject);
		}

		public void UpdateParentDesigners()
		{
			// Makes the base parent-designer update public for callers holding this behavior.
			base.UpdateParentDesigners();
		}

		private bool ResizeColumnRow(Glyph glyph)
		{
			if (!TrackingInfo.TrackSize)
			{
				return false;
			}

			// Only a header glyph drives row or column resizing; other glyphs return false so the
			// base behavior handles the move.
			var restorer = glyph is TxHeaderAdorner.TxHeaderRowsGlyph;
			var restoreColumns = glyph is TxHeaderAdorner.TxHeaderColumnsGlyph;
			if ((restoreColumns || restorer) && _sizesSnapshot == null)
			{
				_sizesSnapshot = ViewModel.GetSizesSnapshot();
			}

			if (restorer)
			{
				return ResizeRow(glyph);
			}
			else if (restoreColumns)
			{
				return ResizeColumn(glyph);
			}

			return false;
		}

		private bool ResizeRow(Glyph glyph)
		{
			if (!TrackingInfo.TrackSize || glyph == null || ViewModel.SelectedRows == null || ViewModel.SelectedRows.Count == 0) return false;

			var cs = ReportDesignHelpers.GetService<ConversionService>(glyph.Component.Site, "Unable to retrieve ConversionService");
			var sizeMoveLayer = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(glyph.Component.Site, "Unable to retrieve SizeMoveLayer");

			// Inside a parent grid the delta is measured from the previous move's bounds, so each
			// move applies only its increment; otherwise it is measured from the control bounds.
			var rect = (ViewModel.IsParentGrid && (!ViewModel.LastResizeBounds.IsEmpty))
				? ViewModel.LastResizeBounds
				: ViewModel.Glyph.ControlBounds;

			var newBounds = TrackingInfo.GetNewBounds(ViewModel.Glyph, cs.ToDisplaySize(sizeMoveLayer.ConstrainedDelta));
			var deltaHeight = newBounds.Height - rect.Height;
			if (deltaHeight == 0)
			{
				return true;
			}

			var designer = ViewModel.Designer;
			var minRowHeight = designer.ReportDesigner.MinimalSizingIncrement;

			// The display delta is split evenly across the selected rows; a 12 px growth over 3
			// rows gives 4 px each, converted to the component height's unit.
			var deltaRHeight = deltaHeight / ViewModel.SelectedRows.Count;
			var rHeight = ViewModel.ConversionService.YToDesignLength(deltaRHeight, designer.ComponentHeight.OriginalUnit);

			// The sizing increment from the report designer is passed as the smallest allowed row
			// height.
			ViewModel.ResizeRows(rHeight, minRowHeight);
			if (ViewModel.IsParentGrid)
			{
				ViewModel.LastResizeBounds = newBounds;
			}

			return true;
		}

		private bool ResizeColumn(Glyph glyph)
		{
			if (!TrackingInfo.TrackSize || glyph == null || ViewModel.SelectedColumns == null || ViewModel.SelectedColumns.Count == 0) return false;

			var cs = ReportDesignHelpers.GetService<ConversionService>(glyph.Component.Site, "Unable to retrieve ConversionService");
			var sizeMoveLayer = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(glyph.Component.Site, "Unable to retrieve SizeMoveLayer");

			// Same baseline rule as for rows: the last bounds in a parent grid, otherwise the
			// control bounds.
			var rect = (ViewModel.IsParentGrid && (!ViewModel.LastResizeBounds.IsEmpty))
				? ViewModel.LastResizeBounds
				: ViewModel.Glyph.ControlBounds;

			var newBounds = TrackingInfo.GetNewBounds(ViewModel.Glyph, cs.ToDisplaySize(sizeMoveLayer.ConstrainedDelta));
			var deltaWidth = newBounds.Width - rect.Width;

			if (deltaWidth == 0)
			{
				return true;
			}

			var designer = ViewModel.Designer;
			var minColumnWidth = designer.ReportDesigner.MinimalSizingIncrement;

			// The width delta is split evenly across the selected columns, then converted to the
			// component width's unit.
			var deltaColWidth = deltaWidth / ViewModel.SelectedColumns.Count;
			var colWidth = ViewModel.ConversionService.XToDesignLength(deltaColWidth, designer.ComponentWidth.OriginalUnit);

			ViewModel.ResizeColumns(colWidth, minColumnWidth);
			if (ViewModel.IsParentGrid)
			{
				ViewModel.LastResizeBounds = newBounds;
			}

			return true;
		}

		// Apply changes to the designer
		protected override void ResizeComponent(Glyph glyph)
		{
			// An unsited glyph has nothing to commit to.
			if (glyph == null || glyph.Component == null || glyph.Component.Site == null)
			{
				return;
			}

			// The base resize, the final view model sizes, the designer sync and the refresh are
			// grouped in one component update.
			using (new ComponentUpdate(glyph.Component))
			{
				var designer = ViewModel.Designer;

				base.ResizeComponent(glyph);
				ViewModel.FinishResize(new DesignSize(designer.ComponentWidth, designer.ComponentHeight));

				designer.SyncSizesWithViewModel();
				ViewModel.Update(false, false);
			}
		}

		internal Glyph GetControlGlyphFromPoint(Point clickPoint)
		{
			var cell = ViewModel.GetCellFromPoint(clickPoint);
			// Returns the control glyph of the item in the cell under the point, or null when
			// there is no cell or designer.
			if (cell == null) return null;
			var regDesigner = cell.ReportItemDesigner;
			if (regDesigner == null) return null;
			return regDesigner.ControlGlyph;
		}

		protected override bool DisableSizeMoveCapabilities(Glyph glyph, ReportComponentDesigner designer)
		{
			// The tablix glyph cannot be sized or moved itself when it sits inside a parent grid.
			return glyph is TxGlyph && designer.IsParentGrid;
		}
	}
}
