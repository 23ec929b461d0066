namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// A side of a section report <see cref="Border" />. Written from its callers: Border indexes its
	/// style and color arrays by these values (top = 0, left = 1, right = 2, bottom = 3).
	/// </summary>
	public enum BorderEdges
	{
		Top = 0,
		Left = 1,
		Right = 2,
		Bottom = 3
	}
}
