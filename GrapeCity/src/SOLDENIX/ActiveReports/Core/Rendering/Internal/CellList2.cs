/*
 * Immutable grid cell whose children are a lazy list of cells arranged along one grid direction,
 * together with a size, row and column spans and an item. Changes never mutate it: each Update
 * method builds a new CellList2 that copies every other field, sharing the same children list.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// A grid cell made of a list of cells laid out in one direction.
    /// </summary>
    internal class CellList2<T> : IGridCell2<T>
    {
        public readonly LazyList<IGridCell2<T>> Cells;
        public readonly GrapeCity.ActiveReports.Layout.GridStructs.GridDirection Direction;

        public CellList2(LazyList<IGridCell2<T>> cells, GrapeCity.ActiveReports.Layout.GridStructs.GridDirection direction, int size, int rowSpan, int colSpan, object item)
        {
            Cells = cells;
            Direction = direction;
            Size = size;
            RowSpan = rowSpan;
            ColSpan = colSpan;
            Item = item;
        }

        public int Size { get; private set; }

        public int RowSpan { get; private set; }

        public int ColSpan { get; private set; }

        public object Item { get; private set; }

        public IGridCell2<T> UpdateRowSpan(int rowSpan)
        {
            // Unlike ContentCell, this allocates a copy even when the row span is unchanged.
            return new CellList2<T>(Cells, Direction, Size, rowSpan, ColSpan, Item);
        }

        public IGridCell2<T> UpdateElements(LazyList<IGridCell2<T>> cells)
        {
            return new CellList2<T>(cells, Direction, Size, RowSpan, ColSpan, Item);
        }

        public override string ToString()
        {
            var cellTexts = LazyListExtensions.ToArray(LazyListExtensions.Select(Cells, cell => cell.ToString()));
            // Placeholder order is direction, size, then the joined child texts; with Size 3 and
            // children printing "a" and "b" the text ends "len=3 (a,b)".
            return string.Format("List({0}) len={2} ({1})", Direction, string.Join(",", cellTexts), Size);
        }
    }
}
