namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// The kind of a plot (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls, and the chart wizard's template manager's).
	/// </summary>
	public enum PlotType
	{
		Area, Bar, Box, Bubble, Candlestick, Column, Doughnut, Funnel, Funnel3D, Gantt, Gauge, HBox, HighLowClose, HighLowOpenClose, Line, LinearLineRadar, LinearPointRadar, Pie, Pyramid, Radar, RadarXY, Scatter, SolidGauge, StackedBar, Violin, XY, XYArea, XYBubble, XYHistogram, XYLine, XYScatter, XYStep, Polar, Spiral, ClusteredBar, RadarLine, RadarArea, RadarScatter, RadarBubble, RangeArea, RangeBar, RangeColumn
	}
}
