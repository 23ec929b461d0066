using System;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// Provides information about a delayed text render.
    /// </summary>
    public class DelayedTextInfo
    {
        /// <summary>
        /// Text is computed on each read of the Text property, not when the object is built, so it
        /// reflects the state at render time.
        /// </summary>
        private readonly Func<string> _textFn;

        internal DelayedTextInfo(
            FontInfo font,
            BrushEx brush,
            System.Drawing.RectangleF layoutRectangle,
            StringFormatEx format,
            ITextItem textBox,
            Func<string> textFn)
        {
            Font = font;
            Brush = brush;
            LayoutRectangle = layoutRectangle;
            Format = format;
            TextBox = textBox;
            _textFn = textFn;
        }

        /// <summary>
        /// Gets the text font.
        /// </summary>
        public FontInfo Font { get; }

        /// <summary>
        /// Gets the text brush.
        /// </summary>
        public BrushEx Brush { get; }

        /// <summary>
        /// Gets the layout rectangle.
        /// </summary>
        public System.Drawing.RectangleF LayoutRectangle { get; }

        /// <summary>
        /// Gets the text string format.
        /// </summary>
        public StringFormatEx Format { get; }

        /// <summary>
        /// Gets the text item.
        /// </summary>
        public ITextItem TextBox { get; }

        /// <summary>
        /// Gets the text string.
        /// </summary>
        public string Text => _textFn();
    }
}
