/*
 * Presents one value as an immutable list of length one that can be passed to code expecting
 * IList, IList<T> or IReadOnlyList<T>. Every member is an explicit interface implementation, so an
 * instance is usable only through one of those interfaces. Each count reports 1, index 0 returns
 * the stored value, and every mutator throws NotSupportedException. Enumeration goes through a
 * nested enumerator that yields the value once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class SingleItemList<T> : IList, IList<T>, IReadOnlyList<T>
    {
        /// <summary>
        /// Set once by the constructor and never replaced, so every interface view returns the same
        /// element.
        /// </summary>
        private readonly T item;

        public SingleItemList(T item)
        {
            this.item = item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new SingleItemEnumerator(item);
        }

        int ICollection.Count
        {
            get
            {
                return 1;
            }
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                // The instance itself serves as the synchronization object.
                return this;
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            // Array.SetValue writes the one element at index and throws if index is outside the
            // array or if the array's element type cannot hold the value.
            array.SetValue(item, index);
        }

        object IList.this[int index]
        {
            get
            {
                // Only index 0 exists; any other index, including negatives, throws
                // IndexOutOfRangeException.
                if (index != 0)
                {
                    throw new IndexOutOfRangeException();
                }

                return item;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        bool IList.IsFixedSize
        {
            get
            {
                return true;
            }
        }

        bool IList.IsReadOnly
        {
            get
            {
                return true;
            }
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object value)
        {
            // The (T) cast runs before the comparison, so an argument that is not a T throws
            // InvalidCastException. EqualityComparer<T>.Default makes a null item equal to a null
            // argument.
            return EqualityComparer<T>.Default.Equals(item, (T) value);
        }

        int IList.IndexOf(object value)
        {
            // On a match the result is 0, because the only element sits at index 0; otherwise it
            // is -1.
            if (!EqualityComparer<T>.Default.Equals(item, (T) value))
            {
                return -1;
            }

            return 0;
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new SingleItemEnumerator(item);
        }

        int IReadOnlyCollection<T>.Count
        {
            get
            {
                return 1;
            }
        }

        T IReadOnlyList<T>.this[int index]
        {
            get
            {
                if (index != 0)
                {
                    throw new IndexOutOfRangeException();
                }

                return item;
            }
        }

        int ICollection<T>.Count
        {
            get
            {
                return 1;
            }
        }

        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return true;
            }
        }

        void ICollection<T>.Add(T value)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<T>.Contains(T value)
        {
            return EqualityComparer<T>.Default.Equals(item, value);
        }

        void ICollection<T>.CopyTo(T[] array, int index)
        {
            // Writes only array[index], so the array needs room at that one position.
            array[index] = item;
        }

        bool ICollection<T>.Remove(T value)
        {
            throw new NotSupportedException();
        }

        T IList<T>.this[int index]
        {
            get
            {
                if (index != 0)
                {
                    throw new IndexOutOfRangeException();
                }

                return item;
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        int IList<T>.IndexOf(T value)
        {
            if (!EqualityComparer<T>.Default.Equals(item, value))
            {
                return -1;
            }

            return 0;
        }

        void IList<T>.Insert(int index, T value)
        {
            throw new NotSupportedException();
        }

        void IList<T>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each GetEnumerator call creates a new enumerator, so separate enumerations never share
        /// the moved flag.
        /// </summary>
        private sealed class SingleItemEnumerator : IEnumerator, IEnumerator<T>
        {
            private readonly T current;
            /// <summary>
            /// False until the first MoveNext; this flag is what limits the sequence to one
            /// element.
            /// </summary>
            private bool moved;

            public SingleItemEnumerator(T item)
            {
                current = item;
            }

            object IEnumerator.Current
            {
                get
                {
                    // Returns the item in every state, including before the first MoveNext and
                    // after the end.
                    return current;
                }
            }

            T IEnumerator<T>.Current
            {
                get
                {
                    return current;
                }
            }

            bool IEnumerator.MoveNext()
            {
                if (!moved)
                {
                    // The assignment evaluates to true, so the first call reports one element and
                    // sets moved, and every later call returns false. A foreach loop therefore
                    // runs its body exactly once.
                    return moved = true;
                }
                return false;
            }

            void IEnumerator.Reset()
            {
                // Clearing moved lets the same enumerator yield the item again.
                moved = false;
            }

            void IDisposable.Dispose()
            {
            }
        }
    }
}
