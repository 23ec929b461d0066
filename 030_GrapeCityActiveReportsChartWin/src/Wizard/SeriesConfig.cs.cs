using System.Resources;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	/// <summary>
	/// Types of chart series configurations - used to name them
	/// </summary>
	internal enum ChartTypeGroup
	{
		/// <summary>all, including the submenus</summary>
		All,

		/// <summary>
		/// Groups name the families. WizardChartType lists the variants within each family.
		/// </summary>
		Bar,
		Area,
		Line,
		PointBubble,
		Financial,
		Doughnut
	}

	/// <summary>
	/// Designer's chart series configuration set - used to select submenu of ChartPanel
	/// </summary>
	internal enum WizardChartType
	{
		/// <summary> Bar type charts subset </summary>
		Bar,
		/// <summary>
		/// Members are grouped by family in declaration order, each starting with its base type.
		/// Code that depends on the numeric values or on contiguous ranges needs that order kept.
		/// </summary>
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

		/// <summary> Area type charts subset </summary>
		Area,
		AreaFlat,
		StackedArea,
		StackedArea100,
		StackedAreaFlat,
		StackedArea100Flat,

		/// <summary> Line type charts subset </summary>
		Line,
		LineFlat,
		LineXY,
		Bezier,
		BezierXY,
		BezierFlat,
		BezierFlatXY,

		/// <summary> Bubble type charts subset </summary>
		Bubble,
		BubbleXY,
		Scatter,
		PlotXY,

		/// <summary> Doughnut type charts subset </summary>
		Doughnut,
		DoughnutFlat,
		Pie,
		Ring,
		Pyramid,
		PyramidFlat,
		Funnel,
		FunnelFlat,

		/// <summary> Financial type charts subset </summary>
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
