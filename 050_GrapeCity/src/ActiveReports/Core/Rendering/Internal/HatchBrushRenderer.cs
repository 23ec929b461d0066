/*
 * Fills a cell's clip area with a hatch pattern from three parameters: style name, foreground
 * color and background color. Unknown style names fall back to Cross, and missing or unparsable
 * colors fall back to a white foreground and black background. The fill size comes from the clip
 * bounds in twips, the same way as for gradients.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using SLength = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class HatchBrushRenderer
    {

        private static HatchStyleEx GetStyleParam(string strStyleParam)
        {
            try
            {
                // Matches HatchStyleEx member names case-insensitively.
                return (HatchStyleEx)Enum.Parse(typeof(HatchStyleEx), strStyleParam, true);
            }
            catch (ArgumentException)
            {
            }
            return HatchStyleEx.Cross;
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
                return parameterString.ToColor();
            }
            catch (ArgumentException)
            {
            }
            return defaultColor;
        }

        internal static void DrawHatch(RectangleF clipBounds, IDrawingCanvas graphics, params object[] parameters)
        {
            if (parameters == null || parameters.Length != 3)
                return;

            var size = GetSizeParam(clipBounds.Width, clipBounds.Height);
            if (size.IsEmpty)
                return;

            HatchStyleEx hatchStyle = GetStyleParam(parameters[0].ToString());
            Color forCol = GetColorParam(parameters[1], Color.White);
            Color backCol = GetColorParam(parameters[2], Color.Black);

            // The fill rectangle starts at the clip corner and is one unit larger than the clip
            // size in each direction.
            RectangleF rect = new RectangleF(clipBounds.Left, clipBounds.Top, size.Width + 1, size.Height + 1);
            using (var brush = graphics.CreateHatchBrush(hatchStyle, forCol, backCol))
            {
                graphics.FillRectangle(brush, rect);
            }
        }

        private static SizeF GetSizeParam(float clipBoundsWidth, float clipBoundsHeight)
        {
            // Converts twips to points and back to twips; the size is empty only when both results
            // are zero.
            SLength height = new SLength((double)(clipBoundsHeight / 20f), SLength.Unit.Points);
            SLength width = new SLength((double)(clipBoundsWidth / 20f), SLength.Unit.Points);
            return new SizeF(width.ToTwips(), height.ToTwips());
        }
    }
}
