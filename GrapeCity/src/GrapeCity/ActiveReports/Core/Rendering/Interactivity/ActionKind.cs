namespace GrapeCity.ActiveReports.Core.Rendering.Interactivity
{
	/// <summary>
	/// Describes actions that can be applied to group or data
	/// </summary>
	public enum ActionKind
	{
		/// <summary>
		/// No action
		/// </summary>
		None = 0,
		/// <summary>Toggle a group</summary>
		Toggle = 1,
		/// <summary>Sort groups or data</summary>
		Sort = 2,
		/// <summary>Slice the data</summary>
		Slice = 3
	}
}
