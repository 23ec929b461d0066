namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Drawing;
    using GrapeCity.ActiveReports.Rendering.Components.Map;

    #region Internal classes

    /// <summary>
    /// Wraps one legend element with padding and keeps the size and bounds it was given, so padding
    /// is handled here and not by the element itself.
    /// </summary>
    internal sealed class LayoutCell
    {
        private IMapTextElement _item; // Item
        private EdgeInsets _padding; // Padding
        private SizeF _measuredSize; // MeasuredSize
        private RectangleF _arrangedBounds; // ArrangedBounds

        public LayoutCell(IMapTextElement item) : this(item, default(EdgeInsets)) { }

        public LayoutCell(IMapTextElement item, EdgeInsets padding)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            Item = item;
            Padding = padding;
        }

        /// <summary>
        /// Gets the element being laid out.
        /// </summary>
        public IMapTextElement Item
        {
            get => _item;
            private set => _item = value;
        }

        /// <summary>
        /// Gets the padding around the element being laid out.
        /// </summary>
        public EdgeInsets Padding
        {
            get => _padding;
            private set => _padding = value;
        }

        /// <summary>
        /// Gets the size of the element including its <see cref="Padding"/>.
        /// </summary>
        public SizeF MeasuredSize
        {
            get => _measuredSize;
            private set => _measuredSize = value;
        }

        /// <summary>
        /// Gets the final position (including padding) of the element within the area computed by legend layout.
        /// </summary>
        public RectangleF ArrangedBounds
        {
            get => _arrangedBounds;
            private set => _arrangedBounds = value;
        }

        /// <summary>
        /// Measures the size of the layout item at the specified context.
        /// </summary>
        /// <param name="textMetricsProvider">The object that provides methods for measuring text.</param>
        /// <param name="drawingCanvas">The device context where the layout is being done.</param>
        /// <param name="constraint">The content boundaries that the element should adjust to.</param>
        public SizeF Measure(
            GrapeCity.ActiveReports.Drawing.ITextMetricsProvider textMetricsProvider,
            GrapeCity.ActiveReports.Drawing.IDrawingCanvas drawingCanvas,
            SizeF constraint)
        {
            // The element is measured inside the constraint minus padding, clamped at zero so a
            // constraint narrower than the padding never passes a negative size down.
            var size = Item.Measure(
                textMetricsProvider,
                drawingCanvas,
                new SizeF(Math.Max(constraint.Width - Padding.Width, 0), Math.Max(constraint.Height - Padding.Height, 0)));
            // Padding is added back and the result capped at the constraint. Example: element 100
            // wide, padding 10, constraint 90 gives min(110, 90) = 90.
            var measuredSize = new SizeF(Math.Min(size.Width + Padding.Width, constraint.Width), Math.Min(size.Height + Padding.Height, constraint.Height));
            MeasuredSize = measuredSize;
            return measuredSize;
        }

        /// <summary>
        /// Arranges the element within the specified boundaries.
        /// </summary>
        /// <param name="textMetricsProvider">The object that provides methods for measuring text.</param>
        /// <param name="rectangle">The bounds of the element.</param>
        public void Arrange(
            GrapeCity.ActiveReports.Drawing.ITextMetricsProvider textMetricsProvider,
            RectangleF rectangle)
        {
            // This only stores the bounds. Render later takes the padding off them, so the
            // rectangle passed in must include padding.
            ArrangedBounds = rectangle;
        }

        public void Render(IMapRenderDevice device)
        {
            // This removes padding from the arranged bounds, clamped at zero width and height when
            // the bounds are smaller than the padding.
            RectangleF itemBounds = new RectangleF(
                ArrangedBounds.Left + Padding.Left,
                ArrangedBounds.Top + Padding.Top,
                Math.Max(ArrangedBounds.Width - Padding.Width, 0),
                Math.Max(ArrangedBounds.Height - Padding.Height, 0));
            Item.Render(device, itemBounds);
        }
    }
    #endregion
}
