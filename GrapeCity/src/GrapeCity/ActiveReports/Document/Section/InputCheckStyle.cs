/*
 * Mark shape of an input check box, from Check to Star.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum InputCheckStyle
{
	Check,
	Circle,
	Cross,
	Diamond,
	Square,
	Star
}
