/*
 * Fills a cell's clip area with a gradient built from three parameters: type name, start color and
 * end color. DrawGradient parses them with fallbacks to Vertical, white and black, and sizes the
 * fill from the clip bounds. GetBrush then asks the canvas for a linear or radial brush, which is
 * disposed after a single FillRectangle call.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using SLength = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class GradientBrushRenderer
    {
        internal static void DrawGradient(RectangleF clipBounds, IDrawingCanvas graphics, params object[] parameters)
        {
            if(parameters == null || parameters.Length != 3)
                return;

            // The size is empty only when both dimensions come out zero.
            var size = GetSizeParam(clipBounds.Width, clipBounds.Height);
            if (size.IsEmpty)
                return;

            GradientType type = GetGradientTypeParam(parameters[0].ToString());
            Color startColor = GetColorParam(parameters[1], Color.White);
            Color endColor = GetColorParam(parameters[2], Color.Black);
            // A transparent endpoint is replaced by the other color at zero alpha, so the gradient
            // fades that hue out instead of blending through a different color.
            if (startColor.IsTransparent())
                startColor = Color.FromArgb(0, endColor);

            if (endColor.IsTransparent())
                endColor = Color.FromArgb(0, startColor);

            var rect = new RectangleF(clipBounds.Left, clipBounds.Top, size.Width + 1, size.Height + 1);
            using (var brush = GetBrush(graphics, rect, type, startColor, endColor))
            {
                if (brush != null)
                    graphics.FillRectangle(brush, rect);
            }
        }

        private static BrushEx GetBrush(IDrawingCanvas graphics, RectangleF rect, GradientType type, Color startColor, Color endColor)
        {
            BrushEx brush = null;
            switch (type)
            {
                case GradientType.DiagonalUp:
                    // DiagonalUp runs from bottom-left to top-right; DiagonalDown, below it, runs
                    // from top-left to bottom-right.
                    brush = graphics.CreateLinearGradientBrush(new PointF(rect.Left, rect.Bottom), new PointF(rect.Right, rect.Top), startColor, endColor);
                    break;
                case GradientType.DiagonalDown:
                    brush = graphics.CreateLinearGradientBrush(new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Bottom), startColor, endColor);
                    break;
                case GradientType.FromCenter:
                case GradientType.FromCorner:
                    // The radius is half the diagonal, so the circle around the center reaches all
                    // four corners; a 200 by 100 rect gives about 111.8. FromCenter puts the start
                    // color at the center, while FromCorner swaps the colors so the start color
                    // sits at the edges.
                    float radius = (float)Math.Sqrt(rect.Width * rect.Width + rect.Height * rect.Height) / 2;
                    PointF point = new PointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    brush = graphics.CreateRadialGradientBrush(point, radius, radius, 
                        type == GradientType.FromCenter ? startColor : endColor, type == GradientType.FromCenter ? endColor : startColor);
                    break;
                case GradientType.Horizontal:
                    brush = graphics.CreateLinearGradientBrush(new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Top), startColor, endColor);
                    break;
                case GradientType.Vertical:
                    brush = graphics.CreateLinearGradientBrush(new PointF(rect.Left, rect.Top), new PointF(rect.Left, rect.Bottom), startColor, endColor);
                    break;
            }

            // The brush stays null for a type value outside the named members, and the caller then
            // skips the fill.
            return brush;
        }

        private static SizeF GetSizeParam(float clipBoundsWidth, float clipBoundsHeight)
        {
            // The clip bounds are taken as twips, converted to points and back to twips, giving
            // the fill size in canvas units.
            SLength height = new SLength((double)(clipBoundsHeight / 20f), SLength.Unit.Points);
            SLength width = new SLength((double)(clipBoundsWidth / 20f), SLength.Unit.Points);
            return new SizeF(width.ToTwips(), height.ToTwips());
        }

        private static GradientType GetGradientTypeParam(string strTypeParam)
        {
            try
            {
                // Matches type names case-insensitively; unknown names fall back to Vertical.
                return (GradientType)Enum.Parse(typeof(GradientType), strTypeParam, true);
            }
            catch (ArgumentException)
            {
            }

            return GradientType.Vertical;
        }

        private static Color GetColorParam(object param, Color defaultColor)
        {
            if (param == null)
                return defaultColor;
            var parameterString = param.ToString();
            if (string.IsNullOrEmpty(parameterString))
                return defaultColor;
            try
            {
                // Only an ArgumentException from parsing returns the default; any other ToColor
                // result, including an empty color, is returned as is.
                return parameterString.ToColor();
            }
            catch (ArgumentException)
            {
            }
            return defaultColor;
        }

        public enum GradientType
        {
            Horizontal,
            Vertical,
            DiagonalUp,
            DiagonalDown,
            FromCenter,
            FromCorner
        }
    }
}
