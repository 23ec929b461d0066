/*
 * Map text element that can be sized and drawn: Measure reports the size it needs within the
 * available space, and Render draws it into bounds on a map device.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IMapTextElement
	{
		SizeF Measure(ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, SizeF availableSize);

		void Render(IMapRenderDevice device, RectangleF bounds);
	}
}
