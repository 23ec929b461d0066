/*
 * A strongly typed, growable list of Group objects that implements the non-generic IList and
 * ICloneable over a plain array. Elements live in the first Count slots of the backing array,
 * which grows by doubling when an add or insert would overflow it. Every change to contents or
 * order bumps a version counter. The nested enumerator captures that counter and throws once the
 * collection changes under it. The non-generic IList members cast their object arguments to Group
 * and forward to the typed members.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Imports.Crystal.CustomControls
{
    /// <summary>
    /// List of Group Objects
    /// </summary>
    [Serializable]
    internal sealed class GroupCollection:IList,ICloneable
    {
        #region Fields (4) 

        /// <summary>
        /// Starting size of the backing array, also used when growing from a zero-length array and
        /// when Capacity is set to zero.
        /// </summary>
        private const int _defaultCapacity = 16;
        /// <summary>
        /// Backing store; only slots 0 to _count-1 hold elements, and removals null the freed tail
        /// slots so the array keeps no stale references.
        /// </summary>
        private Group[] _array;
        private int _count;
        /// <summary>
        /// Bumped by every change to contents or order; enumerators compare it with the value they
        /// captured. It is excluded from serialization.
        /// </summary>
        [NonSerialized]
        private int _version;

        #endregion Fields 
        #region Constructors (5) 

        private GroupCollection(Tag tag) {}

        public GroupCollection()
        {
            _array = new Group[_defaultCapacity];
        }

        public GroupCollection(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity", capacity, "Argument cannot be negative.");
            }
            // A capacity of zero gives a zero-length array; the first Add then grows it to 16
            // through EnsureCapacity.
            _array = new Group[capacity];
        }


        public GroupCollection(GroupCollection collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Sized exactly to the source, so AddRange fits without growing; with 5 groups a sixth
            // Add doubles the array to 10 slots.
            _array = new Group[collection.Count];
            AddRange(collection);
        }


        public GroupCollection(Group[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            _array = new Group[array.Length];
            AddRange(array);
        }

        #endregion Constructors 
        #region Properties (9) 

        public int Capacity
        {
            get {
                return _array.Length;
            }
            // Resizing copies the live elements into a new array and does not bump _version, since
            // contents and order are unchanged.
            set {
                if (value == _array.Length)
                {
                    return;
                }
                if (value < _count)
                {
                    throw new ArgumentOutOfRangeException("Capacity", value, "Value cannot be less than Count.");
                }
                // Zero only gets past the check above when the collection is empty, and it yields
                // a 16-slot array rather than an empty one, so TrimToSize on an empty collection
                // leaves 16 slots.
                if (value == 0)
                {
                    _array = new Group[_defaultCapacity];
                    return;
                }
                Group[] newArray = new Group[value];
                Array.Copy(_array, newArray, _count);
                _array = newArray;
            }
        }

        public int Count
        {
            get {
                return _count;
            }
        }

        public bool IsFixedSize
        {
            get {
                return false;
            }
        }

        public bool IsReadOnly
        {
            get {
                return false;
            }
        }

        public bool IsSynchronized
        {
            get {
                return false;
            }
        }

        /// <summary>
        /// Duplicates are allowed; no add or insert checks for an existing equal Group.
        /// </summary>
        public bool IsUnique
        {
            get {
                return false;
            }
        }

        public Group this[int index]
        {
            get {
                ThrowIfIndexOutOfRange(index);
                return _array[index];
            }
            // Assignment counts as a modification, so a live enumerator throws on its next step.
            set {
                ThrowIfIndexOutOfRange(index);
                _version++;
                _array[index] = value;
            }
        }

        object IList.this[int index]
        {
            get {
                return this[index];
            }
            // A value of the wrong type throws InvalidCastException; null passes the cast and is
            // stored.
            set {
                this[index] = (Group)value;
            }
        }

        /// <summary>
        /// Returns the collection itself; no member takes a lock, so threads sharing the collection
        /// must lock on this object themselves.
        /// </summary>
        public object SyncRoot
        {
            get {
                return this;
            }
        }

        #endregion Properties 


        #region Methods (28) 

        /// <summary>
        /// Returns the new element's index, which is the count before the increment: adding to a
        /// collection of 3 returns 3 and leaves Count at 4.
        /// </summary>
        public int Add(Group value)
        {
            if (_count == _array.Length)
            {
                EnsureCapacity(_count + 1);
            }
            _version++;
            _array[_count] = value;
            return _count++;
        }


        int IList.Add(object x)
        {
            return Add((Group)x);
        }

        /// <summary>
        /// Reads the source's backing array directly and grows at most once beforehand; the Group
        /// references are shared, not cloned.
        /// </summary>
        public void AddRange(GroupCollection collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (collection.Count == 0)
            {
                return;
            }
            if ((_count + collection.Count) > _array.Length)
            {
                EnsureCapacity(_count + collection.Count);
            }
            _version++;
            Array.Copy(collection._array, 0, _array, _count, collection.Count);
            _count += collection.Count;
        }

        public void AddRange(Group[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (array.Length == 0)
            {
                return;
            }
            if ((_count + array.Length) > _array.Length)
            {
                EnsureCapacity(_count + array.Length);
            }
            _version++;
            Array.Copy(array, 0, _array, _count, array.Length);
            _count += array.Length;
        }


        /// <summary>
        /// Only meaningful after Sort with the default ordering; it uses each Group's IComparable
        /// and returns the bitwise complement of the insertion point when the value is not found.
        /// </summary>
        public int BinarySearch(Group value)
        {
            return Array.BinarySearch(_array, 0, _count, value);
        }

        /// <summary>
        /// Nulls the used slots but keeps the array size; an already empty collection is left alone
        /// and its version is unchanged.
        /// </summary>
        public void Clear()
        {
            if (_count == 0)
            {
                return;
            }
            _version++;
            Array.Clear(_array, 0, _count);
            _count = 0;
        }


        /// <summary>
        /// Shallow copy sized exactly to Count, so the clone's next Add reallocates; the Group
        /// objects are shared and the version is carried over.
        /// </summary>
        public object Clone()
        {
            GroupCollection newCollection = new GroupCollection(_count);
            Array.Copy(_array, 0, newCollection._array, 0, _count);
            newCollection._count = _count;
            newCollection._version = _version;
            return newCollection;
        }

        public bool Contains(Group value)
        {
            return (IndexOf(value) >= 0);
        }

        bool IList.Contains(object x)
        {
            return Contains((Group)x);
        }

        /// <summary>
        /// EnsureSanity requires the start index to be below the target length, so even an empty
        /// collection needs a target with at least one slot.
        /// </summary>
        public void CopyTo(Group[] array)
        {
            EnsureSanity(array, 0);
            Array.Copy(_array, array, _count);
        }

        public void CopyTo(Group[] array, int arrayIndex)
        {
            EnsureSanity(array, arrayIndex);
            Array.Copy(_array, 0, array, arrayIndex, _count);
        }


        /// <summary>
        /// The target must be castable to a Group array, or the cast throws.
        /// </summary>
        void ICollection.CopyTo(Array x, int y)
        {
            EnsureSanity(x, y);
            CopyTo((Group[])x, y);
        }


        public IEnumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Searches only the live slots using Equals and returns the first match, or -1.
        /// </summary>
        public int IndexOf(Group value)
        {
            return Array.IndexOf(_array, value, 0, _count);
        }

        int IList.IndexOf(object x)
        {
            return IndexOf((Group)x);
        }

        /// <summary>
        /// An index equal to Count appends. Otherwise the tail shifts right by one: with 4 items
        /// and index 1, elements 1 to 3 move to 2 to 4 before the new value is written at 1.
        /// </summary>
        public void Insert(int index, Group value)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument cannot be negative.");
            }
            if (index > _count)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument cannot exceed Count.");
            }
            if (_count == _array.Length)
            {
                EnsureCapacity(_count + 1);
            }
            _version++;
            if (index < _count)
            {
                Array.Copy(_array, index, _array, (index + 1), (_count - index));
            }
            _array[index] = value;
            _count++;
        }

        void IList.Insert(int x, object y)
        {
            Insert(x, (Group)y);
        }

        /// <summary>
        /// Removes only the first equal element; a value that is absent is ignored without error.
        /// </summary>
        public void Remove(Group value)
        {
            int index = IndexOf(value);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        void IList.Remove(object x)
        {
            Remove((Group)x);
        }


        public void RemoveAt(int index)
        {
            ThrowIfIndexOutOfRange(index);
            _version++;
            // _count is decremented first, so this asks whether the removed slot was not the last;
            // with count 5 and index 2, _count becomes 4 and elements 3 and 4 shift to 2 and 3.
            if (index < --_count)
            {
                Array.Copy(_array, (index + 1), _array, index, (_count - index));
            }
            // The old last slot now holds a duplicate of a shifted element or the removed one;
            // clearing it drops that reference.
            _array[_count] = null;
        }

        public void RemoveRange(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument cannot be negative.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", count, "Argument cannot be negative.");
            }
            if ((index + count) > _count)
            {
                throw new ArgumentException("Arguments denote invalid range of elements.");
            }
            if (count == 0)
            {
                return;
            }
            _version++;
            // After shrinking, _count is the new length and the tail from index+count moves down.
            // With 10 items, index 2 and count 3: _count is 7, elements 5 to 9 move to 2 to 6, and
            // slots 7 to 9 are cleared.
            _count -= count;
            if (index < _count)
            {
                Array.Copy(_array, (index + count), _array, index, (_count - index));
            }
            Array.Clear(_array, _count, count);
        }

        public void Reverse()
        {
            // The early return skips the version bump, so a reordering that changes nothing leaves
            // enumerators valid; Sort follows the same rule.
            if (_count <= 1)
            {
                return;
            }
            _version++;
            Array.Reverse(_array, 0, _count);
        }

        public void Reverse(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument cannot be negative.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", count, "Argument cannot be negative.");
            }
            if ((index + count) > _count)
            {
                throw new ArgumentException("Arguments denote invalid range of elements.");
            }
            if ((count <= 1) || (_count <= 1))
            {
                return;
            }
            _version++;
            Array.Reverse(_array, index, count);
        }


        /// <summary>
        /// Uses each Group's IComparable; if the elements do not implement it, Array.Sort throws.
        /// </summary>
        public void Sort()
        {
            if (_count <= 1)
            {
                return;
            }
            _version++;
            Array.Sort(_array, 0, _count);
        }


        /// <summary>
        /// A null comparer falls back to the default comparison, as in Sort().
        /// </summary>
        public void Sort(IComparer comparer)
        {
            if (_count <= 1)
            {
                return;
            }
            _version++;
            Array.Sort(_array, 0, _count, comparer);
        }

        public void Sort(int index, int count, IComparer comparer)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument cannot be negative.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", count, "Argument cannot be negative.");
            }
            if ((index + count) > _count)
            {
                throw new ArgumentException("Arguments denote invalid range of elements.");
            }
            if ((count <= 1) || (_count <= 1))
            {
                return;
            }
            _version++;
            Array.Sort(_array, index, count, comparer);
        }

        public Group[] ToArray()
        {
            Group[] newArray = new Group[_count];
            Array.Copy(_array, newArray, _count);
            return newArray;
        }


        /// <summary>
        /// Shrinks the array to Count through the Capacity setter, except that an empty collection
        /// gets 16 slots.
        /// </summary>
        public void TrimToSize()
        {
            Capacity = _count;
        }

        #endregion Methods 


        #region Private Methods (5) 

        /// <summary>
        /// Current is valid only after MoveNext has returned true and before it returns false.
        /// </summary>
        private void EnsureIndexValidForEnumerator(int y)
        {
            if ((y < 0) || (y >= _count))
            {
                throw new InvalidOperationException("Enumerator is not on a collection element.");
            }
        }

        private void EnsureVersionSubjectedToEnumerator(int y)
        {
            if (y != _version)
            {
                throw new InvalidOperationException("Enumerator invalidated by modification to collection.");
            }
        }

        private void EnsureSanity(Array z, int w)
        {
            if (z == null)
            {
                throw new ArgumentNullException("array");
            }
            if (z.Rank > 1)
            {
                throw new ArgumentException("Argument cannot be multidimensional.", "array");
            }
            if (w < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex", w, "Argument cannot be negative.");
            }
            if (w >= z.Length)
            {
                throw new ArgumentException("Argument must be less than array length.", "arrayIndex");
            }
            if (_count > (z.Length - w))
            {
                throw new ArgumentException("Argument section must be large enough for collection.", "array");
            }
        }

        /// <summary>
        /// Doubles the array, or starts at 16 from a zero-length one, but never goes below x: with
        /// 16 slots and 10 items, adding 40 needs 50, doubling gives 32, so 50 is used.
        /// </summary>
        private void EnsureCapacity(int x)
        {
            int newCapacity = ((_array.Length == 0) ? _defaultCapacity : (_array.Length * 2));
            if (newCapacity < x)
            {
                newCapacity = x;
            }
            Capacity = newCapacity;
        }

        private void ThrowIfIndexOutOfRange(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument cannot be negative.");
            }
            if (index >= _count)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument must be less than Count.");
            }
        }

        #endregion Private Methods 


        /// <summary>
        /// Holds the collection's version from creation time; any later change makes MoveNext,
        /// Reset and Current throw.
        /// </summary>
        [Serializable]
        private sealed class Enumerator:IEnumerator
        {
            #region Fields (3) 

            private readonly GroupCollection _collection;
            private readonly int _version;
            private int _index;

            #endregion Fields 


            #region Constructors (1) 

            internal Enumerator(GroupCollection collection)
            {
                _collection = collection;
                _version = collection._version;
                // Starts before the first element; the first MoveNext moves to index 0.
                _index = -1;
            }

            #endregion Constructors 


            #region Properties (2) 

            public Group Current
            {
                get {
                    _collection.EnsureIndexValidForEnumerator(_index);
                    _collection.EnsureVersionSubjectedToEnumerator(_version);
                    return _collection[_index];
                }
            }

            object IEnumerator.Current
            {
                get {
                    return Current;
                }
            }

            #endregion Properties 


            #region Methods (2) 

            public bool MoveNext()
            {
                _collection.EnsureVersionSubjectedToEnumerator(_version);
                // Moves first and then tests; past the end _index keeps growing and Current
                // throws.
                return (++_index < _collection.Count);
            }


            public void Reset()
            {
                _collection.EnsureVersionSubjectedToEnumerator(_version);
                _index = -1;
            }

            #endregion Methods 
        }

        private enum Tag
        {
            Default
        }
    }
}
