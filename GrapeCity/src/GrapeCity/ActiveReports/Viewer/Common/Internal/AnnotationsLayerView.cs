/*
 * Draws an annotation layer over a page: it first renders the underlying graphics page view, then
 * paints adorner handles on top, but only for the active page and only when the model has
 * adorners. Handle areas come from the view model and are scaled by the screen resolution before
 * drawing. Grab handles are drawn as filled, framed squares, and the properties and remove buttons
 * as framed icons. Any other handle type draws nothing. For caching, the view is wrapped in a
 * lightweight object that only forwards the page size.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Renders adorners.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class AnnotationsLayerView : PageView, IGraphicsRenderer
    {
        /// <summary>
        /// The wrapped page supplies the size and the base rendering. The model supplies the
        /// adorners. The active-page flag decides whether handles are painted at all.
        /// </summary>
        private readonly GraphicsPageView _annoPageView;
        private readonly AnnotationLayerViewModel _model;
        private readonly bool _isActivePage;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationsLayerView" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="annoPageView">The anno page view.</param>
        /// <param name="isActivePage">The is active page.</param>
        /// <exception cref="System.ArgumentNullException">annoPageView</exception>
        public AnnotationsLayerView(AnnotationLayerViewModel model, GraphicsPageView annoPageView, bool isActivePage) : base(annoPageView.Device)
        {
            if (annoPageView == null)
                throw new ArgumentNullException("annoPageView");
            _model = model;
            _annoPageView = annoPageView;
            _isActivePage = isActivePage;
        }

        /// <summary>
        /// Gets the size of the page.
        /// </summary>
        /// <value>
        /// The size of the page.
        /// </value>
        public override Size Size
        {
            // The layer adds no extent of its own; it reports the size of the page it overlays.
            get { return _annoPageView.Size; }
        }

        /// <exclude/>
        /// <summary>
        /// Provides a cashed version of this document page.
        /// </summary>
        /// <param name="format">The format of the cached version.</param>
        public override CachedPageView AsCachable(CacheFormat format)
        {
            // The format argument is ignored; every call returns a new wrapper around this live
            // view rather than a rendered snapshot.
            return new CachedAnnotationsView(this);
        }

        /// <summary>
        /// Cache entry that keeps a reference to the page view and forwards its size; it owns no
        /// resources.
        /// </summary>
        private class CachedAnnotationsView : CachedPageView
        {
            private readonly PageView _page;

            public CachedAnnotationsView(PageView page)
                : base(page.Device)
            {
                _page = page;
            }

            public override Size Size
            {
                get { return _page.Size; }
            }

            /// <summary>
            /// Nothing to release, because the wrapped page view is not owned by this entry.
            /// </summary>
            public override void Dispose()
            {
            }

            /// <exclude/>
            /// <summary>
            /// Provides a cashed version of this document page.
            /// </summary>
            /// <param name="format">The format of the cached version.</param>
            public override CachedPageView AsCachable(CacheFormat format)
            {
                // The entry is already cached, so asking it again for a cachable form returns the
                // same instance for any format.
                return this;
            }
        }

        /// <summary>
        /// Renders the View to the specified graphics device.
        /// </summary>
        /// <param name="graphics">The System.Drawing.Graphics surface to which to render.</param>
        public void Render(Graphics graphics)
        {
            // The page content is drawn first, so the handles painted below always end up on top
            // of it.
            _annoPageView.Render(graphics);
            // With a null model, no adorners, or an inactive page, only the page content is shown.
            if (_model == null || _model.Adorners.Count == 0 || !_isActivePage)
                return;
            using (var framePen = new Pen(Color.Black, 1))
            using (var handlePen = new Pen(Brushes.DarkGray, 1))
            {
                // Flattens every adorner into its handles and drops the Body and Move handles,
                // which are never painted. The adorner is kept with each handle, though only the
                // handle is used below.
                foreach (var adornerHandle in
                    (from adorner in _model.Adorners
                     from handle in adorner.Handles
                     where handle.HandleType != AdornerHandleType.Body && handle.HandleType != AdornerHandleType.Move
                     select new
                                {
                                    handle,
                                    adorner
                                }
                    ))
                {
                    // Handle areas are scaled separately on X and Y by the screen resolution
                    // before being converted to a GDI+ rectangle.
                    var translationFactor = GraphicsPageView.ScreenResolution;
                    var area = adornerHandle.handle.Area.Scale(translationFactor.X, translationFactor.Y);
                    Rectangle handleArea;
                    switch (adornerHandle.handle.HandleType)
                    {
                        case AdornerHandleType.Grab_TopLeft:
                        case AdornerHandleType.Grab_TopCenter:
                        case AdornerHandleType.Grab_TopRight:
                        case AdornerHandleType.Grab_MiddleLeft:
                        case AdornerHandleType.Grab_MiddleRight:
                        case AdornerHandleType.Grab_BottomLeft:
                        case AdornerHandleType.Grab_BottomCenter:
                        case AdornerHandleType.Grab_BottomRight:
                            // Rounding to whole pixels lets the fill and the one-pixel frame cover
                            // exactly the same rectangle.
                            handleArea = Rectangle.Round(area.ToSystem());
                            graphics.FillRectangle(Brushes.WhiteSmoke, handleArea);
                            graphics.DrawRectangle(framePen, handleArea);
                            break;
                        // Buttons get a dark gray frame sized with Ceiling, so the frame never
                        // ends up smaller than the button area.
                        case AdornerHandleType.PropertiesButton:
                        case AdornerHandleType.RemoveButton:
                            graphics.DrawRectangle(handlePen, Rectangle.Ceiling(area.ToSystem()));
                            // The icon rectangle is shrunk by 1 on each side before the ceiling is
                            // taken, so the image sits inside the frame; PropertiesButton shows
                            // the Options image and RemoveButton shows the Remove image.
                            graphics.DrawImage(adornerHandle.handle.HandleType == AdornerHandleType.PropertiesButton ?
                                                   Resources.Options
                                                   : Resources.Remove,
                                               Rectangle.Ceiling(area.Inflate(-1, -1).ToSystem()));
                            break;
                    }
                }
            }
        }

        public override bool Equals(object obj)
        {
            var view = obj as AnnotationsLayerView;
            // Two layers are equal only if the device, size, active flag and model reference all
            // match and the wrapped page views are equal.
            return view != null && view.Device == Device && view.Size == Size &&
                   view._isActivePage == _isActivePage && view._model == _model && view._annoPageView.Equals(_annoPageView);
        }
    }
}
