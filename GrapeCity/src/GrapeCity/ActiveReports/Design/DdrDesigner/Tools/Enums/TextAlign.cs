/*
 * Text alignment; General is 0, the default, and comes before the explicit sides.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum TextAlign
{
	General,
	Left,
	Center,
	Right,
	Justify
}
