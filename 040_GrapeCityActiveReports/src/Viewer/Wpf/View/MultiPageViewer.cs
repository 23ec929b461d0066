/*
 * Hosts the multi-page report view, a ScrollViewer plus named interaction behaviors from its
 * template, driven by a MultiPageViewModel taken from the DataContext. OnApplyTemplate caches the
 * parts, and DataContext changes replace the subscriptions. Both paths call UpdateBehaviors, so
 * behavior states come out the same whichever happens first. View-model changes toggle scrollbar
 * visibility and reset the scroll position for a new document. Zoom, highlight, row or column
 * changes schedule UpdateHighlightPages, which redraws search-result rectangles on each page item
 * through the static HighlightPage that MultiPagePageView also uses. Dispose drops the view-model
 * subscriptions.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using GrapeCity.ActiveReports.Framework.Implementation;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;


namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    [DesignTimeVisible(false)]
    [TemplatePart(Name = Scroll, Type = typeof (ScrollViewer))]
    [TemplatePart(Name = CopySelectBehaviorName, Type = typeof(CopySelectBehavior))]
    [TemplatePart(Name = DocumentBehaviorName, Type = typeof(DocumentBehavior))]
    [TemplatePart(Name = MouseWheelZoomBehaviorName, Type = typeof(MouseWheelZoomBehavior))]
    [TemplatePart(Name = ChangeViewTypeBehaviorName, Type = typeof(ChangeViewTypeBehavior))]
    [TemplatePart(Name = NavigationBehaviorName, Type = typeof(NavigationBehavior))]
    [TemplatePart(Name = PanModeBehaviorName, Type = typeof(PanModeBehavior))]
    public class MultiPageViewer : Control, System.IDisposable
    {
        /// <summary>
        /// Names of template parts; a part that is missing or of another type leaves its field
        /// null.
        /// </summary>
        private const string Scroll = "Scroll";

        private const string CopySelectBehaviorName = "CopySelectBehavior";
        private const string DocumentBehaviorName = "DocumentBehavior";
        private const string MouseWheelZoomBehaviorName = "MouseWheelZoomBehavior";
        private const string ChangeViewTypeBehaviorName = "ChangeViewTypeBehavior";
        private const string NavigationBehaviorName = "NavigationBehavior";
        private const string PanModeBehaviorName = "PanModeBehavior";

        /// <summary>
        /// Null until OnApplyTemplate runs, and null whenever the template lacks the matching part.
        /// </summary>
        private ScrollViewer _scroll;
        private CopySelectBehavior _copySelectBehavior;
        private DocumentBehavior _documentBehavior;
        private MouseWheelZoomBehavior _mouseWheelZoomBehavior;
        private ChangeViewTypeBehavior _changeViewTypeBehavior;
        private NavigationBehavior _navigationBehavior;
        private PanModeBehavior _panModeBehavior;

        private MultiPageViewModel _viewModel;

        private DisposablesCollection _disposables = new DisposablesCollection();
        public MultiPageViewer()
        {
            DefaultStyleKey = typeof(MultiPageViewer);
            // In the designer no DataContext handler is attached, so the viewer never binds to a
            // view model there.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            DataContextChanged += OnDataContextChanged;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _scroll = GetTemplateChild(Scroll) as ScrollViewer;
            _copySelectBehavior = GetTemplateChild(CopySelectBehaviorName) as CopySelectBehavior;
            _documentBehavior = GetTemplateChild(DocumentBehaviorName) as DocumentBehavior;
            _mouseWheelZoomBehavior = GetTemplateChild(MouseWheelZoomBehaviorName) as MouseWheelZoomBehavior;
            _changeViewTypeBehavior = GetTemplateChild(ChangeViewTypeBehaviorName) as ChangeViewTypeBehavior;
            _navigationBehavior = GetTemplateChild(NavigationBehaviorName) as NavigationBehavior;
            _panModeBehavior = GetTemplateChild(PanModeBehaviorName) as PanModeBehavior;
            // Pushes the current view model's state into the newly found behaviors; does nothing
            // if no view model is set yet.
            UpdateBehaviors();
        }

        /// <summary>
        /// Needs both the template and a view model. Auto shows bars only when content overflows,
        /// and Hidden hides them while scrolling stays possible.
        /// </summary>
        private void UpdateScrollbarEnabled()
        {
            if (_scroll != null)
            {
                if (_viewModel != null)
                {
                    var visibility = _viewModel.ScrollbarEnabled ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
                    _scroll.HorizontalScrollBarVisibility = visibility;
                    _scroll.VerticalScrollBarVisibility = visibility;
                }
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Any DataContext that is not a MultiPageViewModel leaves _viewModel null, so every
            // handler that checks it does nothing.
            _viewModel = DataContext as MultiPageViewModel;
            // A non-matching DataContext drops earlier subscriptions.
            _disposables.Dispose();
            _disposables = new DisposablesCollection();
            if (_viewModel == null)
                return;

            // All listeners go into one collection so the next DataContext change or Dispose
            // removes them together.
            _disposables.Add(
                _viewModel.Listen(m => m.ScrollbarEnabled, UpdateScrollbarEnabled),
                _viewModel.Listen(m => m.IsUIEnabled, UpdateBehaviors),
                _viewModel.Listen(m => m.Document,
                    () =>
                    {
                        // A new document always opens scrolled to the top-left corner.
                        if (_scroll == null)
                            return;
                        _scroll.ScrollToHorizontalOffset(0);
                        _scroll.ScrollToVerticalOffset(0);
                    }
                ),
                _viewModel.Listen(m => m.GalleyMode,
                    () =>
                    {
                        // In SinglePage view a galley-mode change causes no repaint; in other
                        // views the scroll viewer is invalidated so it renders again.
                        if (_viewModel.ViewType == ViewType.SinglePage)
                            return;
                        _scroll.InvalidateVisual();
                    }

                ),
                _viewModel.Listen(m => m.MouseMode, UpdateBehaviors),
                _viewModel.Listen(m => m.Zoom, args => Dispatcher.BeginInvoke(new System.Action(UpdateHighlightPages), DispatcherPriority.Background)),
                _viewModel.ListenCollection(m => m.Highlight, args => Dispatcher.BeginInvoke(new System.Action(UpdateHighlightPages), DispatcherPriority.Background)),
                _viewModel.Listen(m => m.Rows, args => Dispatcher.BeginInvoke(new System.Action(UpdateHighlightPages), DispatcherPriority.Background)),
                _viewModel.Listen(m => m.Columns, args => Dispatcher.BeginInvoke(new System.Action(UpdateHighlightPages), DispatcherPriority.Background)));
            // Applies the new view model's state immediately instead of waiting for its first
            // change notification.
            UpdateScrollbarEnabled();
            UpdateBehaviors();
        }

        private void UpdateHighlightPages()
        {
            if (_scroll == null || _viewModel == null)
                return;
            
            // The ScrollViewer's content must be the VirtualViewsControl; any other content skips
            // the redraw.
            var panel = _scroll.Content as VirtualViewsControl;
            if (panel == null)
                return;
            // The foreach casts every item to MultiPagePageView, so the panel must hold only that
            // type; null items and items without a highlight part are skipped.
            foreach (MultiPagePageView page in panel.Items)
            {
                if ((page != null) && (page.HighlightView != null))
                {
                    var canvas = page.HighlightView.Content as Canvas;
                    if (canvas != null)
                    {
                        // Colors come from the view model here, whereas MultiPagePageView passes
                        // its own ForeColor and BackColor properties.
                        HighlightPage(canvas, page.Index, _viewModel.Highlight, _viewModel.Zoom, _viewModel.SearchResultForeColor.ToGcColor(), _viewModel.SearchResultBackColor.ToGcColor());
                    }
                }
            }
        }

         /// <summary>
         /// Static so both the viewer and each page item can draw highlights on a given canvas
         /// without a viewer instance.
         /// </summary>
         internal static void HighlightPage(Canvas canvas, int index, HighlightDocumentViewModel highlight, double zoom, Color foreColor, Color backColor)
        {
            // The canvas is always cleared; rectangles are drawn only when this page has highlight
            // data.
            var highlightPage = highlight[index];
            // Clearing before the null check means a page whose results went away also loses its
            // old rectangles.
            canvas.Children.Clear();

            if (highlightPage != null)
            {
                // One brush pair is shared by every rectangle drawn on this page.
                var foreground = new System.Windows.Media.SolidColorBrush(foreColor.ToWpfSystem());
                var background = new System.Windows.Media.SolidColorBrush(backColor.ToWpfSystem());

                foreach (var highlightArea in highlightPage.Areas)
                {
                    // Bounds are converted to WPF render units, then position and size are
                    // multiplied by zoom. For example, a 100 x 20 area at (50, 30) with zoom 1.5
                    // becomes a 150 x 30 rectangle at (75, 45) on the canvas.
                    var rect = highlightArea.Bounds.ToWpfSystem().ToWpfRenderSystem();
                    var rectangle = new Rectangle
                    {
                        Height = rect.Height * zoom,
                        Width = rect.Width * zoom,
                        StrokeThickness = StrokeThickness,
                        Stroke = foreground,
                        Fill = background
                    };
                    Canvas.SetLeft(rectangle, rect.Left * zoom);
                    Canvas.SetTop(rectangle, rect.Top * zoom);

                    canvas.Children.Add(rectangle);
                }
            }
        }

        /// <summary>
        /// Identifies the IsUIEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsUIEnabledProperty =
            DependencyProperty.Register("IsUIEnabled", typeof(bool), typeof(MultiPageViewer), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets whether the user interaction behaviors of the viewer are enabled.
        /// </summary>
        public bool IsUIEnabled
        {
            // UpdateBehaviors overwrites this from the view model, so a value set from outside
            // lasts only until the next behavior update.
            get { return (bool)GetValue(IsUIEnabledProperty); }
            set { SetValue(IsUIEnabledProperty, value); }
        }

        public void Dispose()
        {
            // Only the view-model subscriptions are released; template parts and behaviors stay as
            // they are.
            _disposables.Dispose();
        }

        /// <summary>
        /// Border width in device-independent units; unlike position and size, it is not scaled by
        /// zoom.
        /// </summary>
        const double StrokeThickness = 1.0;

        private void UpdateBehaviors()
        {
            if (_viewModel == null)
                return;
            // Copied into the dependency property first, so the behaviors below are enabled from
            // that value.
            IsUIEnabled = _viewModel.IsUIEnabled;
            if (_copySelectBehavior != null)
                _copySelectBehavior.IsEnabled = IsUIEnabled;
            if (_documentBehavior != null)
                _documentBehavior.IsEnabled = IsUIEnabled;
            if (_mouseWheelZoomBehavior != null)
                _mouseWheelZoomBehavior.IsEnabled = IsUIEnabled;
            if (_changeViewTypeBehavior != null)
                _changeViewTypeBehavior.IsEnabled = IsUIEnabled;
            if (_navigationBehavior != null)
                _navigationBehavior.IsEnabled = IsUIEnabled;
            // Pan is the only behavior that also requires MouseMode.Pan, which is why MouseMode
            // changes call this method too.
            if (_panModeBehavior != null)
                _panModeBehavior.IsEnabled = _viewModel.IsUIEnabled && (_viewModel.MouseMode == MouseMode.Pan);
        }
    }
}
