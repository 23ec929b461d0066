/*
 * Horizontal alignment: Left, which is 0 and the default, Center or Right.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum HorizontalAlign
{
	Left,
	Center,
	Right
}
