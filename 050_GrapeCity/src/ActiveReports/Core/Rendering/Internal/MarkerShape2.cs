/*
 * Draws one flat marker shape centred on Position, sized by Size, with an optional fill and an
 * optional outline pen. Marker2 creates it and updates Position and Size before each draw.
 * DrawShape builds the bounding square and fits the fill to it. Square, triangle,
 * inverted-triangle and diamond types become polygons, while circle, point, cross and plus are
 * drawn directly. Polygons are filled first and outlined second, so the outline is drawn over the
 * fill.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Draws the shape of a marker.
    /// </summary>
    internal class MarkerShape2 : ChartDrawable
    {
        private float size;

        private ChartBackdrop fill;

        private Pen2 lineStyle;

        private PointF position = new PointF(0, 0);

        private Marker2.MarkerType type;
        public MarkerShape2(Marker2.MarkerType type, PointF position, float size)
        {
            this.position = position;
            this.type = type;
            this.size = size;
        }

        public PointF Position
        {
            get { return position; }
            set { position = value; }
        }

        public float Size
        {
            get { return size; }
            set { size = value; }
        }

        public Marker2.MarkerType Type
        {
            get { return type; }
            set { type = value; }
        }

        public ChartBackdrop FillStyle
        {
            get { return fill; }
            set { fill = value; }
        }

        public Pen2 LineStyle
        {
            get { return lineStyle; }
            set { lineStyle = value; }
        }

        protected override void DrawShape(Graphics3DBase context)
        {
            // Nothing is drawn for a zero size, type None, or a shape with neither fill nor pen.
            if (Size == 0 || Type == Marker2.MarkerType.None || (fill == null && lineStyle == null))
            {
                return;
            }
            PointF[] points = null;

            // Note: for marker radius half of the marker size is used
            float r = this.size / 2;

            // height of center of ctriangle
            float hcTriangle = this.size * CTRIANGLE_CENTER * 0.88f;

            // The bounding square runs from (X−r, Y−r) round to (X−r, Y+r); it is the Square
            // polygon and the area the fill is fitted to.
            PointF[] corners = new PointF[] 
            {   
                new PointF(Position.X - r, Position.Y - r),
                new PointF(Position.X + r, Position.Y - r),
                new PointF(Position.X + r, Position.Y + r),
                new PointF(Position.X - r, Position.Y + r)
            };

            if (fill != null)
                fill.FitToRectangle(corners);
            // Without a fill, or when the fill's NeedsRefresh is false, hcTriangle is negated,
            // which puts the triangle's apex on the other side of the centre.
            if (fill == null || !fill.NeedsRefresh)
                hcTriangle = -hcTriangle;

            switch (Type)
            {
                case Marker2.MarkerType.Square:
                    points = corners;
                    break;

                case Marker2.MarkerType.Triangle:
                case Marker2.MarkerType.Pyramid:
                    points = new PointF[3];
                    // The apex is 2·hcTriangle from the centre and the base is hcTriangle on the
                    // other side, with base corners r to each side, so the centroid stays at
                    // Position.
                    points[0] = new PointF(Position.X, Position.Y + hcTriangle * 2);
                    points[1] = new PointF(Position.X + r, Position.Y - hcTriangle);
                    points[2] = new PointF(Position.X - r, Position.Y - hcTriangle);
                    break;

                case Marker2.MarkerType.InvTriangle:
                    points = new PointF[3];
                    // Mirrors the triangle by swapping the sides of the apex and the base.
                    points[0] = new PointF(Position.X, Position.Y - hcTriangle * 2);
                    points[1] = new PointF(Position.X + r, Position.Y + hcTriangle);
                    points[2] = new PointF(Position.X - r, Position.Y + hcTriangle);
                    break;

                case Marker2.MarkerType.Circle:
                    // The circle passes radius r for both axes and a full 0 to 2π sweep, with both
                    // pen and fill.
                    context.FillCone(lineStyle, fill, Position, 0, 0, r, r, 0, (float)(Math.PI * 2), false);
                    break;

                case Marker2.MarkerType.Diamond:
                    points = new PointF[4];
                    // Diamond vertices sit at the midpoints of the bounding square's edges, r from
                    // the centre.
                    points[0] = new PointF(Position.X, Position.Y - (Size / 2));
                    points[1] = new PointF(Position.X + (Size / 2), Position.Y);
                    points[2] = new PointF(Position.X, Position.Y + (Size / 2));
                    points[3] = new PointF(Position.X - (Size / 2), Position.Y);
                    break;

                case Marker2.MarkerType.Point:
                    if (lineStyle != null)
                        context.FillCone(null, new ChartBackdrop(LineStyle.Color), Position, 0, 0, r, r, 0, (float)(Math.PI * 2), true);
                    break;

                case Marker2.MarkerType.Cross:
                    if (lineStyle != null)
                    {
                        // Cross and Plus are two two-point strokes drawn with the pen only, so
                        // without a pen they draw nothing.
                        PointF[] pts1 = { new PointF(Position.X - r, Position.Y - r), new PointF(Position.X + r, Position.Y + r) };
                        PointF[] pts2 = { new PointF(Position.X - r, Position.Y + r), new PointF(Position.X + r, Position.Y - r) };
                        context.DrawPolygon(lineStyle, pts1, false);
                        context.DrawPolygon(lineStyle, pts2, false);
                    }
                    break;

                case Marker2.MarkerType.Plus:
                    if (lineStyle != null)
                    {
                        PointF[] pts1 = { new PointF(Position.X - r, Position.Y), new PointF(Position.X + r, Position.Y) };
                        PointF[] pts2 = { new PointF(Position.X, Position.Y + r), new PointF(Position.X, Position.Y - r) };
                        context.DrawPolygon(lineStyle, pts1, false);
                        context.DrawPolygon(lineStyle, pts2, false);
                    }
                    break;

                default:
                    break;
            }

            // Shapes drawn directly above leave points null and skip this step.
            if (points != null)
            {
                if (fill != null)
                {
                    // The fill comes first so the outline drawn next stays visible on top.
                    context.FillPolygon(fill, points);
                }

                if (lineStyle != null)
                {
                    context.DrawPolygon(lineStyle, points, true);
                }
            }
        }

        /// <summary>
        /// Equals about 0.2887.
        /// </summary>
        private static readonly float CTRIANGLE_CENTER = 0.5f / (float)Math.Sqrt(3);
    }
}
