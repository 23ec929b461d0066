/*
 * A cached page view that rasterizes a GraphicsPageView into a bitmap at a fixed resolution on the
 * first Render and draws that same bitmap on every later call. Size and Orientation come straight
 * from the source page. AsCachable returns the instance itself, and Dispose frees the bitmap so
 * that a later Render would create it again.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class BitmapPageView: CachedPageView, IGraphicsRenderer, IOrientedPageView
    {
        private readonly GraphicsPageView _originalPage;
        /// <summary>
        /// Multiplied by the page Size to give the bitmap's pixel dimensions, and also set as its
        /// DPI.
        /// </summary>
        private readonly PointF _resolution;

        private Image _cachedImage;

        public BitmapPageView(GraphicsPageView source, PointF resolution): base(source.Device)
        {
            _originalPage = source;
            _resolution = resolution;
        }

        public override Size Size
        {
            get
            {
                return _originalPage.Size;
            }
        }

        public override CachedPageView AsCachable(CacheFormat format)
        {
            return this;
        }

        public override void Dispose()
        {
            _cachedImage?.Dispose();
            _cachedImage = null;
        }

        public void Render(Graphics graphics)
        {
            if (_cachedImage == null)
            {
                // Ceiling keeps a fractional edge from being cut off: a width of 8.27 at 96 gives
                // 793.92, rounded up to 794 pixels.
                _cachedImage = new Bitmap((int)System.Math.Ceiling(Size.Width * _resolution.X), (int)System.Math.Ceiling(Size.Height * _resolution.Y));
                ((Bitmap)_cachedImage).SetResolution(_resolution.X, _resolution.Y);
                using (var g = Graphics.FromImage(_cachedImage))
                {
                    _originalPage.Render(g);
                }
            }

            graphics.DrawImageUnscaled(_cachedImage, 0, 0);
        }

        public Orientation? Orientation
        {
            get
            {
                return (_originalPage as IOrientedPageView)?.Orientation;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is BitmapPageView view)
            {
                // Two views are equal only when they share the device, size, resolution and an
                // equal source page.
                return view.Device == Device && view.Size == Size && view._resolution == _resolution && view._originalPage.Equals(_originalPage);
            }

            return false;
        }
    }
}
