namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Annotations
{
	/// <summary>
	/// Which point of a placed annotation's box sits on its anchor (the older chart's core; its
	/// public Chart.Annotations.AnchorPlacementType has the same values and is cast to this).
	/// </summary>
	internal enum AnchorPlacementType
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
