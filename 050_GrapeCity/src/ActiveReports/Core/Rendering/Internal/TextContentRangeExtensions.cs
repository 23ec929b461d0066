/*
 * Extension methods that answer layout questions about a text content range and measure its text.
 * The predicates read the owner's style and text box flags: wrapping, growing, shrinking,
 * shrink-to-fit, vertical text and whether padding leaves any room. Measure turns a bounding box
 * into an inner layout box by removing margins, borders and any toggle or sort image. It measures
 * the text through the metrics provider, adds the removed space back, and adjusts the height for
 * rotated text. Split and Offset derive new ranges that keep the source range's scale.
 */
using System;
using System.Drawing;
using D = GrapeCity.ActiveReports.Drawing;
using I = GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using E = GrapeCity.ActiveReports.Extensibility.Layout;
using GraphicalUtils = GrapeCity.ActiveReports.Rendering.GraphicalUtils;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class TextContentRangeExtensions
    {
        /// <summary>
        /// A point is 20 twips. This converts the font size in OneLineRoughMeasure to the same
        /// twips unit as the bound width.
        /// </summary>
        private const int TwipsPerPoint = 20;
        public static E.ITextContentRange[] Split(this E.ITextContentRange range, int charactersFit) {
            // Both parts share the split position. For example, StartPosition 10 and charactersFit
            // 25 end the first part at 35 and start the second part at 35.
            var midPos = range.StartPosition + charactersFit;
            var part1 = new TextContentRange(range, range.HorizontalOffset, range.StartPosition, midPos, false, range.ScaleX);
            var part2 = new TextContentRange(range, range.HorizontalOffset, midPos, -1, false, range.ScaleX);
            return new E.ITextContentRange[] { part1, part2 };
        }

        public static E.ITextContentRange Offset(this E.ITextContentRange range, int offset) {
            // A zero offset returns the same instance, with no new range created.
            if (offset == 0) return range;
            var part3 = new TextContentRange(range, range.HorizontalOffset + offset, range.StartPosition, range.EndPosition, false, range.ScaleX);
            return part3;
        }

        public static bool CanWrap(this E.ITextContentRange range) {
            // Any WrapMode other than "NoWrap", compared case-insensitively, counts as wrapping.
            return !string.Equals(range.Owner.Style.WrapMode, "NoWrap", StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool CanGrow(this E.ITextContentRange range) {
            var tbx = range.Owner as I.ITextBox;
            return tbx != null && tbx.CanGrow;
        }

        public static bool CanShrink(this E.ITextContentRange range) {
            var tbx = range.Owner as I.ITextBox;
            // CanShrink and ShrinkToFit are exclusive: when shrink-to-fit applies, the box does
            // not report CanShrink.
            return tbx != null && tbx.CanShrink && !range.ShrinkToFit();
        }

        public static bool ShrinkToFit(this E.ITextContentRange range) {
            var tbx = range.Owner as I.ITextBox;
            // Shrink-to-fit never applies to vertical text.
            return tbx != null && tbx.Style.ShrinkToFit && !range.IsVertical();
        }

        public static bool IsVertical(this E.ITextContentRange range) {
            return StyleExtensions.IsVertical(range.Owner.Style);
        }

        public static bool IsWorkspaceVoid(this E.ITextContentRange range) {
            var style = range.Owner.Style;
            if (style == null) throw new InvalidOperationException();

            var paddingSize = UnitConverter.ToLayoutUnits(style.PaddingTop) + UnitConverter.ToLayoutUnits(style.PaddingBottom);
            // The range is void when it cannot grow and the top plus bottom padding uses up its
            // height. For example, 100 + 100 padding against a Height of 200 is void.
            return !range.CanGrow() && !(paddingSize < range.Height);
        }

        public static E.ITextContentRange ToEmpty(this E.ITextContentRange range) {
            return new EmptyTextContentRange(range.Owner, range.Width, range.Height);
        }

        public static TextMeasurement OneLineRoughMeasure(this E.ITextContentRange range, string contentText, float boundWidth, float boundHeight, InteractivityCaps caps, D.ITextMetricsProvider rootProvider) {
            var item = range.Owner as I.ITextItem;
            if (item == null) throw new InvalidOperationException("Invalid ITextItem for IContentRange");

            var style = item.Style;
            if (style == null) throw new InvalidOperationException();

            var font = StyleExtensions.GetDrawingFont(style);
            var chars = string.IsNullOrEmpty(contentText) ? 0 : contentText.Length;
            // This assumes each character can be up to twice the font size wide. For example, 10
            // pt and 5 characters give 10 × 20 × 5 × 2 = 2000, which fails a bound width of 1500.
            if ((font.Size * TwipsPerPoint) * chars * 2 > boundWidth) {
                return new TextMeasurement(0, 0, 0, 0, false);
            }

            var drawHeight = boundHeight;
            var drawWidth = boundWidth;

            float horzOff = StyleExtensions.HorzMarginsAndBorders(style);
            if (range.StartPosition == 0)
                horzOff += GetAdditionalSizeParameters(item, caps.SupportsInteractivity, caps.SupportsInteractiveSorting);

            float vertOff = StyleExtensions.VertMarginsAndBorders(style);

            // Empty text fits and reports just the margins, borders and images.
            if (string.IsNullOrEmpty(contentText)) {
                return new TextMeasurement((int)Math.Ceiling(horzOff), (int)Math.Ceiling(vertOff), 0, 0, true);
            }

            drawWidth = drawWidth - horzOff;
            drawHeight = drawHeight - vertOff;

            if (drawHeight <= 0) return new TextMeasurement(0, 0, 0, 0, false);

            return new TextMeasurement(0, 0, 0, 0, false);
        }

        public static TextMeasurement Measure(this E.ITextContentRange range, string contentText, float boundWidth, float boundHeight, float minHeight, InteractivityCaps caps, D.ITextMetricsProvider rootProvider, bool ignorePadding = false) {
            var item = range.Owner as I.ITextItem;
            if (item == null) throw new InvalidOperationException("Invalid ITextItem for IContentRange");

            var style = item.Style;
            if (style == null) throw new InvalidOperationException();

            var drawHeight = boundHeight;
            // The width is divided by ScaleX so the text is measured in unscaled units. The height
            // is not scaled.
            var drawWidth = boundWidth / range.ScaleX;

            float horzOff = ignorePadding ? 0f : StyleExtensions.HorzMarginsAndBorders(style) / range.ScaleX;
            // Toggle and sort images take space only in the first segment of the text, the one
            // that starts at position 0.
            if (range.StartPosition == 0)
                horzOff += GetAdditionalSizeParameters(item, caps.SupportsInteractivity, caps.SupportsInteractiveSorting);
            float vertOff = StyleExtensions.VertMarginsAndBorders(style);

            if (string.IsNullOrEmpty(contentText)) {
                return new TextMeasurement((int)Math.Ceiling(horzOff), (int)Math.Ceiling(vertOff), 0, 0, true);
            }

            drawWidth = drawWidth - horzOff;
            drawHeight = drawHeight - vertOff;

            // If margins and borders take up all of a positive bound height, the result is not
            // fitted and has zero height. A zero bound height skips this check.
            if (drawHeight <= 0 && boundHeight > 0) {
                return new TextMeasurement((int)Math.Ceiling(drawWidth), 0, 0, 0, false);
            }

            var boxOwner = item as I.ITextBox;
            bool verticalAngle = boxOwner.IsVerticalAngled();
            // For vertically angled text, the box is swapped so the measurer lays the text out
            // along the height.
            SizeF layoutBox = verticalAngle ? new SizeF(drawHeight, drawWidth) : new SizeF(drawWidth, drawHeight); 
            
            var font = StyleExtensions.GetDrawingFont(style);

            var layoutService = item.GetService(typeof(ITextLayoutService)) as ITextLayoutService;
            var measurement = D.TextMetricsProviderExtensions.MeasureString(
                            rootProvider,
                            font,
                            contentText,
                            style,
                            layoutBox.Width,
                            layoutBox.Height,
                            layoutService?.CurrentCulture);

            // If vertical layout would need more than minHeight, the text is measured again
            // horizontally.
            if (verticalAngle && measurement.Width > minHeight) {
                verticalAngle = false;
                layoutBox = new SizeF(drawWidth, drawHeight);
                measurement = D.TextMetricsProviderExtensions.MeasureString(
                            rootProvider,
                            font,
                            contentText,
                            style,
                            layoutBox.Width,
                            layoutBox.Height,
                            layoutService?.CurrentCulture);
            }

            // The measured size is swapped back into page orientation before margins and borders
            // are added back.
            drawHeight = (verticalAngle ? measurement.Width : measurement.Height) + vertOff;
            drawWidth = (verticalAngle ? measurement.Height : measurement.Width) + horzOff;

            //handle angles
            ApplyAngleToTextboxSize(boxOwner, verticalAngle, ref drawWidth, ref drawHeight);
            // When rotated text may grow or shrink, the size is capped at the layout box plus
            // margins and borders.
            if (boxOwner != null && boxOwner.Style.Angle != 0 && (boxOwner.CanGrow || boxOwner.CanShrink)) {
                drawHeight = Math.Min(drawHeight, layoutBox.Height + vertOff);
                drawWidth = Math.Min(drawWidth, layoutBox.Width + horzOff);
            }

            // The sizes are rounded up so the returned box is never smaller than the measured
            // text.
            return new TextMeasurement((int)Math.Ceiling(drawWidth), (int)Math.Ceiling(drawHeight), measurement.CharsFitted, measurement.LinesFilled, measurement.Fitted);
        }

        /// <summary>
        /// Only the height changes. It grows to the rotated bounding height if CanGrow is set and
        /// shrinks to it if CanShrink is set. Unrotated boxes, and boxes that can neither grow nor
        /// shrink, are left alone.
        /// </summary>
        private static void ApplyAngleToTextboxSize(I.ITextBox textbox, bool horizontalLimit, ref float width, ref float height) {
            if (textbox == null || textbox.Style.Angle == 0) return;
            if (!textbox.CanGrow && !textbox.CanShrink) return;

            // When horizontalLimit is true, the width and height are swapped before rotating, to
            // match the vertical layout. The rotation uses the negated style angle.
            var rotatedSize = RotatedBounds(horizontalLimit ? height : width, horizontalLimit ? width : height, -textbox.Style.Angle);
            if (rotatedSize.Height > height && textbox.CanGrow) {
                height = rotatedSize.Height;
            }
            else if (rotatedSize.Height < height && textbox.CanShrink) {
                height = rotatedSize.Height;
            }
        }

        /// <summary>
        /// Rotates three corners of a width × height box about the origin and returns their
        /// axis-aligned bounding rectangle. The origin corner is included through the comparisons
        /// with 0. For example, 100 × 50 at 90° gives (-50, 0, 50, 100).
        /// </summary>
        internal static RectangleF RotatedBounds(float width, float height, float angle) {
            var topLeft = new PointF(width, 0);
            var bottomRight = new PointF(0, height);
            var rightBottomPoint = new PointF(width, height);

            PointF rot1 = default(PointF);
            PointF rot2 = default(PointF);
            PointF rot3 = default(PointF);

            var radian = (Math.PI * angle) / 180;
            var cosine = Math.Cos(radian);
            var sine = Math.Sin(radian);

            rot1.X = (float)((topLeft.X * cosine) - (topLeft.Y * sine));
            rot1.Y = (float)((topLeft.X * sine) + (topLeft.Y * cosine));

            rot2.X = (float)((bottomRight.X * cosine) - (bottomRight.Y * sine));
            rot2.Y = (float)((bottomRight.X * sine) + (bottomRight.Y * cosine));

            rot3.X = (float)((rightBottomPoint.X * cosine) - (rightBottomPoint.Y * sine));
            rot3.Y = (float)((rightBottomPoint.X * sine) + (rightBottomPoint.Y * cosine));

            var x = Math.Min(0f, Math.Min(rot1.X, Math.Min(rot2.X, rot3.X)));
            var xs = Math.Max(0f, Math.Max(rot1.X, Math.Max(rot2.X, rot3.X))) - x;

            var y = Math.Min(0f, Math.Min(rot1.Y, Math.Min(rot2.Y, rot3.Y)));
            var ys = Math.Max(0f, Math.Max(rot1.Y, Math.Max(rot2.Y, rot3.Y))) - y;

            return new RectangleF(x, y, xs, ys);
        }

        /// <summary>
        /// Returns additional length in TWIPS, occupied by sort arrow and/or toggle image.
        /// </summary>
        private static float GetAdditionalSizeParameters(I.ITextItem item, bool supportsInteractivity, bool supportsInteractiveSorting) {
            // The toggle image counts only when interactivity is supported and the item is a
            // toggle. The sort image counts only when interactive sorting is supported and the
            // item can sort.
            float result = 0;
            if (supportsInteractivity) {
                var toggleController = item as I.IToggleController;
                if (toggleController != null && toggleController.IsToggle)
                    result += GraphicalUtils.ToggleImageLeftOffset + GraphicalUtils.ToggleImageWidth;
            }
            if (supportsInteractiveSorting) {
                var sortingContoller = item as I.ISortingController;
                if (sortingContoller != null && sortingContoller.CanSort)
                    result += GraphicalUtils.SortingImageTextSpacing + GraphicalUtils.SortingImageWidth;
            }
            return result;
        }
    }
}
