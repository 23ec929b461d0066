namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The kind of a series. Each value has a configuration (renderer, value count, style) in
	/// ChartTypeRegistry, in the order it lists them.
	/// </summary>
	public enum ChartType
	{
		Area,
		Area3D,
		Line,
		Line3D,
		Bezier,
		Bezier3D,
		Bar2D,
		Bar3D,
		HorizontalBar,
		HorizontalBar3D,
		ClusteredBar,
		Gantt,
		Gantt3D,
		Bubble,
		BubbleXY,
		Doughnut,
		Doughnut3D,
		Funnel,
		Funnel3D,
		Pyramid,
		Pyramid3D,
		Kagi,
		Kagi3D,
		Renko,
		Renko3D,
		ThreeLineBreak,
		ThreeLineBreak3D,
		PointAndFigure,
		Candle,
		HiLo,
		HiLoOpenClose,
		LineXY,
		LineXY3D,
		PlotXY,
		Scatter,
		BezierXY,
		BezierXY3D,
		StackedArea,
		StackedArea3D,
		StackedArea3D100Pct,
		StackedBar,
		StackedBar3D,
		StackedArea100Pct,
		StackedBar100Pct,
		StackedBar3D100Pct
	}
}
