/*
 * Lists the render formats: automatic choice, HTML or SVG.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Services
{
	internal enum RenderFormat
	{
		auto,
		html,
		svg
	}
}
