/*
 * Draws an annotation layer over a page: the wrapped GraphicsPageView renders first, and on the
 * active page the view model's adorner handles are painted on top with GDI+. Size comes from the
 * wrapped page view. Equality requires equal wrapped pages, the same model reference and the same
 * active-page flag. Caching goes through a nested stub that reports the size and holds no rendered
 * content, so the layer supplies no cached image of its own.
 */
using GrapeCity.Viewer.Common;
using System.Linq;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common.Tools;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// AnnotationsLayerView
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class AnnotationsLayerView : PageView, IGraphicsRenderer
    {
        /// <summary>
        /// Page drawn beneath the handles; it also supplies Size.
        /// </summary>
        private readonly GraphicsPageView _annoPageView;
        /// <summary>
        /// May be null, in which case Render draws only the wrapped page.
        /// </summary>
        private readonly AnnotationLayerViewModel _model;
        /// <summary>
        /// Handles are drawn only when this is true, so inactive pages show plain content.
        /// </summary>
        private readonly bool _isActivePage;

        /// <summary>
        /// AnnotationsLayerView
        /// </summary>
        /// <param name="model"></param>
        /// <param name="annoPageView"></param>
        /// <param name="isActivePage"></param>
        public AnnotationsLayerView(AnnotationLayerViewModel model, GraphicsPageView annoPageView, bool isActivePage) : base(annoPageView.Device)
        {
            if (annoPageView == null)
            {
                throw new ArgumentNullException(nameof(annoPageView));
            }

            _model = model;
            _annoPageView = annoPageView;
            _isActivePage = isActivePage;

        }

        /// <summary>
        /// AnnotationsLayerView
        /// </summary>
        public override GrapeCity.Viewer.Common.Size Size => this._annoPageView.Size;

        /// <summary>
        /// AsCachable
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public override CachedPageView AsCachable(CacheFormat format)
        {
            // The stub keeps a reference to this layer only to report its Size and stores no
            // rendered content.
            return new CachablePageStub(this);
        }

        /// <summary>
        /// Render
        /// </summary>
        /// <param name="graphics"></param>
        public void Render(Graphics graphics)
        {
            _annoPageView.Render(graphics);

            // Stops after the page content when there is no model, no adorners or the page is not
            // active, so only the active page gets handles.
            if (_model == null || _model.Adorners.Count == 0 || !_isActivePage)
                return;

            using (var nbPen = new Pen(Color.Black, 1))
            using (var handlePen = new Pen(Brushes.DarkGray, 1))
            {
                // Pairs every handle with its adorner and drops Resize and Move handles; the
                // remaining handles reach the switch, and any type without a case there draws
                // nothing.
                foreach (var item in _model.Adorners.SelectMany(adorner => adorner.Handles, (adorner, handle) => new { adorner, handle }).Where(a => a.handle.HandleType != AdornerHandleType.Resize && a.handle.HandleType != AdornerHandleType.Move).Select(a => new { handle = a.handle, adorner = a.adorner }))
                {
                    var scale = GraphicsPageView.ScreenResolution;
                    // Handle areas are converted to device pixels by scaling with the screen
                    // resolution in X and Y.
                    var rect = item.handle.Area.Scale(scale.X, scale.Y);
                    switch (item.handle.HandleType)
                    {
                        case AdornerHandleType.Anchor:
                        case AdornerHandleType.Align:
                        case AdornerHandleType.StyleSheet:
                        case AdornerHandleType.IndexNumber:
                            // Rounded once to whole pixels so the fill and its black border cover
                            // the same rectangle.
                            var rectR = Rectangle.Round(rect.ToSystem());
                            graphics.FillRectangle(Brushes.WhiteSmoke, rectR);
                            graphics.DrawRectangle(nbPen, rectR);
                            break;

                        case AdornerHandleType.RemoveButton:
                        case AdornerHandleType.PropertiesButton:
                            // The frame uses Ceiling, and the icon is drawn into the same area
                            // shrunk by Inflate(-1, -1) so that it sits inside the frame.
                            graphics.DrawRectangle(handlePen, Rectangle.Ceiling(rect.ToSystem()));
                            // Only PropertiesButton gets the Options icon; RemoveButton gets
                            // Remove.
                            var icon = item.handle.HandleType == AdornerHandleType.PropertiesButton ? Resources.Options : Resources.Remove;
                            graphics.DrawImage(icon, Rectangle.Ceiling(rect.Inflate(-1, -1).ToSystem()));
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Minimal cached view: it forwards Size to the page it was made from, returns itself when
        /// asked again, and its Dispose frees nothing because it owns nothing.
        /// </summary>
        private class CachablePageStub : CachedPageView
        {
            private readonly PageView _page;
            public CachablePageStub(PageView page) : base(page.Device)
            {
                _page = page;
            }
            /// <summary>
            /// Size
            /// </summary>
            public override GrapeCity.Viewer.Common.Size Size => _page.Size;
            /// <summary>
            /// AsCachable
            /// </summary>
            /// <param name="format"></param>
            /// <returns></returns>
            public override CachedPageView AsCachable(CacheFormat format) => this;
            /// <summary>
            /// Dispose
            /// </summary>
            public override void Dispose()
            {
            }
        }
        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var other = obj as AnnotationsLayerView;
            // The model is compared by reference, while the wrapped page view is compared with its
            // own Equals.
            return other != null && other.Device == this.Device && other.Size == this.Size && other._isActivePage == _isActivePage
                && (object)other._model == _model && other._annoPageView.Equals(_annoPageView);
        }
    }
}
