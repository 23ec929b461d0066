/*
 * Immutable fill description whose constructor fixes FillType as backdrop-based, path gradient or
 * linear gradient, setting only the fields that kind uses and leaving the rest at their defaults.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class FillStyle2
    {
        public readonly FillStyleType FillType;
        public readonly ChartBackdrop Backdrop;
        public readonly Matrix3x2? Transform;
        public readonly Color Color1;
        public readonly Color Color2;
        public readonly PointF Point1;
        public readonly PointF Point2;
        public readonly BlendEx Blend;
        public readonly PathEx Path;
        public readonly PointF CenterPoint;
        public readonly Color CenterColor;
        public readonly Color SurroundingColor;

        /// <summary>
        /// Only Backdrop and Transform are set; colours stay empty, points zero, and Blend and Path
        /// null.
        /// </summary>
        public FillStyle2(ChartBackdrop backdrop, Matrix3x2? transform)
        {
            FillType = FillStyleType.FromFillStyle;
            Backdrop = backdrop;
            Transform = transform;
        }

        /// <summary>
        /// Transform stays null for this kind, as do Backdrop, and Color1, Color2, Point1 and
        /// Point2 keep their defaults.
        /// </summary>
        public FillStyle2(PathEx path, PointF centerPoint, Color centerColor, Color surroundingColor, BlendEx blend)
        {
            FillType = FillStyleType.PathGradientBrush;
            Path = path;
            CenterPoint = centerPoint;
            CenterColor = centerColor;
            SurroundingColor = surroundingColor;
            Blend = blend;
        }

        /// <summary>
        /// Linear gradients use the two colour and point pairs plus Blend and an optional matrix;
        /// Backdrop and Path stay null.
        /// </summary>
        public FillStyle2(Color color1, Color color2, PointF point1, PointF point2, BlendEx blend, Matrix3x2? transform)
        {
            FillType = FillStyleType.LinearBrush;
            Color1 = color1;
            Color2 = color2;
            Point1 = point1; Point2 = point2;
            Blend = blend;
            Transform = transform;
        }
    }
}
