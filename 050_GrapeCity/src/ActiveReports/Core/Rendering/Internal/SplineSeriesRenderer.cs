/*
 * Draws a series as one spline through all of its points, using the SplineStyle pen and tension,
 * and requests clipping.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class SplineSeriesRenderer : ClusteredSeriesRenderer
    {
        override public LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
        {
            return CreateLegendMarkers(seriesView, StdLegendMarkers.Line);
        }
        override protected void DrawLinePath(Graphics3DBase device, List<PointF> pointData, ChartSeries2 view)
        {
            var style = view.Style as SplineStyle;
            // Unlike LineSeriesRenderer, no vertical end segments are trimmed. Without a pen, or
            // with fewer than two points, nothing is drawn.
            if (style == null || style.Line == null || pointData.Count < 2)
            {
                return;
            }
            Spline3D pl = new Spline3D(style.Line, pointData.ToArray());
            pl.Tension = style.Tension;
            if (pl.LineStyle == null)
            {
                return;
            }
            device.Draw(pl);
        }

        public override bool ClippingRequired
        {
            get
            {
                return true;
            }
        }
    }
}
