namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Where a title, label or legend sits in its box. Values match the core chart's Alignment,
	/// since items cast one to the other.
	/// </summary>
	public enum Alignment
	{
		Auto = 0,
		Center = 1,
		Top = 2,
		Bottom = 3,
		Left = 4,
		Right = 5,
		TopLeft = 6,
		TopRight = 7,
		BottomLeft = 8,
		BottomRight = 9
	}
}
