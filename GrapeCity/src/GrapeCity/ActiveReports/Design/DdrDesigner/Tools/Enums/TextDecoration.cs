/*
 * Text decoration as a single choice, not flags, so each value holds one decoration.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum TextDecoration
{
	None,
	Underline,
	Overline,
	LineThrough,
	DoubleUnderline
}
