using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReport;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	/// <summary>
	/// Bindable mirror of a TableGroupCollection. Both lists must keep the same order, because
	/// removal is forwarded by index.
	/// </summary>
	internal class DesignTableGroupCollection : CollectionBase, IBindingList
	{
		#region Fields

		GrapeCity.ActiveReports.PageReportModel.TableGroupCollection _realCollection;

		#endregion

		public DesignTableGroupCollection(GrapeCity.ActiveReports.PageReportModel.TableGroupCollection tableGroupCollection)
		{
			_realCollection = tableGroupCollection;
			if (tableGroupCollection != null)
			{
				// Only the wrappers are filled here; the real collection already holds these
				// groups.
				foreach (GrapeCity.ActiveReports.PageReportModel.TableGroup item in tableGroupCollection)
					this.InnerList.Add(this.CreateDesignWrapper(item));
			}
		}

		#region Private methods

		private void UpdateRealCollection()
		{
			// Rebuilds the real collection from the wrapper order. Example: after moving index 2
			// up, the real list is cleared and re-added as 0, 2, 1.
			_realCollection.Clear();
			for (int i = 0; i < List.Count; i++)
				_realCollection.Add((GrapeCity.ActiveReports.PageReportModel.TableGroup)this[i]);
		}

		private DesignTableGroup CreateDesignWrapper(GrapeCity.ActiveReports.PageReportModel.TableGroup realObject)
		{
			return new DesignTableGroup(realObject, this);
		}

		#endregion

		#region Public methods

		public int Add(DesignTableGroup tableGroup)
		{
			// The real group is added first so that ItemAdded listeners already see it in the
			// report.
			_realCollection.Add((GrapeCity.ActiveReports.PageReportModel.TableGroup)tableGroup);
			return base.List.Add(tableGroup);
		}

		public void Remove(DesignTableGroup tableGroup)
		{
			base.List.Remove(tableGroup);
		}

		public void MoveUp(int index)
		{
			// Index 0 cannot move up, and an out-of-range index throws before anything changes.
			if (index <= 0 || index >= this.Count)
				throw new ArgumentOutOfRangeException("index");
			// Remove the item
			object item = this.InnerList[index];
			if (item == null)
				return;
			// RemoveAt goes through OnRemove, which also removes the group from the real
			// collection and raises ItemDeleted. The insert goes straight to InnerList, so no
			// ItemAdded is raised, and UpdateRealCollection then restores the real list.
			this.RemoveAt(index);
			this.InnerList.Insert(index - 1, item);
			UpdateRealCollection();
			if (this.ListChanged != null)
				this.ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
		}

		public void MoveDown(int index)
		{
			// The last index cannot move down, so valid indexes run from 0 to Count - 2.
			if (index < 0 || index >= this.Count - 1)
				throw new ArgumentOutOfRangeException("index");
			object item = this.InnerList[index];
			if (item == null)
				return;
			this.RemoveAt(index);
			this.InnerList.Insert(index + 1, item);
			UpdateRealCollection();
			if (this.ListChanged != null)
				this.ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
		}

		#endregion

		#region Public indexer

		public DesignTableGroup this[int index]
		{
			get { return List[index] as DesignTableGroup; }
		}

		#endregion

		#region Overrided CollectionBase methods

		/// <summary>
		/// Clears the collection.
		/// </summary>
		protected override void OnClear()
		{
			_realCollection.Clear();
			base.OnClear();
		}

		/// <summary>
		/// Removes the specified item from the collection.
		/// </summary>
		/// <param name="index">The index of the item to remove.</param>
		/// <param name="value">The value of the item to remove.</param>
		protected override void OnRemove(int index, object value)
		{
			// Relies on both lists sharing indexes; if they drift apart, the wrong report group is
			// removed.
			_realCollection.RemoveAt(index);
			base.OnRemove(index, value);
		}

		#endregion

		#region Internal methods

		internal void NotifyListItemChanged(DesignTableGroup tableGroup)
		{
			// Wrappers that are not in this list are ignored, so no event goes out with a -1
			// index.
			int index = this.InnerList.IndexOf(tableGroup);
			if (index < 0)
				return;
			this.OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		#endregion

		#region IBindingList Members

		/// <summary>
		/// Adds a new PropertyDescriptor to the indexes used for searching.
		/// </summary>
		/// <param name="property">The PropertyDescriptor to add to the indexes used for searching.</param>
		public void AddIndex(PropertyDescriptor property)
		{ }

		private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
		{
			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(listChangedType, newIndex, oldIndex));
		}

		/// <summary>
		/// Gets whether you can add items to the list using AddNew.
		/// </summary>
		public bool AllowNew
		{
			get { return true; }
		}

		/// <summary>
		/// Gets whether the list is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Sorts the list based on a PropertyDescriptor and a ListSortDirection.
		/// </summary>
		/// <param name="property">The PropertyDescriptor to sort by.</param>
		/// <param name="direction">One of the ListSortDirection values.</param>
		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{ }

		/// <summary>
		/// Gets the PropertyDescriptor that is being used for sorting.
		/// </summary>
		public PropertyDescriptor SortProperty
		{
			get { return null; }
		}

		/// <summary>
		/// Returns the index of the row that has the given PropertyDescriptor.
		/// </summary>
		/// <param name="property">The PropertyDescriptor to search on.</param>
		/// <param name="key">The value of the property parameter to search for.</param>
		/// <returns>Always 0, as searching is not supported.</returns>
		public int Find(PropertyDescriptor property, object key)
		{
			// Returns 0 whatever the key, so a caller cannot tell a match from no match.
			return 0;
		}

		/// <summary>
		/// Gets whether the list supports sorting.
		/// </summary>
		public bool SupportsSorting
		{
			get { return false; }
		}

		/// <summary>
		/// Gets whether the items in the list are sorted.
		/// </summary>
		public bool IsSorted
		{
			get { return false; }
		}

		/// <summary>
		/// Gets whether you can remove items from the list, using Remove or RemoveAt.
		/// </summary>
		public bool AllowRemove
		{
			get { return true; }
		}

		/// <summary>
		/// Gets whether the list supports searching using the Find method.
		/// </summary>
		public bool SupportsSearching
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the direction the list is sorted.
		/// </summary>
		public ListSortDirection SortDirection
		{
			get { return ListSortDirection.Ascending; }
		}

		/// <summary>
		/// Occurs when the list or an item in the list changes.
		/// </summary>
		public event ListChangedEventHandler ListChanged;

		/// <summary>
		/// Gets whether you will get ListChanged events.
		/// </summary>
		public bool SupportsChangeNotification
		{
			get { return true; }
		}

		/// <summary>
		/// Removes the sort applied with ApplySort.
		/// </summary>
		public void RemoveSort()
		{ }

		/// <summary>
		/// Creates a new item to add to the list.
		/// </summary>
		/// <returns>A new item added to the list.</returns>
		public object AddNew()
		{
			// A fresh model group is appended to the report before the wrapper is added, keeping
			// both lists aligned and at the same count.
			DesignTableGroup newValue = CreateDesignWrapper(new GrapeCity.ActiveReports.PageReportModel.TableGroup());
			_realCollection.Add((GrapeCity.ActiveReports.PageReportModel.TableGroup)newValue);
			List.Add(newValue);
			return newValue;
		}

		/// <summary>
		/// Gets whether items in the list can be edited.
		/// </summary>
		public bool AllowEdit
		{
			get { return true; }
		}

		/// <summary>
		/// Removes a PropertyDescriptor from the indexes used for searching.
		/// </summary>
		/// <param name="property">The PropertyDescriptor to remove from the indexes used for searching.</param>
		public void RemoveIndex(PropertyDescriptor property)
		{ }

		#endregion

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			this.OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			this.OnListChanged(ListChangedType.ItemAdded, index, -1);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			this.OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}
	}
}
