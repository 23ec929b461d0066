/*
 * Wraps each category grouping of a chart report item in a DesignCategoryGrouping and exposes the
 * set to the chart designer as an editable IBindingList. The constructor loads the wrappers
 * straight into InnerList, while Add, Insert, Remove and Move go through List, whose completion
 * hooks raise ListChanged events. The Commit overrides write those edits back into the chart's
 * CategoryGroupings, and UpdateProperty reports that collection to the designer's
 * IComponentChangeService. A suppression counter, shared by Move and OnBindingListChanged, lets a
 * move surface as item changes rather than as a delete plus an add.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class DesignCategoryGroupings : DesignCollection2, IBindingList
	{
		public DesignCategoryGroupings(ChartDesigner designer)
			: base(designer.ReportItem, "CategoryGroupings", designer.ReportItem)
		{
			this.designer = designer;

			GrapeCity.ActiveReports.PageReportModel.Chart chart = designer.ReportItem;
			foreach(GrapeCity.ActiveReports.PageReportModel.CategoryGrouping categoryGrouping in chart.CategoryGroupings)
			{
				DesignCategoryGrouping chartCategoryGrouping =
					new DesignCategoryGrouping(chart, categoryGrouping, this);
				
				// Existing groupings go into InnerList rather than through List, the path the edit
				// methods below use.
				InnerList.Add(chartCategoryGrouping);
			}

			// The change service is looked up only when the chart is sited.
			if(designer.ReportItem.Site != null)
			{
				this.componentChangeService = designer.ReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			}
		}

		public int Add(GrapeCity.ActiveReports.PageReportModel.CategoryGrouping value)
		{
			// Wraps the model grouping against the chart first, so callers may pass either a model
			// object or a ready wrapper.
			return Add(new DesignCategoryGrouping(this.designer.ReportItem, value, this));
		}

		public int Add(DesignCategoryGrouping value)
		{
			return List.Add(value);
		}

		public void Insert(int index, GrapeCity.ActiveReports.PageReportModel.CategoryGrouping value)
		{
			Insert(index, new DesignCategoryGrouping(this.designer.ReportItem, value, this));
		}

		public void Insert(int index, DesignCategoryGrouping value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Replaces the base indexer with a typed one; an item of another type comes back as null
		/// because of the as cast.
		/// </summary>
		public new DesignCategoryGrouping this[int index]
		{
			get
			{
				return List[index] as DesignCategoryGrouping;
			}
		}

		public int IndexOf(DesignCategoryGrouping value)
		{
			return List.IndexOf(value);
		}

		public void Remove(DesignCategoryGrouping value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Rebuilds the chart's CategoryGroupings from scratch, in this collection's order, adding
		/// each wrapper as the model item.
		/// </summary>
		protected override void CommitAll()
		{
			designer.ReportItem.CategoryGroupings.Clear();

			foreach (DesignCategoryGrouping categoryGrouping in this)
			{
				this.designer.ReportItem.CategoryGroupings.Add(categoryGrouping);
			}
		}

		protected override void CommitInsert(int index)
		{
			// Inserts at the same index as in this list, so the model list and this list must
			// share positions.
			designer.ReportItem.CategoryGroupings.Insert(index, this[index]);
		}

		protected override void CommitRemove(object value)
		{
			this.designer.ReportItem.CategoryGroupings.Remove(value as DesignCategoryGrouping);
		}

		protected override void CommitSet(int index)
		{
			// Skips the write when the model has no slot at that index; with two model groupings
			// and index 2, nothing is set.
			if (this.designer.ReportItem.CategoryGroupings.Count <= index)
			{
				return;
			}
			this.designer.ReportItem.CategoryGroupings[index] = this[index];
		}

		protected override void UpdateProperty()
		{
			// Passes the same collection as both old and new value, so listeners learn that
			// CategoryGroupings changed but get no earlier state.
			componentChangeService.OnComponentChanged(
				this.designer.ReportItem, 
				PropertyDescriptor, 
				designer.ReportItem.CategoryGroupings, 
				designer.ReportItem.CategoryGroupings);
		}

		#region IBindingList Members

		public void Move(int currentIndex, int newIndex)
		{
			if (currentIndex == newIndex)
			{
				return;
			}
			// Equal indices return before this check, so a move to the same place never throws,
			// even when the index is out of range.
			if (currentIndex < 0 || currentIndex >= Count)
			{
				throw new ArgumentOutOfRangeException("currentIndex");
			}
			if (newIndex < 0 || newIndex >= Count)
			{
				throw new ArgumentOutOfRangeException("newIndex");
			}
			// A null slot stays where it is, with no move and no event.
			object value = InnerList[currentIndex];
			if (value == null)
			{
				return;
			}
			BeginUpdate();
			// While the counter is raised, OnBindingListChanged drops the ItemDeleted and
			// ItemAdded events from the remove and insert; the finally block restores it even if
			// List throws.
			supressBindingListNotifications++;
			try
			{
				List.RemoveAt(currentIndex);
				List.Insert(newIndex, value);
			}
			finally
			{
				supressBindingListNotifications--;
				EndUpdate();
			}
			// Example: moving 0 to 2 in [a,b,c] removes a to give [b,c], inserts at 2 to give
			// [b,c,a], then reports ItemChanged at 0 and 2 only.
			OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, currentIndex));
			OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, newIndex));
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			// Setting the same reference raises nothing; a different object is reported as
			// ItemAdded at that index.
			if (oldValue != newValue)
			{
				OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
			}
		}

		/// <summary>
		/// Lets a wrapper report its own edits as ItemChanged; a wrapper not in this list is
		/// ignored.
		/// </summary>
		internal void NotifyListItemChanged(DesignCategoryGrouping item)
		{
			int index = InnerList.IndexOf(item);

			if (index < 0)
			{
				return;
			}

			OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
		}

		#endregion

		#region IBindingList Members

		event ListChangedEventHandler IBindingList.ListChanged
		{
			add { _bindingListListChangedStorage += value; }
			remove { _bindingListListChangedStorage -= value; }
		}

		private void OnBindingListChanged(ListChangedEventArgs e)
		{
			if (supressBindingListNotifications > 0)
			{
				return;
			}
			// HasPendingChanges is set even when no handler is attached, but not while
			// notifications are suppressed.
			HasPendingChanges = true;
			if (_bindingListListChangedStorage != null)
			{
				_bindingListListChangedStorage(this, e);
			}
		}

		object IBindingList.AddNew()
		{
			// Creates an empty model grouping, wraps it through Add and returns the wrapper at the
			// index Add reported.
			int index = Add(new GrapeCity.ActiveReports.PageReportModel.CategoryGrouping());
			return this[index];
		}

		bool IBindingList.AllowNew { get { return true; } }
		bool IBindingList.AllowEdit { get { return true; } }
		bool IBindingList.AllowRemove { get { return true; } }
		bool IBindingList.SupportsChangeNotification { get { return true; } }
		bool IBindingList.SupportsSearching { get { return false; } }
		bool IBindingList.SupportsSorting { get { return false; } }
		bool IBindingList.IsSorted { get { return false; } }

		/// <summary>
		/// Indexing, sorting and searching are unsupported, matching the false flags above.
		/// </summary>
		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			throw new NotSupportedException();
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			throw new NotSupportedException();
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			throw new NotSupportedException();
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
			throw new NotSupportedException();
		}

		void IBindingList.RemoveSort()
		{
			throw new NotSupportedException();
		}

		PropertyDescriptor IBindingList.SortProperty { get { throw new NotSupportedException(); } }
		ListSortDirection IBindingList.SortDirection { get { throw new NotSupportedException(); } }
		#endregion
	}
}
