/*
 * Shows one page cell of the multi-page view as a VirtualViewsControlItem and carries paper brush,
 * zoom, highlight data and search colors as dependency properties. OnApplyTemplate caches the
 * content and highlight parts and puts an empty Canvas into the highlight part. Each time the item
 * gets a non-negative Index, that page's highlight rectangles are redrawn on the canvas by
 * MultiPageViewer.HighlightPage, queued at background priority. A zoom change forces a layout pass
 * on the content, and any mouse press selects the item.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using Color = GrapeCity.Viewer.Common.Color;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    /// <summary>
    /// The content and highlight parts may be missing from the template; the code that uses them
    /// checks for null.
    /// </summary>
    [TemplatePart(Name = PageViewContent, Type = typeof(ContentControl))]
    [TemplatePart(Name = HighlightPage, Type = typeof(ContentControl))]
    [TemplatePart(Name = PageContainerName, Type = typeof(Grid))]
    [DesignTimeVisible(false)]
    public class MultiPagePageView : VirtualViewsControlItem
    {
        private const string PageViewContent = "PageViewContent";
        private const string HighlightPage = "HighlightPage";
        private const string PageContainerName = "PageContainer";
        private ContentControl _content;
        private PageViewerRenderContext _renderContext;
        private Grid _pageContainer;

        internal ContentControl HighlightView { get; private set; }

        public MultiPagePageView()
        {
            DefaultStyleKey = typeof(MultiPagePageView);
        }

        public PageViewerRenderContext RenderContext
        {
            // Created on first read and then reused for the life of this item.
            get { return _renderContext ?? (_renderContext = new PageViewerRenderContext()); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _content = GetTemplateChild(PageViewContent) as ContentControl;
            HighlightView = GetTemplateChild(HighlightPage) as ContentControl;
            // Starts with an empty canvas so later Index assignments have a surface to draw on.
            if (HighlightView != null)
                HighlightView.Content = new Canvas();
            _pageContainer = GetTemplateChild(PageContainerName) as Grid;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // The preview event tunnels down before child elements handle the press, so clicking
            // anywhere on the page with any button selects it.
            IsSelected = true;
        }

        public Brush PaperBrush
        {
            get { return (Brush)GetValue(PaperBrushProperty); }
            set { SetValue(PaperBrushProperty, value); }
        }

        internal override int Index
        {
            get
            {
                return base.Index;
            }
            set
            {
                base.Index = value;

                // Negative indexes such as -1 skip the redraw entirely.
                if (HighlightView != null && value >= 0)
                {
                    // If something other than a Canvas was placed in the highlight part, a fresh
                    // Canvas replaces it.
                    var canvas = HighlightView.Content as Canvas ?? (Canvas)(HighlightView.Content = new Canvas());
                    // Runs after pending higher-priority dispatcher work. The lambda captures this
                    // index and canvas, while Highlight, Zoom and the colors are read only when it
                    // runs.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        MultiPageViewer.HighlightPage(canvas, value, Highlight, Zoom, ForeColor, BackColor);
                    }), DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// Transparent by default, so no paper color shows until a brush is bound or set.
        /// </summary>
        public static readonly DependencyProperty PaperBrushProperty =
            DependencyProperty.Register("PaperBrush", typeof(Brush), typeof(MultiPagePageView), new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Registered without a default, so Highlight reads null until it is bound or set.
        /// </summary>
        public static readonly DependencyProperty HighlightProperty =
            DependencyProperty.Register("Highlight", typeof(HighlightDocumentViewModel), typeof(MultiPagePageView));

        public HighlightDocumentViewModel Highlight
        {
            get { return (HighlightDocumentViewModel)GetValue(HighlightProperty); }
            set { SetValue(HighlightProperty, value); }
        }

        /// <summary>
        /// Both search colors default to Color.Empty until bound or set.
        /// </summary>
        public static readonly DependencyProperty ForeColorProperty =
            DependencyProperty.Register("ForeColor", typeof(Color), typeof(MultiPagePageView),
            new PropertyMetadata(Color.Empty));

        public Color ForeColor
        {
            get { return (Color)GetValue(ForeColorProperty); }
            set { SetValue(ForeColorProperty, value); }
        }

        public static readonly DependencyProperty BackColorProperty =
            DependencyProperty.Register("BackColor", typeof(Color), typeof(MultiPagePageView),
            new PropertyMetadata(Color.Empty));

        public Color BackColor
        {
            get { return (Color)GetValue(BackColorProperty); }
            set { SetValue(BackColorProperty, value); }
        }

        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(MultiPagePageView), new PropertyMetadata(1d, OnZoomChanged));

        /// <summary>
        /// Before OnApplyTemplate the change only updates the value. Highlights are not redrawn
        /// here; the viewer's Zoom listener handles that through UpdateHighlightPages.
        /// </summary>
        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pageView = (MultiPagePageView)d;
            if (pageView._content != null)
                pageView._content.UpdateLayout();
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }
    }
}
