/*
 * Shows one report page inside a zoomable, scrollable view and keeps it in step with a
 * SinglePageViewModel taken from DataContext. On each DataContext change, subscriptions to the
 * model are rebuilt so that scrollbar state, scroll resets, scroll targets, mouse-mode behaviors
 * and search highlights follow it. The model is also given delegates to read and write the zoom
 * view's scroll offset. OnApplyTemplate resolves the template parts and creates the fixed set of
 * scroll behaviors, whose host and enabled state UpdateBehaviors refreshes. A change of the
 * PageView property recomputes the border thickness, the highlight overlay and the page's pixel
 * size, and Dispose releases the model subscriptions.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using System.Windows.Threading;
	using GrapeCity.ActiveReports.Framework.Behaviors;
	using GrapeCity.ActiveReports.Framework.Implementation;
	using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
	using GrapeCity.Viewer.Common;
	using GrapeCity.Viewer.Common.Model;
	using GrapeCity.Viewer.Common.ViewModel;
	using Media = System.Windows.Media;
	using Size = System.Windows.Size;
	using Rect = System.Windows.Rect;
	using Point = System.Windows.Point;

	/// <summary>
	/// Single page control.
	/// </summary>
	[TemplatePart(Name = PageBorder, Type = typeof(Border))]
	[TemplatePart(Name = ZoomView, Type = typeof(ZoomView))]
	[TemplatePart(Name = HighlightPage, Type = typeof(ContentControl))]
	[DesignTimeVisible(false)]
	public class SinglePageViewer : Control, IDisposable
	{
		private const string PageBorder = "PageBorder";
		private const string ZoomView = "ZoomView";
		private const string HighlightPage = "HighlightPage";
		private const string Content = "Content";
		/// <summary>
		/// Border width at zoom 1, also used as the stroke width of highlight rectangles.
		/// </summary>
		private const double StrokeThickness = 1.0;

		private static readonly Thickness PageViewBorderThickness = new Thickness(StrokeThickness);
		/// <summary>
		/// Dashboards are drawn with no page border.
		/// </summary>
		private static readonly Thickness DashboardPageViewBorderThickness = new Thickness(0);

		/// <summary>
		/// Identifies the <see cref="IsUIEnabled"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsUIEnabledProperty =
			DependencyProperty.Register(
				nameof(IsUIEnabled),
				typeof(bool),
				typeof(SinglePageViewer),
				new PropertyMetadata(false));

		/// <summary>
		/// Identifies the <see cref="PageView"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PageViewProperty =
			DependencyProperty.Register(
				nameof(PageView),
				typeof(GrapeCity.Viewer.Common.PageView),
				typeof(SinglePageViewer),
				new PropertyMetadata(PageViewChanged));

		/// <summary>
		/// Identifies the <see cref="PageViewSize"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PageViewSizeProperty =
			DependencyProperty.Register(
				nameof(PageViewSize),
				typeof(Size),
				typeof(SinglePageViewer),
				new PropertyMetadata(Size.Empty));

		/// <summary>
		/// Identifies the <see cref="PageBorderThickness"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PageBorderThicknessProperty =
			DependencyProperty.Register(
				nameof(PageBorderThickness),
				typeof(Thickness),
				typeof(SinglePageViewer),
				new PropertyMetadata(PageViewBorderThickness));

		/// <summary>
		/// Template parts resolved in OnApplyTemplate; each is null when the template lacks a
		/// matching named part.
		/// </summary>
		private ZoomView _zoomView;
		private Border _border;
		private PageViewerRenderContext _renderContext;
		private ContentControl _highlightPage;
		/// <summary>
		/// Refilled by AttachBehaviors on each template application; UpdateBehaviors sets every
		/// entry's host and enabled state.
		/// </summary>
		private readonly IList<ScrollBehavior> _behaviors = new List<ScrollBehavior>();
		private PanModeBehavior _panModeBehavior;
		private NavigationBehavior _navigationBehavior;

		private SinglePageViewModel _viewModel;
		/// <summary>
		/// Holds the current model's subscriptions; replaced with a new collection whenever a
		/// SinglePageViewModel arrives as DataContext.
		/// </summary>
		private DisposablesCollection _disposables = new DisposablesCollection();

		/// <summary>
		/// Initializes a new instance of the <see cref="SinglePageViewer" /> class.
		/// </summary>
		public SinglePageViewer()
		{
			DefaultStyleKey = typeof(SinglePageViewer);
			// In the designer no DataContext handling is wired, so no model subscriptions are ever
			// made.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			DataContextChanged += OnDataContextChanged;
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_zoomView = GetTemplateChild(ZoomView) as ZoomView;
			_border = GetTemplateChild(PageBorder) as Border;
			_highlightPage = GetTemplateChild(HighlightPage) as ContentControl;
			if (_highlightPage != null)
			{
				// A fresh Canvas that UpdateHighlightPage later fills with highlight rectangles.
				_highlightPage.Content = new Canvas();
			}

			if (_zoomView != null)
				_zoomView.ApplyTemplate += OnZoomViewApplyTemplate;

			// The list is cleared first, so applying the template again replaces the behaviors
			// rather than adding more.
			AttachBehaviors(out _panModeBehavior, out _navigationBehavior);
			UpdateBehaviors();

			var content = GetTemplateChild(Content) as DependencyObject;
			if (content != null)
			{
				RenderOptions.SetBitmapScalingMode(content, BitmapScalingMode.NearestNeighbor);
				RenderOptions.SetEdgeMode(content, EdgeMode.Aliased);
			}
		}

		private void OnZoomViewApplyTemplate(object sender, EventArgs e)
		{
			UpdateBehaviors();
		}

		private void UpdateScrollbarEnabled()
		{
			if (_zoomView == null)
				return;

			if (_viewModel == null)
				return;

			// The zoom view is written only when its value differs from the model's.
			if (_zoomView.ScrollbarEnabled != _viewModel.ScrollbarEnabled)
				_zoomView.ScrollbarEnabled = _viewModel.ScrollbarEnabled;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			_viewModel = DataContext as SinglePageViewModel;
			// Old subscriptions are disposed first, also for a non-matching DataContext, so a
			// previous view model no longer drives this control.
			_disposables.Dispose();
			if (_viewModel == null)
				return;

			// Every subscription is kept here, so the next DataContext change or Dispose removes
			// it.
			_disposables = new DisposablesCollection
			{
				_viewModel.Listen(m => m.ScrollbarEnabled, () =>
				{
					UpdateScrollbarEnabled();
				}),
				_viewModel.Listen(m => m.Document, () =>
				{
					if (_zoomView != null)
						_zoomView.ResetScroll();
				}),
				_viewModel.Listen(m => m.PageView, () =>
				{
					// A new page view resets the scroll position only when the model asks to
					// reposition the page.
					if (_viewModel.RepositionPage)
						_zoomView.ResetScroll();
				}),
				_viewModel.Listen(m => m.MouseMode, UpdateBehaviors),
				_viewModel.Listen(m => m.IsUIEnabled, UpdateBehaviors),
				_viewModel.Observe(m => m.ScrollArea, null, r =>
				{
					if (_zoomView != null)
					{
						_zoomView.ScrollTo(r);
					}
				}),
				_viewModel.Listen(m => m.Zoom, args => Dispatcher.BeginInvoke(new Action(UpdateHighlightPage), DispatcherPriority.Background)),
				_viewModel.ListenCollection(m => m.Highlight, args =>
				{
					UpdateHighlightPage();
				})
			};

			// The model reads and writes the scroll position through these delegates, which use
			// _zoomView as it is at call time.
			_viewModel.SetScrollPositionGetter(() => _zoomView.ScrollOffset);
			_viewModel.SetScrollPositionSetter(point => _zoomView.ScrollOffset = point);

			// Applies the new model's current state at once instead of waiting for one of its
			// properties to change.
			UpdateScrollbarEnabled();
			UpdateBehaviors();
		}

		private void UpdateHighlightPage()
		{
			if (_highlightPage == null || _viewModel == null)
				return;

			var canvas = _highlightPage.Content as Canvas;
			if (canvas == null)
				return;

			// Existing rectangles are cleared and redrawn only when the model has a highlight
			// page.
			var highlight = _viewModel.HighlightPage;
			if (highlight != null)
			{
				canvas.Children.Clear();
				var view = _viewModel.PageView;
				if (view == null)
					return;

				Media.Brush foreground = new SolidColorBrush(_viewModel.SearchResultForeColor.ToGcColor().ToWpfSystem());
				Media.Brush background = new SolidColorBrush(_viewModel.SearchResultBackColor.ToGcColor().ToWpfSystem());
				bool isRTL = FlowDirection == FlowDirection.RightToLeft;

				foreach (var area in highlight.Areas)
				{
					// Each highlight area is clipped to the page rectangle, sized from the page
					// view converted to WPF units.
					var pageBounds = new Rect(new Point(), view.Size.ToWpfSystem());
					var bounds = area.Bounds.ToWpfSystem();
					bounds.Intersect(pageBounds);

					if (isRTL)
					{
						// For some reason WPF can display rectangles with int coordinates, but it always draws rectangle border on the right if we mirror the image (RTL)
						// WPF draws rectangle border on both sides if we use int coordinates and no mirror option. The issue reproduced only on specific DPI (150% in our case),
						// also bug reproduced on other WPF applications (on other float coodinates, for example 213).
						// So here what we do is checking this case and pushing the image to the right if we are going to draw in RTL mode and escape double border.
						bounds.X = pageBounds.Width - bounds.Left - bounds.Width;
					}

					// For example, in RTL on a page 8 wide, an area at X 1 with width 2 is moved
					// to X 5; a 2 by 1 area at zoom 1.5 becomes a 3 by 1.5 rectangle.
					var areaBounds = bounds.ToWpfRenderSystem();
					var select = new Rectangle
					{
						Height = areaBounds.Height * _viewModel.Zoom,
						Width = areaBounds.Width * _viewModel.Zoom,
						StrokeThickness = StrokeThickness,
						Stroke = foreground,
						Fill = background
					};

					var left = areaBounds.Left * _viewModel.Zoom;
					// In RTL the left edge is floored to a whole unit, so 12.7 becomes 12.
					if (isRTL)
						left = Math.Floor(left);

					Canvas.SetLeft(select, left);
					Canvas.SetTop(select, areaBounds.Top * _viewModel.Zoom);
					canvas.Children.Add(select);
				}
			}
		}

		/// <summary>
		/// Scales the one-unit border by zoom, so zoom 2 gives 2 on every side; dashboards get zero
		/// whatever the zoom.
		/// </summary>
		private void UpdateBorderThickness()
		{
			if (_viewModel.IsDashboard)
			{
				PageBorderThickness = DashboardPageViewBorderThickness;
				return;
			}

			// For non-dashboards the thickness is left as is when the template has no page border
			// part.
			if (_border == null)
				return;

			var zoom = _viewModel.Zoom;
			PageBorderThickness = new Thickness(
				PageViewBorderThickness.Left * zoom,
				PageViewBorderThickness.Top * zoom,
				PageViewBorderThickness.Right * zoom,
				PageViewBorderThickness.Bottom * zoom);
		}

		/// <summary>
		/// Gets or sets IsUIEnabled property.
		/// </summary>
		public bool IsUIEnabled
		{
			get { return (bool)GetValue(IsUIEnabledProperty); }
			set { SetValue(IsUIEnabledProperty, value); }
		}

		/// <summary>
		/// Gets or sets PageView. 
		/// </summary>
		public GrapeCity.Viewer.Common.PageView PageView
		{
			get { return (GrapeCity.Viewer.Common.PageView)GetValue(PageViewProperty); }
			set { SetValue(PageViewProperty, value); }
		}

		/// <summary>
		/// Gets or sets PageViewSize.
		/// </summary>
		public Size PageViewSize
		{
			get { return (Size)GetValue(PageViewSizeProperty); }
			set { SetValue(PageViewSizeProperty, value); }
		}

		/// <summary>
		/// Set by UpdateBorderThickness; it starts at one unit on each side.
		/// </summary>
		public Thickness PageBorderThickness
		{
			get { return (Thickness)GetValue(PageBorderThicknessProperty); }
			set { SetValue(PageBorderThicknessProperty, value); }
		}

		private void UpdateBehaviors()
		{
			if (_viewModel == null)
				return;

			// Copies the model's flag onto the dependency property so the template can react to
			// it.
			IsUIEnabled = _viewModel.IsUIEnabled;

			// Behaviors can be enabled only when a ScrollViewer exists to host them.
			var isScrollViewerAttached = _zoomView != null && _zoomView.ScrollViewer != null;

			foreach (var b in _behaviors)
			{
				if (_zoomView != null)
					((IBehavior)b).HostObject = _zoomView.ScrollViewer;

				// The pan behavior also needs MouseMode.Pan; the others need only a ScrollViewer
				// and enabled UI.
				if (b is PanModeBehavior)
					b.IsEnabled = isScrollViewerAttached && _viewModel.IsUIEnabled && _viewModel.MouseMode == MouseMode.Pan;
				else
					b.IsEnabled = isScrollViewerAttached && _viewModel.IsUIEnabled;
			}
		}

		internal ContentControl HighlightPageForTests => _highlightPage;

		internal ZoomView ZoomViewForTest => _zoomView;

		internal SinglePageViewModel ViewModelForTest => _viewModel;

		/// <summary>
		/// Six behaviors are added in a fixed order, which is the order UpdateBehaviors visits
		/// them; the pan and navigation instances are also returned through the out parameters.
		/// </summary>
		private void AttachBehaviors(out PanModeBehavior panModeBehavior, out NavigationBehavior navigationBehavior)
		{
			_behaviors.Clear();

			var copySelectBehavior = new CopySelectBehavior();
			_behaviors.Add(copySelectBehavior);

			var documentBehavior = new DocumentBehavior();
			_behaviors.Add(documentBehavior);

			var zoomBehavior = new MouseWheelZoomBehavior();
			_behaviors.Add(zoomBehavior);

			var changeViewTypeBehavior = new ChangeViewTypeBehavior();
			_behaviors.Add(changeViewTypeBehavior);

			navigationBehavior = new NavigationBehavior();
			_behaviors.Add(navigationBehavior);

			panModeBehavior = new PanModeBehavior();
			_behaviors.Add(panModeBehavior);
		}

		/// <inheritdoc />
		public void Dispose()
		{
			// Releases the current model's subscriptions.
			_disposables.Dispose();
		}

		/// <summary>
		/// Sets PageViewSize at 96 pixels per unit of page size, adding both border widths when the
		/// border part exists. For example, an 8.5 by 11 page with a border gives 818 by 1058.
		/// Without a page view or zoom view, or with a dimension that is not positive, the size
		/// becomes Empty.
		/// </summary>
		private static void PageViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var viewer = (SinglePageViewer)d;
			var pageView = (GrapeCity.Viewer.Common.PageView)e.NewValue;
			viewer.UpdateBorderThickness();
			// The highlight overlay is redrawn here only while the viewer is visible.
			if (viewer.Visibility == Visibility.Visible)
			{
				viewer.UpdateHighlightPage();
			}

			if (pageView != null && viewer._border != null && pageView.Size.Width > 0 &&
				pageView.Size.Height > 0 && viewer._zoomView != null)
			{
				var height = PageViewBorderThickness.Bottom + PageViewBorderThickness.Top;
				var width = PageViewBorderThickness.Left + PageViewBorderThickness.Right;

				viewer.PageViewSize = new Size(
					pageView.Size.Width * 96 + width,
					pageView.Size.Height * 96 + height);
				return;
			}

			if (pageView != null && pageView.Size.Width > 0 &&
				pageView.Size.Height > 0 && viewer._zoomView != null)
			{
				viewer.PageViewSize = new Size(
					pageView.Size.Width * 96,
					pageView.Size.Height * 96);
				return;
			}

			viewer.PageViewSize = Size.Empty;
		}

		/// <summary>
		/// Gets the rendering context.
		/// </summary>
		/// <value>A <see cref="PageViewerRenderContext"/>.</value>
		public PageViewerRenderContext RenderContext
		{
			// Created on first access and reused afterwards.
			get { return _renderContext ?? (_renderContext = new PageViewerRenderContext()); }
		}
	}
}
