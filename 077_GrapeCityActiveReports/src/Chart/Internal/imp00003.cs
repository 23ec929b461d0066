/*
 * Fills the area under a line series from the projected points of its layer. AreaSeries fills the
 * polygon of the point list with the style's backdrop, fitted to the points' bounding box, and
 * then outlines it. StepAreaSeries draws the step line as a thick 3D line and adds end and side
 * faces, chosen by the renderer's view direction, around a call to the AreaSeries fill. Both keep
 * running Y extremes in minY and maxY, which the step faces use to size their backdrop.
 */
using System;
using System.Collections;

using System.Drawing;
using System.Windows.Forms;

using System.Xml.Serialization;

using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class AreaSeries : AreaLayerBase
    {
        /// <summary>
        /// Start at the opposite extremes so the first point sets both; DrawAreaFill only widens
        /// them and does not reset them.
        /// </summary>
        protected float minY = float.MaxValue;

        protected float maxY = float.MinValue;

        public AreaSeries(SeriesView layer) : base(layer)
        {
        }

        protected AreaSeries(SeriesView layer, bool flag) : base(layer, flag)
        {
        }

        public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
        {
            return CreateLegendItemsWithMarker(seriesView, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Area);
        }

        /// <summary>
        /// Draws only with a LineStyle2 that has a Backdrop. Example: points (0,5), (10,20) and
        /// (20,8) give a fit rectangle at x 0, y 5 with width 20 and height 15. A filled polygon
        /// follows, plus a closed outline if BorderLine is set.
        /// </summary>
        protected override void DrawAreaFill(ProjectionRenderer device, ArrayList pointList, ChartSeries2 series)
        {
            LineStyle2 st = series.Style as LineStyle2;
            if (st == null)
                return;
            if (st.Backdrop != null)
            {
                PointF[] points = new PointF[pointList.Count];
                int i = pointList.Count;
                while (--i >= 0)
                {
                    points[i] = (PointF)pointList[i];
                    minY = Math.Min(minY, points[i].Y);
                    maxY = Math.Max(maxY, points[i].Y);
                }
                // Width is the last point's X minus the first point's X; the height comes from the
                // running extremes.
                RectangleF rect = new RectangleF(points[0].X, minY, points[pointList.Count - 1].X - points[0].X, maxY - minY);

                st.Backdrop.GraphicsBackdrop.IsInvertedY = true;
                st.Backdrop.GraphicsBackdrop.FitToRectangle(rect);
                GrapeCity.ActiveReports.Chart.Graphics.Backdrop bdr = st.Backdrop.GraphicsBackdrop;
                if (bdr != null)
                    device.FillPolygon(bdr, points);
                if (st.BorderLine != null)
                    device.DrawPolyline(st.BorderLine, points, true);
            }
        }
    }

    /// <summary>
    ///     Represents the logic for populating the legend Item Collection
    ///     used for Area Charts.
    /// </summary>
    internal sealed class StepAreaSeries : AreaSeries
    {
        public StepAreaSeries(SeriesView layer) : base(layer, true)
        {
        }

        protected override void DrawAreaFill(ProjectionRenderer device, ArrayList pointList, ChartSeries2 series)
        {
            ExtendedLineStyle st = series.Style as ExtendedLineStyle;
            if (st == null)
                return;

            //draw y independent lines as filled areas, as all other charts do

            if (pointList.Count < 2)
                return;
            // Duplicate X values at either end are trimmed. Example: X values 0, 0, 5, 10, 10
            // first drop the last point and then the first, leaving count 3 from begin 1, which is
            // X 0, 5, 10.
            int count = pointList.Count;
            int begin = 0;
            // adapt to min required data
            if (((PointF)pointList[count - 1]).X == ((PointF)pointList[count - 2]).X)
                --count;
            if (((PointF)pointList[0]).X == ((PointF)pointList[1]).X)
            {
                --count;
                begin = 1;
            }
            if (count < 2)
                return;

            PointF[] points = new PointF[count];
            for (int i = 0; i < count; ++i)
                points[i] = (PointF)pointList[i + begin];
            // The extremes are taken from the untrimmed list.
            foreach (PointF p in pointList)
            {
                minY = Math.Min(minY, p.Y);
                maxY = Math.Max(maxY, p.Y);
            }

            Backdrop backdrop = null;
            if (st.LineBackdrop != null)
            {
                backdrop = st.LineBackdrop.GraphicsBackdrop;
            }
            else if (st.Backdrop != null)
            {
                backdrop = st.Backdrop.GraphicsBackdrop;
            }

            ThickLine3D shape = new ThickLine3D(st.Line, backdrop, ScaleFactor * st.Width, st.Thickness, points);
            shape.Thickness = st.Thickness;
            shape.Width = ScaleFactor * st.Width;

            // A zero-weight line is dropped so the shape is fill only; the shape is added below
            // only if it still has a line or a fill.
            if (shape.LineStyle != null && shape.LineStyle.Weight == 0)
                shape.LineStyle = null;

            // Passes -1 to 3 fix the order: one of top or bottom, one end face, the thick line
            // with the area fill, the other end face, then the other of top or bottom.
            for (int i = -1; i != 4; ++i)
            {
                if (i == 1)
                {
                    if (shape.LineStyle != null || shape.FillStyle != null)
                        device.AddItem(shape);
                    base.DrawAreaFill(device, pointList, series);
                }
                else if (i == 0 || i == 2)
                {
                    // front and back faces
                    PointF p1_0 = (PointF)pointList[0];
                    // When UnitX is not turned toward the viewer, the ends used by passes 0 and 2
                    // swap.
                    bool reversePts = !device.IsVectorOrientedToObserver(Vector3d.UnitX);

                    PointF end = points[reversePts ? (i == 0 ? count - 1 : 0) : (i == 0 ? 0 : count - 1)];

                    // An end face of zero height is skipped, that is when the chosen end's Y
                    // equals the Y of the untrimmed first list point p1_0.
                    if (end.Y != p1_0.Y)
                    {
                        RenderPlanarSide(device, st, p1_0, end);
                    }
                }
                else if (i == 3 || i == -1)
                {
                    // bottom, left and top sides
                    if (i == 3 && device.IsVectorOrientedToObserver(-Vector3d.UnitY) || i == -1 && device.IsVectorOrientedToObserver(Vector3d.UnitY))
                    {
                        // bottom side
                        PointF p1_0 = (PointF)pointList[0];
                        // Pass 3 draws only when -UnitY faces the viewer and pass -1 only when
                        // UnitY does. The side runs from the first list point to the last kept
                        // point and is skipped if both share an X.
                        PointF end = points[count - 1];
                        if (p1_0.X != end.X)
                        {
                            RenderSide(device, st, p1_0, end);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Step areas take their width from ExtendedLineStyle; other styles defer to the base.
        /// </summary>
        protected override float GetSeriesWidth(ChartSeries2 series)
        {
            ExtendedLineStyle st = series.Style as ExtendedLineStyle;
            if (st != null)
            {
                return st.Width;
            }
            return base.GetSeriesWidth(series);
        }

        /// <summary>
        /// Draws an end face on a plane moved to (end.X, p1.Y) within the current plane and spanned
        /// by the reversed normal and the plane's Y axis, so it extends over the scaled depth.
        /// StateScope restores the plane afterwards.
        /// </summary>
        private void RenderPlanarSide(ProjectionRenderer r, ExtendedLineStyle st, PointF p1, PointF end)
        {
            using (new ProjectionRenderer.StateScope(r))
            {
                r.SetPlane(r.PlaneOrigin + r.PlaneAxisX * end.X + r.PlaneAxisY * p1.Y, -r.PlaneNormal, r.PlaneAxisY);

                // The height uses the extremes gathered from the point list before the steps are
                // drawn.
                RectangleF rect = new RectangleF(0f, 0f, this.ScaleFactor * st.Width, maxY - minY);
                // Backdrop is preferred over LineBackdrop. A horizontal gradient is replaced by a
                // solid backdrop of its second colour, and any other style is fitted to the face
                // rectangle.
                Backdrop bdr = st.Backdrop != null ? st.Backdrop.GraphicsBackdrop : st.LineBackdrop.GraphicsBackdrop;

                // adapt to the shifted epipicture shape, it should be shifted with entire backdrop rectangle, not with a shape
                if (bdr.GraphicsBackdropStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient && bdr.Gradient == GradientType.Horizontal)
                {
                    // no need to create a picture "from scratch", it is the same picture but the color is shifted
                    bdr = new Backdrop(bdr.GraphicsColor2);
                }
                else
                {
                    bdr.FitToRectangle(rect);
                }

                // use simple rectangle, there is no way to shift image by offset
                RectangleShape shape = new RectangleShape(st.Line, bdr, 0, 0, this.ScaleFactor * st.Width, end.Y - p1.Y);

                r.AddItem(shape);
            }
        }

        /// <summary>
        /// Draws a top or bottom face on a plane at p1 spanned by the plane's X axis and the
        /// reversed normal. The face is as long as the X span and as deep as the scaled width, and
        /// StateScope restores the plane afterwards.
        /// </summary>
        private void RenderSide(ProjectionRenderer r, ExtendedLineStyle st, PointF p1, PointF end)
        {
            using (new ProjectionRenderer.StateScope(r))
            {
                r.SetPlane(r.PlaneOrigin + r.PlaneAxisX * p1.X + r.PlaneAxisY * p1.Y, r.PlaneAxisX, -r.PlaneNormal);

                RectangleF rect = new RectangleF(0f, 0f, Math.Abs(end.X - p1.X), this.ScaleFactor * st.Width);
                Backdrop bdr = st.Backdrop != null ? st.Backdrop.GraphicsBackdrop : st.LineBackdrop.GraphicsBackdrop;

                // adapt to the shifted epipicture shape, it should be shifted with entire backdrop rectangle, not with a shape
                if (bdr.GraphicsBackdropStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient && bdr.Gradient == GradientType.Horizontal)
                {
                    // no need to create a picture "from scratch", it is the same picture but the color is shifted
                    bdr = new Backdrop(bdr.GraphicsColor2);
                }
                else
                {
                    bdr.FitToRectangle(rect);
                }

                // use simple rectangle, there is no way to shift image by offset
                RectangleShape shape = new RectangleShape(st.Line, bdr, 0, 0, end.X - p1.X, ScaleFactor * st.Width);

                r.AddItem(shape);
            }
        }


        public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
        {
            return CreateLegendItemsWithMarker(seriesView, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Area);
        }
    }
}
