namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// How an axis spaces its values: evenly by number, one slot per category, or on a
	/// logarithmic scale.
	/// </summary>
	public enum AxisType
	{
		Numerical,
		Categorical,
		Logarithmic
	}
}
