namespace VelneNo.Editor
{
	/// <summary>
	/// Describes the mouse gesture in progress. None means no gesture is active, not that the
	/// selection is empty.
	/// </summary>
	internal enum SelectionState
	{
		None,        // no current text selection (other than possible insertion point)
		Drag,        // extending a text selection with mouse (but no mouse button down)
		Select,      // selecting text with mouse
		SelectWord,  // selecting words with mouse (double-click)
		SelectLine   // selecting lines with mouse (outlining or bookmark gutter click)
	}
}
