/*
 * Drives the design-time surface of a grid-shaped report item. It wraps a ReportItemDesigner that
 * also implements IGridController, lays each cell's designer out from the adapter's column widths
 * and row heights, and paints header strips, selection outlines and drop markers as adorner
 * glyphs. GridBodyGlyph owns the cell designers and their bounds, and the corner and header glyphs
 * draw above and to the left of it. The body, header and selection glyphs share one GridBehavior
 * for mouse, drag and key input. Selection changes arrive through the notification service, are
 * cached in gridSelection, and decide whether the header and selection adorners are shown.
 * Resizing goes through the adapter and then AdjustGridSizeForRows/Columns, with
 * stopTrackingDesignerSize set so the designer's SizeChanged handler does not run the adapter
 * update again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using SnapLineType = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Owns the grid's glyphs and adorners for one designer and turns selection, size and layout
	/// events into adapter calls and repaints. The designer must implement IGridController, and
	/// every adapter query (cells, widths, heights, selection) goes through that cast.
	/// </summary>
	internal sealed class GridController : IDisposable
	{
		/// <summary>
		/// Sentinel meaning "no row or column" in hit tests and in the behavior's drag state. Code
		/// tests for a valid index with "&gt; NullRowColumnIndex", so any index of zero or more
		/// counts as real.
		/// </summary>
		private const int NullRowColumnIndex = -1;
		private static readonly Color DefaultSelectionColor = Color.FromKnownColor(KnownColor.ControlDarkDark);
		/// <summary>
		/// Size of the band centred on each column or row boundary in the header strips. A point
		/// inside that band counts as a boundary hit, which means resize, rather than a hit on the
		/// column or row itself.
		/// </summary>
		private static Size GridBoundaryHitTestSize = ControlBodyGlyph.ThinSelectionFrameSize;
		/// <summary>
		/// Thickness of the row header strip drawn to the left of the grid. It is also added when
		/// invalidating, so the strips repaint together with the body.
		/// </summary>
		private readonly int headerAdornerWidth = SectionDesigner.EmptySpaceLength;
		/// <summary>
		/// Thickness of the column header strip drawn above the grid. The corner glyph uses this
		/// value together with headerAdornerWidth.
		/// </summary>
		private readonly int headerAdornerHeight = SectionDesigner.EmptySpaceLength;

		/// <summary>
		/// Body glyph, built lazily by GetControlGlyph and only once the report item has a parent.
		/// Many members, such as SelectionGlyph.Paint, AssignReportItemToCell and
		/// SelectionChangedCallback, dereference it without a null check, so they expect it to
		/// exist already.
		/// </summary>
		private GridBodyGlyph controlGlyph;
		private bool isDisposed;
		private readonly ReportItemDesigner designer;
		private readonly Adorner headerAdorner;
		private readonly Adorner selectionAdorner;
		private readonly FixedSizeGlyph _fixedSizeGlyph;
		/// <summary>
		/// True only while controlGlyph.Reset runs. During that time the body glyph clears and
		/// re-adds every cell designer, and the ControlAdded/ControlRemoved handlers read this flag
		/// to skip per-item notifications.
		/// </summary>
		private bool inReset;
		private readonly GridBehavior behavior;
		private CoreNotificationService notificationService;
		/// <summary>
		/// Snapshot of GridAdapter.GetSelection, refreshed on every selection change and read by
		/// the painting code of the body, header and selection glyphs. A default value means
		/// nothing is selected, and Reset(true) returns it to that state.
		/// </summary>
		private GridSelection gridSelection;
		/// <summary>
		/// While true, DesignerSizeChangedCallback skips GridAdapter.Update. It is set around every
		/// place where this class sets the designer's size itself, so the adapter is not rebuilt
		/// from a size it has just produced.
		/// </summary>
		private bool stopTrackingDesignerSize;

		/// <summary>
		/// Checks the designer before anything is built: it must be non-null, it must have a
		/// BehaviorService, and it must implement IGridController. Any other designer causes an
		/// exception and no glyph is created.
		/// </summary>
		public GridController(ReportItemDesigner designer)
		{
			if (designer == null)
			{
				throw new ArgumentNullException(nameof(designer));
			}
			if (designer.BehaviorService == null)
			{
				throw new ArgumentException("Behavior service is underfined for the designer", nameof(designer));
			}
			if (!(designer is IGridController))
			{
				throw new ArgumentException("Designer should implement IGridUIAdapter", nameof(designer));
			}

			this.designer = designer;
			// The behavior is created before the glyphs because the header and selection glyph
			// constructors read it through the Behavior property.
			this.behavior = new GridBehavior(this);
			this.headerAdorner = new Adorner(designer.BehaviorService);
			// The order of these three Add calls fixes the glyph indices that other members depend
			// on: index 0 is the corner (used by GetBounds), index 1 is the column header and
			// index 2 is the row header (see GetHorizontalHeaderGlyph and GetVerticalHeaderGlyph).
			this.headerAdorner.Glyphs.Add(new CornerGlyph(this));
			this.headerAdorner.Glyphs.Add(new ColumnHeaderGlyph(this));
			this.headerAdorner.Glyphs.Add(new RowHeaderGlyph(this));
			// The selection adorner holds one SelectionGlyph that paints cell, row and column
			// outlines. It is inserted into the behavior service only while a selection exists.
			this.selectionAdorner = new Adorner(designer.BehaviorService);
			this.selectionAdorner.Glyphs.Add(new SelectionGlyph(this));
			// The fixed-size glyph is created here, but SelectionChangedCallback adds it to the
			// default adorner only when the grid is the single selected component.
			_fixedSizeGlyph = new FixedSizeGlyph(designer.BehaviorService, designer, FixedSizeGlyphBehavior.AdjustWidthAndHeight);
			// Events are attached last, because the handlers use the designer, the glyphs and the
			// notification service set up above.
			this.AttachEvents();
		}

		internal FixedSizeGlyph FixedSizeGlyph => _fixedSizeGlyph;

		public Glyph ControlGlyph
		{
			get
			{
				if (designer.ReportItem == null || designer.ReportItem.Parent == null)
				{
					return null;
				}
				if (this.controlGlyph == null)
				{
					this.GetControlGlyph();
					return null;
				}
				return this.controlGlyph;
			}
		}

		/// <summary>
		/// Creates the body glyph on the first call and registers it with the default adorner. If
		/// the report item has no parent, nothing is created and null is returned. Later calls
		/// return the same instance.
		/// </summary>
		internal Glyph GetControlGlyph()
		{
			if (designer.ReportItem == null || designer.ReportItem.Parent == null)
			{
				return null;
			}
			if (this.controlGlyph == null)
			{
				this.controlGlyph = new GridBodyGlyph(this);
				designer.BehaviorService.AddToDefaultAdorner(this.controlGlyph);
			}

			return this.controlGlyph;
		}

		/// <summary>
		/// Rebuilds the cell designers from the adapter. Passing true also forgets the cached
		/// selection, so outlines of cells that may no longer exist are not painted.
		/// </summary>
		public void Reset(bool invalidateCachedSelection)
		{
			// inReset is set before the rebuild so that clearing and re-adding every cell designer
			// does not send one added or removed notification per item. The finally block clears
			// it even if Reset throws.
			this.inReset = true;
			if (invalidateCachedSelection)
			{
				this.gridSelection = default(GridSelection);
			}
			try
			{
				this.controlGlyph?.Reset();
			}
			finally
			{
				this.inReset = false;
			}

			// A single aggregate change notification replaces the per-item notifications that were
			// suppressed during the rebuild.
			this.NotificationService.OnComponentsChanged(this.designer, this.NotificationService.EmptyComponentChangedEventArgs);
		}

		/// <summary>
		/// Finds the cell whose designer's component is the given item, compared by reference. It
		/// returns the first match, or null when the adapter has no cells or nothing matches.
		/// </summary>
		public TableCell2 GetItemCell(ReportItem item)
		{
			if (this.GridAdapter.Cells == null || 0 == this.GridAdapter.Cells.Count)
			{
				return null;
			}
			foreach (TableCell2 cell in this.GridAdapter.Cells)
			{
				if (cell == null || cell.Designer.Component != item)
				{
					continue;
				}
				return cell;
			}

			return null;
		}

		/// <summary>
		/// Returns the body glyph bounds grown by the corner glyph's size on every side, so the
		/// area covers the header strips. For example, a body at (10,20,100,50) with 8-pixel
		/// headers gives (2,12,116,66). Before the body glyph exists, the result is an empty
		/// rectangle.
		/// </summary>
		public Rectangle GetBounds()
		{
			if (controlGlyph == null)
			{
				return new Rectangle();
			}
			Rectangle controlBounds = controlGlyph.Bounds;
			if (this.headerAdorner != null && 0 < this.headerAdorner.Glyphs.Count)
			{
				controlBounds.Inflate(this.headerAdorner.Glyphs[0].Bounds.Width, this.headerAdorner.Glyphs[0].Bounds.Height);
			}

			return controlBounds;
		}

		private ConversionService ConversionService => designer.ConversionService;

		/// <summary>
		/// Grows or shrinks the component width by delta. The designer's pixel width comes from the
		/// unclamped new width, while the ComponentSize shadow property gets the size after
		/// RestrictToMinMaxSize. The union of the old and new bounds is invalidated, and if the
		/// body glyph's behavior then refuses the move, both the pixel width and the report item
		/// width are restored.
		/// </summary>
		public void AdjustWidth(Length delta)
		{
			Length initialWidth = this.designer.ComponentWidth;
			int initialDesignerWidth = designer.Width;
			var oldBounds = new Region(this.GetBounds());
			var newWidth = designer.ComponentWidth + delta;
			var size = designer.RestrictToMinMaxSize(new DesignSize(newWidth, designer.ComponentHeight));
			// Size tracking is paused so the SizeChanged handler does not call GridAdapter.Update
			// while the width is being set here.
			this.stopTrackingDesignerSize = true;
			designer.Width = ConversionService.ToDisplayWidth(newWidth);
			this.stopTrackingDesignerSize = false;
			designer.SetShadowProperty("ComponentSize", size);
			// Unioning the old and new bounds repaints both the area the grid left and the area it
			// now covers, including the header strips.
			oldBounds.Union(this.GetBounds());
			designer.BehaviorService.Invalidate(oldBounds);
			if (!this.ControlGlyph.Behavior.CanMoveGlyph(this.ControlGlyph))
			{
				designer.Width = initialDesignerWidth;
				designer.ReportItem.Width = initialWidth;
			}
		}

		/// <summary>
		/// Same sequence as AdjustWidth applied to the height. The pixel height is converted from
		/// the unclamped new height, and the shadow ComponentSize receives the clamped size.
		/// </summary>
		public void AdjustHeight(Length delta)
		{
			Length initialHeight = this.designer.ComponentHeight;
			int initialDesignHeight = designer.Height;
			var oldBounds = new Region(this.GetBounds());
			var newHeight = designer.ComponentHeight + delta;
			var size = designer.RestrictToMinMaxSize(new DesignSize(designer.ComponentWidth, newHeight));
			this.stopTrackingDesignerSize = true;
			designer.Height = ConversionService.ToDisplayHeight(newHeight);
			this.stopTrackingDesignerSize = false;
			designer.SetShadowProperty("ComponentSize", size);
			oldBounds.Union(this.GetBounds());
			designer.BehaviorService.Invalidate(oldBounds);
			if (!this.ControlGlyph.Behavior.CanMoveGlyph(this.ControlGlyph))
			{
				designer.Height = initialDesignHeight;
				designer.ReportItem.Height = initialHeight;
			}
		}

		/// <summary>
		/// Applies both deltas at once. Each delta is converted to pixels separately and added to
		/// the current pixel size, while the shadow size is computed from the design lengths plus
		/// the deltas and then clamped. If the move is then refused, all four original values are
		/// restored.
		/// </summary>
		public void AdjustSize(Length deltaWidth, Length deltaHeight)
		{
			Length initialWidth = this.designer.ComponentWidth;
			int initialDesinerWidth = designer.Width;
			Length initialHeight = this.designer.ComponentHeight;
			int initialDesignerHeight = designer.Height;
			var oldBounds = new Region(this.GetBounds());
			this.stopTrackingDesignerSize = true;
			this.designer.Width += this.ConversionService.ToDisplayWidth(deltaWidth);
			this.designer.Height += this.ConversionService.ToDisplayHeight(deltaHeight);
			this.stopTrackingDesignerSize = false;
			var size = designer.RestrictToMinMaxSize(new DesignSize(designer.ComponentWidth + deltaWidth, designer.ComponentHeight + deltaHeight));
			designer.SetShadowProperty("ComponentSize", size);
			oldBounds.Union(this.GetBounds());
			designer.BehaviorService.Invalidate(oldBounds);
			if (!this.ControlGlyph.Behavior.CanMoveGlyph(this.ControlGlyph))
			{
				designer.Width = initialDesinerWidth;
				designer.Height = initialDesignerHeight;
				designer.ReportItem.Width = initialWidth;
				designer.ReportItem.Height = initialHeight;
			}
		}

		/// <summary>
		/// Replaces the content of a cell with an item. Line items are rejected, and so is any
		/// change vetoed by a LayoutChanging listener. It returns true only when the adapter has
		/// accepted the item and the cell has been laid out, repainted and selected.
		/// </summary>
		public bool AssignReportItemToCell(ReportItem item, TableCell2 cell)
		{
			if (cell == null || cell.Designer == null)
			{
				return false;
			}
			if (item is Line)
			{
				return false;
			}
			// The add and the delete of the previous cell item are announced separately, and
			// either listener can veto the whole assignment before anything is changed.
			if (!this.designer.RaiseLayoutChanging(LayoutChangeType.ControlAdd, item.Name, item, null))
			{
				return false;
			}

			if (!this.designer.RaiseLayoutChanging(LayoutChangeType.ControlDelete, cell.Designer.ReportItem.Name, null, null))
			{
				return false;
			}

			// The previous cell item is about to be replaced, so the selection is cleared first;
			// otherwise the selection would still hold the removed component.
			if (designer.SelectionService.GetComponentSelected(cell.Designer.ReportItem))
			{
				designer.SelectionService.SetSelectedComponents(null);
			}

			if (!GridAdapter.AssignReportItemToCell(item, cell))
			{
				return false;
			}

			// After the adapter swap, the cell's designer is registered with the default adorner,
			// its bounds are recomputed from the grid, and its glyph is placed behind the grid
			// body glyph.
			designer.BehaviorService.AddToDefaultAdorner(cell.Designer);
			this.controlGlyph.FixCellDesignerBounds(cell);
			cell.Designer.UpdateGrid();
			designer.BehaviorService.SendGlyphToBack(cell.Designer.ControlGlyph, this.ControlGlyph);
			// Changed events are raised in the reverse order of the changing events: the delete
			// first, then the add.
			designer.RaiseLayoutChanged(LayoutChangeType.ControlDelete);
			designer.RaiseLayoutChanged(LayoutChangeType.ControlAdd);
			designer.BehaviorService.Invalidate(controlGlyph.GetCellDrawingBounds(cell));
			// The new item becomes the only selection, which fires SelectionChangedCallback and
			// repaints the outlines.
			designer.SelectionService.SetSelectedComponents(new IComponent[] {item}, SelectionTypes.Replace);
			return true;
		}

		/// <summary>
		/// Creates an item for a cell from a result the caller has already obtained from the
		/// wizard. A null result falls back to running the wizard, and a cancelled wizard gives
		/// null.
		/// </summary>
		public ReportItem CreateCellItem(Type type, TableCell2 forCell, ReportItemWizard.WizardResult wizardResult)
		{
			if (wizardResult == null)
			{
				return this.CreateCellItem(type, forCell);
			}
			if (wizardResult.Cancelled)
			{
				return null;
			}

			var host = designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			// An item created by the wizard is returned as it is. Only an item created here from
			// the type gets the cell-sized defaults.
			var item = wizardResult.Component ?? ReportHelper.CreateReportItem(host, type);

			// item can be created by the wizard
			if (wizardResult.Component != null)
			{
				return item;
			}

			return this.InitializeDefaults(item, host, forCell, type);
		}

		/// <summary>
		/// Runs the report item wizard for the type, then creates and initializes the item. It
		/// returns null when no designer host is available or the wizard is cancelled.
		/// </summary>
		public ReportItem CreateCellItem(Type type, TableCell2 forCell)
		{
			var host = designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return null;
			}

			var site = designer.Component.Site;
			var dragDropInfo = new ReportItemWizard(new ReportItemWizardContext(type, designer.BehaviorService, site));
			var service = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
			var wizardResult = dragDropInfo.GetReportItemUsingWizard(host, service);

			if (wizardResult.Cancelled)
			{
				return null;
			}

			var item = wizardResult.Component ?? ReportHelper.CreateReportItem(host, type);

			// item can be created by the wizard
			if (wizardResult.Component != null)
			{
				return item;
			}

			return this.InitializeDefaults(item, host, forCell, type);
		}

		/// <summary>
		/// Prepares a freshly created item for a cell. It puts the item at the origin, sizes it to
		/// the columns and rows the cell spans (or to the designer's preferred size when there is
		/// no cell), and lets the designer apply its own defaults. It returns null if the item has
		/// no ReportItemDesigner.
		/// </summary>
		private ReportItem InitializeDefaults(ReportItem component, IDesignerHost host, TableCell2 forCell, Type type)
		{
			if (component == null)
			{
				return null;
			}
			
			component.Left = this.designer.DesignerCultureService.ZeroLength;
			component.Top = this.designer.DesignerCultureService.ZeroLength;
			if (!(host.GetDesigner(component) is ReportItemDesigner itemDesigner))
			{
				return null;
			}

			// For a cell that starts at column 1 and spans 2 columns, with column widths [1in,
			// 2in, 1in], the width is 2in + 1in = 3in. A span that runs outside the grid gives
			// Length.Empty.
			var size = forCell != null ? new DesignSize(this.GetColumnsWidthLength(forCell.FirstColumn, forCell.NumberOfColumns), this.GetRowsHeightLength(forCell.FirstRow, forCell.NumberOfRows)) :
				itemDesigner.GetPreferableComponentSize();

			component.Width = size.Width;
			component.Height = size.Height;
			
			itemDesigner.InitializeComponentDefaults();
			// Text boxes placed in a cell inherit the cell designer's AutoMergeMode shadow
			// property, when the cell designer has one.
			if (forCell != null && itemDesigner is TextBoxDesigner)
			{
				var autoMergePd = forCell.Designer.ShadowProperties["AutoMergeMode"];
				if (autoMergePd != null)
				{
					itemDesigner.ShadowProperties[autoMergePd.Name] = autoMergePd;
				}
			}

			return component;
		}

		/// <summary>
		/// Sums the design-unit widths of numberOfColumns columns, starting at fromColumn. If any
		/// index in the span falls outside the grid, the whole result is Length.Empty, not a
		/// partial sum; a zero or negative count also gives Length.Empty.
		/// </summary>
		internal Length GetColumnsWidthLength(int fromColumn, int numberOfColumns)
		{
			var width = Length.Empty;
			for (var i = fromColumn; i < fromColumn + numberOfColumns; i++)
			{
				if (i < 0 || i >= NumberOfColumns)
				{
					return Length.Empty;
				}
				width += GridAdapter.ColumnWidths[i];
			}

			return width;
		}

		/// <summary>
		/// Sums the design-unit heights of numberOfRows rows, starting at fromRow. As with columns,
		/// an out-of-range index anywhere in the span makes the whole result Length.Empty.
		/// </summary>
		internal Length GetRowsHeightLength(int fromRow, int numberOfRows)
		{
			var height = Length.Empty;
			for (var i = fromRow; i < fromRow + numberOfRows; i++)
			{
				if (i < 0 || i >= NumberOfRows)
				{
					return Length.Empty;
				}
				height += GridAdapter.RowHeights[i];
			}

			return height;
		}

		/// <summary>
		/// Maps an arrow key to the neighbouring cell and selects that cell's report item. It
		/// returns false for keys other than arrows and for cells not in the grid. For an arrow key
		/// it returns true even when no neighbour exists, so the key counts as handled at the grid
		/// edge.
		/// </summary>
		public bool MoveCellSelection(TableCell2 cell, KeyEventArgs e)
		{
			if (cell == null || GridAdapter.Cells.IndexOf(cell) < 0 || designer.SelectionService == null)
			{
				return false;
			}
			TableCell2 destination;
			switch (e.KeyCode)
			{
			case Keys.Left:
				destination = this.GetNextColumnCell(cell, false);
				break;
			case Keys.Right:
				destination = this.GetNextColumnCell(cell, true);
				break;
			case Keys.Up:
				destination = this.GetNextRowCell(cell, false);
				break;
			case Keys.Down:
				destination = this.GetNextRowCell(cell, true);
				break;
			default:
				return false;
			}
			if (destination != null && destination.Designer != null)
			{
				designer.SelectionService.SetSelectedComponents(new IComponent[] {destination.Designer.ReportItem}, SelectionTypes.Replace);
			}
			return true;
		}

		/// <summary>
		/// After the first child designer has been initialised, the grid body glyph is brought in
		/// front of that child's glyph. This is done only when the child is a ReportItemDesigner
		/// that already has a glyph.
		/// </summary>
		public void OnContainerInitialized()
		{
			if (this.designer.Controls.Count > 0)
			{
				if (this.designer.Controls[0] is ReportItemDesigner container)
				{
					if (container.ControlGlyph != null)
					{
						designer.BehaviorService.BringGlyphToFront(this.ControlGlyph, container.ControlGlyph);
					}
				}
			}
		}

		/// <summary>
		/// Makes the designer's pixel width match the sum of its column widths. It returns early
		/// when the width already matches, unless the grid sits inside another grid. It throws if
		/// the designer is not an IGridController, although the exception type names a null
		/// argument.
		/// </summary>
		public static void AdjustGridSizeForColumns(ReportItemDesigner designer)
		{
			var gridUI = designer as IGridController;
			if (gridUI == null)
			{
				throw new ArgumentNullException(nameof(designer));
			}
			var isReportItemContainer = designer.IsParentGrid;
			var originalWidth = gridUI.GridUI.OriginalWidth;
			int newPixelWidth = designer.ConversionService.ToDisplayWidth(originalWidth);
			// A nested grid always continues, because its size is driven by its parent cell and
			// DesignerSizeChangedCallback must run to lay out its cells again.
			if (designer.Width == newPixelWidth && !isReportItemContainer)
			{
				return;
			}
			var newBounds = new Rectangle() {Height = designer.Height, Width = newPixelWidth, Location = designer.Location};
			var oldBounds = designer.Bounds;

			// The parent composite designer is told the new bounds first, so the container has
			// been resized before the grid itself changes.
			EnsureContainerSize(designer, newBounds);
			gridUI.GridUI.stopTrackingDesignerSize = true;
			try
			{
				// A grid inside another grid keeps the bounds its parent cell gives it. Only the
				// cell layout is refreshed, through the callback, with adapter tracking paused.
				if (isReportItemContainer)
				{
					gridUI.GridUI.DesignerSizeChangedCallback(null, null);
				}
				else
				{
					designer.Bounds = newBounds;
				}
			}
			finally
			{
				gridUI.GridUI.stopTrackingDesignerSize = false;
			}

			var headerGlyph = gridUI.GridUI.GetHorizontalHeaderGlyph();
			if (headerGlyph == null)
			{
				return;
			}
			if (!(headerGlyph.Behavior is GridBehavior behavior))
			{
				return;
			}
			// Only the header strip along the changed axis is repainted in addition to the old and
			// new grid area: for columns, the column headers above.
			behavior.InvalidateGrid(headerGlyph, newBounds, oldBounds, false, true);
		}

		/// <summary>
		/// The row counterpart of AdjustGridSizeForColumns. It makes the pixel height match the sum
		/// of the row heights and then repaints the row header strip to the left.
		/// </summary>
		public static void AdjustGridSizeForRows(ReportItemDesigner designer)
		{
			var gridUI = designer as IGridController;
			if (gridUI == null)
			{
				throw new ArgumentNullException(nameof(designer));
			}
			var isReportItemContainer = designer.IsParentGrid;
			var originalHeight = gridUI.GridUI.OriginalHeight;
			int newPixelHeight = designer.ConversionService.ToDisplayHeight(originalHeight);
			if (designer.Height == newPixelHeight && !isReportItemContainer)
			{
				return;
			}
			var newBounds = new Rectangle() {Height = newPixelHeight, Width = designer.Width, Location = designer.Location};
			var oldBounds = designer.Bounds;

			EnsureContainerSize(designer, newBounds);
			gridUI.GridUI.stopTrackingDesignerSize = true;
			try
			{
				if (isReportItemContainer)
				{
					gridUI.GridUI.DesignerSizeChangedCallback(null, null);
				}
				else
				{
					designer.Bounds = newBounds;
				}
			}
			finally
			{
				gridUI.GridUI.stopTrackingDesignerSize = false;
			}
			var headerGlyph = gridUI.GridUI.GetVerticalHeaderGlyph();
			if (headerGlyph == null)
			{
				return;
			}
			if (!(headerGlyph.Behavior is GridBehavior behavior))
			{
				return;
			}
			behavior.InvalidateGrid(headerGlyph, newBounds, oldBounds, true, false);
		}

		/// <summary>
		/// Lets the controller be used where an Adorner is expected, and the result is the header
		/// adorner. AddHeaderAdorner and RemoveHeaderAdorner use this cast to insert and remove the
		/// corner, column and row header glyphs.
		/// </summary>
		public static implicit operator Adorner(GridController grid)
		{
			return grid.headerAdorner;
		}

		/// <summary>
		/// Tells whether the grid held in baseCell, or any grid nested in its other cells at any
		/// depth, has a cell selection. Cells whose designer is not a grid give false, and the
		/// recursion skips baseCell itself.
		/// </summary>
		internal static bool TestSubGridsHaveSelection(TableCell2 baseCell)
		{
			if (baseCell == null)
			{
				return false;
			}
			var gridUI = baseCell.Designer as IGridController;
			if (gridUI == null)
			{
				return false;
			}
			if (gridUI.GridUI != null && gridUI.GridUI.gridSelection.Cells != null && gridUI.GridUI.gridSelection.Cells.Length != 0)
			{
				return true;
			}
			foreach (TableCell2 cell in gridUI.Cells)
			{
				if (cell != null && cell != baseCell && TestSubGridsHaveSelection(cell))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Removes the adorners and the fixed-size glyph and detaches every handler. A second call
		/// does nothing, because isDisposed is checked first.
		/// </summary>
		public void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			this.RemoveHeaderAdorner(false);
			this.RemoveSelectionAdorner();
			if (_fixedSizeGlyph != null)
			{
				designer.BehaviorService.RemoveGlyph(_fixedSizeGlyph);
			}
			this.DetachEvents();
			this.isDisposed = true;
		}

		private IGridController GridAdapter => this.designer as IGridController;

		private GridBehavior Behavior => this.behavior;

		/// <summary>
		/// Looked up lazily from the designer's site and cached after the first success. It returns
		/// null while the designer has no component, so callers that dereference it depend on being
		/// used after the component is sited.
		/// </summary>
		private CoreNotificationService NotificationService
		{
			get
			{
				if (this.notificationService == null)
				{
					if (this.designer == null || this.designer.Component == null)
					{
						return null;
					}
					this.notificationService = this.designer.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				}
				return this.notificationService;
			}
		}

		/// <summary>
		/// Unhooks exactly the handlers AttachEvents added, so the designer and the notification
		/// service no longer call into a disposed controller.
		/// </summary>
		private void DetachEvents()
		{
			if (this.designer != null)
			{
				this.designer.SizeChanged -= this.DesignerSizeChangedCallback;
				this.designer.ControlRemoved -= this.DesignerControlRemovedHandler;
				this.designer.ControlAdded -= this.DesignerControlAddedHandler;
			}
			if (this.NotificationService != null)
			{
				this.NotificationService.SelectionChanged -= this.SelectionChangedCallback;
			}
		}

		/// <summary>
		/// Hooks the designer's size and child-control events and the selection notifications. If
		/// the notification service cannot be found yet, the grid gets no selection updates from
		/// it.
		/// </summary>
		private void AttachEvents()
		{
			if (this.designer != null)
			{
				this.designer.SizeChanged += this.DesignerSizeChangedCallback;
				this.designer.ControlRemoved += this.DesignerControlRemovedHandler;
				this.designer.ControlAdded += this.DesignerControlAddedHandler;
			}
			if (this.NotificationService != null)
			{
				this.NotificationService.SelectionChanged += this.SelectionChangedCallback;
			}
		}

		/// <summary>
		/// Passes the new pixel bounds to the designer of the report item's parent, if that is a
		/// composite designer. The location and size are converted to design units snapped to grid
		/// spacing, in the units the item's Left and Width were entered in. Without a site, a host
		/// or a composite parent it does nothing.
		/// </summary>
		private static void EnsureContainerSize(ReportItemDesigner itemDesigner, Rectangle newBounds)
		{
			if (itemDesigner == null || itemDesigner.ReportItem == null || itemDesigner.ReportItem.Site == null)
			{
				return;
			}
			if (!(itemDesigner.ReportItem.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host))
			{
				return;
			}
			if (host.GetDesigner((IComponent)itemDesigner.ReportItem.Parent) is IReportItemCompositeDesigner containerDesigner)
			{
				containerDesigner.SetBounds(
					itemDesigner.ConversionService.DisplayPointToDesignPointWithGridSpacing(newBounds.Location, itemDesigner.ReportItem.Left.OriginalUnit),
					itemDesigner.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(newBounds.Size, itemDesigner.ReportItem.Width.OriginalUnit));
			}
		}

		/// <summary>
		/// Shows the header strips. The first time, the header adorner is inserted at index 0 and
		/// the whole grid with its headers is repainted. Later calls repaint only a strip that has
		/// a selection now or had one at its last paint, so stale highlights are cleared.
		/// </summary>
		private void AddHeaderAdorner(bool hasSelectedColumns, bool hasSelectedRows)
		{
			if (!designer.BehaviorService.Adorners.Contains((Adorner)this))
			{
				designer.BehaviorService.Adorners.Insert(0, (Adorner)this);
				this.InvalidateGrid(true);
				return;
			}
			// HasSelectedColumns is the value the column header computed during its last Paint, so
			// it still reflects the previous selection at this point.
			if (hasSelectedColumns || this.GetHorizontalHeaderGlyph().HasSelectedColumns)
			{
				designer.BehaviorService.Invalidate(this.GetHorizontalHeaderGlyph().Bounds);
				this.InvalidateGrid(false);
			}
			if (hasSelectedRows || this.GetVerticalHeaderGlyph().HasSelectedRows)
			{
				designer.BehaviorService.Invalidate(this.GetVerticalHeaderGlyph().Bounds);
				this.InvalidateGrid(false);
			}
		}

		/// <summary>
		/// Inserts the selection adorner at index 0 once and repaints the grid and its headers. If
		/// the adorner is already present, nothing is repainted here.
		/// </summary>
		private void AddSelectionAdorner()
		{
			if (!designer.BehaviorService.Adorners.Contains(this.selectionAdorner))
			{
				designer.BehaviorService.Adorners.Insert(0, this.selectionAdorner);
				this.InvalidateGrid(true);
			}
		}

		/// <summary>
		/// Removes the selection outlines and repaints the area they covered, headers included.
		/// </summary>
		private void RemoveSelectionAdorner()
		{
			if (designer.BehaviorService.Adorners.Contains(this.selectionAdorner))
			{
				designer.BehaviorService.Adorners.Remove(this.selectionAdorner);
				this.InvalidateGrid(true);
			}
		}

		/// <summary>
		/// Removes the header strips. The caller chooses whether to repaint; Dispose passes false.
		/// </summary>
		private void RemoveHeaderAdorner(bool invalidateGrid)
		{
			if (designer.BehaviorService.Adorners.Contains((Adorner)this))
			{
				designer.BehaviorService.Adorners.Remove((Adorner)this);
				if (invalidateGrid)
				{
					this.InvalidateGrid(true);
				}
			}
		}

		/// <summary>
		/// Repaints the body glyph area, widened left and up by the header strips when asked, then
		/// grown by the thin selection frame on all sides. With bounds (50,40,200,100), 8-pixel
		/// headers and a 3-pixel frame, the result is (39,29,214,114).
		/// </summary>
		private void InvalidateGrid(bool includeHeaders)
		{
			Rectangle bounds = this.ControlGlyph.Bounds;
			if (includeHeaders)
			{
				bounds.X -= headerAdornerWidth;
				bounds.Width += headerAdornerWidth;
				bounds.Y -= headerAdornerHeight;
				bounds.Height += headerAdornerHeight;
			}
			bounds.Inflate(ControlBodyGlyph.ThinSelectionFrameSize);
			designer.BehaviorService.Invalidate(bounds);
		}

		/// <summary>
		/// Relies on the constructor's Add order, where index 1 holds the column header. It returns
		/// null if the adorner has fewer glyphs or holds another type there.
		/// </summary>
		private ColumnHeaderGlyph GetHorizontalHeaderGlyph()
		{
			ColumnHeaderGlyph glyph = null;
			if (this.headerAdorner != null && this.headerAdorner.Glyphs.Count >= 2)
			{
				glyph = this.headerAdorner.Glyphs[1] as ColumnHeaderGlyph;
			}
			return glyph;
		}

		/// <summary>
		/// Relies on the constructor's Add order, where index 2 holds the row header.
		/// </summary>
		private RowHeaderGlyph GetVerticalHeaderGlyph()
		{
			RowHeaderGlyph glyph = null;
			if (this.headerAdorner != null && this.headerAdorner.Glyphs.Count >= 3)
			{
				glyph = this.headerAdorner.Glyphs[2] as RowHeaderGlyph;
			}
			return glyph;
		}

		/// <summary>
		/// Pixel width of a span of columns, with each column converted separately and then summed.
		/// If any index in the span falls outside the grid, the result is 0, and a negative total
		/// is clamped to 0.
		/// </summary>
		private int GetColumnsWidth(int fromColumn, int numberOfColumns)
		{
			var width = 0;
			for (var i = fromColumn; i < fromColumn + numberOfColumns; i++)
			{
				if (i < 0 || i >= NumberOfColumns)
				{
					return 0;
				}
				width += this.ConversionService.HorizontalLengthToDisplayUnits(GridAdapter.ColumnWidths[i]);
			}
			if (width < 0)
			{
				width = 0;
			}

			return width;
		}

		/// <summary>
		/// Pixel height of a span of rows, with each row converted separately. If any index falls
		/// outside the grid, the result is 0.
		/// </summary>
		private int GetRowsHeight(int fromRow, int numberOfRows)
		{
			var height = 0;
			for (var i = fromRow; i < fromRow + numberOfRows; i++)
			{
				if (i < 0 || i >= NumberOfRows)
				{
					return 0;
				}
				height += this.ConversionService.VerticalLengthToDisplayUnits(GridAdapter.RowHeights[i]);
			}

			return height;
		}

		/// <summary>
		/// Column count taken from the adapter's width list; 0 when there is no adapter or no list,
		/// so loops over columns then run zero times.
		/// </summary>
		private int NumberOfColumns
		{
			get
			{
				if (GridAdapter == null || GridAdapter.ColumnWidths == null)
				{
					return 0;
				}
				return GridAdapter.ColumnWidths.Count;
			}
		}

		private int NumberOfRows
		{
			get
			{
				if (GridAdapter == null || GridAdapter.RowHeights == null)
				{
					return 0;
				}
				return GridAdapter.RowHeights.Count;
			}
		}

		/// <summary>
		/// Sum of all row heights in design units. AdjustGridSizeForRows compares this with the
		/// designer's pixel height.
		/// </summary>
		public Length OriginalHeight
		{
			get
			{
				var height = default(Length);
				for (var i = 0; i < NumberOfRows; i++)
				{
					height += GridAdapter.RowHeights[i];
				}
				return height;
			}
		}

		/// <summary>
		/// Sum of all column widths in design units. AdjustGridSizeForColumns uses it as the target
		/// pixel width.
		/// </summary>
		public Length OriginalWidth
		{
			get
			{
				var width = default(Length);
				for (var i = 0; i < NumberOfColumns; i++)
				{
					width += GridAdapter.ColumnWidths[i];
				}
				return width;
			}
		}

		/// <summary>
		/// Decides whether dragged data may be dropped at a point. Data that is not a
		/// DataObjectNavigator is refused. Data that is not a glyph collection, or that holds
		/// several glyphs or an empty one, is accepted. A single dragged item is accepted only when
		/// the target cell is at least as large as the item's MinimalSize.
		/// </summary>
		public bool CanAccept(Point point, object data)
		{
			if (data is DataObjectNavigator navigator)
			{
				var glyphs = navigator.GetObject() as GlyphCollection;
				if (glyphs == null)
				{
					return true;
				}
				if (glyphs.Count > 1 || glyphs[0] == null || glyphs[0].Component == null)
				{
					return true;
				}
				var component = glyphs[0].Component;
				if (!(component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host))
				{
					return false;
				}
				var itemDesigner = host.GetDesigner(component) as ReportItemDesigner;
				var cell = this.GetCellFromPoint(point);
				if (itemDesigner != null && cell != null && cell.Designer != null)
				{
					var minimalSize = itemDesigner.MinimalSize;
					return cell.Designer.ComponentWidth >= minimalSize.Width && cell.Designer.ComponentHeight >= minimalSize.Height;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the first cell whose designer glyph contains the point, in adapter order. Cells
		/// without a designer or glyph are skipped, and a point outside every cell gives null.
		/// </summary>
		private TableCell2 GetCellFromPoint(Point point)
		{
			foreach (TableCell2 cell in GridAdapter.Cells)
			{
				if (cell == null || cell.Designer == null || cell.Designer.ControlGlyph == null)
				{
					continue;
				}
				if (!cell.Designer.ControlGlyph.Bounds.Contains(point))
				{
					continue;
				}
				return cell;
			}

			return null;
		}

		/// <summary>
		/// Column under the point on the column header strip. A point on a column boundary gives
		/// NullRowColumnIndex, so a boundary drag resizes rather than selects. Any glyph other than
		/// the column header also gives NullRowColumnIndex.
		/// </summary>
		private int GetColumnFromPoint(Glyph glyph, Point point)
		{
			var headerGlyph = glyph as ColumnHeaderGlyph;
			if (headerGlyph == null || headerGlyph.GetColumnBoundFromPoint(point) > NullRowColumnIndex)
			{
				return NullRowColumnIndex;
			}
			return headerGlyph.GetColumnFromPoint(point);
		}

		/// <summary>
		/// Row under the point on the row header strip. As with columns, a boundary hit or any
		/// glyph other than the row header gives NullRowColumnIndex.
		/// </summary>
		private int GetRowFromPoint(Glyph glyph, Point point)
		{
			var headerGlyph = glyph as RowHeaderGlyph;
			if (headerGlyph == null || headerGlyph.GetRowBoundFromPoint(point) > NullRowColumnIndex)
			{
				return NullRowColumnIndex;
			}
			return headerGlyph.GetRowFromPoint(point);
		}

		/// <summary>
		/// Finds the cell directly to the left or right. The candidate must start right after this
		/// cell's last column (or end right before its first column) and must pass IsNearestRow. It
		/// scans the whole list and returns the first match.
		/// </summary>
		private TableCell2 GetNextColumnCell(TableCell2 cell, bool columnOnRight)
		{
			if (cell == null || GridAdapter.Cells.IndexOf(cell) < 0)
			{
				return null;
			}
			for (var i = 0; i < GridAdapter.Cells.Count; i++)
			{
				var candidate = GridAdapter.Cells[i];
				var isNextColumn = columnOnRight
					? candidate.FirstColumn == cell.LastColumn + 1
					: candidate.LastColumn == cell.FirstColumn - 1;
				if (isNextColumn && IsNearestRow(cell, candidate))
				{
					return candidate;
				}
			}

			return null;
		}

		/// <summary>
		/// Finds the cell directly below or above. It scans forward from the cell's own index for
		/// the row below and backward for the row above, and takes the first cell that touches the
		/// edge and passes IsNearestColumn.
		/// </summary>
		private TableCell2 GetNextRowCell(TableCell2 cell, bool rowBelow)
		{
			int index;
			if (cell == null || (index = GridAdapter.Cells.IndexOf(cell)) < 0)
			{
				return null;
			}
			if (rowBelow)
			{
				for (var i = index + 1; i < GridAdapter.Cells.Count; i++)
				{
					if (GridAdapter.Cells[i].FirstRow == cell.LastRow + 1 && IsNearestColumn(cell, GridAdapter.Cells[i]))
					{
						return GridAdapter.Cells[i];
					}
				}
			}
			else
			{
				for (var i = index - 1; i >= 0; i--)
				{
					if (GridAdapter.Cells[i].LastRow == cell.FirstRow - 1 && IsNearestColumn(cell, GridAdapter.Cells[i]))
					{
						return GridAdapter.Cells[i];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// True when cell2 covers all of cell1's columns, or when it starts at or left of cell1's
		/// first column, reaches that column and ends before cell1's last column. For cell1
		/// spanning columns 2..4, cell2 spanning 1..3 qualifies, while 3..5 does not because it
		/// starts to the right.
		/// </summary>
		private static bool IsNearestColumn(TableCell2 cell1, TableCell2 cell2)
		{
			if (cell2.FirstColumn <= cell1.FirstColumn && cell2.LastColumn >= cell1.LastColumn)
			{
				return true;
			}
			if (cell2.FirstColumn <= cell1.FirstColumn && cell2.LastColumn >= cell1.FirstColumn)
			{
				return cell2.LastColumn < cell1.LastColumn;
			}

			return false;
		}

		/// <summary>
		/// Same test as IsNearestColumn applied to rows: cell2 must contain cell1's first row and
		/// either reach past cell1 or end inside it.
		/// </summary>
		private static bool IsNearestRow(TableCell2 cell1, TableCell2 cell2)
		{
			if (cell2.FirstRow <= cell1.FirstRow && cell2.LastRow >= cell1.LastRow)
			{
				return true;
			}
			if (cell2.FirstRow <= cell1.FirstRow && cell2.LastRow >= cell1.FirstRow)
			{
				return cell2.LastRow < cell1.LastRow;
			}

			return false;
		}

		/// <summary>
		/// Pixel distance from the grid's left edge to the cell: the width of all columns before
		/// its first column. A null cell gives 0.
		/// </summary>
		private int GetLeftOffset(TableCell2 cell)
		{
			return cell != null ? this.GetColumnsWidth(0, cell.FirstColumn) : 0;
		}

		private int GetTopOffset(TableCell2 cell)
		{
			return cell != null ? this.GetRowsHeight(0, cell.FirstRow) : 0;
		}

		private int GetWidth(TableCell2 cell)
		{
			return cell != null ? this.GetColumnsWidth(cell.FirstColumn, cell.NumberOfColumns) : 0;
		}

		private int GetHeight(TableCell2 cell)
		{
			return cell != null ? this.GetRowsHeight(cell.FirstRow, cell.NumberOfRows) : 0;
		}

		/// <summary>
		/// Grid-relative pixel rectangle of a cell. With column widths 40 and 60 pixels and a cell
		/// in column 1 spanning one column, X is 40 and Width is 60. Y and Height come from the
		/// rows in the same way.
		/// </summary>
		private Rectangle GetCellBounds(TableCell2 cell)
		{
			return new Rectangle(this.GetLeftOffset(cell), this.GetTopOffset(cell), this.GetWidth(cell), this.GetHeight(cell));
		}

		/// <summary>
		/// Runs whenever the designer is resized. It records the new bounds as the resize baseline,
		/// rebuilds the adapter unless this class is changing the size itself, and always lays out
		/// every cell designer again.
		/// </summary>
		private void DesignerSizeChangedCallback(object sender, EventArgs e)
		{
			this.ResetLastResizeBounds();
			if (this.GridAdapter != null && !this.stopTrackingDesignerSize)
			{
				this.GridAdapter.Update();
			}
			this.controlGlyph?.AdjustDesigners();
		}

		/// <summary>
		/// A removed child designer always leaves the default adorner. The removal notification is
		/// skipped during Reset, because Reset sends one aggregate notification instead.
		/// </summary>
		private void DesignerControlRemovedHandler(object sender, ControlEventArgs e)
		{
			if (!(e.Control is ReportItemDesigner itemDesigner))
			{
				return;
			}
			itemDesigner.BehaviorService.RemoveFromDefaultAdorner((ReportComponentDesigner)itemDesigner);
			if (this.inReset)
			{
				return;
			}
			this.NotificationService.OnComponentRemoved(this.designer, itemDesigner.ReportItem);
		}

		/// <summary>
		/// A child designer added outside Reset is reported as a newly added component of this
		/// grid.
		/// </summary>
		private void DesignerControlAddedHandler(object sender, ControlEventArgs e)
		{
			if (this.inReset)
			{
				return;
			}
			if (!(e.Control is ReportItemDesigner itemDesigner))
			{
				return;
			}
			this.NotificationService.OnComponentAdded(this.designer, itemDesigner.ReportItem);
		}

		/// <summary>
		/// Repaints the cells whose designated item changed selection state, refreshes the cached
		/// selection, and shows or hides the header and selection adorners. For these reports it
		/// also shows the fixed-size glyph only while the grid is the single selected component.
		/// </summary>
		private void SelectionChangedCallback(object sender, EventArgs e)
		{
			Region invalidRegion = null;
			IComponent keptDesignatedItem = null;
			// First pass, over the old selection: a cell whose designated item and cell item are
			// both no longer selected is queued for repaint. A designated item that is still
			// selected is remembered, so the second pass does not queue it again.
			if (this.gridSelection.Cells != null)
			{
				foreach (TableCell2 cell in this.gridSelection.Cells)
				{
					if (cell.DesignatedItem != null && !designer.SelectionService.GetComponentSelected(cell.DesignatedItem) &&
					    cell.Designer != null && !designer.SelectionService.GetComponentSelected(cell.Designer.ReportItem) &&
					    cell.Designer.ControlGlyph != null)
					{
						Rectangle cellBounds = this.controlGlyph.GetCellDrawingBounds(cell);
						// Cell bounds are grown by the frame width on every side, so the whole
						// outline drawn around the cell is repainted.
						cellBounds.Inflate(ControlBodyGlyph.ThinSelectionFrameSize.Width, ControlBodyGlyph.ThinSelectionFrameSize.Width);
						if (invalidRegion == null)
						{
							invalidRegion = new Region(cellBounds);
						}
						else
						{
							invalidRegion.Union(cellBounds);
						}
					}
					else if (cell.DesignatedItem != null)
					{
						keptDesignatedItem = cell.DesignatedItem;
					}
				}
			}

			// The snapshot is replaced only after the old selection has been used above. Every
			// glyph painted afterwards reads this new value.
			this.gridSelection = this.GridAdapter.GetSelection();
			bool hasCells = this.gridSelection.Cells != null && this.gridSelection.Cells.Length != 0;
			bool hasColumns = this.gridSelection.Columns != null && this.gridSelection.Columns.Length != 0;
			bool hasRows = this.gridSelection.Rows != null && this.gridSelection.Rows.Length != 0;
			// Any selected cell, column or row keeps both adorners shown; an empty selection
			// removes them both and repaints the grid with its headers.
			if (hasCells || hasColumns || hasRows)
			{
				this.AddHeaderAdorner(hasColumns, hasRows);
				this.AddSelectionAdorner();
			}
			else
			{
				this.RemoveHeaderAdorner(true);
				this.RemoveSelectionAdorner();
			}

			// Second pass, over the new selection: a cell whose designated item has just become
			// selected, while the cell's own item has not, is queued for repaint.
			if (hasCells)
			{
				foreach (TableCell2 cell in this.gridSelection.Cells)
				{
					if (cell.DesignatedItem != null && keptDesignatedItem != cell.DesignatedItem &&
					    designer.SelectionService.GetComponentSelected(cell.DesignatedItem) &&
					    cell.Designer != null && !designer.SelectionService.GetComponentSelected(cell.Designer.ReportItem) &&
					    cell.Designer.ControlGlyph != null)
					{
						Rectangle cellBounds = this.controlGlyph.GetCellDrawingBounds(cell);
						cellBounds.Inflate(ControlBodyGlyph.ThinSelectionFrameSize.Width, ControlBodyGlyph.ThinSelectionFrameSize.Width);
						if (invalidRegion == null)
						{
							invalidRegion = new Region(cellBounds);
						}
						else
						{
							invalidRegion.Union(cellBounds);
						}
					}
				}
			}

			if (invalidRegion != null)
			{
				designer.BehaviorService.Invalidate(invalidRegion);
			}

			// For reports where ReportHelper.IsFplReport is true, the whole adorner window is
			// repainted after the fixed-size glyph is added or removed.
			if (ReportHelper.IsFplReport(designer.Component))
			{
				if (designer.IsComponentSelected && designer.SelectionService.SelectionCount == 1)
				{
					designer.BehaviorService.AddToDefaultAdorner((Glyph)_fixedSizeGlyph);
				}
				else
				{
					designer.BehaviorService.RemoveGlyph(_fixedSizeGlyph);
				}
				designer.BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// Designer bounds at the last size change or completed resize. ResizeRow and ResizeColumn
		/// use it as the baseline for nested grids, so each mouse move applies only the change
		/// since the previous step.
		/// </summary>
		private Rectangle LastResizeBounds { get; set; }

		private void ResetLastResizeBounds()
		{
			this.LastResizeBounds = this.designer.Bounds;
		}

		/// <summary>
		/// Body glyph of the grid. It owns the cell designers as child controls of the grid
		/// designer, keeps their bounds in step with the column and row sizes, paints the
		/// background and designated-cell marks, and supplies cell-aware hit testing and snap
		/// points. Input goes to the controller's shared GridBehavior.
		/// </summary>
		private sealed class GridBodyGlyph : ControlBodyGlyph
		{
			private readonly GridController grid;
			private readonly GridBehavior behavior;

			/// <summary>
			/// InitializeCells runs inside the constructor, so the cell designers already exist
			/// when the controller stores this glyph.
			/// </summary>
			public GridBodyGlyph(GridController grid) : base(grid.designer.BehaviorService, grid.designer, null)
			{
				this.grid = grid;
				this.InitializeCells();
				this.behavior = grid.Behavior;
			}

			public override GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Behavior Behavior => behavior;

			/// <summary>
			/// Recomputes each cell designer's bounds from the current column and row sizes and
			/// keeps each cell glyph behind the body glyph. It is called after every designer size
			/// change.
			/// </summary>
			public void AdjustDesigners()
			{
				foreach (TableCell2 cell in this.grid.GridAdapter.Cells)
				{
					if (cell == null || cell.Designer == null)
					{
						continue;
					}
					this.FixCellDesignerBounds(cell);
					this.BehaviorService.SendGlyphToBack(cell.Designer.ControlGlyph, this);
				}
			}

			/// <summary>
			/// Snap targets include every cell's own snap glyphs followed by the grid's. A grid
			/// without cells falls back to the base set.
			/// </summary>
			internal override IEnumerable<Glyph> GetAllSnapGlyphs()
			{
				if (this.grid.GridAdapter.Cells == null || 0 == this.grid.GridAdapter.Cells.Count)
				{
					return base.GetAllSnapGlyphs();
				}
				var snaplines = new List<Glyph>();
				foreach (TableCell2 cell in this.grid.GridAdapter.Cells)
				{
					snaplines.AddRange(cell.Designer.ControlGlyph.GetAllSnapGlyphs());
				}
				snaplines.AddRange(base.GetAllSnapGlyphs());
				return snaplines;
			}

			/// <summary>
			/// Clears every child designer and re-adds one for each cell from the adapter. It then
			/// fixes the glyph stacking: each cell glyph goes behind the body glyph, and every
			/// nested designer's glyph goes in front of its parent's.
			/// </summary>
			public void Reset()
			{
				grid.designer.Controls.Clear();
				this.InitializeCells();

				foreach (TableCell2 cell in this.grid.GridAdapter.Cells)
				{
					if (cell == null || cell.Designer == null)
					{
						continue;
					}
					this.BehaviorService.SendGlyphToBack(cell.Designer.ControlGlyph, this);
					// GetRecursive walks the designer tree depth-first through ReportItemDesigner
					// children, so designers nested at any depth are stacked above their own
					// parents.
					foreach (var child in cell.Designer.Controls.OfType<ReportItemDesigner>().GetRecursive(control => control.Controls.OfType<ReportItemDesigner>()))
					{
						this.BehaviorService.BringGlyphToFront(child.ControlGlyph, child.Parent.ControlGlyph);
					}
				}
			}

			/// <summary>
			/// The pen is as thick as the thin selection frame, and its inset alignment keeps the
			/// stroke inside the rectangle edge. The caller disposes it.
			/// </summary>
			internal static Pen GetSelectionPen(Color color)
			{
				return new Pen(color, ControlBodyGlyph.ThinSelectionFrameSize.Width)
				{
					Alignment = PenAlignment.Inset,
					StartCap = LineCap.Square,
					EndCap = LineCap.Square,
				};
			}

			private static Brush GetCellBackgroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.ControlDark));
			}

			/// <summary>
			/// Builds a path with three lines per selected row (top edge, right edge, bottom edge)
			/// and the matching lines per selected column, plus one rectangle per selected cell.
			/// Cell bounds are shifted from grid-relative to glyph coordinates. Row or column
			/// indices outside the grid are skipped.
			/// </summary>
			public GraphicsPath GetSelectionPath()
			{
				var path = new GraphicsPath();

				if (this.grid.gridSelection.HasSelectedRows)
				{
					for (var i = 0; i < grid.gridSelection.Rows.Length; i++)
					{
						var row = this.grid.gridSelection.Rows[i];
						if (row < 0 || row >= this.grid.NumberOfRows)
						{
							continue;
						}
						var y = this.grid.GetRowsHeight(0, row) + this.Bounds.Top;
						path.AddLine(Bounds.Left, y, Bounds.Right, y);
						path.AddLine(Bounds.Right, y, Bounds.Right,
							y += this.grid.ConversionService.VerticalLengthToDisplayUnits(this.grid.GridAdapter.RowHeights[row]));
						path.AddLine(Bounds.Left, y, Bounds.Right, y);
					}
				}
				if (this.grid.gridSelection.HasSelectedColumns)
				{
					for (var i = 0; i < this.grid.gridSelection.Columns.Length; i++)
					{
						var column = this.grid.gridSelection.Columns[i];
						if (column < 0 || column >= this.grid.NumberOfColumns)
						{
							continue;
						}
						var x = this.grid.GetColumnsWidth(0, column) + Bounds.Left;
						path.AddLine(x, Bounds.Top, x, Bounds.Bottom);
						path.AddLine(x, Bounds.Bottom, x = (x + this.grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[column])),
							Bounds.Bottom);
						path.AddLine(x, Bounds.Top, x, Bounds.Bottom);
					}
				}

				if (this.grid.gridSelection.HasSelectedCells)
				{
					for (var i = 0; i < grid.gridSelection.Cells.Length; i++)
					{
						var rect = this.grid.gridSelection.Cells[i].Bounds;
						rect.Offset(this.Bounds.Left, this.Bounds.Top);
						path.AddRectangle(rect);
					}
				}
				return path;
			}

			/// <summary>
			/// Draws the selection outline with the default colour, then draws a second, red
			/// outline around the error cells when the selection has any.
			/// </summary>
			public void DrawBorders(Graphics graphics)
			{
				using (Pen pen = GetSelectionPen(GridController.DefaultSelectionColor))
				{
					new GridBorderPainter(this, false).DrawBorders(graphics, pen);
				}
				if (this.grid.gridSelection.HasErrorCells)
				{
					using (Pen errorPen = GetSelectionPen(Color.Red))
					{
						new GridBorderPainter(this, true).DrawBorders(graphics, errorPen);
					}
				}
			}

			/// <summary>
			/// A point over a nested composite designer gives null, so the inner designer sets the
			/// cursor. A cell whose designer is a field selector decides through its own glyph.
			/// Otherwise the body's default cursor is used.
			/// </summary>
			public override Cursor GetHitTest(Point point)
			{
				var control = behavior.GetControlGlyphFromPoint(point);
				if (control != null && control.ComponentDesigner is IReportItemCompositeDesigner)
				{
					return null;
				}

				var cell = this.grid.GetCellFromPoint(point);
				if (cell != null)
				{
					ReportItemDesigner itemDesigner = cell.Designer;
					if (itemDesigner != null && itemDesigner is IFieldSelectorDesigner)
					{
						return itemDesigner.ControlGlyph.GetHitTest(point);
					}
				}
				return base.GetHitTest(point);
			}

			/// <summary>
			/// Walks down through nested grids under the point. It returns true when a plain cell's
			/// item is selected and is the object at that point, or when a nested grid's component
			/// is selected or has a cell selection. In either case this grid should not claim the
			/// selection gesture.
			/// </summary>
			private bool TestSubCellsSelected(Point point)
			{
				var mode = this.grid;
				var testValue = false;

				while (mode != null)
				{
					var cell = mode.GetCellFromPoint(point);
					if (cell == null)
					{
						break;
					}
					if (!(cell.Designer is IGridController))
					{
						// Check, if reportItem is selected and body hit test then prevent grid behavior
						if (mode.designer == null || mode.designer.SelectionService == null || cell.Designer.Component == null ||
						    !mode.designer.SelectionService.GetComponentSelected(cell.Designer.Component) ||
						    !Equals(this.GetObjectAtPoint(point), cell.Designer.Component))
						{
							break;
						}
						testValue = true;
						break;
					}

					var gridUi = ((IGridController) cell.Designer);
					if (gridUi.GridUI != null && gridUi.GridUI.designer != null && gridUi.GridUI.designer.SelectionService != null && cell.Designer.Component != null)
					{
						testValue = gridUi.GridUI.designer.SelectionService.GetComponentSelected(cell.Designer.Component) ||
									(gridUi.GridUI.gridSelection.Cells != null && gridUi.GridUI.gridSelection.Cells.Length != 0);
					}
					if (testValue)
					{
						break;
					}
					mode = gridUi.GridUI;
				}

				return testValue;
			}

			/// <summary>
			/// Descends to the innermost grid under the point and counts each level visited. At
			/// that grid it reports whether any other cell holding a grid has a nested selection. A
			/// count above 1 shows that at least one nested level was entered.
			/// </summary>
			private static bool TestNearestSubGridsHaveSelection(GridController gridUI, Point point, ref int count)
			{
				if (gridUI == null)
				{
					return false;
				}
				count++;
				var cell = gridUI.GetCellFromPoint(point);
				if (cell == null || cell.Designer == null)
				{
					return false;
				}
				if (cell.Designer is IGridController cellDesignerGrid && cellDesignerGrid.GridUI != null && cellDesignerGrid.GridUI != gridUI)
				{
					return TestNearestSubGridsHaveSelection(cellDesignerGrid.GridUI, point, ref count);
				}

				if (gridUI.GridAdapter == null)
				{
					return false;
				}
				foreach (TableCell2 innerCell in gridUI.GridAdapter.Cells)
				{
					if (innerCell == null || innerCell == cell || !(innerCell.Designer is IGridController) || !TestSubGridsHaveSelection(innerCell))
					{
						continue;
					}
					return true;
				}

				return false;
			}

			/// <summary>
			/// True when Shift is held, the point is over a cell, and no cell of this grid other
			/// than that one is selected.
			/// </summary>
			private static bool TestShiftBehavior(GridController gridUI, Point point)
			{
				if (Control.ModifierKeys != Keys.Shift || gridUI == null)
				{
					return false;
				}
				var cell = gridUI.GetCellFromPoint(point);
				if (cell == null || gridUI.GridAdapter == null || gridUI.GridAdapter.Cells == null)
				{
					return false;
				}
				foreach (TableCell2 innerCell in gridUI.GridAdapter.Cells)
				{
					if (innerCell == null || innerCell == cell)
					{
						continue;
					}

					if (gridUI.gridSelection.IsCellSelected(innerCell))
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Decides the selection cursor. Without Shift, a selection deeper in nested grids, or
			/// in a neighbouring nested grid, suppresses the cursor (null) so the inner grid keeps
			/// control. With Shift, the cursor is suppressed when TestShiftBehavior holds.
			/// </summary>
			internal override Cursor GetHitSelectionTest(Point point)
			{
				if (Control.ModifierKeys != Keys.Shift)
				{
					if (this.TestSubCellsSelected(point))
					{
						return null;
					}
					int count = 0;
					if (TestNearestSubGridsHaveSelection(this.grid, point, ref count) && 1 < count)
					{
						return null;
					}
				}
				else if (TestShiftBehavior(this.grid, point))
				{
					return null;
				}

				return base.GetHitTest(point);
			}

			/// <summary>
			/// Inside a subtotal cell, a point on the corner triangle returns the cell's designated
			/// item. Anywhere else in a cell, the cell's component is returned; outside all cells,
			/// the base lookup is used.
			/// </summary>
			internal override object GetObjectAtPoint(Point point)
			{
				var cell = this.grid.GetCellFromPoint(point);
				if (cell != null)
				{
					if (cell.CellDesignation == TableCell2.Designation.Subtotal)
					{
						var area = this.behavior.GetCellDesignatedArea(cell);
						var region = area;
						if (area != null && region.IsVisible(point))
						{
							return cell.DesignatedItem;
						}
					}
					return cell.Designer.Component;
				}

				return base.GetObjectAtPoint(point);
			}

			/// <summary>
			/// One pixel is added to the width and height so the frame line drawn on the right and
			/// bottom edges is not clipped.
			/// </summary>
			public override Rectangle ClipBounds
			{
				get
				{
					Rectangle clip = this.ControlBounds;
					clip.Width += 1;
					clip.Height += 1;
					return clip;
				}
			}

			/// <summary>
			/// When a fixed-size glyph exists, the body reports its fixed-size bounds instead of
			/// the designer's, and all drawing offsets built from Bounds follow it. ControlBounds
			/// keeps the base bounds.
			/// </summary>
			public override Rectangle Bounds => (grid == null || grid.FixedSizeGlyph == null)
					? base.Bounds
					: this.grid.FixedSizeGlyph.GetFixedSizeBounds(); 

			protected internal override Rectangle ControlBounds => base.Bounds;

			/// <summary>
			/// Draws the fixed-size frame first, then the body. Designated-cell decoration and
			/// background fill are skipped when only the selection is being painted.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				if (grid.FixedSizeGlyph != null)
				{
					grid.FixedSizeGlyph.RenderFixedSizeFrame(pe.Graphics);
				}
				base.Paint(pe);
				if (!this.PaintSelectionOnly(pe))
				{
					DecorateDesignatedCells(pe);
				}
			}

			public override Guid UIContext => this.grid.GridAdapter.GetUIContext();

			/// <summary>
			/// Adds a child designer for every cell in the adapter, in adapter order.
			/// </summary>
			private void InitializeCells()
			{
				foreach (var cell in this.grid.GridAdapter.Cells)
				{
					this.AddCellDesigner(cell);
				}
			}

			/// <summary>
			/// Cells without a designer are skipped. Otherwise the designer becomes a child
			/// control, gets its bounds from the column and row sizes, and then updates its own
			/// grid.
			/// </summary>
			private void AddCellDesigner(TableCell2 cell)
			{
				if (cell == null || cell.Designer == null)
				{
					return;
				}
				grid.designer.Controls.Add(cell.Designer);
				this.FixCellDesignerBounds(cell);
				cell.Designer.UpdateGrid();
			}

			/// <summary>
			/// Stores the cell's grid-relative pixel bounds on the cell and its designer, then sets
			/// the report item's size to the design size of its parent cell. Children that were
			/// left at zero pixels but have a nonzero design size are synchronised too.
			/// </summary>
			public void FixCellDesignerBounds(TableCell2 cell)
			{
				if (cell == null || cell.Designer == null)
				{
					return;
				}
				var itemDesigner = cell.Designer;
				cell.Bounds = this.GetCellBounds(cell);
				itemDesigner.Bounds = cell.Bounds;
				if (itemDesigner.Component is ReportItem reportItem)
				{
					Length width, height;

					itemDesigner.GetParentCellSize(out width, out height);
					reportItem.Width = width;
					reportItem.Height = height;
					EnsureChildrenSize(reportItem);
				}
			}

			/// <summary>
			/// Recursively resynchronises any child designer that has zero pixel width or height
			/// while its item has a nonzero length, so nested content appears after the cell has
			/// been resized.
			/// </summary>
			private static void EnsureChildrenSize(ReportItem reportItem)
			{
				if (reportItem == null || reportItem.Site == null || !(reportItem.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host) || !(host.GetDesigner(reportItem) is Control parent))
				{
					return;
				}
				foreach (var child in parent.Controls)
				{
					if (child is ReportItemDesigner childDesigner && childDesigner.ReportItem != null)
					{
						Length zero = Length.Zero;
						if (childDesigner.Width == 0 && childDesigner.ReportItem.Width != zero || childDesigner.Height == 0 && childDesigner.ReportItem.Height != zero)
						{
							childDesigner.SynchronizeWithComponent();
						}
						EnsureChildrenSize(childDesigner.ReportItem);
					}
				}
			}

			private Rectangle GetCellBounds(TableCell2 cell)
			{
				return this.grid.GetCellBounds(cell);
			}

			/// <summary>
			/// Converts a cell's grid-relative bounds into glyph coordinates by adding the body's
			/// top-left corner; for example a cell at (40,0) in a body at (100,50) draws at
			/// (140,50).
			/// </summary>
			public Rectangle GetCellDrawingBounds(TableCell2 cell)
			{
				Rectangle result = cell.Bounds;
				result.X += this.Bounds.Left;
				result.Y += this.Bounds.Top;
				return result;
			}
			
			/// <summary>
			/// Marks each designated cell that intersects the repaint area, then fills only the
			/// body area not covered by any cell with the background brush. The graphics state is
			/// saved and restored, so the clip change here does not leak into later painting.
			/// </summary>
			private void DecorateDesignatedCells(PaintEventArgs pe)
			{
				Rectangle cellBounds;
				Rectangle controlBounds = this.ControlBounds;
				Brush backgroundBrush = null;
				Region clip = null;
				var state = pe.Graphics.Save();
				try
				{
					for (var i = 0; i < this.grid.GridAdapter.Cells.Count; i++)
					{
						cellBounds = this.grid.GridAdapter.Cells[i].Bounds;
						cellBounds.X += controlBounds.Left;
						cellBounds.Y += controlBounds.Top;
						if (pe.ClipRectangle.IntersectsWith(cellBounds))
						{
							if (clip == null)
							{
								clip = new Region(cellBounds);
							}
							else
							{
								clip.Union(cellBounds);
							}

							if (this.grid.GridAdapter.Cells[i].CellDesignation != TableCell2.Designation.None)
							{
								this.behavior.DecorateCell(pe.Graphics, this.grid.GridAdapter.Cells[i]);
							}
						}
					}

					// Excluding the union of the visible cells from the clip leaves only the gaps
					// between cells for the fill.
					if (clip != null)
					{
						pe.Graphics.SetClip(clip, CombineMode.Exclude);
					}
					if (pe.Graphics.Clip.IsVisible(controlBounds))
					{
						backgroundBrush = GetCellBackgroundBrush();
						pe.Graphics.FillRectangle(backgroundBrush, controlBounds);
					}
				}
				finally
				{
					backgroundBrush?.Dispose();
					pe.Graphics.Restore(state);
				}
			}

			/// <summary>
			/// Adds snap points along every column and row boundary, at both ends of each boundary
			/// line. X and Y are cumulative twips offsets from the component's twips bounds. For
			/// columns of 1440 and 720 twips starting at 0, the left and right edges fall at 0/1440
			/// and 1440/2160.
			/// </summary>
			internal override IEnumerable<GlyphPoint> GetFixedPoints()
			{
				var zone = this.GetComponentBoundsAsTwips();
				var snapPoints = new List<GlyphPoint>(base.GetFixedPoints());
				var compDesigner = this.ComponentDesigner as ReportComponentDesigner;
				var left = zone.Left;
				Length width = Length.Zero, height = Length.Zero, componentLeft = Length.Zero, componentTop = Length.Zero;
				for (int i = 0; i < this.grid.NumberOfColumns; i++)
				{
					width = this.grid.GetColumnsWidthLength(i, 1);
					GlyphPoint leftBeginPoint = new GlyphPoint(SnapLineType.BoundLeft, new PointF(left, zone.Top), HitTestPoints.HitNull)
					{
						ComponentLeft = componentLeft,
						ComponentTop = Length.FromTwips(zone.Top, componentLeft.OriginalUnit),
						ComponentBottom = Length.FromTwips(zone.Bottom, componentLeft.OriginalUnit),
						ComponentRight = componentLeft + width
					};
					snapPoints.Add(DesignerUtils.SetColumnItemSize(leftBeginPoint, compDesigner));
					GlyphPoint leftEndPoint = new GlyphPoint(SnapLineType.BoundLeft, new PointF(left, zone.Bottom), HitTestPoints.HitNull)
					{
						ComponentLeft = componentLeft,
						ComponentTop = Length.FromTwips(zone.Top, componentLeft.OriginalUnit),
						ComponentBottom = Length.FromTwips(zone.Bottom, componentLeft.OriginalUnit),
						ComponentRight = componentLeft + width
					};
					snapPoints.Add(DesignerUtils.SetColumnItemSize(leftEndPoint, compDesigner));
					// The running twips offset advances by the column width before the right-edge
					// points are built, so they sit at the column's far edge.
					left += width.ToTwips();
					GlyphPoint rightBeginPoint = new GlyphPoint(SnapLineType.BoundRight, new PointF(left, zone.Top), HitTestPoints.HitNull)
					{
						ComponentLeft = componentLeft,
						ComponentTop = Length.FromTwips(zone.Top, componentLeft.OriginalUnit),
						ComponentBottom = Length.FromTwips(zone.Bottom, componentLeft.OriginalUnit),
						ComponentRight = componentLeft + width
					};
					snapPoints.Add(DesignerUtils.SetColumnItemSize(rightBeginPoint, compDesigner));
					GlyphPoint rightEndPoint = new GlyphPoint(SnapLineType.BoundRight, new PointF(left, zone.Bottom), HitTestPoints.HitNull)
					{
						ComponentLeft = componentLeft,
						ComponentTop = Length.FromTwips(zone.Top, componentLeft.OriginalUnit),
						ComponentBottom = Length.FromTwips(zone.Bottom, componentLeft.OriginalUnit),
						ComponentRight = componentLeft + width
					};
					snapPoints.Add(DesignerUtils.SetColumnItemSize(rightEndPoint, compDesigner));
					componentLeft += width;
				}

				// Rows repeat the column pass vertically, and componentTop accumulates each row's
				// height in design units.
				var top = zone.Top;
				for (var i = 0; i < this.grid.NumberOfRows; i++)
				{
					height = this.grid.GetRowsHeightLength(i, 1);
					GlyphPoint topBeginPoint = new GlyphPoint(SnapLineType.BoundTop, new PointF(zone.Left, top), HitTestPoints.HitNull)
					{
						ComponentLeft = Length.FromTwips(zone.Left, componentTop.OriginalUnit),
						ComponentTop = componentTop,
						ComponentBottom = componentTop + height,
						ComponentRight = Length.FromTwips(zone.Right, componentTop.OriginalUnit)
					};
					snapPoints.Add(DesignerUtils.SetRowItemSize(topBeginPoint, compDesigner));
					GlyphPoint topEndPoint = new GlyphPoint(SnapLineType.BoundTop, new PointF(zone.Left, top), HitTestPoints.HitNull)
					{
						ComponentLeft = Length.FromTwips(zone.Left, componentTop.OriginalUnit),
						ComponentTop = componentTop,
						ComponentBottom = componentTop + height,
						ComponentRight = Length.FromTwips(zone.Right, componentTop.OriginalUnit)
					};
					snapPoints.Add(DesignerUtils.SetRowItemSize(topEndPoint, compDesigner));
					top += this.grid.GetRowsHeightLength(i, 1).ToTwips();
					GlyphPoint bottomBeginPoint = new GlyphPoint(SnapLineType.BoundBottom, new PointF(zone.Left, top), HitTestPoints.HitNull)
					{
						ComponentLeft = Length.FromTwips(zone.Left, componentTop.OriginalUnit),
						ComponentTop = componentTop,
						ComponentBottom = componentTop + height,
						ComponentRight = Length.FromTwips(zone.Right, componentTop.OriginalUnit)
					};
					snapPoints.Add(DesignerUtils.SetRowItemSize(bottomBeginPoint, compDesigner));
					GlyphPoint bottomEndPoint = new GlyphPoint(SnapLineType.BoundBottom, new PointF(zone.Right, top), HitTestPoints.HitNull)
					{
						ComponentLeft = Length.FromTwips(zone.Left, componentTop.OriginalUnit),
						ComponentTop = componentTop,
						ComponentBottom = componentTop + height,
						ComponentRight = Length.FromTwips(zone.Right, componentTop.OriginalUnit)
					};
					snapPoints.Add(DesignerUtils.SetRowItemSize(bottomEndPoint, compDesigner));
					componentTop += height;
				}
				return snapPoints.AsReadOnly();
			}

			/// <summary>
			/// Turns the selection into per-unit-cell border pieces and draws only the outer edges
			/// of each selected block, so adjacent selected cells share no inner line.
			/// </summary>
			internal sealed class GridBorderPainter
			{
				private readonly GridBodyGlyph bodyGlyph;
				private System.Collections.Generic.List<BorderElement> selectionElements;

				public GridBorderPainter(GridBodyGlyph bodyGlyph, bool isErrorBorders)
				{
					this.bodyGlyph = bodyGlyph;
					this.Initialize(isErrorBorders);
				}

				public void DrawBorders(Graphics graphics, Pen pen)
				{
					foreach (BorderElement element in this.selectionElements)
					{
						element.Draw(graphics, pen);
					}
				}

				/// <summary>
				/// Collects unit cells either from the error cells only, or from the selected rows,
				/// columns and cells. Adjacency is then computed for every element against all the
				/// others.
				/// </summary>
				private void Initialize(bool isErrorBorders)
				{
					this.selectionElements = new System.Collections.Generic.List<BorderElement>();
					if (isErrorBorders)
					{
						if (this.bodyGlyph.grid.gridSelection.HasErrorCells)
						{
							foreach (TableCell2 cell in this.bodyGlyph.grid.gridSelection.ErrorCells)
							{
								this.AddCell(cell);
							}
						}
					}
					else
					{
						if (this.bodyGlyph.grid.gridSelection.HasSelectedRows)
						{
							foreach (int row in this.bodyGlyph.grid.gridSelection.Rows)
							{
								this.AddRow(row);
							}
						}
						if (this.bodyGlyph.grid.gridSelection.HasSelectedColumns)
						{
							foreach (int column in this.bodyGlyph.grid.gridSelection.Columns)
							{
								this.AddColumn(column);
							}
						}
						if (this.bodyGlyph.grid.gridSelection.HasSelectedCells)
						{
							foreach (TableCell2 cell in this.bodyGlyph.grid.gridSelection.Cells)
							{
								this.AddCell(cell);
							}
						}
					}
					foreach (BorderElement element in this.selectionElements)
					{
						this.GetAdjacent(element);
					}
				}

				/// <summary>
				/// Adds one element per column of the row. The element at column 0 is created with
				/// its left side marked adjacent, so no left line is drawn at the grid's first
				/// column.
				/// </summary>
				private void AddRow(int row)
				{
					this.AddElement(new BorderElement(this.bodyGlyph, row, 0, true, false, false, false));
					int columnIndex = 1;
					while (columnIndex < this.bodyGlyph.grid.GridAdapter.ColumnWidths.Count)
					{
						this.AddElement(new BorderElement(this.bodyGlyph, row, columnIndex));
						columnIndex++;
					}
				}

				/// <summary>
				/// Adds one element per row of the column. The element at row 0 is created with its
				/// top side marked adjacent, so no top line is drawn on the grid's first row.
				/// </summary>
				private void AddColumn(int column)
				{
					this.AddElement(new BorderElement(this.bodyGlyph, 0, column, false, true, false, false));
					int rowIndex = 1;
					while (rowIndex < this.bodyGlyph.grid.GridAdapter.RowHeights.Count)
					{
						this.AddElement(new BorderElement(this.bodyGlyph, rowIndex, column));
						rowIndex++;
					}
				}

				/// <summary>
				/// Expands a merged cell into one element per unit cell it spans; a cell covering
				/// rows 1..2 and columns 0..1 adds four elements.
				/// </summary>
				private void AddCell(TableCell2 cell)
				{
					int rowIndex = cell.FirstRow;
					while (rowIndex <= cell.LastRow)
					{
						for (int columnIndex = cell.FirstColumn; columnIndex <= cell.LastColumn; columnIndex++)
						{
							this.AddElement(new BorderElement(this.bodyGlyph, rowIndex, columnIndex));
						}
						rowIndex++;
					}
				}

				/// <summary>
				/// An element for a row and column that is already listed is merged by OR-ing its
				/// adjacency flags into the existing one, so each unit cell appears once.
				/// </summary>
				private void AddElement(BorderElement element)
				{
					if (this.selectionElements.Contains(element))
					{
						return;
					}
					foreach (BorderElement selectionElement in this.selectionElements)
					{
						if (selectionElement.Row != element.Row)
						{
							continue;
						}
						if (selectionElement.Column != element.Column)
						{
							continue;
						}
						if (element.AdjacentLeft)
						{
							selectionElement.AdjacentLeft = true;
						}
						if (element.AdjacentTop)
						{
							selectionElement.AdjacentTop = true;
						}
						if (element.AdjacentRight)
						{
							selectionElement.AdjacentRight = true;
						}
						if (element.AdjacentBottom)
						{
							selectionElement.AdjacentBottom = true;
						}

						return;
					}
					this.selectionElements.Add(element);
				}

				/// <summary>
				/// Sets each side flag when another element sits directly on that side. With
				/// elements (0,0) and (0,1), the first gets AdjacentRight and the second
				/// AdjacentLeft, so the line between them is not drawn.
				/// </summary>
				private void GetAdjacent(BorderElement elementToTest)
				{
					foreach (BorderElement element in this.selectionElements)
					{
						if (elementToTest == element)
						{
							continue;
						}
						if (elementToTest.Row == element.Row)
						{
							if (elementToTest.Column == element.Column + 1)
							{
								elementToTest.AdjacentLeft = true;
							}
						}
						if (elementToTest.Row == element.Row && elementToTest.Column == element.Column - 1)
						{
							elementToTest.AdjacentRight = true;
						}
						if (elementToTest.Column == element.Column && elementToTest.Row == element.Row + 1)
						{
							elementToTest.AdjacentTop = true;
						}
						if (elementToTest.Column == element.Column && elementToTest.Row == element.Row - 1)
						{
							elementToTest.AdjacentBottom = true;
						}
					}
				}

				/// <summary>
				/// One selected unit cell with flags telling which of its four sides touch another
				/// selected unit, so that side's line is skipped.
				/// </summary>
				internal sealed class BorderElement
				{
					private readonly int row;
					private readonly int column;
					private readonly GridBodyGlyph bodyGlyph;
					private bool adjacentLeft, adjacentTop, adjacentRight, adjacentBottom;

					public BorderElement(GridBodyGlyph bodyGlyph, int row, int column) : this(bodyGlyph, row, column, false, false, false, false)
					{
					}

					public BorderElement(GridBodyGlyph bodyGlyph, int row, int column, bool adjacentLeft, bool adjacentTop, bool adjacentRight, bool adjacentBottom)
					{
						this.bodyGlyph = bodyGlyph;
						this.row = row;
						this.column = column;
						this.adjacentLeft = adjacentLeft;
						this.adjacentTop = adjacentTop;
						this.adjacentRight = adjacentRight;
						this.adjacentBottom = adjacentBottom;
					}

					public bool AdjacentLeft {
						get => this.adjacentLeft;
						set => this.adjacentLeft = value;
					}

					public bool AdjacentTop {
						get => this.adjacentTop;
						set => this.adjacentTop = value;
					}

					public bool AdjacentRight {
						get => this.adjacentRight;
						set => this.adjacentRight = value;
					}

					public bool AdjacentBottom {
						get => this.adjacentBottom;
						set => this.adjacentBottom = value;
					}

					public int Row => this.row;

					public int Column => this.column;

					/// <summary>
					/// Pixel position is the sum of the preceding column widths and row heights
					/// plus the body's top-left corner. Size is the single column and row, and only
					/// sides not flagged adjacent are drawn.
					/// </summary>
					public void Draw(Graphics graphics, Pen pen)
					{
						var left = (this.Column > 0 ? this.bodyGlyph.grid.GetColumnsWidth(0, this.Column) : 0) + this.bodyGlyph.Bounds.Left;
						var top = (this.Row > 0 ? this.bodyGlyph.grid.GetRowsHeight(0, this.Row) : 0) + this.bodyGlyph.Bounds.Top;
						var height = this.bodyGlyph.grid.GetRowsHeight(this.Row, 1);
						var width = this.bodyGlyph.grid.GetColumnsWidth(this.Column, 1);
						if (!this.AdjacentLeft)
						{
							graphics.DrawLine(pen, left, top, left, top + height);
						}
						if (!this.AdjacentTop)
						{
							graphics.DrawLine(pen, left, top, left + width, top);
						}
						if (!this.AdjacentRight)
						{
							graphics.DrawLine(pen, left + width, top, left + width, top + height);
						}
						if (!this.AdjacentBottom)
						{
							graphics.DrawLine(pen, left, top + height, left + width, top + height);
						}
					}
				}
			}
		}

		/// <summary>
		/// Small raised square filling the corner where the row and column header strips meet,
		/// above and to the left of the grid.
		/// </summary>
		private sealed class CornerGlyph : Glyph
		{
			private readonly GridController grid;

			public CornerGlyph(GridController grid) : base(new DefaultControlBehavior())
			{
				this.grid = grid;
			}

			/// <summary>
			/// A square of the header thickness placed just above and to the left of the designer's
			/// position in adorner window coordinates.
			/// </summary>
			public override Rectangle Bounds {
				get
				{
					if (this.grid.designer as Component == null)
					{
						return new Rectangle();
					}
					var headerBounds = new Rectangle(0, 0, grid.headerAdornerWidth, grid.headerAdornerHeight);
					headerBounds.Location = grid.designer.BehaviorService.ControlToAdornerWindow(grid.designer);
					headerBounds.X -= grid.headerAdornerWidth;
					headerBounds.Y -= grid.headerAdornerHeight;

					return headerBounds;
				}
			}

			public override Control ComponentDesigner => this.grid.designer;

			public override IComponent Component => this.grid.designer.Component;

			public override Cursor GetHitTest(Point p)
			{
				return this.Bounds.Contains(p) ? this.Behavior.Cursor : null;
			}

			public override void Paint(PaintEventArgs pe)
			{
				if (pe == null || pe.Graphics == null)
				{
					return;
				}
				var renderer = new ControlRendering(Component.Site, null);
				renderer.DrawHorizontalConvexRectangle(this.Bounds, pe.Graphics);
			}
		}

		/// <summary>
		/// Header strip above the grid. It draws one raised or pressed block per column, reports
		/// column or boundary hits for selection and resizing, and remembers at each paint whether
		/// any column was shown selected.
		/// </summary>
		private sealed class ColumnHeaderGlyph : Glyph
		{
			private readonly GridController grid;
			private bool hasSelectedColumns;

			public ColumnHeaderGlyph(GridController grid) : base(grid.Behavior)
			{
				this.grid = grid;
			}

			public override Rectangle Bounds {
				get
				{
					if (this.grid.designer as Component == null)
					{
						return new Rectangle();
					}
					var headerBounds = new Rectangle(0, 0, this.grid.designer.Width, grid.headerAdornerHeight);
					headerBounds.Location = grid.designer.BehaviorService.ControlToAdornerWindow(grid.designer);
					headerBounds.Y -= grid.headerAdornerHeight;

					return headerBounds;
				}
			}

			public override Control ComponentDesigner => this.grid.designer;

			public override IComponent Component => this.grid.designer.Component;

			/// <summary>
			/// On a column boundary the cursor becomes a horizontal resize cursor when the adapter
			/// allows sizing that column. The last column of a grid nested in another grid never
			/// shows it. Elsewhere in the strip the behavior's cursor is used, and outside the
			/// strip null.
			/// </summary>
			public override Cursor GetHitTest(Point p)
			{
				if (this.Bounds.Contains(p))
				{
					int drawingColumn = this.GetColumnBoundFromPoint(p);
					//if column is last in outer grid and parent of the grid is grid itself.
					bool isNoSizeColumn = drawingColumn == this.grid.NumberOfColumns - 1 && this.grid.designer.IsParentGrid;
					if (0 <= drawingColumn && this.grid.GridAdapter.CanSizeColumn(drawingColumn) && !isNoSizeColumn)
					{
						return Cursors.SizeWE;
					}
					return this.Behavior.Cursor;
				}
				return null;
			}
			
			/// <summary>
			/// Columns that convert to zero or negative pixels are skipped. hasSelectedColumns is
			/// reset and recomputed on every paint, which AddHeaderAdorner later reads.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				hasSelectedColumns = false;
				if (this.grid.GridAdapter == null)
				{
					return;
				}
				int columnPixelTopOffset = this.Bounds.Left;
				var renderer = new ControlRendering(Component.Site, null);
				for (int i = 0; i < this.grid.NumberOfColumns; i++)
				{
					int columnPixelWidht = this.grid.ConversionService.HorizontalLengthToDisplayUnits(this.grid.GridAdapter.ColumnWidths[i]);
					if (columnPixelWidht <= 0)
					{
						continue;
					}
					var headerBounds = new Rectangle(columnPixelTopOffset, this.Bounds.Top, columnPixelWidht, this.Bounds.Height);
					var isSelectedColumn = this.grid.gridSelection.IsColumnSelected(i);
					if (isSelectedColumn)
					{
						renderer.DrawHorizontalConcaveRectangle(headerBounds, pe.Graphics);
					}
					else
					{
						renderer.DrawHorizontalConvexRectangle(headerBounds, pe.Graphics);
					}
					if (isSelectedColumn)
					{
						hasSelectedColumns = true;
					}

					columnPixelTopOffset += columnPixelWidht;
				}
			}

			/// <summary>
			/// A boundary hit returns the component of the column left of that boundary, a column
			/// hit returns that column's component, and any other point returns the grid component.
			/// </summary>
			internal override object GetObjectAtPoint(Point point)
			{
				var index = this.GetColumnBoundFromPoint(point);
				if (index < 0)
				{
					index = this.GetColumnFromPoint(point);
				}

				if (index < 0)
				{
					return this.Component;
				}
				return this.grid.GridAdapter.GetComponentForColumn(index);
			}
			public override Guid UIContext => this.grid.GridAdapter.GetUIContext();

			internal int GetColumnFromPoint(Point point)
			{
				var left = this.Bounds.Left;
				for (var i = 0; i < this.grid.NumberOfColumns; i++)
				{
					var width = this.grid.ConversionService.HorizontalLengthToDisplayUnits(this.grid.GridAdapter.ColumnWidths[i]);
					var bounds = new Rectangle(left, this.Bounds.Top, width, this.Bounds.Height);
					if (bounds.Contains(point))
					{
						return i;
					}
					left += width;
				}

				return NullRowColumnIndex;
			}

			/// <summary>
			/// Index of the column whose right edge lies under the point, within half the hit-test
			/// width. With the strip starting at 100, columns of 40 and 60 pixels and a width of 4,
			/// column 0 matches x 138..141 and column 1 matches x 198..201.
			/// </summary>
			internal int GetColumnBoundFromPoint(Point point)
			{
				var left = this.Bounds.Left;
				for (var i = 0; i < this.grid.NumberOfColumns; i++)
				{
					var width = this.grid.ConversionService.HorizontalLengthToDisplayUnits(this.grid.GridAdapter.ColumnWidths[i]);
					left += width;
					var bounds = new Rectangle(left - GridBoundaryHitTestSize.Width / 2, this.Bounds.Top, GridBoundaryHitTestSize.Width, this.Bounds.Height);
					if (bounds.Contains(point))
					{
						return i;
					}
				}

				return NullRowColumnIndex;
			}

			public bool HasSelectedColumns => hasSelectedColumns;
		}

		/// <summary>
		/// Header strip to the left of the grid. It draws one block per row, plus an optional
		/// centred image and caption from the adapter, and reports row or boundary hits for
		/// selection and resizing.
		/// </summary>
		private sealed class RowHeaderGlyph : Glyph
		{
			private const string FontName = "Tahoma";
			private const int FontSize = 6;

			private bool hasSelectedRows;
			private readonly GridController grid;

			public RowHeaderGlyph(GridController grid) : base(grid.Behavior)
			{
				this.grid = grid;
			}

			public override Rectangle Bounds {
				get
				{
					if (this.grid.designer as Component == null)
					{
						return new Rectangle();
					}
					var headerBounds = new Rectangle(0, 0, this.grid.headerAdornerWidth, this.grid.designer.Height);
					headerBounds.Location = this.grid.designer.BehaviorService.ControlToAdornerWindow(this.grid.designer);
					headerBounds.X -= this.grid.headerAdornerWidth;

					return headerBounds;
				}
			}

			public override Control ComponentDesigner => this.grid.designer;

			public override IComponent Component => this.grid.designer.Component;

			public override Cursor GetHitTest(Point p)
			{
				if (this.Bounds.Contains(p))
				{
					int drawingRow = this.GetRowBoundFromPoint(p);
					//if row is last in outer grid and parent of the grid is grid itself.
					bool isNoSizeRow = drawingRow == this.grid.NumberOfRows - 1 && this.grid.designer.IsParentGrid;
					if (0 <= drawingRow && this.grid.GridAdapter.CanSizeRow(drawingRow) && !isNoSizeRow)
					{
						return Cursors.SizeNS;
					}
					return this.Behavior.Cursor;
				}
				return null;
			}

			/// <summary>
			/// The font is created only when a caption is drawn and is disposed in finally. A row's
			/// image is still considered even when the row is too short to get a header block.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				hasSelectedRows = false;
				if (grid.GridAdapter == null)
				{
					return;
				}
				var rowPixelTopOffset = this.Bounds.Top;
				Font font = null;
				var renderer = new ControlRendering(Component.Site, null);
				try 
				{
					for (int i = 0; i < grid.NumberOfRows; i++)
					{
						var rowHeader = this.grid.GridAdapter.GetRowHeaderImage(i);
						var rowPixelHeight = this.grid.ConversionService.VerticalLengthToDisplayUnits(this.grid.GridAdapter.RowHeights[i]);
						var isRowSelected = this.grid.gridSelection.IsRowSelected(i);
						if (rowPixelHeight > 0)
						{
							var headerBounds = new Rectangle(this.Bounds.Left, rowPixelTopOffset, this.Bounds.Width, rowPixelHeight);
							if (isRowSelected)
							{
								renderer.DrawVerticalConcaveRectangle(headerBounds, pe.Graphics);
							}
							else
							{
								renderer.DrawVerticalConvexRectangle(headerBounds, pe.Graphics);
							}
						}

						if (rowHeader.Image != null)
						{
							// The image is centred in the row's header block. With a 20-pixel
							// strip, a 16×16 image and a 30-pixel row at top 100, it lands at x
							// Left+2 and y 107. It is cropped at the strip's right edge and drawn
							// only when the row is taller than the image.
							var imageBounds = new Rectangle(this.Bounds.Left + (this.Bounds.Width - rowHeader.Image.Width) / 2,
								rowPixelTopOffset + (rowPixelHeight - rowHeader.Image.Height) / 2,
								rowHeader.Image.Width, rowHeader.Image.Height);
							if (imageBounds.Right > this.Bounds.Right)
							{
								imageBounds.Width = Math.Max(0, this.Bounds.Right - imageBounds.Left);
							}
							if (rowPixelHeight > rowHeader.Image.Height)
							{
								pe.Graphics.DrawImage(rowHeader.Image, imageBounds);
							}

							// The caption starts a third of the way across the image area, at the
							// top of it for RightTop and a quarter of the way down otherwise.
							if (rowHeader.TextPosition != HeaderImageInfo.CombineTextPosition.Disabled && 0 < rowHeader.Text.Length)
							{
								if (font == null)
								{
									font = new Font(FontName, FontSize);
								}
								var stringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
								if (stringFormat != null)
								{
									stringFormat.LineAlignment = StringAlignment.Near;
									stringFormat.Alignment = StringAlignment.Near;
								}

								imageBounds.Y = rowHeader.TextPosition == HeaderImageInfo.CombineTextPosition.RightTop ? imageBounds.Top : imageBounds.Top + imageBounds.Height / 4;
								imageBounds.X = imageBounds.Left + imageBounds.Width / 3;

								pe.Graphics.DrawString(rowHeader.Text, font, SystemBrushes.ControlText, imageBounds, stringFormat);
							}
						}
						if (isRowSelected)
						{
							hasSelectedRows = true;
						}

						rowPixelTopOffset += rowPixelHeight;
					}
				}
				finally
				{
					font?.Dispose();
				}
			}

			/// <summary>
			/// Row whose pixel band contains the point, counted from the strip's top;
			/// NullRowColumnIndex when below the last row.
			/// </summary>
			internal int GetRowFromPoint(Point point)
			{
				var top = this.Bounds.Top;
				for (var i = 0; i < this.grid.NumberOfRows; i++)
				{
					var height = this.grid.ConversionService.VerticalLengthToDisplayUnits(this.grid.GridAdapter.RowHeights[i]);
					var bounds = new Rectangle(this.Bounds.Left, top, this.Bounds.Width, height);
					if (bounds.Contains(point))
					{
						return i;
					}
					top += height;
				}

				return NullRowColumnIndex;
			}

			/// <summary>
			/// Row whose bottom edge lies under the point, within half the hit-test height,
			/// matching GetColumnBoundFromPoint on the vertical axis.
			/// </summary>
			internal int GetRowBoundFromPoint(Point point)
			{
				var top = this.Bounds.Top;
				for (var i = 0; i < this.grid.NumberOfRows; i++)
				{
					var height = this.grid.ConversionService.VerticalLengthToDisplayUnits(this.grid.GridAdapter.RowHeights[i]);
					top += height;
					var bounds = new Rectangle(this.Bounds.Left, top - GridBoundaryHitTestSize.Height / 2, this.Bounds.Width, GridBoundaryHitTestSize.Height);
					if (bounds.Contains(point))
					{
						return i;
					}
				}

				return NullRowColumnIndex;
			}

			/// <summary>
			/// A boundary hit returns the component of the row above that boundary, a row hit that
			/// row's component, and otherwise the grid component.
			/// </summary>
			internal override object GetObjectAtPoint(Point point)
			{
				var index = this.GetRowBoundFromPoint(point);
				if (index < 0)
				{
					index = this.GetRowFromPoint(point);
				}

				if (index < 0)
				{
					return this.Component;
				}
				return this.grid.GridAdapter.GetComponentForRow(index);
			}

			public override Guid UIContext => this.grid.GridAdapter.GetUIContext();

			public bool HasSelectedRows => hasSelectedRows;
		}

		/// <summary>
		/// Covers the grid body, takes no hit tests, and paints the selection outlines through the
		/// body glyph. It is visible only while the selection adorner is inserted.
		/// </summary>
		private sealed class SelectionGlyph : Glyph
		{
			private readonly GridController _grid;

			public SelectionGlyph(GridController grid) : base(grid.Behavior)
			{
				_grid = grid;
			}

			public override Rectangle Bounds
			{
				get
				{
					if (_grid.designer != null)
					{
						return new Rectangle(0, 0, _grid.designer.Width, _grid.designer.Height) { Location = _grid.designer.BehaviorService.ControlToAdornerWindow(_grid.designer)};
					}

					return new Rectangle();
				}
			}

			public override Control ComponentDesigner => _grid.designer;

			public override IComponent Component => _grid.designer.Component;

			public override Guid UIContext => _grid.GridAdapter.GetUIContext();

			public override Cursor GetHitTest(Point point) => null;

			public override void Paint(PaintEventArgs pe)
			{
				_grid.controlGlyph.DrawBorders(pe.Graphics);
			}
		}

		/// <summary>
		/// Shared input handler for the body and header glyphs: click and drag selection of cells,
		/// rows and columns, header resizing inside one transaction, drops from the data and
		/// toolbox panels, arrow-key navigation and subtotal decoration.
		/// </summary>
		private sealed class GridBehavior : DefaultControlBehavior
		{
			private readonly GridController grid;
			/// <summary>
			/// Indices of the rows or columns selected when a header resize began. Every resize
			/// step spreads its size change across them.
			/// </summary>
			private int[] trackedElements;
			private int _startColumn = NullRowColumnIndex;
			private int _startRow = NullRowColumnIndex;
			private Point _mouseOldLoc;
			private int _lastColumn = NullRowColumnIndex;
			private int _lastRow = NullRowColumnIndex;
			/// <summary>
			/// Anchor cell for Shift range selection. It is cleared when the grid designer loses
			/// focus, so the next click starts a new anchor.
			/// </summary>
			private TableCell2 _startCell;
			/// <summary>
			/// Selection captured at mouse-down. It is added back during a drag without Shift, so
			/// Ctrl-style dragging keeps the earlier items; it is cleared at mouse-up.
			/// </summary>
			private ICollection _prevSelectedCells;
			private TableCell2 _lastCell;
			/// <summary>
			/// True once ResizeGridElement has opened a transaction for a header drag;
			/// ResizeComponent closes it and clears the flag in its finally block.
			/// </summary>
			private bool _transactionStarted;

			public GridBehavior(GridController gridInput)
			{
				this.grid = gridInput;
				if (this.grid == null)
				{
					throw new ArgumentNullException(nameof(gridInput));
				}

				if (this.grid != null)
				{
					this.grid.designer.Leave += this.GridDesignerOnLeaveHandler;
				}
			}

			private void GridDesignerOnLeaveHandler(object sender, EventArgs e)
			{
				this._startCell = null;
			}

			/// <summary>
			/// Returns the report items of all cells lying fully inside the bounding box of the two
			/// cells, followed by the extra items given. With start at (row 0, column 0) and end at
			/// (row 1, column 2), a cell spanning columns 2..3 is left out.
			/// </summary>
			private object[] GetIntermediateCells(TableCell2 startCell, TableCell2 endCell, ICollection selectedItems)
			{
				var itemsInRange = new List<object>();

				if(startCell != null && endCell != null)
				{
					var leftBound = Math.Min(startCell.FirstColumn, endCell.FirstColumn);
					var rightBound = Math.Max(startCell.LastColumn, endCell.LastColumn);
					var topBound = Math.Min(startCell.FirstRow, endCell.FirstRow);
					var bottomBound = Math.Max(startCell.LastRow, endCell.LastRow);
					foreach (var cell in this.grid.GridAdapter.Cells)
					{
						if (cell.FirstRow < topBound || cell.LastRow > bottomBound || cell.FirstColumn < leftBound || cell.LastColumn > rightBound)
						{
							continue;
						}

						itemsInRange.Add(cell.Designer.ReportItem);
					}
				}

				if (selectedItems != null)
				{
					foreach (IComponent item in selectedItems)
					{
						itemsInRange.Add(item);
					}
				}

				return itemsInRange.ToArray();
			}

			/// <summary>
			/// Components of every row or column between the two indices inclusive, in ascending
			/// order whatever the drag direction. An empty array is returned when either index is
			/// NullRowColumnIndex.
			/// </summary>
			private object[] GetGridRowColumnsFromInterval(int start, int end, bool isColumn)
			{
				var itemsInRange = new List<object>();

				if (start > NullRowColumnIndex)
				{
					if (end > NullRowColumnIndex)
					{
						var leftBound = Math.Min(start, end);
						var rightBound = Math.Max(start, end);

						for (var i = leftBound; i <= rightBound; i++)
						{
							itemsInRange.Add(isColumn ? this.grid.GridAdapter.GetComponentForColumn(i) : this.grid.GridAdapter.GetComponentForRow(i));
						}
					}
				}

				return itemsInRange.ToArray();
			}

			/// <summary>
			/// When a header drag starts, the currently selected rows or columns are captured as
			/// the elements the resize will apply to.
			/// </summary>
			internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs captureEvent)
			{
				if (IsHeaderGlyph(glyph))
				{
					var selection = this.grid.GridAdapter.GetSelection();
					if (glyph is RowHeaderGlyph)
					{
						this.trackedElements = selection.Rows;
					}
					else
					{
						this.trackedElements = selection.Columns;
					}
				}
				base.OnMouseSizeCapture(glyph, captureEvent);
			}

			/// <summary>
			/// Hides the field selector of every other cell, then updates the anchor and the
			/// selection for a left click before passing the press to the clicked cell's own
			/// behavior. A cell holding a nested grid is left to this behavior's base handling.
			/// </summary>
			public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
			{
				var cell = this.grid.GetCellFromPoint(mouseLoc);
				CollectionExtensions2.ForEach(
					this.grid.GridAdapter.Cells.Where(c => c != cell).Select(c => c.Designer).OfType<IFieldSelectorDesigner>(),
					c => c.ShowFieldSelector = false);
				if (button == MouseButtons.Left)
				{
					var column = this.grid.GetColumnFromPoint(g, mouseLoc);
					var row = this.grid.GetRowFromPoint(g, mouseLoc);
					this._mouseOldLoc = mouseLoc;
					bool shiftCtrlKeyPressed = Control.ModifierKeys == Keys.Shift;
					bool ctrlKeyPressed = Control.ModifierKeys == Keys.Control;
					// A Shift click keeps the existing anchor, so the range extends from it; any
					// other click makes the clicked cell the new anchor.
					this._startCell = !shiftCtrlKeyPressed || this._startCell == null ? cell : this._startCell;
					this._startColumn = this.CanChangeStartColumnRow(this._startColumn) ? column : NullRowColumnIndex;
					this._startRow = this.CanChangeStartColumnRow(this._startRow) ? row : NullRowColumnIndex;

					if (shiftCtrlKeyPressed)
					{
						this.grid.designer.SelectionService.SetSelectedComponents(this.GetIntermediateCells(this._startCell, cell, null), SelectionTypes.Replace);
					}

					// A plain click selects the anchor cell's item, unless it is a subtotal cell,
					// whose designated item is resolved through GetObjectAtPoint instead.
					if (!ctrlKeyPressed && !shiftCtrlKeyPressed)
					{
						if (this._startCell !=null && this._startCell.CellDesignation != TableCell2.Designation.Subtotal)
						{
							this.grid.designer.SelectionService.SetSelectedComponents(new object[] { this._startCell.Designer.ReportItem });
						}		
					}

					this._prevSelectedCells = this.grid.designer.SelectionService.GetSelectedComponents();
				}

				if (cell != null)
				{
					var designer = cell.Designer;
					if (designer?.ControlGlyph?.Behavior != null && !(designer.ControlGlyph.ComponentDesigner is IGridController))
					{
						return designer.ControlGlyph.Behavior.OnMouseDown(designer.ControlGlyph, button, mouseLoc);
					}
				}

				return base.OnMouseDown(g, button, mouseLoc);
			}

			/// <summary>
			/// Without Shift or Ctrl the start index always follows the click. With a modifier it
			/// is kept only when one is already set and at most one component is selected;
			/// otherwise it becomes NullRowColumnIndex.
			/// </summary>
			private bool CanChangeStartColumnRow(int current)
				=> (Control.ModifierKeys != Keys.Shift && Control.ModifierKeys != Keys.Control) ||
				   (current != NullRowColumnIndex && this.grid.designer.SelectionService.SelectionCount <= 1);

			/// <summary>
			/// Processes, in order, a cell-range drag, hover enter and leave for field-selector
			/// cells, a header drag across columns or rows, and a header resize. The first branch
			/// that acts returns true.
			/// </summary>
			public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLoc)
			{
				var cell = this.grid.GetCellFromPoint(mouseLoc);
				if (cell != null && cell != this._lastCell)
				{
					if (button == MouseButtons.Left && this._startCell != null)
					{
						this.grid.designer.SelectionService.SetSelectedComponents(this.GetIntermediateCells(this._startCell, cell,
							Control.ModifierKeys == Keys.Shift ? null : this._prevSelectedCells), SelectionTypes.Replace);
						this._lastCell = cell;
						return true;
					}
					
					if (this._lastCell != null)
					{
						var designer = this._lastCell.Designer;
						if (designer is IFieldSelectorDesigner)
						{
							designer.ControlGlyph.Behavior.OnMouseLeave(glyph);
						}
					}

					var fieldDesigner = cell.Designer;
					if (fieldDesigner is IFieldSelectorDesigner)
					{
						fieldDesigner.ControlGlyph.Behavior.OnMouseEnter(glyph);
					}
					this._lastCell = cell;
				}

				// Over a cell, the cell's first column or row is used as the current drag index,
				// so a body drag after a header press still extends the header range.
				if (button == MouseButtons.Left)
				{
					if (this._startColumn > NullRowColumnIndex)
					{
						var column = cell != null ? cell.FirstColumn : this.grid.GetColumnFromPoint(glyph, mouseLoc);
						if (column > NullRowColumnIndex && column != this._lastColumn)
						{
							this.grid.designer.SelectionService.SetSelectedComponents(this.GetGridRowColumnsFromInterval(this._startColumn, column, true), SelectionTypes.Replace);
							this._lastColumn = column;
							return true;
						}
					}

					if (this._startRow > NullRowColumnIndex)
					{
						var row = cell != null ? cell.FirstRow : this.grid.GetRowFromPoint(glyph, mouseLoc);
						if (row > NullRowColumnIndex && row != this._lastRow)
						{
							this.grid.designer.SelectionService.SetSelectedComponents(this.GetGridRowColumnsFromInterval(this._startRow, row, false), SelectionTypes.Replace);
							this._lastRow = row;
							return true;
						}
					}
				}
				if (this.ResizeGridElement(glyph, mouseLoc))
				{
					return true;
				}
				return base.OnMouseMove(glyph, button, mouseLoc);
			}

			/// <summary>
			/// A resize ends when the mouse is released. The left button commits through
			/// ResizeComponent and any other button reverts. Tracking is then reset, and the resize
			/// baseline is taken from the designer's current bounds.
			/// </summary>
			public override bool OnMouseUp(Glyph glyph, MouseButtons button)
			{
				this._prevSelectedCells = null;
				if (this.TrackingInfo.TrackSize)
				{
					ClearDraggedGlyphs(glyph);
					if (button == MouseButtons.Left)
					{
						this.ResizeComponent(glyph);
					}
					else
					{
						this.RevertComponent(glyph);
					}
				}
				else
				{
					return base.OnMouseUp(glyph, button);
				}
				this.TrackingInfo = new MouseTrackingInfo();
				
				this.grid.ResetLastResizeBounds();
				return true;
			}

			/// <summary>
			/// Replays the resize to the location of the original mouse-down and commits that
			/// result, which undoes a header drag through the normal path. Body resizes go to the
			/// base revert.
			/// </summary>
			private void RevertComponent(Glyph glyph)
			{
				if (this.ResizeGridElement(glyph, this._mouseOldLoc))
				{
					ResizeComponent(glyph);
					return;
				}
				RevertComponentDesigner(glyph);
			}

			/// <summary>
			/// Allows drops only during a move on the body glyph, over a cell. Several dragged
			/// glyphs may go only into a composite cell. Report data moves the logical selection to
			/// the cell and updates the insertion marker.
			/// </summary>
			public override void OnDragOver(Glyph glyph, DragEventArgs e)
			{
				if (e == null)
				{
					return;
				}
				if (!this.TrackingInfo.TrackMove || !(glyph is GridBodyGlyph) || e.Data == null)
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				var info = new DragDropInfo(this, glyph, e, true);
				var cell = this.grid.GetCellFromPoint(info.Location);
				if (cell == null || (info.Glyphs == null && !info.CanContainerAccept(true)))
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				if (info.Glyphs != null)
				{
					if (!(cell.Designer is IReportItemCompositeDesigner) && info.Glyphs.Count > 1)
					{
						e.Effect = DragDropEffects.None;
						return;
					}
				}
				else if (info.DataObjectNavigator != null && cell.Designer != null)
				{
					this.grid.designer.SelectionService.LogicalSelection = cell.Designer.Component;
				}
				if (DragDrop.DataObjectNavigator != null)
				{
					if (DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					{
						this.UpdateVisualClue(cell, info.Location);
					}
				}

				// The stored drag information is replaced only after the checks pass, so
				// UpdateVisualClue above could still compare against the previous location.
				DragDrop = info;
				e.Effect = DragDrop.Effects;
			}

			public override void OnDragLeave(Glyph glyph, EventArgs eventArgs)
			{
				if (DragDrop.DataObjectNavigator != null)
				{
					if (DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					{
						this.UpdateVisualClue(null, new Point());
					}
				}
				base.OnDragLeave(glyph, eventArgs);
			}

			public override void OnDragDrop(Glyph glyph, DragEventArgs e)
			{
				var info = DragDrop;
				// AllowedEffect & 3 keeps the Copy (1) and Move (2) bits of DragDropEffects. A
				// drop that allows neither, or arrives while not dragging or moving, goes to the
				// base behavior.
				if (!info.Dragging || !this.TrackingInfo.TrackMove || e == null || e.Data == null || (((int) e.AllowedEffect & 3) == 0))
				{
					base.OnDragDrop(glyph, e);
					return;
				}
				if (!(glyph is GridBodyGlyph))
				{
					base.OnDragDrop(glyph, e);
					return;
				}
				info = DragDrop;
				if (info.DataObjectNavigator != null)
				{
					info = DragDrop;
					if (info.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					{
						this.UpdateVisualClue(null, new Point());
					}
				}

				// ProcessingMove stays set until the wizard and the drop have finished, and the
				// finally block clears it even if the drop throws.
				ProcessingMove = true;
				try
				{
					info = DragDrop;
					if (info.DataObjectNavigator?.Nodes.Count > 0)
					{
						info = DragDrop;
						var dataSet = info.DataObjectNavigator?.Nodes[0]?.GetObject() as DataSet;
						// Dropping a nested data set is ignored. The tracking and drag state below
						// are then not reset, because the return exits before them.
						if (dataSet != null && GrapeCity.ActiveReports.Rdl.Model.DataSetExtensions.IsNested(dataSet))
						{
							return;
						}
					}
					DragDrop = new DragDropInfo(this, glyph, e, true);
					// The wizard may create the component itself; a cancelled wizard drops
					// nothing.
					var wizardInfo = new ReportItemWizard(this.CreateDragDropInfoContext());

					var host = grid.designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					var service = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
					var result = wizardInfo.GetReportItemUsingWizard(host, service);
					if (!result.Cancelled)
					{
						this.DropItemToCell(result.Component, result);
					}
				}
				finally  
				{
					ProcessingMove = false;
				}

				this.TrackingInfo = new MouseTrackingInfo();
				this.DragDrop = default(DragDropInfo);
			}

			/// <summary>
			/// Arrow keys on the body go to the adapter's MoveSelection while anything is selected
			/// and are marked handled when it moves. Every other key goes to the base handler.
			/// </summary>
			public override void OnKeyDown(Glyph glyph, KeyEventArgs e)
			{
				if (!(glyph is GridBodyGlyph) || this.grid.designer.SelectionService.SelectionCount <= 0 ||
					e.KeyCode != Keys.Left && e.KeyCode != Keys.Right && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down)
				{
					base.OnKeyDown(glyph, e);
				}
				else if (this.grid.GridAdapter.MoveSelection(e))
				{
					e.Handled = true;
				}
			}

			/// <summary>
			/// Clears the hover and drag indices and hides the last field selector, then forwards
			/// the leave to every cell's behavior so their hover states end too.
			/// </summary>
			public override bool OnMouseLeave(Glyph glyph)
			{
				if (this._lastCell != null)
				{
					if (this._lastCell.Designer is IFieldSelectorDesigner designer)
					{
						designer.ShowFieldSelector = false;
					}
				}

				this._lastCell = null;
				this._lastColumn = NullRowColumnIndex;
				this._lastRow = NullRowColumnIndex;

				foreach (var cell in this.grid.GridAdapter.Cells)
				{
					if (cell == null || cell.Designer == null || cell.Designer.ControlGlyph == null)
					{
						continue;
					}
					cell.Designer.ControlGlyph.Behavior.OnMouseLeave(glyph);
				}

				return base.OnMouseLeave(glyph);
			}

			internal Glyph GetControlGlyphFromPoint(Point point)
			{
				var cell = this.grid.GetCellFromPoint(point);
				if (cell == null || cell.Designer == null)
				{
					return null;
				}
				return cell.Designer.ControlGlyph;
			}

			/// <summary>
			/// Erases the insertion marker at the previous drag location when the cell or the
			/// direction changed, then draws a new bar along the target cell edge. The bar is a
			/// black outline with a white fill, as thick as the thin selection frame.
			/// </summary>
			private void UpdateVisualClue(TableCell2 newCell, Point newLocation)
			{
				if (newLocation == DragDrop.Location)
				{
					return;
				}
				var previousCell = this.grid.GetCellFromPoint(DragDrop.Location);
				var visualClueDirection = newCell != null ? this.grid.GridAdapter.GetDropInsertDirection(newCell, newLocation) : TableCell2.DropInsertDirection.Default;
				var previousVisualClueDirection = previousCell != null ? this.grid.GridAdapter.GetDropInsertDirection(previousCell, DragDrop.Location) : TableCell2.DropInsertDirection.Default;
				if (TableCell2.DropInsertDirection.Default != previousVisualClueDirection)
				{
					if ((previousCell != newCell) || (visualClueDirection != previousVisualClueDirection))
					{
						if (previousCell.Designer.ControlGlyph is ControlBodyGlyph glyph)
						{
							using (var region = glyph.GetSelectionFrameBounds())
							{
								this.grid.designer.BehaviorService.Invalidate(region);
							}
						}
					}
				}
				if (newCell == null)
				{
					return;
				}
				if (visualClueDirection == TableCell2.DropInsertDirection.Default)
				{
					return;
				}
				// For the Left direction, with a 4-pixel frame and a cell glyph at (100,50,80,20),
				// the bar is (98,48,4,24): centred on the left edge and two pixels longer at each
				// end.
				var visualClueRectangle = new Rectangle();
				if (visualClueDirection == TableCell2.DropInsertDirection.Left || visualClueDirection == TableCell2.DropInsertDirection.Right)
				{
					visualClueRectangle.X = visualClueDirection == TableCell2.DropInsertDirection.Left ? newCell.Designer.ControlGlyph.Bounds.Left - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2 
						: newCell.Designer.ControlGlyph.Bounds.Right - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
					visualClueRectangle.Y = newCell.Designer.ControlGlyph.Bounds.Top - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
					visualClueRectangle.Height = newCell.Designer.ControlGlyph.Bounds.Height + ControlBodyGlyph.ThinSelectionFrameSize.Width;
					visualClueRectangle.Width = ControlBodyGlyph.ThinSelectionFrameSize.Width;
				}
				else if (visualClueDirection == TableCell2.DropInsertDirection.Top || visualClueDirection == TableCell2.DropInsertDirection.Bottom)
				{
					visualClueRectangle.X = newCell.Designer.ControlGlyph.Bounds.Left - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
					visualClueRectangle.Width = newCell.Designer.ControlGlyph.Bounds.Width + ControlBodyGlyph.ThinSelectionFrameSize.Width;
					visualClueRectangle.Y = visualClueDirection == TableCell2.DropInsertDirection.Top ? newCell.Designer.ControlGlyph.Bounds.Top - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2 
						: newCell.Designer.ControlGlyph.Bounds.Bottom - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
					visualClueRectangle.Height = ControlBodyGlyph.ThinSelectionFrameSize.Width;
				}
				else
				{
					return;
				}
				var g = this.grid.designer.BehaviorService.AdornerWindowGraphics;
				g.DrawRectangle(new Pen(Color.Black, 1), visualClueRectangle);
				visualClueRectangle.Inflate(-1, -1);
				g.FillRectangle(Brushes.White, visualClueRectangle);
			}

			private static bool IsHeaderGlyph(Glyph glyph)
			{
				return glyph is RowHeaderGlyph || glyph is ColumnHeaderGlyph;
			}

			/// <summary>
			/// Commits a resize when the glyph's behavior allows it. The body glyph is synchronised
			/// and snapped to the grid; a header glyph snaps the selected rows or columns.
			/// Fixed-size glyphs are updated with the location change before and after.
			/// </summary>
			protected override void ResizeComponent(Glyph glyph)
			{
				if (glyph != null && glyph.Behavior != null)
				{
				    if (!glyph.Behavior.CanMoveGlyph(glyph))
				    {
				        return;
				    }
				}

				if (!(glyph?.ComponentDesigner is ReportComponentDesigner designer))
				{
					return;
				}
				if (glyph.Component == null || glyph.Component.Site == null)
				{
					return;
				}
				var initialXPosition = designer.ComponentLeft;
				var initialYPosition = designer.ComponentTop;
				
				// A header drag already opened the transaction in ResizeGridElement; a body resize
				// opens it here. Both end in the finally block below.
				if (!this._transactionStarted)
				{
					designer.StartTransaction();
				}
				try
				{
					var fixedDesigner = designer as IFixedSizeDesigner;
					var fixedGlyph = fixedDesigner?.FixedSizeGlyph;
					if (fixedGlyph != null)
						fixedGlyph.MainGlyphUpdateBeforeResize(fixedDesigner.CurrentLocation.Left - initialXPosition,
							fixedDesigner.CurrentLocation.Top - initialYPosition);
					this.UpdateParentDesigners();
					if (!_transactionStarted && !(glyph is ControlBodyGlyph) && designer.NotificationService != null)
					{
						designer.NotificationService.OnComponentChanging(this, new ComponentChangingEventArgs(designer.Component, null));
					}
					if (glyph is GridBodyGlyph)
					{
						((ReportItemDesigner)designer).SynchronizeWithDesigner(false);
						this.PerformSnapToGrid(designer);
					}
					else if (glyph is RowHeaderGlyph)
					{
						this.AdjustRowsHeights(glyph);
					}
					else if (glyph is ColumnHeaderGlyph)
					{
						this.AdjustColumnWidths(glyph);
					}
					if (fixedGlyph != null)
						fixedGlyph.MainGlyphUpdate(designer.ComponentLeft - initialXPosition,
						designer.ComponentTop - initialYPosition);
				}
				finally
				{
					designer.EndTransaction();
					this._transactionStarted = false;
				}
			}

			/// <summary>
			/// Snaps the component's location and size to the grid by converting to pixels and back
			/// through the grid-aware conversion.
			/// </summary>
			private void PerformSnapToGrid(ReportComponentDesigner designer)
			{
				Point point = designer.ConversionService.ToDisplayPoint(designer.ComponentLeft, designer.ComponentTop);
				designer.SetShadowProperty("ComponentLocation", designer.ConversionService.ToGridPoint(point));

				Size size = designer.ConversionService.ToDisplaySize(designer.ComponentWidth, designer.ComponentHeight);
				designer.SetShadowProperty("ComponentSize", designer.ConversionService.ToGridSize(size));
			}
			
			/// <summary>
			/// Sums the selected lengths, snaps the total to the grid, and spreads the difference
			/// evenly. If a 1000-twip total snaps to 1080 across 2 rows, each row gets 40 twips.
			/// The division uses the number of indices, so at least one must be given.
			/// </summary>
			private Length CalculateLengthDelta(ICollection<int> lengthIndexes, IList<Length> lengths)
			{
				var defaultUnit = this.grid.designer.DesignerCultureService.DefaultLengthUnit;
				var initialLength = Length.FromTwips(0, defaultUnit);
				foreach (int lengthIndex in lengthIndexes)
				{
					initialLength += lengths[lengthIndex];
				}
				Length gridSnappedHeight = this.grid.ConversionService
					.ToGridSize(new DesignSize(default(Length), initialLength))
					.Height;
				return Length.FromTwips((gridSnappedHeight.ToTwips() - initialLength.ToTwips())/lengthIndexes.Count,
					defaultUnit);
			}
			
			/// <summary>
			/// After a row drag, the selected rows' total is snapped to the grid, the designer is
			/// resized to fit, and the shadow size height is set to the new sum of the row heights.
			/// </summary>
			private void AdjustRowsHeights(Glyph glyph)
			{
				var selection = this.grid.GridAdapter.GetSelection();
				var componentDesigner = (ReportComponentDesigner)glyph.ComponentDesigner;
				var lengthDelta = this.CalculateLengthDelta(selection.Rows, grid.GridAdapter.RowHeights);
				this.grid.GridAdapter.IncreaseRowsHeight(selection.Rows, lengthDelta, componentDesigner.ReportDesigner.MinimalSizingIncrement);
				GridController.AdjustGridSizeForRows(this.grid.designer);
				componentDesigner.SetShadowProperty("ComponentSize", new DesignSize(componentDesigner.ComponentWidth, ((IGridController)componentDesigner).GridUI.OriginalHeight));
			}

			/// <summary>
			/// Column counterpart of AdjustRowsHeights; the shadow size width becomes the new sum
			/// of the column widths.
			/// </summary>
			private void AdjustColumnWidths(Glyph glyph)
			{
				var selection = this.grid.GridAdapter.GetSelection();
				var componentDesigner = (ReportComponentDesigner)glyph.ComponentDesigner;
				var lengthDelta = this.CalculateLengthDelta(selection.Columns, grid.GridAdapter.ColumnWidths);
				this.grid.GridAdapter.IncreaseColumnsWidth(selection.Columns, lengthDelta, componentDesigner.ReportDesigner.MinimalSizingIncrement);
				GridController.AdjustGridSizeForColumns(this.grid.designer);
				componentDesigner.SetShadowProperty("ComponentSize", new DesignSize(((IGridController)componentDesigner).GridUI.OriginalWidth, componentDesigner.ComponentHeight));
			}

			/// <summary>
			/// Runs during a size-tracking drag. It opens the transaction on the first header step
			/// and sends the component-changing notification once, then resizes rows or columns. It
			/// returns false for glyphs other than headers, so the base move handling applies.
			/// </summary>
			private bool ResizeGridElement(Glyph glyph, Point mouseLoc)
			{
				if (!this.TrackingInfo.TrackSize)
				{
					return false;
				}
				bool isRowHeaderGlyph = glyph is RowHeaderGlyph;
				bool isColumnHeaderGlyph = glyph is ColumnHeaderGlyph;
				if(isColumnHeaderGlyph || isRowHeaderGlyph)
				{
					if (!this._transactionStarted)
					{
						var designer = glyph.ComponentDesigner;
						var reportComponentDesigner = designer as ReportComponentDesigner;
						if(reportComponentDesigner != null)
						{
							reportComponentDesigner.StartTransaction();
							this._transactionStarted = true;
							if (!(glyph is ControlBodyGlyph) && reportComponentDesigner.NotificationService != null)
							{
								reportComponentDesigner.NotificationService.OnComponentChanging(this, new ComponentChangingEventArgs(reportComponentDesigner.Component, null));
							}
						}
					}
				}

				if (isRowHeaderGlyph)
				{
					return this.ResizeRow(glyph, mouseLoc);
				}

				return isColumnHeaderGlyph && this.ResizeColumn(glyph, mouseLoc);
			}

			/// <summary>
			/// Converts the mouse offset into a height change for the tracked rows. Returning true
			/// without changes when the height is unchanged still consumes the move.
			/// </summary>
			private bool ResizeRow(Glyph glyph, Point mouseLoc)
			{
				if (!this.TrackingInfo.TrackSize || glyph == null || glyph.ComponentDesigner == null || this.trackedElements == null || 0 == this.trackedElements.Length)
				{
					return false;
				}

				var reportComponentDesigner = glyph.ComponentDesigner as ReportComponentDesigner;
				var isParentGrid = reportComponentDesigner != null && reportComponentDesigner.IsParentGrid;
				// A grid nested in another grid measures against the previous step's bounds, so
				// each move applies only the increment since the last one.
				var compDesignerBounds = isParentGrid && !this.grid.LastResizeBounds.IsEmpty
					? this.grid.LastResizeBounds : glyph.ComponentDesigner.Bounds;
				var sizeDelta = new Size(this.TrackingInfo.GetHorizontalSizeChange(mouseLoc), this.TrackingInfo.GetVerticalSizeChange(mouseLoc));
				var newBounds = this.TrackingInfo.GetNewBounds(glyph, sizeDelta);
				if (compDesignerBounds.Height == newBounds.Height || (isParentGrid && this.grid.LastResizeBounds.Height == newBounds.Height))
				{
					return true;
				}

				var minSizingLength = reportComponentDesigner != null ? reportComponentDesigner.ReportDesigner.MinimalSizingIncrement : Length.Empty;
				// A top-level grid spreads the pixel change evenly with integer division, so
				// growing by 31 pixels over 3 rows adds 10 pixels to each. A nested grid applies
				// the whole change.
				int newPixelHeightDelta = isParentGrid ? newBounds.Height - compDesignerBounds.Height : (newBounds.Height - compDesignerBounds.Height)/this.trackedElements.Length;
				var newLengthHeightDelta = this.grid.ConversionService.YToRoundedDesignLength(newPixelHeightDelta, minSizingLength.OriginalUnit);
				this.grid.GridAdapter.IncreaseRowsHeight(this.trackedElements, newLengthHeightDelta, minSizingLength);
				GridController.AdjustGridSizeForRows(this.grid.designer);
				if (isParentGrid) {
					this.grid.LastResizeBounds = newBounds;
				}
				return true;
			}

			/// <summary>
			/// Column counterpart of ResizeRow, measuring widths and spreading the change across
			/// the tracked columns.
			/// </summary>
			private bool ResizeColumn(Glyph glyph, Point mouseLoc)
			{
				if (!this.TrackingInfo.TrackSize || glyph == null || glyph.ComponentDesigner == null || this.trackedElements == null || 0 == this.trackedElements.Length)
				{
					return false;
				}

				var reportComponentDesigner = glyph.ComponentDesigner as ReportComponentDesigner;
				var isParentGrid = reportComponentDesigner != null && reportComponentDesigner.IsParentGrid;
				var compDesignerBounds = isParentGrid && !this.grid.LastResizeBounds.IsEmpty
					? this.grid.LastResizeBounds : glyph.ComponentDesigner.Bounds;
				var sizeDelta = new Size(this.TrackingInfo.GetHorizontalSizeChange(mouseLoc), this.TrackingInfo.GetVerticalSizeChange(mouseLoc));
				var newBounds = this.TrackingInfo.GetNewBounds(glyph, sizeDelta);
				if (compDesignerBounds.Width == newBounds.Width || (isParentGrid && this.grid.LastResizeBounds.Width == newBounds.Width))
				{
					return true;
				}
				
				var minSizingLength = reportComponentDesigner != null ? reportComponentDesigner.ReportDesigner.MinimalSizingIncrement : Length.Empty;
				int newPixelWidthDelta = isParentGrid ? newBounds.Width - compDesignerBounds.Width : (newBounds.Width - compDesignerBounds.Width)/this.trackedElements.Length;
				var newLengthWidthDelta = this.grid.ConversionService.XToRoundedDesignLength(newPixelWidthDelta, minSizingLength.OriginalUnit);
				this.grid.GridAdapter.IncreaseColumnsWidth(this.trackedElements, newLengthWidthDelta, minSizingLength);
				GridController.AdjustGridSizeForColumns(this.grid.designer);
				if (isParentGrid) {
					this.grid.LastResizeBounds = newBounds;
				}
				return true;
			}

			/// <summary>
			/// Repaints the combined area of the old and new grid bounds after a header resize. It
			/// maps them to adorner coordinates, grows them by the selection frame, and widens them
			/// into the header strips as requested. Glyphs other than headers are ignored.
			/// </summary>
			public void InvalidateGrid(Glyph glyph, Rectangle newBounds, Rectangle bounds, bool invalidateRowHeaders, bool invalidateColumnHeaders)
			{
				if (!IsHeaderGlyph(glyph))
				{
					return;
				}
				var behaviorService = glyph.Component != null && glyph.Component.Site != null ? glyph.Component.Site.GetService(typeof(BehaviorService)) as BehaviorService : null; 
				if (behaviorService != null)
				{
					var invalidationRectangle = new Rectangle(Math.Min(bounds.Left, newBounds.Left), Math.Min(bounds.Top, newBounds.Top),
						Math.Max(bounds.Width, newBounds.Width), Math.Max(bounds.Height, newBounds.Height));
					invalidationRectangle.Location = behaviorService.MapAdornerWindowPoint(glyph.ComponentDesigner.Parent.Handle, invalidationRectangle.Location);
					invalidationRectangle.Inflate(ControlBodyGlyph.SelectionFrameSize);
					if (invalidateRowHeaders)
					{
						invalidationRectangle.X -= grid.headerAdornerWidth;
						invalidationRectangle.Width += grid.headerAdornerWidth;
					}
					if (invalidateColumnHeaders)
					{
						invalidationRectangle.Y -= grid.headerAdornerHeight;
						invalidationRectangle.Height += grid.headerAdornerHeight;
					}
					behaviorService.Invalidate(invalidationRectangle);
				}
			}

		    /// <summary>
		    /// Leg length of the triangle that marks a subtotal cell's top-left corner.
		    /// </summary>
		    private static readonly Length subTotalCornerLength = new Length("8pt");

			/// <summary>
			/// Three points of the corner triangle: along the top edge, at the corner, and down the
			/// left edge, each leg converted to pixels. A cell that is not a subtotal gives an
			/// empty array.
			/// </summary>
			private Point[] GetSubtotalDesignatedAreaPoints(TableCell2 cell)
			{
				if (cell == null || cell.CellDesignation != TableCell2.Designation.Subtotal)
				{
					return new Point[] { };
				}
				int subTotalDesignationCornerWidth = this.grid.ConversionService.ToDisplayWidth(GridBehavior.subTotalCornerLength);
				int subTotalDesignationCornerHeight = this.grid.ConversionService.ToDisplayHeight(GridBehavior.subTotalCornerLength);
				return new[]
				{
					new Point(cell.Designer.ControlGlyph.Bounds.Left + subTotalDesignationCornerWidth,
						cell.Designer.ControlGlyph.Bounds.Top),
					new Point(cell.Designer.ControlGlyph.Bounds.Left, cell.Designer.ControlGlyph.Bounds.Top),
					new Point(cell.Designer.ControlGlyph.Bounds.Left,
						cell.Designer.ControlGlyph.Bounds.Top + subTotalDesignationCornerHeight)
				};
			}

			/// <summary>
			/// Region of the subtotal corner triangle, used by GetObjectAtPoint to tell a click on
			/// the mark from a click on the cell.
			/// </summary>
			public Region GetCellDesignatedArea(TableCell2 cell)
			{
				if (cell == null || cell.CellDesignation != TableCell2.Designation.Subtotal)
				{
					return null;
				}
				var path = new GraphicsPath();
				path.AddPolygon(this.GetSubtotalDesignatedAreaPoints(cell));

				return new Region(path);
			}

			/// <summary>
			/// Fills the green subtotal triangle, except while the cell's editor control has focus.
			/// </summary>
			public void DecorateCell(Graphics graphics, TableCell2 cell)
			{
				if (cell == null || cell.Designer == null)
				{
					return;
				}
				if (IsDesignerCellFocused(cell.Designer))
				{
					return;
				}
				if (cell.CellDesignation == TableCell2.Designation.Subtotal)
				{
					graphics.FillPolygon(Brushes.Green, this.GetSubtotalDesignatedAreaPoints(cell));
				}
			}

			/// <summary>
			/// While a child is repainted, redraws the grid's borders over cells on the outer edge
			/// of the grid that are not themselves selected. It clips to the child and excludes any
			/// glyphs on top of it, so the outer frame is not painted over.
			/// </summary>
			internal override void UpdateChildrenSelection(Glyph glyphParent, Glyph child, Graphics graphics)
			{
				if (child?.ComponentDesigner == null)
				{
					return;
				}
				if (!(glyphParent is GridBodyGlyph))
				{
					return;
				}
				var matrixDesigner = glyphParent.ComponentDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.MatrixDesigner;
				if (matrixDesigner != null)
				{
					if (!matrixDesigner.IsVisible)
					{
						return;
					}
				}
				TableCell2 cell = this.GetCellForGlyph(child);
				if (!this.IsCellSelected(cell) && null != cell)
				{
				    if (cell.FirstColumn == 0 || cell.LastColumn == this.grid.GridAdapter.ColumnWidths.Count - 1 ||
						cell.FirstRow == 0 || cell.LastRow == this.grid.GridAdapter.RowHeights.Count - 1)
				    {
				        graphics = this.grid.designer.BehaviorService.AdornerWindowGraphics;
				        graphics.SetClip(child.ClipBounds, CombineMode.Intersect);
				        Region regionOnTop = this.grid.designer.BehaviorService.GetGlyphsOnTop(child);
				        if (regionOnTop != null)
				        {
				            graphics.SetClip(regionOnTop, CombineMode.Exclude);
				        }
				        ReportHelper.RenderBorders(graphics, (ReportComponentDesigner)this.grid.designer);
				    }
				}
			}

			/// <summary>
			/// A cell counts as selected when it is selected itself or when any of the columns or
			/// rows it spans is selected.
			/// </summary>
			private bool IsCellSelected(TableCell2 cell)
			{
				if (cell == null || this.grid.gridSelection.IsEmpty)
				{
					return false;
				}
				if (this.grid.gridSelection.IsCellSelected(cell))
				{
					return true;
				}
				for (int columnIndex = cell.FirstColumn; columnIndex <= cell.LastColumn; columnIndex++)
				{
					if (this.grid.gridSelection.IsColumnSelected(columnIndex))
					{
						return true;
					}
				}
				for (int rowIndex = cell.FirstRow; rowIndex <= cell.LastRow; rowIndex++)
				{
					if (this.grid.gridSelection.IsRowSelected(rowIndex))
					{
						return true;
					}
				}

				return false;

			}

			private TableCell2 GetCellForGlyph(Glyph child)
			{
				if (child == null || child.ComponentDesigner == null)
				{
					return null;
				}
				foreach (TableCell2 cell in this.grid.GridAdapter.Cells)
				{
					if (cell == null || cell.Designer != child.ComponentDesigner)
					{
						continue;
					}

					return cell;
				}

				return null;
			}

			/// <summary>
			/// True only when the designer has exactly one child control and that control has
			/// focus.
			/// </summary>
			private static bool IsDesignerCellFocused(Control designerControl)
			{
				if (designerControl == null || designerControl.Controls.Count != 1)
				{
					return false;
				}
				return designerControl.Controls[0].Focused;
			}

			/// <summary>
			/// Places the dragged content into the cell under the drop point. Report data dropped
			/// on a text cell is bound to the existing item. Otherwise an item is chosen or created
			/// by case, moved or copied into the cell, and selected.
			/// </summary>
			private void DropItemToCell(ReportItem component, ReportItemWizard.WizardResult wizardResult)
			{
				if (!DragDrop.Dragging || DragDrop.Effects == DragDropEffects.None || DragDrop.BehaviorService == null)
				{
					return;
				}
				if (DragDrop.Glyphs != null)
				{
					if (DragDrop.Glyphs.Count != 1)
					{
						return;
					}
				}
				var cell = this.grid.GetCellFromPoint(DragDrop.Location);
				if (cell == null)
				{
					return;
				}
				var ableToContainImage = ReportHelper.IsDataSuitableForImage(DragDrop.DataObjectNavigator);
				var ableToContainText = DragDrop.DataObjectNavigator.ObjectType == typeof(DataSet) &&
				                        ReportItemWizard.IsValidDataObjectNavigator(DragDrop.DataObjectNavigator);
				// Data that fits neither an image nor a text item is assigned to the existing
				// cell, unless it is a single embedded image.
				bool assignToExistingCell = !ableToContainImage && !ableToContainText &&
				                            DragDrop.DataObjectNavigator?.ObjectCategory == DataObjectNavigator.Category.ReportData &&
				                            (DragDrop.DataObjectNavigator.Nodes.Count != 1 ||
				                             DragDrop.DataObjectNavigator.Nodes[0].ObjectType != typeof(EmbeddedImage));
				var direction = this.grid.GridAdapter.GetDropInsertDirection(cell, DragDrop.Location);
				// For a report or parameter collection, AdjustDataBinding tries first; if that
				// assigns nothing, the adapter assigns the data to the cell in the insertion
				// direction.
				if (assignToExistingCell && cell.Designer is TextItemDesigner)
				{
					var dataAssigned = false;
					var dataItem = this.DragDrop.DataObjectNavigator.GetObject();
					if (dataItem is Report || dataItem is ReportParameterCollection)
					{
						dataAssigned = ReportHelper.AdjustDataBinding(cell.Designer, DragDrop.DataObjectNavigator);
					}

					if (!dataAssigned)
					{
					    this.grid.GridAdapter.AssignDataToCell(DragDrop.DataObjectNavigator, cell, direction);
					}
					this.grid.designer.Focus();
					if (this.grid.designer.SelectionService != null)
					{
					    this.grid.designer.SelectionService.SetSelectedComponents(new object[] {cell.Designer.ReportItem}, SelectionTypes.Replace);
					}
					return;
				}
				ReportItem item = null;
				if (this.DragDrop.Glyphs != null)
				{
					item = this.DragDrop.Glyphs[0].Component as ReportItem;
				}
				else if (DragDrop.DataObjectNavigator != null && DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
				{
					if (component != null && component.GetType() == DragDrop.DataObjectNavigator.ObjectType)
					{
						item = component;
					}
					else
					{
						item = this.grid.CreateCellItem(DragDrop.DataObjectNavigator.ObjectType, cell, wizardResult);
					}
				}
				else if (DragDrop.DataObjectNavigator != null && DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					// Items from a reports library are deserialized with names made unique in the
					// report. Their dependencies are added and the item is assigned in one
					// transaction, and any exception rolls the transaction back.
					grid.designer.StartTransaction();
					bool transactionResult;

					try
					{
						var host = ComponentServices.GetService<IDesignerHost>(this.grid.designer.Component.Site);
						var serializeObject = (ReportItem2)this.DragDrop.DataObjectNavigator.SerializedData;
						var serializedItem = serializeObject.Data;
						var report = ReportHelper.GetReportDefinition(grid.designer.ReportItem);
						var reportItem = serializedItem.Deserialize(host, ri => NameUtilities.RenameRecursively(ri, report, host.Container));
						DependencyResolver.AddDependencies(report, (ReportItem2) this.DragDrop.DataObjectNavigator.SerializedData, reportItem);
						this.grid.GridAdapter.AssignReportItemToCell(reportItem, cell);

						if (serializeObject.IsRemote && !ReportServerHelper.IsServerReport(report.Report))
						{
							ReportServerHelper.SetReportServerUriWithNotify(report.Report, serializeObject.ServerUri);
						}
						transactionResult = true;
					}
					catch (Exception)
					{
						transactionResult = false;
					}

					// The grid is rebuilt only after a successful transaction, dropping its cached
					// selection.
					grid.designer.EndTransaction(transactionResult);
					if (transactionResult)
					{
						grid.GridAdapter.GridUI.Reset(true);
					}
					return;
				}
				else if (ableToContainImage)
				{
					item = this.grid.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.Image), cell);
				}
				else if (assignToExistingCell)
				{
					item = this.grid.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.TextBox), cell);
				}
				else if (ableToContainText)
				{
					item = component;
				}
			    if (item == null)
			    {
			        return;
			    }
			    // Everything from here to AssignReportItemToCell runs inside one ComponentUpdate
			    // scope on the grid component.
			    using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(this.grid.designer.Component))
			    {
			        IReportItemCompositeDesigner parentDesigner = null;
			        var host = this.grid.designer.Component.Site.GetService(typeof (IDesignerHost)) as IDesignerHost;
			        if (host == null)
			        {
			            return;
			        }
			        var oldBounds = new Rectangle();
			        var isComponentMoved = false;
			        SerializedLocalizationResources serializedResources = null;
			        Dictionary<string, ReportItem> itemsMap = null;
			        // For a move or copy, the item's old bounds plus a margin are kept for
			        // repainting and its parent designer is found. A Page parent is replaced by
			        // the Page's own parent. Without a composite parent designer the drop stops.
			        if (this.DragDrop.MoveOrCopy)
			        {
			            oldBounds = this.DragDrop.Glyphs[0].Bounds;
			            oldBounds.Inflate(ControlBodyGlyph.SelectionFrameSize.Width + 2, ControlBodyGlyph.SelectionFrameSize.Height + 2);
			            IReportComponentContainer parent = item.Parent is Page ? ((IReportComponent)item.Parent).Parent : item.Parent;
			            parentDesigner = host.GetDesigner((IComponent)parent) as IReportItemCompositeDesigner;
			            if (parentDesigner == null)
			            {
			                return;
			            }
			        }
			        else if (this.DragDrop.Glyphs != null)
			        {
			            item = ReportHelper.CopyItemRecursively(item);
			            if (item == null)
			            {
			                return;
			            }
			        }

			        // Localization resources are captured before the item leaves its old parent
			        // and are reapplied after the assignment, since removal would otherwise lose
			        // them.
			        if (this.DragDrop.MoveOrCopy)
			        {
			            serializedResources = ReportHelper.GetSerializedLocalizationResources(item);
			            itemsMap = ReportHelper.GetItemsMapForLocalizationResources(serializedResources, item);

			            var parentCompositeDesigner = parentDesigner as IReportItemContainerDesigner;
			            if (parentCompositeDesigner?.Designers != null)
			            {
			                parentCompositeDesigner.Designers.Remove(item);
			            }
			            else if (parentDesigner != null)
			            {
			                parentDesigner.Delete(item);
			            }
			            isComponentMoved = true;
			            this.grid.designer.BehaviorService.Invalidate(oldBounds);
			        }

			        // If the cell refuses a moved item, the item has already left its old parent,
			        // so it is destroyed.
			        if (!this.grid.AssignReportItemToCell(item, cell))
			        {
			            if (isComponentMoved)
			            {
			                ReportHelper.DestroyRecursively(host, item);
			            }
			            return;
			        }

			        if (this.DragDrop.MoveOrCopy)
			        {
			            ReportHelper.ApplyLocalizationResources(serializedResources, item, itemsMap);
			        }
			    }

			    // Image and existing-cell drops also bind the data to the new item after it is
			    // placed.
			    if (ableToContainImage || assignToExistingCell)
				{
					this.grid.GridAdapter.AssignDataToCell(DragDrop.DataObjectNavigator, cell, direction);
				}

				this.grid.designer.Focus();
				if (this.grid.designer.SelectionService != null)
				{
					this.grid.designer.SelectionService.SetSelectedComponents(new object[] {item}, SelectionTypes.Replace);
				}
			}

			/// <summary>
			/// A field chosen from a cell's field selector is bound to the last cell under the
			/// mouse. When the adapter does not assign it, the base handling runs.
			/// </summary>
			public override bool OnFieldSelected(Glyph glyph, IDataObject data)
			{
				if (glyph.Component?.Site == null)
				{
					return base.OnFieldSelected(glyph, data);
				}
				if (!(glyph.Component.Site.GetService(typeof(IDataObjectNavigatorFactory)) is IDataObjectNavigatorFactory factory))
				{
					return base.OnFieldSelected(glyph, data);
				}
				var navigator = factory.GetDataObjectNavigator(data);
				return this.grid.GridAdapter.AssignDataToCell(navigator, this._lastCell, TableCell2.DropInsertDirection.Default) || base.OnFieldSelected(glyph, data);
			}

			/// <summary>
			/// Disables sizing and moving for the body glyph of a grid nested in another grid.
			/// </summary>
			protected override bool DisableSizeMoveCapabilities(Glyph glyph, ReportComponentDesigner designer)
			{
				return glyph is GridBodyGlyph && designer.IsParentGrid;
			}
		}
	}
}
