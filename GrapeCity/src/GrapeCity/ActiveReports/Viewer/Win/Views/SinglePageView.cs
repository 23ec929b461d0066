/*
 * Shows one report page at a time in a scrollable Windows Forms control, drawing the paper, the
 * page content, the annotation layer and search highlights under a zoom-and-scroll transform. The
 * constructor subscribes to view-model properties, so changes to zoom mode, page, margin or zoom
 * run RecalcLayout. RecalcLayout first tries RecalcZoom for the fit modes and otherwise runs
 * RecalcBounds, which sizes the scrollable area and centers the page. _pageBounds, ScrollPosition
 * and Zoom together form the page-to-screen mapping shared by painting, hit testing,
 * TranslatePageToScreen and ScrollTo. Input is handled by behaviors, each gated by a predicate
 * over mouse mode and annotation state.
 */
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.Viewer.Common.Model.Annotations;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	/// <summary>
	/// Control that is visible only while the view model's ViewType is SinglePage; all
	/// subscriptions it creates live in _listeners and end in Dispose.
	/// </summary>
	internal sealed class SinglePageView : BehavioralView
	{
		/// <summary>
		/// Alpha 0x40 makes the shadow roughly a quarter opaque black over the background.
		/// </summary>
		static readonly Color ShadowColor = Color.FromArgb(0x40, 0, 0, 0);
		static readonly Color PageBorderColor = Color.Black;
		readonly SinglePageViewModel _viewModel;
		/// <summary>
		/// Page rectangle in scroll-content pixels without the scroll offset; only RecalcBounds
		/// assigns it, and users add ScrollPosition themselves.
		/// </summary>
		private RectangleF _pageBounds;
		/// <summary>
		/// Scaled page size plus margins, reported as ScrollableArea.
		/// </summary>
		private Size _viewAreaSize;
		readonly DisposablesCollection _listeners;
		/// <summary>
		/// Rebuilt for the current page whenever AnnotationLayer changes; stays null when there is
		/// no renderer or no current page.
		/// </summary>
		private IGraphicsRenderer _annotationsView;
		/// <summary>
		/// Created from the document's annotations each time Document changes.
		/// </summary>
		private IDocumentRenderer _annoRender;

		/// <summary>
		/// Casting to int truncates each float toward zero.
		/// </summary>
		public Rectangle PageBounds => new Rectangle(
			(int)_pageBounds.X,
			(int)_pageBounds.Y,
			(int)_pageBounds.Width,
			(int)_pageBounds.Height);

		/// <summary>
		/// Only context is null-checked; viewModel is dereferenced right away by the subscriptions.
		/// </summary>
		public SinglePageView(IApplicationContext context, SinglePageViewModel viewModel)
		{
			if(context == null)
				throw new ArgumentNullException(nameof(context));
			SetStyle(ControlStyles.Selectable, true); // для Focus
			_viewModel = viewModel;
			_pageBounds = RectangleF.Empty;
			_viewAreaSize = Size.Empty;
			_listeners = new DisposablesCollection();
			_listeners.Add(
				viewModel.Listen(m => m.ViewType, () => {
					Visible = _viewModel.ViewType == ViewType.SinglePage;
					Invalidate();
				}),
				viewModel.Listen(m => m.ZoomMode, () => RecalcZoom()),
				viewModel.Listen(m => m.PageView, () => {
					RecalcLayout();
					// After the relayout, a page change with RepositionPage set scrolls back to
					// the top-left corner.
					if(viewModel.RepositionPage) {
						ResetScroll();
					}
				}),
				viewModel.Listen(m => m.Margin, RecalcLayout),
				viewModel.Listen(m => m.Zoom, RecalcBounds),
				viewModel.Listen(m => m.Document, () => _annoRender = _viewModel.Document.AnnotationsDocument.CreateAnnotationsRenderer()),
				viewModel.Listen(m => m.MouseMode, () => Cursor = GetModeCursor(viewModel.MouseMode)),
				viewModel.Listen(m => m.AnnotationLayer, () => {
					// Cleared first so a negative page index or a non-GraphicsPageView result
					// leaves no layer from the previous page.
					_annotationsView = null;
					if(_annoRender != null)
					{
						if(viewModel.CurrentPageIndex >= 0)
						{
							if(_annoRender.RenderPage(viewModel.CurrentPageIndex) is GraphicsPageView pageView)
							{
								_annotationsView = new AnnotationsLayerView(viewModel.AnnotationLayer, pageView, true);
							}
						}
					}
					Invalidate();
				}),
				viewModel.Listen((string cb) => Invalidate()),
				viewModel.ListenCollection(m => m.Highlight, cc => Invalidate()),
				viewModel.Observe(m => m.ScrollArea, update: ScrollTo),
				ObservePageChanges(viewModel),
				viewModel.Listen(m => m.PagesBackColor, SetBackColor),
				viewModel.Listen(m => m.ScrollbarEnabled, () => ScrollsVisible = viewModel.ScrollbarEnabled)
				);
			SetBackColor();
			// The getter and setter both negate the two axes, so the view model sees the scroll
			// offset with the opposite sign of ScrollPosition; the two lambdas must stay
			// symmetric.
			_viewModel.SetScrollPositionGetter(() => new GrapeCity.Viewer.Common.Point(-ScrollPosition.X, -ScrollPosition.Y));
			_viewModel.SetScrollPositionSetter(cd => ScrollPosition = new System.Drawing.Point((int)-cd.X, (int)-cd.Y));
			Cursor = Cursors.Arrow;
			Visible = _viewModel.ViewType == ViewType.SinglePage;
			// Switching view type is ignored while the view model disables behaviors.
			Behavior.Add(new ChangeViewTypeBehavior(() => {
				if(_viewModel.AreBehaviorsEnabled)
				{
					ChangeViewType();
				}
			}));
			Behavior.Add(new DocumentBehavior(this, _viewModel.ActionHandler, _viewModel.PickModels, Behavior));
			// Zoom gestures take effect only when behaviors are enabled and the view is active.
			Behavior.Add(new ZoomBehavior(() => this.Zoom, (ce, cg) =>
			{
				if(_viewModel.AreBehaviorsEnabled && _viewModel.IsActive)
				{
					ZoomAtCenter(ce, cg);
				}
			}));
			Behavior.Add(new NavigationBehavior(() => new Rectangle(ScrollPosition, ScrollableArea), ch => ScrollPosition = ch));
			Behavior.Add(new WinAnnotationsActionsBehavior(this, _viewModel.PickModels, () => _viewModel.MouseMode == MouseMode.Pan || _viewModel.MouseMode == MouseMode.CopySelect, viewModel, Behavior));
			// Resizing needs no pending annotation kind, Pan or CopySelect mode and a non-empty
			// selection in the annotation book.
			Behavior.Add(new AnnotationsResizeBehavior(() => _viewModel.AnnotationKind == AnnotationKind.None && (_viewModel.MouseMode == MouseMode.Pan || _viewModel.MouseMode == MouseMode.CopySelect) && _viewModel.Annotations != null && _viewModel.Annotations.Book != null && !_viewModel.Annotations.Book.Selection.IsEmpty, () => _viewModel.AnnotationLayer, _viewModel.PickModels, this, Behavior));
			// Moving uses the same mode checks but only needs at least one annotation, not a
			// selection.
			Behavior.Add(new AnnotationsMoveBehavior(() => _viewModel.AnnotationKind == AnnotationKind.None && (_viewModel.MouseMode == MouseMode.Pan || _viewModel.MouseMode == MouseMode.CopySelect) && _viewModel.Annotations != null && _viewModel.Annotations.Book != null && _viewModel.Annotations.Count > 0, () => _viewModel.AnnotationLayer, () => _viewModel.Annotations.Book.Selection.Items, this, _viewModel.PickModels, Behavior, _viewModel));
			// Creation is also allowed in Snapshot mode; the trailing predicate turns false there.
			Behavior.Add(new AnnotationCreationBehavior(() => _viewModel.AnnotationKind != AnnotationKind.None && (_viewModel.MouseMode == MouseMode.Pan || _viewModel.MouseMode == MouseMode.CopySelect || _viewModel.MouseMode == MouseMode.Snapshot), this, _viewModel.PickModels, Behavior,
				() => _viewModel.MouseMode != MouseMode.Snapshot));
			Behavior.Add(new AnnotationSingleSelectionBehavior(() => _viewModel.AnnotationKind == AnnotationKind.None && (_viewModel.MouseMode == MouseMode.Pan || _viewModel.MouseMode == MouseMode.CopySelect), this, _viewModel.PickModels, _viewModel));
			Behavior.Add(new CopySelectBehavior(() => _viewModel.MouseMode == MouseMode.CopySelect, this, _viewModel.PickModels, Behavior));
			Behavior.Add(new SnapshotModeBehavior(() => _viewModel.MouseMode == MouseMode.Snapshot, this, Behavior));
			Behavior.Add(new PanModeBehavior(() => _viewModel.MouseMode == MouseMode.Pan, this, Behavior) { Cursor = Hand2 });
			Behavior.Add(new PageTurningTouchBehavior(
				() =>
				{
					// The previous-page gesture stops at index 0 and the next-page gesture below
					// stops at PageCount - 1, so the index never leaves the document.
					if(_viewModel.CurrentPageIndex > 0 && _viewModel.IsActive)
					{
						_viewModel.CurrentPageIndex--;
					}
				},
				() =>
				{
					if(_viewModel.CurrentPageIndex < (_viewModel.Document.PageCount - 1) && _viewModel.IsActive)
					{
						_viewModel.CurrentPageIndex++;
					}
				},
				() => _viewModel.ScrollbarEnabled && _viewModel.MouseMode == MouseMode.Pan,
				this, Behavior));
		}

		private void SetBackColor()
		{
			bool useSystemBackColor = _viewModel.PagesBackColor.A < 0xFF;
			// если цвет имеет прозрачность, предполагаем, что нужно показать desktop background
			// в случае прозрачного цвета используем AppWorkspace
			BackColor = useSystemBackColor ? SystemColors.AppWorkspace : _viewModel.PagesBackColor.ToSystem();
			// The pad around the page follows the same color so the two areas match.
			PadBackColor = BackColor;
			Invalidate();
		}

		/// <summary>
		/// scrollArea is in page units; it is translated to screen pixels and made relative to the
		/// visible page, and ScrollIntoView adds the page location back.
		/// </summary>
		private void ScrollTo(Rect scrollArea)
		{
			var visibleArea = _pageBounds.ToRect().Offset(ScrollPosition.ToPoint());
			var textArea = TranslatePageToScreen(scrollArea).ToRect().Offset(-visibleArea.Location);
			ScrollIntoView(this, visibleArea, textArea);
		}

		private void ResetScroll()
		{
			ScrollPosition = Point.Empty;
		}

		/// <summary>
		/// Scrolls sv just enough to bring the part of textArea that lies on the page inside the
		/// display. Example: display 500x400, target spans Y 450 to 470, so Bottom 470 exceeds 400
		/// and ScrollPosition.Y is reduced by 70. A target that is too wide or tall, or starts left
		/// of or above the display, is aligned by its left or top edge instead. An empty
		/// intersection scrolls nothing.
		/// </summary>
		internal static void ScrollIntoView(ScrollableView sv, Rect visibleArea, Rect textArea)
		{
			Rect visibleTextArea = textArea.Offset(visibleArea.Location).Intersect(visibleArea);
			var padding = new Rectangle(Point.Empty, sv.DisplayRectangle.Size).ToRect();
			if(!padding.Contains(visibleTextArea) && !visibleTextArea.IsEmpty)
			{
				var dy = 0d;
				var dx = 0d;
				if(padding.Left > visibleTextArea.Left || visibleTextArea.Width >= padding.Width)
				{
					dx = visibleTextArea.Left - padding.Left;
				}
				else if(visibleTextArea.Right > padding.Right)
				{
					dx = visibleTextArea.Right - padding.Right;
				}
				if(padding.Top > visibleTextArea.Top || visibleTextArea.Height >= padding.Height)
				{
					dy = visibleTextArea.Top - padding.Top;
				}
				else if(visibleTextArea.Bottom > padding.Bottom)
				{
					dy = visibleTextArea.Bottom - padding.Bottom;
				}
				sv.ScrollPosition -= new Size((int)dx, (int)dy);
			}
		}

		private IDisposable ObservePageChanges(SinglePageViewModel viewModel)
		{
			// Starts latched so callbacks fired during the initial Observe calls below cause no
			// invalidation.
			var invalidateLatched = true;
			void latchedInvalidate(Rect r)
			{
				if(invalidateLatched)
					return;
				// Pads the repaint area by ceil(Zoom)+2 pixels on each side, e.g. 4 pixels at zoom
				// 1.5, so strokes at the edges are repainted too.
				Rectangle inv = Rectangle.Inflate(TranslatePageToScreen(r),
					(int)Math.Ceiling(1 * Zoom) + 2, (int)Math.Ceiling(1 * Zoom) + 2);
				Invalidate(inv);
			}
			// Adorner bounds are widened by 1/12 page unit on each side before translation.
			void latchedInvalidateWithInflate(Rect r) => latchedInvalidate(r.Inflate(1 / 12d, 1 / 12d));
			// Resubscribes whenever AnnotationLayer changes, watching every adorner's InnerBounds
			// and every item's PaintBounds and internal updates; Many bundles the subscriptions
			// into one disposable.
			var disposable = viewModel.Observe(m => m.AnnotationLayer, a => Many(
				a.Observe(l => l.Adorners, v => v.ObserveList(adorner => adorner.Observe(r => r.InnerBounds, latchedInvalidateWithInflate, latchedInvalidateWithInflate))),
				a.Observe(l => l.Items, v => v.ObserveList(adorner => Many(
					adorner.Observe(r => r.PaintBounds, latchedInvalidate, latchedInvalidate),
					adorner.Observe(q => q.InternalsUpdate, update: by => latchedInvalidate(adorner.PaintBounds))
				)))
			));
			invalidateLatched = false; // after calls to observe, to not cause invalidate on init
			return disposable;
		}

		private static IDisposable Many(params IDisposable[] d) => DisposablesCollection.From(d);

		/// <summary>
		/// Subscriptions end whether or not disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			_listeners.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Empty size when no page is loaded.
		/// </summary>
		internal override GrapeCity.Viewer.Common.Size PageSizeInInches => _viewModel.PageView?.Size ?? GrapeCity.Viewer.Common.Size.Empty;

		/// <summary>
		/// For a dashboard, a view already in FitPage goes to zoom 1, and the Zoom setter also
		/// switches the mode to Free; otherwise FitPage is chosen. For other documents the view
		/// type becomes MultiPage, which hides this control through the ViewType listener.
		/// </summary>
		private void ChangeViewType()
		{
			if(_viewModel.IsDashboard)
			{
				if(_viewModel.ZoomMode == ZoomMode.FitPage)
				{
					Zoom = 1;
				}
				else
				{
					_viewModel.ZoomMode = ZoomMode.FitPage;
				}
			}
			else
			{
				_viewModel.ViewType = ViewType.MultiPage;
				_viewModel.ZoomMode = ZoomMode.FitGrid;
			}
		}

		/// <summary>
		/// Maps a client point to unzoomed page pixels. Example: page X 20, no scroll, zoom 2, x
		/// 120 gives (120-20)/2 = 50; results are rounded up by Point.Ceiling.
		/// </summary>
		public override HitTestInfo HitTest(int x, int y)
		{
			var bounds = _pageBounds;
			bounds.Offset(ScrollPosition);
			float zoom = (float)_viewModel.Zoom;
			float new_x = (x - bounds.X) / zoom;
			float new_y = (y - bounds.Y) / zoom;
			return new HitTestInfo(_viewModel.CurrentPageIndex, Point.Ceiling(new PointF(new_x, new_y)));
		}

		protected override void ResetMouseCursor() { Cursor = GetModeCursor(_viewModel.MouseMode); }

		internal override MouseMode MouseMode => _viewModel.MouseMode;

		protected override bool IsActive => _viewModel.IsActive;

		protected override Size ScrollableArea => _viewAreaSize;

		internal override bool IsPagedScrolling => false;

		protected override int PagedScrollingTotalPages => throw new NotSupportedException();

		/// <summary>
		/// Page units are scaled by screen resolution and zoom, shifted by page bounds plus scroll,
		/// padded by one pixel and rounded up by Rectangle.Ceiling.
		/// </summary>
		private Rectangle TranslatePageToScreen(Rect pr)
		{
			var translate = _pageBounds.Location + new Size(ScrollPosition);
			PointF createResolution = GraphicsPageView.ScreenResolution;
			Rect rect = pr
				.Scale(createResolution.X, createResolution.Y)
				.Scale(Zoom)
				.Offset(translate.ToPoint());
			return System.Drawing.Rectangle.Ceiling(rect.Inflate(1, 1).ToSystem());
		}

		/// <summary>
		/// Paint errors go to the view model instead of escaping the paint message.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				OnPaintImpl(e);
			}
			catch(Exception ex)
			{
				_viewModel.HandleError(ex);
			}
		}

		void OnPaintImpl(PaintEventArgs e)
		{
			// Read once into a local so the null check and all drawing use the same instance.
			var page = _viewModel.PageView; // can be disposed from another thread
			// While the wait message is shown nothing is painted, not even the inactive fill.
			if(_viewModel.ShowWaitMessage)
				return;
			if(!Visible || page == null)
			{
				RenderInactive(e);
				return;
			}
			Graphics g = e.Graphics;
			GraphicsState savedState = g.Save(); // 1st save
			// transform graphics
			RectangleF bounds = _pageBounds;
			bounds.Offset(ScrollPosition);
			// After this transform all drawing is in unzoomed page pixels; zoom and translation
			// are applied by the Graphics object.
			Matrix matrix = new Matrix(Zoom, 0, 0, Zoom, bounds.X + DisplayRectangle.X, bounds.Y + DisplayRectangle.Y);
			g.Transform = matrix;
			// draw paper and shadows (scaled)
			PointF resolution = GraphicsPageView.ScreenResolution;
			GrapeCity.Viewer.Common.Size pageSize = page.Size.Scale(resolution.X, resolution.Y);
			Rectangle pageArea = CalculatePageArea(pageSize);
			using(var paperBrush = new SolidBrush(_viewModel.PaperColor.ToSystem()))
			{
				using(var shadowBrush = new SolidBrush(ShadowColor))
				using(var blackPen = new Pen(PageBorderColor))
				{
					// Shadows first, then paper, then border, so the border stays on top of the
					// paper fill.
					DrawPageShadows(_viewModel.IsDashboard, g, shadowBrush, pageArea);
					DrawPaperArea(g, paperBrush, pageArea);
					DrawPageBorders(_viewModel.IsDashboard, g, blackPen, pageArea);
				}
			}
			// draw page
			g.IntersectClip(pageArea);
			// Content render errors go through HandleError, which reports only when no error is
			// already recorded.
			try
			{
				((IGraphicsRenderer)page).Render(g);
			}
			catch(Exception ex)
			{
				HandleError(ex);
			}
			//Annotation View
			if(_annotationsView!=null)
				_annotationsView.Render(g);
			// Highlights are taken for the current page and drawn over the content and
			// annotations.
			var highlightView = new HighlightView(_viewModel.Highlight[_viewModel.CurrentPageIndex], page.Size, _viewModel.SearchResultForeColor.ToSystem(),
				_viewModel.SearchResultBackColor.ToSystem());
			highlightView.Render(g);
			RenderImpl.RenderPaperBoundaries(g, resolution, page, _viewModel.PaperSize);

			// Restoring first lets the inactive fill and the snapshot rectangle draw in
			// untransformed client coordinates.
			g.Restore(savedState); // 1st restore
			if(!_viewModel.IsActive)
			{
				RenderInactive(e);
			}
			// draw Snapshot rectangle 
			UpdateSnapshotRectangle(g);
		}

		/// <summary>
		/// Page size is floored to whole pixels, e.g. 816.9 x 1056.4 becomes 816 x 1056, anchored
		/// at the origin.
		/// </summary>
		private Rectangle CalculatePageArea(GrapeCity.Viewer.Common.Size pageSize)
		{
			double pageWidth = Math.Floor(pageSize.Width);
			double pageHeight = Math.Floor(pageSize.Height);
			var size = new Size
			{
				Width = Convert.ToInt32(pageWidth),
				Height = Convert.ToInt32(pageHeight),
			};
			return new Rectangle(Point.Empty, size);
		}

		/// <summary>
		/// Drawn under the zoom transform, so the 4-pixel shadow grows with the zoom.
		/// </summary>
		const float ShadowWidth = 4f;
		private void DrawPageShadows(bool isDashboard, Graphics g, SolidBrush shadowBrush, Rectangle pageArea)
		{
			if(isDashboard)
				return;
			// The right strip starts 4 pixels below the top and the bottom strip 4 pixels right of
			// the left edge, which offsets the shadow down and to the right.
			var rectR = new RectangleF(pageArea.Right, pageArea.Y + ShadowWidth,
				ShadowWidth, pageArea.Height - ShadowWidth);
			g.FillRectangle(shadowBrush, rectR);
			var rectB = new RectangleF(pageArea.X + ShadowWidth, pageArea.Bottom,
				pageArea.Width, ShadowWidth);
			g.FillRectangle(shadowBrush, rectB);
		}

		/// <summary>
		/// Dashboards get neither border nor shadows.
		/// </summary>
		private void DrawPageBorders(bool isDashboard, Graphics g, Pen borderPen, Rectangle pageArea)
		{
			if(isDashboard)
				return;
			g.DrawRectangle(borderPen, pageArea);
		}

		private void DrawPaperArea(Graphics g, SolidBrush paperBrush, Rectangle pageArea)
		{
			// paper area
			g.FillRectangle(paperBrush, pageArea);
		}

		/// <summary>
		/// If building the message fails, the raw exception is reported instead, unless an error is
		/// already recorded.
		/// </summary>
		private void HandleError(Exception e)
		{
			try
			{
				HandleErrorImpl(e);
			}
			catch
			{
				if(!_viewModel.HasError) _viewModel.HandleError(e);
			}
		}

		/// <summary>
		/// Only the first error is shown while HasError is set; resource-not-found errors are
		/// wrapped with a formatted message.
		/// </summary>
		private void HandleErrorImpl(Exception e)
		{
			if(!_viewModel.HasError)
			{
				//display the exception
				if(e is DataVisualizerResourceException dataVisualizerException)
				{
					_viewModel.HandleError(new Exception(string.Format(Resources.DataVisualizerResourceNotFound, dataVisualizerException.Type, dataVisualizerException.Source, dataVisualizerException.Resource), dataVisualizerException));
				}
				else
				{
					_viewModel.HandleError(e);
				}
			}
		}

		/// <summary>
		/// Covers only the invalidated clip rectangle with the grayed color.
		/// </summary>
		private void RenderInactive(PaintEventArgs e)
		{
			using(var grayedAreaBrush = new SolidBrush(_viewModel.GrayedAreaColor.ToSystem()))
			{
				e.Graphics.FillRectangle(grayedAreaBrush, e.ClipRectangle);
			}
		}

		/// <summary>
		/// Layout is recalculated before the base class handles the resize.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			RecalcLayout();
			base.OnResize(e);
		}

		/// <summary>
		/// Setting the zoom forces ZoomMode.Free first, so any manual zoom leaves the fit modes and
		/// RecalcZoom will not override it.
		/// </summary>
		float Zoom
		{
			get { return (float)_viewModel.Zoom; }
			set { _viewModel.ZoomMode = ZoomMode.Free; _viewModel.Zoom = value; }
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// If we were invisible when size changed, recalc bounds and center view.
			if(NeedToRecalcBounds)
			{
				RecalcLayout();
			}
		}

		/// <summary>
		/// Example: an 8.5x11 page at 96 dpi and zoom 1 is 816x1056; 20 pixels of horizontal margin
		/// make the view area 836 wide. With a display 1036 wide, dx is 200 and the page moves
		/// right by 100. Vertical centering also needs VerticallyCentered.
		/// </summary>
		private void RecalcBounds()
		{
			if(!NeedToRecalcBounds)
				return;
			var resolution = GraphicsPageView.ScreenResolution;
			var page = _viewModel.PageView;
			var currentPageSize = page != null ? page.Size : GrapeCity.Viewer.Common.Size.Empty;
			var margin = _viewModel.Margin;
			var size = (currentPageSize * Zoom).Scale(resolution.X, resolution.Y).ToSystem();
			var viewAreaSize = size + new SizeF(margin.Horizontal, margin.Vertical);
			// Scroll bars are recalculated and the control repainted only when the area size
			// actually changes.
			if((SizeF)_viewAreaSize != viewAreaSize)
			{
				_viewAreaSize = viewAreaSize.ToSize();
				RecalcScrollBars();
				Invalidate();
			}

			var newBounds = new RectangleF(new PointF(margin.Left, margin.Top), size);
			var dx = DisplayRectangle.Width - viewAreaSize.Width;
			var dy = DisplayRectangle.Height - viewAreaSize.Height;
			if(dx > 1)
			{
				newBounds.Offset(dx / 2, 0); // center horizontally
			}
			if(dy > 1 && _viewModel.VerticallyCentered)
			{
				newBounds.Offset(0, dy / 2); // center vertically
			}
			_pageBounds = newBounds;
		}

		/// <summary>
		/// Also true while hidden in a fit mode, so bounds stay current for when the control is
		/// shown.
		/// </summary>
		bool NeedToRecalcBounds
		{
			get { return Visible || _viewModel.ZoomMode == ZoomMode.FitPage || _viewModel.ZoomMode == ZoomMode.FitWidth; }
		}

		bool NeedToRecalcZoom
		{
			get { return Visible && (_viewModel.ZoomMode == ZoomMode.FitPage || _viewModel.ZoomMode == ZoomMode.FitWidth); }
		}

		/// <summary>
		/// Returns true only when it changed Zoom; the Zoom listener then runs RecalcBounds, so
		/// RecalcLayout skips its own call.
		/// </summary>
		bool RecalcZoom()
		{
			if(!NeedToRecalcZoom)
				return false;
			ZoomMode toUpdate = _viewModel.ZoomMode;
			var page = _viewModel.PageView;
			if(page == null)
				return false;
			var resolution = GraphicsPageView.ScreenResolution;
			var pageSize = page.Size.Scale(resolution.X, resolution.Y);
			// Pages smaller than 10 pixels on either side leave the zoom unchanged.
			if(Math.Min(pageSize.Width, pageSize.Height) < 10)
				return false;
			double newZoom;
			// The client area is reduced by the margins plus one pixel.
			var clientSize = (SizeF)ClientSize - new SizeF(_viewModel.Margin.Horizontal + 1, _viewModel.Margin.Vertical + 1);
			switch(toUpdate)
			{
				case ZoomMode.FitWidth:
					// FitWidth also reserves room for a vertical scroll bar. Example: client 1000,
					// margins 20 gives 979, minus a 17-pixel bar gives 962, and an 816-pixel page
					// gives zoom about 1.18.
					clientSize.Width -= SystemInformation.VerticalScrollBarWidth;
					newZoom = clientSize.Width / pageSize.Width;
					break;
				case ZoomMode.FitPage:
					newZoom = Math.Min(clientSize.Width / pageSize.Width, clientSize.Height / pageSize.Height);
					break;
				default: return false;
			}
			//дополнительная защита от ошибок округления
			newZoom = Math.Min(Math.Max(newZoom, 0.1), 8);

			// The new zoom has already been clamped to the range 0.1 to 8.
			if(_viewModel.Zoom != newZoom)
			{
				_viewModel.Zoom = newZoom;
				return true;
			}
			return false;
		}

		private void RecalcLayout()
		{
			if(!RecalcZoom())
				RecalcBounds();
		}

		/// <summary>
		/// Keeps the page point under the mouse in place: the hit point is taken before and after
		/// the zoom change, and the scroll position is shifted by the difference times the new
		/// zoom. An empty point, i.e. (0,0), only sets the zoom.
		/// </summary>
		internal void ZoomAtCenter(float newZoom, Point mouse)
		{
			if(mouse.IsEmpty)
			{
				Zoom = newZoom;
				return;
			}
			HitTestInfo old = HitTest(mouse.X, mouse.Y);
			Zoom = newZoom;
			HitTestInfo @new = HitTest(mouse.X, mouse.Y);
			int dx = @new.Point.X - old.Point.X;
			int dy = @new.Point.Y - old.Point.Y;
			var offset = new Point((int)(dx * newZoom), (int)(dy * newZoom));
			Point scrollPosition = ScrollPosition;
			scrollPosition.Offset(offset);
			ScrollPosition = scrollPosition;
		}

		internal void SetZoom(float zoom)
		{
			Zoom = zoom;
		}

		internal ViewTypeViewModel GetViewModel()
		{
			return _viewModel;
		}

		/// <summary>
		/// Only WM_GETOBJECT with this object id is answered by the automation provider from the
		/// plugin loader; all other messages go to the base class.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			const int WM_GETOBJECT = 0x003D;

			if(WM_GETOBJECT == m.Msg)
			{
				if((m.LParam.ToInt64()) == -25)
				{
					//Handling the UIA message
					m.Result = UIAutomationPluginLoader.Instance.GetProviderResult(m.WParam, m.LParam, "UIAutomationProviders.WinViewer.SinglePageViewProvider", this);
				}
				else
				{
					base.WndProc(ref m);
				}
			}
			else
			{
				base.WndProc(ref m);
			}
		}
	}
}
