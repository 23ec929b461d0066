/*
 * Records a GraphicsPageView into an in-memory EMF+ metafile on the first Render and replays that
 * metafile onto the target graphics on each later call, keeping the page as vector drawing rather
 * than pixels. Size and Orientation pass through from the wrapped view. AsCachable returns the
 * instance itself, and Dispose releases the metafile so the next Render records it again.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Point = System.Drawing.Point;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class MetafilePageView: CachedPageView, IGraphicsRenderer, IOrientedPageView
    {
        private readonly GraphicsPageView _view;

        /// <summary>
        /// Stays null until the first Render and is reset to null by Dispose.
        /// </summary>
        private Image _image;

        public MetafilePageView(GraphicsPageView view) : base(view.Device)
        {
            _view = view;
        }

        public override Size Size
        {
            get
            {
                return _view.Size;
            }
        }

        public override CachedPageView AsCachable(CacheFormat format)
        {
            return this;
        }

        public override void Dispose()
        {
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }
        }

        public void Render(Graphics graphics)
        {
            if (_image == null)
            {
                // A graphics object for a null window handle supplies the screen device context
                // that the metafile uses as its reference device.
                using (var stream = new MemoryStream())
                using (var g = Graphics.FromHwndInternal(System.IntPtr.Zero))
                {
                    // The frame is the page Size scaled by the screen resolution, in pixels: a
                    // page 8.5 by 11 at 96 gives 816 by 1056. EmfPlusOnly records GDI+ records
                    // only.
                    _image = new Metafile(stream, g.GetHdc(), new RectangleF(Point.Empty, Size.Scale(GraphicsUnits.ScreenResolution.X, GraphicsUnits.ScreenResolution.Y).ToSystem()), MetafileFrameUnit.Pixel, EmfType.EmfPlusOnly);
                    using (var ig = Graphics.FromImage(_image))
                    {
                        // These quality settings apply to the recorded drawing: high-quality
                        // compositing and interpolation, no antialiasing of shapes, and
                        // grid-fitted ClearType text.
                        ig.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        ig.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                        ig.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                        ig.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                        _view.Render(ig);
                    }

                    // Pairs the GetHdc call made for the metafile constructor and runs only after
                    // recording is finished.
                    g.ReleaseHdc();
                }
            }

            graphics.DrawImage(_image, Point.Empty);
        }

        public Orientation? Orientation
        {
            get
            {
                return (_view as IOrientedPageView)?.Orientation;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is MetafilePageView view)
            {
                // Equality compares the device, the size and the wrapped view.
                return view.Device == Device && view.Size == Size && view._view.Equals(_view);
            }

            return false;
        }
    }
}
