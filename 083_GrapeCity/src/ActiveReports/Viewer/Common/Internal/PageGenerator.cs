/*
 * Wraps a page that draws itself onto a Graphics and caches that drawing, either as a bitmap at a
 * given resolution or as an EMF+ metafile sized to the screen resolution. Each wrapper builds its
 * image lazily on the first Render call and redraws the cached image on later calls. Dispose frees
 * the image and sets the field back to null, so a later Render would build it again. Size and
 * Orientation come from the wrapped page, and Equals compares the device, the size and the wrapped
 * page.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using Point = System.Drawing.Point;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Caches the wrapped page as a raster image whose pixel size is the page size multiplied by
    /// the resolution.
    /// </summary>
    internal class BitmapCachedPageView : CachedPageView, IGraphicsRenderer, IOrientedPageView
    {
        private readonly GraphicsPageView _originalPage;
        /// <summary>
        /// Horizontal and vertical scale from page units to bitmap pixels, kept separate so the two
        /// axes may differ.
        /// </summary>
        private readonly PointF _resolution;
        /// <summary>
        /// Null until the first Render and again after Dispose.
        /// </summary>
        private Image? _cachedImage;

        public BitmapCachedPageView(GraphicsPageView source, PointF resolution) : base(source.Device)
        {
            _originalPage = source;
            _resolution = resolution;
        }

        public override Size Size => _originalPage.Size;

        /// <summary>
        /// Already cached, so the same instance is returned whatever format is asked for.
        /// </summary>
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
            if (_cachedImage is null)
            {
                // Ceiling rounds partial pixels up so the page edge is not cut off: a width of
                // 8.27 at resolution 96 gives 793.92, stored as 794.
                _cachedImage = new Bitmap(
                    (int)System.Math.Ceiling(Size.Width * _resolution.X),
                    (int)System.Math.Ceiling(Size.Height * _resolution.Y));

                using (var g = Graphics.FromImage(_cachedImage))
                {
                    ((IGraphicsRenderer)_originalPage).Render(g);
                }
            }

            // Drawn unscaled at the origin, so the caller's transform decides where the bitmap
            // lands.
            graphics.DrawImageUnscaled(_cachedImage, 0, 0);
        }

        public GrapeCity.Viewer.Common.Model.PageSetup.Orientation? Orientation
        {
            get
            {
                // Orientation is passed through only when the wrapped page reports one, and is
                // null otherwise.
                if (_originalPage is IOrientedPageView p)
                {
                    return p.Orientation;
                }

                return null;
            }
        }

        public override bool Equals(object? obj)
        {
            if (obj is BitmapCachedPageView r)
            {
                if (r.Device == Device)
                {
                    // Resolution is part of equality because the same page cached at two
                    // resolutions gives different bitmaps.
                    if (r.Size == Size && r._resolution == _resolution)
                    {
                        return r._originalPage.Equals(_originalPage);
                    }
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            // A constant hash puts every instance in the same bucket, so hashed lookups rely on
            // Equals alone.
            return 0;
        }
    }

    /// <summary>
    /// Caches the wrapped page as a vector metafile, which scales when drawn instead of being fixed
    /// to one pixel grid.
    /// </summary>
    internal class MetafileCachedPageView : CachedPageView, IGraphicsRenderer, IOrientedPageView
    {
        private readonly GraphicsPageView _view;
        private Image? _image;

        public MetafileCachedPageView(GraphicsPageView view) : base(view.Device)
        {
            _view = view;
        }

        public override Size Size => _view.Size;

        public override CachedPageView AsCachable(CacheFormat format)
        {
            return this;
        }

        public override void Dispose()
        {
            if (_image is not null)
            {
                _image.Dispose();
                _image = null;
            }
        }

        public void Render(Graphics graphics)
        {
            if (_image is null)
            {
                using (var ms = new MemoryStream())
                {
                    // A Graphics for a null window handle supplies the reference device context
                    // the Metafile constructor needs; its HDC is released once recording is
                    // finished.
                    using (var g = Graphics.FromHwndInternal(IntPtr.Zero))
                    {
                        var hdc = g.GetHdc();
                        // The frame rectangle is the page size scaled by the screen resolution and
                        // given in pixels, and only EMF+ records are written.
                        _image = new Metafile(ms, hdc, new RectangleF(PointF.Empty, Size.Scale(PrintUnits.ScreenResolution.X, PrintUnits.ScreenResolution.Y).ToSystem()), MetafileFrameUnit.Pixel, EmfType.EmfPlusOnly);

                        using (var g2 = Graphics.FromImage(_image))
                        {
                            // These settings are recorded into the metafile and apply to the
                            // wrapped page's drawing calls.
                            g2.CompositingQuality = CompositingQuality.HighQuality;
                            g2.InterpolationMode = InterpolationMode.High;
                            g2.SmoothingMode = SmoothingMode.None;
                            g2.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                            ((IGraphicsRenderer)_view).Render(g2);
                        }

                        g.ReleaseHdc();
                    }
                }
            }
            graphics.DrawImage(_image, Point.Empty);
        }

        public GrapeCity.Viewer.Common.Model.PageSetup.Orientation? Orientation
        {
            get
            {
                if (_view is IOrientedPageView p)
                {
                    return p.Orientation;
                }

                return null;
            }
        }

        public override bool Equals(object? obj)
        {
            if (obj is MetafileCachedPageView r)
            {
                if (r.Device == Device)
                {
                    // Unlike the bitmap cache, no resolution is stored here, so only the device,
                    // the size and the wrapped view are compared.
                    if (r.Size == Size)
                    {
                        return r._view.Equals(_view);
                    }
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
