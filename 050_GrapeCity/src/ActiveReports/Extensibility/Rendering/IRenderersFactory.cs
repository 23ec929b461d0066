/*
 * Returns a renderer of the requested class type for a report item.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface IRenderersFactory
	{
		TRenderer GetRenderer<TRenderer>(IReportItem reportItem) where TRenderer : class, IRenderer;
	}
}
