/*
 * Presents a list of model items as a parallel list of designer objects, one designer per item,
 * made by default through the designer type's constructor that takes the item. Initialize must run
 * first: it binds the item list and builds the designers. After that, each mutation changes both
 * lists at the same index and renames every shifted designer's site to its new position. Changes
 * are reported in two ways. ListChanged events go to binding consumers, and they also fire when a
 * designer raises PropertyChanged. The *WithNotify methods snapshot the item list before and after
 * the change and pass both snapshots to the host's component change service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class DesignCollection<TItem, TDesigner> :
		IList<TDesigner>,
		IDesignCollectionInternal,
		IBindingList,
		IComponentInternal,
		INotifyingCollection
		where TDesigner : class, IItemDesigner<TItem>
	{
		public DesignCollection()
		{
			// Each instance gets its own lock object; IsSynchronized still reports false.
			SyncRoot = new object();
		}

		public DesignCollection(string prefix) : this()
		{
			// The prefix is only exposed through IDesignCollectionInternal.Prefix.
			_prefix = prefix;
		}

		public ISite Site { get; set; }

		/// <summary>
		/// The collection editor's caption (004's copy of this class holds it too); null leaves the editor's own.
		/// </summary>
		public string Title { get; set; }

		public virtual bool SkipComponentChanged
		{
			get { return false; }
		}

		/// <summary>
		/// The two lists stay aligned, so the designer at index i wraps the item at index i; both
		/// stay null until Initialize runs, so any other member called before then fails.
		/// </summary>
		private IList<TItem> _collection;
		private IList<TDesigner> _designers;
		private readonly string _prefix;

		public void Initialize(IList<TItem> collection)
		{
			Initialize(collection, false);
		}

		public void Initialize(IList<TItem> collection, bool notify)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");
			_collection = collection;
			// Replaces any previous designer list with a fresh one built from the given items.
			_designers = new List<TDesigner>();
			foreach (var item in collection)
			{
				var designer = CreateDesigner(item);
				// The site name is the count before this designer is added, which equals its
				// index: the third item gets "2". The site gets a delegate rather than the current
				// Site, so it can read the collection's Site whenever it asks.
				designer.Site = new ItemSite(
					() => Site,
					designer,
					_designers.Count.ToString(CultureInfo.InvariantCulture));
				_designers.Add(designer);
				if (designer is INotifyPropertyChanged propertyChanged)
					propertyChanged.PropertyChanged += OnItemPropertyChanged;
				// Initialize does not go through OnListChanged, so this event's Item is the model
				// item, and its index is looked up in the item list.
				if (notify)
					if (_listChanged != null)
					{
						_listChanged(this,
							new ListChangedEventArgsWithItem<TItem>(ListChangedType.ItemAdded, collection.IndexOf(item), item));
					}
			}
		}

		protected virtual TItem CreateItem(Type type)
		{
			return (TItem) Activator.CreateInstance(type);
		}

		public virtual TDesigner CreateDesigner(TItem component)
		{
			// Needs a public constructor taking exactly one TItem; subclasses whose designers lack
			// one can override this method.
			var c = typeof (TDesigner).GetConstructor(new[] {typeof (TItem)});
			if (c == null) throw new InvalidOperationException("Cannot create designer since no appropriate constructor.");
			return (TDesigner) c.Invoke(new object[] {component});
		}

		public IEnumerator<TDesigner> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Insert(int index, TDesigner designer)
		{
			// The designer is sited before insertion so that the renaming loop below can assume
			// every designer has a site.
			designer.Site = new ItemSite(
				() => Site,
				designer,
				index.ToString(CultureInfo.InvariantCulture));
			_collection.Insert(index, designer.Component);
			_designers.Insert(index, designer);
			// Shifts the names of later designers: inserting at 1 into three designers renames the
			// old "1" and "2" to "2" and "3".
			for (int i = index + 1; i < _designers.Count; i++)
			{
				_designers[i].Site.Name = i.ToString(CultureInfo.InvariantCulture);
			}
			OnListChanged(ListChangedType.ItemAdded, index, designer);
		}

		/// <summary>
		/// Subscribes to a designer's PropertyChanged on add and unsubscribes on delete, so each
		/// edit inside a designer turns into an ItemChanged event.
		/// </summary>
		protected void OnListChanged(ListChangedType changedType, int index, TDesigner designer)
		{
			var notify = designer as INotifyPropertyChanged;
			if (notify != null)
			{
				if (changedType == ListChangedType.ItemAdded)
				{
					notify.PropertyChanged += OnItemPropertyChanged;
				}
				else if (changedType == ListChangedType.ItemDeleted)
				{
					notify.PropertyChanged -= OnItemPropertyChanged;
				}
			}
			if (_listChanged != null)
				_listChanged(this, new ListChangedEventArgsWithItem<TDesigner>(changedType, index, designer));
		}

		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The index is looked up on every change, so it stays correct after moves and
			// removals.
			OnListChanged(ListChangedType.ItemChanged, IndexOf((TDesigner) sender), (TDesigner) sender);
		}

		public void RemoveAt(int index)
		{
			var designer = _designers[index];
			designer.Site = null;
			_designers.RemoveAt(index);
			_collection.RemoveAt(index);
			// Renumbers from the freed slot: removing index 1 of four designers renames the old
			// "2" and "3" to "1" and "2".
			for (int i = index; i < _designers.Count; i++)
			{
				_designers[i].Site.Name = i.ToString(CultureInfo.InvariantCulture);
			}
			// RemoveAt raises ItemDeleted through OnListChanged, which also detaches the
			// PropertyChanged handler added on insert from the removed designer.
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
				return false;
			RemoveAt(index);
			return true;
		}

		public void Clear()
		{
			// Removes from the end, so each RemoveAt shifts nothing and raises one ItemDeleted per
			// designer.
			for (int i = Count - 1; i >= 0; i--)
			{
				RemoveAt(i);
			}
		}

		public bool Contains(TDesigner item)
		{
			return IndexOf(item) >= 0;
		}

		public void CopyTo(TDesigner[] array, int arrayIndex)
		{
			// Copies only as many as fit; it stops at the end of the array instead of throwing.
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
			// Replacement by index is not supported; callers use RemoveAt followed by Insert.
			set { throw new NotSupportedException(); }
		}

		public TDesigner AddNew()
		{
			var index = Count;
			// New items use the first entry of ItemTypes, which by default is TItem itself.
			var value = CreateItem(ItemTypes[0]);
			var designer = CreateDesigner(value);
			Insert(index, designer);
			return designer;
		}

		public void AddRange(IEnumerable<TItem> range)
		{
			foreach (var component in range)
				Add(CreateDesigner(component));
		}

		public TDesigner CreateInstance(Type itemType)
		{
			return CreateDesigner(CreateItem(itemType));
		}

		public void MoveDown(int index)
		{
			// Valid indexes run from 0 to Count - 2; with three designers, only 0 and 1 can move
			// down.
			if (index < 0 || index >= Count - 1)
				throw new ArgumentOutOfRangeException("index");
			var designer = _designers[index];
			_designers.RemoveAt(index);
			_designers.Insert(index + 1, designer);
			_designers[index].Site.Name = index.ToString(CultureInfo.InvariantCulture);
			_designers[index + 1].Site.Name = (index + 1).ToString(CultureInfo.InvariantCulture);
			var item = designer.Component;
			_collection.RemoveAt(index);
			_collection.Insert(index + 1, item);
			if (_listChanged != null)
			{
				// The event reports the new index first and the old index second.
				_listChanged(this, new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemMoved, index + 1, index, designer));
			}
		}

		public void MoveDownWithNotify(TDesigner item, int index)
		{
			UpdateWithNotify(item, _ => MoveDown(index));
		}

		public void MoveUpWithNotify(TDesigner item, int index)
		{
			UpdateWithNotify(item, _ => MoveUp(index));
		}

		public void MoveUp(int index)
		{
			// Valid indexes run from 1 to Count - 1; index 0 cannot move up.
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
			if (_listChanged != null)
			{
				_listChanged(this,
					new ListChangedEventArgsWithItem<TDesigner>(ListChangedType.ItemMoved, index - 1, index, designer));
			}
		}

		object IDesignCollectionInternal.CreateInstance(Type itemType)
		{
			return CreateDesigner(CreateItem(itemType));
		}

		public virtual void DestroyInstance(object item)
		{
			// The designer is removed from both lists before it is disposed.
			var designer = (TDesigner) item;
			Remove(designer);
			designer.Dispose();
		}

		public virtual Type[] ItemTypes
		{
			get { return new[] {typeof (TItem)}; }
		}

		public virtual bool CanRemove(object item)
		{
			return true;
		}

		IEnumerable<object> IDesignCollectionInternal.Components
		{
			// Copied to an array, so callers get a snapshot that later edits do not change.
			get { return _collection.Cast<object>().ToArray(); }
		}

		string IDesignCollectionInternal.Prefix
		{
			get { return _prefix; }
		}

		int IList.Add(object value)
		{
			Add((TDesigner) value);
			// Add always appends, so the new position is the last index.
			return Count - 1;
		}

		bool IList.Contains(object value)
		{
			return Contains((TDesigner) value);
		}

		int IList.IndexOf(object value)
		{
			return IndexOf((TDesigner) value);
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, (TDesigner) value);
		}

		void IList.Remove(object value)
		{
			Remove((TDesigner) value);
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			set { this[index] = (TDesigner) value; }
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

		private ListChangedEventHandler _listChanged;

		public event ListChangedEventHandler ListChanged
		{
			// Each subscribe or unsubscribe builds a new combined delegate and swaps it into the
			// field.
			add { Interlocked.Exchange(ref _listChanged, (ListChangedEventHandler) Delegate.Combine(_listChanged, value)); }
			remove { Interlocked.Exchange(ref _listChanged, (ListChangedEventHandler) Delegate.Remove(_listChanged, value)); }
		}

		public void ClearWithNotify()
		{
			UpdateWithNotify(null, _ => Clear());
		}

		public void AddRangeWithNotify(IEnumerable<TItem> range)
		{
			UpdateWithNotify(null, _ =>
			{
				foreach (var component in range)
					Add(CreateDesigner(component));
			});
		}

		public bool CanAdd
		{
			get { return !IsReadOnly; }
		}

		public TDesigner AddWithNotify()
		{
			// Returns null without changing anything when the collection is read-only.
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
			UpdateWithNotify(item, _ => Add(item));
		}

		public void InsertWithNotify(int index, TDesigner item)
		{
			if (item == null)
				throw new ArgumentNullException("designer");
			UpdateWithNotify(item, _ => Insert(index, _));
		}

		public void RemoveWithNotify(TDesigner item)
		{
			UpdateWithNotify(item, _ => Remove(_));
		}

		public void ReplaceAllWithNotify(IEnumerable<TDesigner> items)
		{
			// The before snapshot is taken ahead of Clear, so the change service receives the full
			// old contents.
			var before = _collection.Cast<object>().ToArray();
			Clear();
			foreach (var item in items)
			{
				Add(item);
			}
			NotifyChanged(before, _collection.Cast<object>().ToArray());
		}

		public void ReplaceAllWithNotify(IEnumerable<TItem> items)
		{
			// Select is lazy, so designers are created one by one while the other overload adds
			// them, after Clear has already run.
			ReplaceAllWithNotify(items.Select(i => CreateDesigner(i)));
		}

		private void UpdateWithNotify(TDesigner item, Action<TDesigner> action)
		{
			// Snapshots are arrays of model items, not designers; the change service compares
			// these lists.
			var before = _collection.Cast<object>().ToArray();
			action(item);
			var after = _collection.Cast<object>().ToArray();
			NotifyChanged(before, after);
		}

		private TDesigner UpdateWithNotify(Func<TDesigner> action)
		{
			var before = _collection.Cast<object>().ToArray();
			var result = action();
			var after = _collection.Cast<object>().ToArray();
			NotifyChanged(before, after);
			return result;
		}

		private void NotifyChanged(IEnumerable before, IEnumerable after)
		{
			// Reports nothing unless the collection's own site is an ItemSite with a property and
			// can supply an IComponentChangeService.
			var property = (Site as ItemSite)?.Property;
			if (property == null) return;
			var changeService = Site.GetService(typeof (IComponentChangeService)) as IComponentChangeService;
			if (changeService == null) return;
			changeService.OnComponentChanged(this, property, before, after);
		}

		void INotifyingCollection.AddWithNotify(object item)
		{
			AddWithNotify((TDesigner) item);
		}

		void INotifyingCollection.RemoveWithNotify(object item)
		{
			RemoveWithNotify((TDesigner) item);
		}

		void INotifyingCollection.ReplaceAllWithNotify(IEnumerable items)
		{
			ReplaceAllWithNotify(items.Cast<TItem>());
		}

		protected string GetNextName(Func<TDesigner, string> getName)
		{
			string name;
			// Tries the type name plus 1, 2, and so on, ignoring case: with a TItem named Field
			// and existing names "Field1" and "FIELD2", the result is "Field3".
			var prefix = typeof (TItem).Name;
			var i = 1;
			do
			{
				name = prefix + i++;
			} while (this.Any(_ => string.Equals(name, getName(_), StringComparison.InvariantCultureIgnoreCase)));
			return name;
		}
	}
}
