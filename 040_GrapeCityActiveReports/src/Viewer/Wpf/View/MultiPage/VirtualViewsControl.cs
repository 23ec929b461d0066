using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage
{
	/// <summary>
	/// Provides functionality for displaying virtual content in a multi-page view.
	/// </summary>
	[DesignTimeVisible(false)]
	public class VirtualViewsControl : Panel, IScrollInfo, IDisposable
	{
		/// <summary>
		/// Dependency property for item template
		/// </summary>
		public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(VirtualViewsControl), new PropertyMetadata(ItemTemplateChanged));

		/// <summary>
		/// Dependency property that describes whether page should be centered on scroll.
		/// </summary>
		public static readonly DependencyProperty RepositionPageProperty = DependencyProperty.Register("RepositionPage", typeof(bool), typeof(VirtualViewsControl), new PropertyMetadata(false));

		/// <summary>
		/// Dependency property that describes horizontal or vertical step in pixels on mouse wheel scroll.
		/// </summary>
		public static readonly DependencyProperty ScrollStepProperty = DependencyProperty.Register("ScrollStep", typeof(int), typeof(VirtualViewsControl), new PropertyMetadata(0));

		/// <summary>
		/// Dependency property that describes amount of columns in UI.
		/// </summary>
		public static readonly DependencyProperty ColumnCountProperty = DependencyProperty.Register("ColumnCount", typeof(int), typeof(VirtualViewsControl), new PropertyMetadata(3, ColumnCountChangedCallback));

		/// <summary>
		/// Dependency property that describes amount of rows in UI.
		/// </summary>
		public static readonly DependencyProperty RowCountProperty = DependencyProperty.Register("RowCount", typeof(int), typeof(VirtualViewsControl), new PropertyMetadata(2, RowCountChangedCallback));

		/// <summary>
		/// Dependency property that describes pages sizes in UI.
		/// </summary>
		public static readonly DependencyProperty ItemSizeProperty = DependencyProperty.Register("ItemSize", typeof(Size), typeof(VirtualViewsControl), new PropertyMetadata(Size.Empty, ItemSizeChangedCallback));

		/// <summary>
		/// Dependency property that describes zoom in UI.
		/// </summary>
		public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(VirtualViewsControl), new PropertyMetadata(1.0, ZoomChangedCallback));

		/// <summary>
		/// Dependency property that describes vertical padding in UI.
		/// </summary>
		public static readonly DependencyProperty VerticalPaddingProperty = DependencyProperty.Register("VerticalPadding", typeof(double), typeof(VirtualViewsControl), new PropertyMetadata(0.0, VerticalPaddingCallback));

		/// <summary>
		/// Dependency property that describes horizontal padding in UI.
		/// </summary>
		public static readonly DependencyProperty HorizontalPaddingProperty = DependencyProperty.Register("HorizontalPadding", typeof(double), typeof(VirtualViewsControl), new PropertyMetadata(0.0, HorizontalPaddingCallback));

		/// <summary>
		/// Dependency property for storing calculated zoom for UI.
		/// </summary>
		public static readonly DependencyProperty CalculatedZoomProperty = DependencyProperty.Register("CalculatedZoom", typeof(double), typeof(VirtualViewsControl), new PropertyMetadata(1.0));

		/// <summary>
		/// Dependency property that describes continuous mode.
		/// </summary>
		public static readonly DependencyProperty ContinuousModeProperty = DependencyProperty.Register("ContinuousMode", typeof(bool), typeof(VirtualViewsControl), new PropertyMetadata(false, ContinuousModeChangedCallback));

		/// <summary>
		/// Dependency property that describes index of selected page.
		/// </summary>
		public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(VirtualViewsControl), new PropertyMetadata(-1, SelectedIndexChangedCallback));

		/// <summary>
		/// Dependency property that indicates collection of report pages.
		/// </summary>
		public static readonly DependencyProperty PagesProperty = DependencyProperty.Register("Pages", typeof(ObservableCollection<IPageModel>), typeof(VirtualViewsControl), new PropertyMetadata(null, PagesChangedCallback));

		/// <summary>
		/// Dependency property that indicates view mode of report pages.
		/// </summary>
		public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register("ViewMode", typeof(ViewMode), typeof(VirtualViewsControl), new PropertyMetadata(ViewMode.ScaleToFit, ViewModeChangedCallback));

		private const int MaxPoolSize = 200;
		private const double Epsilon = 0.000001;
		private const int MaxRowCount = 10;
		private const int MaxColumnCount = 10;

		private readonly List<VirtualViewsControlItem> _uiItemsPool = new List<VirtualViewsControlItem>();
		private Size _extent = new Size(0, 0);
		private Point _offset = new Point(0, 0);
		private Size _viewportSize = new Size(0, 0);

		private readonly Rect _emptyRect;
		private readonly Size _emptySize;
		private readonly IDictionary<VirtualViewsControlItem, Rect> _layout;
		private Size _actualItemSize;
		private int _colCount;
		private VirtualViewsControlItem _selectedItem;
		private bool _internalUpdate;

		private ControlTemplate _itemTemplate;
		private ScrollViewer _owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="VirtualViewsControl"/> class.
		/// </summary>
		public VirtualViewsControl()
		{
			_layout = new Dictionary<VirtualViewsControlItem, Rect>();
		}

		/// <summary>
		/// The pool is cleared before the new template is stored, so no view made from the old
		/// template is reused.
		/// </summary>
		private static void ItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mpview = (VirtualViewsControl) d;
			mpview.ClearPool();
			mpview._itemTemplate = (ControlTemplate) e.NewValue;
			mpview.UpdateControlView();
		}

		/// <summary>
		/// Gets or sets the template to display content provided by Pages.
		/// </summary>
		public ControlTemplate ItemTemplate
		{
			get { return (ControlTemplate) GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether visible part of a page should be centered if the page is out of the scrollviewer.
		/// </summary>
		public bool RepositionPage
		{
			get { return (bool) GetValue(RepositionPageProperty); }
			set { SetValue(RepositionPageProperty, value); }
		}

		/// <summary>
		/// Gets or sets the number of pixels to scroll during single mouse wheel scroll.
		/// </summary>
		public int ScrollStep
		{
			get { return (int) GetValue(ScrollStepProperty); }
			set { SetValue(ScrollStepProperty, value); }
		}

		/// <summary>
		/// Gets or sets the number of columns to display.
		/// </summary>
		public int ColumnCount
		{
			get { return (int) GetValue(ColumnCountProperty); }
			set { SetValue(ColumnCountProperty, value); }
		}

		/// <summary>
		/// Gets or sets the number of rows to display.
		/// </summary>
		public int RowCount
		{
			get { return (int) GetValue(RowCountProperty); }
			set { SetValue(RowCountProperty, value); }
		}

		/// <summary>
		/// Gets or sets the size of page in pixels.
		/// </summary>
		public Size ItemSize
		{
			get { return (Size) GetValue(ItemSizeProperty); }
			set { SetValue(ItemSizeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the zoom of pages.
		/// </summary>
		public double Zoom
		{
			get { return (double) GetValue(ZoomProperty); }
			set { SetValue(ZoomProperty, value); }
		}

		/// <summary>
		/// Gets or sets the vertical padding between pages in pixels.
		/// </summary>
		public double VerticalPadding
		{
			get { return (double) GetValue(VerticalPaddingProperty); }
			set { SetValue(VerticalPaddingProperty, value); }
		}

		/// <summary>
		/// Gets or sets the horizontal padding between pages in pixels.
		/// </summary>
		public double HorizontalPadding
		{
			get { return (double) GetValue(HorizontalPaddingProperty); }
			set { SetValue(HorizontalPaddingProperty, value); }
		}

		/// <summary>
		/// Gets or sets the calculated zoom of pages
		/// </summary>
		public double CalculatedZoom
		{
			get { return (double) GetValue(CalculatedZoomProperty); }
			private set { SetValue(CalculatedZoomProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether pages should be attached to each other.
		/// </summary>
		public bool ContinuousMode
		{
			get { return (bool) GetValue(ContinuousModeProperty); }
			set { SetValue(ContinuousModeProperty, value); }
		}

		/// <summary>
		/// After the relayout finishes, the selected page is scrolled back into view.
		/// </summary>
		private static void ContinuousModeChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;
			mpview.UpdateControlView();
			mpview.InvokeOnLayoutUpdated(() =>
			{
				mpview.ScrollToIndex(mpview.SelectedIndex);
			});
		}

		private static void VerticalPaddingCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;

			// zoom depends on vertical padding
			mpview.UpdateControlView();
		}

		private static void HorizontalPaddingCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;

			// zoom depends on horizontal padding
			mpview.UpdateControlView();
		}

		private static void ColumnCountChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;

			int newValue = (int) args.NewValue;
			// 0 is allowed, and measure treats it as an unknown count.
			if (newValue < 0 || newValue > MaxColumnCount)
				throw new ArgumentOutOfRangeException(args.Property.Name, newValue, $"Expected value between 0 and {MaxColumnCount}");

			mpview.UpdateControlView();
		}

		private static void RowCountChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;

			int newValue = (int) args.NewValue;
			if (newValue < 0 || newValue > MaxRowCount)
				throw new ArgumentOutOfRangeException(args.Property.Name, newValue, $"Expected value between 0 and {MaxRowCount}");

			mpview.UpdateControlView();
		}

		/// <summary>
		/// Views are sized when they are laid out, so an item size change rebuilds them.
		/// </summary>
		private static void ItemSizeChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;

			mpview.ClearPool();
			mpview.UpdateControlView();
		}

		private static void ZoomChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;
			mpview.UpdateControlView();
			mpview.InvokeOnLayoutUpdated(() =>
			{
				mpview.ScrollToIndex(mpview.SelectedIndex);
			});
		}

		private static void ViewModeChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;
			if (!Enum.IsDefined(typeof(ViewMode), args.NewValue))
				throw new InvalidEnumArgumentException(args.Property.Name, (int) args.NewValue, typeof(ViewMode));

			mpview.UpdateControlView();
		}

		/// <summary>
		/// Creates count new views from ItemTemplate, up to MaxPoolSize in all. Each view starts
		/// free, with index -1, and is added as a child.
		/// </summary>
		private void ExpandPool(int count)
		{
			if (_itemTemplate == null)
				throw new ArgumentNullException("ItemTemplate should be specified");

			if (_uiItemsPool.Count + count > MaxPoolSize)
				throw new ArgumentOutOfRangeException("count", $"Pool size can not be more than {MaxPoolSize}.");

			int startPoolIndex = _uiItemsPool.Count;
			_uiItemsPool.AddRange(Enumerable.Range(startPoolIndex, count).Select(_ =>
			{
				var myItemView = _itemTemplate.LoadContent() as VirtualViewsControlItem;
				if (myItemView == null)
					throw new ArgumentNullException("ItemTemplate cannot produce VirtualViewsControlItem controls");

				myItemView.Selected += OnItemSelected;
				myItemView.Unselected += OnItemUnselected;
				myItemView.Index = -1;

				return myItemView;
			}));

			for (int i = startPoolIndex; i < _uiItemsPool.Count; i++)
			{
				var myItemView = _uiItemsPool[i];
				Children.Add(myItemView);
			}
		}

		/// <summary>
		/// Gets or sets the current index of the selected item.
		/// </summary>
		public int SelectedIndex
		{
			get { return (int) GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		private static void SelectedIndexChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;
			int index = (int) args.NewValue;
			mpview.ScrollToIndex(index);

			// Selection is applied at background priority, after the scroll above has caused a
			// relayout and the target page has a view.
			mpview.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Windows.Forms.MethodInvoker(() =>
			{
				mpview.UpdateLayout();
				mpview.SelectIndex(index);
			}));
		}

		/// <summary>
		/// Selects the pooled view showing the page at index. If no view shows it yet, nothing is
		/// marked here; LayoutItem marks it when it is laid out.
		/// </summary>
		private void SelectIndex(int index)
		{
			if (index < 0 || index >= KnownPageCount)
				return;

			if (_selectedItem != null && _selectedItem.Index == index)
				return;

			if (_selectedItem != null && _selectedItem.Index != index)
			{
				_selectedItem.InternalSelection = true;
				_selectedItem.IsSelected = false;
				_selectedItem.InternalSelection = false;
			}

			foreach (var pooledItemView in _uiItemsPool)
			{
				if (pooledItemView.Index == index)
				{
					pooledItemView.InternalSelection = true;
					pooledItemView.IsSelected = true;
					pooledItemView.InternalSelection = false;
					_selectedItem = pooledItemView;
					break;
				}
			}
		}

		private void OnItemSelected(object sender, EventArgs eventArgs)
		{
			var item = (VirtualViewsControlItem) sender;
			if (_selectedItem != null && _selectedItem.Index != item.Index)
			{
				_selectedItem.InternalSelection = true;
				_selectedItem.IsSelected = false;
				_selectedItem.InternalSelection = false;
			}

			_selectedItem = item;
			if (SelectedIndex != item.Index)
				SelectedIndex = item.Index;
		}

		/// <summary>
		/// Unselecting a page through the UI clears the selection for the whole control.
		/// </summary>
		private void OnItemUnselected(object sender, EventArgs eventArgs)
		{
			_selectedItem = null;
			SelectedIndex = -1;
		}

		private void ScrollToIndex(int index)
		{
			if (index < 0 || index >= KnownPageCount)
				return;

			// Nothing is scrolled before the first measure has produced the column count and cell
			// size.
			if (_colCount == 0 || _actualItemSize.Width < Epsilon || _actualItemSize.Height < Epsilon)
				return;

			int row = index / _colCount;
			int col = index % _colCount;

			Point location = new Point(col * _actualItemSize.Width, row * _actualItemSize.Height);
			if (_owner != null)
			{
				ScrollHorizontally(location);
				ScrollVertically(location);
			}
		}

		private void ScrollHorizontally(Point location)
		{
			// The page is wider than the viewport on both sides, so the horizontal position is
			// left unchanged.
			if (location.X < HorizontalOffset - Epsilon && location.X + _actualItemSize.Width > HorizontalOffset + _viewportSize.Width + Epsilon)
			{
				return;
			}
			else if (location.X > HorizontalOffset - Epsilon && location.X + _actualItemSize.Width > HorizontalOffset + _viewportSize.Width + Epsilon)
			{
				_owner.ScrollToHorizontalOffset(Math.Min(location.X, location.X - _viewportSize.Width + _actualItemSize.Width));
			}
			else if (location.X < HorizontalOffset - Epsilon && location.X + _actualItemSize.Width < HorizontalOffset + _viewportSize.Width + Epsilon)
			{
				_owner.ScrollToHorizontalOffset(Math.Max(location.X, location.X - _viewportSize.Width + _actualItemSize.Width));
			}
			else if (location.X < HorizontalOffset - Epsilon)
			{
				_owner.ScrollToHorizontalOffset(location.X);
			}
			else if (location.X + _actualItemSize.Width > HorizontalOffset + _viewportSize.Width + Epsilon)
			{
				_owner.ScrollToHorizontalOffset(location.X - _viewportSize.Width + _actualItemSize.Width);
			}
		}

		private void ScrollVertically(Point location)
		{
			// Each branch brings the cell into view with the least movement. When RepositionPage
			// is set, the page top is aligned to the viewport top instead.
			if (location.Y < VerticalOffset - Epsilon && location.Y + _actualItemSize.Height > VerticalOffset + _viewportSize.Height + Epsilon)
			{
				if (RepositionPage)
					_owner.ScrollToVerticalOffset(location.Y);
			}
			else if (location.Y > VerticalOffset - Epsilon && location.Y + _actualItemSize.Height > VerticalOffset + _viewportSize.Height + Epsilon)
			{
				if (RepositionPage)
					_owner.ScrollToVerticalOffset(location.Y);
				else
					_owner.ScrollToVerticalOffset(Math.Min(location.Y, location.Y - _viewportSize.Height + _actualItemSize.Height));
			}
			else if (location.Y < VerticalOffset - Epsilon && location.Y + _actualItemSize.Height < VerticalOffset + _viewportSize.Height + Epsilon)
			{
				if (RepositionPage)
					_owner.ScrollToVerticalOffset(location.Y);
				else
					_owner.ScrollToVerticalOffset(Math.Max(location.Y, location.Y - _viewportSize.Height + _actualItemSize.Height));
			}
			else if (location.Y < VerticalOffset - Epsilon)
			{
				_owner.ScrollToVerticalOffset(location.Y);
			}
			else if (location.Y + _actualItemSize.Height > VerticalOffset + _viewportSize.Height + Epsilon)
			{
				if (RepositionPage)
					_owner.ScrollToVerticalOffset(location.Y);
				else
					_owner.ScrollToVerticalOffset(location.Y - _viewportSize.Height + _actualItemSize.Height);
			}
		}

		/// <summary>
		/// Gets or sets the pages collection.
		/// </summary>
		public ObservableCollection<IPageModel> Pages
		{
			get { return (ObservableCollection<IPageModel>) GetValue(PagesProperty); }
			set { SetValue(PagesProperty, value); }
		}

		/// <summary>
		/// Moves the collection change subscription to the new collection and resets scrolling to
		/// the top left.
		/// </summary>
		private static void PagesChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var mpview = (VirtualViewsControl) dependencyObject;
			if (args.OldValue is INotifyCollectionChanged oldCollection)
				oldCollection.CollectionChanged -= mpview.CollectionOnCollectionChanged;

			if (args.NewValue is INotifyCollectionChanged newCollection)
				newCollection.CollectionChanged += mpview.CollectionOnCollectionChanged;

			mpview.SetHorizontalOffset(0);
			mpview.SetVerticalOffset(0);
			mpview.UpdateControlView();
		}

		/// <summary>
		/// Any change to the page collection schedules a new measure, which rebinds the views.
		/// </summary>
		private void CollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			InvalidateMeasure();
		}

		/// <summary>
		/// Gets or sets view mode of the control.
		/// </summary>
		public ViewMode ViewMode
		{
			get { return (ViewMode) GetValue(ViewModeProperty); }
			set { SetValue(ViewModeProperty, value); }
		}

		private int KnownPageCount => Pages?.Count ?? 0;

		internal int CalculatedColumnCount => _colCount;

		internal IEnumerable<VirtualViewsControlItem> Items => _layout.Keys;

		/// <summary>
		/// Called to measure a control.
		/// </summary>
		/// <param name="availableSize">The available size that parent can give to the child. Value can be
		///   Infinity, a real number or it can be Auto.. Parents can call on their child's
		///   MeasureOverride() with any availableSize they choose. A container will typically
		///   either re-direct MeasureOverride() to a Layout virtual, which will compute sizes
		///   of the container based on its own layout logic and sizes of its children, or a
		///   control can directly make its own size based on information from MeasureOverride,
		///   perhaps calling MeasureOverride on its children as part of the computation.
		///   Implementers of MeasureOverride should never return a Size that has NaN or Infinty
		///   as width and/or height, even if availableSize has one or both of those conditions.
		///   Also, implementations of virtual methods should never make an ArgumentException
		///   or other exceptions derived from it. Exceptions from virtual method implementations
		///   will be permitted (may change in future if appropriate) and unhandled.
		///   </param>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Re-entrancy guard: while the deferred zoom write-back sets Zoom, measure returns the
			// available size unchanged and keeps the current layout, so the change does not
			// trigger a second full layout pass.
			if (_internalUpdate)
			{
				base.MeasureOverride(availableSize);
				return availableSize;
			}

			_layout.Clear();

			// No layout is done when the control is disabled, hidden before its first sizing,
			// given no item size, or given no room beyond the padding. All pooled views are
			// released and the extent becomes empty.
			if (!IsEnabled || (!IsVisible && _viewportSize == _emptySize) ||
				ItemSize.Width <= 0 || ItemSize.Height <= 0 ||
				availableSize.Width <= HorizontalPadding || availableSize.Height <= VerticalPadding)
			{
				//hide all views
				foreach (var item in _uiItemsPool)
					UnLayoutItem(item);

				_extent = _emptySize;
				base.MeasureOverride(_extent);
				return _extent;
			}

			_viewportSize = availableSize;

			var zoom = Zoom;
			_actualItemSize = ItemSize
				.Scale(zoom)
				.Grow(HorizontalPadding, VerticalPadding);
			_colCount = 0;
			
			// Continuous mode always lays out as Fixed, a single column, whatever ViewMode says.
			var viewMode = ContinuousMode ? ViewMode.Fixed : ViewMode;
			switch (viewMode)
			{
				case ViewMode.Fixed:
					_colCount = ColumnCount;

					var dataContext = DataContext as MultiPageViewModel;
					if (dataContext != null)
					{
						switch (dataContext.ZoomMode)
						{
							case ZoomMode.PageWidth:
								zoom = (availableSize.Width - HorizontalPadding) / ItemSize.Width;
								break;
							case ZoomMode.WholePage:
								zoom = Math.Min((availableSize.Width - HorizontalPadding) / ItemSize.Width,
									(availableSize.Height - VerticalPadding) / ItemSize.Height);
								break;
							case ZoomMode.Percent: // FromCode is the same mode
								// keep default Zoom value for these modes
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}
					}
					break;
				case ViewMode.ScaleToFit:
					_colCount = ColumnCount;
					// A zero row or column count is replaced by Epsilon, so the fit formula does
					// not divide by zero. The result is a very large zoom, which the clamp below
					// limits to 8.
					var rowCount = RowCount == 0 ? Epsilon : RowCount;
					var columnCount = ColumnCount == 0 ? Epsilon : ColumnCount;
					// The zoom that fits ColumnCount x RowCount pages, padding included. For
					// example, width 1000, 2 columns, padding 10 and item width 400 give
					// (1000-20)/800 = 1.225; the smaller of the width ratio and the height ratio
					// is used.
					zoom =
						Math.Min((availableSize.Width - columnCount * HorizontalPadding) / (columnCount * ItemSize.Width),
							(availableSize.Height - rowCount * VerticalPadding) / (rowCount * ItemSize.Height));
					break;

				case ViewMode.Wrap:
					// Wrap fits as many whole cells as the viewport width allows, never more than
					// the page count. A result of 0 is raised to 1 further down.
					_colCount = (int) Math.Floor(_viewportSize.Width / _actualItemSize.Width);
					_colCount = Math.Min(_colCount, KnownPageCount);
					break;
			}

			// Zoom is clamped to [0.1, 8] whatever the mode or input.
			zoom = Math.Min(8, zoom);
			zoom = Math.Max(0.1, zoom);

			// The computed zoom goes back into Zoom only after layout, on a later dispatcher pass,
			// and only in non-continuous ScaleToFit mode while the control is visible and enabled.
			// Other modes keep Zoom as set and publish the value through CalculatedZoom only.
			if (Math.Abs(CalculatedZoom - zoom) > 0.001)
			{
				this.InvokeOnLayoutUpdated(() => Dispatcher.BeginInvoke(new Action(() =>
				{
					if (Math.Abs(Zoom - zoom) > 0.001)
					{
						if (IsVisible)
						{
							if (IsEnabled)
							{
								if (!ContinuousMode && this.ViewMode == ViewMode.ScaleToFit)
								{
									_internalUpdate = true;
									Zoom = zoom;
									_internalUpdate = false;
								}
							}
						}
					}
				})));
			}

			// The cell size is computed again because zoom may have changed above. The first value
			// is based on the raw Zoom and is used only by the Wrap column count.
			_actualItemSize = ItemSize
				.Scale(zoom)
				.Grow(HorizontalPadding, VerticalPadding);

			CalculatedZoom = zoom;

			// From here on _colCount is at least 1, so the divisions below and in ScrollToIndex
			// are safe. Row count is a ceiling division; for example, 7 pages in 3 columns give 3
			// rows.
			_colCount = ContinuousMode ? 1 : Math.Max(_colCount, 1);
			var rowsCount = (KnownPageCount + _colCount - 1) / _colCount;

			// With a zero row or column count, scrolling is reset to the origin.
			if (RowCount == 0 || ColumnCount == 0)
			{
				//unknown value of these properties - we should update scrolling
				SetHorizontalOffset(0);
				SetVerticalOffset(0);
			}

			// dx centres the grid horizontally when it is narrower than the viewport, then
			// subtracts the horizontal scroll offset.
			var dx = Math.Max(0, (ViewportWidth - _colCount * _actualItemSize.Width) / 2) - HorizontalOffset;

			var visiblePageIndexes = new HashSet<int>(GetVisiblePages());
			if (Math.Min(visiblePageIndexes.Count, MaxPoolSize) > _uiItemsPool.Count)
				ExpandPool(Math.Min(visiblePageIndexes.Count, MaxPoolSize) - _uiItemsPool.Count);
			// _selectedItem is reset here and set again by LayoutItem when the selected page is
			// among the laid-out pages.
			_selectedItem = null;
			Func<int, Rect> getPageRect = index =>
			{
				var rect = GetPageRect(index, _colCount, zoom);
				return rect.Move(dx, -VerticalOffset);
			};
			LayoutItems(visiblePageIndexes, getPageRect);

			var actualExtentWidth = viewMode == ViewMode.ScaleToFit
				? availableSize.Width
				: _colCount * _actualItemSize.Width;

			_extent = new Size(actualExtentWidth, rowsCount * _actualItemSize.Height);
			if (ScrollOwner != null)
				ScrollOwner.InvalidateScrollInfo();

			// The desired size uses the unzoomed item height, while the scroll extent above uses
			// the zoomed cell size.
			var size = new Size(availableSize.Width, rowsCount * (ItemSize.Height + VerticalPadding));
			base.MeasureOverride(size);

			return size;
		}

		/// <summary>
		/// Returns the point relative to the top left of the laid-out page under it, and that
		/// page's index, or -1 and an empty point.
		/// </summary>
		internal System.Drawing.PointF GetLocationInPage(Point pointF, out int pageIndex)
		{
			Rect? boundsRelativeToContainer;
			foreach (var pair in _layout)
			{
				VirtualViewsControlItem pooledItemView = pair.Key;
				boundsRelativeToContainer = pooledItemView.GetBoundsRelativeTo(this);
				if (!boundsRelativeToContainer.HasValue)
					continue;

				if (!boundsRelativeToContainer.Value.Contains(pointF))
					continue;

				pageIndex = pooledItemView.Index;
				return new System.Drawing.PointF((float) (pointF.X - boundsRelativeToContainer.Value.X), (float) (pointF.Y - boundsRelativeToContainer.Value.Y));
			}
			pageIndex = -1;
			return System.Drawing.PointF.Empty;
		}

		private void LayoutItems(ICollection<int> visiblePageIndexes, Func<int, Rect> getPageRect)
		{
			// Pass 1 keeps views already bound to a visible page in place. Views not needed are
			// rotated to the back of the queue. Each view is visited once, because the loop runs
			// for the original count.
			var candidates = new Queue<VirtualViewsControlItem>(_uiItemsPool);
			for (var i = candidates.Count; i > 0; i--)
			{
				var item = candidates.Dequeue();
				if (!visiblePageIndexes.Contains(item.Index))
				{
					candidates.Enqueue(item);
					continue;
				}

				// A view whose index no longer matches the page at that index, or points past the
				// end, is treated as stale. The loop stops here, so the remaining views go to
				// rebinding in pass 2.
				if (item.Index >= 0 && (item.Index >= Pages.Count || item.DataContext != Pages[item.Index]))
				{
					candidates.Enqueue(item);
					break;
				}

				LayoutItem(item, getPageRect(item.Index));
				visiblePageIndexes.Remove(item.Index);
			}

			// Pass 2 binds free views to visible pages that still have no view. Pages beyond the
			// pool size stay without a view.
			foreach (var pageIndex in visiblePageIndexes)
			{
				if (candidates.Count == 0)
					break;

				var item = candidates.Dequeue();
				item.DataContext = Pages[pageIndex];
				item.Index = pageIndex;
				LayoutItem(item, getPageRect(pageIndex));
			}

			// Views that are left over are cleared and collapsed so they no longer show a page.
			foreach (var item in candidates)
			{
				UnLayoutItem(item);
			}
		}

		private void UnLayoutItem(VirtualViewsControlItem pooledItemView)
		{
			// Index -1 marks a view that is already free, so releasing it again does nothing.
			if (pooledItemView.Index == -1)
				return;

			pooledItemView.DataContext = null;
			pooledItemView.Index = -1;

			// Measuring with an empty size makes DesiredSize empty, so ArrangeOverride places the
			// view in the empty rect.
			pooledItemView.Measure(Size.Empty);

			pooledItemView.InternalSelection = true;
			pooledItemView.IsSelected = false;
			pooledItemView.InternalSelection = false;
		}

		private void LayoutItem(VirtualViewsControlItem item, Rect place)
		{
			item.Measure(place.Size);

			// InternalSelection is raised around IsSelected changes made by code. The item events
			// use it to tell these changes apart from user selection; the same pattern appears
			// elsewhere in this class.
			item.InternalSelection = true;
			var selected = item.Index == SelectedIndex;
			if (selected != item.IsSelected)
				item.IsSelected = selected;
			if (selected)
				_selectedItem = item;

			item.InternalSelection = false;

			_layout.Add(item, place);
		}

		internal IEnumerable<int> GetVisiblePages()
		{
			return GetVisiblePages(
				Pages != null ? Pages.Count : 0,
				_offset,
				_actualItemSize,
				_viewportSize,
				ContinuousMode,
				ViewMode,
				_colCount,
				2
			);
		}

		internal static IEnumerable<int> GetVisiblePages(int pagesCount, Point offset, Size actualItemSize, Size viewPortSize,
			bool continuousMode, ViewMode viewMode, int colCount, int includedNeighborhood)
		{
			if (pagesCount == 0)
				yield break;

			// Rows visible from the offset: the first row is the floor of offset / cell height,
			// and the count is the ceiling of the bottom edge minus the first row, at least 1.
			var rowIndex = (int)Math.Floor(offset.Y / actualItemSize.Height);
			var colIndex = offset.X / actualItemSize.Width;
			var rowCount = (int)Math.Max(Math.Ceiling((offset.Y + viewPortSize.Height) / actualItemSize.Height) - rowIndex, 1);

			var colCountInRow = 0;
			if (continuousMode)
			{
				colCountInRow = 1;
			}
			else
			{
				switch (viewMode)
				{
					case ViewMode.Wrap:
						colCountInRow = Math.Max((int) ((offset.X + viewPortSize.Width) / actualItemSize.Width) - (int)colIndex + 1, 1);
						colCountInRow = Math.Min(colCount, colCountInRow);
						colCountInRow = Math.Max(colCountInRow, 1);
						break;

					case ViewMode.ScaleToFit:
					case ViewMode.Fixed:
						colCountInRow = colCount;
						break;
				}
			}

			// Adds up to includedNeighborhood rows above and below, so nearby pages are already
			// laid out while scrolling. It never goes above row 0.
			if (includedNeighborhood > 0)
			{
				var topNeighborhood = Math.Min(rowIndex, includedNeighborhood);
				var rowsCount = (int) Math.Ceiling((double) pagesCount / colCountInRow);
				var bottomNeighborhood = Math.Min(includedNeighborhood, rowsCount - rowIndex - rowCount);
				rowCount += topNeighborhood + bottomNeighborhood;
				rowIndex -= topNeighborhood;
			}

			for (var row = 0; row < rowCount; row++)
			{
				for (var col = 0; col < colCountInRow; col++)
				{
					// Index of the first page in the row, shifted by the fractional-truncated
					// start column. Enumeration ends at the first index beyond the page count.
					var index = colCountInRow * (rowIndex + row) + (int)colIndex;

					// out of page
					if (index + col >= pagesCount || index < 0)
						yield break;

					yield return (index + col);
				}
			}
		}

		private Rect GetPageRect(int pageIndex, int columnsCount, double zoom)
		{
			// Returns Rect.Empty for an out-of-range page, zero columns, or a degenerate cell
			// size.
			if (pageIndex < 0 || pageIndex >= Pages.Count || columnsCount == 0 ||
				_actualItemSize.Width < Epsilon || _actualItemSize.Height < Epsilon)
			{
				return Rect.Empty;
			}

			var row = pageIndex / columnsCount;
			var col = pageIndex % columnsCount;

			var location = new Point(col * (ItemSize.Width * zoom + HorizontalPadding),
				row * (ItemSize.Height * zoom + VerticalPadding));

			// The page size is scaled by 96 and then zoomed, giving the page's own size in WPF
			// units. The page is centred in its grid cell, so smaller pages sit in the middle.
			Size preferredSize = Pages[pageIndex].PageView.Size.Scale(96, 96)
				.Scale(zoom, zoom)
				.ToWpfSystem()
				.Grow(HorizontalPadding, VerticalPadding);

			var xd = (_actualItemSize.Width - preferredSize.Width) / 2;
			var yd = (_actualItemSize.Height - preferredSize.Height) / 2;

			return new Rect(location.X + xd, location.Y + yd,
				preferredSize.Width, preferredSize.Height);
		}

		/// <summary>
		/// When implemented in a derived class, positions child elements and
		/// determines a size for a <see cref="T:System.Windows.FrameworkElement"></see> derived
		/// class.
		/// </summary>
		/// <returns>
		/// The actual size that is used after the element is arranged in layout.
		/// </returns>
		/// <param name="finalSize">The final area within the parent that this
		/// object should use to arrange itself and its children.</param>
		protected override Size ArrangeOverride(Size finalSize)
		{
			if (_internalUpdate)
			{
				base.ArrangeOverride(finalSize);
				return finalSize;
			}

			foreach (VirtualViewsControlItem pooledItemView in Children)
			{
				// Views with a layout entry are placed at their rect; all others go to the empty
				// rect.
				if (pooledItemView != null && !pooledItemView.DesiredSize.IsEmpty && _layout.TryGetValue(pooledItemView, out var place))
					pooledItemView.Arrange(place);
				else
					pooledItemView?.Arrange(_emptyRect);
			}

			base.ArrangeOverride(finalSize);
			return finalSize;
		}

		#region IScrollInfo implementation

		/// <summary>
		/// When implemented in a derived class, gets or sets a value that indicates whether
		/// scrolling on the horizontal axis is possible.
		/// </summary>
		/// <returns>true if scrolling is possible; otherwise, false. This property has no default
		/// value.</returns>
		public bool CanHorizontallyScroll { get; set; }

		/// <summary>
		/// When implemented in a derived class, gets or sets a value that indicates whether
		/// scrolling on the vertical axis is possible.
		/// </summary>
		/// <returns>true if scrolling is possible; otherwise, false. This property has no default
		/// value.</returns>
		public bool CanVerticallyScroll { get; set; }

		/// <summary>
		/// When implemented in a derived class, gets a value that represents the height of
		/// the extent.
		/// </summary>
		/// <returns>The height, in pixels, of the extent.</returns>
		public double ExtentHeight => _extent.Height;

		/// <summary>
		/// When implemented in a derived class, gets a value that represents the width of
		/// the extent.
		/// </summary>
		/// <returns>The width, in pixels, of the extent.</returns>
		public double ExtentWidth => _extent.Width;

		/// <summary>
		/// When implemented in a derived class, gets a value that represents the horizontal
		/// offset of the scrolled content.
		/// </summary>
		/// <returns>The horizontal offset. This property has no default value.</returns>
		public double HorizontalOffset => _offset.X;

		/// <summary>
		/// When implemented in a derived class, gets a value that represents the vertical
		/// offset of the scrolled content.
		/// </summary>
		/// <returns>The vertical offset of the scrolled content.</returns>
		public double VerticalOffset => _offset.Y;

		/// <summary>
		/// When implemented in a derived class, scrolls down within content by one logical
		/// unit.
		/// </summary>
		public void LineDown()
		{
			// One line step is a fixed 15 pixels.
			SetVerticalOffset(VerticalOffset + 15);
		}

		/// <summary>
		/// When implemented in a derived class, scrolls left within content by one logical
		/// unit.
		/// </summary>
		public void LineLeft()
		{
			SetHorizontalOffset(HorizontalOffset - 15);
		}

		/// <summary>
		/// When implemented in a derived class, scrolls right within content after a user
		/// clicks the right arrow button.
		/// </summary>
		public void LineRight()
		{
			SetHorizontalOffset(HorizontalOffset + 15);
		}

		/// <summary>
		/// When implemented in a derived class, scrolls up within content after a user clicks
		/// the up arrow button.
		/// </summary>
		public void LineUp()
		{
			SetVerticalOffset(VerticalOffset - 15);
		}

		/// <summary>
		/// When implemented in a derived class, forces content to scroll until the coordinate
		/// space of a <see cref="T:System.Windows.Media.Visual"></see> object is visible.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Windows.Rect"></see> that is visible.
		/// </returns>
		/// <param name="visual">A <see cref="T:System.Windows.Media.Visual"></see> that becomes visible.</param>
		/// <param name="rectangle">A bounding rectangle that identifies the coordinate
		/// space to make visible.</param>
		public Rect MakeVisible(Visual visual, Rect rectangle)
		{
			if (visual == null)
				return Rect.Empty;

			// The lookup starts from this panel, not from visual, so it normally returns an empty
			// rect.
			var item = this.GetVisualAncestorsAndSelf()
				.OfType<VirtualViewsControlItem>()
				.FirstOrDefault();

			if (item != null && !item.DesiredSize.IsEmpty && _layout.TryGetValue(item, out var place))
				return place;

			return Rect.Empty;
		}

		/// <summary>
		/// When implemented in a derived class, scrolls down within content by a wheel delta.
		/// </summary>
		public void MouseWheelDown()
		{
			// A ScrollStep of 0 makes the wheel scroll one full viewport.
			if (ScrollStep != 0)
			{
				SetVerticalOffset(VerticalOffset + ScrollStep);
				return;
			}

			PageDown();
		}

		/// <summary>
		/// When implemented in a derived class, scrolls left within content by a wheel delta.
		/// </summary>
		public void MouseWheelLeft()
		{
			if (ScrollStep != 0)
			{
				SetHorizontalOffset(HorizontalOffset - ScrollStep);
				return;
			}
			PageLeft();
		}

		/// <summary>
		/// When implemented in a derived class, scrolls right within content by a wheel
		/// delta.
		/// </summary>
		public void MouseWheelRight()
		{
			if (ScrollStep != 0)
			{
				SetHorizontalOffset(HorizontalOffset + ScrollStep);
				return;
			}
			PageRight();
		}

		/// <summary>
		/// When implemented in a derived class, scrolls up within content by a wheel delta.
		/// </summary>
		public void MouseWheelUp()
		{
			if (ScrollStep != 0)
			{
				SetVerticalOffset(VerticalOffset - ScrollStep);
				return;
			}
			PageUp();
		}

		/// <summary>
		/// When implemented in a derived class, scrolls down within content by one page.
		/// </summary>
		public void PageDown()
		{
			SetVerticalOffset(VerticalOffset + _viewportSize.Height);
		}

		/// <summary>
		/// When implemented in a derived class, scrolls left within content by one page.
		/// </summary>
		public void PageLeft()
		{
			SetHorizontalOffset(HorizontalOffset - _viewportSize.Width);
		}

		/// <summary>
		/// When implemented in a derived class, scrolls right within content by one page.
		/// </summary>
		public void PageRight()
		{
			SetHorizontalOffset(HorizontalOffset + _viewportSize.Width);
		}

		/// <summary>
		/// When implemented in a derived class, scrolls up within content by one page.
		/// </summary>
		public void PageUp()
		{
			SetVerticalOffset(VerticalOffset - _viewportSize.Height);
		}

		/// <summary>
		/// When implemented in a derived class, gets or sets an <see cref="T:System.Windows.Controls.ScrollViewer"></see>
		/// element that controls scrolling behavior.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Windows.Controls.ScrollViewer"></see> that scrolls content. This
		/// property has no default value.
		/// </returns>
		public ScrollViewer ScrollOwner
		{
			get { return _owner; }
			set
			{
				if (_owner != null)
					_owner.SizeChanged -= OnOwnerSizeChanged;

				_owner = value;

				if (_owner != null)
					_owner.SizeChanged += OnOwnerSizeChanged;
			}
		}

		/// <summary>
		/// The selection is kept in view right away; the view itself is updated on a later
		/// dispatcher pass, after the resize has settled.
		/// </summary>
		private void OnOwnerSizeChanged(object sender, SizeChangedEventArgs e)
		{
			ScrollToIndex(SelectedIndex);

			Dispatcher.BeginInvoke(new Action(UpdateControlView));
		}

		private void UpdateScrolling()
		{
			if (_owner == null)
				return;

			_owner.ScrollToHorizontalOffset(HorizontalOffset);
			_owner.ScrollToVerticalOffset(VerticalOffset);
		}

		/// <summary>
		/// Detaches the handlers and disposes all pooled views. The views are created again on the
		/// next measure when they are needed.
		/// </summary>
		private void ClearPool()
		{
			Children.Clear();
			foreach (var pooledItemView in _uiItemsPool)
			{
				pooledItemView.Selected -= OnItemSelected;
				pooledItemView.Unselected -= OnItemUnselected;
				pooledItemView.Dispose();
			}

			_uiItemsPool.Clear();
		}

		private void UpdateControlView()
		{
			InvalidateMeasure();
			UpdateScrolling();
		}

		/// <summary>
		/// When implemented in a derived class, sets the value of the horizontal offset.
		/// </summary>
		/// <param name="offset">The horizontal offset.</param>
		public void SetHorizontalOffset(double offset)
		{
			// The offset is applied on a later dispatcher pass and not inline; the check inside
			// the callback drops requests that match the offset already applied.
			Dispatcher.BeginInvoke(() =>
			{
				if (_offset.X == offset)
					return;

				SetHorizontalOffsetImpl(offset);
				InvalidateMeasure();
			});
		}

		private void SetHorizontalOffsetImpl(double offset)
		{
			// Offsets are clamped to [0, extent - viewport]; when the content fits the viewport
			// the offset is always 0. For example, extent 1000 and viewport 400 give a maximum of
			// 600, so a request of 700 becomes 600.
			if (offset < 0 || _viewportSize.Width >= _extent.Width)
			{
				offset = 0;
			}
			else if (offset + _viewportSize.Width >= _extent.Width)
			{
				offset = _extent.Width - _viewportSize.Width;
			}

			_offset.X = offset;

			if (_owner != null)
				_owner.InvalidateScrollInfo();
		}

		private double _offsetY;

		/// <summary>
		/// When implemented in a derived class, sets the value of the vertical offset.
		/// </summary>
		/// <param name="offset">The vertical offset.</param>
		public void SetVerticalOffset(double offset)
		{
			// _offsetY records the last requested vertical offset before the deferred apply, so
			// repeated calls with the same value within one dispatcher cycle queue only one
			// update.
			if (_offsetY == offset)
				return;

			_offsetY = offset;
			Dispatcher.BeginInvoke(() =>
			{
				if (_offset.Y == offset)
					return;
				SetVerticalOffsetImpl(offset);
				InvalidateMeasure();
			});
		}

		private void SetVerticalOffsetImpl(double offset)
		{
			// Same clamp as the horizontal case: when the extent fits the viewport, or the request
			// is negative, the offset becomes 0; otherwise the offset is at most extent height
			// minus viewport height.
			if (offset < 0 || _viewportSize.Height >= _extent.Height)
			{
				offset = 0;
			}
			else if (offset + _viewportSize.Height >= _extent.Height)
			{
				offset = _extent.Height - _viewportSize.Height;
			}

			_offset.Y = offset;

			if (_owner != null)
				_owner.InvalidateScrollInfo();
		}

		/// <summary>
		/// When implemented in a derived class, gets the vertical size of the viewport
		/// for this content.
		/// </summary>
		/// <returns>The vertical size of the viewport for this content.</returns>
		public double ViewportHeight => _viewportSize.Height;

		/// <summary>
		/// When implemented in a derived class, gets the horizontal size of the viewport
		/// for this content.
		/// </summary>
		/// <returns>The horizontal size of the viewport for this content.</returns>
		public double ViewportWidth => _viewportSize.Width;

		#endregion IScrollInfo implementation

		/// <summary>
		/// Performs disposition
		/// </summary>
		public void Dispose()
		{
			ClearPool();
		}
	}
}
