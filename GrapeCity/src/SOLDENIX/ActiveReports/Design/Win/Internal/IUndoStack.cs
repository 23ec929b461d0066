/*
 * Undo and redo history with counts, entry names by index, undo, redo, clear, and a Changed event.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IUndoStack
	{
		int UndoCount { get; }

		string GetUndoName(int index);

		int RedoCount { get; }

		string GetRedoName(int index);

		void DoUndo();

		void DoRedo();

		void Clear();

		event EventHandler Changed;
	}
}
