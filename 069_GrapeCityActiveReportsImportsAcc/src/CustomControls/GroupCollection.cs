/*
 * A growable list of Group items kept in an array, with typed members plus IList and ICloneable.
 * Elements occupy slots 0 to Count-1, and the array grows by doubling when an add would overflow
 * it. Every change to the contents increments a version counter. Enumerators check that counter so
 * they fail once the collection is changed under them. Sort, BinarySearch, Reverse and the range
 * methods all work only on the occupied prefix of the array.
 */
namespace GrapeCity.ActiveReports.Imports.Access.CustomControls
{
	using System;
	using System.Collections;

	[Serializable()]
	internal sealed class GroupCollection : IList, ICloneable
	{
		/// <summary>
		/// Used by the parameterless constructor, by setting Capacity to zero, and by
		/// EnsureCapacity when the current array has length zero.
		/// </summary>
		private const int _defaultCapacity = 16;
		/// <summary>
		/// Slots from _count onward are reset to null by Clear, RemoveAt and RemoveRange, so the
		/// array holds no references to removed items.
		/// </summary>
		private Group[] _array;
		private int _count;
		/// <summary>
		/// Incremented by each mutating call; enumerators compare it with the value they captured.
		/// Because it is not serialized, it restarts at zero after deserialization.
		/// </summary>
		[NonSerialized()]
		private int _version;

		private enum Tag
		{
			Default
		};

		private GroupCollection(Tag tag) 
		{
		}

		public GroupCollection()
		{
			this._array = new Group[_defaultCapacity];
		}

		/// <summary>
		/// A capacity of zero is accepted and gives a zero-length array; the first Add then grows
		/// it to 16 through EnsureCapacity.
		/// </summary>
		public GroupCollection(int capacity)
		{
			if (capacity < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"capacity",
					capacity,
					"Argument cannot be negative.");
			}

			this._array = new Group[capacity];
		}

		public GroupCollection(GroupCollection collection)
		{
			if (collection == null) 
			{
				throw new ArgumentNullException("collection");
			}

			// The array is sized to exactly the source's Count, so the following AddRange never
			// has to grow it.
			this._array = new Group[collection.Count];
			AddRange(collection);
		}

		public GroupCollection(Group[] array)
		{
			if (array == null) 
			{
				throw new ArgumentNullException("array");
			}

			this._array = new Group[array.Length];
			AddRange(array);
		}

		public int Capacity 
		{
			get
			{
				return this._array.Length;
			}
			// Only the first _count slots are copied to the new array. Zero is reachable only when
			// the collection is empty, and it allocates 16 slots rather than none. So TrimToSize
			// on an empty collection whose array is not already zero-length ends with a capacity
			// of 16.
			set
			{
				if (value == this._array.Length) 
				{
					return;
				}

				if (value < this._count) 
				{
					throw new ArgumentOutOfRangeException(
						"Capacity",
						value,
						"Value cannot be less than Count.");
				}

				if (value == 0) 
				{
					this._array = new Group[_defaultCapacity];
					return;
				}

				Group[] newArray = new Group[value];
				Array.Copy(this._array, newArray, this._count);
				this._array = newArray;
			}
		}

		public int Count 
		{
			get
			{
				return this._count;
			}
		}

		public bool IsFixedSize 
		{
			get
			{
				return false;
			}
		}

		public bool IsReadOnly 
		{
			get
			{
				return false;
			}
		}

		public bool IsSynchronized 
		{
			get
			{
				return false;
			}
		}

		public bool IsUnique
		{
			get
			{
				return false;
			}
		}

		public Group this[int index] 
		{
			get
			{
				// Reads are limited to 0 through Count-1 even when the array is larger.
				ValidateIndex(index);
				return this._array[index];
			}
			set
			{
				ValidateIndex(index);
				// Replacing an element counts as a modification, so any live enumerator throws on
				// its next step.
				++this._version;
				this._array[index] = value;
			}
		}

		object IList.this[int index] 
		{
			get
			{
				return this[index];
			}
			set
			{
				this[index] = (Group)value;
			}
		}

		public object SyncRoot 
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Returns the new item's index. For example, with Count 16 and Capacity 16,
		/// EnsureCapacity(17) grows the array to 32, the item goes to slot 16, 16 is returned and
		/// Count becomes 17.
		/// </summary>
		public int Add(Group value)
		{
			if (this._count == this._array.Length) 
			{
				EnsureCapacity(this._count + 1);
			}

			++this._version;
			this._array[this._count] = value;
			return this._count++;
		}

		int IList.Add(object value)
		{
			return this.Add((Group)value);
		}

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

			// The array grows once for the whole batch. With Count 10 and Capacity 16, adding 20
			// items needs 30 slots; doubling gives 32, which is enough.
			if (this._count + collection.Count > this._array.Length) 
			{
				this.EnsureCapacity(this._count + collection.Count);
			}

			++this._version;
			// Copies straight from the other collection's backing array, taking only its first
			// Count slots.
			Array.Copy(collection._array, 0, this._array, this._count, collection.Count);
			this._count += collection.Count;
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

			if (this._count + array.Length > this._array.Length) 
			{
				this.EnsureCapacity(this._count + array.Length);
			}

			++this._version;
			Array.Copy(array, 0, this._array, this._count, array.Length);
			this._count += array.Length;
		}

		/// <summary>
		/// The result is meaningful only if the first Count items are sorted by the same default
		/// comparison that Sort uses. When the value is absent, the result is the bitwise
		/// complement of its insertion point.
		/// </summary>
		public int BinarySearch(Group value)
		{
			return Array.BinarySearch(this._array, 0, this._count, value);
		}

		public void Clear()
		{
			if (this._count == 0) 
			{
				return;
			}

			++this._version;
			Array.Clear(this._array, 0, this._count);
			this._count = 0;
		}

		public object Clone()
		{
			// The clone is shallow: it shares the same Group references, its capacity equals
			// Count, and it copies the version number.
			GroupCollection newCollection = new GroupCollection(this._count);
			Array.Copy(this._array, 0, newCollection._array, 0, this._count);
			newCollection._count = this._count;
			newCollection._version = this._version;
			return newCollection;
		}

		public bool Contains(Group value)
		{
			return (this.IndexOf(value) >= 0);
		}

		bool IList.Contains(object value)
		{
			return this.Contains((Group)value);
		}

		public void CopyTo(Group[] array)
		{
			ValidateCopyToArguments(array, 0);
			Array.Copy(this._array, array, this._count);
		}

		public void CopyTo(Group[] array, int arrayIndex)
		{
			ValidateCopyToArguments(array, arrayIndex);
			Array.Copy(this._array, 0, array, arrayIndex, this._count);
		}

		void ICollection.CopyTo(Array array, int arrayIndex)
		{
			ValidateCopyToArguments(array, arrayIndex);
			// If the array is not a Group[], the cast throws InvalidCastException after validation
			// has passed.
			this.CopyTo((Group[])array, arrayIndex);
		}

		public IEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		public int IndexOf(Group value)
		{
			// Finds the first match by Equals, searching only the occupied slots; returns -1 when
			// the value is absent.
			return Array.IndexOf(this._array, value, 0, this._count);
		}

		int IList.IndexOf(object value)
		{
			return this.IndexOf((Group)value);
		}

		public void Insert(int index, Group value)
		{
			if (index < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"index",
					index,
					"Argument cannot be negative.");
			}

			// An index equal to Count is allowed and appends at the end.
			if (index > this._count) 
			{
				throw new ArgumentOutOfRangeException(
					"index",
					index,
					"Argument cannot exceed Count.");
			}

			if (this._count == this._array.Length) 
			{
				this.EnsureCapacity(this._count + 1);
			}

			++this._version;

			if (index < this._count) 
			{
				// Shifts the tail right by one. With Count 3 and index 1, elements 1 and 2 move to
				// slots 2 and 3.
				Array.Copy(this._array, index, this._array, index + 1, this._count - index);
			}

			this._array[index] = value;
			++this._count;
		}

		void IList.Insert(int index, object value)
		{
			this.Insert(index, (Group)value);
		}

		/// <summary>
		/// Removes only the first occurrence; an absent value is ignored without error.
		/// </summary>
		public void Remove(Group value)
		{
			int index = this.IndexOf(value);
			if (index >= 0) 
			{
				this.RemoveAt(index);
			}
		}

		void IList.Remove(object value)
		{
			this.Remove((Group)value);
		}

		public void RemoveAt(int index)
		{
			ValidateIndex(index);
			++this._version;

			// The count is decremented before the comparison. With Count 5 and RemoveAt(1), _count
			// becomes 4 and elements 2 through 4 move down to 1 through 3, then slot 4 is nulled.
			// With RemoveAt(4), nothing is moved and only slot 4 is nulled.
			if (index < --this._count) 
			{
				Array.Copy(this._array, index + 1, this._array, index, this._count - index);
			}

			this._array[this._count] = null;
		}

		public void RemoveRange(int index, int count)
		{
			if (index < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"index",
					index,
					"Argument cannot be negative.");
			}

			if (count < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"count",
					count,
					"Argument cannot be negative.");
			}

			if (index + count > this._count) 
			{
				throw new ArgumentException("Arguments denote invalid range of elements.");
			}

			if (count == 0) 
			{
				return;
			}

			++this._version;
			// With Count 6, index 1 and count 2, _count becomes 4, elements 3 through 5 move to 1
			// through 3, and slots 4 and 5 are cleared.
			this._count -= count;

			if (index < this._count) 
			{
				Array.Copy(this._array, index + count, this._array, index, this._count - index);
			}

			Array.Clear(this._array, this._count, count);
		}

		public void Reverse()
		{
			if (this._count <= 1) 
			{
				return;
			}

			++this._version;
			Array.Reverse(this._array, 0, this._count);
		}

		public void Reverse(int index, int count)
		{
			if (index < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"index",
					index,
					"Argument cannot be negative.");
			}

			if (count < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"count",
					count,
					"Argument cannot be negative.");
			}

			if (index + count > this._count) 
			{
				throw new ArgumentException("Arguments denote invalid range of elements.");
			}

			// Ranges of zero or one element return before the version changes, so live enumerators
			// stay valid.
			if (count <= 1 || this._count <= 1) 
			{
				return;
			}

			++this._version;
			Array.Reverse(this._array, index, count);
		}

		public void Sort()
		{
			if (this._count <= 1) 
			{
				return;
			}

			++this._version;
			// Uses each Group's IComparable implementation; Array.Sort throws
			// InvalidOperationException if the items cannot be compared.
			Array.Sort(this._array, 0, this._count);
		}

		public void Sort(IComparer comparer)
		{
			if (this._count <= 1) 
			{
				return;
			}

			++this._version;
			Array.Sort(this._array, 0, this._count, comparer);
		}

		public void Sort(int index, int count, IComparer comparer)
		{
			if (index < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"index",
					index,
					"Argument cannot be negative.");
			}

			if (count < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"count",
					count,
					"Argument cannot be negative.");
			}

			if (index + count > this._count) 
			{
				throw new ArgumentException("Arguments denote invalid range of elements.");
			}

			if (count <= 1 || this._count <= 1) 
			{
				return;
			}

			++this._version;
			Array.Sort(this._array, index, count, comparer);
		}

		/// <summary>
		/// Returns a new array of exactly Count length that shares the same Group references.
		/// </summary>
		public Group[] ToArray() 
		{
			Group[] array = new Group[this._count];
			Array.Copy(this._array, array, this._count);
			return array;
		}

		public void TrimToSize()
		{
			this.Capacity = this._count;
		}

		private void ValidateEnumeratorIndex(int index) 
		{
			if (index < 0 || index >= this._count) 
			{
				throw new InvalidOperationException("Enumerator is not on a collection element.");
			}
		}

		private void ValidateEnumeratorVersion(int version) 
		{
			if (version != this._version) 
			{
				throw new InvalidOperationException(
					"Enumerator invalidated by modification to collection.");
			}
		}

		private void ValidateIndex(int index) 
		{
			if (index < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"index",
					index,
					"Argument cannot be negative.");
			}

			if (index >= this._count) 
			{
				throw new ArgumentOutOfRangeException(
					"index",
					index,
					"Argument must be less than Count.");
			}
		}

		private void ValidateCopyToArguments(Array array, int arrayIndex) 
		{
			if (array == null) 
			{
				throw new ArgumentNullException("array");
			}

			if (array.Rank > 1) 
			{
				throw new ArgumentException(
					"Argument cannot be multidimensional.",
					"array");
			}

			if (arrayIndex < 0) 
			{
				throw new ArgumentOutOfRangeException(
					"arrayIndex",
					arrayIndex,
					"Argument cannot be negative.");
			}

			// A zero-length target array is rejected even when the collection is empty, because
			// arrayIndex must be strictly less than the array's length.
			if (arrayIndex >= array.Length) 
			{
				throw new ArgumentException(
					"Argument must be less than array length.",
					"arrayIndex");
			}

			if (this._count > array.Length - arrayIndex) 
			{
				throw new ArgumentException(
					"Argument section must be large enough for collection.",
					"array");
			}
		}

		/// <summary>
		/// Doubles the current length, or starts at 16 from zero, and then raises the result to the
		/// requested minimum if doubling falls short. A length of 8 asked for 20 gives 20; a length
		/// of 8 asked for 9 gives 16.
		/// </summary>
		private void EnsureCapacity(int minimumCapacity) 
		{
			int value = (this._array.Length == 0) ? _defaultCapacity : (this._array.Length * 2);
			if (value < minimumCapacity) 
			{
				value = minimumCapacity;
			}

			this.Capacity = value;
		}

		/// <summary>
		/// Captures the collection's version when created and starts before the first element at
		/// index -1. Current checks the position before it checks the version.
		/// </summary>
		[Serializable()]
		private sealed class Enumerator : IEnumerator
		{
			private readonly GroupCollection _collection;
			private readonly int _version;
			private int _index;

			internal Enumerator(GroupCollection collection) 
			{
				this._collection = collection;
				this._version = collection._version;
				this._index = -1;
			}

			public Group Current 
			{
				get
				{
					this._collection.ValidateEnumeratorIndex(this._index);
					this._collection.ValidateEnumeratorVersion(this._version);
					return this._collection[this._index];
				}
			}

			object IEnumerator.Current 
			{
				get
				{
					return this.Current;
				}
			}

			public bool MoveNext() 
			{
				// Any modification, even one that leaves Count the same, makes the next MoveNext
				// throw.
				this._collection.ValidateEnumeratorVersion(this._version);
				// The index keeps advancing past the end; after that, Current throws because the
				// position is outside 0 to Count-1.
				return (++this._index < this._collection.Count);
			}

			public void Reset() 
			{
				this._collection.ValidateEnumeratorVersion(this._version);
				this._index = -1;
			}
		}
	}
}
