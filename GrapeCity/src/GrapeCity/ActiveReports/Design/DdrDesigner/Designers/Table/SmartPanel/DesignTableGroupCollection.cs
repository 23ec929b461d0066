namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    using System;
    using GrapeCity.ActiveReports.PageReportModel;
    /// <summary>
    /// Binding-list view of a TableGroupCollection. Each item wraps one real group at the same
    /// index, and every add, remove, clear and move is mirrored to the real collection so the two
    /// stay in step.
    /// </summary>
    internal class DesignTableGroupCollection : System.Collections.CollectionBase, System.ComponentModel.IBindingList
    {
        #region Fields
        // the underlying base group list collection
        private TableGroupCollection _realCollection;
        #endregion

        /// <summary>
        /// Creates a new instance of the DesignTableGroupCollection from a TableGroupCollection.
        /// </summary>
        /// <param name="groups">The underlying TableGroupCollection.</param>
        public DesignTableGroupCollection(
GrapeCity.ActiveReports.PageReportModel.TableGroupCollection groups)
        {
            // The real collection must not be null once the list is edited, because every mutator
            // writes to it. A null argument only skips the initial fill.
            _realCollection = groups;

            // add new groups to the design collection from the real collection
            if (groups != null)
            {
                foreach (var group in groups)
                {
                    // InnerList is used so that filling from existing groups raises no insert
                    // callbacks or ListChanged events.
                    InnerList.Add(CreateDesignWrapper(group));
                }
            }
        }

        /// <summary>
        /// Rebuilds the underlying real collection from the items in the current collection.
        /// </summary>
        private void UpdateRealCollection()
        {
            // Rewrites the whole real collection in the design order. For example, design order B,
            // A, C makes the real collection B, A, C.
            _realCollection.Clear();

            for (var i = 0; i < List.Count; i++)
            {
                _realCollection.Add((TableGroup)this[i]);
            }
        }

        /// <summary>
        /// Create new design wrapper.
        /// </summary>
        /// <param name="group">The underlying real group.</param>
        /// <returns>Returns a new design wrapper.</returns>
        private DesignTableGroup CreateDesignWrapper(
TableGroup group)
        {
            return new DesignTableGroup(group, this);
        }
        #region Methods

        /// <summary>
        /// Adds a table group to the tablegroup collection. The index of the added
        /// table group will be the last one.
        ///</summary>
        /// <param name="value">Group to add to the collection.</param>
        /// <returns>Index position of the added group.</returns>
        public int Add(
DesignTableGroup value)
        {
            // The real collection is added first. List.Add then raises ItemAdded, so listeners see
            // both collections already updated.
            _realCollection.Add((TableGroup)value);

            return List.Add(value);
        }

        /// <summary>
        /// Removes a table group from the tablegroup collection.
        /// </summary>
        /// <param name="value">Table group to remove.</param>
        public void Remove(
DesignTableGroup value)
        {
            // The real group is removed in OnRemove, using the index this item had before removal.
            List.Remove(value);
        }

        /// <summary>
        /// Moves a table group up in the tablegroup collection.
        /// </summary>
        /// <param name="index">Index of the table group to move up.</param>
        public void MoveUp(
int index)
        {
            // Index 0 cannot move up. For example, with 3 items the valid values are 1 and 2.
            if (index <= 0 || index >= Count)
                throw new ArgumentOutOfRangeException(@"index");

            // get the object
            var group = InnerList[index];
            // The remove and reinsert use InnerList, so no ItemDeleted or ItemAdded fires, and the
            // real collection is rebuilt afterwards.
            if (group == null) return;

            // remove from the list
            InnerList.RemoveAt(index);

            // insert..
            InnerList.Insert(index - 1, group);
            UpdateRealCollection();

            // propagate changes..
            var listChanged = ListChanged;
            // Reports the item moving from index to index - 1. For example, moving 2 up raises
            // ItemMoved with new index 1 and old index 2.
            listChanged?.Invoke(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemMoved, index - 1, index));
        }

        /// <summary>
        /// Moves a table group down in the tablegroup collection.
        /// </summary>
        /// <param name="index">Index of the table group to move down.</param>
        public void MoveDown(
int index)
        {
            // The last item cannot move down. For example, with 3 items the valid values are 0 and
            // 1.
            if (index < 0 || index >= Count - 1)
                throw new ArgumentOutOfRangeException(@"index");

            // get the object
            var group = InnerList[index];
            if (group == null) return;

            // remove from the list
            InnerList.RemoveAt(index);

            // insert..
            InnerList.Insert(index + 1, group);
            UpdateRealCollection();

            // propagate changes..
            var listChanged = ListChanged;
            // Reports the item moving from index to index + 1.
            listChanged?.Invoke(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemMoved, index + 1, index));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets a table group from the tablegroup collection.
        /// </summary>
        public DesignTableGroup this[
int index] => List[index] as DesignTableGroup;
        #endregion

        #region Event Handlers
        /// <summary>
        /// This callback will be invoked after the entire collection has been cleared.
        /// </summary>
        /// <remarks>Overrides the OnClear method of the base class.</remarks>
        protected override void OnClear()
        {
            // The real groups are cleared before the design list, so both end empty.
            _realCollection.Clear();
            base.OnClear();
        }

        /// <summary>
        /// This callback will be invoked after the collection has been cleared.
        /// </summary>
        /// <remarks>Overrides the OnClearComplete method of the base class.</remarks>
        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            OnListChanged(System.ComponentModel.ListChangedType.Reset, -1);
        }

        /// <summary>
        /// This callback will be invoked after the item has been removed from the collection.
        /// </summary>
        /// <param name="index">Index of the item's placement.</param>
        /// <param name="value">Value of the item.</param>
        /// <remarks>Overrides the OnRemove method of the base class.</remarks>
        protected override void OnRemove(
int index, 
object value)
        {
            // Runs before the item leaves the design list, and index matches the real collection
            // because the two are kept in the same order.
            _realCollection.RemoveAt(index);
            base.OnRemove(index, value);
        }
        
        /// <summary>
        /// Notifies listeners that the specified table group has changed.
        /// </summary>
        /// <param name="tableGroup">The changed table group.</param>
        internal void NotifyListItemChanged(DesignTableGroup tableGroup)
        {
            // get the index of the notificated item
            var index = InnerList.IndexOf(tableGroup);
            // Items no longer in this list are ignored.
            if (index < 0)
                return;

            // notify about changes
            OnListChanged(System.ComponentModel.ListChangedType.ItemChanged, index, -1);
        }
        #endregion

        #region IBindingList interface implementation (helper functions)
        private void OnListChanged(
System.ComponentModel.ListChangedType changeType, 
int index, 
int newIndex = -1)
        {
            ListChanged?.Invoke(this, new System.ComponentModel.ListChangedEventArgs(changeType, index, newIndex));
        }
        #endregion

        #region IBindingList interface implementation
        /// <summary>
        /// Searching is not supported; this method does nothing.
        /// </summary>
        /// <param name="property">The PropertyDescriptor to add to the indexes used for searching.</param>
        public void AddIndex(
System.ComponentModel.PropertyDescriptor property)
        {
        }

        /// <summary>
        /// Gets a value indicating whether you can add items to the TableGroupCollection.
        /// This property always returns true.
        /// </summary>
        public bool AllowNew => true;

        /// <summary>
        /// This property always returns false.
        /// </summary>
        /// <seealso cref="System.ComponentModel.IBindingList.IsReadOnly"/>
        public bool IsReadOnly => false;

        /// <summary>
        /// Sorting is not supported; this method does nothing.
        /// </summary>
        /// <param name="property">The PropertyDescriptor to sort by.</param>
        /// <param name="direction">One of the ListSortDirection values.</param>
        public void ApplySort(
System.ComponentModel.PropertyDescriptor property, 
System.ComponentModel.ListSortDirection direction)
        {
        }
        
        /// <summary>
        /// Gets the PropertyDescriptor that is being used for sorting.
        /// </summary>
        public System.ComponentModel.PropertyDescriptor SortProperty => null;

        /// <summary>
        /// Searching is not supported; this method always returns 0.
        /// </summary>
        /// <param name="property">The PropertyDescriptor to search.</param>
        /// <param name="key">The value to search for.</param>
        /// <returns>Always 0.</returns>
        public int Find(
System.ComponentModel.PropertyDescriptor property, 
object key)
        {
            // Searching is not supported and 0 is returned for any key, including an empty list.
            return 0;
        }

        /// <summary>
        /// False since sorting is not currently supported.
        /// </summary>
        public bool SupportsSorting => false;

        /// <summary>
        /// False since sorting is not currently supported.
        /// </summary>
        public bool IsSorted => false;

        /// <summary>
        /// This property always returns true.
        /// </summary>
        public bool AllowRemove => true;

        /// <summary>
        /// Gets whether the TableGroupCollection supports searching. This property always returns false.
        /// </summary>
        public bool SupportsSearching => false;

        /// <summary>
        /// Gets the direction of the sort. This property always returns ListSortDirection.Ascending.
        /// </summary>
        public System.ComponentModel.ListSortDirection SortDirection
        {
            get { return System.ComponentModel.ListSortDirection.Ascending; }
        }

        /// <summary>
        /// Event occuring when the collection changes. May be from the 
        /// property grid or the table group designer panel.
        /// </summary>
        public event System.ComponentModel.ListChangedEventHandler ListChanged;

        /// <summary>
        /// True if the collection notifies listeners when it changes.
        /// </summary>
        public bool SupportsChangeNotification => true;

        /// <summary>
        /// Sorting is not supported; this method does nothing.
        /// </summary>
        public void RemoveSort()
        {
        }
        #endregion

        #region CollectionBase overriden methods
        /// <summary>
        /// Adds a new element to the list.
        /// </summary>
        public object AddNew()
        {
            // create a new design table group and add to the inner list
            var designTableGroup = CreateDesignWrapper(new TableGroup());
            // The real collection gets the new group before the design list, mirroring Add. The
            // returned item is already in the list.
            _realCollection.Add((TableGroup)designTableGroup);
            this.List.Add(designTableGroup);
            return designTableGroup;
        }

        /// <summary>
        /// Gets a value indicating whether items can be edited in the list.
        /// </summary>
        public bool AllowEdit => true;

        /// <summary>
        /// Searching is not supported; this method does nothing.
        /// </summary>
        /// <param name="property">The PropertyDescriptor to remove from the property descriptions used for sorting.</param>
        public void RemoveIndex(
System.ComponentModel.PropertyDescriptor property)
        {
        }

        /// <summary>
        /// This callback will be invoked after the item has been set in the collection.
        /// </summary>
        /// <param name="index">Index of the item's placement.</param>
        /// <param name="oldValue">Old value of the item.</param>
        /// <param name="newValue">New value of the item.</param>
        /// <remarks>Overrides the OnSetComplete method of the base class.</remarks>
        protected override void OnSetComplete(
int index, 
object oldValue, 
object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            // Raised after any indexer assignment. The real collection is not updated here.
            OnListChanged(System.ComponentModel.ListChangedType.ItemChanged, index);
        }

        /// <summary>
        /// This callback will be invoked after an item has been inserted into the collection at a given location.
        /// </summary>
        /// <param name="index">Index of the item's placement.</param>
        /// <param name="value">Value of the item.</param>
        /// <remarks>Overrides the OnInsertComplete method of the base class.</remarks>
        protected override void OnInsertComplete(
int index, 
object value)
        {
            base.OnInsertComplete(index, value);
            UpdateRealCollection();
            OnListChanged(System.ComponentModel.ListChangedType.ItemAdded, index);
        }

        /// <summary>
        /// This callback will be invoked after an item has been removed from the collection at a given location.
        /// </summary>
        /// <param name="index">Index of the item's placement.</param>
        /// <param name="value">Value of the item.</param>
        /// <remarks>Overrides the OnRemoveComplete method of the base class.</remarks>
        protected override void OnRemoveComplete(
int index, 
object value)
        {
            base.OnRemoveComplete(index, value);
            OnListChanged(System.ComponentModel.ListChangedType.ItemDeleted, index);
        }
        #endregion
    }
}
