/*
 * Immutable description of a fill in one of three forms, chosen by the constructor: a backdrop
 * fill with an optional transform, a path gradient around a center point, or a linear gradient
 * between two points and two colors. Fields that the chosen constructor does not assign keep their
 * default values, so readers should go by FillType and read only the fields that form sets.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class FillBrush
    {
        public FillBrush(BackdropFill backdrop, Matrix3x2? transform)
        {
            FillType = FillStyleType.FromFillStyle;
            Backdrop = backdrop;
            Transform = transform;
        }
        public FillBrush(PathEx path, PointF centerPoint, Color centerColor, Color surroundingColor, BlendEx blend)
        {
            FillType = FillStyleType.PathGradientBrush;
            Path = path;
            CenterPoint = centerPoint;
            CenterColor = centerColor;
            SurroundingColor = surroundingColor;
            Blend = blend;
        }
        public FillBrush(Color color1, Color color2, PointF point1, PointF point2, BlendEx blend, Matrix3x2? transform)
        {
            FillType = FillStyleType.LinearBrush;
            Color1 = color1;
            Color2 = color2;
            Point1 = point1;
            Point2 = point2;
            Blend = blend;
            Transform = transform;
        }
        /// <summary>
        /// Set to FromFillStyle by the backdrop constructor, PathGradientBrush by the path
        /// constructor and LinearBrush by the linear constructor.
        /// </summary>
        public readonly FillStyleType FillType;
        public readonly BackdropFill Backdrop;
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
    }
}
