/*
 * Renders one report item onto a drawing canvas within float bounds, using the given text metrics
 * provider.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Drawing;
	using GrapeCity.ActiveReports.Drawing;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	internal interface IReportItemRenderer
	{
		void Render(IReportItem item, IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, RectangleF bounds);
	}
}
