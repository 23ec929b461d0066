/*
 * Presents a report item's list of ExpressionInfo values as a bindable list of
 * ExpressionInfoWrapper objects, so that designer grids can show, add, remove, reorder and edit
 * the list's entries. Every change goes to both the wrapper list and the real IList it was built
 * from. CollectionBase hooks keep the two lists in step for removals, clears and indexed sets,
 * while Add, AddNew and the move methods write to the real list themselves. Each change raises
 * ListChanged for bound controls, and changes that pass through the hooks or NotifyListItemChanged
 * also tell the owner's IComponentChangeService that the item changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    ///  ExpressionInfoCollectionBindingList
    /// </summary>
    internal sealed class ExpressionInfoCollectionBindingList : CollectionBase, IBindingList, ITypedList
    {
        /// <summary>
        /// Serialized name
        /// </summary>
        public static string MappingName => "ExpressionInfoCollectionBindingList";

        /// <summary>
        /// ExpressionInfoCollectionBindingList
        /// </summary>
        /// <param name="expressionInfoCollection"></param>
        public ExpressionInfoCollectionBindingList(IList<ExpressionInfo> expressionInfoCollection, ReportItem owner)
        {
            // The real collection is kept by reference, so later edits through this list change
            // the owner's own list; a null collection just leaves this list empty.
            _realCollection = expressionInfoCollection;
            _owner = owner;
            if (expressionInfoCollection != null)
            {
                // Each wrapper is given its starting position, matching the order of the source
                // list.
                int index = 0;
                foreach (var exp in expressionInfoCollection)
                {
                    // InnerList is used rather than List so that building the list fires no
                    // CollectionBase hooks: no events, and no writes back into the collection
                    // being read.
                    InnerList.Add(CreateDesignWrapper(exp, index));
                    index++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the real collection in the current order of this list; the move methods need
        /// this because InnerList.Insert skips the hooks that would update it.
        /// </summary>
        private void UpdateRealCollection()
        {
            _realCollection.Clear();
            for (int i = 0; i < List.Count; i++)
            {
                _realCollection.Add((ExpressionInfo)this[i]);
            }
        }

        /// <summary>
        /// CreateDesignWrapper
        /// </summary>
        /// <param name="realObject"></param>
        /// <returns></returns>
        public ExpressionInfoWrapper CreateDesignWrapper(ExpressionInfo realObject, int index)
        {
            return new ExpressionInfoWrapper(this, realObject, index);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public int Add(ExpressionInfoWrapper expression)
        {
            // CollectionBase has no OnInsert override here, so the real list must get the wrapper
            // itself before List.Add, which then raises ItemAdded through OnInsertComplete.
            _realCollection.Add(expression);
            return List.Add(expression);
        }

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public void Remove(ExpressionInfoWrapper expression)
        {
            // List.Remove goes through OnRemove, which drops the matching entry from the real
            // collection at the same index, then raises ItemDeleted.
            List.Remove(expression);

            // Wrappers after the removed one shift down by one, so each wrapper's stored index is
            // reset to its new position; for example, removing item 1 of 4 moves the old items 2
            // and 3 to indexes 1 and 2.
            for (int i = 0; i < List.Count; i++)
            {
                var wrapper = List[i] as ExpressionInfoWrapper;
                if (wrapper != null)
                {
                    wrapper.SetIndex(i);
                }
            }
        }

        /// <summary>
        /// Moves the item up.
        /// </summary>
        /// <param name="index">The index.</param>
        public void MoveUp(int index)
        {
            // Index 0 has nothing above it, so valid values run from 1 to Count - 1.
            if (index <= 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            var item = InnerList[index];
            if (item == null)
            {
                return;
            }

            // RemoveAt runs the hooks: it removes the entry from the real list and raises
            // ItemDeleted before the item is put back one place higher.
            RemoveAt(index);
            InnerList.Insert(index - 1, item);
            UpdateRealCollection();
            if (ListChanged != null)
            {
                // For index 2 the item now sits at 1, so the event reports new index 1 and old
                // index 2; this event goes out directly, without a component-changed notice.
                ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
            }
        }

        /// <summary>
        /// Moves the item down.
        /// </summary>
        /// <param name="index">The index.</param>
        public void MoveDown(int index)
        {
            // The last item has nothing below it, so valid values run from 0 to Count - 2.
            if (index < 0 || index >= Count - 1)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            var item = InnerList[index];
            if (item == null)
            {
                return;
            }

            RemoveAt(index);
            // After removal the list is one shorter, so inserting at index + 1 puts the item just
            // after its former next neighbour; for example, item 0 of 3 ends up at 1.
            InnerList.Insert(index + 1, item);
            UpdateRealCollection();
            if (ListChanged != null)
            {
                ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
            }

        }

        /// <summary>
        /// Typed access to the wrappers; the setter replaces the entry in both lists at the same
        /// index.
        /// </summary>
        public ExpressionInfoWrapper this[int index]
        {
            get
            {
                return List[index] as ExpressionInfoWrapper;
            }
            set
            {
                // This set raises ItemChanged through OnSetComplete before the real list is
                // updated on the next line.
                List[index] = value;
                _realCollection[index] = value;
            }
        }

        /// <summary>
        /// OnClear
        /// </summary>
        protected override void OnClear()
        {
            // The real list is cleared before CollectionBase clears its own items, so both end up
            // empty.
            _realCollection.Clear();
            base.OnClear();
        }

        /// <summary>
        /// OnRemove
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        protected override void OnRemove(int index, object value)
        {
            // Keeps the real list in step with every removal routed through List or RemoveAt.
            _realCollection.RemoveAt(index);
            base.OnRemove(index, value);
        }

        #region IBindingList

        /// <summary>
        /// AddIndex
        /// </summary>
        /// <param name="property"></param>
        public void AddIndex(PropertyDescriptor property)
        {
        }
        /// <summary>
        /// AllowNew
        /// </summary>
        public bool AllowNew
        {
            get
            {
                // AllowNew lets bound grids create rows, and AddNew builds each such row.
                return true;
            }
        }
        /// <summary>
        /// IsReadOnly
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// ApplySort
        /// </summary>
        /// <param name="property"></param>
        /// <param name="direction"></param>
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
        }

        /// <summary>
        /// SortProperty
        /// </summary>
        public PropertyDescriptor SortProperty
        {
            get
            {
                // Sorting is not supported, so there is never a sort property.
                return null;
            }
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="property"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public int Find(PropertyDescriptor property, object key)
        {
            // Searching is not supported (SupportsSearching is false), so this returns 0 whatever
            // the property and key are.
            return 0;
        }

        /// <summary>
        /// SupportsSorting
        /// </summary>
        public bool SupportsSorting
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// IsSorted
        /// </summary>
        public bool IsSorted
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// AllowRemove
        /// </summary>
        public bool AllowRemove
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// SupportsSearching
        /// </summary>
        public bool SupportsSearching
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// SortDirection
        /// </summary>
        public ListSortDirection SortDirection
        {
            get
            {
                return ListSortDirection.Ascending;
            }
        }

        /// <summary>
        /// ListChanged
        /// </summary>
        public event ListChangedEventHandler ListChanged;
        /// <summary>
        /// SupportsChangeNotification
        /// </summary>
        public bool SupportsChangeNotification
        {
            // Change notification is provided by the ListChanged event raised from the hooks and
            // move methods.
            get { return true; }
        }

        /// <summary>
        /// RemoveSort
        /// </summary>
        public void RemoveSort()
        {
        }

        /// <summary>
        /// 空の式を作成する
        /// </summary>
        /// <returns></returns>
        public object AddNew()
        {
            // The new wrapper wraps a blank expression and takes the real list's count as its
            // index, which is the slot it will fill once it is added.
            var created = CreateDesignWrapper(ExpressionInfo.FromString(String.Empty), _realCollection.Count);
            // Like Add, this writes to the real list directly and then lets List.Add raise
            // ItemAdded.
            _realCollection.Add(created);
            List.Add(created);
            return created;
        }
        /// <summary>
        /// AllowEdit
        /// </summary>
        public bool AllowEdit
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// RemoveIndex
        /// </summary>
        /// <param name="property"></param>
        public void RemoveIndex(PropertyDescriptor property)
        {
        }
        #endregion

        /// <summary>
        /// Lets a wrapper report a change to its own contents; a negative index is ignored and
        /// raises nothing.
        /// </summary>
        internal void NotifyListItemChanged(ExpressionInfoWrapper expressionInfo, int changedIndex)
        {
            if (changedIndex < 0)
            {
                return;
            }
            this.OnListChanged(ListChangedType.ItemChanged, changedIndex);
        }

        /// <summary>
        /// Raises the binding event first, then marks the owning report item as changed in the
        /// designer.
        /// </summary>
        private void OnListChanged(ListChangedType listChangedType, int newIndex)
        {
            var handler = ListChanged;
            if (handler != null)
            {
                handler(this, new ListChangedEventArgs(listChangedType, newIndex));
            }
            RaiseComponentChanged();
        }

        /// <summary>
        /// OnSetComplete
        /// </summary>
        /// <param name="index"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            // Runs for each indexed set through List, after the value has been stored.
            this.OnListChanged(ListChangedType.ItemChanged, index);
        }

        /// <summary>
        /// OnInsertComplete
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            // Fires for List.Add calls, but not for InnerList inserts such as those in the move
            // methods.
            this.OnListChanged(ListChangedType.ItemAdded, index);
        }

        /// <summary>
        /// OnRemoveComplete
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            // Fires after any hooked removal, including the RemoveAt inside MoveUp and MoveDown.
            this.OnListChanged(ListChangedType.ItemDeleted, index);
        }

        /// <summary>
        /// Dirty通知
        /// </summary>
        private void RaiseComponentChanged()
        {
            // The notice is skipped silently when there is no owner, the owner is not sited, or
            // the site offers no IComponentChangeService.
            if (_owner != null)
            {
                if (_owner.Site != null)
                {
                    IComponentChangeService cs = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                    // Member and old and new values are passed as null, so listeners learn only
                    // that the owner as a whole changed.
                    cs?.OnComponentChanged(_owner, null, null, null);
                }
            }
        }
        #region ITypedList メンバ

        /// <summary>
        /// GetListName
        /// </summary>
        /// <param name="listAccessors"></param>
        /// <returns></returns>
        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            // The same fixed name is returned for every accessor path.
            return MappingName;
        }

        /// <summary>
        /// GetItemProperties
        /// </summary>
        /// <param name="listAccessors"></param>
        /// <returns></returns>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Bound controls get their columns from the wrapper's shared property set, whatever
            // accessors are passed in.
            return ExpressionInfoWrapper.Properties;
        }

        #endregion

        /// <summary>
        /// The owner's list that every edit is mirrored into; it holds the wrapper objects
        /// themselves.
        /// </summary>
        private IList<ExpressionInfo> _realCollection;
        /// <summary>
        /// The report item reported as changed through its site's component change service.
        /// </summary>
        private ReportItem _owner;
    }
}
