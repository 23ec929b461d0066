/*
 * Drives the design-time surface of a grid-shaped report item whose designer implements
 * IGridDesigner. A body glyph lays the cell designers out by summing column widths and row
 * heights, a header adorner holds a corner glyph plus column and row header strips, and a
 * selection adorner paints merged selection outlines. GridBehavior is shared by the body, header
 * and overlay glyphs; it turns mouse, keyboard and drag-and-drop input into selection changes,
 * cell assignments and row or column resizes, which flow back through the grid adapter and the
 * static AdjustGridSizeFor methods. The controller listens to the designer's size and
 * child-control events and to selection changes, refreshing its cached selection snapshot and
 * showing or hiding the adorners. The shared stopTrackingDesignerSize flag makes the size callback
 * skip the adapter update whenever this code sets the designer size itself, and Dispose must run
 * to remove the adorners and detach the handlers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using ComponentUpdate = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// One controller serves one grid designer. The constructor wires every glyph, adorner and
    /// event handler, so the object is usable from construction until Dispose.
    /// </summary>
    internal sealed class GridController : IDisposable
    {
        /// <summary>
        /// Sentinel meaning no row or column. Header hit tests return it when a point lies over no
        /// column, row or boundary, and GridBehavior resets its start and last row and column
        /// trackers to it.
        /// </summary>
        private const int NullRowColumnIndex = -1;

        /// <summary>
        /// Created lazily by GetControlGlyph once the report item has a parent. Until then it stays
        /// null, and GetBounds, Reset and DesignerSizeChangedCallback check for null before using
        /// it.
        /// </summary>
        private GridController.GridBodyGlyph controlGlyph;
        private bool isDisposed;
        private readonly ReportItemDesigner designer;
        /// <summary>
        /// The header strips are drawn outside the grid, so this width and the height below set how
        /// far the row and column headers extend left of and above the designer. InvalidateGrid and
        /// GridBehavior.InvalidateGrid widen their repaint rectangles by the same amounts.
        /// </summary>
        private readonly int headerAdornerWidth = SectionDesigner.EmptySpaceLength;
        private readonly int headerAdornerHeight = SectionDesigner.EmptySpaceLength;
        /// <summary>
        /// Holds the corner, column header and row header glyphs at indexes 0, 1 and 2. GetBounds,
        /// GetHorizontalHeaderGlyph and GetVerticalHeaderGlyph depend on that order. The implicit
        /// conversion to Adorner returns this field, so adding or removing the controller itself
        /// adds or removes this adorner.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Adorner headerAdorner;
        /// <summary>
        /// Holds only the SelectionOverlayGlyph. It is inserted while anything in the grid is
        /// selected and removed when the selection is empty.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Adorner selectionAdorner;

        private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.FixedSizeGlyph _fixedSizeGlyph;

        /// <summary>
        /// True only while Reset rebuilds the cell designers. The child-control handlers read it to
        /// skip per-item add and remove notifications, and Reset sends a single components-changed
        /// notification instead.
        /// </summary>
        private bool inReset = false;
        /// <summary>
        /// The same behavior instance is passed to the body glyph and to the column header, row
        /// header and overlay glyphs, so selection anchors and resize state carry over between
        /// them. The corner glyph uses its own default behavior.
        /// </summary>
        private readonly GridBehavior behavior;
        private static readonly Color DefaultSelectionColor = Color.FromKnownColor(KnownColor.ControlDarkDark);

        /// <summary>
        /// Width (for columns) or height (for rows) of the band centred on a column or row boundary
        /// inside which a header hit test reports the boundary rather than the column or row.
        /// </summary>
        private static Size GridBoundaryHitTestSize = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ControlBodyGlyph.ThinSelectionFrameSize;
        private CoreNotificationService notificationService = null;
        /// <summary>
        /// Snapshot of the adapter's selection. SelectionChangedCallback replaces it on each
        /// selection change, and Reset(true) replaces it with an empty CellSelection. The header
        /// glyphs, the overlay and the border painter read it while painting.
        /// </summary>
        private CellSelection gridSelection;
        /// <summary>
        /// Set around size changes made by this code so the SizeChanged callback skips
        /// GridAdapter.Update but still repositions the cell designers. The static
        /// AdjustGridSizeFor methods set it on the target grid's own controller.
        /// </summary>
        private bool stopTrackingDesignerSize = false;

        /// <summary>
        /// Argument checks run before any field is set, so a rejected designer leaves no glyph or
        /// handler behind.
        /// </summary>
        public GridController(ReportItemDesigner designer)
        {
            if (designer == null)
            {
                throw new ArgumentNullException("designer");
            }
            if (designer.BehaviorService == null)
            {
                throw new ArgumentException("Behavior service is underfined for the designer", "designer");
            }
            if (!(designer is IGridDesigner))
            {
                throw new ArgumentException("Designer should implement IGridUIAdapter", "designer");
            }
            this.designer = designer;
            // The behavior must exist before the header and overlay glyphs are built, because
            // their base constructors receive gridInput.Behavior.
            behavior = new GridBehavior(this);

            headerAdorner = new GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Adorner(designer.BehaviorService);
            // Insertion order fixes the indexes that the header glyph getters and GetBounds read:
            // corner 0, columns 1, rows 2.
            headerAdorner.Glyphs.Add(new GridController.CornerGlyph(this));
            headerAdorner.Glyphs.Add(new GridController.ColumnHeaderGlyph(this));
            headerAdorner.Glyphs.Add(new GridController.RowHeaderGlyph(this));

            selectionAdorner = new GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Adorner(designer.BehaviorService);
            selectionAdorner.Glyphs.Add(new GridController.SelectionOverlayGlyph(this));

            // For fixed-page reports this glyph is shown only while the grid alone is selected;
            // SelectionChangedCallback adds it to the default adorner or removes it.
            _fixedSizeGlyph = new FixedSizeGlyph(designer.BehaviorService, designer,
                FixedSizeGlyphBehavior.AdjustWidthAndHeight);

            // Handlers are attached last, once every glyph and the behavior exist, because the
            // callbacks use them.
            AttachEvents();
        }

        internal FixedSizeGlyph FixedSizeGlyph => _fixedSizeGlyph;

        #region IDisposable Members

        /// <summary>
        /// Guarded by isDisposed, so repeated calls do nothing. The header adorner is removed
        /// without a repaint, the selection adorner repaints the grid area if it was present, and
        /// the fixed-size glyph is removed before the handlers are detached.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            RemoveHeaderAdorner(false);
            RemoveSelectionAdorner();
            if (_fixedSizeGlyph != null)
            {
                designer.BehaviorService.RemoveGlyph(_fixedSizeGlyph);
            }
            DetachEvents();
            isDisposed = true;
        }
        #endregion IDisposable Members

        #region	Properties
        /// <summary>
        /// Returns null while the report item has no parent. On the first read after it gets one,
        /// the body glyph is created and registered through GetControlGlyph, yet that read still
        /// returns null; later reads return the glyph.
        /// </summary>
        public Glyph ControlGlyph
        {
            get
            {
                if (designer.ReportItem == null || designer.ReportItem.Parent == null)
                {
                    return null;
                }
                if (controlGlyph == null)
                {
                    GetControlGlyph();
                    return null;
                }
                return controlGlyph;
            }
        }

        /// <summary>
        /// Never null after construction, since the constructor rejects designers that do not
        /// implement IGridDesigner.
        /// </summary>
        private IGridDesigner GridAdapter => designer as IGridDesigner;

        private GridController.GridBehavior Behavior => behavior;

        /// <summary>
        /// Looked up from the component's site on first use and cached. When the designer or its
        /// component is missing it returns null without caching, so a later call tries again.
        /// </summary>
        private CoreNotificationService NotificationService
        {
            get
            {
                if (notificationService == null)
                {
                    if (designer == null || designer.Component == null)
                    {
                        return null;
                    }
                    notificationService = designer.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
                }
                return notificationService;
            }
        }

        /// <summary>
        /// Designer bounds recorded at each size change and at the end of a resize. ResizeRow and
        /// ResizeColumn use it as the baseline for grids nested in a parent grid, so each mouse
        /// step is measured from the previous step.
        /// </summary>
        private Rectangle LastResizeBounds { get; set; }
        #endregion

        #region	PublicMethods

        /// <summary>
        /// Creates the body glyph once and adds it to the default adorner. Building the glyph also
        /// adds every cell designer as a child control of the grid designer.
        /// </summary>
        internal Glyph GetControlGlyph()
        {
            if (designer.ReportItem == null || designer.ReportItem.Parent == null)
            {
                return null;
            }
            if (controlGlyph == null)
            {
                controlGlyph = new GridBodyGlyph(this);
                designer.BehaviorService.AddToDefaultAdorner(controlGlyph);
            }
            return controlGlyph;
        }

        /// <summary>
        /// The reset runs inside try/finally so inReset is cleared even if rebuilding throws. The
        /// single components-changed notification afterwards stands in for the add and remove
        /// notifications that the handlers suppressed. With clearSelection the headers and overlay
        /// show nothing selected until the next selection change refreshes the snapshot.
        /// </summary>
        public void Reset(bool clearSelection)
        {
            inReset = true;
            if (clearSelection)
            {
                gridSelection = new CellSelection();
            }
            try
            {
                if (controlGlyph != null)
                {
                    controlGlyph.Reset();
                }
            }
            finally
            {
                inReset = false;
            }
            NotificationService.OnComponentsChanged(designer, NotificationService.EmptyComponentChangedEventArgs);
        }

        /// <summary>
        /// Linear scan over the adapter's cells. It returns the first cell whose designer's
        /// component is obj, and null when there are no cells or none matches.
        /// </summary>
        public CellRegion GetItemCell(ReportItem obj)
        {
            if (GridAdapter.Cells == null || GridAdapter.Cells.Count == 0)
            {
                return null;
            }
            foreach (CellRegion cell in GridAdapter.Cells)
            {
                if (cell != null && cell.Designer.Component == obj)
                {
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the body glyph bounds grown on every side by the corner glyph's size, which
        /// equals the header strip size. Example: body (10,10,100,50) with a 20×20 corner becomes
        /// (-10,-10,140,90). When no body glyph exists yet, the result is an empty rectangle.
        /// </summary>
        public Rectangle GetBounds()
        {
            if (controlGlyph == null)
            {
                return new Rectangle();
            }
            Rectangle bounds = controlGlyph.Bounds;
            if (headerAdorner != null && headerAdorner.Glyphs.Count > 0)
            {
                bounds.Inflate(headerAdorner.Glyphs[0].Bounds.Width, headerAdorner.Glyphs[0].Bounds.Height);
            }
            return bounds;
        }

        private ConversionService ConversionService => designer.ConversionService;

        /// <summary>
        /// Old model and display widths are kept for rollback. The repaint region is the union of
        /// the bounds before and after, so both the old and the new footprint are redrawn.
        /// </summary>
        public void AdjustWidth(Length change)
        {
            Length oldComponentWidth = designer.ComponentWidth;
            int w = designer.Width;
            Region invalidRegion = new Region(GetBounds());
            // Example: a component width of 2in and a change of 0.5in give 2.5in. The display
            // width is converted from this unclamped value, while the shadow ComponentSize
            // receives the size clamped by RestrictToMinMaxSize.
            Length newWidth = designer.ComponentWidth + change;
            var size = designer.RestrictToMinMaxSize(new DesignSize(newWidth, designer.ComponentHeight));
            // The flag makes the SizeChanged callback skip GridAdapter.Update while still
            // repositioning the cell designers for the new width.
            stopTrackingDesignerSize = true;
            designer.Width = ConversionService.ToDisplayWidth(newWidth);
            stopTrackingDesignerSize = false;
            designer.SetShadowProperty(nameof(designer.ComponentSize), size);
            invalidRegion.Union(GetBounds());
            designer.BehaviorService.Invalidate(invalidRegion);
            // When the body glyph's behavior refuses to move it, both the display width and the
            // report item width return to their saved values.
            if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
            {
                designer.Width = w;
                designer.ReportItem.Width = oldComponentWidth;
            }
        }
        /// <summary>
        /// Same steps as AdjustWidth on the vertical axis: save, set the display height with size
        /// tracking suppressed, store the clamped shadow size, repaint the old and new areas, and
        /// roll back if the body glyph may not move.
        /// </summary>
        public void AdjustHeight(Length change)
        {
            Length oldComponentHeight = designer.ComponentHeight;
            int h = designer.Height;
            Region invalidRegion = new Region(GetBounds());
            Length newHeight = designer.ComponentHeight + change;
            var size = designer.RestrictToMinMaxSize(new DesignSize(designer.ComponentWidth, newHeight));
            stopTrackingDesignerSize = true;
            designer.Height = ConversionService.ToDisplayHeight(newHeight);
            stopTrackingDesignerSize = false;
            designer.SetShadowProperty(nameof(designer.ComponentSize), size);
            invalidRegion.Union(GetBounds());
            designer.BehaviorService.Invalidate(invalidRegion);
            if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
            {
                designer.Height = h;
                designer.ReportItem.Height = oldComponentHeight;
            }
        }

        /// <summary>
        /// Unlike AdjustWidth and AdjustHeight, the display size grows by the converted deltas
        /// added to the current display values, and both axes change in one step. The shadow size
        /// is clamped from the model sizes plus the deltas. A refused move restores all four saved
        /// values.
        /// </summary>
        public void AdjustSize(Length change, Length change2)
        {
            Length oldComponentWidth = designer.ComponentWidth;
            int w = designer.Width;
            Length oldComponentHeight = designer.ComponentHeight;
            int h = designer.Height;
            Region invalidRegion = new Region(GetBounds());
            stopTrackingDesignerSize = true;
            designer.Width += ConversionService.ToDisplayWidth(change);
            designer.Height += ConversionService.ToDisplayHeight(change2);
            stopTrackingDesignerSize = false;
            DesignSize size = designer.RestrictToMinMaxSize(new DesignSize(designer.ComponentWidth + change, designer.ComponentHeight + change2));
            designer.SetShadowProperty(nameof(designer.ComponentSize), size);
            invalidRegion.Union(GetBounds());
            designer.BehaviorService.Invalidate(invalidRegion);
            if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
            {
                designer.Width = w;
                designer.Height = h;
                designer.ReportItem.Width = oldComponentWidth;
                designer.ReportItem.Height = oldComponentHeight;
            }
        }

        /// <summary>
        /// Line items are never placed in cells. Both layout-changing vetoes, one for adding the
        /// item and one for deleting the cell's current item, are asked before anything changes, so
        /// either veto leaves the grid untouched.
        /// </summary>
        public bool AssignReportItemToCell(ReportItem item, CellRegion cell)
        {
            if (cell == null || cell.Designer == null)
            {
                return false;
            }
            if (item is Line)
            {
                return false;
            }
            if (!designer.RaiseLayoutChanging(LayoutChangeType.ControlAdd, item.Name, item, null))
            {
                return false;
            }
            if (!designer.RaiseLayoutChanging(LayoutChangeType.ControlDelete, cell.Designer.ReportItem.Name, null, null))
            {
                return false;
            }
            // The cell's current item is about to be replaced, so any selection that includes it
            // is cleared first.
            if (designer.SelectionService.GetComponentSelected(cell.Designer.ReportItem))
            {
                designer.SelectionService.SetSelectedComponents(null);
            }

            // The adapter performs the actual assignment. Only after it succeeds are the new cell
            // designer's glyph registered, its bounds fixed and its grid refreshed.
            if (!GridAdapter.AssignReportItemToCell(item, cell))
            {
                return false;
            }
            designer.BehaviorService.AddToDefaultAdorner(cell.Designer);
            controlGlyph.FixCellDesignerBounds(cell);
            cell.Designer.UpdateGrid();

            // Orders the cell's glyph relative to the grid body glyph, as AdjustDesigners and
            // GridBodyGlyph.Reset do for every cell.
            designer.BehaviorService.SendGlyphToBack(cell.Designer.ControlGlyph, ControlGlyph);

            // The changed events fire in the reverse order of the changing events: the delete,
            // then the add. The new item then becomes the sole selection.
            designer.RaiseLayoutChanged(LayoutChangeType.ControlDelete);
            designer.RaiseLayoutChanged(LayoutChangeType.ControlAdd);
            designer.BehaviorService.Invalidate(controlGlyph.GetCellDrawingBounds(cell));

            designer.SelectionService.SetSelectedComponents(new[] { item }, SelectionTypes.Replace);
            return true;
        }

        /// <summary>
        /// A null wizard result falls back to the overload that runs the wizard itself, and a
        /// cancelled result yields null. A component produced by the wizard is returned unchanged;
        /// only an item created here gets InitializeDefaults.
        /// </summary>
        public ReportItem CreateCellItem(Type itemType, CellRegion cell, ReportItemWizardResult jResult)
        {
            if (jResult == null)
            {
                return CreateCellItem(itemType, cell);
            }

            if (jResult.Cancelled)
            {
                return null;
            }
            IDesignerHost host = designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

            var itemResult = jResult.Component ?? DesignerHelpers.CreateReportItem(host, itemType);
            if (jResult.Component != null)
            {
                return itemResult;
            }

            return InitializeDefaults(itemResult, host, cell, itemType);
        }

        /// <summary>
        /// Runs the item-creation wizard for itemType. It returns null when no designer host exists
        /// or the wizard is cancelled, returns the wizard's component as is, and otherwise creates
        /// a new item and applies InitializeDefaults.
        /// </summary>
        public ReportItem CreateCellItem(Type itemType, CellRegion cell)
        {
            IDesignerHost designerHost = designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (designerHost == null)
            {
                return null;
            }
            var serviceContainer = designer.Component.Site;
            var reportItemInfo = new DesignItemInfo(itemType, designer.BehaviorService, serviceContainer);
            var assigner = new ReportItemCreator(reportItemInfo);
            var arDesignerService = designerHost.GetService(typeof(IARDesignerService)) as IARDesignerService;
            var result = assigner.GetReportItemUsingWizard(designerHost, arDesignerService);

            if (result.Cancelled)
            {
                return null;
            }

            var reportItemResult = result.Component ?? DesignerHelpers.CreateReportItem(designerHost, itemType);
            if (result.Component != null)
            {
                return reportItemResult;
            }

            return InitializeDefaults(reportItemResult, designerHost, cell, itemType);
        }

        /// <summary>
        /// Places the item at the origin, since the cell supplies its position, and sizes it to the
        /// cell's span or, without a cell, to its designer's preferred size. Example: a cell over
        /// columns 1–2 with widths 1in and 1.5in gives a width of 2.5in. It returns null when the
        /// host has no ReportItemDesigner for the item.
        /// </summary>
        private ReportItem InitializeDefaults(ReportItem item, IDesignerHost designerHost, CellRegion cell, Type itemType)
        {
            if (item == null)
            {
                return null;
            }
            item.Left = designer.DesignerCultureService.ZeroLength;
            item.Top = designer.DesignerCultureService.ZeroLength;
            ReportItemDesigner dItem = designerHost.GetDesigner(item) as ReportItemDesigner;
            if (dItem == null)
            {
                return null;
            }

            var size = cell == null
                ? dItem.GetPreferableComponentSize()
                : new DesignSize(
                    GetColumnsWidthLength(cell.FirstColumn, cell.NumberOfColumns),
                    GetRowsHeightLength(cell.FirstRow, cell.NumberOfRows));
            item.Width = size.Width;
            item.Height = size.Height;
            dItem.InitializeComponentDefaults();
            // A text box replacing a cell's content takes over the AutoMergeMode shadow property
            // of the cell's current designer when that designer has one.
            if (cell != null && dItem is TextBoxDesigner)
            {
                var propAutoMerge = cell.Designer.ShadowProperties["AutoMergeMode"];
                if (propAutoMerge != null)
                {
                    dItem.ShadowProperties[propAutoMerge.Name] = propAutoMerge;
                }
            }
            return item;
        }

        /// <summary>
        /// Sums ColumnWidths over [firstColumn, firstColumn + numberOfColumns). Any index outside
        /// the grid makes the whole result Length.Empty rather than a partial sum, and a count of
        /// zero or less also gives Length.Empty. Example: widths [1in, 2in, 3in] give 5in for (1,2)
        /// and Empty for (2,2).
        /// </summary>
        internal Length GetColumnsWidthLength(int firstColumn, int numberOfColumns)
        {
            Length width = Length.Empty;
            for (int i = firstColumn; i < firstColumn + numberOfColumns; i++)
            {
                if (i < 0 || i >= NumberOfColumns)
                {
                    return Length.Empty;
                }
                width = width + GridAdapter.ColumnWidths[i];
            }
            return width;
        }

        /// <summary>
        /// Row counterpart of GetColumnsWidthLength: it sums RowHeights over the range, returning
        /// Length.Empty for an empty range or for any index outside the grid.
        /// </summary>
        internal Length GetRowsHeightLength(int firstRow, int numberOfRows)
        {
            Length height = Length.Empty;
            for (int i = firstRow; i < firstRow + numberOfRows; i++)
            {
                if (i < 0 || i >= NumberOfRows)
                {
                    return Length.Empty;
                }
                height = height + GridAdapter.RowHeights[i];
            }
            return height;
        }

        /// <summary>
        /// Maps arrow keys to the neighbouring cell and selects that cell's item. It returns true
        /// for any arrow key on a cell of this grid even when no neighbour exists, leaving the
        /// selection unchanged, and false for other keys or an unknown cell so the caller can fall
        /// back.
        /// </summary>
        public bool MoveCellSelection(CellRegion cell, KeyEventArgs e)
        {
            if (cell == null || GridAdapter.Cells.IndexOf(cell) < 0 || designer.SelectionService == null)
            {
                return false;
            }
            CellRegion nearest;
            switch (e.KeyCode)
            {
                case Keys.Left:
                    nearest = GetNextColumnCell(cell, false);
                    break;
                case Keys.Right:
                    nearest = GetNextColumnCell(cell, true);
                    break;
                case Keys.Up:
                    nearest = GetNextRowCell(cell, false);
                    break;
                case Keys.Down:
                    nearest = GetNextRowCell(cell, true);
                    break;
                default:
                    return false;
            }
            if (nearest != null && nearest.Designer != null)
            {
                designer.SelectionService.SetSelectedComponents(new[] { nearest.Designer.ReportItem }, SelectionTypes.Replace);
            }
            return true;
        }

        /// <summary>
        /// Reorders the grid body glyph relative to the glyph of the designer's first child
        /// control, when that child is a report item designer with a glyph.
        /// </summary>
        public void OnContainerInitialized()
        {
            if (designer.Controls.Count > 0)
            {
                ReportItemDesigner idesigner = designer.Controls[0] as ReportItemDesigner;
                if (idesigner != null)
                {
                    if (idesigner.ControlGlyph != null)
                    {
                        designer.BehaviorService.BringGlyphToFront(ControlGlyph, idesigner.ControlGlyph);
                    }
                }
            }
        }

        /// <summary>
        /// Static so it can act on any grid designer, nested ones included, by reaching that grid's
        /// controller through GridUI. The target width is the sum of all column widths; for example
        /// columns of 1in and 1.5in give 2.5in, converted to display units.
        /// </summary>
        public static void AdjustGridSizeForColumns(ReportItemDesigner sender)
        {
            if (!(sender is IGridDesigner grid))
            {
                throw new ArgumentNullException("designer");
            }
            bool parentIsGrid = sender.IsParentGrid;
            Length newWidthLength = grid.GridUI.OriginalWidth;
            var newWidth = sender.ConversionService.ToDisplayWidth(newWidthLength);
            // A grid nested in a parent grid is always processed, because its layout must be
            // refreshed through its own callback even when its width already matches.
            if (sender.Width == newWidth && !parentIsGrid)
            {
                return;
            }
            Rectangle bounds = new Rectangle();
            bounds.Height = sender.Height;
            bounds.Width = newWidth;
            bounds.Location = sender.Location;
            Rectangle oldBounds = sender.Bounds;
            // The parent container is resized first, so the new bounds fit inside it before the
            // grid itself changes.
            EnsureContainerSize(sender, bounds);
            // With tracking suppressed, a nested grid only repositions its cell designers through
            // its callback, while a top-level grid takes the new bounds directly. The finally
            // block clears the flag even if either step throws.
            grid.GridUI.stopTrackingDesignerSize = true;
            try
            {
                if (parentIsGrid)
                {
                    grid.GridUI.DesignerSizeChangedCallback(null, null);
                }
                else
                {
                    sender.Bounds = bounds;
                }
            }
            finally
            {
                grid.GridUI.stopTrackingDesignerSize = false;
            }
            // Repaints the union of the old and new bounds through the column header's behavior,
            // extended upward over the column header strip.
            Glyph glyph = grid.GridUI.GetHorizontalHeaderGlyph();
            if (glyph == null)
            {
                return;
            }
            GridBehavior gridBehavior = glyph.Behavior as GridBehavior;
            if (gridBehavior == null)
            {
                return;
            }
            gridBehavior.InvalidateGrid(glyph, bounds, oldBounds, false, true);
        }

        /// <summary>
        /// Row counterpart of AdjustGridSizeForColumns: the target height is the sum of all row
        /// heights. The final repaint is extended leftward over the row header strip.
        /// </summary>
        public static void AdjustGridSizeForRows(ReportItemDesigner sender)
        {
            if (!(sender is IGridDesigner grid))
            {
                throw new ArgumentNullException("designer");
            }
            bool parentIsGrid = sender.IsParentGrid;
            Length newHeightLength = grid.GridUI.OriginalHeight;
            int newHeight = sender.ConversionService.ToDisplayHeight(newHeightLength);
            if (sender.Height == newHeight && !parentIsGrid)
            {
                return;
            }
            Rectangle bounds = new Rectangle();
            bounds.Height = newHeight;
            bounds.Width = sender.Width;
            bounds.Location = sender.Location;
            Rectangle oldBounds = sender.Bounds;
            EnsureContainerSize(sender, bounds);
            grid.GridUI.stopTrackingDesignerSize = true;
            try
            {
                if (parentIsGrid)
                {
                    grid.GridUI.DesignerSizeChangedCallback(null, null);
                }
                else
                {
                    sender.Bounds = bounds;
                }
            }
            finally
            {
                grid.GridUI.stopTrackingDesignerSize = false;
            }
            Glyph glyph = grid.GridUI.GetVerticalHeaderGlyph();
            if (glyph == null)
            {
                return;
            }
            GridBehavior gridBehavior = glyph.Behavior as GridBehavior;
            if (gridBehavior == null)
            {
                return;
            }
            gridBehavior.InvalidateGrid(glyph, bounds, oldBounds, true, false);
        }
        #endregion

        #region	Privates

        #region Grid overrides

        /// <summary>
        /// Lets the controller stand wherever an Adorner is expected. AddHeaderAdorner and
        /// RemoveHeaderAdorner pass this, so Contains, Insert and Remove act on the header adorner.
        /// </summary>
        public static implicit operator Adorner(GridController grid)
        {
            return grid.headerAdorner;
        }

        /// <summary>
        /// Recursive test for nested grids. It is true when the cell's designer is a grid whose
        /// controller has selected cells, or when any other cell of that sub-grid passes the same
        /// test; cells that are not grids give false. Only selected cells count here, not selected
        /// rows or columns.
        /// </summary>
        internal static bool TestSubGridsHaveSelection(CellRegion parentCell)
        {
            if (parentCell == null)
            {
                return false;
            }
            IGridDesigner adapter = parentCell.Designer as IGridDesigner;
            if (adapter == null)
            {
                return false;
            }
            if (adapter.GridUI != null && adapter.GridUI.gridSelection.Cells != null && adapter.GridUI.gridSelection.Cells.Length > 0)
            {
                return true;
            }
            foreach (CellRegion cell in adapter.Cells)
            {
                if (cell != null && cell != parentCell)
                {
                    if (TestSubGridsHaveSelection(cell))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Notification Service
        /// <summary>
        /// The notification service is resolved here; when it is unavailable, selection changes are
        /// never tracked. DetachEvents mirrors each subscription.
        /// </summary>
        private void AttachEvents()
        {
            if (designer != null)
            {
                designer.SizeChanged += DesignerSizeChangedCallback;
                designer.ControlRemoved += DesignerControlRemovedHandler;
                designer.ControlAdded += DesignerControlAddedHandler;
            }
            if (NotificationService != null)
            {
                NotificationService.SelectionChanged += SelectionChangedCallback;
            }
        }

        private void DetachEvents()
        {
            if (designer != null)
            {
                designer.SizeChanged -= DesignerSizeChangedCallback;
                designer.ControlRemoved -= DesignerControlRemovedHandler;
                designer.ControlAdded -= DesignerControlAddedHandler;
            }
            if (NotificationService != null)
            {
                NotificationService.SelectionChanged -= SelectionChangedCallback;
            }
        }

        /// <summary>
        /// The current bounds become the resize baseline first. The adapter recomputes its layout
        /// only when the size change did not come from this code, and the cell designers are then
        /// moved to their recalculated cell bounds.
        /// </summary>
        private void DesignerSizeChangedCallback(object sender, EventArgs e)
        {
            ResetLastResizeBounds();
            if (GridAdapter != null && !stopTrackingDesignerSize)
            {
                GridAdapter.Update();
            }
            if (controlGlyph != null)
            {
                controlGlyph.AdjustDesigners();
            }
        }

        /// <summary>
        /// The removed designer's glyph always leaves the default adorner, even during Reset, so no
        /// stale glyph remains. Only the component-removed notification is skipped while resetting.
        /// </summary>
        private void DesignerControlRemovedHandler(object sender, ControlEventArgs e)
        {
            ReportItemDesigner removedDesigner = e.Control as ReportItemDesigner;
            if (removedDesigner == null)
            {
                return;
            }
            removedDesigner.BehaviorService.RemoveFromDefaultAdorner(removedDesigner);
            if (inReset)
            {
                return;
            }
            NotificationService.OnComponentRemoved(designer, removedDesigner.ReportItem);
        }

        /// <summary>
        /// Suppressed during Reset, which sends one combined notification afterwards; otherwise
        /// each added cell designer reports its report item as added.
        /// </summary>
        private void DesignerControlAddedHandler(object sender, ControlEventArgs e)
        {
            if (inReset)
            {
                return;
            }
            ReportItemDesigner addedDesigner = e.Control as ReportItemDesigner;
            if (addedDesigner == null)
            {
                return;
            }
            NotificationService.OnComponentAdded(designer, addedDesigner.ReportItem);
        }

        /// <summary>
        /// Two passes over cells decide which cell frames to repaint. The first pass runs over the
        /// old selection: a cell whose designated item is no longer selected, while its own item is
        /// not selected either, is queued for repaint. Otherwise its designated item is remembered,
        /// so the second pass does not repaint it again.
        /// </summary>
        private void SelectionChangedCallback(object sender, EventArgs e)
        {
            Region invalidRegion = null;
            IComponent previousDesignatedItem = null;
            if (gridSelection.Cells != null)
            {
                foreach (CellRegion cell in gridSelection.Cells)
                {
                    if (cell.DesignatedItem != null && !designer.SelectionService.GetComponentSelected(cell.DesignatedItem)
                        && cell.Designer != null && !designer.SelectionService.GetComponentSelected(cell.Designer.ReportItem)
                        && cell.Designer.ControlGlyph != null)
                    {
                        Rectangle cellBounds = controlGlyph.GetCellDrawingBounds(cell);
                        // The cell's drawing bounds are widened by the thin selection frame so the
                        // frame drawn around the cell is included in the repaint.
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
                        previousDesignatedItem = cell.DesignatedItem;
                    }
                }
            }
            // The new snapshot decides whether any selection exists. Cells, columns and rows each
            // count, and any one of them keeps both adorners present.
            gridSelection = GridAdapter.GetSelection();
            bool hasCells = gridSelection.Cells != null && gridSelection.Cells.Length != 0;
            bool hasColumns = gridSelection.Columns != null && gridSelection.Columns.Length != 0;
            bool hasRows = gridSelection.Rows != null && gridSelection.Rows.Length != 0;
            if (hasCells || hasColumns || hasRows)
            {
                AddHeaderAdorner(hasColumns, hasRows);
                AddSelectionAdorner();
            }
            else
            {
                RemoveHeaderAdorner(true);
                RemoveSelectionAdorner();
            }
            // The second pass runs over the new selection. Cells whose designated item has just
            // become selected, while the cell's own item is not, are added to the same region so
            // that one Invalidate covers all of them.
            if (hasCells)
            {
                foreach (CellRegion cell in gridSelection.Cells)
                {
                    if (cell.DesignatedItem != null && previousDesignatedItem != cell.DesignatedItem
                        && designer.SelectionService.GetComponentSelected(cell.DesignatedItem)
                        && cell.Designer != null && !designer.SelectionService.GetComponentSelected(cell.Designer.ReportItem)
                        && cell.Designer.ControlGlyph != null)
                    {
                        Rectangle cellBounds = controlGlyph.GetCellDrawingBounds(cell);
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
            // For fixed-page reports the fixed-size glyph is shown only when this grid is the sole
            // selected component, and the whole adorner window is repainted to add or erase it.
            if (DesignerHelpers.IsFplReport(designer.Component))
            {
                if (designer.IsComponentSelected && designer.SelectionService.SelectionCount == 1)
                {
                    designer.BehaviorService.AddToDefaultAdorner(_fixedSizeGlyph);
                }
                else
                {
                    designer.BehaviorService.RemoveGlyph(_fixedSizeGlyph);
                }
                designer.BehaviorService.Invalidate();
            }
        }
        #endregion

        #region Resizing
        /// <summary>
        /// Asks the designer of the item's parent, when that parent is composite, to take the new
        /// bounds. The display location and size are converted to design units snapped to the grid
        /// spacing, in the units of the item's Left and Width. Without a site, host or composite
        /// parent designer it does nothing.
        /// </summary>
        private static void EnsureContainerSize(ReportItemDesigner focusedDesigner, Rectangle location)
        {
            if (focusedDesigner == null || focusedDesigner.ReportItem == null || focusedDesigner.ReportItem.Site == null)
            {
                return;
            }
            IReportItemCompositeDesigner containerDesigner;
            IDesignerHost host = focusedDesigner.ReportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
            {
                return;
            }
            containerDesigner = host.GetDesigner(focusedDesigner.ReportItem.Parent) as IReportItemCompositeDesigner;
            if (containerDesigner != null)
            {
                containerDesigner.SetBounds(focusedDesigner.ConversionService.DisplayPointToDesignPointWithGridSpacing(location.Location, focusedDesigner.ReportItem.Left.OriginalUnit),
                    focusedDesigner.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(location.Size, focusedDesigner.ReportItem.Width.OriginalUnit));
            }
        }

        private void ResetLastResizeBounds()
        {
            LastResizeBounds = designer.Bounds;
        }
        #endregion

        #region headers

        /// <summary>
        /// The first call inserts the adorner at index 0 and repaints the grid together with the
        /// header strips. Later calls repaint a header strip when its axis is now selected or was
        /// selected at the last paint; HasSelectedColumns and HasSelectedRows reflect the last
        /// Paint, so previously highlighted headers are redrawn as well.
        /// </summary>
        private void AddHeaderAdorner(bool addHorizontalGlyph, bool addVerticalGlyph)
        {
            if (!designer.BehaviorService.Adorners.Contains(this))
            {
                designer.BehaviorService.Adorners.Insert(0, this);
                InvalidateGrid(true);
                return;
            }

            if (addHorizontalGlyph || GetHorizontalHeaderGlyph().HasSelectedColumns)
            {
                designer.BehaviorService.Invalidate(GetHorizontalHeaderGlyph().Bounds);
                InvalidateGrid(false);
            }
            if (addVerticalGlyph || GetVerticalHeaderGlyph().HasSelectedRows)
            {
                designer.BehaviorService.Invalidate(GetVerticalHeaderGlyph().Bounds);
                InvalidateGrid(false);
            }
        }

        /// <summary>
        /// Inserted at index 0 only once; the repaint includes the header strips.
        /// </summary>
        private void AddSelectionAdorner()
        {
            if (!designer.BehaviorService.Adorners.Contains(selectionAdorner))
            {
                designer.BehaviorService.Adorners.Insert(0, selectionAdorner);
                InvalidateGrid(true);
            }
        }

        private void RemoveSelectionAdorner()
        {
            if (designer.BehaviorService.Adorners.Contains(selectionAdorner))
            {
                designer.BehaviorService.Adorners.Remove(selectionAdorner);
                InvalidateGrid(true);
            }
        }

        /// <summary>
        /// Dispose passes false and skips the repaint; the selection callback passes true.
        /// </summary>
        private void RemoveHeaderAdorner(bool invalidateGrid)
        {
            if (designer.BehaviorService.Adorners.Contains(this))
            {
                designer.BehaviorService.Adorners.Remove(this);
                if (invalidateGrid)
                {
                    InvalidateGrid(true);
                }
            }
        }

        /// <summary>
        /// Starts from the body glyph bounds, optionally extends them left and up by the header
        /// sizes, then inflates every side by the thin frame size so selection borders are
        /// repainted too. Example: body (100,100,200,80) with 20×20 headers becomes (80,80,220,100)
        /// before the frame inflation.
        /// </summary>
        private void InvalidateGrid(bool increaseClipArea)
        {
            Rectangle clipRect = ControlGlyph.Bounds;
            if (increaseClipArea)
            {
                clipRect.X -= headerAdornerWidth;
                clipRect.Width += headerAdornerWidth;
                clipRect.Y -= headerAdornerHeight;
                clipRect.Height += headerAdornerHeight;
            }
            clipRect.Inflate(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ControlBodyGlyph.ThinSelectionFrameSize);
            designer.BehaviorService.Invalidate(clipRect);
        }

        /// <summary>
        /// Relies on the column header glyph being the second glyph added in the constructor. It
        /// returns null when the adorner holds fewer than two glyphs.
        /// </summary>
        private ColumnHeaderGlyph GetHorizontalHeaderGlyph()
        {
            ColumnHeaderGlyph glphy = null;
            if (headerAdorner != null)
            {
                if (headerAdorner.Glyphs.Count >= 2)
                {
                    glphy = headerAdorner.Glyphs[1] as ColumnHeaderGlyph; //the second glyph is the one for the columns.
                }
            }
            return glphy;
        }

        /// <summary>
        /// Relies on the row header glyph being the third glyph. It returns null when the adorner
        /// holds fewer than three glyphs.
        /// </summary>
        private RowHeaderGlyph GetVerticalHeaderGlyph()
        {
            RowHeaderGlyph glphy = null;
            if (headerAdorner != null)
            {
                if (headerAdorner.Glyphs.Count >= 3)
                {
                    glphy = headerAdorner.Glyphs[2] as RowHeaderGlyph; //the third glyph is the one for the rows.
                }
            }
            return glphy;
        }

        /// <summary>
        /// Display-unit counterpart of GetColumnsWidthLength. Any out-of-range index gives 0, and a
        /// negative total is clamped to 0. Example: column widths of 50, 80 and 60 px give 140 for
        /// (1,2).
        /// </summary>
        private int GetColumnsWidth(int firstCol, int numberOfColumns)
        {
            int width = 0;
            for (int i = firstCol; i < firstCol + numberOfColumns; i++)
            {
                if (i < 0 || i >= NumberOfColumns)
                {
                    return 0;
                }
                width += ConversionService.HorizontalLengthToDisplayUnits(GridAdapter.ColumnWidths[i]);
            }
            if (width < 0)
            {
                width = 0;
            }
            return width;
        }

        /// <summary>
        /// Sums row heights in display units. Any out-of-range index gives 0; unlike the column
        /// version, the total is not clamped.
        /// </summary>
        private int GetRowsHeight(int firstRow, int numberOfRows)
        {
            int height = 0;
            for (int i = firstRow; i < firstRow + numberOfRows; i++)
            {
                if (i < 0 || i >= NumberOfRows)
                {
                    return 0;
                }
                height += ConversionService.VerticalLengthToDisplayUnits(GridAdapter.RowHeights[i]);
            }
            return height;
        }

        /// <summary>
        /// Zero when the adapter or its width list is missing, which turns every loop over columns
        /// into a no-op.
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
        /// Total of all row heights as a model length. AdjustGridSizeForRows takes it as the target
        /// height, and AdjustRowsHeights stores it in the shadow ComponentSize.
        /// </summary>
        public Length OriginalHeight
        {
            get
            {
                Length height = new Length();
                for (int i = 0; i < NumberOfRows; i++)
                {
                    height += GridAdapter.RowHeights[i];
                }
                return height;
            }
        }

        /// <summary>
        /// Total of all column widths, used the same way for the width.
        /// </summary>
        public Length OriginalWidth
        {
            get
            {
                Length width = new Length();
                for (int i = 0; i < NumberOfColumns; i++)
                {
                    width += GridAdapter.ColumnWidths[i];
                }
                return width;
            }
        }

        #region Drag & Drop helpers

        /// <summary>
        /// Only DataObjectNavigator data can be accepted. Data that is not a glyph collection, or a
        /// collection of several glyphs or of an empty first glyph, is accepted outright. A single
        /// dragged component is accepted only if the cell under the point is at least as wide and
        /// as tall as that component's designer's minimal size; a missing host or no cell gives
        /// false.
        /// </summary>
        public bool CanAccept(Point glyphLocation, object data)
        {
            DataObjectNavigator dataObjectNavigator = data as DataObjectNavigator;
            if (dataObjectNavigator != null)
            {
                var glyphCollection = dataObjectNavigator.GetObject() as GlyphCollection;
                if (glyphCollection == null)
                {
                    return true;
                }
                if (glyphCollection.Count > 1 || glyphCollection[0] == null || glyphCollection[0].Component == null)
                {
                    return true;
                }
                IComponent draggedComponent = glyphCollection[0].Component;
                IDesignerHost host = draggedComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host == null)
                {
                    return false;
                }
                var idesigner = host.GetDesigner(draggedComponent) as ReportItemDesigner;
                CellRegion cell = GetCellFromPoint(glyphLocation);
                if (idesigner != null && cell != null && cell.Designer != null)
                {
                    DesignSize minSize = idesigner.MinimalSize;
                    Length childWidth = cell.Designer.ComponentWidth;
                    Length childHeight = cell.Designer.ComponentHeight;
                    bool canAccept = childWidth >= minSize.Width && childHeight >= minSize.Height;
                    return canAccept;
                }
            }
            return false;
        }

        // Gets the cell under given point considering only first level of cells.
        private CellRegion GetCellFromPoint(Point glyphLocation)
        {
            // The first cell whose designer glyph contains the point wins; cells with no designer
            // or no glyph are skipped.
            foreach (CellRegion cell in GridAdapter.Cells)
            {
                if (cell == null)
                {
                    continue;
                }
                if (cell.Designer == null || cell.Designer.ControlGlyph == null)
                {
                    continue;
                }
                Rectangle childBounds = cell.Designer.ControlGlyph.Bounds;
                if (childBounds.Contains(glyphLocation))
                {
                    return cell;
                }
            }
            return null;
        }
        #endregion

        #region Cell navigation

        /// <summary>
        /// Returns the sentinel when the glyph is not the column header or when the point sits on a
        /// column boundary, so a boundary press starts a resize instead of a column selection.
        /// </summary>
        private int GetColumnFromPoint(Glyph g, Point p)
        {
            ColumnHeaderGlyph header = g as ColumnHeaderGlyph;
            if (header == null || header.GetColumnBoundFromPoint(p) > NullRowColumnIndex)
            {
                return NullRowColumnIndex;
            }
            return header.GetColumnFromPoint(p);
        }

        /// <summary>
        /// Same rule for rows: the sentinel for anything but the row header or for a point on a row
        /// boundary.
        /// </summary>
        private int GetRowFromPoint(Glyph g, Point p)
        {
            RowHeaderGlyph header = g as RowHeaderGlyph;
            if (header == null || header.GetRowBoundFromPoint(p) > NullRowColumnIndex)
            {
                return NullRowColumnIndex;
            }
            return header.GetRowFromPoint(p);
        }

        /// <summary>
        /// Scans all cells for one that starts just right of the current cell's last column
        /// (forward) or ends just left of its first column (backward) and that passes IsNearestRow.
        /// The first match in the Cells order wins; null when none exists.
        /// </summary>
        private CellRegion GetNextColumnCell(CellRegion cell, bool forward)
        {
            if (cell == null || GridAdapter.Cells.IndexOf(cell) < 0)
            {
                return null;
            }
            for (int i = 0; i < GridAdapter.Cells.Count; i++)
            {
                CellRegion candidate = GridAdapter.Cells[i];
                if ((forward && candidate.FirstColumn == cell.LastColumn + 1) || (!forward && candidate.LastColumn == cell.FirstColumn - 1))
                {
                    if (IsNearestRow(cell, candidate))
                    {
                        return candidate;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Moving down searches only the cells after the current one in the Cells list; moving up
        /// walks backward from the one before it. The first cell that begins just below, or ends
        /// just above, and passes IsNearestColumn is returned.
        /// </summary>
        private CellRegion GetNextRowCell(CellRegion cell, bool forward)
        {
            int index;
            if (cell == null || (index = GridAdapter.Cells.IndexOf(cell)) < 0)
            {
                return null;
            }
            if (forward)
            {
                for (int i = index + 1; i < GridAdapter.Cells.Count; i++)
                {
                    if (GridAdapter.Cells[i].FirstRow == cell.LastRow + 1 && IsNearestColumn(cell, GridAdapter.Cells[i]))
                    {
                        return GridAdapter.Cells[i];
                    }
                }
            }
            else
            {
                for (int i = index - 1; i >= 0; i--)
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
        /// True when the candidate covers the current cell's whole column range. Otherwise it is
        /// true only if the candidate starts at or before the current cell's first column, covers
        /// it, and ends before its last column. Example with current columns 2–4: 1–5 is true, 2–3
        /// is true, 3–5 is false and 0–1 is false.
        /// </summary>
        private static bool IsNearestColumn(CellRegion current, CellRegion candidate)
        {
            if (candidate.FirstColumn > current.FirstColumn || candidate.LastColumn < current.LastColumn)
            {
                if (candidate.FirstColumn <= current.FirstColumn && candidate.LastColumn >= current.FirstColumn)
                {
                    return candidate.LastColumn < current.LastColumn;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Row version of IsNearestColumn. With current rows 2–4, a candidate spanning rows 1–5 or
        /// 2–3 qualifies, while 3–5 or 0–1 does not.
        /// </summary>
        private static bool IsNearestRow(CellRegion current, CellRegion candidate)
        {
            if (candidate.FirstRow > current.FirstRow || candidate.LastRow < current.LastRow)
            {
                if (candidate.FirstRow <= current.FirstRow && candidate.LastRow >= current.FirstRow)
                {
                    return candidate.LastRow < current.LastRow;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Left offset of a cell inside the grid: the display width of all columns before its first
        /// column.
        /// </summary>
        private int GetLeftOffset(CellRegion cell)
        {
            if (cell != null)
            {
                return GetColumnsWidth(0, cell.FirstColumn);
            }
            return 0;
        }

        /// <summary>
        /// Top offset of a cell: the display height of all rows above its first row.
        /// </summary>
        private int GetTopOffset(CellRegion cell)
        {
            if (cell != null)
            {
                return GetRowsHeight(0, cell.FirstRow);
            }
            return 0;
        }

        private int GetWidth(CellRegion cell)
        {
            if (cell != null)
            {
                return GetColumnsWidth(cell.FirstColumn, cell.NumberOfColumns);
            }
            return 0;
        }

        private int GetHeight(CellRegion cell)
        {
            if (cell != null)
            {
                return GetRowsHeight(cell.FirstRow, cell.NumberOfRows);
            }
            return 0;
        }

        /// <summary>
        /// Cell rectangle relative to the grid origin. Example: columns of 50, 80 and 60 px and a
        /// cell at column 1 spanning two columns give x=50 and width=140.
        /// </summary>
        private Rectangle GetCellBounds(CellRegion cell)
        {
            return new Rectangle(GetLeftOffset(cell), GetTopOffset(cell), GetWidth(cell), GetHeight(cell));
        }
        #endregion
        #endregion
        #endregion

        #region Cells body
        /// <summary>
        /// Main glyph over the grid area. It owns the cell designers as child controls, places them
        /// from the column and row sizes, routes hit tests and objects to cells, paints
        /// designations and background, and supplies snap points per column and row.
        /// </summary>
        private sealed class GridBodyGlyph : GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ControlBodyGlyph
        {
            private readonly GridController grid;
            private readonly GridBehavior behavior;

            /// <summary>
            /// InitializeCells runs before the behavior field is assigned, so cell designers are
            /// added as soon as the glyph exists.
            /// </summary>
            public GridBodyGlyph(GridController gridInput)
                : base(gridInput.designer.BehaviorService, gridInput.designer, null)
            {
                grid = gridInput;
                InitializeCells();
                behavior = gridInput.Behavior;
            }

            public override GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Behavior Behavior => behavior;

            /// <summary>
            /// Recomputes each cell's bounds and reorders its glyph relative to this one. It runs
            /// after every designer size change and skips cells without a designer.
            /// </summary>
            public void AdjustDesigners()
            {
                foreach (CellRegion cell in grid.GridAdapter.Cells)
                {
                    if (cell == null || cell.Designer == null)
                    {
                        continue;
                    }
                    FixCellDesignerBounds(cell);
                    BehaviorService.SendGlyphToBack(cell.Designer.ControlGlyph, this);
                }
            }

            /// <summary>
            /// Snap glyphs of every cell come first, followed by the body glyph's own; a grid
            /// without cells uses only the base set.
            /// </summary>
            internal override IEnumerable<Glyph> GetAllSnapGlyphs()
            {
                if (grid.GridAdapter.Cells == null || grid.GridAdapter.Cells.Count == 0)
                {
                    return base.GetAllSnapGlyphs();
                }
                List<Glyph> glyphs = new List<Glyph>();
                foreach (CellRegion cell in grid.GridAdapter.Cells)
                {
                    glyphs.AddRange(cell.Designer.ControlGlyph.GetAllSnapGlyphs());
                }
                glyphs.AddRange(base.GetAllSnapGlyphs());
                return glyphs;
            }

            /// <summary>
            /// Clearing the child controls raises ControlRemoved for each cell designer, which
            /// removes its glyph from the default adorner. The cells are then re-added from the
            /// adapter's current list. Descendant designers at any depth are brought in front of
            /// their parent's glyph so nested content stays on top.
            /// </summary>
            public void Reset()
            {
                grid.designer.Controls.Clear();
                InitializeCells();
                foreach (CellRegion cell in grid.GridAdapter.Cells)
                {
                    if (cell != null && cell.Designer != null)
                    {
                        BehaviorService.SendGlyphToBack(cell.Designer.ControlGlyph, this);
                        var nestedDesigners = cell.Designer.Controls.OfType<ReportItemDesigner>()
                            .GetRecursive(d => d.Controls.OfType<ReportItemDesigner>());
                        foreach (ReportItemDesigner nestedDesigner in nestedDesigners)
                        {
                            BehaviorService.BringGlyphToFront(nestedDesigner.ControlGlyph, nestedDesigner.Parent.ControlGlyph);
                        }
                    }
                }
            }

            /// <summary>
            /// The inset alignment keeps the stroke inside the outlined edge, and the square caps
            /// close the corners where separate segments meet. The caller disposes the pen.
            /// </summary>
            internal static Pen GetSelectionPen(Color color)
            {
                return new Pen(color, ControlBodyGlyph.ThinSelectionFrameSize.Width)
                {
                    Alignment = PenAlignment.Inset,
                    StartCap = LineCap.Square,
                    EndCap = LineCap.Square
                };
            }

            /// <summary>
            /// The caller disposes the brush; DecorateDesignatedCells does this in its finally
            /// block.
            /// </summary>
            private static Brush GetCellBackgroundBrush()
            {
                return new SolidBrush(Color.FromKnownColor(KnownColor.ControlDark));
            }

            /// <summary>
            /// Builds the selection outline in adorner coordinates. Selected rows contribute their
            /// top, right and bottom edges, selected columns their left, bottom and right edges,
            /// and selected cells a full rectangle. Row and column indexes outside the grid are
            /// skipped.
            /// </summary>
            public GraphicsPath GetSelectionPath()
            {
                GraphicsPath path = new GraphicsPath();
                if (grid.gridSelection.HasSelectedRows)
                {
                    for (int i = 0; i < grid.gridSelection.Rows.Length; i++)
                    {
                        int row = grid.gridSelection.Rows[i];
                        if (row >= 0 && row < grid.NumberOfRows)
                        {
                            int top = grid.GetRowsHeight(0, row) + Bounds.Top;
                            int bottom = top + grid.ConversionService.VerticalLengthToDisplayUnits(grid.GridAdapter.RowHeights[row]);
                            path.AddLine(Bounds.Left, top, Bounds.Right, top);
                            path.AddLine(Bounds.Right, top, Bounds.Right, bottom);
                            path.AddLine(Bounds.Left, bottom, Bounds.Right, bottom);
                        }
                    }
                }
                if (grid.gridSelection.HasSelectedColumns)
                {
                    for (int i = 0; i < grid.gridSelection.Columns.Length; i++)
                    {
                        int column = grid.gridSelection.Columns[i];
                        if (column >= 0 && column < grid.NumberOfColumns)
                        {
                            int left = grid.GetColumnsWidth(0, column) + Bounds.Left;
                            int right = left + grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[column]);
                            path.AddLine(left, Bounds.Top, left, Bounds.Bottom);
                            path.AddLine(left, Bounds.Bottom, right, Bounds.Bottom);
                            path.AddLine(right, Bounds.Top, right, Bounds.Bottom);
                        }
                    }
                }
                if (grid.gridSelection.HasSelectedCells)
                {
                    for (int i = 0; i < grid.gridSelection.Cells.Length; i++)
                    {
                        Rectangle cellBounds = grid.gridSelection.Cells[i].Bounds;
                        cellBounds.Offset(Bounds.Left, Bounds.Top);
                        path.AddRectangle(cellBounds);
                    }
                }
                return path;
            }

            /// <summary>
            /// The ordinary selection is outlined in the default colour first; cells flagged as
            /// errors are then outlined again in red so they show on top.
            /// </summary>
            public void DrawBorders(Graphics graphics)
            {
                using (Pen pen = GetSelectionPen(DefaultSelectionColor))
                {
                    new SelectionBorderPainter(this, false).DrawBorders(graphics, pen);
                }
                if (grid.gridSelection.HasErrorCells)
                {
                    using (Pen errorPen = GetSelectionPen(Color.Red))
                    {
                        new SelectionBorderPainter(this, true).DrawBorders(graphics, errorPen);
                    }
                }
            }

            /// <summary>
            /// A composite child designer under the point returns null so that the child handles
            /// the cursor. Cells whose designer offers a field selector defer to that cell's own
            /// glyph; everything else uses the base hit test.
            /// </summary>
            public override Cursor GetHitTest(Point p)
            {
                Glyph childGlyph = behavior.GetControlGlyphFromPoint(p);
                if (childGlyph != null && childGlyph.ComponentDesigner is IReportItemCompositeDesigner)
                {
                    return null;
                }
                CellRegion cell = grid.GetCellFromPoint(p);
                if (cell != null)
                {
                    ReportItemDesigner cellDesigner = cell.Designer;
                    if (cellDesigner != null && cellDesigner is IFieldSelectorDesigner)
                    {
                        return cellDesigner.ControlGlyph.GetHitTest(p);
                    }
                }
                return base.GetHitTest(p);
            }

            /// <summary>
            /// Walks down through nested grids along the point. At a cell that is not a grid, the
            /// result is true only if the cell's component is selected and is also the object this
            /// glyph reports at the point, so a hit on a subtotal corner does not count. At a grid
            /// cell, the result is true when that sub-grid's component is selected or it has
            /// selected cells; otherwise the walk descends into it.
            /// </summary>
            private bool TestSubCellsSelected(Point p)
            {
                GridController current = grid;
                bool selected = false;
                while (current != null)
                {
                    CellRegion cell = current.GetCellFromPoint(p);
                    if (cell == null)
                    {
                        break;
                    }
                    IGridDesigner subGrid = cell.Designer as IGridDesigner;
                    if (subGrid == null)
                    {
                        if (current.designer != null && current.designer.SelectionService != null && cell.Designer.Component != null
                            && current.designer.SelectionService.GetComponentSelected(cell.Designer.Component)
                            && Equals(GetObjectAtPoint(p), cell.Designer.Component))
                        {
                            selected = true;
                        }
                        break;
                    }
                    if (subGrid.GridUI != null && subGrid.GridUI.designer != null && subGrid.GridUI.designer.SelectionService != null && cell.Designer.Component != null)
                    {
                        selected = subGrid.GridUI.designer.SelectionService.GetComponentSelected(cell.Designer.Component)
                            || (subGrid.GridUI.gridSelection.Cells != null && subGrid.GridUI.gridSelection.Cells.Length != 0);
                    }
                    if (selected)
                    {
                        break;
                    }
                    current = subGrid.GridUI;
                }
                return selected;
            }

            /// <summary>
            /// Descends to the deepest grid under the point, adding one to depth per level, so
            /// depth is 1 when the point lies only in the top grid. At that deepest level it is
            /// true when any other cell that is itself a grid contains a cell selection. The GridUI
            /// comparison stops a grid from recursing into itself.
            /// </summary>
            private static bool TestNearestSubGridsHaveSelection(GridController gridController, Point p, ref int depth)
            {
                if (gridController == null)
                {
                    return false;
                }
                depth = depth + 1;
                CellRegion cell = gridController.GetCellFromPoint(p);
                if (cell == null || cell.Designer == null)
                {
                    return false;
                }
                IGridDesigner subGrid = cell.Designer as IGridDesigner;
                if (subGrid != null && subGrid.GridUI != null && subGrid.GridUI != gridController)
                {
                    return TestNearestSubGridsHaveSelection(subGrid.GridUI, p, ref depth);
                }
                if (gridController.GridAdapter == null)
                {
                    return false;
                }
                foreach (CellRegion other in gridController.GridAdapter.Cells)
                {
                    if (other != null && other != cell && other.Designer is IGridDesigner && GridController.TestSubGridsHaveSelection(other))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// True only when Shift alone is held, a cell lies under the point, and no other cell
            /// of this grid is selected.
            /// </summary>
            private static bool TestShiftBehavior(GridController gridController, Point p)
            {
                if (Control.ModifierKeys != Keys.Shift || gridController == null)
                {
                    return false;
                }
                CellRegion cell = gridController.GetCellFromPoint(p);
                if (cell == null || gridController.GridAdapter == null || gridController.GridAdapter.Cells == null)
                {
                    return false;
                }
                foreach (CellRegion other in gridController.GridAdapter.Cells)
                {
                    if (other != null && other != cell && gridController.gridSelection.IsCellSelected(other))
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// A null cursor means this glyph does not claim the selection at the point. Without
            /// Shift that happens when sub-cells are already selected or when the point lies inside
            /// a nested grid whose sibling grids hold a selection. With Shift it happens when no
            /// other cell of this grid is selected. Otherwise the ordinary hit-test cursor is
            /// returned.
            /// </summary>
            internal override Cursor GetHitSelectionTest(Point p)
            {
                if (Control.ModifierKeys != Keys.Shift)
                {
                    if (TestSubCellsSelected(p))
                    {
                        return null;
                    }
                    int depth = 0;
                    if (TestNearestSubGridsHaveSelection(grid, p, ref depth) && depth > 1)
                    {
                        return null;
                    }
                }
                else if (TestShiftBehavior(grid, p))
                {
                    return null;
                }
                return base.GetHitTest(p);
            }

            /// <summary>
            /// In a subtotal cell, a point inside the corner triangle returns the designated item,
            /// and any other point returns the cell's own component. Points outside every cell fall
            /// back to the base object.
            /// </summary>
            internal override object GetObjectAtPoint(Point p)
            {
                CellRegion cell = grid.GetCellFromPoint(p);
                if (cell != null)
                {
                    if (cell.CellDesignation == CellRegion.Designation.Subtotal)
                    {
                        Region designatedArea = behavior.GetCellDesignatedArea(cell);
                        if (designatedArea != null && designatedArea.IsVisible(p))
                        {
                            return cell.DesignatedItem;
                        }
                    }
                    return cell.Designer.Component;
                }
                return base.GetObjectAtPoint(p);
            }

            /// <summary>
            /// A Rectangle excludes its Right and Bottom coordinates, so one extra pixel keeps
            /// drawing on those edges inside the clip.
            /// </summary>
            public override Rectangle ClipBounds
            {
                get
                {
                    Rectangle clipBounds = ControlBounds;
                    clipBounds.Width += 1;
                    clipBounds.Height += 1;
                    return clipBounds;
                }
            }

            /// <summary>
            /// Reports the fixed-size glyph's bounds whenever the controller has one, and the base
            /// bounds otherwise. ControlBounds still exposes the base bounds for the background
            /// fill and the clip.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (grid == null || grid.FixedSizeGlyph == null)
                    {
                        return base.Bounds;
                    }
                    return grid.FixedSizeGlyph.GetFixedSizeBounds();
                }
            }

            protected internal override Rectangle ControlBounds => base.Bounds;

            /// <summary>
            /// The fixed-size frame is drawn before the body so the body paints over it.
            /// Designations and the background are skipped when only the selection is painted.
            /// </summary>
            public override void Paint(PaintEventArgs e)
            {
                if (grid.FixedSizeGlyph != null)
                {
                    grid.FixedSizeGlyph.RenderFixedSizeFrame(e.Graphics);
                }
                base.Paint(e);
                if (!PaintSelectionOnly(e))
                {
                    DecorateDesignatedCells(e);
                }
            }

            public override Guid UIContext => grid.GridAdapter.GetUIContext();

            private void InitializeCells()
            {
                foreach (CellRegion cell in grid.GridAdapter.Cells)
                {
                    AddCellDesigner(cell);
                }
            }

            /// <summary>
            /// Adding the designer as a child control raises ControlAdded, which sends a
            /// component-added notification unless Reset is running. Cells without a designer are
            /// skipped.
            /// </summary>
            private void AddCellDesigner(CellRegion cell)
            {
                if (cell == null || cell.Designer == null)
                {
                    return;
                }
                grid.designer.Controls.Add(cell.Designer);
                FixCellDesignerBounds(cell);
                cell.Designer.UpdateGrid();
            }

            /// <summary>
            /// The cell's bounds and its designer's bounds are both set to the rectangle computed
            /// from the column and row sizes. The report item then takes its size from the
            /// designer's parent-cell size, and descendants are checked so none is left with a zero
            /// display size.
            /// </summary>
            public void FixCellDesignerBounds(CellRegion cell)
            {
                if (cell == null || cell.Designer == null)
                {
                    return;
                }
                ReportItemDesigner cellDesigner = cell.Designer;
                cell.Bounds = GetCellBounds(cell);
                cellDesigner.Bounds = cell.Bounds;
                ReportItem item = cellDesigner.Component as ReportItem;
                if (item != null)
                {
                    Length width, height;
                    cellDesigner.GetParentCellSize(out width, out height);
                    item.Width = width;
                    item.Height = height;
                    EnsureChildrenSize(item);
                }
            }

            /// <summary>
            /// Recurses through every descendant designer. A child with zero display width or
            /// height while its model size is non-zero is resynchronised from its component.
            /// </summary>
            private static void EnsureChildrenSize(ReportItem item)
            {
                if (item == null || item.Site == null)
                {
                    return;
                }
                IDesignerHost host = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host == null)
                {
                    return;
                }
                Control itemDesigner = host.GetDesigner(item) as Control;
                if (itemDesigner == null)
                {
                    return;
                }
                foreach (Control child in itemDesigner.Controls)
                {
                    ReportItemDesigner childDesigner = child as ReportItemDesigner;
                    if (childDesigner != null && childDesigner.ReportItem != null)
                    {
                        Length zero = Length.Zero;
                        if ((childDesigner.Width == 0 && childDesigner.ReportItem.Width != zero) || (childDesigner.Height == 0 && childDesigner.ReportItem.Height != zero))
                        {
                            childDesigner.SynchronizeWithComponent();
                        }
                        EnsureChildrenSize(childDesigner.ReportItem);
                    }
                }
            }

            private Rectangle GetCellBounds(CellRegion cell)
            {
                return grid.GetCellBounds(cell);
            }

            /// <summary>
            /// Shifts the cell's grid-relative bounds by this glyph's origin into adorner-window
            /// coordinates.
            /// </summary>
            public Rectangle GetCellDrawingBounds(CellRegion cell)
            {
                Rectangle drawingBounds = cell.Bounds;
                drawingBounds.X = drawingBounds.X + Bounds.Left;
                drawingBounds.Y = drawingBounds.Y + Bounds.Top;
                return drawingBounds;
            }

            /// <summary>
            /// Cells that intersect the clip are unioned into one region, and designated cells are
            /// decorated along the way. That region is then excluded from the clip, so the
            /// ControlDark fill reaches only the parts of the grid not covered by any repainted
            /// cell. The graphics state is restored and the brush disposed in finally.
            /// </summary>
            private void DecorateDesignatedCells(PaintEventArgs e)
            {
                Rectangle controlBounds = ControlBounds;
                Brush backgroundBrush = null;
                Region cellsRegion = null;
                GraphicsState state = e.Graphics.Save();
                try
                {
                    for (int i = 0; i < grid.GridAdapter.Cells.Count; i++)
                    {
                        CellRegion cell = grid.GridAdapter.Cells[i];
                        Rectangle cellBounds = cell.Bounds;
                        cellBounds.X += controlBounds.Left;
                        cellBounds.Y += controlBounds.Top;
                        if (e.ClipRectangle.IntersectsWith(cellBounds))
                        {
                            if (cellsRegion == null)
                            {
                                cellsRegion = new Region(cellBounds);
                            }
                            else
                            {
                                cellsRegion.Union(cellBounds);
                            }
                            if (cell.CellDesignation != CellRegion.Designation.None)
                            {
                                behavior.DecorateCell(e.Graphics, cell);
                            }
                        }
                    }
                    if (cellsRegion != null)
                    {
                        e.Graphics.SetClip(cellsRegion, CombineMode.Exclude);
                    }
                    if (e.Graphics.Clip.IsVisible(controlBounds))
                    {
                        backgroundBrush = GetCellBackgroundBrush();
                        e.Graphics.FillRectangle(backgroundBrush, controlBounds);
                    }
                }
                finally
                {
                    if (backgroundBrush != null)
                    {
                        backgroundBrush.Dispose();
                    }
                    e.Graphics.Restore(state);
                }
            }

            private static SnapPoint2 CreateSnapPoint(SnapLineType type, PointF location, Length left, Length top, Length right, Length bottom)
            {
                return new SnapPoint2(type, location, HitTestPoints.HitNull)
                {
                    ComponentLeft = left,
                    ComponentTop = top,
                    ComponentBottom = bottom,
                    ComponentRight = right
                };
            }

            /// <summary>
            /// Adds four snap points per column, at the top and bottom of its left and right edges,
            /// and four per row, at the left and right of its top and bottom edges, all in twips.
            /// Positions accumulate from the grid's left or top edge. Example: columns of 1in and
            /// 2in from left L put column 0 at L and L+1440 and column 1 at L+1440 and L+4320. Each
            /// point carries that column's or row's extents.
            /// </summary>
            internal override IEnumerable<SnapPoint2> GetFixedPoints()
            {
                RectangleF twipsBounds = GetComponentBoundsAsTwips();
                List<SnapPoint2> points = new List<SnapPoint2>(base.GetFixedPoints());
                ReportComponentDesigner componentDesigner = ComponentDesigner as ReportComponentDesigner;

                float position = twipsBounds.Left;
                Length columnLeft = Length.Zero;
                for (int i = 0; i < grid.NumberOfColumns; i++)
                {
                    Length columnWidth = grid.GetColumnsWidthLength(i, 1);
                    Length top = Length.FromTwips(twipsBounds.Top, columnLeft.OriginalUnit);
                    Length bottom = Length.FromTwips(twipsBounds.Bottom, columnLeft.OriginalUnit);
                    Length right = columnLeft + columnWidth;
                    points.Add(DesignerGridHelpers.SetColumnItemSize(CreateSnapPoint(SnapLineType.BoundLeft, new PointF(position, twipsBounds.Top), columnLeft, top, right, bottom), componentDesigner));
                    points.Add(DesignerGridHelpers.SetColumnItemSize(CreateSnapPoint(SnapLineType.BoundLeft, new PointF(position, twipsBounds.Bottom), columnLeft, top, right, bottom), componentDesigner));
                    position += columnWidth.ToTwips();
                    points.Add(DesignerGridHelpers.SetColumnItemSize(CreateSnapPoint(SnapLineType.BoundRight, new PointF(position, twipsBounds.Top), columnLeft, top, right, bottom), componentDesigner));
                    points.Add(DesignerGridHelpers.SetColumnItemSize(CreateSnapPoint(SnapLineType.BoundRight, new PointF(position, twipsBounds.Bottom), columnLeft, top, right, bottom), componentDesigner));
                    columnLeft += columnWidth;
                }

                position = twipsBounds.Top;
                Length rowTop = Length.Zero;
                for (int i = 0; i < grid.NumberOfRows; i++)
                {
                    Length rowHeight = grid.GetRowsHeightLength(i, 1);
                    Length left = Length.FromTwips(twipsBounds.Left, rowTop.OriginalUnit);
                    Length right = Length.FromTwips(twipsBounds.Right, rowTop.OriginalUnit);
                    Length bottom = rowTop + rowHeight;
                    points.Add(DesignerGridHelpers.SetRowItemSize(CreateSnapPoint(SnapLineType.BoundTop, new PointF(twipsBounds.Left, position), left, rowTop, right, bottom), componentDesigner));
                    points.Add(DesignerGridHelpers.SetRowItemSize(CreateSnapPoint(SnapLineType.BoundTop, new PointF(twipsBounds.Right, position), left, rowTop, right, bottom), componentDesigner));
                    position += rowHeight.ToTwips();
                    points.Add(DesignerGridHelpers.SetRowItemSize(CreateSnapPoint(SnapLineType.BoundBottom, new PointF(twipsBounds.Left, position), left, rowTop, right, bottom), componentDesigner));
                    points.Add(DesignerGridHelpers.SetRowItemSize(CreateSnapPoint(SnapLineType.BoundBottom, new PointF(twipsBounds.Right, position), left, rowTop, right, bottom), componentDesigner));
                    rowTop += rowHeight;
                }
                return points.AsReadOnly();
            }

            /// <summary>
            /// Splits the selection into single row-and-column units, marks which sides touch
            /// another selected unit, and draws only the open sides, so adjacent selections merge
            /// into one outline.
            /// </summary>
            internal sealed class SelectionBorderPainter
            {
                private readonly GridBodyGlyph bodyGlyph;
                private List<SelectionElement> selectionElements;

                public SelectionBorderPainter(GridBodyGlyph bodyGlyph, bool errorCellsOnly)
                {
                    this.bodyGlyph = bodyGlyph;
                    Initialize(errorCellsOnly);
                }

                public void DrawBorders(Graphics graphics, Pen pen)
                {
                    foreach (SelectionElement element in selectionElements)
                    {
                        element.Draw(graphics, pen);
                    }
                }

                /// <summary>
                /// Chooses either the error cells or the rows, columns and cells of the selection.
                /// Adjacency is computed only after every unit has been added, because a unit's
                /// neighbours may be added later.
                /// </summary>
                private void Initialize(bool errorCellsOnly)
                {
                    selectionElements = new List<SelectionElement>();
                    if (errorCellsOnly)
                    {
                        if (bodyGlyph.grid.gridSelection.HasErrorCells)
                        {
                            foreach (CellRegion cell in bodyGlyph.grid.gridSelection.ErrorCells)
                            {
                                AddCell(cell);
                            }
                        }
                    }
                    else
                    {
                        if (bodyGlyph.grid.gridSelection.HasSelectedRows)
                        {
                            foreach (int row in bodyGlyph.grid.gridSelection.Rows)
                            {
                                AddRow(row);
                            }
                        }
                        if (bodyGlyph.grid.gridSelection.HasSelectedColumns)
                        {
                            foreach (int column in bodyGlyph.grid.gridSelection.Columns)
                            {
                                AddColumn(column);
                            }
                        }
                        if (bodyGlyph.grid.gridSelection.HasSelectedCells)
                        {
                            foreach (CellRegion cell in bodyGlyph.grid.gridSelection.Cells)
                            {
                                AddCell(cell);
                            }
                        }
                    }
                    foreach (SelectionElement element in selectionElements)
                    {
                        GetAdjacent(element);
                    }
                }

                /// <summary>
                /// The unit in column 0 starts with its left side marked adjacent, so a selected
                /// row's outline stays open toward the row header, matching GetSelectionPath, which
                /// also omits that edge.
                /// </summary>
                private void AddRow(int row)
                {
                    AddElement(new SelectionElement(bodyGlyph, row, 0, true, false, false, false));
                    for (int column = 1; column < bodyGlyph.grid.GridAdapter.ColumnWidths.Count; column++)
                    {
                        AddElement(new SelectionElement(bodyGlyph, row, column));
                    }
                }

                /// <summary>
                /// Likewise the unit in row 0 starts with its top marked adjacent, leaving a
                /// selected column's outline open toward the column header.
                /// </summary>
                private void AddColumn(int column)
                {
                    AddElement(new SelectionElement(bodyGlyph, 0, column, false, true, false, false));
                    for (int row = 1; row < bodyGlyph.grid.GridAdapter.RowHeights.Count; row++)
                    {
                        AddElement(new SelectionElement(bodyGlyph, row, column));
                    }
                }

                /// <summary>
                /// Adds every unit covered by a merged cell, so a cell spanning 2 rows and 3
                /// columns yields 6 units.
                /// </summary>
                private void AddCell(CellRegion cell)
                {
                    for (int row = cell.FirstRow; row <= cell.LastRow; row++)
                    {
                        for (int column = cell.FirstColumn; column <= cell.LastColumn; column++)
                        {
                            AddElement(new SelectionElement(bodyGlyph, row, column));
                        }
                    }
                }

                /// <summary>
                /// The Contains check is by reference; the loop below catches a unit at the same
                /// row and column, such as one shared by a selected row and a selected column. It
                /// merges the adjacency flags into the existing unit instead of adding a duplicate.
                /// </summary>
                private void AddElement(SelectionElement element)
                {
                    if (selectionElements.Contains(element))
                    {
                        return;
                    }
                    foreach (SelectionElement existing in selectionElements)
                    {
                        if (existing.Row != element.Row || existing.Column != element.Column)
                        {
                            continue;
                        }
                        if (element.AdjacentLeft)
                        {
                            existing.AdjacentLeft = true;
                        }
                        if (element.AdjacentTop)
                        {
                            existing.AdjacentTop = true;
                        }
                        if (element.AdjacentRight)
                        {
                            existing.AdjacentRight = true;
                        }
                        if (element.AdjacentBottom)
                        {
                            existing.AdjacentBottom = true;
                        }
                        return;
                    }
                    selectionElements.Add(element);
                }

                /// <summary>
                /// Marks a side as adjacent when another unit sits directly next to it in the same
                /// row or the same column.
                /// </summary>
                private void GetAdjacent(SelectionElement element)
                {
                    foreach (SelectionElement other in selectionElements)
                    {
                        if (element == other)
                        {
                            continue;
                        }
                        if (element.Row == other.Row && element.Column == other.Column + 1)
                        {
                            element.AdjacentLeft = true;
                        }
                        if (element.Row == other.Row && element.Column == other.Column - 1)
                        {
                            element.AdjacentRight = true;
                        }
                        if (element.Column == other.Column && element.Row == other.Row + 1)
                        {
                            element.AdjacentTop = true;
                        }
                        if (element.Column == other.Column && element.Row == other.Row - 1)
                        {
                            element.AdjacentBottom = true;
                        }
                    }
                }

                internal sealed class SelectionElement
                {
                    private readonly int row;
                    private readonly int column;
                    private readonly GridBodyGlyph bodyGlyph;
                    private bool adjacentLeft;
                    private bool adjacentTop;
                    private bool adjacentRight;
                    private bool adjacentBottom;

                    public SelectionElement(GridBodyGlyph bodyGlyph, int row, int column)
                        : this(bodyGlyph, row, column, false, false, false, false)
                    {
                    }

                    public SelectionElement(GridBodyGlyph bodyGlyph, int row, int column, bool adjacentLeft, bool adjacentTop, bool adjacentRight, bool adjacentBottom)
                    {
                        this.bodyGlyph = bodyGlyph;
                        this.row = row;
                        this.column = column;
                        this.adjacentLeft = adjacentLeft;
                        this.adjacentTop = adjacentTop;
                        this.adjacentRight = adjacentRight;
                        this.adjacentBottom = adjacentBottom;
                    }

                    public bool AdjacentLeft
                    {
                        get { return adjacentLeft; }
                        set { adjacentLeft = value; }
                    }

                    public bool AdjacentTop
                    {
                        get { return adjacentTop; }
                        set { adjacentTop = value; }
                    }

                    public bool AdjacentRight
                    {
                        get { return adjacentRight; }
                        set { adjacentRight = value; }
                    }

                    public bool AdjacentBottom
                    {
                        get { return adjacentBottom; }
                        set { adjacentBottom = value; }
                    }

                    public int Row => row;

                    public int Column => column;

                    /// <summary>
                    /// The unit's rectangle comes from the accumulated display sizes of the
                    /// preceding columns and rows, offset by the body glyph's origin. Example:
                    /// column widths of 50 and 80 px put column 1 at 50 px from the left edge with
                    /// width 80. Only sides without a selected neighbour are drawn.
                    /// </summary>
                    public void Draw(Graphics graphics, Pen pen)
                    {
                        int left = (Column > 0 ? bodyGlyph.grid.GetColumnsWidth(0, Column) : 0) + bodyGlyph.Bounds.Left;
                        int top = (Row > 0 ? bodyGlyph.grid.GetRowsHeight(0, Row) : 0) + bodyGlyph.Bounds.Top;
                        int height = bodyGlyph.grid.GetRowsHeight(Row, 1);
                        int width = bodyGlyph.grid.GetColumnsWidth(Column, 1);
                        if (!AdjacentLeft)
                        {
                            graphics.DrawLine(pen, left, top, left, top + height);
                        }
                        if (!AdjacentTop)
                        {
                            graphics.DrawLine(pen, left, top, left + width, top);
                        }
                        if (!AdjacentRight)
                        {
                            graphics.DrawLine(pen, left + width, top, left + width, top + height);
                        }
                        if (!AdjacentBottom)
                        {
                            graphics.DrawLine(pen, left, top + height, left + width, top + height);
                        }
                    }
                }
            }
        }
        #endregion

        #region Columns and Rows Header
        /// <summary>
        /// Square in the corner where the two header strips meet, drawn raised. It uses its own
        /// default behavior rather than the shared grid behavior.
        /// </summary>
        private sealed class CornerGlyph : GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph
        {
            private readonly GridController grid;
            public CornerGlyph(GridController gridInput)
                : base(new GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior())
            {
                this.grid = gridInput;
            }
            /// <summary>
            /// The designer's origin is mapped to adorner-window coordinates and then moved up and
            /// left by the header size, which places the square just outside the grid's top-left
            /// corner.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (grid.designer == null)
                    {
                        return new Rectangle();
                    }
                    Rectangle bounds = new Rectangle(0, 0, grid.headerAdornerWidth, grid.headerAdornerHeight);
                    bounds.Location = grid.designer.BehaviorService.ControlToAdornerWindow(grid.designer);
                    bounds.X -= grid.headerAdornerWidth;
                    bounds.Y -= grid.headerAdornerHeight;
                    return bounds;
                }
            }

            public override Control ComponentDesigner => grid.designer;

            public override IComponent Component => grid.designer.Component;

            public override Cursor GetHitTest(Point p)
            {
                if (Bounds.Contains(p))
                    return Behavior.Cursor;
                return null;
            }
            public override void Paint(PaintEventArgs e)
            {
                if (e == null || e.Graphics == null)
                    return;

                ControlRendering cr = new ControlRendering(Component.Site, null);
                cr.DrawHorizontalConvexRectangle(Bounds, e.Graphics);
            }
        }


        /// <summary>
        /// Strip as wide as the designer, drawn just above it. Each column is painted raised or
        /// sunken according to the selection, and presses on column boundaries start a resize.
        /// </summary>
        private sealed class ColumnHeaderGlyph : GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph
        {
            private readonly GridController grid;
            private bool hasSelectedColumns = false;
            public ColumnHeaderGlyph(GridController gridInput)
                : base(gridInput.Behavior)
            {
                this.grid = gridInput;
            }

            public override Rectangle Bounds
            {
                get
                {
                    if (grid.designer == null)
                    {
                        return new Rectangle();
                    }
                    Rectangle bounds = new Rectangle(0, 0, grid.designer.Width, grid.headerAdornerHeight);
                    bounds.Location = grid.designer.BehaviorService.ControlToAdornerWindow(grid.designer);
                    bounds.Y -= grid.headerAdornerHeight;
                    return bounds;
                }
            }

            public override Control ComponentDesigner => grid.designer;

            public override IComponent Component => grid.designer.Component;

            /// <summary>
            /// Shows the west-east resize cursor over a boundary the adapter allows to be sized.
            /// The right boundary of the last column of a grid nested in a parent grid is excluded
            /// and shows the normal cursor instead.
            /// </summary>
            public override Cursor GetHitTest(Point p)
            {
                if (Bounds.Contains(p))
                {
                    int colBoundary = GetColumnBoundFromPoint(p);
                    bool isAParentGridInfraBnd = colBoundary == grid.NumberOfColumns - 1 && grid.designer.IsParentGrid;

                    if (colBoundary >= 0 && grid.GridAdapter.CanSizeColumn(colBoundary) && !isAParentGridInfraBnd)
                        return Cursors.SizeWE;

                    return Behavior.Cursor;
                }

                return null;
            }

            /// <summary>
            /// The selection flag is recomputed on every paint, and AddHeaderAdorner reads it to
            /// decide whether the strip needs repainting. Columns of zero or negative display width
            /// are skipped without moving the running left edge.
            /// </summary>
            public override void Paint(PaintEventArgs e)
            {
                hasSelectedColumns = false;

                if (grid.GridAdapter == null)
                {
                    return;
                }
                int left = Bounds.Left;
                ControlRendering cr = new ControlRendering(Component.Site, null);
                for (int i = 0; i < grid.NumberOfColumns; i++)
                {
                    int width;
                    if ((width = grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[i])) <= 0)
                    {
                        continue;
                    }
                    bool isSel = grid.gridSelection.IsColumnSelected(i);
                    Rectangle rect = new Rectangle(left, Bounds.Top, width, Bounds.Height);
                    if (isSel)
                    {
                        cr.DrawHorizontalConcaveRectangle(rect, e.Graphics);
                    }
                    else
                    {
                        cr.DrawHorizontalConvexRectangle(rect, e.Graphics);
                    }

                    if (isSel)
                    {
                        hasSelectedColumns = true;
                    }
                    left += width;
                }
            }

            /// <summary>
            /// A boundary hit takes precedence over the column body. When neither applies, the
            /// grid's own component is returned; otherwise the adapter's component for that column.
            /// </summary>
            internal override object GetObjectAtPoint(Point p)
            {
                int col;
                if ((col = GetColumnBoundFromPoint(p)) < 0)
                {
                    col = GetColumnFromPoint(p);
                }
                if (col < 0)
                {
                    return Component;
                }
                return this.grid.GridAdapter.GetComponentForColumn(col);
            }

            public override Guid UIContext => grid.GridAdapter.GetUIContext();

            /// <summary>
            /// Walks the columns left to right, accumulating widths, and returns the index whose
            /// rectangle contains the point, or -1. A zero-width column contains no point.
            /// </summary>
            internal int GetColumnFromPoint(Point p)
            {
                // Calculates the position of each column from the widths of the preceding columns.
                int left = Bounds.Left;
                for (int i = 0; i < grid.NumberOfColumns; i++)
                {
                    int width = grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[i]);
                    Rectangle r = new Rectangle(left, Bounds.Top, width, Bounds.Height);
                    if (r.Contains(p))
                    {
                        return i;
                    }
                    left += width;
                }
                return -1;
            }

            /// <summary>
            /// After each column the running edge is advanced, and a band of
            /// GridBoundaryHitTestSize.Width is centred on it. With a band of 6 and columns of 50
            /// and 80 px, boundary 0 covers offsets 47–52 and boundary 1 covers 127–132 from the
            /// strip's left edge.
            /// </summary>
            internal int GetColumnBoundFromPoint(Point p)
            {
                int left = Bounds.Left;

                // Checks the boundary after each column, based on the widths up to the considered column.
                for (int i = 0; i < grid.NumberOfColumns; i++)
                {
                    int width = grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[i]);
                    left += width;
                    Rectangle r = new Rectangle(left - GridBoundaryHitTestSize.Width / 2, Bounds.Top, GridBoundaryHitTestSize.Width, Bounds.Height);
                    if (r.Contains(p))
                    {
                        return i;
                    }
                }
                return -1;
            }
            public bool HasSelectedColumns => hasSelectedColumns;
        }

        /// <summary>
        /// Strip as tall as the designer, drawn just left of it. Each row is painted raised or
        /// sunken, may carry an image and caption from the adapter, and presses on row boundaries
        /// start a resize.
        /// </summary>
        private sealed class RowHeaderGlyph : GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph
        {
            private bool hasSelectedRows = false;
            private readonly GridController grid;
            private const string FontName = "Tahoma";
            private const int FontSize = 6;

            public RowHeaderGlyph(GridController gridInput)
                : base(gridInput.Behavior)
            {
                this.grid = gridInput;
            }

            public override Rectangle Bounds
            {
                get
                {
                    if (grid.designer == null)
                    {
                        return new Rectangle();
                    }
                    Rectangle bounds = new Rectangle(0, 0, grid.headerAdornerWidth, grid.designer.Height);
                    bounds.Location = grid.designer.BehaviorService.ControlToAdornerWindow(grid.designer);
                    bounds.X -= grid.headerAdornerWidth;
                    return bounds;
                }
            }

            public override Control ComponentDesigner => grid.designer;

            public override IComponent Component => grid.designer.Component;

            /// <summary>
            /// Shows the north-south resize cursor over a sizable row boundary, except the last
            /// row's boundary of a grid nested in a parent grid.
            /// </summary>
            public override Cursor GetHitTest(Point p)
            {
                if (Bounds.Contains(p))
                {
                    int rowBoundary = GetRowBoundFromPoint(p);
                    bool isAParentGridInfraBnd = rowBoundary == grid.NumberOfRows - 1 && grid.designer.IsParentGrid;
                    if (rowBoundary >= 0 && grid.GridAdapter.CanSizeRow(rowBoundary) && !isAParentGridInfraBnd)
                        return Cursors.SizeNS;
                    return Behavior.Cursor;
                }
                return null;
            }

            /// <summary>
            /// The selection flag is recomputed on every paint. Rows with a positive height are
            /// painted raised or sunken; the running top advances by the row height whether or not
            /// the row was drawn.
            /// </summary>
            public override void Paint(PaintEventArgs e)
            {
                hasSelectedRows = false;

                if (grid.GridAdapter == null)
                {
                    return;
                }

                int top = Bounds.Top;
                // The font is kept here to avoid it being disposed prematurely.
                Font font = null;
                ControlRendering cr = new ControlRendering(Component.Site, null);
                try
                {
                    for (int i = 0; i < grid.NumberOfRows; i++)
                    {
                        // The adapter supplies an image and caption for each row.
                        ImageTextCaption gridRowHeaderImage = grid.GridAdapter.GetRowHeaderImage(i);
                        int height = grid.ConversionService.VerticalLengthToDisplayUnits(grid.GridAdapter.RowHeights[i]);
                        bool isSel = grid.gridSelection.IsRowSelected(i);
                        if (height > 0)
                        {
                            Rectangle rect = new Rectangle(Bounds.Left, top, Bounds.Width, height);
                            if (isSel)
                            {
                                cr.DrawVerticalConcaveRectangle(rect, e.Graphics);
                            }
                            else
                            {
                                cr.DrawVerticalConvexRectangle(rect, e.Graphics);
                            }
                        }
                        if (gridRowHeaderImage.Image != null)
                        {
                            // The image is centred in the row and trimmed on the right so it never
                            // extends past the strip; its width never goes below zero.
                            Rectangle rect = new Rectangle(Bounds.Left + (Bounds.Width - gridRowHeaderImage.Image.Width) / 2, top + (height - gridRowHeaderImage.Image.Height) / 2, gridRowHeaderImage.Image.Width, gridRowHeaderImage.Image.Height);
                            if (rect.Right > Bounds.Right)
                            {
                                rect.Width = Math.Max(0, Bounds.Right - rect.Left);
                            }

                            // The image is drawn only in rows taller than the image itself.
                            if (height > gridRowHeaderImage.Image.Height)
                            {
                                e.Graphics.DrawImage(gridRowHeaderImage.Image, rect);
                            }

                            if (gridRowHeaderImage.TextPosition != ImageTextCaption.CombineTextPosition.LeftTop && gridRowHeaderImage.Text.Length > 0)
                            {
                                // According to the chosen combine position, the Y position must be calculated    
                                if (font == null)
                                {
                                    font = new Font(FontName, FontSize);
                                }
                                StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat;
                                if (format != null)
                                {
                                    format.LineAlignment = StringAlignment.Near;
                                    format.Alignment = StringAlignment.Near;
                                }
                                // RightTop places the caption at the image's top; other positions
                                // start a quarter of its height lower. The caption starts a third
                                // of the way across the image. Example: an image rect at (10,100)
                                // sized 12×16 puts a non-RightTop caption at (14,104).
                                rect.Y = gridRowHeaderImage.TextPosition == ImageTextCaption.CombineTextPosition.RightTop ? rect.Top : rect.Top + rect.Height / 4;
                                rect.X = rect.Left + rect.Width / 3;
                                e.Graphics.DrawString(gridRowHeaderImage.Text, font, SystemBrushes.ControlText, rect, format);
                            }
                        }

                        if (isSel)
                        {
                            hasSelectedRows = true;
                        }
                        top += height;
                    }
                }
                finally
                {
                    if (font != null)
                    {
                        font.Dispose();
                    }
                }
            }

            /// <summary>
            /// Row counterpart of the column lookup: heights are accumulated top to bottom, and the
            /// first row rectangle containing the point wins, or -1.
            /// </summary>
            internal int GetRowFromPoint(Point p)
            {
                // Calculates the position of each row from the heights of the preceding rows.
                int top = Bounds.Top;
                for (int i = 0; i < grid.NumberOfRows; i++)
                {
                    int height = grid.ConversionService.VerticalLengthToDisplayUnits(grid.GridAdapter.RowHeights[i]);
                    Rectangle r = new Rectangle(Bounds.Left, top, Bounds.Width, height);
                    if (r.Contains(p))
                    {
                        return i;
                    }
                    top += height;
                }
                return -1;
            }

            /// <summary>
            /// A band of GridBoundaryHitTestSize.Height is centred on the bottom edge of each row,
            /// the running top accumulating heights.
            /// </summary>
            internal int GetRowBoundFromPoint(Point p)
            {
                // Checks the boundary after each row, based on the heights up to the considered row.
                int top = Bounds.Top;
                for (int i = 0; i < grid.NumberOfRows; i++)
                {
                    int height = grid.ConversionService.VerticalLengthToDisplayUnits(grid.GridAdapter.RowHeights[i]);
                    top += height;
                    Rectangle r = new Rectangle(Bounds.Left, top - GridBoundaryHitTestSize.Height / 2, Bounds.Width, GridBoundaryHitTestSize.Height);
                    if (r.Contains(p))
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// A row boundary takes precedence over the row body. Outside both the grid's component
            /// is returned; otherwise the adapter's component for that row.
            /// </summary>
            internal override object GetObjectAtPoint(Point p)
            {
                int row;
                if ((row = GetRowBoundFromPoint(p)) < 0)
                {
                    row = GetRowFromPoint(p);
                }
                if (row < 0)
                {
                    return Component;
                }
                return this.grid.GridAdapter.GetComponentForRow(row);
            }

            public override Guid UIContext => grid.GridAdapter.GetUIContext();

            public bool HasSelectedRows => hasSelectedRows;
        }
        #endregion

        /// <summary>
        /// Transparent layer over the grid area that only paints the merged selection borders. Its
        /// null hit test lets mouse input reach the glyphs beneath it.
        /// </summary>
        private sealed class SelectionOverlayGlyph : GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph
        {
            private readonly GridController _grid;

            public SelectionOverlayGlyph(GridController gridInput)
                : base(gridInput.Behavior)
            {
                this._grid = gridInput;
            }

            public override Rectangle Bounds
            {
                get
                {
                    return _grid.designer == null
                        ? new Rectangle()
                        : new Rectangle(0, 0, _grid.designer.Width, _grid.designer.Height) { Location = _grid.designer.BehaviorService.ControlToAdornerWindow(_grid.designer) };
                }
            }

            public override Control ComponentDesigner => _grid.designer;

            public override IComponent Component => _grid.designer.Component;

            public override Guid UIContext => _grid.GridAdapter.GetUIContext();

            public override Cursor GetHitTest(Point p)
            {
                return null;
            }

            public override void Paint(PaintEventArgs e)
            {
                _grid.controlGlyph.DrawBorders(e.Graphics);
            }
        }

        /// <summary>
        /// Shared input handler. It keeps a cell anchor and hover cell for drag selection, a start
        /// and last column or row for header drag selection, and for resizing the tracked elements,
        /// the mouse-down point and whether a transaction is open.
        /// </summary>
        private sealed class GridBehavior : DefaultControlBehavior
        {
            private readonly GridController grid;
            /// <summary>
            /// Rows or columns selected when a header resize began; every step of that drag resizes
            /// all of them together.
            /// </summary>
            private int[] trackedElements;
            /// <summary>
            /// Mouse-down point; a resize cancelled with a button other than the left one is
            /// replayed to this point.
            /// </summary>
            private Point mouseOldLoc;
            private CellRegion startCell;
            /// <summary>
            /// Selection at mouse-down. Without Shift it is added to the range selected by
            /// dragging; it is cleared on mouse-up.
            /// </summary>
            private ICollection prevSelectedCells;
            private CellRegion lastCell;
            /// <summary>
            /// Set once a header drag has opened a transaction, so ResizeComponent does not open a
            /// second one. ResizeComponent closes the transaction and clears the flag.
            /// </summary>
            private bool transactionStarted;
            private int startColumn = NullRowColumnIndex;
            private int startRow = NullRowColumnIndex;
            private int lastColumn = NullRowColumnIndex;
            private int lastRow = NullRowColumnIndex;

            /// <summary>
            /// The null check has to come before the designer's Leave event is used. On Leave the
            /// cell anchor is dropped, so a later Shift-click starts a new range.
            /// </summary>
            public GridBehavior(GridController gridInput)
            {
                grid = gridInput;
                if (grid == null)
                {
                    throw new ArgumentNullException("gridInput");
                }
                if (this.grid != null)
                {
                    grid.designer.Leave += GridDesignerOnLeaveHandler;
                }
            }
            private void GridDesignerOnLeaveHandler(object sender, EventArgs e)
            {
                startCell = null;
            }

            #region Column/Row Selection

            /// <summary>
            /// Takes the smallest row and column box covering both cells and adds the report item
            /// of every cell lying entirely inside it. Example: start at row 1 column 1 and end at
            /// row 3 column 2 give rows 1–3 and columns 1–2; a cell spanning columns 2–3 is left
            /// out. The previous selection, if given, is appended after the range.
            /// </summary>
            private object[] GetIntermediateCells(CellRegion startCell, CellRegion endCell, ICollection prevSelectedCells)
            {
                List<object> arr = new List<object>();
                if (startCell != null && endCell != null)
                {
                    int firstColumn = Math.Min(startCell.FirstColumn, endCell.FirstColumn);
                    int lastColumn = Math.Max(startCell.LastColumn, endCell.LastColumn);
                    int firstRow = Math.Min(startCell.FirstRow, endCell.FirstRow);
                    int lastRow = Math.Max(startCell.LastRow, endCell.LastRow);
                    foreach (CellRegion cell in grid.GridAdapter.Cells)
                    {
                        if (cell.FirstRow >= firstRow && cell.LastRow <= lastRow && cell.FirstColumn >= firstColumn && cell.LastColumn <= lastColumn)
                        {
                            arr.Add(cell.Designer.ReportItem);
                        }
                    }
                }
                if (prevSelectedCells != null)
                {
                    foreach (IComponent selectedCell in prevSelectedCells)
                    {
                        arr.Add(selectedCell);
                    }
                }
                return arr.ToArray();
            }

            /// <summary>
            /// Inclusive range in either direction; start 4 and end 2 yield the components for 2, 3
            /// and 4. A negative index on either end gives an empty array.
            /// </summary>
            private object[] GetGridRowColumnsFromInterval(int startIndex, int endIndex, bool isColumn)
            {
                List<object> arr = new List<object>();
                if (startIndex > -1 && endIndex > -1)
                {
                    int firstE = Math.Min(startIndex, endIndex);
                    int lastE = Math.Max(startIndex, endIndex);
                    for (int i = firstE; i <= lastE; i++)
                    {
                        arr.Add(isColumn ? grid.GridAdapter.GetComponentForColumn(i) : grid.GridAdapter.GetComponentForRow(i));
                    }
                }
                return arr.ToArray();
            }

            /// <summary>
            /// A header press captures which rows or columns are selected at that moment, and the
            /// resize then applies to all of them. Any other glyph is sized as a whole by the base
            /// handler.
            /// </summary>
            internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs info)
            {
                if (IsHeaderGlyph(g))
                {
                    var sel = grid.GridAdapter.GetSelection();
                    if (g is RowHeaderGlyph)
                    {
                        trackedElements = sel.Rows;
                    }
                    else
                    {
                        trackedElements = sel.Columns;
                    }
                }

                //Consider the sizing of the grid area as a whole
                base.OnMouseSizeCapture(g, info);
            }
            /// <summary>
            /// Field selectors of every other cell are hidden first. For the left button, header
            /// presses set the start column or row, and Shift or Control is recognised only when
            /// pressed alone.
            /// </summary>
            public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
            {
                CellRegion currentCell = grid.GetCellFromPoint(mouseLoc);
                //Code to hide the the Field Selector of the TextBox to be changed or of previously selected cells
                foreach (IFieldSelectorDesigner designerObj in from cell in grid.GridAdapter.Cells where cell != currentCell select cell.Designer into designerObj1 where designerObj1 is IFieldSelectorDesigner select (IFieldSelectorDesigner)designerObj1)
                {
                    designerObj.ShowFieldSelector = false;
                }

                if (button == MouseButtons.Left)
                {
                    int col = grid.GetColumnFromPoint(g, mouseLoc);
                    int row = grid.GetRowFromPoint(g, mouseLoc);
                    mouseOldLoc = mouseLoc;
                    bool shiftDown = Control.ModifierKeys == Keys.Shift;
                    bool ctrlDown = Control.ModifierKeys == Keys.Control;
                    // With Shift and an existing anchor, startCell is kept, so
                    // GetIntermediateCells below selects the range from the anchor to the clicked
                    // cell.
                    startCell = shiftDown && startCell != null ? startCell : currentCell;
                    // Each tracker takes the header index under the press when
                    // CanChangeStartColumnRow allows it, and is reset to the sentinel otherwise.
                    startColumn = CanChangeStartColumnRow(startColumn) ? col : NullRowColumnIndex;
                    startRow = CanChangeStartColumnRow(startRow) ? row : NullRowColumnIndex;
                    if (shiftDown)
                    {
                        grid.designer.SelectionService.SetSelectedComponents(GetIntermediateCells(startCell, currentCell, null), SelectionTypes.Replace);
                    }
                    // A plain click selects the cell's report item. Subtotal cells are left to the
                    // object reported at the point, which may be their designated item.
                    if (!ctrlDown && !shiftDown && startCell != null && startCell.CellDesignation != CellRegion.Designation.Subtotal)
                    {
                        grid.designer.SelectionService.SetSelectedComponents(new IComponent[] { startCell.Designer.ReportItem });
                    }
                    // Recorded after any change above, so a later drag adds its range to the
                    // selection as it stands after this press.
                    prevSelectedCells = grid.designer.SelectionService.GetSelectedComponents();
                }
                if (currentCell != null)
                {
                    ReportItemDesigner idesigner = currentCell.Designer;
                    // The press is forwarded to the cell's own glyph behavior, except for cells
                    // that are themselves grids, which fall through to the base handler.
                    if (idesigner != null && idesigner.ControlGlyph != null && idesigner.ControlGlyph.Behavior != null && !(idesigner.ControlGlyph.ComponentDesigner is IGridDesigner))
                    {
                        return idesigner.ControlGlyph.Behavior.OnMouseDown(idesigner.ControlGlyph, button, mouseLoc);
                    }
                }
                return base.OnMouseDown(g, button, mouseLoc);
            }

            /// <summary>
            /// Without Shift or Control the trackers always update. With either key they update
            /// only when an anchor already exists and at most one component is selected; otherwise
            /// OnMouseDown resets them to the sentinel.
            /// </summary>
            private bool CanChangeStartColumnRow(int prevColOrRow)
            {
                return ((Control.ModifierKeys != Keys.Shift && Control.ModifierKeys != Keys.Control) || ((prevColOrRow != NullRowColumnIndex) && grid.designer.SelectionService.SelectionCount <= 1));
            }

            /// <summary>
            /// Entering a new cell with the left button held and an anchor set selects the range
            /// from the anchor, replacing the selection; without Shift the earlier selection is
            /// kept as well. Without a drag, entering a cell moves the hover notification between
            /// field-selector cells.
            /// </summary>
            public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLoc)
            {
                CellRegion currentCell = grid.GetCellFromPoint(mouseLoc);
                if (currentCell != null && currentCell != lastCell)
                {
                    bool shiftDown = Control.ModifierKeys == Keys.Shift;
                    if (MouseButtons.Left == button && startCell != null)
                    {
                        grid.designer.SelectionService.SetSelectedComponents(GetIntermediateCells(startCell, currentCell, shiftDown ? null : prevSelectedCells), SelectionTypes.Replace);
                        lastCell = currentCell;
                        return true;
                    }

                    // Shows the Field Selector of an individual TextBox
                    if (lastCell != null)
                    {
                        ReportItemDesigner idesignerLast = lastCell.Designer;
                        if (idesignerLast is IFieldSelectorDesigner)
                        {
                            idesignerLast.ControlGlyph.Behavior.OnMouseLeave(g);
                        }
                    }
                    ReportItemDesigner idesigner = currentCell.Designer;
                    if (idesigner is IFieldSelectorDesigner)
                    {
                        idesigner.ControlGlyph.Behavior.OnMouseEnter(g);
                    }
                    lastCell = currentCell;
                }

                // A header drag extends the column or row range from its start to the column or
                // row under the mouse, using the cell's first column or row when the mouse is over
                // a cell. Selection changes only when that index differs from the last one.
                if (button == MouseButtons.Left)
                {
                    if (startColumn > NullRowColumnIndex)
                    {
                        int col = currentCell != null ? currentCell.FirstColumn : grid.GetColumnFromPoint(g, mouseLoc);
                        if (col > NullRowColumnIndex && col != lastColumn)
                        {
                            grid.designer.SelectionService.SetSelectedComponents(GetGridRowColumnsFromInterval(startColumn, col, true), SelectionTypes.Replace);
                            lastColumn = col;
                            return true;
                        }
                    }
                    if (startRow > NullRowColumnIndex)
                    {
                        int row = currentCell != null ? currentCell.FirstRow : grid.GetRowFromPoint(g, mouseLoc);
                        if (row > NullRowColumnIndex && row != lastRow)
                        {
                            grid.designer.SelectionService.SetSelectedComponents(GetGridRowColumnsFromInterval(startRow, row, false), SelectionTypes.Replace);
                            lastRow = row;
                            return true;
                        }
                    }
                }
                // Resize handling comes after selection handling, so an active header resize
                // consumes the move before the base behavior sees it.
                if (ResizeGridElement(g, mouseLoc))
                {
                    return true;
                }
                return base.OnMouseMove(g, button, mouseLoc);
            }

            /// <summary>
            /// A left-button release commits a size drag; any other button reverts it. The tracking
            /// info and the resize baseline are then reset, while moves and clicks go to the base
            /// handler.
            /// </summary>
            public override bool OnMouseUp(Glyph g, MouseButtons button)
            {
                prevSelectedCells = null;
                if (TrackingInfo.TrackSize)
                {
                    ClearDraggedGlyphs(g);
                    if (button == MouseButtons.Left)
                        ResizeComponent(g);
                    else
                        this.RevertComponent(g);
                }
                else
                {
                    return base.OnMouseUp(g, button);
                }
                TrackingInfo = new MouseTrackingInfo();
                grid.ResetLastResizeBounds();
                return true;
            }

            /// <summary>
            /// For header drags the resize is replayed to the mouse-down point, restoring the
            /// sizes, and then committed like a normal resize; other glyphs use the base revert.
            /// </summary>
            private void RevertComponent(Glyph g)
            {
                if (ResizeGridElement(g, mouseOldLoc))
                    ResizeComponent(g);
                else
                    RevertComponentDesigner(g);
            }

            #endregion

            #region	Drag & Drop Handling

            /// <summary>
            /// Drops are handled only while a move is tracked over the body glyph with data
            /// present. A cell must lie under the point, and data without glyphs needs the
            /// container's consent. Several glyphs can go only into a composite cell, and navigator
            /// data makes the cell's component the logical selection.
            /// </summary>
            public override void OnDragOver(Glyph g, DragEventArgs e)
            {
                if (e == null)
                {
                    return;
                }
                if (!TrackingInfo.TrackMove || !(g is GridBodyGlyph) || e.Data == null)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                DragDropInfo info = new DragDropInfo(this, g, e, true);
                CellRegion cell = grid.GetCellFromPoint(info.Location);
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
                else if (info.DataObjectNavigator != null)
                {
                    if (cell.Designer != null)
                    {
                        grid.designer.SelectionService.LogicalSelection = cell.Designer.Component;
                    }
                }
                // The insertion marker is updated before DragDrop is replaced, because
                // UpdateVisualClue compares the new point with the stored location to erase the
                // old marker.
                if (DragDrop.DataObjectNavigator != null)
                {
                    if (DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
                    {
                        UpdateVisualClue(cell, info.Location);
                    }
                }
                DragDrop = info;
                e.Effect = DragDrop.Effects;
            }

            /// <summary>
            /// A null cell erases any insertion marker drawn for report data.
            /// </summary>
            public override void OnDragLeave(Glyph g, EventArgs e)
            {
                if (DragDrop.DataObjectNavigator != null)
                {
                    if (DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
                    {
                        UpdateVisualClue(null, default(Point));
                    }
                }
                base.OnDragLeave(g, e);
            }

            /// <summary>
            /// The grid handles only a move drag that allows Copy or Move and lands on the body
            /// glyph; anything else goes to the base handler. The insertion marker is erased first,
            /// and ProcessingMove stays set for the whole drop, with a finally block clearing it.
            /// </summary>
            public override void OnDragDrop(Glyph g, DragEventArgs e)
            {
                var dragDrop = this.DragDrop;
                if (!dragDrop.Dragging || !TrackingInfo.TrackMove || e == null || e.Data == null || (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
                {
                    base.OnDragDrop(g, e);
                    return;
                }
                if (g is GridBodyGlyph == false)
                {
                    base.OnDragDrop(g, e);
                    return;
                }

                dragDrop = this.DragDrop;
                if (dragDrop.DataObjectNavigator != null)
                {
                    dragDrop = this.DragDrop;
                    if (dragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
                    {
                        UpdateVisualClue(null, default(Point));
                    }
                }
                ProcessingMove = true;
                try
                {
                    dragDrop = this.DragDrop;
                    // Dropping a nested data set is ignored.
                    if (dragDrop.DataObjectNavigator?.Nodes.Count > 0)
                    {
                        dragDrop = this.DragDrop;
                        if (dragDrop.DataObjectNavigator?.Nodes[0]?.GetObject() is GrapeCity.ActiveReports.PageReportModel.DataSet dataSet && dataSet != null && dataSet.IsNested())
                        {
                            return;
                        }
                    }
                    // The drop event replaces the info stored during drag-over, and the wizard
                    // runs with a context built from it; only a completed wizard places an item.
                    DragDrop = new DragDropInfo(this, g, e, true);
                    ReportItemCreator assigner = new ReportItemCreator(CreateDragDropInfoContext());
                    IDesignerHost host = grid.designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    var arDesignerService = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
                    ReportItemWizardResult result = assigner.GetReportItemUsingWizard(host, arDesignerService);

                    if (result.Cancelled == false)
                    {
                        DropItemToCell(result.Component, result);
                    }
                }
                finally
                {
                    ProcessingMove = false;
                }
                TrackingInfo = new MouseTrackingInfo();
                DragDrop = new DragDropInfo();
            }
            #endregion

            #region Key Down & Leave Mouse for TextBox Field

            /// <summary>
            /// Arrow keys on the body glyph with something selected go to the adapter, and the
            /// event counts as handled only when the adapter moved the selection. Other keys and
            /// glyphs use the base handler.
            /// </summary>
            public override void OnKeyDown(Glyph g, KeyEventArgs e)
            {
                if (g is GridBodyGlyph == false || grid.designer.SelectionService.SelectionCount == 0 || (e.KeyCode != Keys.Left && e.KeyCode != Keys.Right && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down))
                {
                    base.OnKeyDown(g, e);
                    return;
                }

                if (grid.GridAdapter.MoveSelection(e))
                {
                    e.Handled = true;
                }
            }

            /// <summary>
            /// Leaving the grid hides the hovered cell's field selector, resets the hover and
            /// header drag trackers, and forwards the leave to every cell glyph's behavior.
            /// </summary>
            public override bool OnMouseLeave(Glyph g)
            {
                if (lastCell != null)
                {
                    if (lastCell.Designer is IFieldSelectorDesigner)
                    {
                        ((IFieldSelectorDesigner)lastCell.Designer).ShowFieldSelector = false;
                    }
                }
                lastCell = null;
                lastColumn = NullRowColumnIndex;
                lastRow = NullRowColumnIndex;

                foreach (CellRegion cell in grid.GridAdapter.Cells)
                {
                    if (cell != null && cell.Designer != null && cell.Designer.ControlGlyph != null)
                    {
                        cell.Designer.ControlGlyph.Behavior.OnMouseLeave(g);
                    }
                }
                return base.OnMouseLeave(g);
            }
            #endregion

            #region	Drag & Drop helpers
            internal Glyph GetControlGlyphFromPoint(Point loc)
            {
                CellRegion cell = grid.GetCellFromPoint(loc);
                if (cell == null || cell.Designer == null)
                {
                    return null;
                }
                return cell.Designer.ControlGlyph;
            }
            #endregion

            #region Helper methods

            /// <summary>
            /// Reflects visually where the Report Data or Document Outline data items would be dropped once the mouse is released.
            /// </summary>
            /// <param name="cell"></param>
            /// <param name="location"></param>
            private void UpdateVisualClue(CellRegion cell, Point location)
            {
                // Nothing happens when the point has not moved. The previous marker, if there was
                // one, is erased by invalidating the old cell's selection frame whenever the cell
                // or the insert direction changed.
                if (location == DragDrop.Location)
                {
                    return;
                }
                CellRegion oldCell = grid.GetCellFromPoint(DragDrop.Location);
                // Where to insert to the existing collection of cells.
                CellRegion.DropInsertDirection oldDropPlace = oldCell != null ? grid.GridAdapter.GetDropInsertDirection(oldCell, DragDrop.Location, default(Point)) : CellRegion.DropInsertDirection.Default;
                CellRegion.DropInsertDirection dropPlace = cell != null ? grid.GridAdapter.GetDropInsertDirection(cell, location, default(Point)) : CellRegion.DropInsertDirection.Default;
                if (oldDropPlace != CellRegion.DropInsertDirection.Default)
                {
                    // To erase existing clue 
                    if (oldCell != cell || dropPlace != oldDropPlace)
                    {
                        ControlBodyGlyph controlGlyph = oldCell.Designer.ControlGlyph as ControlBodyGlyph;
                        if (controlGlyph != null)
                        {
                            grid.designer.BehaviorService.Invalidate(controlGlyph.GetSelectionFrameBounds());
                        }
                    }
                }
                if (cell == null)
                {
                    return;
                }
                if (dropPlace == CellRegion.DropInsertDirection.Default)
                {
                    return;
                }
                // The marker is a bar one frame-width thick, centred on the chosen edge and
                // extended by one frame width. With a frame width of 4 and a cell glyph at
                // (100,50) sized 80×20, Left gives (98,48,4,24).
                Rectangle drawingRect = new Rectangle();
                if (dropPlace == CellRegion.DropInsertDirection.Left || dropPlace == CellRegion.DropInsertDirection.Right)
                {
                    drawingRect.X = dropPlace == CellRegion.DropInsertDirection.Left
                        ? cell.Designer.ControlGlyph.Bounds.Left - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2
                        : cell.Designer.ControlGlyph.Bounds.Right - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
                    drawingRect.Y = cell.Designer.ControlGlyph.Bounds.Top - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
                    drawingRect.Height = cell.Designer.ControlGlyph.Bounds.Height + ControlBodyGlyph.ThinSelectionFrameSize.Width;
                    drawingRect.Width = ControlBodyGlyph.ThinSelectionFrameSize.Width;
                }
                else if (dropPlace == CellRegion.DropInsertDirection.Top || dropPlace == CellRegion.DropInsertDirection.Bottom)
                {
                    drawingRect.X = cell.Designer.ControlGlyph.Bounds.Left - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
                    drawingRect.Width = cell.Designer.ControlGlyph.Bounds.Width + ControlBodyGlyph.ThinSelectionFrameSize.Width;
                    drawingRect.Y = dropPlace == CellRegion.DropInsertDirection.Top
                        ? cell.Designer.ControlGlyph.Bounds.Top - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2
                        : cell.Designer.ControlGlyph.Bounds.Bottom - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
                    drawingRect.Height = ControlBodyGlyph.ThinSelectionFrameSize.Width;
                }
                else
                {
                    return;
                }
                // Drawn straight onto the adorner window rather than in Paint, so the next repaint
                // of that area removes it: a black outline with a white interior.
                System.Drawing.Graphics g = grid.designer.BehaviorService.AdornerWindowGraphics;
                g.DrawRectangle(new Pen(Color.Black), drawingRect);
                drawingRect.Inflate(-1, -1);
                g.FillRectangle(Brushes.White, drawingRect);
            }

            private static bool IsHeaderGlyph(Glyph g)
            {
                return g is RowHeaderGlyph || g is ColumnHeaderGlyph;
            }

            /// <summary>
            /// Returns at once when the glyph's behavior refuses to move it, or when there is no
            /// component designer or sited component. The location before the resize is saved so
            /// the fixed-size glyph can be told how far the grid moved.
            /// </summary>
            protected override void ResizeComponent(Glyph g)
            {
                if (g != null && g.Behavior != null)
                {
                    if (!g.Behavior.CanMoveGlyph(g))
                    {
                        return;
                    }
                }
                ReportComponentDesigner idesigner;
                if (g == null || (idesigner = g.ComponentDesigner as ReportComponentDesigner) == null)
                {
                    return;
                }

                if (g.Component == null || g.Component.Site == null)
                {
                    return;
                }

                Length oldX = idesigner.ComponentLeft;
                Length oldY = idesigner.ComponentTop;

                // Opens a transaction only if a header drag has not already opened one. The
                // finally block below ends the transaction on every path through the try block and
                // clears the flag.
                if (!transactionStarted)
                {
                    idesigner.StartTransaction();
                }
                try
                {
                    IFixedSizeDesigner fixedSizeDesigner = idesigner as IFixedSizeDesigner;
                    FixedSizeGlyph fixedSizeGlyph = fixedSizeDesigner?.FixedSizeGlyph;
                    if (fixedSizeGlyph != null)
                    {
                        var reportItemLocation = fixedSizeDesigner.CurrentLocation;
                        // There are two resizings, one for the cell below (grid), which
                        // either increases or decreases the row or column and one for
                        // the top glyph (the grid toplevel area glyph) which handles the movement.
                        // One smaller location of the grid toplevel area usually accompanies the
                        // enlargement of a row or column and vice versa.
                        fixedSizeGlyph.MainGlyphUpdateBeforeResize(reportItemLocation.Left - oldX,
                            reportItemLocation.Top - oldY);
                    }

                    // The changing notification is sent here only when this method opened the
                    // transaction and the glyph is not a body glyph; a header drag has already
                    // sent one.
                    UpdateParentDesigners();
                    if (!transactionStarted && !(g is ControlBodyGlyph) && idesigner.NotificationService != null)
                    {
                        idesigner.NotificationService.OnComponentChanging(this, new ComponentChangingEventArgs(idesigner.Component, null));
                    }

                    // A body glyph resize copies the designer's bounds into the component and
                    // snaps them to the design grid. Header glyphs commit row heights or column
                    // widths instead.
                    if (g is GridBodyGlyph)
                    {
                        ((ReportItemDesigner)idesigner).SynchronizeWithDesigner(false);
                        PerformSnapToGrid(idesigner);
                    }
                    else if (g is RowHeaderGlyph)
                    {
                        AdjustRowsHeights(g);
                    }
                    else if (g is ColumnHeaderGlyph)
                    {
                        AdjustColumnWidths(g);
                    }

                    // Calculate to move the Fixed-size glyph around
                    if (fixedSizeGlyph != null)
                    {
                        fixedSizeGlyph.MainGlyphUpdate(idesigner.ComponentLeft - oldX, idesigner.ComponentTop - oldY);
                    }
                }
                finally
                {
                    idesigner.EndTransaction();
                    transactionStarted = false;
                }
            }

            /// <summary>
            /// Location and size are each converted to display units and back to grid-snapped
            /// design values before they are stored as shadow properties.
            /// </summary>
            private void PerformSnapToGrid(ReportComponentDesigner idesigner)
            {
                Point displayPoint = idesigner.ConversionService.ToDisplayPoint(idesigner.ComponentLeft, idesigner.ComponentTop);
                idesigner.SetShadowProperty(nameof(idesigner.ComponentLocation), idesigner.ConversionService.ToGridPoint(displayPoint));

                Size displaySize = idesigner.ConversionService.ToDisplaySize(idesigner.ComponentWidth, idesigner.ComponentHeight);
                idesigner.SetShadowProperty(nameof(idesigner.ComponentSize), idesigner.ConversionService.ToGridSize(displaySize));
            }

            /// <summary>
            /// Sums the selected sizes, snaps that sum through ToGridSize (the height carries the
            /// value), and spreads the difference evenly over the selected items. Example: rows of
            /// 0.3in and 0.4in total 0.7in; if the grid snaps that to 0.75in, each row gains
            /// 0.025in (36 twips).
            /// </summary>
            private Length CalculateLengthDelta(ICollection<int> indexes, IList<Length> sizes)
            {
                Length.Unit unit = grid.designer.DesignerCultureService.DefaultLengthUnit;
                Length wrongSum = Length.FromTwips(0, unit);

                foreach (int i in indexes)
                {
                    wrongSum += sizes[i];
                }

                Length goodSum = this.grid.ConversionService.ToGridSize(new DesignSize(default(Length), wrongSum)).Height;
                Length delta = Length.FromTwips((goodSum.ToTwips() - wrongSum.ToTwips()) / indexes.Count, unit);
                return delta;
            }

            /// <summary>
            /// Snaps the selected rows so their total lands on the design grid, resizes the grid to
            /// the new total height, and stores that height in the shadow ComponentSize.
            /// </summary>
            private void AdjustRowsHeights(Glyph g)
            {
                CellSelection gridSel = grid.GridAdapter.GetSelection();
                ReportComponentDesigner idesigner = (ReportComponentDesigner)g.ComponentDesigner;
                Length delta = CalculateLengthDelta(gridSel.Rows, grid.GridAdapter.RowHeights);
                grid.GridAdapter.IncreaseRowsHeight(gridSel.Rows, delta, idesigner.ReportDesigner.MinimalSizingIncrement);
                GridController.AdjustGridSizeForRows(grid.designer);
                idesigner.SetShadowProperty(nameof(idesigner.ComponentSize), new DesignSize(idesigner.ComponentWidth, (idesigner as IGridDesigner).GridUI.OriginalHeight));
            }

            /// <summary>
            /// Column version of AdjustRowsHeights: it snaps the selected widths, resizes the grid,
            /// and stores the new total width.
            /// </summary>
            private void AdjustColumnWidths(Glyph g)
            {
                CellSelection gridSel = grid.GridAdapter.GetSelection();
                ReportComponentDesigner idesigner = (ReportComponentDesigner)g.ComponentDesigner;
                Length delta = CalculateLengthDelta(gridSel.Columns, grid.GridAdapter.ColumnWidths);
                grid.GridAdapter.IncreaseColumnsWidth(gridSel.Columns, delta, idesigner.ReportDesigner.MinimalSizingIncrement);
                GridController.AdjustGridSizeForColumns(grid.designer);
                idesigner.SetShadowProperty(nameof(idesigner.ComponentSize), new DesignSize((idesigner as IGridDesigner).GridUI.OriginalWidth, idesigner.ComponentHeight));
            }

            /// <summary>
            /// Works only while a size is being tracked. The first step of a header drag opens the
            /// transaction and sends the changing notification once; later steps only resize rows
            /// or columns.
            /// </summary>
            private bool ResizeGridElement(Glyph g, Point loc)
            {
                if (!TrackingInfo.TrackSize)
                {
                    return false;
                }

                bool isRow = g is RowHeaderGlyph;
                bool isCol = g is ColumnHeaderGlyph;
                if ((isCol || isRow) && !transactionStarted)
                {
                    ReportComponentDesigner idesigner = g.ComponentDesigner as ReportComponentDesigner;
                    if (idesigner != null)
                    {
                        idesigner.StartTransaction();
                        transactionStarted = true;
                        if (!(g is ControlBodyGlyph) && idesigner.NotificationService != null)
                        {
                            idesigner.NotificationService.OnComponentChanging(this, new ComponentChangingEventArgs(idesigner.Component, null));
                        }
                    }
                }
                if (isRow)
                {
                    return ResizeRow(g, loc);
                }
                if (isCol)
                {
                    return ResizeColumn(g, loc);
                }
                return false;
            }

            /// <summary>
            /// The baseline is the previous step's bounds for a grid nested in a parent grid, and
            /// otherwise the designer's current bounds. No change in height still counts as
            /// handled.
            /// </summary>
            private bool ResizeRow(Glyph g, Point loc)
            {
                if (!TrackingInfo.TrackSize || g == null || g.ComponentDesigner == null || trackedElements == null || trackedElements.Length == 0)
                {
                    return false;
                }
                ReportComponentDesigner idesigner = g.ComponentDesigner as ReportComponentDesigner;
                bool isRowGrid = idesigner != null && idesigner.IsParentGrid;
                Rectangle oldBounds = isRowGrid && !grid.LastResizeBounds.IsEmpty ? grid.LastResizeBounds : g.ComponentDesigner.Bounds;
                Size change = new Size(TrackingInfo.GetHorizontalSizeChange(loc), TrackingInfo.GetVerticalSizeChange(loc));
                Rectangle newBounds = TrackingInfo.GetNewBounds(g, change);
                if (oldBounds.Height == newBounds.Height || (isRowGrid && grid.LastResizeBounds.Height == newBounds.Height))
                {
                    return true;
                }
                Length increment = idesigner?.ReportDesigner.MinimalSizingIncrement ?? Length.Empty;
                // A nested grid applies the full change; otherwise the change is split evenly
                // across the tracked rows, so three rows and 30 px give 10 px each. The result is
                // converted to a design length rounded in the increment's unit.
                int diff = isRowGrid ? newBounds.Height - oldBounds.Height : (newBounds.Height - oldBounds.Height) / trackedElements.Length;
                Length transformedDiff = grid.ConversionService.YToRoundedDesignLength(diff, increment.OriginalUnit);
                grid.GridAdapter.IncreaseRowsHeight(trackedElements, transformedDiff, increment);
                GridController.AdjustGridSizeForRows(grid.designer);
                // Only nested grids keep the new bounds as the next baseline.
                if (isRowGrid)
                {
                    grid.LastResizeBounds = newBounds;
                }
                return true;
            }

            /// <summary>
            /// Column version of ResizeRow: widths take the place of heights, and a nested grid
            /// keeps the new bounds as its baseline.
            /// </summary>
            private bool ResizeColumn(Glyph g, Point loc)
            {
                if (!TrackingInfo.TrackSize || g == null || g.ComponentDesigner == null || trackedElements == null || trackedElements.Length == 0)
                {
                    return false;
                }
                ReportComponentDesigner idesigner = g.ComponentDesigner as ReportComponentDesigner;
                bool isColGrid = idesigner != null && idesigner.IsParentGrid;
                Rectangle oldBounds = isColGrid && !grid.LastResizeBounds.IsEmpty ? grid.LastResizeBounds : g.ComponentDesigner.Bounds;
                Size change = new Size(TrackingInfo.GetHorizontalSizeChange(loc), TrackingInfo.GetVerticalSizeChange(loc));
                Rectangle newBounds = TrackingInfo.GetNewBounds(g, change);
                if (oldBounds.Width == newBounds.Width || (isColGrid && grid.LastResizeBounds.Width == newBounds.Width))
                {
                    return true;
                }
                Length increment = idesigner?.ReportDesigner.MinimalSizingIncrement ?? Length.Empty;
                int diff = isColGrid ? newBounds.Width - oldBounds.Width : (newBounds.Width - oldBounds.Width) / trackedElements.Length;
                Length transformedDiff = grid.ConversionService.XToRoundedDesignLength(diff, increment.OriginalUnit);
                grid.GridAdapter.IncreaseColumnsWidth(trackedElements, transformedDiff, increment);
                GridController.AdjustGridSizeForColumns(grid.designer);
                if (isColGrid)
                {
                    grid.LastResizeBounds = newBounds;
                }
                return true;
            }
            /// <summary>
            /// Works only for header glyphs. The rectangle runs from the smaller left and top of
            /// the old and new bounds with the larger width and height. Example: (10,10,100,50) and
            /// (10,10,130,50) give (10,10,130,50). It is mapped from the parent control to the
            /// adorner window, inflated by the selection frame, and extended over the chosen header
            /// strips.
            /// </summary>
            public void InvalidateGrid(Glyph g, Rectangle newBounds, Rectangle oldBounds, bool increaseLeft, bool increaseTop)
            {
                if (!IsHeaderGlyph(g))
                {
                    return;
                }
                BehaviorService bs = g.Component != null && g.Component.Site != null ? g.Component.Site.GetService(typeof(BehaviorService)) as BehaviorService : null;
                if (bs == null)
                {
                    return;
                }
                Rectangle invalidRect = new Rectangle(Math.Min(oldBounds.Left, newBounds.Left), Math.Min(oldBounds.Top, newBounds.Top), Math.Max(oldBounds.Width, newBounds.Width), Math.Max(oldBounds.Height, newBounds.Height));
                invalidRect.Location = bs.MapAdornerWindowPoint(g.ComponentDesigner.Parent.Handle, invalidRect.Location);
                invalidRect.Inflate(ControlBodyGlyph.SelectionFrameSize.Width, ControlBodyGlyph.SelectionFrameSize.Height);
                if (increaseLeft)
                {
                    invalidRect.X -= grid.headerAdornerWidth;
                    invalidRect.Width += grid.headerAdornerWidth;
                }
                if (increaseTop)
                {
                    invalidRect.Y -= grid.headerAdornerHeight;
                    invalidRect.Height += grid.headerAdornerHeight;
                }
                bs.Invalidate(invalidRect);
            }

            #endregion

            #region Subtotal designation area
            /// <summary>
            /// Length of the two legs of the subtotal corner triangle.
            /// </summary>
            static readonly GrapeCity.ActiveReports.PageReportModel.Length subTotalCornerLength = new GrapeCity.ActiveReports.PageReportModel.Length("8pt");

            /// <summary>
            /// Triangle at the top-left corner of the cell's glyph: a point along the top edge, the
            /// corner itself, and a point down the left edge, each leg 8pt converted to display
            /// units. Cells that are not subtotals get an empty array.
            /// </summary>
            private Point[] GetSubtotalDesignatedAreaPoints(CellRegion cell)
            {
                if (cell == null || cell.CellDesignation != CellRegion.Designation.Subtotal)
                {
                    return new Point[0];
                }

                int width = grid.ConversionService.ToDisplayWidth(subTotalCornerLength);
                int height = grid.ConversionService.ToDisplayHeight(subTotalCornerLength);

                Point[] points = {
                    new Point(cell.Designer.ControlGlyph.Bounds.Left + width, cell.Designer.ControlGlyph.Bounds.Top),
                    new Point(cell.Designer.ControlGlyph.Bounds.Left, cell.Designer.ControlGlyph.Bounds.Top),
                    new Point(cell.Designer.ControlGlyph.Bounds.Left,cell.Designer.ControlGlyph.Bounds.Top + height) };

                return points;
            }

            /// <summary>
            /// GetObjectAtPoint uses this region to decide whether a click selects the subtotal's
            /// designated item; cells that are not subtotals give null.
            /// </summary>
            public Region GetCellDesignatedArea(CellRegion cell)
            {
                if (cell == null || cell.CellDesignation != CellRegion.Designation.Subtotal)
                {
                    return null;
                }
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                path.AddPolygon(GetSubtotalDesignatedAreaPoints(cell));
                return new Region(path);
            }

            /// <summary>
            /// Subtotal cells get a green corner triangle, unless the cell designer's single child
            /// control has focus.
            /// </summary>
            public void DecorateCell(Graphics g, CellRegion cell)
            {
                if (cell == null || cell.Designer == null)
                {
                    return;
                }
                if (IsDesignerCellFocused(cell.Designer))
                {
                    return;
                }
                if (cell.CellDesignation == CellRegion.Designation.Subtotal)
                {
                    g.FillPolygon(Brushes.Green, GetSubtotalDesignatedAreaPoints(cell));
                }
            }

            #endregion

            #region Cell Selection

            /// <summary>
            /// Only cells of a body glyph are handled, and a hidden matrix is skipped. For an
            /// unselected cell on the grid's outer edge, the grid designer's borders are redrawn on
            /// the adorner window, clipped to the cell glyph's clip bounds minus any glyphs above
            /// it.
            /// </summary>
            internal override void UpdateChildrenSelection(Glyph parentGlyph, Glyph childGlyph, Graphics graphics)
            {
                if (childGlyph?.ComponentDesigner == null)
                {
                    return;
                }
                if (!(parentGlyph is GridBodyGlyph))
                {
                    return;
                }
                MatrixDesigner matrix = parentGlyph.ComponentDesigner as MatrixDesigner;
                if ((matrix != null) && (!matrix.IsVisible))
                    return;
                CellRegion childCell = GetCellForGlyph(childGlyph);
                if (!IsCellSelected(childCell) && childCell != null)
                {
                    if (childCell.FirstColumn == 0 || childCell.LastColumn == grid.GridAdapter.ColumnWidths.Count - 1 || childCell.FirstRow == 0 || childCell.LastRow == grid.GridAdapter.RowHeights.Count - 1)
                    {
                        graphics = grid.designer.BehaviorService.AdornerWindowGraphics;
                        graphics.SetClip(childGlyph.ClipBounds, System.Drawing.Drawing2D.CombineMode.Intersect);
                        Region regionOnTopGlyphsRegion = grid.designer.BehaviorService.GetGlyphsOnTop(childGlyph);
                        if (regionOnTopGlyphsRegion != null)
                        {
                            graphics.SetClip(regionOnTopGlyphsRegion, System.Drawing.Drawing2D.CombineMode.Exclude);
                        }
                        DesignerHelpers.RenderBorders(graphics, (ReportComponentDesigner)grid.designer);
                    }
                }
            }

            /// <summary>
            /// A cell counts as selected when it is selected itself or when any column or row it
            /// spans is selected.
            /// </summary>
            private bool IsCellSelected(CellRegion cell)
            {
                if (cell == null || grid.gridSelection.IsEmpty)
                {
                    return false;
                }
                if (grid.gridSelection.IsCellSelected(cell))
                {
                    return true;
                }
                for (int i = cell.FirstColumn; i <= cell.LastColumn; i++)
                {
                    if (grid.gridSelection.IsColumnSelected(i))
                    {
                        return true;
                    }
                }
                for (int i = cell.FirstRow; i <= cell.LastRow; i++)
                {
                    if (grid.gridSelection.IsRowSelected(i))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Finds the cell whose designer is the glyph's component designer; null when none
            /// matches.
            /// </summary>
            private CellRegion GetCellForGlyph(Glyph childGlyph)
            {
                if (childGlyph == null || childGlyph.ComponentDesigner == null)
                {
                    return null;
                }
                foreach (CellRegion cell in grid.GridAdapter.Cells)
                {
                    if (cell != null && cell.Designer == childGlyph.ComponentDesigner)
                    {
                        return cell;
                    }
                }
                return null;
            }


            /// <summary>
            /// True only when the control has exactly one child and that child has focus.
            /// </summary>
            private static bool IsDesignerCellFocused(Control c)
            {
                if (c == null || c.Controls.Count != 1)
                {
                    return false;
                }
                return c.Controls[0].Focused;
            }
            #endregion

            #region Data Drop

            /// <summary>
            /// Runs only during an active drag with an effect and a behavior service, with at most
            /// one dragged glyph and a cell under the drop point. The data is then classified as
            /// image data, a nested data set, or text-box data (report data other than a lone
            /// embedded image).
            /// </summary>
            private void DropItemToCell(ReportItem item, ReportItemWizardResult jResult)
            {
                if (!DragDrop.Dragging || DragDrop.Effects == DragDropEffects.None || DragDrop.BehaviorService == null)
                {
                    return;
                }
                if (DragDrop.Glyphs != null && DragDrop.Glyphs.Count != 1)
                {
                    return;
                }
                CellRegion cell = grid.GetCellFromPoint(DragDrop.Location);
                if (cell == null)
                {
                    return;
                }


                bool dataSuitableForImage = DesignerHelpers.IsDataSuitableForImage(DragDrop.DataObjectNavigator);
                bool nestedDataSet = DragDrop.DataObjectNavigator.ObjectType == typeof(GrapeCity.ActiveReports.PageReportModel.DataSet) && ReportItemCreator.IsValidDataObjectNavigator(DragDrop.DataObjectNavigator);
                bool textBox = !dataSuitableForImage && !nestedDataSet
                                    && (DragDrop.DataObjectNavigator?.ObjectCategory == DataObjectNavigator.Category.ReportData)
                                    && (DragDrop.DataObjectNavigator.Nodes.Count != 1
                                        || DragDrop.DataObjectNavigator.Nodes[0].ObjectType != typeof(EmbeddedImage));
                bool cellItemCanContainData = dataSuitableForImage || textBox;
                var dropPlace = grid.GridAdapter.GetDropInsertDirection(cell, DragDrop.Location, default(Point));
                // Text-box data dropped on a text item cell changes that cell in place. A report
                // or parameter collection is first merged into the text, and any other data is
                // assigned to the cell at the drop direction.
                if (textBox && cell.Designer is TextItemDesigner)
                {
                    bool textBoxUpdated = false;
                    var dragDropObject = DragDrop.DataObjectNavigator.GetObject();
                    if (dragDropObject is Report || dragDropObject is ReportParameterCollection)
                    {
                        // A dropped report parameter is inserted into the text of the text item.
                        textBoxUpdated = DesignerHelpers.AdjustDataBinding(cell.Designer, DragDrop.DataObjectNavigator);
                    }
                    if (!textBoxUpdated)
                    {
                        grid.GridAdapter.AssignDataToCell(DragDrop.DataObjectNavigator, cell, dropPlace);
                    }
                    grid.designer.Focus();
                    if (grid.designer.SelectionService != null)
                    {
                        grid.designer.SelectionService.SetSelectedComponents(new object[] { cell.Designer.ReportItem }, SelectionTypes.Replace);
                    }

                    return;
                }
                // Chooses the item to place: a dragged glyph's component, a toolbox item (the
                // wizard's item when its type matches, else a new one), or a new image or text box
                // for data.
                ReportItem dragDropItem = null;
                if (DragDrop.Glyphs != null)
                {
                    dragDropItem = DragDrop.Glyphs[0].Component as ReportItem;
                }
                else if ((DragDrop.DataObjectNavigator != null) && (DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem))
                {
                    if (item != null && item.GetType() == DragDrop.DataObjectNavigator.ObjectType)
                    {
                        dragDropItem = item;
                    }
                    else
                    {
                        dragDropItem = grid.CreateCellItem(DragDrop.DataObjectNavigator.ObjectType, cell, jResult);
                    }

                }
                else if ((DragDrop.DataObjectNavigator != null) && (DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem))
                {
                    grid.designer.StartTransaction();
                    bool success;
                    try
                    {
                        IDesignerHost designerHost = grid.designer.Component.Site.GetService<IDesignerHost>();
                        if (designerHost == null)
                        {
                            return;
                        }
                        LibraryItemInfo obj = (LibraryItemInfo)DragDrop.DataObjectNavigator.SerializedData;
                        SerializedReportItem so = obj.Data;
                        PageReport pageReport = DesignerHelpers.GetReportDefinition(grid.designer.ReportItem);
                        ReportItem newItem = so.Deserialize(designerHost, o => DependencyStreamHelper.RenameRecursively(o, pageReport, designerHost.Container));
                        DependencyExtensions.AddDependencies(pageReport, (LibraryItemInfo)DragDrop.DataObjectNavigator.SerializedData, newItem);
                        grid.GridAdapter.AssignReportItemToCell(newItem, cell);
                        if (obj.IsRemote && !ServerReportChecker.IsServerReport(pageReport.Report))
                        {
                            ServerReportChecker.SetReportServerUriWithNotify(pageReport.Report, obj.ServerUri);
                        }
                        success = true;
                    }
                    catch (Exception)
                    {
                        success = false;
                    }
                    grid.designer.EndTransaction(success);
                    if (success)
                    {
                        grid.GridAdapter.GridUI.Reset(true);
                    }
                    return;
                }
                else
                {
                    if (dataSuitableForImage)
                    {
                        dragDropItem = grid.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.Image), cell);
                    }
                    else if (textBox)
                    {
                        dragDropItem = grid.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.TextBox), cell);
                    }
                    else if (nestedDataSet)
                    {
                        dragDropItem = item;
                    }
                }
                if (dragDropItem == null)
                {
                    return;
                }

                IReportItemCompositeDesigner layoutingDesigner = null;
                IDesignerHost host = grid.designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host == null)
                {
                    return;
                }
                Rectangle rectToSet = new Rectangle();
                bool deletedSource = false;
                ReportItem movedItem;
                // All placement happens inside one ComponentUpdate scope.
                using (new ComponentUpdate(grid.designer.Component))
                {
                    SerializedLocalizationResources locBeforeMove = null;
                    Dictionary<string, ReportItem> dictBeforeMove = null;
                    // A move removes the item from its source container and repaints its old area;
                    // a copy places a deep copy of the dragged item; data drops place the item as
                    // is.
                    if (DragDrop.MoveOrCopy)
                    {
                        rectToSet = DragDrop.Glyphs[0].Bounds;
                        rectToSet.Inflate(ControlBodyGlyph.SelectionFrameSize.Width + 2, ControlBodyGlyph.SelectionFrameSize.Height + 2);
                        movedItem = dragDropItem;
                        IReportComponentContainer parentContainer = (dragDropItem.Parent is Page) ? dragDropItem.Parent.Parent : dragDropItem.Parent;
                        layoutingDesigner = host.GetDesigner(parentContainer) as IReportItemCompositeDesigner;
                        if (layoutingDesigner == null)
                        {
                            return;
                        }
                    }
                    else if (DragDrop.Glyphs != null)
                    {
                        if ((movedItem = DesignerHelpers.CopyItemRecursively(dragDropItem)) == null)
                        {
                            return;
                        }
                    }
                    else
                    {
                        movedItem = dragDropItem;
                    }
                    // Localization resources are captured before the source is removed so they can
                    // be reapplied to the moved item.
                    if (DragDrop.MoveOrCopy)
                    {
                        locBeforeMove = DesignerHelpers.GetSerializedLocalizationResources(dragDropItem);
                        dictBeforeMove = DesignerHelpers.GetItemsMapForLocalizationResources(locBeforeMove, movedItem);
                        if (layoutingDesigner is IReportItemContainerDesigner ircd && ircd.Designers != null)
                        {
                            ircd.Designers.Remove(dragDropItem);
                        }
                        else
                        {
                            layoutingDesigner?.Delete(dragDropItem);
                        }
                        deletedSource = true;
                        grid.designer.BehaviorService.Invalidate(rectToSet);
                    }

                    // If the cell refuses the item after the source has already been removed, the
                    // source item is destroyed.
                    if (!grid.AssignReportItemToCell(movedItem, cell))
                    {
                        if (deletedSource)
                        {
                            DesignerHelpers.DestroyRecursively(host, dragDropItem, (FixedPageDesigner)null, true);
                        }
                        return;
                    }
                    if (DragDrop.MoveOrCopy)
                    {
                        DesignerHelpers.ApplyLocalizationResources(locBeforeMove, movedItem, dictBeforeMove);
                    }
                }
                // Once the new item is in place, image or text data is bound to the cell, and the
                // grid takes focus with the new item selected.
                if (cellItemCanContainData)
                {
                    grid.GridAdapter.AssignDataToCell(DragDrop.DataObjectNavigator, cell, dropPlace);
                }
                grid.designer.Focus();
                if (grid.designer.SelectionService != null)
                {
                    grid.designer.SelectionService.SetSelectedComponents(new object[] { movedItem }, SelectionTypes.Replace);
                }
            }

            #endregion
            /// <summary>
            /// Converts the selected field into a navigator through the site's factory and assigns
            /// it to the last hovered cell. The base handler runs when there is no site or factory,
            /// or when the assignment fails.
            /// </summary>
            public override bool OnFieldSelected(Glyph g, IDataObject obj)
            {
                if (g.Component == null || g.Component.Site == null)
                {
                    return base.OnFieldSelected(g, obj);
                }
                var service = g.Component.Site.GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory;
                if (service == null)
                {
                    return base.OnFieldSelected(g, obj);
                }
                var dataObjectNavigator = service.GetDataObjectNavigator(obj);
                return (grid.GridAdapter.AssignDataToCell(dataObjectNavigator, lastCell, CellRegion.DropInsertDirection.Default) || base.OnFieldSelected(g, obj));
            }

            /// <summary>
            /// Blocks direct sizing and moving of a nested grid's body glyph; such a grid takes its
            /// size from its parent cell.
            /// </summary>
            protected override bool DisableSizeMoveCapabilities(Glyph g, ReportComponentDesigner idesigner)
            {
                return g is GridBodyGlyph && idesigner.IsParentGrid;
            }
        }
    }
}
