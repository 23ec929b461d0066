/*
 * Wraps pages from another renderer so that each GraphicsPageView appears in WPF as a bitmap drawn
 * at screen DPI. RenderPage asks the base renderer for a page and wraps it in a BitmapPageView,
 * and Unwrap gives back the page inside that wrapper. When a view asks the wrapper for an image,
 * CreateImage returns a sized Canvas at once and fills it later on the current thread's
 * dispatcher. A per-view Guid kept in the shared PageViewerRenderContext guards that later fill.
 * GetImage draws the original page with GDI into a memory DC, encodes it as PNG and caches the
 * result per scale, while drawing to Graphics or GcGraphics goes straight to the original page.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;
using WpfPanel = System.Windows.Controls.Panel;
using SysPoint = System.Drawing.Point;
using WinSize = System.Windows.Size;
using WinForms = System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    using UnsafeNativeMethods = NativeGdi;

    internal class DpiPageRenderer : IDocumentRenderer
    {

        readonly IDocumentRenderer _baseRenderer;
        /// <summary>
        /// Both delegates are passed on to every BitmapPageView and called each time an image is
        /// created, so they report the viewer's state at that moment rather than at construction.
        /// </summary>
        private readonly Func<GrapeCity.Viewer.Common.Model.ViewType> _getCurrentViewType;
        private readonly Func<LoadState> _getCurrentLoadState;

        public DpiPageRenderer(IDocumentRenderer baseRenderer, Func<GrapeCity.Viewer.Common.Model.ViewType> getCurrentViewType,
            Func<LoadState> getCurrentLoadState)
        {
            // Only the base renderer is checked; a null delegate fails later, with a
            // NullReferenceException, when CreateImage calls it.
            if (baseRenderer == null) throw new ArgumentNullException("baseRenderer");
            this._baseRenderer = baseRenderer;
            _getCurrentViewType = getCurrentViewType;
            _getCurrentLoadState = getCurrentLoadState;
        }

        public PageView RenderPage(int index)
        {
            var pageView = _baseRenderer.RenderPage(index);
            // Pages from a NullRenderer pass through untouched, even when they are graphics pages.
            if (_baseRenderer is NullRenderer)
                return pageView;

            var source = pageView as GraphicsPageView;
            // Pages that are not a GraphicsPageView are returned as they are, so callers receive a
            // mix of wrapped and plain views.
            return source == null ? pageView : CreatePageView(source,index);
        }

        private PageView CreatePageView(GraphicsPageView view,int index)
        {
            // Both axes use the screen DPI, so in CreateImage the image scale _resolution.X * zoom
            // / ScreenDpi reduces to the zoom itself; each call makes a new wrapper with a new
            // Guid.
            return new BitmapPageView(view, new GrapeCity.Viewer.Common.Point(ScreenInfo.ScreenDpi, ScreenInfo.ScreenDpi), _getCurrentViewType,_getCurrentLoadState);
        }

        /// <summary>
        /// Reverses the wrapping done in RenderPage: returns the GraphicsPageView behind a bitmap
        /// page, or the argument itself (including null) when it is not one.
        /// </summary>
        public static PageView Unwrap(PageView pageView)
        {
            var bitmapPageView = pageView as IBitmapImageSource;
            if (bitmapPageView == null)
                return pageView;
            return bitmapPageView.OriginalPage;
        }

        /// <summary>
        /// Lets code outside the private class ask for a WPF image of a page and reach the wrapped
        /// page without seeing BitmapPageView itself.
        /// </summary>
        public interface IBitmapImageSource
        {
            UIElement CreateImage(PageViewerRenderContext context, double zoom, bool multipage, Action<Exception> errorHandling);
            GraphicsPageView OriginalPage { get; }
        }

        // non public class to hide public members for scripting
        /// <summary>
        /// This is an IDocumentView created by IBitmapImageSource. This class hides members that will be added
        /// if we expose IDocumentView members to public. (For example, if we override Size property with 'new' modifier, 
        /// then object.Size for scripting will still have initial value because it is bound to PageView implementation.
        /// For now we're need only members defined in IBitmapImageSource
        /// </summary>
        private class BitmapPageView : GraphicsPageView, IOrientedPageView, IBitmapImageSource, IGraphicsRenderer, IGcGraphicsRenderer
        {
            private readonly GraphicsPageView _originalPage;
            private readonly GrapeCity.Viewer.Common.Point _resolution;
            private readonly Func<GrapeCity.Viewer.Common.Model.ViewType> _getCurrentViewType;
            private readonly Func<LoadState> _getCurrentLoadState;

            /// <summary>
            /// Scale and bitmap from the last GetImage call; a later call with the same scale
            /// reuses the bitmap instead of drawing again.
            /// </summary>
            private double _lastScale;
            BitmapSource _source;
            /// <summary>
            /// Identifies this wrapper in PageViewerRenderContext; each instance gets a new one, so
            /// two wrappers of the same page still count as different views there.
            /// </summary>
            readonly Guid _guid;
            
            public BitmapPageView(GraphicsPageView source, GrapeCity.Viewer.Common.Point resolution, Func<GrapeCity.Viewer.Common.Model.ViewType> getCurrentViewType, Func<LoadState> getCurrentLoadState)
                : base(source.Device)
            {
                _originalPage = source;
                _resolution = resolution;
                _getCurrentViewType = getCurrentViewType;
                _getCurrentLoadState = getCurrentLoadState;
                _guid = Guid.NewGuid();
            }

            /// <summary>
            /// Two wrappers are equal when device, size, resolution and wrapped page match; the
            /// Guid and the cached bitmap are ignored, so equal wrappers may hold different caches.
            /// </summary>
            public override bool Equals(object obj)
            {
                var pageView = obj as BitmapPageView;
                if (pageView != null &&
                    pageView.Device == Device &&
                    pageView.Size == Size &&
                    pageView._resolution == _resolution &&
                    pageView._originalPage.Equals(_originalPage))
                    return true;
                
                return false;
            }

            /// <summary>
            /// A constant hash stays consistent with Equals, since equal wrappers always hash
            /// alike; hashed collections then compare with Equals on every lookup.
            /// </summary>
            public override int GetHashCode()
            {
                return 0;
            }
        
            public GraphicsPageView OriginalPage
            {
                get { return _originalPage; }
            }

            /// <summary>
            /// Size comes from the wrapped page, so the size check in Equals compares the original
            /// pages' sizes.
            /// </summary>
            public override GrapeCity.Viewer.Common.Size Size
            {
                get { return _originalPage.Size; }
            }

            /// <summary>
            /// Pixel area above which GetImage shrinks the bitmap; see the worked example there.
            /// </summary>
            private const int LargeBitmapSize = 10000000; 

            /// <summary>
            /// Example: at 144 DPI scale is 1.5; a page 8.5 wide at zoom 1 gives a pixel width of
            /// floor(8.5 * 144 * 1) = 1224 and a canvas width of 1224 / 1.5 = 816 WPF units, which
            /// is 1224 physical pixels on screen. The canvas is returned empty and filled later by
            /// the dispatched call.
            /// </summary>
            public UIElement CreateImage(PageViewerRenderContext context, double zoom, bool multipage, Action<Exception> errorHandling)
            {
                float scale = ScreenInfo.ScreenDpi / 96f;
                float imageScale = (float)(_resolution.X * zoom / ScreenInfo.ScreenDpi);
                var pixelSize = new GrapeCity.Viewer.Common.Size(Math.Floor(Size.Width * _resolution.X * zoom), Math.Floor(Size.Height * _resolution.Y * zoom));
                var canvas = new Canvas() {
                    Width = pixelSize.Width / scale,
                    Height = pixelSize.Height / scale
                };
                // Marks this wrapper as the latest requester on the shared context; if another
                // view stores its Guid before the queued call runs, renderPage sees the mismatch
                // and draws nothing.
                context.StoreViewGuid(_guid);

                Action<Guid> renderPage = guid =>
                {
                    // The check happens when the queued delegate runs, not when it is queued.
                    if (!context.IsStoredViewGuid(guid))
                        return;
                    var image = new System.Windows.Controls.Image
                    {
                        SnapsToDevicePixels = true,
                        Width = pixelSize.Width / scale,
                        Height = pixelSize.Height / scale,
                        Source = GetImage(imageScale, pixelSize),
                    };
                    // The image goes into the canvas that was already returned, so it appears in
                    // place once rendering finishes.
                    canvas.Children.Add(image);
                };

                void AddChildInMainUIThread()
                {
                    try
                    {
                        renderPage(_guid);
                    }
                    catch (Exception ex)
                    {
                        // Errors from GetImage or the image setup go to the handler; with no
                        // handler they are dropped and the canvas stays empty.
                        errorHandling?.Invoke(ex);
                    }
                }

                var viewType = _getCurrentViewType();

                // After loading has completed, Invoke at Send priority on the calling thread's own
                // dispatcher runs the render before CreateImage returns; while loading is still in
                // progress, BeginInvoke at Background priority queues it behind input and layout
                // work.
                Action<Delegate> adding = _getCurrentLoadState() == LoadState.Completed
                    ? d => Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Send, d)
                    : (Action<Delegate>) (d => Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, d));

                // The image is rendered only when the caller's multipage flag matches the view
                // type: true with any type other than SinglePage, false with SinglePage; otherwise
                // the canvas stays empty.
                if ((viewType != GrapeCity.Viewer.Common.Model.ViewType.SinglePage) == multipage)
                    adding(new WinForms.MethodInvoker(AddChildInMainUIThread));

                return canvas;
            }

            [DllImport("user32.dll")]
            private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

            [System.Security.SecuritySafeCritical]  // not SecurityCritical: it is not needed and requires full-trust hosts
            private BitmapSource GetImage(float scale, GrapeCity.Viewer.Common.Size pixelSize)
            {
                // A cache hit needs an existing bitmap and the same requested scale; only the
                // scale is compared, not the pixel size.
                if (_source != null && _lastScale == scale)
                    return _source;

                // The requested scale is recorded before any shrinking below, so the cache key is
                // the caller's value.
                _lastScale = scale;
                int w = (int)pixelSize.Width, h = (int)pixelSize.Height;
                // An empty page yields an empty BitmapImage, which is not stored in _source.
                if (w == 0 || h == 0)
                    return new BitmapImage();
                // on large bitmaps exception is thrown when memory is fragmented, let's tolerate up to memory error
                // while keeping small image sizes intact
                var k = w * (float)h / LargeBitmapSize;
                // Example: 5000 x 4000 pixels gives k = 20,000,000 / 10,000,000 = 2, and its
                // square root 1.414 divides both sides to 3536 x 2829 (about 10 million pixels,
                // same aspect ratio). The draw scale is also divided by 1.414 so the whole page
                // still fits, and the Image control keeps its original size, so the smaller bitmap
                // is stretched to fill it.
                if (k > 1)
                {
                    // Images are sometimes not properly redrawn.
                    // Solved by collecting objects to prevent fragmentation and memory errors
                    GC.Collect();
                    k = (float)Math.Sqrt(k);
                    // fit to a more reasonable area but maintain aspect ratio so that page fits
                    w = (int)Math.Ceiling(w / k);
                    h = (int)Math.Ceiling(h / k);

                    scale /= k;
                }

                // Handles start at zero so the finally block frees only what was actually created.
                IntPtr hDC = IntPtr.Zero, hBitmap = IntPtr.Zero, hDestDC = IntPtr.Zero, hOldPen = IntPtr.Zero;
                System.Drawing.Bitmap bitmap= null;
                MemoryStream imgStream;
                try
                {
                    // A DC for the whole screen serves as the template for a compatible bitmap and
                    // memory DC, so the bitmap has the screen's pixel format.
                    hDC = UnsafeNativeMethods.GetWindowDC(IntPtr.Zero);
                    hBitmap = UnsafeNativeMethods.CreateCompatibleBitmap(hDC, w, h);
                    hDestDC = UnsafeNativeMethods.CreateCompatibleDC(hDC);
                    // Selecting the bitmap into the memory DC makes GDI+ drawing on that DC land
                    // in the bitmap; the previously selected object is kept so it can be put back.
                    hOldPen = UnsafeNativeMethods.SelectObject(hDestDC, hBitmap);
                    using (var graphics = Graphics.FromHdc(hDestDC))
                    {
                        // The white fill comes before ScaleTransform so it covers all w x h device
                        // pixels; only the page drawing is scaled.
                        graphics.FillRectangle(System.Drawing.Brushes.White, 0, 0, w, h);
                        graphics.ScaleTransform(scale, scale);
                        ((IGraphicsRenderer)_originalPage).Render(graphics);
                    }
                    // FromHbitmap copies the pixels into a managed Bitmap, so the GDI bitmap can
                    // be deleted in finally.
                    bitmap = System.Drawing.Bitmap.FromHbitmap(hBitmap);
                }
                finally
                {
                    // memory leak on printing (HDC are not restored/deleted after printing)
                    if (hDestDC != IntPtr.Zero && hOldPen != IntPtr.Zero)
                        UnsafeNativeMethods.SelectObject(hDestDC, hOldPen);
                    // The memory DC is deleted only after its original object is put back, and the
                    // bitmap only after that, since GDI cannot delete a bitmap still selected into
                    // a DC; the screen DC is released last.
                    if (hDestDC != IntPtr.Zero)
                        UnsafeNativeMethods.DeleteDC(hDestDC);
                    if (hBitmap != IntPtr.Zero)
                        UnsafeNativeMethods.DeleteObject(hBitmap);
                    if (hDC != IntPtr.Zero)
                        ReleaseDC(IntPtr.Zero, hDC);
                }
                // The managed bitmap is encoded as PNG in memory and decoded by WPF, which turns
                // the System.Drawing image into a BitmapSource.
                imgStream = new MemoryStream();
                if (bitmap != null)
                {
                    bitmap.Save(imgStream, ImageFormat.Png);
                    bitmap.Dispose();
                }
                // Rewinds the stream so BitmapFrame reads it from the start.
                imgStream.Position = 0;
                // Cached for the next call with the same scale.
                return _source = BitmapFrame.Create(imgStream);
            }

            public GrapeCity.Viewer.Common.Model.PageSetup.Orientation? Orientation
            {
                get
                {
                    // Orientation is forwarded only when the wrapped page provides one; otherwise
                    // null.
                    var originalView = _originalPage as IOrientedPageView;
                    return originalView == null ? (GrapeCity.Viewer.Common.Model.PageSetup.Orientation?)null : originalView.Orientation;
                }
            }

            /// <summary>
            /// Drawing to a Graphics uses the original page, not the cached bitmap.
            /// </summary>
            public override void Render(Graphics graphics)
            {
                ((IGraphicsRenderer)_originalPage).Render(graphics);
            }

            public void Render(GrapeCity.Documents.Drawing.GcGraphics graphics, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService imageConverter)
            {
                // Pages without GcGraphics support draw nothing here.
                if (!(_originalPage is IGcGraphicsRenderer originalPage))
                    return;
                originalPage.Render(graphics, imageConverter);
            }
        }
    }
}
