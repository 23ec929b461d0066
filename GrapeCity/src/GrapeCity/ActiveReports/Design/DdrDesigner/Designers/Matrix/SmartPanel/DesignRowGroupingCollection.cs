/*
 * A bindable list of DesignRowGrouping wrappers for the row groupings that have no static rows.
 * The collection it keeps in step is not realData. It is a collection from
 * RowGroupingCollection.Create() holding only those filtered groupings. Add, AddNew, Remove and
 * Clear change that collection alongside the list. MoveUp and MoveDown rebuild it from the wrapper
 * order, and every change raises ListChanged. Sorting, searching and indexing are not supported.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed class DesignRowGroupingCollection : CollectionBase, IBindingList, IList, ICollection, IEnumerable
	{
		#region Fields

        private RowGroupingCollection _realCollection;

		private ReportItem _reportItem;
		#endregion

		#region Construction

		public DesignRowGroupingCollection(RowGroupingCollection realData, ReportItem reportItem)
		{
			_reportItem = reportItem;
			// A null realData leaves both the list and _realCollection unset. For groupings [A
			// with static rows, B, C] the list holds wrappers for B and C, with B at index 0.
			if (realData != null)
			{
				CreateRealCollection(realData);
				foreach (RowGrouping item in realData)
				{
					if (item.StaticRows == null || item.StaticRows.Count <= 0)
					{
						InnerList.Add(CreateDesignWrapper(item));
					}
				}
			}
		}

		/// <summary>
		/// Uses the same filter as the constructor loop, so list positions and collection positions
		/// line up.
		/// </summary>
		private void CreateRealCollection(RowGroupingCollection realData)
		{
			_realCollection = RowGroupingCollection.Create();
			foreach (RowGrouping item in (from RowGrouping r in realData
				where r.StaticRows == null || r.StaticRows.Count <= 0
				select r))
			{
				_realCollection.Add(item);
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Clears and re-adds in list order. Only the filtered collection is rewritten, and
		/// realData is never touched.
		/// </summary>
		private void UpdateRealCollection()
		{
			_realCollection.Clear();
			for (int i = 0; i < List.Count; i++)
			{
				_realCollection.Add((RowGrouping)this[i]);
			}
		}

		private DesignRowGrouping CreateDesignWrapper(RowGrouping ds)
		{
			return new DesignRowGrouping(ds, this, _reportItem);
		}

		#endregion

		#region Public members

		public int Add(DesignRowGrouping value)
		{
			// Adds to the filtered collection first. List.Add then raises ItemAdded through
			// OnInsertComplete.
			_realCollection.Add((RowGrouping)value);
			return List.Add(value);
		}

		public void Remove(DesignRowGrouping value)
		{
			// Goes through List so that OnRemove removes the entry at the same index from the
			// filtered collection.
			List.Remove(value);
		}

        public void MoveUp(int index)
        {
            // Valid indexes run from 1 to Count-1. With index 1 the item moves to 0, and ItemMoved
            // reports new index 0 and old index 1.
            if (index <= 0 || index >= Count)
            {
                throw (new ArgumentOutOfRangeException("index"));
            }

            object val = this.InnerList[index];
            if (val == null)
            {
                return;
            }
            // The remove and insert on InnerList skip the hooks, so the mirror is rebuilt
            // afterwards and only ItemMoved is raised.
            this.InnerList.RemoveAt(index);
            this.InnerList.Insert(index - 1, val);
            UpdateRealCollection();
            ListChangedEventHandler handler = ListChanged;
            if (handler != null) handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
        }

        public void MoveDown(int index)
        {
            // Valid indexes run from 0 to Count-2. With Count 2 only index 0 is accepted, which
            // swaps the two items.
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

		public DesignRowGrouping this[int index]
		{
			get
			{
				// The as cast yields null for any entry that is not a DesignRowGrouping.
				return List[index] as DesignRowGrouping;
			}
		}

		protected override void OnClear()
		{
			// The filtered collection is cleared before the base class clears the list.
			_realCollection.Clear();
			base.OnClear();
		}

		protected override void OnRemove(int index, object val)
		{
			// Removes by position, which is correct only while the filtered collection and the
			// list share the same order.
			_realCollection.RemoveAt(index);
			base.OnRemove(index, val);
		}

		internal void NotifyListItemChanged(DesignRowGrouping item)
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
		/// The indexing, sorting and searching members are empty or return fixed values, and
		/// SupportsSorting and SupportsSearching report false.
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
			// A new RowGrouping is created with no static rows set, so it passes the constructor's
			// filter. It is added to the filtered collection before the list, which raises
			// ItemAdded.
			DesignRowGrouping ds = CreateDesignWrapper(new RowGrouping());
			_realCollection.Add((RowGrouping)ds);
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
