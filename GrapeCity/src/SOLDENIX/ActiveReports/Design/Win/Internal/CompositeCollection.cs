using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Base class for collections of composite properties.  All the basic implementation is provided by this
    /// class which works directly with the underlying collection.
    /// </summary>
    internal abstract class CompositeCollection : CollectionBase, IPropertyWrapper
    {
        #region Variables

        private readonly PropertyDescriptor propertyDescriptor = null;
        private readonly string name = null;
        private readonly object wrappedInstance = null;
        private readonly object owner = null;
        private int transactionLevel = 0;
        private bool pendingChanges = false;
        #endregion

        #region IListPropertyBase members

        /// <summary>
        /// Commits all the items in the collection, adding the ICP wrapper for objects in the collection
        /// that do not have it.
        /// </summary>
        protected abstract void CommitAll();

        /// <summary>
        /// Commits a single item added to the collection.  The object at the specified index is a new
        /// object, so just make sure ICP wrapper has the right objects.
        /// </summary>
        /// <param name="index">The index of the inserted item.</param>
        protected abstract void CommitInsert(int index);

        /// <summary>
        /// Commits a single item removed from the collection.  The object passed is the removed item.
        /// </summary>
        /// <param name="removedItem">The removed item.</param>
        protected abstract void CommitRemove(object removedItem);

        /// <summary>
        /// Commits a single item changed in the collection, this means that the new item was set on an
        /// existing index.
        /// </summary>
        /// <param name="index">The index of the changed item.</param>
        protected abstract void CommitSet(int index);

        #endregion

        #region Constructors

        private CompositeCollection()
        {
            this.pendingChanges = false;
            this.transactionLevel = 0;
        }

        /// <summary>
        /// Constructor that sets the references to the instance that real contains the collection, the property name,
        /// and the an object that is the parent of the property whose info is the collection.  It uses the owner
        /// to get the propertydescriptor for the property.  This is used to re-set the value of the property.
        /// </summary>
        /// <param name="wrappedCollection">The reference to the collection.</param>
        /// <param name="propertyName">The property name.</param>
        /// <param name="owner">The owner of the property.</param>
        public CompositeCollection(object wrappedCollection, string propertyName, object owner)
            : this()
        {
            if (wrappedCollection == null) throw new ArgumentNullException("wrappedCollection");
            if (propertyName == null) throw new ArgumentNullException("propertyName");
            if (owner == null) throw new ArgumentNullException("owner");

            this.wrappedInstance = wrappedCollection;
            this.name = propertyName;
            this.owner = owner;

            //first try the owner has the property in its own private data and can use TypeDescriptor to find it.
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(owner.GetType());
            if (pdc != null && pdc.Count > 0)
            {
                // The descriptor is taken from the owner's type first, then from the type of the
                // owner wrapper's wrapped object.
                if ((this.propertyDescriptor = pdc[propertyName]) != null)
                    return;
            }

            //if that didn't work, then get it from the CompositeCollection's owner's wrapped object.
            pdc = null;
            IPropertyWrapper ownerCP = owner as IPropertyWrapper;
            if (ownerCP != null)
                pdc = TypeDescriptor.GetProperties(ownerCP.WrappedInstance.GetType());

            // Without a descriptor the collection could not write itself back, so construction
            // fails.
            if (pdc == null || pdc.Count == 0 || (this.propertyDescriptor = pdc[propertyName]) == null)
                throw new InvalidOperationException("Invalid chart object");
        }

        #endregion

        #region Properties

        /// <summary>
        /// The property descriptor associated with the collection.
        /// </summary>
        protected PropertyDescriptor PropertyDescriptor
        {
            get { return propertyDescriptor; }
        }

        #endregion

        #region IPropertyWrapper members

        string IPropertyWrapper.Name
        {
            get { return name; }
        }

        object IPropertyWrapper.WrappedInstance
        {
            get { return wrappedInstance; }
        }

        object IPropertyWrapper.Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Starts a transaction of updates.  This updates the internal transaction level and doesn't commit changes until
        /// that transaction level reaches zero again.
        /// </summary>
        public void BeginUpdate()
        {
            ++transactionLevel;
        }

        /// <summary>
        /// Ends an open transaction.  If the transaction level falls to zero then all pending changes are commited.
        /// </summary>
        public void EndUpdate()
        {
            // Clamped at zero so an extra EndUpdate cannot block later commits.
            --transactionLevel;
            if (transactionLevel < 0)
            {
                transactionLevel = 0;
            }

            if (transactionLevel == 0)
            {
                if (HasPendingChanges)
                {
                    // All items are committed before the owner is updated, so the owner receives a
                    // consistent collection.
                    CommitAll();
                    UpdateProperty();
                    HasPendingChanges = false;
                }
            }
        }

        object IPropertyWrapper.GetValue(string name)
        {
            // Collections have no named values, so this always returns null.
            return null;
        }

        void IPropertyWrapper.SetValue(string name, object value)
        {
            // A child wrapper changed; outside a batch it is written back to the owner at once.
            if (AutoCommitChanges)
            {
                UpdateProperty();
                HasPendingChanges = false;
            }
            else
                HasPendingChanges = true;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Boolean value to manage commit or the changes
        /// </summary>
        private bool AutoCommitChanges
        {
            get { return transactionLevel == 0; }
        }

        protected bool HasPendingChanges
        {
            get { return pendingChanges; }
            set { pendingChanges = value; }
        }

        #endregion

        #region IliStCollectionBase override methods

        /// <summary>
        /// Each list hook commits only the affected item when not batching; inside a batch it just
        /// marks the collection dirty for EndUpdate.
        /// </summary>
        protected override void OnInsertComplete(int index, object item)
        {
            base.OnInsertComplete(index, item);
            if (AutoCommitChanges)
            {
                CommitInsert(index);
                UpdateProperty();
                HasPendingChanges = false;
            }
            else
                pendingChanges = true;
        }

        protected override void OnRemoveComplete(int index, object item)
        {
            base.OnRemoveComplete(index, item);
            if (AutoCommitChanges)
            {
                CommitRemove(item);
                UpdateProperty();
                HasPendingChanges = false;
            }
            else
                HasPendingChanges = true;
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            if (AutoCommitChanges)
            {
                CommitSet(index);
                UpdateProperty();
                HasPendingChanges = false;
            }
            else
                HasPendingChanges = true;
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            if (AutoCommitChanges)
            {
                CommitAll();
                UpdateProperty();
                HasPendingChanges = false;
            }
            else
                HasPendingChanges = true;
        }

        #endregion

        protected virtual void UpdateProperty()
        {
            IPropertyWrapper ownerCP = owner as IPropertyWrapper;
            if (ownerCP != null)
            {
                // Forces the write because the same instance is passed again and would otherwise
                // be ignored as unchanged.
                if (ownerCP is CompositeProperty)
                    (ownerCP as CompositeProperty).SetValue(name, this, true);
                else
                    ownerCP.SetValue(name, this);
            }
            else
            {
                this.propertyDescriptor.SetValue(owner, this);
            }
        }
    }
}
