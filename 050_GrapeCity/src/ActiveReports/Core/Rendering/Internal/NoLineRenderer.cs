/*
 * Line renderer that draws no lines: DrawPolyline does nothing, so only the markers recorded by
 * LineRenderer appear. The legend item uses StdLegendMarkers.None.
 */
using System.Drawing;
using StdLegendMarkers = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class NoLineRenderer : LineRenderer
	{
		protected override void DrawPolyline(Graphics3DBase device, ChartDrawable shape, PointF[] points)
		{
		}

		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
            LegendItem2 item = new LegendItem2(StdLegendMarkers.None, seriesView, seriesView.LegendText);
			return new global::LegendItem2[] { item };
		}
	}
}
