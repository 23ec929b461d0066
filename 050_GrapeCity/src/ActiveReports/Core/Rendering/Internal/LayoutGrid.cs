/*
 * Models tabular layout. GridArea keeps a flat row-major array of cell slots and exposes them both
 * as an addressable grid and as a list of child areas. GridCellList and CellList hold cells with
 * no grid shape, and GridCell2 is the per-cell view handed to callers. Cells are supplied through
 * SetCells or CellList.Add as ICellSpan values, which NewCell can build: a one-by-one cell whose
 * content is already an ICellArea goes in unwrapped, and other content is wrapped. GetCellAt turns
 * a slot into a GridCell2, and GridArea's child enumeration is built on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Grid of Rows by Columns slots; its children are whatever GetCellAt yields, so callers get
    /// GridCell2 views rather than the raw stored values.
    /// </summary>
    internal sealed class GridArea : LayoutAreaBase, IGrid, ISpanCellMethodResolver, IItemCollection<ILayoutArea>, IReadOnlyList<ILayoutArea>, IGridColumns
    {
        /// <summary>
        /// Row-major: the slot for (row, column) is at row * Columns + column, and the array is
        /// null until SetCells is called.
        /// </summary>
        private ICellSpan[] _cells;
        private int _rows;
        private int _cols;
        private readonly IReadOnlyList<int> _columnWidths;
        private IContentRange _contentRange;
        /// <summary>
        /// Chooses the lightest holder: a 1x1 cell reuses content that already implements
        /// ICellArea, other 1x1 content is wrapped in SingleCell, and any larger span goes into
        /// SpannedCell. Example: NewCell(area, 1, 3) gives a SpannedCell with ColSpan 3.
        /// </summary>
        public static ICellSpan NewCell(ILayoutArea content, int rowSpan, int colSpan)
        {
            if (rowSpan == 1 && colSpan == 1)
            {
                ICellSpan cell = content as ICellArea;
                return cell ?? new SingleCell(content);
            }

            return new SpannedCell(content, rowSpan, colSpan);
        }
        public GridArea(Rect<int> bounds, ILayoutArea parent, int rows, int cols, Arrangement2 arrangement2, int[] columnWidths) :
            base(bounds, parent, arrangement2)
        {
            Rows = rows;
            Columns = cols;
            _columnWidths = Array.AsReadOnly(columnWidths);
        }

        public int Rows
        {
            get => _rows;
            private set => _rows = value;
        }

        public int Columns
        {
            get => _cols;
            private set => _cols = value;
        }

        public IReadOnlyList<int> ColumnWidths => _columnWidths;

        public IGridCell GetCellAt(int row, int column)
        {
            // Example: with Columns = 4, row 2, column 1 maps to index 9. Column must stay below
            // Columns, otherwise the index lands in the next row.
            var index = row * Columns + column;
            var cell = _cells[index];
            // An empty slot and a slot whose content is null both read as no cell.
            if (cell == null || cell.Content == null)
            {
                return null;
            }

            // A stored GridCell2 is returned as is; any other slot gets a fresh GridCell2 on every
            // call, so repeated calls give distinct objects that still compare equal through
            // GridCell2.Equals.
            if (cell is GridCell2 span)
            {
                return span;
            }

            // The new view takes its bounds from the content and uses this grid as its parent.
            // ColSpan is passed before RowSpan to match the GridCell2 constructor's parameter
            // order.
            return new GridCell2(
                cell.Content.Bounds(),
                this,
                cell.Content,
                cell.ColSpan,
                cell.RowSpan);
        }
        public override IContentRange ContentRange
        {
            get => _contentRange;
            set => _contentRange = value;
        }
        public override IReadOnlyList<ILayoutArea> Children => this;

        /// <summary>
        /// Children cannot be assigned as a plain list; cells must be supplied through SetCells.
        /// </summary>
        internal override void SetChildren<T>(IEnumerable<T> children)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// The array reference itself is stored, and it must hold at least Rows * Columns slots
        /// before the grid is read.
        /// </summary>
        public void SetCells(ICellSpan[] cells) => _cells = cells;
        public SpanCellResolveMethod SpanResolveMethod =>
            SpanCellResolveMethod.NullCell;
        /// <summary>
        /// Walks the slots in row-major order and skips empty ones, so a 2x2 grid with one empty
        /// slot yields three children.
        /// </summary>
        private IEnumerable<ILayoutArea> EnumerateCells()
        {
            for (var row = 0; row < Rows; row++)
            {
                for (var col = 0; col < Columns; col++)
                {
                    if (GetCellAt(row, col) is ILayoutArea item)
                    {
                        yield return item;
                    }
                }
            }
        }

        public IEnumerator<ILayoutArea> GetEnumerator() => EnumerateCells().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Count and the indexer re-run the enumeration on each call, so each costs a pass over all
        /// Rows * Columns slots. An index at or past Count yields null rather than throwing.
        /// </summary>
        public int Count => EnumerateCells().Count();
        public ILayoutArea this[int index] => EnumerateCells().Skip(index).FirstOrDefault();

        /// <summary>
        /// Plain 1x1 holder for content that is not itself an ICellArea.
        /// </summary>
        private class SingleCell : ICellSpan
        {
            private ILayoutArea _content;

            public SingleCell(ILayoutArea content)
            {
                Content = content;
            }
            public ILayoutArea Content
            {
                get => _content;
                private set => _content = value;
            }

            public int RowSpan => 1;

            public int ColSpan => 1;
        }

        /// <summary>
        /// Holder for content that covers more than one row or column.
        /// </summary>
        private class SpannedCell : ICellSpan
        {
            private ILayoutArea _content;
            private int _rowSpan;
            private int _colSpan;

            public SpannedCell(ILayoutArea content, int rowSpan, int colSpan)
            {
                Content = content;
                RowSpan = rowSpan;
                ColSpan = colSpan;
            }

            public ILayoutArea Content
            {
                get => _content;
                private set => _content = value;
            }

            public int RowSpan
            {
                get => _rowSpan;
                private set => _rowSpan = value;
            }

            public int ColSpan
            {
                get => _colSpan;
                private set => _colSpan = value;
            }
        }
    }

    /// <summary>
    /// Flat, unshaped cell collection exposed as the area's own children; it is filled only through
    /// SetCells.
    /// </summary>
    internal sealed class GridCellList : LayoutAreaBase, IItemCollection<ILayoutArea>, IReadOnlyList<ILayoutArea>
    {
        private ICellSpan[] _cells;
        private IContentRange _contentRange;

        public GridCellList(Rect<int> bounds, ILayoutArea parent, Arrangement2 arrangement) :
            base(bounds, parent, arrangement)
        {
        }
        /// <summary>
        /// Count is 0 before SetCells, and afterwards counts every slot, including null slots and
        /// holders that are not layout areas.
        /// </summary>
        public int Count => _cells?.Length ?? 0;
        /// <summary>
        /// Slots that are not themselves ILayoutArea, such as SingleCell or SpannedCell holders,
        /// read as null.
        /// </summary>
        public ILayoutArea this[int index] => _cells[index] as ILayoutArea;

        /// <summary>
        /// Yields only slots that are layout areas, so it can return fewer items than Count
        /// reports.
        /// </summary>
        public IEnumerator<ILayoutArea> GetEnumerator()
        {
            return _cells.OfType<ILayoutArea>().GetEnumerator();
        }
        /// <summary>
        /// The non-generic enumerator returns every raw slot, holders and nulls included.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => _cells.GetEnumerator();

        public override IContentRange ContentRange
        {
            get => _contentRange;
            set => _contentRange = value;
        }
        public override IReadOnlyList<ILayoutArea> Children => this;
        internal override void SetChildren<T>(IEnumerable<T> children)
        {
            throw new NotSupportedException();
        }
        public void SetCells(ICellSpan[] cells) => _cells = cells;
    }
    /// <summary>
    /// Growable cell builder: Add accepts any ICellSpan, while the indexer and generic enumeration
    /// expose only cells that are layout areas.
    /// </summary>
    internal class CellList : IEnumerable<ILayoutArea>
    {
        private IList<ICellSpan> _cells;
        public CellList()
        {
            _cells = new List<ICellSpan>();
        }

        public ILayoutArea this[int index] => _cells[index] as ILayoutArea;

        public void Add(ICellSpan cell)
        {
            _cells.Add(cell);
        }

        public IEnumerator<ILayoutArea> GetEnumerator()
        {
            return _cells.OfType<ILayoutArea>().GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() => _cells.GetEnumerator();
    }
    /// <summary>
    /// Per-cell view of a grid whose only child is its content, if any; its borders are derived
    /// from that content.
    /// </summary>
    internal sealed class GridCell2 : LayoutAreaBase2, IGridCell, IItemCollection<ILayoutArea>, IReadOnlyList<ILayoutArea>
    {
        private readonly int _rowSpan;
        private readonly int _colSpan;
        private readonly ILayoutArea _content;

        /// <summary>
        /// Note the parameter order: colSpan comes before rowSpan.
        /// </summary>
        public GridCell2(Rect<int> bounds, ILayoutArea parent, ILayoutArea content, int colSpan, int rowSpan) :
            this(bounds, parent, colSpan, rowSpan)
        {
            _content = content;
        }
        /// <summary>
        /// Builds a cell with no content, which has no children and null EffectiveBorders.
        /// </summary>
        public GridCell2(Rect<int> bounds, ILayoutArea parent, int colSpan, int rowSpan) :
            base(bounds, parent)
        {
            _rowSpan = rowSpan;
            _colSpan = colSpan;
        }
        public int RowSpan => _rowSpan;
        public override IReadOnlyList<ILayoutArea> Children => this;

        public int ColumnSpan => _colSpan;

        public ILayoutArea Content => _content;

        public IBorders EffectiveBorders => (Content is ILayoutArea content) ? new AreaBorders(content) : null;
        public IEnumerator<ILayoutArea> GetEnumerator()
        {
            if (Content != null)
            {
                yield return Content;
            }
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Count and the indexer treat the cell as a list of zero or one item; index 0 is valid
        /// only when content is present.
        /// </summary>
        public int Count => _content != null ? 1 : 0;
        public ILayoutArea this[int index]
        {
            get
            {
                if (index < 0 || index >= ((_content != null) ? 1 : 0))
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }

                return _content;
            }
        }

        /// <summary>
        /// Value equality over both spans and the content, so separate views made by GetCellAt for
        /// the same slot compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is GridCell2 span &&
                object.Equals(span.RowSpan, this.RowSpan) &&
                object.Equals(span.ColumnSpan, this.ColumnSpan) &&
                object.Equals(span.Content, this.Content))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// With no content, the hash falls back to the inherited object hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.Content == null)
            {
                return base.GetHashCode();
            }

            // XOR combines the parts. For example, RowSpan 2 and ColumnSpan 2 cancel to 0, leaving
            // just the content's hash.
            return RowSpan.GetHashCode() ^ ColumnSpan.GetHashCode() ^ Content.GetHashCode();
        }
    }
}
