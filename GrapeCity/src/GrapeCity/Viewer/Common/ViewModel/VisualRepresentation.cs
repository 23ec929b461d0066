namespace GrapeCity.Viewer.Common.ViewModel
{
	/// <summary>
	/// Editor style the parameter panel uses for a parameter.
	/// </summary>
	public enum VisualRepresentation
	{
		SelectOneFromMany,
		MultiValue,
		MultiLine,
		SingleValue,
		// The names 076's parameter pane uses (as the Soldenix pane: a multi-line and a plain value both get the single-value control).
		DropdownList = SelectOneFromMany,
		TextBox = MultiLine,
		None = SingleValue
	}
}
