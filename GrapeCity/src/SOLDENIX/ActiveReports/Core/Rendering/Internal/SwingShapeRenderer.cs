/*
 * Builds the box shapes of a box chart whose series style is a LineBreakStyle. Each box takes its
 * fill from the style's upswing or downswing backdrop, falling back to blue or coral when that
 * backdrop is missing, and takes its outline from the style's line pen. Each shape records its
 * bounds and center and is drawn as a 3D box whose depth equals its width.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class SwingShapeRenderer : BoxChart
    {
        public SwingShapeRenderer() : base(true)
        {
        }

        protected override Drawable CreateBoxShape(RectangleF bounds, TrendRendererBase.Direction direction, SeriesView seriesView, int index)
        {
            var style = seriesView.Style as LineBreakStyle;
            BackdropElement backdrop;
            var fill = new BackdropFill();
            // Only Downtrend picks the downswing backdrop, and every other direction is treated as
            // an upswing.
            if (direction == TrendRendererBase.Direction.Downtrend)
            {
                backdrop = style.BoxDownswingBackdrop;
                if (backdrop == null)
                    fill.Color = Color.Coral;
                else
                    fill = backdrop.GraphicsBackdrop;
            }
            else
            {
                backdrop = style.BoxUpswingBackdrop;
                if (backdrop == null)
                    fill.Color = Color.Blue;
                else
                    fill = backdrop.GraphicsBackdrop;
            }
            // The chosen fill, whether the default color or the style's backdrop, is fitted to
            // this box's bounds before the shape is built.
            fill.FitToRectangle(bounds);
            return new SwingShape(bounds, index, seriesView)
            {
                FillStyle = fill,
                LineStyle = style.Line,
            };
        }

        private sealed class SwingShape : Drawable, TrendRendererBase.ICenteredItem
        {
            private RectangleF _bounds;

            private PointF _center;

            private Pen2 _lineStyle;

            private BackdropFill _fillStyle;

            public BackdropFill FillStyle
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

            public PointF Center
            {
                get
                {
                    return _center;
                }
            }

            public SwingShape(RectangleF bounds, int index, SeriesView seriesView) : base(index, seriesView.ControlMouseHandler)
            {
                _bounds = bounds;
                // The center is the midpoint of the bounds: bounds at (10, 20) sized 40 by 60 give
                // (30, 50). It is computed once here.
                _center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
            }

            protected override void RenderContent(Viewport3D viewport)
            {
                var cylinder = new Box3D(_lineStyle, _fillStyle, _bounds);
                // Depth equals the box width and the box is offset along Z by half of it, so a
                // width of 40 gives depth 40 and a Z offset of 20.
                cylinder.Depth = _bounds.Width;
                cylinder.OffsetZ = _bounds.Width / 2f;
                viewport.Draw(cylinder);
            }
        }
    }
}
