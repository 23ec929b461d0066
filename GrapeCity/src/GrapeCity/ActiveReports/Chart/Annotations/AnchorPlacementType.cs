namespace GrapeCity.ActiveReports.Chart.Annotations
{
	/// <summary>
	/// Which point of an annotation's box sits on its anchor. Values match the core chart's
	/// AnchorPlacementType, since annotations cast one to the other.
	/// </summary>
	public enum AnchorPlacementType
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}
}
