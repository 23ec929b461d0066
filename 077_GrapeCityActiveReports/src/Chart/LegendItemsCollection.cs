using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Collection of <see cref="LegendItem">LegendItem</see> objects.
	/// </summary>
	[Serializable, TypeConverter(typeof(InternalC.StdCollectionTypeConverter)), Editor("GrapeCity.ActiveReports.Chart.Win.Editors.ComponentlessCollectionEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public sealed class LegendItemsCollection : CollectionBase, IGraphItem, ICloneable
	{
		/// <summary>
		/// The owner link is excluded from binary serialization, so a deserialized collection has
		/// no parent until one is attached again.
		/// </summary>
		[NonSerialized]
		internal IGraphItem parent = null;
		#region ICloneable Members
		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		public object Clone()
		{
            // The copy starts unattached; each item is cloned so the copy shares no LegendItem
            // with this collection.
            LegendItemsCollection new_obj = new LegendItemsCollection();
			foreach (LegendItem item in this)
			{
				new_obj.Add((LegendItem)item.Clone());
			}
			return new_obj;
		}
		#endregion
		#region IGraphItem Members
        bool IGraphItem.IsAttachable
		{
			get
			{
				return isAttachable;
			}
			set
			{
				isAttachable = value;
			}
		}
		IGraphItem IGraphItem.Parent
		{
			get
			{
				return parent;
			}
		}
        /// <summary>
        /// When IsAttachable is false the call is ignored and the current parent is kept.
        /// </summary>
        void IGraphItem.AttachParent(IGraphItem parent)
		{
			if (!this.isAttachable)
				return;
			this.parent = parent;
			((IGraphItem)this).IsDirty = true;
		}
        /// <summary>
        /// The getter always reports dirty, so a consumer never sees this collection as up to date.
        /// </summary>
        bool IGraphItem.IsDirty
		{
			get
			{
				return true;
			}
			set
			{
                // Setting dirty only forwards to the parent; clearing it is a no-op because there
                // is no local flag.
                if (value && parent != null)
                    parent.IsDirty = true;
            }
        }
        #endregion

        bool isAttachable = true;

        internal LegendItemsCollection()
        {
        }

        /// <summary>
        /// Creates new instance of <see cref="LegendItemsCollection">LegendItemsCollection</see> and initializes it with the specified array of <see cref="LegendItem">LegendItem</see> objects.
        /// </summary>
        /// <param name="itemsArray">Array of <see cref="LegendItem">LegendItem</see> objects.</param>
        public LegendItemsCollection(LegendItem[] itemsArray)
            : this()
		{
            AddRange(itemsArray);
		}

		#region Properties
		/// <summary>
		/// Gets the number of elements contained in the <see cref="LegendItemsCollection">LegendItemsCollection</see>.
		/// </summary>
		[Browsable(false)]
		public int Count
		{
			get
			{
				return base.Count;
			}
		}
		/// <summary>
		/// Gets or sets the number of elements that the <see cref="LegendItemsCollection">LegendItemsCollection</see> can contain.
		/// </summary>
		[Browsable(false)]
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
		/// Gets or sets the <see cref="LegendItem">Legend item</see> at the specified index.
		/// </summary>
		public LegendItem this[int index]
		{
			get
			{
				return List[index] as LegendItem;
			}
			set
			{
				// The item is stored before it is attached; a null value passes the store and then
				// fails on the cast call.
				List[index] = value;
                ((IGraphItem)value).AttachParent(this);
			}
		}
        /// <summary>
        /// Gets <see cref="LegendItem">Legend item</see> with the specified name.
        /// </summary>
        public LegendItem this[string legendItemName]
        {
            // A linear scan that returns the first item with a matching name; duplicates after it
            // are unreachable, and no match gives null.
            get
            {
                foreach (LegendItem item in List)
                {
                    if (item.Name == legendItemName)
                        return item;
                }
                return null;
            }
        }
		#endregion Properties

		#region Methods
		/// <summary>
		/// Adds a specified <see cref="LegendItem">LegendItem</see> to the collection.
		/// </summary>
		/// <param name="item"><see cref="LegendItem">LegendItem</see> object to add.</param>
		/// <returns>The position into which the new element was inserted.</returns>
		public int Add(LegendItem item)
		{
			// Parent attachment happens in OnInsert, which CollectionBase calls for Add, Insert
			// and AddRange alike.
			return List.Add(item);
		}
		/// <summary>
		/// Adds a specified array of <see cref="LegendItem">LegendItem</see> objects to the collection.
		/// </summary>
		/// <param name="items">An array of <see cref="LegendItem">LegendItem</see> objects to add.</param>
		public void AddRange(LegendItem[] items)
		{
			// A null or empty array adds nothing and raises no error.
			if (items == null || items.Length == 0) 
				return;
			foreach(LegendItem item in items)
			{
				Add(item);
			}
		}
		/// <summary>
		/// Determines whether a specified <see cref="LegendItem">LegendItem</see> object is in the collection.
		/// </summary>
		/// <param name="value"><see cref="LegendItem">LegendItem</see> object to locate in the collection.</param>
		/// <returns>True if the <see cref="LegendItem">LegendItem</see> object is found in the collection; otherwise, false.</returns>
		public bool Contains(LegendItem value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional <see cref="Array">Array</see>, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">One-dimensional <see cref="Array">Array</see> that is the destination of the elements copied from collection.</param>
		/// <param name="index">Zero-based index in array at which copying begins.</param>
		public void CopyTo(LegendItem[] array, int index)
		{
			List.CopyTo(array, index);
		}
		/// <summary>
		/// Returns the zero-based index of the first occurrence of a specified <see cref="LegendItem">LegendItem</see> object within the collection.
		/// </summary>
		/// <param name="value"><see cref="LegendItem">LegendItem</see> object to locate in the collection.</param>
		/// <returns>The zero-based index of the first occurrence of a specified <see cref="LegendItem">LegendItem</see> object found in the collection, if found; otherwise, -1.</returns>
		public int IndexOf(LegendItem value)
		{
			return List.IndexOf(value);
		}
		/// <summary>
		/// Inserts a specified <see cref="LegendItem">LegendItem</see> object into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item"><see cref="LegendItem">LegendItem</see> object to insert.</param>
		public void Insert(int index, LegendItem item)
		{
			List.Insert(index, item);
		}

		/// <summary>
		/// Removes a <see cref="LegendItem">LegendItem</see> object from the collection.
		/// </summary>
		/// <param name="item"><see cref="LegendItem">LegendItem</see> object to remove from the collection.</param>
		public void Remove(LegendItem item)
		{
			// The dirty flag is also raised in OnRemoveComplete, so a removal signals the parent
			// twice.
			List.Remove(item);
			((IGraphItem)this).IsDirty = true;
		}

		#endregion Methods

		#region Events
		/// <summary>
		/// Performs additional custom processes before inserting a new element into the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="item">The value to insert.</param>
		protected override void OnInsert(int index, object item)
		{
            // Items that are not LegendItem are inserted without a parent.
            LegendItem li = item as LegendItem;
            if (li != null)
                ((IGraphItem)li).AttachParent(this);
			base.OnInsert (index, item);
		}
		/// <summary>
		/// Performs additional custom processes when clearing the contents of the collection.
		/// </summary>
		protected override void OnClearComplete()
		{
			((IGraphItem)this).IsDirty = true;
			base.OnClearComplete();
		}
		/// <summary>
		/// Performs additional custom processes after removing an element from the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The value of the element to remove.</param>
		protected override void OnRemoveComplete(int index,object value)
		{
			((IGraphItem)this).IsDirty = true;
			base.OnRemoveComplete(index,value);
		}
		#endregion Events

        /// <summary>
        /// Items whose core object comes back null are skipped, so the result can hold fewer
        /// entries than this collection.
        /// </summary>
        internal GrapeCity.ActiveReports.Chart.Internal.LegendItemCollection getCoreCustomLegendItems(int generation)
		{
            GrapeCity.ActiveReports.Chart.Internal.LegendItemCollection customLegendItems = new GrapeCity.ActiveReports.Chart.Internal.LegendItemCollection();
			foreach (LegendItem item in this)
			{
                GrapeCity.ActiveReports.Chart.Internal.LegendItem2 li = item.getCoreObject(generation);
				if (li != null)
					customLegendItems.Add(li);
			}
			return customLegendItems;
		}
        /// <summary>
        /// Compares this LegendItemsCollection instance to another object. LegendItemsCollection collections are the same if they contain the same number of items.
        /// </summary>
        /// <param name="obj">The Object to compare to.</param>
        /// <returns>true if the obj parameter is an instance of LegendItemsCollection class with the same number of items.</returns>
        public override bool Equals(object obj)
        {
            // Only the counts are compared: two collections with different items but the same size
            // are equal.
            if (obj is LegendItemsCollection)
            {
                LegendItemsCollection item = obj as LegendItemsCollection;
                return Count == item.Count;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns the hash code for this LegendItemsCollection.
        /// </summary>
        /// <returns>The hash code for LegendItemsCollection.</returns>
        public override int GetHashCode()
        {
            // A constant hash keeps Equals and GetHashCode consistent while the collection's
            // contents can change, at the cost of every instance sharing one bucket.
            return 0;
        }
            }
}
