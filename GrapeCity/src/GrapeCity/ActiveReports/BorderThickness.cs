namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// The width in points of a border line (written from its caller, Border, which divides the value
	/// by the page scale to get the line width).
	/// </summary>
	internal enum BorderThickness
	{
		None = 0,
		Solid = 1,
		ThickSolid = 2,
		ExtraThickSolid = 3
	}
}
