/*
 * Draws and drives the design surface of a section report: a white paper sheet on a gray table,
 * with a title bar and a body strip stacked for each section, scaled by Zoom and shifted by the
 * scroll position. Surface items are built lazily from the report's sections and cached, and
 * layout gives them bounds in unzoomed designer pixels, where a section's height is its inches
 * times dpiY. Mouse, key and drag input goes to the optional end-user designer service and, for
 * most events, then to an events sink that runs a chain of behaviors. Change notifications from
 * the designer host trigger redraws, relayouts, matching notices for dependent properties, and
 * end-user vetoes that put old values back. Helper methods convert points between control pixels,
 * designer pixels, item-local pixels and report inches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal sealed class DesignSurfaceView : ScrollableView, IDecorationLayerSite, IActiveReportItem, IReportItem<SectionReport>, IReportItem, IColorableControl
	{
		#region private fields
		/// <summary>
		/// Set in SetDesignerHost. The component change service is cast without a check and its
		/// events are wired at once, so a host given to the constructor must provide it.
		/// </summary>
		private IComponentChangeService _componentChangeService;
		private ISelectionService _selectionService;
		private IDesignerHost _host;
		private ReportDesigner.ReportDesigner _reportDesigner;

		// eud
		private IARDesignerService _endUserDesignerService;

		/// <summary>
		/// Factor from designer pixels to control pixels, where 1 is 100%. The setter validates
		/// every new value through ZoomHelper before it is stored.
		/// </summary>
		private float _zoom = 1;
		/// <summary>
		/// One shared layer behind every wrapper returned by CreateDecorationLayer. It is created
		/// on the first request, released when the last wrapper is removed, and painted after all
		/// surface items.
		/// </summary>
		private DecorationLayer.DecorationLayer _decorationLayer;
		/// <summary>
		/// Contains references for created decoration layers.
		/// </summary>
		private readonly List<IDecorationLayer> _decorationLayers;

		/// <summary>
		/// Setting a different theme only repaints the control; nothing is recomputed.
		/// </summary>
		private ColorTheme _colorTheme;
		/// <summary>
		/// Receives the mouse, key and drag events forwarded by the overrides below and hands them
		/// to the behaviors group built in the constructor.
		/// </summary>
		private readonly EventsSink _eventsSink;
		private readonly SectionEventsDispatcher _sectionEventsDispatcher;
		private readonly NudgeSelectionInterceptBehavior _nudgeSelectionInterceptor;

		/// <summary>
		/// Gray of the area around the paper; it becomes the initial BackColor, and theming can
		/// replace it through GetElements.
		/// </summary>
		private static readonly Color TableBackColor = Color.FromArgb(255, 175, 179, 184);
		private static readonly Color MarginPenColor = Color.DarkGray;
		/// <summary>
		/// Pen color of the paper outline drawn at the end of OnPaint; theming can replace it
		/// through GetElements.
		/// </summary>
		private Color PaperBorderColor = Color.Black;
		/// <summary>
		/// Size of the paper plus margins in control pixels, recomputed by RecalcLayout and handed
		/// to the base class as ScrollableArea.
		/// </summary>
		private Size _scrollableArea;
		private SectionReport _report;
		/// <summary>
		/// Cache holding a title item followed by a body item for each section, in report order.
		/// Null means it is rebuilt on the next read of DesignSurfaceItems.
		/// </summary>
		private List<IDesignSurfaceItem> _designSurfaceItems;
		private SelectionServiceAdapter _selectionServiceAdapter;
		/// <summary>
		/// Paper sheet in unzoomed designer pixels: its left and top are PaperEdgeDistance and its
		/// height is the sum of all item heights.
		/// </summary>
		private Rectangle _paperSheetArea;
		/// <summary>
		/// Section surface hit by the last right button press. WndProc reads it when the following
		/// context menu message arrives.
		/// </summary>
		private ISectionItem _sectionWhereMouseDownOccured;
		/// <summary>
		/// Parameter whose Name change is announced in ComponentChanging; ComponentChanged then
		/// checks its Key against the other parameters.
		/// </summary>
		private GrapeCity.ActiveReports.SectionReportModel.Parameter _parameterToChange;

		/// <summary>
		/// Holds an instance of design surface which supports idea of design-time translucent grid.
		/// Please do not operate with this obejct, work through <see cref="ContainerSurface"/>.
		/// </summary>
		private IDesignSurface _containerSurface;

		/// <summary>
		/// Margin in designer pixels between the paper and each edge of the scrollable area.
		/// </summary>
		private const int PaperEdgeDistance = 16;
		/// <summary>
		/// Prefix of script handler names when the component that gets the default action is the
		/// report itself.
		/// </summary>
		private const string ActiveReportShortName = "ActiveReport";
		#endregion

		public DesignSurfaceView(IDesignerHost host)
		{
			// OnPaint draws the whole client area itself, so double buffering with all painting in
			// the paint message avoids flicker from a separate background erase.
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			BackColor = TableBackColor;
			AllowDrop = true;

			_decorationLayers = new List<IDecorationLayer>();

			// The host is wired before any behavior is created, so _reportDesigner is already set
			// when it is passed to TextEditBehavior.
			if (host != null)
				SetDesignerHost(host);

			_eventsSink = new EventsSink(this, null);

			// The group is the sink's behavior, and each behavior gets the group. The pan behavior
			// reads the designer's mouse mode through a lambda on every check, not once at
			// construction.
			var behaviors = new BehaviorsGroup(_eventsSink);
			_eventsSink.Behavior = behaviors;

			behaviors.Add(_nudgeSelectionInterceptor = new NudgeSelectionInterceptBehavior(behaviors));
			behaviors.Add(new PanModeBehavior(() => _reportDesigner.MouseMode == MouseMode.Pan, this, behaviors));
			behaviors.Add(new PaperWidthBehavior(this, behaviors));
			behaviors.Add(new SectionHeightBehavior(this, behaviors));
			behaviors.Add(_sectionEventsDispatcher = new SectionEventsDispatcher(this, behaviors));
			behaviors.Add(new DragSelectBehavior(this, behaviors));
			behaviors.Add(new TextEditBehavior(_reportDesigner, behaviors));

			// MUST be LAST
			behaviors.Add(new DefaultSurfaceBehavior(this, behaviors));

			// GridSettings2 is static, so this subscription would keep the control alive; Dispose
			// removes it.
			GridSettings2.PropertyChanged += OnGlobalPropertyChanged;
		}

		/// <summary>
		/// A change to the layout mode, grid spacing or ruler units drops the cached container
		/// surface, so the next ContainerSurface read builds one from the new settings.
		/// </summary>
		private void OnGlobalPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == nameof(GridSettings2.LayoutMode) ||
				e.PropertyName == nameof(GridSettings2.GridX) ||
				e.PropertyName == nameof(GridSettings2.GridY) ||
				e.PropertyName == "RulerUnits")
				ResetContainerSurface();
		}

		/// <summary>
		/// Yields two themable elements. The background sets BackColor, which repaints through
		/// WinForms, while the border only sets the field used by the next paint.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			yield return new ColorableElement()
			{
				ControlType = ControlType.DesignerSurface,
				ElementType = ElementType.Background,
				ApplyColor = (c) => BackColor = c,
			};
			yield return new ColorableElement()
			{
				ControlType = ControlType.DesignerSurface,
				ElementType = ElementType.Border,
				ApplyColor = (c) => PaperBorderColor = c,
			};
		}

		/// <summary>
		/// The surface has no child controls of its own to theme.
		/// </summary>
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors { get; set; }

		/// <summary>
		/// Raised when zoom is changed. Does not actual when zoom is retrived
		/// for snaplines, because this process is performed not very often.
		/// Is not safe to use before data is loaded in designer.
		/// </summary>
		public event EventHandler<EventArgs> OnZoomChanged;
		/// <summary>
		/// Raised when layout is invalidated.
		/// Is not safe to use before data is loaded in designer.
		/// </summary>
		public event EventHandler<EventArgs> OnInvalidateLayout;

		#region public properties
		public float Zoom
		{
			get
			{
				return _zoom;
			}

			set
			{
				// Validation runs before anything changes, so an invalid value leaves zoom, layout
				// and the container surface as they were.
				ZoomHelper.Validate(value, "Zoom");
				_zoom = value;
				// Relayout comes first so the scrollable area matches the new zoom before handlers
				// of OnZoomChanged run. The container surface is reset last because snapline
				// surfaces are built with 1/Zoom.
				InvalidateLayout();
				if (OnZoomChanged != null)
				{
					OnZoomChanged.Invoke(this, new EventArgs());
				}

				ResetContainerSurface();
			}
		}

		public SectionSurface GetSectionSurface(Section section)
		{
			// NOTE: by design, the obtained value could be null.
			// Please be aware about this issue.
			return DesignSurfaceItems.OfType<SectionSurface>().FirstOrDefault(by => by.Section == section);
		}

		public SectionSurface GetSectionSurface(ISectionItem section)
		{
			// A null argument throws; otherwise the lookup uses the section model behind the item.
			if (section == null)
				throw new ArgumentNullException(nameof(section));
			return GetSectionSurface(section.ReportItem);
		}

		public System.Collections.Generic.IList<IDesignSurfaceItem> Items
		{
			[return: System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "The ReportDesignSurfaceLayout.Items is of this type.")]
			get
			{
				// Returns the live cached list itself. Reading it can trigger the first build of
				// the items and a relayout.
				return DesignSurfaceItems;
			}
		}

		public ColorTheme ColorTheme
		{
			get { return _colorTheme; }
			set
			{
				if (_colorTheme != value)
				{
					_colorTheme = value;
					Invalidate();
				}
			}
		}

		public ReportDesigner.ReportDesignerView DesignerView
		{
			// Null whenever the parent is not a ReportDesignerView, including before the control
			// is parented.
			get { return Parent as ReportDesigner.ReportDesignerView; }
		}

		/// <summary>
		/// Gets the DesignerHost instance associated with the designer.
		/// </summary>
		public IDesignerHost DesignerHost
		{
			get
			{
				return _host;
			}
		}

		public SelectionServiceAdapter SelectionService
		{
			get
			{
				// The adapter is created on first use with the host that is current at that
				// moment, and is then kept.
				if (_selectionServiceAdapter == null)
					_selectionServiceAdapter = new SelectionServiceAdapter(DesignerHost, this);
				return _selectionServiceAdapter;
			}
		}

		public int LastVerticalPos
		{
			get
			{
				// Lowest bottom edge among all items in designer pixels, including the top margin,
				// or 0 when there are no items. With a 16 pixel margin and 300 pixels of sections
				// it returns 316.
				return DesignSurfaceItems.Aggregate(0, (a, b) => Math.Max(a, b.Bounds.Bottom));
			}
		}
		#endregion

		#region public methods
		public void DoDefaultAction(IComponent component)
		{
			// A host that offers IEventBindingService gets a code-behind handler; any other host
			// takes the script editor path.
			if (_host.GetService(typeof(IEventBindingService)) is IEventBindingService)
			{
				CreateDefaultEventHandler(component);
			}
			else
			{
				CreateDefaultEventHandlerEud(component);
			}
		}

		public bool IsSectionExpanded(SectionSurface item)
		{
			return this.IsSectionExpanded(item.Section);
		}

		public bool IsSectionExpanded(Section item)
		{
			// A section counts as expanded when it has no title surface or its title is expanded.
			var title = this.GetSectionTitle(item);
			return title == null || title.Expanded;
		}

		public SectionTitleSurface GetSectionTitle(Section section)
		{
			return DesignSurfaceItems.OfType<SectionTitleSurface>().FirstOrDefault(item => item.Section == section);
		}

		public void InvalidateLayout()
		{
			// Layout must run first, because scroll bar recalculation reads the _scrollableArea
			// that RecalcLayout sets.
			RecalcLayout();
			RecalcScrollBars();
			if (OnInvalidateLayout != null)
			{
				OnInvalidateLayout.Invoke(this, new EventArgs());
			}
		}

		public void Invalidate(IDesignSurfaceItem surfaceItem)
		{
			if (surfaceItem == null)
				throw new ArgumentNullException(nameof(surfaceItem));

			// Maps the item's origin and its size corner to control pixels and clips the result to
			// the display area, so only the region the item covers is repainted.
			var startingPoint = LocalToScreen(surfaceItem, new Point(0, 0));
			var endingPoint = LocalToScreen(surfaceItem, (Point)surfaceItem.Bounds.Size);
			var rectangle = Rectangle.Intersect(Rectangle.FromLTRB(startingPoint.X, startingPoint.Y,
				endingPoint.X, endingPoint.Y), DisplayRectangle);
			Invalidate(rectangle);
		}

		public void Invalidate(IControlItem controlItem)
		{
			if (controlItem == null)
				throw new ArgumentNullException(nameof(controlItem));

			// A cross-section control has one view in each section it spans, so the area of each
			// view is converted through its own surface and invalidated separately.
			foreach (var view in this.GetControlViews(controlItem))
			{
				var localBounds = view.Bounds;
				var startingPoint = LocalToScreen(view.Surface, localBounds.Location);
				var endingPoint = LocalToScreen(view.Surface, localBounds.Location + localBounds.Size);
				var rectangle = Rectangle.Intersect(Rectangle.FromLTRB(startingPoint.X, startingPoint.Y,
					endingPoint.X, endingPoint.Y), DisplayRectangle);
				Invalidate(rectangle);
			}
		}

		public void Invalidate(IEnumerable<IControlItem> controlItems)
		{
			foreach (var item in controlItems)
				Invalidate(item);
		}

		public HitTestInfo HitTest(Point point)
		{
			IDesignSurfaceItem surface;
			HitTestInfo res = HitTestInfo.Empty;
			// Finds the item under the point and gets the point relative to that item. A section
			// body gives a detailed hit, and a title or an empty spot in a body falls back to a
			// hit on the surface alone. Outside all items the result is HitTestInfo.Empty.
			Point pt = ScreenToLocal(point, out surface);
			if (surface != null)
			{
				var section = surface as SectionSurface;
				if (section != null)
					res = section.GetHitTest(pt);
				if (res.IsEmpty)
					res = HitTestInfo.ForSurface(surface);
			}
			return res;
		}

		#endregion

		#region protected methods
		protected override System.Drawing.Size ScrollableArea
		{
			get
			{
				return _scrollableArea;
			}
		}

		private void RecalcLayout()
		{
			// The title height is divided by Zoom so the bar keeps about the same on-screen size
			// at any zoom. With Font.Height 13 at zoom 2: (13+5)/2+1 = 10 designer pixels, which
			// is 20 control pixels.
			int height = (int) ((Font.Height + 5)/Zoom) + 1;
			bool isSectionExpanded = true;
			// Paper width in designer pixels, rounded up. A print width of 6.5 inches at 96 dpi
			// gives 624.
			var pw = (int) Math.Ceiling(GridSettings2.dpiX * ((IActiveReportItem)this).PrintWidth);

			int y = 0;
			foreach (var surface in DesignSurfaceItems)
			{
				if (surface is SectionTitleSurface)
				{
					var sectionTitleHeigth = height;
					// A title remembers whether it is expanded, and the body right after it uses
					// that flag, because items always come as title then body.
					isSectionExpanded = (surface as SectionTitleSurface).Expanded;
					surface.Bounds = new Rectangle(
						PaperEdgeDistance,
						PaperEdgeDistance + y,
						pw,
						sectionTitleHeigth);
				}
				else if (surface is SectionSurface)
				{
					var height2 = 0;
					if (isSectionExpanded)
					{
						// A collapsed title gives its body zero height. Otherwise the height is
						// rounded from inches, so 1.25 inches at 96 dpi gives 120.
						height2 = (int) Math.Round(((surface as SectionSurface).Section.Height*GridSettings2.dpiY));
					}

					// The flag goes back to true after each body, so a collapsed title only
					// affects the body that directly follows it.
					isSectionExpanded = true;

					surface.Bounds = new Rectangle(
						PaperEdgeDistance,
						PaperEdgeDistance + y,
						pw,
						height2);
				}
				// Items stack without gaps: each one starts where the one above it ends.
				y += surface.Bounds.Height;
			}

			_paperSheetArea = new Rectangle(PaperEdgeDistance, PaperEdgeDistance, pw, y);
			// The margin is added on both sides and then scaled. A 624 by 400 paper at zoom 1.5
			// gives (656*1.5, 432*1.5) = (984, 648).
			_scrollableArea = new Size((int)((_paperSheetArea.Width + 2 * PaperEdgeDistance) * Zoom), (int)((_paperSheetArea.Height + 2 * PaperEdgeDistance) * Zoom));
		}

		/// <summary>
		/// Draws the report.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Return, if the viewer tab is active.
			if (!_reportDesigner.DesignerTabActive)
				return;

			// The paper is filled white before the items so that they render on top of it.
			base.OnPaint(e);
			DrawPaper(e);

			// Without a report only the table and the paper fill are drawn; the border is skipped
			// as well.
			if (_report == null)
				return;
			Graphics graphics = e.Graphics;
			foreach (var surface in DesignSurfaceItems)
			{
				// The state is saved for each item so the clip and transform set for one item do
				// not carry over to the next.
				var state = graphics.Save();
				try
				{
					var item = surface;

					// The item's bounds are scaled to control pixels, shifted by the scroll
					// position and cut to the display area and the dirty region, so an item cannot
					// draw outside its own visible area.
					var rect = new RectangleF(item.Bounds.X * Zoom, item.Bounds.Y * Zoom, item.Bounds.Width * Zoom, item.Bounds.Height * Zoom);
					rect.Offset(ScrollPosition.X, ScrollPosition.Y);
					rect.Intersect(DisplayRectangle);
					rect.Intersect(e.ClipRectangle);

					graphics.SetClip(rect);
					// Render draws in item-local designer pixels. With DisplayRectangle.X 0 and no
					// scroll, point (10,5) of an item at (16,40) at zoom 2 lands at (10*2+16*2,
					// 5*2+40*2) = (52,90).
					var matrix = new Matrix(Zoom, 0, 0, Zoom, (item.Bounds.Location.X) * Zoom + ScrollPosition.X + DisplayRectangle.X, item.Bounds.Location.Y * Zoom + ScrollPosition.Y);
					graphics.Transform = matrix;
					
					item.Render(graphics);
				}
				finally
				{
					graphics.Restore(state);
				}
			}

			// render decoration layer
			if (_decorationLayer != null)
			{
				var state = e.Graphics.Save();
				try
				{
					// The decoration layer draws in designer coordinates for the whole paper, not
					// item-local ones, so only zoom and scroll are applied.
					Matrix matrix = new Matrix(Zoom, 0, 0, Zoom, ScrollPosition.X, ScrollPosition.Y);
					graphics.Transform = matrix;
					_decorationLayer.Render(graphics);
				}
				finally
				{
					graphics.Restore(state);
				}
			}

			// render paper border
			var cp = PaperRect;
			// The border is drawn last in control pixels, so it stays above both the items and the
			// decorations.
			cp.Offset(ScrollPosition.X, ScrollPosition.Y);
			using (var penBorder = new Pen(this.PaperBorderColor))
			{
				e.Graphics.DrawRectangle(penBorder, cp);
			}
		}

		/// <summary>
		/// Paper in control pixels before scrolling, with Ceiling rounding outward. (16,16,624,400)
		/// at zoom 1.25 becomes (20,20,780,500).
		/// </summary>
		internal Rectangle PaperRect => Rectangle.Ceiling(new RectangleF(_paperSheetArea.X * Zoom, _paperSheetArea.Y * Zoom, _paperSheetArea.Width * Zoom, _paperSheetArea.Height * Zoom));

		private void DrawPaper(PaintEventArgs e)
		{
			// Only the visible part of the paper is filled.
			var rect = PaperRect;
			rect.Offset(ScrollPosition.X, ScrollPosition.Y);
			rect = Rectangle.Intersect(rect, DisplayRectangle);
			e.Graphics.FillRectangle(Brushes.White, rect);
		}

		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		protected override void WndProc(ref Message m)
		{
			// The mouse position is decoded from LParam as signed words. For the context menu
			// message it is in screen coordinates; for the right button press it is in client
			// coordinates.
			Point mouseHitTestPoint = new Point(ReportComponentTray.SignedLOWORD(m.LParam), ReportComponentTray.SignedHIWORD(m.LParam));
			switch ((WindowMessage)m.Msg)
			{
				case WindowMessage.CONTEXTMENU:
					// handle context menu from right mouse button click
					if (mouseHitTestPoint.X < 0 && mouseHitTestPoint.Y < 0)
						mouseHitTestPoint = GetPrimarySelectionScreenLocation();
					// Uses the section captured by the right button press that came before this
					// message.
					ShowContextMenu(mouseHitTestPoint, _sectionWhereMouseDownOccured);
					break;
				case WindowMessage.RBUTTONDOWN:
					// A right click ends in-place text editing first, then selects what lies under
					// the cursor, so the menu that follows sees the new selection.
					if (_reportDesigner != null && _reportDesigner.HasEditModeControl)
						_reportDesigner.ExitEditMode();
					_sectionWhereMouseDownOccured = PerformSelect(mouseHitTestPoint);
					break;
			}
			try
			{
				// Exceptions from the base handling of these messages are caught and dropped here.
				base.WndProc(ref m);
			}
			catch (Exception)
			{
				// Exception gets raised if the params of WM.Context are passed.
			}
		}

		private Point GetPrimarySelectionScreenLocation()
		{
			// Builds the screen position of the primary selection. For a control it is the
			// control's location in its section's local pixels; for a section it is that section's
			// origin. It stays (0,0) in client terms when neither applies or no selection service
			// exists.
			Point loc = new Point();
			var surfaceService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
			if (surfaceService != null)
			{
				Section section;
				Point clientPoint;
				ARControl control = surfaceService.PrimarySelection as ARControl;
				if (control != null)
				{
					section = control.Parent as Section;
					clientPoint = GetSectionSurface(section).ReportToLocal(control.Location);
				}
				else
				{
					section = surfaceService.PrimarySelection as Section;
					clientPoint = new Point();
				}
				if (section != null)
				{
					loc = LocalToScreen(GetSectionSurface(section), clientPoint);
				}
			}
			return PointToScreen(loc);
		}
		private ISectionItem PerformSelect(Point screenPoint)
		{
			// Returns the section surface under the point, also when its title bar was hit, or
			// null otherwise.
			ISectionItem hitSection = null;
			IReportItem itemToSelect = null;
			HitTestInfo htInfo = HitTest(screenPoint);
			// Disabled surfaces and pan mode select nothing.
			if (htInfo.Surface is SurfaceItemBase && ((SurfaceItemBase)htInfo.Surface).IsDisabled)
				return null;
			if (_reportDesigner != null && _reportDesigner.MouseMode == MouseMode.Pan)
				return null;
			else if (htInfo.ControlItem != null)
			{
				// A control that is already selected keeps the current selection, so
				// right-clicking inside a multi-selection leaves it intact.
				if (!SelectionService.IsSelected(htInfo.ControlItem))
				{
					itemToSelect = htInfo.ControlItem;
				}
			}
			else if (htInfo.Surface is SectionSurface || htInfo.Surface is SectionTitleSurface)
			{
				if (htInfo.Surface is SectionSurface)
				{
					hitSection = (SectionSurface)htInfo.Surface;
				}
				if (htInfo.Surface is SectionTitleSurface)
				{
					hitSection = GetSectionSurface(((SectionTitleSurface)htInfo.Surface).Section);
				}
				itemToSelect = hitSection;
			}
			else
			{
				// Clicking outside every control and section selects the surface itself, standing
				// for the report.
				itemToSelect = this;
			}
			if (itemToSelect != null)
				SelectionService.SetSelected(new IReportItem[] { itemToSelect });

			return hitSection;
		}

		private void ShowContextMenu(Point mousePoint, ISectionItem sectionunderCursor)
		{
			// mousePoint is in screen coordinates. It is converted to client coordinates for the
			// hit test, but the menus are still shown at the screen point.
			Point toolContextMenuPoint = PointToClient(mousePoint);
			HitTestInfo hitTestInfo = HitTest(toolContextMenuPoint);
			var menuService = _host.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
			var designer = _host.GetDesigner((IComponent)_host.RootComponent) as ReportDesigner.ReportDesigner;

			if (menuService == null || designer == null)
				return;
			if (hitTestInfo.Surface is SurfaceItemBase && ((SurfaceItemBase)hitTestInfo.Surface).IsDisabled)
				return;
			designer.CurrentContextMenuControl = this;
			bool customMenu = false;
            // Inherited sections get no context menu at all.
            if (sectionunderCursor != null && sectionunderCursor.IsInherited)
                return;
            bool isSelected = false;
            if(sectionunderCursor != null)
                isSelected = SelectionService.IsSelected(sectionunderCursor);
			// If the section under the cursor is selected, the section menu is shown. The end-user
			// service may set customMenu to show its own menu and suppress the default.
			if (isSelected)
			{
				if (EUDService != null)
					EUDService.OnContextMenuOpen(sectionunderCursor.ReportItem, ContextMenuTypes.Section, ref customMenu);
				if (!customMenu)
				{
					try
					{
						// If showing this command throws, the host's standard container menu is
						// shown at the same point instead.
						menuService.ShowContextMenu(ARMenuCommands.SelectedSectionMenu, mousePoint.X, mousePoint.Y);
					}
					catch (Exception)
					{
						// show Host's Container Menu on next point
						menuService.ShowContextMenu(MenuCommands.ContainerMenu, mousePoint.X, mousePoint.Y);
					}
				}
			}
			else
			{
				// With no selected section, the end-user service is told about the report or about
				// the control under the cursor, depending on the hit test.
				if (EUDService != null && _report != null)
				{
					if (hitTestInfo.ControlItem == null)
						EUDService.OnContextMenuOpen(_report, ContextMenuTypes.Report, ref customMenu);
					else
						EUDService.OnContextMenuOpen(hitTestInfo.ControlItem.ReportItem, ContextMenuTypes.Control, ref customMenu);
				}

				if (!customMenu)
				{
					try
					{
						// When the surface itself is selected the section menu is shown; in every
						// other case the object menu is shown.
						if (SelectionService.IsSelected(this))
						{
							menuService.ShowContextMenu(ARMenuCommands.SelectedSectionMenu, mousePoint.X, mousePoint.Y);
						}
						else
						{
							menuService.ShowContextMenu(ARMenuCommands.SelectedObjectMenu, mousePoint.X, mousePoint.Y);
						}
					}
					catch (Exception)
					{
						// show Host's Selection Menu
						menuService.ShowContextMenu(MenuCommands.SelectionMenu, mousePoint.X, mousePoint.Y);
					}
				}
			}
		}
		#endregion

		#region private methods

		private void CreateDefaultEventHandler(IComponent component)
		{
			// Each selected component with a writable default-event property gets a handler. All
			// assignments share one transaction, opened on the first writable property and
			// committed in the finally block.
			ICollection selectedComponents = _selectionService.GetSelectedComponents();
			IEventBindingService eventBindSvc = _host.GetService(typeof(IEventBindingService)) as IEventBindingService;
			EventDescriptor defaultEvent = null;
			PropertyDescriptor handlerProp = null;
			string methodName = null;
			DesignerTransaction trans = null;
			try
			{
				foreach (object selected in selectedComponents)
				{
					if (selected is IComponent)
					{
						EventDescriptor newEvent = TypeDescriptor.GetDefaultEvent(selected);
						handlerProp = null;
						if (newEvent != null && eventBindSvc != null)
							handlerProp = eventBindSvc.GetEventProperty(newEvent);

						bool writeable = (handlerProp != null && !handlerProp.IsReadOnly);
						if (writeable)
						{
							try
							{
								if (trans == null)
									trans = _host.CreateTransaction(String.Format(CommonResources.DoDefaultActionTransAction, handlerProp.Name));
							}
							catch (CheckoutException coEx)
							{
								// A canceled checkout leaves silently; any other checkout error is
								// rethrown. Either way the finally block still commits a
								// transaction that was already opened.
								if (coEx == CheckoutException.Canceled)
									return;
								throw;
							}
							// writeable == true on all these
							bool generateMethodName = true;
							string eventValue = handlerProp.GetValue(selected) as string;
							// With no handler yet, a unique method name is generated. An existing
							// value that matches a compatible method is left unwritten.
							if (eventValue == null)
							{
								eventValue = eventBindSvc.CreateUniqueMethodName((IComponent)selected, newEvent);
							}
							else
							{
								foreach (string eventName in eventBindSvc.GetCompatibleMethods(newEvent))
									if (eventValue == eventName)
									{
										generateMethodName = false;
										break;
									}
							}

							if (generateMethodName)
								handlerProp.SetValue(selected, eventValue);

							// After the loop these hold the event and method name from the last
							// writable component.
							defaultEvent = newEvent;
							methodName = eventValue;
						}
					}
				}
			}
			finally
			{
				if (trans != null)
					trans.Commit();
			}
			// The code view opens only if at least one writable handler property was found.
			if (methodName != null && defaultEvent != null)
				eventBindSvc.ShowCode(component, defaultEvent);
		}

		private void CreateDefaultEventHandlerEud(IComponent component)
		{
			// When scripting is disabled, nothing happens.
			if (!EUDService.EnableScripting)
				return;

			var newEvent = TypeDescriptor.GetDefaultEvent(component);
			if (newEvent == null) return;

			// The handler name is the site name, or the report prefix, joined to the event name. A
			// component sited as label1 whose default event is named Click gives label1_Click.
			string handler = (component is SectionReport ? ActiveReportShortName : component.Site.Name) + "_" + newEvent.Name;

			var designerMain = _reportDesigner.GetView(ViewTechnology.Default) as ReportDesignerMain;
			if (designerMain == null)
				return;

			var scriptEditor = designerMain.ScriptEditor;
			if (scriptEditor == null)
				return;

			// The script tab is selected and the editor focused before navigating, so the handler
			// appears in the visible editor.
			designerMain.SelectedDesignerTab = DesignerTab.Script;
			scriptEditor.Focus();

			scriptEditor.Navigate(handler);
		}

		/// <summary>
		/// Converts designer coordinates to screen coordinates
		/// </summary>
		/// <param name="rect"></param>
		/// <returns></returns>
		public Rectangle DesignerToScreen(Rectangle rect)
		{
			// Scales by Zoom, adds the scroll position and rounds. (100,50,20,10) at zoom 1.5 with
			// scroll (-30,0) gives (120,75,30,15).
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

		public Point LocalToDesigner(IDesignSurfaceItem item, Point point)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			// Local and designer pixels differ only by the item's location; zoom plays no part.
			return point + (Size)item.Bounds.Location;
		}

		public Point DesignerToLocal(IDesignSurfaceItem item, Point point)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			return point - (Size)item.Bounds.Location;
		}

		[Obsolete("Does not work as expected because of section title")]
		public Point ReportToDesigner(PointF point)
		{
			// Converts inches straight to device pixels, with no paper margin and no title offsets
			// added.
			return Point.Round(GridSettings2.InchesToDevice(point));
		}

		public int ReportToDesignerX(float f)
		{
			// Truncates and adds the left margin: 2 inches at 96 dpi gives 192+16 = 208.
			return (int)(GridSettings2.dpiX * f) + PaperEdgeDistance;
		}

		public SizeF DesignerToReport(Size size)
		{
			// Converts device pixels to inches with no margin taken off.
			return GridSettings2.DeviceToInches((SizeF)size);
		}

		public PointF DesignerToReport(Point point)
		{
			return GridSettings2.DeviceToInches((PointF)point);
		}

		public PointF LocalToDesigner(IDesignSurfaceItem item, PointF point)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// The local inch point is rounded to whole device pixels, moved by the item's location
			// and turned back into inches. 1 inch at 96 dpi in an item at x 16 gives 112 pixels,
			// about 1.167 inches.
			var gPoint = Point.Round(GridSettings2.InchesToDevice(point));
			return GridSettings2.DeviceToInches((PointF)LocalToDesigner(item, gPoint));
		}

		public Point LocalToScreen(IDesignSurfaceItem item, Point point)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			// Adds the item's location, then scales by Zoom and adds the scroll position, rounding
			// once at the end.
			return Point.Round(new PointF(point.X * Zoom + ScrollPosition.X + item.Bounds.X * Zoom, point.Y * Zoom + ScrollPosition.Y + item.Bounds.Y * Zoom));
		}

		public Point ScreenToLocal(Point point, IDesignSurfaceItem surfaceItem)
		{
			if (surfaceItem == null)
				throw new ArgumentNullException("surfaceItem");
			// The inverse of LocalToScreen, with the rounding done in ScreenToDesigner.
			return ScreenToDesigner(point) - (Size)surfaceItem.Bounds.Location;
		}

		public Rectangle ScreenToLocal(Rectangle rectangle, IDesignSurfaceItem surfaceItem)
		{
			if (surfaceItem == null)
				throw new ArgumentNullException(nameof(surfaceItem));
			var p1 = ScreenToLocal(rectangle.Location, surfaceItem);
			var p2 = ScreenToLocal(new Point(rectangle.Right, rectangle.Bottom), surfaceItem);
			// Each corner is converted on its own, so the width and height follow the rounding of
			// both corners.
			return new Rectangle(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
		}

		public Point ScreenToDesigner(Point point)
		{
			Point p = point - (Size)ScrollPosition;
			// Removes the scroll position, then divides by Zoom. (130,60) with scroll (-20,0) at
			// zoom 2 gives (150,60)/2 = (75,30).
			return Point.Round(new PointF(p.X / Zoom, p.Y / Zoom));
		}

		public Size ScreenToDesigner(Size size)
		{
			// Sizes are only scaled; the scroll position does not apply to them.
			return Size.Round(new SizeF(size.Width / Zoom, size.Height / Zoom));
		}

		public Rectangle ScreenToDesigner(Rectangle rectangle)
		{
			return new Rectangle(ScreenToDesigner(rectangle.Location), ScreenToDesigner(rectangle.Size));
		}

		public Point ScreenToLocal(Point point, out IDesignSurfaceItem surfaceItem)
		{
			// Returns the point relative to the first item, in list order, whose extended hit area
			// holds it. If no item holds it, the item is null and the point is Point.Empty.
			var gPoint = ScreenToDesigner(point);
			foreach (var item in DesignSurfaceItems)
			{
				if (IntersectionContainsPoint(item, gPoint))
				{
					gPoint = gPoint - (Size)item.Bounds.Location;
					surfaceItem = item;
					return gPoint;
				}
			}
			surfaceItem = null;
			return Point.Empty;
		}

		private bool IntersectionContainsPoint(IDesignSurfaceItem surfaceItem, Point dscPoint)
		{
			// if the selection obj is an sectiontitle, the negative adornments also needs to be checked,
			// because they're exceeding the border of the caption bar..

			// the first part controls for designersurfaceitems if the mouse is hovering in the upper
			// part of the caption bar, where the header icon is (negative adormnemt, because the icon located in the upper
			// left corner of the caption bar
			if (surfaceItem is SectionTitleSurface)
			{
				// Adornments of selected controls with a negative top reach up into the title bar.
				// A title only claims the point when it falls outside all of those adornments.
				if (!this.SelectedNegativeAdornmentBounds.Any(by => by.IntersectsWith(surfaceItem.Bounds)))
				{
					if (surfaceItem.Bounds.Contains(dscPoint))
					{
						return true;
					}
				}

				// second part checks when the mouse is hovering over the border of the caption bar
				// bevause then the caption bar is not selected, but the controlbars on the right side are.
				if (surfaceItem.Bounds.Contains(dscPoint))
				{
					if (!this.SelectedNegativeAdornmentBounds.Any(cc => cc.Contains(dscPoint)))
					{
						return true;
					}
				}
			}
			// this part is for the sectionsurface
			else if (surfaceItem is SectionSurface)
			{
				// A body's title is the item just before it, an order that
				// UpdateCachedSurfaceItems always builds.
				IDesignSurfaceItem titleSurface = this.DesignSurfaceItems[this.DesignSurfaceItems.IndexOf(surfaceItem) - 1];
				// the first part contols when the mouse is hovering over the caption bar of a section
				// with controls which are selected and the first part of it are in the captionbar
				if (this.SelectedNegativeAdornmentBounds.Any(cd => cd.IntersectsWith(titleSurface.Bounds)))
				{
					// When an adornment overlaps the title, the body claims the point if it lies
					// in the box spanning the body and that overlap, so grabbing the adornment
					// hits the body.
					return SelectedNegativeAdornmentBounds.Any(ce => RectangleF.Union(System.Drawing.RectangleF.Intersect(ce, titleSurface.Bounds), surfaceItem.Bounds).Contains(dscPoint));
				}

				// the second part controls if the conrols are within the section (the area where the ctrls in a section can be located)
				return surfaceItem.Bounds.Contains(dscPoint);

			}
			return false;
		}

		private List<RectangleF> SelectedNegativeAdornmentBounds
		{
			get
			{
				// get selected items
				var items = this.SelectionService.SelectedItems;
				// Rebuilt from the current selection on every read, and IntersectionContainsPoint
				// may read it twice for each item.
				var rectangles = new List<RectangleF>();

				foreach (var item in items)
				{
					var ctrl = item as IControlItem;
					// if one of the selected items is a control (not a region or section and so on...)
					if (ctrl != null)
					{
						var surface = this.GetSectionSurface(ctrl.Section);
						// if the title of the section is expanded
						if (this.DesignSurfaceItems[this.DesignSurfaceItems.IndexOf(surface) - 1] is SectionTitleSurface section && section.Expanded)
						{
							// get control view and render adorner bounds if they're negative (for example the icon)
							var cv = surface.GetControlView(ctrl);
							cv.AdornmentBoundsCollection.ForEach(a =>
							{
								if (a.Top < 0)
								{
									// Adornment bounds are local to the section, so they are moved
									// by the section's location into designer pixels.
									rectangles.Add(new RectangleF(surface.Bounds.Left + a.X, surface.Bounds.Top + a.Y, a.Width, a.Height));
								}
							});
						}
					}
				}
				return rectangles;
			}
		}

		/// <summary>
		/// Gets container surface instance that associated with the designer.
		/// Should never be null.
		/// </summary>
		internal IDesignSurface ContainerSurface
		{
			get
			{
				if (_containerSurface == null)
				{
					IDesignSurface ci;
					// Only the two snap flags matter: grid, lines, both, or neither, which gives
					// the null surface. The chosen surface is wrapped with constraints for the
					// current design units.
					switch (GridSettings2.LayoutMode & (LayoutMode.SnapGrid | LayoutMode.SnapLines))
					{
						case LayoutMode.SnapGrid:
							ci = GridSurface.FromGlobalSettings();
							break;
						case LayoutMode.SnapLines:
							// Snapline surfaces are built with the zoom at this moment, so zoom
							// changes must reset the cache.
							ci = new SnapLineSurface(this, 1 / Zoom);
							break;
						case LayoutMode.SnapGrid | LayoutMode.SnapLines:
							ci = new SnapGridLinesSurface(this, 1 / Zoom);
							break;
						default:
							ci = NullSurface.Instance;
							break;
					}
					_containerSurface = new CommonSurfaceConstraints(ci, GridSettings2.DesignUnits);
				}

				return _containerSurface;
			}
		}

		private void ResetContainerSurface()
		{
			// Disposes the old surface and clears the field; the next ContainerSurface read builds
			// a new one.
			if (this._containerSurface != null)
			{
				this._containerSurface.Dispose();
				this._containerSurface = null;
			}
		}

		private IList<IDesignSurfaceItem> DesignSurfaceItems
		{
			get
			{
				// Every read makes sure the cache exists, so the first read after a clear rebuilds
				// the items and lays them out again.
				UpdateCachedSurfaceItems();
				return _designSurfaceItems;
			}
		}

		internal SectionReport Report
		{
			get
			{
				return _report;
			}
			set
			{
				// Moves the section added and removed subscriptions from the old report to the new
				// one, so only the current report can rebuild the items.
				if (_report != value)
				{
					if (_report != null)
					{
						_report.SectionAdded -= report_SectionAdded;
						_report.SectionRemoved -= report_SectionRemoved;
					}

					_report = value;

					if (_report != null)
					{
						_report.SectionAdded += report_SectionAdded;
						_report.SectionRemoved += report_SectionRemoved;
					}
				}
			}
		}

		/// <summary>
		/// Gives the section events dispatcher to callers as a behaviors host.
		/// </summary>
		internal IBehaviorsHost SectionEventsDispatch => _sectionEventsDispatcher;

		internal EventsSink EventsSink => _eventsSink;

		internal NudgeSelectionInterceptBehavior NudgeSelectionInterceptor => _nudgeSelectionInterceptor;

		internal void UpdateCachedSurfaceItems()
		{
			// If the cache already exists nothing is done, and the cache is assigned before it is
			// filled. So the DesignSurfaceItems read inside InvalidateLayout returns right away
			// instead of building again.
			if (_designSurfaceItems != null)
				return;

			_designSurfaceItems = new List<IDesignSurfaceItem>();
			if (_report != null)
			{
				foreach (Section section in _report.Sections)
				{
					var titleSurface = new SectionTitleSurface(this, section);
					// Only the Detail title can show the data source icon, and the end-user
					// service can hide it; without that service it is shown.
					if (section is Detail)
						titleSurface.DisplayDataSourceIcon =
							EUDService == null || EUDService.ShowDataSourceIcon;

					// Title then body for each section: every index minus 1 lookup elsewhere
					// depends on this pairing.
					_designSurfaceItems.Add(titleSurface);

					SectionSurface surface = new SectionSurface(this, section);
					_designSurfaceItems.Add(surface);
				}
			}

			// Lays out the fresh items so their bounds are valid before anyone uses them.
			InvalidateLayout();
		}

		private void ClearCachedSurfaceItems()
		{
			if (_designSurfaceItems == null)
				return;

			// Items that are disposable are disposed before the list is dropped.
			foreach (var surface in _designSurfaceItems)
			{
				var disposable = surface as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
			_designSurfaceItems = null;
		}

		private void UpdateSectionSurfaces()
		{
			if (_designSurfaceItems == null)
			{
				return;
			}

			// Records the sections whose titles are collapsed before the items are thrown away,
			// because the new title items start expanded.
			var collapsedSections = DesignSurfaceItems.OfType<SectionTitleSurface>().
				Where(a => !a.Expanded).Select(a => a.Section).ToList();

			ClearCachedSurfaceItems();

			// With nothing collapsed, the rebuild waits until the next read of DesignSurfaceItems.
			if (collapsedSections.Count <= 0)
			{
				return;
			}
			// Reading DesignSurfaceItems here rebuilds the items; titles of sections that are
			// still present are collapsed again. A collapsed Detail stays collapsed after a group
			// header is added.
			foreach (var item in DesignSurfaceItems.OfType<SectionTitleSurface>().Where(a => collapsedSections.Contains(a.Section)))
			{
				item.Expanded = false;
			}
		}

		private void report_SectionRemoved(object sender, SectionEventArgs e)
		{
			UpdateSectionSurfaces();
		}

		private void report_SectionAdded(object sender, SectionEventArgs e)
		{
			UpdateSectionSurfaces();
		}
		#endregion

		#region overridden methods

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// The scroll bars depend on the client size as well as on the scrollable area.
			RecalcScrollBars();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Input handlers share one order: base handling, then the end-user service, then the
			// events sink. Click, mouse click, double mouse click, enter, hover, leave, key press
			// and capture changes only reach the end-user service.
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

			// Ctrl plus wheel zooms instead of scrolling: each 120 units of delta change the zoom
			// by 0.1, so -240 gives -0.2. The end-user service is told in both cases.
			if ((ModifierKeys & Keys.Control) == Keys.Control)
			{
				//eud:ctrl+mwheel don't cause scroll, but do zoom.
				_reportDesigner.UpdateZoom(e.Delta / 120f * 0.1f);
			}
			else
				base.OnMouseWheel(e);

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
			// Drag and feedback events go only to the events sink, not to the end-user service.
			_eventsSink.OnDragEnter(drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			_eventsSink.OnDragLeave(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			_eventsSink.OnDragOver(e);
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			base.OnGiveFeedback(e);
			_eventsSink.OnGiveFeedback(e);
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
			_eventsSink.OnDragDrop(drgevent);
		}
		#endregion
		#region DecorationLayerSite Members

		void IDecorationLayerSite.Invalidate(Rectangle rect)
		{
			// The designer-pixel rectangle grows by 2 on each side before conversion, so at zoom 2
			// a 10 by 10 area invalidates 28 by 28 control pixels.
			rect.Inflate(2, 2);
			Rectangle t = DesignerToScreen(rect);
			Invalidate(t);
		}

		public IDecorationLayer CreateDecorationLayer()
		{
			// Every caller gets its own wrapper, but all wrappers draw through one shared layer,
			// and each wrapper is tracked for RemoveDecorationLayer.
			if (_decorationLayer == null)
				_decorationLayer = new DecorationLayer.DecorationLayer(this);

			IDecorationLayer decorationLayer = new DecorationLayerWrapper(_decorationLayer);
			_decorationLayers.Add(decorationLayer);
			return decorationLayer;
		}

		public void RemoveDecorationLayer(IDecorationLayer layer)
		{
			// Layers that are not tracked are ignored. Removing the last wrapper drops the shared
			// layer, so OnPaint stops drawing decorations.
			if (!_decorationLayers.Contains(layer))
				return;

			_decorationLayers.Remove(layer);
			layer.Dispose();

			if (_decorationLayers.Count == 0)
				_decorationLayer = null;
		}

		#endregion

		#region Private Methods
		private void SetDesignerHost(IDesignerHost value)
		{
			_host = value;

			// The selection service is optional, while the component change service is cast and
			// used without a check. The designer comes from the host's root component.
			_selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
			if (_selectionService != null)
				_selectionService.SelectionChanged += selectionService_SelectionChanged;

			_componentChangeService = (IComponentChangeService)_host.GetService(typeof(IComponentChangeService));
			_componentChangeService.ComponentChanging += componentChangeService_ComponentChanging;
			_componentChangeService.ComponentChanged += componentChangeService_ComponentChanged;
			_componentChangeService.ComponentRename += componentChangeService_ComponentRename;
			this._reportDesigner = _host.GetDesigner((IComponent)_host.RootComponent) as ReportDesigner.ReportDesigner;

			_host.GetService(typeof(IUIService));

			// eud start
			_endUserDesignerService = _host.GetService(typeof(IARDesignerService)) as IARDesignerService;
		}
		#endregion

		#region IDisposable
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Teardown runs only on the first disposing call. It detaches from the report, the
				// change service, the static grid settings and the selection service, then
				// disposes the surface items and the child controls from last to first.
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
					GridSettings2.PropertyChanged -= OnGlobalPropertyChanged;

					if (_selectionService != null)
						_selectionService.SelectionChanged -= selectionService_SelectionChanged;
					ClearCachedSurfaceItems();
					var count = Controls.Count;
					while (--count >= 0)
						Controls[count].Dispose();
					Controls.Clear();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		#region IComponentsEvents

		private void componentChangeService_ComponentChanging(object sender, ComponentChangingEventArgs e)
		{
			// Notices without a member are ignored. A Name change on a parameter is remembered so
			// ComponentChanged can check for a duplicate.
			if (e.Member == null)
				return;
			_parameterToChange = null;
			if ((_report != null) && (e.Component is GrapeCity.ActiveReports.SectionReportModel.Parameter))
				if (e.Member.Name == "Name")
					_parameterToChange = (GrapeCity.ActiveReports.SectionReportModel.Parameter)e.Component;

			// For chart and control properties that feed a composite property such as Backdrop,
			// Style, Left/Top or Height/Width, a changing notice for that property is also raised.
			// Listeners then hear about both.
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
						var backdrop = TypeDescriptor.GetProperties(e.Component)["Backdrop"];
						if (backdrop != null)
							_componentChangeService.OnComponentChanging(e.Component, backdrop);
						break;
				}
			}
			if (e.Component is ARControl)
				switch (e.Member.Name)
				{
					case "Font":
						// A font change repaints the whole view at once, before the change has
						// been applied.
						this.Invalidate();
						PropertyDescriptor prop = TypeDescriptor.GetProperties(e.Component)["Style"];
						if (prop != null)
							_componentChangeService.OnComponentChanging(e.Component, prop);

						break;
					case "Alignment":
					case "BackColor":
					case "ClassName":
					case "ForeColor":
					case "VerticalAlignment":
					case "WordWrap":
						PropertyDescriptor prop1 = TypeDescriptor.GetProperties(e.Component)["Style"];
						if (prop1 != null)
							_componentChangeService.OnComponentChanging(e.Component, prop1);

						break;
					case "Location":
						PropertyDescriptor propLeft = TypeDescriptor.GetProperties(e.Component)["Left"];
						PropertyDescriptor propTop = TypeDescriptor.GetProperties(e.Component)["Top"];
						if (propLeft != null)
							_componentChangeService.OnComponentChanging(e.Component, propLeft);
						if (propTop != null)
							_componentChangeService.OnComponentChanging(e.Component, propTop);
						break;
					case "Size":
						PropertyDescriptor propHeight = TypeDescriptor.GetProperties(e.Component)["Height"];
						PropertyDescriptor propWidth = TypeDescriptor.GetProperties(e.Component)["Width"];
						if (propHeight != null)
							_componentChangeService.OnComponentChanging(e.Component, propHeight);
						if (propWidth != null)
							_componentChangeService.OnComponentChanging(e.Component, propWidth);
						break;
				}
		}

		private void PerformRedrawOnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Section properties that affect its look repaint only that section's body.
			if (e.Component is Section)
			{
				if (e.Member != null)
				{
					Section section = (Section)e.Component;
					switch (e.Member.Name)
					{
						case "BackColor":
						case "ColumnSpacing":
						case "ColumnCount":
						case "Controls":
							foreach (var surface in DesignSurfaceItems.OfType<SectionSurface>().
								Where(by => by.Section == section))
								Invalidate(surface);
							break;
					}
				}
			}
		}

		private void componentChangeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// The redraw runs even when there is no report or no member, before the early return
			// below.
			PerformRedrawOnComponentChanged(sender, e);
			if ((e.Member == null) || (_report == null))
				return;
			// Keys are compared ignoring case. If another parameter already has the key, it is set
			// back to the old value and an error with that name is thrown. With parameters Year
			// and month, renaming month to YEAR is reverted.
			if ((_parameterToChange == e.Component))
				foreach (GrapeCity.ActiveReports.SectionReportModel.Parameter item in _report.Parameters)
				{
					if (string.Equals(item.Key, _parameterToChange.Key, StringComparison.InvariantCultureIgnoreCase) && item != _parameterToChange)
					{
						_parameterToChange.Key = e.OldValue.ToString();
						throw new Exception(string.Format(CommonResources.ErrorDuplicateName, item.Key));
					}
				}


			// eud Layout changes
			bool allowChange = true;
			var designerService = EUDService;
			// If the components object itself (i.e. Report or Section) is changed

			if (e.Component is SectionReport)
			{
				switch (e.Member.Name)
				{
					// Page settings need only a relayout, and a master report change refreshes the
					// whole designer.
					case "PageSettings":
						// Set physical page size of report is done within ReportDocument changed event
						InvalidateLayout();
						break;
					case "MasterReport":
						_reportDesigner.RefreshDesigner();
						break;
					case "PrintWidth":
						// The end-user service can veto a print width change. If it is allowed,
						// the horizontal ruler range takes the new width and the surface is laid
						// out again. If it is vetoed, the old width is written back.
						if (designerService != null)
							designerService.OnLayoutChanging(LayoutChangeType.ReportSize, SelectionType.Report, null, e.NewValue, e.OldValue, null, null, ref allowChange);
						if (allowChange)
						{
							var designerViewInternal = (ReportDesignerView)this.Parent;
							designerViewInternal.HorizontalRuler.SuspendLayout();
							designerViewInternal.HorizontalRuler.Range = (float)e.NewValue;
							designerViewInternal.HorizontalRuler.ResumeLayout(true);
							designerViewInternal.HorizontalRuler.Invalidate();

							if (designerService != null)
								designerService.OnLayoutChanged(LayoutChangeType.ReportSize);
							InvalidateLayout();
						}
						else
							((SectionReport)e.Component).PrintWidth = Convert.ToSingle(e.OldValue);
						break;
				}
			}
			else if (e.Component is Section)
			{
				var section = (Section)e.Component;
				switch (e.Member.Name)
				{
					case "Height":
						if (designerService != null)
						{
							// The end-user service is asked only when the text forms of the old
							// and new heights differ. A veto writes back the old height, and
							// layout runs in both cases.
							if (e.OldValue.ToString() != e.NewValue.ToString())
								designerService.OnLayoutChanging(LayoutChangeType.SectionSize, SelectionType.Section, section.Name, e.NewValue, e.OldValue, null, null, ref allowChange);
						}
						if (allowChange)
						{
							var index = _report.Sections.IndexOf(section);
							// A section missing from the report is passed as index 0.
							SectionSizeChanged(index < 0 ? 0 : index);

							if (designerService != null)
								designerService.OnLayoutChanged(LayoutChangeType.SectionSize);
						}
						else
							section.Height = Convert.ToSingle(e.OldValue);
						InvalidateLayout();
						break;
					case "Name":
						// A section name change repaints its title bar.
						UpdateSectionTitle(section);
						break;

				}
			}
			else if (e.Component is ARControl) // If controls on a section are changed
			{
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
							PropertyDescriptor backdrop = TypeDescriptor.GetProperties(e.Component)["Backdrop"];
							if (backdrop != null)
								_componentChangeService.OnComponentChanged(e.Component, backdrop, null, null);
							break;
					}
				}

				// Shorten the code, to be used for size, bounds, location, x1..., end, start
				var changeItem = new PropertyChanged(
					(a, b) =>
					{
						var control = e.Component as ARControl;
						if (designerService != null)
						{
							designerService.OnLayoutChanging(b, SelectionType.Control, control.Name, e.NewValue, e.OldValue, null, null, ref allowChange);
						}
						if (allowChange)
						{
							if (designerService != null)
							{
								designerService.OnLayoutChanged(b);
							}
						}
						else
							a(e.OldValue);
					});

				switch (e.Member.Name)
				{
					case "Alignment":
					case "BackColor":
					case "ClassName":
					case "ForeColor":
					case "Font":
					case "VerticalAlignment":
					case "WordWrap":
						// Properties that feed Style raise a changed notice for Style too, and
						// refresh the type descriptor cache so property lists read the new values.
						PropertyDescriptor prop = TypeDescriptor.GetProperties(e.Component)["Style"];
						if (prop != null)
							_componentChangeService.OnComponentChanged(e.Component, prop, null, null);
						TypeDescriptor.Refresh(e.Component);
						break;
					case "Size":
						// Null old or new values return at once and skip the repaint at the end.
						if (e.OldValue == null || e.NewValue == null)
							return;
						changeItem((o) => ((ARControl)e.Component).Size = (SizeF)e.OldValue, LayoutChangeType.ControlSize);
						break;
					case "Location":
						if (e.OldValue == null || e.NewValue == null)
							return;
						changeItem((o) => ((ARControl)e.Component).Location = (PointF)e.OldValue, LayoutChangeType.ControlMove);
						break;
					case "Bounds":
						if (e.OldValue == null || e.NewValue == null)
							return;
						var oldBounds = (RectangleF)e.OldValue;
						var newBounds = (RectangleF)e.NewValue;
						// if only the size has changed -> i.e. AutoShrink
						var lct =
							(Math.Abs(oldBounds.Location.X - newBounds.Location.X) < 1E-06f &&
							 Math.Abs(oldBounds.Location.Y - newBounds.Location.Y) < 1E-06f) ?
								(LayoutChangeType.ControlSize) : (LayoutChangeType.ControlMove);
						changeItem((o) => ((ARControl)e.Component).Bounds = (RectangleF)e.OldValue, lct);
						break;
					case "X1":
						// Line and cross-section restore actions use the value they are given,
						// while the size, location and bounds actions cast e.OldValue directly.
						changeItem((o) => ((Line)e.Component).X1 = (float)o, LayoutChangeType.ControlMove);
						break;
					case "X2":
						changeItem((o) => ((Line)e.Component).X2 = (float)o, LayoutChangeType.ControlMove);
						break;
					case "Y1":
						changeItem((o) => ((Line)e.Component).Y1 = (float)o, LayoutChangeType.ControlMove);
						break;
					case "Y2":
						changeItem((o) => ((Line)e.Component).Y2 = (float)o, LayoutChangeType.ControlMove);
						break;
					case "Start":
						changeItem((o) => ((CrossSectionControl)e.Component).Start = (PointF)o, LayoutChangeType.ControlMove);
						break;
					case "End":
						changeItem((o) => ((CrossSectionControl)e.Component).End = (PointF)o, LayoutChangeType.ControlMove);
						break;
				}
				// Any other control change that gets this far repaints the whole view.
				this.Invalidate();
			}
		}

		private void componentChangeService_ComponentRename(object sender, ComponentRenameEventArgs e)
		{
			// Renaming a section repaints its title bar.
			if (e.Component is Section)
				UpdateSectionTitle(e.Component as Section);
		}

		private void selectionService_SelectionChanged(object sender, EventArgs e)
		{
			// A selection change repaints everything so selection marks are redrawn.
			Invalidate();
		}

		internal IARDesignerService EUDService
		{
			get
			{
				// eud designer getter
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
		#endregion
		#region Helpers

		// After a section is dropped, the hidden scrollbars MUST be reinitialized to get the correct size and position.
		// Do the necessary stuff to make them show again.
		internal void SectionSizeChanged(int sectionVPos)
		{
			// Repaints and sets each ruler's scroll offset to the negated scroll position of this
			// view.
			this.Invalidate();

			var designerViewInternal = (ReportDesignerView)this.Parent;
			designerViewInternal.VerticalRuler.SuspendLayout();
			designerViewInternal.VerticalRuler.ScrollPos = -ScrollPosition.Y;
			designerViewInternal.VerticalRuler.ResumeLayout(true);
			designerViewInternal.VerticalRuler.Invalidate();


			designerViewInternal.HorizontalRuler.SuspendLayout();
			designerViewInternal.HorizontalRuler.ScrollPos = -ScrollPosition.X;
			designerViewInternal.HorizontalRuler.ResumeLayout(true);
			designerViewInternal.HorizontalRuler.Invalidate();
		}

		internal void UpdateSectionTitle(Section section)
		{
			{
				// Repaints every title surface whose section matches the given one.
				foreach (var item in DesignSurfaceItems)
				{
					if (item is SectionTitleSurface)
					{
						if ((item as SectionTitleSurface).Section == section)
						{
							Invalidate(item);
						}
					}
				}
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// The designer's command processor gets the first look at shortcut keys. If it handles
			// the key, the base class never sees it.
			if (_reportDesigner.CommandProcessor.ProcessCmdKey(keyData))
				return true;

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Calls to this method are compiled only when the DEBUG1 symbol is defined.
		/// </summary>
		[Conditional("DEBUG1")]
		private static void ShowDebugMessage(String msg)
		{
			System.Windows.Forms.MessageBox.Show(msg);
		}
		#endregion
		#region IComponentsEvents
		internal EventsSink EventsSinkForTests => _eventsSink;
		#endregion
		#region IReportItem and IActiveReportItem interfaces
		float IActiveReportItem.PrintWidth
		{
			get
			{
				// Without a report the width is 0, so the layout gives the paper zero width.
				if (_report != null)
					return _report.PrintWidth;
				return 0f;
			}
		}

		IList<ISectionItem> IActiveReportItem.Sections
		{
			get
			{
				// Returns an empty array when there is no report or no sections. Otherwise it
				// returns the cached items that implement ISectionItem, in layout order, as a
				// read-only list.
				if (_report == null || _report.Sections.Count == 0)
					return new ISectionItem[0];
				var sections = new List<ISectionItem>(_report.Sections.Count);
				foreach (var item in Items)
					if (item is ISectionItem)
						sections.Add((ISectionItem)item);
				return sections.AsReadOnly();
			}
		}

		void IActiveReportItem.UpdateWidth(float value)
		{
			// Without a report nothing happens. Otherwise the new width goes through
			// BehaviorsImpl.SetProperty instead of a direct assignment to the report.
			if (_report == null)
				return;
			BehaviorsImpl.SetProperty(_report, "PrintWidth", value);
		}

		#endregion
		#region IReportItem Members
		SectionReport IReportItem<SectionReport>.ReportItem => _report;

		IComponent IReportItem.ReportItem => _report;

		#endregion

		internal IEnumerable<IControlItemView> GetControlViews(IControlItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// One view for each section surface the control spans.
			return from c in GetSectionViews(item)
				   select c.GetControlView(item);
		}

		internal IEnumerable<IControlItemView> CreateControlViews(IControlItem controlItem, SectionSurface surface)
		{
			if (controlItem == null)
				throw new ArgumentNullException(nameof(controlItem));
			if (surface == null)
				throw new ArgumentNullException(nameof(surface));

			// A cross-section control gets one view for each section from this surface through its
			// complementary section. The first is Top, the last Bottom and any in between Middle.
			// Three sections give Top, Middle, Bottom; a single section gives only Top.
			if (controlItem is CrossSectionControlItem crossControl)
			{
				var complementarySection = surface.GetComplementarySection();
				var sectionsBetween =
					// NOTE: ToList is important here, because otherwise we can get InvalidOperationException.
					// Collection was modified; enumeration operation may not execute.
					// As this is an enumeration we need an intemediate list.
					new List<SectionSurface>(GetSectionsBetween(surface, complementarySection));
				for (var i = 0; i < sectionsBetween.Count; i++)
				{
					var part = (i == 0) ? CrossControlViewPart.Top : 
						(i < sectionsBetween.Count - 1) ? CrossControlViewPart.Middle :
						CrossControlViewPart.Bottom;
					if (crossControl is CrossSectionBoxControlItem)
						yield return new CrossSectionBoxView(sectionsBetween[i], controlItem, part);
					else if (crossControl is CrossSectionLineControlItem)
						yield return new CrossSectionLineView(sectionsBetween[i], controlItem, part);
				}
			}
			else
				yield return surface.GetControlView(controlItem);
		}

		internal IEnumerable<SectionSurface> GetSectionViews(IControlItem item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			SectionSurface surface = GetSectionSurface(item.Section);

			// If the control's section has no surface, nothing is yielded.
			if (surface == null)
				yield break;
			if (item is CrossSectionControlItem @control)
			{
				// A cross-section control spans from its starting surface through its ending
				// surface.
				foreach (var sectionSurface in GetSectionsBetween(@control.StartingSurface, @control.EndingSurface))
				{
					yield return sectionSurface;
				}
			}
			else
				yield return surface;
		}

		private IEnumerable<SectionSurface> GetSectionsBetween(SectionSurface start, SectionSurface end)
		{
			// No syntax for skipWhile .. till found within query expression		
			var iter = DesignSurfaceItems.OfType<SectionSurface>()
									.SkipWhile(s => s != start).GetEnumerator();
			SectionSurface complement;
			try
			{
				while (iter.MoveNext())
				{
					complement = iter.Current;
					yield return complement;
					if (complement == end)
						yield break;
				}
			}
			finally
			{
				// The enumerator is disposed even when the caller stops early.
				iter.Dispose();
			}
		}

		/// <summary>
		/// A restore action that puts back the old value, paired with the layout change type
		/// reported to the end-user service.
		/// </summary>
		private delegate void PropertyChanged(Action<object> changeBack, LayoutChangeType type);
	}
}
