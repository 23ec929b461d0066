/*
 * Provides a one-element, read-only list that satisfies both the generic and the non-generic
 * collection and list interfaces, plus a helper that throws InvalidOperationException. The list
 * holds the item given to its constructor. Every read member answers for that single item at index
 * 0, and every member that would change the contents throws NotSupportedException. Enumeration
 * goes through a nested enumerator that yields the item once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ThrowHelper
    {
        internal static void ThrowInvalidOperation() => throw new InvalidOperationException();
    }

    /// <summary>
    /// All interface members are implemented explicitly, so apart from the constructor the list can
    /// be used only through one of its interface types.
    /// </summary>
    internal sealed class SingleItemList<T0> : IEnumerable, ICollection, IList, IEnumerable<T0>, IReadOnlyCollection<T0>, IReadOnlyList<T0>, ICollection<T0>, IList<T0>
    {

        private readonly  T0 item;

        public SingleItemList(T0 a) 
        {
             item = a;
        }

        IEnumerator IEnumerable.GetEnumerator() { return new SingleItemEnumerator(item); }
        int ICollection.Count => 1;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        /// <summary>
        /// Writes only the single item, at index; Array.SetValue throws if the target array's
        /// element type cannot hold it.
        /// </summary>
        void ICollection.CopyTo(Array array, int index) { array.SetValue(item, index); }
        object IList.this[int index]
        {
            get
            {
                // Only index 0 exists; any other index throws IndexOutOfRangeException rather than
                // ArgumentOutOfRangeException.
                if (index != 0) throw new IndexOutOfRangeException();
                return item;
            }
            set => throw new NotSupportedException();
        }

        bool IList.IsFixedSize => true;
        bool IList.IsReadOnly => true;
        int IList.Add(object a) { throw new NotSupportedException(); }
        void IList.Clear() { throw new NotSupportedException(); }
        /// <summary>
        /// The (T0) cast throws InvalidCastException when a is not a T0, so these non-generic
        /// lookups throw for foreign types instead of returning false.
        /// </summary>
        bool IList.Contains(object a) { return EqualityComparer<T0>.Default.Equals(item, (T0) a); }
        int IList.IndexOf(object a) { return EqualityComparer<T0>.Default.Equals(item, (T0) a) ? 0 : -1; }
        void IList.Insert(int a, object b) { throw new NotSupportedException(); }
        void IList.Remove(object a) { throw new NotSupportedException(); }
        void IList.RemoveAt(int a) { throw new NotSupportedException(); }
        IEnumerator<T0> IEnumerable<T0>.GetEnumerator() { return new SingleItemEnumerator(item); }
        int IReadOnlyCollection<T0>.Count => 1;
        T0 IReadOnlyList<T0>.this[int index]
        {
            get
            {
                if (index != 0) throw new IndexOutOfRangeException();
                return item;
            }
        }

        int ICollection<T0>.Count => 1;
        bool ICollection<T0>.IsReadOnly => true;
        void ICollection<T0>.Add(T0 a) { throw new NotSupportedException(); }
        void ICollection<T0>.Clear() { throw new NotSupportedException(); }
        bool ICollection<T0>.Contains(T0 a) { return EqualityComparer<T0>.Default.Equals(item, a); }
        /// <summary>
        /// Copies the one item to a[b]; an index past the end of a throws from the array access.
        /// </summary>
        void ICollection<T0>.CopyTo(T0[] a, int b) { a[b] = item; }
        bool ICollection<T0>.Remove(T0 a) { throw new NotSupportedException(); }
        T0 IList<T0>.this[int index]
        {
            get
            {
                if (index != 0) throw new IndexOutOfRangeException();
                return item;
            }
            set => throw new NotSupportedException();
        }

        int IList<T0>.IndexOf(T0 a) { return EqualityComparer<T0>.Default.Equals(item, a) ? 0 : -1; }
        void IList<T0>.Insert(int a, T0 b) { throw new NotSupportedException(); }
        void IList<T0>.RemoveAt(int a) { throw new NotSupportedException(); }

        /// <summary>
        /// Yields the item once per pass; Current returns the item whether or not MoveNext has been
        /// called.
        /// </summary>
        private  sealed class SingleItemEnumerator : IDisposable, IEnumerator, IEnumerator<T0>
        {
            private readonly T0 item;
            private  bool moved;

            public SingleItemEnumerator(T0 a) 
            {
                item = a;
            }

            object IEnumerator.Current => item;

            T0 IEnumerator<T0>.Current  => item;
            /// <summary>
            /// The first call sets moved and returns true; later calls return false until Reset
            /// clears the flag.
            /// </summary>
            bool IEnumerator.MoveNext() { return !moved && (moved = true); }
            void IEnumerator.Reset() { moved = false; }
            void IDisposable.Dispose(){}
        }
    }
}
