/*
 * Shows one report page at a time in a scrollable WinForms control driven by a
 * SinglePageViewModel. The constructor subscribes to view-model changes and registers mouse, touch
 * and annotation behaviors, each gated by a predicate over the current mouse mode and annotation
 * kind. Layout runs through RecalcLayout: RecalcZoom sets Zoom for the fit modes, and the Zoom
 * listener then runs RecalcBounds; otherwise RecalcBounds runs directly. RecalcBounds fills
 * _viewAreaSize (the scrollable extent) and _pageBounds (the zoomed page rectangle before
 * scrolling), which HitTest, TranslatePageToScreen and OnPaintImpl all read. Page geometry is in
 * inches, scaled by screen resolution and Zoom; disposing the control releases every subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	// The viewer's own conversions (Viewer.Common.Internal's GraphicsConversionExtensions repeats them in this one assembly).
	using static GrapeCity.ActiveReports.Viewer.Win.Internal.GdiConversionExtensions;
	internal sealed class SinglePageView : BehavioralView
	{
		/// <summary>
		/// Holds all state; the view also writes ZoomMode, Zoom, ViewType and CurrentPageIndex back
		/// into it.
		/// </summary>
		private readonly SinglePageViewModel _viewModel;
		/// <summary>
		/// Zoomed page rectangle in pixels before scrolling, including margins and any centering
		/// offset; only RecalcBounds assigns it.
		/// </summary>
		private RectangleF _pageBounds = RectangleF.Empty;
		/// <summary>
		/// Zoomed page size plus margins, exposed as ScrollableArea.
		/// </summary>
		private Size _viewAreaSize = Size.Empty;
		/// <summary>
		/// Collects every subscription made in the constructor so Dispose can release them
		/// together.
		/// </summary>
		private readonly DisposablesCollection _listeners = new DisposablesCollection();
		/// <summary>
		/// Black at alpha 64 of 255, about a quarter opacity.
		/// </summary>
		private readonly static Color ShadowColor = Color.FromArgb(64, 0, 0, 0);
		private readonly static Color PageBorderColor = Color.Black;
		/// <summary>
		/// Rebuilt on each AnnotationLayer change and stays null when there is no renderer, no
		/// current page, or the rendered page is not a GraphicsPageView.
		/// </summary>
		private IGraphicsRenderer _annotationsView;
		private IDocumentRenderer _annoRender;

		public Rectangle PageBounds
		{
			// The int casts truncate the float bounds toward zero.
			get { return new Rectangle((int)_pageBounds.X, (int)_pageBounds.Y, (int)_pageBounds.Width, (int)_pageBounds.Height); }
		}

		public SinglePageView(IApplicationContext context, SinglePageViewModel viewModel)
		{
			if (context == null) throw new ArgumentNullException("context");

			// Lets the control receive focus.
			SetStyle(ControlStyles.Selectable, true);
			_viewModel = viewModel;
			_listeners.Add(
				viewModel.Listen(m => m.ViewType, () =>
				{
					// Visibility also drives NeedToRecalcBounds and NeedToRecalcZoom, so hiding
					// the view suspends most layout work.
					Visible = _viewModel.ViewType == ViewType.Simple;
					Invalidate();
				}),
				viewModel.Listen(m => m.ZoomMode, () =>
				{
					// Only the zoom is recomputed here; the bounds follow through the Zoom
					// listener when the zoom actually changes.
					RecalcZoom();
				}),
				viewModel.Listen(m => m.PageView, () =>
				{
					// A new page may change size, so layout runs first; RepositionPage then
					// returns the scroll to the top-left.
					RecalcLayout();
					if (viewModel.RepositionPage)
						ResetScroll();
				}),
				viewModel.Listen(m => m.Margin, RecalcLayout),
				viewModel.Listen(m => m.Zoom, RecalcBounds), // Change of zoom should also change the size of page view
				viewModel.Listen(m => m.Document, () =>
				{
					// Only the renderer is replaced here; _annotationsView keeps its old value
					// until the next AnnotationLayer change.
					_annoRender = _viewModel.Document.AnnotationsDocument.CreateAnnotationsRenderer();
				}),
				viewModel.Listen(m => m.MouseMode, () =>
				{
					Cursor = GetModeCursor(viewModel.MouseMode);
				}),
				viewModel.Listen(m => m.AnnotationLayer, () =>
				{
					// Cleared first so that a failed rebuild draws no layer rather than a stale
					// one.
					_annotationsView = null;
					if (_annoRender != null)
					{
						// A negative index means no current page, so no annotation view is built.
						if (viewModel.CurrentPageIndex >= 0)
						{
							var annoView = _annoRender.RenderPage(viewModel.CurrentPageIndex) as GraphicsPageView;
							if (annoView != null)
							{
								_annotationsView = new AnnotationsLayerView(viewModel.AnnotationLayer, annoView, true);
							}
						}
					}

					Invalidate();
				}),
				viewModel.Listen(_ => Invalidate()),
				viewModel.ListenCollection(m => m.Highlight, (NotifyCollectionChangedEventArgs args) =>
				{
					Invalidate();
				}),
				viewModel.Observe(m => m.ScrollArea, null, ScrollTo),
				ObservePageChanges(viewModel),
				viewModel.Listen(m => m.PagesBackColor, () =>
				{
					SetBackColor();
				}),
				viewModel.Listen(m => m.ScrollbarEnabled, () =>
				{
					ScrollsVisible = viewModel.ScrollbarEnabled;
				})
			);

			// Applies the initial background; the listener above handles later changes.
			SetBackColor();

			// The view model sees the negation of the control's ScrollPosition, and the setter
			// negates back, so a round trip keeps the value apart from truncating fractions.
			_viewModel.SetScrollPositionGetter(() => new GrapeCity.Viewer.Common.Point(-ScrollPosition.X, -ScrollPosition.Y));
			_viewModel.SetScrollPositionSetter(point => ScrollPosition = new System.Drawing.Point((int)-point.X, (int)-point.Y));
			Cursor = Cursors.Arrow;
			Visible = _viewModel.ViewType == ViewType.Simple;
			// Every behavior receives predicates read at event time, so switching MouseMode or
			// AnnotationKind enables or disables them without re-registering.
			Behavior.Add(new ChangeViewTypeBehavior(() =>
			{
				if (_viewModel.AreBehaviorsEnabled)
				{
					ChangeViewType();
				}
			}));
			Behavior.Add(new DocumentBehavior(this, _viewModel.ActionHandler, _viewModel.PickModels, Behavior));
			Behavior.Add(new ZoomBehavior(
				() => Zoom,
				(zoom, center) =>
				{
					// Zooming requires both enabled behaviors and an active view.
					if (_viewModel.AreBehaviorsEnabled)
					{
						if (_viewModel.IsActive)
						{
							ZoomAtCenter(zoom, center);
						}
					}
				}));

			Behavior.Add(new NavigationBehavior(() => new Rectangle(ScrollPosition, ScrollableArea), point => ScrollPosition = point));
			Behavior.Add(new WinAnnotationsActionsBehavior(this, _viewModel.PickModels, ()=> (_viewModel.MouseMode == MouseMode.MouseSelection || _viewModel.MouseMode == MouseMode.MouseCopySelect), viewModel, Behavior));
			// Resizing needs selection or copy-select mode, an annotation book, the Select kind,
			// and a non-empty selection.
			Behavior.Add(new AnnotationsResizeBehavior(
				() => (_viewModel.MouseMode == MouseMode.MouseSelection || _viewModel.MouseMode == MouseMode.MouseCopySelect)
						&& _viewModel.Annotations?.Book != null
						&& _viewModel.AnnotationKind == AnnotationKind.Select
						&& !_viewModel.Annotations.Book.Selection.IsEmpty,
				() => _viewModel.AnnotationLayer,
				_viewModel.PickModels, 
				this,
				Behavior
				));
			// Moving checks only that annotations exist, not that the selection is non-empty.
			Behavior.Add(new AnnotationsMoveBehavior(
				() => (_viewModel.MouseMode == MouseMode.MouseSelection || _viewModel.MouseMode == MouseMode.MouseCopySelect)
						&& _viewModel.Annotations?.Book != null
						&& _viewModel.AnnotationKind == AnnotationKind.Select
						&& _viewModel.Annotations.Count > 0,
				() => _viewModel.AnnotationLayer,
				() => _viewModel.Annotations.Book.Selection.Items,
				this,
				_viewModel.PickModels,
				Behavior, _viewModel)
			);
			// Creation runs in selection, copy-select or snapshot mode when the kind is anything
			// but Select; the final predicate is false only in snapshot mode.
			Behavior.Add(new AnnotationCreationBehavior(
				() => (((_viewModel.MouseMode == MouseMode.MouseSelection || _viewModel.MouseMode == MouseMode.MouseCopySelect || (_viewModel.MouseMode == MouseMode.MouseSnapshot)) && _viewModel.AnnotationKind != AnnotationKind.Select)),
				this,
				_viewModel.PickModels,
				Behavior, () => !(_viewModel.MouseMode == MouseMode.MouseSnapshot)
				));
			Behavior.Add(new AnnotationSingleSelectionBehavior(()=> (_viewModel.MouseMode == MouseMode.MouseSelection || _viewModel.MouseMode == MouseMode.MouseCopySelect) && _viewModel.AnnotationKind == AnnotationKind.Select, this, _viewModel.PickModels, _viewModel));
			Behavior.Add(new CopySelectBehavior(() => _viewModel.MouseMode == MouseMode.MouseCopySelect, this, _viewModel.PickModels, Behavior));
			Behavior.Add(new SnapshotModeBehavior(() => _viewModel.MouseMode == MouseMode.MouseSnapshot, this, Behavior));
			// Panning with the Hand2 cursor applies only in MouseSelection mode.
			Behavior.Add(new PanModeBehavior(() => _viewModel.MouseMode == MouseMode.MouseSelection, this, Behavior) { Cursor = Hand2 });
			Behavior.Add(new PageTurningTouchBehavior(
				() =>
				{
					// These bounds checks keep the page index within 0..PageCount-1 for touch page
					// turns.
					if (_viewModel.CurrentPageIndex > 0)
					{
						if (_viewModel.IsActive)
							_viewModel.CurrentPageIndex--;
					}
				},
				() =>
				{
					if (_viewModel.CurrentPageIndex < _viewModel.Document.PageCount - 1)
					{
						if (_viewModel.IsActive)
							_viewModel.CurrentPageIndex++;
					}
				},
				()=> _viewModel.ScrollbarEnabled && _viewModel.MouseMode == MouseMode.MouseSelection, 
				this, Behavior
			));
		}

		private void SetBackColor()
		{
			// Any non-opaque color falls back to AppWorkspace; for example, alpha 128 yields
			// AppWorkspace.
			bool transparent = _viewModel.PagesBackColor.A < 255;
			BackColor = transparent ? SystemColors.AppWorkspace : _viewModel.PagesBackColor;
			PadBackColor = BackColor;
			Invalidate();
		}

		private void ScrollTo(Rect rc)
		{
			// pageScrollRect is where the page currently sits in the client area. Subtracting its
			// location from the item's screen rectangle makes the item page-relative, and
			// ScrollIntoView adds it back.
			var pageScrollRect = _pageBounds.ToRect().Offset(ScrollPosition.ToPoint());
			var rect = TranslatePageToScreen(rc).ToRect().Offset(-pageScrollRect.Location);
			ScrollIntoView(this, pageScrollRect, rect);
		}

		private void ResetScroll()
		{
			ScrollPosition = Point.Empty;
		}

		internal static void ScrollIntoView(ScrollableView view, Rect pageRect, Rect itemRect)
		{
			// intersect to avoid scrolling to annotation which is outside of the page
			Rect annotationBounds = itemRect.Offset(pageRect.Location).Intersect(pageRect);
			var area = new Rectangle(Point.Empty, view.DisplayRectangle.Size).ToRect();
			// Nothing scrolls when the item is already fully visible or lies entirely off the
			// page.
			if (!area.Contains(annotationBounds) && !annotationBounds.IsEmpty)
			{
				double deltaH = 0;
				double deltaW = 0;

				// For vertical scroll
				if (area.Top > annotationBounds.Top || annotationBounds.Height >= area.Height)
				{
					deltaH = annotationBounds.Top - area.Top;
				}
				else if (annotationBounds.Bottom > area.Bottom)
				{
					deltaH = annotationBounds.Bottom - area.Bottom;
				}

				// For horizontal scoll
				if (area.Left > annotationBounds.Left || annotationBounds.Width >= area.Width)
				{
					deltaW = annotationBounds.Left - area.Left;
				}
				else if (annotationBounds.Right > area.Right)
				{
					deltaW = annotationBounds.Right - area.Right;
				}

				// The int casts truncate the deltas, so sub-pixel differences are dropped.
				view.ScrollPosition -= new Size((int)deltaW, (int)deltaH);
			}
		}

		private IDisposable ObservePageChanges(SinglePageViewModel model)
		{
			// While true, any callbacks made during the Observe calls below are ignored; the latch
			// is released only after subscribing.
			bool invalidateLatched = true;
			var latchedInvalidate = (Rect rect) =>
			{
				if (invalidateLatched)
					return;

				// Pads by ceil(zoom) + 2 pixels on each side; for example, zoom 1.5 gives 2 + 2 =
				// 4 px.
				Rectangle areaToUpdate = Rectangle.Inflate(TranslatePageToScreen(rect), (int)Math.Ceiling(1 * Zoom) + 2, (int)Math.Ceiling(1 * Zoom) + 2);
				Invalidate(areaToUpdate);
			};
			var latchedInvalidateWithInflate = (Rect rect) =>
			{
				// Widens adorner bounds by 1/12 inch on each side, in page units, before
				// converting to screen space.
				latchedInvalidate(rect.Inflate(0.08333333333333333, 0.08333333333333333));
			};
			// Each AnnotationLayer change resubscribes to the layer's adorner list and item list,
			// watching every adorner's InnerBounds and every item's PaintBounds.
			var dispos = model.Observe(
				m => m.AnnotationLayer, (AnnotationLayerViewModel layer) =>
				   Many(
					   layer.Observe(l => l.Adorners, (IList<BorderedAdornerViewModel> adorners) => adorners.ObserveList(adorner => adorner.Observe(a => a.InnerBounds, latchedInvalidateWithInflate, latchedInvalidateWithInflate))),
					   layer.Observe(l => l.Items, (IList<AnnotationItemViewModel> items) => items.ObserveList(adorner => Many(
						adorner.Observe(a => a.PaintBounds, latchedInvalidate, latchedInvalidate),
						adorner.Observe(a => a.InternalsUpdate, null, _ => latchedInvalidate(adorner.PaintBounds)))))
					));

			invalidateLatched = false;
			return dispos;
		}

		private static IDisposable Many(params IDisposable[] disposables)
		{
			return DisposablesCollection.From(disposables);
		}

		protected override void Dispose(bool disposing)
		{
			// Listeners are released before base disposal, so no view-model callback reaches a
			// disposed control.
			_listeners.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Without a page view this reports an empty size.
		/// </summary>
		internal override GrapeCity.Viewer.Common.Size PageSizeInInches => _viewModel.PageView?.Size ?? GrapeCity.Viewer.Common.Size.Empty;

		private void ChangeViewType()
		{
			// Outside dashboards, the gesture switches to continuous view at actual size. For
			// dashboards it toggles between FitToWindow and zoom 1, since the Zoom setter also
			// forces Manual mode.
			if (!_viewModel.IsDashboard)
			{
				_viewModel.ViewType = ViewType.Continuous;
				_viewModel.ZoomMode = ZoomMode.ActualSize;
			}
			else
			{
				if (_viewModel.ZoomMode != ZoomMode.FitToWindow)
					_viewModel.ZoomMode = ZoomMode.FitToWindow;
				else
					Zoom = 1;
			}
		}

		public override HitTestInfo HitTest(int x, int y)
		{
			// Converts a client point to page pixels at 100% zoom: it subtracts the scrolled page
			// origin, divides by zoom and rounds up. Example: origin x 50, client x 250 and zoom 2
			// give 100.
			var offset = _pageBounds;
			offset.Offset(ScrollPosition);
			float zoom = (float)_viewModel.Zoom;
			float docX = (x - offset.X) / zoom;
			float docY = (y - offset.Y) / zoom;
			return new HitTestInfo(_viewModel.CurrentPageIndex, Point.Ceiling(new PointF(docX, docY)));
		}

		protected override void ResetMouseCursor()
		{
			Cursor = GetModeCursor(_viewModel.MouseMode);
		}

		internal override MouseMode MouseMode => _viewModel.MouseMode;

		protected override bool IsActive => _viewModel.IsActive;

		protected override Size ScrollableArea => _viewAreaSize;

		internal override bool IsPagedScrolling => false;

		/// <summary>
		/// Throws because IsPagedScrolling is false, so this value should never be requested.
		/// </summary>
		protected override int PagedScrollingTotalPages => throw new NotSupportedException();

		private Rectangle TranslatePageToScreen(Rect pageArea)
		{
			// Converts inches to pixels via screen resolution, applies zoom, then offsets by the
			// scrolled page origin. Example: a 1x1 inch rectangle at (1,1) at 96 dpi and zoom 2
			// becomes 192x192 at (192,192) before the offset; the 1 px inflate and Ceiling avoid
			// clipping edges.
			var screenOffset = (_pageBounds.Location + new Size(ScrollPosition)).ToPoint();
			var resolution = GraphicsPageView.ScreenResolution;
			var rc = pageArea.Scale(resolution.X, resolution.Y);
			rc = rc.Scale(Zoom);
			rc = rc.Offset(screenOffset);
			return Rectangle.Ceiling(rc.Inflate(1, 1).ToSystem());
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				// Errors in painting go to the view model and do not escape OnPaint.
				OnPaintImpl(e);
			}
			catch (Exception ex)
			{
				_viewModel.HandleError(ex);
			}
		}

		private void OnPaintImpl(PaintEventArgs e)
		{
			var pageView = _viewModel.PageView;
			if (_viewModel.ShowWaitMessage)
				return;
			if (!Visible || pageView == null)
			{
				// A hidden view or missing page is painted as a grayed area.
				RenderInactive(e);
				return;
			}
			var graphics = e.Graphics;
			// The saved state restores the transform and clip before the inactive overlay and the
			// snapshot rectangle, which use client coordinates.
			var state = graphics.Save();

			var area = _pageBounds;
			area.Offset(ScrollPosition);
			// Everything drawn afterward uses unzoomed page pixels; the matrix scales by Zoom and
			// moves to the scrolled page origin within DisplayRectangle.
			var matrix = new Matrix(Zoom, 0, 0, Zoom, area.X + DisplayRectangle.X, area.Y + DisplayRectangle.Y);
			graphics.Transform = matrix;
			var resolution = GraphicsPageView.ScreenResolution;
			var pageSize = pageView.Size.Scale(resolution.X, resolution.Y);
			Rectangle pageArea = CalculatePageArea(pageSize);
			using (var paperBrush = new SolidBrush(_viewModel.PaperColor))
			using (var shadowBrush = new SolidBrush(ShadowColor))
			using (var borderPen = new Pen(PageBorderColor))
			{
				// The shadow is drawn first, then paper over it, then the border on top;
				// dashboards skip both shadow and border.
				DrawPageShadows(_viewModel.IsDashboard, graphics, shadowBrush, pageArea);
				DrawPaperArea(graphics, paperBrush, pageArea);
				DrawPageBorders(_viewModel.IsDashboard, graphics, borderPen, pageArea);
			}

			// Clips page content, annotations and highlights to the paper rectangle.
			graphics.IntersectClip(pageArea);
			try
			{
				((IGraphicsRenderer)pageView).Render(graphics);
			}
			catch (Exception ex)
			{
				// Page render errors go through HandleError, so painting continues to draw
				// annotations and highlights.
				HandleError(ex);
			}

			if (_annotationsView != null)
				_annotationsView.Render(graphics);

			// Highlights are taken per page, indexed by the current page.
			var highl = new HighlightView(_viewModel.Highlight[_viewModel.CurrentPageIndex], pageView.Size, _viewModel.SearchResultForeColor, _viewModel.SearchResultBackColor);
			highl.Render(graphics);

			RenderImpl.RenderPaperBoundaries(graphics, resolution, pageView, _viewModel.PaperSize);

			graphics.Restore(state);

			if (!_viewModel.IsActive)
				RenderInactive(e);

			// Drawn after Restore, so it is in untransformed client coordinates.
			UpdateSnapshotRectangle(graphics);
		}

		private Rectangle CalculatePageArea(GrapeCity.Viewer.Common.Size size)
		{
			// Floors before converting, so a width of 816.9 becomes 816.
			var width = Math.Floor(size.Width);
			var height = Math.Floor(size.Height);
			var sizeToRender = new System.Drawing.Size
			{
				Width = Convert.ToInt32(width),
				Height = Convert.ToInt32(height)
			};
			var pageArea = new Rectangle(Point.Empty, sizeToRender);

			return pageArea;
		}

		private void DrawPageShadows(bool isDasboard, Graphics graphics, SolidBrush shadowBrush, Rectangle pageArea)
		{
			if (isDasboard)
				return;

			const float ShadowWidth = 4f;
			// Example with a 816x1056 page: the right shadow is at x 816, y 4, size 4x1052, and
			// the bottom shadow at x 4, y 1056, size 816x4, offsetting the shadow down and right.
			RectangleF rightBorderShadow = new RectangleF(pageArea.Right, pageArea.Y + ShadowWidth, ShadowWidth, pageArea.Height - ShadowWidth);
			graphics.FillRectangle(shadowBrush, rightBorderShadow);
			RectangleF bottomBorderShadow = new RectangleF(pageArea.X + ShadowWidth, pageArea.Bottom, pageArea.Width, ShadowWidth);
			graphics.FillRectangle(shadowBrush, bottomBorderShadow);
		}

		private void DrawPageBorders(bool isDasboard, Graphics graphics, Pen borderPen, Rectangle pageArea)
		{
			if (isDasboard) return;
			graphics.DrawRectangle(borderPen, pageArea);
		}

		private void DrawPaperArea(Graphics graphics, SolidBrush paperBrush, Rectangle pageArea)
		{
			graphics.FillRectangle(paperBrush, pageArea);
		}

		private void HandleError(Exception ex)
		{
			try
			{
				HandleErrorImpl(ex);
			}
			catch
			{
				// If HandleErrorImpl throws, the raw exception is reported instead, unless an
				// error is already recorded.
				if (!_viewModel.HasError)
					_viewModel.HandleError(ex);
			}
		}

		private void HandleErrorImpl(Exception ex)
		{
			if (!_viewModel.HasError)
			{
				// This resource exception is rewrapped with a formatted message, and the original
				// is kept as the inner exception.
				if (ex is GrapeCity.ActiveReports.Rendering.Image.DataVisualizerResourceException result)
				{
					_viewModel.HandleError(new Exception(String.Format(Properties.Resources.DataVisualizerResourceNotFound, result.Type, result.Source, result.Resource), result));
					return;
				}
				_viewModel.HandleError(ex);
			}
		}

		private void RenderInactive(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			using (var grayedAreaBrush = new SolidBrush(_viewModel.GrayedAreaColor))
			{
				// Fills only the clip rectangle being repainted.
				graphics.FillRectangle(grayedAreaBrush, e.ClipRectangle);
			}
		}


		protected override void OnResize(EventArgs e)
		{
			// Layout is updated before base.OnResize raises the Resize event.
			RecalcLayout();
			base.OnResize(e);
		}

		private float Zoom
		{
			get { return (float)_viewModel.Zoom; }
			set
			{
				// ZoomMode is set to Manual before Zoom, so fit modes no longer recompute and
				// override the explicit value.
				_viewModel.ZoomMode = ZoomMode.Manual;
				_viewModel.Zoom = value;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (NeedToRecalcBounds)
				RecalcLayout();
		}

		private void RecalcBounds()
		{
			// Bounds are skipped while hidden unless a fit mode is active.
			if (!NeedToRecalcBounds)
				return;

			var dpi = GraphicsPageView.ScreenResolution;
			var pageView = _viewModel.PageView;
			var pageViewSize = pageView?.Size ?? GrapeCity.Viewer.Common.Size.Empty;
			var margins = _viewModel.Margin;
			// Example: an 8.5x11 inch page at zoom 1 and 96 dpi gives 816x1056 pixels; margins are
			// then added to form the scrollable size.
			var viewSize = (pageViewSize * Zoom).Scale(dpi.X, dpi.Y).ToSystem();
			var displayRect = viewSize + new SizeF(margins.Horizontal, margins.Vertical);
			// Scrollbars are recomputed and the view repainted only when the scrollable size
			// changes.
			if (_viewAreaSize != displayRect)
			{
				_viewAreaSize = displayRect.ToSize();
				RecalcScrollBars();
				Invalidate();
			}

			// CENTER HORIZONTALLY
			var pageBounds = new RectangleF(new PointF(margins.Left, margins.Top), viewSize);
			// Centers only when more than 1 px is spare; for example, a display 1000 wide and
			// content 856 wide offsets the page by 72.
			float diff = DisplayRectangle.Width - displayRect.Width;
			if (diff > 1)
				pageBounds.Offset(diff / 2, 0);

			diff = DisplayRectangle.Height - displayRect.Height;
			// Vertical centering additionally requires VerticallyCentered.
			if (diff > 1 && _viewModel.VerticallyCentered)
				pageBounds.Offset(0, diff / 2);
			_pageBounds = pageBounds;
		}

		private bool NeedToRecalcBounds
		{
			get { return Visible || _viewModel.ZoomMode == ZoomMode.FitToWindow || _viewModel.ZoomMode == ZoomMode.FitWidth; }
		}

		private bool NeedToRecalcZoom
		{
			// Unlike bounds, zoom is recomputed only while visible.
			get { return Visible && (_viewModel.ZoomMode == ZoomMode.FitWidth || _viewModel.ZoomMode == ZoomMode.FitToWindow); }
		}

		private bool RecalcZoom()
		{
			if (!NeedToRecalcZoom)
				return false;

			var mode = _viewModel.ZoomMode;

			var pageView = _viewModel.PageView;
			if (pageView == null)
				return false;

			var dpi = GraphicsPageView.ScreenResolution;
			var pageViewSize = pageView.Size.Scale(dpi.X, dpi.Y);

			// Skips pages under 10 px on a side to avoid extreme ratios.
			if (Math.Min(pageViewSize.Width, pageViewSize.Height) < 10)
				return false;

			double value;
			// Takes margins plus 1 px from the client size.
			SizeF displaySize = ClientSize - new SizeF(_viewModel.Margin.Horizontal + 1, _viewModel.Margin.Vertical + 1);
			switch (mode)
			{
				case ZoomMode.FitWidth:
					// Reserves room for a vertical scrollbar, since a width-fitted page can still
					// scroll vertically.
					displaySize.Width -= SystemInformation.VerticalScrollBarWidth;
					value = displaySize.Width / pageViewSize.Width;
					break;
				case ZoomMode.FitToWindow:
					value = Math.Min(displaySize.Width / pageViewSize.Width, displaySize.Height / pageViewSize.Height);
					break;
				default:
					return false;
			}
			// Clamps the zoom to between 0.1 and 8.0.
			value = Math.Min(Math.Max(value, 0.1), 8.0);
			// Returns true only on a change, because the Zoom listener then runs RecalcBounds and
			// RecalcLayout must not repeat it.
			if (_viewModel.Zoom != value)
			{
				_viewModel.Zoom = value;
				return true;
			}
			return false;
		}

		private void RecalcLayout()
		{
			if (!RecalcZoom())
				RecalcBounds();
		}

		/// <summary>
		/// Zooms the document preserving the location of specified position in screen coordinates.
		/// </summary>
		/// <param name="zoom">The zoom factor.</param>
		/// <param name="center">The position of ZoomCenter area.</param>
		internal void ZoomAtCenter(float zoom, Point center)
		{
			// An empty center at (0,0) just sets the zoom without compensating the scroll.
			if (center.IsEmpty)
			{
				Zoom = zoom;
				return;
			}

			// The page point under the cursor is sampled before and after zooming; scaling the
			// difference by the new zoom gives the scroll shift that keeps it in place.
			HitTestInfo center1 = HitTest(center.X, center.Y);
			Zoom = zoom;
			HitTestInfo center2 = HitTest(center.X, center.Y);

			// delta - distance in document coordinates that should be traveled along the corresponding coordinate axis
			int deltaX = center2.Point.X - center1.Point.X;
			int deltaY = center2.Point.Y - center1.Point.Y;

			// set scrolling to match the actual distance needed that will be calculated after the new zoom factor is set.
			Point toScrollBy = new Point((int)(deltaX * zoom), (int)(deltaY * zoom));

			// apply scrolling
			var position = ScrollPosition;
			position.Offset(toScrollBy);
			ScrollPosition = position;
		}

		internal void SetZoom(float zoom)
		{
			Zoom = zoom;
		}

		internal ViewTypeViewModel GetViewModel()
		{
			return _viewModel;
		}

		protected override void WndProc(ref Message msg)
		{
			const int WM_OPT1 = 0x3D;
			if (msg.Msg == WM_OPT1)
			{
				if (unchecked((int)msg.LParam.ToInt64()) == -25)
				{
					// For this message with LParam -25, the UI Automation plugin loader supplies
					// the result instead of default handling.
					msg.Result = UIAutomationPluginLoader.Instance.GetProviderResult(msg.WParam, msg.LParam, "UIAutomationProviders.WinViewer.SinglePageViewProvider", this);
					return;
				}
			}
			base.WndProc(ref msg);
		}
	}
}
