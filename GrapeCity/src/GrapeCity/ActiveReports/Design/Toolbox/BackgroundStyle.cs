/*
 * Toolbox background fill: plain, a vertical or horizontal gradient, or a picture.
 */
namespace GrapeCity.ActiveReports.Design.Toolbox;

internal enum BackgroundStyle
{
	Normal,
	GradientVertical,
	GradientHorizontal,
	Picture
}
