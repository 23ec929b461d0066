namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The shape of a series value marker. Values match SeriesMarker.MarkerType, since Marker casts
	/// one to the other.
	/// </summary>
	public enum MarkerStyle
	{
		None = 0,
		Point,
		Square,
		Circle,
		Triangle,
		InvTriangle,
		Diamond,
		Pyramid,
		Cross
	}
}
