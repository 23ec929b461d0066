/*
 * Draws a 3D area series whose top edge is a thick line with depth, plus the side and floor walls
 * that close the volume between that edge and the base. DrawFillPath trims vertical end segments
 * and builds the thick edge. It then walks five wall steps in a fixed order and, at the front
 * step, hands the untrimmed points to AreaSeriesRenderer.DrawFillPath for the flat area fill.
 * DrawInnerSquare and DrawProlungedInnerSquare each draw one wall rectangle on a temporary plane,
 * with a depth of WidthFactor times the style width.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class AreaBorderSeriesRenderer : AreaSeriesRenderer
    {
        public AreaBorderSeriesRenderer() : base()
        {
            DrawBackToFront = true;
        }

        override protected void DrawFillPath(Graphics3DBase device, List<PointF> pointData, ChartSeries2 view)
        {
            // Only ThickLineStyle carries the width and thickness this renderer needs, so any
            // other style draws nothing here, not even the base area fill.
            ThickLineStyle style = view.Style as ThickLineStyle;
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
            // A vertical first or last segment (equal X on the two end points) is dropped, so the
            // thick edge starts and ends on non-vertical segments. Example: X values 0, 0, 10, 20,
            // 20 give cnt 3 and nFirst 1, so points holds the entries at indices 1 to 3.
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
                // Reached, for example, with two points of equal X: cnt goes from 2 to 1 to 0.
                return;
            }

            // declare points array
            PointF[] points = new PointF[cnt];

            // fill points array
            for (int i = 0; i < cnt; i++)
            {
                points[i] = pointData[i + nFirst];
            }

            // fill areas and draw lines
            ChartBackdrop backdrop = null;
            // LineBackdrop takes precedence over Backdrop for the thick edge; with neither, the
            // edge has no fill.
            if (style.LineBackdrop != null)
                backdrop = style.LineBackdrop.GraphicsBackdrop;
            else if (style.Backdrop != null)
                backdrop = style.Backdrop.GraphicsBackdrop;
            // The constructor already receives the width and thickness, and the next two
            // assignments set the same values again.
            ThickLine3D pgon = new ThickLine3D(style.Line, backdrop, WidthFactor * style.Width, style.Thickness, points);

            pgon.Thickness = style.Thickness;
            pgon.Width = WidthFactor * style.Width;
            // An invisible pen is replaced by null so the edge is drawn fill-only; if both pen and
            // fill end up null, the front step skips the edge.
            if (GraphicsHelper.LineIsNullOrInvisible(pgon.LineStyle))
            {
                pgon.LineStyle = null;
            }

            // Steps run -1, 0, 1, 2, 3: -1 and 3 are the floor, each gated on a different Y
            // direction facing the observer; 0 and 2 are the side walls; 1 is the front edge plus
            // the area fill.
            for (int idxField = -1; idxField < 4; idxField++)
            {

                if (idxField == 1) // front wall 
                {
                    if (pgon.LineStyle != null || pgon.FillStyle != null)
                    {
                        device.Draw(pgon);
                    }

                    // The flat fill uses the untrimmed pointData, so vertical end segments still
                    // bound the filled region even though the thick edge leaves them out.
                    base.DrawFillPath(device, pointData, view);
                }
                else if (idxField == 0 || idxField == 2) // left or right wall
                {
                    PointF baseFirstPoint = pointData[0];
                    // When +X does not face the observer, the walls swap ends. Example with cnt 5:
                    // normally step 0 uses points[0] and step 2 uses points[4]; when reversed,
                    // step 0 uses points[4] and step 2 uses points[0].
                    bool reversePoints = !device.IsVectorOrientedToObserver(Vector3d.OrtX);

                    // determine the index in an orderly way for both cases
                    PointF baseLastPoint = points[reversePoints ? (idxField == 0 ? cnt - 1 : 0) : (idxField == 0 ? 0 : cnt - 1)];


                    // A wall whose end has the same Y as pointData[0] would have zero height, so
                    // it is skipped.
                    if (baseFirstPoint.Y != baseLastPoint.Y)
                        DrawInnerSquare(device, style, baseFirstPoint, baseLastPoint );
                }
                else if (idxField == 3 && device.IsVectorOrientedToObserver(-Vector3d.OrtY) ||
                         idxField == -1 && device.IsVectorOrientedToObserver(Vector3d.OrtY)) // floor wall 
                {

                    // horizontal inner wall
                    PointF baseFirstPoint = pointData[0];
                    // The floor spans from the X of the untrimmed first point to the X of the last
                    // trimmed point; equal X values would give zero length.
                    PointF baseLastPoint = points[cnt - 1];
                    if (baseFirstPoint.X != baseLastPoint.X)
                        DrawProlungedInnerSquare(device, style, baseFirstPoint, baseLastPoint);


                }
            }
        }

        /// <summary>
        /// Moves the drawing plane forward along Z by WidthFactor times the style width, keeping X
        /// and Y as its axes; styles other than ThickLineStyle leave the plane unchanged.
        /// </summary>
        protected void OffsetPlane(Graphics3DBase device, ChartLayer layer, ChartSeries2 view, int index)
        {
            ThickLineStyle style = view.Style as ThickLineStyle;
            if (style != null)
            {
                Vector3d origin = device.PlaneOrigin;
                origin.Z += WidthFactor * style.Width;
                device.SetPlane(origin, Vector3d.OrtX, Vector3d.OrtY);
            }
        }

        /// <summary>
        /// Passes a null DrawContext to the layer's MarkerData.
        /// </summary>
        protected void DrawMarkers(Graphics3DBase device, ChartLayer layer, ChartSeries2 view, int index)
        {
            DrawContext context = null;
            Layer.MarkerData.DrawMarkers(device, view, index, context);
        }

        /// <summary>
        /// Reports the thick-line width as the point width; other styles fall back to the base
        /// renderer's value.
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

        /// <summary>
        /// Draws one side wall. The plane sits at the wall end's X and the base Y, with -Z as its
        /// horizontal axis. The rectangle therefore runs WidthFactor times the width into depth,
        /// and baseLastPoint.Y minus baseFirstPoint.Y along Y; that height can be negative.
        /// </summary>
        private void DrawInnerSquare(Graphics3DBase device, ThickLineStyle style, PointF baseFirstPoint, PointF baseLastPoint)
        {
            using (new Graphics3DBase.StateScope(device))
            {
                device.SetPlane(device.PlaneOrigin + new Vector3d(baseLastPoint.X, baseFirstPoint.Y, 0),
                    -Vector3d.OrtZ, Vector3d.OrtY);
                RectangleF innerSquare = new RectangleF(0, 0, WidthFactor * style.Width, (baseLastPoint.Y - baseFirstPoint.Y));
                // The backdrop is copied into a new ChartBackdrop, so fitting it to this small
                // rectangle leaves the style's own backdrop untouched.
                ChartBackdrop backdrop = style.Backdrop != null ? new ChartBackdrop() : null;
                if (backdrop != null)
                    backdrop.CopyFrom(style.Backdrop.GraphicsBackdrop);
                // because of the style of the gradient LeftRight - it is not applicable on a vertical plane,
                // replacing it with setting color2 for all inner squares
                if (backdrop != null && backdrop.ResolvedBackdropStyle == BackdropStyle.Gradient &&
                    backdrop.Gradient == GradientType.LeftRight)
                    backdrop = new ChartBackdrop(backdrop.Color2);
                else if (backdrop != null)
                    backdrop.FitToRectangle(innerSquare);
                Rectangle2 rect = new Rectangle2(style.Line, backdrop, innerSquare);
                device.Draw(rect);
            }
        }

        private void DrawProlungedInnerSquare(Graphics3DBase device, ThickLineStyle style, PointF baseFirstPoint, PointF baseLastPoint)
        {
            using (new Graphics3DBase.StateScope(device))
            {
                // Draws the floor strip: the plane starts at the first point's X with X and -Z as
                // axes, so the rectangle runs along X for the span and into depth for WidthFactor
                // times the width.
                device.SetPlane(device.PlaneOrigin + new Vector3d(baseFirstPoint.X, 0, 0),
                                Vector3d.OrtX, -Vector3d.OrtZ);
                RectangleF innerSquare = new RectangleF(0, 0, System.Math.Abs(baseLastPoint.X - baseFirstPoint.X), WidthFactor * style.Width);
                // Uses the same copy-then-fit handling as the side walls, including the solid
                // Color2 replacement for a LeftRight gradient.
                ChartBackdrop backdrop = style.Backdrop != null ? new ChartBackdrop() : null;
                if (backdrop != null)
                    backdrop.CopyFrom(style.Backdrop.GraphicsBackdrop);
                if (backdrop != null && backdrop.ResolvedBackdropStyle == BackdropStyle.Gradient &&
                    backdrop.Gradient == GradientType.LeftRight)
                    backdrop = new ChartBackdrop(backdrop.Color2);
                else if (backdrop != null)
                    backdrop.FitToRectangle(innerSquare);
                Rectangle2 rect = new Rectangle2(style.Line, backdrop, 0.0f, 0.0f, baseLastPoint.X - baseFirstPoint.X, WidthFactor * style.Width);
                device.Draw(rect);
            }
        }

        /// <summary>
        /// Legend entries use the standard area marker.
        /// </summary>
        override public LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
        {
            return CreateLegendMarkers(seriesView, StdLegendMarkers.Area);
        }

    }


}
