/*
 * Linear list of filter snapshots with a cursor marking the current one. Index 0 is always an
 * empty snapshot, because Push never removes it and Reset recreates it. Undo and Redo only move
 * the cursor, while Push drops any entries after the cursor before appending the new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class UndoHistory
	{
		private readonly List<IReadOnlyList<FilterState>> _history;
		private int _currentIndex;

		public UndoHistory()
		{
			_history = [[]];
			_currentIndex = 0;
		}
		public bool CanUndo => _currentIndex > 0;
		public bool CanRedo => _currentIndex < _history.Count - 1;

		public IReadOnlyList<FilterState> CurrentState => _history[_currentIndex];

		public void Push(IReadOnlyList<FilterState> state)
		{
			if (state == null) throw new ArgumentNullException(nameof(state));

			// For example, with 3 entries and the cursor at 0 after two undos, this removes 2
			// entries starting at index 1. The new state then lands at index 1.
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
			_history.Add([]);
			_currentIndex = 0;
		}
	}
}
