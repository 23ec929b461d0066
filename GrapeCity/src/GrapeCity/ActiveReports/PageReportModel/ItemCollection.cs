/*
 * Wraps a List<T> as an IList<T> that reports changes through two internal events. Every insertion
 * path (Add, AddRange, Insert and the indexer setter) raises ItemAdded with the position and the
 * item. Remove and RemoveAt raise ItemRemoved, while Clear empties the list without raising either
 * event. ItemChangeEventArgs carries the index and value to handlers.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [Serializable]
    public class ItemCollection<T> : IList<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
            // Replacing an item is reported as ItemAdded at that index, and no ItemRemoved is
            // raised for the old item.
            set
            {
                _items[index] = value;
                OnItemAdded(index, value);
            }
        }

        public int IndexOf(T item)
        {
            return _items.IndexOf(item);
        }

        public T[] ToArray()
        {
            return _items.ToArray();
        }

        /// <summary>
        /// Appends through Insert so that ItemAdded fires. The returned index is the count before
        /// the call, for example 3 when the list held three items.
        /// </summary>
        public int Add(T item)
        {
            var index = _items.Count;
            Insert(index, item);
            return index;
        }

        /// <summary>
        /// Explicit because the public Add returns the new index, while ICollection&lt;T&gt;.Add
        /// returns void.
        /// </summary>
        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        /// <summary>
        /// No ItemRemoved events are raised for the cleared items.
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }

        public bool Contains(T item)
        {
            return _items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public void AddRange(IEnumerable<T> collection)
        {
            // A null sequence is ignored rather than rejected; items are added one at a time, and
            // each one raises ItemAdded.
            if (collection == null)
            {
                return;
            }

            foreach (var item in collection)
            {
                Add(item);
            }
        }

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            OnItemAdded(index, item);
        }

        private void OnItemAdded(int index, T item)
        {
            ItemAdded?.Invoke(this, new ItemChangeEventArgs<T>(index, item));
        }

        public bool Remove(T item)
        {
            // Removes only the first item equal to the argument, and returns false without raising
            // an event when nothing matches.
            var index = _items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }

            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            // The item is read before removal only when a handler is attached, so the event can
            // report it together with its former index.
            if (ItemRemoved != null)
            {
                var item = _items[index];
                _items.RemoveAt(index);
                ItemRemoved?.Invoke(this, new ItemChangeEventArgs<T>(index, item));
            }
            else
            {
                _items.RemoveAt(index);
            }
        }

        internal event ItemChangedHandler<T> ItemAdded;

        internal event ItemChangedHandler<T> ItemRemoved;

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// Read-only payload for ItemAdded and ItemRemoved: the position where the item was inserted or
    /// from which it was removed, and the item itself.
    /// </summary>
    internal sealed class ItemChangeEventArgs<T>
    {
        public ItemChangeEventArgs(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public T Value { get; private set; }

        public int Index { get; private set; }
    }
}
