/*
 * Shows a model's report pages as a scrollable grid of equal slots, each sized for the largest
 * page plus margins. The constructor subscribes to model properties, and each change leads through
 * UpdatePageSize, CalculateZoom, RecalcLayout or Invalidate. RecalcLayout sets the shared layout
 * fields that GetImageRect, IndexFromPoint, HitTest and painting all read. There are two scrolling
 * modes: continuous, where ScrollPosition is a negated pixel offset, and paged, where
 * ScrollPosition.Y is the negated index of a group of columns×PagedRowsCount pages. Painting
 * publishes the visible page range, and ObservePageChanges watches annotation layers only inside
 * that range.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;
using Range = GrapeCity.Viewer.Common.Model.Range;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using BorderedAdornerViewModel = GrapeCity.Viewer.Common.ViewModel.BorderedAdornerViewModel;
using AnnotationItemViewModel = GrapeCity.Viewer.Common.ViewModel.AnnotationItemViewModel;
using AnnotationLayerViewModel = GrapeCity.Viewer.Common.ViewModel.AnnotationLayerViewModel;
using AnnotationKind = GrapeCity.Viewer.Common.Model.AnnotationKind;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
	// The viewer's own conversions (Viewer.Common.Internal's GraphicsConversionExtensions repeats them in this one assembly).
	using static GrapeCity.ActiveReports.Viewer.Win.Internal.GdiConversionExtensions;
	#region MultiPageView
	internal sealed class MultiPageView : BehavioralView
	{
		private readonly MultiPageViewModel _model;
		private readonly DisposablesCollection _listeners;
		/// <summary>
		/// Pixel size of the largest page at the current zoom, without margins, rounded by
		/// UpdatePageSize; InternalPageSize adds the margins to get the slot size.
		/// </summary>
		private Size _pageSize;
		/// <summary>
		/// Layout grid set only by RecalcLayout; both stay 0 until the first layout, and
		/// GetImageRect and the index maths divide by the column count.
		/// </summary>
		private int _columnsCount;
		private int _rowsCount;
		/// <summary>
		/// Rows advanced per paged-scroll step: Grid steps one row (its single column makes that
		/// one page), other view types step the model's row count.
		/// </summary>
		private int PagedRowsCount
		{
			get
			{
				return _model.ViewType == ViewType.Grid ? 1 : _model.Rows;
			}
		}
		/// <summary>
		/// Written on each paint with the first visible page and the count; ObservePageChanges
		/// subscribes to annotation layers only for this range.
		/// </summary>
		private readonly Observable<Range> _visiblePageRange = new Observable<Range>();

		public MultiPageView(IApplicationContext context, MultiPageViewModel model)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (model == null)
				throw new ArgumentNullException("model");

			SetStyle(ControlStyles.Selectable, true);

			_model = model;

			var listeners = new DisposablesCollection();
			// A new largest page changes the slot size (UpdatePageSize relays out if it differs)
			// and may change the fitted zoom.
			listeners.Add(_model.Listen(m => m.MaxPageSize, () =>
			{
				UpdatePageSize();
				CalculateZoom();
			}));

			listeners.Add(_model.Listen(m => m.CurrentPageIndex, () =>
			{
				ScrollIntoView(_model.CurrentPageIndex);
				Invalidate();
			}));

			listeners.Add(_model.Listen(m => m.Margin, Invalidate));

			listeners.Add(_model.Listen(m => m.PaperColor, Invalidate));

			// The control is hidden in SinglePage view; only paged Grid mode recomputes zoom here,
			// because CalculateZoom forces a 1×1 grid for it.
			listeners.Add(_model.Listen(m => m.ViewType, () =>
			{
				Visible = _model.ViewType != ViewType.SinglePage;
				if (IsPagedScrolling)
				{
					if (_model.ViewType == ViewType.Grid)
					{
						CalculateZoom();
					}
				}
				Invalidate();
			}));

			// Zoom changes, including the ones CalculateZoom and BehavioralZoom write, reach the
			// layout through UpdatePageSize.
			listeners.Add(_model.Listen(m => m.Zoom, UpdatePageSize));

			listeners.Add(_model.ListenCollection(m => m.Pages, args => RecalcLayout()));

			listeners.Add(_model.Listen(m => m.Columns, () =>
			{
				CalculateZoom();
				RecalcLayout();
			}));

			listeners.Add(_model.Listen(m => m.Rows, () =>
			{
				CalculateZoom();
				RecalcLayout();
			}));

			listeners.Add(_model.Listen(m => m.ZoomMode, () => CalculateZoom()));

			listeners.Add(_model.Listen(m => m.IsActive, Invalidate));
			listeners.Add(_model.Listen(m => m.GrayedAreaColor, Invalidate));

			listeners.Add(_model.Listen(m => m.MouseMode, () => Cursor = GetModeCursor(_model.MouseMode)));

			// Only the page at the change's starting index is repainted; InvalidatePage ignores
			// indexes out of range.
			listeners.Add(_model.ListenCollection(m => m.Highlight, (args => InvalidatePage(args.NewStartingIndex))));

			listeners.Add(ObservePageChanges(model));

			listeners.Add(_model.Observe(m => m.ScrollArea, null, ScrollTo));

			listeners.Add(_model.Listen(m => m.PagesBackColor, SetBackColor));

			listeners.Add(_model.Listen(m => m.ScrollbarEnabled, () => ScrollsVisible = _model.ScrollbarEnabled));

			// Every subscription is gathered into one collection so that Dispose can drop them all
			// in one call.
			_listeners = listeners;

			SetBackColor();

			Visible = _model.ViewType != ViewType.SinglePage;

			// The first callback scrolls down by one step and the second scrolls up (see
			// NavigateUpDown).
			Behavior.Add(new ShortcutBehavior(() => NavigateUpDown(false), () => NavigateUpDown(true)));

			Behavior.Add(new ChangeViewTypeBehavior(
				() =>
				{
					if (_model.AreBehaviorsEnabled)
						ChangeViewType();
				}));

			Behavior.Add(new DocumentBehavior(this, model.ActionHandler, _model.PickModels, Behavior));

			// Zoom gestures read and write BehavioralZoom, and are applied only when behaviors are
			// enabled and the view is active.
			Behavior.Add(new ZoomBehavior
			(
				() => BehavioralZoom,
				(zoom, center) =>
				{
					if (_model.AreBehaviorsEnabled)
					{
						if (_model.IsActive)
							ZoomAtCenter(zoom, center);
					}
				}
			));

			// Navigation sees the scroll position together with the full scrollable size and moves
			// the view by setting ScrollPosition.
			Behavior.Add(new NavigationBehavior(() => new Rectangle(ScrollPosition, ScrollableArea), point => ScrollPosition = point));
			Behavior.Add(new WinAnnotationsActionsBehavior(this, _model.PickModels, () => _model.MouseMode == MouseMode.Default || _model.MouseMode == MouseMode.Pan, _model, Behavior));
			// Resizing annotations needs Default or Pan mode, an annotation book, no annotation
			// kind being drawn, and a non-empty selection; moving (next) needs at least one
			// annotation instead of a selection.
			Behavior.Add(new AnnotationsResizeBehavior(() => (_model.MouseMode == MouseMode.Default || _model.MouseMode == MouseMode.Pan) &&
				_model.Annotations != null && _model.Annotations.Book != null && _model.AnnotationKind == AnnotationKind.None && !_model.Annotations.Book.Selection.IsEmpty,
				() => _model.AnnotationLayer, _model.PickModels, this, Behavior));
			Behavior.Add(new AnnotationsMoveBehavior(
				() => (_model.MouseMode == MouseMode.Default || _model.MouseMode == MouseMode.Pan) && _model.Annotations != null &&
					_model.Annotations.Book != null && _model.AnnotationKind == AnnotationKind.None &&
					_model.Annotations.Count > 0,
				() => _model.AnnotationLayer,
				() => _model.Annotations.Book.Selection.Items,
				this,
				_model.PickModels, Behavior, _model));

			// Creation is also allowed in Snapshot mode while an annotation kind is chosen; the
			// last predicate is false only in Snapshot mode.
			Behavior.Add(new AnnotationCreationBehavior(
				() => ((_model.MouseMode == MouseMode.Default ||
						_model.MouseMode == MouseMode.Pan ||
						_model.MouseMode == MouseMode.Snapshot) &&
					   _model.AnnotationKind != AnnotationKind.None),
				this,
				_model.PickModels,
				Behavior,
				() => !(_model.MouseMode == MouseMode.Snapshot)
				));

			Behavior.Add(new AnnotationSingleSelectionBehavior(
				() => ((_model.MouseMode == MouseMode.Default || _model.MouseMode == MouseMode.Pan) &&
					   _model.AnnotationKind == AnnotationKind.None),
				this,
				_model.PickModels, _model));

			Behavior.Add(new CurrentPageSelectionBehavior(_model, IndexFromPoint));

			Behavior.Add(new CopySelectBehavior(() => _model.MouseMode == MouseMode.Default, this, _model.PickModels, Behavior));

			Behavior.Add(new SnapshotModeBehavior(() => _model.MouseMode == MouseMode.Snapshot, this, Behavior));

			Behavior.Add(new PanModeBehavior(() => _model.MouseMode == MouseMode.Pan, this, Behavior)
			{
				Cursor = Hand2
			});

			// Touch inertia runs only in Pan mode and only while scrollbars are enabled.
			Behavior.Add(new InertiaTouchBehavior(() => _model.ScrollbarEnabled && MouseMode == MouseMode.Pan, this, Behavior));
		}

		private void SetBackColor()
		{
			// Any page colour that is not fully opaque, including one that is only partly
			// transparent, falls back to the system workspace colour.
			var mustUseDefaultColor = _model.PagesBackColor.A < byte.MaxValue;
			BackColor = mustUseDefaultColor ? SystemColors.AppWorkspace : _model.PagesBackColor;
			PadBackColor = BackColor;
			Invalidate();
		}

		/// <summary>
		/// Repaints a visible page whenever an annotation adorner's inner bounds, an item's paint
		/// bounds or an item's internals change. The latch stays true until the outer Observe call
		/// returns, so callbacks raised while subscribing are ignored; after that each change
		/// invalidates the whole owning page and the rectangle is not used.
		/// </summary>
		private IDisposable ObservePageChanges(MultiPageViewModel model)
		{
			bool invalidateLatched = true;

			void latchedInvalidate(int pageIndex, Rect rect)
			{
				if (invalidateLatched)
					return;

				InvalidatePage(pageIndex);
			}

			var disposable = model.Observe(m => m.Annotations, book =>
			{
				if (book != null)
				{
					return book.ObserveRange(_visiblePageRange, (layer, index) => Many(
						layer.Observe(l => l.Adorners, (IList<BorderedAdornerViewModel> adorners) => 
							adorners.ObserveList(adorner => adorner.Observe(a => a.InnerBounds,
								rc => latchedInvalidate(index, rc),
								rc => latchedInvalidate(index, rc)))),
						layer.Observe(l => l.Items, (IList<AnnotationItemViewModel> items) => items.ObserveList(item => Many(
							item.Observe(a => a.PaintBounds,
								rc => latchedInvalidate(index, rc),
								rc => latchedInvalidate(index, rc)),
							item.Observe(a => a.InternalsUpdate, null, _ => latchedInvalidate(index, item.PaintBounds)))))));
				}

				// With no annotation book there is nothing to watch, so no subscription is
				// returned.
				return null;
			});

			invalidateLatched = false;

			return disposable;
		}

		private static IDisposable Many(params IDisposable[] disposables)
		{
			return DisposablesCollection.From(disposables);
		}

		/// <summary>
		/// The page's centred rectangle is moved into client coordinates by ScrollPosition and
		/// rounded outward, so fractional edges are repainted as well.
		/// </summary>
		private void InvalidatePage(int pageIndex)
		{
			try
			{
				if (pageIndex < 0 || pageIndex >= _model.Pages.Count)
					return;

				var bounds = GetCenteredImage(pageIndex);
				bounds.Offset(ScrollPosition);
				Invalidate(Rectangle.Ceiling(bounds));
			}
			catch (Exception)
			{
				// control or model disposed
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Listeners are released before the base control is disposed, so model changes no
			// longer call into this control.
			_listeners.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Zoom as seen by the behaviors. The setter does nothing in paged scrolling, and it
		/// switches ZoomMode to Other so that fit modes do not recompute the user's zoom back.
		/// </summary>
		private float BehavioralZoom
		{
			get
			{
				return (float)_model.Zoom;
			}
			set
			{
				if (IsPagedScrolling)
					return;
				_model.ZoomMode = ZoomMode.Other;
				_model.Zoom = (double)value;
			}
		}

		/// <summary>
		/// The anchor is the client point plus its hit test taken before the zoom changes;
		/// ScrollToCenterOrCurrentPage reads it if layout is recalculated while it is set, and it
		/// is cleared afterwards. An empty point means no anchor.
		/// </summary>
		internal void ZoomAtCenter(float zoom, Point center)
		{
			_zoomCenter = center.IsEmpty ? null : new ZoomCenterInfo(center, HitTest(center.X, center.Y));
			BehavioralZoom = zoom;
			_zoomCenter = null;
		}

		/// <summary>
		/// The only view-type switch done here is Print to SinglePage; other view types stay as
		/// they are.
		/// </summary>
		private void ChangeViewType()
		{
			if (_model.ViewType == ViewType.Print)
			{
				_model.ViewType = ViewType.SinglePage;
			}
		}

		private void NavigateUpDown(bool up)
		{
			// ScrollPosition holds the negated content offset, so moving up adds to Y, toward 0.
			int dY = (up ? 1 : -1) * ScrollingChange.Height;
			ScrollPosition = new Point(ScrollPosition.X, ScrollPosition.Y + dY);
		}

		protected override Size ScrollableArea
		{
			get
			{
				// Slot size truncated to whole pixels, times the grid; e.g. slot 820×1020 with 3
				// columns and 4 rows gives 2460×4080.
				var pageSize = InternalPageSize.ToSize();
				return new Size(pageSize.Width * _columnsCount, pageSize.Height * _rowsCount);
			}
		}

		internal override bool IsPagedScrolling
		{
			get
			{
				return _model.IsPagedScrolling;
			}
		}

		protected override int PagedScrollingTotalPages
		{
			get
			{
				// Ceiling of page count over pages per step; e.g. 10 pages with 2 columns and 2
				// paged rows: 10/4 = 2, remainder 2, so 3 steps.
				int pageCount = _columnsCount * PagedRowsCount;
				int ret = _model.Pages.Count / pageCount;
				if (_model.Pages.Count % pageCount > 0)
					ret++;
				return ret;
			}
		}

		protected override void OnScrollChanged(EventArgs args)
		{
			base.OnScrollChanged(args);
			// In paged mode the current page becomes the first page of the shown group, e.g. Y =
			// -2 with 2×2 gives page 8; skipped while ScrollIntoView sets the position itself.
			if (IsPagedScrolling && !_suspendPageIndexUpdate)
				_model.CurrentPageIndex = -ScrollPosition.Y * _columnsCount * PagedRowsCount;
		}

		/// <summary>
		/// One grid slot: the largest zoomed page plus the horizontal and vertical margins.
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

		internal override GrapeCity.Viewer.Common.Size PageSizeInInches
		{
			get
			{
				// Indexes Pages directly, so CurrentPageIndex must be a valid index when this is
				// read.
				return _model.Pages[_model.CurrentPageIndex].Size;
			}
		}

		protected override bool IsActive { get => _model.IsActive; }

		/// <summary>
		/// Chooses the column count: 1 for Grid, the model's columns for paged scrolling or Print
		/// with a fit zoom, and otherwise as many slots as fit the width, capped at the page count
		/// and at least 1. Rows are a ceiling division: display 1700 px, slot 820 gives 2 columns,
		/// and 5 pages give (5+2-1)/2 = 3 rows.
		/// </summary>
		private void RecalcLayout()
		{
			int columnsCount;
			if (_model.ViewType == ViewType.Grid)
			{
				columnsCount = 1;
			}
			else if (IsPagedScrolling || (_model.ViewType == ViewType.Print && _model.ZoomMode != ZoomMode.Other))
			{
				columnsCount = _model.Columns;
			}
			else
			{
				columnsCount = (int)Math.Floor(DisplayRectangle.Width / InternalPageSize.Width);
				columnsCount = Math.Min(columnsCount, _model.Pages.Count);
				columnsCount = Math.Max(columnsCount, 1);
			}
			int rowsCount = (_model.Pages.Count + columnsCount - 1) / columnsCount;
			// The product is 0 only when there are no pages, so the view returns to the origin.
			if (columnsCount * rowsCount == 0)
			{
				ScrollPosition = new Point(0, 0);
			}

			if (_columnsCount != columnsCount || _rowsCount != rowsCount)
			{
				_columnsCount = columnsCount;
				_rowsCount = rowsCount;
				Invalidate();
			}

			if (Visible)
			{
				// A fit zoom depends on the layout just computed, so it is refreshed before
				// scrollbars and the scroll position.
				if (_model.ZoomMode == ZoomMode.FitPage || _model.ZoomMode == ZoomMode.FitWidth)
				{
					CalculateZoom();
				}
			}

			RecalcScrollBars();
			ScrollToCenterOrCurrentPage();
			Invalidate();
		}

		private int CalculateLeftOffset()
		{
			// Centres the columns in the display, e.g. 1700 px wide with 2 slots of 820 gives 30;
			// content wider than the display starts at 0.
			float centerOffset = (DisplayRectangle.Width - (_columnsCount * InternalPageSize.Width)) / 2;
			return (int)Math.Max(0, centerOffset);
		}

		/// <summary>
		/// Maps a client point to a page index, or -1 left of, right of, above or past the last
		/// page. In continuous mode the row comes from y minus the negated offset; in paged mode it
		/// is the group's first row plus y in slots. E.g. Y = -1500, y = 100, slot height 1020
		/// gives row 1.56 → 1; with 2 columns and x in column 0 that is page 2.
		/// </summary>
		private int IndexFromPoint(int x, int y)
		{
			float fRowIndex;
			if (!IsPagedScrolling)
			{
				fRowIndex = (y - ScrollPosition.Y) / InternalPageSize.Height;
			}
			else
			{
				fRowIndex = -ScrollPosition.Y * PagedRowsCount + y / InternalPageSize.Height;
			}
			float fColIndex = (x - CalculateLeftOffset()) / InternalPageSize.Width;

			int ret = -1;
			if (fRowIndex >= 0 && fColIndex >= 0 && fColIndex < _columnsCount)
			{
				ret = (int)Math.Floor(fRowIndex) * _columnsCount + (int)Math.Floor(fColIndex);
				if (ret >= _model.Pages.Count)
					ret = -1;
			}

			return ret;
		}

		internal InertiaTouchBehavior InertiaTouchBebavior
		{
			get
			{
				InertiaTouchBehavior behavior = null;
				// Returns the first InertiaTouchBehavior in the behavior list, or null if there is
				// none.
				for (int i = 0, n = Behavior.Count; i < n; i++)
				{
					behavior = Behavior[i] as InertiaTouchBehavior;
					if (behavior != null)
						break;
				}
				return behavior;
			}
		}

		private void ScrollIntoView(int itemIndex)
		{
			if (itemIndex < 0 || itemIndex >= _model.Pages.Count)
				return;

			InertiaTouchBehavior inertiaBehavior = InertiaTouchBebavior;
			// Any running inertia is stopped before the jump, so the scroll set below is the one
			// that holds.
			if (inertiaBehavior != null)
			{
				if (inertiaBehavior.InertiaTimerEnabled)
					inertiaBehavior.StopInertiaTimer();
			}

			if (itemIndex >= 0)
			{
				RectangleF rect = GetImageRect(itemIndex);
				ScrollIntoView(rect);
			}
		}


		private void ScrollIntoView(RectangleF rect)
		{
			// Paged mode ignores the rectangle and shows the group holding the current page: page
			// 5 with 2×2 gives -5/4 = -1. The flag stops OnScrollChanged from replacing the
			// current page with the group's first page.
			if (IsPagedScrolling)
			{
				int newPageIndex = -_model.CurrentPageIndex / (_columnsCount * PagedRowsCount);
				try
				{
					_suspendPageIndexUpdate = true;
					ScrollPosition = new Point(ScrollPosition.X, newPageIndex);
				}
				finally
				{
					_suspendPageIndexUpdate = false;
				}
				return;
			}
			var clientRect = DisplayRectangle;
			// clientRect becomes the visible area in content coordinates.
			clientRect.Offset(-ScrollPosition.X, -ScrollPosition.Y);

			// The page's top, less the vertical margin, is brought to the view's top when the page
			// fits, starts below the top, or repositioning is requested; a tall page that ends
			// inside the view is instead aligned by its bottom plus the margin.
			if (rect.Height < clientRect.Height || rect.Top > clientRect.Top || _model.RepositionPage)
			{
				float top = rect.Top - _model.Margin.Vertical;
				ScrollPosition = new Point(0, (int)-top);
			}
			else if (rect.Bottom < clientRect.Bottom)
			{
				int difference = (int)(rect.Bottom + _model.Margin.Vertical - clientRect.Bottom);
				ScrollPosition = new Point(0, ScrollPosition.Y - difference);
			}
		}

		/// <summary>
		/// Brings a region of the current page into view: the region is scaled by screen DPI and
		/// zoom, as page sizes are, and the page's client rectangle comes from GetCenteredImage.
		/// </summary>
		private void ScrollTo(Rect rc)
		{
			var pageIndex = _model.CurrentPageIndex;
			var pagesCount = _model.Pages.Count;
			if (pageIndex < 0 || pageIndex >= pagesCount)
				return;

			var resolution = GraphicsPageView.ScreenResolution;
			var r = GetCenteredImage(pageIndex).ToRect().Offset(ScrollPosition.ToPoint());
			var r2 = rc.Scale(resolution.X, resolution.Y).Scale(_model.Zoom);
			SinglePageView.ScrollIntoView(this, r, r2);
		}

		/// <summary>
		/// The page's slot in content coordinates without scrolling, inset by the left and top
		/// margins and sized for the largest page; it is empty for an invalid index.
		/// </summary>
		private RectangleF GetImageRect(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= _model.Pages.Count)
				return Rectangle.Empty;
			// Get page location
			int rowIndex = pageIndex / _columnsCount;
			int colIndex = pageIndex % _columnsCount;

			return new RectangleF(CalculateLeftOffset() + colIndex * InternalPageSize.Width + _model.Margin.Left,
								rowIndex * InternalPageSize.Height + _model.Margin.Top,
								_pageSize.Width, _pageSize.Height);
		}

		/// <summary>
		/// With no zoom anchor, scrolls to the current page. Otherwise it hit-tests the same client
		/// point again after zooming and shifts the scroll by the change in page-relative position,
		/// times zoom, plus any slot offset between the old and new page. E.g. old (100,200), new
		/// (80,150) at zoom 2 shifts by (-40,-100).
		/// </summary>
		private void ScrollToCenterOrCurrentPage()
		{
			var center = _zoomCenter;
			if (center == null)
			{
				ScrollIntoView(_model.CurrentPageIndex);
			}
			else
			{
				var oldCenter = center.Center;
				var oldHitTest = center.HitTest;
				var hitTest = HitTest(oldCenter.X, oldCenter.Y);
				var pageOffset = GetPageOffset(oldHitTest.PageIndex, hitTest.PageIndex);
				var zoom = BehavioralZoom;
				var dx = hitTest.Point.X - oldHitTest.Point.X;
				var dy = hitTest.Point.Y - oldHitTest.Point.Y;
				var hitOffset = new Point((int)(dx * zoom), (int)(dy * zoom));
				var sp = ScrollPosition;
				sp.Offset(pageOffset);
				sp.Offset(hitOffset);
				ScrollPosition = sp;
			}
		}

		/// <summary>
		/// Pixel offset between two pages' slots, e.g. 2 columns with slot 820×1020: page 1 (row 0,
		/// col 1) to page 4 (row 2, col 0) gives (-820, 2040).
		/// </summary>
		private Point GetPageOffset(int pageIndex1, int pageIndex2)
		{
			if (pageIndex1 == pageIndex2)
				return Point.Empty;
			if (pageIndex1 < 0 || pageIndex1 >= _model.Pages.Count)
				return Point.Empty;
			if (pageIndex2 < 0 || pageIndex2 >= _model.Pages.Count)
				return Point.Empty;
			int rowIndex1 = pageIndex1 / _columnsCount;
			int colIndex1 = pageIndex1 % _columnsCount;
			int rowIndex2 = pageIndex2 / _columnsCount;
			int colIndex2 = pageIndex2 % _columnsCount;
			float dy = (rowIndex2 - rowIndex1) * InternalPageSize.Height;

			var pageSize = InternalPageSize;
			return new Point((int)((colIndex2 - colIndex1) * pageSize.Width), (int)dy);
		}

		/// <summary>
		/// Slots are sized for the largest page, so a smaller page is centred inside its slot: slot
		/// width 800, page 600 gives X + 100. Both coordinates are floored to whole pixels.
		/// </summary>
		internal RectangleF GetCenteredImage(int pageIndex)
		{
			var ret = GetImageRect(pageIndex);

			var resolution = GraphicsPageView.ScreenResolution;
			var zoomedPageSize = (_model.Pages[pageIndex].Size * _model.Zoom).Scale(resolution.X, resolution.Y).ToSystem();
			var actualRect = new RectangleF(ret.X, ret.Y, zoomedPageSize.Width, zoomedPageSize.Height);
			if (actualRect.Width < ret.Width)
				actualRect.X += (ret.Width - actualRect.Width) / 2;
			if (actualRect.Height < ret.Height)
				actualRect.Y += (ret.Height - actualRect.Height) / 2;

			actualRect.X = (float)Math.Floor(actualRect.X);
			actualRect.Y = (float)Math.Floor(actualRect.Y);
			return actualRect;
		}

		/// <summary>
		/// Draws in unzoomed page pixels because the caller has already set a zoom-and-translate
		/// transform. The order is highlight frame, paper, content, annotations, search highlights,
		/// then paper boundaries. The frame is inflated by 2/zoom so that it stays 2 screen pixels
		/// wide. Errors from rendering the content go to HandleError, and the remaining layers are
		/// still drawn.
		/// </summary>
		private void RenderPage(int pageIndex, System.Drawing.Graphics graphics)
		{
			// prevent error when ModelView is disposing
			if (_model == null)
				return;

			var resolution = GraphicsPageView.ScreenResolution;
			var page = _model.Pages[pageIndex];

			var pageRect = new RectangleF(PointF.Empty, page.Size.Scale(resolution.X, resolution.Y).ToSystem());
			var curState = graphics.Save();
			if (_model.CurrentPageIndex == pageIndex)
			{
				//add indent 
				float indent = (float)(2 / _model.Zoom);
				var rect = RectangleF.Inflate(pageRect, indent, indent);
				graphics.FillRectangle(System.Drawing.SystemBrushes.Highlight, rect);
			}

			using (var brush = new System.Drawing.SolidBrush(_model.PaperColor))
			{
				graphics.FillRectangle(brush, pageRect);
			}

			try
			{
				((IGraphicsRenderer)page).Render(graphics);
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}

			var layer = _model.AnnotationPages[pageIndex] as GraphicsPageView;
			AnnotationsLayerView annotationsLayer = null;
			if (layer != null)
			{
				annotationsLayer = new AnnotationsLayerView(_model.AnnotationLayer, layer, _model.CurrentPageIndex == pageIndex);
			}

			if (annotationsLayer != null)
			{
				annotationsLayer.Render(graphics);
			}

			var highlightView = new HighlightView(_model.Highlight[pageIndex], page.Size, _model.SearchResultForeColor, _model.SearchResultBackColor);
			highlightView.Render(graphics);

			RenderImpl.RenderPaperBoundaries(graphics, resolution, page, _model.PaperSize);

			graphics.Restore(curState);
		}

		/// <summary>
		/// If building the reported error throws, the original exception is passed to the model
		/// instead; either way only the first error is reported while HasError is set.
		/// </summary>
		private void HandleError(Exception ex)
		{
			try
			{
				HandleErrorImpl(ex);
			}
			catch
			{
				if (!_model.HasError)
					_model.HandleError(ex);
			}
		}

		private void HandleErrorImpl(Exception ex)
		{
			if (!_model.HasError)
			{
				// Missing data-visualizer resources are reported with a localized message built
				// from the exception's type, source and resource, keeping the original as the
				// inner exception.
				if (ex is GrapeCity.ActiveReports.Rendering.Image.DataVisualizerResourceException resException)
				{
					_model.HandleError(new Exception(
						string.Format(Resources.DataVisualizerResourceNotFound, resException.Type, resException.Source, resException.Resource),
						resException));
				}
				else
				{
					_model.HandleError(ex);
				}
			}
		}

		private void UpdatePageSize()
		{
			var resolution = GraphicsPageView.ScreenResolution;
			// Largest page in model units × zoom × screen DPI, rounded to pixels.
			var newPageSize = (_model.MaxPageSize * _model.Zoom).Scale(resolution.X, resolution.Y).ToSystemRound();
			// Paged scrolling always relays out, even when the size has not changed.
			if (_pageSize != newPageSize || IsPagedScrolling)
			{
				_pageSize = newPageSize;
				RecalcLayout();
			}
		}

		/// <summary>
		/// Fit zoom for continuous scrolling. It skips pages under 10 px in either dimension and
		/// removes margins plus 1 px from the client size; FitWidth also reserves the vertical
		/// scrollbar. E.g. width 1000, Horizontal 20 → 979 − 17 = 962; page 816 px → zoom ≈ 1.18.
		/// The result is clamped to 0.1–8.
		/// </summary>
		private void RecalcZoomSinglePageWise()
		{
			var resolution = GraphicsPageView.ScreenResolution;
			var maxPageSize = _model.MaxPageSize.Scale(resolution.X, resolution.Y);
			if (Math.Min((double)maxPageSize.Width, (double)maxPageSize.Height) < 10.0)
				return;
			double zoom;
			var clientSize = ClientSize - new SizeF(_model.Margin.Horizontal + 1, _model.Margin.Vertical + 1);
			switch (_model.ZoomMode)
			{
				case ZoomMode.FitWidth:
					clientSize.Width -= SystemInformation.VerticalScrollBarWidth;
					zoom = clientSize.Width / (double)maxPageSize.Width;
					break;
				case ZoomMode.FitPage:
					zoom = Math.Min(clientSize.Width / (double)maxPageSize.Width,
									clientSize.Height / (double)maxPageSize.Height);
					break;
				default:
					return;
			}

			zoom = Math.Min(Math.Max(zoom, 10 * 0.01), 8.0);
			_model.Zoom = zoom;
		}

		/// <summary>
		/// Zoom that fits a columns×rows grid into the display. Continuous SinglePage or Other mode
		/// keeps its zoom, and continuous fit modes use the single-page calculation instead. The
		/// width allows an extra half page and the height adds the bottom margin, with 15 px
		/// reserved for scrollbars. E.g. display 1000×800, margins 10 each side (Horizontal and
		/// Vertical 20), page 800×1000, 1×1: zoomX 945/1200 ≈ 0.79, zoomY 745/1010 ≈ 0.74, so the
		/// result is 0.74, clamped to 0.1–8.
		/// </summary>
		private void CalculateZoom()
		{
			var columns = _model.Columns;
			var rows = _model.Rows;

			if (IsPagedScrolling)
			{
				if (_model.ViewType == ViewType.Grid)
				{
					columns = 1;
					rows = 1;
				}
			}

			if (columns == 0 || rows == 0)
				return;

			if (!IsPagedScrolling && (_model.ViewType == ViewType.SinglePage || _model.ZoomMode == ZoomMode.Other))
			{
				return;
			}
			if (!IsPagedScrolling && (_model.ZoomMode == ZoomMode.FitPage || _model.ZoomMode == ZoomMode.FitWidth))
			{
				RecalcZoomSinglePageWise();
				return;
			}

			if (_model.MaxPageSize.Equals(GrapeCity.Viewer.Common.Size.Empty))
				return;

			var resolution = GraphicsPageView.ScreenResolution;
			var maxPageSize = _model.MaxPageSize.Scale(resolution.X, resolution.Y).ToSystem();
			maxPageSize = new SizeF(maxPageSize.Width, maxPageSize.Height);

			double width = maxPageSize.Width * columns + maxPageSize.Width / 2;
			double height = maxPageSize.Height * rows + _model.Margin.Bottom;

			var scrollSize = new Size(15, 15);

			double zoomX = (DisplayRectangle.Width - _model.Margin.Left - _model.Margin.Right - scrollSize.Width - columns * _model.Margin.Horizontal) / width;
			double zoomY = (DisplayRectangle.Height - _model.Margin.Top - _model.Margin.Bottom - scrollSize.Height - rows * _model.Margin.Vertical) / height;

			double zoom = Math.Min(zoomX, zoomY);
			zoom = Math.Max(zoom, 10 * 0.01);
			zoom = Math.Min(zoom, 8.0);
			_model.Zoom = zoom;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Resizing changes the fitted zoom only in paged scrolling or in Print with a fit
			// mode; other layouts reflow through RecalcLayout.
			if (IsPagedScrolling || (_model.ViewType == ViewType.Print && _model.ZoomMode != ZoomMode.Other))
			{
				CalculateZoom();
			}
		}

		protected override void ResetMouseCursor()
		{
			Cursor = GetModeCursor(_model.MouseMode);
		}

		internal override MouseMode MouseMode { get { return _model.MouseMode; } }

		protected override void OnPaint(PaintEventArgs e)
		{
			// Painting errors are passed to the model rather than thrown out of the paint handler.
			try
			{
				OnPaintImpl(e);
			}
			catch (Exception ex)
			{
				_model.HandleError(ex);
			}
		}

		/// <summary>
		/// Finds the visible rows: continuous mode divides the offset and the control height by the
		/// slot height (Y = -2500, height 800, slot 1020 gives rows 2..3, so pages 4..7 with 2
		/// columns, capped at the page count); paged mode shows one group. The range is published
		/// through Invoke, and then each page is drawn under its own zoom-and-translate transform.
		/// </summary>
		private void OnPaintImpl(PaintEventArgs e)
		{
			if (!Visible || _model.ShowWaitMessage || _model.HasError)
				return;
			int startRowIndex;
			int endRowIndex;

			if (!IsPagedScrolling)
			{
				startRowIndex = (int)(-ScrollPosition.Y / InternalPageSize.Height);
				endRowIndex = (int)((-ScrollPosition.Y + Bounds.Height) / InternalPageSize.Height);
			}
			else
			{
				startRowIndex = -ScrollPosition.Y * PagedRowsCount;
				endRowIndex = startRowIndex + PagedRowsCount - 1;
				if (endRowIndex < startRowIndex)
					endRowIndex = startRowIndex;
			}

			startRowIndex = Math.Max(0, startRowIndex);
			endRowIndex = Math.Max(0, endRowIndex);

			int firstVisiblePageIndex = startRowIndex * _columnsCount;
			var lastVisiblePageIndex = Math.Min((endRowIndex + 1) * _columnsCount, _model.Pages.Count);

			Invoke(new MethodInvoker(() =>
			{
				var pagesCount = lastVisiblePageIndex - firstVisiblePageIndex;

				_visiblePageRange.Value = pagesCount <= 0
					? Range.Empty
					: new Range(firstVisiblePageIndex, pagesCount);
			}));

			for (int pageIndex = firstVisiblePageIndex; pageIndex < lastVisiblePageIndex; pageIndex++)
			{
				var pageRect = GetCenteredImage(pageIndex);

				if (!IsPagedScrolling)
				{
					// scaled page rectangle in client space with zero scroll offset
					pageRect.Offset(ScrollPosition);
				}
				else
				{
					// Paged mode moves the group's first row to the top of the display and skips
					// pages that fall partly outside it.
					var offset = -startRowIndex * InternalPageSize.Height;
					pageRect.Offset(ScrollPosition.X, offset);

					if (pageRect.Y < 0)
						continue;
					if (pageRect.Bottom > DisplayRectangle.Bottom)
						continue;
				}

				var zoom = (float)_model.Zoom;

				// Save graphics state
				var curState = e.Graphics.Save();
				var transform = new System.Drawing.Drawing2D.Matrix(zoom, 0, 0, zoom, pageRect.X, pageRect.Y);

				// Draw page
				e.Graphics.Transform = transform;
				RenderPage(pageIndex, e.Graphics);

				// Restore graphics state
				e.Graphics.Restore(curState);
			}

			// An inactive view is covered with the grayed-area colour over the clip region.
			if (_model.IsActive)
				return;

			using (var brush = new System.Drawing.SolidBrush(_model.GrayedAreaColor))
			{
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}

			// Update snapshot rectangle
			UpdateSnapshotRectangle(e.Graphics);
		}

		/// <summary>
		/// Converts a client point to the page index and an unzoomed page-relative point: page left
		/// 40, x 240, zoom 2 gives 100, rounded up by Point.Ceiling.
		/// </summary>
		public override HitTestInfo HitTest(int x, int y)
		{
			var pageIndex = IndexFromPoint(x, y);
			if (pageIndex < 0)
			{
				return HitTestInfo.Empty;
			}
			var centeredPageRect = GetCenteredImage(pageIndex);
			centeredPageRect.Offset(ScrollPosition);
			var zoom = (float)_model.Zoom;
			var dx = (x - centeredPageRect.X) / zoom;
			var dy = (y - centeredPageRect.Y) / zoom;

			var point = new PointF(dx, dy);

			return new HitTestInfo(pageIndex, Point.Ceiling(point));
		}

		internal void TestPaint()
		{
			// Forces a paint with a Graphics from the window handle and an empty clip rectangle.
			OnPaint(new PaintEventArgs(System.Drawing.Graphics.FromHwnd(Handle), Rectangle.Empty));
		}

		protected override void WndProc(ref Message m)
		{
			// A message with this id whose LParam, truncated to 32 bits, equals the root object id
			// is answered with the provider from the UI Automation plugin loader; all other
			// messages go to the base control.
			const int UiaAppendObject = 61;
			const long UiaRootObjectId = -25;
			if (m.Msg == UiaAppendObject &&
				unchecked((int)m.LParam.ToInt64()) == UiaRootObjectId)
			{
				m.Result =
					UIAutomationPluginLoader.Instance.GetProviderResult(m.WParam, m.LParam,
						"UIAutomationProviders.WinViewer.MultiPageViewProvider", this);
			}
			else
				base.WndProc(ref m);
		}

		/// <summary>
		/// The zoom anchor: the client point and the hit test taken at that point before the zoom
		/// changed.
		/// </summary>
		private sealed class ZoomCenterInfo
		{
			public ZoomCenterInfo(Point center, HitTestInfo hitTest)
			{
				HitTest = hitTest;
				Center = center;
			}

			public HitTestInfo HitTest { get; private set; }
			public Point Center { get; private set; }
		}

		/// <summary>
		/// Set only while ScrollIntoView moves a paged view, so that OnScrollChanged leaves
		/// CurrentPageIndex alone.
		/// </summary>
		private bool _suspendPageIndexUpdate;
		private ZoomCenterInfo _zoomCenter;
	}

	#endregion
}
