/*
 * Two-step sizing: Measure returns a size for the available space and Arrange places the content
 * within given bounds; each step reports overflow through an out flag.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IMeasurableArrangeable
	{
		SizeF Measure(ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, SizeF availableSize, out bool overflow);

		void Arrange(ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, RectangleF bounds, out bool overflow);
	}
}
