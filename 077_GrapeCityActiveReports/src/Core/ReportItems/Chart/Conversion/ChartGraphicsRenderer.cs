/*
 * Draws a chart report item onto a canvas by painting the background, clipping to the item's area,
 * handing the chart to ChartRenderer with the device's interactivity flags, then painting the
 * borders on top. When the area is a slice of a larger item, the chart is drawn at full item size
 * so only the visible slice lands inside the clip.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Rendering;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Text;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	internal class ChartGraphicsRenderer : GrapeCity.ActiveReports.Drawing.IGraphicsRenderer,
		GrapeCity.ActiveReports.Extensibility.Rendering.IRenderer
	{
		public void Render(GrapeCity.ActiveReports.Drawing.GraphicsRenderContext context, ILayoutArea layoutArea)
		{
			// With no report item nothing is drawn, not even the frame.
			if (layoutArea.ReportItem == null)
				return;
			var chart = (RenderComponent.IChart)(object)layoutArea.ReportItem;
			var textLayout = new TextLayoutService(layoutArea.ReportItem.Style.Language);
			var layoutHandler = new RectangleF(layoutArea.Left, layoutArea.Top, layoutArea.Width, layoutArea.Height);
			var metricsProvider = context.MetricsProvider;
			GraphicalUtils.RenderFrame(context, layoutArea, context.DoBackground, false);
			var canvas = context.Canvas;
			canvas.PushState();
			canvas.IntersectClip(layoutHandler);
			if (layoutArea.Parent != null)
			{
				var rangeCarrier = (object)layoutArea.ContentRange as IStaticContentRange;
				if (rangeCarrier != null)
				{
					// With Left 100 and StartHorzRange 40, the chart's origin moves to 60, so the
					// clip shows the part starting 40 units in.
					layoutHandler = new RectangleF(layoutArea.Left - rangeCarrier.StartHorzRange,
						layoutArea.Top - rangeCarrier.StartVertRange, (float)rangeCarrier.ItemWidth, (float)rangeCarrier.ItemHeight);
				}
			}
			bool interactivityEnabled = context.TargetDevice[Features.FeatureInteractivity].Supported;
			bool interactiveParametersEnabled = context.TargetDevice[Features.FeatureInteractiveParameters].Supported;
			ChartRenderer.Render(chart, metricsProvider, canvas, layoutArea, layoutHandler, textLayout, interactivityEnabled, interactiveParametersEnabled);
			// Restoring state before the border pass keeps borders out of the chart's clip.
			canvas.PopState();
			GraphicalUtils.RenderFrame(context, layoutArea, false, context.DoBorders);
		}
	}
}
