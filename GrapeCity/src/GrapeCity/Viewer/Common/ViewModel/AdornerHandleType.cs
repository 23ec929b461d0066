namespace GrapeCity.Viewer.Common.ViewModel
{
	/// <summary>
	/// The part of a selection adorner under the pointer or being dragged.
	/// </summary>
	public enum AdornerHandleType
	{
		/// <summary>
		/// The pointer is not over any handle.
		/// </summary>
		None,
		Rotate,
		Move,
		/// <summary>
		/// The eight values from TopLeft to BottomRight are the resize handles, one per corner and
		/// edge midpoint.
		/// </summary>
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight,
		/// <summary>
		/// These last two are buttons on the adorner, not drag handles.
		/// </summary>
		PropertiesButton,
		RemoveButton,
		// The names 083's annotation layer view uses: the compass points of the resize handles, its remove button, and
		// Background (no handle: the adorner's body is its Move handle).
		NorthWest = TopLeft,
		North = TopCenter,
		NorthEast = TopRight,
		West = MiddleLeft,
		East = MiddleRight,
		SouthWest = BottomLeft,
		South = BottomCenter,
		SouthEast = BottomRight,
		Remove = RemoveButton,
		Background = None
	}
}
