/*
 * Mirrors a model ParameterCollection as a list of DesignParameter wrappers that a designer grid
 * binds to through IBindingList. The Commit overrides copy inserts, sets, removals or the whole
 * list back into the model. Each of them first announces the coming change through
 * IComponentChangeService and gives up if that call throws. Removals and clears also reach the
 * model directly in OnRemove and OnClear. Completed inserts, removals and sets raise ListChanged
 * and mark pending changes, and MoveUp and MoveDown reorder rows by removing and reinserting them.
 * The code relies on both lists staying in step index for index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Proxies
{
    /// <summary>
    /// Represents a collection of parameters in the design time.
    /// </summary>
    internal class DesignParameterCollection : CompositeCollection, IBindingList
    {
        private readonly ParameterCollection _realCollection;
        /// <summary>
        /// Looked up once at construction; when it is null, RaiseOnComponentChanging reports
        /// success and commits go ahead without a changing notice.
        /// </summary>
        private IComponentChangeService _componentChangeService; 
        /// <summary>
        /// Subscribers of the explicit IBindingList.ListChanged event.
        /// </summary>
        private ListChangedEventHandler _bindingListListChangedStorage;
        /// <summary>
        /// Any value above zero makes OnBindingListChanged drop its notices.
        /// </summary>
        private int supressBindingListNotifications;

        public DesignParameterCollection(ParameterCollection realParameters, string property, IComponent owner)
            : base(realParameters, property, owner)
        {
            if (realParameters == null)
                throw new ArgumentNullException("realParameters");
            _realCollection = realParameters;
            _componentChangeService = this.ServiceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            // Wrappers are created in model order, so index i here matches index i in the model.
            foreach (Parameter realField in _realCollection)
            {
                InnerList.Add(CreateDesignWrapper(realField));
            }
        }

        /// <summary>
        /// Gets the parameter at the specified index.
        /// </summary>
        public new DesignParameter this[int index]
        {
            get
            {
                return (DesignParameter)List[index];
            }
        }

        private DesignParameter CreateDesignWrapper(Parameter realParameter)
        {
            return new DesignParameter(realParameter, this.GetOwnerComponent(), this);
        }

        /// <summary>
        /// Rebuilds the model from scratch in the current wrapper order.
        /// </summary>
        protected override void CommitAll()
        {
            if (!this.RaiseOnComponentChanging())
                return;

            _realCollection.Clear();
            foreach (DesignParameter designPara in this.List)
            {
                _realCollection.Add((Parameter)designPara);
            }
            AssertInSync();
        }

        /// <summary>
        /// Copies the wrapper's Parameter into the model at the same index it has in this list.
        /// </summary>
        protected override void CommitInsert(int index)
        {
            if (!this.RaiseOnComponentChanging())
                return;
            if (_realCollection.Count < 0)
            {
                return;
            }
            _realCollection.Insert(index, (Parameter)this[index]);
            AssertInSync();
        }

        protected override void CommitRemove(object item)
        {
            if (!this.RaiseOnComponentChanging())
                return;

            // When no matching parameter is found, the model is left unchanged.
            int index = _realCollection.IndexOf(item as Parameter);
            if (index >= 0)
                _realCollection.RemoveAt(index);
            AssertInSync();
        }

        protected override void CommitSet(int index)
        {
            if (!this.RaiseOnComponentChanging())
                return;
            // An index past the end of the model is ignored rather than written.
            if (_realCollection.Count <= index)
                return;

            _realCollection[index] = (Parameter)this[index];
            AssertInSync();
        }

        private void AssertInSync()
        {
        }

        /// <summary>
        /// Unlike DesignParameter's notice, this one passes the collection's property descriptor,
        /// so the change is tied to that property of the owner; nothing happens when the owner is
        /// unsited.
        /// </summary>
        protected override void UpdateProperty()
        {
            IComponent component = this.GetOwnerComponent();

            var serviceProvider = component.Site;
            if (serviceProvider == null)
                return;
            IComponentChangeService changeService = serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (changeService != null)
                changeService.OnComponentChanged(component, this.PropertyDescriptor, null, null);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            this.OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            this.OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            // Replacing an item with the same instance raises no ItemChanged notice.
            if (oldValue != newValue)
                this.OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
        }

        /// <summary>
        /// Removes the model entry at the same index before the wrapper goes, which relies on the
        /// two lists matching by position.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            _realCollection.RemoveAt(index);
            base.OnRemove(index, value);
        }

        /// <summary>
        /// The model is cleared together with the wrapper list.
        /// </summary>
        protected override void OnClear()
        {
            _realCollection.Clear();
            base.OnClear();
        }

        internal void Remove(DesignParameter designPara)
        {
            // Goes through List so that the removal hooks run and the model entry is dropped too.
            this.List.Remove(designPara);
        }

        #region IBindingList Members

        event ListChangedEventHandler IBindingList.ListChanged
        {
            add { this._bindingListListChangedStorage += value; }
            remove { this._bindingListListChangedStorage -= value; }
        }

        /// <summary>
        /// Besides notifying subscribers, each notice that is not suppressed marks the collection
        /// as having pending changes.
        /// </summary>
        protected void OnBindingListChanged(ListChangedEventArgs e)
        {
            if (this.supressBindingListNotifications > 0)
                return;

            this.HasPendingChanges = true;

            if (this._bindingListListChangedStorage != null)
            {
                this._bindingListListChangedStorage(this, e);
            }
        }

        /// <summary>
        /// Adds a wrapper around a new, empty Parameter through List, so the insert hooks fire. The
        /// new row has no name, so DesignParameter's EndEdit or CancelEdit removes it unless the
        /// user names it.
        /// </summary>
        object IBindingList.AddNew()
        {
            int index = this.List.Add(this.CreateDesignWrapper(new Parameter()));
            return this[index];
        }

        /// <summary>
        /// New, edited and removed rows are allowed; searching and sorting are not, and their
        /// members throw NotSupportedException.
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

        #endregion

        /// <summary>
        /// Builds a new ComponentReference on each call, as the ServiceProvider property below also
        /// does.
        /// </summary>
        private IComponent GetOwnerComponent()
        {
            ComponentReference context = new ComponentReference(this);
            return context.Component;
        }

        private IServiceProvider ServiceProvider
        {
            get { return new ComponentReference(this).Site; }
        }

        /// <summary>
        /// Returns false when OnComponentChanging throws, which makes each Commit method stop
        /// before touching the model; returns true when there is no service.
        /// </summary>
        private bool RaiseOnComponentChanging()
        {
            if (_componentChangeService != null)
            {
                try
                {
                    // The owner is passed as the component being changed.
                    _componentChangeService.OnComponentChanging(this.GetOwnerComponent(), this.PropertyDescriptor);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Valid indexes run from 1 to Count-1. For example, with index 2 the item is removed from
        /// position 2, which also drops its model entry, and is reinserted at 1 through List.
        /// </summary>
        internal void MoveUp(int index)
        {
            if (index <= 0 || index >= this.Count)
                throw new ArgumentOutOfRangeException("index");

            object item = this.InnerList[index];
            if (item == null) 
                return;
            this.RemoveAt(index);
            this.List.Insert(index - 1, item);
        }

        /// <summary>
        /// Valid indexes run from 0 to Count-2. For example, with three rows and index 1, removing
        /// the item leaves two rows, and it is reinserted at 2, the end of the list.
        /// </summary>
        internal void MoveDown(int index)
        {
            if (index < 0 || index >= this.Count-1)
                throw new ArgumentOutOfRangeException("index");

            object item = this.InnerList[index];
            if (item == null) 
                return;
            this.RemoveAt(index);
            this.List.Insert(index + 1, item);
        }
    }
}
