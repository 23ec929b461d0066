/*
 * Horizontal text alignment, which includes Justify.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum TextAlignment
{
	Left,
	Center,
	Right,
	Justify
}
