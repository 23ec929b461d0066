/*
 * Paints a section report's design surface: a zoomable, scrollable white sheet built from a title
 * strip and a body for each section, with a decoration layer and a border drawn over them. Surface
 * items are built lazily from the report's sections and kept in one cached list that layout,
 * painting, hit testing and coordinate conversion all read; replacing the report or adding or
 * removing a section throws that cache away. Points move between screen space (zoomed and
 * scrolled), designer space (unzoomed pixels on the sheet) and local space (relative to one
 * surface item). Input is passed to the EUDService hooks and to a chain of behaviors. Component
 * change notifications from the designer host are relayed to dependent properties, offered to
 * EUDService for approval, and rolled back when refused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ActiveReports = GrapeCity.ActiveReports;
using ComponentModel = System.ComponentModel;
using ComponentModelDesign = System.ComponentModel.Design;
using FormsDesign = System.Windows.Forms.Design;
using Section = GrapeCity.ActiveReports.SectionReportModel.Section;
using WM = GrapeCity.ActiveReports.Design.WindowMessage;
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	/// <summary>
	/// Serves as the design view for one SectionReport, as its host item for theming, and as the
	/// site that repaints its decoration layer.
	/// </summary>
	internal sealed class DesignSurfaceView : ScrollableView, IDecorationLayerSite, IActiveReportItem,
		IColorableControl
	{
		private static readonly Color TableBackColor = Color.FromArgb(255, 175, 179, 184);
		private static readonly Color MarginPenColor = Color.DarkGray;
		/// <summary>
		/// Instance field rather than a constant because GetElements lets a theme replace it;
		/// OnPaint reads it for the sheet border on every paint.
		/// </summary>
		private Color PaperBorderColor = Color.Black;

		private ComponentModelDesign.IComponentChangeService _componentChangeService;
		private ComponentModelDesign.ISelectionService _selectionService;
		private ComponentModelDesign.IDesignerHost _host;

		private ReportDesigner.ReportDesigner _reportDesigner;
		private IARDesignerService _endUserDesignerService;
		private DecorationLayer.DecorationLayer _decorationLayer;
		private readonly List<IDecorationLayer> _decorationLayers;

		private ColorTheme _colorTheme;

		private readonly EventsSink _eventsSink;
		private readonly SectionEventsDispatcher _sectionEventsDispatcher;
		private readonly NudgeSelectionInterceptBehavior _nudgeSelectionInterceptor;
		private Size _scrollableArea;
		private ActiveReports.SectionReport _report;
		private float _zoom = 1f;
		/// <summary>
		/// Margin in unzoomed designer pixels between the control's edge and the sheet, on every
		/// side: RecalcLayout offsets every item by it, the scrollable area includes it twice, and
		/// ReportToDesignerX adds it once.
		/// </summary>
		private const int PaperEdgeDistance = 16;
		/// <summary>
		/// Null means the cache is stale and will be rebuilt on the next DesignSurfaceItems read.
		/// When built it holds a title and then a body for each section, in report order;
		/// IntersectionContainsPoint and SelectedNegativeAdornmentBounds rely on each body coming
		/// directly after its title.
		/// </summary>
		private List<IDesignSurfaceItem> _designSurfaceItems;
		private SelectionServiceAdapter _selectionServiceAdapter;
		/// <summary>
		/// Cached snapping surface. Snap-line variants are built with 1/Zoom, so
		/// ResetContainerSurface disposes and clears it whenever the zoom or the global layout
		/// settings change.
		/// </summary>
		private IDesignSurface _containerSurface;
		private const string ActiveReportShortName = "ActiveReport";

		public DesignSurfaceView(ComponentModelDesign.IDesignerHost host)
		{
			// All painting happens in OnPaint into a double buffer, so no separate background
			// erase pass is made.
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			BackColor = TableBackColor;

			AllowDrop = true;
			_decorationLayers = new List<IDecorationLayer>();
			// Host services are wired first because later steps read _reportDesigner: the
			// TextEditBehavior receives it and the mode lambdas dereference it.
			if (host != null)
				SetDesignerHost(host);

			// The sink receives input forwarded by the On* overrides and passes it to its
			// Behavior, a group that is then filled with the behaviors below in this order.
			_eventsSink = new EventsSink(this, null);
			var content = new BehaviorsGroup(_eventsSink);
			_eventsSink.Behavior = content;
			content.Add(_nudgeSelectionInterceptor = new NudgeSelectionInterceptBehavior(content));
			// The mode checks are lambdas, so they read the designer's MouseMode at the moment of
			// each event rather than at construction.
			content.Add(new PanModeBehavior(() => _reportDesigner.MouseMode == MouseMode.Pan, this, content));
			content.Add(new MarqueeZoomModeBehavior(() => _reportDesigner.MouseMode == MouseMode.MarqueeZoom, zoom => _reportDesigner.Zoom = zoom, this, content));
			content.Add(new PaperWidthBehavior(this, content));
			content.Add(new SectionHeightBehavior(this, content));
			content.Add(_sectionEventsDispatcher = new SectionEventsDispatcher(this, content));
			content.Add(new DragSelectBehavior(this, content));
			content.Add(new TextEditBehavior(_reportDesigner, content));
			content.Add(new DefaultSurfaceBehavior(this, content));
			// The handler is attached to a static event, so Dispose detaches it again; otherwise
			// the static event would keep this control reachable.
			CalroRenamics.Globalization.Globals.PropertyChanged += OnGlobalPropertyChanged;
		}

		/// <summary>
		/// Changes to layout mode, grid spacing or ruler units drop the cached snapping surface, so
		/// the next ContainerSurface read rebuilds it from the new settings.
		/// </summary>
		private void OnGlobalPropertyChanged(object sender, ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(CalroRenamics.Globalization.Globals.LayoutMode) ||
				e.PropertyName == nameof(CalroRenamics.Globalization.Globals.GridX) ||
				e.PropertyName == nameof(CalroRenamics.Globalization.Globals.GridY) ||
				e.PropertyName == "RulerUnits")
				ResetContainerSurface();
		}

		/// <summary>
		/// Exposes two themable elements: the background, which is applied to BackColor, and the
		/// border, which is applied to PaperBorderColor and drawn around the sheet.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			return new[]
			{
				new ColorableElement
				{
					ControlType = ControlType.Viewer,
					ElementType = ElementType.Background,
					ApplyColor = (color) => this.BackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.Viewer,
					ElementType = ElementType.Border,
					ApplyColor = (color) => this.PaperBorderColor = color
				},
			};
		}

		/// <summary>
		/// Has no themable children.
		/// </summary>
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		public event EventHandler<EventArgs> OnZoomChanged;
		public event EventHandler<EventArgs> OnInvalidateLayout;

		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		public float Zoom
		{
			get { return _zoom; }
			// Validation comes first, so an invalid value throws before any state changes. Layout
			// is then recomputed because the scrollable area scales with zoom. For example, an
			// 800x1000 sheet at zoom 2 gives ((800+32)*2) by ((1000+32)*2) = 1664x2064. After
			// that, listeners are told and the snapping surface is discarded.
			set
			{
				ZoomConverter.Validate(value, "Zoom");
				_zoom = value;
				InvalidateLayout();
				OnZoomChanged?.Invoke(this, new EventArgs());
				ResetContainerSurface();
			}
		}

		public SectionSurface GetSectionSurface(Section section)
		{
			// Returns null when no body belongs to the section, for example while no report is
			// set.
			return DesignSurfaceItems.OfType<SectionSurface>().FirstOrDefault(surface => surface.Section == section);
		}

		/// <summary>
		/// Unwraps the item to its report Section and reuses the Section overload.
		/// </summary>
		public SectionSurface GetSectionSurface(ISectionItem section)
		{
			if (section == null)
				throw new ArgumentNullException(nameof(section));
			return GetSectionSurface(section.ReportItem);
		}

		public IList<IDesignSurfaceItem> Items => DesignSurfaceItems;

		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		public ColorTheme ColorTheme
		{
			get => _colorTheme;
			set
			{
				// Repaints only on an actual change.
				if (_colorTheme != value)
				{
					_colorTheme = value;
					Invalidate();
				}
			}
		}

		public ReportDesignerViewControl DesignerView => Parent as ReportDesignerViewControl;

		public ComponentModelDesign.IDesignerHost DesignerHost => _host;

		/// <summary>
		/// Created on first read, using the host that is set at that moment.
		/// </summary>
		public SelectionServiceAdapter SelectionService
		{
			get
			{
				if (_selectionServiceAdapter == null)
					_selectionServiceAdapter = new SelectionServiceAdapter(DesignerHost, this);
				return _selectionServiceAdapter;
			}
		}

		/// <summary>
		/// Largest Bottom over all items in designer pixels, or 0 with none. Items stack from
		/// PaperEdgeDistance, so with items this is 16 plus their total height.
		/// </summary>
		public int LastVerticalPos => DesignSurfaceItems.Aggregate(0, (current, item) => Math.Max(current, item.Bounds.Bottom));

		/// <summary>
		/// Takes the code-behind path when the host provides event binding, and the script editor
		/// path otherwise.
		/// </summary>
		public void DoDefaultAction(ComponentModel.IComponent control)
		{
			if (_host.GetService(typeof(ComponentModelDesign.IEventBindingService)) is ComponentModelDesign.IEventBindingService)
				CreateDefaultEventHandler(control);
			else
				CreateDefaultEventHandlerEud(control);
		}

		public bool IsSectionExpanded(SectionSurface surface)
		{
			return IsSectionExpanded(surface.Section);
		}

		/// <summary>
		/// A section with no title strip counts as expanded.
		/// </summary>
		public bool IsSectionExpanded(Section section)
		{
			var title = GetSectionTitle(section);
			return title == null || title.Expanded;
		}

		public SectionTitleSurface GetSectionTitle(Section section)
		{
			return DesignSurfaceItems.OfType<SectionTitleSurface>().FirstOrDefault(t => t.Section == section);
		}

		/// <summary>
		/// Order matters: RecalcLayout sets _scrollableArea, and the base class's RecalcScrollBars
		/// reads it through ScrollableArea. Listeners are told only after both have run.
		/// </summary>
		public void InvalidateLayout()
		{
			RecalcLayout();
			RecalcScrollBars();
			OnInvalidateLayout?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// Maps the item's local top-left and its own size, used as the bottom-right local point,
		/// to screen space. The result is clipped to the visible area before the repaint.
		/// </summary>
		public void Invalidate(IDesignSurfaceItem surfaceItem)
		{
			if (surfaceItem == null)
				throw new ArgumentNullException(nameof(surfaceItem));
			var point = LocalToScreen(surfaceItem, new Point(0, 0));
			var point2 = LocalToScreen(surfaceItem, (Point)surfaceItem.Bounds.Size);
			var rect = Rectangle.Intersect(Rectangle.FromLTRB(point.X, point.Y, point2.X, point2.Y), DisplayRectangle);
			Invalidate(rect);
		}

		internal IEnumerable<IControlItemView> GetControlViews(IControlItem item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			// Produces one view for each section body the item spans.
			return GetSectionViews(item).Select(sectionItem => sectionItem.GetControlView(item));
		}

		/// <summary>
		/// Because this is an iterator, the null checks run only when enumeration starts, not at
		/// the call. A cross-section item gets one view for each section from this surface through
		/// its complementary section. A plain item gets the surface's single view.
		/// </summary>
		internal IEnumerable<IControlItemView> CreateControlViews(IControlItem controlItem, SectionSurface surface)
		{
			if (controlItem == null)
				throw new ArgumentNullException(nameof(controlItem));
			if (surface == null)
				throw new ArgumentNullException(nameof(surface));

			var crossControlItem = controlItem as CrossSectionControlItem;
			if (crossControlItem != null)
			{
				var end = surface.GetComplementarySection();
				var sections = new List<SectionSurface>(GetSectionsBetween(surface, end));
				for (var index = 0; index < sections.Count; ++index)
				{
					// First part is Top, last is Bottom, the rest Middle: 3 sections give Top,
					// Middle, Bottom; 2 give Top, Bottom; a single section gives only Top.
					var part = index == 0 ? CrossControlViewPart.Top : index < sections.Count - 1 ? CrossControlViewPart.Middle : CrossControlViewPart.Bottom;
					if (crossControlItem is CrossSectionBoxControlItem)
						yield return new CrossSectionBoxView(sections[index], controlItem, part);
					else if (crossControlItem is CrossSectionLineControlItem)
						yield return new CrossSectionLineView(sections[index], controlItem, part);
				}
			}
			else
			{
				yield return surface.GetControlView(controlItem);
			}
		}

		/// <summary>
		/// Iterator as well, so argument errors surface on enumeration. It yields nothing when the
		/// item's section has no body surface.
		/// </summary>
		internal IEnumerable<SectionSurface> GetSectionViews(IControlItem item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			var section = GetSectionSurface(item.Section);
			if (section == null)
				yield break;

			var controlItem = item as CrossSectionControlItem;
			if (controlItem != null)
				foreach (var surface in GetSectionsBetween(controlItem.StartingSurface, controlItem.EndingSurface))
					yield return surface;
			else
				yield return section;
		}

		/// <summary>
		/// Walks the bodies in list order, skips until start, then yields through end inclusive. If
		/// start is absent it yields nothing. If end is absent or comes before start, everything
		/// from start to the last body is yielded.
		/// </summary>
		private IEnumerable<SectionSurface> GetSectionsBetween(SectionSurface start, SectionSurface end)
		{
			var sections = DesignSurfaceItems.OfType<SectionSurface>().SkipWhile(si => si != start);
			foreach (var section in sections)
			{
				yield return section;

				if (section == end)
					break;
			}
		}

		/// <summary>
		/// A view's bounds are local to its own section surface, so both corners are converted
		/// through that surface before clipping to the visible area.
		/// </summary>
		public void Invalidate(IControlItem controlItem)
		{
			if (controlItem == null)
				throw new ArgumentNullException(nameof(controlItem));

			foreach (var controlView in GetControlViews(controlItem))
			{
				var frame = controlView.Bounds;
				var point = LocalToScreen(controlView.Surface, frame.Location);
				var point2 = LocalToScreen(controlView.Surface, frame.Location + frame.Size);
				var rect = Rectangle.Intersect(Rectangle.FromLTRB(point.X, point.Y, point2.X, point2.Y), DisplayRectangle);
				Invalidate(rect);
			}
		}

		public void Invalidate(IEnumerable<IControlItem> controlItems)
		{
			foreach (var item in controlItems)
				Invalidate(item);
		}

		/// <summary>
		/// Despite the parameter name, callers pass client coordinates of this control. A body is
		/// asked for a control-level hit first; if none is found, or the item is a title strip, the
		/// result names just the surface. The result is Empty when no item is under the point.
		/// </summary>
		public HitTestInfo HitTest(Point screenPoint)
		{
			HitTestInfo result = HitTestInfo.Empty;
			IDesignSurfaceItem surface;
			Point point = ScreenToLocal(screenPoint, out surface);
			if (surface != null)
			{
				var surfaceItem = surface as SectionSurface;
				if (surfaceItem != null)
					result = surfaceItem.GetHitTest(point);
				if (result.IsEmpty)
					result = HitTestInfo.ForSurface(surface);
			}
			return result;
		}

		protected override Size ScrollableArea => _scrollableArea;

		/// <summary>
		/// Stacks items downward in unzoomed designer pixels. A title's height is the font height
		/// divided by zoom, so it keeps about the same on-screen height: for Font.Height 13, zoom 1
		/// gives (int)(18/1)+1 = 19, and zoom 2 gives (int)(18/2)+1 = 10, shown as 20.
		/// </summary>
		private void RecalcLayout()
		{
			var titleHeight = (int)((Font.Height + 5) / Zoom) + 1;

			var expanded = true;
			var report = this as IActiveReportItem;
			// Print width in inches times dpiX, rounded up; 6.5 inches at 96 dpi gives 624.
			var paperWidth = (int)Math.Ceiling(CalroRenamics.Globalization.Globals.dpiX * report.PrintWidth);

			var screenY = 0;

			foreach (var designSurfaceItem in DesignSurfaceItems)
			{
				if (designSurfaceItem is SectionTitleSurface)
				{
					var surfaceBounds = titleHeight;
					// Remembers the title's state, so the body that follows is laid out with zero
					// height when the title is collapsed.
					expanded = ((SectionTitleSurface)designSurfaceItem).Expanded;
					designSurfaceItem.Bounds = new Rectangle(PaperEdgeDistance, PaperEdgeDistance + screenY, paperWidth, surfaceBounds);
				}
				else if (designSurfaceItem is SectionSurface)
				{
					var surfaceBounds = 0;
					if (expanded)
						surfaceBounds = (int)Math.Round(((SectionSurface)designSurfaceItem).Section.Height * CalroRenamics.Globalization.Globals.dpiY);
					// Reset, so a body with no title directly before it is treated as expanded.
					expanded = true;
					designSurfaceItem.Bounds = new Rectangle(PaperEdgeDistance, PaperEdgeDistance + screenY, paperWidth, surfaceBounds);
				}

				screenY += designSurfaceItem.Bounds.Height;
			}

			// The sheet covers every item. The scrollable area adds the margin on both sides and
			// then applies zoom.
			_paperSheetArea = new Rectangle(PaperEdgeDistance, PaperEdgeDistance, paperWidth, screenY);

			_scrollableArea = new Size((int)((_paperSheetArea.Width + (PaperEdgeDistance * 2)) * Zoom), (int)((_paperSheetArea.Height + (PaperEdgeDistance * 2)) * Zoom));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Nothing is painted while the designer tab is inactive. Without a report, only the
			// blank sheet is drawn.
			if (!_reportDesigner.DesignerTabActive)
				return;

			base.OnPaint(e);

			DrawPaper(e);

			if (_report == null)
				return;

			var graphics = e.Graphics;

			foreach (var designSurfaceItem in DesignSurfaceItems)
			{
				// Each item renders in its own local coordinates: the transform scales by zoom and
				// moves to the item's zoomed location plus the scroll offset. The clip is cut to
				// the item's visible part and to the invalidated rectangle. Save and Restore give
				// every item a fresh graphics state.
				var graphicsState = graphics.Save();

				var designSurfaceViewItem = designSurfaceItem;
				var surfaceItemBounds = new RectangleF(designSurfaceViewItem.Bounds.X * Zoom,
					designSurfaceViewItem.Bounds.Y * Zoom,
					designSurfaceViewItem.Bounds.Width * Zoom,
					designSurfaceViewItem.Bounds.Height * Zoom);

				surfaceItemBounds.Offset(ScrollPosition.X, ScrollPosition.Y);
				surfaceItemBounds.Intersect(DisplayRectangle);
				surfaceItemBounds.Intersect(e.ClipRectangle);

				graphics.SetClip(surfaceItemBounds);

				var transform = new System.Drawing.Drawing2D.Matrix(Zoom, 0, 0, Zoom,
					designSurfaceViewItem.Bounds.Location.X * Zoom + ScrollPosition.X + DisplayRectangle.X,
					designSurfaceViewItem.Bounds.Location.Y * Zoom + ScrollPosition.Y);
				graphics.Transform = transform;

				designSurfaceViewItem.Render(graphics);

				graphics.Restore(graphicsState);
			}

			// Decorations are drawn after all items, in designer coordinates with only zoom and
			// scroll applied, so they can span several sections.
			if (_decorationLayer != null)
			{
				var graphicsState = e.Graphics.Save();

				var transform = new System.Drawing.Drawing2D.Matrix(Zoom, 0, 0, Zoom, ScrollPosition.X, ScrollPosition.Y);
				graphics.Transform = transform;

				_decorationLayer.Render(graphics);
				graphics.Restore(graphicsState);
			}

			// The border goes last, over items and decorations.
			var paperViewRect = PaperRect;
			paperViewRect.Offset(ScrollPosition.X, ScrollPosition.Y);
			using (var pen = new Pen(PaperBorderColor))
				e.Graphics.DrawRectangle(pen, paperViewRect);
		}

		private Rectangle _paperSheetArea;

		/// <summary>
		/// Sheet area scaled by zoom and rounded outward, with no scroll applied; callers add
		/// ScrollPosition themselves.
		/// </summary>
		internal Rectangle PaperRect
		{
			get
			{
				return Rectangle.Ceiling(new RectangleF(
					_paperSheetArea.X * Zoom,
					_paperSheetArea.Y * Zoom,
					_paperSheetArea.Width * Zoom,
					_paperSheetArea.Height * Zoom));
			}
		}

		private void DrawPaper(PaintEventArgs pe)
		{
			var rectangle = PaperRect;
			rectangle.Offset(ScrollPosition.X, ScrollPosition.Y);
			rectangle = Rectangle.Intersect(rectangle, DisplayRectangle);
			pe.Graphics.FillRectangle(Brushes.White, rectangle);
		}

		protected override void WndProc(ref Message m)
		{
			// Both coordinates are read as signed 16-bit halves of LParam, because screen
			// positions can be negative on multi-monitor setups.
			Point point = new Point(ReportComponentTray.SignedLOWORD(m.LParam), ReportComponentTray.SignedHIWORD(m.LParam));
			switch ((WM)m.Msg)
			{
				case WM.CONTEXTMENU:
					// Windows sends -1,-1 for a context menu opened from the keyboard, so the menu
					// is placed at the primary selection instead.
					if (point.X < 0 && point.Y < 0)
						point = GetPrimarySelectionScreenLocation();
					ShowContextMenu(point, _sectionWhereMouseDownOccurred);
					break;

				// A right-button press leaves inline text editing and selects whatever is under
				// the pointer before default processing. The hit section is remembered for the
				// context menu message that follows.
				case WM.RBUTTONDOWN:
					if (_reportDesigner != null && _reportDesigner.HasEditModeControl)
						_reportDesigner.ExitEditMode();
					_sectionWhereMouseDownOccurred = PerformSelect(point);
					break;
			}
			try
			{
				base.WndProc(ref m);
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Uses the primary selection's top-left: a control's location mapped through its section,
		/// or a selected section's origin. Anything else falls back to this control's client
		/// origin. The result is converted to screen coordinates.
		/// </summary>
		private Point GetPrimarySelectionScreenLocation()
		{
			var screenPoint = new Point(0, 0);

			var selectionService = _host.GetService(typeof(ComponentModelDesign.ISelectionService)) as ComponentModelDesign.ISelectionService;
			if (selectionService != null)
			{
				Section section;
				Point point;
				var control = selectionService.PrimarySelection as ARControl;
				if (control != null)
				{
					section = control.Parent as Section;
					point = GetSectionSurface(section).ReportToLocal(control.Location);
				}
				else
				{
					section = selectionService.PrimarySelection as Section;
					point = new Point(0, 0);
				}

				if (section != null)
					screenPoint = LocalToScreen(GetSectionSurface(section), point);
			}

			return PointToScreen(screenPoint);
		}

		private ISectionItem _sectionWhereMouseDownOccurred;

		/// <summary>
		/// Returns the section body that was hit, or null. Disabled surfaces and pan mode select
		/// nothing. An already selected control keeps the current selection, so right-clicking
		/// inside a multi-selection does not collapse it. A title strip stands for its body, and
		/// empty space selects the report view itself.
		/// </summary>
		private ISectionItem PerformSelect(Point pt)
		{
			ISectionItem section = null;
			IReportItem selection = null;
			HitTestInfo hitTestInfo = HitTest(pt);

			if (hitTestInfo.Surface is SurfaceItemBase && ((SurfaceItemBase)hitTestInfo.Surface).IsDisabled)
			{
				return null;
			}

			if (_reportDesigner != null && _reportDesigner.MouseMode == MouseMode.Pan)
				return null;

			if (hitTestInfo.ControlItem != null)
			{
				if (!SelectionService.IsSelected(hitTestInfo.ControlItem))
					selection = hitTestInfo.ControlItem;
			}
			else if (hitTestInfo.Surface is SectionSurface || hitTestInfo.Surface is SectionTitleSurface)
			{
				if (hitTestInfo.Surface is SectionSurface)
					section = (SectionSurface)hitTestInfo.Surface;
				if (hitTestInfo.Surface is SectionTitleSurface)
					section = GetSectionSurface(((SectionTitleSurface)hitTestInfo.Surface).Section);
				selection = section;
			}
			else
				selection = this;
			if (selection != null)
				SelectionService.SetSelected(new[] { selection });
			return section;
		}

		/// <summary>
		/// The point arrives in screen coordinates and is turned back into client coordinates for
		/// hit testing; the menu itself is shown at the screen point.
		/// </summary>
		private void ShowContextMenu(Point pt, ISectionItem section)
		{
			Point point = PointToClient(pt);
			HitTestInfo hittestInfo = HitTest(point);
			var commandService = _host.GetService(typeof(ComponentModelDesign.IMenuCommandService)) as ComponentModelDesign.IMenuCommandService;
			var reportDesigner = _host.GetDesigner(_host.RootComponent) as ReportDesigner.ReportDesigner;
			if (commandService == null || reportDesigner == null)
				return;

			if (hittestInfo.Surface is SurfaceItemBase && ((SurfaceItemBase)hittestInfo.Surface).IsDisabled)
			{
				return;
			}

			reportDesigner.CurrentContextMenuControl = this;

			bool allow = false;
			// Inherited sections get no menu at all. For the others, EUDService may set allow to
			// true, which suppresses the built-in menu.
			if (section != null && section.IsInherited)
				return;

			bool isSelected = false;
			if (section != null)
				isSelected = SelectionService.IsSelected(section);

			if (isSelected)
			{
				if (EUDService != null)
					EUDService.OnContextMenuOpen(section.ReportItem, ContextMenuTypes.Section, ref allow);
				if (!allow)
				{
					try
					{
						// If the designer's own menu command cannot be shown, the standard
						// container menu is used instead.
						commandService.ShowContextMenu(ARMenuCommands.SelectedSectionMenu, pt.X, pt.Y);
					}
					catch (Exception)
					{
						commandService.ShowContextMenu(FormsDesign.MenuCommands.ContainerMenu, pt.X, pt.Y);
					}
				}
			}
			else
			{
				// When no section is selected, EUDService is offered a report-level or
				// control-level menu, depending on whether a control was hit.
				if (EUDService != null && _report != null)
				{
					if (hittestInfo.ControlItem == null)
						EUDService.OnContextMenuOpen(_report, ContextMenuTypes.Report, ref allow);
					else
						EUDService.OnContextMenuOpen(hittestInfo.ControlItem.ReportItem, ContextMenuTypes.Control, ref allow);
				}

				if (!allow)
				{
					try
					{
						if (SelectionService.IsSelected(this))
							commandService.ShowContextMenu(ARMenuCommands.SelectedSectionMenu, pt.X, pt.Y);
						else
							commandService.ShowContextMenu(ARMenuCommands.SelectedObjectMenu, pt.X, pt.Y);
					}
					catch (Exception)
					{
						commandService.ShowContextMenu(FormsDesign.MenuCommands.SelectionMenu, pt.X, pt.Y);
					}
				}
			}
		}

		/// <summary>
		/// For each selected component whose default event property exists and is writable, either
		/// keeps the handler name it already has or assigns a new unique one. All such edits share
		/// one transaction, opened on first need and committed in the finally block. Code is then
		/// shown for the passed control, using the last event that was handled.
		/// </summary>
		private void CreateDefaultEventHandler(ComponentModel.IComponent control)
		{
			var components = _selectionService.GetSelectedComponents();
			var eventBindingService = _host.GetService(typeof(ComponentModelDesign.IEventBindingService)) as ComponentModelDesign.IEventBindingService;
			ComponentModel.EventDescriptor eventDescriptor = null;
			ComponentModel.PropertyDescriptor propDefaultEvent = null;
			ComponentModelDesign.DesignerTransaction designerTransation = null;
			string methodName = null;
			try
			{
				foreach (object component in components)
				{
					if (!(component is ComponentModel.IComponent))
					{
						continue;
					}

					ComponentModel.EventDescriptor defaultEvent = ComponentModel.TypeDescriptor.GetDefaultEvent(component);
					propDefaultEvent = null;
					if (defaultEvent != null && eventBindingService != null)
					{
						propDefaultEvent = eventBindingService.GetEventProperty(defaultEvent);
					}

					if (propDefaultEvent == null || propDefaultEvent.IsReadOnly)
					{
						continue;
					}

					try
					{
						if (designerTransation == null)
						{
							designerTransation = _host.CreateTransaction(string.Format(CommonResources.DoDefaultActionTransAction, propDefaultEvent.Name));
						}
					}
					catch (ComponentModelDesign.CheckoutException ce)
					{
						// A cancelled checkout ends quietly; any other checkout failure is
						// rethrown. The finally block still runs, and no transaction exists yet at
						// that point.
						if (ce != ComponentModelDesign.CheckoutException.Canceled)
						{
							throw;
						}

						return;
					}

					// A name already among the compatible methods means the handler exists, so the
					// property is left as is. Otherwise the name, existing or newly made up, is
					// assigned.
					bool isNew = true;
					var s = propDefaultEvent.GetValue(component) as string;
					if (s == null)
					{
						s = eventBindingService.CreateUniqueMethodName(component as ComponentModel.IComponent, defaultEvent);
					}
					else
					{
						foreach (object o in eventBindingService.GetCompatibleMethods(defaultEvent))
						{
							if (s == (string)o)
							{
								isNew = false;
								break;
							}
						}
					}

					if (isNew)
					{
						propDefaultEvent.SetValue(component, s);
					}

					eventDescriptor = defaultEvent;
					methodName = s;
				}
			}
			finally
			{
				designerTransation?.Commit();
			}

			if (methodName != null && eventDescriptor != null)
			{
				eventBindingService.ShowCode(control, eventDescriptor);
			}
		}

		/// <summary>
		/// Builds the handler name from a prefix and the default event name, for example component
		/// site "textBox1" with event E gives "textBox1_E". It then switches to the script tab and
		/// navigates the editor to that name. Nothing happens when scripting is off or the view
		/// pieces are missing.
		/// </summary>
		private void CreateDefaultEventHandlerEud(ComponentModel.IComponent control)
		{
			if (!EUDService.EnableScripting)
				return;

			ComponentModel.EventDescriptor eventDescriptor = ComponentModel.TypeDescriptor.GetDefaultEvent(control);
			if (eventDescriptor == null)
				return;

			string methodName;
			if (control is ActiveReports.SectionReport)
				methodName = (ActiveReportShortName) + "_" + eventDescriptor.Name;
			else
				methodName = control.Site.Name + "_" + eventDescriptor.Name;

			var reportDesignerMainControl = _reportDesigner.GetView(ComponentModelDesign.ViewTechnology.Default) as ReportDesignerMainControl;
			if (reportDesignerMainControl == null)
				return;
			var scriptEditorControl = reportDesignerMainControl.ScriptEditor;
			if (scriptEditorControl == null)
				return;
			reportDesignerMainControl.SelectedDesignerTab = DesignerTab.Script;
			scriptEditorControl.Focus();
			scriptEditorControl.Navigate(methodName);
		}

		/// <summary>
		/// Scales first and then adds the scroll offset: designer (100,50) at zoom 1.5 with scroll
		/// (-30,-60) becomes (120,15).
		/// </summary>
		public Rectangle DesignerToScreen(Rectangle rect)
		{
			return Rectangle.Round(new RectangleF(
				rect.Location.X * Zoom + ScrollPosition.X,
				rect.Location.Y * Zoom + ScrollPosition.Y,
				rect.Width * Zoom,
				rect.Height * Zoom));
		}

		public PointF DesignerToScreen(PointF point)
		{
			return new PointF(
				point.X * Zoom + ScrollPosition.X,
				point.Y * Zoom + ScrollPosition.Y);
		}

		/// <summary>
		/// Designer and local space differ only by the item's location; zoom does not apply.
		/// </summary>
		public Point LocalToDesigner(IDesignSurfaceItem item, Point point)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			return point + (Size)item.Bounds.Location;
		}

		public Point DesignerToLocal(IDesignSurfaceItem item, Point point)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			return point - (Size)item.Bounds.Location;
		}

		[Obsolete("Does not work as expected because of section title")]
		public Point ReportToDesigner(PointF point)
		{
			return Point.Round(CalroRenamics.Globalization.Globals.InchesToDevice(point));
		}

		/// <summary>
		/// Inches to designer pixels plus the sheet margin, without zoom or scroll: 1 inch at 96
		/// dpi gives 112.
		/// </summary>
		public int ReportToDesignerX(float x)
		{
			return (int)(CalroRenamics.Globalization.Globals.dpiX * x) + PaperEdgeDistance;
		}

		public SizeF DesignerToReport(Size size)
		{
			return CalroRenamics.Globalization.Globals.DeviceToInches(size);
		}

		public PointF DesignerToReport(Point point)
		{
			return CalroRenamics.Globalization.Globals.DeviceToInches(point);
		}

		/// <summary>
		/// Input and output are in inches. The point is rounded to whole device pixels on the way,
		/// so the result snaps to a pixel.
		/// </summary>
		public PointF LocalToDesigner(IDesignSurfaceItem item, PointF point)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			var point2 = Point.Round(CalroRenamics.Globalization.Globals.InchesToDevice(point));

			return CalroRenamics.Globalization.Globals.DeviceToInches(LocalToDesigner(item, point2));
		}

		/// <summary>
		/// Example: item at (16,35), local (10,5), zoom 2, scroll (0,-40) gives x = 20+0+32 = 52
		/// and y = 10-40+70 = 40.
		/// </summary>
		public Point LocalToScreen(IDesignSurfaceItem item, Point point)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			PointF result = new PointF(
				(point.X * Zoom + ScrollPosition.X + item.Bounds.X * Zoom),
				(point.Y * Zoom + ScrollPosition.Y + item.Bounds.Y * Zoom));

			return Point.Round(result);
		}

		/// <summary>
		/// Inverse of LocalToScreen. Division by zoom and rounding can shift the result by a pixel
		/// from the original.
		/// </summary>
		public Point ScreenToLocal(Point point, IDesignSurfaceItem surfaceItem)
		{
			if (surfaceItem == null)
				throw new ArgumentNullException(nameof(surfaceItem));

			return ScreenToDesigner(point) - (Size)surfaceItem.Bounds.Location;
		}

		/// <summary>
		/// Both corners are converted, so the size shrinks or grows by 1/zoom, along with any
		/// rounding.
		/// </summary>
		public Rectangle ScreenToLocal(Rectangle rect, IDesignSurfaceItem surfaceItem)
		{
			if (surfaceItem == null)
				throw new ArgumentNullException(nameof(surfaceItem));

			Point location1 = ScreenToLocal(rect.Location, surfaceItem);
			Point location2 = ScreenToLocal(new Point(rect.Right, rect.Bottom), surfaceItem);
			return new Rectangle(location1.X, location1.Y, location2.X - location1.X, location2.Y - location1.Y);
		}

		public Point ScreenToDesigner(Point point)
		{
			// The scroll offset is removed, then zoom is divided out and the result rounded:
			// (52,40) at zoom 2 with scroll (0,-40) gives (26,40).
			Point point1 = point - (Size)ScrollPosition;
			return Point.Round(new PointF(point1.X / Zoom, point1.Y / Zoom));
		}

		/// <summary>
		/// Sizes carry no scroll, only zoom.
		/// </summary>
		public Size ScreenToDesigner(Size size)
		{
			return Size.Round(new SizeF(size.Width / Zoom, size.Height / Zoom));
		}

		public Rectangle ScreenToDesigner(Rectangle rect)
		{
			return new Rectangle(ScreenToDesigner(rect.Location), ScreenToDesigner(rect.Size));
		}

		/// <summary>
		/// Picks the first item in list order that accepts the point under
		/// IntersectionContainsPoint, and returns the point relative to it. With no match, item is
		/// null and the result is Point.Empty.
		/// </summary>
		public Point ScreenToLocal(Point screenPoint, out IDesignSurfaceItem item)
		{
			Point dscPoint = ScreenToDesigner(screenPoint);

			foreach (IDesignSurfaceItem surfaceItem in DesignSurfaceItems)
			{
				// hit test intersection
				if (!IntersectionContainsPoint(surfaceItem, dscPoint))
					continue;

				// adjust point to the local coordinates
				dscPoint -= (Size)surfaceItem.Bounds.Location;

				item = surfaceItem;
				return dscPoint;
			}

			item = null;
			return Point.Empty;
		}

		/// <summary>
		/// Selected controls can have adornments, such as grips, that stick up above their
		/// section's top into the title strip. Those parts are taken away from the title and given
		/// to the body, so the body is hit when the pointer is on them.
		/// </summary>
		private bool IntersectionContainsPoint(IDesignSurfaceItem surfaceItem, Point dscPoint)
		{
			if (surfaceItem is SectionTitleSurface)
			{
				if (!SelectedNegativeAdornmentBounds.Any(r => r.IntersectsWith(surfaceItem.Bounds)) && surfaceItem.Bounds.Contains(dscPoint))
					return true;
				if (surfaceItem.Bounds.Contains(dscPoint) && !SelectedNegativeAdornmentBounds.Any(r => r.Contains(dscPoint)))
					return true;
			}
			else if (surfaceItem is SectionSurface)
			{
				// Assumes the item just before a body is its title, as UpdateCachedSurfaceItems
				// builds them.
				var titleSurface = DesignSurfaceItems[DesignSurfaceItems.IndexOf(surfaceItem) - 1];
				if (SelectedNegativeAdornmentBounds.Any(r => r.IntersectsWith(titleSurface.Bounds)))
				{
					// The body accepts the point if it lies in its own bounds or in the part of
					// some adornment that overlaps its title.
					return SelectedNegativeAdornmentBounds.Any(r => RectangleF.Union(RectangleF.Intersect(r, titleSurface.Bounds), surfaceItem.Bounds).Contains(dscPoint));
				}

				return surfaceItem.Bounds.Contains(dscPoint);
			}

			return false;
		}

		/// <summary>
		/// Recomputed on each read from the current selection. Only controls in expanded sections
		/// count, and only adornment rectangles whose Top is negative, meaning above the section.
		/// They are turned from section-local to designer coordinates by adding the section's
		/// location.
		/// </summary>
		private List<RectangleF> SelectedNegativeAdornmentBounds
		{
			get
			{
				var result = new List<RectangleF>();
				foreach (var item in SelectionService.SelectedItems)
				{
					if (item is IControlItem control)
					{
						var sectionSurface = GetSectionSurface(control.Section);
						if (((SectionTitleSurface)DesignSurfaceItems[DesignSurfaceItems.IndexOf(sectionSurface) - 1]).Expanded)
							sectionSurface.GetControlView(control).AdornmentBoundsCollection.ForEach(
								r =>
								{
									if (r.Top < 0)
										result.Add(new RectangleF(sectionSurface.Bounds.Left + r.X,
											sectionSurface.Bounds.Top + r.Y, r.Width, r.Height));
								});
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Built on first read from the two snapping flags, with all other LayoutMode bits masked
		/// off. Grid only, lines only, both, or neither choose different surfaces, and each is
		/// wrapped in CommonSurfaceConstraints with the current design units.
		/// </summary>
		internal IDesignSurface ContainerSurface
		{
			get
			{
				if (_containerSurface == null)
				{
					IDesignSurface surface;
					switch (CalroRenamics.Globalization.Globals.LayoutMode & (LayoutMode.SnapGrid | LayoutMode.SnapLines))
					{
						case LayoutMode.SnapGrid:
							surface = GridSurface.FromGlobalSettings();
							break;
						case LayoutMode.SnapLines:
							surface = new SnapLineSurface(this, 1f / Zoom);
							break;
						case LayoutMode.SnapGrid | LayoutMode.SnapLines:
							surface = new SnapGridLinesSurface(this, 1f / Zoom);
							break;
						default:
							surface = NullSurface.Instance;
							break;
					}
					_containerSurface = new CommonSurfaceConstraints(surface, CalroRenamics.Globalization.Globals.DesignUnits);
				}
				return _containerSurface;
			}
		}

		private void ResetContainerSurface()
		{
			if (_containerSurface != null)
			{
				_containerSurface.Dispose();
				_containerSurface = null;
			}
		}

		/// <summary>
		/// Every read goes through UpdateCachedSurfaceItems, so a cleared cache is rebuilt without
		/// the caller noticing.
		/// </summary>
		private IList<IDesignSurfaceItem> DesignSurfaceItems
		{
			get
			{
				UpdateCachedSurfaceItems();
				return _designSurfaceItems;
			}
		}

		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		internal ActiveReports.SectionReport Report
		{
			get { return _report; }
			set
			{
				// Assigning the same report does nothing. Otherwise section events move from the
				// old report to the new one, and the item cache is dropped so it is rebuilt lazily
				// for the new report.
				if (_report != value)
				{
					if (_report != null)
					{
						_report.SectionAdded -= report_SectionAdded;
						_report.SectionRemoved -= report_SectionRemoved;
					}

					_report = value;
					ClearCachedSurfaceItems();

					if (_report != null)
					{
						_report.SectionAdded += report_SectionAdded;
						_report.SectionRemoved += report_SectionRemoved;
					}
				}
			}
		}

		internal IBehaviorsHost SectionEventsDispatch => _sectionEventsDispatcher;
		internal EventsSink EventsSink => _eventsSink;

		internal NudgeSelectionInterceptBehavior NudgeSelectionInterceptor =>
			_nudgeSelectionInterceptor;

		/// <summary>
		/// The list is assigned before being filled and before InvalidateLayout, which reads
		/// DesignSurfaceItems again. The early return then stops that read from rebuilding
		/// recursively.
		/// </summary>
		internal void UpdateCachedSurfaceItems()
		{
			if (_designSurfaceItems != null)
				return;
			_designSurfaceItems = new List<IDesignSurfaceItem>();
			if (_report != null)
			{
				foreach (Section section in _report.Sections)
				{
					var surfaceItem = new SectionTitleSurface(this, section);
					if (section is Detail)
						surfaceItem.DisplayDataSourceIcon = EUDService == null || EUDService.ShowDataSourceIcon;
					_designSurfaceItems.Add(surfaceItem);
					var sectionSurface = new SectionSurface(this, section);
					_designSurfaceItems.Add(sectionSurface);
				}
			}
			InvalidateLayout();
		}

		/// <summary>
		/// Disposes the items that are disposable before forgetting the list.
		/// </summary>
		private void ClearCachedSurfaceItems()
		{
			if (_designSurfaceItems == null)
				return;
			foreach (var item in _designSurfaceItems)
			{
				if (item is IDisposable sectionSurface)
					sectionSurface.Dispose();
			}
			_designSurfaceItems = null;
		}

		/// <summary>
		/// Rebuilds after a section is added or removed while keeping the collapsed state.
		/// Collapsed sections are remembered by Section, and after the rebuild the matching new
		/// titles are collapsed again. A removed section simply finds no match. With nothing
		/// collapsed, the rebuild waits for the next read.
		/// </summary>
		private void UpdateSectionSurfaces()
		{
			if (_designSurfaceItems == null)
				return;
			List<Section> collapsedSections = _designSurfaceItems.OfType<SectionTitleSurface>().Where(item => !item.Expanded).Select(item => item.Section).ToList();
			ClearCachedSurfaceItems();
			if (collapsedSections.Count > 0)
			{
				foreach (var titleSurface in DesignSurfaceItems.OfType<SectionTitleSurface>().Where(titleSurface => collapsedSections.Contains(titleSurface.Section)))
					titleSurface.Expanded = false;
			}
		}

		private void report_SectionRemoved(object sender, ActiveReports.SectionEventArgs e)
		{
			UpdateSectionSurfaces();
		}

		private void report_SectionAdded(object sender, ActiveReports.SectionEventArgs e)
		{
			UpdateSectionSurfaces();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Scroll bar ranges depend on the client size as well as the scrollable area.
			RecalcScrollBars();
		}

		/// <summary>
		/// Mouse and key handlers run the base handler first, then the EUDService hook, then the
		/// behavior chain. Click, key press, enter, hover and leave go only to the hook.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (EUDService != null)
				EUDService.OnCallMouseDown(this, e);
			_eventsSink.OnMouseDown(e);
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);
			if (EUDService != null)
				EUDService.OnCallMouseCaptureChanged(this, e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (EUDService != null)
				EUDService.OnCallMouseUp(this, e);
			_eventsSink.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (EUDService != null)
				EUDService.OnCallMouseMove(this, e);
			_eventsSink.OnMouseMove(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Ctrl+wheel zooms by 0.1 per 120-unit notch and shifts the scroll position so the
			// content under the pointer stays in place; the rulers follow. Without Ctrl, normal
			// scrolling happens. The EUDService hook runs in both cases.
			if ((ModifierKeys & Keys.Control) == Keys.Control)
			{
				Point mouseLocation = e.Location;
				Point scrollPosition = _reportDesigner.DesignerSurfaceView.ScrollPosition;
				float scalingFactor = _reportDesigner.Zoom;

				// Adds 20 for each title strip whose zoomed top lies above the pointer's position
				// in the content.
				float offsetInsideSection = this.Items.OfType<SectionTitleSurface>().Where(surface => surface.Bounds.Top * scalingFactor < -scrollPosition.Y + mouseLocation.Y).Sum(item => 20);

				_reportDesigner.UpdateZoom(((float)e.Delta / 120) * 0.1f);

				float newScalingFactor = _reportDesigner.Zoom;
				if (newScalingFactor != scalingFactor)
				{
					// Example with no offset: zoom 1 to 1.1, pointer (200,100), scroll (0,0).
					// Difference is (220,110), diff is (20,10), so the scroll becomes (-20,-10)
					// and the rulers are set to 20 and 10.
					var scaleBy = newScalingFactor / scalingFactor;
					var difference = new PointF((mouseLocation.X - scrollPosition.X) * scaleBy, (mouseLocation.Y - scrollPosition.Y - offsetInsideSection) * scaleBy);
					var diff = new PointF(difference.X - mouseLocation.X, difference.Y - mouseLocation.Y + offsetInsideSection);

					_reportDesigner.DesignerSurfaceView.ScrollPosition = new Point((int)System.Math.Round(-diff.X), (int)System.Math.Round(-diff.Y));

					_reportDesigner.DesignerSurfaceView.DesignerView.HorizontalRuler.ScrollPos = diff.X;
					_reportDesigner.DesignerSurfaceView.DesignerView.HorizontalRuler.Invalidate();

					_reportDesigner.DesignerSurfaceView.DesignerView.VerticalRuler.ScrollPos = diff.Y;
					_reportDesigner.DesignerSurfaceView.DesignerView.VerticalRuler.Invalidate();
				}
			}
			else
			{
				base.OnMouseWheel(e);
			}

			if (EUDService != null)
				EUDService.OnCallMouseWheel(this, e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (EUDService != null)
				EUDService.OnCallKeyDown(this, e);
			_eventsSink.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (EUDService != null)
				EUDService.OnCallKeyUp(this, e);

			_eventsSink.OnKeyUp(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (EUDService != null)
				EUDService.OnCallKeyPress(this, e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (EUDService != null)
				EUDService.OnCallDoubleClick(this, e);
			_eventsSink.OnDoubleClick(e);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (EUDService != null)
				EUDService.OnCallClick(this, e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (EUDService != null)
				EUDService.OnCallMouseClick(this, e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (EUDService != null)
				EUDService.OnCallMouseDoubleClick(this, e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (EUDService != null)
				EUDService.OnCallMouseEnter(this, e);
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			if (EUDService != null)
				EUDService.OnCallMouseHover(this, e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (EUDService != null)
				EUDService.OnCallMouseLeave(this, e);
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			_eventsSink.OnDragEnter(drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			_eventsSink.OnDragLeave(e);
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);
			_eventsSink.OnDragOver(drgevent);
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
		{
			base.OnGiveFeedback(gfbevent);
			_eventsSink.OnGiveFeedback(gfbevent);
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
			_eventsSink.OnDragDrop(drgevent);
		}

		/// <summary>
		/// The rectangle is in designer coordinates. It is grown by 2 pixels on each side before
		/// conversion, so the repaint reaches a little past its edges.
		/// </summary>
		void IDecorationLayerSite.Invalidate(Rectangle rect)
		{
			rect.Inflate(2, 2);
			Rectangle rc = DesignerToScreen(rect);
			Invalidate(rc);
		}

		/// <summary>
		/// All callers share one DecorationLayer, made on the first call, each through its own
		/// wrapper. OnPaint draws the layer while it exists.
		/// </summary>
		public IDecorationLayer CreateDecorationLayer()
		{
			if (_decorationLayer == null)
			{
				_decorationLayer = new DecorationLayer.DecorationLayer(this);
			}
			IDecorationLayer ret = new DecorationLayerWrapper(_decorationLayer);
			_decorationLayers.Add(ret);
			return ret;
		}

		/// <summary>
		/// Unknown layers are ignored. When the last wrapper is removed, the shared layer is
		/// dropped and OnPaint stops drawing decorations.
		/// </summary>
		public void RemoveDecorationLayer(IDecorationLayer layer)
		{
			if (_decorationLayers.Contains(layer))
			{
				_decorationLayers.Remove(layer);
				layer.Dispose();
				if (_decorationLayers.Count == 0)
					_decorationLayer = null;
			}
		}

		/// <summary>
		/// The component change service is cast directly, so the host must provide it. Selection
		/// changes only trigger repaints. _reportDesigner is the designer of the host's root
		/// component.
		/// </summary>
		private void SetDesignerHost(ComponentModelDesign.IDesignerHost value)
		{
			_host = value;
			_selectionService = _host.GetService(typeof(ComponentModelDesign.ISelectionService)) as ComponentModelDesign.ISelectionService;
			if (_selectionService != null)
				_selectionService.SelectionChanged += selectionService_SelectionChanged;

			_componentChangeService = (ComponentModelDesign.IComponentChangeService)_host.GetService(typeof(ComponentModelDesign.IComponentChangeService));
			_componentChangeService.ComponentChanging += componentChangeService_ComponentChanging;
			_componentChangeService.ComponentChanged += componentChangeService_ComponentChanged;
			_componentChangeService.ComponentRename += componentChangeService_ComponentRename;
			_reportDesigner = _host.GetDesigner(_host.RootComponent) as ReportDesigner.ReportDesigner;
			_host.GetService(typeof(FormsDesign.IUIService));
			_endUserDesignerService = _host.GetService(typeof(IARDesignerService)) as IARDesignerService;
		}

		/// <summary>
		/// Detaches everything attached in SetDesignerHost, the Report setter and the constructor,
		/// then disposes surface items and child controls, walking backwards while disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!IsDisposed)
				{
					_parameterToChange = null;
					if (_report != null)
					{
						_report.SectionAdded -= report_SectionAdded;
						_report.SectionRemoved -= report_SectionRemoved;
					}

					_componentChangeService.ComponentChanging -= componentChangeService_ComponentChanging;
					_componentChangeService.ComponentChanged -= componentChangeService_ComponentChanged;
					_componentChangeService.ComponentRename -= componentChangeService_ComponentRename;
					CalroRenamics.Globalization.Globals.PropertyChanged -= OnGlobalPropertyChanged;
					if (_selectionService != null)
					{
						_selectionService.SelectionChanged -= selectionService_SelectionChanged;
					}

					ClearCachedSurfaceItems();
					for (int i = Controls.Count - 1; i >= 0; --i)
						Controls[i].Dispose();
					Controls.Clear();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Set in ComponentChanging when a Parameter's Name is about to change; checked in
		/// ComponentChanged for a key collision.
		/// </summary>
		private Parameter _parameterToChange;

		/// <summary>
		/// Relays a coming change to the properties derived from the changed member. For charts,
		/// appearance members also announce Backdrop. For report controls, Font and the other
		/// appearance members announce Style, Location announces Left and Top, and Size announces
		/// Height and Width. Listeners of ComponentChanging therefore also hear about the dependent
		/// property.
		/// </summary>
		private void componentChangeService_ComponentChanging(object sender, ComponentModelDesign.ComponentChangingEventArgs e)
		{
			if (e.Member == null)
				return;
			// Cleared on every notification that names a member, so only the most recent pending
			// parameter rename is tracked.
			_parameterToChange = null;

			if (_report != null)
			{
				if (e.Component is Parameter)
				{
					if (e.Member.Name == "Name")
						_parameterToChange = (Parameter)e.Component;
				}
			}

			if (e.Component is ChartControl)
			{
				string memberName = e.Member.Name;
				switch (memberName)
				{
					case "Style":
					case "Color":
					case "Gradient":
					case "Color2":
					case "Alpha":
					case "ContextMenu":
						ComponentModel.PropertyDescriptor backdropProperty = ComponentModel.TypeDescriptor.GetProperties(e.Component)["Backdrop"];
						if (backdropProperty != null)
						{
							_componentChangeService.OnComponentChanging(e.Component, backdropProperty);
						}
						break;
				}
			}
			if (e.Component is ARControl)
			{
				string memberName = e.Member.Name;
				switch (memberName)
				{
					case "Font":
						// A Font change also repaints the whole surface at once.
						Invalidate();
						ComponentModel.PropertyDescriptor styleProperty = ComponentModel.TypeDescriptor.GetProperties(e.Component)["Style"];
						if (styleProperty != null)
							_componentChangeService.OnComponentChanging(e.Component, styleProperty);
						break;
					case "Alignment":
					case "BackColor":
					case "ClassName":
					case "ForeColor":
					case "VerticalAlignment":
					case "WordWrap":
						ComponentModel.PropertyDescriptor styleProperty1 = ComponentModel.TypeDescriptor.GetProperties(e.Component)["Style"];
						if (styleProperty1 != null)
						{
							_componentChangeService.OnComponentChanging(e.Component, styleProperty1);
						}
						break;
					case "Location":
						ComponentModel.PropertyDescriptor leftProperty = ComponentModel.TypeDescriptor.GetProperties(e.Component)["Left"];
						ComponentModel.PropertyDescriptor topProperty = ComponentModel.TypeDescriptor.GetProperties(e.Component)["Top"];
						if (leftProperty != null)
						{
							_componentChangeService.OnComponentChanging(e.Component, leftProperty);
						}
						if (topProperty != null)
						{
							_componentChangeService.OnComponentChanging(e.Component, topProperty);
						}
						break;
					case "Size":
						ComponentModel.PropertyDescriptor heightProperty = ComponentModel.TypeDescriptor.GetProperties(e.Component)["Height"];
						ComponentModel.PropertyDescriptor widthProperty = ComponentModel.TypeDescriptor.GetProperties(e.Component)["Width"];
						if (heightProperty != null)
						{
							_componentChangeService.OnComponentChanging(e.Component, heightProperty);
						}
						if (widthProperty != null)
						{
							_componentChangeService.OnComponentChanging(e.Component, widthProperty);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Changes to a section's back color, columns or control list repaint just that section's
		/// body.
		/// </summary>
		private void PerformRedrawOnComponentChanged(object sender, ComponentModelDesign.ComponentChangedEventArgs e)
		{
			if (e.Component is Section section && e.Member != null)
			{
				switch (e.Member.Name)
				{
					case nameof(Section.BackColor):
					case nameof(Detail.ColumnSpacing):
					case nameof(Detail.ColumnCount):
					case nameof(Section.Controls):
						foreach (var sectionSurface in DesignSurfaceItems.OfType<SectionSurface>().Where(item => item.Section == section))
							Invalidate(sectionSurface);
						break;
				}
			}
		}

		private void componentChangeService_ComponentChanged(object sender, ComponentModelDesign.ComponentChangedEventArgs e)
		{
			// Runs before the member and report checks below, so it also runs when no report is
			// set.
			PerformRedrawOnComponentChanged(sender, e);

			if (e.Member == null || _report == null)
				return;

			// Another parameter with the same key, compared without regard to case, makes the
			// rename fail. For example, "Region" against an existing "region" restores the old key
			// and throws.
			if (_parameterToChange == e.Component)
			{
				foreach (Parameter param in _report.Parameters)
				{
					if (string.Equals(param.Key, _parameterToChange.Key, StringComparison.InvariantCultureIgnoreCase))
					{
						if (param != _parameterToChange)
						{
							_parameterToChange.Key = e.OldValue.ToString();

							throw new Exception(string.Format(CommonResources.ErrorDuplicateName,
								param.Key));
						}
					}
				}
			}

			// Starts as allowed; EUDService can clear it through the ref argument to refuse the
			// change.
			bool allowChange = true;
			IARDesignerService designerService = EUDService;

			if (e.Component is ActiveReports.SectionReport)
			{
				switch (e.Member.Name)
				{
					case "PageSettings":
						InvalidateLayout();
						break;

					case "MasterReport":
						_reportDesigner.RefreshDesigner();
						break;

					// If allowed, the horizontal ruler takes the new width as its range and the
					// layout is recomputed. If refused, the old width is written back.
					case "PrintWidth":
						if (designerService != null)
						{
							designerService.OnLayoutChanging(LayoutChangeType.ReportSize, SelectionType.Report, null, e.NewValue, e.OldValue, null, null, ref allowChange);
						}
						if (allowChange)
						{
							ReportDesignerViewControl drv = (ReportDesignerViewControl)Parent;
							drv.HorizontalRuler.SuspendLayout();
							drv.HorizontalRuler.Range = (float)e.NewValue;
							drv.HorizontalRuler.ResumeLayout(true);
							drv.HorizontalRuler.Invalidate();
							if (designerService != null)
							{
								designerService.OnLayoutChanged(LayoutChangeType.ReportSize);
							}
							InvalidateLayout();
						}
						else
						{
							((ActiveReports.SectionReport)e.Component).PrintWidth = Convert.ToSingle(e.OldValue);
						}
						break;
				}
			}
			else if (e.Component is Section)
			{
				Section section = (Section)e.Component;
				switch (e.Member.Name)
				{
					case "Height":
						// EUDService is consulted only when the height's text actually changed.
						// Layout is recomputed whether the change was kept or rolled back.
						if (designerService != null && e.OldValue.ToString() != e.NewValue.ToString())
						{
							designerService.OnLayoutChanging(LayoutChangeType.SectionSize, SelectionType.Section, section.Name, e.NewValue, e.OldValue, null, null, ref allowChange);
						}
						if (allowChange)
						{
							int index = _report.Sections.IndexOf(section);
							SectionSizeChanged(index < 0 ? 0 : index);
							if (designerService != null)
							{
								designerService.OnLayoutChanged(LayoutChangeType.SectionSize);
							}
						}
						else
						{
							section.Height = Convert.ToSingle(e.OldValue);
						}
						InvalidateLayout();
						break;
					case "Name":
						UpdateSectionTitle(section);
						break;
				}
			}
			else if (e.Component is ARControl)
			{
				// Shared pattern for control geometry: ask EUDService, then either report the
				// finished change or call rollback with the old value.
				PropertyChanged Changed = new PropertyChanged((Action<object> rollback, LayoutChangeType changeType) =>
				{
					ARControl newCtrl = e.Component as ARControl;
					if (designerService != null)
					{
						designerService.OnLayoutChanging(changeType, SelectionType.Control, newCtrl.Name, e.NewValue, e.OldValue, null, null, ref allowChange);
					}
					if (allowChange)
					{
						if (designerService != null)
						{
							designerService.OnLayoutChanged(changeType);
						}
					}
					else
					{
						rollback(e.OldValue);
					}
				});

				// Mirrors ComponentChanging: chart appearance changes also report Backdrop as
				// changed.
				if (e.Component is ChartControl)
				{
					switch (e.Member.Name)
					{
						case "Style":
						case "Color":
						case "Gradient":
						case "Color2":
						case "Alpha":
						case "ContextMenu":
							ComponentModel.PropertyDescriptor backdropProperty = ComponentModel.TypeDescriptor.GetProperties(e.Component)["Backdrop"];
							if (backdropProperty != null)
							{
								_componentChangeService.OnComponentChanged(e.Component, backdropProperty, null, null);
							}
							break;
					}
				}

				switch (e.Member.Name)
				{
					case "Alignment":
					case "BackColor":
					case "ClassName":
					case "ForeColor":
					case "Font":
					case "VerticalAlignment":
					case "WordWrap":
						// Appearance changes report Style as changed too, and the component's
						// cached descriptors are refreshed.
						ComponentModel.PropertyDescriptor styleProperty = ComponentModel.TypeDescriptor.GetProperties(e.Component)["Style"];
						if (styleProperty != null)
						{
							_componentChangeService.OnComponentChanged(e.Component, styleProperty, null, null);
						}
						ComponentModel.TypeDescriptor.Refresh(e.Component);
						break;

					case "Size":
						// Returning here also skips the repaint at the end.
						if (e.OldValue == null || e.NewValue == null)
							return;
						// The Size, Location and Bounds rollbacks read e.OldValue directly; the
						// Line and cross-section ones use the value handed to rollback, which is
						// the same old value.
						Changed(a => ((ARControl)e.Component).Size = (SizeF)e.OldValue, LayoutChangeType.ControlSize);
						break;
					case "Location":
						if (e.OldValue == null || e.NewValue == null)
							return;
						Changed(a => ((ARControl)e.Component).Location = (PointF)e.OldValue, LayoutChangeType.ControlMove);
						break;
					case "Bounds":
						if (e.OldValue == null || e.NewValue == null)
							return;
						RectangleF old = (RectangleF)e.OldValue;
						RectangleF newB = (RectangleF)e.NewValue;
						// Location unchanged within 1e-6 counts as a resize, anything else as a
						// move: (1,1,2,1) to (1,1,3,1) is ControlSize, and to (1.5,1,2,1) is
						// ControlMove.
						LayoutChangeType layoutChangeType = (Math.Abs(old.Location.X - newB.Location.X) < 0.000001f && Math.Abs(old.Location.Y - newB.Location.Y) < 0.000001f)
							? LayoutChangeType.ControlSize
							: LayoutChangeType.ControlMove;
						Changed(a => ((ARControl)e.Component).Bounds = (RectangleF)e.OldValue, layoutChangeType);
						break;
					case "X1":
						Changed(a => ((Line)e.Component).X1 = (float)a, LayoutChangeType.ControlMove);
						break;
					case "X2":
						Changed(a => ((Line)e.Component).X2 = (float)a, LayoutChangeType.ControlMove);
						break;
					case "Y1":
						Changed(a => ((Line)e.Component).Y1 = (float)a, LayoutChangeType.ControlMove);
						break;
					case "Y2":
						Changed(a => ((Line)e.Component).Y2 = (float)a, LayoutChangeType.ControlMove);
						break;
					case "Start":
						Changed(a => ((CrossSectionControl)e.Component).Start = (PointF)a, LayoutChangeType.ControlMove);
						break;
					case "End":
						Changed(a => ((CrossSectionControl)e.Component).End = (PointF)a, LayoutChangeType.ControlMove);
						break;
				}
				Invalidate();
			}
		}

		private void componentChangeService_ComponentRename(object sender, ComponentModelDesign.ComponentRenameEventArgs e)
		{
			if (e.Component is Section)
				UpdateSectionTitle((Section)e.Component);
		}

		private void selectionService_SelectionChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// While no service has been found, the host is asked again on every read, so a service
		/// registered later is picked up.
		/// </summary>
		internal IARDesignerService EUDService
		{
			get
			{
				if (_endUserDesignerService == null)
				{
					if (_host != null)
					{
						_endUserDesignerService = _host.GetService(typeof(IARDesignerService)) as IARDesignerService;
					}
				}
				return _endUserDesignerService;
			}
		}

		/// <summary>
		/// Repaints, then syncs both rulers with the negated scroll position.
		/// </summary>
		internal void SectionSizeChanged(int sectionIndex)
		{
			Invalidate();

			ReportDesignerViewControl drv = (ReportDesignerViewControl)Parent;
			drv.VerticalRuler.SuspendLayout();
			drv.VerticalRuler.ScrollPos = -ScrollPosition.Y;
			drv.VerticalRuler.ResumeLayout(true);
			drv.VerticalRuler.Invalidate();

			drv.HorizontalRuler.SuspendLayout();
			drv.HorizontalRuler.ScrollPos = -ScrollPosition.X;
			drv.HorizontalRuler.ResumeLayout(true);
			drv.HorizontalRuler.Invalidate();
		}

		/// <summary>
		/// Repaints the title strip of the given section after a rename.
		/// </summary>
		internal void UpdateSectionTitle(Section section)
		{
			foreach (var item in DesignSurfaceItems)
			{
				if (!(item is SectionTitleSurface)) continue;
				if (((SectionTitleSurface)item).Section != section) continue;
				Invalidate(item);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyCode)
		{
			// The designer's command processor sees shortcut keys before normal key handling.
			if (_reportDesigner.CommandProcessor.ProcessCmdKey(keyCode))
				return true;
			return base.ProcessCmdKey(ref msg, keyCode);
		}

		internal EventsSink EventsSinkForTests => _eventsSink;

		/// <summary>
		/// With no report this is 0, so RecalcLayout gives the sheet zero width.
		/// </summary>
		float IActiveReportItem.PrintWidth => _report?.PrintWidth ?? 0;

		/// <summary>
		/// Returns an empty array without a report or sections. Otherwise it lists every item
		/// implementing ISectionItem, in layout order, as a read-only list.
		/// </summary>
		IList<ISectionItem> IActiveReportItem.Sections
		{
			get
			{
				if (_report == null || _report.Sections.Count == 0)
					return new ISectionItem[0];

				var list = new List<ISectionItem>(_report.Sections.Count);
				foreach (var item in Items)
				{
					if (item is ISectionItem)
						list.Add((ISectionItem)item);
				}
				return list.AsReadOnly();
			}
		}

		void IActiveReportItem.UpdateWidth(float newWidth)
		{
			// Does nothing without a report; otherwise the width is set through
			// BehaviorsImpl.SetProperty.
			if (_report == null)
				return;

			Behaviors.BehaviorsImpl.SetProperty(_report, nameof(_report.PrintWidth), newWidth);
		}

		SectionReport IReportItem<SectionReport>.ReportItem => _report;

		ComponentModel.IComponent IReportItem.ReportItem => _report;

		/// <summary>
		/// Signature of the local consult-and-rollback helper used in
		/// componentChangeService_ComponentChanged.
		/// </summary>
		private delegate void PropertyChanged(Action<object> rollback, LayoutChangeType changeType);
	}
}
