namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	/// <summary>
	/// Represents base chart types.
	/// </summary>
	public enum ChartType
	{
		/// <summary>
		/// Draws vertical bars.
		/// </summary>
		Column,

		/// <summary>
		/// Draws horizontal bars.
		/// </summary>
		Bar,

		/// <summary>
		/// Draws lines connecting a series of points.
		/// </summary>
		Line,

		/// <summary>
		/// Draws a circle divided by radial segments. 
		/// </summary>
		Pie,

		/// <summary>
		/// Draws points along X and Y axes.
		/// </summary>
		Scatter,

		/// <summary>
		/// Draws low-precision representation of points along X, Y and Z axes.
		/// </summary>
		Bubble,

		/// <summary>
		/// Draws filled line.
		/// </summary>
		Area,

		/// <summary>
		/// Draws a circle divided by ring segments. 
		/// </summary>
		Doughnut,

		/// <summary>
		/// Draws opening, closing, lowest, and highest values of the data point, in the same colors used for other charts.
		/// </summary>
		Stock,

		/// <summary>
		/// Draws a F-shaped pipeline.
		/// </summary>
		Funnel,

		/// <summary>
		/// Draws a ┴-shaped pipeline.
		/// </summary>
		Pyramid,

		/// <summary>
		/// ThreeLineBreak
		/// </summary>
		ThreeLineBreak,

		/// <summary>
		/// Kagi
		/// </summary>
		Kagi,

		/// <summary>
		/// Renko
		/// </summary>
		Renko,

		/// <summary>
		/// PointAndFigure
		/// </summary>
		PointAndFigure,

		/// <summary>
		/// Gantt
		/// </summary>
		Gantt,

		/// <summary>
		/// DotPlot
		/// </summary>
		DotPlot,
	}
}
