namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    
    
    /// <summary>
    /// Represents the event data of the CollectionChanged event of an observable list.
    /// </summary>
    internal sealed class CollectionChangedArgs : EventArgs {
        
        /// <summary>
        /// Action that caused the change.
        /// </summary>
        private GrapeCity.ActiveReports.QueryDesigner.Implementation.NotifyCollectionChangedAction action;
        
        /// <summary>
        /// New starting index.
        /// </summary>
        private int newStartingIndex;
        
        /// <summary>
        /// Old starting index.
        /// </summary>
        private int oldStartingIndex;
        
        /// <summary>
        /// New items.
        /// </summary>
        private IList newItems;
        
        /// <summary>
        /// Old items.
        /// </summary>
        private IList oldItems;   

        #region Public API

        /// <summary>
        /// Provides data for the CollectionChanged event.
        /// </summary>
        /// <param name="newItem">New item.</param>
        /// <param name="oldItem">Old item.</param>
        /// <param name="action">Changes action.</param>
        /// <param name="index">Index of the changed item.</param>
        public CollectionChangedArgs(GrapeCity.ActiveReports.QueryDesigner.Implementation.NotifyCollectionChangedAction action, object newItem, object oldItem, int index) {
            // Every argument is stored as given; the constructor itself performs no validation of
            // action or index.
            this.Action = action;
            // One index serves as both the new and the old starting index, because a single-item
            // change does not move the item.
            this.NewStartingIndex = this.OldStartingIndex = index;
            // The old and new items each get their own one-element read-only list, so a handler
            // cannot change the event data through these lists.
            this.OldItems = new List<object> {
                    oldItem}.AsReadOnly();
            this.NewItems = new List<object> {
                    newItem}.AsReadOnly();
        }
        
        /// <summary>
        /// Provides data for the CollectionChanged event.
        /// </summary>
        /// <param name="action">Changes action.</param>
        /// <param name="changedItem">Changed item.</param>
        /// <param name="index">Index of the changed item.</param>
        public CollectionChangedArgs(GrapeCity.ActiveReports.QueryDesigner.Implementation.NotifyCollectionChangedAction action, object changedItem, int index) {
            this.Action = action;
            this.NewStartingIndex = this.OldStartingIndex = index;
            var list = new List<object> {
                    changedItem};
            // Both properties point to the same read-only list, so for Add and Remove the changed
            // item appears as new and as old.
            this.NewItems = OldItems = list.AsReadOnly();
        }
        
        /// <summary>
        /// Provides data for the CollectionChanged event.
        /// </summary>
        /// <param name="action">Changes action.</param>
        public CollectionChangedArgs(GrapeCity.ActiveReports.QueryDesigner.Implementation.NotifyCollectionChangedAction action) {
            // Only the action is set here: the index fields stay 0 and both item lists stay null,
            // which is what a Reset event from ClearItems carries.
            this.Action = action;
        }
        
        /// <summary>
        /// Gets the action that caused the event.
        /// </summary>
        public GrapeCity.ActiveReports.QueryDesigner.Implementation.NotifyCollectionChangedAction Action {
            get {
                // The setters below are private, so the event data cannot change after
                // construction.
                return this.action;
            }
            private set {
                this.action = value;
            }
        }
        
        /// <summary>
        /// Gets the index at which the change occurred.
        /// </summary>
        public int NewStartingIndex {
            get {
                // For the constructors that take an index, this value equals OldStartingIndex.
                return this.newStartingIndex;
            }
            private set {
                this.newStartingIndex = value;
            }
        }
        
        /// <summary>
        /// Gets the index at which the change occurred.
        /// </summary>
        public int OldStartingIndex {
            get {
                return this.oldStartingIndex;
            }
            private set {
                this.oldStartingIndex = value;
            }
        }

        /// <summary>
        /// Gets the new items involved in the change.
        /// </summary>
        public IList NewItems {
            get {
                // This is null for the action-only constructor, so handlers of Reset must not read
                // it.
                return this.newItems;
            }
            private set {
                this.newItems = value;
            }
        }

        /// <summary>
        /// Gets the old items involved in the change.
        /// </summary>
        public IList OldItems {
            get {
                // This is null for the action-only constructor, the same as NewItems.
                return this.oldItems;
            }
            private set {
                this.oldItems = value;
            }
        }

        #endregion Public API
    }
}
