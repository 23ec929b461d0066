namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Components.Map;
    using GrapeCity.ActiveReports.Rendering.Tools;

    #region Internal classes

    /// <summary>
    /// Represents a layout container that stacks children elements horizontally.
    /// </summary>
    internal sealed class LayoutItem
    {
        private readonly IItemCollection<LayoutCell> _cells; // Cells
        private string _backcolor; // Backcolor
        private bool _isHidden; // IsHidden
        private RectangleF _arrangedBounds; // ArrangedBounds

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutItem"/> class.
        /// </summary>
        /// <param name="cells">The elements contained within this panel.</param>
        /// <exception cref="ArgumentNullException">Has to contain some elements or be non-null.</exception>
        public LayoutItem(IEnumerable<LayoutCell> cells)
        {
            if (cells == null)
            {
                throw new ArgumentNullException(nameof(cells));
            }

            // The cells are copied into an item collection once, so later changes to the source
            // sequence do not reach this item.
            _cells = cells.ToItemCollection();
        }

        /// <summary>
        /// Gets the elements contained within this panel.
        /// </summary>
        public IItemCollection<LayoutCell> Cells => _cells;

        /// <summary>
        /// Gets or sets a CSS color to use as background color for this container.
        /// </summary>
        public string Backcolor
        {
            get => _backcolor;
            set => _backcolor = value;
        }

        /// <summary>
        /// Returns true if this legend should not be rendered on a map.
        /// </summary>
        public bool IsHidden
        {
            get => _isHidden;
            set => _isHidden = value;
        }

        /// <summary>
        /// Gets the arranged boundaries of this container.
        /// </summary>
        public RectangleF ArrangedBounds
        {
            get => _arrangedBounds;
            private set => _arrangedBounds = value;
        }

        /// <summary>
        /// Gets the size of the layout item required for its further arrangement.
        /// </summary>
        public SizeF MeasuredSize
        {
            // This is recomputed on every read from the cells' last Measure results, so it stays
            // zero until every cell has been measured.
            get
            {
                float w = 0, h = 0;
                foreach (LayoutCell cell in Cells)
                {
                    w += cell.MeasuredSize.Width;
                    h = Math.Max(h, cell.MeasuredSize.Height);
                }

                return new SizeF(w, h);
            }
        }

        /// <summary>
        /// Arranges the children within the specified boundaries.
        /// </summary>
        /// <param name="textMetricsProvider">The object that provides methods for measuring text.</param>
        /// <param name="rectangle">The boundaries to arrange items in.</param>
        public void Arrange(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider textMetricsProvider, RectangleF rectangle)
        {
            // Only the row's bounds are stored. The cells are arranged separately, and this row
            // never positions them itself.
            ArrangedBounds = rectangle;
        }

        public void Render(IMapRenderDevice device)
        {
            // Paint a background if we have any.
            if (!string.IsNullOrEmpty(Backcolor))
            {
                // Backcolor is a CSS colour string converted on every render.
                using (GrapeCity.ActiveReports.Drawing.BrushEx brush = device.Canvas.CreateSolidBrush(Backcolor.ToColor()))
                {
                    device.Canvas.FillRectangle(brush, ArrangedBounds);
                }
            }

            foreach (LayoutCell cell in Cells)
            {
                // Each cell draws at its own arranged bounds, which are independent of this row's
                // bounds.
                cell.Render(device);
            }
        }
    }
    #endregion
}
