/*
 * Displays a report's pages as a grid of columns and rows in a scrollable control that follows a
 * MultiPageViewModel. The constructor subscribes to model properties, so changes to zoom, page
 * size, columns, rows or view type go through UpdatePageSize, CalculateZoom and RecalcLayout.
 * Those methods compute the grid, zoom, scroll bars and scroll target, then repaint. Painting
 * turns the scroll position into the visible page range, publishes that range to the annotation
 * observers and draws each page through a zoom transform. Two scroll models exist side by side:
 * pixel scrolling, and paged scrolling, where the vertical scroll position holds a negated step
 * number.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Implementation;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using Matrix = System.Drawing.Drawing2D.Matrix;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal sealed class MultiPageView : BehavioralView
	{
		/// <summary>
		/// Holds the screen point a zoom gesture aims at and what lay under it before the zoom. The
		/// layout pass uses it to bring the same document point back under that screen point.
		/// </summary>
		private class ZoomCenterInfo
		{
			public ZoomCenterInfo(Point center, BehavioralView.HitTestInfo hitTest)
			{
				Center = center;
				HitTest = hitTest;
			}

			public BehavioralView.HitTestInfo HitTest { get; private set; }

			public Point Center { get; private set; }
		}

		private readonly MultiPageViewModel _model;
		private readonly DisposablesCollection _listeners;
		/// <summary>
		/// Pixel size of the largest page at the current zoom and screen resolution, without
		/// margins. Every grid cell uses this size, so pages of different sizes share one cell
		/// size.
		/// </summary>
		private Size _pageSize;

		/// <summary>
		/// Grid shape, set only by RecalcLayout. ScrollableArea, hit testing, painting and
		/// scrolling all multiply or divide by these counts.
		/// </summary>
		private int _columnsCount;
		private int _rowsCount;
		/// <summary>
		/// Page indexes last painted. Annotation observers subscribe only to pages in this range,
		/// so annotation changes repaint only what is on screen.
		/// </summary>
		private readonly Observable<Range> _visiblePageRange;

		/// <summary>
		/// Page rows shown per step in paged scrolling: Continuous shows one row, and other view
		/// types show the model's row count.
		/// </summary>
		private int PagedRowsCount
		{
			get { return _model.ViewType == ViewType.Continuous ? 1 : _model.Rows; }
		}

		public MultiPageView(IApplicationContext context, MultiPageViewModel model)
		{
			if (context == null) throw new ArgumentNullException("context");
			if (model == null) throw new ArgumentNullException("model");
			SetStyle(ControlStyles.Selectable, true);
			_model = model;
			_visiblePageRange = new Observable<Range>();

			// Every subscription is collected here and disposed together in Dispose.
			var listeners = new DisposablesCollection();
			// A new largest page size changes the cell size first, and zoom is then fitted to it.
			listeners.Add(_model.Listen(
				m => m.MaxPageSize,
				() =>
				{
					UpdatePageSize();
					CalculateZoom();
				}));
			// A new current page is scrolled into view and repainted so the highlight frame moves
			// with it.
			listeners.Add(_model.Listen(
				m => m.CurrentPageIndex,
				() =>
				{
					ScrollIntoView(_model.CurrentPageIndex);
					Invalidate();
				}));
			listeners.Add(_model.Listen(m => m.Margin, Invalidate));
			listeners.Add(_model.Listen(m => m.PaperColor, Invalidate));
			// The control hides itself in SinglePage view. In paged scrolling, switching to
			// Continuous refits zoom to a one-by-one grid.
			listeners.Add(_model.Listen(
				m => m.ViewType,
				() =>
				{
					this.Visible = _model.ViewType != ViewType.SinglePage;
					if (IsPagedScrolling)
					{
						if (_model.ViewType == ViewType.Continuous)
							CalculateZoom();
					}
					Invalidate();
				}));
			// UpdatePageSize lays the grid out again only when the rounded cell size changes, or
			// in any case during paged scrolling.
			listeners.Add(_model.Listen(
				m => m.Zoom,
				UpdatePageSize));
			listeners.Add(_model.ListenCollection(
				m => m.Pages,
				cb => RecalcLayout()));
			listeners.Add(_model.Listen(
				m => m.Columns,
				() =>
				{
					CalculateZoom();
					RecalcLayout();
				}));
			listeners.Add(_model.Listen(
				m => m.Rows,
				() =>
				{
					CalculateZoom();
					RecalcLayout();
				}));
			listeners.Add(_model.Listen(
				m => m.ZoomMode,
				() =>
				{
					CalculateZoom();
				}));
			listeners.Add(_model.Listen(m => m.IsActive, Invalidate));
			listeners.Add(_model.Listen(m => m.GrayedAreaColor, Invalidate));
			listeners.Add(_model.Listen(
				m => m.MouseMode,
				() =>
				{
					this.Cursor = GetModeCursor(_model.MouseMode);
				}));
			// Only the page at the changed index is repainted. InvalidatePage ignores indexes out
			// of range, such as -1.
			listeners.Add(_model.ListenCollection(
				m => m.Highlight,
				cd => InvalidatePage(cd.NewStartingIndex)));
			listeners.Add(ObservePageChanges(model));

			listeners.Add(_model.Observe(
				m => m.ScrollArea, null, ScrollTo));
			listeners.Add(_model.Listen(m => m.PagesBackColor, SetBackColor));
			listeners.Add(_model.Listen(
				m => m.ScrollbarEnabled,
				() => ScrollsVisible = _model.ScrollbarEnabled));
			_listeners = listeners;
			SetBackColor();

			// Initial visibility follows the same SinglePage rule as the ViewType listener.
			this.Visible = _model.ViewType != ViewType.SinglePage;

			// The up and down shortcuts each scroll by one ScrollingChange height.
			Behavior.Add(
				new ShortcutBehavior(
					() => NavigateUpDown(false),
					() => NavigateUpDown(true)));

			// Has effect only when behaviors are enabled, and ChangeViewType only switches
			// MultiPage to SinglePage.
			Behavior.Add(
				new ChangeViewTypeBehavior(
					() =>
					{
						if (_model.AreBehaviorsEnabled)
						{
							ChangeViewType();
						}
					}));

			Behavior.Add(new DocumentBehavior(this, model.ActionHandler, _model.PickModels, Behavior));

			// Zoom gestures read the model zoom and set a new zoom around a center point. They are
			// ignored when behaviors are disabled or the view is inactive.
			Behavior.Add(new ZoomBehavior(
				() => BehavioralZoom,
				(newZoom, center) =>
				{
					if (!_model.AreBehaviorsEnabled)
						return;
					if (!_model.IsActive)
						return;
					ZoomAtCenter(newZoom, center);
				}));

			// Navigation reads a rectangle made of the scroll position and the scrollable size,
			// and writes back a new scroll position.
			Behavior.Add(
				new NavigationBehavior(
					() => new Rectangle(this.ScrollPosition, ScrollableArea),
					delta => this.ScrollPosition = delta));

			// The annotation behaviors below require Pan or CopySelect mode. Resizing also needs a
			// non-empty selection and moving needs at least one annotation. Both are off while an
			// annotation kind is chosen.
			Behavior.Add(new WinAnnotationsActionsBehavior(this, _model.PickModels, () => _model.MouseMode == MouseMode.Pan || _model.MouseMode == MouseMode.CopySelect, _model, Behavior));
			Behavior.Add(new AnnotationsResizeBehavior(() =>
			{
				return ((_model.MouseMode == MouseMode.Pan || _model.MouseMode == MouseMode.CopySelect) &&
						_model.Annotations != null &&
						_model.Annotations.Book != null && _model.AnnotationKind == AnnotationKind.None) && !_model.Annotations.Book.Selection.IsEmpty;
			}, () => _model.AnnotationLayer, _model.PickModels, this, Behavior));
			Behavior.Add(new AnnotationsMoveBehavior(() =>
			{
				return ((_model.MouseMode == MouseMode.Pan || _model.MouseMode == MouseMode.CopySelect) &&
						_model.Annotations != null &&
						_model.Annotations.Book != null && _model.AnnotationKind == AnnotationKind.None) && _model.Annotations.Count > 0;
			}, () => _model.AnnotationLayer, () => _model.Annotations.Book.Selection.Items, this, _model.PickModels, Behavior, _model));

			// Creation runs while an annotation kind is chosen, in Snapshot mode as well. The last
			// argument is false only in Snapshot mode.
			Behavior.Add(new AnnotationCreationBehavior(() => (_model.MouseMode == MouseMode.Pan || _model.MouseMode == MouseMode.CopySelect || _model.MouseMode == MouseMode.Snapshot) && _model.AnnotationKind != AnnotationKind.None, this, _model.PickModels, Behavior, () => _model.MouseMode != MouseMode.Snapshot));

			Behavior.Add(new AnnotationSingleSelectionBehavior(() => (_model.MouseMode == MouseMode.Pan || _model.MouseMode == MouseMode.CopySelect) && _model.AnnotationKind == AnnotationKind.None, this, _model.PickModels, _model));

			// A click selects the page found by IndexFromPoint.
			Behavior.Add(new CurrentPageSelectionBehavior(model, this.IndexFromPoint));
			Behavior.Add(new CopySelectBehavior(() => _model.MouseMode == MouseMode.CopySelect, this, _model.PickModels, Behavior));

			Behavior.Add(new SnapshotModeBehavior(() => _model.MouseMode == MouseMode.Snapshot, this, Behavior));
			Behavior.Add(new PanModeBehavior(() => _model.MouseMode == MouseMode.Pan, this, Behavior)
			{
				Cursor = Hand2
			});
			// Touch inertia applies only when the scrollbar is enabled and the mouse mode is Pan.
			Behavior.Add(new InertiaTouchBehavior(() => this._model.ScrollbarEnabled && MouseMode == MouseMode.Pan, this, Behavior));
		}

		/// <summary>
		/// A page back color with alpha below 255 falls back to the system workspace color, so the
		/// background stays opaque. The padding around pages uses the same color.
		/// </summary>
		private void SetBackColor()
		{
			var transparent = _model.PagesBackColor.A < 255;
			BackColor = transparent ? SystemColors.AppWorkspace : _model.PagesBackColor.ToSystem();
			PadBackColor = BackColor;
			Invalidate();
		}

		/// <summary>
		/// Builds nested subscriptions: for each page in _visiblePageRange, changes to adorner
		/// bounds, item paint bounds and item internal updates repaint that page. The latch stays
		/// closed while the chain is built, so callbacks raised during setup repaint nothing.
		/// </summary>
		private IDisposable ObservePageChanges(MultiPageViewModel model)
		{
			bool invalidateLatched = true;
			var latchedInvalidate = (Action<int, Rect>)((index, invalidateRect) =>
			{
				if(!invalidateLatched)
					InvalidatePage(index);
			});
			var dispOuter = model.Observe(
				m => m.Annotations,
				annotations => annotations?.ObserveRange(_visiblePageRange, (all, index) =>
					Many(
						all.Observe(
							l => l.Adorners,
							list => list.ObserveList(
								a => a.Observe(
									la => la.InnerBounds,
									la => latchedInvalidate(index, la),
									la => latchedInvalidate(index, la)))),
						all.Observe(
							l => l.Items,
							list => list.ObserveList(
								item => Many(
									item.Observe(
										la => la.PaintBounds,
										la => latchedInvalidate(index, la),
										la => latchedInvalidate(index, la)),
									item.Observe(
										la => la.InternalsUpdate,
										null,
										updated => latchedInvalidate(index, item.PaintBounds))))))));
			// The latch opens only after the whole chain exists.
			invalidateLatched = false;
			return dispOuter;
		}

		/// <summary>
		/// Bundles several subscriptions into one disposable so nested observers are released
		/// together.
		/// </summary>
		private static IDisposable Many(params IDisposable[] disposables) { return DisposablesCollection.From(disposables); }

		/// <summary>
		/// Repaints only the area a page occupies on screen: its centered bounds are shifted by the
		/// scroll position and rounded outward. Exceptions are swallowed, so a model notification
		/// never fails here.
		/// </summary>
		private void InvalidatePage(int index)
		{
			try
			{
				if (index < 0 || index >= _model.Pages.Count)
					return;
				var renderedBounds = GetCenteredImage(index);
				renderedBounds.Offset(ScrollPosition);
				Invalidate(Rectangle.Ceiling(renderedBounds));
			}
			catch (Exception)
			{
				// Ignore
			}
		}

		/// <summary>
		/// Subscriptions are released before base disposal, so model changes no longer reach a
		/// disposed control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			_listeners.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Zoom as the zoom behaviors see it. Setting it switches the model to free zoom. The
		/// setter is ignored in paged scrolling, where zoom is fitted to the grid.
		/// </summary>
		private float BehavioralZoom
		{
			get { return (float)_model.Zoom; }
			set
			{
				if (IsPagedScrolling)
					return;
				_model.ZoomMode = ZoomMode.Free;
				_model.Zoom = value;
			}
		}

		private ZoomCenterInfo _zoomCenter;
		/// <summary>
		/// _zoomCenter is set only around the zoom assignment, so only a layout pass started by
		/// that assignment can use it. An empty point stores null, and the current page is scrolled
		/// into view instead.
		/// </summary>
		internal void ZoomAtCenter(float newZoom, Point center)
		{
			_zoomCenter = center.IsEmpty ? null : new ZoomCenterInfo(center, HitTest(center.X, center.Y));
			BehavioralZoom = newZoom;
			_zoomCenter = null;
		}

		void ChangeViewType()
		{
			if (_model.ViewType == ViewType.MultiPage)
			{
				_model.ViewType = ViewType.SinglePage;
			}
		}

		/// <summary>
		/// Moves the vertical scroll position by one ScrollingChange height, positive for down and
		/// negative for up. X stays unchanged.
		/// </summary>
		void NavigateUpDown(bool down)
		{
			var change = (down ? 1 : -1) * ScrollingChange.Height;
			ScrollPosition = new Point(ScrollPosition.X, ScrollPosition.Y + change);
		}

		/// <summary>
		/// Whole grid size in pixels, with each cell a page plus margins. Example: 600x800 cells in
		/// 2 columns and 3 rows give 1200x2400.
		/// </summary>
		protected override Size ScrollableArea
		{
			get
			{
				var root = InternalPageSize.ToSize();
				return new Size(
					root.Width * _columnsCount,
					root.Height * _rowsCount);
			}
		}

		internal override bool IsPagedScrolling
		{
			get { return _model.IsPagedScrolling; }
		}

		/// <summary>
		/// Number of steps in paged scrolling: pages divided by pages per step, rounded up.
		/// Example: 10 pages with 2 columns and 2 rows per step give 2 with a remainder, so 3.
		/// </summary>
		protected override int PagedScrollingTotalPages
		{
			get
			{
				var pageSpan = _columnsCount * PagedRowsCount;
				var result = _model.Pages.Count / pageSpan;
				if (_model.Pages.Count % pageSpan > 0)
					++result;
				return result;
			}
		}

		private bool _suspendPageIndexUpdate;

		/// <summary>
		/// In paged scrolling the negated Y is the step number, and the current page becomes the
		/// first page of that step. Example: Y -2 with 2 columns and 2 rows gives page 8. The flag
		/// skips this while ScrollIntoView sets the position from the current page.
		/// </summary>
		protected override void OnScrollChanged(EventArgs e)
		{
			base.OnScrollChanged(e);
			if (IsPagedScrolling && !_suspendPageIndexUpdate)
			{
				_model.CurrentPageIndex = -ScrollPosition.Y * _columnsCount * PagedRowsCount;
			}
		}

		/// <summary>
		/// Cell size: the zoomed largest page plus horizontal and vertical margins.
		/// </summary>
		private SizeF InternalPageSize
		{
			get
			{
				return new SizeF(
					_pageSize.Width + _model.Margin.Horizontal,
					_pageSize.Height + _model.Margin.Vertical);
			}
		}

		/// <summary>
		/// Size of the current page in model units. CurrentPageIndex must be a valid index.
		/// </summary>
		internal override GrapeCity.Viewer.Common.Size PageSizeInInches
		{
			get { return _model.Pages[this._model.CurrentPageIndex].Size; }
		}

		protected override bool IsActive { get { return _model.IsActive; } }

		/// <summary>
		/// Chooses the column count, derives the rows, then refreshes zoom, scroll bars and scroll
		/// target. Continuous uses one column. Paged scrolling, or MultiPage with a non-free zoom,
		/// uses the model's columns. Otherwise the grid uses as many whole cells as fit the width.
		/// </summary>
		private void RecalcLayout()
		{
			int columns;
			if (_model.ViewType == ViewType.Continuous)
			{
				columns = 1;
			}
			else if (IsPagedScrolling || (_model.ViewType == ViewType.MultiPage && _model.ZoomMode != ZoomMode.Free))
			{
				columns = _model.Columns;
			}
			else
			{
				// Example: a 1000-pixel display with 320-pixel cells gives 3 columns. With only 2
				// pages this becomes 2, and a cell wider than the display still gives 1.
				columns = (int)Math.Floor(DisplayRectangle.Width / InternalPageSize.Width);
				columns = Math.Min(columns, _model.Pages.Count);
				columns = Math.Max(columns, 1);
			}
			// Rows are rounded up, so 7 pages in 3 columns need 3 rows. Zero pages give zero rows,
			// and the scroll position is reset.
			var rows = (_model.Pages.Count + columns - 1) / columns;
			if (columns * rows == 0) // no pages really
				ScrollPosition = new Point(0, 0);
			// The stored counts change only when the grid shape changes. The later Invalidate
			// repaints in any case.
			if (_columnsCount != columns || _rowsCount != rows)
			{
				_columnsCount = columns;
				_rowsCount = rows;
				Invalidate();
			}
			// Fit modes depend on the new grid, so zoom is refitted. This is skipped while the
			// control is hidden.
			if (Visible && (_model.ZoomMode == ZoomMode.FitPage || _model.ZoomMode == ZoomMode.FitWidth))
				CalculateZoom();
			RecalcScrollBars();
			// Once the scroll bars match the new grid, either the zoom center or the current page
			// is brought back into view.
			ScrollToCenterOrCurrentPage();
			Invalidate();
		}

		/// <summary>
		/// Horizontal gap that centers the grid: half the unused display width, never negative.
		/// Example: 1000 pixels with 3 cells of 300 give 50.
		/// </summary>
		private int CalculateLeftOffset()
		{
			var offset = (this.DisplayRectangle.Width - _columnsCount * this.InternalPageSize.Width) / 2;
			return (int)Math.Max(0, offset);
		}

		/// <summary>
		/// Maps a control point to a page index, or -1. Pixel scrolling measures the row from the
		/// point's Y minus the scroll Y. Paged scrolling adds the row in the view to the step's
		/// first row. Example: 2 columns, 300x400 cells, offset 50, scroll 0 and point (400, 500)
		/// give row 1.25, column 1.16 and index 3.
		/// </summary>
		private int IndexFromPoint(int x, int y)
		{
			float row;
			if (!IsPagedScrolling)
				row = (y - ScrollPosition.Y) / InternalPageSize.Height;
			else
				row = -ScrollPosition.Y * PagedRowsCount + y / InternalPageSize.Height;
			var column = (x - CalculateLeftOffset()) / InternalPageSize.Width;
			var index = -1;
			// Points above the grid, left of it, right of the last column or past the last page
			// give -1.
			if (row >= 0 && column >= 0 && column < _columnsCount)
			{
				index = (int)Math.Floor((float)row) * _columnsCount + (int)Math.Floor((float)column);
				if (index >= _model.Pages.Count)
					index = -1;
			}
			return index;
		}

		/// <summary>
		/// Returns the first InertiaTouchBehavior among the registered behaviors, or null.
		/// </summary>
		internal InertiaTouchBehavior InertiaTouchBebavior
		{
			get
			{
				InertiaTouchBehavior behavior = null;
				for (int i = 0, count = Behavior.Count; i < count; i++)
				{
					behavior = Behavior[i] as InertiaTouchBehavior;
					if (behavior != null)
						break;
				}
				return behavior;
			}
		}

		private void ScrollIntoView(int index)
		{
			if (index < 0 || index >= _model.Pages.Count)
				return;
			// A running touch inertia is stopped first so it does not scroll away from the
			// requested page.
			var inertiaTouchBehavior = InertiaTouchBebavior;
			if (inertiaTouchBehavior != null)
			{
				if (inertiaTouchBehavior.InertiaTimerEnabled) inertiaTouchBehavior.StopInertiaTimer();
			}
			if (index >= 0)
			{
				var rect = GetImageRect(index);
				ScrollIntoView(rect);
			}
		}

		/// <summary>
		/// In paged scrolling the position jumps to the negated step that holds the current page,
		/// and the rectangle is not used. Example: page 9 with 2 columns and 2 rows gives -9/4, so
		/// Y is -2.
		/// </summary>
		private void ScrollIntoView(RectangleF rectangle)
		{
			if (IsPagedScrolling)
			{
				var row = -_model.CurrentPageIndex / (_columnsCount * PagedRowsCount);
				try
				{
					_suspendPageIndexUpdate = true;
					ScrollPosition = new Point(ScrollPosition.X, row);
				}
				finally
				{
					_suspendPageIndexUpdate = false;
				}
				return;
			}

			// The visible area is moved by the scroll position so it can be compared with the page
			// rectangle in content coordinates.
			var viewArea = DisplayRectangle;
			viewArea.Offset(-ScrollPosition.X, -ScrollPosition.Y);
			// A page shorter than the view, or one starting below the view top, gets its top one
			// vertical margin below the edge, and X resets to 0. Example: top 1620 and margin 20
			// give Y -1600.
			if (rectangle.Height < viewArea.Height || rectangle.Top > viewArea.Top)
			{
				var verticalNeed = rectangle.Top - _model.Margin.Vertical;
				ScrollPosition = new Point(0, (int)(-verticalNeed));
			}
			else if (rectangle.Bottom < viewArea.Bottom)
			{
				var verticalNeed = (int)(rectangle.Bottom + _model.Margin.Vertical - viewArea.Bottom);
				ScrollPosition = new Point(0, ScrollPosition.Y - verticalNeed);
			}
		}

		/// <summary>
		/// Scales the requested area by screen resolution and zoom into pixels. It then scrolls so
		/// the area falls within the current page's bounds on screen.
		/// </summary>
		private void ScrollTo(Rect rectMm)
		{
			int index = _model.CurrentPageIndex;
			if (index < 0 || index >= _model.Pages.Count)
				return;
			var zoomDpi = GraphicsPageView.ScreenResolution;
			var itemRect = GetCenteredImage(index).ToRect().Offset(ScrollPosition.ToPoint());
			var scrollRect = rectMm.Scale(zoomDpi.X, zoomDpi.Y).Scale(_model.Zoom);
			SinglePageView.ScrollIntoView(this, itemRect, scrollRect);
		}

		/// <summary>
		/// Page rectangle in content coordinates, found from the index's row and column and shifted
		/// by the centering offset and the left and top margins. It is sized to the largest page.
		/// Example: index 5 in 2 columns is row 2, column 1. Indexes out of range give an empty
		/// rectangle.
		/// </summary>
		private RectangleF GetImageRect(int index)
		{
			if (index < 0 || index >= _model.Pages.Count)
				return Rectangle.Empty;
			var row = index / _columnsCount;
			var column = index % _columnsCount;
			var x = CalculateLeftOffset() + column * InternalPageSize.Width + _model.Margin.Left;
			var y = row * InternalPageSize.Height + _model.Margin.Top;
			return new RectangleF(x, y, _pageSize.Width, _pageSize.Height);
		}

		/// <summary>
		/// After a zoom around a point, compares what lies under the point now with what lay there
		/// before. The scroll position then shifts by the page distance between the two hits plus
		/// the zoomed difference within the page, so the same document point stays under the
		/// pointer.
		/// </summary>
		private void ScrollToCenterOrCurrentPage()
		{
			if (_zoomCenter == null)
			{
				ScrollIntoView(_model.CurrentPageIndex);
				return;
			}
			var center = _zoomCenter.Center;
			var hitTest1 = _zoomCenter.HitTest;
			var hitTest = HitTest(center.X, center.Y);
			var pageOffset = this.GetPageOffset(hitTest1.PageIndex, hitTest.PageIndex);
			var zoom = this.BehavioralZoom;
			var pointOffsetX = hitTest.Point.X - hitTest1.Point.X;
			var pointOffsetY = hitTest.Point.Y - hitTest1.Point.Y;
			var add = new Point((int)(pointOffsetX * zoom), (int)(pointOffsetY*zoom));
			var scrollPos = this.ScrollPosition;
			scrollPos.Offset(pageOffset);
			scrollPos.Offset(add);
			ScrollPosition = scrollPos;
		}

		/// <summary>
		/// Pixel distance between two page cells. The same index, or an invalid one, gives zero.
		/// Example: pages 1 and 2 in 2 columns with 300x400 cells give (-300, 400).
		/// </summary>
		private Point GetPageOffset(int index1, int index2)
		{
			if (index1 == index2)
				return Point.Empty;
			if (index1 < 0 || index1 >= _model.Pages.Count)
				return Point.Empty;
			if (index2 < 0 || index2 >= _model.Pages.Count)
				return Point.Empty;
			var row1 = index1 / _columnsCount;
			var column1 = index1 % _columnsCount;
			var row2 = index2 / _columnsCount;
			var column2 = index2 % _columnsCount;
			var dy = (row2 - row1) * InternalPageSize.Height;
			var pageOffset = new Point((int)((column2 - column1) * InternalPageSize.Width), (int)dy);
			return pageOffset;
		}

		/// <summary>
		/// Actual page bounds within its cell: the page's own size times zoom and screen
		/// resolution. Bounds smaller than the cell are centered on each axis, then floored to
		/// whole pixels. Example: a 500-pixel-wide page in a 600-pixel cell moves 50 pixels right.
		/// </summary>
		internal RectangleF GetCenteredImage(int index)
		{
			var imageRect = GetImageRect(index);
			var viewContext = GraphicsPageView.ScreenResolution;

			var renderedSize = ((_model.Pages[index].Size * _model.Zoom).Scale(viewContext.X, viewContext.Y)).ToSystem();
			var renderedBounds = new RectangleF(imageRect.X, imageRect.Y, renderedSize.Width, renderedSize.Height);

			if (renderedBounds.Width < imageRect.Width)
				renderedBounds.X += (imageRect.Width - renderedBounds.Width) / 2;
			if (renderedBounds.Height < imageRect.Height)
				renderedBounds.Y += (imageRect.Height - renderedBounds.Height) / 2;
			renderedBounds.X = (float)Math.Floor(renderedBounds.X);
			renderedBounds.Y = (float)Math.Floor(renderedBounds.Y);
			return renderedBounds;
		}
		/// <summary>
		/// Draws one page in unzoomed page units, because the caller has already set the zoom and
		/// position transform. The order is fixed: current-page frame, paper fill, content,
		/// annotations, search highlights, then paper boundaries on top.
		/// </summary>
		void RenderPage(int index, Graphics graphics)
		{
			if (_model == null)
				return;
			var zoomDpi = GraphicsPageView.ScreenResolution;
			PageView page = _model.Pages[index];
			SizeF pageSize = page.Size.Scale(zoomDpi.X, zoomDpi.Y).ToSystem();
			var pageRect = new RectangleF(PointF.Empty, pageSize);
			var graphicsState = graphics.Save();

			if (_model.CurrentPageIndex == index)
			{
				// The frame stays 2 pixels on screen, so it is divided by zoom: at zoom 0.5 it is
				// 4 page units.
				var space = (float)(2 / _model.Zoom);
				var rect = RectangleF.Inflate(pageRect, space, space);
				graphics.FillRectangle(SystemBrushes.Highlight, rect);
			}

			using (var brush = new SolidBrush(_model.PaperColor.ToSystem()))
				graphics.FillRectangle(brush, pageRect);
			// A render failure is reported to the model, and annotations and highlights still
			// draw.
			try
			{
				((IGraphicsRenderer)page).Render(graphics);
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}

			// Annotations draw only when the annotation page for this index is a GraphicsPageView.
			// The layer is told whether this is the current page.
			var graphicsLayer = _model.AnnotationPages[index] as GraphicsPageView;
			AnnotationsLayerView layerView = null;
			if (graphicsLayer != null)
				layerView = new AnnotationsLayerView(_model.AnnotationLayer, graphicsLayer, _model.CurrentPageIndex == index);
			layerView?.Render(graphics);
			var highlightView = new HighlightView(_model.Highlight[index], page.Size, _model.SearchResultForeColor.ToSystem(), _model.SearchResultBackColor.ToSystem());
			highlightView.Render(graphics);
			RenderImpl.RenderPaperBoundaries(graphics, zoomDpi, page, _model.PaperSize);
			graphics.Restore(graphicsState);
		}

		/// <summary>
		/// Reports a page rendering error. If building the message throws, the raw exception is
		/// reported instead, and still only when no error is recorded yet.
		/// </summary>
		void HandleError(Exception ex)
		{
			try
			{
				HandleErrorImpl(ex);
			}
			catch // but will not fail if something goes wrong
			{
				if (!_model.HasError)
					_model.HandleError(ex);
			}
		}

		void HandleErrorImpl(Exception ex)
		{
			// Only the first error is passed on, so repeated paint failures do not replace it.
			if (_model.HasError)
				return;
			// Resource errors get a readable message built from the type, source and resource,
			// with the original kept as the inner exception.
			if (ex is DataVisualizerResourceException resourceException)
			{
				_model.HandleError(new Exception(
					string.Format(Resources.DataVisualizerResourceNotFound, resourceException.Type, resourceException.Source, resourceException.Resource), resourceException));
			}
			else
			{
				_model.HandleError(ex);
			}
		}

		/// <summary>
		/// Cell size is the largest page times zoom and screen resolution, rounded. A relayout runs
		/// only when that size changes, except in paged scrolling, where it always runs.
		/// </summary>
		void UpdatePageSize()
		{
			var viewContext = GraphicsPageView.ScreenResolution;
			var newValue =
				((_model.MaxPageSize * _model.Zoom).Scale(viewContext.X, viewContext.Y)).ToSystemRound();
			if (this._pageSize != newValue || IsPagedScrolling)
			{
				_pageSize = newValue;
				RecalcLayout();
			}
		}

		/// <summary>
		/// Fits the largest page to the client size minus margins and one pixel. FitWidth also
		/// subtracts the vertical scroll bar width. FitPage takes the smaller of the width and
		/// height ratios. Example: 800 usable pixels and an 816-pixel-wide page give about 0.98.
		/// </summary>
		private void RecalcZoomSinglePageWise()
		{
			var viewContext = GraphicsPageView.ScreenResolution;
			var maxPageSize = _model.MaxPageSize.Scale(viewContext.X, viewContext.Y);
			// Pages under 10 pixels on a side leave zoom unchanged.
			if (Math.Min(maxPageSize.Width, maxPageSize.Height) < 10)
				return;
			var drawingRect = (SizeF)ClientSize - new SizeF(_model.Margin.Horizontal + 1, _model.Margin.Vertical + 1);
			double zoom;
			switch (_model.ZoomMode)
			{
				case ZoomMode.FitWidth:
					drawingRect.Width -= SystemInformation.VerticalScrollBarWidth;
					zoom = drawingRect.Width / maxPageSize.Width;
					break;
				case ZoomMode.FitPage:
					zoom = Math.Min(drawingRect.Width / maxPageSize.Width, drawingRect.Height / maxPageSize.Height);
					break;
				default:
					return;
			}
			// The result is clamped to the range 0.1 to 8.
			zoom = Math.Min(Math.Max(zoom, .1), 8);
			_model.Zoom = zoom;
		}
		/// <summary>
		/// Decides how zoom is fitted. Outside paged scrolling, SinglePage and Free zoom keep their
		/// zoom, and fit modes use the single-page fit. Other cases fit the model's columns and
		/// rows, or a one-by-one grid in paged Continuous. Zero columns or rows, or an empty
		/// largest page, leave zoom unchanged.
		/// </summary>
		private void CalculateZoom()
		{
			var columns = _model.Columns;
			var rows = _model.Rows;
			if (IsPagedScrolling)
			{
				if (_model.ViewType == ViewType.Continuous)
				{
					columns = 1;
					rows = 1;
				}
			}
			if (columns == 0 || rows == 0)
				return;
			if (!IsPagedScrolling)
			{
				if (_model.ViewType == ViewType.SinglePage || _model.ZoomMode == ZoomMode.Free)
					return;
				if (_model.ZoomMode == ZoomMode.FitPage || _model.ZoomMode == ZoomMode.FitWidth)
				{
					RecalcZoomSinglePageWise();
					return;
				}
			}

			if (!_model.MaxPageSize.Equals(GrapeCity.Viewer.Common.Size.Empty))
			{
				var viewContext = GraphicsPageView.ScreenResolution;
				SizeF maxPageSize = (_model.MaxPageSize.Scale(viewContext.X, viewContext.Y)).ToSystem();

				maxPageSize = new SizeF(maxPageSize.Width, maxPageSize.Height);

				// The width budget adds half a page to the columns, and the height budget adds the
				// bottom margin. Example: 600-pixel pages in 2 columns give 1500.
				double updatedWidth = maxPageSize.Width * columns + maxPageSize.Width / 2;
				double updatedHeight = maxPageSize.Height * rows + _model.Margin.Bottom;

				// A fixed 15-pixel allowance for scroll bars is subtracted in each direction.
				var scrollbarSize = new Size(15, 15);

				// Usable space after outer margins, the scroll bar allowance and margins for each
				// cell, divided by the unzoomed grid size. The smaller of the two directions wins.
				var horizontalZoomFactor = (DisplayRectangle.Width - _model.Margin.Left - _model.Margin.Right - scrollbarSize.Width - columns * _model.Margin.Horizontal) / updatedWidth;
				var verticalZoomFactor = (DisplayRectangle.Height - _model.Margin.Top - _model.Margin.Bottom - scrollbarSize.Height - rows * _model.Margin.Vertical) / updatedHeight;

				var zoom = Math.Min(horizontalZoomFactor, verticalZoomFactor);
				zoom = Math.Max(zoom, .1);
				zoom = Math.Min(zoom, 8);
				_model.Zoom = zoom;
			}
		}

		/// <summary>
		/// Fitted layouts depend on the control size, so zoom is refitted on resize. This happens
		/// in the same cases where RecalcLayout uses the model's column count.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (IsPagedScrolling || (_model.ViewType == ViewType.MultiPage && _model.ZoomMode != ZoomMode.Free))
			{
				CalculateZoom();
			}
		}

		protected override void ResetMouseCursor()
		{
			Cursor = GetModeCursor(_model.MouseMode);
		}

		internal override MouseMode MouseMode
		{
			get { return _model.MouseMode; }
		}

		/// <summary>
		/// Paint errors go to the model instead of escaping the paint handler.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				OnPaintImpl(e);
			}
			catch (Exception ex)
			{
				_model.HandleError(ex);
			}
		}

		private void OnPaintImpl(PaintEventArgs e)
		{
			// Nothing is painted while the control is hidden, waiting or showing an error.
			if (!Visible || _model.ShowWaitMessage || _model.HasError)
				return;

			// Visible rows in pixel scrolling come from the negated scroll Y and the control
			// height over the cell height. In paged scrolling they come from the step number times
			// rows per step. Example: Y -900, 400-pixel cells and height 700 give rows 2 to 4.
			int firstVisiblePage;
			int lastVisiblePage;
			if (!IsPagedScrolling)
			{
				firstVisiblePage = (int)(-ScrollPosition.Y / InternalPageSize.Height);
				lastVisiblePage = (int)((-ScrollPosition.Y + Bounds.Height) / InternalPageSize.Height);
			}
			else
			{
				firstVisiblePage = -ScrollPosition.Y * PagedRowsCount;
				lastVisiblePage = firstVisiblePage + PagedRowsCount - 1;
				if (lastVisiblePage < firstVisiblePage)
					lastVisiblePage = firstVisiblePage;
			}
			firstVisiblePage = Math.Max(0, firstVisiblePage);
			lastVisiblePage = Math.Max(0, lastVisiblePage);
			// Rows become page indexes, with the end excluded and capped at the page count.
			// Example: rows 2 to 4 with 2 columns and 9 pages give pages 4 to 8.
			int firstVisiblePageIndex = firstVisiblePage * _columnsCount;
			int lastVisiblePageIndex = Math.Min((lastVisiblePage + 1) * _columnsCount, _model.Pages.Count);

			// The range is published through Invoke so observers attached to it update on the
			// control's thread.
			Invoke((MethodInvoker)(() =>
			{
				var length = lastVisiblePageIndex - firstVisiblePageIndex;
				_visiblePageRange.Value = length <= 0 ? Range.Empty : new Range(firstVisiblePageIndex, length);
			}));

			for (int i = firstVisiblePageIndex; i < lastVisiblePageIndex; i++)
			{
				var destRect = GetCenteredImage(i);
				if (!IsPagedScrolling)
				{
					destRect.Offset(ScrollPosition);
				}
				else
				{
					// Paged scrolling places pages relative to the first visible row. A page that
					// would start above the view or end below it is skipped, not clipped.
					var offset = -firstVisiblePage * InternalPageSize.Height;
					destRect.Offset(ScrollPosition.X, offset);
					if (destRect.Y < 0)
						continue;
					if (destRect.Bottom > DisplayRectangle.Bottom)
						continue;
				}

				// The zoom and the page's screen origin go into one matrix, so RenderPage draws in
				// unzoomed page units.
				float zoom = (float)_model.Zoom;
				var gs = e.Graphics.Save();
				var m = new Matrix(zoom, 0, 0, zoom, destRect.X, destRect.Y);
				e.Graphics.Transform = m;

				this.RenderPage(i, e.Graphics);

				e.Graphics.Restore(gs);
			}

			// An inactive view is grayed over the repaint area, with the snapshot rectangle drawn
			// on top.
			if (_model.IsActive)
				return;
			using (var brush = new SolidBrush(_model.GrayedAreaColor.ToSystem()))
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			UpdateSnapshotRectangle(e.Graphics);
		}

		/// <summary>
		/// Converts a control point to a page index and a point in unzoomed page units. The point
		/// is measured from the page's corner on screen and rounded up. Example: zoom 2 and a point
		/// 101 pixels right of the corner give X 51.
		/// </summary>
		public override HitTestInfo HitTest(int x, int y)
		{
			var index = IndexFromPoint(x, y);
			if (index < 0)
				return HitTestInfo.Empty;
			var rect = GetCenteredImage(index);
			rect.Offset(ScrollPosition);
			var zoom = (float)_model.Zoom;
			var xx = (x - rect.X) / zoom;
			var yy = (y - rect.Y) / zoom;
			return new HitTestInfo(index, Point.Ceiling(new PointF(xx, yy)));
		}

		/// <summary>
		/// Paints into a Graphics taken from the window handle, with an empty clip rectangle.
		/// </summary>
		internal void TestPaint()
		{
			this.OnPaint(new PaintEventArgs(Graphics.FromHwnd(Handle), Rectangle.Empty));
		}

		/// <summary>
		/// Requests for the UI Automation root object are answered by a provider from the plugin
		/// loader. All other messages go to the base control.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			const int WM_GETOBJECT = 0x003D;
			const long UiaRootObjectId = -25;
			if (m.Msg == WM_GETOBJECT && m.LParam.ToInt64() == UiaRootObjectId)
			{
				m.Result = UIAutomationPluginLoader.Instance.GetProviderResult(m.WParam, m.LParam, "UIAutomationProviders.WinViewer.MultiPageViewProvider", this);
				return;
			}
			base.WndProc(ref m);
		}
	}
}
