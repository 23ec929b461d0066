/*
 * Keeps each component's Parent pointing at the owning container for as long as it sits in the
 * collection. Inserts and replacements set Parent after the base call succeeds; removals and Clear
 * reset it to null before the base call drops the item.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents a single dimension collection
    /// </summary>
    public sealed class TablixItems<T> : Collection<T> where T : ReportComponent
    {
        private readonly IReportComponentContainer _parent;

        /// <summary>
        /// Constructor
        /// </summary>
        internal TablixItems(IReportComponentContainer parent)
        {
            _parent = parent;
        }

        /// <inheritdoc />
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            // Runs after the base insert, so an out-of-range index throws before the item's Parent
            // changes.
            item.Parent = _parent;
        }

        /// <inheritdoc />
        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            item.Parent = _parent;
        }

        /// <inheritdoc />
        protected override void RemoveItem(int index)
        {
            // An invalid index skips the reset and lets base.RemoveItem raise the error.
            if (index >= 0 && index < Count)
            {
                this[index].Parent = null;
            }
            base.RemoveItem(index);
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            // Parents must be cleared first, because once the base call runs the items are no
            // longer reachable.
            using (var enumerator = GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Parent = null;
                }
            }
            base.ClearItems();
        }

        /// <summary>
        /// Converts to array.
        /// </summary>
        /// <returns>Array of T.</returns>
        /// <exclude />
        public T[] ToArray()
        {
            // Copies the underlying list into a new array.
            return Items.ToArray();
        }
    }
}
