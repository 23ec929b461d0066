/*
 * Keeps a linear undo/redo history of filter-state snapshots with a cursor. It starts with one
 * empty snapshot at index 0 that Undo cannot move past, and Reset returns to that single entry.
 */
using System.Collections.Generic;
using System.ComponentModel;
using FilterState = GrapeCity.ActiveReports.Viewer.Common.Internal.FilterState;

namespace GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class InteractivityHistory
	{
		private readonly List<IReadOnlyList<FilterState>> _history;
		private int _currentIndex;

		public InteractivityHistory()
		{
			_history = new List<IReadOnlyList<FilterState>>
			{
				new List<FilterState>()
			};
			_currentIndex = 0;
		}

		public bool CanUndo => _currentIndex > 0;
		public bool CanRedo => _currentIndex < _history.Count - 1;

		public IReadOnlyList<FilterState> CurrentState => _history[_currentIndex];

		public void Push(IReadOnlyList<FilterState> state)
		{
			if (state == null)
				throw new System.ArgumentNullException(nameof(state));

			// Pushing after an undo discards the redo entries: with 4 entries at index 1, entries
			// 2 and 3 are removed and the new state becomes index 2.
			if (_currentIndex < _history.Count - 1)
			{
				_history.RemoveRange(_currentIndex + 1, _history.Count - _currentIndex - 1);
			}

			_history.Add(state);
			_currentIndex++;
		}

		public bool Undo()
		{
			if (!CanUndo)
				return false;

			_currentIndex--;
			return true;
		}

		public bool Redo()
		{
			if (!CanRedo)
				return false;

			_currentIndex++;
			return true;
		}

		public void Reset()
		{
			_history.Clear();
			_history.Add(new List<FilterState>());
			_currentIndex = 0;
		}
	}
}
