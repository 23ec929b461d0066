/*
 * What a data visualizer returns: a Color or an Image.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

internal enum DataVisualizerReturnType
{
	Color,
	Image
}
