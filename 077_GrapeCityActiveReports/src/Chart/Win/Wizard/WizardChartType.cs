/*
 * Lists each chart type, in blocks of bar, area, line, point and bubble, doughnut and pie, pyramid
 * and funnel, then financial types; values are implicit, so inserting a member shifts the number
 * of every member after it.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	internal enum WizardChartType
	{
		// Bar
		Bar,
		BarFlat,
		HorizontalBar2D,
		HorizontalBar3D,		
		ClusteredBar,
		StackedBar,
		StackedBar100,
		StackedBarFlat,
		StackedBar100Flat,
		BarCylinder,
		BarPyramid,

		// Area
		Area,
		AreaFlat,
		StackedArea,
		StackedArea100,
		StackedAreaFlat,
		StackedArea100Flat,

		// Line
		Line,
		LineFlat,		
		LineXY,
		Bezier,
		BezierXY,
		BezierFlat,
		BezierFlatXY,

		// Point and Bubble
		Bubble,
		BubbleXY,		
		Scatter,
		PlotXY,
		
		Doughnut,
		DoughnutFlat,		
		Pie,
		Ring,
		
		Pyramid,
		PyramidFlat,
		Funnel,
		FunnelFlat,		

		// Financial
		CandleStick,
		HiLo,
		HiLoOpenClose,
		HiLoOpen,	
		HiLoClose,		
		Gantt,
		GanttFlat,
		Renko,
		RenkoFlat,
		Kagi,
		KagiFlat,
		ThreeLineBreak,
		ThreeLineBreakFlat,
		PointAndFigure
	}
}
