/*
 * Enumerations for chart items: alignment, arrows, axis direction, bar and base shapes, chart
 * parts, draw mode, element positions, funnel style, label placement, legend markers and tick
 * styles. All of them except ArrowType and ChartParts are internal.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Items
{
	internal enum Alignment
	{
		/// <summary>
		/// Auto is 0, so an unset Alignment field holds Auto.
		/// </summary>
		Auto = 0,
		Center = 1,
		Top = 2,
		Bottom = 3,
		Left = 4,
		Right = 5,
		TopLeft = 6,
		TopRight = 7,
		BottomLeft = 8,
		BottomRight = 9
	}

	/// <summary>
	/// Public, as the older chart's public AxisBase.Arrow uses it.
	/// </summary>
	public enum ArrowType
	{
		None = 0,
		Triangle = 1,
		Lines = 2
	}

	internal enum AxisDirection
	{
		None = 0,
		X = 1,
		Y = 2,
		Z = 3
	}

	internal enum BarStyle
	{
		Bar = 0,
		Cylinder = 1,
		Cone = 2,
		Pyramid = 3,
		Custom = 4
	}

	internal enum BaseStyle
	{
		CircularBase = 0,
		SquareBase = 1
	}

	public enum ChartParts
	{
		/// <summary>
		/// ChartParts is public and numbered 0 to 10 with no gaps, from ChartArea to PlotArea.
		/// </summary>
		ChartArea = 0,
		ChartTitle = 1,
		ChartLegend = 2,
		AxisXLine = 3,
		AxisXLabel = 4,
		AxisXTitle = 5,
		AxisYLine = 6,
		AxisYLabel = 7,
		AxisYTitle = 8,
		ReferenceLine = 9,
		PlotArea = 10
	}

	internal enum DrawType
	{
		None = 0,
		Auto = 1,
		Custom = 2
	}

	internal enum ElementsPosition
	{
		Left = 0,
		Right = 1,
		Top = 2,
		Bottom = 3
	}

	internal enum FunnelStyle
	{
		YIsWidth = 0,
		YIsHeight = 1
	}

	internal enum LabelsPlacement
	{
		Left = 0,
		Right = 1
	}

	internal enum StdLegendMarkers
	{
		None = 0,
		Line = 1,
		Bar = 2,
		Area = 3
	}

	internal enum TickStyle
	{
		None = 0,
		Inside = 1,
		Outside = 2,
		Cross = 3
	}
}
