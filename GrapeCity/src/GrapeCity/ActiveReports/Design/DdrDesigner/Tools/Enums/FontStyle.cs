/*
 * Font slant for designer tools, Normal or Italic; unlike the FontStyle flag enums, it is a plain
 * choice.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum FontStyle
{
	Normal,
	Italic
}
