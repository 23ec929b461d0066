/*
 * Keeps a list of designers in step with an underlying list of model items, one designer per item
 * at the same position. Each add, insert, remove or move changes both lists together and renumbers
 * the designer sites, so each site name is the designer's current index as a string. List changes
 * raise ListChanged for data binding. Designers that implement INotifyPropertyChanged are
 * subscribed when added and unsubscribed when removed, so their property edits surface as
 * ItemChanged. The WithNotify methods snapshot the item list before and after a change and pass
 * both to the component-change service. Initialize must run before any other member, because it
 * creates both lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// _collection holds the model items and _designers holds their designers; each mutating method
    /// here changes both at the same index.
    /// </summary>
    internal class DesignCollection<TItem, TDesigner>
        : IList<TDesigner>, IDesignCollectionInternal, IBindingList, IComponentInternal, INotifyingCollection where TDesigner : class, IItemDesigner<TItem>
    {
        /// <summary>
        /// Null until Initialize runs, so Count, Insert and the other list members fail before
        /// then.
        /// </summary>
        private IList<TItem> _collection;

        //Designers
        private IList<TDesigner> _designers;

        public DesignCollection()
        {
            SyncRoot = new object();
        }

        public ISite Site { get; set; }
        public virtual bool SkipComponentChanged => false;

        public void Initialize(IList<TItem> collection)
        {
            Initialize(collection, false);
        }

        /// <summary>
        /// Throws on a null list and rebuilds both lists from it. When notifyListChanged is true,
        /// it raises one ItemAdded per item carrying the model item rather than the designer, with
        /// the index from IndexOf(item); if an item appears twice, both events report the first
        /// position.
        /// </summary>
        public void Initialize(IList<TItem> collection, bool notifyListChanged)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            _collection = collection;
            _designers = new List<TDesigner>();

            foreach (var item in collection)
            {
                var designer = CreateDesigner(item);
                // The site name is the count taken before the Add, so the first designer gets "0"
                // and the second "1". The lambda reads Site each time it is called, so a later
                // change to this collection's Site is still seen.
                designer.Site = new ItemSite(() => Site, designer, _designers.Count.ToString(CultureInfo.InvariantCulture));
                _designers.Add(designer);
                // Subscribes directly instead of going through OnListChanged, so no ItemAdded
                // event fires here unless notifyListChanged asks for one.
                if (designer is INotifyPropertyChanged propertyChanged) propertyChanged.PropertyChanged += OnItemPropertyChanged;
                if (notifyListChanged)
                {
                    ListChanged?.Invoke(this, new ListChangedEventArgsWithItem<TItem>(ListChangedType.ItemAdded, collection.IndexOf(item), item));
                }
            }
        }

        /// <summary>
        /// The default needs a public parameterless constructor on the given type; AddNew supplies
        /// the first entry of ItemTypes.
        /// </summary>
        protected virtual TItem CreateItem(Type type)
        {
            return (TItem)Activator.CreateInstance(type);
        }

        public virtual TDesigner CreateDesigner(TItem item)
        {
            // Looks for a public constructor that takes exactly one TItem, and throws if TDesigner
            // lacks one; subclasses can override this to build designers another way.
            var constructorInfo = typeof(TDesigner).GetConstructor(new[] { typeof(TItem) });
            if (constructorInfo == null)
            {
                throw new InvalidOperationException("Cannot create designer since no appropriate constructor.");
            }

            return (TDesigner)constructorInfo.Invoke(new object[] { item });
        }

        /// <summary>
        /// Walks by index through the indexer and rechecks Count on each step, so removals during
        /// enumeration shorten the walk instead of throwing.
        /// </summary>
        public IEnumerator<TDesigner> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
                yield return this[i];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The site gets the target index before the lists change, and the designer's Component
        /// goes into the model list at the same index. For example, inserting at 1 among designers
        /// named "0", "1", "2" names the new one "1" and renames the later ones "2" and "3".
        /// </summary>
        public void Insert(int index, TDesigner item)
        {
            item.Site = new ItemSite(() => Site, item, index.ToString(CultureInfo.InvariantCulture));
            _collection.Insert(index, item.Component);
            _designers.Insert(index, item);

            // Starts after the inserted designer, which already carries its name.
            for (int i = index + 1; i < _designers.Count; i++)
            {
                _designers[i].Site.Name = i.ToString(CultureInfo.InvariantCulture);
            }

            OnListChanged(ListChangedType.ItemAdded, index, item);
        }

        /// <summary>
        /// Insert and RemoveAt both route through here, so subscription to a designer's
        /// PropertyChanged is added and removed in one place; the event carries the designer, not
        /// the model item.
        /// </summary>
        protected void OnListChanged(ListChangedType type, int index, TDesigner item)
        {
            if (item is INotifyPropertyChanged propertyChanged)
            {
                if (type == ListChangedType.ItemAdded)
                {
                    propertyChanged.PropertyChanged += OnItemPropertyChanged;
                }
                else if (type == ListChangedType.ItemDeleted)
                {
                    propertyChanged.PropertyChanged -= OnItemPropertyChanged;
                }
            }

            ListChanged?.Invoke(this, new ListChangedEventArgsWithItem<TDesigner>(type, index, item));
        }

        /// <summary>
        /// The index is looked up again on each event, so it stays correct after moves and
        /// removals.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnListChanged(ListChangedType.ItemChanged, IndexOf((TDesigner)sender), (TDesigner)sender);
        }

        /// <summary>
        /// The site is cleared before removal. Renumbering starts at index because the next
        /// designer shifts into that slot; removing index 0 from "0", "1", "2" renames the rest to
        /// "0" and "1".
        /// </summary>
        public void RemoveAt(int index)
        {
            var designer = _designers[index];
            designer.Site = null;
            _designers.RemoveAt(index);
            _collection.RemoveAt(index);
            for (int i = index; i < _designers.Count; i++)
            {
                _designers[i].Site.Name = i.ToString(CultureInfo.InvariantCulture);
            }

            OnListChanged(ListChangedType.ItemDeleted, index, designer);
        }

        public void Add(TDesigner item)
        {
            Insert(_designers.Count, item);
        }

        public bool Remove(TDesigner item)
        {
            var index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }

            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Removes from the end so no later designers need renumbering, and each removal raises its
        /// own ItemDeleted. Designers are not disposed here, unlike in DestroyInstance.
        /// </summary>
        public void Clear()
        {
            for (var i = Count - 1; i >= 0; i--)
            {
                RemoveAt(i);
            }
        }

        public bool Contains(TDesigner item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Copying stops at the end of the target array, so a short array receives a partial copy
        /// instead of raising an exception.
        /// </summary>
        public void CopyTo(TDesigner[] array, int arrayIndex)
        {
            for (int i = 0, j = arrayIndex; i < Count && j < array.Length; i++, j++)
            {
                array[j] = this[i];
            }
        }

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            if (array.Length == 0)
                return;

            for (int i = 0, j = index; i < Count && j < array.Length; i++, j++)
            {
                array.SetValue(this[i], j);
            }
        }

        public int Count => _designers.Count;

        public object SyncRoot { get; private set; }

        public bool IsSynchronized { get { return false; } }

        public int IndexOf(TDesigner item)
        {
            return _designers.IndexOf(item);
        }

        public TDesigner this[int index]
        {
            get { return _designers[index]; }
            // Replacing an element is not supported, so the non-generic IList setter below also
            // throws after its cast.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Builds a new item of the first ItemTypes entry and its designer, then appends them,
        /// which raises ItemAdded.
        /// </summary>
        public TDesigner AddNew()
        {
            var index = Count;
            var item = CreateItem(ItemTypes[0]);
            var designer = CreateDesigner(item);
            Insert(index, designer);

            return designer;
        }

        public void AddRange(IEnumerable<TItem> items)
        {
            foreach (var item in items)
            {
                Add(CreateDesigner(item));
            }
        }

        public TDesigner CreateInstance(Type itemType)
        {
            return CreateDesigner(CreateItem(itemType));
        }

        /// <summary>
        /// The valid range is 0 to Count-2, because the last element cannot move down. With Count
        /// 3, MoveDown(1) swaps positions 1 and 2 in both lists, renames both sites and raises
        /// ItemMoved with new index 2 and old index 1. The event is raised directly, so
        /// PropertyChanged subscriptions are left as they are.
        /// </summary>
        public void MoveDown(int index)
        {
            if (index < 0 || index >= Count - 1)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            var designer = _designers[index];
            _designers.RemoveAt(index);
            _designers.Insert(index + 1, designer);
            _designers[index].Site.Name = index.ToString(CultureInfo.InvariantCulture);
            _designers[index + 1].Site.Name = (index + 1).ToString(CultureInfo.InvariantCulture);
            var item = designer.Component;
            _collection.RemoveAt(index);
            _collection.Insert(index + 1, item);

            ListChanged?.Invoke(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemMoved, index + 1, index, designer));
        }

        /// <summary>
        /// The designer argument only passes through to the notify wrapper; the move itself uses
        /// index alone.
        /// </summary>
        public void MoveDownWithNotify(TDesigner designer, int index)
        {
            UpdateWithNotify(designer, d => MoveDown(index));
        }

        public void MoveUpWithNotify(TDesigner designer, int index)
        {
            UpdateWithNotify(designer, d => MoveUp(index));
        }

        /// <summary>
        /// The valid range is 1 to Count-1, because the first element cannot move up; otherwise it
        /// works like MoveDown in the other direction.
        /// </summary>
        public void MoveUp(int index)
        {
            if (index <= 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            var designer = _designers[index];
            _designers.RemoveAt(index);
            _designers.Insert(index - 1, designer);
            _designers[index - 1].Site.Name = (index - 1).ToString(CultureInfo.InvariantCulture);
            _designers[index].Site.Name = index.ToString(CultureInfo.InvariantCulture);
            var item = designer.Component;
            _collection.RemoveAt(index);
            _collection.Insert(index - 1, item);

            ListChanged?.Invoke(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemMoved, index - 1, index, designer));
        }

        object IDesignCollectionInternal.CreateInstance(Type itemType)
        {
            return CreateDesigner(CreateItem(itemType));
        }

        /// <summary>
        /// Removes the designer from both lists, which raises ItemDeleted, and then disposes it.
        /// The cast throws if the instance is not a TDesigner.
        /// </summary>
        public virtual void DestroyInstance(object instance)
        {
            var designer = (TDesigner)instance;
            Remove(designer);
            designer.Dispose();
        }

        public virtual Type[] ItemTypes => new[] { typeof(TItem) };

        public virtual bool CanRemove(object value)
        {
            return true;
        }

        /// <summary>
        /// Returned as an array copy, so callers do not see later changes to the collection.
        /// </summary>
        IEnumerable<object> IDesignCollectionInternal.Components => _collection.Cast<object>().ToArray();

        public string Title { get; set; }

        /// <summary>
        /// Add always appends, so the new element's index is Count-1.
        /// </summary>
        int System.Collections.IList.Add(object value)
        {
            Add((TDesigner)value);
            return Count - 1;
        }

        bool System.Collections.IList.Contains(object value)
        {
            return Contains((TDesigner)value);
        }

        int System.Collections.IList.IndexOf(object value)
        {
            return IndexOf((TDesigner)value);
        }

        void System.Collections.IList.Insert(int index, object value)
        {
            Insert(index, (TDesigner)value);
        }

        void System.Collections.IList.Remove(object value)
        {
            Remove((TDesigner)value);
        }

        object System.Collections.IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (TDesigner)value;
            }
        }

        public virtual bool IsReadOnly { get { return false; } }

        bool System.Collections.IList.IsFixedSize
        {
            get
            {
                return false;
            }
        }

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

        bool IBindingList.AllowNew => true;

        bool IBindingList.AllowEdit => true;

        bool IBindingList.AllowRemove => true;

        bool IBindingList.SupportsChangeNotification => true;

        bool IBindingList.SupportsSearching => false;

        bool IBindingList.SupportsSorting => false;

        bool IBindingList.IsSorted => false;

        PropertyDescriptor IBindingList.SortProperty => null;

        ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;

        public event ListChangedEventHandler ListChanged;

        /// <summary>
        /// The designer argument is unused by Clear. The whole clear produces a single
        /// component-change notification with the old items and an empty new value.
        /// </summary>
        public void ClearWithNotify()
        {
            UpdateWithNotify(default(TDesigner), _ => Clear());
        }

        public void AddRangeWithNotify(IEnumerable<TItem> items)
        {
            UpdateWithNotify(default(TDesigner), _ =>
            {
                foreach (var item in items)
                {
                    Add(CreateDesigner(item));
                }
            });
        }

        public bool CanAdd => !IsReadOnly;

        /// <summary>
        /// Returns null without changing anything when IsReadOnly is true; otherwise it returns the
        /// designer created by AddNew.
        /// </summary>
        public TDesigner? AddWithNotify()
        {
            if (!CanAdd)
                return null;

            return UpdateWithNotify(AddNew);
        }

        /// <summary>
        /// The null check comes before the CanAdd check, so a null designer throws even on a
        /// read-only collection.
        /// </summary>
        public void AddWithNotify(TDesigner designer)
        {
            if (designer == null)
                throw new ArgumentNullException(nameof(designer));

            if (!CanAdd)
                return;

            UpdateWithNotify(designer, d => Add(d));
        }

        public void InsertWithNotify(int index, TDesigner designer)
        {
            if (designer == null)
                throw new ArgumentNullException(nameof(designer));

            UpdateWithNotify(designer, d => Insert(index, d));
        }

        public void RemoveWithNotify(TDesigner designer)
        {
            UpdateWithNotify(designer, d => Remove(d));
        }

        /// <summary>
        /// The old value is taken before Clear, so it holds every previous item, and the whole
        /// replacement produces one notification. The items are enumerated only after Clear, so a
        /// lazy sequence sees the collection already empty; the TItem overload below passes such a
        /// lazy Select, which creates each designer as Add pulls it.
        /// </summary>
        public void ReplaceAllWithNotify(IEnumerable<TDesigner> items)
        {
            var oldValue = _collection.Cast<object>().ToArray();

            Clear();
            foreach (var item in items)
            {
                Add(item);
            }

            NotifyChanged(oldValue, _collection.Cast<object>().ToArray());
        }

        public void ReplaceAllWithNotify(IEnumerable<TItem> items)
        {
            ReplaceAllWithNotify(items.Select(i => CreateDesigner(i)));
        }

        /// <summary>
        /// Both snapshots are copied to arrays, so the action cannot change the old value that gets
        /// reported.
        /// </summary>
        private void UpdateWithNotify(TDesigner? designer, Action<TDesigner?> action)
        {
            var oldValue = _collection.Cast<object>().ToArray();
            action(designer);
            var newValue = _collection.Cast<object>().ToArray();
            NotifyChanged(oldValue, newValue);
        }

        private TDesigner? UpdateWithNotify(Func<TDesigner?> action)
        {
            var oldValue = _collection.Cast<object>().ToArray();
            var created = action.Invoke();
            var newValue = _collection.Cast<object>().ToArray();
            NotifyChanged(oldValue, newValue);

            return created;
        }

        /// <summary>
        /// Reports only when this collection's Site is an ItemSite with a non-null Property and the
        /// site provides IComponentChangeService; otherwise the change goes unreported.
        /// </summary>
        private void NotifyChanged(IEnumerable oldValue, IEnumerable? newValue)
        {
            if (Site is not ItemSite { Property: { } property })
            {
                return;
            }

            if (Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService componentChangedService)
            {
                // Report that the component was changed
                componentChangedService.OnComponentChanged(this, property, oldValue, newValue);
            }
        }

        void INotifyingCollection.AddWithNotify(object designer)
        {
            AddWithNotify((TDesigner)designer);
        }

        void INotifyingCollection.RemoveWithNotify(object designer)
        {
            RemoveWithNotify((TDesigner)designer);
        }

        /// <summary>
        /// Each entry is cast to TItem, so passing designers here fails while the items are
        /// enumerated.
        /// </summary>
        void INotifyingCollection.ReplaceAllWithNotify(System.Collections.IEnumerable items)
        {
            ReplaceAllWithNotify(items.Cast<TItem>());
        }

        /// <summary>
        /// Returns the type name of TItem followed by the lowest counter from 1 that no designer's
        /// name already uses, compared without regard to case. With item type Field and existing
        /// names "field1" and "Field2", it returns "Field3".
        /// </summary>
        protected string GetNextName(Func<TDesigner, String> getName)
        {
            string name;
            var baseName = typeof(TItem).Name;
            var i = 1;
            do
            {
                name = $"{baseName}{i++}";
            } while (this.Any(x => string.Equals(name, getName.Invoke(x), StringComparison.InvariantCultureIgnoreCase)));

            return name;
        }

    }

    /// <summary>
    /// Extends the standard list-change arguments with the affected element; each constructor
    /// forwards its arguments to the matching base constructor.
    /// </summary>
    internal class ListChangedEventArgsWithItem<T> : ListChangedEventArgs
    {
        public ListChangedEventArgsWithItem(ListChangedType listChangedType, int newIndex, T item) : base(listChangedType, newIndex)
        {
            Item = item;
        }
        public ListChangedEventArgsWithItem(ListChangedType listChangedType, int newIndex, PropertyDescriptor propDesc, T item) : base(listChangedType, newIndex, propDesc)
        {
            Item = item;
        }
        public ListChangedEventArgsWithItem(ListChangedType listChangedType, PropertyDescriptor propDesc, T item) : base(listChangedType, propDesc)
        {
            Item = item;
        }
        public ListChangedEventArgsWithItem(ListChangedType listChangedType, int newIndex, int oldIndex, T item) : base(listChangedType, newIndex, oldIndex)
        {
            Item = item;
        }

        public T Item { get; private set; }
    }
}
