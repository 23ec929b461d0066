/*
 * Draws a line series as one filled spline ribbon through its points, after dropping vertical
 * segments at either end; the legend uses line markers.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class LineSeriesRenderer : ClusteredSeriesRenderer
    {
        override public LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
        {
            return CreateLegendMarkers(seriesView, StdLegendMarkers.Line);
        }
        override protected void DrawLinePath(Graphics3DBase device, List<PointF> pointData, ChartSeries2 view)
        {
            // Any style other than ThickSplineStyle draws nothing.
            ThickSplineStyle style = view.Style as ThickSplineStyle;
            if (style == null)
            {
                return;
            }

            // return if there are less than 2 points
            if (pointData.Count < 2)
            {
                return;
            }

            // calc number of nonvertical points
            int cnt = pointData.Count;
            // An equal X on the last two points drops the last one, and an equal X on the first
            // two drops the first. Example: X values 5, 5, 8 give cnt 2 and nFirst 1, so the
            // spline runs through the points at indices 1 and 2.
            int nFirst = 0;
            if (pointData[cnt - 1].X == pointData[cnt - 2].X)
                --cnt;
            if (pointData[0].X == pointData[1].X)
            {
                --cnt;
                nFirst = 1;
            }

            // return if there are less than 2 nonvertical points
            if (cnt < 2)
            {
                return;
            }

            // declare points array
            PointF[] points = new PointF[cnt];

            // fill points array
            for (int i = 0; i < cnt; i++)
            {
                points[i] = pointData[i + nFirst];
            }
            #region ------------------ Fill areas and draw lines

            ChartBackdrop backdrop = null;
            // LineBackdrop takes precedence over Backdrop as the ribbon fill; the ribbon width is
            // WidthFactor times the style width.
            if (style.LineBackdrop != null)
                backdrop = style.LineBackdrop.GraphicsBackdrop;
            else if (style.Backdrop != null)
                backdrop = style.Backdrop.GraphicsBackdrop;
            FilledSpline3D pl = new FilledSpline3D(style.Line, backdrop, WidthFactor * style.Width, style.Tension, points);

            // An invisible pen becomes null so only the fill is drawn; with no pen and no fill,
            // the ribbon is skipped.
            if (GraphicsHelper.LineIsNullOrInvisible(pl.LineStyle))
            {
                pl.LineStyle = null;
            }
            if (pl.LineStyle != null || pl.FillStyle != null)
            {
                device.Draw(pl);
            }

            #endregion ------------------------------------------
        }

        /// <summary>
        /// The reported point width is the ThickLineStyle width when the view's style is one, and
        /// the base value otherwise.
        /// </summary>
        protected override float GetPointWidth(ChartSeries2 seriesView)
        {
            var style = seriesView.Style as ThickLineStyle;
            if (style != null)
            {
                return style.Width;
            }
            return base.GetPointWidth(seriesView);
        }
    }
}
