using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Keeps a list of designers in step with the underlying item list: every change is applied to
    /// both lists at the same index, and each sited designer's Site.Name is its index.
    /// </summary>
    internal class HostedDesignCollection<TItem, TDesigner> : IList<TDesigner>, IDesignCollectionInternal,
        IBindingList, IList, IComponentInternal, INotifyingCollection
        where TDesigner : class, IItemDesigner<TItem>
    {
        private IList<TItem> _collection;
        private IList<TDesigner> _designers;
        private string _prefix;

        public HostedDesignCollection()
        {
            SyncRoot = new object();
        }

        public HostedDesignCollection(string prefix) : this()
        {
            _prefix = prefix;
        }

        public ISite Site { get; set; }

        /// <summary>
        /// The collection editor's caption (as DesignCollection holds it); null leaves the editor's own.
        /// </summary>
        public string Title { get; set; }

        public virtual bool SkipComponentChanged => false;

        public void Initialize(IList<TItem> collection)
        {
            Initialize(collection, false);
        }

        /// <summary>
        /// Replaces both lists; with notify set, one ItemAdded per item is raised as designers are
        /// built.
        /// </summary>
        public void Initialize(IList<TItem> collection, bool notify)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            _collection = collection;
            _designers = new List<TDesigner>();

            foreach (TItem component in collection)
            {
                TDesigner designer = CreateDesigner(component);
                _designers.Add(designer);

                if (notify)
                {
                    // IndexOf returns the first match, so duplicate items all report the first
                    // one's index.
                    ListChanged?.Invoke(this, new ListChangedEventArgsWithItem<TItem>(ListChangedType.ItemAdded, collection.IndexOf(component), component));
                }
            }
        }
        protected virtual TItem CreateItem(Type itemType)
        {
            return (TItem)Activator.CreateInstance(itemType);
        }

        /// <summary>
        /// TDesigner must have a public constructor taking a single TItem, otherwise this throws.
        /// </summary>
        public virtual TDesigner CreateDesigner(TItem component)
        {
            var constructor = typeof(TDesigner).GetConstructor(new[] { typeof(TItem) });
            if (constructor == null)
                throw new InvalidOperationException("Cannot create designer since no appropriate constructor.");
            return (TDesigner)constructor.Invoke(new object[] { component });
        }

        public IEnumerator<TDesigner> GetEnumerator()
        {
            for (int i = 0; i < Count; ++i)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Insert(int index, TDesigner item)
        {
            // we need to prepare the designer we're about to add appropriately
            // because it was initially not created with a site
            if (item.Site == null)
            {
                var host = Site.GetService(typeof(IDesignerHost)) as DesignerHost2;
                // The prefix joins the site name, with dots turned into underscores, to the count
                // before insertion, e.g. "chart.series" with 2 designers gives "chart_series2".
                string prefix = Site.Name.Replace(".", "_") + _designers.Count.ToString(CultureInfo.InvariantCulture);

                // use 'IDesignerHost' to assign a site and name to the designer
                host.Add(item, prefix);
            }

            // The item list is updated before the designer list, so both must accept the same
            // index.
            _collection.Insert(index, item.Component);
            _designers.Insert(index, item);

            // If we have inserted somewhere in middle, need to rename following designers (since their Site.Name equals to their Index).
            for (int i = index + 1; i < _designers.Count; i++)
            {
                _designers[i].Site.Name = i.ToString(CultureInfo.InvariantCulture);
            }

            // notify subscribers wishing to listen for when items are added to us
            if (ListChanged != null)
                ListChanged(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemAdded, index, item));
        }

        public void RemoveAt(int index)
        {
            TDesigner designer = _designers[index];
            // remove the designer
            // need to do this first before destroying or it's site will be nulled out
            _designers.RemoveAt(index);

            // need to destroy this designer in the host (if it's in one)
            if (designer.Site != null)
            {
                var host = designer.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                // The host is assumed to be present whenever the designer has a site.
                host.DestroyComponent(designer);
            }

            _collection.RemoveAt(index);

            // If we have removed from middle, need to rename following designers (since their Site.Name equals to their Index).
            for (int i = index; i < _designers.Count; i++)
            {
                _designers[i].Site.Name = i.ToString(CultureInfo.InvariantCulture);
            }

            // notify any subscribers wishing to listen when item removed
            if (ListChanged != null)
                ListChanged(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemDeleted, index, designer));
        }

        public void Add(TDesigner item)
        {
            this.Insert(_designers.Count, item);
        }

        public bool Remove(TDesigner item)
        {
            int index = IndexOf(item);
            if (index < 0)
                return false;

            RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            // Removes from the end so the indexes still to be removed stay valid and no renaming
            // is needed.
            for (int i = this.Count - 1; i >= 0; --i)
                RemoveAt(i);
        }

        public bool Contains(TDesigner item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(TDesigner[] array, int arrayIndex)
        {
            // Stops quietly at the end of the array instead of throwing when it is too small.
            for (int i = 0, j = arrayIndex; i < this.Count && j < array.Length; i++, j++)
                array[j] = this[i];
        }

        void ICollection.CopyTo(Array array, int index)
        {
            if (array.Length == 0) return;
            for (int i = 0, j = index; i < this.Count && j < array.Length; i++, j++)
                array.SetValue(this[i], j);
        }

        public int Count
        {
            get { return _designers.Count; }
        }

        public object SyncRoot { get; private set; }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public int IndexOf(TDesigner item)
        {
            return _designers.IndexOf(item);
        }

        public TDesigner this[int index]
        {
            get { return _designers[index]; }
            // Replacing in place is not supported; use RemoveAt followed by Insert.
            set { throw new NotSupportedException(); }
        }

        public TDesigner AddNew()
        {
            // get the count before we add a new item
            // since the index of the new item will
            // be equal to the pre-add count
            int index = Count;

            // Always creates the first of ItemTypes; derived classes control the type through that
            // list.
            TItem newItem = CreateItem(ItemTypes[0]);
            TDesigner newDesigner = CreateDesigner(newItem);

            Insert(index, newDesigner);

            return newDesigner;
        }

        /// <summary>
        /// Adds the items in <paramref name="items"/> to the end of this collection
        /// </summary>
        /// <param name="items">the collection of items to add</param>
        public void AddRange(IEnumerable<TItem> items)
        {
            foreach (TItem item in items)
                Add(CreateDesigner(item));
        }

        public TDesigner CreateInstance(Type itemType)
        {
            return CreateDesigner(CreateItem(itemType));
        }

        public void MoveDown(int index)
        {
            // The last index cannot move down, so the valid range is 0 to Count-2.
            if (index < 0 || index >= Count - 1)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            TDesigner designer = _designers[index];
            _designers.RemoveAt(index);
            _designers.Insert(index + 1, designer);

            TItem component = designer.Component;
            _collection.RemoveAt(index);
            _collection.Insert(index + 1, component);

            // ItemMoved carries the new index first and the old index second.
            ListChanged?.Invoke(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemMoved, index + 1, index, designer));

        }
        public void MoveUp(int index)
        {
            // The first index cannot move up, so the valid range is 1 to Count-1.
            if (index <= 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            TDesigner designer = _designers[index];
            _designers.RemoveAt(index);
            _designers.Insert(index - 1, designer);

            TItem component = designer.Component;
            _collection.RemoveAt(index);
            _collection.Insert(index - 1, component);

            ListChanged?.Invoke(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemMoved, index - 1, index, designer));

        }

        public virtual void StartEdit()
        {
        }

        public virtual void EndEdit(bool allowResume)
        {
        }

        #region IDesignCollectionInternal implementation

        object IDesignCollectionInternal.CreateInstance(Type itemType)
        {
            return CreateDesigner(CreateItem(itemType));
        }

        /// <summary>
        ///  this method must be overridden in derived classes if
        ///  CanRemove is overridden and may return true for some components.
        /// </summary>
        virtual public void DestroyInstance(object instance)
        {
            // Throws InvalidCastException when instance is not a TDesigner; Remove does nothing
            // when it is absent, but Dispose is still called.
            TDesigner designer = (TDesigner)instance;
            Remove(designer);
            designer.Dispose();
        }

        /// <summary>
        ///  Indicates to the hosting form the types of collection items that may be added.
        ///  This returns a list of Types that describe the base class types of items that
        ///  may be added to the collection.  It is not necessarily the case that all
        ///  of these types can be instanciated.  Sub classes override this method to return
        ///  data specific to their type.
        /// </summary>
        virtual public Type[] ItemTypes
        {
            get { return new Type[] { typeof(TItem) }; }
        }

        /// <summary>
        ///  Determines if a component can be removed from a collection.
        ///  Collections that represent properties on components cannot remove their values, since
        ///  they are actually an aggregation of component that also has other properties.  However,
        ///  other collections (form Controls) can remove their items since they represent the
        ///  only link to the item.
        /// </summary>
        virtual public bool CanRemove(object instance)
        {
            return true;
        }

        /// <summary>
        ///  Indicates to the hosting form the components contained in the collection.
        ///  This should return a list of components that are members of the collection.
        ///  Each component in this list should be sited.
        /// </summary>
        IEnumerable<object> IDesignCollectionInternal.Components => _collection.Cast<object>().ToArray();

        /// <summary>
        /// Gets the item prefix. This is used when naming newly-added instances.
        /// </summary>
        string IDesignCollectionInternal.Prefix => _prefix;

        #endregion

        #region IList implementation

        int IList.Add(object value)
        {
            Add((TDesigner)value);
            // Assumes Add always appends, so the new item is the last one.
            return Count - 1;
        }

        bool IList.Contains(object value)
        {
            return Contains((TDesigner)value);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((TDesigner)value);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (TDesigner)value);
        }

        void IList.Remove(object value)
        {
            Remove((TDesigner)value);
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            // Always throws, because the typed indexer does not support set.
            set { this[index] = (TDesigner)value; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        #endregion

        #region IBindingList members

        object IBindingList.AddNew()
        {
            return AddNew();
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
        }

        /// <summary>
        /// Searching is not supported; SupportsSearching reports false.
        /// </summary>
        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            return 0;
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.RemoveSort()
        {
        }

        bool IBindingList.AllowNew
        {
            get { return true; }
        }

        bool IBindingList.AllowEdit
        {
            get { return true; }
        }

        bool IBindingList.AllowRemove
        {
            get { return true; }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return false; }
        }

        bool IBindingList.IsSorted
        {
            get { return false; }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { return null; }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { return ListSortDirection.Ascending; }
        }

        public event ListChangedEventHandler ListChanged;

        #endregion

        #region INotifyingCollection implementations

        public void ClearWithNotify()
        {
            UpdateWithNotify(null, a => Clear());
        }

        public void AddRangeWithNotify(IEnumerable<TItem> items)
        {
            UpdateWithNotify(null, a =>
            {
                foreach (TItem item in items)
                {
                    Add(CreateDesigner(item));
                }
            });
        }

        public void AddWithNotify()
        {
            UpdateWithNotify(null, a =>
            {
                AddNew();
            });
        }

        public void AddWithNotify(TDesigner designer)
        {
            if (designer == null)
            {
                throw new ArgumentNullException(nameof(designer));
            }
            UpdateWithNotify(designer, a => Add(a));
        }

        public void InsertWithNotify(int index, TDesigner designer)
        {
            if (designer == null)
            {
                throw new ArgumentNullException(nameof(designer));
            }
            UpdateWithNotify(designer, a => Insert(index, a));
        }

        public void RemoveWithNotify(TDesigner designer)
        {
            UpdateWithNotify(designer, a => Remove(a));
        }

        /// <summary>
        /// Unlike the other WithNotify methods, this one changes the lists even when the site has
        /// no property; only the change notification depends on it.
        /// </summary>
        public void ReplaceAllWithNotify(IEnumerable<TDesigner> designers)
        {
            var before = _collection.Cast<object>().ToArray();
            Clear();
            foreach (TDesigner designer in designers)
            {
                Add(designer);
            }
            var after = _collection.Cast<object>().ToArray();
            NotifyChanged(before, after);
        }

        public void ReplaceAllWithNotify(IEnumerable<TItem> items)
        {
            // The designer sequence is lazy, so each designer is created as it is added, after
            // Clear.
            ReplaceAllWithNotify(items.Select(a => CreateDesigner(a)));
        }

        /// <summary>
        /// Without an ItemSite that has a property, the update itself is skipped, not just the
        /// notification. The before and after snapshots are arrays, so they do not follow later
        /// changes.
        /// </summary>
        private void UpdateWithNotify(TDesigner designer, Action<TDesigner> update)
        {
            PropertyDescriptor prop = (Site as ItemSite)?.Property;
            if (prop == null)
                return;

            var before = _collection.Cast<object>().ToArray();
            update.Invoke(designer);
            var after = _collection.Cast<object>().ToArray();
            NotifyChanged(before, after);
        }

        private void NotifyChanged(IEnumerable before, IEnumerable after)
        {
            PropertyDescriptor prop = (Site as ItemSite)?.Property;
            if (prop == null)
                return;

            IComponentChangeService componentChangeService = Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            componentChangeService?.OnComponentChanged(this, prop, before, after);
        }

        void INotifyingCollection.AddWithNotify(object designer)
        {
            AddWithNotify((TDesigner)designer);
        }

        void INotifyingCollection.RemoveWithNotify(object designer)
        {
            RemoveWithNotify((TDesigner)designer);
        }

        void INotifyingCollection.ReplaceAllWithNotify(IEnumerable designers)
        {
            // The untyped overload treats its elements as items, not designers, and wraps each one
            // in a new designer.
            ReplaceAllWithNotify(designers.Cast<TItem>());
        }

        #endregion

        /// <summary>
        /// Gets a new name for a sub-control.
        /// </summary>
        /// <param name="getName">a function that gets the name of each sub-control</param>
        /// <returns>a new unique name</returns>
        protected string GetNextName(Func<TDesigner, string> getName)
        {
            // names will have the form {item-type-name}{number}
            // where {number} increases until we find a form that isn't currently taken
            string name;
            var baseName = typeof(TItem).Name;
            var number = 1;

            do
            {
                name = baseName + number++;

            } while (this.Any(designer => string.Equals(name, getName(designer), StringComparison.InvariantCultureIgnoreCase)));

            return name;
        }
    }
}
