/*
 * How a background image repeats: both ways, not at all, or only along X or Y.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum BackgroundRepeat
{
	Repeat,
	NoRepeat,
	RepeatX,
	RepeatY
}
