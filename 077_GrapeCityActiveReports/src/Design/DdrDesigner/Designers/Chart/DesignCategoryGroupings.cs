/*
 * Mirrors a chart's CategoryGroupings as a list of DesignCategoryGrouping wrappers and exposes it
 * as an IBindingList for data-bound editors. The constructor wraps each model grouping in order
 * through InnerList, so building the list raises no change events. Later edits go through List,
 * whose completion hooks raise ListChanged and mark pending changes. The Commit overrides write
 * the list's state back into the chart's model collection. UpdateProperty reports the collection
 * as changed through the component change service. Move reorders with its per-step events muted
 * and then reports both affected rows. Sorting, searching and indexing are not supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed class DesignCategoryGroupings :
        CompositeCollectionBase, IBindingList
    {
        private readonly ChartDesigner designer;
        /// <summary>
        /// Stays null when the chart has no Site at construction time.
        /// </summary>
        private readonly IComponentChangeService componentChangeService;

        public DesignCategoryGroupings(ChartDesigner designer)
            : base(designer.ReportItem, "CategoryGroupings", designer.ReportItem)
        {
            this.designer = designer;
            var chart = designer.ReportItem;
            // InnerList is used here, so no ItemAdded events fire while the initial rows are
            // loaded.
            foreach (PageModel.CategoryGrouping grouping in chart.CategoryGroupings)
            {
                var categoryGrouping = new DesignCategoryGrouping(chart, grouping, this);
                InnerList.Add(categoryGrouping);
            }

            if (designer.ReportItem.Site != null)
            {
                componentChangeService =
                    designer.ReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            }
        }

        /// <summary>
        /// Wraps a model grouping and adds it; because this goes through List, OnInsertComplete
        /// raises ItemAdded. Returns the new row index.
        /// </summary>
        public int Add(PageModel.CategoryGrouping grouping)
        {
            return Add(new DesignCategoryGrouping(designer.ReportItem, grouping, this));
        }

        public int Add(DesignCategoryGrouping designCategory)
        {
            return List.Add(designCategory);
        }

        /// <summary>
        /// Wraps the model grouping with this list as owner before inserting, so renames on it
        /// notify this list.
        /// </summary>
        public void Insert(int index, PageModel.CategoryGrouping grouping)
        {
            Insert(index, new DesignCategoryGrouping(designer.ReportItem, grouping, this));
        }

        public void Insert(int index, DesignCategoryGrouping grouping)
        {
            List.Insert(index, grouping);
        }

        /// <summary>
        /// Hides the base indexer with a typed one; an entry of another type comes back as null.
        /// </summary>
        public new DesignCategoryGrouping this[int index] => List[index] as DesignCategoryGrouping;

        public int IndexOf(DesignCategoryGrouping designGrouping)
        {
            return List.IndexOf(designGrouping);
        }

        public void Remove(DesignCategoryGrouping designSeriesGrouping)
        {
            List.Remove(designSeriesGrouping);
        }

        /// <summary>
        /// Replaces the model collection with the list's model groupings in list order. For
        /// example, a list reordered to [B, A] leaves the model holding [B, A].
        /// </summary>
        protected override void CommitAll()
        {
            designer.ReportItem.CategoryGroupings.Clear();
            foreach (DesignCategoryGrouping designSeriesGrouping in this)
            {
                designer.ReportItem.CategoryGroupings.Add((PageModel.CategoryGrouping)designSeriesGrouping);
            }
        }

        /// <summary>
        /// Reads the wrapper already stored at index, so the list must hold the new item before
        /// this runs.
        /// </summary>
        protected override void CommitInsert(int index)
        {
            designer.ReportItem.CategoryGroupings.Insert(index, (PageModel.CategoryGrouping)this[index]);
        }

        protected override void CommitRemove(object value)
        {
            // Converts the removed wrapper back to its model grouping and removes that object from
            // the model.
            designer.ReportItem.CategoryGroupings.Remove((PageModel.CategoryGrouping)(value as DesignCategoryGrouping));
        }

        protected override void CommitSet(int index)
        {
            // Nothing is written when the model has no slot at index; with a model count of 2,
            // index 2 is skipped.
            if (designer.ReportItem.CategoryGroupings.Count <= index)
            {
                return;
            }

            designer.ReportItem.CategoryGroupings[index] = (PageModel.CategoryGrouping)this[index];
        }

        protected override void UpdateProperty()
        {
            // The same collection is passed as both old and new value, reporting an in-place
            // change.
            componentChangeService.OnComponentChanged(designer.ReportItem, PropertyDescriptor,
                designer.ReportItem.CategoryGroupings, designer.ReportItem.CategoryGroupings);
        }

        /// <summary>
        /// Moves one row. newIndex may equal Count to mean the end, and it is clamped to the last
        /// slot. For example, with [A, B, C], Move(0, 3) clamps to 2 and gives [B, C, A], and
        /// Move(2, 0) gives [C, A, B]. Equal indexes return at once.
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

            // The counter makes OnBindingListChanged drop the ItemDeleted and ItemAdded events
            // from the remove and insert steps; the finally block restores it even if List throws.
            BeginUpdate();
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

            // After the move, the source and target positions are reported as changed rows instead
            // of as a delete and an add.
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

        /// <summary>
        /// An event is raised only when a different object replaces the slot; assigning the same
        /// reference raises none. The event type used is ItemAdded.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            if (oldValue != newValue)
            {
                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
        }

        /// <summary>
        /// Called by a wrapper after a rename; wrappers not found in the list are ignored.
        /// </summary>
        internal void NotifyListItemChanged(DesignCategoryGrouping group)
        {
            var itemIndex = InnerList.IndexOf(group);
            if (itemIndex < 0)
            {
                return;
            }

            OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, itemIndex));
        }

        /// <summary>
        /// The interface event is stored in a private event so that the list can raise it itself.
        /// </summary>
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
        /// Starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        private event ListChangedEventHandler _bindingListListChangedStorage = delegate { };

        /// <summary>
        /// A counter rather than a flag, so suppression can nest; events are dropped while it is
        /// above zero.
        /// </summary>
        private int supressBindingListNotifications = 0;
        private void OnBindingListChanged(ListChangedEventArgs eventArgs)
        {
            if (supressBindingListNotifications > 0)
            {
                return;
            }

            // Every raised change, including a rename, marks the list as having uncommitted
            // changes.
            HasPendingChanges = true;
            _bindingListListChangedStorage(this, eventArgs);
        }


        /// <summary>
        /// Creates an empty model grouping, wraps and adds it (raising ItemAdded), and returns the
        /// wrapper that the binding source edits.
        /// </summary>
        object IBindingList.AddNew()
        {
            var index = Add(new PageModel.CategoryGrouping());
            return this[index];
        }


        /// <summary>
        /// Adding, editing and removing are always allowed, and change notification is reported as
        /// supported.
        /// </summary>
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

        /// <summary>
        /// No search, sort or index support is offered, and the matching members below throw
        /// NotSupportedException.
        /// </summary>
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
