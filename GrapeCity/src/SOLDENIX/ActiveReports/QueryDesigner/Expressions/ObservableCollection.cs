/*
 * Provides a list that reports each insert, replace, remove and clear to CollectionChanged
 * subscribers through a CollectionChangedArgs holding the action, the affected item and its index.
 * ObservableList overrides the protected hooks of Collection<T>, which the public Add, Insert,
 * indexer setter, Remove and Clear all pass through. Each hook changes the list first and notifies
 * afterwards. Subscription goes through virtual methods so subclasses can intercept it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal class ObservableList<T> : Collection<T>, INotifyPropertyChanged, IObservableList<T>, IItemCollection<T>, IReadOnlyList<T>, ICollectionNotifier
	{
		/// <summary>
		/// Multicast delegate behind the CollectionChanged event; it is protected so subclasses
		/// that override the add and remove methods can combine or read it.
		/// </summary>
		protected CollectionChangedHandler CollectionChangedHandler;

		/// <summary>
		/// Collection&lt;T&gt; wraps the given list instead of copying it, so changes made directly
		/// to data raise no notifications.
		/// </summary>
		public ObservableList(IList<T> data) : base(data)
		{
		}

		public ObservableList()
		{
		}

		/// <summary>
		/// Custom accessors send subscription through the virtual methods below instead of a
		/// compiler-generated field.
		/// </summary>
		public event CollectionChangedHandler CollectionChanged
		{
			add { AddCollectionChanged(value); }
			remove { RemoveCollectionChanged(value); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected override void ClearItems()
		{
			base.ClearItems();
			// Reset args carry null item lists and leave both indices at 0.
			RaiseCollectionChanged(new CollectionChangedArgs(NotifyCollectionChangedAction.Reset));
		}

		protected override void SetItem(int index, T item)
		{
			// The old value must be read before base.SetItem overwrites it; for [a, b], SetItem(1,
			// c) raises Replace with new c, old b and index 1.
			T oldItem = this[index];
			base.SetItem(index, item);
			RaiseCollectionChanged(new CollectionChangedArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			// The event fires after the insert, so handlers already see the item at index.
			RaiseCollectionChanged(new CollectionChangedArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		protected override void RemoveItem(int index)
		{
			// The item is captured before removal so the Remove args can report it.
			T removedItem = Count > index ? this[index] : default(T);
			base.RemoveItem(index);
			RaiseCollectionChanged(new CollectionChangedArgs(NotifyCollectionChangedAction.Remove, removedItem, index));
		}

		private void RaiseCollectionChanged(CollectionChangedArgs args)
		{
			// Copying the delegate to a local keeps it non-null between the check and the call,
			// even if a handler unsubscribes on another thread in between.
			var handler = CollectionChangedHandler;
			if (handler != null)
				handler(this, args);
		}

		protected virtual void AddCollectionChanged(CollectionChangedHandler handler)
		{
			CollectionChangedHandler += handler;
		}

		protected virtual void RemoveCollectionChanged(CollectionChangedHandler handler)
		{
			CollectionChangedHandler -= handler;
		}
	}

	internal sealed class CollectionChangedArgs : EventArgs
	{
		public CollectionChangedArgs(NotifyCollectionChangedAction action, object newItem, object oldItem, int index)
		{
			Action = action;
			// Both indices get the same position because only one item changes.
			NewStartingIndex = OldStartingIndex = index;
			OldItems = new List<object> { oldItem }.AsReadOnly();
			NewItems = new List<object> { newItem }.AsReadOnly();
		}

		public CollectionChangedArgs(NotifyCollectionChangedAction action, object changedItem, int index)
		{
			Action = action;
			NewStartingIndex = OldStartingIndex = index;
			var items = new List<object> { changedItem };
			// For Add and Remove, NewItems and OldItems are the same read-only one-item list.
			NewItems = OldItems = items.AsReadOnly();
		}

		public CollectionChangedArgs(NotifyCollectionChangedAction action)
		{
			Action = action;
		}

		public NotifyCollectionChangedAction Action { get; private set; }

		public int NewStartingIndex { get; private set; }

		public int OldStartingIndex { get; private set; }

		public System.Collections.IList NewItems { get; private set; }

		public System.Collections.IList OldItems { get; private set; }
	}
}
