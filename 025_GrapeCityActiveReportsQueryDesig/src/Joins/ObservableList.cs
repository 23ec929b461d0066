/*
 * Tracks a list of items and tells listeners about each change: it hooks the protected insert,
 * replace, remove and clear steps of Collection<T>, and after each base step finishes it raises
 * CollectionChanged with a CollectionChangedArgs that describes the change. Handlers for
 * CollectionChanged are stored through two virtual methods, which a subclass can override.
 * Handlers for PropertyChanged are stored in a field that is updated with an atomic
 * compare-and-swap loop.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    
    
    /// <summary>
    /// Represents a data collection that provides notifications when items get added, removed, replaced, or when the whole list is cleared.
    /// </summary>
    /// <typeparam name="T">The type of elements in the collection.</typeparam>
    internal class ObservableList<T> : Collection<T>, INotifyPropertyChanged, IObservableList<T>, GrapeCity.ActiveReports.QueryDesigner.Implementation.IItemCollection<T>, ICollectionNotifier {
        
        /// <summary>
        /// Handlers of the CollectionChanged event.
        /// </summary>
        protected CollectionChangedHandler changedHandler;
        
        /// <summary>
        /// Handlers of the PropertyChanged event.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandler;
        
        /// <summary>
        /// Initializes a new instance of the ObservableList&lt;T&gt;.
        /// </summary>
        /// <param name="data">List wrapped by the new collection</param>
        public ObservableList(IList<T> data) : 
                base(data) {
        }
        
        /// <summary>
        /// Initializes a new instance of the ObservableList&lt;T&gt;.
        /// </summary>
        public ObservableList() : 
                base() {
        }
        
        /// <summary>
        /// The accessors call virtual methods, so a derived class can change how handlers are kept
        /// in changedHandler.
        /// </summary>
        public event CollectionChangedHandler CollectionChanged {
            add {
                this.AddCollectionChangedHandler(value);
            }
            remove {
                this.RemoveCollectionChangedHandler(value);
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler curHandler = this.propertyChangedHandler;
                // Each pass reads the current delegate, combines it with the new handler, and
                // swaps the result in only if the field still holds what was read; if another
                // thread changed it first, CompareExchange returns that newer value and the loop
                // tries again with it.
                do {
                    handler = curHandler;
                    PropertyChangedEventHandler newHandler = ((PropertyChangedEventHandler)(System.Delegate.Combine(handler, value)));
                    curHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, newHandler, handler);
                }
                while ((curHandler != handler));
            }
            remove {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler curHandler = this.propertyChangedHandler;
                do {
                    handler = curHandler;
                    // Removing a handler that was never added gives back the same delegate, so the
                    // swap succeeds and nothing changes.
                    PropertyChangedEventHandler newHandler = ((PropertyChangedEventHandler)(System.Delegate.Remove(handler, value)));
                    curHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, newHandler, handler);
                }
                while ((curHandler != handler));
            }
        }
        
        protected override void ClearItems() {
            base.ClearItems();
            // The action-only constructor leaves NewItems and OldItems null and both indexes 0.
            // The items are already gone, so handlers cannot learn what was cleared.
            this.OnCollectionChanged(new CollectionChangedArgs(GrapeCity.ActiveReports.QueryDesigner.Implementation.NotifyCollectionChangedAction.Reset));
        }
        
        protected override void SetItem(int index, T item) {
            // The old value must be read before the base call overwrites it. For [a, b],
            // SetItem(1, c) raises Replace with new item c, old item b and index 1.
            T oldItem = this[index];
            base.SetItem(index, item);
            this.OnCollectionChanged(new CollectionChangedArgs(GrapeCity.ActiveReports.QueryDesigner.Implementation.NotifyCollectionChangedAction.Replace, item, oldItem, index));
        }
        
        protected override void InsertItem(int index, T item) {
            base.InsertItem(index, item);
            // The single-item constructor puts the inserted item in both NewItems and OldItems,
            // which share one read-only list.
            this.OnCollectionChanged(new CollectionChangedArgs(GrapeCity.ActiveReports.QueryDesigner.Implementation.NotifyCollectionChangedAction.Add, item, index));
        }
        
        protected override void RemoveItem(int index) {
            T item;
            // The item is read before removal because afterwards the index holds the next element.
            // For [a, b, c], RemoveItem(1) reports b at index 1, while c then sits at index 1.
            item = ((this.Count <= index) 
                        ? default(T)
                        : this[index]);
            base.RemoveItem(index);
            this.OnCollectionChanged(new CollectionChangedArgs(GrapeCity.ActiveReports.QueryDesigner.Implementation.NotifyCollectionChangedAction.Remove, item, index));
        }
        
        private void OnCollectionChanged(CollectionChangedArgs args) {
            // Copying to a local means a handler removed between the null check and the call
            // cannot leave a null delegate to invoke.
            CollectionChangedHandler handler = this.changedHandler;
            if ((handler != null)) {
                handler(this, args);
            }
        }
        
        protected virtual void AddCollectionChangedHandler(CollectionChangedHandler handler) {
            // This is a plain read-combine-write, without the compare-and-swap loop used for
            // PropertyChanged.
            this.changedHandler = ((CollectionChangedHandler)(System.Delegate.Combine(this.changedHandler, handler)));
        }
        
        protected virtual void RemoveCollectionChangedHandler(CollectionChangedHandler handler) {
            this.changedHandler = ((CollectionChangedHandler)(System.Delegate.Remove(this.changedHandler, handler)));
        }
    }
}
