namespace GrapeCity.ActiveReports.Core.Rendering.Interactivity
{
	/// <summary>
	/// Kinds of action.
	/// </summary>
	/// <remarks>
	/// Value is either None, Toggle, Sort, or Slice.
	/// </remarks>
	public enum ActionKind
	{
		/// <summary>
		/// None is 0, so default(ActionKind) means no action.
		/// </summary>
		None,
		Toggle,
		Sort,
		Slice
	}
}
