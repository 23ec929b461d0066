/*
 * Presents a chart's category groupings to designer UI as a bindable list of
 * DesignCategoryGrouping wrappers, each exposing a grouping's dynamic and static categories as
 * designer objects. The constructor fills the list from the chart model, and the Commit overrides
 * push inserts, removals, replacements or the whole list back into the model's CategoryGroupings.
 * Insert, remove and set hooks, plus NotifyListItemChanged (called when a wrapper's Name changes),
 * all go through OnBindingListChanged. That method marks pending changes and raises
 * IBindingList.ListChanged unless a Move is in progress.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class DesignCategoryGroupings : CompositeCollection, IBindingList
	{
		#region private fields

		private readonly ChartDesigner designer;
		private readonly IComponentChangeService componentChangeService;
		/// <summary>
		/// Backing delegate for the explicitly implemented IBindingList.ListChanged event.
		/// </summary>
		private ListChangedEventHandler _bindingListListChangedStorage;
		/// <summary>
		/// While positive, OnBindingListChanged drops notifications and leaves HasPendingChanges
		/// alone; Move raises it around its remove and reinsert.
		/// </summary>
		private int supressBindingListNotifications;
		#endregion

		#region ctor

		public DesignCategoryGroupings(ChartDesigner designer)
			: base(designer.ReportItem, "CategoryGroupings", designer.ReportItem)
		{

			this.designer = designer;
			PageReportModel.Chart chart = designer.ReportItem;
			// Wrappers are added in model order, so an index here matches the model index, which
			// CommitInsert and CommitSet rely on.
			foreach (PageReportModel.CategoryGrouping grouping in chart.CategoryGroupings)
			{
				DesignCategoryGrouping designGrouping = new DesignCategoryGrouping(chart, grouping, this);
				InnerList.Add(designGrouping);
			}
			if (designer.ReportItem.Site != null)
			{
				// Stays null when the chart has no site.
				componentChangeService = designer.ReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			}

		}
		#endregion

		#region public members

		public int Add(PageReportModel.CategoryGrouping value)
		{
			return Add(new DesignCategoryGrouping(designer.ReportItem, value, this));
		}

		public int Add(DesignCategoryGrouping value)
		{
			return List.Add(value);
		}

		public void Insert(int index, PageReportModel.CategoryGrouping value)
		{
			Insert(index, new DesignCategoryGrouping(designer.ReportItem, value, this));
		}

		public void Insert(int index, DesignCategoryGrouping value)
		{
			List.Insert(index, value);
		}

		public DesignCategoryGrouping this[int index]
		{
			get
			{
				return List[index] as DesignCategoryGrouping;
			}
		}

		public int IndexOf(DesignCategoryGrouping item)
		{
			return List.IndexOf(item);
		}

		public void Remove(DesignCategoryGrouping value)
		{
			List.Remove(value);
		}
		#endregion

		#region base class overrides

		/// <summary>
		/// Commit all the changes back to the wrapped object.
		/// </summary>
		protected override void CommitAll()
		{
			// Rebuilds the model list from scratch in this collection's order, unwrapping each
			// wrapper through its explicit conversion.
			designer.ReportItem.CategoryGroupings.Clear();

			foreach (DesignCategoryGrouping wrapper in this)
			{
				designer.ReportItem.CategoryGroupings.Add((PageReportModel.CategoryGrouping)wrapper);
			}
		}

		/// <summary>
		/// Commit an insert of an item.
		/// </summary>
		protected override void CommitInsert(int index)
		{
			// Uses the same index in the model list, so both lists must stay aligned.
			designer.ReportItem.CategoryGroupings.Insert(index, (PageReportModel.CategoryGrouping)this[index]);
		}

		/// <summary>
		/// Commit a remove of an item.
		/// </summary>
		protected override void CommitRemove(object value)
		{
			designer.ReportItem.CategoryGroupings.Remove((PageReportModel.CategoryGrouping)(value as DesignCategoryGrouping));
		}

		/// <summary>
		/// Commit a change of the wrapped list.
		/// </summary>
		protected override void CommitSet(int index)
		{
			// Skips when the model has no item at that index, e.g. index 2 when the model holds 2
			// groupings.
			if (designer.ReportItem.CategoryGroupings.Count <= index)
			{
				return;
			}
			designer.ReportItem.CategoryGroupings[index] = (PageReportModel.CategoryGrouping)this[index];
		}

		/// <summary>
		/// Mark our PropertyDescriptor as being modified.
		/// </summary>
		protected override void UpdateProperty()
		{
			// Passes the same CategoryGroupings collection as both old and new value.
			componentChangeService.OnComponentChanged(designer.ReportItem, PropertyDescriptor,
												designer.ReportItem.CategoryGroupings, designer.ReportItem.CategoryGroupings);
		}


		/// <summary>
		/// Example with 3 items: Move(0, 2) removes item 0, leaving 2 items, then inserts it at
		/// index 2, the end. Equal indexes do nothing, and out-of-range indexes throw.
		/// </summary>
		public void Move(int currentIndex, int newIndex)
		{
			if (currentIndex == newIndex)
				return;
			if (currentIndex < 0 || currentIndex >= Count)
				throw new ArgumentOutOfRangeException("currentIndex");
			if (newIndex < 0 || newIndex >= Count)
				throw new ArgumentOutOfRangeException("newIndex");
			object item = InnerList[currentIndex];
			if (item == null)
				return;
			BeginUpdate();
			// Per-step notifications are suppressed so that listeners see only the two ItemChanged
			// events raised after the move, not a delete and an add.
			supressBindingListNotifications++;
			try
			{
				List.RemoveAt(currentIndex);
				List.Insert(newIndex, item);
			}
			finally
			{
				supressBindingListNotifications--;
				EndUpdate();
			}
			OnBindingListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemChanged, currentIndex));
			OnBindingListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemChanged, newIndex));
		}


		protected override void OnInsertComplete(int index, object value)
		{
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
			// Only a different reference counts as a change; assigning the same wrapper again
			// raises nothing.
			if (oldValue != newValue)
				OnBindingListChanged(new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemAdded, index));
		}

		internal void NotifyListItemChanged(DesignCategoryGrouping group)
		{
			// Groupings not in this list, e.g. already removed ones, are ignored.
			int index = InnerList.IndexOf(group);
			if (index < 0)
			{
				return;
			}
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
			if (supressBindingListNotifications > 0)
				return;
			// HasPendingChanges is set even when nothing is subscribed.
			HasPendingChanges = true;
			if (_bindingListListChangedStorage != null)
				_bindingListListChangedStorage(this, args);
		}

		object IBindingList.AddNew()
		{
			// Creates an empty model grouping, wraps it, and returns the wrapper rather than the
			// model object.
			int newIndex = Add(new PageReportModel.CategoryGrouping());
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
		/// Searching and sorting are not supported; the members below report false or throw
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


	internal sealed class DesignCategoryGrouping : CompositeProperty
	{
		private readonly PageReportModel.Chart chart;
		private readonly DesignCategoryGroupings _owner;


		/// <summary>
		/// Unwraps to the model grouping; yields null if the wrapped instance is not a
		/// CategoryGrouping.
		/// </summary>
		public static explicit operator PageReportModel.CategoryGrouping(DesignCategoryGrouping designGrouping)
		{
			return (designGrouping as ICompositeProperty).WrappedInstance as PageReportModel.CategoryGrouping;
		}

		public DesignCategoryGrouping(PageReportModel.Chart chart, PageReportModel.CategoryGrouping categoryGrouping, DesignCategoryGroupings owner)
			: base(categoryGrouping, "CategoryGrouping", owner)
		{
			this.chart = chart;

			// CreateDesignWrapper reaches the designer host through chart.Site, so the chart must
			// be sited; this runs before _owner is assigned.
			dynamicCategories = CreateDesignWrapper(categoryGrouping.DynamicCategories);
			// Maps the property name to this class's own DynamicCategories property through a
			// ReflectedShadowProperty; StaticCategories below gets the same treatment.
			PropertyInfo pi = typeof(DesignCategoryGrouping).GetProperty("DynamicCategories", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			ShadowProperties[pi.Name] = new ReflectedShadowProperty(this, pi, this);

			staticCategories = new DesignStaticMemberCollection(this, "StaticCategories", categoryGrouping.StaticCategories);
			pi = typeof(DesignCategoryGrouping).GetProperty("StaticCategories", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			ShadowProperties[pi.Name] = new ReflectedShadowProperty(this, pi, this);

			_owner = owner;
		}

		/// <summary>
		/// Replaces the wrapper with one built from the wrapped grouping's current
		/// DynamicCategories; returns unchanged if nothing is wrapped.
		/// </summary>
		public void SetDynamicCategories(PageReportModel.DynamicCategoriesSeries dynamicCategories)
		{
			var wrapped = ((this as ICompositeProperty).WrappedInstance as PageReportModel.CategoryGrouping);
			if (wrapped == null)
				return;

			this.dynamicCategories = CreateDesignWrapper(wrapped.DynamicCategories);
		}

		public const string DisplayMemberPropertyName = "Name";

		/// <summary>
		/// Name is stored on the dynamic categories' grouping; setting a different value notifies
		/// the owning list so that bound views refresh the row.
		/// </summary>
		public string Name

		{
			get
			{
				return DynamicCategories.Grouping.Name;
			}
			set
			{
				if (DynamicCategories.Grouping.Name != value)
				{
					DynamicCategories.Grouping.Name = value;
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

		private DesignDynamicCategoriesSeries dynamicCategories;

		private readonly DesignStaticMemberCollection staticCategories;

		public DesignDynamicCategoriesSeries DynamicCategories => dynamicCategories;

		public DesignStaticMemberCollection StaticCategories => staticCategories;

		/// <summary>
		/// The wrapper is created as a component of the designer host, then Initialize binds it to
		/// the model series and the chart.
		/// </summary>
		private DesignDynamicCategoriesSeries CreateDesignWrapper(PageReportModel.DynamicCategoriesSeries categories)
		{
			var wrapper = DesignerHost.CreateComponent(typeof(DesignDynamicCategoriesSeries)) as DesignDynamicCategoriesSeries;
			wrapper.Initialize(this, "DynamicCategories", categories, chart);
			return wrapper;
		}


		System.ComponentModel.Design.IDesignerHost host;

		/// <summary>
		/// Looked up from chart.Site on first use and cached; if the service is missing it stays
		/// null and is looked up again next time.
		/// </summary>
		System.ComponentModel.Design.IDesignerHost DesignerHost
		{
			get
			{
				if (host == null)
				{
					host = chart.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
				}
				return host;
			}
		}
	}
}
