/*
 * Creates a style sheet from a title and a media string.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ICssStyleSheetFactory
	{
		ICssStyleSheet CreateCssStyleSheet(string title, string media);
	}
}
