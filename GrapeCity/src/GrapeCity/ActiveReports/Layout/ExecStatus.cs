namespace GrapeCity.ActiveReports.Layout
{
	/// <summary>
	/// The state of a layout engine's work on a report or section (written from its callers).
	/// </summary>
	internal enum ExecStatus
	{
		Init,
		InProgress,
		Completed,
		CompletedInBuffer,
		Cancelled
	}
}
