/*
 * Renderer that draws a layout area into a graphics render context.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Drawing;

public interface IGraphicsRenderer : IRenderer
{
	void Render(GraphicsRenderContext context, ILayoutArea area);
}
