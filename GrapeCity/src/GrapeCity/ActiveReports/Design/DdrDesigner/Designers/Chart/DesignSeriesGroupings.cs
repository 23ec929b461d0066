/*
 * Wraps a chart's series groupings in a designer-side list that Windows Forms data binding can
 * use, and writes each list edit back to the chart's SeriesGroupings through the Commit overrides.
 * Each DesignSeriesGrouping wraps one model grouping and exposes its dynamic and static series as
 * shadow properties. Renaming a grouping calls back into its owning list, which raises ItemChanged
 * for that row. Insert, remove and set hooks pass through OnBindingListChanged, which marks
 * HasPendingChanges and raises the binding event unless Move has suppressed it. With emptyOnly the
 * list holds only groupings without static series, and CommitAll merges the rest back in.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	/// <summary>
	/// Same contract as the category list, but for the chart's SeriesGroupings.
	/// </summary>
	internal sealed class DesignSeriesGroupings : CompositeCollection, IBindingList
	{
		#region private fields

		private readonly ChartDesigner designer;
		private readonly IComponentChangeService componentChangeService;
		/// <summary>
		/// Fixed at construction; CommitAll reads it to decide whether groupings that were left out
		/// must be merged back into the model list.
		/// </summary>
		private readonly bool emptyOnly;
		/// <summary>
		/// Holds only handlers added through the explicit IBindingList.ListChanged event;
		/// OnBindingListChanged is the one place that invokes them.
		/// </summary>
		private ListChangedEventHandler _bindingListListChangedStorage;
		/// <summary>
		/// Events are dropped while this is above zero; Move raises and lowers it in a try/finally
		/// pair so it returns to zero even if a step throws.
		/// </summary>
		private int supressBindingListNotifications;
		#endregion

		/// <summary>
		/// Wraps every grouping, so index i here matches index i in the chart's list.
		/// </summary>
		public DesignSeriesGroupings(ChartDesigner designer)
			: this(designer, false)
		{

		}
		/// <summary>
		/// When emptyOnly is set, only groupings with no static series are wrapped, so indexes here
		/// can differ from the chart's list; CommitAll keeps the groupings that were left out in
		/// their places.
		/// </summary>
		public DesignSeriesGroupings(ChartDesigner designer, bool emptyOnly)
			: base(designer.ReportItem, "SeriesGroupings", designer.ReportItem)
		{
			this.designer = designer;
			this.emptyOnly = emptyOnly;
			PageReportModel.Chart chart = designer.ReportItem;
			// Wrappers are added in model order; CommitInsert and CommitSet use the same index in
			// both lists.
			foreach (PageReportModel.SeriesGrouping grouping in chart.SeriesGroupings)
			{
				// A null StaticSeries counts as empty.
				if(!emptyOnly || grouping.StaticSeries==null || grouping.StaticSeries.Count<=0)
				{
					DesignSeriesGrouping designGrouping = new DesignSeriesGrouping(chart, grouping, this);
					InnerList.Add(designGrouping);
				}
			}
			// Without a site there is no change service, and UpdateProperty would then fail on the
			// null reference.
			if (designer.ReportItem.Site != null)
				componentChangeService = designer.ReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
		}
		#region public members
		/// <summary>
		/// The new wrapper is tied to this designer's chart and to this list as owner, so renaming
		/// it reaches NotifyListItemChanged.
		/// </summary>
		public int Add(PageReportModel.SeriesGrouping value)
		{
			var designGrouping = new DesignSeriesGrouping(designer.ReportItem, value, this);
			return Add(designGrouping);
		}

		public int Add(DesignSeriesGrouping value)
		{
			// Goes through List rather than InnerList, so the insert hook OnInsertComplete runs
			// and raises ItemAdded.
			return List.Add(value);
		}

		public void Insert(int index, PageReportModel.SeriesGrouping value)
		{
			Insert(index, new DesignSeriesGrouping(designer.ReportItem, value, this));
		}

		public void Insert(int index, DesignSeriesGrouping value)
		{
			List.Insert(index, value);
		}

		public DesignSeriesGrouping this[int index]
		{
			get
			{
				// The as cast yields null for an element that is not a DesignSeriesGrouping.
				return List[index] as DesignSeriesGrouping;
			}
		}

		public int IndexOf(DesignSeriesGrouping item)
		{
			return List.IndexOf(item);
		}

		public void Remove(DesignSeriesGrouping value)
		{
			List.Remove(value);
		}

		#endregion

		#region base class overrides

		/// <summary>
		/// Rebuilds the model list from the wrappers. Example with emptyOnly: model [A(static),
		/// B(empty), C(static)] and wrappers [B, D] give A, then B from the wrappers, then C, then
		/// D appended: [A, B, C, D].
		/// </summary>
		protected override void CommitAll()
		{
			var wrapped = new System.Collections.Generic.List<PageReportModel.SeriesGrouping>();
			foreach (DesignSeriesGrouping wrapper in this)
			{
				wrapped.Add((PageReportModel.SeriesGrouping)wrapper);
			}
			var merged = new System.Collections.Generic.List<PageReportModel.SeriesGrouping>();
			int next = 0;
			if (emptyOnly)
			{
				foreach (PageReportModel.SeriesGrouping grouping in designer.ReportItem.SeriesGroupings)
				{
					// A grouping with static series that no wrapper holds keeps its slot; every
					// other model slot takes the next wrapper in order, and once the wrappers run
					// out, such slots are dropped.
					if (grouping.StaticSeries != null && grouping.StaticSeries.Count > 0 && !wrapped.Contains(grouping))
						merged.Add(grouping);
					else if (next < wrapped.Count)
						merged.Add(wrapped[next++]);
				}
			}
			// Wrappers not yet placed are appended; without emptyOnly next is still 0, so this
			// copies the whole list in order.
			for (; next < wrapped.Count; next++)
			{
				merged.Add(wrapped[next]);
			}
			// The merged list is built from the current model list before clearing, because
			// clearing first would lose the groupings that were left out.
			designer.ReportItem.SeriesGroupings.Clear();

			foreach (PageReportModel.SeriesGrouping grouping in merged)
			{
				designer.ReportItem.SeriesGroupings.Add(grouping);
			}
		}

		protected override void CommitInsert(int index)
		{
			// Inserts the wrapped model object at the same index the wrapper now occupies.
			designer.ReportItem.SeriesGroupings.Insert(index, (PageReportModel.SeriesGrouping)this[index]);
		}

		protected override void CommitRemove(object value)
		{
			designer.ReportItem.SeriesGroupings.Remove((PageReportModel.SeriesGrouping)(value as DesignSeriesGrouping));
		}

		protected override void CommitSet(int index)
		{
			// An index past the end of the model list is ignored, so a set is never turned into an
			// append.
			if (designer.ReportItem.SeriesGroupings.Count <= index)
			{
				return;
			}
			designer.ReportItem.SeriesGroupings[index] = (PageReportModel.SeriesGrouping)this[index];
		}

		protected override void UpdateProperty()
		{
			// The same collection is passed as old and new value, since it is edited in place.
			componentChangeService.OnComponentChanged(designer.ReportItem, PropertyDescriptor, designer.ReportItem.SeriesGroupings, designer.ReportItem.SeriesGroupings);
		}


		/// <summary>
		/// Moves one grouping; newIndex may equal Count, which is checked before the removal
		/// shrinks the list.
		/// </summary>
		public void Move(int currentIndex, int newIndex)
		{
			if (currentIndex == newIndex)
				return;
			// Both indexes must lie in 0..Count-1; with three items, newIndex 3 throws.
			if (currentIndex < 0 || currentIndex >= Count)
				throw new ArgumentOutOfRangeException("currentIndex");
			if (newIndex < 0 || newIndex >= Count)
				throw new ArgumentOutOfRangeException("newIndex");
			// A null slot leaves the list unchanged and raises no event.
			object item = InnerList[currentIndex];
			if (item == null)
				return;
			// Intermediate delete and add events are suppressed; two ItemChanged events for the
			// old and new slots follow.
			BeginUpdate();
			// The counter silences OnBindingListChanged for the removal and insertion below, so
			// bound controls never see the row missing.
			supressBindingListNotifications++;
			try
			{
				// After RemoveAt the list is one shorter, and Insert puts the item at its final
				// position: [A, B, C] moving 0 to 2 becomes [B, C] and then [B, C, A].
				List.RemoveAt(currentIndex);
				List.Insert(newIndex, item);
			}
			finally
			{
				supressBindingListNotifications--;
				EndUpdate();
			}
			// Raised after the counter is back to zero, so these two events also set
			// HasPendingChanges.
			OnBindingListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemChanged, currentIndex));
			OnBindingListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemChanged, newIndex));
		}



		protected override void OnInsertComplete(int index, object value)
		{
			// The base hook runs first, so the item is already in place when bound controls are
			// told ItemAdded.
			base.OnInsertComplete(index, value);
			OnBindingListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemAdded, index));
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			OnBindingListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemDeleted, index));
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			// Compared by reference; setting the same object again raises nothing, and a real
			// replacement is reported as ItemAdded at that index.
			if (oldValue != newValue)
				OnBindingListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemAdded, index));
		}

		/// <summary>
		/// Called by a wrapper when its display name changes; a wrapper no longer in the list is
		/// ignored.
		/// </summary>
		internal void NotifyListItemChanged(DesignSeriesGrouping group)
		{
			// Looks up the wrapper in the current list, so the row index stays right after moves.
			int index = InnerList.IndexOf(group);
			if (index < 0)
			{
				return;
			}
			// The old index of -1 marks this as an edit in place, not a move.
			OnBindingListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemChanged, index, -1));
		}
		#endregion


		#region IBindingList Members

		event ListChangedEventHandler IBindingList.ListChanged
		{
			add { _bindingListListChangedStorage += value; }
			remove { _bindingListListChangedStorage -= value; }
		}


		private void OnBindingListChanged(ListChangedEventArgs args)
		{
			// While suppressed, nothing is marked pending, so the caller must raise its own
			// notifications afterwards.
			if (supressBindingListNotifications > 0)
				return;
			HasPendingChanges = true;
			if (_bindingListListChangedStorage != null)
				_bindingListListChangedStorage(this, args);
		}

		object IBindingList.AddNew()
		{
			// Appends a new empty model grouping and returns its wrapper, which is the object the
			// binding source edits.
			int newIndex = Add(new PageReportModel.SeriesGrouping());
			return this[newIndex];
		}

		bool IBindingList.AllowNew
		{
			get
			{
				return true;
			}
		}

		bool IBindingList.AllowEdit
		{
			get
			{
				return true;
			}
		}

		bool IBindingList.AllowRemove
		{
			get
			{
				return true;
			}
		}

		bool IBindingList.SupportsChangeNotification
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Searching and sorting are not offered; the index and sort members below throw
		/// NotSupportedException.
		/// </summary>
		bool IBindingList.SupportsSearching
		{
			get
			{
				return false;
			}
		}

		bool IBindingList.SupportsSorting
		{
			get
			{
				return false;
			}
		}

		bool IBindingList.IsSorted
		{
			get
			{
				return false;
			}
		}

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

		PropertyDescriptor IBindingList.SortProperty
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		ListSortDirection IBindingList.SortDirection
		{
			get
			{
				throw new NotSupportedException();
			}
		}
		#endregion
	}

	/// <summary>
	/// Wraps one series grouping; the dynamic series are stored in the same
	/// DesignDynamicCategoriesSeries type that category groupings use.
	/// </summary>
	internal sealed class DesignSeriesGrouping : CompositeProperty
	{
		/// <summary>
		/// Supplies the site for the designer host lookup and is passed to each dynamic series
		/// wrapper.
		/// </summary>
		private readonly PageReportModel.Chart chart;
		/// <summary>
		/// May be null; RaiseItemChanged then does nothing.
		/// </summary>
		private readonly DesignSeriesGroupings _owner;
		private DesignDynamicCategoriesSeries dynamicSeries;
		public DesignDynamicCategoriesSeries DynamicSeries => dynamicSeries;

		private readonly DesignStaticMemberCollection staticSeries;
		public DesignStaticMemberCollection StaticSeries => staticSeries;

		public DesignSeriesGrouping(PageReportModel.Chart chart, PageReportModel.SeriesGrouping grouping, DesignSeriesGroupings owner)
			: base(grouping, "SeriesGrouping", owner)
		{
			this.chart = chart;
			// The wrapper is created through the designer host, so the chart must be sited before
			// construction.
			dynamicSeries = CreateDesignWrapper(grouping.DynamicSeries);
			// The shadow property key is the reflected property's name, so it must name the
			// DynamicSeries property declared above.
			PropertyInfo pi = typeof(DesignSeriesGrouping).GetProperty("DynamicSeries", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			ShadowProperties[pi.Name] = new ReflectedShadowProperty(this, pi, this);

			// Static series are wrapped directly, without the designer host, under the property
			// name "StaticSeries".
			staticSeries = new DesignStaticMemberCollection(this, "StaticSeries", grouping.StaticSeries);
			pi = typeof(DesignSeriesGrouping).GetProperty("StaticSeries", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			ShadowProperties[pi.Name] = new ReflectedShadowProperty(this, pi, this);

			_owner = owner;
		}
		public static explicit operator PageReportModel.SeriesGrouping(DesignSeriesGrouping designGrouping)
		{
			// Returns the wrapped model grouping, or null if the wrapped object is not a
			// SeriesGrouping.
			return (designGrouping as ICompositeProperty).WrappedInstance as PageReportModel.SeriesGrouping;
		}

		/// <summary>
		/// The argument is not used; the wrapper is rebuilt from the wrapped grouping's current
		/// DynamicSeries.
		/// </summary>
		public void SetDynamicSeries(PageReportModel.DynamicCategoriesSeries dynamicSeries)
		{
			var wrapped = ((this as ICompositeProperty).WrappedInstance as PageReportModel.SeriesGrouping);
			if (wrapped == null)
				return;

			// Only this field is replaced; the earlier wrapper created through the host is not
			// removed here.
			this.dynamicSeries = CreateDesignWrapper(wrapped.DynamicSeries);
		}

		public const string DisplayMemberPropertyName = "Name";

		/// <summary>
		/// The display name lives on the dynamic series grouping; the owner is notified only when
		/// the value actually differs.
		/// </summary>
		public string Name

		{
			get
			{
				return DynamicSeries.Grouping.Name;
			}
			set
			{
				if (DynamicSeries.Grouping.Name != value)
				{
					DynamicSeries.Grouping.Name = value;
					RaiseItemChanged();
				}
			}
		}

		private void RaiseItemChanged()
		{
			if (_owner != null)
			{
				_owner.NotifyListItemChanged(this);
			}
		}

		private DesignDynamicCategoriesSeries CreateDesignWrapper(PageReportModel.DynamicCategoriesSeries series)
		{
			// Creating the wrapper through the designer host places it in the design container
			// before Initialize binds it to this grouping.
			var wrapper = DesignerHost.CreateComponent(typeof(DesignDynamicCategoriesSeries)) as DesignDynamicCategoriesSeries;
			wrapper.Initialize(this, "DynamicSeries", series, chart);
			return wrapper;
		}

		System.ComponentModel.Design.IDesignerHost host;

		System.ComponentModel.Design.IDesignerHost DesignerHost
		{
			get
			{
				if (host == null)
				{
					// Fetched on first use and cached; an unsited chart makes chart.Site null
					// here.
					host = chart.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
				}
				return host;
			}
		}
	}


}
