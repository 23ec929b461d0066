/*
 * Wraps a base document renderer so that graphics pages are shown in WPF as cached raster images.
 * RenderPage passes NullRenderer output and non-graphics pages through, and wraps each
 * GraphicsPageView in a BitmapPageView that delegates size, orientation and drawing to the
 * original page. CreateImage returns an empty Canvas at once and, when the view type matches the
 * multipage flag, fills it with the rendered bitmap on the current dispatcher: immediately when
 * loading is done, at background priority otherwise. GetImage draws the page through GDI into a
 * memory bitmap, re-encodes it as PNG and caches the result by scale. Unwrap recovers the original
 * page.
 */
using System;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Point = GrapeCity.Viewer.Common.Point;
using Image = System.Drawing.Image;
using Graphics = System.Drawing.Graphics;
using MethodInvoker = System.Windows.Forms.MethodInvoker;
using Size = GrapeCity.Viewer.Common.Size;
using System.IO;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    internal class GraphicalRenderer : IDocumentRenderer
    {
        private readonly IDocumentRenderer _baseRenderer;
        private readonly Func<ViewType> _getCurrentViewType;
        /// <summary>
        /// Both getters are handed to each BitmapPageView and read when an image is created, not
        /// when the page is rendered.
        /// </summary>
        private readonly Func<LoadState> _getCurrentLoadState;

        public GraphicalRenderer(IDocumentRenderer baseRenderer, Func<ViewType> getCurrentViewType, Func<LoadState> getCurrentLoadState)
        {
            if (baseRenderer == null)
            {
                throw new ArgumentNullException(nameof(baseRenderer));
            }

            _baseRenderer = baseRenderer;
            _getCurrentViewType = getCurrentViewType;
            _getCurrentLoadState = getCurrentLoadState;
        }

        public PageView RenderPage(int index)
        {
            PageView pageView = _baseRenderer.RenderPage(index);

            // Pages from a NullRenderer are returned as they are, even if they are graphics pages.
            if (_baseRenderer is NullRenderer)
            {
                return pageView;
            }

            var view = pageView as GraphicsPageView;
            if (view == null)
            {
                return pageView;
            }

            return CreatePageView(view, index);
        }

        private PageView CreatePageView(GraphicsPageView view, int index)
        {
            // Screen DPI is used for both axes of the resolution.
            return new BitmapPageView(view, new Point(RenderGlobals.ScreenDpi, RenderGlobals.ScreenDpi),
                 _getCurrentViewType, _getCurrentLoadState);
        }

        public static PageView Unwrap(PageView pageView)
        {
            var imageSource = pageView as IBitmapImageSource;

            // Pages that are not wrappers are returned unchanged, so Unwrap can be called on any
            // page.
            if (imageSource == null)
            {
                return pageView;
            }

            return imageSource.OriginalPage;
        }

        public interface IBitmapImageSource
        {
            System.Windows.UIElement CreateImage(PageViewerRenderContext context, double zoom, bool multipage, Action<Exception> errorHandling);

            GraphicsPageView OriginalPage { get; }
        }

        private class BitmapPageView : GraphicsPageView, IOrientedPageView, IBitmapImageSource, IGraphicsRenderer, IGcGraphicsRenderer
        {
            /// <summary>
            /// Pixel count above which GetImage shrinks the bitmap; 10,000,000 pixels is about 3162
            /// by 3162.
            /// </summary>
            private const int LargeBitmapSize = 10000000;
            private readonly GraphicsPageView _originalPage;
            private readonly Point _resolution;
            private readonly Func<ViewType> _getCurrentViewType;
            private readonly Func<LoadState> _getCurrentLoadState;
            /// <summary>
            /// _lastScale and _source form a one-entry cache; GetImage reuses _source only for the
            /// same scale.
            /// </summary>
            private double _lastScale;
            private System.Windows.Media.Imaging.BitmapSource _source;
            /// <summary>
            /// Stored in the render context before a render is scheduled; the delayed render checks
            /// it before drawing.
            /// </summary>
            private readonly Guid _guid;

            public BitmapPageView(GraphicsPageView source, Point resolution,
                Func<ViewType> getCurrentViewType, Func<LoadState> getCurrentLoadState)
                : base(source.Device)
            {
                _originalPage = source;
                _resolution = resolution;
                _getCurrentViewType = getCurrentViewType;
                _getCurrentLoadState = getCurrentLoadState;
                _guid = Guid.NewGuid();
            }

            /// <summary>
            /// Equality compares device, size, resolution and the original page but not _guid, so
            /// two wrappers of the same page are equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                var bpw = obj as BitmapPageView;
                return bpw != null
                       && (bpw.Device == Device)
                       && (bpw.Size == Size)
                       && (bpw._resolution == _resolution)
                       && (bpw._originalPage.Equals(_originalPage));
            }

            /// <summary>
            /// A constant hash keeps equal wrappers hashing alike; hashed collections then rely
            /// entirely on Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return 0;
            }

            public GraphicsPageView OriginalPage
            {
                get { return _originalPage; }
            }

            public override Size Size
            {
                get { return _originalPage.Size; }
            }

            public System.Windows.UIElement CreateImage(PageViewerRenderContext context, double zoom, bool multipage, Action<Exception> errorHandling)
            {
                // scale converts device pixels to WPF's 96-per-inch units, and imageScale is the
                // drawing scale passed to GetImage. At 144 DPI, zoom 1 and resolution 144, a page
                // width of 8.5 gives 1224 pixels, a canvas 816 units wide and an imageScale of 1.
                float scale = RenderGlobals.ScreenDpi / 96f;
                float imageScale = (float)(_resolution.X * zoom / RenderGlobals.ScreenDpi);
                var size = new Size(Math.Floor(Size.Width * _resolution.X * zoom), Math.Floor(Size.Height * _resolution.Y * zoom));

                var container = new System.Windows.Controls.Canvas
                {
                    Width = size.Width / scale,
                    Height = size.Height / scale,
                };

                // Draws only while the context still reports this view's guid as stored, then adds
                // the image to the canvas that was already returned.
                void RenderPage(Guid guid)
                {
                    if (!context.IsStoredViewGuid(guid))
                    { return; }
                    var image = new System.Windows.Controls.Image
                    {
                        SnapsToDevicePixels = true,
                        Width = size.Width / scale,
                        Height = size.Height / scale,
                        Source = GetImage(imageScale, size)
                    };
                    container.Children.Add(image);
                }

                context.StoreViewGuid(_guid);

                // Rendering is scheduled only when a multipage request meets a non-single-page
                // view, or a single-page request meets SinglePage; otherwise the canvas stays
                // empty.
                bool isSelectionMode = (_getCurrentViewType() != ViewType.SinglePage) == multipage;

                if (isSelectionMode)
                {
                    // Once loading is finished, the render runs synchronously at Send priority;
                    // while loading, it is queued at Background priority and the empty canvas is
                    // returned first.
                    Action<Delegate> runOnUIThread = _getCurrentLoadState() == LoadState.Loaded
                        ? new Action<Delegate>(d => System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, d))
                        : d => System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, d);

                    runOnUIThread(new MethodInvoker(() =>
                    {
                        try
                        {
                            RenderPage(_guid);
                        }
                        catch (Exception ex)
                        {
                            // Drawing exceptions go to the caller's handler, or are dropped when
                            // none is given.
                            errorHandling?.Invoke(ex);
                        }
                    }));
                }

                return container;
            }

            [DllImport("user32.dll")]
            private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

            [System.Security.SecuritySafeCritical]
            private System.Windows.Media.Imaging.BitmapSource GetImage(float scale, Size pixelSize)
            {
                // The cache key is the scale alone, compared within double.Epsilon.
                if (_source != null && Math.Abs(_lastScale - scale) < double.Epsilon)
                {
                    return _source;
                }
                _lastScale = scale;

                int width = (int)pixelSize.Width;
                int height = (int)pixelSize.Height;
                // A zero-sized page yields an empty BitmapImage, which is not cached.
                if (width == 0 || height == 0)
                { return new System.Windows.Media.Imaging.BitmapImage(); }
                // Shrinks each side by the square root of the area ratio. For example, 5000x4000
                // gives a ratio of 2, so the bitmap becomes 3536x2829 with the scale over 1.414.
                float bitmapRatio = ((float)width) * height / LargeBitmapSize;
                if (bitmapRatio > 1)
                {
                    // A full collection runs before the large bitmap is allocated.
                    GC.Collect();
                    bitmapRatio = (float)Math.Sqrt(bitmapRatio);
                    width = (int)Math.Ceiling((width / bitmapRatio));
                    height = (int)Math.Ceiling((height / bitmapRatio));
                    // The drawing scale shrinks by the same factor, so the whole page still fits
                    // the smaller bitmap.
                    scale /= bitmapRatio;
                }

                IntPtr hdc = IntPtr.Zero;
                IntPtr hFile = IntPtr.Zero;
                IntPtr hMem = IntPtr.Zero;
                IntPtr old = IntPtr.Zero;
                Image bitmap = null;

                try
                {
                    // The bitmap is made compatible with the screen DC and drawn through a memory
                    // DC that has it selected.
                    hdc = NativeMethods.GetWindowDC(IntPtr.Zero);
                    hFile = NativeMethods.CreateCompatibleBitmap(hdc, width, height);
                    hMem = NativeMethods.CreateCompatibleDC(hdc);
                    old = NativeMethods.SelectObject(hMem, hFile);

                    using (Graphics g = Graphics.FromHdc(hMem))
                    {
                        // White fill gives an opaque background before the page is drawn at the
                        // scale.
                        g.FillRectangle(System.Drawing.Brushes.White, 0, 0, width, height);
                        g.ScaleTransform(scale, scale);
                        ((IGraphicsRenderer)_originalPage).Render(g);
                    }

                    // FromHbitmap makes a managed image from the GDI bitmap, so the handle can
                    // still be deleted in finally.
                    bitmap = Image.FromHbitmap(hFile);
                }
                finally
                {
                    // Cleanup runs in reverse order of creation, restoring the memory DC's
                    // previous object before deleting it, and frees each handle only if it was
                    // created.
                    if (hMem != IntPtr.Zero && old != IntPtr.Zero)
                    {
                        NativeMethods.SelectObject(hMem, old);
                    }

                    if (hMem != IntPtr.Zero)
                    {
                        NativeMethods.DeleteDC(hMem);
                    }

                    if (hFile != IntPtr.Zero)
                    {
                        NativeMethods.DeleteObject(hFile);
                    }

                    if (hdc != IntPtr.Zero)
                    {
                        ReleaseDC(IntPtr.Zero, hdc);
                    }
                }

                var memoryStream = new MemoryStream();
                if (bitmap != null)
                {
                    bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                    bitmap.Dispose();
                }
                // Rewinds the stream so BitmapFrame.Create decodes the PNG from its start; the
                // frame is cached in _source.
                memoryStream.Position = 0;
                return _source = System.Windows.Media.Imaging.BitmapFrame.Create(memoryStream);
            }

            /// <summary>
            /// Null when the original page does not report an orientation.
            /// </summary>
            public GrapeCity.Viewer.Common.Model.PageSetup.Orientation? Orientation => (_originalPage as IOrientedPageView)?.Orientation;

            public void Render(Graphics graphics)
            {
                ((IGraphicsRenderer)_originalPage).Render(graphics);
            }

            /// <summary>
            /// Does nothing when the original page cannot render to GcGraphics.
            /// </summary>
            public void Render(GcGraphics graphics, IImageConverterService imageConverter)
            {
                if (_originalPage is IGcGraphicsRenderer r)
                {
                    r.Render(graphics, imageConverter);
                }
            }
        }
    }
}
