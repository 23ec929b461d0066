/*
 * A bindable list of DesignColumnGrouping wrappers that mirrors a model ColumnGroupingCollection
 * in the same order. Add, AddNew, Remove and Clear change the model alongside the list. MoveUp and
 * MoveDown instead rearrange the inner list and then rebuild the model from the wrapper order.
 * Each change raises ListChanged for bound controls, and wrappers report name edits back through
 * NotifyListItemChanged. Sorting, searching and indexing are not supported.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed class DesignColumnGroupingCollection : CollectionBase, IBindingList, IList, ICollection, IEnumerable
	{
		#region Fields

		private ColumnGroupingCollection _realCollection;

		private ReportItem _reportItem;

		#endregion

		#region Construction

		/// <summary>
		/// A null realData leaves the list empty. Otherwise one wrapper is created per model
		/// grouping, in model order.
		/// </summary>
		public DesignColumnGroupingCollection(ColumnGroupingCollection realData, ReportItem reportItem)
		{
			_realCollection = realData;
			_reportItem = reportItem;
			if (realData != null)
			{
				foreach (ColumnGrouping item in realData)
				{
					InnerList.Add(CreateDesignWrapper(item));
				}
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Clears the model and re-adds the groupings in list order, so after a move the model
		/// matches what the user sees.
		/// </summary>
		private void UpdateRealCollection()
		{
			_realCollection.Clear();
			for (int i = 0; i < List.Count; i++)
			{
				_realCollection.Add((ColumnGrouping)this[i]);
			}
		}

		private DesignColumnGrouping CreateDesignWrapper(ColumnGrouping ds)
		{
			return new DesignColumnGrouping(ds, this, _reportItem);
		}

		#endregion

		#region Public members

		public int Add(DesignColumnGrouping value)
		{
			// Adds to the model first. List.Add then raises ItemAdded through OnInsertComplete,
			// and OnInsert is not overridden, so the model is not added to twice.
			_realCollection.Add((ColumnGrouping)value);
			return List.Add(value);
		}

		public void Remove(DesignColumnGrouping value)
		{
			// Goes through List so that OnRemove removes the model entry at the same index. This
			// relies on the list and the model staying aligned.
			List.Remove(value);
		}

		public void MoveUp(int index)
		{
            // Valid indexes run from 1 to Count-1. With index 2 the item moves to 1, and ItemMoved
            // reports new index 1 and old index 2.
            if (index <= 0 || index >= Count)
            {
                throw (new ArgumentOutOfRangeException("index"));
            }

            object val = this.InnerList[index];
            if (val == null)
            {
                return;
            }
            // The remove and insert on InnerList skip the CollectionBase hooks, so the model is
            // rebuilt afterwards and only ItemMoved is raised.
            this.InnerList.RemoveAt(index);
            this.InnerList.Insert(index - 1, val);
            UpdateRealCollection();
            ListChangedEventHandler handler = ListChanged;
            if (handler != null) handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
		}

		public void MoveDown(int index)
		{
            // Valid indexes run from 0 to Count-2. With Count 3 and index 1 the item moves to 2,
            // and ItemMoved reports new index 2 and old index 1.
            if (index < 0 || index >= Count - 1)
            {
                throw (new ArgumentOutOfRangeException("index"));
            }

            object val = this.InnerList[index];
            if (val == null)
            {
                return;
            }
            this.InnerList.RemoveAt(index);
            this.InnerList.Insert(index + 1, val);
            UpdateRealCollection();
            ListChangedEventHandler handler = ListChanged;
            if (handler != null) handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
		}

		public DesignColumnGrouping this[int index]
		{
			get
			{
				// The as cast yields null for any entry that is not a DesignColumnGrouping.
				return List[index] as DesignColumnGrouping;
			}
		}

		protected override void OnClear()
		{
			// The model is cleared before the base class clears the list.
			_realCollection.Clear();
			base.OnClear();
		}

		protected override void OnRemove(int index, object val)
		{
			// Removes by position, which is correct only while the model order equals the list
			// order.
			_realCollection.RemoveAt(index);
			base.OnRemove(index, val);
		}

		internal void NotifyListItemChanged(DesignColumnGrouping item)
		{
			// An item that is no longer in the list raises no event.
			int index = InnerList.IndexOf(item);
			if (index >= 0)
			{
				OnListChanged(ListChangedType.ItemChanged, index, -1);
			}
		}

		private void OnListChanged(ListChangedType changeType, int newIndex, int oldIndex)
		{
			if (ListChanged != null)
			{
				ListChanged(this, new ListChangedEventArgs(changeType, newIndex, oldIndex));
			}
		}

        #endregion

		#region Component/properties/events

		/// <summary>
		/// The indexing, sorting and searching members of IBindingList are empty or return fixed
		/// values, and SupportsSorting and SupportsSearching report false.
		/// </summary>
		public void AddIndex(PropertyDescriptor property)
		{
		}

		public bool AllowNew
		{
			get
			{
				return true;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
		}

		public PropertyDescriptor SortProperty
		{
			get
			{
				return null;
			}
		}

		public int Find(PropertyDescriptor property, Object key)
		{
			return 0;
		}

		public bool SupportsSorting
		{
			get
			{
				return false;
			}
		}

		public bool IsSorted
		{
			get
			{
				return false;
			}
		}

		public bool AllowRemove
		{
			get
			{
				return true;
			}
		}

		public bool SupportsSearching
		{
			get
			{
				return false;
			}
		}

		public ListSortDirection SortDirection
		{
			get { return ListSortDirection.Ascending; }
		}

		public event ListChangedEventHandler ListChanged;

		public bool SupportsChangeNotification
		{
			get { return true; }
		}

		public void RemoveSort()
		{
		}

		public Object AddNew()
		{
			// Creates a fresh model grouping and adds it to the model before the list, which
			// raises ItemAdded. The wrapper is returned so a binding source can edit it.
			DesignColumnGrouping ds = CreateDesignWrapper(new ColumnGrouping());
			this._realCollection.Add((ColumnGrouping)ds);
			List.Add(ds);
			return ds;
		}

		public bool AllowEdit
		{
			get
			{
				return true;
			}
		}

		public void RemoveIndex(PropertyDescriptor property)
		{
		}

		#endregion

		#region CollectionBase protected members

		/// <summary>
		/// These hooks fire after CollectionBase has changed the list, so handlers see the new
		/// contents.
		/// </summary>
		protected override void OnSetComplete(int index, Object oldValue, Object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		protected override void OnInsertComplete(int index, Object value)
		{
			base.OnInsertComplete(index, value);
			OnListChanged(ListChangedType.ItemAdded, index, -1);
		}

		protected override void OnRemoveComplete(int index, Object value)
		{
			base.OnRemoveComplete(index, value);
			OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}
		#endregion
	}
}
