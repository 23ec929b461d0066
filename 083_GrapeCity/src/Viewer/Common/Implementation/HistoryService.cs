using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Implementation
{
	/// <summary>
	/// Service that allows to track operations between different pages.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class HistoryService 
	{
		/// <summary>
		/// Invariants:
		///	_currentElementIndex >= -1
		/// _currentElementIndex &lt; _pageIndexes.Count
		///	_pageIndexes.Count == 0 implies _currentElementIndex == -1
		/// 
		/// Property:
		/// Current: Int32 == _pageIndexes[_currentElementIndex]
		/// HasNext: Boolean == _currentElementIndex &lt; IndexOfLatestElement
		/// HasPrevious: Boolean == _currentElementIndex &gt; 0
		/// 
		/// Transitions:
		/// Previous (same as Next)
		///	assert(HasPrevious)
		///	_currentElementIndex = _currentElementIndex - 1
		///	
		/// Add
		/// assert(__currentElementIndex == -1 || pageNumber != Current)
		/// if(_currentElementIndex &lt; IndexOfLatestElement)
		/// {
		///		__pageIndexes.RemoveRange(_currentElementIndex+1, _pageIndexes.Count - _currentElementIndex - 1);
		///	}
		///	__currentElementIndex = _currentElementIndex +1;
		///	__pageIndexes.Add(pageNumber);
		/// </summary>
		private readonly List<int> _pageIndexes = new List<int>();

		private int _currentElementIndex = InitialIndex;

		private const int InitialIndex =  -1;

		/// <summary>
		/// Checks whether the invariant conditions hold for this instance.
		/// </summary>
		private void CheckInvariants()
		{
			// The index must point inside the list, or be -1 when the list is empty.
			if(_currentElementIndex >= _pageIndexes.Count)
			{
				throw new InvalidOperationException();
			}
			if(_currentElementIndex < 0 && _pageIndexes.Count != 0)
			{
				throw new InvalidOperationException();
			}
		}

		private int IndexOfLatestElement => _pageIndexes.Count - 1;

		/// <summary>
		/// Defines whether this instance has no elements.
		/// </summary>
		public bool IsEmpty => _pageIndexes.Count == 0;
		/// <summary>
		/// Gets the number of the page that corresponds to current position in history.
		/// </summary>
		/// <remarks>
		/// An exception is thrown when history is empty.
		/// </remarks>
		public int Current => _pageIndexes[_currentElementIndex];

		/// <summary>
		/// The live list is returned, so a caller can change it behind the index bookkeeping.
		/// </summary>
		public List<int> GetPageIndexes()
		{
			return _pageIndexes;
		}

		/// <summary>
		/// Moves to the next page in the history of visited pages.
		/// </summary>
		/// <returns>
		/// The element that corresponds to the next element in the history.
		/// </returns>
		/// <remarks>
		/// An exception is thrown when history contains no next elements.
		/// </remarks>
		public int Next
		{
			get
			{
				// Checked before and after the step so a corrupted index surfaces here rather than
				// as a bad page number.
				CheckInvariants();
				if (!HasNext)
				{
					throw new InvalidOperationException("No next history record");
				}
				// Only the position moves; entries after it stay so a later Previous/Next pair
				// returns to them.
				_currentElementIndex++;
				CheckInvariants();
				RaiseChangedEvent();
				return Current;
			}
		}
		/// <summary>
		/// Specifies if there is a page in history that goes after current.
		/// </summary>
		public bool HasNext => _currentElementIndex < IndexOfLatestElement;

		/// <summary>
		/// Specifies if there is a page in history that goes before current.
		/// </summary>
		public bool HasPrevious => _currentElementIndex > 0;
		/// <summary>
		/// Moves to the previous page in the history of visited pages.
		/// </summary>
		/// <returns>
		/// The element that corresponds to the element preceding current page in the history.
		/// </returns>
		/// <remarks>
		/// An exception is thrown when history contains no elements preceding current page.
		/// </remarks>
		public int Previous
		{
			get
			{
				CheckInvariants();
				if (!HasPrevious)
				{
					throw new InvalidOperationException("No previous history record");
				}
				// HasPrevious requires index > 0, so the index never drops below 0 here; -1 is
				// reached only through Clear.
				_currentElementIndex--;
				CheckInvariants();
				RaiseChangedEvent();
				return Current;
			}
		}
		/// <summary>
		/// Adds element to the end of this history.
		/// </summary>
		/// <param name="pageNumber">The element to be added</param>
		/// <remarks>
		/// The new page becomes current.
		/// If history contains pages after current page, all the elements that
		/// correspond to the pages after current are removed.
		/// An exception is thrown incase page equal to current one is added.
		/// </remarks>
		public void Add(int pageNumber)
		{
			CheckInvariants();

			// There is no check if the page requested is missing article
			// It be convenient to add such a check but it is treated as one
			// of responsibilities of a user of this class.
			if (_currentElementIndex != InitialIndex && pageNumber == Current)
			{
				throw new InvalidOperationException("You can't go into same page twice in a row");
			}
			// Adding after moving back discards the forward branch, as in a browser: history
			// [1,2,3] at index 0 plus Add(5) gives [1,5].
			if (_currentElementIndex < IndexOfLatestElement)
			{
				_pageIndexes.RemoveRange(_currentElementIndex + 1, _pageIndexes.Count - _currentElementIndex - 1);
			}
			// Incrementing before Add keeps the index equal to the new last position, including -1
			// to 0 on an empty history.
			_currentElementIndex++;
			_pageIndexes.Add(pageNumber);

			CheckInvariants();
			// Raised only after the invariants hold again, so handlers see a consistent state.
			RaiseChangedEvent();
		}
		/// <summary>
		/// Removes all nodes from this history service.
		/// </summary>
		public void Clear()
		{
			// Resetting to -1 together with clearing the list keeps the "empty implies -1"
			// invariant.
			_currentElementIndex = InitialIndex;
			_pageIndexes.Clear();
			CheckInvariants();
			RaiseChangedEvent();
		}

		private void RaiseChangedEvent() => ChangeHandler?.Invoke();

		internal int Count => _pageIndexes.Count;

		internal int CurrentElementIndex => _currentElementIndex;

		public Action ChangeHandler { get; set; }
	}
}
