/*
 * Adapts a report item's sort, parameter and expression collections into IBindingList lists that a
 * grid can edit, with one wrapper object per row. Each list keeps its wrappers in the same order
 * as the model collection. Adds go to the model first and then to the list, removals drop the
 * model entry at the same index through OnRemove, and moves rebuild the model from the list order.
 * The parameter and expression wrappers implement IEditableObject, so a grid row can be committed
 * or rolled back, and they report property changes to their list. A list change raises ListChanged
 * and then tells the owner's IComponentChangeService that the report item changed.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Grid list of SortByWrapper rows over a report item's SortByCollection. Position i in the
    /// list is kept in step with position i in the model collection, and OnRemove and
    /// UpdateRealCollection depend on that.
    /// </summary>
    internal sealed class SortByCollectionBindingList : System.Collections.CollectionBase, System.ComponentModel.IBindingList, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
		private GrapeCity.ActiveReports.PageReportModel.SortByCollection _realCollection;
		private GrapeCity.ActiveReports.PageReportModel.ReportItem _owner;
		/// <summary>
		/// Backing delegate of the ListChanged event, read by the move methods and OnListChanged
		/// when they raise it.
		/// </summary>
		private System.ComponentModel.ListChangedEventHandler qnt;
		public static string MappingName { get { return "SortByCollectionBindingList"; } }
		/// <summary>
		/// A null collection leaves the list empty. A null owner only means no component-change
		/// notification is sent.
		/// </summary>
		public SortByCollectionBindingList(GrapeCity.ActiveReports.PageReportModel.SortByCollection collection, GrapeCity.ActiveReports.PageReportModel.ReportItem owner)
		{
			_owner = owner;
			_realCollection = collection;
			if (collection != null)
			{
				foreach (var sortBy in collection)
				{
					InnerList.Add(this.CreateDesignWrapper(sortBy));
				}
			}
		}
		/// <summary>
		/// Rebuilds the model collection in list order: it clears it, then adds each wrapper cast
		/// back to SortBy. Moves need this because their reinsert bypasses the CollectionBase
		/// hooks.
		/// </summary>
		private void UpdateRealCollection()
		{
			this._realCollection.Clear();
			int i = 0;
			while (i < this.List.Count)
			{
				this._realCollection.Add((GrapeCity.ActiveReports.PageReportModel.SortBy)this[i]);
				i++;
			}
		}
		private SortByWrapper CreateDesignWrapper(GrapeCity.ActiveReports.PageReportModel.SortBy sortBy)
		{
			return new SortByWrapper(this, sortBy);
		}
		/// <summary>
		/// The model entry is added before List.Add, so when OnInsertComplete raises ItemAdded the
		/// model already holds the item at the same index.
		/// </summary>
		public int Add(SortByWrapper sortBy)
		{
			this._realCollection.Add((GrapeCity.ActiveReports.PageReportModel.SortBy)sortBy);
			return this.List.Add(sortBy);
		}
		/// <summary>
		/// List.Remove runs OnRemove, which drops the model entry at the wrapper's index. It then
		/// runs OnRemoveComplete, which raises ItemDeleted.
		/// </summary>
		public void Remove(SortByWrapper sortBy)
		{
			this.List.Remove(sortBy);
		}
		public void MoveUp(int index)
		{
			// Valid indexes run from 1 to Count-1, because the first row cannot move up. For
			// example, with 3 rows, MoveUp(2) puts that row at index 1.
			if (index <= 0 || index >= this.Count)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}
			object obj = this.InnerList[index];
			if (obj == null)
			{
				return;
			}
			// RemoveAt goes through OnRemove and OnRemoveComplete, so the model entry is removed
			// and ItemDeleted is raised. InnerList.Insert then puts the row back without events,
			// and UpdateRealCollection restores the model order.
			this.RemoveAt(index);
			this.InnerList.Insert(index - 1, obj);
			this.UpdateRealCollection();
			System.ComponentModel.ListChangedEventHandler listChanged = this.qnt;
			if (listChanged != null)
			{
				// ListChangedEventArgs takes the new index first and the old index second.
				listChanged(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemMoved, index - 1, index));
			}
		}
		public void MoveDown(int index)
		{
			// Valid indexes run from 0 to Count-2. For example, with 3 rows, MoveDown(1) moves the
			// row to index 2 and MoveDown(2) throws.
			if (index < 0 || index >= this.Count - 1)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}
			object obj = this.InnerList[index];
			if (obj == null)
			{
				return;
			}
			this.RemoveAt(index);
			this.InnerList.Insert(index + 1, obj);
			this.UpdateRealCollection();
			System.ComponentModel.ListChangedEventHandler listChanged = this.qnt;
			if (listChanged != null)
			{
				listChanged(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemMoved, index + 1, index));
			}
		}
		/// <summary>
		/// Read-only typed access. An entry that is not a SortByWrapper comes back as null.
		/// </summary>
		public SortByWrapper this[int index] { get { return List[index] as SortByWrapper; } }
		/// <summary>
		/// The model is cleared first, so both sides are empty once Clear completes.
		/// </summary>
		protected override void OnClear()
		{
			_realCollection.Clear();
			base.OnClear();
		}
		/// <summary>
		/// Removes the model entry at the same index just before the list entry goes. This is right
		/// only while both collections are in the same order.
		/// </summary>
		protected override void OnRemove(int index, object value)
		{
			_realCollection.RemoveAt(index);
			base.OnRemove(index, value);
		}
		/// <summary>
		/// Sorting, searching and indexes are not supported. The flags below report false, and
		/// ApplySort, RemoveSort, AddIndex and RemoveIndex do nothing.
		/// </summary>
		public void AddIndex(System.ComponentModel.PropertyDescriptor property)
		{
		}
		public bool AllowNew { get { return true; } }
		public bool IsReadOnly { get { return false; } }
		public void ApplySort(System.ComponentModel.PropertyDescriptor property, System.ComponentModel.ListSortDirection direction)
		{
		}
		public System.ComponentModel.PropertyDescriptor SortProperty { get { return null; } }
		public int Find(System.ComponentModel.PropertyDescriptor property, object key)
		{
			return 0;
		}
		public bool SupportsSorting { get { return false; } }
		public bool IsSorted { get { return false; } }
		public bool AllowRemove { get { return true; } }
		public bool SupportsSearching { get { return false; } }
		public System.ComponentModel.ListSortDirection SortDirection { get { return System.ComponentModel.ListSortDirection.Ascending; } }
		/// <summary>
		/// Subscribing and unsubscribing use a compare-and-swap loop. The combined delegate is
		/// stored only if qnt still holds the value it was built from; otherwise the loop retries
		/// with the newer value, so a concurrent subscriber is not lost.
		/// </summary>
		public event System.ComponentModel.ListChangedEventHandler ListChanged
		{
			add
			{
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler = this.qnt;
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler2;
				do
				{
					listChangedEventHandler2 = listChangedEventHandler;
					System.ComponentModel.ListChangedEventHandler value2 = (System.ComponentModel.ListChangedEventHandler)System.Delegate.Combine(listChangedEventHandler2, value);
					listChangedEventHandler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.ListChangedEventHandler>(ref this.qnt, value2, listChangedEventHandler2);
				}
				while ((object)listChangedEventHandler != (object)listChangedEventHandler2);
			}
			remove
			{
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler = this.qnt;
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler2;
				do
				{
					listChangedEventHandler2 = listChangedEventHandler;
					System.ComponentModel.ListChangedEventHandler value2 = (System.ComponentModel.ListChangedEventHandler)System.Delegate.Remove(listChangedEventHandler2, value);
					listChangedEventHandler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.ListChangedEventHandler>(ref this.qnt, value2, listChangedEventHandler2);
				}
				while ((object)listChangedEventHandler != (object)listChangedEventHandler2);
			}
		}
		public bool SupportsChangeNotification { get { return true; } }
		public void RemoveSort()
		{
		}
		/// <summary>
		/// A wrapper built with a null SortBy is added to the model first and then to the list,
		/// which raises ItemAdded through OnInsertComplete.
		/// </summary>
		public object AddNew()
		{
			SortByWrapper sortByWrapper = new SortByWrapper(this, null);
			this._realCollection.Add((GrapeCity.ActiveReports.PageReportModel.SortBy)sortByWrapper);
			this.List.Add(sortByWrapper);
			return sortByWrapper;
		}
		public bool AllowEdit { get { return true; } }
		public void RemoveIndex(System.ComponentModel.PropertyDescriptor property)
		{
		}
		/// <summary>
		/// Called by a wrapper after one of its properties changes. The index is found by
		/// reference, and a wrapper that is no longer in the list raises nothing.
		/// </summary>
		internal void NotifyListItemChanged(SortByWrapper item)
		{
			var index = InnerList.IndexOf(item);
			if (index < 0)
			{
				return;
			}
			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}
		/// <summary>
		/// Raises ListChanged if there are subscribers, then reports the change to the designer
		/// either way.
		/// </summary>
		private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
		{
			if (this.qnt != null)
			{
				this.qnt(this, new System.ComponentModel.ListChangedEventArgs(listChangedType, newIndex, oldIndex));
			}

			RaiseComponentChanged();
		}
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
		}
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			this.OnListChanged(ListChangedType.ItemAdded, index, -1);
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			this.OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}

		/// <summary>
		/// Tells the IComponentChangeService that the owning report item changed, passing no member
		/// and no old or new values. Returns quietly when there is no owner, the owner is not
		/// sited, or the site offers no such service.
		/// </summary>
		private void RaiseComponentChanged()
		{
			if (_owner == null)
				return;
			if (_owner.Site == null)
				return;
			var cs = _owner.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			if (cs == null)
				return;
			cs.OnComponentChanged(_owner, null, null, null);
		}
	}
    /// <summary>
    /// Editable grid row over one model Parameter. The grid reads and writes Name and Value, and
    /// the wrapper writes each change into the Parameter and tells its list.
    /// </summary>
    internal sealed class ParameterWrapper : System.ComponentModel.IEditableObject
    {
		private GrapeCity.ActiveReports.PageReportModel.Parameter _realParameter;
		private readonly ParameterCollectionBindingList _owner;
		/// <summary>
		/// Converts between the Parameter's ExpressionInfo value and the string shown in the grid.
		/// </summary>
		private VariantExpressionInfoConverter _converter;
		private bool isNew;
		public const string NameProperty = "Name";
		public const string ValueProperty = "Value";
		private bool editing;
		/// <summary>
		/// Name and value snapshot taken by BeginEdit and put back by CancelEdit.
		/// </summary>
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _oldParameterValue;
		private string _oldParameterName;
		private ParameterWrapper()
		{
			this.editing = false;
			this._realParameter = new GrapeCity.ActiveReports.PageReportModel.Parameter();
			this._converter = new VariantExpressionInfoConverter();
		}
		public ParameterWrapper(ParameterCollectionBindingList owner, GrapeCity.ActiveReports.PageReportModel.Parameter parameter)
		{
            if (owner == null)
				throw new System.ArgumentNullException("component");

            _owner = owner;
            // A null parameter marks a row the grid is adding; it gets a fresh Parameter.
            _realParameter = parameter ?? new GrapeCity.ActiveReports.PageReportModel.Parameter();

			// Only the grid's new row starts as new; cancelling an edit of an existing parameter
			// restores it instead of removing it.
			this.isNew = parameter == null;
			this._converter = new VariantExpressionInfoConverter();
		}
		public bool IsNew
		{
			get
			{
				return this.isNew;
			}
		}
		public static string NameColumnHeaderText
		{
			get
			{
				return Resources.CommonSmartPanel.ParameterNameColumnHeaderText;
			}
		}
		public static string ValueColumnHeaderText
		{
			get
			{
				return Resources.CommonSmartPanel.ParameterValueColumnHeaderText;
			}
		}
		/// <summary>
		/// Shown as the converter's string form of the expression. The setter parses the text back
		/// into an ExpressionInfo, then notifies the list, which raises ItemChanged and a component
		/// change.
		/// </summary>
		public string Value
		{
			get
			{
				return this._converter.ConvertTo(this._realParameter.Value, typeof(string)) as string;
			}
			set
			{
				this._realParameter.Value = (this._converter.ConvertFrom(value) as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo);
				this.RaiseItemChanged();
			}
		}
		public string Name
		{
			get
			{
				return this._realParameter.Name;
			}
			set
			{
				this._realParameter.Name = value;
				this.RaiseItemChanged();
			}
		}
		private void RaiseItemChanged()
		{
			if (this._owner != null)
			{
				this._owner.NotifyListItemChanged(this);
			}
		}
		/// <summary>
		/// Returns the wrapped Parameter itself, so the instance the list places in the model is
		/// the one the wrapper keeps editing.
		/// </summary>
		public static explicit operator GrapeCity.ActiveReports.PageReportModel.Parameter(ParameterWrapper parameter)
		{
			return parameter._realParameter;
		}
		/// <summary>
		/// Commits the row. Clearing isNew means a later CancelEdit no longer removes it from the
		/// list.
		/// </summary>
		public void EndEdit()
		{
			this.isNew = false;
			this.editing = false;
		}
		/// <summary>
		/// A new row is removed from the list, and OnRemove drops it from the model. An existing
		/// row being edited gets back the name and value captured by BeginEdit.
		/// </summary>
		public void CancelEdit()
		{
			bool wasEditing = this.editing;
			this.editing = false;
			if (this.isNew)
			{
				this._owner.Remove(this);
				return;
			}
			if (!wasEditing)
			{
				return;
			}
			// The rollback is written straight to the model, so no ItemChanged is raised for it.
			this._realParameter.Value = this._oldParameterValue;
			this._realParameter.Name = this._oldParameterName;
		}
		/// <summary>
		/// Repeated calls during one edit are ignored, so the snapshot keeps the values from before
		/// the first change.
		/// </summary>
		public void BeginEdit()
		{
			if (this.editing)
			{
				return;
			}
			this.editing = true;
			this._oldParameterName = this._realParameter.Name;
			this._oldParameterValue = this._realParameter.Value;
		}
	}
    /// <summary>
    /// Same design as the sort list, over a ParameterCollection with ParameterWrapper rows. Here
    /// the move methods raise ItemMoved through OnListChanged, so the designer is also told about a
    /// move.
    /// </summary>
    internal sealed class ParameterCollectionBindingList : System.Collections.CollectionBase, System.ComponentModel.IBindingList, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
		private GrapeCity.ActiveReports.PageReportModel.ParameterCollection _realCollection;
		private GrapeCity.ActiveReports.PageReportModel.ReportItem _owner;
		private System.ComponentModel.ListChangedEventHandler qnu;
		public static string MappingName { get { return "ParameterCollectionBindingList"; } }
		public ParameterCollectionBindingList(GrapeCity.ActiveReports.PageReportModel.ParameterCollection collection, GrapeCity.ActiveReports.PageReportModel.ReportItem owner)
		{
			_owner = owner;
			_realCollection = collection;
			if (collection != null)
			{
				foreach (var param in collection)
				{
					InnerList.Add(this.CreateDesignWrapper(param));
				}
			}
		}
		private void UpdateRealCollection()
		{
			this._realCollection.Clear();
			int i = 0;
			while (i < this.List.Count)
			{
				this._realCollection.Add((GrapeCity.ActiveReports.PageReportModel.Parameter)this[i]);
				i++;
			}
		}
		private ParameterWrapper CreateDesignWrapper(GrapeCity.ActiveReports.PageReportModel.Parameter param)
		{
			return new ParameterWrapper(this, param);
		}
		public int Add(ParameterWrapper param)
		{
			this._realCollection.Add((GrapeCity.ActiveReports.PageReportModel.Parameter)param);
			return this.List.Add(param);
		}
		/// <summary>
		/// Goes through List.Remove, so OnRemove drops the matching model entry. CancelEdit on a
		/// new row relies on this.
		/// </summary>
		public new void Remove(ParameterWrapper param)
		{
			this.List.Remove(param);
		}
		public void MoveUp(int index)
		{
			if (index <= 0 || index >= this.Count)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}
			object obj = this.InnerList[index];
			if (obj == null)
			{
				return;
			}
			// InnerList.RemoveAt bypasses OnRemove and raises no ItemDeleted, so the model keeps
			// the old order until UpdateRealCollection rebuilds it.
			this.InnerList.RemoveAt(index);
			this.InnerList.Insert(index - 1, obj);
			this.UpdateRealCollection();
			this.OnListChanged(ListChangedType.ItemMoved, index - 1, index);
		}
		public void MoveDown(int index)
		{
			if (index < 0 || index >= this.Count - 1)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}
			object obj = this.InnerList[index];
			if (obj == null)
			{
				return;
			}
			this.InnerList.RemoveAt(index);
			this.InnerList.Insert(index + 1, obj);
			this.UpdateRealCollection();
			this.OnListChanged(ListChangedType.ItemMoved, index + 1, index);
		}
		public ParameterWrapper this[int index] { get { return List[index] as ParameterWrapper; } }
		protected override void OnClear()
		{
			_realCollection.Clear();
			base.OnClear();
		}
		protected override void OnRemove(int index, object value)
		{
			_realCollection.RemoveAt(index);
			base.OnRemove(index, value);
		}
		public void AddIndex(System.ComponentModel.PropertyDescriptor property)
		{
		}
		public bool AllowNew { get { return true; } }
		public bool IsReadOnly { get { return false; } }
		public void ApplySort(System.ComponentModel.PropertyDescriptor property, System.ComponentModel.ListSortDirection direction)
		{
		}
		public System.ComponentModel.PropertyDescriptor SortProperty { get { return null; } }
		public int Find(System.ComponentModel.PropertyDescriptor property, object key)
		{
			return 0;
		}
		public bool SupportsSorting { get { return false; } }
		public bool IsSorted { get { return false; } }
		public bool AllowRemove { get { return true; } }
		public bool SupportsSearching { get { return false; } }
		public System.ComponentModel.ListSortDirection SortDirection { get { return System.ComponentModel.ListSortDirection.Ascending; } }
		public event System.ComponentModel.ListChangedEventHandler ListChanged
		{
			add
			{
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler = this.qnu;
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler2;
				do
				{
					listChangedEventHandler2 = listChangedEventHandler;
					System.ComponentModel.ListChangedEventHandler value2 = (System.ComponentModel.ListChangedEventHandler)System.Delegate.Combine(listChangedEventHandler2, value);
					listChangedEventHandler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.ListChangedEventHandler>(ref this.qnu, value2, listChangedEventHandler2);
				}
				while ((object)listChangedEventHandler != (object)listChangedEventHandler2);
			}
			remove
			{
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler = this.qnu;
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler2;
				do
				{
					listChangedEventHandler2 = listChangedEventHandler;
					System.ComponentModel.ListChangedEventHandler value2 = (System.ComponentModel.ListChangedEventHandler)System.Delegate.Remove(listChangedEventHandler2, value);
					listChangedEventHandler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.ListChangedEventHandler>(ref this.qnu, value2, listChangedEventHandler2);
				}
				while ((object)listChangedEventHandler != (object)listChangedEventHandler2);
			}
		}
		public bool SupportsChangeNotification { get { return true; } }
		public void RemoveSort()
		{
		}
		/// <summary>
		/// As in the sort list, the grid's new row wraps a null Parameter; the wrapper makes a real
		/// empty one and marks itself new, so cancelling the row removes it again.
		/// </summary>
		public object AddNew()
		{
			var param = CreateDesignWrapper(null);
			this._realCollection.Add((GrapeCity.ActiveReports.PageReportModel.Parameter)param);
			this.List.Add(param);
			return param;
		}
		public bool AllowEdit { get { return true; } }
		public void RemoveIndex(System.ComponentModel.PropertyDescriptor property)
		{
		}
		internal void NotifyListItemChanged(ParameterWrapper item)
		{
			var index = InnerList.IndexOf(item);
			if (index < 0)
			{
				return;
			}
			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}
		private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
		{
			if (this.qnu != null)
			{
				this.qnu(this, new System.ComponentModel.ListChangedEventArgs(listChangedType, newIndex, oldIndex));
			}

			RaiseComponentChanged();
		}
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
		}
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			this.OnListChanged(ListChangedType.ItemAdded, index, -1);
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			this.OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}

		private void RaiseComponentChanged()
		{
			if (_owner == null)
				return;
			if (_owner.Site == null)
				return;
			var cs = _owner.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			if (cs == null)
				return;
			cs.OnComponentChanged(_owner, null, null, null);
		}
	}
    /// <summary>
    /// Editable grid row over one ExpressionInfo. Unlike the parameter row, it also stores its own
    /// position in the owner list and uses it to replace itself and to report changes.
    /// </summary>
    internal sealed class ExpressionInfoWrapper : IEditableObject
	{
		private ExpressionInfo _realExpression;
		private ExpressionInfoCollectionBindingList _owner;
		/// <summary>
		/// Position in the owner list, used in place of a lookup by reference.
		/// </summary>
		private int _index;
		public const string ExpressionPropertyName = "Expression";
		private bool isNew;
		private bool editing;
		private string _oldExpression;
		public ExpressionInfoWrapper(ExpressionInfoCollectionBindingList owner, ExpressionInfo expression, int index)
		{
			if (owner == null)
				throw new ArgumentNullException("component");

			_owner = owner;
			_index = index;
            // A null or empty expression makes the row new and gives it a fresh empty
            // ExpressionInfo. Anything else is wrapped as an existing row.
            if (expression != null && !ReportDesignHelpers.IsEmptyExpression(expression))
			{
				this.isNew = false;
				this._realExpression = expression;
				return;
			}
			this.isNew = true;
			this._realExpression = ExpressionInfo.FromString(string.Empty);
		}
		public static string ExpressionColumnHeaderText
		{
			get
			{
                return Resources.CommonSmartPanel.ExpressionColumnHeaderText;
			}
		}
		[TypeConverter(typeof(StringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public string Expression
		{
			// Shown as the converter's string, shortened for the grid cell. The setter expands the
			// shortened text before parsing it.
			get
			{
				StringExpressionInfoConverter stringExpressionInfoConverter = new StringExpressionInfoConverter();
                return ReportDesignHelpers.ShortenDisplayText(stringExpressionInfoConverter.ConvertToString(this._realExpression));
			}
			set
			{
				StringExpressionInfoConverter stringExpressionInfoConverter = new StringExpressionInfoConverter();
                var exp = (ExpressionInfo)stringExpressionInfoConverter.ConvertFromString(ReportDesignHelpers.ExpandShortenedText(value));
				// An edit replaces this whole wrapper at _index with a new one around the parsed
				// expression. The owner's indexer also writes the expression into the model slot
				// and raises ItemChanged. The new wrapper's IsNew depends on whether the parsed
				// expression is empty.
				_owner[_index] = new ExpressionInfoWrapper(_owner, exp, this._index);
				// Raises ItemChanged for the same index a second time, this time from the replaced
				// wrapper.
				RaiseItemChanged();
			}
		}
		/// <summary>
		/// Kept current by the owner's Remove and moves. A stale index would make the Expression setter
		/// overwrite the wrong slot.
		/// </summary>
		public void SetIndex(int i)
		{
			_index = i;
		}
		private void RaiseItemChanged()
		{
			if (_owner != null)
			{
				_owner.NotifyListItemChanged(this, _index);
			}
		}
		/// <summary>
		/// Returns the wrapped expression itself. The list uses this when it writes to the model.
		/// </summary>
		public static explicit operator ExpressionInfo(ExpressionInfoWrapper expressionInfo)
		{
			return expressionInfo._realExpression;
		}
		public bool IsNew
		{
			get
			{
				return this.isNew;
			}
		}
		/// <summary>
		/// Ending an edit with an empty expression counts as a cancel. A new row is removed, and an
		/// existing row goes back to the text saved by BeginEdit.
		/// </summary>
		public void EndEdit()
		{
			if (ReportDesignHelpers.IsEmptyExpression(this._realExpression))
			{
				this.CancelEdit();
			}
			else
			{
				this.isNew = false;
			}
			this.editing = false;
		}
		public void CancelEdit()
		{
			this.editing = false;
			if (this.isNew)
			{
				this._owner.Remove(this);
				return;
			}
			// The snapshot is text, so it is turned back into an ExpressionInfo through
			// ExpressionInfo's explicit conversion from string.
			this._realExpression = (ExpressionInfo)this._oldExpression;
		}
		public void BeginEdit()
		{
			if (this.editing)
			{
				return;
			}
			editing = true;
			StringExpressionInfoConverter stringExpressionInfoConverter = new StringExpressionInfoConverter();
			this._oldExpression = stringExpressionInfoConverter.ConvertToString(this._realExpression);
		}
	}
    /// <summary>
    /// Grid list of ExpressionInfoWrapper rows over an ExpressionInfoCollection. Besides keeping
    /// the model in list order, it keeps each wrapper's stored index equal to its position, because
    /// rows report changes and replace themselves by that index.
    /// </summary>
    internal sealed class ExpressionInfoCollectionBindingList : System.Collections.CollectionBase, System.ComponentModel.IBindingList, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
		private ExpressionInfoCollection _realCollection;
		private ReportItem _owner;
		private System.ComponentModel.ListChangedEventHandler qnv;
		public static string MappingName { get { return "ExpressionInfoCollectionBindingList"; } }
		public ExpressionInfoCollectionBindingList(ExpressionInfoCollection collection, ReportItem owner)
		{
			this._realCollection = collection;
			this._owner = owner;
			if (collection != null)
			{
				// Wrappers are numbered 0, 1, 2 and so on, in model order.
				int i = 0;
				foreach (var current in collection)
				{
					InnerList.Add(this.CreateDesignWrapper(current, i));
					i++;
				}
			}
		}
		private void UpdateRealCollection()
		{
			this._realCollection.Clear();
			int i = 0;
			while (i < this.List.Count)
			{
				this._realCollection.Add((ExpressionInfo)this[i]);
				i++;
			}
		}
		public ExpressionInfoWrapper CreateDesignWrapper(ExpressionInfo expressionChartValue, int i)
		{
			return new ExpressionInfoWrapper(this, expressionChartValue, i);
		}
		public int Add(ExpressionInfoWrapper expression)
		{
			this._realCollection.Add((ExpressionInfo)expression);
			return this.List.Add(expression);
		}
		/// <summary>
		/// After List.Remove, which also drops the model entry through OnRemove, every remaining
		/// wrapper is renumbered. For example, removing the row at 1 from three rows turns the old
		/// index-2 row into index 1.
		/// </summary>
		public void Remove(ExpressionInfoWrapper expression)
		{
			this.List.Remove(expression);
			int i = 0;
			while (i < this.List.Count)
			{
				ExpressionInfoWrapper expressionChartValueWrapper = this.List[i] as ExpressionInfoWrapper;
				if (expressionChartValueWrapper != null)
				{
					expressionChartValueWrapper.SetIndex(i);
				}
				i++;
			}
		}
		/// <summary>
		/// Sets each wrapper's index to its current position, the same work as the loop in Remove.
		/// </summary>
		private void RenumberWrappers()
		{
			for (int i = 0; i < this.InnerList.Count; i++)
			{
				ExpressionInfoWrapper wrapper = this.InnerList[i] as ExpressionInfoWrapper;
				if (wrapper != null)
				{
					wrapper.SetIndex(i);
				}
			}
		}
		/// <summary>
		/// Moves renumber wrappers, so after a move each _index matches its position again.
		/// </summary>
		public void MoveUp(int index)
		{
			if (index <= 0 || index >= this.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			object obj = this.InnerList[index];
			if (obj == null)
			{
				return;
			}
			// RemoveAt drops the model entry and raises ItemDeleted, and the insert goes back in
			// silently. For example, MoveUp(2) on three rows ends with the moved row at position
			// and index 1, the row it passed at 2, and ItemMoved with new 1 and old 2.
			this.RemoveAt(index);
			this.InnerList.Insert(index - 1, obj);
			this.UpdateRealCollection();
			this.RenumberWrappers();
			System.ComponentModel.ListChangedEventHandler listChanged = this.qnv;
			if (listChanged != null)
			{
				listChanged(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemMoved, index - 1, index));
			}
		}
		public void MoveDown(int index)
		{
			if (index < 0 || index >= this.Count - 1)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			object obj = this.InnerList[index];
			if (obj == null)
			{
				return;
			}
			this.RemoveAt(index);
			this.InnerList.Insert(index + 1, obj);
			this.UpdateRealCollection();
			this.RenumberWrappers();
			System.ComponentModel.ListChangedEventHandler listChanged = this.qnv;
			if (listChanged != null)
			{
				listChanged(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.ItemMoved, index + 1, index));
			}
		}
		public ExpressionInfoWrapper this[int index]
		{
			get
			{
				return List[index] as ExpressionInfoWrapper;
			}
			// List[index] = value goes through OnSet and OnSetComplete, which raises ItemChanged
			// before the model slot is replaced. The model then gets the new wrapper's expression
			// at the same index.
			set
			{
				List[index] = value;
				_realCollection[index] = (ExpressionInfo)value;
			}
		}
		protected override void OnClear()
		{
			_realCollection.Clear();
			base.OnClear();
		}
		protected override void OnRemove(int index, object value)
		{
            _realCollection.RemoveAt(index);
			base.OnRemove(index, value);
		}
		public void AddIndex(System.ComponentModel.PropertyDescriptor property)
		{
		}
		public bool AllowNew { get { return true; } }
		public bool IsReadOnly { get { return false; } }
		public void ApplySort(System.ComponentModel.PropertyDescriptor property, System.ComponentModel.ListSortDirection direction)
		{
		}
		public System.ComponentModel.PropertyDescriptor SortProperty { get { return null; } }
		public int Find(System.ComponentModel.PropertyDescriptor property, object key)
		{
			return 0;
		}
		public bool SupportsSorting { get { return false; } }
		public bool IsSorted { get { return false; } }
		public bool AllowRemove { get { return true; } }
		public bool SupportsSearching { get { return false; } }
		public System.ComponentModel.ListSortDirection SortDirection { get { return System.ComponentModel.ListSortDirection.Ascending; } }
		public event System.ComponentModel.ListChangedEventHandler ListChanged
		{
			add
			{
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler = this.qnv;
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler2;
				do
				{
					listChangedEventHandler2 = listChangedEventHandler;
					System.ComponentModel.ListChangedEventHandler value2 = (System.ComponentModel.ListChangedEventHandler)System.Delegate.Combine(listChangedEventHandler2, value);
					listChangedEventHandler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.ListChangedEventHandler>(ref this.qnv, value2, listChangedEventHandler2);
				}
				while ((object)listChangedEventHandler != (object)listChangedEventHandler2);
			}
			remove
			{
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler = this.qnv;
				System.ComponentModel.ListChangedEventHandler listChangedEventHandler2;
				do
				{
					listChangedEventHandler2 = listChangedEventHandler;
					System.ComponentModel.ListChangedEventHandler value2 = (System.ComponentModel.ListChangedEventHandler)System.Delegate.Remove(listChangedEventHandler2, value);
					listChangedEventHandler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.ListChangedEventHandler>(ref this.qnv, value2, listChangedEventHandler2);
				}
				while ((object)listChangedEventHandler != (object)listChangedEventHandler2);
			}
		}
		public bool SupportsChangeNotification { get { return true; } }

		public void RemoveSort()
		{
		}
		public object AddNew()
		{
			// The new wrapper's index is the model count, which equals its list position while
			// both stay aligned. The expression is empty, so the wrapper marks itself new and
			// keeps its own empty instance, and that instance is what goes into the model.
			var expression = this.CreateDesignWrapper(ExpressionInfo.FromString(string.Empty), _realCollection.Count);
			this._realCollection.Add((ExpressionInfo)expression);
			this.List.Add(expression);
			return expression;
		}
		public bool AllowEdit { get { return true; } }
		public void RemoveIndex(System.ComponentModel.PropertyDescriptor property)
		{
		}
		/// <summary>
		/// Uses the index carried by the wrapper instead of searching for it. A negative index
		/// raises nothing.
		/// </summary>
		internal void NotifyListItemChanged(ExpressionInfoWrapper item, int index)
		{
			if (index < 0)
			{
				return;
			}
			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}
		private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
		{
			if (this.qnv != null)
			{
				this.qnv(this, new System.ComponentModel.ListChangedEventArgs(listChangedType, newIndex, oldIndex));
			}

			RaiseComponentChanged();
		}
		/// <summary>
		/// Unlike the other two lists, replacing a row here raises ItemChanged, which is how edits
		/// made through the Expression setter reach the grid and the designer.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			this.OnListChanged(ListChangedType.ItemChanged, index, -1);
		}
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			this.OnListChanged(ListChangedType.ItemAdded, index, -1);
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			this.OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}
		private void RaiseComponentChanged()
		{
			if (_owner == null)
				return;
			if (_owner.Site == null)
				return;
			var cs = _owner.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			if (cs == null)
				return;
			cs.OnComponentChanged(_owner, null, null, null);
		}
	}
}
