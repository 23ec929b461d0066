/*
 * Presents one item as a fixed, read-only list through the non-generic IList, IReadOnlyList<T> and
 * IList<T>. All members are explicit, so callers reach them only through one of these interfaces.
 * Every count is 1, only index 0 can be read, and every mutating member throws
 * NotSupportedException. Contains and IndexOf compare with EqualityComparer<T>.Default, and
 * enumeration uses a small nested enumerator that yields the item once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal sealed class SingleItemList<T> : IList, IReadOnlyList<T>, IList<T>
	{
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
			get { return 1; }
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			// The one element goes to array[index]; Array.SetValue throws if that index is outside
			// the array or the item's type does not fit the array.
			array.SetValue(item, index);
		}

		object IList.this[int index]
		{
			get
			{
				// Any index other than 0, negatives included, throws IndexOutOfRangeException.
				if (index != 0)
				{
					throw new IndexOutOfRangeException();
				}
				return item;
			}
			set { throw new NotSupportedException(); }
		}

		bool IList.IsFixedSize
		{
			get { return true; }
		}

		bool IList.IsReadOnly
		{
			get { return true; }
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
			// The object is cast to T before comparing, so a value of another type throws
			// InvalidCastException rather than returning false.
			return EqualityComparer<T>.Default.Equals(item, (T)value);
		}

		int IList.IndexOf(object value)
		{
			if (!EqualityComparer<T>.Default.Equals(item, (T)value))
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
			get { return 1; }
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
			get { return 1; }
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return true; }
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

		void ICollection<T>.CopyTo(T[] array, int arrayIndex)
		{
			// The item is written at arrayIndex, so the array needs room for one element there.
			array[arrayIndex] = item;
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
			set { throw new NotSupportedException(); }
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
		/// Keeps only a flag for whether MoveNext has run: the first call returns true, every later
		/// call returns false, until Reset clears the flag so the item can be enumerated again.
		/// </summary>
		private sealed class SingleItemEnumerator : IEnumerator<T>
		{
			private readonly T item;
			private bool moved;

			public SingleItemEnumerator(T item)
			{
				this.item = item;
			}

			object IEnumerator.Current
			{
				get { return item; }
			}

			T IEnumerator<T>.Current
			{
				get { return item; }
			}

			bool IEnumerator.MoveNext()
			{
				if (!moved)
				{
					return moved = true;
				}
				return false;
			}

			void IEnumerator.Reset()
			{
				moved = false;
			}

			/// <summary>
			/// Holds no resources, so Dispose does nothing.
			/// </summary>
			void IDisposable.Dispose()
			{
			}
		}
	}
}
