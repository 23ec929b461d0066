/*
 * Toolbox scroll direction, named by side: Left, Top, Right or Bottom.
 */
namespace GrapeCity.ActiveReports.Design.Toolbox;

internal enum ScrollDirection
{
	Left,
	Top,
	Right,
	Bottom
}
