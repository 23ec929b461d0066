/*
 * A read-only collection of the integers 0 to count-1 that stores only the count, so each item
 * equals its index. The usual mutators throw. Changing Count is the only way to change the
 * contents, and it raises collection-change events for the affected indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GrapeCity.Viewer.Common;

namespace GrapeCity.Viewer.Common.Implementation
{
	public sealed class SequenceCollection : ICollection<int>, IEnumerable<int>, IEnumerable, INotificationCollection<int>, IItemCollection<int>, INotifyCollectionChanged
	{
		private int _count;

		public SequenceCollection(int count)
		{
			// A negative count is refused here.
			if (count < 0)
				throw new ArgumentException();

			_count = count;
		}

		public IEnumerator<int> GetEnumerator()
		{
			return Enumerable.Range(0, _count).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(int item)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(int item)
		{
			return item >= 0 && item < _count;
		}

		/// <summary>
		/// Writes 0 to count-1 starting at arrayIndex. The array must have room for all of them.
		/// </summary>
		public void CopyTo(int[] array, int arrayIndex)
		{
			for (int i = 0; i < _count; i++)
			{
				array[arrayIndex + i] = i;
			}
		}

		public bool Remove(int item)
		{
			throw new NotSupportedException();
		}

		public int Count
		{
			get { return _count; }
			set
			{
				var prevCount = _count;
				_count = value;
				// Dropping to zero raises a single Reset, whatever the previous count was.
				if (value == 0)
				{
					RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				}
				else if (value < prevCount)
				{
					// Removals run from the highest index down, so each removed item is the last
					// one at that moment. Example: 5 to 3 raises Remove for 4 and then for 3.
					// Growing from 3 to 5 raises Add for 3 and then for 4. An unchanged count
					// raises nothing.
					for (int i = prevCount - 1; i >= value; i--)
					{
						RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new[] { i }, i));
					}
				}
				else if (value > prevCount)
				{
					for (int i = prevCount; i < value; i++)
					{
						RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { i }, i));
					}
				}
			}
		}

		public int this[int index]
		{
			get
			{
				if (index < 0 || index >= _count)
				{
					throw new ArgumentOutOfRangeException();
				}
				return index;
			}
		}

		public bool IsReadOnly => true;

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			CollectionChanged?.Invoke(this, args);
		}
	}
}
