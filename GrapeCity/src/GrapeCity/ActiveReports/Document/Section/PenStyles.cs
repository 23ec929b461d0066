/*
 * Pen styles stored as a byte; Transparent is 0, the default.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum PenStyles : byte
{
	Transparent,
	Solid,
	Dash,
	Dot,
	DashDot,
	DashDotDot
}
