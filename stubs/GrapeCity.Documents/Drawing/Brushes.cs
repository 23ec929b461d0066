// Stand-in for the brushes and pens of GrapeCity.Documents.Drawing (the maker's document library is not served):
// plain descriptions of how to fill and stroke, which each GcGraphics turns into its own device's brushes and pens.
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.Documents.Drawing
{
    public abstract class Brush
    {
    }

    public class SolidBrush : Brush
    {
        public SolidBrush(Color color) { Color = color; }
        public Color Color { get; set; }
        public bool Visible => Color.A > 0;
    }

    public class GradientStop
    {
        public GradientStop(Color color, float offset) { Color = color; Offset = offset; }
        public Color Color { get; set; }
        public float Offset { get; set; }
    }

    public abstract class GradientBrush : Brush
    {
        public IList<GradientStop> GradientStops { get; set; }
    }

    public class LinearGradientBrush : GradientBrush
    {
        public LinearGradientBrush(Color startColor, Color endColor) : this(startColor, new PointF(0, 0), endColor, new PointF(1, 0)) { }
        public LinearGradientBrush(Color startColor, PointF startPoint, Color endColor, PointF endPoint)
        {
            StartColor = startColor; StartPoint = startPoint; EndColor = endColor; EndPoint = endPoint;
        }
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        /// <summary>Start and end, relative to the filled bounds (0..1).</summary>
        public PointF StartPoint { get; set; }
        public PointF EndPoint { get; set; }
    }

    public class RadialGradientBrush : GradientBrush
    {
        public RadialGradientBrush(Color centerColor, Color edgeColor) : this(centerColor, edgeColor, new PointF(0.5f, 0.5f)) { }
        public RadialGradientBrush(Color centerColor, Color edgeColor, PointF gradientOrigin)
        {
            CenterColor = centerColor; EdgeColor = edgeColor; GradientOrigin = gradientOrigin; CenterOfStartCircle = gradientOrigin;
        }
        /// <summary>coverRectangle: the gradient fills the filled bounds' corners too (its circle encloses the bounds).</summary>
        public RadialGradientBrush(Color centerColor, Color edgeColor, PointF gradientOrigin, bool coverRectangle)
            : this(centerColor, edgeColor, gradientOrigin) { CoverRectangle = coverRectangle; }
        public bool CoverRectangle { get; set; }
        public bool AllowEllipticGradients { get; set; } = true;
        public Color CenterColor { get; set; }
        public Color EdgeColor { get; set; }
        public PointF GradientOrigin { get; set; }
        public PointF CenterOfStartCircle { get; set; }
        public PointF CenterOfEndCircle { get; set; }
    }

    public class HatchBrush : Brush
    {
        public HatchBrush(HatchStyle hatchStyle) : this(hatchStyle, Color.Black, Color.Transparent) { }
        public HatchBrush(HatchStyle hatchStyle, Color foreColor, Color backColor) { HatchStyle = hatchStyle; ForeColor = foreColor; BackColor = backColor; }
        public HatchStyle HatchStyle { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
    }

    public class Pen
    {
        public Pen(Color color) : this(color, 1) { }
        public Pen(Color color, float width) { Color = color; Width = width; }
        public Pen(Pen other)
        {
            Color = other.Color; Width = other.Width; DashStyle = other.DashStyle; DashPattern = other.DashPattern; DashOffset = other.DashOffset;
            LineCap = other.LineCap; LineJoin = other.LineJoin; MiterLimit = other.MiterLimit; Brush = other.Brush;
        }
        public Color Color { get; set; }
        public float Width { get; set; }
        public Brush Brush { get; set; }
        public DashStyle DashStyle { get; set; }
        public float[] DashPattern { get; set; }
        public float DashOffset { get; set; }
        public PenLineCap LineCap { get; set; }
        public PenLineJoin LineJoin { get; set; }
        public float MiterLimit { get; set; } = 10;
    }
}
