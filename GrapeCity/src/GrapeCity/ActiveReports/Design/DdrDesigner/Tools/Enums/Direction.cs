/*
 * Text direction: left to right (0) or right to left (1).
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum Direction
{
	LTR,
	RTL
}
