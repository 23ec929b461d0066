/*
 * Keeps a bindable list of column-grouping wrappers in step with the model collection it was built
 * from, so a list editor can add, remove, reorder and rename groupings. Additions write to both
 * the model and the list. Removals rely on the OnRemove hook to delete the model entry at the same
 * index, so both lists must keep the same order. Every list change is reported through
 * ListChanged, including renames forwarded from the wrappers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal sealed class DesignColumnGroupingCollection : CollectionBase, IBindingList
	{
		private ColumnGroupingCollection _realCollection;
		private ReportItem _reportItem;

		public DesignColumnGroupingCollection(ColumnGroupingCollection columnGroupingCollection, ReportItem reportItem)
		{
			_realCollection = columnGroupingCollection;
			_reportItem = reportItem;
			if (columnGroupingCollection != null)
			{
				foreach (ColumnGrouping columnGrouping in columnGroupingCollection)
				{
					InnerList.Add(CreateDesignWrapper(columnGrouping));
				}
			}
		}

		/// <summary>
		/// Updates the items in the real collection on the basis of those in the design-time collection.
		/// </summary>
		private void UpdateRealCollection()
		{
			// Rebuilds the model collection from scratch in list order, converting each wrapper
			// back to its model grouping.
			_realCollection.Clear();
			for (int i = 0; i < List.Count; i++)
			{
				_realCollection.Add((ColumnGrouping)this[i]);
			}
		}

		/// <summary>
		/// Creates a wrapper, more suitable for design-time modifications.
		/// </summary>
		/// <param name="realObject"></param>
		/// <returns></returns>
		private DesignColumnGrouping CreateDesignWrapper(ColumnGrouping realObject)
		{
			return new DesignColumnGrouping(realObject, this, _reportItem);
		}

		/// <summary>
		/// Adds the specified object to list
		/// </summary>
		/// <param name="columnGrouping"></param>
		/// <returns></returns>
		public int Add(DesignColumnGrouping columnGrouping)
		{
			// The model is updated first. List.Add then fires the insert hooks, which only raise
			// ItemAdded, so the model entry is not added twice.
			_realCollection.Add((ColumnGrouping)columnGrouping);
			return List.Add(columnGrouping);
		}

		/// <summary>
		/// Removes the specified object from list.
		/// </summary>
		/// <param name="columnGrouping"></param>
		public void Remove(DesignColumnGrouping columnGrouping)
		{
			// The model entry is removed by OnRemove at the wrapper's index.
			List.Remove(columnGrouping);
		}

		/// <summary>
		/// Moves an item up the list.
		/// </summary>
		/// <param name="index"></param>
		public void MoveUp(int index)
		{
			// Index 0 cannot move up, so the valid range is 1 to Count-1.
			if (index <= 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");
			object item = InnerList[index];
			if (item == null)
			{
				return;
			}
			// RemoveAt drops the model entry and raises ItemDeleted, while InnerList.Insert
			// bypasses the hooks. The model is then rebuilt in full, and one ItemMoved follows;
			// for index 2 the item ends at 1, reported as new index 1 and old index 2.
			RemoveAt(index);
			InnerList.Insert(index - 1, item);
			UpdateRealCollection();
			var listChanged = ListChanged;
			if (listChanged != null)
				listChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
		}

		/// <summary>
		/// Moves an item down the list.
		/// </summary>
		/// <param name="index"></param>
		public void MoveDown(int index)
		{
			// The last item cannot move down, so the valid range is 0 to Count-2.
			if (index < 0 || index >= Count - 1)
				throw new ArgumentOutOfRangeException("index");
			object item = InnerList[index];
			if (item == null)
			{
				return;
			}
			RemoveAt(index);
			InnerList.Insert(index + 1, item);
			UpdateRealCollection();
			var listChanged = ListChanged;
			if (listChanged != null)
				listChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
		}

		public DesignColumnGrouping this[int index]
		{
			get
			{
				return List[index] as DesignColumnGrouping;
			}
		}

		#region collection changed

		protected override void OnClear()
		{
			_realCollection.Clear();
			base.OnClear();
		}

		protected override void OnRemove(int index, Object value)
		{
			// Runs before the list removal, while the index still points at the same position in
			// both collections.
			_realCollection.RemoveAt(index);
			base.OnRemove(index, value);
		}

		#endregion

		#region listChange event
		internal void NotifyListItemChanged(DesignColumnGrouping columnGrouping)
		{
			// A wrapper that is no longer in the list is ignored rather than reported at index -1.
			int index = InnerList.IndexOf(columnGrouping);
			if (index < 0)
			{
				return;
			}
			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
		{
			if (ListChanged != null)
			{
				ListChanged(this, new ListChangedEventArgs(listChangedType, newIndex, oldIndex));
			}
		}
		#endregion

		#region IBindingList
		public void AddIndex(PropertyDescriptor property)
		{
		}

		public bool AllowNew
		{
			get { return true; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
		}

		public PropertyDescriptor SortProperty
		{
			get { return null; }
		}

		public int Find(PropertyDescriptor property, Object key)
		{
			return 0;
		}

		public bool SupportsSorting
		{
			get { return false; }
		}

		public bool IsSorted
		{
			get { return false; }
		}

		public event ListChangedEventHandler ListChanged;

		public bool AllowRemove
		{
			get { return true; }
		}

		public bool SupportsSearching
		{
			get { return false; }
		}

		public ListSortDirection SortDirection
		{
			get { return ListSortDirection.Ascending; }
		}

		public bool SupportsChangeNotification
		{
			get { return true; }
		}

		public void RemoveSort()
		{
		}

		public Object AddNew()
		{
			// Creates an empty model grouping and appends it to the model, then to the list, which
			// raises ItemAdded for the new wrapper.
			var columnGrouping = new ColumnGrouping();
			var designColumnGrouping = CreateDesignWrapper(columnGrouping);
			_realCollection.Add(columnGrouping);
			List.Add(designColumnGrouping);
			return designColumnGrouping;
		}

		public bool AllowEdit
		{
			get { return true; }
		}

		public void RemoveIndex(PropertyDescriptor property)
		{
		}
		#endregion

		#region CollectionBase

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
