/*
 * Keeps a list of report items alongside a parallel list of designers that wrap them, and presents
 * the designers as an editable, bindable list for design-time tools. Initialize builds one
 * designer per item. After that, every insert, removal and move changes both lists at the same
 * index and renames each affected designer's site to its new position. Changes are raised through
 * ListChanged. The WithNotify variants also snapshot the item list before and after the edit and
 * report both to the component change service. ListChangedEventArgsWithItem carries the affected
 * object along with the usual list-change data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Initialize must run before any other member, because both backing lists stay null until
	/// then. Designer i always wraps item i, which is why every mutator touches both lists.
	/// </summary>
	class DesignCollection<TItem, TDesigner> : IList<TDesigner>, IDesignCollectionInternal, IBindingList, IComponentInternal, INotifyingCollection
		where TDesigner : class, IItemDesigner<TItem>
	{
		private IList<TItem> _collection;
		private IList<TDesigner> _designers;

		public DesignCollection()
		{
			SyncRoot = new object();
		}

		public DesignCollection(string prefix)
			: this()
		{
			_prefix = prefix;
		}

		/// <summary>
		/// Exposed only through IDesignCollectionInternal.Prefix, and null when the parameterless
		/// constructor is used.
		/// </summary>
		private string _prefix;

		public ISite Site { get; set; }

		public virtual bool SkipComponentChanged { get { return false; } }

		public void Initialize(IList<TItem> collection)
		{
			Initialize(collection, false);
		}

		/// <summary>
		/// Replaces both lists outright. With notify set, ItemAdded is raised once per item,
		/// carrying the item rather than its designer. Its index comes from IndexOf, so a duplicate
		/// item reports the index of its first occurrence.
		/// </summary>
		public void Initialize(IList<TItem> collection, bool notify)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");

			_collection = collection;
			_designers = new List<TDesigner>();

			foreach (var item in collection)
			{
				var designer = CreateDesigner(item);
				// Sites are named by position, "0", "1" and so on, because Count is read before
				// the Add. The lambda lets the item site read this collection's Site later rather
				// than capturing its current value.
				designer.Site = new ItemSite(() => Site, designer, _designers.Count.ToString(CultureInfo.InvariantCulture));
				_designers.Add(designer);
				if (notify)
				{
					if (ListChanged != null)
						ListChanged(this, new ListChangedEventArgsWithItem<TItem>(ListChangedType.ItemAdded, collection.IndexOf(item), item));
				}
			}
		}

		protected virtual TItem CreateItem(Type type)
		{
			return (TItem)Activator.CreateInstance(type);
		}

		/// <summary>
		/// Reflection looks for a public constructor taking exactly one TItem. The method is
		/// virtual, so a derived collection can build designers another way.
		/// </summary>
		public virtual TDesigner CreateDesigner(TItem item)
		{
			var constructor = typeof(TDesigner).GetConstructor(new[] { typeof(TItem) });
			if (constructor == null)
				throw new InvalidOperationException("Cannot create designer since no appropriate constructor.");
			return (TDesigner)constructor.Invoke(new object[] { item });
		}

		/// <summary>
		/// Iterates by index through the indexer and rereads Count on each step, so removals made
		/// during the loop shorten it instead of throwing.
		/// </summary>
		public IEnumerator<TDesigner> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// The designer's Component goes into the item list at the same index, and every later
		/// designer is renamed to match its new position. For example, inserting at 1 in a
		/// three-element list renames the old entries 1 and 2 to "2" and "3".
		/// </summary>
		public void Insert(int index, TDesigner item)
		{
			item.Site = new ItemSite(() => Site, item, index.ToString(CultureInfo.InvariantCulture));

			_collection.Insert(index, item.Component);
			_designers.Insert(index, item);
			for (int i = index + 1; i < _designers.Count; i++)
			{
				_designers[i].Site.Name = i.ToString(CultureInfo.InvariantCulture);
			}

			OnListChanged(ListChangedType.ItemAdded, index, item);
		}

		/// <summary>
		/// Subscribes to an added designer's PropertyChanged so that later property edits surface
		/// as ItemChanged events, and unsubscribes on ItemDeleted, before raising ListChanged with
		/// the designer attached.
		/// </summary>
		protected void OnListChanged(ListChangedType type, int index, TDesigner item)
		{
			var notifyPropertyChanged = item as INotifyPropertyChanged;

			if (notifyPropertyChanged != null)
			{
				if (type == ListChangedType.ItemAdded)
					notifyPropertyChanged.PropertyChanged += OnItemPropertyChanged;
				else if (type == ListChangedType.ItemDeleted)
					notifyPropertyChanged.PropertyChanged -= OnItemPropertyChanged;
			}

			var listChanged = ListChanged;
			if (listChanged != null)
				listChanged(this, new ListChangedEventArgsWithItem<TDesigner>(type, index, item));
		}

		/// <summary>
		/// The index is looked up when the event fires, so it reflects any moves made since the
		/// designer was added.
		/// </summary>
		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnListChanged(ListChangedType.ItemChanged, IndexOf((TDesigner)sender), (TDesigner)sender);
		}

		/// <summary>
		/// Clears the removed designer's site first, then shifts the names of every designer from
		/// index onward so that names keep matching positions.
		/// </summary>
		public void RemoveAt(int index)
		{
			var item = _designers[index];
			item.Site = null;

			_designers.RemoveAt(index);
			_collection.RemoveAt(index);
			for (int i = index; i < _designers.Count; i++)
			{
				_designers[i].Site.Name = i.ToString(CultureInfo.InvariantCulture);
			}

			var listChanged = ListChanged;
			if (listChanged != null)
				listChanged(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemDeleted, index, item));
		}

		public void Add(TDesigner item)
		{
			Insert(_designers.Count, item);
		}

		public bool Remove(TDesigner item)
		{
			var index = IndexOf(item);
			if (index < 0)
				return false;

			RemoveAt(index);

			return true;
		}

		/// <summary>
		/// Removes from the end, so each RemoveAt has no later designers to rename and the
		/// remaining indices stay valid.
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
		/// Copies until either the collection or the array runs out; a short array does not cause
		/// an exception.
		/// </summary>
		public void CopyTo(TDesigner[] array, int arrayIndex)
		{
			for (int i = 0, j = arrayIndex; i < Count && j < array.Length; i++, j++)
				array[j] = this[i];
		}

		void ICollection.CopyTo(Array array, int index)
		{
			if (array.Length == 0)
				return;

			for (int i = 0, j = index; i < Count && j < array.Length; i++, j++)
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
			// Setting by index always throws, including through the non-generic IList indexer.
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Builds the item from the first entry of ItemTypes and appends it through Insert, so site
		/// naming and ListChanged behave as for any other insert.
		/// </summary>
		public TDesigner AddNew()
		{
			var count = Count;
			var item = CreateItem(ItemTypes[0]);
			var designer = CreateDesigner(item);
			Insert(count, designer);

			return designer;
		}

		public void AddRange(IEnumerable<TItem> collection)
		{
			foreach (var item in collection)
				Add(CreateDesigner(item));
		}

		public TDesigner CreateInstance(Type type)
		{
			return CreateDesigner(CreateItem(type));
		}

		/// <summary>
		/// Valid indexes run from 0 to Count-2, since the last element cannot move down. Reports
		/// ItemMoved with new index index+1 and old index index. For example, MoveDown(0) on
		/// [A,B,C] gives [B,A,C], with B named "0" and A named "1".
		/// </summary>
		public void MoveDown(int index)
		{
			if (index < 0 || index >= Count - 1)
				throw new ArgumentOutOfRangeException("index");

			var designer = _designers[index];

			_designers.RemoveAt(index);
			_designers.Insert(index + 1, designer);
			_designers[index].Site.Name = index.ToString(CultureInfo.InvariantCulture);
			_designers[index + 1].Site.Name = (index + 1).ToString(CultureInfo.InvariantCulture);

			var item = designer.Component;
			// The item list is reordered the same way as the designers to keep the two lists
			// paired by index. Site names were rewritten above.
			_collection.RemoveAt(index);
			_collection.Insert(index + 1, item);

			var listChanged = ListChanged;
			if (listChanged != null)
				listChanged(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemMoved, index + 1, index, designer));
		}

		public void MoveDownWithNotify(TDesigner item, int index)
		{
			UpdateWithNotify(item, d => MoveDown(index));
		}

		public void MoveUpWithNotify(TDesigner item, int index)
		{
			UpdateWithNotify(item, d => MoveUp(index));
		}

		/// <summary>
		/// Mirror of MoveDown; valid indexes run from 1 to Count-1, and the designer moves to
		/// index-1.
		/// </summary>
		public void MoveUp(int index)
		{
			if (index <= 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");

			var designer = _designers[index];

			_designers.RemoveAt(index);
			_designers.Insert(index - 1, designer);
			_designers[index - 1].Site.Name = (index - 1).ToString(CultureInfo.InvariantCulture);
			_designers[index].Site.Name = index.ToString(CultureInfo.InvariantCulture);

			var item = designer.Component;
			_collection.RemoveAt(index);
			_collection.Insert(index - 1, item);

			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemMoved, index - 1, index, designer));
		}

		object IDesignCollectionInternal.CreateInstance(Type type)
		{
			return CreateDesigner(CreateItem(type));
		}

		/// <summary>
		/// Removes the designer before disposing it. A designer that is not in the collection is
		/// still disposed, because Remove just returns false.
		/// </summary>
		public virtual void DestroyInstance(object item)
		{
			var designer = (TDesigner)item;
			Remove(designer);
			designer.Dispose();
		}

		/// <summary>
		/// AddNew uses only the first entry.
		/// </summary>
		public virtual Type[] ItemTypes
		{
			get { return new[] { typeof(TItem) }; }
		}

		public virtual bool CanRemove(object item)
		{
			return true;
		}

		/// <summary>
		/// ToArray returns a snapshot, so later edits to the collection do not change what the
		/// caller holds.
		/// </summary>
		IEnumerable<object> IDesignCollectionInternal.Components
		{
			get { return _collection.Cast<object>().ToArray(); }
		}

		string IDesignCollectionInternal.Prefix { get { return _prefix; } }

		/// <summary>
		/// Add always appends, so the new designer's index is Count-1.
		/// </summary>
		int IList.Add(object item)
		{
			Add((TDesigner)item);
			return Count - 1;
		}

		bool IList.Contains(object item)
		{
			return Contains((TDesigner)item);
		}

		int IList.IndexOf(object item)
		{
			return IndexOf((TDesigner)item);
		}

		void IList.Insert(int index, object item)
		{
			Insert(index, (TDesigner)item);
		}

		void IList.Remove(object item)
		{
			Remove((TDesigner)item);
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			set { this[index] = (TDesigner)value; }
		}

		public virtual bool IsReadOnly
		{
			get { return false; }
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		object IBindingList.AddNew()
		{
			return AddNew();
		}

		/// <summary>
		/// Indexing, sorting and searching do nothing here, and Find always returns 0.
		/// </summary>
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

		/// <summary>
		/// Passes a null designer because the updater ignores it; the whole clear is reported to
		/// the change service as one change.
		/// </summary>
		public void ClearWithNotify()
		{
			UpdateWithNotify(default(TDesigner), d => Clear());
		}

		public void AddRangeWithNotify(IEnumerable<TItem> collection)
		{
			UpdateWithNotify(default(TDesigner), d =>
			{
				foreach (var item in collection)
					Add(CreateDesigner(item));
			});
		}

		public bool CanAdd { get { return !IsReadOnly; } }

		/// <summary>
		/// Returns null without adding anything when the collection is read-only.
		/// </summary>
		public TDesigner AddWithNotify()
		{
			if (!CanAdd)
				return null;

			return UpdateWithNotify(AddNew);
		}

		public void AddWithNotify(TDesigner item)
		{
			if (item == null)
				throw new ArgumentNullException("designer");
			if (!CanAdd)
				return;

			UpdateWithNotify(item, Add);
		}

		public void InsertWithNotify(int index, TDesigner item)
		{
			if (item == null)
				throw new ArgumentNullException("designer");

			UpdateWithNotify(item, d => Insert(index, d));
		}

		public void RemoveWithNotify(TDesigner item)
		{
			UpdateWithNotify(item, d => Remove(d));
		}

		/// <summary>
		/// Clear and each Add raise their own ListChanged events, but the change service receives a
		/// single before/after pair covering the whole replacement.
		/// </summary>
		public void ReplaceAllWithNotify(IEnumerable<TDesigner> collection)
		{
			var startValue = _collection.Cast<object>().ToArray();

			Clear();
			foreach (var item in collection)
				Add(item);

			NotifyChanged(startValue, _collection.Cast<object>().ToArray());
		}

		public void ReplaceAllWithNotify(IEnumerable<TItem> collection)
		{
			// Select is lazy, so the designers are created inside the Add loop, after Clear has
			// already run.
			ReplaceAllWithNotify(collection.Select(i => CreateDesigner(i)));
		}

		/// <summary>
		/// Copies the item list into arrays before and after the edit, so the change service
		/// receives two independent values rather than the same live list twice.
		/// </summary>
		private void UpdateWithNotify(TDesigner item, Action<TDesigner> updater)
		{
			var startValue = _collection.Cast<object>().ToArray();
			updater(item);
			var endValue = _collection.Cast<object>().ToArray();

			NotifyChanged(startValue, endValue);
		}

		private TDesigner UpdateWithNotify(Func<TDesigner> updater)
		{
			var startValue = _collection.Cast<object>().ToArray();
			var result = updater();
			var endValue = _collection.Cast<object>().ToArray();

			NotifyChanged(startValue, endValue);

			return result;
		}

		/// <summary>
		/// Reports only when this collection is sited by an ItemSite that names its owning
		/// property.
		/// </summary>
		private void NotifyChanged(IEnumerable startValue, IEnumerable endValue)
		{
			var itemSite = Site as Design.DdrDesigner.Designers.ItemSite;
			var property = itemSite == null ? null : itemSite.Property;
			if (property == null)
				return; // or we cannot do anything with it

			var changeService = Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (changeService != null)
				changeService.OnComponentChanged(this, property, startValue, endValue);
		}

		void INotifyingCollection.AddWithNotify(object item)
		{
			AddWithNotify((TDesigner)item);
		}

		void INotifyingCollection.RemoveWithNotify(object item)
		{
			RemoveWithNotify((TDesigner)item);
		}

		/// <summary>
		/// Incoming objects are cast to items, not designers, and each one gets a newly created
		/// designer.
		/// </summary>
		void INotifyingCollection.ReplaceAllWithNotify(IEnumerable items)
		{
			ReplaceAllWithNotify(items.Cast<TItem>());
		}

		/// <summary>
		/// Returns the TItem type name followed by the lowest number, starting at 1, that no
		/// designer already uses, compared case-insensitively. For example, with a type named
		/// Filter and the names Filter1 and filter2 taken, it returns Filter3.
		/// </summary>
		protected string GetNextName(Func<TDesigner, string> getName)
		{
			string name;
			var baseName = typeof(TItem).Name;
			var number = 1;
			do
			{
				name = baseName + number++;
			} while (this.Any(b => string.Equals(name, getName(b), StringComparison.InvariantCultureIgnoreCase)));

			return name;
		}
	}

	/// <summary>
	/// The collection sends designers as Item, except for Initialize with notify, which sends the
	/// raw items.
	/// </summary>
	class ListChangedEventArgsWithItem<T> : ListChangedEventArgs
	{
		public ListChangedEventArgsWithItem(ListChangedType listChangedType, int newIndex, T item)
			: base(listChangedType, newIndex)
		{
			Item = item;
		}

		public ListChangedEventArgsWithItem(ListChangedType listChangedType, int newIndex, PropertyDescriptor propDesc, T item)
			: base(listChangedType, newIndex, propDesc)
		{
			Item = item;
		}

		public ListChangedEventArgsWithItem(ListChangedType listChangedType, PropertyDescriptor propDesc, T item)
			: base(listChangedType, propDesc)
		{
			Item = item;
		}

		public ListChangedEventArgsWithItem(ListChangedType listChangedType, int newIndex, int oldIndex, T item)
			: base(listChangedType, newIndex, oldIndex)
		{
			Item = item;
		}

		public T Item { get; private set; }
	}
}
