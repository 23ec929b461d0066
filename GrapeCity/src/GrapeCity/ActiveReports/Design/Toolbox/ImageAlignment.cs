/*
 * Which side of a toolbox item its image sits on.
 */
namespace GrapeCity.ActiveReports.Design.Toolbox;

internal enum ImageAlignment
{
	Left,
	Top,
	Right,
	Bottom
}
