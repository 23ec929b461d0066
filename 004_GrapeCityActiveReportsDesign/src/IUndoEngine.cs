/*
 * Declares undo and redo entries read by count and by index for their names. It also offers undo,
 * redo, clear and a change event.
 */
using System;
namespace GrapeCity.ActiveReports.Design
{
	internal interface IUndoEngine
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
