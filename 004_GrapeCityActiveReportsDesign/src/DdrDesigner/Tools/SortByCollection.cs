/*
 * Presents a report item's SortByCollection to a grid as SortByWrapper rows and keeps the two in
 * step. The constructor wraps each existing SortBy. Add and AddNew append to both the model
 * collection and the list. Removal and Clear reach the model through CollectionBase hooks at the
 * same index. MoveUp and MoveDown reorder the inner list and then rebuild the model collection.
 * Every list change raises ListChanged and reports a component change on the owning ReportItem.
 * The wrapper shows Direction as an enum name and SortExpression as shortened text, and snapshots
 * both so a cancelled edit can restore them.
 */
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class SortByWrapper : IEditableObject
    {
        private readonly SortBy _realSortBy;
        private readonly SortByCollectionBindingList _owner;
        private bool isNew;

        #region " Constructors "
        public SortByWrapper(SortByCollectionBindingList owner, SortBy sortBy)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            _owner = owner;
            if (sortBy != null)
            {
                isNew = false;
                _realSortBy = sortBy;
            }
            else
            {
                isNew = true;
                _realSortBy = new SortBy();
            }
        }
        #endregion

        #region Properties

        public bool IsNew
        {
            get { return isNew; }
        }

        public const string DirectionProperty = "Direction";
        public const string SortExpressionProperty = "SortExpression";

        public static string DirectionColumnHeaderText
        {
            get { return Common.DirectionColumnHeaderText; }
        }

        public static string SortExpressionColumnHeaderText
        {
            get { return Common.ExpressionColumnHeaderText; }
        }

        public string Direction
        {
            get { return _realSortBy.Direction.ToString(); }
            set
            {
                // Enum.Parse needs the exact name of a SortByDirection member; any other text
                // throws, and the model keeps its old direction.
                _realSortBy.Direction = (SortByDirection)Enum.Parse(typeof(SortByDirection), value);
                RaiseItemChanged();
            }
        }

        public string SortExpression
        {
            get
            {
                var converter = new StringExpressionInfoConverter();
                // The grid sees the shortened form; the setter expands it back before storing.
                return DesignerUtilities.ShortenDisplayText(converter.ConvertToString(_realSortBy.SortExpression));
            }
            set
            {
                // Expanding first lets shortened text shown by the getter be typed back unchanged.
                _realSortBy.SortExpression = (ExpressionInfo)DesignerUtilities.ExpandShortenedText(value);
                RaiseItemChanged();
            }
        }

        private void RaiseItemChanged()
        {
            if (_owner != null)
                _owner.NotifyListItemChanged(this);
        }
        #endregion

        public static explicit operator SortBy(SortByWrapper sortBy)
        {
            return sortBy._realSortBy;
        }

        private bool editing;
        private SortByDirection _oldDirection;
        /// <summary>
        /// Kept as text and rebuilt with ExpressionInfo.FromString when an edit is cancelled.
        /// </summary>
        private string _oldSortExpression;

        #region IEditableObject Members

        public void EndEdit()
        {
            isNew = false;
            editing = false;
        }

        /// <summary>
        /// After EndEdit, or without a BeginEdit, Direction and SortExpression keep their current
        /// values.
        /// </summary>
        public void CancelEdit()
        {
            bool wasEditing = editing;
            editing = false;
            // A row from AddNew that was never committed is removed from both the list and the
            // model through Remove.
            if (isNew)
            {
                _owner.Remove(this);
                return;
            }

            if (!wasEditing)
            {
                return;
            }

            _realSortBy.Direction = _oldDirection;
            _realSortBy.SortExpression = ExpressionInfo.FromString(_oldSortExpression);
        }

        public void BeginEdit()
        {
            if (editing)
            {
                return;
            }

            editing = true;
            var converter = new StringExpressionInfoConverter();
            // The expression is kept as converted text, not as the ExpressionInfo object.
            _oldSortExpression = converter.ConvertToString(_realSortBy.SortExpression);
            _oldDirection = _realSortBy.Direction;
        }

        #endregion
    }

    internal sealed class SortByCollectionBindingList : CollectionBase, IBindingList
    {
        /// <summary>
        /// The model collection; every list change is mirrored here so the two stay index-aligned.
        /// </summary>
        private SortByCollection _realCollection;
        private ReportItem _owner;

        public static string MappingName
        {
            get { return "SortByCollectionBindingList"; }
        }

        #region " Constructors "
        public SortByCollectionBindingList(SortByCollection? sortByCollection, ReportItem owner)
        {
            _owner = owner;
            _realCollection = sortByCollection;
            if (sortByCollection != null)
            {
                foreach (SortBy? sortBy in sortByCollection)
                {
                    InnerList.Add(CreateDesignWrapper(sortBy));
                }
            }
        }


        #endregion

        /// <summary>
        /// Needed after moves, because InnerList.Insert bypasses the CollectionBase hooks that
        /// otherwise keep the model in step. The model is rebuilt in list order by casting each
        /// wrapper back to its SortBy.
        /// </summary>
        private void UpdateRealCollection()
        {
            _realCollection.Clear();

            for (int i = 0; i < List.Count; i++)
            {
                _realCollection.Add((SortBy)this[i]);
            }
        }

        private SortByWrapper CreateDesignWrapper(SortBy realObject)
        {
            return new SortByWrapper(this, realObject);
        }


        /// <returns>The position into which the new element was inserted.</returns>
        public int Add(SortByWrapper sortBy)
        {
            // The model gets the item first; List.Add then fires OnInsertComplete, which raises
            // ItemAdded and the component change.
            _realCollection.Add((SortBy)sortBy);

            return List.Add(sortBy);
        }


        /// <summary>
        /// Goes through OnRemove, which removes the same index from the model, so the lists must be
        /// aligned.
        /// </summary>
        public void Remove(SortByWrapper sortBy)
        {
            List.Remove(sortBy);
        }

        /// <summary>
        /// Valid indexes run from 1 to Count-1; with Count 3, index 2 moves the item to position 1.
        /// </summary>
        public void MoveUp(int index)
        {
            if (index <= 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            var item = InnerList[index];
            if (item == null)
            {
                return;
            }

            // RemoveAt goes through the hooks (model removal, ItemDeleted), but the insert below
            // does not, so no ItemAdded is raised and the model is rebuilt afterwards.
            RemoveAt(index);
            InnerList.Insert(index - 1, item);

            UpdateRealCollection();
            ListChangedEventHandler? handler = ListChanged;
            // Reported as ItemMoved with the new index index-1 and the old index index.
            handler?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
        }

        public void MoveDown(int index)
        {
            // Valid indexes run from 0 to Count-2; with Count 3, index 0 moves the item to
            // position 1 and index 2 throws.
            if (index < 0 || index >= Count - 1)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            var item = InnerList[index];
            if (item == null)
            {
                return;
            }

            RemoveAt(index);
            InnerList.Insert(index + 1, item);

            UpdateRealCollection();
            ListChangedEventHandler? handler = ListChanged;
            handler?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
        }

        public SortByWrapper this[int index]
        {
            get { return List[index] as SortByWrapper; }
        }

        protected override void OnClear()
        {
            _realCollection.Clear();
            base.OnClear();
        }

        /// <summary>
        /// Runs before the base removal, while the index still matches the model's item.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            _realCollection.RemoveAt(index);
            base.OnRemove(index, value);
        }

        /// <summary>
        /// Sorting, searching and indexes are not supported, so these interface members do nothing
        /// or return fixed values.
        /// </summary>
        public void AddIndex(PropertyDescriptor? property)
        {
        }

        public bool AllowNew
        {
            get { return true; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void ApplySort(PropertyDescriptor? property, ListSortDirection direction)
        {
        }

        public PropertyDescriptor? SortProperty
        {
            get { return null; }
        }

        /// <summary>
        /// Returns 0 whatever the key.
        /// </summary>
        public int Find(PropertyDescriptor? property, object key) => 0;

        public bool SupportsSorting
        {
            get { return false; }
        }

        public bool IsSorted
        {
            get { return false; }
        }

        public bool AllowRemove
        {
            get { return true; }
        }

        public bool SupportsSearching
        {
            get { return false; }
        }

        public ListSortDirection SortDirection
        {
            get { return ListSortDirection.Ascending; }
        }

        public event ListChangedEventHandler? ListChanged;

        public bool SupportsChangeNotification
        {
            get { return true; }
        }

        public void RemoveSort()
        {
        }

        /// <summary>
        /// A null SortBy gives a wrapper marked new around a fresh SortBy. It is added to the model
        /// before List.Add raises ItemAdded. If the grid cancels the row, CancelEdit removes it
        /// from both.
        /// </summary>
        public object AddNew()
        {
            var item = new SortByWrapper(this, null);

            _realCollection.Add((SortBy)item);
            List.Add(item);
            return item;
        }

        public bool AllowEdit
        {
            get { return true; }
        }

        public void RemoveIndex(PropertyDescriptor? property)
        {
        }

        /// <summary>
        /// Wrappers not in the list, such as removed rows, raise nothing; -1 fills the unused old
        /// index.
        /// </summary>
        internal void NotifyListItemChanged(SortByWrapper? sortBy)
        {
            var index = InnerList.IndexOf(sortBy);
            if (index < 0)
                return;
            OnListChanged(ListChangedType.ItemChanged, index, -1);
        }
        /// <summary>
        /// Every list event also marks the owning report item as changed in the designer.
        /// </summary>
        private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
        {
            ListChanged?.Invoke(this, new ListChangedEventArgs(listChangedType, newIndex, oldIndex));
            RaiseComponentChanged();
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            // Raised after the base hook, so the item is already in the list when handlers run.
            OnListChanged(ListChangedType.ItemAdded, index, -1);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            OnListChanged(ListChangedType.ItemDeleted, index, -1);
        }

        private void RaiseComponentChanged()
        {
            // With no owner, site or change service, nothing is reported.
            IComponentChangeService? changeService = _owner?.Site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            changeService?.OnComponentChanged(_owner, null, null, null);
        }
    }
}
