/*
 * Holds a radial gradient fill apart from any target and, through MapBrush, turns it into a
 * library RadialGradientBrush for a given rectangle. The constructors store the center, two
 * colors, the cover-rectangle flag and optional gradient stops, and the fullest overload adds a
 * radius, bounds and transform. Clone passes every stored value through that fullest overload.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using GrapeCity.Documents.Drawing;
using Brush = GrapeCity.Documents.Drawing.Brush;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal
{
    internal sealed class RadialBrushSpec : BrushSpec
    {
        public RadialBrushSpec(
            PointF centerPoint,
            Color centerColor, Color surroundColor,
            bool coverRectangle)
        {
            CoverRectangle = coverRectangle;
            CenterPoint = centerPoint;
            CenterColor = centerColor;
            Radius = PointF.Empty;
            SurroundColor = surroundColor;
        }

        /// <summary>
        /// Like the first constructor but with optional stops; a call with exactly four arguments
        /// binds to the first overload, because C# prefers the candidate that needs no default
        /// arguments.
        /// </summary>
        public RadialBrushSpec(
            PointF centerPoint,
            Color centerColor, Color surroundColor,
            bool coverRectangle,
            IList<GradientStop> gradientStops = null)
        {
            CoverRectangle = coverRectangle;
            CenterPoint = centerPoint;
            CenterColor = centerColor;
            Radius = PointF.Empty;
            SurroundColor = surroundColor;
            GradientStops = gradientStops;
        }

        public RadialBrushSpec(
            PointF centerPoint,
            PointF radius,
            Color centerColor, Color surroundColor,
            bool coverRectangle,
            IList<GradientStop> gradientStops = null,
            RectangleF? brushBounds = null,
            Matrix3x2? brushTransform = null)
        {
            CoverRectangle = coverRectangle;
            CenterPoint = centerPoint;
            CenterColor = centerColor;
            Radius = radius;
            SurroundColor = surroundColor;
            GradientStops = gradientStops;
            BrushBounds = brushBounds;
            BrushTransform = brushTransform;
        }

        public RectangleF? BrushBounds { get; private set; }
        public Matrix3x2? BrushTransform { get; private set; }
        public bool CoverRectangle { get; private set; }
        public Color CenterColor { get; private set; }
        public Color SurroundColor { get; private set; }
        public PointF CenterPoint { get; private set; }
        public PointF Radius { get; private set; }
        public IList<GradientStop> GradientStops { get; private set; }

        public override object Clone()
        {
            // The stop list is passed on by reference, so the clone and this instance share one
            // list.
            return new RadialBrushSpec(CenterPoint, Radius, CenterColor, SurroundColor, CoverRectangle, GradientStops, BrushBounds, BrushTransform);
        }

        public override Brush MapBrush(RectangleF rect)
        {
            // When Radius.X exceeds 1, CenterPoint is turned into a fraction of rect; for example,
            // center (150,100) in a rect at (100,50) sized 200x100 gives (0.25, 0.5). Otherwise
            // CenterPoint is passed on as given.
            var pnt = Radius.X > 1
                ? new PointF((CenterPoint.X - rect.Left) / rect.Width,
                    (CenterPoint.Y - rect.Y) / rect.Height)
                : CenterPoint;
            // The brush gets the two colors, the computed center, the cover flag and the stops,
            // with elliptic gradients turned off.
            return new RadialGradientBrush(CenterColor, SurroundColor, pnt, CoverRectangle)
            {
                GradientStops = GradientStops,
                AllowEllipticGradients = false
            };
        }
    }
}
