/*
 * Leaf grid cell holding one content value plus its size, row and column spans, item, arrangement
 * and a repeatable flag. The cell is immutable: each Update method returns a new ContentCell that
 * changes only the named fields and copies the rest, so several cells can share one content value.
 */
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// A grid cell that holds a single piece of content.
    /// </summary>
    internal sealed class ContentCell<T> : IGridCell2<T>
    {
        public readonly T Content;

        public ContentCell(T content, int size, int rowSpan, int colSpan, object item, Arrangement arrangement, bool repeatable)
        {
            Content = content;
            Size = size;
            RowSpan = rowSpan;
            ColSpan = colSpan;
            Item = item;
            Arrangement = arrangement;
            Repeatable = repeatable;
        }

        public int Size { get; private set; }

        public int RowSpan { get; private set; }

        public int ColSpan { get; private set; }

        public object Item { get; private set; }

        public Arrangement Arrangement { get; private set; }

        public bool Repeatable { get; private set; }

        public IGridCell2<T> UpdateRowSpan(int rowSpan)
        {
            // An equal span returns this same instance without allocating; every other Update
            // method always builds a new cell.
            if (RowSpan == rowSpan)
            {
                return this;
            }
            return new ContentCell<T>(Content, Size, rowSpan, ColSpan, Item, Arrangement, Repeatable);
        }

        /// <summary>
        /// These updates return ContentCell&lt;T&gt; rather than the interface, so callers can
        /// chain further content-specific updates.
        /// </summary>
        public ContentCell<T> UpdateArrangement(Arrangement arrangement)
        {
            return new ContentCell<T>(Content, Size, RowSpan, ColSpan, Item, arrangement, Repeatable);
        }

        public ContentCell<T> UpdateArrangementAndRepeatable(Arrangement arrangement, bool repeatable)
        {
            return new ContentCell<T>(Content, Size, RowSpan, ColSpan, Item, arrangement, repeatable);
        }

        public ContentCell<T> UpdateContentAndSize(T content, int size)
        {
            return new ContentCell<T>(content, size, RowSpan, ColSpan, Item, Arrangement, Repeatable);
        }

        public ContentCell<T> UpdateSize(int size)
        {
            return new ContentCell<T>(Content, size, RowSpan, ColSpan, Item, Arrangement, Repeatable);
        }

        public override string ToString()
        {
            var text = string.Format("{0}", Content);
            // An object without its own ToString prints its full type name, so content from this
            // product's namespaces shows as "<obj>" instead of a long type name.
            if (text.StartsWith("GrapeCity.ActiveReports."))
            {
                text = "<obj>";
            }
            // For content "42" with size 5 and a null item this gives "Cell 42 len=5 item=".
            return string.Format("Cell {0} len={1} item={2}", text, Size, Item);
        }
    }
}
