/*
 * A legend text element that measures and draws one label string in a given text style. Measure
 * and Render both take a padding from the font size and use the same string format: left-aligned,
 * vertically centred, with ellipsis trimming. Because of this, the size Measure reports matches
 * the rectangle Render draws into. LayoutCell calls Measure first. Later it calls Render with its
 * arranged bounds, less its own padding.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Drawing;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
    using GrapeCity.ActiveReports.Rendering.Tools;
    using Drawing = GrapeCity.ActiveReports.Drawing;

    #region Internal classes

    /// <summary>
    /// Represents a label for the map legend.
    /// </summary>
    internal sealed class LabelContent : IMapTextElement
    {
        private string _label; // Label
        private IStyle _fontStyle; // FontStyle

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelContent"/> class.
        /// </summary>
        /// <param name="label">The text of the label.</param>
        /// <param name="textStyle">The style of the text.</param>
        public LabelContent(string label, IStyle textStyle)
        {
            Label = label;
            FontStyle = textStyle;
        }

        /// <summary>
        /// Gets the text of the label.
        /// </summary>
        public string Label
        {
            get => _label;
            private set => _label = value;
        }

        /// <summary>
        /// Gets the style for the text of the label.
        /// </summary>
        public IStyle FontStyle
        {
            get => _fontStyle;
            private set => _fontStyle = value;
        }

        /// <summary>
        /// Padding is built from a tenth of the ToTwips value of the font size, so a value of 120
        /// gives EdgeInsets(12). Measure adds this padding and Render removes it, so the space
        /// reserved for the text and the space it is drawn into stay equal.
        /// </summary>
        private static EdgeInsets GetPadding(IStyle style)
        {
            float pt = style.FontSize.ToTwips();
            return new EdgeInsets(pt / 10);
        }

        /// <summary>
        /// Measure and Render both call this, so the text is measured with the same alignment and
        /// trimming used to draw it. Text that does not fit the drawing rectangle is cut with an
        /// ellipsis.
        /// </summary>
        private static void ApplyStringFormat(Drawing.StringFormatEx stringFormat)
        {
            stringFormat.Alignment = Drawing.StringAlignmentEx.Near;
            stringFormat.LineAlignment = Drawing.StringLineAlignmentEx.Center;
            stringFormat.Trimming = Drawing.StringTrimmingEx.EllipsisCharacter;
        }

        public SizeF Measure(
            Drawing.ITextMetricsProvider textMetricsProvider,
            Drawing.IDrawingCanvas drawingCanvas,
            SizeF constraint)
        {
            Drawing.StringFormatEx navigationDisplayStringFormat = new Drawing.StringFormatEx();
            ApplyStringFormat(navigationDisplayStringFormat);

            var consumedSize = StyleTextExtensions.MeasureString(FontStyle, textMetricsProvider, Label, navigationDisplayStringFormat);
            // The measured text is rounded up to whole units before the padding is added: 37.2 x
            // 11.5 becomes 38 x 12. The caller LayoutCell.Measure clamps the returned size to its
            // own constraint.
            int approxWidth = (int)Math.Ceiling(consumedSize.Width);
            int approxHeight = (int)Math.Ceiling(consumedSize.Height);

            EdgeInsets padding = GetPadding(FontStyle);
            return new SizeF(approxWidth + padding.Width, approxHeight + padding.Height);
        }

        public void Render(GrapeCity.ActiveReports.Rendering.Components.Map.IMapRenderDevice device, RectangleF bounds)
        {
            Drawing.IDrawingCanvas canvas = device.Canvas;
            // The padding that Measure added is taken off again here. The rectangle is offset by
            // the left and top insets and shrunk by the padding width and height.
            EdgeInsets padding = GetPadding(FontStyle);
            RectangleF rect = new RectangleF(
                bounds.X + padding.Left,
                bounds.Y + padding.Top,
                bounds.Width - padding.Width,
                bounds.Height - padding.Height);

            // The brush takes the FontStyle colour and is disposed as soon as the string is drawn.
            using(Drawing.BrushEx brush = canvas.CreateSolidBrush(FontStyle.Color.ToColor()))
            {
                Drawing.StringFormatEx stringFormat = new Drawing.StringFormatEx();
                ApplyStringFormat(stringFormat);

                canvas.DrawString(Label, StyleTextExtensions.CreateFontInfo(FontStyle), brush, rect, stringFormat);
            }
        }
    }
    #endregion
}
