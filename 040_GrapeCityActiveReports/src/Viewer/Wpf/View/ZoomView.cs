/*
 * Hosts content in a templated Grid inside a ScrollViewer and keeps a zoom factor for it. With
 * ZoomMode None the factor is the Zoom property. With PageWidth or FullPage it is computed from
 * the viewport, the paddings and ItemSize, clamped to 0.1..8 and written back into Zoom on a later
 * dispatcher pass, while a flag keeps that write from starting another recalculation. Property
 * changes, size changes and template application all lead to ApplyLayoutTransform, which raises
 * ApplyTransform with the grid as sender when the factor moves by more than 0.001. The mode and
 * ScrollbarEnabled also decide scrollbar visibility, and internal helpers scroll a rectangle into
 * view or move the offsets directly.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using Point = GrapeCity.Viewer.Common.Point;
using Rect = GrapeCity.Viewer.Common.Rect;
using Size = System.Windows.Size;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    /// <summary>
    /// Represents the control that implements a zoom (UI based coordinate transform) of its content
    /// </summary>
    [TemplatePart(Name = ElementLt, Type = typeof(Grid))]
    [TemplatePart(Name = ElementPresenter, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = ElementScrollView, Type = typeof(ScrollViewer))]
    [System.ComponentModel.DesignTimeVisible(false)]
    public sealed class ZoomView : ContentControl
    {
        private const string ElementLt = "Grid";
        private const string ElementPresenter = "Presenter";
        private const string ElementScrollView = "ScrollView";
        /// <summary>
        /// Set only while the deferred fit-mode write to Zoom runs, so the OnZoomChanged call from
        /// that write skips the recalculation; it is also cleared when the viewport size has
        /// changed.
        /// </summary>
        private bool _internalUpdate;
        /// <summary>
        /// Viewport size recorded right after the last deferred Zoom write.
        /// </summary>
        private Size _lastScrollViewerSize;

        /// <summary>
        /// Creates and initializes new instance of <see cref="ZoomView"/> class
        /// </summary>
        public ZoomView()
        {
            DefaultStyleKey = typeof(ZoomView);
            // In the designer no SizeChanged handler is attached, so size changes do not recompute
            // the zoom there.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // Deferred through the dispatcher so the recalculation runs after this handler returns
            // rather than inside it; ApplyLayoutTransform forces a layout update itself before
            // reading the viewport.
            Dispatcher.BeginInvoke((Action)ApplyLayoutTransform);
        }

        /// <summary>
        /// Identifies the <see cref="IsUIEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsUIEnabledProperty = DependencyProperty.Register(nameof(IsUIEnabled), typeof(bool), typeof(ZoomView), new PropertyMetadata(false, (d, args) => {
            ((ZoomView)d).IsEnabled = (bool)args.NewValue;
            ((ZoomView)d).ApplyLayoutTransform();
        }));

        /// <summary>
        /// Gets or sets a value indicating whether UI based coordinate transform is enabled.
        /// </summary>
        public bool IsUIEnabled
        {
            get => (bool)GetValue(IsUIEnabledProperty);
            set => SetValue(IsUIEnabledProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ZoomMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(nameof(ZoomMode), typeof(ZoomMode), typeof(ZoomView), new PropertyMetadata(ZoomMode.None, OnZoomModeChanged));

        /// <summary>
        /// Visibility is set first because it forces a layout update, so ApplyLayoutTransform then
        /// reads a viewport that reflects the new bars.
        /// </summary>
        private static void OnZoomModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var zoomView = (ZoomView)d;
            var mode = (ZoomMode)e.NewValue;
            zoomView.AdjustScrollbarVisibility(mode);
            zoomView.ApplyLayoutTransform();
        }

        /// <summary>
        /// Represents the type of zoom to be applied to the descendants of the element attaching this property
        /// </summary>
        public ZoomMode ZoomMode {
            get => (ZoomMode)GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="Zoom"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(nameof(Zoom), typeof(double), typeof(ZoomView),  new PropertyMetadata(1d, OnZoomChanged));

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomView)d).ApplyLayoutTransform();
        }

        /// <summary>
        /// Gets or sets the zoom factor of the content.
        /// </summary>
        public double Zoom {
            get => (double)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ScrollbarEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollbarEnabledProperty = DependencyProperty.Register(nameof(ScrollbarEnabled), typeof(bool), typeof(ZoomView), new PropertyMetadata(true, OnScrollbarEnabledChanged));

        private static void OnScrollbarEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var zoomView = (ZoomView)d;
            zoomView.AdjustScrollbarVisibility(zoomView.ZoomMode);
            zoomView.ApplyLayoutTransform();
        }
        /// <summary>
        /// Gets or sets a value indicating whether scrollbars are enabled.
        /// </summary>
        public bool ScrollbarEnabled
        {
            get => (bool)GetValue(ScrollbarEnabledProperty);
            set => SetValue(ScrollbarEnabledProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ItemSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemSizeProperty = DependencyProperty.Register(nameof(ItemSize), typeof(Size), typeof(ZoomView), new PropertyMetadata(Size.Empty, OnItemSizeChanged));

        private static void OnItemSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomView)d).ApplyLayoutTransform();
        }

        /// <summary>
        /// Gets or sets the size of the content of the presenter.
        /// </summary>
        public Size ItemSize {
            get => (Size)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="VerticalPadding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalPaddingProperty = DependencyProperty.Register(nameof(VerticalPadding), typeof(double), typeof(ZoomView), new PropertyMetadata(0d, OnVerticalPaddingChanged));

        private static void OnVerticalPaddingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomView)d).ApplyLayoutTransform();
        }

        /// <summary>
        /// Represents the vertical padding between zoom page and scrollbar. If the padding is set, the view will zoom displayed document according to the currently visible zooming view area size.
        /// </summary>
        public double VerticalPadding {
            get => (double)GetValue(VerticalPaddingProperty);
            set => SetValue(VerticalPaddingProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="HorizontalPadding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalPaddingProperty = DependencyProperty.Register(nameof(HorizontalPadding), typeof(double), typeof(ZoomView), new PropertyMetadata(0d, OnHorizontalPaddingChanged));

        private static void OnHorizontalPaddingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomView)d).ApplyLayoutTransform();
        }

        /// <summary>
        /// Represents the horizontal padding between zoom page and scrollbar. If the padding is set, the view will zoom displayed document according to the currently visible zooming view area size.
        /// </summary>
        public double HorizontalPadding {
            get => (double)GetValue(HorizontalPaddingProperty);
            set => SetValue(HorizontalPaddingProperty, value);
        }

        /// <summary>
        /// None keeps both bars on Auto, FullPage hides both, PageWidth hides only the horizontal
        /// bar, and any other mode keeps Auto. ScrollbarEnabled false hides both regardless. Does
        /// nothing before the template supplies the scroll viewer.
        /// </summary>
        private void AdjustScrollbarVisibility(ZoomMode mode)
        {
            if (_scrollViewer != null)
            {
                var verticalScrollbarVisibility = ScrollBarVisibility.Auto;
                var horizontalScrollbarVisibility = ScrollBarVisibility.Auto;
                switch (mode)
                {
                    case ZoomMode.None:
                        verticalScrollbarVisibility = ScrollBarVisibility.Auto;
                        horizontalScrollbarVisibility = ScrollBarVisibility.Auto;
                        break;
                    case ZoomMode.FullPage:
                        verticalScrollbarVisibility = ScrollBarVisibility.Hidden;
                        horizontalScrollbarVisibility = ScrollBarVisibility.Hidden;
                        break;
                    case ZoomMode.PageWidth:
                        verticalScrollbarVisibility = ScrollBarVisibility.Auto;
                        horizontalScrollbarVisibility = ScrollBarVisibility.Hidden;
                        break;
                }

                if (!ScrollbarEnabled)
                {
                    verticalScrollbarVisibility = ScrollBarVisibility.Hidden;
                    horizontalScrollbarVisibility = ScrollBarVisibility.Hidden;
                }
                
                _scrollViewer.VerticalScrollBarVisibility = verticalScrollbarVisibility;
                _scrollViewer.HorizontalScrollBarVisibility = horizontalScrollbarVisibility;
                // Forces layout now, so the computed visibility and the viewport size that
                // ApplyLayoutTransform reads already reflect the new settings.
                _scrollViewer.UpdateLayout();
            }
        }

        private Grid _grid;
        /// <summary>
        /// Raised at the end of OnApplyTemplate, once the parts and the transform are in place.
        /// </summary>
        public EventHandler ApplyTemplate;
        private ContentPresenter _content;
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Parts are cast directly, so the template must supply a ContentPresenter, a
            // ScrollViewer and a Grid under these names. A new MatrixTransform becomes the grid's
            // LayoutTransform on each template application, and the scrollbars and zoom are
            // recomputed before ApplyTemplate is raised.
            _content = (ContentPresenter)GetTemplateChild(ElementPresenter);
            _scrollViewer = (ScrollViewer)GetTemplateChild(ElementScrollView);
            _grid = (Grid)GetTemplateChild(ElementLt);
            _transform = new MatrixTransform();
            _grid.LayoutTransform =_transform;
            AdjustScrollbarVisibility(ZoomMode);
            ApplyLayoutTransform();
            ApplyTemplate?.Invoke(this, EventArgs.Empty);
        }

        internal ScrollViewer ScrollViewer => _scrollViewer;

        /// <summary>
        /// The rectangle is passed through Scale with 96 and then with Zoom, shifted by the child's
        /// left and top margin, and handed to ScrollIntoView.
        /// </summary>
        internal void ScrollTo(Rect rc)
        {
            var renderOffset = Point.Empty;
            if (Child != null)
                renderOffset = new Point(Child.Margin.Left, Child.Margin.Top);
            var rcToShow = rc.Scale(96);
            rcToShow = rcToShow.Scale(Zoom);
            var rcToView = rcToShow.Offset(renderOffset);
            ScrollIntoView(_scrollViewer, rcToView);
        }

        /// <summary>
        /// Uses the scroll offsets as the origin and the viewport size minus the width of a visible
        /// vertical bar and the height of a visible horizontal bar. Bars are found by name among
        /// the viewer's visual children; a bar that is not found counts as 0.
        /// </summary>
        private static Rect GetActualViewportRect(ScrollViewer view)
        {
            double verticalBarWidth = 0;
            double horizontalBarHeight = 0;
            var secondfromParentChildren = view.GetVisualChildren().OfType<FrameworkElement>().ToList();
            Func<string, FrameworkElement> FindElementWithName = s => secondfromParentChildren.FirstOrDefault(element => element.Name == s);
            if (view.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                var verticalScrollBar = FindElementWithName("VerticalScrollBar");
                if (verticalScrollBar != null)
                    verticalBarWidth = verticalScrollBar.ActualWidth;
            }

            if (view.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                var horizontalScrollBar = FindElementWithName("HorizontalScrollBar");
                if(horizontalScrollBar != null)
                    horizontalBarHeight = horizontalScrollBar.ActualHeight;
            }

            return new Rect(
                view.HorizontalOffset,
                view.VerticalOffset,
                view.ViewportWidth - verticalBarWidth,
                view.ViewportHeight - horizontalBarHeight);
        }

        /// <summary>
        /// When the item starts before the viewport on an axis, or is at least as large as it, its
        /// leading edge is aligned; otherwise the view scrolls by the overhang. Example: a viewport
        /// at x 0..500 and an item at x 450..600 scroll right by 100. An axis on which the item
        /// already fits gets offset 0, and offsets are truncated to whole units.
        /// </summary>
        private static void ScrollIntoView(ScrollViewer view, Rect itemRect)
        {
            if (itemRect.IsEmpty)
                return;
            Rect viewportRect = GetActualViewportRect(view);
            double horizOffset = 0;
            if (!viewportRect.Contains(itemRect))
            {
                if (viewportRect.Left > itemRect.Left || itemRect.Width >= viewportRect.Width)
                    horizOffset = itemRect.Left - viewportRect.Left;
                else if (itemRect.Right > viewportRect.Right)
                    horizOffset = itemRect.Right - viewportRect.Right;
                view.ScrollToHorizontalOffset(view.HorizontalOffset + (int) horizOffset);
            }

            double vertOffset = 0 ;
            if (!viewportRect.Contains(itemRect))
            {
                if (viewportRect.Top > itemRect.Top || itemRect.Height >= viewportRect.Height)
                    vertOffset = (itemRect.Top - viewportRect.Top);
                else if (itemRect.Bottom > viewportRect.Bottom)
                    vertOffset = (itemRect.Bottom - viewportRect.Bottom);
                view.ScrollToVerticalOffset(view.VerticalOffset + (int) vertOffset);
            }
        }

        /// <summary>
        /// Raised with the grid as sender whenever the computed factor moves by more than 0.001
        /// from _lastZoom.
        /// </summary>
        public EventHandler ApplyTransform;
        /// <summary>
        /// Last factor reported through ApplyTransform; it starts at 0, so a first factor such as
        /// the default 1 is reported.
        /// </summary>
        private double _lastZoom;

        /// <summary>
        /// The space for content is the viewport minus both paddings, never below 0. Example: an
        /// 800×600 viewport with HorizontalPadding 20 and VerticalPadding 10 gives 780×590, and the
        /// grid margin becomes 10 left and right and 5 top and bottom.
        /// </summary>
        private void ApplyLayoutTransform()
        {
            if (_scrollViewer == null)
            {
                return;
            }

            _scrollViewer.UpdateLayout();
            var currentSize = new Size(_scrollViewer.ViewportWidth, _scrollViewer.ViewportHeight);
            currentSize.Width = Math.Max(0, currentSize.Width - HorizontalPadding);
            currentSize.Height = Math.Max(0, currentSize.Height - VerticalPadding);

            _grid.Margin = new Thickness(HorizontalPadding / 2, VerticalPadding / 2, HorizontalPadding / 2, VerticalPadding / 2);

            // For PageWidth with scrollbars allowed, the bar width is reserved while the vertical
            // bar is Collapsed, leaving room for the bar that Auto visibility may show once the
            // page is taller than the viewport.
            if (ZoomMode == ZoomMode.PageWidth && ScrollbarEnabled && _scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Collapsed)
            {
                currentSize.Width =  Math.Max(0, currentSize.Width - SystemParameters.VerticalScrollBarWidth);
            }
            // A viewport size other than the one recorded after the last deferred write clears
            // _internalUpdate, so the flag cannot block this recalculation.
            if (_lastScrollViewerSize.Width != _scrollViewer.ViewportWidth
                || _lastScrollViewerSize.Height != _scrollViewer.ViewportHeight)
            {
                if (_internalUpdate)
                {
                    _internalUpdate = false;
                }
            }
            ApplyLayoutTransform(currentSize);
        }

        /// <summary>
        /// Returns at once during the deferred Zoom write. With IsUIEnabled off or in Custom mode,
        /// the child is shrunk to 0×0 and nothing is computed; otherwise its size goes back to
        /// automatic (NaN).
        /// </summary>
        private void ApplyLayoutTransform(Size controlSize)
        {
            if (_internalUpdate)
            {
                return;
            }
            if (!IsUIEnabled || ZoomMode == ZoomMode.Custom)
            {
                if (Child != null)
                {
                    Child.Width = 0;
                    Child.Height = 0;
                }
                return;
            }
            if (Child != null)
            {
                Child.Width = double.NaN;
                Child.Height = double.NaN;
            }

            double newZoom = 0;
            if (ZoomMode == ZoomMode.None)
                newZoom = Zoom;
            else
            {
                var size = ItemSize;
                // The default ItemSize is Size.Empty, whose dimensions are negative infinity, so
                // fit modes compute nothing until an item size of at least 1×1 is set; an area
                // below 1 unit also stops here.
                if (size.Width < 1 || size.Height < 1)
                {
                    return;
                }
                if (controlSize.Width < 1 || controlSize.Height < 1)
                {
                    return;
                }
                // Example: a 780×590 area and an 850×1100 item give 780/850 ≈ 0.918 for PageWidth,
                // and min(0.918, 590/1100 ≈ 0.536) = 0.536 for FullPage.
                switch (ZoomMode)
                {
                    case ZoomMode.PageWidth:
                        newZoom = controlSize.Width / size.Width;
                        break;
                    case ZoomMode.FullPage:
                        newZoom = Math.Min(controlSize.Width / size.Width, controlSize.Height / size.Height);
                        break;
                }

                // Same 0.1..8 range that the zoom combo box clamps to; a mode the switch does not
                // handle keeps 0 and becomes 0.1.
                newZoom = Math.Min(8, newZoom);
                newZoom = Math.Max(0.1, newZoom);

                // The fitted factor is written into Zoom later, after checking again that the UI
                // is enabled and a fit mode is still active. _internalUpdate makes the
                // OnZoomChanged call from that write return early, and the viewport size at that
                // moment is recorded for the comparison in the parameterless overload.
                if (Math.Abs(_lastZoom - newZoom) > 0.001) {
                    Dispatcher.BeginInvoke( (Action) (() => {
                        if (IsUIEnabled)
                        {
                            if (ZoomMode != ZoomMode.None && ZoomMode != ZoomMode.Custom)
                            {
                                _internalUpdate = true;
                                Zoom = newZoom;
                                _internalUpdate = false;
                                _lastScrollViewerSize.Width = _scrollViewer.ViewportWidth;
                                _lastScrollViewerSize.Height = _scrollViewer.ViewportHeight;
                            }
                        }
                    }));
                }
            }
            // Reached in None mode too, so a changed Zoom is reported there without any fit
            // computation.
            if (Math.Abs(_lastZoom - newZoom) > 0.001)
            {
                _lastZoom = newZoom;
                ApplyTransform?.Invoke(_grid, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The presenter's content when it is a FrameworkElement; null before the template is
        /// applied or for other content.
        /// </summary>
        internal FrameworkElement Child {
            get {
                if (_content != null)
                    return _content.Content as FrameworkElement;
                return null;
            }
        }

        /// <summary>
        /// This method, the two scroll methods below and ScrollOffset all use the scroll viewer
        /// directly, so they need the template to have been applied.
        /// </summary>
        internal void ResetScroll()
        {
            _scrollViewer.ScrollToHorizontalOffset(0);
            _scrollViewer.ScrollToVerticalOffset(0);
        }

        internal void ScrollVertically(int delta)
        {
            _scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset + delta);
        }

        internal void ScrollHorizontally(int delta)
        {
            _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset + delta);
        }

        private MatrixTransform _transform;
        /// <summary>
        /// Returns or sets the Scroll offset
        /// </summary>
        internal Point ScrollOffset
        {
            // Offsets are negated: a view scrolled 120 units down reports Y = -120, and setting Y
            // = -120 scrolls back to that position.
            get => new Point(-_scrollViewer.HorizontalOffset, -_scrollViewer.VerticalOffset);
            set
            {
                _scrollViewer.ScrollToHorizontalOffset(-value.X);
                _scrollViewer.ScrollToVerticalOffset(-value.Y);
            }
        }
  
    }
}
