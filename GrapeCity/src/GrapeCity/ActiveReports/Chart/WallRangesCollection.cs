using System;
using System.Collections;
using GrapeCity.ActiveReports.Chart.Internal;
namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// List of WallRanges
    /// </summary>
	[Serializable]
    [System.ComponentModel.TypeConverter(typeof(InternalC.StdCollectionTypeConverter))]
    [System.ComponentModel.Editor("GrapeCity.ActiveReports.Chart.Win.Editors.ComponentlessCollectionEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.Drawing.Design.UITypeEditor))]
    public sealed class WallRangesCollection : System.Collections.CollectionBase, IGraphItem, ICloneable
    {
        /// <summary>
        /// The parent is a runtime link that serialization drops; it must be attached again after
        /// loading.
        /// </summary>
        [NonSerialized]
        internal IGraphItem parent;

        /// <summary>
        /// Clones collection with items inside
        /// </summary>
        public object Clone()
        {
            // Each item is cloned deeply, and Add attaches it to the new collection through
            // OnInsert. The clone's parent stays null.
            var clone = new WallRangesCollection();
            foreach (WallRange item in this)
            {
                clone.Add((WallRange)item.Clone());
            }
            return clone;
        }

        #region Implementation of IGraphItem
        private bool isAttachable = true;

        bool IGraphItem.IsAttachable { get => isAttachable; set => isAttachable = value; }

        IGraphItem IGraphItem.Parent => parent;

        void IGraphItem.AttachParent(IGraphItem by)
        {
            // When attaching is turned off, the parent link stays as it was and nothing is marked
            // dirty.
            if (!isAttachable) return;
            parent = by;
            ((IGraphItem)this).IsDirty = true; // mark as dirty when attached
        }

        bool IGraphItem.IsDirty
        {
            // The collection keeps no dirty state of its own; it always reports dirty and passes a
            // set of true up to its parent.
            get => true;
            set
            {
                if (value)
                {
                    // With no parent attached, marking dirty has no effect.
                    if (parent != null)
                        parent.IsDirty = true;
                }
            }
        }
        #endregion

        internal WallRangesCollection()
        {
        }

        /// <summary>
        /// Get the number of WallRanges contained in the collection
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int Count => base.Count;


        /// <summary>
        /// Get or set the capacity (number of items) of the collection
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int Capacity
        {
            get
            {
                return base.Capacity;
            }
            set
            {
                base.Capacity = value;
            }
        }

        /// <summary>
        /// The WallRange at a particular index
        /// </summary>
        public WallRange this[int index]
        {
            get
            {
                return (WallRange)List[index];
            }
            set
            {
                // Setting by index goes through List, which calls OnSet rather than OnInsert, so
                // the parent is attached here.
                List[index] = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        /// <summary>
        /// Search for a wallrange with a specified name
        /// </summary>
        public WallRange this[string wallRangeName]
        {
            get
            {
                // The first range with a matching Name wins. Null is returned when no range
                // matches.
                foreach (WallRange wallRange in List)
                    if (wallRange.Name == wallRangeName)
                        return wallRange;
                return null;
            }
        }

        /// <summary>
        /// Add an item to the collection
        /// </summary>
        public int Add(WallRange value)
        {
            return List.Add(value);
        }

        /// <summary>
        /// Add items to the collection
        /// </summary>
        public void AddRange(WallRange[] value)
        {
            // A null array is ignored; items are added one at a time, each attached to this
            // collection.
            if (value != null)
                for (int i = 0; i < value.Length; ++i)
                    Add(value[i]);
        }

        /// <summary>
        /// Check the mebership of an item.
        /// </summary>
        public bool Contains(WallRange value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Copy items to an array starting at a certain index
        /// </summary>
        public void CopyTo(WallRange[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Get the index of a specific item
        /// </summary>
        public int IndexOf(WallRange value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Insert an item at a specific index
        /// </summary>
        public void Insert(int index, WallRange value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Remove an item from the collection
        /// </summary>
        public void Remove(WallRange value)
        {
            // OnRemoveComplete already marks the collection dirty, so removal marks it dirty
            // twice.
            List.Remove(value);
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// Triggers before an item is inserted to the collection
        /// </summary>
        protected override void OnInsert(int index, Object value)
        {
            // The parent is attached before the item is stored, so the item is linked even while
            // the insert is still running.
            if (value is WallRange)
                ((IGraphItem)(WallRange)value).AttachParent(this);
            base.OnInsert(index, value);
        }

        /// <summary>
        /// Triggers when collection is cleared
        /// </summary>
        protected override void OnClearComplete()
        {
            ((IGraphItem)this).IsDirty = true;
            base.OnClearComplete();
        }

        /// <summary>
        /// Triggers when an item was removed from the collection
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            ((IGraphItem)this).IsDirty = true;
            base.OnRemoveComplete(index, value);
        }

        internal PlaneWallCollection GetDrawItems(int renderId)
        {
            var items = new PlaneWallCollection();
            foreach (WallRange item in this)
            {
                // Ranges that produce no element are left out, so the result can hold fewer items
                // than the collection.
                var wall = (PlaneWall)item.__nbc07fdc0d074166add6118ab(renderId);
                if (wall != null)
                    items.Add(wall);
            }
            return items;
        }
    }
}
