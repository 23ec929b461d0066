/*
 * Exposes the report rendering extension that a host object holds.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal interface IRendererHost
	{
		IReportRenderingExtension Renderer { get; }
	}
}
