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
		SingleValue
	}
}
