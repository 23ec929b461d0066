/*
 * Builds the 3D box drawn for each swing of a trend series. CreateSwingItem picks a fill by swing
 * direction and falls back to a fixed color when the style defines no backdrop. It then fits that
 * fill to the item's area and wraps it, with the style's line pen, in a SwingBackdropItem. That
 * item later draws itself as a Box3D through whatever renderer it is handed. It also exposes the
 * midpoint of its rectangle through TrendSeriesBase.ICenteredItem.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class SwingBackdropRenderer : ItemRendererBase
    {
        public SwingBackdropRenderer() : base(true)
        {
        }

        /// <summary>
        /// Only Downtrend selects the downswing backdrop; every other direction value takes the
        /// upswing branch. The series style is read as LineBreakStyle, and its Line pen becomes the
        /// box outline.
        /// </summary>
        protected override ChartDrawable CreateSwingItem(
        System.Drawing.RectangleF area, TrendSeriesBase.Direction direction, ChartSeries2 sparklineView, int itemIndex)
        {
            var sparklineStyle = sparklineView.Style as LineBreakStyle;
            Backdrop2 backdrop;
            var fillStyle = new ChartBackdrop();
            if (direction == TrendSeriesBase.Direction.Downtrend)
            {
                backdrop = sparklineStyle.BoxDownswingBackdrop;
                // When the style has no backdrop, the freshly created ChartBackdrop stays in use
                // with only its color set: Coral for a downswing, Blue for an upswing.
                if (backdrop == null)
                    fillStyle.Color = System.Drawing.Color.Coral;
                else
                    fillStyle = backdrop.GraphicsBackdrop;
            }
            else
            {
                backdrop = sparklineStyle.BoxUpswingBackdrop;
                if (backdrop == null)
                    fillStyle.Color = System.Drawing.Color.Blue;
                else
                    fillStyle = backdrop.GraphicsBackdrop;
            }
            // Fitting comes after the choice, so both the default and the style backdrop are sized
            // to this item's area.
            fillStyle.FitToRectangle(area);
            return new SwingBackdropItem(area, itemIndex, sparklineView)
            {
                FillStyle = fillStyle,
                LineStyle = sparklineStyle.Line
            };
        }

        private sealed class SwingBackdropItem : ChartDrawable, TrendSeriesBase.ICenteredItem
        {
            private System.Drawing.RectangleF _bounds;
            private System.Drawing.PointF _center;
            private Pen2 _lineStyle;
            private ChartBackdrop _fillStyle;

            public ChartBackdrop FillStyle
            {
                get
                {
                    return _fillStyle;
                }

                set
                {
                    _fillStyle = value;
                }
            }

            public Pen2 LineStyle
            {
                get
                {
                    return _lineStyle;
                }

                set
                {
                    _lineStyle = value;
                }
            }

            public System.Drawing.PointF Center
            {
                get
                {
                    return _center;
                }
            }

            public SwingBackdropItem(System.Drawing.RectangleF bounds, int itemIndex, ChartSeries2 sv) : base(itemIndex, sv.ControlMouseHandler)
            {
                _bounds = bounds;
                // Center is the rectangle midpoint, e.g. bounds (10, 20, 30, 40) give (25, 40).
                _center = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
            }

            protected override void DrawContent(Graphics3DBase renderer)
            {
                // The box depth equals the rectangle width and is shifted by half of it along Z,
                // so a 30-wide item is 30 deep with OffsetZ 15.
                var barBox = new Box3D(_lineStyle, _fillStyle, _bounds)
                {
                    Depth = _bounds.Width,
                    OffsetZ = _bounds.Width / 2
                };

                renderer.Draw(barBox);
            }
        }
    }
}
