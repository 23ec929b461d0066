/*
 * Renderer extension that draws one layout area with a graphics render context.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Drawing
{
	public interface IGraphicsRenderer : IRenderer
	{
		void Render(GraphicsRenderContext context, ILayoutArea area);
	}
}
