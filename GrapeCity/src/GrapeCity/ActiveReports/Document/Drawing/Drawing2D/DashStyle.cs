/*
 * Dash patterns for a line, with Custom for patterns outside the five named ones.
 */
namespace GrapeCity.ActiveReports.Document.Drawing.Drawing2D;

public enum DashStyle
{
	Solid,
	Dash,
	Dot,
	DashDot,
	DashDotDot,
	Custom
}
