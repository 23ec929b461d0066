/*
 * Presents a report GroupCollection as a bindable list of DesignBandedListGroup wrappers and keeps
 * the two lists in the same order. The constructor wraps each existing group in turn. Add, AddNew,
 * Remove, Clear and the move methods change both lists, and the completion hooks raise ListChanged
 * for bound controls. Sorting and searching are not offered.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	internal class DesignBandedListGroupCollection : CollectionBase, IBindingList
	{
		private GroupCollection _realCollection;

		public DesignBandedListGroupCollection(GroupCollection collection)
		{
			_realCollection = collection;

			if (collection != null)
				foreach (Group group in collection)
					InnerList.Add(CreateDesignWrapper(group));
		}

		/// <summary>
		/// Rebuilds the real collection from the wrappers in their current order; the move methods
		/// rely on this after reordering InnerList.
		/// </summary>
		private void UpdateRealCollection()
		{
			_realCollection.Clear();
			for (int i = 0; i < List.Count; i++)
			{
				_realCollection.Add((Group)this[i]);
			}
		}

		private DesignBandedListGroup CreateDesignWrapper(Group group)
		{
			return new DesignBandedListGroup(group, this);
		}

		/// <summary>
		/// The group enters the real collection directly; List.Add then raises ItemAdded through
		/// OnInsertComplete.
		/// </summary>
		public int Add(DesignBandedListGroup item)
		{
			_realCollection.Add((Group)item);
			return (List.Add(item));
		}

		/// <summary>
		/// List.Remove calls OnRemove with the item's index, which removes the same position from
		/// the real collection. This works only because both lists share the same order.
		/// </summary>
		public void Remove(DesignBandedListGroup item)
		{
			List.Remove(item);
		}

		/// <summary>
		/// Valid indexes run from 1 to Count-1, since the first item cannot move up. With three
		/// groups, MoveUp(2) puts the third group at index 1, rebuilds the real collection and
		/// raises ItemMoved with new index 1 and old index 2.
		/// </summary>
		public void MoveUp(int index)
		{
			if (index <= 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");


			var item = InnerList[index];
			if (item == null)
				return;

			// Remove the item and re-insert at new position
			InnerList.RemoveAt(index);
			InnerList.Insert((index - 1), item);
			UpdateRealCollection();
			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
		}

		/// <summary>
		/// Valid indexes run from 0 to Count-2, since the last item cannot move down. With two
		/// groups, MoveDown(0) swaps them and raises ItemMoved with new index 1 and old index 0.
		/// </summary>
		public void MoveDown(int index)
		{
			if (index < 0 || index >= (Count - 1))
				throw new ArgumentOutOfRangeException("index");


			var item = InnerList[index];
			if (item == null)
				return;

			// Remove the item and re-insert at new position
			InnerList.RemoveAt(index);
			InnerList.Insert((index + 1), item);
			UpdateRealCollection();
			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
		}

		public DesignBandedListGroup this[int index]
		{ get { return List[index] as DesignBandedListGroup; } }

		protected override void OnClear()
		{
			_realCollection.Clear();
			base.OnClear();
		}

		protected override void OnRemove(int index, Object value)
		{
			_realCollection.RemoveAt(index);
			base.OnRemove(index, value);
		}

		/// <summary>
		/// Called by a wrapper when one of its properties changes; items not found in this list are
		/// ignored.
		/// </summary>
		internal void NotifyListItemChanged(DesignBandedListGroup item)
		{
			int index = InnerList.IndexOf(item);
			if (index < 0)
				return;

			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		private void OnListChanged(ListChangedType ct, int index, int prevIndex)
		{
			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(ct, index, prevIndex));
		}

		#region IBindingList Members

		public void AddIndex(System.ComponentModel.PropertyDescriptor property)
		{ }//nothing to do
		public bool AllowNew { get { return true; } }
		public bool IsReadOnly { get { return false; } }
		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{ }
		public PropertyDescriptor SortProperty
		{ get { return null; } }

		public int Find(PropertyDescriptor property, object key)
		{ return 0; }

		public bool SupportsSorting { get { return false; } }
		public bool IsSorted { get { return false; } }

		public bool AllowRemove { get { return true; } }

		public bool SupportsSearching { get { return false; } }

		public ListSortDirection SortDirection { get { return ListSortDirection.Ascending; } }

		public event ListChangedEventHandler ListChanged;


		public bool SupportsChangeNotification { get { return true; } }

		public void RemoveSort()
		{ }
		/// <summary>
		/// Creates a Group for the same banded list with header and footer bands already present.
		/// It adds the group to the real collection, then to the list, which raises ItemAdded.
		/// </summary>
		public object AddNew()
		{
			// Create a group wrapper with empty Group object.
			Group group = new Group(_realCollection.BandedListComponent);
			group.CreateHeader();
			group.CreateFooter();
			DesignBandedListGroup wrapper = CreateDesignWrapper(group);
			_realCollection.Add((Group)wrapper);
			List.Add(wrapper);
			return wrapper;
		}

		public bool AllowEdit { get { return true; } }

		public void RemoveIndex(PropertyDescriptor property)
		{
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			OnListChanged(ListChangedType.ItemAdded, index, -1);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}
		#endregion
	}
}
