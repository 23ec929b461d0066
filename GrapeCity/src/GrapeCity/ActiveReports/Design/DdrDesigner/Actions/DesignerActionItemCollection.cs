using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Represents a collection of <see cref="DesignerActionItem"/> objects.
    /// </summary>
    public sealed class DesignerActionItemCollection : CollectionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionItemCollection"/> class.
        /// </summary>
        public DesignerActionItemCollection()
        {
        }

        /// <summary>
        /// Adds a <see cref="DesignerActionItem"/> to the collection.
        /// </summary>
        /// <param name="value">The <see cref="DesignerActionItem"/> to add.</param>
        /// <returns>The index of the item that was added.</returns>
        public int Add(DesignerActionItem value)
        {
            // Goes straight to InnerList, so CollectionBase's OnValidate and OnInsert hooks never
            // run. No type or null check happens here, and a null item is accepted.
            return InnerList.Add(value);
        }

        /// <summary>
        /// Determines whether the collection contains the specified <see cref="DesignerActionItem"/>.
        /// </summary>
        /// <param name="value">The object to locate in the collection.</param>
        /// <returns><c>True</c> if the object is found; otherwise, <c>false</c>.</returns>
        public bool Contains(DesignerActionItem value)
        {
            // Matches by each item's Equals, which is reference identity unless a subclass
            // overrides it.
            return InnerList.Contains(value);
        }

        /// <summary>
        /// Gets or sets the <see cref="DesignerActionItem"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the <see cref="DesignerActionItem"/> to get or set.</param>
        public DesignerActionItem this[int index]
        {
            get
            {
                // The 'as' cast yields null for a null slot instead of throwing.
                return InnerList[index] as DesignerActionItem;
            }
            set
            {
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// Removes the specified <see cref="DesignerActionItem"/> from the collection.
        /// </summary>
        /// <param name="item">The <see cref="DesignerActionItem"/> object to remove.</param>
        public void Remove(DesignerActionItem item)
        {
            // Only the first equal occurrence is removed. An item that is not present is ignored.
            InnerList.Remove(item);
        }

        /// <summary>
        /// Inserts the specified <see cref="DesignerActionItem"/> item to the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which to insert the <see cref="DesignerActionItem"/>.</param>
        /// <param name="item">The <see cref="DesignerActionItem"/> to insert.</param>
        public void Insert(int index, DesignerActionItem item)
        {
            // The index may equal Count to append. A larger index throws
            // ArgumentOutOfRangeException.
            InnerList.Insert(index, item);
        }

        /// <summary>
        /// Returns the index of the specified <see cref="DesignerActionItem"/> in the collection.
        /// </summary>
        /// <param name="item">The <see cref="DesignerActionItem"/> for which to retrieve the index.</param>
        /// <returns>The index of the <see cref="DesignerActionItem"/> in the collection.</returns>
        public int IndexOf(DesignerActionItem item)
        {
            // Returns -1 when the item is absent.
            return InnerList.IndexOf(item);
        }

        /// <summary>
        /// Copies the <see cref="DesignerActionItemCollection"/> to the specified array at the specified index.
        /// </summary>
        /// <param name="items">The array onto which to copy the <see cref="DesignerActionItemCollection"/>.</param>
        /// <param name="index">The index of the collection at which the copying begins.</param>
        public void CopyTo(DesignerActionItem[] items, int index)
        {
            // The array needs room for Count items from the index on.
            InnerList.CopyTo(items, index);
        }
    }
}
