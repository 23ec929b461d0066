/*
 * Draws, sizes and hit-tests the body of a designer grid whose cells each carry their own report
 * item designer. GridBodyGlyph, nested in TableGridManager, adds every cell designer to the grid
 * designer's Controls, keeps their bounds in step with the cell layout and orders their glyphs
 * against its own. It maps a point to a cell through the manager's GetCellFromPoint and uses that
 * cell for cursor, selection and object lookups, including searches through nested grids. Painting
 * draws the fixed-size frame, the base body and the designated-cell decorations over a dark
 * background. SelectionBorderBuilder turns the manager's gridSelection into per-cell edges so that
 * only the outer outline is stroked. All of these read the manager's GridAdapter cells, row
 * heights and column widths, its gridSelection and the behavior taken from the manager at
 * construction.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using Microsoft.Win32;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Point = global::System.Drawing.Point;
    // The GridAdapter is the engine here. The Grid is only for UI purposes.
    internal sealed partial class TableGridManager : IDisposable
    {
        #region GridGlyph

        private sealed partial class GridBodyGlyph : ControlBodyGlyph
        {
            /// <summary>
            /// grid must be assigned before InitializeCells, because that method reads
            /// grid.GridAdapter.Cells and adds each cell's designer to grid.designer.Controls.
            /// </summary>
            public GridBodyGlyph(TableGridManager gridManager)
                : base(gridManager.designer.BehaviorService, gridManager.designer, null)
            {
                grid = gridManager;
                InitializeCells();
                behavior = gridManager.Behavior;
            }

            /// <summary>
            /// Returns the behavior captured from the grid manager in the constructor. GetHitTest,
            /// GetObjectAtPoint and cell decoration all call this same instance.
            /// </summary>
            public override Behavior Behavior
            {
                get
                {
                    return behavior;
                }
            }

            /// <summary>
            /// Recomputes the bounds of every cell that has a designer and reorders that designer's
            /// glyph behind this body glyph. Unlike Reset, it neither clears nor re-adds any
            /// controls.
            /// </summary>
            public void AdjustDesigners()
            {
                foreach (GridCell gridCell in grid.GridAdapter.Cells)
                {
                    if (gridCell == null)
                    {
                        continue;
                    }

                    if (gridCell.Designer == null)
                    {
                        continue;
                    }
                    else
                    {
                        // The cell bounds must be current before the glyph is reordered, because
                        // FixCellDesignerBounds also resizes the designer and its report item.
                        FixCellDesignerBounds(gridCell);
                        // sends the glyph to back so that the grid behavior can control its CompHitTest not before the grid does so
                        BehaviorService.SendGlyphToBack(gridCell.Designer.ControlGlyph, this);
                        continue;
                    }
                }
            }

            /// <summary>
            /// Gets the nested snap-glyphs of all cells and of this glyph.
            /// </summary>
            /// <returns>The list of glyphs ready for snapping.</returns>
            internal override IEnumerable<Glyph> GetAllSnapGlyphs()
            {
                // An empty or null cell list falls back to the base snap glyphs. The loop below
                // skips null cells and cells without a designer.
                if (grid.GridAdapter.Cells == null || grid.GridAdapter.Cells.Count == 0)
                    return base.GetAllSnapGlyphs();
                // Each cell's nested snap glyphs are added first and this glyph's own base snap
                // glyphs come last.
                List<Glyph> result = new List<Glyph>();
                foreach (GridCell gridCell in grid.GridAdapter.Cells)
                {
                    if (gridCell == null || gridCell.Designer == null)
                        continue;
                    result.AddRange(gridCell.Designer.ControlGlyph.GetAllSnapGlyphs());
                }
                result.AddRange(base.GetAllSnapGlyphs());
                return result;
            }

            /// <summary>
            /// Rebuilds the cell designer set from scratch, then sets the glyph stacking so that
            /// cell glyphs sit behind the body glyph and nested items sit in front of their
            /// parents.
            /// </summary>
            public void Reset()
            {
                // Clearing first stops InitializeCells from adding each cell designer a second
                // time.
                grid.designer.Controls.Clear();
                InitializeCells();
                foreach (GridCell gridCell in grid.GridAdapter.Cells)
                {
                    if (gridCell == null)
                    {
                        continue;
                    }

                    if (gridCell.Designer != null)
                    {
                        Glyph cellControlGlyph = gridCell.Designer.ControlGlyph;
                        BehaviorService.SendGlyphToBack(gridCell.Designer.ControlGlyph, this);
                        // Sends subcells' glyphs to front to process their mouse events first
                        IEnumerable<ReportItemDesigner> subSubDesigners = gridCell.Designer.Controls.OfType<ReportItemDesigner>().GetRecursive(a => a.Controls.OfType<ReportItemDesigner>());
                        foreach (ReportItemDesigner subSubDesigner in subSubDesigners)
                        {
                            // Each nested designer's glyph goes in front of its own parent's glyph
                            // rather than this glyph. GetRecursive yields the designers at every
                            // depth, so each level ends up in front of the level that contains it.
                            BehaviorService.BringGlyphToFront(subSubDesigner.ControlGlyph, subSubDesigner.Parent.ControlGlyph);
                        }
                    }
                }
            }

            /// <summary>
            /// Builds a pen of the thin selection frame width with Inset alignment and square caps.
            /// The caller owns the pen and must dispose it, as DrawBorders does with using blocks.
            /// </summary>
            internal static Pen GetSelectionPen(System.Drawing.Color color)
            {
                return new Pen(color, ThinSelectionFrameSize.Width)
                {
                    Alignment = System.Drawing.Drawing2D.PenAlignment.Inset,
                    StartCap = System.Drawing.Drawing2D.LineCap.Square,
                    EndCap = System.Drawing.Drawing2D.LineCap.Square
                };
            }

            /// <summary>
            /// Returns a new brush on each call, so the caller must dispose it.
            /// DecorateDesignatedCells does this in its finally block.
            /// </summary>
            private static Brush GetCellBackgroundBrush()
            {
                return new SolidBrush(SystemColors.ControlDark);
            }

            /// <summary>
            /// Builds one path that holds the outlines of every selected row, column and cell, in
            /// the same coordinates as Bounds. Indices outside the grid's row or column count are
            /// skipped rather than thrown on.
            /// </summary>
            public System.Drawing.Drawing2D.GraphicsPath GetSelectionPath()
            {
                System.Drawing.Drawing2D.GraphicsPath result = new System.Drawing.Drawing2D.GraphicsPath();

                // Build the borders of the selected items.
                if (grid.gridSelection.HasSelectedRows)
                {
                    for (int i = 0; i < grid.gridSelection.Rows.Length; i++)
                    {
                        int rowIndex = grid.gridSelection.Rows[i];
                        if (rowIndex >= 0 && rowIndex < grid.NumberOfRows)
                        {
                            // The row top is the summed height of rows 0 to rowIndex-1 plus
                            // Bounds.Top. For example, with rows of 20 and 30 pixels and
                            // Bounds.Top 100, row 1 has its top line at y=120 and its bottom line
                            // at 150.
                            int yOffset = grid.GetRowsHeight(0, rowIndex) + Bounds.Top;
                            result.AddLine(Bounds.Left, yOffset, Bounds.Right, yOffset);
                            int previousYOffset = yOffset;
                            // RowHeights holds lengths in report units, so the height is converted
                            // to display units before it is added to the pixel offset.
                            yOffset += (int)grid.ConversionService.VerticalLengthToDisplayUnits(grid.GridAdapter.RowHeights[rowIndex]);
                            result.AddLine(Bounds.Right, previousYOffset, Bounds.Right, yOffset);
                            result.AddLine(Bounds.Left, yOffset, Bounds.Right, yOffset);
                        }
                    }
                }

                if (grid.gridSelection.HasSelectedColumns)
                {
                    for (int i = 0; i < grid.gridSelection.Columns.Length; i++)
                    {
                        int columnIndex = grid.gridSelection.Columns[i];
                        if (columnIndex >= 0 && columnIndex < grid.NumberOfColumns)
                        {
                            // The column mirrors the row case: a left vertical line, a bottom
                            // segment and a right vertical line, spanning the glyph's full height.
                            int xOffset = grid.GetColumnsWidth(0, columnIndex) + Bounds.Left;
                            result.AddLine(xOffset, Bounds.Top, xOffset, Bounds.Bottom);
                            int previousXOffset = xOffset;
                            xOffset += (int)grid.ConversionService.HorizontalLengthToDisplayUnits(grid.GridAdapter.ColumnWidths[columnIndex]);
                            result.AddLine(previousXOffset, Bounds.Bottom, xOffset, Bounds.Bottom);
                            result.AddLine(xOffset, Bounds.Top, xOffset, Bounds.Bottom);
                        }
                    }
                }

                if (grid.gridSelection.HasSelectedCells)
                {
                    for (int cellIndex = 0; cellIndex < grid.gridSelection.Cells.Length; cellIndex++)
                    {
                        // Cell bounds are relative to the grid, so they are moved by the glyph's
                        // top-left corner before they are added.
                        Rectangle rc = grid.gridSelection.Cells[cellIndex].Bounds;
                        rc.Offset(Bounds.Left, Bounds.Top);

                        result.AddRectangle(rc);
                    }
                }

                return result;
            }

            /// <summary>
            /// Strokes the ordinary selection in the default selection colour and then, as a
            /// separate pass, any error cells in red. Each pass has its own builder, so edges are
            /// merged only within a single pass.
            /// </summary>
            public void DrawBorders(Graphics graph)
            {
                // The selection builder is constructed and drawn even when nothing is selected, in
                // which case its element list is simply empty.
                using (Pen selectionPen = GetSelectionPen(TableGridManager.DefaultSelectionColor))
                {
                    var selection = new SelectionBorderBuilder(this, false);
                    selection.DrawBorders(graph, selectionPen);
                }

                if (grid.gridSelection.HasErrorCells)
                {
                    using (Pen errorsPen = GetSelectionPen(Color.Red))
                    {
                        var errCells = new SelectionBorderBuilder(this, true);
                        errCells.DrawBorders(graph, errorsPen);
                    }
                }
            }

            internal sealed partial class SelectionBorderBuilder
            {
                /// <summary>
                /// bodyGlyph must be set before Initialize, because Initialize reads the grid's
                /// selection and sizes through it.
                /// </summary>
                public SelectionBorderBuilder(GridBodyGlyph bodyGlyph, bool errorCellSelection)
                {
                    this.bodyGlyph = bodyGlyph;
                    Initialize(errorCellSelection);
                }

                internal sealed partial class SelectionElement
                {
                    /// <summary>
                    /// Creates an element with no adjacent sides, so Draw strokes all four edges
                    /// until AddElement or GetAdjacent sets flags.
                    /// </summary>
                    public SelectionElement(GridBodyGlyph bodyGlyph, int row, int column) : this(bodyGlyph, row, column, false, false, false, false)
                    {
                    }

                    /// <summary>
                    /// row and column index a single grid slot, not a merged cell. Each adjacent
                    /// flag suppresses the edge on that side when the element is drawn.
                    /// </summary>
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

                    /// <summary>
                    /// When true, a selected neighbour lies on this side, so Draw leaves the left
                    /// edge out and the shared boundary is not stroked.
                    /// </summary>
                    public bool AdjacentLeft
                    {
                        get
                        {
                            return adjacentLeft;
                        }

                        set
                        {
                            adjacentLeft = value;
                        }
                    }

                    public bool AdjacentTop
                    {
                        get
                        {
                            return adjacentTop;
                        }

                        set
                        {
                            adjacentTop = value;
                        }
                    }

                    public bool AdjacentRight
                    {
                        get
                        {
                            return adjacentRight;
                        }

                        set
                        {
                            adjacentRight = value;
                        }
                    }

                    public bool AdjacentBottom
                    {
                        get
                        {
                            return adjacentBottom;
                        }

                        set
                        {
                            adjacentBottom = value;
                        }
                    }

                    public int Row
                    {
                        get
                        {
                            return row;
                        }
                    }

                    public int Column
                    {
                        get
                        {
                            return column;
                        }
                    }

                    /// <summary>
                    /// Works out the slot's pixel rectangle from the grid's cumulative row heights
                    /// and column widths, then draws only the sides that have no selected
                    /// neighbour.
                    /// </summary>
                    public void Draw(Graphics g, Pen pen)
                    {
                        // For column 0 the offset is 0. Otherwise it is the width of columns 0 to
                        // Column-1. With widths 40 and 60 and Bounds.Left 10, column 1 starts at
                        // x=50 and is 60 wide.
                        int x = (Column > 0 ? bodyGlyph.grid.GetColumnsWidth(0, Column) : 0) + bodyGlyph.Bounds.Left;
                        int y = (Row > 0 ? bodyGlyph.grid.GetRowsHeight(0, Row) : 0) + bodyGlyph.Bounds.Top;
                        int height = bodyGlyph.grid.GetRowsHeight(Row, 1);
                        int width = bodyGlyph.grid.GetColumnsWidth(Column, 1);

                        Rectangle cellRect = new Rectangle(x, y, width, height);

                        // The right and bottom edges are drawn at cellRect.Right and
                        // cellRect.Bottom, which are one pixel past the last column and row of the
                        // rectangle.
                        if (!AdjacentLeft)
                        {
                            g.DrawLine(pen, cellRect.Left, cellRect.Top, cellRect.Left, cellRect.Top + cellRect.Height);
                        }

                        if (!AdjacentTop)
                        {
                            g.DrawLine(pen, cellRect.Left, cellRect.Top, cellRect.Left + cellRect.Width, cellRect.Top);
                        }

                        if (!AdjacentRight)
                        {
                            g.DrawLine(pen, cellRect.Right, cellRect.Top, cellRect.Right, cellRect.Bottom);
                        }

                        if (!AdjacentBottom)
                        {
                            g.DrawLine(pen, cellRect.Left, cellRect.Bottom, cellRect.Right, cellRect.Bottom);
                        }
                    }
                }

                /// <summary>
                /// Draws the elements in list order with the caller's pen. The builder neither
                /// creates nor disposes the pen.
                /// </summary>
                public void DrawBorders(Graphics graph, Pen pen)
                {
                    foreach (SelectionElement selectedItem in selectionElements)
                    {
                        selectedItem.Draw(graph, pen);
                    }
                }

                /// <summary>
                /// Fills the element list either from the error cells alone or from the selected
                /// rows, columns and cells. The adjacency pass then runs only after every element
                /// exists, because each element is compared against the complete list.
                /// </summary>
                private void Initialize(bool errorCellSelection)
                {
                    selectionElements = new List<SelectionElement>();
                    if (errorCellSelection)
                    {
                        if (bodyGlyph.grid.gridSelection.HasErrorCells)
                        {
                            foreach (GridCell gridCell in bodyGlyph.grid.gridSelection.ErrorCells)
                            {
                                AddCell(gridCell);
                            }
                        }
                    }
                    else
                    {
                        if (bodyGlyph.grid.gridSelection.HasSelectedRows)
                        {
                            foreach (int rowIndex in bodyGlyph.grid.gridSelection.Rows)
                            {
                                AddRow(rowIndex);
                            }
                        }

                        if (bodyGlyph.grid.gridSelection.HasSelectedColumns)
                        {
                            foreach (int colIndex in bodyGlyph.grid.gridSelection.Columns)
                            {
                                AddColumn(colIndex);
                            }
                        }

                        if (bodyGlyph.grid.gridSelection.HasSelectedCells)
                        {
                            foreach (GridCell gridCell in bodyGlyph.grid.gridSelection.Cells)
                            {
                                AddCell(gridCell);
                            }
                        }
                    }

                    // Adjacency is worked out after all the adds, so an element added early still
                    // sees neighbours that were added later.
                    foreach (SelectionElement selectedItem in selectionElements)
                    {
                        GetAdjacent(selectedItem);
                    }
                }

                /// <summary>
                /// Expands a selected row into one element per column, using ColumnWidths.Count as
                /// the column count.
                /// </summary>
                private void AddRow(int rowIndex)
                {
                    // The row's first slot is created with AdjacentLeft already set, so its left
                    // edge is not drawn.
                    AddElement(new SelectionElement(bodyGlyph, rowIndex, 0, true, false, false, false));
                    for (int colIndex = 1; colIndex < bodyGlyph.grid.GridAdapter.ColumnWidths.Count; colIndex++)
                    {
                        AddElement(new SelectionElement(bodyGlyph, rowIndex, colIndex));
                    }
                }

                /// <summary>
                /// Expands a selected column into one element per row, using RowHeights.Count as
                /// the row count.
                /// </summary>
                private void AddColumn(int colIndex)
                {
                    // The column's first slot is created with AdjacentTop already set, so its top
                    // edge is not drawn.
                    AddElement(new SelectionElement(bodyGlyph, 0, colIndex, false, true, false, false));
                    for (int rowIndex = 1; rowIndex < bodyGlyph.grid.GridAdapter.RowHeights.Count; rowIndex++)
                    {
                        AddElement(new SelectionElement(bodyGlyph, rowIndex, colIndex));
                    }
                }

                /// <summary>
                /// A merged cell spans from FirstRow to LastRow and from FirstColumn to LastColumn
                /// inclusive. A cell covering rows 2 to 3 and columns 0 to 1 therefore adds four
                /// elements.
                /// </summary>
                private void AddCell(GridCell cell)
                {
                    for (int rowIndex = cell.FirstRow; rowIndex <= cell.LastRow; rowIndex++)
                    {
                        for (int colIndex = cell.FirstColumn; colIndex <= cell.LastColumn; colIndex++)
                        {
                            AddElement(new SelectionElement(bodyGlyph, rowIndex, colIndex));
                        }
                    }
                }

                /// <summary>
                /// Keeps at most one element for each row and column pair. When a row, a column and
                /// a cell overlap, their adjacency flags are merged into the element already stored
                /// instead of adding a duplicate.
                /// </summary>
                private void AddElement(SelectionElement item)
                {
                    // If Contains reports the element as already present, nothing changes.
                    if (selectionElements.Contains(item))
                        return;

                    // A stored element with the same row and column takes any flag that is set on
                    // the new element. Flags are only ever set here, never cleared.
                    foreach (SelectionElement elem in selectionElements)
                    {
                        if (elem.Row == item.Row)
                        {
                            if (elem.Column == item.Column)
                            {
                                if (item.AdjacentLeft)
                                {
                                    elem.AdjacentLeft = true;
                                }

                                if (item.AdjacentTop)
                                {
                                    elem.AdjacentTop = true;
                                }

                                if (item.AdjacentRight)
                                {
                                    elem.AdjacentRight = true;
                                }

                                if (item.AdjacentBottom)
                                {
                                    elem.AdjacentBottom = true;
                                }

                                return;
                            }
                        }
                    }

                    selectionElements.Add(item);
                }

                /// <summary>
                /// Marks each side whose neighbouring slot is also selected. For example, with
                /// elements at (0,0) and (0,1), (0,1) gains AdjacentLeft and (0,0) gains
                /// AdjacentRight, so the pair draws as one rectangle without a middle line.
                /// </summary>
                private void GetAdjacent(SelectionElement item)
                {
                    foreach (SelectionElement elem in selectionElements)
                    {
                        if (item == elem)
                        {
                            continue;
                        }

                        if (item.Row == elem.Row)
                        {
                            if (item.Column == (elem.Column + 1))
                            {
                                item.AdjacentLeft = true;
                            }
                        }

                        if ((item.Row == elem.Row) && (item.Column == (elem.Column - 1)))
                        {
                            item.AdjacentRight = true;
                        }

                        if ((item.Column == elem.Column) && (item.Row == (elem.Row + 1)))
                        {
                            item.AdjacentTop = true;
                        }

                        if ((item.Column == elem.Column) && (item.Row == (elem.Row - 1)))
                        {
                            item.AdjacentBottom = true;
                        }
                    }
                }
            }

            /// <summary>
            /// Picks the cursor for a point over the grid body. A null cursor is returned when a
            /// composite item's glyph is at the point, letting that item decide.
            /// </summary>
            public override Cursor GetHitTest(Point point)
            {
                Glyph glyphAtPoint = behavior.GetControlGlyphFromPoint(point);
                // The glyph lookup goes through the behavior, so a composite designer found there
                // takes precedence over any cell-level handling below.
                if (glyphAtPoint != null && glyphAtPoint.ComponentDesigner is IReportItemCompositeDesigner)
                {
                    return null;
                }

                GridCell cell = grid.GetCellFromPoint(point);
                if (cell != null)
                {
                    if (cell.Designer != null)
                    {
                        // Field selector cells answer with their own glyph's cursor. Every other
                        // case falls through to the base body glyph.
                        if (cell.Designer is IFieldSelectorDesigner)
                        {
                            return cell.Designer.ControlGlyph.GetHitTest(point);
                        }
                    }
                }

                return base.GetHitTest(point);
            }

            /// <summary>
            /// Walks down through nested grids at point p until it reaches a plain cell, finds a
            /// selection, or finds no cell at all. It is true when the plain cell's component is
            /// selected and is also the object at p, or when an intermediate nested grid's
            /// component is selected or that grid has selected cells.
            /// </summary>
            private bool TestSubCellsSelected(Point p)
            {
                TableGridManager grid = this.grid;
                bool result = false;
                while (grid != null)
                {
                    GridCell gridCell = grid.GetCellFromPoint(p);
                    if (gridCell == null)
                    {
                        break;
                    }
                    else if (!(gridCell.Designer is IGridAdapter))
                    {
                        // The plain cell counts as selected only when all of these hold: the
                        // selection service exists, the cell's component is selected, and
                        // GetObjectAtPoint on this glyph returns that same component. For example,
                        // a subtotal cell's designated area returns DesignatedItem and so fails
                        // the last test.
                        if (grid.designer == null || grid.designer.SelectionService == null ||
                            gridCell.Designer.Component == null || !grid.designer.SelectionService.GetComponentSelected(gridCell.Designer.Component) ||
                            !Object.Equals(this.GetObjectAtPoint(p), gridCell.Designer.Component))
                        {
                            break;
                        }
                        result = true;
                        break;
                    }
                    // The cell's designer is itself a grid, so the walk checks that nested grid's
                    // selection service and cell selection before it descends.
                    IGridAdapter subGridAdapter = (IGridAdapter)gridCell.Designer;
                    if (subGridAdapter.GridUI != null && subGridAdapter.GridUI.designer != null && subGridAdapter.GridUI.designer.SelectionService != null &&
                        gridCell.Designer.Component != null)
                    {
                        // A non-empty gridSelection.Cells array in the nested grid counts as a
                        // selection even when its own component is not selected.
                        result = subGridAdapter.GridUI.designer.SelectionService.GetComponentSelected(gridCell.Designer.Component) ||
                            (subGridAdapter.GridUI.gridSelection.Cells != null && subGridAdapter.GridUI.gridSelection.Cells.Length != 0);
                    }

                    if (result == true)
                    {
                        break;
                    }
                    // Moves one level down. The walk ends once a level has no cell at p.
                    grid = subGridAdapter.GridUI;
                } // end while
                return result;
            }

            /// <summary>
            /// Tests whether the nearest nested grids have a selection. Checks all simple grids roughly to recursively deny moving a nested grid from the middle.
            /// </summary>
            /// <param name="p">The coordinate of the drag start relative to the top-left corner of the grid.</param>
            private static bool TestNearestSubGridsHaveSelection(TableGridManager gridManager, Point p, ref int agrIndex)
            {
                // agrIndex counts the grid levels visited. It is incremented before the cell
                // lookup, so a point on a plain cell of the outer grid leaves it at 1.
                if (gridManager == null)
                    return false;
                agrIndex++;
                GridCell gridCell = gridManager.GetCellFromPoint(p);
                if (gridCell == null || gridCell.Designer == null)
                {
                    return false;
                }
                IGridAdapter subGrid = gridCell.Designer as IGridAdapter;
                // Descends into the nested grid at p. The reference check stops the recursion when
                // a designer's GridUI is the very manager being visited.
                if (subGrid != null && subGrid.GridUI != null && !ReferenceEquals(subGrid.GridUI, gridManager))
                {
                    return TestNearestSubGridsHaveSelection(subGrid.GridUI, p, ref agrIndex);
                }
                //A workaround to test the grid selection indexes
                if (gridManager.GridAdapter == null)
                {
                    return false;
                }
                // At the deepest grid reached, the other cells that hold grids are checked with
                // TestSubGridsHaveSelection. The cell under the point itself is excluded.
                foreach (GridCell cell in gridManager.GridAdapter.Cells)
                {
                    if (cell != null && !ReferenceEquals(cell, gridCell)
                                     && cell.Designer is IGridAdapter
                                     && TableGridManager.TestSubGridsHaveSelection(cell))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// True only when Shift is the sole modifier and no cell other than the one under p is
            /// selected in this grid. GetHitSelectionTest then returns no cursor.
            /// </summary>
            private static bool TestShiftBehavior(TableGridManager gridManager, Point p)
            {
                // ModifierKeys is compared for equality, so Shift combined with Ctrl or Alt does
                // not count and the method returns false.
                if (Control.ModifierKeys != Keys.Shift || gridManager == null)
                    return false;
                GridCell gridCell = gridManager.GetCellFromPoint(p);
                if (gridCell == null || gridManager.GridAdapter == null || gridManager.GridAdapter.Cells == null)
                {
                    return false;
                }
                //A workaround to test the grid selection indexes
                foreach (GridCell cell in gridManager.GridAdapter.Cells)
                {
                    // Any other selected cell ends the test with false, so Shift-extending an
                    // existing selection keeps the base cursor.
                    if (cell != null && !ReferenceEquals(cell, gridCell)
                        && gridManager.gridSelection.IsCellSelected(cell))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Returns null, meaning no selection cursor, when a nested selection or a lone
            /// Shift-click would conflict with dragging this grid. Otherwise it uses the base body
            /// hit test.
            /// </summary>
            internal override Cursor GetHitSelectionTest(Point point)
            {
                if (Control.ModifierKeys != Keys.Shift)
                {
                    if (TestSubCellsSelected(point))
                        return null;
                    int agrIndex = 0;
                    // Only a selection found at least one nested level down counts. For example,
                    // with the point over a cell holding a nested grid, agrIndex reaches 2, and a
                    // selection in a sibling grid cell there suppresses the cursor. A point on a
                    // plain outer cell leaves agrIndex at 1, so the result is ignored.
                    if (TestNearestSubGridsHaveSelection(grid, point, ref agrIndex) && agrIndex > 1)
                        return null;
                }
                else if (TestShiftBehavior(grid, point))
                    return null;

                // This calls base.GetHitTest, so the composite and field-selector handling in this
                // class's GetHitTest override is bypassed.
                return base.GetHitTest(point);
            }

            /// <summary>
            /// Maps a point to the item it designates. In order, this is a subtotal cell's
            /// designated item when the point is inside its designated region, then the cell's
            /// component, then whatever the base glyph returns.
            /// </summary>
            internal override object GetObjectAtPoint(Point point)
            {
                GridCell gridCell = grid.GetCellFromPoint(point);

                if (gridCell != null)
                {
                    // A subtotal cell returns its DesignatedItem only when the point lies inside
                    // the region the behavior reports. Elsewhere in the cell, the cell's component
                    // is returned.
                    if (gridCell.CellDesignation == GridCell.Designation.Subtotal)
                    {
                        Region result = behavior.GetCellDesignatedArea(gridCell);
                        if (result != null)
                        {
                            if (result.IsVisible(point))
                            {
                                return gridCell.DesignatedItem;
                            }
                        }
                    }
                    // A cell with no designer falls back to the base hit test.
                    if (gridCell.Designer != null)
                        return gridCell.Designer.Component;
                }

                return base.GetObjectAtPoint(point);
            }

            /// <summary>
            /// ControlBounds grown by one pixel in width and height, so lines drawn at the Right
            /// and Bottom coordinates still fall inside the clip.
            /// </summary>
            public override Rectangle ClipBounds
            {
                get
                {
                    Rectangle rect = ControlBounds;
                    rect.Width += 1;
                    rect.Height += 1;
                    return rect;
                }
            }

            /// <summary>
            /// Instered base.Bounds with ControlBounds to make sure nothing wrong occurs due to changing grid ReportItemDesigner "Bounds". Also created ControlBounds so when this is changed some other issues may occur ("Bounds" is used always in ControlBodyGlyph class). 
            /// </summary>
            public override Rectangle Bounds
            {
                // While the manager has a fixed-size glyph, the body's Bounds come from that
                // glyph. Otherwise they are the base bounds. Selection paths, cell drawing bounds
                // and snap glyph positions follow this choice.
                get
                {
                    if (grid == null || grid.FixedSizeGlyph == null)
                        return base.Bounds;
                    else
                        return grid.FixedSizeGlyph.GetFixedSizeBounds();
                }
            }

            /// <summary>
            /// The ControlBounds that were previously returned by the Bounds property
            /// </summary>
            protected internal override Rectangle ControlBounds
            {
                get
                {
                    // Always the base bounds, whatever the fixed-size glyph reports. ClipBounds
                    // and DecorateDesignatedCells use this rather than Bounds.
                    return base.Bounds;
                }
            }

            /// <summary>
            /// The fixed-size frame is rendered first so that the base body and the cell
            /// decorations paint over it.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
                if (grid.FixedSizeGlyph != null)
                    grid.FixedSizeGlyph.RenderFixedSizeFrame(pe.Graphics);

                base.Paint(pe);

                // Cell decorations and the background are skipped when PaintSelectionOnly reports
                // that only the selection needs painting.
                if (!PaintSelectionOnly(pe))
                {
                    DecorateDesignatedCells(pe);
                }
            }

            /// <summary>
            /// The UI context comes from the grid adapter, not from the glyph.
            /// </summary>
            public override Guid UIContext
            {
                get
                {
                    return grid.GridAdapter.GetUIContext();
                }
            }

            /// <summary>
            /// Registers every cell's designer with the grid designer. Null cells and cells without
            /// designers are skipped in AddCellDesigner.
            /// </summary>
            private void InitializeCells()
            {
                foreach (GridCell cell in grid.GridAdapter.Cells)
                    AddCellDesigner(cell);
            }

            /// <summary>
            /// Adds the designer to the grid designer's Controls, sets its bounds from the cell
            /// layout, and then lets it update its own grid.
            /// </summary>
            private void AddCellDesigner(GridCell cell)
            {
                if (cell == null) return;

                if (cell.Designer == null)
                    return;

                grid.designer.Controls.Add(cell.Designer);
                GridCell gridCell = cell as GridCell;
                FixCellDesignerBounds(gridCell);
                // UpdateGrid runs after the bounds are fixed, so the designer already has its
                // final size when it is called.
                cell.Designer.UpdateGrid();
            }

            /// <summary>
            /// Recomputes the cell's bounds from the grid, copies them to the designer, and for
            /// report items syncs the item's Width and Height and its children's sizes. It does
            /// nothing when the cell or its designer is null.
            /// </summary>
            public void FixCellDesignerBounds(GridCell gridCell)
            {
                if (gridCell == null) return;
                if (gridCell.Designer == null)
                    return;
                ReportItemDesigner cellDesigner = gridCell.Designer;
                // gridCell.Bounds is overwritten here, and GetCellDrawingBounds and
                // SelectionElement hit areas read it later.
                gridCell.Bounds = GetCellBounds(gridCell);
                cellDesigner.Bounds = gridCell.Bounds;
                if (cellDesigner.Component is ReportItem)
                {
                    // we need to sync the size properties for SetToDefault and SetSize undo actions
                    var component = (ReportItem)cellDesigner.Component;
                    cellDesigner.GetParentCellSize(out Length width, out Length height);
                    component.Width = width;
                    component.Height = height;
                    // make sure that children size properties are correct
                    EnsureChildrenSize(component);
                }
            }

            /// <summary>
            /// Walks the designer tree under a report item and resynchronizes any child designer
            /// that has a zero width or height while its report item does not. It stops when the
            /// item has no site, no designer host, or a designer that is not a Control.
            /// </summary>
            private static void EnsureChildrenSize(ReportItem component)
            {
                // The designer is looked up through the IDesignerHost on the component's site, so
                // an item that is not sited is left unchanged.
                if (component == null || component.Site == null || !(component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host) ||
                    !(host.GetDesigner(component) is Control designer))
                    return;
                foreach (var item in designer.Controls)
                {
                    // designer pass on sizes to component for child controls
                    if (!(item is ReportItemDesigner child) || child.ReportItem == null)
                        continue;
                    // check whether any of dimensions are not matching synced with designer, reason: undone, redone, saved, reloaded
                    Length lineThickness = Length.Zero;
                    // The && operators bind before the ||, so a child is resynchronized when its
                    // designer width is 0 but its item width is non-zero, or the same holds for
                    // height. A line item whose item height is zero and whose designer height is 0
                    // is left as is.
                    if (child.Width == 0 && child.ReportItem.Width != lineThickness || 
                        child.Height == 0 && child.ReportItem.Height != lineThickness) {
                        child.SynchronizeWithComponent();
                    }
                    // Recurses by report item, so each nested level resolves its own designer
                    // through the host.
                    EnsureChildrenSize(child.ReportItem);
                }
            }

            /// <summary>
            /// Bounds come from the grid manager in grid-relative pixels, before any glyph offset
            /// is added.
            /// </summary>
            private Rectangle GetCellBounds(GridCell gridCell)
            {
                return grid.GetCellBounds(gridCell);
            }

            /// <summary>
            /// Moves grid-relative cell bounds by the glyph's Bounds corner into screen-drawing
            /// coordinates, without changing cell.Bounds itself.
            /// </summary>
            public Rectangle GetCellDrawingBounds(GridCell cell)
            {
                Rectangle bounds = cell.Bounds;
                bounds.X += Bounds.Left;
                bounds.Y += Bounds.Top;
                return bounds;
            }

            /// <summary>
            /// Decorates the designated cells that intersect the paint clip, then fills the rest of
            /// ControlBounds with the dark background. Cells that fall in the clip are excluded
            /// from that fill. The graphics state is restored afterwards even if drawing throws.
            /// </summary>
            private void DecorateDesignatedCells(PaintEventArgs pe)
            {
                Rectangle rc;
                Rectangle bounds = ControlBounds;
                Brush bgBrush = null;
                Region bgBrushRegion = null;
                System.Drawing.Drawing2D.GraphicsState originalGraphicsState = pe.Graphics.Save();
                try
                {
                    for (int i = 0; i < grid.GridAdapter.Cells.Count; i++)
                    {
                        rc = grid.GridAdapter.Cells[i].Bounds;
                        rc.X += bounds.Left;
                        rc.Y += bounds.Top;
                        // Only cells touching the clip rectangle join the exclusion region or get
                        // decorated, so cells outside the repaint area are skipped.
                        if (pe.ClipRectangle.IntersectsWith(rc))
                        {
                            if (bgBrushRegion == null)
                            {
                                bgBrushRegion = new Region(rc);
                            }
                            else
                            {
                                bgBrushRegion.Union(rc);
                            }

                            if (grid.GridAdapter.Cells[i].CellDesignation != GridCell.Designation.None)
                            {
                                behavior.DecorateCell(pe.Graphics, grid.GridAdapter.Cells[i]);
                            }
                        }
                    }

                    // With no visible cell, the clip is left unchanged and the whole bounds may be
                    // filled.
                    if (bgBrushRegion != null)
                    {
                        // exclude the cells' space
                        pe.Graphics.SetClip(bgBrushRegion, System.Drawing.Drawing2D.CombineMode.Exclude);
                    }

                    // The fill runs only when part of the bounds remains visible after the cells
                    // are excluded, for example in the gaps around the cells.
                    if (pe.Graphics.Clip.IsVisible(bounds))
                    {
                        bgBrush = GetCellBackgroundBrush();
                        pe.Graphics.FillRectangle(bgBrush, bounds);
                    }
                }
                finally
                {
                    if (bgBrush != null)
                        bgBrush.Dispose();
                    // Restoring the saved state undoes the exclusion clip, so later painting is
                    // not clipped by it.
                    pe.Graphics.Restore(originalGraphicsState);
                }
            }

            /// <summary>
            /// Adds snap points, in twips, for every column edge and every row edge to the base
            /// fixed points. Each point carries the column or row extent as accurate Length values
            /// measured from the grid's own origin.
            /// </summary>
            internal override IEnumerable<SnapLinePoint> GetFixedPoints()
            {
                RectangleF bounds = GetComponentBoundsAsTwips();

                List<SnapLinePoint> points = new List<SnapLinePoint>(base.GetFixedPoints());

                // pDes is null when the component designer is not a ReportComponentDesigner. It is
                // passed to SetColumnItemSize and SetRowItemSize in either case.
                ReportComponentDesigner pDes = ComponentDesigner as ReportComponentDesigner;

                float xOffset = bounds.Left;          // where author sees it
                Length curColWidth = Length.Zero;   // current column width
                Length curRowHeight = Length.Zero;  // current row width
                Length curX = Length.Zero;          // accurate column offset
                Length curY = Length.Zero;          // accurate row offset

                // x fixedpoints
                for (int colIndex = 0; colIndex < grid.NumberOfColumns; colIndex++)
                {
                    curColWidth = grid.GetColumnsWidthLength(colIndex, 1); // this gets col width as twips that were set by author
                    // Each column gives two BoundLeft points, at the top and at the bottom of its
                    // left edge, and two BoundRight points on its right edge.
                    SnapLinePoint fp = new SnapLinePoint(SnapLineType.BoundLeft, new PointF(xOffset, bounds.Top), HitTestPoints.HitNull)
                    {
                        ComponentLeft = curX,
                        ComponentTop = Length.FromTwips(bounds.Top, curX.OriginalUnit),
                        ComponentBottom = Length.FromTwips(bounds.Bottom, curX.OriginalUnit),
                        ComponentRight = curX + curColWidth,
                    };
                    points.Add(fp.SetColumnItemSize(pDes));

                    SnapLinePoint fp2 = new SnapLinePoint(SnapLineType.BoundLeft, new PointF(xOffset, bounds.Bottom), HitTestPoints.HitNull)
                    {
                        ComponentLeft = curX,
                        ComponentTop = Length.FromTwips(bounds.Top, curX.OriginalUnit),
                        ComponentBottom = Length.FromTwips(bounds.Bottom, curX.OriginalUnit),
                        ComponentRight = curX + curColWidth,
                    };
                    points.Add(fp2.SetColumnItemSize(pDes));

                    // xOffset is a float twip position used for drawing. curX is advanced
                    // separately as a Length so that component offsets do not build up float
                    // rounding.
                    xOffset = xOffset + curColWidth.ToTwips();
                    SnapLinePoint fp3 = new SnapLinePoint(SnapLineType.BoundRight, new PointF(xOffset, bounds.Top), HitTestPoints.HitNull)
                    {
                        ComponentLeft = curX,
                        ComponentTop = Length.FromTwips(bounds.Top, curX.OriginalUnit),
                        ComponentBottom = Length.FromTwips(bounds.Bottom, curX.OriginalUnit),
                        ComponentRight = curX + curColWidth,
                    };
                    points.Add(fp3.SetColumnItemSize(pDes));

                    SnapLinePoint fp4 = new SnapLinePoint(SnapLineType.BoundRight, new PointF(xOffset, bounds.Bottom), HitTestPoints.HitNull)
                    {
                        ComponentLeft = curX,
                        ComponentTop = Length.FromTwips(bounds.Top, curX.OriginalUnit),
                        ComponentBottom = Length.FromTwips(bounds.Bottom, curX.OriginalUnit),
                        ComponentRight = curX + curColWidth,
                    };
                    points.Add(fp4.SetColumnItemSize(pDes));

                    // For example, with bounds.Left 1440 and columns of 720 and 1440 twips, the
                    // first column's points are at x=1440 and x=2160 with component range 0 to
                    // 720, and the second column's points are at 2160 and 3600 with range 720 to
                    // 2160.
                    curX += curColWidth; // cheap twip acc
                }

                // y fixedpoints
                float yOffset = bounds.Top; // where author sees it

                // Rows repeat the column pattern vertically, giving BoundTop points at yOffset and
                // BoundBottom points after yOffset is advanced by the row height.
                for (int rowIndex = 0; rowIndex < grid.NumberOfRows; rowIndex++)
                {
                    curRowHeight = grid.GetRowsHeightLength(rowIndex, 1); // this gets row height as twips that were set by author
                    SnapLinePoint fp = new SnapLinePoint(SnapLineType.BoundTop, new PointF(bounds.Left, yOffset), HitTestPoints.HitNull)
                    {
                        ComponentLeft = Length.FromTwips(bounds.Left, curY.OriginalUnit),
                        ComponentTop = curY,
                        ComponentBottom = curY + curRowHeight,
                        ComponentRight = Length.FromTwips(bounds.Right, curY.OriginalUnit)
                    };
                    points.Add(fp.SetRowItemSize(pDes));

                    SnapLinePoint fp2 = new SnapLinePoint(SnapLineType.BoundTop, new PointF(bounds.Left, yOffset), HitTestPoints.HitNull)
                    {
                        ComponentLeft = Length.FromTwips(bounds.Left, curY.OriginalUnit),
                        ComponentTop = curY,
                        ComponentBottom = curY + curRowHeight,
                        ComponentRight = Length.FromTwips(bounds.Right, curY.OriginalUnit)
                    };
                    points.Add(fp2.SetRowItemSize(pDes));

                    // The row height is read again here rather than from curRowHeight. It gives
                    // the same value that curY is advanced by below.
                    yOffset = yOffset + grid.GetRowsHeightLength(rowIndex, 1).ToTwips();
                    SnapLinePoint fp3 = new SnapLinePoint(SnapLineType.BoundBottom, new PointF(bounds.Left, yOffset), HitTestPoints.HitNull)
                    {
                        ComponentLeft = Length.FromTwips(bounds.Left, curY.OriginalUnit),
                        ComponentTop = curY,
                        ComponentBottom = curY + curRowHeight,
                        ComponentRight = Length.FromTwips(bounds.Right, curY.OriginalUnit)
                    };
                    points.Add(fp3.SetRowItemSize(pDes));

                    SnapLinePoint fp4 = new SnapLinePoint(SnapLineType.BoundBottom, new PointF(bounds.Right, yOffset), HitTestPoints.HitNull)
                    {
                        ComponentLeft = Length.FromTwips(bounds.Left, curY.OriginalUnit),
                        ComponentTop = curY,
                        ComponentBottom = curY + curRowHeight,
                        ComponentRight = Length.FromTwips(bounds.Right, curY.OriginalUnit)
                    };
                    points.Add(fp4.SetRowItemSize(pDes));

                    curY += curRowHeight;
                }

                // The list is wrapped as read-only, so callers cannot add points to it.
                return points.AsReadOnly();
            }
        }
        #endregion
    }
}
