/*
 * How an axis line ends: None or Arrow.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum AxisEndCap
{
	None,
	Arrow
}
