namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The custom properties a chart type takes. ChartTypeRegistry stores each under its member
	/// name, so the names are the keys of a series' CustomProperties.
	/// </summary>
	public enum CustomPropertyType
	{
		Backdrop,
		BarTopPercent,
		BarType,
		BaseStyle,
		BodyDownswingBackdrop,
		BodyUpswingBackdrop,
		BodyWidth,
		BorderLine,
		BoxSize,
		CalloutLine,
		Clockwise,
		CloseLine,
		DownswingLine,
		ExplodeFactor,
		FunnelStyle,
		Gap,
		HiLoLine,
		HoleSize,
		Line,
		LineBackdrop,
		LineJoin,
		Marker,
		MaxSizeFactor,
		MaxValue,
		MinPointHeight,
		MinValue,
		NeckHeight,
		NeckWidth,
		NewLineBreak,
		OpenLine,
		OutsideLabels,
		OutsideLabelsPlacement,
		PointBarDepth,
		PointGapPct,
		Radius,
		ReversalAmount,
		RotationAngle,
		Shape,
		StartAngle,
		Tension,
		Thickness,
		TickLen,
		Tooltip,
		UpswingLine,
		VertexNumber,
		WickLine,
		Width
	}
}
