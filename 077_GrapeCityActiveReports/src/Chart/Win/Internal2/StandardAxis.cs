// Written from its caller, ChartDesignerForm, which keeps the standard axes of a chart area from being reordered
// or deleted: the slots of ChartArea.Axes that the plot area reads as X, secondary X, Y, secondary Y and Z
// (ChartArea builds its plot area from Axes[0] to Axes[4] in this order; names as the series' AxisX, AxisX2,
// AxisY, AxisY2 and AxisZ).
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	internal enum StandardAxis
	{
		AxisX,
		AxisX2,
		AxisY,
		AxisY2,
		AxisZ
	}
}
