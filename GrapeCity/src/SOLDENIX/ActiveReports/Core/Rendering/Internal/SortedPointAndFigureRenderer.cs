/*
 * Point-and-figure renderer that sorts its boxes before drawing and renders each box as a 3D
 * block; the file also defines a line renderer that requests clipping.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class SortedPointAndFigureRenderer : PointAndFigureRenderer
    {
        public SortedPointAndFigureRenderer() : base()
        {
            // Setting symmetric makes DrawBoxes sort its boxes with ObserverXComparer.
            this.symmetric = true;        }

        protected override Drawable CreateBox(RectangleF bounds, TrendRendererBase.Direction dir, PointAndFigureStyle style)
        {
            BackdropFill fillStyle = (dir == TrendRendererBase.Direction.Downtrend ? style.BoxDownswingBackdrop : style.BoxUpswingBackdrop);
            if (fillStyle == null)
            {
                fillStyle = dir == TrendRendererBase.Direction.Downtrend ? new BackdropFill(Color.Coral) : new BackdropFill(Color.Blue);
            }
            // CenteredBox implements ICenteredItem, which that comparer requires.
            return new CenteredBox(style.Line, fillStyle, bounds);
        }

        private class CenteredBox : Drawable, TrendRendererBase.ICenteredItem
        {
            private Drawable region3D;
            private PointF center;

            public CenteredBox(Pen2 style, BackdropFill backdrop, RectangleF bounds)
            {
                Box3D r3D = new Box3D(style, backdrop, bounds);
                // Depth equals the box width and is offset by half of it, so the block is as deep
                // as it is wide.
                r3D.Depth = bounds.Width;
                r3D.OffsetZ = bounds.Width / 2;
                region3D = r3D;
                this.center = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            }


            protected override void RenderContent(Viewport3D graphics)
            {
                graphics.Draw(this.region3D);
            }

            public PointF Center => this.center;
        }
    }

    internal sealed class ClippedRenderer : LineRendererBase
    {
        /// <summary>
        /// Only changes ClippingRequired to true.
        /// </summary>
        public override bool ClippingRequired => true;
    }
}
