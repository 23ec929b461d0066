/*
 * Fills the polygon formed by a series' points with the style's backdrop and then outlines it with
 * the border line, after fitting the backdrop to the points' bounding box.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class AreaSeriesRenderer : LinePointsRenderer
    {
        override public LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
        {
            return CreateLegendMarkers(seriesView, StdLegendMarkers.Area);
        }

        /// <summary>
        /// These hold the running Y minimum and maximum over every point this instance has filled.
        /// They are widened here and not reset here, so a later call fits the backdrop to bounds
        /// that also include earlier points.
        /// </summary>
        protected float MinY = float.MaxValue;
        protected float MaxY = float.MinValue;
        override protected void DrawFillPath(Graphics3DBase device, List<PointF> pointData, ChartSeries2 view)
        {
            GraphicStyle style = view.Style as GraphicStyle;
            if (style != null)
            {
                // Nothing is drawn, not even the border, unless the style is a GraphicStyle with a
                // Backdrop.
                if (style.Backdrop != null)
                {
                    var points = new PointF[pointData.Count];
                    for (int i = pointData.Count; --i >= 0;)
                    {
                        points[i] = pointData[i];
                        this.MinY = System.Math.Min(this.MinY, points[i].Y);
                        this.MaxY = System.Math.Max(this.MaxY, points[i].Y);
                    }
                    // Bounds run from the first point's X to the last point's X and across the
                    // accumulated Y range. Example on a fresh instance: points (0,5), (10,2),
                    // (20,8) give x 0, y 2, width 20, height 6.
                    RectangleF bounds = new RectangleF(points[0].X, this.MinY, points[pointData.Count - 1].X - points[0].X, this.MaxY - this.MinY);
                    style.Backdrop.GraphicsBackdrop.NeedsRefresh = true;
                    style.Backdrop.GraphicsBackdrop.FitToRectangle(bounds);
                    var gr = style.Backdrop.GraphicsBackdrop;
                    if (gr != null)
                    {
                        // The fill is drawn before the outline, so the border stays on top.
                        device.FillPolygon(gr, points);
                    }
                    if (style.BorderLine != null)
                    {
                        device.DrawPolygon(style.BorderLine, points, true);
                    }

                }
            }
        }
    }
}
