/*
 * Border line style, from None at 0 through Double.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum LineStyle
{
	None,
	Solid,
	Dashed,
	Dotted,
	DashDot,
	DashDotDot,
	Double
}
