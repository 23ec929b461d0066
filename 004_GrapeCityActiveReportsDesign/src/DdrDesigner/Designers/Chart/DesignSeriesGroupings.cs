/*
 * Presents a chart report item's series groupings to the chart designer as an editable
 * IBindingList of DesignSeriesGrouping wrappers. The constructor builds the wrappers directly in
 * InnerList and, in the detail-area form, leaves out groupings that have static series. Edits made
 * through List raise ListChanged from the completion hooks and mark changes as pending, and the
 * Commit overrides copy them back to the chart's SeriesGroupings, with UpdateProperty announcing
 * the change through IComponentChangeService. Move shares a suppression counter with
 * OnBindingListChanged so a reorder surfaces as two item changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class DesignSeriesGroupings : DesignCollection2, IBindingList
	{
		/// <summary>
		/// The plain form loads every series grouping, including those with static series.
		/// </summary>
		public DesignSeriesGroupings(ChartDesigner designer)
			: this(designer, false)
		{
		}

		public DesignSeriesGroupings(ChartDesigner designer, bool isDetailArea)
			: base(designer.ReportItem, "SeriesGroupings", designer.ReportItem)
		{
			this.designer = designer;

			GrapeCity.ActiveReports.PageReportModel.Chart chart = designer.ReportItem;
			foreach(GrapeCity.ActiveReports.PageReportModel.SeriesGrouping seriesGrouping in chart.SeriesGroupings)
			{
				// A null or empty StaticSeries keeps the grouping; with three groupings of which
				// the second has two static series, the list holds two wrappers, at indices 0 and
				// 1.
				if(isDetailArea && seriesGrouping.StaticSeries != null && seriesGrouping.StaticSeries.Count > 0)
				{
					continue;
				}

				DesignSeriesGrouping chartSeriesGrouping = 
					new DesignSeriesGrouping(chart, seriesGrouping, this);

				// Items go into InnerList rather than through List, the path the edit methods
				// below use.
				InnerList.Add(chartSeriesGrouping);
			}

			if(designer.ReportItem.Site != null)
			{
				this.componentChangeService =  designer.ReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			}
		}

		public int Add(GrapeCity.ActiveReports.PageReportModel.SeriesGrouping value)
		{
			// The wrapper is bound to the chart and to this collection before it is added.
			DesignSeriesGrouping item = new DesignSeriesGrouping(this.designer.ReportItem, value, this);
			return	Add(item);
		}
		public int Add(DesignSeriesGrouping value)
		{
			return List.Add(value);
		}
		public void Insert(int index, GrapeCity.ActiveReports.PageReportModel.SeriesGrouping value)
		{
			Insert(index, new DesignSeriesGrouping(this.designer.ReportItem, value, this));
		}
		public void Insert(int index, DesignSeriesGrouping value)
		{
			List.Insert(index, value);
		}
		/// <summary>
		/// Hides the base indexer; an item of another type reads as null because of the as cast.
		/// </summary>
		public new DesignSeriesGrouping this[int index]
		{
			get
			{
				return List[index] as DesignSeriesGrouping;
			}
		}
		public int IndexOf(DesignSeriesGrouping value)
		{
			return List.IndexOf(value);
		}
		public void Remove(DesignSeriesGrouping value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Clears the model list and refills it with this collection's wrappers in their current
		/// order.
		/// </summary>
		protected override void CommitAll()
		{
			designer.ReportItem.SeriesGroupings.Clear();

			foreach (DesignSeriesGrouping seriesGrouping in this)
			{
				this.designer.ReportItem.SeriesGroupings.Add(seriesGrouping);
			}
		}

		protected override void CommitInsert(int index)
		{
			// Reuses this list's index on the model list, so positions must line up between the
			// two.
			designer.ReportItem.SeriesGroupings.Insert(index, this[index]);
		}

		protected override void CommitRemove(object value)
		{
			designer.ReportItem.SeriesGroupings.Remove(value as DesignSeriesGrouping);
		}

		protected override void CommitSet(int index)
		{
			// Returns without writing when the model holds no item at that index; with a model
			// count of 1, index 1 is skipped.
			if (this.designer.ReportItem.SeriesGroupings.Count <= index)
			{
				return;
			}
			this.designer.ReportItem.SeriesGroupings[index] = this[index];
		}

		protected override void UpdateProperty()
		{
			// Old and new value are the same collection object, so listeners see only that
			// SeriesGroupings changed.
			componentChangeService.OnComponentChanged(
				this.designer.ReportItem, 
				PropertyDescriptor, 
				designer.ReportItem.SeriesGroupings, 
				designer.ReportItem.SeriesGroupings);
		}

		#region IBindingList Members

		public void Move(int currentIndex, int newIndex)
		{
			if (currentIndex == newIndex)
			{
				return;
			}
			if (currentIndex < 0 || currentIndex >= Count)
			{
				throw new ArgumentOutOfRangeException("currentIndex");
			}
			if (newIndex < 0 || newIndex >= Count)
			{
				throw new ArgumentOutOfRangeException("newIndex");
			}
			// If the slot holds null, nothing moves and no event is raised.
			object value = InnerList[currentIndex];
			if (value == null)
			{
				return;
			}
			BeginUpdate();
			// Raising the counter swallows the delete and add notifications from RemoveAt and
			// Insert; the finally block undoes it even when List throws.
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
			// Example: moving 2 to 0 in [a,b,c] gives [c,a,b] and reports ItemChanged at 2 and
			// then 0; the rows in between are not reported.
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
			// A different object at the index is announced as ItemAdded; assigning the same
			// reference raises nothing.
			if (oldValue != newValue)
			{
				OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
			}
		}

		/// <summary>
		/// Called with a wrapper whose contents changed; when the wrapper is not found, no event is
		/// raised.
		/// </summary>
		internal void NotifyListItemChanged(DesignSeriesGrouping item)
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

		/// <summary>
		/// A raised counter discards the event outright; otherwise the collection is marked as
		/// having pending changes before any handler runs.
		/// </summary>
		private void OnBindingListChanged(ListChangedEventArgs e)
		{
			if (supressBindingListNotifications > 0)
			{
				return;
			}
			HasPendingChanges = true;
			if (_bindingListListChangedStorage != null)
			{
				_bindingListListChangedStorage(this, e);
			}
		}

		object IBindingList.AddNew()
		{
			// AddNew goes through the model-object Add, so the new empty grouping is wrapped and
			// raises ItemAdded like any other insert.
			int index = Add(new GrapeCity.ActiveReports.PageReportModel.SeriesGrouping());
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
		/// Indexing, sorting and searching throw, in line with the false Supports flags.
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
