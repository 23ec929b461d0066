/*
 * Keeps a browser-style history of page numbers with a cursor into it. Add drops any entries ahead
 * of the cursor before appending. Next and Previous move the cursor and return the page there.
 * Every change checks the invariants and then calls ChangeHandler.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Viewer.Common.Implementation
{
	public sealed class HistoryService
	{
		private const int InitialIndex = -1;

		private readonly List<int> _pageIndexes = new List<int>();
		private int _currentElementIndex = InitialIndex;

		public Action ChangeHandler { get; set; }

		/// <summary>
		/// The cursor must be inside the list, and it may be -1 only while the list is empty.
		/// </summary>
		private void CheckInvariants()
		{
			if (_currentElementIndex >= _pageIndexes.Count)
				throw new InvalidOperationException();

			if (_currentElementIndex < 0 && _pageIndexes.Count != 0)
				throw new InvalidOperationException();
		}

		private int IndexOfLatestElement => _pageIndexes.Count - 1;

		public bool IsEmpty => _pageIndexes.Count == 0;

		/// <summary>
		/// Throws when the history is empty, because the cursor is then -1.
		/// </summary>
		public int Current => _pageIndexes[_currentElementIndex];

		/// <summary>
		/// Returns the internal list itself, not a copy, so callers see later changes.
		/// </summary>
		public List<int> GetPageIndexes()
		{
			return _pageIndexes;
		}

		/// <summary>
		/// Reading this property moves the cursor and raises the change notification.
		/// </summary>
		public int Next
		{
			get
			{
				CheckInvariants();
				if (!HasNext)
					throw new InvalidOperationException("No next history record");

				_currentElementIndex++;
				CheckInvariants();
				RaiseChangedEvent();
				return Current;
			}
		}

		public bool HasNext => _currentElementIndex < IndexOfLatestElement;

		public bool HasPrevious => _currentElementIndex > 0;

		public int Previous
		{
			get
			{
				CheckInvariants();
				if (!HasPrevious)
					throw new InvalidOperationException("No previous history record");

				_currentElementIndex--;
				CheckInvariants();
				RaiseChangedEvent();
				return Current;
			}
		}

		public void Add(int pageNumber)
		{
			CheckInvariants();
			// Example: with [1,5,9] and the cursor on 1, Add(7) removes 5 and 9, giving [1,7] with
			// the cursor on 7. Adding the current page again throws.
			if (_currentElementIndex != InitialIndex && pageNumber == Current)
				throw new InvalidOperationException("You can't go into same page twice in a row");

			if (_currentElementIndex < IndexOfLatestElement)
				_pageIndexes.RemoveRange(_currentElementIndex + 1, _pageIndexes.Count - _currentElementIndex - 1);

			_currentElementIndex++;
			_pageIndexes.Add(pageNumber);
			CheckInvariants();
			RaiseChangedEvent();
		}

		public void Clear()
		{
			_currentElementIndex = InitialIndex;
			_pageIndexes.Clear();
			CheckInvariants();
			RaiseChangedEvent();
		}

		private void RaiseChangedEvent()
		{
			ChangeHandler?.Invoke();
		}

		internal int Count => _pageIndexes.Count;

		internal int CurrentElementIndex => _currentElementIndex;
	}
}
