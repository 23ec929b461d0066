/*
 * Mirrors a chart's SeriesGroupings as a list of DesignSeriesGrouping wrappers exposed as an
 * IBindingList. When built with createMoreGroupings, groupings that have static series are left
 * out of the list. CommitAll then writes the list back around them, so they keep their model
 * positions. List edits raise ListChanged through the completion hooks and set HasPendingChanges.
 * The other Commit overrides apply single inserts, removals and sets to the model. Move reorders
 * with its intermediate events muted. UpdateProperty reports the change through the component
 * change service. Sorting, searching and indexing throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed class DesignSeriesGroupings :
        CompositeCollectionBase, IBindingList
    {
        private readonly ChartDesigner designer;
        /// <summary>
        /// Stays null when the chart has no Site when the list is built.
        /// </summary>
        private readonly IComponentChangeService componentChangeService;
        /// <summary>
        /// When true, groupings whose StaticSeries is non-empty are kept out of the list but
        /// preserved in the model by CommitAll.
        /// </summary>
        private readonly bool createMoreGroupings;

        public DesignSeriesGroupings(ChartDesigner designer)
            : this(designer, false)
        {

        }

        public DesignSeriesGroupings(ChartDesigner designer, bool createMoreGroupings)
            : base(designer.ReportItem, "SeriesGroupings", designer.ReportItem)
        {
            this.designer = designer;
            this.createMoreGroupings = createMoreGroupings;
            var chart = designer.ReportItem;
            foreach (PageModel.SeriesGrouping grouping in chart.SeriesGroupings)
            {
                // For example, with model [A (static), B, C (static), D] and filtering on, the
                // list holds only [B, D].
                if (createMoreGroupings && grouping.StaticSeries != null && grouping.StaticSeries.Count > 0)
                {
                    continue;
                }
                var seriesGrouping = new DesignSeriesGrouping(chart, grouping, this);
                InnerList.Add(seriesGrouping);
            }

            if (designer.ReportItem.Site != null)
            {
                componentChangeService =
                    designer.ReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            }
        }

        /// <summary>
        /// Goes through List, so OnInsertComplete raises ItemAdded; returns the new row index.
        /// </summary>
        public int Add(PageModel.SeriesGrouping grouping)
        {
            var groupingDesigner = new DesignSeriesGrouping(designer.ReportItem, grouping, this);
            return Add(groupingDesigner);
        }

        public int Add(DesignSeriesGrouping designGrouping)
        {
            return List.Add(designGrouping);
        }

        public void Insert(int index, PageModel.SeriesGrouping grouping)
        {
            Insert(index, new DesignSeriesGrouping(designer.ReportItem, grouping, this));
        }

        public void Insert(int index, DesignSeriesGrouping grouping)
        {
            List.Insert(index, grouping);
        }

        public new DesignSeriesGrouping this[int index]
        {
            get { return List[index] as DesignSeriesGrouping; }
        }

        public int IndexOf(DesignSeriesGrouping designGrouping)
        {
            return List.IndexOf(designGrouping);
        }

        public void Remove(DesignSeriesGrouping designSeriesGrouping)
        {
            List.Remove(designSeriesGrouping);
        }

        /// <summary>
        /// Rebuilds the model collection from scratch, so the model ends up in the order of this
        /// list, keeping any groupings that were filtered out at their positions.
        /// </summary>
        protected override void CommitAll()
        {
            // The model collection is read before it is cleared below, so the filtered-out
            // groupings can be put back.
            var model = designer.ReportItem.SeriesGroupings;
            var listItems = new List<PageModel.SeriesGrouping>();
            foreach (DesignSeriesGrouping designSeriesGrouping in this)
            {
                listItems.Add((PageModel.SeriesGrouping)designSeriesGrouping);
            }
            var merged = new List<PageModel.SeriesGrouping>();
            int next = 0;
            if (createMoreGroupings)
            {
                // Walks the model in order. A grouping with static series that is not in the list
                // keeps its slot, and every other slot takes the next list item. With model [A, B,
                // C, D] (A and C static) and the list reordered to [D, B], the result is [A, D, C,
                // B]. If the list shrank to [B], the result is [A, B, C].
                foreach (PageModel.SeriesGrouping grouping in model)
                {
                    if (grouping.StaticSeries != null && grouping.StaticSeries.Count > 0 && !listItems.Contains(grouping))
                        merged.Add(grouping);
                    else if (next < listItems.Count)
                        merged.Add(listItems[next++]);
                }
            }
            // List items not yet placed, such as new groupings or all items when filtering is off,
            // are appended in list order.
            for (; next < listItems.Count; next++)
            {
                merged.Add(listItems[next]);
            }
            // The model is cleared only after the merged order has been built from it.
            model.Clear();
            foreach (var grouping in merged)
            {
                model.Add(grouping);
            }
        }

        protected override void CommitInsert(int index)
        {
            // The list index is used directly as the model index; the wrapper must already be in
            // the list at that index.
            designer.ReportItem.SeriesGroupings.Insert(index, (PageModel.SeriesGrouping)this[index]);
        }

        protected override void CommitRemove(object value)
        {
            designer.ReportItem.SeriesGroupings.Remove((PageModel.SeriesGrouping)(value as DesignSeriesGrouping));
        }

        protected override void CommitSet(int index)
        {
            // Does nothing when the model has no item at index.
            if (designer.ReportItem.SeriesGroupings.Count <= index)
            {
                return;
            }
        
            designer.ReportItem.SeriesGroupings[index] = (PageModel.SeriesGrouping)this[index];
        }

        protected override void UpdateProperty()
        {
            // Old and new value are the same collection, which reports an in-place change.
            componentChangeService.OnComponentChanged(designer.ReportItem, PropertyDescriptor, 
                designer.ReportItem.SeriesGroupings, designer.ReportItem.SeriesGroupings);
        }

        /// <summary>
        /// Moves one row within the list. newIndex equal to Count means the end and is clamped to
        /// Count - 1. For example, with [A, B, C], Move(1, 3) gives [A, C, B].
        /// </summary>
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

            if (newIndex < 0 || newIndex > Count)
            {
                throw new ArgumentOutOfRangeException("newIndex");
            }

            if (newIndex == Count)
            {
                newIndex = Count - 1;
            }

            var item = InnerList[currentIndex];
            if (item == null)
            {
                return;
            }

            BeginUpdate();
            // Mutes the remove and insert events so that bound views see only the two ItemChanged
            // events raised after the move; finally restores the counter on failure.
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
            // Replacing a slot with a different object raises ItemAdded at that index; reassigning
            // the same object raises nothing.
            if (oldValue != newValue)
            {
                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
        }

        /// <summary>
        /// Rows not in the list, such as groupings that were filtered out, raise no event.
        /// </summary>
        internal void NotifyListItemChanged(DesignSeriesGrouping group)
        {
            var itemIndex = InnerList.IndexOf(group);
            if (itemIndex < 0)
            {
                return;
            }

            OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, itemIndex));
        }

        event ListChangedEventHandler IBindingList.ListChanged
        {
            add
            {
                _bindingListListChangedStorage += value;
            }

            remove
            {
                _bindingListListChangedStorage -= value;
            }
        }

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        private event ListChangedEventHandler _bindingListListChangedStorage = delegate { };

        private int supressBindingListNotifications = 0;
        /// <summary>
        /// Dropped while suppression is active; otherwise it marks pending changes and then
        /// notifies the bound views.
        /// </summary>
        private void OnBindingListChanged(ListChangedEventArgs eventArgs)
        {
            if (supressBindingListNotifications > 0)
            {
                return;
            }

            HasPendingChanges = true;
            _bindingListListChangedStorage(this, eventArgs);
        }


        /// <summary>
        /// Adds a new empty model grouping wrapped with this list as owner, and returns the wrapper
        /// for the binding source to edit.
        /// </summary>
        object IBindingList.AddNew()
        {
            var index = Add(new PageModel.SeriesGrouping());
            return this[index];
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

        /// <summary>
        /// These members throw because the list reports no sort, search or index support.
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

        PropertyDescriptor IBindingList.SortProperty
        {
            get { throw new NotSupportedException(); }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { throw new NotSupportedException(); }
        }
    }
}
