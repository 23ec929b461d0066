/*
 * Vertical alignment: Top, which is 0 and the default, Middle or Bottom.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum VerticalAlign
{
	Top,
	Middle,
	Bottom
}
