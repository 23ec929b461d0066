/*
 * Wraps a matrix's row groupings for binding to a designer list, keeping only those without static
 * rows. It holds two parallel lists in the same order: the inherited list of DesignRowGrouping
 * wrappers and _realCollection of the underlying model groupings. Add, AddNew, Remove, Clear and
 * the move methods change both lists together, so an index into one matches the other. List
 * changes reach binders through the ListChanged event.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;
    using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

    internal sealed class DesignRowGroupingCollection : CollectionBase, IBindingList
    {
        /// <summary>
        /// Filtered copy of the model groupings, kept index-aligned with the wrapper list; it stays
        /// null when the constructor receives a null collection.
        /// </summary>
        private PageReportModel.RowGroupingCollection _realCollection;
        private PageReportModel.ReportItem _reportItem;

        public DesignRowGroupingCollection(PageReportModel.RowGroupingCollection rowGroupingCollection, PageReportModel.ReportItem reportItem)
        {
            _reportItem = reportItem;

            // Groupings that have static rows are skipped here and in CreateRealCollection with
            // the same test. For example, model [A (static rows), B, C] gives real [B, C] and
            // wrappers [B', C'].
            if (rowGroupingCollection != null)
            {
                CreateRealCollection(rowGroupingCollection);
                foreach (PageReportModel.RowGrouping rowGrouping in rowGroupingCollection)
                {
                    if (rowGrouping.StaticRows == null || rowGrouping.StaticRows.Count <= 0)
                    {
                        // InnerList is used so that building the list raises no insert hooks or
                        // ListChanged events.
                        InnerList.Add(CreateDesignWrapper(rowGrouping));
                    }
                }
            }
        }

        private void CreateRealCollection(PageReportModel.RowGroupingCollection rowGroupingCollection)
        {
            _realCollection = PageReportModel.RowGroupingCollection.Create();

            var filteredGroupings = rowGroupingCollection.Cast<PageReportModel.RowGrouping>().Where(rowGrouping => rowGrouping.StaticRows == null || !(rowGrouping.StaticRows.Count > 0));

            foreach (PageReportModel.RowGrouping rowGrouping in filteredGroupings)
            {
                _realCollection.Add(rowGrouping);
            }
        }

        /// <summary>
        /// Rebuilds the model list from the current wrapper order, converting each wrapper back to
        /// its model grouping. The move methods call it after reordering InnerList directly.
        /// </summary>
        private void UpdateRealCollection()
        {
            _realCollection.Clear();
            for (int i = 0; i < List.Count; i++)
            {
                _realCollection.Add((PageReportModel.RowGrouping)this[i]);
            }
        }

        private DesignRowGrouping CreateDesignWrapper(PageReportModel.RowGrouping realObject)
        {
            return new DesignRowGrouping(realObject, this, _reportItem);
        }

        /// <summary>
        /// The model grouping is appended first, so that both lists stay aligned when List.Add
        /// raises OnInsertComplete and the ItemAdded event.
        /// </summary>
        public int Add(DesignRowGrouping rowGrouping)
        {
            _realCollection.Add((PageReportModel.RowGrouping)rowGrouping);
            return List.Add(rowGrouping);
        }

        /// <summary>
        /// List.Remove triggers OnRemove, which drops the model entry at the same index, and then
        /// OnRemoveComplete, which raises ItemDeleted.
        /// </summary>
        public void Remove(DesignRowGrouping rowGrouping)
        {
            List.Remove(rowGrouping);
        }

        public void MoveUp(int index)
        {
            // Index 0 cannot move up; any index outside 1..Count-1 throws.
            if (index <= 0 || index >= Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            object moving = InnerList[index];
            if (moving == null)
                return;

            // The remove and insert on InnerList raise nothing, so UpdateRealCollection
            // restores the model order.
            InnerList.RemoveAt(index);
            InnerList.Insert(index - 1, moving);
            UpdateRealCollection();

            // Reported as a single ItemMoved from index to index - 1.
            ListChangedEventHandler handler = keh;
            if (handler != null)
                handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
        }

        public void MoveDown(int index)
        {
            // The last item cannot move down, so the valid range is 0..Count-2.
            if (index < 0 || index >= Count - 1)
                throw new ArgumentOutOfRangeException(nameof(index));

            object moving = InnerList[index];
            if (moving == null)
                return;

            InnerList.RemoveAt(index);
            InnerList.Insert(index + 1, moving);
            UpdateRealCollection();

            // Reported as one ItemMoved from index to index + 1.
            ListChangedEventHandler handler = keh;
            if (handler != null)
                handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
        }

        public DesignRowGrouping this[int index] => List[index] as DesignRowGrouping;

        /// <summary>
        /// Runs before the wrapper list is cleared, so both lists empty together.
        /// </summary>
        protected override void OnClear()
        {
            _realCollection.Clear();
            base.OnClear();
        }

        /// <summary>
        /// Relies on index alignment: the wrapper at index maps to the model grouping at the same
        /// index in _realCollection.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            _realCollection.RemoveAt(index);
            base.OnRemove(index, value);
        }

        /// <summary>
        /// Lets a wrapper report its own edits, for example a renamed grouping, as ItemChanged at
        /// its current position. A wrapper not in the list raises nothing.
        /// </summary>
        internal void NotifyListItemChanged(DesignRowGrouping rowGrouping)
        {
            int index = InnerList.IndexOf(rowGrouping);
            if (index < 0)
                return;

            OnListChanged(ListChangedType.ItemChanged, index, -1);
        }

        /// <summary>
        /// oldIndex is -1 for every change type except ItemMoved.
        /// </summary>
        private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
        {
            if (keh != null)
            {
                keh(this, new ListChangedEventArgs(listChangedType, newIndex, oldIndex));
            }
        }

        #region IBindingList implementation
        public void AddIndex(PropertyDescriptor property)
        {
        }

        public bool AllowNew => true;

        public bool IsReadOnly => false;

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
        }

        public PropertyDescriptor SortProperty => null;

        public int Find(PropertyDescriptor property, object key)
        {
            return 0;
        }

        public bool SupportsSorting => false;

        public bool IsSorted => false;

        public bool AllowRemove => true;

        public bool SupportsSearching => false;

        public ListSortDirection SortDirection => ListSortDirection.Ascending;

        /// <summary>
        /// Handlers are added and removed without a lock. The compare-exchange loop retries if
        /// another thread replaced keh between the read and the swap.
        /// </summary>
        public event ListChangedEventHandler ListChanged
        {
            add
            {
                ListChangedEventHandler handler = keh;
                ListChangedEventHandler initial;
                do
                {
                    initial = handler;
                    ListChangedEventHandler added = (ListChangedEventHandler)Delegate.Combine(initial, value);
                    handler = System.Threading.Interlocked.CompareExchange<ListChangedEventHandler>(ref keh, added, initial);
                } while (handler != initial);
            }
            remove
            {
                ListChangedEventHandler handler = keh;
                ListChangedEventHandler initial;
                do
                {
                    initial = handler;
                    ListChangedEventHandler removed = (ListChangedEventHandler)Delegate.Remove(initial, value);
                    handler = System.Threading.Interlocked.CompareExchange<ListChangedEventHandler>(ref keh, removed, initial);
                } while (handler != initial);
            }
        }

        public bool SupportsChangeNotification => true;

        public void RemoveSort()
        {
        }

        /// <summary>
        /// Creates a fresh model grouping and its wrapper, then appends to both lists; List.Add
        /// raises ItemAdded for the new last index.
        /// </summary>
        public object AddNew()
        {
            DesignRowGrouping newVal = CreateDesignWrapper(new PageReportModel.RowGrouping());
            _realCollection.Add((PageReportModel.RowGrouping)newVal);
            List.Add(newVal);

            return newVal;
        }

        public bool AllowEdit => true;

        public void RemoveIndex(PropertyDescriptor property)
        {
        }

        #endregion

        #region Overriden Protected Methods

        /// <summary>
        /// A value set through the IList indexer is reported as ItemChanged at that index.
        /// </summary>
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

        #region Data
        /// <summary>
        /// Backing delegate for ListChanged, read and swapped by the accessors above.
        /// </summary>
        ListChangedEventHandler keh;
        #endregion
    }
}
