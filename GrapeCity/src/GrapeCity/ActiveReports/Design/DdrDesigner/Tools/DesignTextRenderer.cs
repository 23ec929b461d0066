/*
 * Draws check boxes and text for design-time rendering on a GDI+ Graphics. RenderCheck shrinks the
 * bounds by the pixel paddings and places a square according to CheckAlignment. It draws the
 * square's border and tick, then enlarges the caller's padding refs so the text is laid out beside
 * the check. RenderText builds a padded text rectangle, maps the alignments into a StringFormatEx
 * and converts pixels to twips. It then draws through a canvas from GcDrawingFactory. For a
 * nonzero angle, the text is measured and AdjustGraphicsForAngledText appends a
 * translate-rotate-translate to the Graphics transform, using CalcRectRotation for the rotated
 * extents. The Graphics state is saved and restored around each change to smoothing or transform.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

internal static class DesignTextRenderer
{
    // Check dimensions in twips.
    private const int DefaultCheckSizeTwips = 180;
    /// <summary>
    /// Gap added to the check size only when padding is advanced, so text keeps a small distance
    /// from the check; 1440 twips make an inch, so this is 1/40 inch.
    /// </summary>
    private const int CheckSpacingTwips = 36;

    /// <summary>
    /// The padding refs are pixels: they are rounded and taken off the pixel bounds, and on success
    /// they come back enlarged for the text that follows.
    /// </summary>
    public static void RenderCheck(Graphics graphics, Rectangle bounds, CheckSettings settings, ConversionService conversionService, ref float paddingLeft, ref float paddingTop, ref float paddingRight, ref float paddingBottom)
    {
        // The horizontal conversion gives one size that is used for both sides, so the check is
        // always square.
        int checkSizePixels = conversionService.HorizontalTwipsToDisplayUnits(settings.CheckSizeTwips ?? DefaultCheckSizeTwips);

        // Bounds is a struct copy, so shrinking it here leaves the caller's rectangle untouched;
        // for example, 100x20 with 2 on every side becomes 96x16 starting 2 pixels in.
        bounds.X += (int)Math.Round(paddingLeft);
        bounds.Y += (int)Math.Round(paddingTop);
        bounds.Width -= (int)Math.Round(paddingLeft + paddingRight);
        bounds.Height -= (int)Math.Round(paddingTop + paddingBottom);

        // Returning here also skips ApplyExtraPaddings, so when the check cannot fit, the text
        // keeps the whole padded area.
        if (bounds.Width < checkSizePixels || bounds.Height < checkSizePixels)
        {
            return;
        }

        Point checkLocation = CalculateCheckLocation(settings, bounds, checkSizePixels);

        using (var pen = new Pen(settings.Color))
        {
            if (settings.NeedBorder)
            {
                graphics.DrawRectangle(pen, checkLocation.X, checkLocation.Y, checkSizePixels, checkSizePixels);
            }

            if (settings.IsChecked)
            {
                // The tick uses a thicker pen than the border; the width is changed only after the
                // border has been drawn.
                pen.Width = 2.0f;

                // For a 12-pixel check: fifth is 2.4, third is 4 and half is 6. So p1 is (x+2.4,
                // y+6), p2 is (x+4, y+9.6) and p3 is (x+9.6, y+2.4), giving a short stroke down
                // and a long stroke up.
                float half = checkSizePixels / 2.0f;
                float third = checkSizePixels / 3.0f;
                float fifth = checkSizePixels / 5.0f;
                var p1 = new PointF(checkLocation.X + fifth, checkLocation.Y + checkSizePixels - half);
                var p2 = new PointF(checkLocation.X + third, checkLocation.Y + checkSizePixels - fifth);
                var p3 = new PointF(checkLocation.X + checkSizePixels - fifth, checkLocation.Y + fifth);

                // Save and Restore keep HighQuality smoothing from leaking into the caller's later
                // drawing, even if a DrawLine call throws.
                var sm = graphics.Save();
                try
                {
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.DrawLine(pen, p1, p2);
                    graphics.DrawLine(pen, p2, p3);
                }
                finally
                {
                    graphics.Restore(sm);
                }
            }
        }

        // Advance padding past the check area so text is drawn alongside it.
        ApplyExtraPaddings(settings, conversionService, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
    }

    /// <summary>
    /// X is chosen by column and Y by row, inset by the border width on the matching edge.
    /// Centering uses integer division: Left 10, Width 50 and a 12-pixel check give X = 10+25-6 =
    /// 29. An alignment not listed leaves that coordinate at 0.
    /// </summary>
    private static Point CalculateCheckLocation(CheckSettings settings, Rectangle bounds, int checkSizePixels)
    {
        var result = new Point();
        switch (settings.CheckAlignment)
        {
            case CheckAlignment.BottomLeft:
            case CheckAlignment.MiddleLeft:
            case CheckAlignment.TopLeft:
                result.X = bounds.Left + settings.LeftWidthBorder;
                break;
            case CheckAlignment.BottomCenter:
            case CheckAlignment.MiddleCenter:
            case CheckAlignment.TopCenter:
                result.X = bounds.Left + bounds.Width / 2 - checkSizePixels / 2;
                break;
            case CheckAlignment.BottomRight:
            case CheckAlignment.MiddleRight:
            case CheckAlignment.TopRight:
                result.X = bounds.Right - settings.RightWidthBorder - checkSizePixels;
                break;
        }

        switch (settings.CheckAlignment)
        {
            case CheckAlignment.TopCenter:
            case CheckAlignment.TopLeft:
            case CheckAlignment.TopRight:
                result.Y = bounds.Top + settings.TopWidthBorder;
                break;
            case CheckAlignment.MiddleCenter:
            case CheckAlignment.MiddleLeft:
            case CheckAlignment.MiddleRight:
                result.Y = bounds.Top + bounds.Height / 2 - checkSizePixels / 2;
                break;
            case CheckAlignment.BottomCenter:
            case CheckAlignment.BottomLeft:
            case CheckAlignment.BottomRight:
                result.Y = bounds.Bottom - settings.BottomWidthBorder - checkSizePixels;
                break;
        }

        return result;
    }

    /// <summary>
    /// Adds the converted check size plus spacing, and the border on that side, to the padding
    /// facing the check. Center columns add no horizontal padding and Middle rows add no vertical
    /// padding, so MiddleCenter adds nothing and text shares the check's area. TopLeft grows both
    /// the left and the top padding.
    /// </summary>
    private static void ApplyExtraPaddings(CheckSettings settings, ConversionService conversionService, ref float paddingLeft, ref float paddingTop, ref float paddingRight, ref float paddingBottom)
    {
        // Size and spacing are added in twips before one conversion, so the rounding happens once
        // for their sum.
        int checkSizePixels = conversionService.HorizontalTwipsToDisplayUnits((settings.CheckSizeTwips ?? DefaultCheckSizeTwips) + CheckSpacingTwips);
        switch (settings.CheckAlignment)
        {
            case CheckAlignment.BottomLeft:
            case CheckAlignment.MiddleLeft:
            case CheckAlignment.TopLeft:
                paddingLeft += checkSizePixels + settings.LeftWidthBorder;
                break;
            case CheckAlignment.BottomRight:
            case CheckAlignment.MiddleRight:
            case CheckAlignment.TopRight:
                paddingRight += checkSizePixels + settings.RightWidthBorder;
                break;
        }

        switch (settings.CheckAlignment)
        {
            case CheckAlignment.BottomCenter:
            case CheckAlignment.BottomLeft:
            case CheckAlignment.BottomRight:
                paddingBottom += checkSizePixels + settings.BottomWidthBorder;
                break;
            case CheckAlignment.TopCenter:
            case CheckAlignment.TopLeft:
            case CheckAlignment.TopRight:
                paddingTop += checkSizePixels + settings.TopWidthBorder;
                break;
        }
    }

    /// <summary>
    /// Any value not listed falls back to Near, the same as Top.
    /// </summary>
    private static StringLineAlignmentEx VertAlignToStringAlign(ComponentVerticalAlignment alignment)
    {
        switch (alignment)
        {
            case ComponentVerticalAlignment.Top:
                return StringLineAlignmentEx.Near;
            case ComponentVerticalAlignment.Middle:
                return StringLineAlignmentEx.Center;
            case ComponentVerticalAlignment.Bottom:
                return StringLineAlignmentEx.Far;
            default:
                return StringLineAlignmentEx.Near;
        }
    }

    /// <summary>
    /// Justify maps to its own StringAlignmentEx value; any value not listed falls back to Near.
    /// </summary>
    private static StringAlignmentEx HorizAlignToStringAlign(ComponentAlignment alignment)
    {
        switch (alignment)
        {
            case ComponentAlignment.Left:
                return StringAlignmentEx.Near;
            case ComponentAlignment.Center:
                return StringAlignmentEx.Center;
            case ComponentAlignment.Right:
                return StringAlignmentEx.Far;
            case ComponentAlignment.Justify:
                return StringAlignmentEx.Justify;
            default:
                return StringAlignmentEx.Near;
        }
    }

    /// <summary>
    /// Bounds and the setting paddings are pixels; the layout rectangle is converted to twips
    /// before drawing.
    /// </summary>
    public static void RenderText(
        Graphics g,
        Rectangle bounds,
        TextSettings settings,
        string text,
        GcDrawingFactory factory)
    {
        // STEP 1 — Apply padding inside the bounds.
        const int WidthTolerance = 1;
        var textBounds = new RectangleF(
            bounds.Left + settings.PaddingLeft + 1f,
            bounds.Top + settings.PaddingTop,
            bounds.Width - settings.PaddingLeft - settings.PaddingRight,
            bounds.Height - settings.PaddingBottom - settings.PaddingTop);

        // When the actual size is within tolerance of the settings size, use the settings size.
        if (Math.Abs(bounds.Width - settings.Width) < WidthTolerance && Math.Abs(bounds.Width - settings.Width) > 0)
        {
            textBounds.Width = settings.Width - settings.PaddingLeft - settings.PaddingRight;
        }

        if (Math.Abs(bounds.Height - settings.Height) < WidthTolerance && Math.Abs(bounds.Height - settings.Height) > 0)
        {
            textBounds.Height = settings.Height - settings.PaddingTop - settings.PaddingBottom;
        }

        // STEP 2 — Layout format.
        var stringFormat = new StringFormatEx
        {
            Trimming      = StringTrimmingEx.Character,
            LineAlignment = VertAlignToStringAlign(settings.VerticalAlignment),
            Alignment     = HorizAlignToStringAlign(settings.HorizontalAlignment),
            LineSpacing   = settings.LineSpacing,
            CharacterSpacing = settings.CharacterSpacing,
            TextJustify   = settings.Justify,
            UprightInVerticalText = settings.UprightInVerticalText,
            LineLimit     = false,
            NoClip        = false,
            IsRightToLeft = settings.IsRightToLeft,
            IsVertical    = settings.IsVertical,
            WrapMode      = settings.WrapMode,
        };

        // STEP 3 — Convert pixels to twips and draw.
        var drawingBounds = new RectangleF(
            textBounds.Left   * 1440f / g.DpiX,
            textBounds.Top    * 1440f / g.DpiY,
            textBounds.Width  * 1440f / g.DpiX,
            textBounds.Height * 1440f / g.DpiY);

        // Saved because the rotated branch alters the Graphics transform.
        var savedState = g.Save();
        try
        {
            var canvas = factory.CreateDrawingCanvas(GraphicsUnitConverter.TwipsUnit(g));
            var brush = canvas.CreateSolidBrush(settings.ForeColor);
            if (settings.Angle == 0)
            {
                canvas.DrawString(text, settings.FontInfo, brush, drawingBounds, stringFormat);
            }
            else
            {
                // let the text be 'squeezed' if it cannot fit
                var sizeForText = settings.Angle == 90 || settings.Angle == 270
                    ? new SizeF(drawingBounds.Height, drawingBounds.Width)
                    : drawingBounds.Size;
                // For 90 and 270 the text runs along the rectangle's height, so width and height
                // are swapped before measuring against the available space.
                var measuredSize = factory.CreateMetricsProvider().MeasureString(settings.FontInfo, text, stringFormat, sizeForText.Width, sizeForText.Height);
                var textSize = new SizeF(measuredSize.Width, measuredSize.Height);
                // Justified text of more than one character is stretched to the full available
                // width. The exception is a single filled line when TextJustify is not
                // DistributeAllLines, which keeps its measured width.
                if (stringFormat.Alignment == StringAlignmentEx.Justify && text.Length > 1)
                {
                    // For less than two lines set width to bounds...
                    // ...except of justified text box with only one line of text
                    if (stringFormat.TextJustify == TextJustify.DistributeAllLines
                        || measuredSize.LinesFilled != 1)
                    {
                        textSize.Width = sizeForText.Width;
                    }
                }
                // The angle is negated, and the callee normalizes it into 0–360; an Angle of 90
                // becomes -90 and then 270.
                AdjustGraphicsForAngledText(g, -settings.Angle, settings.HorizontalAlignment, settings.VerticalAlignment, drawingBounds, textSize, out var horOffset, out var vertOffset);
                // In the rotated space the drawing rectangle becomes the measured text size, moved
                // by the alignment offsets.
                drawingBounds.Width = textSize.Width;
                drawingBounds.Height = textSize.Height;
                drawingBounds.Offset(horOffset, vertOffset);
                canvas.DrawString(text, settings.FontInfo, brush, drawingBounds, stringFormat);
            }
        }
        finally
        {
            // Undoes the rotation and translations added for angled text.
            g.Restore(savedState);
        }
    }

    /// <summary>
    /// Appends to g's transform a move of the pivot (rect's top-left in page space) to the origin,
    /// a rotation, and a move back shifted by the rotated box's minimum corner and the horizontal
    /// alignment. The out offsets place the text vertically along the text's own axes.
    /// </summary>
    private static void AdjustGraphicsForAngledText(Graphics g, float angle, ComponentAlignment horAlign, ComponentVerticalAlignment vertAlign, RectangleF rect, SizeF fontSize, out float horOffset, out float vertOffset)
    {
        var actualRect = rect;

        // Calculate the actual rotated size of the drawing area
        float offsetX, rotatedSizeX, rotatedSizeY, rotatedSizeHeight;
        // C# % keeps the sign of the dividend, so -90 % 360 is -90; adding 360 gives 270.
        float normalizedAngle = angle % 360;
        if (normalizedAngle < 0)
        {
            normalizedAngle += 360;
        }
        // The measured text is clamped to the space available. At 90 and 270 its width runs along
        // the rect's height.
        if (normalizedAngle is 90 or 270)
        {
            rotatedSizeX = System.Math.Min(fontSize.Width, actualRect.Height);
            rotatedSizeY = System.Math.Min(fontSize.Height, actualRect.Width);
        }
        else
        {
            rotatedSizeX = System.Math.Min(fontSize.Width, actualRect.Width);
            rotatedSizeY = System.Math.Min(fontSize.Height, actualRect.Height);
        }

        // Calculate actual rotated size of the string
        float rotatedWidth, rotatedHeight;
        // offsetX and rotatedSizeHeight receive the minimum X and Y of the rotated box, which are
        // zero or negative.
        CalcRectRotation(rotatedSizeX, rotatedSizeY, normalizedAngle, out offsetX, out rotatedSizeHeight, out rotatedWidth, out rotatedHeight);
        var rotationWorldOffset = new PointF(offsetX, rotatedSizeHeight);

        // Convert the offset to world coordinates to apply on Graphics instance
        var points = new[]
                {
                    actualRect.Location,
                    actualRect.Location - new SizeF(rotationWorldOffset)
                };
        // Transforming from World to Page applies the current world transform, so both the pivot
        // and the offset are expressed where the appended transforms operate.
        g.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, points);
        var pivotPoint = points[0];
        // Subtracting two transformed points cancels the translation part and leaves only the
        // transformed offset vector.
        rotationWorldOffset = pivotPoint - new SizeF(points[1]);

        vertOffset = 0;
        horOffset = 0;

        /*
        * Handling vertical alignment.
        * Vertical alignment is important for angled text to change the pivot point
        * where text is rotated.
        * Graphics.RotateTransform() rotates area clockwise starting from upper left corner of the rect.
        * So for top alignment pivoting point is on zero offset from the rect edge.
        */
        if (vertAlign != ComponentVerticalAlignment.Top)
        {
            // With Middle alignment, height 1000 and rotatedHeight 400, the offset is 300. At
            // angle 90, r is -π/2, cos is 0 and sin is -1, so horOffset becomes 300 and vertOffset
            // about 0.
            var r = -normalizedAngle * System.Math.PI / 180;
            double dCosR = System.Math.Cos(r);
            double dSinR = System.Math.Sin(r);
            RectangleF rcDraw = actualRect;
            if (vertAlign == ComponentVerticalAlignment.Bottom)
            {
                vertOffset = rcDraw.Height - rotatedHeight;
            }
            else if (vertAlign == ComponentVerticalAlignment.Middle)
            {
                vertOffset = (rcDraw.Height - rotatedHeight) / 2;
            }

            horOffset = -(float)(vertOffset * dSinR);
            vertOffset = (float)(vertOffset * dCosR);
        }

        /*
        * Handling horizontal alignment.
        * For angled text alignment horizontal alignment influences tranformation a little bit
        * because we need to calculate text line translation along it's origin line (bottom).
        * We need to move origin line along actual text bounds.
        * It will be Near alignment when line will start from upper left corner of text bounds,
        * center alignment places text in the center of that bounds and far alignment makes text
        * that contacts with bottom right corner of the text bounds.
        * We calculate is as offset between first point of text bounds (upper left corner)
        * and origin of text line without rotation.
        * So it does not work like in ordinary graphics rendering for Near alignment.
        */
        float alignmentOffset = 0;
        // Right and Center shift by the spare width; Left and Justify keep 0.
        if (horAlign == ComponentAlignment.Right)
        {
            alignmentOffset = rect.Width - rotatedWidth;
        }
        else if (horAlign == ComponentAlignment.Center)
        {
            alignmentOffset = (rect.Width - rotatedWidth) / 2;
        }

        // Transforming (alignmentOffset, 0) and subtracting the transformed origin keeps only the
        // linear part, turning the shift into a vector.
        points = new[] { new PointF(alignmentOffset, 0), PointF.Empty };
        g.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, points);
        points[0] -= new SizeF(points[1]);

        // Append applies these after the existing world transform. The order (translate to origin,
        // rotate, translate back) makes the rotation happen about the pivot.
        g.TranslateTransform(-pivotPoint.X, -pivotPoint.Y, MatrixOrder.Append);
        g.RotateTransform(normalizedAngle, MatrixOrder.Append);

        // Calculate offset to translate origin of the text to pivot point of the text
        float offX = pivotPoint.X - rotationWorldOffset.X + points[0].X;
        float offY = pivotPoint.Y - rotationWorldOffset.Y;
        g.TranslateTransform(offX, offY, MatrixOrder.Append);
    }

    /// <summary>
    /// Rotates three corners of a width-by-height rectangle at the origin; the fourth corner is the
    /// origin itself, so the minimums never exceed 0. It returns the minimum X and Y and the
    /// bounding width and height. For 100x20 at 90 degrees the corners go to about (0,100), (-20,0)
    /// and (-20,100), giving minimalX -20, width 20, minimalY 0 and height 100.
    /// </summary>
    private static void CalcRectRotation(float width, float height, float angle, out float minimalX, out float minimalY, out float widthRotated, out float heightRotated)
    {
        PointF top = new PointF(width, 0.0F);
        PointF left = new PointF(0.0F, height);
        PointF botToRightEdge = new PointF(width, height);
        PointF topRotated = new PointF();
        PointF leftRotated = new PointF();
        PointF botToRightEdgeRotated = new PointF();
        double cosBeta = System.Math.Cos(angle * System.Math.PI / 180);
        double sinBeta = System.Math.Sin(angle * System.Math.PI / 180);

        topRotated.X = (float)((top.X * cosBeta) - (top.Y * sinBeta));
        topRotated.Y = (float)((top.X * sinBeta) + (top.Y * cosBeta));

        leftRotated.X = (float)((left.X * cosBeta) - (left.Y * sinBeta));
        leftRotated.Y = (float)((left.X * sinBeta) + (left.Y * cosBeta));

        botToRightEdgeRotated.X = (float)((botToRightEdge.X * cosBeta) - (botToRightEdge.Y * sinBeta));
        botToRightEdgeRotated.Y = (float)((botToRightEdge.X * sinBeta) + (botToRightEdge.Y * cosBeta));

        minimalX = System.Math.Min(0, System.Math.Min(topRotated.X, System.Math.Min(leftRotated.X, botToRightEdgeRotated.X)));
        widthRotated = System.Math.Max(0, System.Math.Max(topRotated.X, System.Math.Max(leftRotated.X, botToRightEdgeRotated.X))) - minimalX;

        minimalY = System.Math.Min(0, System.Math.Min(topRotated.Y, System.Math.Min(leftRotated.Y, botToRightEdgeRotated.Y)));
        heightRotated = System.Math.Max(0, System.Math.Max(topRotated.Y, System.Math.Max(leftRotated.Y, botToRightEdgeRotated.Y))) - minimalY;
    }

    /// <summary>
    /// Holds the fonts factory, metrics provider and line breaking algorithm used to draw text.
    /// </summary>
    internal sealed class GcDrawingFactory
    {
        private readonly IFontsFactory _fontsFactory;
        private readonly ITextMetricsProvider _metricsProvider;
        private readonly LineBreakingAlgorithm _lineBreaking;

        public GcDrawingFactory(IFontsFactory fontsFactory, ITextMetricsProvider metricsProvider, LineBreakingAlgorithm lineBreaking)
        {
            _fontsFactory = fontsFactory;
            _metricsProvider = metricsProvider;
            _lineBreaking = lineBreaking;
        }

        /// <summary>
        /// Returns the same stored provider on every call rather than creating one.
        /// </summary>
        public ITextMetricsProvider CreateMetricsProvider() => _metricsProvider;

        /// <summary>
        /// A null unit is passed on in the canvas settings, and every canvas shares the stored
        /// fonts factory and line breaking algorithm.
        /// </summary>
        public IDrawingCanvas CreateDrawingCanvas(Graphics graphics, GraphicsUnit? unit = null)
        {
            return GraphicsCanvasFactory.Create(graphics, _fontsFactory, new GraphicsCanvasFactory.CanvasSettings
            {
                GraphicsUnit = unit,
                LineBreaking = _lineBreaking,
            });
        }
    }
}
