/*
 * Returns a renderer of the requested type without a report item.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface IReportItemRenderersFactory
	{
		TRenderer GetRenderer<TRenderer>() where TRenderer : class, IRenderer;
	}
}
