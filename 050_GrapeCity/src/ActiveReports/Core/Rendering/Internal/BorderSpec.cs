/*
 * Holds the drawing settings for one border: which side it is on, its width, style, color, corner
 * radius and start and end points, each kept behind a plain property. Equality and hashing look
 * only at width, style and color, so two specs that differ only in side, radius or endpoints
 * compare equal.
 */
using GrapeCity.ActiveReports.PageReportModel;
using T = GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using D = System.Drawing;


namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class BorderSpec
    {
        T::BorderType position;
        float width;
        BorderDrawingStyle style;
        D::Color color;
        D::SizeF radius;
        D::PointF from, to;
        public T::BorderType Position
        {
            get { return this.position; }
            set { this.position = value; }
        }
        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        public BorderDrawingStyle Style
        {
            get { return style; }
            set { style = value; }
        }

        public D::Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public D::SizeF Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        public D::PointF From
        {
            get { return from; }
            set { from = value; }
        }

        public D::PointF To
        {
            get { return to; }
            set { to = value; }
        }
        /// <summary>
        /// Equal only when obj is a BorderSpec with the same Width, Style and Color; Position,
        /// Radius, From and To are ignored, and null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            BorderSpec border = obj as BorderSpec;
            if (border != null)
            {
                if (Width == border.Width)
                {
                    if (Style == border.Style)
                        return Color == border.Color;
                }
            }
            return false;
        }
        public override int GetHashCode()
        {
            // Uses the same three fields as Equals, so equal specs always hash alike. The width is
            // truncated to an int, so widths 1.2 and 1.9 both contribute 1.
            return Color.ToArgb() ^ (int)this.Style ^ (int)this.Width;
        }
    }

}
