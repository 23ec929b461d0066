namespace VelneNo.Editor;

/// <summary>
///             Specifies in wich stage of drawing the event has occurred.
/// </summary>
internal enum DrawStage
{
	/// <summary>
	/// The event fires before drawing.
	/// </summary>
	Before,
	/// <summary>
	/// The event fires after drawing.
	/// </summary>
	After
}
