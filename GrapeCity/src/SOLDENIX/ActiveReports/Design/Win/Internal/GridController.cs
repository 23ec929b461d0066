/*
 * Provides the design-time surface for one grid-shaped report item, that is, a designer that
 * implements IGridDesigner. It draws the cells, draws row and column headers and selection
 * borders, and turns mouse, keyboard and drag-drop input into changes to cells, rows and columns.
 * GridController builds the pieces. A lazily created GridBodyGlyph hosts every cell designer as a
 * child control. A header adorner holds corner, column and row header glyphs, and a selection
 * adorner paints the selection borders. Most of these glyphs share one GridBehavior2, which
 * handles clicks, range selection, header resizing and drops into cells. Shared state includes the
 * gridSelection snapshot, which is refreshed on every selection change and read by painting and
 * hit testing. It also includes two flags: stopTrackingDesignerSize stops the size handler from
 * calling GridAdapter.Update while code resizes the designer, and inReset stops component added
 * and removed notifications while cells are rebuilt.
 */
using ReportDesignHelpers2 = GrapeCity.ActiveReports.Design.DesignerUtils;
using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using Rectangle = System.Drawing.Rectangle;
using LayoutChangeType = GrapeCity.ActiveReports.Design.LayoutChangeType;
using HitTestPoints = GrapeCity.ActiveReports.Design.HitTestPoints;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Point = System.Drawing.Point;
    using Size = System.Drawing.Size;
    using Color = System.Drawing.Color;
    /// <summary>
    /// Owns the header adorner, the selection adorner and the fixed-size glyph for a single grid
    /// designer. It hooks that designer's size and child-control events and the selection
    /// notifications. Dispose removes the adorners and the fixed-size glyph from the designer's
    /// behavior service and unhooks every handler that AttachEvents added.
    /// </summary>
    internal sealed class GridController : IDisposable
    {
        /// <summary>
        /// Marks "no row or column". Point lookups on the headers return it, and GridBehavior2 uses
        /// it for its start and last row and column indexes. Any value above it counts as a real
        /// index.
        /// </summary>
        private const int NullRowColumnIndex = -1;
        /// <summary>
        /// Pen color for ordinary selection borders. Error cells are outlined a second time in red
        /// over the same geometry.
        /// </summary>
        private static readonly Color DefaultSelectionColor = Color.FromKnownColor(KnownColor.ControlDarkDark);
        /// <summary>
        /// Width, for columns, or height, for rows, of the band centred on each row or column
        /// boundary. A point inside this band counts as being on the boundary, which resizes,
        /// rather than inside a row or column, which selects.
        /// </summary>
        private static Size GridBoundaryHitTestSize = ControlBodyGlyph.ThinSelectionFrameSize;

        /// <summary>
        /// Created on demand by GetControlGlyph and registered in the default adorner. It stays
        /// null until then, and GetBounds and Reset treat null as "nothing built yet".
        /// </summary>
        private GridBodyGlyph controlGlyph;
        bool isDisposed;
        private readonly ReportItemDesigner designer;
        private readonly Adorner headerAdorner;
        private readonly Adorner selectionAdorner;
        /// <summary>
        /// Thickness, in display units, of the column header strip and of the row header strip. The
        /// header glyphs sit outside the designer's top and left edges by these amounts, and the
        /// invalidation code widens its rectangles by them so the headers repaint.
        /// </summary>
        private readonly int headerAdornerWidth = SectionDesigner.EmptySpaceLength;
        private readonly int headerAdornerHeight = SectionDesigner.EmptySpaceLength;
        private readonly FixedSizeGlyph _fixedSizeGlyph;
        /// <summary>
        /// True only while Reset rebuilds the cell designers. The control added and removed
        /// handlers read it so that clearing and re-adding the cells raises no component added or
        /// removed notifications.
        /// </summary>
        private bool inReset;

        /// <summary>
        /// Shared by the body, column header, row header and selection overlay glyphs, so drag
        /// state such as the anchor cell and the tracked rows carries across all of them. The
        /// corner glyph is the only one that uses its own DefaultControlBehavior.
        /// </summary>
        private readonly GridBehavior2 behavior;
        /// <summary>
        /// Looked up once from the component's site by the NotificationService property and cached
        /// from then on.
        /// </summary>
        private CoreNotificationService notificationService;
        /// <summary>
        /// Last selection read from the grid adapter. SelectionChangedCallback replaces it on every
        /// selection change, and Reset(true) replaces it with an empty selection. Header painting,
        /// border drawing and hit testing read this snapshot, not the live selection.
        /// </summary>
        private GridSelection gridSelection;

        /// <summary>
        /// Set around resizes made by code, so that DesignerSizeChangedCallback skips
        /// GridAdapter.Update. The handler still re-lays out the cell designers while the flag is
        /// set.
        /// </summary>
        private bool stopTrackingDesignerSize;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="designer"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="designer"/> is not a grid designer.</exception>
        public GridController(ReportItemDesigner designer)
        {
            // The checks run in this order: null, then the behavior service, which every adorner
            // and glyph below is built on, then IGridDesigner, because the GridAdapter property
            // casts the designer to that interface.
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

            // The behavior must exist before the glyphs are built, because the header and overlay
            // glyph constructors read grid.Behavior.
            behavior = new GridBehavior2(this);

            headerAdorner = new Adorner(designer.BehaviorService);
            // The order of these three glyphs matters. Index 0 (the corner) gives the inflation
            // size in GetBounds. Index 1 (columns) and index 2 (rows) are fetched by position in
            // GetHorizontalHeaderGlyph and GetVerticalHeaderGlyph.
            headerAdorner.Glyphs.Add(new CornerHeaderGlyph(this));
            headerAdorner.Glyphs.Add(new ColumnHeaderGlyph(this));
            headerAdorner.Glyphs.Add(new RowHeaderGlyph(this));

            // This adorner is built here but joins the behavior service only when something is
            // selected, in AddSelectionAdorner, and leaves it when the selection empties.
            selectionAdorner = new Adorner(designer.BehaviorService);
            selectionAdorner.Glyphs.Add(new SelectionOverlayGlyph(this));

            // SelectionChangedCallback adds this glyph to the default adorner for fixed-page
            // reports when the grid is the only selected component, and removes it otherwise.
            _fixedSizeGlyph = new FixedSizeGlyph(designer.BehaviorService, designer, FixedSizeGlyphBehavior.AdjustWidthAndHeight);

            // Events are hooked last, so the handlers run only after the behavior and the adorners
            // exist.
            AttachEvents();
        }

        internal FixedSizeGlyph FixedSizeGlyph
        {
            get { return _fixedSizeGlyph; }
        }

        #region gird ui

        /// <summary>
        /// Current grid representation as a glyph.
        /// </summary>
        public Glyph ControlGlyph
        {
            // Returns null while the item is not parented. The first time the glyph is missing,
            // this getter builds and registers it through GetControlGlyph but still returns null
            // on that call; later calls return the stored glyph. Callers such as the Adjust
            // methods and InvalidateGrid read it after the glyph has been built.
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
        /// Creates the body glyph once and adds it to the default adorner. The GridBodyGlyph
        /// constructor adds every cell designer to the grid designer's controls. The method returns
        /// null, and builds nothing, when the report item or its parent is missing.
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
        /// Reset structure and apply new UI.
        /// </summary>
        public void Reset(bool resetSelection)
        {
            // The flag is set before the cells are cleared and re-added. The finally block clears
            // it even if the glyph reset throws, so later add and remove events raise
            // notifications again.
            inReset = true;

            if (resetSelection)
            {
                // A fresh, empty selection means painting and hit testing do not use cells from
                // the structure being replaced.
                gridSelection = new GridSelection();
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

            //notify
            NotificationService.OnComponentsChanged(designer, NotificationService.EmptyComponentChangedEventArgs);
        }

        /// <summary>
        /// Searches the adapter's cells in order for the first one whose designer's component is
        /// the given item. Returns null when the grid has no cells or no cell hosts the item.
        /// </summary>
        public CellRange2 GetIemCell(ReportItem item)
        {
            if (GridAdapter.Cells == null || GridAdapter.Cells.Count == 0)
            {
                return null;
            }

            foreach (CellRange2 cellDecalarator in GridAdapter.Cells)
            {
                if (cellDecalarator != null && cellDecalarator.Designer.Component == item)
                {
                    return cellDecalarator;
                }
            }

            return null;
        }

        /// <summary>
        /// Holds union of grid elements area.
        /// </summary>
        public Rectangle GetBounds()
        {
            // Returns an empty rectangle until the body glyph exists. Otherwise Inflate grows the
            // body bounds by the corner glyph's width and height on all four sides. For example, a
            // body at (100, 50, 200x80) with a 10x10 corner becomes (90, 40, 220x100), which also
            // covers the header strips.
            Rectangle rectangle;
            if (controlGlyph == null)
            {
                rectangle = new Rectangle();
                return rectangle;
            }

            Rectangle bounds = controlGlyph.Bounds;
            if (headerAdorner != null && headerAdorner.Glyphs.Count > 0)
            {
                rectangle = headerAdorner.Glyphs[0].Bounds;
                int width = rectangle.Width;
                rectangle = headerAdorner.Glyphs[0].Bounds;
                bounds.Inflate(width, rectangle.Height);
            }

            return bounds;
        }

        #endregion

        #region API to deal with structure.

        /// <summary>
        /// Converts between design lengths and display units for the grid designer. Every
        /// display-unit size and offset in this file goes through it.
        /// </summary>
        private ConversionService ConversionService
        {
            get
            {
                return designer.ConversionService;
            }
        }

        /// <summary>
        /// Adjust column width.
        /// </summary>
        /// <param name="xDiff"></param>
        public void AdjustWidth(Length xDiff)
        {
            // The report item's length and the display width are both saved, so the change can be
            // undone if the move check below fails.
            var originallength = designer.ComponentWidth;
            var prevwidth = designer.Width;
            // The region starts as the old bounds and later takes the union with the new bounds,
            // so both the area the grid left and the area it grew into are repainted.
            Region region = new Region(GetBounds());
            Length lengthWidth = designer.ComponentWidth + xDiff;
            // Only the shadow ComponentSize value passes through the min/max restriction. The
            // display width above is taken from the unrestricted sum of the current width and
            // xDiff.
            DesignSize designSize = new DesignSize(lengthWidth, designer.ComponentHeight);
            designSize = designer.RestrictToMinMaxSize(designSize);
            // With the flag set, the SizeChanged handler that setting Width triggers re-lays out
            // the cell designers but does not call GridAdapter.Update.
            stopTrackingDesignerSize = true;
            designer.Width = ConversionService.ToDisplayWidth(lengthWidth);
            stopTrackingDesignerSize = false;
            designer.SetShadowProperty("ComponentSize", designSize);
            region.Union(GetBounds());
            designer.BehaviorService.Invalidate(region);
            // The move check runs after the change. When the body's behavior rejects the new size,
            // both the display width and the report item's Width go back to the saved values.
            if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
            {
                designer.Width = prevwidth;
                designer.ReportItem.Width = originallength;
            }
        }

        /// <summary>
        /// Adjust row height.
        /// </summary>
        /// <param name="yDiff"></param>
        public void AdjustHeight(Length yDiff)
        {
            // Same sequence as AdjustWidth along the vertical axis: save both heights, change the
            // height with size tracking suppressed, store the restricted ComponentSize, repaint
            // the old and new areas, and roll back if the move check fails.
            Length originalHeight = designer.ComponentHeight;
            var prevheight = designer.Height;

            Region region = new Region(GetBounds());

            Length lengthHeight = designer.ComponentHeight + yDiff;

            DesignSize designSize = new DesignSize(designer.ComponentWidth, lengthHeight);
            designSize = designer.RestrictToMinMaxSize(designSize);
            // Suppresses GridAdapter.Update in the size handler while Height changes. Cell
            // designers are still re-positioned.
            stopTrackingDesignerSize = true;
            designer.Height = ConversionService.ToDisplayHeight(lengthHeight);
            stopTrackingDesignerSize = false;
            designer.SetShadowProperty("ComponentSize", designSize);

            region.Union(GetBounds());
            designer.BehaviorService.Invalidate(region);
            if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
            {
                designer.Height = prevheight;
                designer.ReportItem.Height = originalHeight;
            }
        }

        public void AdjustSize(Length xDiff, Length yDiff)
        {
            // Handles both axes in one step, so a single repaint covers the whole change. Unlike
            // AdjustWidth and AdjustHeight, the display size here grows by each converted delta,
            // not by converting the new total.
            Length originalWidth = designer.ComponentWidth;
            var prevwidth = designer.Width;
            Length originalHeight = designer.ComponentHeight;
            var prevheight = designer.Height;

            Region region = new Region(GetBounds());
            // The two size assignments each raise SizeChanged. The flag covers both, so neither
            // calls GridAdapter.Update.
            stopTrackingDesignerSize = true;
            designer.Width += ConversionService.ToDisplayWidth(xDiff);
            designer.Height += ConversionService.ToDisplayHeight(yDiff);
            stopTrackingDesignerSize = false;
            DesignSize designSize = new DesignSize(designer.ComponentWidth + xDiff, designer.ComponentHeight + yDiff);
            designSize = designer.RestrictToMinMaxSize(designSize);
            designer.SetShadowProperty("ComponentSize", designSize);
            region.Union(GetBounds());
            designer.BehaviorService.Invalidate(region);
            // If the combined move fails, all four saved values are restored, so the display size
            // and the item size return to where they were together.
            if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
            {
                designer.Width = prevwidth;
                designer.Height = prevheight;
                designer.ReportItem.Width = originalWidth;
                designer.ReportItem.Height = originalHeight;
            }
        }

        /// <summary>
        /// Replaces the item in a cell with reportItem. It returns false without changes for a
        /// missing cell or designer, for Line items, and when a layout-changing listener rejects
        /// the add of the new item or the delete of the cell's current item. On success it
        /// registers, positions, orders and repaints the cell, then selects the new item.
        /// </summary>
        public bool AssignReportItemToCell(ReportItem reportItem, CellRange2 cell)
        {
            if (cell == null || cell.Designer == null)
            {
                return false;
            }

            // Lines are never placed into grid cells through this method.
            if (reportItem is Line)
            {
                return false;
            }

            // The add is checked first, then the delete of the item the cell holds now. The
            // matching LayoutChanged events below are raised delete first, then add.
            if (!designer.RaiseLayoutChanging(LayoutChangeType.ControlAdd, reportItem.Name, reportItem, null))
            {
                return false;
            }
            if (!designer.RaiseLayoutChanging(LayoutChangeType.ControlDelete, cell.Designer.ReportItem.Name, null, null))
            {
                return false;
            }

            // The old cell item is deselected before it is replaced, so the selection service is
            // not left holding the item being swapped out.
            if (designer.SelectionService.GetComponentSelected(cell.Designer.ReportItem))
            {
                designer.SelectionService.SetSelectedComponents(null);
            }

            //properties should be set already beside Location, Width and Height
            if (!GridAdapter.AssignReportItemToCell(reportItem, cell))
            {
                return false;
            }
            // From here on, cell.Designer is read as it stands after the adapter's assignment. It
            // is added to the default adorner, sized from the column widths and row heights, and
            // refreshed.
            designer.BehaviorService.AddToDefaultAdorner(cell.Designer);

            // This uses controlGlyph directly, so the body glyph must already have been built by
            // the time a cell can be assigned.
            controlGlyph.FixCellDesignerBounds(cell);
            cell.Designer.UpdateGrid();

            // The cell glyph is ordered relative to the grid body glyph. AdjustDesigners and the
            // glyph's Reset make the same call for every cell, so the cells keep one consistent
            // z-order.
            designer.BehaviorService.SendGlyphToBack(cell.Designer.ControlGlyph, this.ControlGlyph);

            designer.RaiseLayoutChanged(LayoutChangeType.ControlDelete);
            designer.RaiseLayoutChanged(LayoutChangeType.ControlAdd);

            // Only the cell's rectangle, in adorner coordinates, is repainted. The selection
            // change on the next line raises SelectionChangedCallback, which repaints selection
            // borders.
            designer.BehaviorService.Invalidate(controlGlyph.GetCellDrawingBounds(cell));
            designer.SelectionService.SetSelectedComponents(new IComponent[] { reportItem }, SelectionTypes.Replace);

            return true;
        }

        /// <summary>
        /// Creates a new report item of the given type through the designer host, sized to fill the
        /// cell's span or to its designer's preferred size when no cell is given. It returns null
        /// when there is no host, the item cannot be created, or the new item's designer is not a
        /// ReportItemDesigner. The item is not placed into the grid here; callers do that.
        /// </summary>
        public ReportItem CreateCellItem(Type type, CellRange2 cell)
        {
            var host = designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
            {
                return null;
            }

            ReportItem newItem = ReportDesignHelpers.CreateReportItem(host, type);
            if (newItem == null)
            {
                return null;
            }

            // Left and Top are zeroed here. The item's position inside the grid comes from the
            // cell's bounds once it is assigned.
            newItem.Left = designer.DesignerCultureService.ZeroLength;
            newItem.Top = designer.DesignerCultureService.ZeroLength;

            if (!(host.GetDesigner(newItem) is ReportItemDesigner newItemDesigner))
            {
                return null;
            }

            // The cell span is summed in design lengths. For example, a cell over columns 1 and 2
            // with widths 1in and 0.5in gets a width of 1.5in. An out-of-range span gives
            // Length.Empty.
            DesignSize itemSize = cell != null
                ? new DesignSize(GetColumnsWidthLength(cell.FirstColumn, cell.NumberOfColumns), GetRowsHeightLength(cell.FirstRow, cell.NumberOfRows))
                : newItemDesigner.GetPreferableComponentSize();
            newItem.Width = itemSize.Width;
            newItem.Height = itemSize.Height;

            // Defaults are applied after the size is set, so they are applied with the item
            // already at its final size.
            newItemDesigner.InitializeComponentDefaults();
            if (cell != null && newItemDesigner is TextBoxDesigner)
            {
                // For text boxes dropped into a cell, the cell designer's AutoMergeMode property
                // descriptor is copied into the new designer's shadow properties under the same
                // name. A cell designer without that descriptor leaves the new item unchanged.
                PropertyDescriptor autoMergeModeDescriptor = cell.Designer.ShadowProperties["AutoMergeMode"];
                if (autoMergeModeDescriptor != null)
                {
                    newItemDesigner.ShadowProperties[autoMergeModeDescriptor.Name] = autoMergeModeDescriptor;
                }
            }

            return newItem;
        }

        #region helpers

        /// <summary>
        /// Sums design-length widths over numberOfColumns columns starting at firstColumn. Any
        /// index outside 0..NumberOfColumns-1 makes the whole call return Length.Empty, not a
        /// partial sum, and a count of zero or less also gives Length.Empty. With widths [1in, 2in,
        /// 1in], (1, 2) gives 3in and (2, 2) gives Empty.
        /// </summary>
        internal Length GetColumnsWidthLength(int firstColumn, int numberOfColumns)
        {
            Length totalColumsWidthLength = Length.Empty;
            for (int columnAmount = firstColumn; columnAmount < firstColumn + numberOfColumns; columnAmount++)
            {
                if (columnAmount < 0 || columnAmount >= NumberOfColumns)
                {
                    return Length.Empty;
                }

                totalColumsWidthLength += GridAdapter.ColumnWidths[columnAmount];
            }

            return totalColumsWidthLength;
        }

        /// <summary>
        /// Row counterpart of GetColumnsWidthLength. It gives the sum of the row heights in the
        /// range, or Length.Empty as soon as an index falls outside the row list.
        /// </summary>
        internal Length GetRowsHeightLength(int firstRow, int numberOfRows)
        {
            Length totalRowsHeightLength = Length.Empty;
            for (int rowAumount = firstRow; rowAumount < firstRow + numberOfRows; rowAumount++)
            {
                if (rowAumount < 0 || rowAumount >= NumberOfRows)
                {
                    return Length.Empty;
                }

                totalRowsHeightLength += GridAdapter.RowHeights[rowAumount];
            }

            return totalRowsHeightLength;
        }

        /// <summary>
        /// Move selection of the cell.
        /// </summary>
        public bool MoveCellSelection(CellRange2 cell, KeyEventArgs arg)
        {
            if (cell == null || GridAdapter.Cells.IndexOf(cell) < 0 || designer.SelectionService == null)
            {
                return false;
            }

            CellRange2 nexttCell;

            switch (arg.KeyCode)
            {
                case Keys.Left:
                    nexttCell = GetNextColumnCell(cell, false);
                    break;
                case Keys.Right:
                    nexttCell = GetNextColumnCell(cell, true);
                    break;
                case Keys.Up:
                    nexttCell = GetNextRowCell(cell, false);
                    break;
                case Keys.Down:
                    nexttCell = GetNextRowCell(cell, true);
                    break;
                default:
                    return false;
            }

            if (nexttCell != null && nexttCell.Designer != null)
            {
                // Replaces the whole selection with the neighbour's report item, so arrow
                // navigation never extends a multi-selection.
                designer.SelectionService.SetSelectedComponents(
                    new IComponent[] { nexttCell.Designer.ReportItem }, SelectionTypes.Replace);
            }

            return true;
        }

        /// <summary>
        /// This method is called when container designer is set up and its parent initialized: set z-order parent's UI on top
        /// </summary>
        public void OnContainerInitialized()
        {
            if (designer.Controls.Count > 0)
            {
                if (designer.Controls[0] is ReportItemDesigner parentDesigner)
                {
                    if (parentDesigner.ControlGlyph != null)
                    {
                        designer.BehaviorService.BringGlyphToFront(ControlGlyph, parentDesigner.ControlGlyph);
                    }
                }
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Resizes the designer to the total of its column widths after a column change. The parent
        /// composite designer's bounds are updated first. Then, with size tracking off, the
        /// designer's own bounds are set, or for a parent-grid designer the size callback runs
        /// instead. Last, the old and new areas and the column header strip are repainted. A
        /// designer that is not an IGridDesigner throws.
        /// </summary>
        public static void AdjustGridSizeForColumns(ReportItemDesigner designer)
        {
            if (!(designer is IGridDesigner gridDesigner))
            {
                throw new ArgumentNullException("designer");
            }

            // A parent-grid designer never takes the early return, so its size callback runs on
            // every call even when the display width already matches.
            var isparentGrid = designer.IsParentGrid;
            Length width = gridDesigner.GridUI.OriginalWidth;
            // The target width is the sum of all column widths, converted to display units in one
            // step.
            int displayWidth = designer.ConversionService.ToDisplayWidth(width);
            if (designer.Width == displayWidth && !isparentGrid)
            {
                return;
            }

            Rectangle displayBoundsOfDesigner = new Rectangle();
            displayBoundsOfDesigner.Height = designer.Height;
            displayBoundsOfDesigner.Width = displayWidth;
            displayBoundsOfDesigner.Location = designer.Location;
            Rectangle prevbounds = designer.Bounds;
            // The parent composite designer receives the new bounds, converted to design units
            // with grid spacing, before the grid itself changes.
            EnsureContainerSize(designer, displayBoundsOfDesigner);
            // The flag is set on the designer's own controller, which may not be the one that
            // called, because this method is static and works from the designer.
            gridDesigner.GridUI.stopTrackingDesignerSize = true;
            try
            {
                if (isparentGrid)
                {
                    // The callback is called directly with null arguments. It records the
                    // designer's current bounds in LastResizeBounds and re-lays out the cells;
                    // GridAdapter.Update is skipped because the flag is set.
                    gridDesigner.GridUI.DesignerSizeChangedCallback(null, null);
                }
                else
                {
                    designer.Bounds = displayBoundsOfDesigner;
                }
            }
            finally
            {
                gridDesigner.GridUI.stopTrackingDesignerSize = false;
            }
            
            Glyph horizontalGlyph = gridDesigner.GridUI.GetHorizontalHeaderGlyph();
            if (horizontalGlyph == null)
            {
                return;
            }

            var headerbehavior = horizontalGlyph.Behavior as GridBehavior2;
            if (headerbehavior == null)
            {
                return;
            }
            // The column header flag extends the repainted rectangle upward by the header height,
            // so the strip above the grid is redrawn at its new width.
            headerbehavior.InvalidateGrid(horizontalGlyph, displayBoundsOfDesigner, prevbounds, false, true);
        }

        /// <summary>
        /// Row counterpart of AdjustGridSizeForColumns. The target height is the sum of all row
        /// heights, and the row header strip to the left is repainted.
        /// </summary>
        public static void AdjustGridSizeForRows(ReportItemDesigner designer)
        {
            if (!(designer is IGridDesigner gridDesigner))
            {
                throw new ArgumentNullException("designer");
            }

            var isparent = designer.IsParentGrid;
            Length height = gridDesigner.GridUI.OriginalHeight;
            int displayHeight = designer.ConversionService.ToDisplayHeight(height);
            // A parent-grid designer never returns early here, so its size callback always runs.
            if (designer.Height == displayHeight && !isparent)
            {
                return;
            }

            Rectangle displayBoundsOfDesigner = new Rectangle();
            displayBoundsOfDesigner.Height = displayHeight;
            displayBoundsOfDesigner.Width = designer.Width;
            displayBoundsOfDesigner.Location = designer.Location;
            Rectangle prevBounds = designer.Bounds;
            EnsureContainerSize(designer, displayBoundsOfDesigner);
            gridDesigner.GridUI.stopTrackingDesignerSize = true;
            try
            {
                if (isparent)
                {
                    gridDesigner.GridUI.DesignerSizeChangedCallback(null, null);
                }
                else
                {
                    designer.Bounds = displayBoundsOfDesigner;
                }
            }
            finally
            {
                gridDesigner.GridUI.stopTrackingDesignerSize = false;
            }

            Glyph verticalGlyph = gridDesigner.GridUI.GetVerticalHeaderGlyph();
            if (verticalGlyph == null)
            {
                return;
            }

            var verhedbehavior = verticalGlyph.Behavior as GridBehavior2;
            if (verhedbehavior == null)
            {
                return;
            }
            // The row header flag extends the repainted rectangle left by the header width, so the
            // row header strip is redrawn at its new height.
            verhedbehavior.InvalidateGrid(verticalGlyph, displayBoundsOfDesigner, prevBounds, true, false);
        }

        /// <summary>
        /// Lets the controller stand for its header adorner wherever an Adorner is expected.
        /// AddHeaderAdorner and RemoveHeaderAdorner rely on this when they pass the controller to
        /// the behavior service's Adorners collection.
        /// </summary>
        public static implicit operator Adorner(GridController grid)
        {
            return grid.headerAdorner;
        }

        /// <summary>
        /// Recursively reports whether any grid nested in this cell has cell selection. A cell
        /// whose designer is not a grid returns false. A nested grid with selected cells returns
        /// true. Otherwise each non-null cell of that nested grid is tested the same way, so
        /// selection at any depth is found.
        /// </summary>
        static internal bool TestSubGridsHaveSelection(CellRange2 cell)
        {
            if (cell == null)
            {
                return false;
            }

            IGridDesigner gridDesigner = cell.Designer as IGridDesigner;
            if (gridDesigner == null)
            {
                return false;
            }

            if (gridDesigner.GridUI != null && gridDesigner.GridUI.gridSelection.Cells != null && gridDesigner.GridUI.gridSelection.Cells.Length != 0)
            {
                return true;
            }

            foreach (CellRange2 cell2 in gridDesigner.Cells)
            {
                if (cell2 != null && cell2 != cell && TestSubGridsHaveSelection(cell2))
                {
                    return true;
                }
            }

            return false;
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            // Repeated calls do nothing after the first. The header adorner is removed without a
            // repaint, the selection adorner with one, and then the fixed-size glyph and the event
            // handlers are removed.
            if (isDisposed)
            {
                return;
            }

            // Dispose managed resources.
            this.RemoveHeaderAdorner(false);
            this.RemoveSelectionAdorner();
            if (_fixedSizeGlyph != null)
            {
                designer.BehaviorService.RemoveGlyph(_fixedSizeGlyph);
            }
            this.DetachEvents();
            isDisposed = true;
        }

        #endregion
        #region helpers

        /// <summary>
        /// The constructor already checked that the designer implements IGridDesigner, so this cast
        /// succeeds for the controller's lifetime.
        /// </summary>
        private IGridDesigner GridAdapter
        {
            get { return designer as IGridDesigner; }
        }

        /// <summary>
        /// Exposes the shared behavior, so the nested glyph classes can take it in their
        /// constructors.
        /// </summary>
        private GridBehavior2 Behavior
        {
            get { return behavior; }
        }

        private CoreNotificationService NotificationService
        {
            // A lookup made while the designer or component is missing returns null without
            // caching, so a later call tries again. Once a service is found, it is kept.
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
        /// Mirrors AttachEvents handler for handler, so Dispose leaves no subscription that points
        /// back at this controller.
        /// </summary>
        private void DetachEvents()
        {
            if (designer != null)
            {
                designer.SizeChanged -= DesignerSizeChangedCallback;
                designer.ControlRemoved -= DesignerControlRemovedHandler;
                designer.ControlAdded -= DesignerControlAddedHandler;
            }

            // Reading NotificationService here may perform the service lookup. If the service
            // cannot be found, the selection handler is not detached.
            if (NotificationService != null)
            {
                NotificationService.SelectionChanged -= SelectionChangedCallback;
            }
        }

        /// <summary>
        /// Size changes re-lay out the cells, child add and remove raise component notifications,
        /// and selection changes refresh gridSelection and the adorners.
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

        /// <summary>
        /// Converts the grid's intended display bounds to design units with grid spacing, using the
        /// units of the item's Left and Width, and passes them to the parent's composite designer.
        /// It does nothing when the item has no site or host, or when the parent's designer is not
        /// an IReportItemCompositeDesigner.
        /// </summary>
        private static void EnsureContainerSize(ReportItemDesigner designer, Rectangle displayBoundsOfDesigner)
        {
            if (designer == null || designer.ReportItem == null || designer.ReportItem.Site == null)
            {
                return;
            }

            var host = designer.ReportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
            {
                return;
            }

            var parentDesigner = host.GetDesigner(designer.ReportItem.Parent) as IReportItemCompositeDesigner;
            if (parentDesigner != null)
            {
                parentDesigner.SetBounds(
                    designer.ConversionService.DisplayPointToDesignPointWithGridSpacing(displayBoundsOfDesigner.Location, designer.ReportItem.Left.OriginalUnit),
                    designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(displayBoundsOfDesigner.Size, designer.ReportItem.Width.OriginalUnit)
                    );
            }
        }

        /// <summary>
        /// The first time, the header adorner is inserted at index 0 and the grid, including the
        /// header area, is repainted. Later calls repaint only the header strips that hold
        /// selection now or held it at their last paint.
        /// </summary>
        private void AddHeaderAdorner(bool columnsSelected, bool rowsSelected)
        {
            if (!designer.BehaviorService.Adorners.Contains(this))
            {
                designer.BehaviorService.Adorners.Insert(0, this);
                InvalidateGrid(true);
            }
            else
            {
                // HasSelectedColumns keeps the value from the column header's last Paint. That
                // makes the strip repaint when columns stop being selected, which clears the old
                // highlight.
                if (columnsSelected || GetHorizontalHeaderGlyph().HasSelectedColumns)
                {
                    designer.BehaviorService.Invalidate(GetHorizontalHeaderGlyph().Bounds);
                    InvalidateGrid(false);
                }

                if (rowsSelected || GetVerticalHeaderGlyph().HasSelectedRows)
                {
                    designer.BehaviorService.Invalidate(GetVerticalHeaderGlyph().Bounds);
                    InvalidateGrid(false);
                }
            }
        }

        /// <summary>
        /// Inserted at index 0 only when it is absent, so repeated selection changes do not add
        /// duplicate adorners.
        /// </summary>
        private void AddSelectionAdorner()
        {
            if (!designer.BehaviorService.Adorners.Contains(selectionAdorner))
            {
                designer.BehaviorService.Adorners.Insert(0, selectionAdorner);
                InvalidateGrid(true);
            }
        }

        /// <summary>
        /// Removes the overlay and repaints the grid with its header margin, so the borders drawn
        /// by the overlay disappear.
        /// </summary>
        private void RemoveSelectionAdorner()
        {
            if (designer.BehaviorService.Adorners.Contains(selectionAdorner))
            {
                designer.BehaviorService.Adorners.Remove(selectionAdorner);
                InvalidateGrid(true);
            }
        }

        /// <summary>
        /// The ext flag decides whether the grid and header area are repainted after removal.
        /// Dispose passes false, and SelectionChangedCallback passes true when the selection
        /// becomes empty.
        /// </summary>
        private void RemoveHeaderAdorner(bool ext)
        {
            if (designer.BehaviorService.Adorners.Contains(this))
            {
                designer.BehaviorService.Adorners.Remove(this);
                if (ext)
                {
                    InvalidateGrid(true);
                }
            }
        }

        private void InvalidateGrid(bool headerext)
        {
            // Starts from the body glyph's bounds, so the grid glyph must already exist when this
            // is called.
            Rectangle bounds = ControlGlyph.Bounds;

            // When headerext is set, the rectangle is extended left and up over the header strips.
            // Inflate then adds the thin selection frame on every side. For example, with a body
            // at (100, 50, 200x80), headers 10 wide and a 2x2 frame, the result is (88, 38,
            // 214x94).
            if (headerext)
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
        /// Returns the second glyph in the header adorner, which the constructor set to the column
        /// header. It returns null if that glyph is missing.
        /// </summary>
        private ColumnHeaderGlyph GetHorizontalHeaderGlyph()
        {
            ColumnHeaderGlyph result = null;

            if (headerAdorner != null)
            {
                if (headerAdorner.Glyphs.Count >= 2)
                {
                    result = headerAdorner.Glyphs[1] as ColumnHeaderGlyph;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the third glyph in the header adorner, which the constructor set to the row
        /// header. It returns null if that glyph is missing.
        /// </summary>
        private RowHeaderGlyph GetVerticalHeaderGlyph()
        {
            RowHeaderGlyph result = null;

            if (headerAdorner != null)
            {
                if (headerAdorner.Glyphs.Count >= 3)
                {
                    result = headerAdorner.Glyphs[2] as RowHeaderGlyph;
                }
            }

            return result;
        }

        /// <summary>
        /// Display-unit width of a column range. Each column is converted separately and then
        /// added, so per-column rounding adds up the same way the header painting does. An
        /// out-of-range index gives 0, and a negative total is clamped to 0.
        /// </summary>
        private int GetColumnsWidth(int firstColumn, int numberOfColumns)
        {
            int totalColumsWidth = 0;
            int lastColumn = firstColumn + numberOfColumns;
            for (int columnAmount = firstColumn; columnAmount < lastColumn; columnAmount++)
            {
                if (columnAmount < 0 || columnAmount >= NumberOfColumns)
                {
                    return 0;
                }

                totalColumsWidth += ConversionService.HorizontalLengthToDisplayUnits(GridAdapter.ColumnWidths[columnAmount]);
            }

            if (totalColumsWidth < 0)
            {
                totalColumsWidth = 0;
            }

            return totalColumsWidth;
        }

        /// <summary>
        /// Display-unit height of a row range, converted row by row. An out-of-range index gives 0.
        /// Unlike the column version, the total is not clamped.
        /// </summary>
        private int GetRowsHeight(int firstRow, int numberOfRows)
        {
            int totalRowsHeight = 0;
            int lastRow = firstRow + numberOfRows;
            for (int rowAumount = firstRow; rowAumount < lastRow; rowAumount++)
            {
                if (rowAumount < 0 || rowAumount >= NumberOfRows)
                {
                    return 0;
                }

                totalRowsHeight += ConversionService.VerticalLengthToDisplayUnits(GridAdapter.RowHeights[rowAumount]);
            }

            return totalRowsHeight;
        }

        /// <summary>
        /// Count of the adapter's column widths. It is 0 when there is no adapter or no width list,
        /// so loops over the columns simply do not run.
        /// </summary>
        private int NumberOfColumns
        {
            get
            {
                if (GridAdapter == null || GridAdapter.ColumnWidths == null)
                {
                    return 0;
                }

                return this.GridAdapter.ColumnWidths.Count;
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

                return this.GridAdapter.RowHeights.Count;
            }
        }

        /// <summary>
        /// Original height of the grid
        /// </summary>
        public Length OriginalHeight
        {
            get
            {
                Length heightLength = default(Length);
                for (int rowAumount = 0; rowAumount < NumberOfRows; rowAumount++)
                {
                    heightLength += GridAdapter.RowHeights[rowAumount];
                }
                return heightLength;
            }
        }

        /// <summary>
        /// Original width of the grid.
        /// </summary>
        public Length OriginalWidth
        {
            get
            {
                Length widthLength = default(Length);
                for (int columnAmount = 0; columnAmount < NumberOfColumns; columnAmount++)
                {
                    widthLength += GridAdapter.ColumnWidths[columnAmount];
                }
                return widthLength;
            }
        }

        /// <summary>
        /// Only DataObjectNavigator payloads are considered, and any other data is refused. A
        /// payload that is not a glyph collection, or that has more than one glyph or a glyph
        /// without a component, is accepted without a cell check. A single dragged component is
        /// accepted only over a cell whose size is at least that component designer's MinimalSize
        /// in both directions.
        /// </summary>
        public bool CanAccept(Point point, object data)
        {
            var d = data as DataObjectNavigator;
            if (d != null)
            {
                var glyphCollection = d.GetObject() as GlyphCollection;
                if (glyphCollection == null)
                {
                    return true;
                }

                if (glyphCollection.Count > 1 || glyphCollection[0] == null || glyphCollection[0].Component == null)
                {
                    return true;
                }

                var component = glyphCollection[0].Component;
                var host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host == null)
                {
                    return false;
                }

                var itemDesigner = host.GetDesigner(component) as ReportItemDesigner;
                var cell = GetCellFromPoint(point);
                if (itemDesigner != null && cell != null && cell.Designer != null)
                {
                    DesignSize cminsize = itemDesigner.MinimalSize;
                    return cell.Designer.ComponentWidth >= cminsize.Width && cell.Designer.ComponentHeight >= cminsize.Height;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first cell, in the adapter's order, whose designer glyph bounds contain the
        /// point. Cells without a designer or glyph are skipped, and null means the point is over
        /// no cell.
        /// </summary>
        private CellRange2 GetCellFromPoint(Point point)
        {
            foreach (CellRange2 cell in GridAdapter.Cells)
            {
                if (cell != null && cell.Designer != null && cell.Designer.ControlGlyph != null && cell.Designer.ControlGlyph.Bounds.Contains(point))
                {
                    return cell;
                }
            }

            return null;
        }

        /// <summary>
        /// Gives a column index only for the column header glyph. A point inside a boundary band
        /// returns -1, so a press on a boundary is not taken as the start of a column selection in
        /// OnMouseDown.
        /// </summary>
        private int GetColumnFromPoint(Glyph glyph, Point point)
        {
            ColumnHeaderGlyph headerGlyph = glyph as ColumnHeaderGlyph;

            if (headerGlyph == null || headerGlyph.GetColumnBoundFromPoint(point) > -1)
            {
                return NullRowColumnIndex;
            }

            return headerGlyph.GetColumnFromPoint(point);
        }

        /// <summary>
        /// Row counterpart of GetColumnFromPoint. It returns -1 for glyphs other than the row
        /// header and for points on a row boundary band.
        /// </summary>
        private int GetRowFromPoint(Glyph glyph, Point point)
        {
            RowHeaderGlyph headerGlyph = glyph as RowHeaderGlyph;

            if (headerGlyph == null || headerGlyph.GetRowBoundFromPoint(point) > -1)
            {
                return NullRowColumnIndex;
            }

            return headerGlyph.GetRowFromPoint(point);
        }

        /// <summary>
        /// Locate next cell in view object's pattern
        /// </summary>
        private CellRange2 GetNextColumnCell(CellRange2 currentCell, bool nextOrPrevious)
        {
            if (currentCell == null || GridAdapter.Cells.IndexOf(currentCell) < 0)
            {
                return null;
            }

            for (int i = 0; i < GridAdapter.Cells.Count; i++)
            {
                if ((nextOrPrevious && GridAdapter.Cells[i].FirstColumn == currentCell.LastColumn + 1) ||
                    (nextOrPrevious == false && GridAdapter.Cells[i].LastColumn == currentCell.FirstColumn - 1))
                {
                    if (IsNearestRow(currentCell, GridAdapter.Cells[i]))
                    {
                        return GridAdapter.Cells[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Locate next cell in view object's pattern
        /// </summary>
        private CellRange2 GetNextRowCell(CellRange2 currentCell, bool nextOrPrevious)
        {
            int indexInCollection ;
            if (currentCell == null || (indexInCollection = GridAdapter.Cells.IndexOf(currentCell)) < 0)
            {
                return null;
            }

            if (nextOrPrevious)
            {
                for (int i = indexInCollection + 1; i < GridAdapter.Cells.Count; i++)
                {
                    if (GridAdapter.Cells[i].FirstRow == currentCell.LastRow + 1 && IsNearestColumn(currentCell, GridAdapter.Cells[i]))
                    {
                        return GridAdapter.Cells[i];
                    }
                }
            }
            else
            {
                for (int i = indexInCollection - 1; i >= 0; i--)
                {
                    if (GridAdapter.Cells[i].LastRow == currentCell.FirstRow - 1 && IsNearestColumn(currentCell, GridAdapter.Cells[i]))
                    {
                        return GridAdapter.Cells[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true exactly when cell2 covers cell1's first column, that is, when
        /// cell2.FirstColumn &lt;= cell1.FirstColumn &lt;= cell2.LastColumn. From a cell over
        /// columns 2 to 3, a neighbour over columns 0 to 2 qualifies, and one over columns 3 to 4
        /// does not.
        /// </summary>
        private static bool IsNearestColumn(CellRange2 cell1, CellRange2 cell2)
        {
            if (cell2.FirstColumn > cell1.FirstColumn && cell2.LastColumn < cell1.LastColumn)
            {
                return false;
            }

            if (cell2.FirstColumn > cell1.FirstColumn)
            {
                return false;
            }

            if (cell2.LastColumn < cell1.FirstColumn)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true exactly when cell2's rows include cell1's first row. Horizontal navigation
        /// therefore lands on the neighbour that lines up with the top of the current cell.
        /// </summary>
        private static bool IsNearestRow(CellRange2 cell1, CellRange2 cell2)
        {
            if (cell2.FirstRow > cell1.FirstRow && cell2.LastRow < cell1.LastRow)
            {
                return false;
            }

            if (cell2.FirstRow > cell1.FirstRow)
            {
                return false;
            }

            if (cell2.LastRow < cell1.FirstRow)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Offset of the cell from the grid's left edge: the display width of every column before
        /// its first one.
        /// </summary>
        private int GetLeftOffset(CellRange2 cell)
        {
            return cell == null ? 0 : GetColumnsWidth(0, cell.FirstColumn);
        }

        private int GetTopOffset(CellRange2 cell)
        {
            return cell == null ? 0 : GetRowsHeight(0, cell.FirstRow);
        }

        private int GetWidth(CellRange2 cell)
        {
            return cell == null ? 0 : GetColumnsWidth(cell.FirstColumn, cell.NumberOfColumns);
        }

        private int GetHeight(CellRange2 cell)
        {
            return cell == null ? 0 : GetRowsHeight(cell.FirstRow, cell.NumberOfRows);
        }

        /// <summary>
        /// Cell rectangle relative to the grid's own origin, not yet placed in the adorner window.
        /// GetCellDrawingBounds adds the body glyph's position.
        /// </summary>
        private Rectangle GetCellBounds(CellRange2 cell)
        {
            return new Rectangle(GetLeftOffset(cell), GetTopOffset(cell), GetWidth(cell), GetHeight(cell));
        }

        /// <summary>
        /// Designer bounds recorded on each size change and at the end of a resize gesture.
        /// ResizeRow and ResizeColumn compare against it for parent-grid designers, so each mouse
        /// move applies only the change since the previous step.
        /// </summary>
        private Rectangle LastResizeBounds
        {
            get;
            set;
        }

        private void ResetLastResizeBounds()
        {
            LastResizeBounds = designer.Bounds;
        }

        private void DesignerSizeChangedCallback(object sender, EventArgs e)
        {
            // Recording the bounds first means a parent-grid resize measures from the size just
            // applied, including sizes set from AdjustGridSizeFor*.
            ResetLastResizeBounds();
            if (GridAdapter != null && !stopTrackingDesignerSize)
            {
                GridAdapter.Update();
            }

            // Cell designers are repositioned on every size change, even when
            // stopTrackingDesignerSize skipped the adapter update.
            if (controlGlyph != null)
            {
                controlGlyph.AdjustDesigners();
            }
        }

        private void DesignerControlRemovedHandler(object sender, ControlEventArgs e)
        {
            if (!(e.Control is ReportItemDesigner itemDesigner))
            {
                return;
            }

            // The removed designer is taken out of the default adorner even during Reset, so no
            // glyph for a removed cell stays behind.
            itemDesigner.BehaviorService.RemoveFromDefaultAdorner(itemDesigner);

            if (inReset)
            {
                return;
            }

            // During a rebuild the removal is not reported. Outside one, listeners learn that the
            // item left this grid.
            NotificationService.OnComponentRemoved(designer, itemDesigner.ReportItem);
        }

        private void DesignerControlAddedHandler(object sender, ControlEventArgs e)
        {
            // Cells re-added by Reset are not reported as new components.
            if (inReset)
            {
                return;
            }

            if (!(e.Control is ReportItemDesigner itemDesigner))
            {
                return;
            }

            NotificationService.OnComponentAdded(designer, itemDesigner.ReportItem);
        }

        /// <summary>
        /// Repaints only the cells whose selection look changed, then refreshes gridSelection and
        /// the adorners. The first pass collects cells from the old snapshot whose designated item
        /// and designer item are both no longer selected. An old cell whose designated item is
        /// still selected is remembered, so the second pass skips it. The second pass collects new
        /// cells whose designated item is selected but whose designer item is not.
        /// </summary>
        private void SelectionChangedCallback(object sender, EventArgs e)
        {
            Region region = null;
            IComponent selectedItem = null;
            if (gridSelection.Cells != null)
            {
                foreach (CellRange2 deselectedCell in gridSelection.Cells)
                {
                    if (deselectedCell.DesignatedItem != null && !designer.SelectionService.GetComponentSelected(deselectedCell.DesignatedItem) &&
                        deselectedCell.Designer != null && !designer.SelectionService.GetComponentSelected(deselectedCell.Designer.ReportItem) &&
                        deselectedCell.Designer.ControlGlyph != null)
                    {
                        Rectangle bounds = controlGlyph.GetCellDrawingBounds(deselectedCell);
                        // Cell rectangles grow by the thin frame width on both axes, so the
                        // selection outline drawn just outside the cell is repainted as well.
                        bounds.Inflate(ControlBodyGlyph.ThinSelectionFrameSize.Width, ControlBodyGlyph.ThinSelectionFrameSize.Width);
                        if (region == null)
                        {
                            region = new Region(bounds);
                        }
                        else
                        {
                            region.Union(bounds);
                        }
                    }
                    else if (deselectedCell.DesignatedItem != null)
                    {
                        selectedItem = deselectedCell.DesignatedItem;
                    }
                }
            }

            // Replaces the snapshot that painting reads. Everything after this point works on the
            // new selection.
            gridSelection = GridAdapter.GetSelection();
            bool empty = gridSelection.Cells == null || gridSelection.Cells.Length == 0;
            bool columnsSelected = gridSelection.Columns != null && gridSelection.Columns.Length != 0;
            bool rowsSelected = gridSelection.Rows != null && gridSelection.Rows.Length != 0;
            // Both adorners are present whenever any cells, columns or rows are selected, and both
            // are removed when nothing is.
            if (empty == false || columnsSelected || rowsSelected)
            {
                AddHeaderAdorner(columnsSelected, rowsSelected);
                AddSelectionAdorner();
            }
            else
            {
                RemoveHeaderAdorner(true);
                RemoveSelectionAdorner();
            }

            if (empty == false)
            {
                foreach (CellRange2 selectedCell in gridSelection.Cells)
                {
                    if (selectedCell.DesignatedItem != null && selectedItem != selectedCell.DesignatedItem &&
                        designer.SelectionService.GetComponentSelected(selectedCell.DesignatedItem) &&
                        selectedCell.Designer != null && !designer.SelectionService.GetComponentSelected(selectedCell.Designer.ReportItem) &&
                        selectedCell.Designer.ControlGlyph != null)
                    {
                        Rectangle bounds2 = controlGlyph.GetCellDrawingBounds(selectedCell);
                        bounds2.Inflate(ControlBodyGlyph.ThinSelectionFrameSize.Width, ControlBodyGlyph.ThinSelectionFrameSize.Width);
                        if (region == null)
                        {
                            region = new Region(bounds2);
                        }
                        else
                        {
                            region.Union(bounds2);
                        }
                    }
                }
            }

            if (region != null)
            {
                designer.BehaviorService.Invalidate(region);
            }

            // For fixed-page reports the fixed-size glyph is shown only while the grid is the
            // single selected component. The whole adorner window is then repainted to add or
            // clear its frame.
            if (ReportDesignHelpers.IsFplReport(designer.Component))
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

        #region glyphs and behavior
        /// <summary>
        /// Body glyph of the grid. It hosts each cell's designer as a child control, lays the cells
        /// out from the row heights and column widths, paints designated-cell marks and the
        /// uncovered background, and answers hit tests for the cells. Bounds follows the fixed-size
        /// glyph, while ControlBounds keeps the designer's own bounds.
        /// </summary>
        private sealed class GridBodyGlyph : ControlBodyGlyph
        {
            private readonly GridController grid;
            private readonly GridBehavior2 behavior;

            /// <summary>
            /// The base glyph gets a null behavior. Behavior is overridden to return the shared
            /// GridBehavior2, which is stored after the cells have been added.
            /// </summary>
            public GridBodyGlyph(GridController grid)
                : base(grid.designer.BehaviorService, grid.designer , null)
            {
                this.grid = grid;
                InitializeCells();
                behavior = grid.Behavior;
            }

            public override Behavior Behavior
            {
                get { return behavior; }
            }

            /// <summary>
            /// Recomputes each cell designer's bounds from the current column and row sizes and
            /// orders its glyph against the body again. It runs after every size change of the grid
            /// designer.
            /// </summary>
            public void AdjustDesigners()
            {
                foreach (CellRange2 cell in grid.GridAdapter.Cells)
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
            /// Snap glyphs of every cell, followed by the grid's own. Null cells and cells without
            /// a designer are skipped.
            /// </summary>
            internal override IEnumerable<Glyph> GetAllSnapGlyphs()
            {
                // When the grid has no cells, only the base glyphs are returned.
                if (grid.GridAdapter.Cells == null || grid.GridAdapter.Cells.Count == 0)
                {
                    return base.GetAllSnapGlyphs();
                }

                List<Glyph> glyphs = new List<Glyph>();
                foreach (CellRange2 cell in grid.GridAdapter.Cells)
                {
                    if (cell == null || cell.Designer == null)
                    {
                        continue;
                    }

                    glyphs.AddRange(cell.Designer.ControlGlyph.GetAllSnapGlyphs());
                }

                glyphs.AddRange(base.GetAllSnapGlyphs());

                return glyphs;
            }

            public void Reset()
            {
                // Clearing the controls raises ControlRemoved for every cell designer. The handler
                // takes each one out of the default adorner, and because inReset is set it sends
                // no notifications.
                grid.designer.Controls.Clear();
                InitializeCells();
                foreach (CellRange2 cell in grid.GridAdapter.Cells)
                {
                    if (cell == null || cell.Designer == null)
                    {
                        continue;
                    }

                    // After each cell is re-added, its glyph is ordered against the body, and
                    // every designer nested inside it, at any depth, is brought in front of its
                    // parent's glyph, so contents stay above their containers.
                    this.BehaviorService.SendGlyphToBack(cell.Designer.ControlGlyph, this);

                    foreach (var designer in cell.Designer.Controls.OfType<ReportItemDesigner>().GetRecursive(child => child.Controls.OfType<ReportItemDesigner>()))
                    {
                        this.BehaviorService.BringGlyphToFront(designer.ControlGlyph, designer.Parent.ControlGlyph);
                    }
                }
            }

            #region draw selected cells

            /// <summary>
            /// The pen is as wide as the thin selection frame. Inset alignment keeps the stroke
            /// inside the outlined shape, and square caps close the corners where separate lines
            /// meet.
            /// </summary>
            internal static Pen GetSelectionPen(Color penColor)
            {
                Pen pen = new Pen(penColor, ThinSelectionFrameSize.Width);
                pen.Alignment = PenAlignment.Inset;
                pen.StartCap = LineCap.Square;
                pen.EndCap = LineCap.Square;
                return pen;
            }

            private static Brush GetCellBackgroundBrush()
            {
                return new SolidBrush(Color.FromKnownColor(KnownColor.ControlDark));
            }

            /// <summary>
            /// Builds one path covering the selection. For a selected row it adds horizontal lines
            /// at the row's top and bottom across the body, with a vertical segment on the right
            /// edge between them. Columns are the same turned sideways, and each selected cell adds
            /// its rectangle. For example, with row heights 20 and 30 and Bounds.Top 100, row 1
            /// gives lines at y 120 and 150.
            /// </summary>
            public GraphicsPath GetSelectionPath()
            {
                GraphicsPath path = new GraphicsPath();

                if (grid.gridSelection.HasSelectedRows)
                {
                    for (int indexInArray = 0; indexInArray < grid.gridSelection.Rows.Length; indexInArray++)
                    {
                        int rowAmount = grid.gridSelection.Rows[indexInArray];
                        // Row indexes outside the current row list are skipped, so a snapshot
                        // taken before rows were removed cannot index past RowHeights.
                        if (rowAmount >= 0 && rowAmount < grid.NumberOfRows)
                        {
                            int width = grid.GetRowsHeight(0, rowAmount) + Bounds.Top;
                            path.AddLine(Bounds.Left, width, Bounds.Right, width);
                            path.AddLine(Bounds.Right, width, Bounds.Right, width = width + grid.ConversionService.VerticalLengthToDisplayUnits(grid.GridAdapter.RowHeights[rowAmount]));
                            path.AddLine(Bounds.Left, width, Bounds.Right, width);
                        }
                    }
                }

                if (grid.gridSelection.HasSelectedColumns)
                {
                    for (int indexInArray = 0; indexInArray < grid.gridSelection.Columns.Length; indexInArray++)
                    {
                        int columnAmount = grid.gridSelection.Columns[indexInArray];
                        if (columnAmount >= 0 && columnAmount < grid.NumberOfColumns)
                        {
                            int width = grid.GetColumnsWidth(0, columnAmount) + Bounds.Left;
                            path.AddLine(width, Bounds.Top, width, Bounds.Bottom);
                            path.AddLine(width, Bounds.Bottom, width = width + grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[columnAmount]), Bounds.Bottom);
                            path.AddLine(width, Bounds.Top, width, Bounds.Bottom);
                        }
                    }
                }

                if (grid.gridSelection.HasSelectedCells)
                {
                    for (int indexInArray = 0; indexInArray < grid.gridSelection.Cells.Length; indexInArray++)
                    {
                        // Cell bounds are grid-relative, so they are moved by the body's position
                        // before being added.
                        Rectangle rect = grid.gridSelection.Cells[indexInArray].Bounds;
                        rect.Offset(Bounds.Left, Bounds.Top);
                        path.AddRectangle(rect);
                    }
                }

                return path;
            }

            /// <summary>
            /// Ordinary selection borders are drawn first, and error cells are then outlined in red
            /// over them. Each pen is disposed after its pass.
            /// </summary>
            public void DrawBorders(Graphics graphics)
            {
                using (Pen selectionPen = GetSelectionPen(DefaultSelectionColor))
                {
                    new SelectionBorderDrawer(this, false).DrawBorders(graphics, selectionPen);
                }
                if (grid.gridSelection.HasErrorCells)
                {
                    using (Pen selectionPen = GetSelectionPen(Color.Red))
                    {
                        new SelectionBorderDrawer(this, true).DrawBorders(graphics, selectionPen);
                    }
                }
            }

            #endregion

            public override Cursor GetHitTest(Point point)
            {
                // Over a cell whose designer is a composite container, the body reports no cursor,
                // so the container's own glyph handles the point.
                var glyph = behavior.GetControlGlyphFromPoint(point);
                if (glyph != null && glyph.ComponentDesigner is IReportItemCompositeDesigner)
                {
                    return null;
                }

                var cell = grid.GetCellFromPoint(point);

                if (cell != null)
                {
                    var design = cell.Designer;
                    // Cells with a field selector decide the cursor themselves through their own
                    // glyph.
                    if (design != null && design is IFieldSelectorDesigner)
                    {
                        return design.ControlGlyph.GetHitTest(point);
                    }
                }

                return base.GetHitTest(point);
            }

            /// <summary>
            /// Walks down through nested grids at the point. At a plain cell, the result is true
            /// when that cell's component is selected and is also the object this glyph reports at
            /// the point. At a sub-grid cell, the result is true when the sub-grid's component is
            /// selected or the sub-grid has selected cells; otherwise the walk continues one level
            /// deeper. It stops when no cell lies under the point.
            /// </summary>
            bool TestSubCellsSelected(Point point)
            {
                var parentitem = grid;
                bool result = false;

                while (parentitem != null)
                {
                    var cell = parentitem.GetCellFromPoint(point);
                    if (cell == null)
                    {
                        break;
                    }

                    if (cell.Designer is IGridDesigner == false)
                    {
                        if (parentitem.designer != null && parentitem.designer.SelectionService != null
                            && cell.Designer.Component != null && parentitem.designer.SelectionService.GetComponentSelected(cell.Designer.Component) == true
                            && Object.Equals(GetObjectAtPoint(point), cell.Designer.Component))
                        {
                            result = true;
                        }

                        break;
                    }

                    var subGridDesigner = (IGridDesigner)cell.Designer;
                    if (subGridDesigner.GridUI != null && subGridDesigner.GridUI.designer != null && subGridDesigner.GridUI.designer.SelectionService != null
                        && cell.Designer.Component != null)
                    {
                        result = subGridDesigner.GridUI.designer.SelectionService.GetComponentSelected(cell.Designer.Component)
                            || (subGridDesigner.GridUI.gridSelection.Cells != null && subGridDesigner.GridUI.gridSelection.Cells.Length != 0);
                    }

                    if (result)
                    {
                        break;
                    }

                    parentitem = subGridDesigner.GridUI;
                }

                return result;
            }

            /// <summary>
            /// Descends to the deepest grid whose cell lies under the point, adding one to levels
            /// for each grid it enters. At that grid, the result is true when any other cell that
            /// is itself a grid has selection somewhere inside it.
            /// </summary>
            static bool TestNearestSubGridsHaveSelection(GridController grid, Point point, ref int levels)
            {
                if (grid == null)
                {
                    return false;
                }

                ++levels;
                var cell = grid.GetCellFromPoint(point);
                if (cell == null || cell.Designer == null)
                {
                    return false;
                }
                var render = cell.Designer as IGridDesigner;

                // The render.GridUI != grid check keeps the recursion from re-entering the same
                // controller.
                if (render != null && render.GridUI != null && render.GridUI != grid)
                {
                    return TestNearestSubGridsHaveSelection(render.GridUI, point, ref levels);
                }

                if (grid.GridAdapter == null)
                {
                    return false;
                }
                foreach (CellRange2 cell2 in grid.GridAdapter.Cells)
                {
                    if (cell2 != null && cell2 != cell && cell2.Designer is IGridDesigner && GridController.TestSubGridsHaveSelection(cell2))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Returns true only while Shift is held over a cell and no other cell of this grid is
            /// in the grid selection.
            /// </summary>
            static bool TestShiftBehavior(GridController grid, Point point)
            {
                if (Control.ModifierKeys != Keys.Shift || grid == null)
                {
                    return false;
                }

                CellRange2 cell = grid.GetCellFromPoint(point);
                if (cell == null || grid.GridAdapter == null || grid.GridAdapter.Cells == null)
                {
                    return false;
                }

                foreach (CellRange2 selectedCell in grid.GridAdapter.Cells)
                {
                    if (selectedCell != null && selectedCell != cell && grid.gridSelection.IsCellSelected(selectedCell))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Returning null lets the glyph underneath take the click. Without Shift, that happens
            /// when a nested cell at the point is already selected, or when a sibling sub-grid
            /// below the first level holds selection. With Shift, it happens when no other cell of
            /// this grid is selected. In every other case the normal hit test result is returned.
            /// </summary>
            internal override Cursor GetHitSelectionTest(Point point)
            {
                if (Control.ModifierKeys != Keys.Shift)
                {
                    if (TestSubCellsSelected(point))
                    {
                        return null;
                    }
                    int levels = 0;
                    // levels > 1 means the point is inside at least one nested grid, so a
                    // selection in a sibling sub-grid at the top level alone does not pass the
                    // click through.
                    if (TestNearestSubGridsHaveSelection(grid, point, ref levels) && levels > 1)
                    {
                        return null;
                    }
                }
                else if (TestShiftBehavior(grid, point))
                {
                    return null;
                }

                return base.GetHitTest(point);
            }

            internal override object GetObjectAtPoint(Point point)
            {
                CellRange2 cell = grid.GetCellFromPoint(point);
                if (cell != null)
                {
                    // For subtotal cells, a point inside the corner triangle picks the cell's
                    // designated item rather than the cell's component. The region is disposed on
                    // leaving the using block.
                    if (cell.CellDesignation == CellRange2.Designation.Subtotal)
                    {
                        var designedRegion = behavior.GetCellDesignatedArea(cell);
                        using (designedRegion)
                        {
                            if (designedRegion != null && designedRegion.IsVisible(point))
                            {
                                return cell.DesignatedItem;
                            }
                        }
                    }

                    // Any other point on a cell picks the cell designer's component. Points
                    // outside every cell fall back to the base glyph.
                    return cell.Designer.Component;
                }

                return base.GetObjectAtPoint(point);
            }

            public override Rectangle ClipBounds
            {
                get
                {
                    // One pixel wider and taller than ControlBounds, so a line drawn on the Right
                    // or Bottom coordinate falls inside the clip.
                    var result = ControlBounds;
                    result.Width += 1;
                    result.Height += 1;
                    return result;
                }
            }

            public override Rectangle Bounds
            {
                get
                {
                    // When a fixed-size glyph exists, the body reports its fixed-size bounds. Cell
                    // drawing bounds and the selection path are then placed from those bounds, not
                    // from the designer's.
                    if (grid == null || grid.FixedSizeGlyph == null)
                    {
                        return base.Bounds;
                    }
                    return grid.FixedSizeGlyph.GetFixedSizeBounds();
                }
            }

            /// <summary>
            /// Always the designer's own bounds, taken from the base Bounds, whatever the
            /// fixed-size override returns.
            /// </summary>
            protected internal override Rectangle ControlBounds
            {
                get { return base.Bounds; }
            }

            public override void Paint(PaintEventArgs args)
            {
                // The fixed-size frame is painted before the body, so the body draws over it.
                if (grid.FixedSizeGlyph != null)
                {
                    grid.FixedSizeGlyph.RenderFixedSizeFrame(args.Graphics);
                }
                base.Paint(args);

                // When the paint is for selection only, the designated-cell marks and the
                // background fill are skipped.
                if (PaintSelectionOnly(args) == false)
                {
                    DecorateDesignatedCells(args);
                }
            }

            public override Guid UIContext
            {
                get
                {
                    return grid.GridAdapter.GetUIContext();
                }
            }

            /// <summary>
            /// Adds each cell designer as a child control and sizes it. Because AddCellDesigner
            /// skips them, null cells and cells without a designer add nothing.
            /// </summary>
            private void InitializeCells()
            {
                foreach (CellRange2 cell in grid.GridAdapter.Cells)
                {
                    AddCellDesigner(cell);
                }
            }

            private void AddCellDesigner(CellRange2 cell)
            {
                if (cell == null || cell.Designer == null)
                {
                    return;
                }

                // Adding the control raises ControlAdded, which reports the component as added
                // unless a Reset is in progress.
                grid.designer.Controls.Add(cell.Designer);
                FixCellDesignerBounds(cell);
                cell.Designer.UpdateGrid();
            }

            /// <summary>
            /// Sets the cell's grid-relative bounds from the column and row sizes, then gives the
            /// same rectangle to its designer. The report item's Width and Height come from the
            /// designer's parent-cell size, and nested children are then checked for zero display
            /// sizes.
            /// </summary>
            public void FixCellDesignerBounds(CellRange2 cellDecl)
            {
                if (cellDecl == null || cellDecl.Designer == null)
                {
                    return;
                }

                var cellDesigner = cellDecl.Designer;
                cellDecl.Bounds = GetCellBounds(cellDecl);
                cellDesigner.Bounds = cellDecl.Bounds;
                var comp = cellDesigner.Component as ReportItem;
                if (comp != null)
                {
                    Length cellwidth, cellheigth;
                    cellDesigner.GetParentCellSize(out cellwidth, out cellheigth);
                    comp.Width = cellwidth;
                    comp.Height = cellheigth;
                    EnsureChildrenSize(comp);
                }
            }

            /// <summary>
            /// Walks the item's designer tree. Any child designer that shows 0 display width or
            /// height while its report item has a non-zero length is resynchronized from its
            /// component, so children collapsed during a layout pass reappear.
            /// </summary>
            private static void EnsureChildrenSize(ReportItem parent)
            {
                if (parent == null || parent.Site == null)
                {
                    return;
                }

                var host = parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host == null)
                {
                    return;
                }

                var parentDesigner = host.GetDesigner(parent) as Control;
                if (parentDesigner == null)
                {
                    return;
                }

                foreach (
                    var childDesigner in parentDesigner.Controls.OfType<Control>().OfType<ReportItemDesigner>().Where(child => child.ReportItem != null))
                {
                    var length0 = Length.Zero;
                    if ((childDesigner.Width == 0 && childDesigner.ReportItem.Width != length0) ||
                        ((childDesigner.Height == 0 && childDesigner.ReportItem.Height != length0)))
                    {
                        childDesigner.SynchronizeWithComponent();
                    }

                    EnsureChildrenSize(childDesigner.ReportItem);
                }
            }

            private Rectangle GetCellBounds(CellRange2 cell)
            {
                return grid.GetCellBounds(cell);
            }

            /// <summary>
            /// Moves the cell's grid-relative bounds by the body's Bounds, which follow the
            /// fixed-size glyph when there is one. The result is used for repaint and selection
            /// rectangles.
            /// </summary>
            public Rectangle GetCellDrawingBounds(CellRange2 cell)
            {
                var result = cell.Bounds;
                result.X += Bounds.Left;
                result.Y += Bounds.Top;
                return result;
            }

            /// <summary>
            /// Collects the cells that touch the paint clip into one region, marking each
            /// non-default cell through the behavior. That region is then cut out of the clip, and
            /// any area of the designer left uncovered by cells is filled with the ControlDark
            /// background. The graphics state is saved before and restored in the finally block, so
            /// the clip change does not leak.
            /// </summary>
            private void DecorateDesignatedCells(PaintEventArgs args)
            {
                var controlBounds = ControlBounds;
                Brush brush = null;
                Region region = null;
                //Clip with cells
                var state = args.Graphics.Save();
                try
                {
                    for (int cell = 0; cell < grid.GridAdapter.Cells.Count; cell++)
                    {
                        var bounds = grid.GridAdapter.Cells[cell].Bounds;
                        // Cell bounds are grid-relative, so they are moved by ControlBounds here,
                        // not by the fixed-size Bounds.
                        bounds.X += controlBounds.Left;
                        bounds.Y += controlBounds.Top;
                        if (args.ClipRectangle.IntersectsWith(bounds))
                        {
                            if (region == null)
                            {
                                region = new Region(bounds);
                            }
                            else
                            {
                                region.Union(bounds);
                            }

                            if (grid.GridAdapter.Cells[cell].CellDesignation != CellRange2.Designation.Default)
                            {
                                behavior.DecorateCell(args.Graphics, grid.GridAdapter.Cells[cell]);
                            }
                        }
                    }

                    if (region != null)
                    {
                        args.Graphics.SetClip(region, CombineMode.Exclude);
                    }
                    if (args.Graphics.Clip.IsVisible(controlBounds))
                    {
                        brush = GetCellBackgroundBrush();
                        args.Graphics.FillRectangle(brush, controlBounds);
                    }
                }
                finally
                {
                    if (brush != null)
                    {
                        brush.Dispose();
                    }

                    args.Graphics.Restore(state);
                }
            }

            /// <summary>
            /// Adds snap points for every column and row edge. Each column gives two BoundLeft
            /// points at its left x (top and bottom) and two BoundRight points at its right x. Each
            /// row gives BoundTop points at its top y and BoundBottom points at its bottom y.
            /// Positions build up in twips. For example, columns of 1440 and 720 twips from left 0
            /// give left edges at 0 and 1440 and right edges at 1440 and 2160.
            /// </summary>
            internal override IEnumerable<SnapPoint2> GetFixedPoints()
            {
                var controlBounds = GetComponentBoundsAsTwips();

                List<SnapPoint2> points = new List<SnapPoint2>(base.GetFixedPoints());

                var cell = ComponentDesigner as ReportComponentDesigner;

                Single xpos = controlBounds.Left;

                Length width = Length.Zero;
                Length height = Length.Zero;
                Length prevwidth = Length.Zero;
                Length prevheight = Length.Zero;

                // ComponentLeft and ComponentRight hold the column's start and end as lengths
                // measured from the grid's left, built up in prevwidth. Top and bottom are the
                // grid's twip bounds in the same unit.
                for (int cims = 0; cims < grid.NumberOfColumns; cims++)
                {
                    width = grid.GetColumnsWidthLength(cims, 1);
                    SnapPoint2 column = new SnapPoint2(
                        SnapLineType.BoundLeft,
                        new PointF(xpos, controlBounds.Top),
                        HitTestPoints.HitNull)
                    {
                        ComponentLeft = prevwidth
                        ,
                        ComponentTop = Length.FromTwips(controlBounds.Top, prevwidth.OriginalUnit)
                        ,
                        ComponentBottom = Length.FromTwips(controlBounds.Bottom, prevwidth.OriginalUnit)
                        ,
                        ComponentRight = prevwidth + width
                    };
                    points.Add(ReportDesignHelpers2.SetColumnItemSize(column, cell));

                    var column1 = new SnapPoint2(
                        SnapLineType.BoundLeft,
                        new PointF(xpos, controlBounds.Bottom),
                        HitTestPoints.HitNull)
                    {
                        ComponentLeft = prevwidth
                        ,
                        ComponentTop = Length.FromTwips(controlBounds.Top, prevwidth.OriginalUnit)
                        ,
                        ComponentBottom = Length.FromTwips(controlBounds.Bottom, prevwidth.OriginalUnit)
                        ,
                        ComponentRight = prevwidth + width
                    };
                    points.Add(ReportDesignHelpers2.SetColumnItemSize(column1, cell));

                    xpos += width.ToTwips();
                    var column2 = new SnapPoint2(
                        SnapLineType.BoundRight,
                        new PointF(xpos, controlBounds.Top),
                        HitTestPoints.HitNull)
                    {
                        ComponentLeft = prevwidth
                        ,
                        ComponentTop = Length.FromTwips(controlBounds.Top, prevwidth.OriginalUnit)
                        ,
                        ComponentBottom = Length.FromTwips(controlBounds.Bottom, prevwidth.OriginalUnit)
                        ,
                        ComponentRight = prevwidth + width
                    };
                    points.Add(ReportDesignHelpers2.SetColumnItemSize(column2, cell));

                    var column3 = new SnapPoint2(
                        SnapLineType.BoundRight,
                        new PointF(xpos, controlBounds.Bottom),
                        HitTestPoints.HitNull)
                    {
                        ComponentLeft = prevwidth
                        ,
                        ComponentTop = Length.FromTwips(controlBounds.Top, prevwidth.OriginalUnit)
                        ,
                        ComponentBottom = Length.FromTwips(controlBounds.Bottom, prevwidth.OriginalUnit)
                        ,
                        ComponentRight = prevwidth + width
                    };
                    points.Add(ReportDesignHelpers2.SetColumnItemSize(column3, cell));

                    prevwidth += width;
                }

                // xpos is reused for the vertical position, starting at the grid's top in twips.
                xpos = controlBounds.Top;

                for (int rows = 0; rows < grid.NumberOfRows; rows++)
                {
                    height = grid.GetRowsHeightLength(rows, 1);
                    SnapPoint2 row = new SnapPoint2(
                        SnapLineType.BoundTop,
                        new PointF(controlBounds.Left, xpos),
                        HitTestPoints.HitNull)
                    {
                        ComponentLeft = Length.FromTwips(controlBounds.Left, prevheight.OriginalUnit)
                        ,
                        ComponentTop = prevheight
                        ,
                        ComponentBottom = prevheight + height
                        ,
                        ComponentRight = Length.FromTwips(controlBounds.Right, prevheight.OriginalUnit)
                    };
                    points.Add(ReportDesignHelpers2.SetRowItemSize(row, cell));
                    var row1 = new SnapPoint2(
                        SnapLineType.BoundTop,
                        new PointF(controlBounds.Left, xpos),
                        HitTestPoints.HitNull)
                    {
                        ComponentLeft = Length.FromTwips(controlBounds.Left, prevheight.OriginalUnit)
                        ,
                        ComponentTop = prevheight
                        ,
                        ComponentBottom = prevheight + height
                        ,
                        ComponentRight = Length.FromTwips(controlBounds.Right, prevheight.OriginalUnit)
                    };
                    points.Add(ReportDesignHelpers2.SetRowItemSize(row1, cell));

                    xpos += grid.GetRowsHeightLength(rows, 1).ToTwips();
                    var row2 = new SnapPoint2(
                        SnapLineType.BoundBottom,
                        new PointF(controlBounds.Left, xpos),
                        HitTestPoints.HitNull)
                    {
                        ComponentLeft = Length.FromTwips(controlBounds.Left, prevheight.OriginalUnit)
                        ,
                        ComponentTop = prevheight
                        ,
                        ComponentBottom = prevheight + height
                        ,
                        ComponentRight = Length.FromTwips(controlBounds.Right, prevheight.OriginalUnit)
                    };
                    points.Add(ReportDesignHelpers2.SetRowItemSize(row2, cell));
                    var row3 = new SnapPoint2(
                        SnapLineType.BoundBottom,
                        new PointF(controlBounds.Right, xpos),
                        HitTestPoints.HitNull)
                    {
                        ComponentLeft = Length.FromTwips(controlBounds.Left, prevheight.OriginalUnit)
                        ,
                        ComponentTop = prevheight
                        ,
                        ComponentBottom = prevheight + height
                        ,
                        ComponentRight = Length.FromTwips(controlBounds.Right, prevheight.OriginalUnit)
                    };
                    points.Add(ReportDesignHelpers2.SetRowItemSize(row3, cell));

                    prevheight += height;
                }

                return points.AsReadOnly();
            }

            /// <summary>
            /// Draws a selection as the outline of its union. Rows, columns and cells are split
            /// into one element per grid unit (row, column). Elements at the same position are
            /// merged, and each element is marked with the neighbours it has. Only edges without a
            /// neighbour are drawn, so two adjacent selected units show one shared outline.
            /// </summary>
            internal sealed class SelectionBorderDrawer
            {
                private readonly GridBodyGlyph bodyGlyph;
                List<SelectionBorderDrawer.SelectionElement> selectionElements;

                public SelectionBorderDrawer(GridBodyGlyph bodyGlyph, bool errorElements)
                {
                    this.bodyGlyph = bodyGlyph;
                    Initialize(errorElements);
                }

                public void DrawBorders(Graphics graphics, Pen pen)
                {
                    foreach (SelectionBorderDrawer.SelectionElement element in selectionElements)
                    {
                        element.Draw(graphics, pen);
                    }
                }

                /// <summary>
                /// In error mode only the error cells are expanded. Otherwise selected rows,
                /// columns and cells are all expanded into one list. The adjacency pass runs after
                /// the whole list is built, so every neighbour is known.
                /// </summary>
                private void Initialize(bool errorElements)
                {
                    selectionElements = new List<SelectionBorderDrawer.SelectionElement>();

                    if (errorElements)
                    {
                        if (bodyGlyph.grid.gridSelection.HasErrorCells)
                        {
                            foreach (CellRange2 cell in bodyGlyph.grid.gridSelection.ErrorCells)
                            {
                                AddCell(cell);
                            }
                        }
                    }
                    else
                    {
                        if (bodyGlyph.grid.gridSelection.HasSelectedRows)
                        {
                            foreach (int rowAmount in bodyGlyph.grid.gridSelection.Rows)
                            {
                                AddRow(rowAmount);
                            }
                        }

                        if (bodyGlyph.grid.gridSelection.HasSelectedColumns)
                        {
                            foreach (int columnAmount in bodyGlyph.grid.gridSelection.Columns)
                            {
                                AddColumn(columnAmount);
                            }
                        }

                        if (bodyGlyph.grid.gridSelection.HasSelectedCells)
                        {
                            foreach (CellRange2 cell in bodyGlyph.grid.gridSelection.Cells)
                            {
                                AddCell(cell);
                            }
                        }
                    }

                    foreach (SelectionBorderDrawer.SelectionElement element in selectionElements)
                    {
                        GetAdjacent(element);
                    }
                }

                private void AddRow(int rowAmuont)
                {
                    // The row's column-0 element starts with AdjacentLeft set, so no left edge is
                    // drawn there. The other columns start with no flags.
                    AddElement(new SelectionBorderDrawer.SelectionElement(bodyGlyph, rowAmuont, 0, true, false, false, false));
                    for (int i = 1; i < bodyGlyph.grid.GridAdapter.ColumnWidths.Count; i++)
                    {
                        AddElement(new SelectionBorderDrawer.SelectionElement(bodyGlyph, rowAmuont, i));
                    }
                }

                private void AddColumn(int columnAmount)
                {
                    // The column's row-0 element starts with AdjacentTop set, so no top edge is
                    // drawn there. The other rows start with no flags.
                    AddElement(new SelectionBorderDrawer.SelectionElement(bodyGlyph, 0, columnAmount, false, true, false, false));
                    for (int i = 1; i < bodyGlyph.grid.GridAdapter.RowHeights.Count; i++)
                    {
                        AddElement(new SelectionBorderDrawer.SelectionElement(bodyGlyph, i, columnAmount));
                    }
                }

                /// <summary>
                /// Adds one element for each row and column the cell spans, end indexes included. A
                /// cell over rows 0 to 1 and columns 2 to 3 gives four elements.
                /// </summary>
                private void AddCell(CellRange2 cell)
                {
                    for (int rowAmount = cell.FirstRow; rowAmount <= cell.LastRow; rowAmount++)
                    {
                        for (int columnAmount = cell.FirstColumn; columnAmount <= cell.LastColumn; columnAmount++)
                        {
                            AddElement(new SelectionBorderDrawer.SelectionElement(bodyGlyph, rowAmount, columnAmount));
                        }
                    }
                }

                private void AddElement(SelectionBorderDrawer.SelectionElement element)
                {
                    // Contains finds only the same instance, because SelectionElement does not
                    // override equality here. The loop below catches an element at the same row
                    // and column and merges its adjacency flags into the existing one instead of
                    // adding a duplicate.
                    if (selectionElements.Contains(element))
                    {
                        return;
                    }

                    foreach (SelectionBorderDrawer.SelectionElement current in selectionElements)
                    {
                        if (current.Row == element.Row && current.Column == element.Column)
                        {
                            if (element.AdjacentLeft)
                            {
                                current.AdjacentLeft = true;
                            }
                            if (element.AdjacentTop)
                            {
                                current.AdjacentTop = true;
                            }
                            if (element.AdjacentRight)
                            {
                                current.AdjacentRight = true;
                            }
                            if (element.AdjacentBottom)
                            {
                                current.AdjacentBottom = true;
                            }
                            return;
                        }
                    }

                    selectionElements.Add(element);
                }

                /// <summary>
                /// Sets a side flag for each element that has a neighbour at the next or previous
                /// column or row. For elements (0, 0) and (0, 1), the first gets AdjacentRight and
                /// the second AdjacentLeft, so the pair is drawn as one rectangle.
                /// </summary>
                private void GetAdjacent(SelectionBorderDrawer.SelectionElement element)
                {
                    foreach (SelectionBorderDrawer.SelectionElement current in selectionElements)
                    {
                        if (element != current)
                        {
                            if (element.Row == current.Row)
                            {
                                if (element.Column == current.Column + 1)
                                {
                                    element.AdjacentLeft = true;
                                }
                            }
                            if (element.Row == current.Row && element.Column == current.Column - 1)
                            {
                                element.AdjacentRight = true;
                            }
                            if (element.Column == current.Column && element.Row == current.Row + 1)
                            {
                                element.AdjacentTop = true;
                            }
                            if (element.Column == current.Column && element.Row == current.Row - 1)
                            {
                                element.AdjacentBottom = true;
                            }
                        }
                    }
                }

                /// <summary>
                /// One selected grid unit at a row and column, with four side flags that say which
                /// edges border another selected unit and are therefore not drawn.
                /// </summary>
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

                    public int Row
                    {
                        get { return row; }
                    }

                    public int Column
                    {
                        get { return column; }
                    }

                    /// <summary>
                    /// Places the unit from the display sizes of the columns and rows before it,
                    /// added to the body's Bounds. The size is one column by one row. For example,
                    /// with column widths 50 and 60 and Bounds.Left 10, column 1 starts at x 60 and
                    /// is 60 wide. Only edges without a neighbour are stroked.
                    /// </summary>
                    public void Draw(Graphics graphics, Pen selectionPen)
                    {
                        int left = (Column <= 0 ? 0 : bodyGlyph.grid.GetColumnsWidth(0, Column)) + bodyGlyph.Bounds.Left;
                        int top = (Row <= 0 ? 0 : bodyGlyph.grid.GetRowsHeight(0, Row)) + bodyGlyph.Bounds.Top;

                        int elementHeight = bodyGlyph.grid.GetRowsHeight(Row, 1);
                        int elementWidth = bodyGlyph.grid.GetColumnsWidth(Column, 1);

                        //Draw border if adjacent elements do not exist
                        if (!AdjacentLeft)
                        {
                            graphics.DrawLine(selectionPen, left, top, left, top + elementHeight);
                        }
                        if (!AdjacentTop)
                        {
                            graphics.DrawLine(selectionPen, left, top, left + elementWidth, top);
                        }
                        if (!AdjacentRight)
                        {
                            graphics.DrawLine(selectionPen, left + elementWidth, top, left + elementWidth, top + elementHeight);
                        }
                        if (!AdjacentBottom)
                        {
                            graphics.DrawLine(selectionPen, left, top + elementHeight, left + elementWidth, top + elementHeight);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills the square where the row and column header strips meet, above and left of the
        /// grid. It has its own default behavior, so grid selection and resizing do not handle it.
        /// </summary>
        private sealed class CornerHeaderGlyph : Glyph
        {
            private readonly GridController grid;

            public CornerHeaderGlyph(GridController grid)
                : base(new DefaultControlBehavior())
            {
                this.grid = grid;
            }

            public override Rectangle Bounds
            {
                get
                {
                    if (grid.designer == null)
                    {
                        return default(Rectangle);
                    }

                    // Placed at the designer's top-left corner in adorner-window coordinates, then
                    // moved up and left by the header size, so the square sits outside the grid.
                    Rectangle result = new Rectangle(0, 0, grid.headerAdornerWidth, grid.headerAdornerHeight);
                    result.Location = grid.designer.BehaviorService.ControlToAdornerWindow(grid.designer);
                    result.X -= grid.headerAdornerWidth;
                    result.Y -= grid.headerAdornerHeight;
                    return result;
                }
            }

            public override Control ComponentDesigner
            {
                get { return grid.designer; }
            }

            public override IComponent Component
            {
                get { return grid.designer.Component; }
            }

            public override Cursor GetHitTest(Point point)
            {
                // Reports a cursor only inside its own square, and no hit anywhere else.
                return Bounds.Contains(point) ? Behavior.Cursor : null;
            }

            public override void Paint(PaintEventArgs pe)
            {
                if (pe == null || pe.Graphics == null)
                {
                    return;
                }

                ControlRendering controlRendering = new ControlRendering(Component.Site, null);
                controlRendering.DrawHorizontalConvexRectangle(Bounds, pe.Graphics, null, null);
            }
        }
        /// <summary>
        /// Column header strip above the grid. It paints one segment per column, concave when that
        /// column is selected. A point on a column boundary resizes that column, and a point inside
        /// a column selects it.
        /// </summary>
        private sealed class ColumnHeaderGlyph : Glyph
        {
            private readonly GridController grid;
            private bool hasSelectedColumns;

            public ColumnHeaderGlyph(GridController grid)
                : base(grid.Behavior)
            {
                this.grid = grid;
            }

            public override Rectangle Bounds
            {
                get
                {
                    if (grid.designer == null)
                    {
                        return default(Rectangle);
                    }

                    // As wide as the designer, as tall as the header, and moved up by the header
                    // height, so it sits directly above the grid.
                    Rectangle result = new Rectangle(0, 0, grid.designer.Width, grid.headerAdornerHeight);
                    result.Location = grid.designer.BehaviorService.ControlToAdornerWindow(grid.designer);
                    result.Y -= grid.headerAdornerHeight;
                    return result;
                }
            }

            public override Control ComponentDesigner
            {
                get { return grid.designer; }
            }

            public override IComponent Component
            {
                get { return grid.designer.Component; }
            }

            public override Cursor GetHitTest(Point point)
            {
                if (Bounds.Contains(point))
                {
                    // The west-east sizing cursor appears only over a boundary the adapter lets
                    // you resize. The right edge of the last column of a parent-grid designer is
                    // excluded, and any other point in the strip shows the behavior's normal
                    // cursor.
                    int itemIndex = GetColumnBoundFromPoint(point);
                    var isRightBorderOfParentSubGrid = itemIndex == grid.NumberOfColumns - 1 && grid.designer.IsParentGrid;
                    return (itemIndex >= 0 && grid.GridAdapter.CanSizeColumn(itemIndex) && !isRightBorderOfParentSubGrid)
                            ? Cursors.SizeWE : Behavior.Cursor;
                }

                return null;
            }

            public override void Paint(PaintEventArgs args)
            {
                // The flag is recomputed on every paint. AddHeaderAdorner reads it to decide
                // whether this strip needs repainting.
                hasSelectedColumns = false;
                if (grid.GridAdapter == null)
                {
                    return;
                }

                int offset = Bounds.Left;
                ControlRendering controlRendering = new ControlRendering(Component.Site, null);

                for (int colAmount = 0; colAmount < grid.NumberOfColumns; colAmount++)
                {
                    int width = grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[colAmount]);
                    // Columns with no positive display width get no segment and do not move the
                    // offset.
                    if (width <= 0)
                    {
                        continue;
                    }

                    bool selected = grid.gridSelection.IsColumnSelected(colAmount);
                    Rectangle clip = new Rectangle(offset, Bounds.Top, width, Bounds.Height);
                    if (selected)
                    {
                        controlRendering.DrawHorizontalConcaveRectangle(clip, args.Graphics, null, null);
                    }
                    else
                    {
                        controlRendering.DrawHorizontalConvexRectangle(clip, args.Graphics, null, null);
                    }

                    if (selected)
                    {
                        hasSelectedColumns = true;
                    }
                    offset += width;
                }
            }

            internal override object GetObjectAtPoint(Point point)
            {
                // A boundary counts before the column body, so a click at a boundary picks the
                // column on its left. If the point is on neither, the grid component itself is
                // returned.
                int columnIndex = GetColumnBoundFromPoint(point);
                if (columnIndex < 0)
                {
                    columnIndex = GetColumnFromPoint(point);
                }

                return columnIndex < 0 ? (object)Component : grid.GridAdapter.GetComponentForColumn(columnIndex);
            }

            public override Guid UIContext
            {
                get
                {
                    return this.grid.GridAdapter.GetUIContext();
                }
            }

            /// <summary>
            /// Walks the columns from the strip's left edge, adding each display width. With widths
            /// 40 and 60 and a left edge of 100, x 130 is column 0, x 150 is column 1, and x 200 or
            /// more gives -1.
            /// </summary>
            internal int GetColumnFromPoint(Point point)
            {
                int offset = Bounds.Left;
                for (int columnAmount = 0; columnAmount < grid.NumberOfColumns; columnAmount++)
                {
                    int width = grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[columnAmount]);
                    var testRectangle = new Rectangle(offset, Bounds.Top, width, Bounds.Height);
                    if (testRectangle.Contains(point))
                    {
                        return columnAmount;
                    }
                    offset += width;
                }
                return -1;
            }

            /// <summary>
            /// Tests a band GridBoundaryHitTestSize wide centred on each column's right edge. With
            /// a left edge of 100, a first width of 40 and a band width of 4, the band for column 0
            /// spans x 138 to 141.
            /// </summary>
            internal int GetColumnBoundFromPoint(Point point)
            {
                int offset = Bounds.Left;
                for (int columnAmount = 0; columnAmount < grid.NumberOfColumns; columnAmount++)
                {
                    int width = grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[columnAmount]);
                    offset += width;
                    var testRectangle = new Rectangle(offset - GridBoundaryHitTestSize.Width / 2, Bounds.Top, GridBoundaryHitTestSize.Width, Bounds.Height);
                    if (testRectangle.Contains(point))
                    {
                        return columnAmount;
                    }
                }
                return -1;
            }

            public bool HasSelectedColumns
            {
                get { return hasSelectedColumns; }
            }
        }
        /// <summary>
        /// Row header strip left of the grid. It paints one segment per row, concave when that row
        /// is selected, and can add the adapter's header image and text. It uses the same boundary
        /// and row hit rules as the column header, turned sideways.
        /// </summary>
        private sealed class RowHeaderGlyph : Glyph
        {
            /// <summary>
            /// Font face and point size for the optional row header text. The font is created on
            /// the first row that needs it.
            /// </summary>
            private const string FontName = "Tahoma";
            private const int FontSize = 6;

            private bool hasSelectedRows;
            private readonly GridController grid;

            public RowHeaderGlyph(GridController grid)
                : base(grid.Behavior)
            {
                this.grid = grid;
            }

            public override Rectangle Bounds
            {
                get
                {
                    if (grid.designer == null)
                    {
                        return default(Rectangle);
                    }

                    // As wide as the header, as tall as the designer, and moved left by the header
                    // width, so it sits directly left of the grid.
                    Rectangle result = new Rectangle(0, 0, grid.headerAdornerWidth, grid.designer.Height);
                    result.Location = grid.designer.BehaviorService.ControlToAdornerWindow(grid.designer);
                    result.X -= grid.headerAdornerWidth;
                    return result;
                }
            }

            public override Control ComponentDesigner
            {
                get { return grid.designer; }
            }

            public override IComponent Component
            {
                get { return grid.designer.Component; }
            }

            public override Cursor GetHitTest(Point point)
            {
                if (Bounds.Contains(point))
                {
                    int itemIndex = GetRowBoundFromPoint(point);
                    var isBottomBorderOfParentSubGrid = itemIndex == grid.NumberOfRows - 1 && grid.designer.IsParentGrid;
                    // The north-south sizing cursor appears only over a boundary the adapter lets
                    // you resize. The bottom edge of the last row of a parent-grid designer is
                    // excluded.
                    return (itemIndex >= 0 && grid.GridAdapter.CanSizeRow(itemIndex) && !isBottomBorderOfParentSubGrid)
                       ? Cursors.SizeNS : Behavior.Cursor;
                }
                return null;
            }

            public override void Paint(PaintEventArgs args)
            {
                // The flag is recomputed on every paint, just as the column header's is.
                hasSelectedRows = false;
                if (grid.GridAdapter == null)
                {
                    return;
                }

                int offset = Bounds.Top;
                Font font = null;
                ControlRendering controlRendering = new ControlRendering(Component.Site, null);

                try
                {
                    for (int i = 0; i < grid.NumberOfRows; i++)
                    {
                        // The adapter supplies an image and text for each row. Unlike the column
                        // loop, the offset grows by the row's height even when no segment is
                        // drawn.
                        ImageWithText header = grid.GridAdapter.GetRowHeaderImage(i);
                        int height = grid.ConversionService.VerticalLengthToDisplayUnits(grid.GridAdapter.RowHeights[i]);
                        bool selected = grid.gridSelection.IsRowSelected(i);
                        if (height > 0)
                        {
                            Rectangle clip1 = new Rectangle(Bounds.Left, offset, Bounds.Width, height);
                            if (selected)
                            {
                                controlRendering.DrawVerticalConcaveRectangle(clip1, args.Graphics, null, null);
                            }
                            else
                            {
                                controlRendering.DrawVerticalConvexRectangle(clip1, args.Graphics, null, null);
                            }
                        }

                        if (header.Image != null)
                        {
                            // The image is centred in the row segment. If it would reach past the
                            // strip's right edge, its width is trimmed to fit, and never below 0.
                            Rectangle clip2 = new Rectangle(
                                Bounds.Left + (Bounds.Width - header.Image.Width) / 2,
                                offset + (height - header.Image.Height) / 2,
                                header.Image.Width,
                                header.Image.Height);
                            if (clip2.Right > Bounds.Right)
                            {
                                clip2.Width = Math.Max(0, Bounds.Right - clip2.Left);
                            }

                            // The image is drawn only when the row is taller than it, so short
                            // rows show no clipped image. The text check still runs.
                            if (height > header.Image.Height)
                            {
                                args.Graphics.DrawImage(header.Image, clip2);
                            }

                            if (header.TextPosition != ImageWithText.CombineTextPosition.NoText && header.Text.Length > 0)
                            {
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

                                // RightTop text starts at the image's top. Any other position
                                // starts a quarter of the image height down. In both cases the
                                // text starts a third of the image width in from its left.
                                clip2.Y = (header.TextPosition == ImageWithText.CombineTextPosition.RightTop ? clip2.Top : clip2.Top + clip2.Height / 4);
                                clip2.X = clip2.Left + clip2.Width / 3;
                                args.Graphics.DrawString(header.Text, font, SystemBrushes.ControlText, clip2, format);
                            }
                        }

                        if (selected)
                        {
                            hasSelectedRows = true;
                        }

                        offset += height;
                    }
                }
                finally
                {
                    // The font is shared by every row of this paint and disposed once in the
                    // finally block, even if drawing throws.
                    if (font != null)
                    {
                        font.Dispose();
                    }
                }
            }

            /// <summary>
            /// Walks the rows from the strip's top edge, adding each display height. It returns -1
            /// when the point is below the last row.
            /// </summary>
            internal int GetRowFromPoint(Point point)
            {
                int offset = Bounds.Top;
                for (int rowAmount = 0; rowAmount < grid.NumberOfRows; rowAmount++)
                {
                    int height = grid.ConversionService.VerticalLengthToDisplayUnits(grid.GridAdapter.RowHeights[rowAmount]);
                    var region = new Rectangle(Bounds.Left, offset, Bounds.Width, height);
                    if (region.Contains(point))
                    {
                        return rowAmount;
                    }

                    offset += height;
                }

                return -1;
            }

            /// <summary>
            /// Tests a band GridBoundaryHitTestSize tall centred on each row's bottom edge. It
            /// returns that row's index, or -1.
            /// </summary>
            internal int GetRowBoundFromPoint(Point point)
            {
                int offset = Bounds.Top;
                for (int rowAmount = 0; rowAmount < grid.NumberOfRows; rowAmount++)
                {
                    int height = grid.ConversionService.VerticalLengthToDisplayUnits(grid.GridAdapter.RowHeights[rowAmount]);
                    offset += height;
                    var region = new Rectangle(Bounds.Left, offset - GridBoundaryHitTestSize.Height / 2, Bounds.Width, GridBoundaryHitTestSize.Height);
                    if (region.Contains(point))
                    {
                        return rowAmount;
                    }
                }
                return -1;
            }

            internal override object GetObjectAtPoint(Point point)
            {
                // A boundary counts before the row body, and if the point is on neither, the grid
                // component itself is returned.
                int rowIndex = GetRowBoundFromPoint(point);
                if (rowIndex < 0)
                {
                    rowIndex = GetRowFromPoint(point);
                }

                return rowIndex < 0 ? (object)Component : grid.GridAdapter.GetComponentForRow(rowIndex);
            }

            public override Guid UIContext
            {
                get
                {
                    return this.grid.GridAdapter.GetUIContext();
                }
            }

            public bool HasSelectedRows
            {
                get { return hasSelectedRows; }
            }
        }
        /// <summary>
        /// Covers the grid designer's area and paints the selection borders through the body glyph.
        /// Its hit test always returns null, so clicks pass through to the glyphs below.
        /// </summary>
        private sealed class SelectionOverlayGlyph : Glyph
        {
            private readonly GridController _grid;

            public SelectionOverlayGlyph(GridController grid)
                : base(grid.Behavior)
            {
                _grid = grid;
            }

            public override Rectangle Bounds
            {
                get
                {
                    if (_grid.designer == null)
                    {
                        return default(Rectangle);
                    }

                    return new Rectangle(0, 0, this._grid.designer.Width, this._grid.designer.Height)
                    {
                        Location = this._grid.designer.BehaviorService.ControlToAdornerWindow(this._grid.designer)
                    };
                }
            }

            public override Control ComponentDesigner
            {
                get { return _grid.designer; }
            }

            public override IComponent Component
            {
                get { return _grid.designer.Component; }
            }

            public override Guid UIContext
            {
                get
                {
                    return _grid.GridAdapter.GetUIContext();
                }
            }

            public override Cursor GetHitTest(Point point)
            {
                return null;
            }

            public override void Paint(PaintEventArgs args)
            {
                // This reads controlGlyph directly, so painting expects the body glyph to have
                // been built.
                this._grid.controlGlyph.DrawBorders(args.Graphics);
            }
        }
        /// <summary>
        /// Shared behavior for the grid's body, header and overlay glyphs. It turns presses and
        /// drags into cell, row and column selection, resizes selected rows or columns from the
        /// header strips inside one designer transaction, and handles drag-over feedback and drops
        /// into cells. It also draws the subtotal corner mark and redraws the borders of unselected
        /// edge cells.
        /// </summary>
        private sealed class GridBehavior2 : DefaultControlBehavior
        {
            #region members

            /// <summary>
            /// Leg length of the subtotal corner triangle. It is converted separately for width and
            /// height, so the triangle follows each axis's display scale.
            /// </summary>
            static readonly GrapeCity.ActiveReports.PageReportModel.Length subTotalCornerLength = new GrapeCity.ActiveReports.PageReportModel.Length("8pt");

            /// <summary>
            /// Indexes of the rows or columns that were selected when a header resize started. Each
            /// resize step spreads its change over these.
            /// </summary>
            int[] trackedElements;
            private readonly GridController grid;
            /// <summary>
            /// Mouse position at the last left press. RevertComponent replays the resize at this
            /// point to undo a drag.
            /// </summary>
            private Point _mouseOldLoc;
            /// <summary>
            /// Anchor cell for range selection. It is kept across Shift-clicks and cleared when the
            /// grid designer loses focus.
            /// </summary>
            private CellRange2 _startCell;
            /// <summary>
            /// Selection captured at the last left press. Dragging without Shift adds the dragged
            /// range to it, and mouse up clears it.
            /// </summary>
            private ICollection _prevSelectedCells;
            private int _startColumn = -1;
            private int _startRow = -1;
            private CellRange2 _lastCell;
            private int _lastColumn = -1;
            private int _lastRow = -1;
            /// <summary>
            /// True after ResizeGridElement has opened a designer transaction for a header resize.
            /// ResizeComponent then does not open a second one, and it always closes the
            /// transaction and clears the flag.
            /// </summary>
            private bool _transactionStarted;

            #endregion

            public GridBehavior2(GridController gridInput)
            {
                grid = gridInput;

                if (grid == null)
                {
                    throw new ArgumentNullException("gridInput");
                }

                if (grid != null)
                {
                    // Leaving the designer clears the anchor, so a later Shift-click does not
                    // extend from a cell in a grid that no longer has focus.
                    grid.designer.Leave += GridDesignerOnLeaveHandler;
                }
            }

            private void GridDesignerOnLeaveHandler(object sender, EventArgs e)
            {
                _startCell = null;
            }

            /// <summary>
            /// Takes the smallest rectangle of rows and columns covering both cells, and returns
            /// every cell that lies wholly inside it, followed by the extra items. For a cell at
            /// row 0, column 0 and a cell at row 1, column 2, the rectangle is rows 0 to 1 and
            /// columns 0 to 2. A cell over columns 2 to 3 is left out.
            /// </summary>
            private object[] GetIntermediateCells(CellRange2 cellBegin, CellRange2 cellEnd, ICollection selectedItems)
            {
                var components = new List<object>();
                if (cellBegin != null && cellEnd != null)
                {
                    var firstColumn = Math.Min(cellBegin.FirstColumn, cellEnd.FirstColumn);
                    var lastColumn = Math.Max(cellBegin.LastColumn, cellEnd.LastColumn);
                    var firstRow = Math.Min(cellBegin.FirstRow, cellEnd.FirstRow);
                    var lastRow = Math.Max(cellBegin.LastRow, cellEnd.LastRow);
                    foreach (CellRange2 cell in grid.GridAdapter.Cells)
                    {
                        if (cell.FirstRow >= firstRow && cell.LastRow <= lastRow && cell.FirstColumn >= firstColumn && cell.LastColumn <= lastColumn)
                        {
                            components.Add(cell.Designer.ReportItem);
                        }
                    }
                }

                if (selectedItems != null)
                {
                    foreach (IComponent item in selectedItems)
                    {
                        components.Add(item);
                    }
                }

                return components.ToArray();
            }

            /// <summary>
            /// Returns the adapter's component for every index from the lower to the higher end, in
            /// either order and including both ends. If either end is -1, the result is empty.
            /// </summary>
            private object[] GetGridRowColumnsFromInterval(int first, int last, bool columns)
            {
                var components = new List<object>();
                if (first > NullRowColumnIndex && last > NullRowColumnIndex)
                {
                    int low = Math.Min(first, last);
                    int high = Math.Max(first, last);
                    for (int i = low; i <= high; i++)
                    {
                        components.Add(columns ? grid.GridAdapter.GetComponentForColumn(i) : grid.GridAdapter.GetComponentForRow(i));
                    }
                }

                return components.ToArray();
            }

            internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs info)
            {
                // The selected rows or columns are captured before the base starts size tracking,
                // so every later step resizes the same set.
                if (IsHeaderGlyph(glyph))
                {
                    GridSelection adaptersel = grid.GridAdapter.GetSelection();
                    if (glyph is RowHeaderGlyph)
                    {
                        trackedElements = adaptersel.Rows;
                    }
                    else
                    {
                        trackedElements = adaptersel.Columns;
                    }
                }

                base.OnMouseSizeCapture(glyph, info);
            }

            public override bool OnMouseDown(Glyph g, MouseButtons button, Point point)
            {
                // Every cell except the one clicked has its field selector hidden. The filter
                // object holds the clicked cell for the Where predicate.
                var filter = new CellFilter();
                filter.cell = grid.GetCellFromPoint(point);
                EnumerableExtensions3.ForEach(
                    grid.GridAdapter.Cells.Where(filter.IsNotCell).Select(cellRange => cellRange.Designer).OfType<IFieldSelectorDesigner>(),
                    selectorDesigner => selectorDesigner.ShowFieldSelector = false);

                if (button == MouseButtons.Left)
                {
                    // Header indexes are -1 unless the press is inside a row or column of a header
                    // glyph, away from its boundaries.
                    int columnIndex = grid.GetColumnFromPoint(g, point);
                    int rowIndex = grid.GetRowFromPoint(g, point);
                    _mouseOldLoc = point;
                    bool isShapPressed = Control.ModifierKeys == Keys.Shift;
                    bool isctrlPressed = Control.ModifierKeys == Keys.Control;
                    // The anchor becomes the clicked cell, except when Shift is held and an anchor
                    // exists. In that case _startCell is kept, so the Shift selection below
                    // selects the range from the anchor to the clicked cell.
                    _startCell = ((isShapPressed && _startCell != null) == false) ? filter.cell : _startCell;
                    // When Shift or Ctrl is held and either no start exists yet or more than one
                    // component is selected, the start becomes -1, which turns off header drag
                    // selection for this press.
                    _startColumn = this.CanChangeStartColumnRow(_startColumn) ? columnIndex : -1;
                    _startRow = this.CanChangeStartColumnRow(_startRow) ? rowIndex : -1;
                    if (isShapPressed)
                    {
                        // A Shift press selects the whole rectangle from the anchor to the clicked
                        // cell, replacing the current selection.
                        grid.designer.SelectionService.SetSelectedComponents(GetIntermediateCells(_startCell, filter.cell, null), SelectionTypes.Replace);
                    }
                    // A plain press selects the clicked cell's item. Subtotal cells are left out
                    // here, and Ctrl and Shift presses keep the selection they already have or
                    // set.
                    if (isctrlPressed == false && !isShapPressed && _startCell != null && _startCell.CellDesignation != CellRange2.Designation.Subtotal)
                    {
                        grid.designer.SelectionService.SetSelectedComponents(new object[] { _startCell.Designer.ReportItem });
                    }
                    _prevSelectedCells = grid.designer.SelectionService.GetSelectedComponents();
                }

                // The press is then passed to the clicked cell's own glyph behavior, unless the
                // cell is itself a grid. Nested grids and points outside cells go to the base
                // behavior.
                if (filter.cell != null && filter.cell.Designer != null && filter.cell.Designer.ControlGlyph != null
                    && filter.cell.Designer.ControlGlyph.Behavior != null && !(filter.cell.Designer.ControlGlyph.ComponentDesigner is IGridDesigner))
                {
                    return filter.cell.Designer.ControlGlyph.Behavior.OnMouseDown(filter.cell.Designer.ControlGlyph, button, point);
                }

                return base.OnMouseDown(g, button, point);
            }

            private bool CanChangeStartColumnRow(int startColumnOrRow)
            {
                // Returns false only when Shift or Ctrl is held and either the start index is -1
                // or more than one component is selected.
                return !((Control.ModifierKeys == Keys.Shift || Control.ModifierKeys == Keys.Control) && (startColumnOrRow == -1 || grid.designer.SelectionService.SelectionCount > 1));
            }

            public override bool OnMouseMove(Glyph g, MouseButtons button, Point point)
            {
                CellRange2 cell = grid.GetCellFromPoint(point);
                // These steps run only when the mouse enters a different cell, so a drag inside
                // one cell does not reselect on every move.
                if (cell != null && cell != _lastCell)
                {
                    if (MouseButtons.Left == button && _startCell != null)
                    {
                        // A Shift drag selects just the rectangle. A plain drag adds the rectangle
                        // to the selection captured at the press.
                        grid.designer.SelectionService.SetSelectedComponents(GetIntermediateCells(_startCell, cell, (Control.ModifierKeys == Keys.Shift) ? null : _prevSelectedCells), SelectionTypes.Replace);
                        _lastCell = cell;
                        return true;
                    }
                    // Without a drag, enter and leave are passed on to cells with field selectors,
                    // so only the cell under the mouse shows its selector.
                    if (_lastCell != null && _lastCell.Designer is IFieldSelectorDesigner)
                    {
                        _lastCell.Designer.ControlGlyph.Behavior.OnMouseLeave(g);
                    }
                    if (cell.Designer is IFieldSelectorDesigner)
                    {
                        cell.Designer.ControlGlyph.Behavior.OnMouseEnter(g);
                    }

                    _lastCell = cell;
                }

                if (MouseButtons.Left == button)
                {
                    if (_startColumn > NullRowColumnIndex)
                    {
                        // Over a cell, the drag ends at that cell's first column. Over the header,
                        // it ends at the column under the point. The selection is replaced only
                        // when the end column changes.
                        int columnEnd = (cell != null) ? cell.FirstColumn : grid.GetColumnFromPoint(g, point);
                        if (columnEnd > NullRowColumnIndex && columnEnd != _lastColumn)
                        {
                            grid.designer.SelectionService.SetSelectedComponents(GetGridRowColumnsFromInterval(_startColumn, columnEnd, true), SelectionTypes.Replace);
                            _lastColumn = columnEnd;
                            return true;
                        }
                    }
                    if (_startRow > -1)
                    {
                        int rowEnd = (cell != null) ? cell.FirstRow : grid.GetRowFromPoint(g, point);
                        if (rowEnd > -1 && rowEnd != _lastRow)
                        {
                            grid.designer.SelectionService.SetSelectedComponents(GetGridRowColumnsFromInterval(_startRow, rowEnd, false), SelectionTypes.Replace);
                            _lastRow = rowEnd;
                            return true;
                        }
                    }
                }
                // During header size tracking, each move resizes the tracked rows or columns live.
                if (this.ResizeGridElement(g, point))
                {
                    return true;
                }

                return base.OnMouseMove(g, button, point);
            }

            public override bool OnMouseUp(Glyph g, MouseButtons button)
            {
                // Cleared first, so the next drag does not reuse the selection from this press.
                _prevSelectedCells = null;
                // When a size drag ends, a left release commits the new size and any other button
                // reverts it. Tracking is then reset, and the current designer bounds become the
                // base for the next resize.
                if (TrackingInfo.TrackSize)
                {
                    ClearDraggedGlyphs(g);
                    if (button == MouseButtons.Left)
                    {
                        ResizeComponent(g);
                    }
                    else
                    {
                        RevertComponent(g);
                    }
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
            /// For header glyphs, the resize is replayed at the press point, which returns the rows
            /// or columns to their starting size, and that size is committed. Other glyphs use the
            /// base revert.
            /// </summary>
            private void RevertComponent(Glyph glyph)
            {
                if (this.ResizeGridElement(glyph, _mouseOldLoc))
                {
                    ResizeComponent(glyph);
                    return;
                }
                RevertComponentDesigner(glyph);
            }

            public override void OnDragOver(Glyph g, DragEventArgs args)
            {
                if (args == null)
                {
                    return;
                }

                // Drops are accepted only while a move is being tracked over the body glyph with
                // data present. Otherwise the effect is set to None.
                if (!TrackingInfo.TrackMove || !(g is GridBodyGlyph) || args.Data == null)
                {
                    args.Effect = DragDropEffects.None;
                    return;
                }

                DragDropInfo dragDrop = new DragDropInfo(this, g, args, true);
                CellRange2 cell = grid.GetCellFromPoint(dragDrop.Location);
                // The point must be over a cell. A drag with no glyphs must also be accepted by
                // the container.
                if (cell == null || (dragDrop.Glyphs == null && !dragDrop.CanContainerAccept(true)))
                {
                    args.Effect = DragDropEffects.None;
                    return;
                }

                if (dragDrop.Glyphs != null)
                {
                    // Several dragged glyphs can go only into a cell whose designer is a composite
                    // container.
                    if (!(cell.Designer is IReportItemCompositeDesigner) && dragDrop.Glyphs.Count > 1)
                    {
                        args.Effect = DragDropEffects.None;
                        return;
                    }
                }
                else if (dragDrop.DataObjectNavigator != null && cell.Designer != null)
                {
                    // For data drags, the cell under the mouse becomes the logical selection while
                    // it is hovered.
                    grid.designer.SelectionService.LogicalSelection = cell.Designer.Component;
                }

                // DragDrop still holds the previous step here. UpdateVisualClue compares the new
                // location with it to erase and redraw the insert marker, and the new info is
                // stored only afterwards.
                if (DragDrop.DataObjectNavigator != null && DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
                {
                    this.UpdateVisualClue(cell, dragDrop.Location);
                }

                DragDrop = dragDrop;
                args.Effect = DragDrop.Effects;
            }

            public override void OnDragLeave(Glyph g, EventArgs args)
            {
                // Passing a null cell erases the marker at the last location and draws no new one.
                if (DragDrop.DataObjectNavigator != null && DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
                {
                    this.UpdateVisualClue(null, new Point());
                }

                base.OnDragLeave(g, args);
            }

            public override void OnDragDrop(Glyph g, DragEventArgs args)
            {
                DragDropInfo info = DragDrop;
                // If nothing is being dragged, no move is tracked, the data is missing, neither
                // Move nor Copy is allowed, or the target is not the body, the drop goes to the
                // base behavior.
                if (!info.Dragging || !TrackingInfo.TrackMove || args == null || args.Data == null || (args.AllowedEffect & (DragDropEffects.Move | DragDropEffects.Copy)) == DragDropEffects.None
                    || !(g is GridBodyGlyph))
                {
                    base.OnDragDrop(g, args);
                    return;
                }

                info = DragDrop;
                if (info.DataObjectNavigator != null && info.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
                {
                    this.UpdateVisualClue(null, new Point());
                }

                // ProcessingMove is raised for the drop and cleared in the finally block even if
                // the drop throws.
                ProcessingMove = true;
                try
                {
                    // The drag info is rebuilt from the drop event itself, so DropItemToCell reads
                    // the final location and data.
                    DragDrop = new DragDropInfo(this, g, args, true);
                    this.DropItemToCell();
                }
                finally
                {
                    ProcessingMove = false;
                }

                // Tracking and drag info are reset, so the next drag starts from a clean state.
                TrackingInfo = new MouseTrackingInfo();
                info = new DragDropInfo();
                DragDrop = info;
            }

            public override void OnKeyDown(Glyph g, KeyEventArgs arg)
            {
                // Only arrow keys on the body glyph with something selected go to the adapter.
                // Everything else goes to the base behavior.
                if (g is GridBodyGlyph == false || grid.designer.SelectionService.SelectionCount == 0
                    || (arg.KeyCode != (Keys.Left) && arg.KeyCode != (Keys.Right) && arg.KeyCode != (Keys.Up) && arg.KeyCode != (Keys.Down)))
                {
                    base.OnKeyDown(g, arg);
                    return;
                }

                // The key is marked handled only when the adapter moved the selection, so an
                // unhandled arrow can still reach other handlers.
                if (grid.GridAdapter.MoveSelection(arg))
                {
                    arg.Handled = true;
                }
            }

            public override bool OnMouseLeave(Glyph g)
            {
                // Leaving the grid hides the field selector of the last hovered cell, resets the
                // hover and drag-end trackers, and sends a leave to every cell glyph.
                if (_lastCell != null)
                {
                    var designer = _lastCell.Designer as IFieldSelectorDesigner;
                    if (designer != null)
                    {
                        designer.ShowFieldSelector = false;
                    }
                }
                _lastCell = null;
                _lastColumn = NullRowColumnIndex;
                _lastRow = NullRowColumnIndex;
                foreach (CellRange2 cell in grid.GridAdapter.Cells)
                {
                    if (cell != null && cell.Designer != null && cell.Designer.ControlGlyph != null)
                    {
                        cell.Designer.ControlGlyph.Behavior.OnMouseLeave(g);
                    }
                }
                return base.OnMouseLeave(g);
            }

            /// <summary>
            /// Glyph of the cell designer under the point, or null when the point is over no cell.
            /// GridBodyGlyph.GetHitTest uses it to give way to composite containers.
            /// </summary>
            internal Glyph GetControlGlyphFromPoint(Point point)
            {
                CellRange2 cell = grid.GetCellFromPoint(point);
                if (cell == null || cell.Designer == null)
                {
                    return null;
                }

                return cell.Designer.ControlGlyph;
            }

            #region helpers

            /// <summary>
            /// Moves the insert marker for data drags. The point is the new location, and
            /// DragDrop.Location is the previous one; when they are equal, nothing changes.
            /// prevOrient is the insert direction at the new point in visualClueCell, and
            /// currentPreOrient is the direction at the previous location. When the previous
            /// location had a marker and either the cell or the direction changes, the old cell's
            /// frame is repainted to erase it.
            /// </summary>
            private void UpdateVisualClue(CellRange2 visualClueCell, Point point)
            {
                if (point == DragDrop.Location)
                {
                    return;
                }

                CellRange2 currentCell = grid.GetCellFromPoint(DragDrop.Location);
                var prevOrient = visualClueCell != null ? grid.GridAdapter.GetDropInsertDirection(visualClueCell, point, new Point()) : CellRange2.DropInsertDirection.Default;
                var currentPreOrient = currentCell != null ? grid.GridAdapter.GetDropInsertDirection(currentCell, DragDrop.Location, new Point()) : CellRange2.DropInsertDirection.Default;
                if (currentPreOrient != CellRange2.DropInsertDirection.Default)
                {
                    if (currentCell != visualClueCell || prevOrient != currentPreOrient)
                    {
                        var currentCellGlyph = currentCell.Designer.ControlGlyph as ControlBodyGlyph;
                        if (currentCellGlyph != null)
                        {
                            grid.designer.BehaviorService.Invalidate(currentCellGlyph.GetSelectionFrameBounds());
                        }
                    }
                }
                if (visualClueCell == null)
                {
                    return;
                }

                if (prevOrient == CellRange2.DropInsertDirection.Default)
                {
                    return;
                }

                // The marker is a bar as thick as the thin selection frame, centred on the cell
                // edge the direction names. For Left, with the cell glyph's left at 100 and a
                // frame width of 4, the bar starts at x 98 and is 4 wide, running the cell's
                // height plus one frame width.
                var visualClueRectangle = new Rectangle();
                if (prevOrient == CellRange2.DropInsertDirection.Left || prevOrient == CellRange2.DropInsertDirection.Right)
                {
                    visualClueRectangle.X = prevOrient == CellRange2.DropInsertDirection.Left ? visualClueCell.Designer.ControlGlyph.Bounds.Left - ControlBodyGlyph.ThinSelectionFrameSize.Width/2 : visualClueCell.Designer.ControlGlyph.Bounds.Right - ControlBodyGlyph.ThinSelectionFrameSize.Width/2;
                    visualClueRectangle.Y = visualClueCell.Designer.ControlGlyph.Bounds.Top - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
                    visualClueRectangle.Height = visualClueCell.Designer.ControlGlyph.Bounds.Height + ControlBodyGlyph.ThinSelectionFrameSize.Width;
                    visualClueRectangle.Width = ControlBodyGlyph.ThinSelectionFrameSize.Width;
                }
                else if (prevOrient == CellRange2.DropInsertDirection.Top || prevOrient == CellRange2.DropInsertDirection.Bottom)
                {
                    visualClueRectangle.X = visualClueCell.Designer.ControlGlyph.Bounds.Left - ControlBodyGlyph.ThinSelectionFrameSize.Width/2;
                    visualClueRectangle.Width = visualClueCell.Designer.ControlGlyph.Bounds.Width + ControlBodyGlyph.ThinSelectionFrameSize.Width;
                    visualClueRectangle.Y = prevOrient == CellRange2.DropInsertDirection.Top ? visualClueCell.Designer.ControlGlyph.Bounds.Top - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2 : visualClueCell.Designer.ControlGlyph.Bounds.Bottom - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2;
                    visualClueRectangle.Height = ControlBodyGlyph.ThinSelectionFrameSize.Width;
                }
                else
                {
                    return;
                }
                // The marker is drawn straight onto the adorner window's graphics, as a black
                // outline with a white inside one pixel in, so the next repaint of that area
                // removes it.
                var graphics = grid.designer.BehaviorService.AdornerWindowGraphics;
                graphics.DrawRectangle(new Pen(Color.Black, 1), visualClueRectangle);
                visualClueRectangle.Inflate(-1, -1);
                graphics.FillRectangle(Brushes.White, visualClueRectangle);
            }

            private static bool IsHeaderGlyph(Glyph g)
            {
                // True for the row and column header strips, the only glyphs whose resize changes
                // row heights or column widths.
                return g is RowHeaderGlyph || g is ColumnHeaderGlyph;
            }

            /// <summary>
            /// Called after resize has completed. Performs any resizing of the
            /// component based on the resize operation.
            /// </summary>
            protected override void ResizeComponent(Glyph glyph)
            {
                // Nothing happens when the glyph's behavior refuses the move, when the glyph has
                // no report component designer, or when its component is not sited.
                if (glyph != null && glyph.Behavior != null && (glyph.Behavior.CanMoveGlyph(glyph) == false))
                {
                    return;
                }

                ReportComponentDesigner designer;
                if (glyph == null || (designer = (glyph.ComponentDesigner as ReportComponentDesigner)) == null)
                {
                    return;
                }

                if (glyph.Component == null || glyph.Component.Site == null)
                {
                    return;
                }

                // The component's left and top are recorded before resizing, so the fixed-size
                // glyph can be moved by the same offset afterwards.
                Length cleft = designer.ComponentLeft;
                Length ctop = designer.ComponentTop;

                // A header resize may already have opened the transaction in ResizeGridElement. In
                // that case no second one is started here, and the finally block closes whichever
                // is open.
                if (_transactionStarted == false)
                {
                    designer.StartTransaction();
                }

                try
                {
                    var fpage = designer as IFixedSizeDesigner;
                    var fixedsize = fpage != null ? fpage.FixedSizeGlyph : null;
                    if (fixedsize != null)
                    {
                        var btnloc = fpage.CurrentLocation;
                        fixedsize.MainGlyphUpdateBeforeResize(btnloc.Left - cleft, btnloc.Top - ctop);
                    }
                    UpdateParentDesigners();

                    // ComponentChanging is raised here only when this method opened the
                    // transaction and the glyph is not a body glyph.
                    if (_transactionStarted == false && (glyph is ControlBodyGlyph) == false)
                    {
                        if (designer.NotificationService != null)
                        {
                            designer.NotificationService.OnComponentChanging(this, new System.ComponentModel.Design.ComponentChangingEventArgs(designer.Component, null));
                        }
                    }

                    // A body resize pushes the designer's bounds to the component and snaps them
                    // to the layout grid. A header resize snaps the selected rows' or columns'
                    // total size to the grid.
                    if (glyph is GridBodyGlyph)
                    {
                        ((ReportItemDesigner)designer).SynchronizeWithDesigner(false);
                        this.PerformSnapToGrid(designer);
                    }
                    else if (glyph is RowHeaderGlyph)
                    {
                        AdjustRowsHeights(glyph);
                    }
                    else if (glyph is ColumnHeaderGlyph)
                    {
                        AdjustColumnWidths(glyph);
                    }

                    if (fixedsize != null)
                    {
                        fixedsize.MainGlyphUpdate(designer.ComponentLeft - cleft, designer.ComponentTop - ctop);
                    }
                }
                finally
                {
                    // The transaction is always ended and the flag cleared, so a failed resize
                    // does not leave a transaction open.
                    designer.EndTransaction();
                    _transactionStarted = false;
                }
            }

            /// <summary>
            /// Converts the component's location and size to display units, rounds them to the
            /// designer's grid, and writes them back as the ComponentLocation and ComponentSize
            /// shadow properties.
            /// </summary>
            private void PerformSnapToGrid(ReportComponentDesigner designerCell)
            {
                Point changed = designerCell.ConversionService.ToDisplayPoint(designerCell.ComponentLeft, designerCell.ComponentTop);
                designerCell.SetShadowProperty("ComponentLocation", designerCell.ConversionService.ToGridPoint(changed));
                Size bounds = designerCell.ConversionService.ToDisplaySize(designerCell.ComponentWidth, designerCell.ComponentHeight);
                designerCell.SetShadowProperty("ComponentSize", designerCell.ConversionService.ToGridSize(bounds));
            }

            /// <summary>
            /// Adds up the selected rows' or columns' lengths, snaps that total to the layout grid,
            /// and returns an even share of the difference for each item. For example, rows of
            /// 0.3in and 0.4in total 1008 twips; if the grid rounds that to 1080, each row gets 36
            /// twips.
            /// </summary>
            private Length CalculateLengthDelta(ICollection<int> rowColumnId, IList<Length> lengthList)
            {
                var unit = grid.designer.DesignerCultureService.DefaultLengthUnit;
                Length lengthSum = Length.FromTwips(0, unit);
                foreach (int rowColumnAmount in rowColumnId)
                {
                    lengthSum += lengthList[rowColumnAmount];
                }

                // Only the Height of the snapped size is used, so rows and columns alike are
                // rounded with the vertical grid rule.
                Length desiredLengthSum = this.grid.ConversionService.ToGridSize(new DesignSize(default(Length), lengthSum)).Height;
                return Length.FromTwips((desiredLengthSum.ToTwips() - lengthSum.ToTwips()) / rowColumnId.Count, unit);
            }

            /// <summary>
            /// Applies the snapped share to every selected row, resizes the grid to its new total
            /// height, and stores that height in the designer's ComponentSize shadow property.
            /// </summary>
            private void AdjustRowsHeights(Glyph glyph)
            {
                GridSelection gridSelection = grid.GridAdapter.GetSelection();
                ReportComponentDesigner rowDesigner = (ReportComponentDesigner)glyph.ComponentDesigner;
                Length desiredLengthDelta = this.CalculateLengthDelta(gridSelection.Rows, grid.GridAdapter.RowHeights);
                grid.GridAdapter.IncreaseRowsHeight(gridSelection.Rows, desiredLengthDelta, rowDesigner.ReportDesigner.MinimalSizingIncrement);
                GridController.AdjustGridSizeForRows(grid.designer);
                rowDesigner.SetShadowProperty("ComponentSize", new DesignSize(rowDesigner.ComponentWidth, ((IGridDesigner)rowDesigner).GridUI.OriginalHeight));
            }

            /// <summary>
            /// Applies the snapped share to every selected column, resizes the grid to its new
            /// total width, and stores that width in the designer's ComponentSize shadow property.
            /// </summary>
            private void AdjustColumnWidths(Glyph glyph)
            {
                GridSelection gridSelection = grid.GridAdapter.GetSelection();
                ReportComponentDesigner columnDesigner = (ReportComponentDesigner)glyph.ComponentDesigner;
                Length desiredLengthDelta = this.CalculateLengthDelta(gridSelection.Columns, grid.GridAdapter.ColumnWidths);
                grid.GridAdapter.IncreaseColumnsWidth(gridSelection.Columns, desiredLengthDelta, columnDesigner.ReportDesigner.MinimalSizingIncrement);
                GridController.AdjustGridSizeForColumns(grid.designer);
                columnDesigner.SetShadowProperty("ComponentSize", new DesignSize(((IGridDesigner)columnDesigner).GridUI.OriginalWidth, columnDesigner.ComponentHeight));
            }

            private bool ResizeGridElement(Glyph g, Point point)
            {
                // Does nothing unless a size drag is being tracked.
                if (!TrackingInfo.TrackSize)
                {
                    return false;
                }

                bool isRow = g is RowHeaderGlyph;
                bool isColumn = g is ColumnHeaderGlyph;
                // The first step of a header drag opens one transaction and raises
                // ComponentChanging once. Later steps reuse the transaction until ResizeComponent
                // ends it.
                if ((isRow || isColumn) && (_transactionStarted == false))
                {
                    ReportComponentDesigner designer = g.ComponentDesigner as ReportComponentDesigner;
                    if (designer != null)
                    {
                        designer.StartTransaction();
                        _transactionStarted = true;
                        if (g is ControlBodyGlyph == false)
                        {
                            if (designer.NotificationService != null)
                            {
                                designer.NotificationService.OnComponentChanging(this, new System.ComponentModel.Design.ComponentChangingEventArgs(designer.Component, null));
                            }
                        }
                    }
                }

                if (isRow)
                {
                    return ResizeRow(g, point);
                }

                return isColumn && ResizeColumn(g, point);
            }

            /// <summary>
            /// Turns the current drag position into new row heights. For a plain grid, the change
            /// in designer height is divided evenly among the tracked rows: 100 to 130 pixels over
            /// 3 rows adds 10 each. A parent grid applies the whole change against LastResizeBounds
            /// and then moves that base forward, so each step adds only what is new since the last
            /// one. It returns true even when nothing changes, which tells the caller the move was
            /// handled.
            /// </summary>
            private bool ResizeRow(Glyph g, Point point)
            {
                if (!TrackingInfo.TrackSize)
                {
                    return false;
                }

                if (g == null || g.ComponentDesigner == null || trackedElements == null || trackedElements.Length == 0)
                {
                    return false;
                }

                ReportComponentDesigner designer = (g.ComponentDesigner as ReportComponentDesigner);
                bool isParentGrid = designer != null && designer.IsParentGrid;
                Rectangle designerBounds = (isParentGrid == false || grid.LastResizeBounds.IsEmpty) ? g.ComponentDesigner.Bounds : grid.LastResizeBounds;
                Size growthSize = new Size(TrackingInfo.GetHorizontalSizeChange(point), TrackingInfo.GetVerticalSizeChange(point));
                Rectangle newBounds = TrackingInfo.GetNewBounds(g, growthSize);
                if ((designerBounds.Height == newBounds.Height) || (isParentGrid && grid.LastResizeBounds.Height == newBounds.Height))
                {
                    return true;
                }
                Length minimalIncrement = designer != null ? designer.ReportDesigner.MinimalSizingIncrement : Length.Empty;
                // Integer division drops any remainder. Rows grow only in whole display units per
                // row, before being rounded again to the minimal sizing increment.
                int delta = isParentGrid ? (newBounds.Height - designerBounds.Height) : (newBounds.Height - designerBounds.Height) / trackedElements.Length;
                Length desiredHeight = grid.ConversionService.YToRoundedDesignLength(delta, minimalIncrement.OriginalUnit);
                grid.GridAdapter.IncreaseRowsHeight(trackedElements, desiredHeight, minimalIncrement);
                // The grid is resized right away, so the next step measures from the size this
                // step produced.
                GridController.AdjustGridSizeForRows(grid.designer);
                if (isParentGrid)
                {
                    grid.LastResizeBounds = newBounds;
                }
                return true;
            }

            /// <summary>
            /// Column counterpart of ResizeRow. It spreads the width change over the tracked
            /// columns, or applies it whole for a parent grid, and then resizes the grid to its new
            /// column total.
            /// </summary>
            private bool ResizeColumn(Glyph g, Point point)
            {
                if (!TrackingInfo.TrackSize)
                {
                    return false;
                }

                if (g == null || g.ComponentDesigner == null || trackedElements == null || trackedElements.Length == 0)
                {
                    return false;
                }

                ReportComponentDesigner designer = (g.ComponentDesigner as ReportComponentDesigner);
                bool isParentGrid = designer != null && designer.IsParentGrid;
                Rectangle designerBounds = (isParentGrid == false || grid.LastResizeBounds.IsEmpty) ? g.ComponentDesigner.Bounds : grid.LastResizeBounds;
                Size growthSize = new Size(TrackingInfo.GetHorizontalSizeChange(point), TrackingInfo.GetVerticalSizeChange(point));
                Rectangle newBounds = TrackingInfo.GetNewBounds(g, growthSize);
                if (designerBounds.Width == newBounds.Width || (isParentGrid && grid.LastResizeBounds.Width == newBounds.Width))
                {
                    return true;
                }

                Length minimalIncrement = designer != null ? designer.ReportDesigner.MinimalSizingIncrement : Length.Empty;
                int delta = isParentGrid ? (newBounds.Width - designerBounds.Width) : (newBounds.Width - designerBounds.Width) / trackedElements.Length;
                Length desiredWidth = grid.ConversionService.XToRoundedDesignLength(delta, minimalIncrement.OriginalUnit);
                grid.GridAdapter.IncreaseColumnsWidth(trackedElements, desiredWidth, minimalIncrement);
                GridController.AdjustGridSizeForColumns(grid.designer);
                if (isParentGrid)
                {
                    grid.LastResizeBounds = newBounds;
                }
                return true;
            }

            /// <summary>
            /// Repaints the old and new grid areas after a header-driven resize. The rectangle
            /// starts at the smaller of the two lefts and tops and takes the larger width and
            /// height. It is mapped from the parent control to the adorner window, grown by the
            /// selection frame, and extended over the header strip named by the flags. Non-header
            /// glyphs return at once.
            /// </summary>
            public void InvalidateGrid(Glyph glyph, Rectangle newBounds, Rectangle prevBounds, bool rowHeader, bool columnHeader)
            {
                if (IsHeaderGlyph(glyph) == false)
                {
                    return;
                }

                BehaviorService bsrv = (glyph.Component != null && glyph.Component.Site != null) ? (glyph.Component.Site.GetService(typeof(BehaviorService)) as BehaviorService) : null;
                if (bsrv != null)
                {
                    Rectangle inval = new Rectangle(Math.Min(prevBounds.Left, newBounds.Left), Math.Min(prevBounds.Top, newBounds.Top), Math.Max(prevBounds.Width, newBounds.Width), Math.Max(prevBounds.Height, newBounds.Height));
                    inval.Location = bsrv.MapAdornerWindowPoint(glyph.ComponentDesigner.Parent.Handle, inval.Location);
                    inval.Inflate(ControlBodyGlyph.SelectionFrameSize.Width, ControlBodyGlyph.SelectionFrameSize.Height);
                    if (rowHeader)
                    {
                        inval.X -= grid.headerAdornerWidth;
                        inval.Width += grid.headerAdornerWidth;
                    }
                    if (columnHeader)
                    {
                        inval.Y -= grid.headerAdornerHeight;
                        inval.Height += grid.headerAdornerHeight;
                    }
                    bsrv.Invalidate(inval);
                }
            }

            /// <summary>
            /// Three corners of the subtotal marker: along the cell's top edge, at its top-left
            /// corner, and down its left edge. The legs are the 8pt corner length in display units.
            /// Cells that are not subtotals get an empty array.
            /// </summary>
            private Point[] GetSubtotalDesignatedAreaPoints(CellRange2 cell)
            {
                if (cell == null || cell.CellDesignation != CellRange2.Designation.Subtotal)
                    return new Point[0];

                var cornerWidth = grid.ConversionService.ToDisplayWidth(subTotalCornerLength);
                var cornerHeight = grid.ConversionService.ToDisplayHeight(subTotalCornerLength);

                return new[]
                {
                    new Point(cell.Designer.ControlGlyph.Bounds.Left + cornerWidth, cell.Designer.ControlGlyph.Bounds.Top), // Upper middle
                    new Point(cell.Designer.ControlGlyph.Bounds.Left, cell.Designer.ControlGlyph.Bounds.Top), // Upper left
                    new Point(cell.Designer.ControlGlyph.Bounds.Left, cell.Designer.ControlGlyph.Bounds.Top + cornerHeight) //Lower left
                };
            }

            /// <summary>
            /// Returns a new region for the subtotal triangle, or null for other cells. The caller
            /// owns the region and must dispose it, as GetObjectAtPoint does.
            /// </summary>
            public Region GetCellDesignatedArea(CellRange2 cell)
            {
                if (cell == null || cell.CellDesignation != CellRange2.Designation.Subtotal)
                    return null;

                // Create a graphics path for the area
                var path = new GraphicsPath();
                path.AddPolygon(GetSubtotalDesignatedAreaPoints(cell));

                return new Region(path);
            }

            public void DecorateCell(Graphics graphics, CellRange2 cell)
            {
                if (cell == null || cell.Designer == null)
                {
                    return;
                }

                // A cell whose designer has exactly one child control, and that child is focused,
                // gets no mark, so the triangle does not cover an item being edited.
                if (IsDesignerCellFocused(cell.Designer))
                {
                    return;
                }

                if (cell.CellDesignation == CellRange2.Designation.Subtotal)
                {
                    graphics.FillPolygon(Brushes.Green, GetSubtotalDesignatedAreaPoints(cell));
                }
            }

            /// <summary>
            /// For a cell that touches the grid's outer edge and is not selected, the grid's
            /// borders are redrawn over the child on the adorner window. The clip is limited to the
            /// child and excludes any glyphs above it. Containers other than the body glyph, and
            /// matrix designers that are not visible, are skipped.
            /// </summary>
            internal override void UpdateChildrenSelection(Glyph container, Glyph child, Graphics graphics)
            {
                if (child == null || child.ComponentDesigner == null)
                {
                    return;
                }

                if (!(container is GridBodyGlyph))
                {
                    return;
                }

                MatrixDesigner matrixDesigner = (container.ComponentDesigner as MatrixDesigner);
                if (matrixDesigner != null)
                {
                    if (!matrixDesigner.IsVisible)
                    {
                        return;
                    }
                }

                CellRange2 cell = GetCellForGlyph(child);
                if (!IsCellSelected(cell) && cell != null)
                {
                    if (cell.FirstColumn == 0 || cell.LastColumn == grid.GridAdapter.ColumnWidths.Count - 1 ||
                        cell.FirstRow == 0 || cell.LastRow == grid.GridAdapter.RowHeights.Count - 1)
                    {
                        graphics = grid.designer.BehaviorService.AdornerWindowGraphics;
                        graphics.SetClip(child.ClipBounds, CombineMode.Intersect);
                        Region glyphOnTop = grid.designer.BehaviorService.GetGlyphsOnTop(child);
                        if (glyphOnTop != null)
                        {
                            graphics.SetClip(glyphOnTop, CombineMode.Exclude);
                        }

                        ReportDesignHelpers.RenderBorders(graphics, (ReportComponentDesigner)grid.designer);
                    }
                }
            }

            /// <summary>
            /// A cell counts as selected when it is selected directly, or when any column or row it
            /// spans is selected.
            /// </summary>
            private bool IsCellSelected(CellRange2 cell)
            {
                if (cell == null || grid.gridSelection.IsEmpty)
                {
                    return false;
                }

                if (grid.gridSelection.IsCellSelected(cell))
                {
                    return true;
                }

                for (int columnAmount = cell.FirstColumn; columnAmount <= cell.LastColumn; columnAmount++)
                {
                    if (grid.gridSelection.IsColumnSelected(columnAmount))
                    {
                        return true;
                    }
                }

                for (int rowAmount = cell.FirstRow; rowAmount <= cell.LastRow; rowAmount++)
                {
                    if (grid.gridSelection.IsRowSelected(rowAmount))
                    {
                        return true;
                    }
                }
                return false;
            }

            private CellRange2 GetCellForGlyph(Glyph g)
            {
                if (g == null || g.ComponentDesigner == null)
                {
                    return null;
                }

                foreach (CellRange2 cell in grid.GridAdapter.Cells)
                {
                    if (cell != null && cell.Designer == g.ComponentDesigner)
                    {
                        return cell;
                    }
                }

                return null;
            }

            /// <summary>
            /// True only when the designer has exactly one child control and that control has
            /// focus.
            /// </summary>
            private static bool IsDesignerCellFocused(Control designer)
            {
                if (designer == null || designer.Controls.Count != 1)
                {
                    return false;
                }

                return designer.Controls[0].Focused;
            }

            private void DropItemToCell()
            {
                // Drops go ahead only while dragging with a real effect and a behavior service,
                // and with no more than one dragged glyph.
                if (!DragDrop.Dragging || DragDrop.Effects == DragDropEffects.None ||
                    DragDrop.BehaviorService == null || (DragDrop.Glyphs != null && DragDrop.Glyphs.Count != 1))
                {
                    return;
                }
                CellRange2 cellDecorator = grid.GetCellFromPoint(DragDrop.Location);
                if (cellDecorator == null)
                {
                    return;
                }

                // isData marks a drop that can become an image. isText marks report data that is
                // not an image, which counts as text unless it is a single EmbeddedImage node.
                bool isData = ReportDesignHelpers.IsDataSuitableForImage(DragDrop.DataObjectNavigator);
                bool isText = !isData && DragDrop.DataObjectNavigator != null && DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData &&
                    (DragDrop.DataObjectNavigator.Nodes.Count == 1 ? DragDrop.DataObjectNavigator.Nodes[0].ObjectType != typeof(EmbeddedImage) : true);

                CellRange2.DropInsertDirection orient = grid.GridAdapter.GetDropInsertDirection(cellDecorator, DragDrop.Location, new Point());
                // Text dropped onto an existing text cell binds data to that cell instead of
                // replacing it. A Report or a parameter collection first tries AdjustDataBinding,
                // and the adapter's AssignDataToCell is used when that does not apply. The cell is
                // then focused and selected.
                if (isText && cellDecorator.Designer is TextItemDesigner)
                {
                    bool res = false;

                    if (DragDrop.DataObjectNavigator.GetObject() is Report || DragDrop.DataObjectNavigator.GetObject() is ReportParameterCollection)
                    {
                        res = ReportDesignHelpers.AdjustDataBinding(cellDecorator.Designer, DragDrop.DataObjectNavigator);
                    }
                    if (!res)
                    {
                        grid.GridAdapter.AssignDataToCell(DragDrop.DataObjectNavigator, cellDecorator, orient);
                    }

                    grid.designer.Focus();
                    if (grid.designer.SelectionService != null)
                    {
                        grid.designer.SelectionService.SetSelectedComponents(new object[] { cellDecorator.Designer.ReportItem }, SelectionTypes.Replace);
                    }
                    return;
                }
                ReportItem newItem = null;
                // The item to place comes from one source. It is the dragged glyph's component, a
                // new item of the toolbox type, a library item handled entirely in the block
                // below, or a new Image or TextBox for data drops.
                if (DragDrop.Glyphs != null)
                {
                    newItem = DragDrop.Glyphs[0].Component as ReportItem;
                }
                else if (DragDrop.DataObjectNavigator != null &&
                         DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
                {
                    newItem = grid.CreateCellItem(DragDrop.DataObjectNavigator.ObjectType, cellDecorator);
                }
                else if (DragDrop.DataObjectNavigator != null && DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
                {
                    // A library item is deserialized inside its own transaction. Names are made
                    // unique against the report, dependencies are added, the item is assigned to
                    // the cell, and the server address is set for remote entries. Any exception
                    // ends the transaction as failed; success rebuilds the grid with Reset(true).
                    grid.designer.StartTransaction();
                    bool success;
                    try
                    {
                        IDesignerHost host = ServiceProviderExtension.GetService<IDesignerHost>(grid.designer.Component.Site);
                        if (host == null)
                        {
                            return;
                        }
                        var container = (ReportItemEntry)DragDrop.DataObjectNavigator.SerializedData;
                        var item = container.Data;
                        var report = ReportDesignHelpers.GetReportDefinition(grid.designer.ReportItem);
                        var reportItem = item.Deserialize(host, (deserializedItem) => ReportItemRenamer.RenameRecursively(deserializedItem, report, host.Container));
                        DependencyRenamingExtensions.AddDependencies(report, (ReportItemEntry)DragDrop.DataObjectNavigator.SerializedData, reportItem);
                        grid.GridAdapter.AssignReportItemToCell(reportItem, cellDecorator);
                        if (container.IsRemote && !ReportServerHelper.IsServerReport(report.Report))
                        {
                            ReportServerHelper.SetReportServerUriWithNotify(report.Report, container.ServerUri);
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
                else if (isData)
                {
                    newItem = grid.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.Image), cellDecorator);
                }
                else if (isText)
                {
                    newItem = grid.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.TextBox), cellDecorator);
                }

                if (newItem == null)
                {
                    return;
                }

                IReportItemCompositeDesigner containerDesigner = null;
                var host1 = grid.designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host1 == null)
                {
                    return;
                }

                Rectangle invalidateBounds = new Rectangle();
                bool removedFromContainer = false;
                ReportItem cellItem;
                // The whole placement runs inside one ComponentUpdate scope for the grid
                // component.
                using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(grid.designer.Component))
                {
                    SerializedLocalizationResources localizationResources = null;
                    Dictionary<string, ReportItem> itemsMap = null;
                    // Moving an existing item saves its old area for repaint and finds its
                    // container designer. When the item's parent is a Page, the page's own parent
                    // is used. The drop stops if that designer is not composite.
                    if (DragDrop.MoveOrCopy)
                    {
                        invalidateBounds = DragDrop.Glyphs[0].Bounds;
                        invalidateBounds.Inflate(ControlBodyGlyph.SelectionFrameSize.Width + 2, ControlBodyGlyph.SelectionFrameSize.Height + 2);
                        cellItem = newItem;
                        IReportComponentContainer parentContainer = newItem.Parent is Page ? newItem.Parent.Parent : newItem.Parent;
                        containerDesigner = host1.GetDesigner((IComponent)parentContainer) as IReportItemCompositeDesigner;
                        if (containerDesigner == null)
                        {
                            return;
                        }
                    }
                    else if (DragDrop.Glyphs != null)
                    {
                        // Dragged glyphs that are not a move are placed as a recursive copy. If
                        // the copy fails, the drop stops.
                        if ((cellItem = ReportDesignHelpers.CopyItemRecursively(newItem)) == null)
                            return;
                    }
                    else
                    {
                        cellItem = newItem;
                    }

                    if (DragDrop.MoveOrCopy)
                    {
                        // Localization resources and the matching item map are taken before the
                        // item leaves its container, and applied to the placed item after
                        // assignment.
                        localizationResources = ReportDesignHelpers.GetSerializedLocalizationResources(newItem);
                        itemsMap = ReportDesignHelpers.GetItemsMapForLocalizationResources(localizationResources, cellItem);
                        var itemContainerDesigner = containerDesigner as IReportItemContainerDesigner;
                        if (itemContainerDesigner != null && itemContainerDesigner.Designers != null)
                        {
                            itemContainerDesigner.Designers.Remove(newItem);
                        }
                        else if (containerDesigner != null)
                        {
                            containerDesigner.Delete(newItem);
                        }
                        removedFromContainer = true;
                        grid.designer.BehaviorService.Invalidate(invalidateBounds);
                    }

                    if (!grid.AssignReportItemToCell(cellItem, cellDecorator))
                    {
                        // If the cell rejects an item that was already removed from its old
                        // container, that item is destroyed, so it is not left detached.
                        if (removedFromContainer)
                            ReportDesignHelpers.DestroyRecursively(host1, newItem, (FixedPageDesigner)null, true);
                        return;
                    }

                    if (DragDrop.MoveOrCopy)
                        ReportDesignHelpers.ApplyLocalizationResources(localizationResources, cellItem, itemsMap);
                }
                // Data drops also bind their data to the cell after the new Image or TextBox is
                // placed.
                if (isData || isText)
                {
                    grid.GridAdapter.AssignDataToCell(DragDrop.DataObjectNavigator, cellDecorator, orient);
                }
                // The grid takes focus, and the placed item becomes the only selection.
                grid.designer.Focus();
                if (grid.designer.SelectionService != null)
                {
                    grid.designer.SelectionService.SetSelectedComponents(new object[] { cellItem }, SelectionTypes.Replace);
                }
            }

            public override bool OnFieldSelected(Glyph g, System.Windows.Forms.IDataObject data)
            {
                if (g.Component == null || g.Component.Site == null)
                {
                    return base.OnFieldSelected(g, data);
                }
                var service = g.Component.Site.GetService(typeof(DataObjectNavigatorService2)) as DataObjectNavigatorService2;

                if (service == null)
                {
                    return base.OnFieldSelected(g, data);
                }
                DataObjectNavigator navigator = service.GetDataObjectNavigator(data);
                // The field goes to the cell last hovered. When the adapter does not assign it,
                // the base behavior handles the field.
                return grid.GridAdapter.AssignDataToCell(navigator, _lastCell, CellRange2.DropInsertDirection.Default) || base.OnFieldSelected(g, data);
            }

            protected override bool DisableSizeMoveCapabilities(Glyph g, ReportComponentDesigner designer)
            {
                // The body glyph of a parent-grid designer cannot be sized or moved directly. Its
                // size follows its rows and columns.
                return g is GridBodyGlyph && designer.IsParentGrid;
            }

            #endregion
            /// <summary>
            /// Holds the clicked cell, so that OnMouseDown can pick out every other cell with
            /// IsNotCell, which compares by reference.
            /// </summary>
            internal sealed class CellFilter
            {
                public CellRange2 cell;

                internal bool IsNotCell(CellRange2 candidate)
                {
                    return !(candidate == this.cell);
                }
            }
        }

        #endregion
    }
}
