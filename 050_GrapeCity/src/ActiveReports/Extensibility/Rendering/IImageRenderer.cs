/*
 * Renders a layout area, or only its background, to ImageInfo of a given MIME type at a given DPI.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface IImageRenderer : IRenderer
	{
		ImageInfo Render(ILayoutArea layoutArea, string mimeType, SizeF dpi);

		ImageInfo RenderBackground(ILayoutArea layoutArea, string mimeType, SizeF dpi);
	}
}
