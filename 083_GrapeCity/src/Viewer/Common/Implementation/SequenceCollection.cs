/*
 * Presents the integers 0 to Count-1 without storing them, so each item equals its index and the
 * only state is the count. Add, Clear and Remove throw NotSupportedException; the one change
 * allowed is setting Count, which raises CollectionChanged notifications describing which indexes
 * appeared or disappeared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace GrapeCity.Viewer.Common.Implementation
{
	/// <summary>
	/// A list of integers from 0 to N.
	/// </summary>
	/// <remarks>
	/// This is a read-only collection.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class SequenceCollection :
		ICollection<int>, IItemCollection<int>, INotificationCollection<int>, INotifyCollectionChanged
	{
		private int _count;

		public SequenceCollection(int count)
		{
			if (count < 0)
			{
				throw new ArgumentException();
			}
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
			// Membership is a range test: with a count of 3, items 0, 1 and 2 are contained, while
			// -1 and 3 are not.
			return 0 <= item && item < _count;
		}
		public void CopyTo(int[] array, int arrayIndex)
		{
			// Writes 0 to count-1 starting at arrayIndex, so the array needs count free slots from
			// there.
			for (var i = 0; i < _count; i++)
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
			get => _count;
			set
			{
				int prev = _count;
				// The field is updated before any event fires, so handlers already see the new
				// Count.
				_count = value;

				// Dropping to 0 sends one Reset instead of per-item removals, and setting the same
				// value sends nothing.
				if (value == 0)
				{
					RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				}
				else if (value < prev)
				{
					// Removals go from the top down, so each reported index is the current last
					// item; going from 5 to 2 raises Remove for 4, then 3, then 2.
					for (var i = prev - 1; i >= value; i--)
					{
						RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Remove, new[] { i }, i));
					}
				}
				else if (value > prev)
				{
					// Going from 2 to 4 raises Add for 2 and then 3, each appended at the end.
					for (var i = prev; i < value; i++)
					{
						RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Add, new[] { i }, i));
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

		private NotifyCollectionChangedEventHandler _collectionChanged;
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				// Retries until no other thread replaced the delegate between the read and the
				// exchange, so concurrent subscriptions are not lost.
				for(;;)
				{
					var original = _collectionChanged;
					var combined = (NotifyCollectionChangedEventHandler)Delegate.Combine(original, value);
					var rv = Interlocked.CompareExchange(ref _collectionChanged, combined, original);
					if (rv == original)
					{
						break;
					}
				}
			}
			remove
			{
				for(;;)
				{
					var original = _collectionChanged;
					var removed = (NotifyCollectionChangedEventHandler)Delegate.Remove(original, value);
					var rv = Interlocked.CompareExchange(ref _collectionChanged, removed, original);
					if (rv == original)
					{
						break;
					}
				}
			}
		}
		private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			_collectionChanged?.Invoke(this, args);
		}
	}
}
