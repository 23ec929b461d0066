using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Binding list wrapper around the report parameter collection
	/// </summary>
	internal sealed class ParameterCollectionBindingList : CollectionBase, IBindingList
	{
	    private readonly ParameterCollection _realCollection;
        private readonly ReportItem _owner;
        /// <summary>
        /// Get name to be used for collection item objects in the generated code
        /// </summary>
		public static string MappingName
		{
			get{return "ParameterCollectionBindingList";}
		}
        /// <summary>
        /// Create new CollectionBase wrapper around of Reporting collection with
        /// </summary>
        public ParameterCollectionBindingList(ParameterCollection parameterCollection, ReportItem owner)
        {
            _owner = owner;
            _realCollection = parameterCollection;

            if (parameterCollection != null)
            {
                //default items
                foreach (var item in parameterCollection)
                {
                    // Filled through InnerList so no insert hooks run: the real collection already
                    // holds these items and no change events are raised during construction.
                    InnerList.Add(CreateDesignWrapper(item));
                }
            }
        }
        /// <summary>
        /// Replace objects in the REAL collection, to be same as in the wrapper
        /// </summary>
        private void UpdateRealCollection()
        {
            // Rebuilds the real collection from scratch in wrapper order, so it only stays aligned
            // if every wrapper item casts to a Parameter.
            _realCollection.Clear();
            for (int i = 0; i < this.List.Count; i++)
            {
                _realCollection.Add((GrapeCity.ActiveReports.PageReportModel.Parameter)this[i]);
            }
        }
        /// <summary>
        /// Create ParameterWrapper instance
        /// </summary>
        private ParameterWrapper CreateDesignWrapper(GrapeCity.ActiveReports.PageReportModel.Parameter realObject)
        {
            return new ParameterWrapper(this, realObject);
        }
        /// <summary>
        /// Add a new item to this collection
        /// </summary>
        /// <param name="parameter">The item to be added</param>
        public int Add(ParameterWrapper parameter)
        {
            // The real collection is added to first; List.Add then runs OnInsertComplete, which
            // raises ItemAdded and the component change notification.
            _realCollection.Add((GrapeCity.ActiveReports.PageReportModel.Parameter)parameter);
            return List.Add(parameter);
        }
        /// <summary>
        /// Remove item from collection
        /// </summary>
        public void Remove(ParameterWrapper parameter)
        {
            // The matching real item is removed in OnRemove, by index, before the wrapper list
            // changes.
            this.List.Remove(parameter);
        }
        /// <summary>
        /// Move item forward
        /// </summary>
        public void MoveUp(int index)
        {
            // Index 0 cannot move up and the index must exist, so the valid range is 1 to Count -
            // 1.
            if (index <= 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            object temp = InnerList[index];
            if (temp == null)
            {
                return;
            }

            // Removing straight from InnerList skips OnRemove and OnRemoveComplete, so no
            // ItemDeleted event is raised; the real collection is rebuilt below.
            InnerList.RemoveAt(index);
            // Insert goes straight into InnerList, so no ItemAdded is raised; UpdateRealCollection
            // then restores the real order. For example, moving index 2 to index 1 raises
            // only ItemMoved from 2 to 1.
            InnerList.Insert(index - 1, temp);
            UpdateRealCollection();

            // ItemMoved goes through OnListChanged, so the owner is also marked as changed.
            OnListChanged(ListChangedType.ItemMoved, index - 1, index);
        }
        /// <summary>
        /// Move item backward
        /// </summary>
        public void MoveDown(int index)
        {
            // The last item cannot move down, so the valid range is 0 to Count - 2.
            if (index < 0 || index >= Count - 1)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            object temp = InnerList[index];
            if (temp == null)
            {
                return;
            }

            InnerList.RemoveAt(index);
            // After the removal, index + 1 lands the item one place after its old position in the
            // original ordering.
            InnerList.Insert(index + 1, temp);
            UpdateRealCollection();

            OnListChanged(ListChangedType.ItemMoved, index + 1, index);
        }
        //====================================================
        // Collection behavior
        //====================================================
        /// <summary>
        /// Get item indexer
        /// </summary>
        public ParameterWrapper this[int index]
        {
            get
            {
                return List[index] as ParameterWrapper;
            }
        }
	    protected override void OnClear()
	    {
            _realCollection.Clear();
            base.OnClear();
	    }
	    protected override void OnRemove(int index, object value)
	    {
            // Relies on the real collection and the wrapper list having the same order, so the
            // same index addresses the same parameter in both.
            _realCollection.RemoveAt(index);
            base.OnRemove(index, value);
	    }
	    // IBindingList Members
		public void AddIndex(PropertyDescriptor property)
		{
			// Do nothing;
		}

		public bool AllowNew
		{
            get { return true; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			// Do nothing;
		}

		public PropertyDescriptor SortProperty
		{
			get { return null; }
		}

		public int Find(PropertyDescriptor property, object key)
		{
			// Searching is not supported, so Find always returns 0.
			return 0;
		}
		public bool SupportsSorting
		{
			get
			{
				return false;
			}
		}
		public bool IsSorted
		{
			get
			{
				return false;
			}
		}
		public bool AllowRemove
		{
			get
			{
				return true;
			}
		}
		public bool SupportsSearching
		{
			get
			{
				return false;
			}
		}
		public ListSortDirection SortDirection
		{
			get
			{
				return ListSortDirection.Ascending;
			}
		}
		public event ListChangedEventHandler ListChanged;

		public bool SupportsChangeNotification
		{
			get
			{
				return true;
			}
		}

		public void RemoveSort()
		{
			// Do nothing;
		}


		public object AddNew()
		{
            ParameterWrapper parameter = CreateDesignWrapper(null);
            // Same order as Add: the real collection first, then List.Add, which raises ItemAdded.
            _realCollection.Add((GrapeCity.ActiveReports.PageReportModel.Parameter)parameter);
            List.Add(parameter);
            return parameter;
		}

		public bool AllowEdit
		{
			get
			{
				return true;
			}
		}

		public void RemoveIndex(PropertyDescriptor property)
		{
			// Do nothing;
		}
        internal void NotifyListItemChanged(ParameterWrapper parameter)
        {
            // Wrappers no longer in the list are ignored, so they raise no event.
            int index = InnerList.IndexOf(parameter);
            if (index < 0)
            {
                return;
            }

            OnListChanged(ListChangedType.ItemChanged, index, -1);
        }

        private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
        {
            if (ListChanged != null)
            {
                ListChanged(this, new ListChangedEventArgs(listChangedType, newIndex, oldIndex));
            }

            // Every list change routed through here also marks the owning report item as changed
            // in the designer, when it is sited.
            RaiseComponentChanged();
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
        }

        /// <summary>
        /// Called after an item has been inserted into the .InnerList
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            OnListChanged(ListChangedType.ItemAdded, index, -1);
        }

        /// <summary>
        /// Called after an item has been removed from the .InnerList
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            OnListChanged(ListChangedType.ItemDeleted, index, -1);
        }

        private void RaiseComponentChanged()
        {
            if (_owner != null)
            {
                if (_owner.Site != null)
                {
                    var service = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                    // Passing null for member and values reports a change of the whole component.
                    service?.OnComponentChanged(_owner, null, null, null);
                }
            }
        }
	}
}
