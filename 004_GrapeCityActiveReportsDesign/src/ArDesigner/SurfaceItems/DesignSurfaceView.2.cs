/*
 * Presents a section report as a zoomable, scrollable paper sheet in a WinForms control. Each
 * report section becomes a title surface followed by a section surface; these are cached in a
 * list, stacked vertically by RecalcLayout and painted by OnPaint with a zoom-and-scroll
 * transform. Mouse, key and drag input goes first to the end-user designer service and then to a
 * chain of behaviors through EventsSink. Designer component-change notifications trigger redraws,
 * layout passes, vetoable layout changes and reverts. Coordinates move between four spaces: screen
 * (client pixels after zoom and scroll), designer (unzoomed pixels of the whole sheet), local
 * (relative to one item's bounds) and report (inches).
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
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Documents.Drawing;
using MouseButtons = System.Windows.Forms.MouseButtons;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
    internal sealed partial class DesignSurfaceView : ScrollableView,IDecorationLayerSite, IActiveReportItem, IReportItem<SectionReport>, IReportItem, IColorableControl
    {
        /// <summary>
        /// Sets the static colors shared by every instance: the gray backdrop painted outside the
        /// paper and the margin pen color.
        /// </summary>
        static DesignSurfaceView()
        {
            TableBackColor = Color.FromArgb(255, 175, 179, 184);
            MarginPenColor = Color.DarkGray;
        }

        /// <summary>
        /// The host is applied before the behaviors are built because TextEditBehavior receives the
        /// _reportDesigner value taken from the host; with a null host that value is still null at
        /// this point.
        /// </summary>
        public DesignSurfaceView(IDesignerHost host)
        {
            // A zoom of 1 maps one designer pixel to one screen pixel.
            _zoom = 1f;
            PaperBorderColor = Color.Black;
            // With user painting, painting only in WM_PAINT and double buffering, OnPaint does all
            // drawing into an off-screen buffer and the background is not erased separately.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, 
                     true);
            // TableBackColor shows around the white paper that DrawPaper fills.
            BackColor = TableBackColor;
            AllowDrop = true;
            _decorationLayers = new List<IDecorationLayer>();
             
            if (host != null)
                SetDesignerHost(host);

            // The sink is created without a behavior because BehaviorsGroup needs the sink in its
            // constructor; the group is assigned back to the sink right after.
            _eventsSink = new EventsSink(this, null);
            var behaviorsGroup = new BehaviorsGroup(_eventsSink);
            _eventsSink.Behavior = behaviorsGroup;

            // The nudge interceptor and the section events dispatcher are kept in fields so that
            // NudgeSelectionInterceptor and SectionEventsDispatch can expose them; the other
            // behaviors are only reachable through the group.
            behaviorsGroup.Add(_nudgeSelectionInterceptor = new NudgeSelectionInterceptBehavior(behaviorsGroup));
            // The pan behavior gets a predicate instead of a flag, so it reads the designer's
            // current MouseMode every time it is asked and a mode switch needs no rebuild.
            behaviorsGroup.Add(new PanModeBehavior(() => _reportDesigner.MouseMode == MouseMode.Pan, this, behaviorsGroup));            
            behaviorsGroup.Add(new PaperWidthBehavior(this, behaviorsGroup));
            behaviorsGroup.Add(new SectionHeightBehavior(this, behaviorsGroup));
            behaviorsGroup.Add(_sectionEventsDispatcher = new SectionEventsDispatcher(this, behaviorsGroup));
            behaviorsGroup.Add(new DragSelectBehavior(this, behaviorsGroup));
            behaviorsGroup.Add(new TextEditBehavior(_reportDesigner, behaviorsGroup));
            behaviorsGroup.Add(new DefaultSurfaceBehavior(this, behaviorsGroup));
            

            // DesignerOptions raises a static event, which keeps this view reachable until Dispose
            // unsubscribes from it.
            DesignerOptions.PropertyChanged += OnGlobalPropertyChanged;
        }

        /// <summary>
        /// Only options that shape snapping (layout mode, grid spacing, ruler units) drop the
        /// cached container surface; ContainerSurface rebuilds it with the new settings on its next
        /// access.
        /// </summary>
        private void OnGlobalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LayoutMode" || e.PropertyName == "GridX" || e.PropertyName == "GridY" || e.PropertyName == "RulerUnits")
                ResetContainerSurface();
        }

        /// <summary>
        /// Exposes the two colors a theme can set on this view, the surface back color and the
        /// paper border color; each ApplyColor writes to the matching property.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements() => new[]
        {
            new ColorableElement
            {
                ControlType = ControlType.DesignSurface,
                ElementType = ElementType.BackColor,
                ApplyColor = c => BackColor = c
            },
            new ColorableElement
            {
                ControlType = ControlType.DesignSurface,
                ElementType = ElementType.PaperBorderColor,
                ApplyColor = c => PaperBorderColor = c
            }
        };

        /// <summary>
        /// The surface has no child controls that take theme colors.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }

        public event EventHandler<EventArgs> OnZoomChanged;

        public event EventHandler<EventArgs> OnInvalidateLayout;
        /// <summary>
        /// Zoom is the factor from designer pixels to screen pixels; it affects layout, painting
        /// and every coordinate conversion below.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float Zoom
        {
            get { return _zoom; }
            set
            {
                // The value is checked by PercentConverter.Validate before anything is changed.
                PercentConverter.Validate(value, "Zoom");

                _zoom = value;
                // Layout and scroll bars are recomputed before OnZoomChanged is raised, so
                // handlers already see the new scrollable area.
                InvalidateLayout();
                if (OnZoomChanged != null)
                    OnZoomChanged(this, new EventArgs());
                // The snap-line surfaces are built with 1/Zoom, so the cached container surface is
                // dropped to be rebuilt at the new scale.
                ResetContainerSurface();
            }
        }
        /// <summary>
        /// Linear search of the cached items; returns null when the section has no surface, for
        /// example when no report is attached.
        /// </summary>
        public SectionSurface GetSectionSurface(Section section)
        {
            return DesignSurfaceItems.OfType<SectionSurface>().FirstOrDefault(b => b.Section == section);
        }

        /// <summary>
        /// Unwraps the section item to its Section and looks up the surface by that.
        /// </summary>
        public SectionSurface GetSectionSurface(ISectionItem section)
        {
            if (section == null)
                throw new ArgumentNullException("section");
            return GetSectionSurface(section.ReportItem);
        }


        /// <summary>
        /// Reading Items builds the item cache if it is stale, so it never returns the unbuilt
        /// list.
        /// </summary>
        public IList<IDesignSurfaceItem> Items { get { return DesignSurfaceItems; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ColorTheme ColorTheme
        {
            get { return _colorTheme; }
            set
            {
                // Repaints only on an actual change of theme.
                if (_colorTheme != value)
                {
                    _colorTheme = value;
                    Invalidate();
                }

            }
        }

        public ReportDesignerView DesignerView
        {
            // Null when the view is not hosted directly inside a ReportDesignerView.
            get { return Parent as ReportDesignerView; }
        }

        public IDesignerHost DesignerHost { get { return _host; } }

        public SelectionServiceAdapter SelectionService
        {
            get
            {
                // The adapter is created on first use and reused afterwards; it wraps the host's
                // selection for this view.
                if (_selectionServiceAdapter == null)
                    _selectionServiceAdapter = new SelectionServiceAdapter(DesignerHost, this);
                return _selectionServiceAdapter;
            }
        }

        public int LastVerticalPos
        {
            // Largest bottom edge of any item in unzoomed designer pixels, including the paper
            // edge offset; 0 when there are no items.
            get { return DesignSurfaceItems.Aggregate(0, (a, b) => Math.Max(a, b.Bounds.Bottom)); }
        }

        public void DoDefaultAction(IComponent component)
        {
            // Add the default event for the given component.  Typically, this is done by double-clicking
            // on the component in the designer, however this gives us a way to do it no matter where
            // in the ui the action is triggered from.  It looks for the event with the name that matches
            // "component_EventName", where the Event name is the component's Default Event.

            if (_host.GetService(typeof(IEventBindingService)) is IEventBindingService)
            {
                CreateDefaultEventHandler(component);
            }
            else
            {
                // Without an event binding service, the end-user designer's script editor is used
                // instead of generated code-behind.
                CreateDefaultEventHandlerEud(component);
            }
        }

        public bool IsSectionExpanded(SectionSurface section)
        {
            // Delegates to the Section overload using the surface's section.
            return IsSectionExpanded(section.Section);
        }
        public bool IsSectionExpanded(Section section)
        {
            var title = GetSectionTitle(section);
            // A section with no title surface counts as expanded, so a missing title never hides a
            // section.
            return title == null || title.Expanded;
        }
        public SectionTitleSurface GetSectionTitle(Section section)
        {
            // Linear search; null when the section has no title in the cache.
            return
                DesignSurfaceItems.OfType<SectionTitleSurface>().FirstOrDefault(
                    b => b.Section == section);
        }

        public void InvalidateLayout()
        {
            // RecalcLayout runs first because RecalcScrollBars depends on the ScrollableArea it
            // sets; listeners of OnInvalidateLayout are told last.
            RecalcLayout();
            RecalcScrollBars();
            if (OnInvalidateLayout != null)
                OnInvalidateLayout(this, new EventArgs());
        }

        /// <summary>
        /// Repaints only the on-screen part of one item, for example at zoom 2 with ScrollPosition
        /// (0,-50) and bounds (10,10,100,20) the corners map to (20,-30) and (220,10), and the
        /// rectangle between them is clipped to DisplayRectangle.
        /// </summary>
        public void Invalidate(IDesignSurfaceItem surfaceItem)
        {
            // Passing null is rejected here before any coordinate math.
            if (surfaceItem == null)
                throw new ArgumentNullException("surfaceItem");

            var p1 = LocalToScreen(surfaceItem, new Point(0, 0));
            var p2 = LocalToScreen(surfaceItem, (Point)surfaceItem.Bounds.Size);

            var screenRect = Rectangle.Intersect(Rectangle.FromLTRB(p1.X, p1.Y, p2.X, p2.Y), DisplayRectangle);
            Invalidate(screenRect);
        }


        /// <summary>
        /// A control may have several views, one per section it crosses, so each view's rectangle
        /// is mapped through its own section surface and invalidated separately.
        /// </summary>
        public void Invalidate(IControlItem controlItem)
        {
            if (controlItem == null)
                throw new ArgumentNullException("controlItem");

            foreach (var view in GetControlViews(controlItem))
            {
                var bounds = view.Bounds;
                var p1 = LocalToScreen(view.Surface, bounds.Location);
                var p2 = LocalToScreen(view.Surface, bounds.Location + bounds.Size);
                var screenRect = Rectangle.Intersect(Rectangle.FromLTRB(p1.X, p1.Y, p2.X, p2.Y), DisplayRectangle);
                Invalidate(screenRect);
            }
        }

        /// <summary>
        /// Invalidates each item in turn; an empty sequence repaints nothing.
        /// </summary>
        public void Invalidate(IEnumerable<IControlItem> controlItems)
        {
            foreach (var controlItem in controlItems)
                Invalidate(controlItem);
        }

        /// <summary>
        /// The point is in this control's client pixels; it is mapped to the item under it and to
        /// that item's local coordinates.
        /// </summary>
        public HitTestInfo HitTest(Point screenPoint)
        {
            var result = HitTestInfo.Empty;
            IDesignSurfaceItem itemUnderCursor;
            var designerPoint = ScreenToLocal(screenPoint, out itemUnderCursor);

            // When no item contains the point the result stays HitTestInfo.Empty.
            if (itemUnderCursor != null)
            {
                var sectionSurface = itemUnderCursor as SectionSurface;
                if (sectionSurface != null)
                {
                    // Only section surfaces get a finer hit test, which can find a control inside
                    // them.
                    result = sectionSurface.GetHitTest(designerPoint);
                }
                // If the section found nothing, or the item is a title, the hit falls back to the
                // item itself.
                if (result.IsEmpty)
                    result = HitTestInfo.ForSurface(itemUnderCursor);
            }
            return result;
        }

        /// <summary>
        /// Value set by RecalcLayout; the scroll bars size themselves from it.
        /// </summary>
        protected override Size ScrollableArea
        {
            get { return _scrollableArea; }
        }

        /// <summary>
        /// Stacks the cached items top to bottom in designer pixels, starting at PaperEdgeDistance
        /// on both axes, each one the print width wide.
        /// </summary>
        private void RecalcLayout()
        {
            // Title height is the font height plus padding divided by zoom, so titles keep about
            // the same on-screen height at any zoom; with a 13-pixel font it is 19 at zoom 1 and
            // 10 at zoom 2 (drawn as 20 screen pixels).
            int defaultSectionHeight = (int)((Font.Height + 5) / Zoom) + 1;
            bool previousSectionIsExpanded = true;
            // The explicit interface cast reaches the IActiveReportItem.PrintWidth implementation,
            // which returns 0 without a report.
            var report = ((IActiveReportItem)this);

            // Inches to pixels, rounded up; 6.5 inches at 96 dpi gives 624.
            int printWidth = (int)Math.Ceiling(DesignerOptions.dpiX * report.PrintWidth);
            int totalHeight = 0;
            foreach (var item in DesignSurfaceItems)
            {
                if (item is SectionTitleSurface)
                {
                    int currentTitleHeight = defaultSectionHeight;
                    // The title's expanded flag decides the height of the section surface that
                    // follows it.
                    previousSectionIsExpanded = ((SectionTitleSurface)item).Expanded;
                    item.Bounds = new Rectangle(PaperEdgeDistance, PaperEdgeDistance + totalHeight, printWidth, currentTitleHeight);
                }
                else if (item is SectionSurface)
                {
                    int currentSectionHeight = 0;
                    // A section under a collapsed title gets zero height, which hides it while
                    // keeping its place in the list.
                    if (previousSectionIsExpanded)
                    {
                        // Section height is stored in inches; 2 inches at 96 dpi gives 192 pixels.
                        currentSectionHeight = (int)Math.Round(((SectionSurface)item).Section.Height * DesignerOptions.dpiY);
                    }
                    // Reset so that a section not preceded by a title is laid out expanded.
                    previousSectionIsExpanded = true;
                    item.Bounds = new Rectangle(PaperEdgeDistance, PaperEdgeDistance + totalHeight, printWidth, currentSectionHeight);
                }

                // Uses the height just assigned, so each item starts where the previous one ends.
                totalHeight += item.Bounds.Height;
            }

            // The paper covers exactly the stacked items; its height is the sum of all item
            // heights.
            _paperSheetArea = new Rectangle(PaperEdgeDistance, PaperEdgeDistance, printWidth, totalHeight);

            // The scroll area adds 32 designer pixels to the paper size and then scales by zoom; a
            // 624-pixel-wide paper at zoom 1.5 gives (624+32)*1.5 = 984.
            _scrollableArea = new Size(
                (int) ((_paperSheetArea.Width + 32)*Zoom),
                (int) ((_paperSheetArea.Height + 32)*Zoom));
        }

        /// <summary>
        /// Paints paper, then every item, then the decoration layer, then the paper border on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing is drawn while the designer tab is not active.
            if (_reportDesigner.DesignerTabActive == false)
            {
                return;
            }
            base.OnPaint(e);
            DrawPaper(e);

            // Without a report only the paper fill is drawn; the border is skipped as well.
            if (_report == null)
                return;

            var g = e.Graphics;

            foreach (var item in DesignSurfaceItems)
            {
                // The graphics state is saved per item so one item's clip and transform do not
                // leak into the next.
                var state = g.Save();
                // The item's bounds scaled by zoom and moved by the scroll position give its
                // on-screen rectangle.
                var rect = new RectangleF(item.Bounds.X * Zoom, item.Bounds.Y * Zoom,
                                          item.Bounds.Width * Zoom, item.Bounds.Height * Zoom);
                
                rect.Offset(ScrollPosition.X, ScrollPosition.Y);
                
                // The clip is narrowed to the visible area and to the region being repainted, so
                // an item cannot draw outside its own rectangle.
                rect.Intersect(DisplayRectangle);
                rect.Intersect(e.ClipRectangle);
                g.SetClip(rect);
                

                // The transform lets each item render in its own local designer coordinates: it
                // scales by zoom and moves the origin to the item's on-screen top-left.
                g.Transform = new Matrix(Zoom, 0, 0, Zoom, item.Bounds.Location.X*Zoom + ScrollPosition.X + DisplayRectangle.X,
                                         item.Bounds.Location.Y*Zoom + ScrollPosition.Y);

                item.Render(g);
                
                g.Restore(state);
            }

            // One shared decoration layer is drawn over all items in designer coordinates, so it
            // only needs zoom and scroll, not an item offset.
            if (_decorationLayer != null)
            {
                var state = e.Graphics.Save();
                g.Transform = new Matrix(Zoom, 0, 0, Zoom, ScrollPosition.X, ScrollPosition.Y);
                _decorationLayer.Render(g);
                g.Restore(state);
            }

            // The border is drawn without a transform, in screen pixels, so it stays one pixel
            // wide at any zoom.
            var paperRect = PaperRect;
            paperRect.Offset(ScrollPosition.X, ScrollPosition.Y);
            using (var pen = new Pen(PaperBorderColor, 1.0f))
            {
                e.Graphics.DrawRectangle(pen, paperRect);
            }
        }

        /// <summary>
        /// Zoomed paper rectangle without scroll, rounded outward; at zoom 1.5 a paper at (20,20)
        /// of size 624x300 becomes (30,30) of size 936x450.
        /// </summary>
        internal Rectangle PaperRect
        {
            get
            {
                return Rectangle.Ceiling(new RectangleF(
                    _paperSheetArea.X * Zoom, _paperSheetArea.Y * Zoom,
                    _paperSheetArea.Width * Zoom, _paperSheetArea.Height * Zoom));
            }
        }

        /// <summary>
        /// Fills only the visible part of the paper with white; the area outside keeps the back
        /// color.
        /// </summary>
        private void DrawPaper(PaintEventArgs e)
        {
            var paperRect = PaperRect;
            paperRect.Offset(ScrollPosition.X, ScrollPosition.Y);
            paperRect = Rectangle.Intersect(paperRect, DisplayRectangle);
            e.Graphics.FillRectangle(Brushes.White, paperRect);
        }
        #region Mouse support for End User Designer

        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message msg)
        {
            // LParam carries the cursor position as two signed 16-bit words, so negative values
            // are kept.
            var mousePosition = new Point(ReportComponentTray.SignedLOWORD(msg.LParam),ReportComponentTray.SignedHIWORD(msg.LParam));
            switch ((WindowMessage)msg.Msg)
            {
                case WindowMessage.CONTEXTMENU:
                    // WM_CONTEXTMENU sends -1,-1 when the menu is opened from the keyboard; the
                    // menu then opens at the primary selection instead of the cursor.
                    if (mousePosition.X < 0 && mousePosition.Y < 0)
                        mousePosition = GetPrimarySelectionScreenLocation();
                    // The section remembered at the last right-button press decides which menu is
                    // offered.
                    ShowContextMenu(mousePosition, _sectionWhereMouseDownOccurred);
                    break;

                case WindowMessage.RBUTTONDOWN:
                    // An open in-place text editor is closed before the right click changes the
                    // selection.
                    if (_reportDesigner != null && _reportDesigner.HasEditModeControl == true)
                        _reportDesigner.ExitEditMode();

                    // Right-clicking selects what is under the cursor, so the context menu that
                    // follows applies to it.
                    _sectionWhereMouseDownOccurred = PerformSelect(mousePosition);
                    break;
                default:
                    break;

            }
            try
            {
                // Exceptions from default message processing are written to debug output and not
                // rethrown, so they do not leave this handler.
                base.WndProc(ref msg);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }

        /// <summary>
        /// Returns a true screen point for a keyboard-opened menu: the selected control's top-left,
        /// the selected section's top-left, or the control's client origin when neither is
        /// selected.
        /// </summary>
        private Point GetPrimarySelectionScreenLocation()
        {
            var result = Point.Empty;
            var selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
            if (selectionService != null)
            {
                Section section;
                Point localPoint;
                if (selectionService.PrimarySelection is ARControl)
                {
                    var control = (ARControl)selectionService.PrimarySelection;
                    section = control.Parent as Section;
                    // The control's location is in report units; ReportToLocal turns it into the
                    // section surface's local pixels.
                    localPoint = GetSectionSurface(section).ReportToLocal(control.Location);
                }
                else
                {
                    section = selectionService.PrimarySelection as Section;
                    localPoint = Point.Empty;
                }
                if (section != null)
                {
                    // LocalToScreen gives client pixels, which PointToScreen below turns into
                    // desktop coordinates.
                    result = LocalToScreen(GetSectionSurface(section), localPoint);
                }
            }
            return PointToScreen(result);
        }


        /// <summary>
        /// Selects what lies under a client point and returns the section that was clicked, or null
        /// when a control or empty space was clicked or nothing was selected.
        /// </summary>
        private ISectionItem PerformSelect(Point mousePosition)
        {
            ISectionItem clickedSection = null;
            IReportItem selectedReportItem = null;
            var hitTestInfo = HitTest(mousePosition);
            // Disabled surfaces and pan mode leave the selection untouched.
            if (hitTestInfo.Surface is SurfaceItemBase && ((SurfaceItemBase)hitTestInfo.Surface).IsDisabled)
                return null;

            if (_reportDesigner != null && _reportDesigner.MouseMode == MouseMode.Pan)
                return null;

            if (hitTestInfo.ControlItem != null)
            {
                // A control that is already selected is not reselected, so a right click inside a
                // multi-selection keeps the whole group.
                if (!SelectionService.IsSelected(hitTestInfo.ControlItem))
                {
                    selectedReportItem = hitTestInfo.ControlItem;
                }
            }
            else if ((hitTestInfo.Surface is SectionSurface) || (hitTestInfo.Surface is SectionTitleSurface))
            {
                if (hitTestInfo.Surface is SectionSurface)
                    clickedSection = (SectionSurface)hitTestInfo.Surface;
                // A click on a title selects the section surface below it.
                if (hitTestInfo.Surface is SectionTitleSurface)
                    clickedSection = GetSectionSurface(((SectionTitleSurface)hitTestInfo.Surface).Section);
                selectedReportItem = clickedSection;
            }
            else
            {
                // A click outside any section selects this view, which stands for the report
                // itself.
                selectedReportItem = this;
            }

            if (selectedReportItem != null)
            {
                SelectionService.SetSelected(new[] { selectedReportItem });
            }

            return clickedSection;
        }

        /// <summary>
        /// The point is in desktop coordinates, as WM_CONTEXTMENU delivers it; it is turned into
        /// client pixels for hit-testing but passed unchanged to the menu service.
        /// </summary>
        private void ShowContextMenu(Point point, ISectionItem sectionSurface)
        {
            var clientPoint = PointToClient(point);
            var hitTestInfo = HitTest(clientPoint);

            var menuCommandService = _host.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
			var dsignerView = (_host.GetDesigner(_host.RootComponent) as ReportDesigner.ReportDesigner);
            // Without a menu command service or a report designer no menu is shown.
            if (menuCommandService == null || dsignerView == null)
            {
                return;
            }

            if ((hitTestInfo.Surface is SurfaceItemBase) && ((SurfaceItemBase)hitTestInfo.Surface).IsDisabled)
                return;

            // The designer is told the menu belongs to this view before any early return below.
            dsignerView.CurrentContextMenuControl = this;
            var executeDefaultProcessing = false;
            // Inherited sections get no context menu.
            if (sectionSurface != null && sectionSurface.IsInherited)
                return;

            var isSelected = false;
            if (sectionSurface != null)
            {
                isSelected = SelectionService.IsSelected(sectionSurface);
            }
            // isSelected can only be true for a non-null section, so sectionSurface is safe to use
            // inside this branch.
            if (isSelected)//to make sure that context menu is opened for selected items
            {
                if (EUDService != null)
                {
                    // The end-user designer hook may set the flag to true, which suppresses the
                    // built-in menu.
                    EUDService.OnContextMenuOpen(sectionSurface.ReportItem, ContextMenuTypes.Section, ref executeDefaultProcessing);
                }

                if (executeDefaultProcessing == false)
                {
                    try
                    {
                        menuCommandService.ShowContextMenu(ARMenuCommands.SelectedSectionMenu, point.X, point.Y);
                    }
                    catch (Exception)
                    {
                        // If the section menu cannot be shown, the standard container menu is
                        // tried instead.
                        menuCommandService.ShowContextMenu(System.Windows.Forms.Design.MenuCommands.ContainerMenu, point.X, point.Y);
                    }
                }
            }
            else
            {
                if (EUDService != null)
                {
                    if (_report != null)
                    {
                        // The hook is told whether the click was on empty report space or on a
                        // control.
                        if (hitTestInfo.ControlItem == null)
                        {
                            EUDService.OnContextMenuOpen(_report, ContextMenuTypes.Report, ref executeDefaultProcessing);
                        }
                        else
                        {
                            EUDService.OnContextMenuOpen(hitTestInfo.ControlItem.ReportItem, ContextMenuTypes.Control, ref executeDefaultProcessing);
                        }
                    }
                }

                if (executeDefaultProcessing == false)
                {
                    try
                    {
                        // When the report itself is selected the section menu is shown; otherwise
                        // the menu for the selected objects.
                        if (SelectionService.IsSelected(this))
                        {
                            menuCommandService.ShowContextMenu(ARMenuCommands.SelectedSectionMenu, point.X, point.Y);
                        }
                        else
                        {

                            menuCommandService.ShowContextMenu(ARMenuCommands.SelectedObjectMenu, point.X, point.Y);
                        }
                    }
                    catch (Exception)
                    {
                        // Fallback to the standard selection menu when the chosen menu cannot be
                        // shown.
                        menuCommandService.ShowContextMenu(System.Windows.Forms.Design.MenuCommands.SelectionMenu, point.X, point.Y);
                    }
                }
            }

        }

        #endregion
        #region Utils

        /// <summary>
        /// Binds the default event of every selected component, not just the given one, then opens
        /// code for the given component.
        /// </summary>
        private void CreateDefaultEventHandler(IComponent component)
        {
            // The selection is read once up front; all event assignments below share one
            // transaction.
            ICollection SelectedComponents = _selectionService.GetSelectedComponents();
            IEventBindingService eventBinding = _host.GetService(typeof(IEventBindingService)) as IEventBindingService;
            EventDescriptor defaultEventDescriptor = null;
            PropertyDescriptor eventProperty = null;
            string methodName = null;
            DesignerTransaction trans = null;
            try
            {
                foreach (object obj in SelectedComponents)
                {
                    if (obj is IComponent)
                    {
                        // get the default event (will be null if the component doesn't
                        // expose any events)

                        EventDescriptor ed = TypeDescriptor.GetDefaultEvent(obj);
                        eventProperty = null;
                        if (ed != null && eventBinding != null)
                        {
                            // get the property that corresponds to that event.
                            eventProperty = eventBinding.GetEventProperty(ed);
                        }
                        // if we got the event property, and it isn't read only,
                        // then set its value.

                        if (eventProperty != null && !eventProperty.IsReadOnly)
                        {
                            try
                            {
                                // The transaction is opened lazily at the first writable event
                                // property, so a selection with none opens no transaction.
                                if (trans == null)
                                {
                                    trans = _host.CreateTransaction(string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.DoDefaultActionTransAction, eventProperty.Name));
                                }
                            }
                            catch (CheckoutException cex)
                            {
                                // A cancelled checkout stops the whole operation; since the
                                // transaction is only created when none exists yet, the finally
                                // block has nothing to commit in that case.
                                if (cex == CheckoutException.Canceled)
                                {
                                    // User cancled the checkout, Cancel the tarnsaction 
                                    return;
                                }
                                throw;
                            }

                            bool useExisting = true;
                            // see if the event already has code associated
                            // with it by looking at the value of it in the property descriptor
                            methodName = eventProperty.GetValue(obj) as string;
                            // No handler yet, so a fresh unique method name is generated for this
                            // component and event.
                            if (methodName == null)
                            {
                                methodName = eventBinding.CreateUniqueMethodName(obj as IComponent, ed);
                            }
                            else
                            {
                                // An existing name that matches one of the compatible methods
                                // clears useExisting, so that handler is not written back.
                                foreach (string name in eventBinding.GetCompatibleMethods(ed))
                                {
                                    if (methodName.Equals(name))
                                    {
                                        useExisting = false;
                                        break;
                                    }
                                }
                            }

                            // The property is written when a new name was created or the existing
                            // name was not found among the compatible methods.
                            if (useExisting) eventProperty.SetValue(obj, methodName);

                            defaultEventDescriptor = ed;
                        }
                    }
                    // need to show the last default event code we saw. To do this we need
                    // to save away the method name for use after we call commit below.
                }
            }
            finally
            {
                // The finally block commits even if a later component throws, so assignments
                // already made are kept.
                if (trans != null)
                {
                    trans.Commit();
                }
            }

            // Code is shown only when at least one default event was bound; the descriptor is the
            // last one seen in the loop.
            if (methodName != null && defaultEventDescriptor != null)
            {
                eventBinding.ShowCode(component, defaultEventDescriptor);
            }
        }

        /// <summary>
        /// End-user designer path: switches to the script tab and moves the editor to the handler
        /// for the component's default event.
        /// </summary>
        private void CreateDefaultEventHandlerEud(IComponent component)
        {
            // With scripting turned off, a default action does nothing.
            if (EUDService.EnableScripting == false)
                return;

            var defaultEventDescriptor = TypeDescriptor.GetDefaultEvent(component);
            if (defaultEventDescriptor == null)
                return;

            // The handler name is the site name, or ActiveReportShortName for the report itself,
            // joined by an underscore to the event name; a component sited as textBox1 with a
            // default event named Click gives textBox1_Click.
            var methodName = (component is SectionReport ? ActiveReportShortName : component.Site.Name)
                + "_"
                + defaultEventDescriptor.Name;
            // If the default view is not a ReportDesignerMain, or it has no script editor, nothing
            // happens.
            var designerView = _reportDesigner.GetView(ViewTechnology.Default) as ReportDesignerMain;
            if (designerView == null)
                return;
            var scriptEditor = designerView.ScriptEditor;
            if (scriptEditor == null)
                return;
            designerView.SelectedDesignerTab = DesignerTab.Script;
            scriptEditor.Focus();
            scriptEditor.Navigate(methodName);
        }
        #endregion

        #region Coordinates conversion

        /// <summary>
        /// Scales by zoom and adds the scroll position, then rounds; at zoom 1.5 with
        /// ScrollPosition (0,-100), designer rect (10,200,40,20) becomes (15,200,60,30).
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
            // Same mapping as the Rectangle overload but without rounding.
            return new PointF(point.X * Zoom + ScrollPosition.X, point.Y * Zoom + ScrollPosition.Y);
        }

        /// <summary>
        /// Local to designer: adds the item's bounds origin; DesignerToLocal below subtracts it.
        /// </summary>
        public Point LocalToDesigner(IDesignSurfaceItem item, Point point)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            return point + (Size)item.Bounds.Location;

        }

        public Point DesignerToLocal(IDesignSurfaceItem item, Point point)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            return point - (Size)item.Bounds.Location;
        }

        /// <summary>
        /// Converts inches to device pixels with no paper edge offset or item offset added.
        /// </summary>
        [Obsolete("Does not work as expected because of section title")]
        public Point ReportToDesigner(PointF reportPoint)
        {
            return Point.Round(DesignerOptions.InchesToDevice(reportPoint));
        }
        /// <summary>
        /// Inches to designer X: scaled by dpiX, cut to an integer, then shifted by the paper edge;
        /// 1.5 inches at 96 dpi gives 144 plus PaperEdgeDistance.
        /// </summary>
        public int ReportToDesignerX(float reportPoint)
        {
            return (int)(DesignerOptions.dpiX * reportPoint) + PaperEdgeDistance;
        }

        /// <summary>
        /// Pixel size to inches with no offset; pairs with the Point overload below.
        /// </summary>
        public SizeF DesignerToReport(Size designerSize)
        {
            return DesignerOptions.DeviceToInches((SizeF)designerSize);
        }

        public PointF DesignerToReport(Point designerPoint)
        {
            return DesignerOptions.DeviceToInches((PointF)designerPoint);
        }

        /// <summary>
        /// Takes a local point in inches and returns the designer point in inches; the trip through
        /// whole pixels rounds, so 0.51 inch at 96 dpi becomes 49 pixels and comes back as about
        /// 0.5104 inch.
        /// </summary>
        public PointF LocalToDesigner(IDesignSurfaceItem item, PointF reportPoint)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            var designerPoint = Point.Round(DesignerOptions.InchesToDevice(reportPoint));
            return DesignerOptions.DeviceToInches((PointF)LocalToDesigner(item, designerPoint));
        }

        /// <summary>
        /// Local to screen in one step: both the point and the item origin are scaled by zoom, then
        /// the scroll position is added and the result rounded.
        /// </summary>
        public Point LocalToScreen(IDesignSurfaceItem item, Point point)
        {
            if (item == null)
                throw new ArgumentNullException("item");


            return Point.Round(new PointF(point.X * Zoom + ScrollPosition.X + item.Bounds.X * Zoom,
                                          point.Y * Zoom + ScrollPosition.Y + item.Bounds.Y * Zoom));
        }

        /// <summary>
        /// Inverse of LocalToScreen, with rounding from ScreenToDesigner.
        /// </summary>
        public Point ScreenToLocal(Point screenPoint, IDesignSurfaceItem surfaceItem)
        {
            if (surfaceItem == null)
                throw new ArgumentNullException("surfaceItem");

            return ScreenToDesigner(screenPoint) - (Size)surfaceItem.Bounds.Location;
        }

        /// <summary>
        /// Maps the two corners separately, so rounding may make width or height differ by a pixel
        /// from scaling the size directly.
        /// </summary>
        public Rectangle ScreenToLocal(Rectangle screenRectangle, IDesignSurfaceItem surfaceItem)
        {
            if (surfaceItem == null)
                throw new ArgumentNullException("surfaceItem");

            var topLeft = ScreenToLocal(screenRectangle.Location, surfaceItem);
            var bottomRight = ScreenToLocal(new Point(screenRectangle.Right, screenRectangle.Bottom), surfaceItem);
            return new Rectangle(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
        }


        /// <summary>
        /// Removes scroll, then divides by zoom; at zoom 2 with ScrollPosition (0,-40), screen
        /// (30,50) gives designer (15,45).
        /// </summary>
        public Point ScreenToDesigner(Point screenPoint)
        {
            Point p = screenPoint - (Size)ScrollPosition;
            return Point.Round(new PointF(p.X / Zoom, p.Y / Zoom));
        }

        /// <summary>
        /// A size has no position, so only zoom applies here.
        /// </summary>
        public Size ScreenToDesigner(Size screenSize)
        {
            return Size.Round(new SizeF(screenSize.Width / Zoom, screenSize.Height / Zoom));
        }
        public Rectangle ScreenToDesigner(Rectangle screenRectangle)
        {
            return new Rectangle(ScreenToDesigner(screenRectangle.Location), ScreenToDesigner(screenRectangle.Size));
        }
        /// <summary>
        /// Returns the point local to the first item, in list order, whose hit region contains it;
        /// with no such item the out value is null and the result is Point.Empty.
        /// </summary>
        public Point ScreenToLocal(Point screenPoint, out IDesignSurfaceItem surfaceItem)
        {
            var result = ScreenToDesigner(screenPoint);
            foreach (var item in DesignSurfaceItems)
            {
                if (IntersectionContainsPoint(item, result))
                {
                    result -= (Size)item.Bounds.Location;
                    surfaceItem = item;
                    return result;
                }
            }
            surfaceItem = null;
            return Point.Empty;
        }

        /// <summary>
        /// Hit regions differ from plain bounds where adornments of selected controls stick up
        /// above their section, over the title before it.
        /// </summary>
        private bool IntersectionContainsPoint(IDesignSurfaceItem surfaceItem, Point dscPoint)
        {
            if (surfaceItem is SectionTitleSurface)
            {
                // With no such adornment over this title, the plain bounds decide.
                if (!SelectedNegativeAdornmentBounds.Any(a => a.IntersectsWith(surfaceItem.Bounds)))
                {
                    if (surfaceItem.Bounds.Contains(dscPoint))
                    {
                        return true;
                    }
                }
                // Otherwise the title keeps only the points not covered by an adornment rectangle.
                if (surfaceItem.Bounds.Contains(dscPoint) && !SelectedNegativeAdornmentBounds.Any(a => a.Contains(dscPoint)))
                {
                    return true;
                }
            }
            else if (surfaceItem is SectionSurface)
            {
                // The title is taken as the item just before the section; UpdateCachedSurfaceItems
                // builds the list in title-then-section pairs, so this relies on that order.
                var titleSurface = DesignSurfaceItems[DesignSurfaceItems.IndexOf(surfaceItem) - 1];
                if (SelectedNegativeAdornmentBounds.Any(a => a.IntersectsWith(titleSurface.Bounds)))
                {
                    // The section grows upward to the bounding box of itself and the overlapped
                    // part of the title; with section (20,100,600,50) and adornment (50,90,10,10)
                    // inside the title, the region becomes (20,90,600,60), so (300,95) hits the
                    // section.
                    return SelectedNegativeAdornmentBounds.Any(a => RectangleF.Union(
                                                RectangleF.Intersect(a, titleSurface.Bounds),
                                                surfaceItem.Bounds).Contains(dscPoint));
                }
                return surfaceItem.Bounds.Contains(dscPoint);
            }

            return false;
        }
        #region негативные элементы

        /// <summary>
        /// Collects, on every access, the adornments of selected controls that reach above their
        /// section's top, converted to designer pixels.
        /// </summary>
        private List<RectangleF> SelectedNegativeAdornmentBounds
        {
            get
            {
                var rectangles = new List<RectangleF>();
                foreach (var selItem in SelectionService.SelectedItems)
                {
                    var control = selItem as IControlItem;
                    if (control != null)
                    {
                        var surface = GetSectionSurface(control.Section);
                        // Controls in collapsed sections are skipped, since their sections have no
                        // height to show adornments.
                        if (((SectionTitleSurface)DesignSurfaceItems[DesignSurfaceItems.IndexOf(surface) - 1]).Expanded)
                        {
                            var controlView = surface.GetControlView(control);
                            controlView.AdornmentBoundsCollection.ForEach(a =>
                                                                              {
                                                                                  // A negative top means the adornment starts above
                                                                                  // the section in section-local pixels; adding the
                                                                                  // section origin converts it to designer pixels.
                                                                                  if (a.Top < 0)
                                                                                  {
                                                                                      rectangles.Add(new RectangleF(surface.Bounds.Left + a.X,
                                                                                                                    surface.Bounds.Top + a.Y,
                                                                                                                    a.Width,
                                                                                                                    a.Height)
                                                                                          );
                                                                                  }
                                                                              });
                        }
                    }
                }
                return rectangles;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Built lazily and cached until ResetContainerSurface drops it; chooses a snapping surface
        /// from the grid and snap-line flags of the layout mode.
        /// </summary>
        internal IDesignSurface ContainerSurface
        {
            get
            {
                if (_containerSurface == null)
                {
                    IDesignSurface innerSurface;
                    // Only the two snapping flags are compared, so other bits of LayoutMode do not
                    // change the choice.
                    switch (DesignerOptions.LayoutMode & (LayoutMode.SnapGrid | LayoutMode.SnapLines))
                    {
                        case LayoutMode.SnapGrid:
                            innerSurface = GridSurface.FromGlobalSettings();
                            break;
                        case LayoutMode.SnapLines:
                            // Snap lines get the inverse zoom, 0.5 at zoom 2, which is why a zoom
                            // change drops the cached surface.
                            innerSurface = new SnapLineSurface(this, 1f / this.Zoom);
                            break;
                        case LayoutMode.SnapGrid | LayoutMode.SnapLines:
                            innerSurface = new SnapGridLinesSurface(this, 1f / this.Zoom);
                            break;
                        default:
                            // With neither flag set, a surface without snapping is used.
                            innerSurface = NullSurface.Instance;
                            break;
                    }
                    // Design-unit constraints wrap every choice of inner surface.
                    _containerSurface = new CommonSurfaceConstraints(innerSurface, DesignerOptions.DesignUnits);
                }
                return _containerSurface;
            }
        }

        /// <summary>
        /// Disposes the cached surface; the next read of ContainerSurface builds a new one.
        /// </summary>
        private void ResetContainerSurface()
        {
            if (_containerSurface != null)
            {
                _containerSurface.Dispose();
                _containerSurface = null;
            }
        }

        /// <summary>
        /// Every read goes through UpdateCachedSurfaceItems, so a null cache means stale and is
        /// rebuilt here.
        /// </summary>
        private IList<IDesignSurfaceItem> DesignSurfaceItems
        {
            get
            {
                UpdateCachedSurfaceItems();
                return _designSurfaceItems;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal SectionReport Report
        {
            // Moves the section added and removed handlers from the old report to the new one;
            // setting the same report again changes nothing.
            set
            {
                if (_report != value)
                {
                    if (_report != null)
                    {
                        // remove the event listener.
                        _report.SectionAdded -= new SectionEventHandler(report_SectionAdded);
                        _report.SectionRemoved -= new SectionEventHandler(report_SectionRemoved);
                    }

                    _report = value;

                    if (_report != null)
                    {
                        _report.SectionAdded += new SectionEventHandler(report_SectionAdded);
                        _report.SectionRemoved += new SectionEventHandler(report_SectionRemoved);
                    }
                }
            }
            get
            {
                return _report;
            }
        }

        internal IBehaviorsHost SectionEventsDispatch
        {
            get { return _sectionEventsDispatcher; }
        }

        internal EventsSink EventsSink
        {
            get { return _eventsSink; }
        }

        internal NudgeSelectionInterceptBehavior NudgeSelectionInterceptor
        {
            get { return _nudgeSelectionInterceptor; }
        }

        /// <summary>
        /// Builds the cache only when it is null: for each report section, a title surface followed
        /// by its section surface, in report order.
        /// </summary>
        internal void UpdateCachedSurfaceItems()
        {
            if (_designSurfaceItems != null)
                return;

            // The field is set before the layout pass below, so RecalcLayout's read of
            // DesignSurfaceItems returns early instead of rebuilding again.
            _designSurfaceItems = new List<IDesignSurfaceItem>();
            if (_report != null)
            {
                foreach (Section item in _report.Sections)
                {
                    var titleSurface = new SectionTitleSurface(this, item);
                    if (item is Detail)
                    {
                        // The detail title shows the data source icon unless an end-user designer
                        // service turns it off.
                        titleSurface.DisplayDataSourceIcon = EUDService == null || EUDService.ShowDataSourceIcon;
                    }

                    _designSurfaceItems.Add(titleSurface);

                    var surface = new SectionSurface(this, item);
                    _designSurfaceItems.Add(surface);
                }
            }

            // New items have no bounds yet, so layout and scroll bars are recomputed right away.
            InvalidateLayout();
        }

        /// <summary>
        /// Disposes every item that is IDisposable and marks the cache as stale.
        /// </summary>
        private void ClearCachedSurfaceItems()
        {
            if (_designSurfaceItems == null)
                return;
            foreach (var item in _designSurfaceItems)
            {
                var disposableItem = item as IDisposable;
                if (disposableItem != null)
                    disposableItem.Dispose();
            }
            _designSurfaceItems = null;
        }

        /// <summary>
        /// Rebuilds the cache after sections change while keeping which titles were collapsed; if a
        /// page header was collapsed before a group header is added, it is collapsed again
        /// afterwards.
        /// </summary>
        private void UpdateSectionSurfaces()
        {
            // With no cache yet there is nothing to preserve; the next read builds it.
            if (_designSurfaceItems == null)
                return;
            var collapsedSections = _designSurfaceItems.OfType<SectionTitleSurface>().Where(a => a.Expanded == false).Select(a => a.Section)
                .ToList();
            ClearCachedSurfaceItems();
            if (collapsedSections.Count > 0)
            {
                // Reading DesignSurfaceItems here builds the new cache before the titles are
                // collapsed again.
                foreach (var title in DesignSurfaceItems.OfType<SectionTitleSurface>().Where(a => collapsedSections.Contains(a.Section)))
                {
                    title.Expanded = false;
                }
            }
        }

        /// <summary>
        /// Section removal and addition both rebuild the section surfaces.
        /// </summary>
        private void report_SectionRemoved(object sender, GrapeCity.ActiveReports.SectionEventArgs e)
        {
            UpdateSectionSurfaces();
        }

        private void report_SectionAdded(object sender, GrapeCity.ActiveReports.SectionEventArgs e)
        {
            UpdateSectionSurfaces();
        }
        #region Overridden events
        /// <summary>
        /// A new control size changes how much of the scrollable area fits, so the scroll bars are
        /// updated.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RecalcScrollBars();
        }

        /// <summary>
        /// Mouse and key handlers call the base first, then the end-user designer service, then the
        /// behavior chain through the events sink.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (EUDService != null)
            {
                EUDService.OnCallMouseDown(this, e);
            }
            _eventsSink.OnMouseDown(e);
        }

        /// <summary>
        /// Capture changes go only to the end-user designer service, not to the behaviors.
        /// </summary>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);

            if (EUDService != null)
            {
                EUDService.OnCallMouseCaptureChanged(this, e);
            }

        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (EUDService != null)
            {
                EUDService.OnCallMouseUp(this, e);
            }
            _eventsSink.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (EUDService != null)
            {
                EUDService.OnCallMouseMove(this, e);
            }
            _eventsSink.OnMouseMove(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Ctrl with the wheel zooms instead of scrolling; each 120-unit notch is a step of
            // 0.1, so a delta of -240 passes -0.2 to UpdateZoom.
            var ctrl = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            if (ctrl)
            {
                _reportDesigner.UpdateZoom(((float)e.Delta / 120) * 0.1f);
            }
            else
            {
                base.OnMouseWheel(e);
            }
            // The end-user designer service is notified of the wheel whether it zoomed or
            // scrolled; the behaviors are not.
            if (EUDService != null)
            {
                EUDService.OnCallMouseWheel(this, e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (EUDService != null)
            {
                EUDService.OnCallKeyDown(this, e);
            }
            _eventsSink.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (EUDService != null)
            {
                EUDService.OnCallKeyUp(this, e);
            }
            _eventsSink.OnKeyUp(e);
        }

        /// <summary>
        /// Key presses, clicks, double-click mouse events and enter, hover and leave go only to the
        /// end-user designer service; OnDoubleClick alone also reaches the behaviors.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (EUDService != null)
            {
                EUDService.OnCallKeyPress(this, e);
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (EUDService != null)
            {
                EUDService.OnCallDoubleClick(this, e);
            }
            _eventsSink.OnDoubleClick(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (EUDService != null)
            {
                EUDService.OnCallClick(this, e);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (EUDService != null)
            {
                EUDService.OnCallMouseClick(this, e);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (EUDService != null)
            {
                EUDService.OnCallMouseDoubleClick(this, e);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (EUDService != null)
            {
                EUDService.OnCallMouseEnter(this, e);
            }
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            if (EUDService != null)
            {
                EUDService.OnCallMouseHover(this, e);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (EUDService != null)
            {
                EUDService.OnCallMouseLeave(this, e);
            }
        }

        /// <summary>
        /// Drag-and-drop events go only to the behaviors, not to the end-user designer service.
        /// </summary>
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

        #endregion

        #region IDecorationLayerSite Members

        /// <summary>
        /// The rectangle is in designer pixels; it grows by 2 on each side before conversion, so at
        /// zoom 2 the extra margin is 4 screen pixels.
        /// </summary>
        void IDecorationLayerSite.Invalidate(Rectangle rect)
        {
            rect.Inflate(2, 2);
            var screenRect = DesignerToScreen(rect);
            Invalidate(screenRect);
        }

        #endregion

        #region IDecorationLayerFactory Members


        /// <summary>
        /// Create a new decoration layer
        /// </summary>
        /// <returns>IDecorationLayer object</returns>
        public IDecorationLayer CreateDecorationLayer()
        {
            // All layers share one DecorationLayer created on first request; each caller gets its
            // own wrapper, tracked in _decorationLayers.
            if (_decorationLayer == null)
            {
                _decorationLayer = new DecorationLayer.DecorationLayer(this);
            }
            IDecorationLayer decorationLayer = new DecorationLayerWrapper(_decorationLayer);
            _decorationLayers.Add(decorationLayer);

            return decorationLayer;
        }

        public void RemoveDecorationLayer(IDecorationLayer decorationLayer)
        {
            // A wrapper that was not handed out by this view, or was already removed, is ignored.
            if (_decorationLayers.Contains(decorationLayer) == false)
            {
                return;
            }

            _decorationLayers.Remove(decorationLayer);
            decorationLayer.Dispose();

            // When the last wrapper is removed the shared layer is dropped, so OnPaint stops
            // drawing decorations.
            if (_decorationLayers.Count == 0)
            {
                _decorationLayer = null;
            }
        }

        #endregion

        /// <summary>
        /// Caches the host and its services and subscribes to selection and component-change
        /// events; Dispose removes the same handlers.
        /// </summary>
        private void SetDesignerHost(IDesignerHost value)
        {
            _host = value;

            _selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
            if (_selectionService != null)
            {
                _selectionService.SelectionChanged += new EventHandler(selectionService_SelectionChanged);
            }

            _componentChangeService =
                (IComponentChangeService) _host.GetService(typeof (IComponentChangeService));
            _componentChangeService.ComponentChanging +=
                new ComponentChangingEventHandler(componentChangeService_ComponentChanging);
            _componentChangeService.ComponentChanged +=
                new ComponentChangedEventHandler(componentChangeService_ComponentChanged);
            _componentChangeService.ComponentRename +=
                new ComponentRenameEventHandler(componentChangeService_ComponentRename);

            // The root component's designer drives tab state, mouse mode, zoom and commands for
            // this view.
            _reportDesigner = _host.GetDesigner(_host.RootComponent) as ReportDesigner.ReportDesigner;
			var uiService = _host.GetService(typeof(IUIService)) as IUIService;
			// The end-user designer service may be absent here; EUDService retries the lookup
			// later while it is null.
			_endUserDesignerService = _host.GetService(typeof(IARDesignerService)) as IARDesignerService;
        }


        protected override void Dispose(Boolean disposing)
        {
            // Runs only once and only when disposing managed state.
            if (disposing && !IsDisposed)
            {
                _parameterToChange = null;
                if (_report != null)
                {
                    _report.SectionAdded -= new SectionEventHandler(report_SectionAdded);
                    _report.SectionRemoved -= new SectionEventHandler(report_SectionRemoved);
                }

                _componentChangeService.ComponentChanging -=
                    new ComponentChangingEventHandler(componentChangeService_ComponentChanging);
                _componentChangeService.ComponentChanged -=
                    new ComponentChangedEventHandler(componentChangeService_ComponentChanged);
                _componentChangeService.ComponentRename -=
                    new ComponentRenameEventHandler(componentChangeService_ComponentRename);

                DesignerOptions.PropertyChanged -= OnGlobalPropertyChanged;

                if (_selectionService != null)
                {
                    _selectionService.SelectionChanged -= new EventHandler(selectionService_SelectionChanged);
                }

                ClearCachedSurfaceItems();

                // Counts down because disposing a child control removes it from Controls, which
                // would make a forward loop skip items.
                for (var i = Controls.Count; --i >= 0;)
                {
                    Controls[i].Dispose();
                }
                Controls.Clear();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Before a change, remembers a parameter being renamed and announces changes to properties
        /// derived from the one changing.
        /// </summary>
        private void componentChangeService_ComponentChanging(object sender, ComponentChangingEventArgs e)
        {
            if (e.Member == null) // can happen when a component is being removed from parent, e.g. undo
            {
                return;
            }

            // Cleared on every change so that only a rename immediately followed by its changed
            // event is checked for duplicates.
            _parameterToChange = null;
            if (_report != null && e.Component is Parameter)
            {
                if (e.Member.Name == "Name")
                {
                    _parameterToChange = (Parameter)e.Component;
                }
            }

            // Show backdrop properties for chart controls
            if (e.Component is ChartControl)
            {
                // For charts, a change to any of these members is also announced as a change to
                // Backdrop.
                switch (e.Member.Name)
                {
                    case "Style":
                    case "Color":
                    case "Gradient":
                    case "Color2":
                    case "Alpha":
                    case "ContextMenu":
                        var backdropDescription = TypeDescriptor.GetProperties(e.Component)["Backdrop"];
                        if (backdropDescription != null)
                            _componentChangeService.OnComponentChanging(e.Component, backdropDescription);
                        break;
                }
            }

            if (e.Component is ARControl)
            {
                switch (e.Member.Name)
                {
                    // A font change repaints the whole view and then, like the other style
                    // members, announces a change to Style.
                    case "Font":
                        Invalidate();
                        // drop to next:
                        goto case "BackColor";
                    case "BackColor":
                    case "ForeColor":
                    case "ClassName":
                    case "Alignment":
                    case "VerticalAlignment":
                    case "WordWrap":
                        var styleDescription = TypeDescriptor.GetProperties(e.Component)["Style"];
                        if (styleDescription != null)
                        {
                            _componentChangeService.OnComponentChanging(e.Component, styleDescription);
                        }
                        break;
                    // Location is announced as Left and Top, and Size as Height and Width, the
                    // separate properties that depend on it.
                    case "Location":
                        var leftDescription = TypeDescriptor.GetProperties(e.Component)["Left"];
                        var topDescription = TypeDescriptor.GetProperties(e.Component)["Top"];
                        if (leftDescription != null)
                        {
                            _componentChangeService.OnComponentChanging(e.Component, leftDescription);
                        }
                        if (topDescription != null)
                        {
                            _componentChangeService.OnComponentChanging(e.Component, topDescription);
                        }
                        break;
                    case "Size":
                        var heightDescription = TypeDescriptor.GetProperties(e.Component)["Height"];
                        var widthDescription = TypeDescriptor.GetProperties(e.Component)["Width"];
                        if (heightDescription != null)
                        {
                            _componentChangeService.OnComponentChanging(e.Component, heightDescription);
                        }
                        if (widthDescription != null)
                        {
                            _componentChangeService.OnComponentChanging(e.Component, widthDescription);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Changes to a section's back color, columns or controls repaint just that section's
        /// surface.
        /// </summary>
        private void PerformRedrawOnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e.Component is Section)
            {
                if (e.Member != null)
                    switch (e.Member.Name)
                    {
                        case "BackColor":
                        case "ColumnSpacing":
                        case "ColumnCount":
                        case "Controls":
                            var section = (Section)e.Component;
                            foreach (var item in DesignSurfaceItems.OfType<SectionSurface>().Where(c => c.Section == section))
                            {
                                Invalidate(item);
                            }
                            break;
                    }
            }
        }
        /// <summary>
        /// After a change, redraws, checks parameter names, lets the end-user designer service veto
        /// layout changes and reverts rejected ones.
        /// </summary>
        private void componentChangeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            var event_ = e;
            // The redraw runs before the null-member and no-report checks, so it happens even when
            // the rest is skipped.
            PerformRedrawOnComponentChanged(sender, event_);

            if (event_.Member == null || this._report == null)
            {
                return;
            }


            #region check Parameter name uniqness
            if (_parameterToChange == event_.Component)
            {
                foreach (Parameter parameter in _report.Parameters)
                {
                    // Keys are compared ignoring case, so Region and region collide; the renamed
                    // parameter gets its old key back before the exception is thrown.
                    if (string.Equals(parameter.Key, _parameterToChange.Key, StringComparison.InvariantCultureIgnoreCase)
                        && !ReferenceEquals(parameter, _parameterToChange))
                    {
                        _parameterToChange.Key = event_.OldValue.ToString();
                        throw new Exception(
                            String.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorDuplicateName, parameter.Key));
                    }
                }
            }
            #endregion

            var allowChange = true;
            var designerService = EUDService;

            if (event_.Component is SectionReport)
            {
                switch (event_.Member.Name)
                {
                    case "PageSettings":
                        // Page settings can change the paper, so the layout is recomputed.
                        InvalidateLayout();
                        break;
                    case "MasterReport":
                        _reportDesigner.RefreshDesigner();
                        break;
                    case "PrintWidth":
                        // The service may clear allowChange to reject the new print width.
                        if (designerService != null)
                        {
                            designerService.OnLayoutChanging(LayoutChangeType.ReportSize, SelectionType.Report, null,
                                                             event_.NewValue, event_.OldValue,
                                                             null, null, ref allowChange);
                        }

                        if (allowChange)
                        {
                            // An accepted width sets the horizontal ruler's range to the new width
                            // and then recomputes layout.
                            var designerView = (ReportDesignerView)Parent;
                            designerView.HorizontalRuler.SuspendLayout();
                            designerView.HorizontalRuler.Range = (float)event_.NewValue;
                            designerView.HorizontalRuler.ResumeLayout(true);
                            designerView.HorizontalRuler.Invalidate();
                            if (designerService != null)
                            {
                                designerService.OnLayoutChanged(LayoutChangeType.ReportSize);
                            }
                            InvalidateLayout();

                        }
                        else
                        {
                            ((SectionReport)event_.Component).PrintWidth = Convert.ToSingle(event_.OldValue);
                        }
                        break;
                }
            }
            else if (event_.Component is Section)
            {
                var section = (Section)event_.Component;
                switch (event_.Member.Name)
                {
                    case "Height":
                        // The service is asked only when the old and new heights differ as text.
                        if (designerService != null && event_.OldValue.ToString() != event_.NewValue.ToString())
                        {
                            designerService.OnLayoutChanging(LayoutChangeType.SectionSize,
                                                              SelectionType.Section, section.Name,
                                                              event_.NewValue,
                                                              event_.OldValue,
                                                              null, null, ref allowChange);
                        }
                        if (allowChange)
                        {
                            var indexOfSection = _report.Sections.IndexOf(section);
                            // A section not found in the report is passed as index 0.
                            SectionSizeChanged(indexOfSection < 0 ? 0 : indexOfSection);
                            if (designerService != null)
                            {
                                designerService.OnLayoutChanged(LayoutChangeType.SectionSize);
                            }
                        }
                        else
                        {
                            // A rejected height is set back to its old value; layout is recomputed
                            // in both cases.
                            section.Height = Convert.ToSingle(event_.OldValue);
                        }
                        InvalidateLayout();
                        break;
                    case "Name":
                        // A renamed section only needs its title redrawn.
                        UpdateSectionTitle(section);
                        break;
                }
            }

            else if (event_.Component is ARControl)
            {
                if (event_.Component is ChartControl)
                {
                    // Show backdrop properties for chart controls
                    switch (event_.Member.Name)
                    {
                        case "Style":
                        case "Color":
                        case "Gradient":
                        case "Color2":
                        case "Alpha":
                        case "ContextMenu":
                            var backdropDescription = TypeDescriptor.GetProperties(event_.Component)["Backdrop"];
                            if (backdropDescription != null)
                                _componentChangeService.OnComponentChanged(event_.Component, backdropDescription, null, null);
                            break;
                    }
                }
				// Shared handling for layout members: asks the service, then reports the applied
				// change or calls the given action with the old value to revert it; without a
				// service, allowChange stays true and nothing is reverted.
				var _onApply = new PropertyChanged((oldValueAction, layoutChange) =>
				{

					var control = event_.Component as ARControl;

					if (designerService != null)
					{


						designerService.OnLayoutChanging(layoutChange, SelectionType.Control, control.Name,
														 event_.NewValue, event_.OldValue,
														 null, null, ref allowChange);
					}

					if (allowChange)
					{
						if (designerService != null)
						{
							designerService.OnLayoutChanged(layoutChange);
						}
					}
					else
					{
						oldValueAction(event_.OldValue);
					}
				});
              
                switch (event_.Member.Name)
                {
                    case "BackColor":
                    case "ForeColor":
                    case "ClassName":
                    case "Font":
                    case "Alignment":
                    case "VerticalAlignment":
                    case "WordWrap":
                        // Style-related members announce Style as changed, and the descriptors are
                        // refreshed so property views re-read the component.
                        var styleDescription = TypeDescriptor.GetProperties(event_.Component)["Style"];
                        if (styleDescription != null)
                            _componentChangeService.OnComponentChanged(event_.Component, styleDescription, null, null);
                        TypeDescriptor.Refresh(event_.Component);
                        break;
                    case "Size":
                        // Without both values there is nothing to compare or revert, and the
                        // method returns without the final repaint.
                        if (event_.OldValue == null || event_.NewValue == null)
                            return;
						_onApply(oldValue => ((ARControl)event_.Component).Size = (SizeF)event_.OldValue, LayoutChangeType.ControlSize);
                        break;
                    case "Location":
                        if (event_.OldValue == null || event_.NewValue == null)
                            return;
						_onApply(oldValue => ((ARControl)event_.Component).Location = (PointF)event_.OldValue, LayoutChangeType.ControlMove);
                        break;
                    case "Bounds":
                        if (event_.OldValue == null || event_.NewValue == null)
                            return;
                        LayoutChangeType rectLct;
                        var oldRect = ((RectangleF)event_.OldValue);
                        var newRect = ((RectangleF)event_.NewValue);
                        // If the top-left stayed within 0.000001 the change counts as a resize,
                        // otherwise as a move; old (1,1,2,2) to new (1,1,3,2) is a resize.
                        if (Math.Abs(oldRect.Location.X - newRect.Location.X) < 0.000001f &&
                            Math.Abs(oldRect.Location.Y - newRect.Location.Y) < 0.000001f)
                            rectLct = LayoutChangeType.ControlSize;
                        else
                            rectLct = LayoutChangeType.ControlMove;
						_onApply(oldValue => ((ARControl)event_.Component).Bounds = (RectangleF)event_.OldValue, rectLct);
                        break;
                    // Line end points and cross-section start and end points are reported as moves
                    // and reverted one property at a time.
                    case "X1":
						_onApply(oldValue => ((Line)event_.Component).X1 = (float)oldValue, LayoutChangeType.ControlMove);
                        break;
                    case "X2":
						_onApply(oldValue => ((Line)event_.Component).X2 = (float)oldValue, LayoutChangeType.ControlMove);
                        break;
                    case "Y1":
						_onApply(oldValue => ((Line)event_.Component).Y1 = (float)oldValue, LayoutChangeType.ControlMove);
                        break;
                    case "Y2":
						_onApply(oldValue => ((Line)event_.Component).Y2 = (float)oldValue, LayoutChangeType.ControlMove);
                        break;
                    case "Start":
						_onApply(oldValue => ((CrossSectionControl)event_.Component).Start = (PointF)oldValue, LayoutChangeType.ControlMove);
                        break;
                    case "End":
						_onApply(oldValue => ((CrossSectionControl)event_.Component).End = (PointF)oldValue, LayoutChangeType.ControlMove);
                        break;
                    default:
                        break;
                }
                // Any control change repaints the whole view.
                Invalidate();
            }
        }

        private void componentChangeService_ComponentRename(object sender, ComponentRenameEventArgs e)
        {
            if (e.Component is Section)
            {
                UpdateSectionTitle(e.Component as Section);
            }
        }

        /// <summary>
        /// Selection marks are drawn by the surfaces, so a new selection repaints everything.
        /// </summary>
        private void selectionService_SelectionChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        internal IARDesignerService EUDService
        {
            get
            {
                // The lookup is repeated on every read while the service is missing, so a service
                // added to the host later is still found.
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


		internal void SectionSizeChanged(int sectionIndex)
        {
            // Repaints and moves both rulers to the negated scroll position so they line up with
            // the content; the parent must be a ReportDesignerView.
            Invalidate();
            var designerView = (ReportDesignerView)Parent;
            designerView.VerticalRuler.SuspendLayout();
            designerView.VerticalRuler.ScrollPos = -ScrollPosition.Y;
            designerView.VerticalRuler.ResumeLayout(true);
            designerView.VerticalRuler.Invalidate();

            designerView.HorizontalRuler.SuspendLayout();
            designerView.HorizontalRuler.ScrollPos = -ScrollPosition.X;
            designerView.HorizontalRuler.ResumeLayout(true);
            designerView.HorizontalRuler.Invalidate();

        }

        #region Control handle

        /// <summary>
        /// Repaints the title surface of the given section, if it has one.
        /// </summary>
        internal void UpdateSectionTitle(Section section)
        {
            for (var i = 0; i < DesignSurfaceItems.Count; i++)
            {
                if (!(DesignSurfaceItems[i] is SectionTitleSurface))
                {
                    continue;
                }

                if (((SectionTitleSurface)DesignSurfaceItems[i]).Section != section)
                {
                    continue;
                }

                Invalidate(DesignSurfaceItems[i]);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The designer's command processor sees keys first; a key it handles is consumed and
            // goes no further.
            if (_reportDesigner.CommandProcessor.ProcessCmdKey(keyData))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion


        #region Diagnostic
        /// <summary>
        /// Calls to this method are removed at compile time unless the DEBUG1 symbol is defined.
        /// </summary>
        [Conditional("DEBUG1")]
        private static void ShowDebugMessage(string msg)
        {
            MessageBox.Show(msg);
        }

        #endregion


        internal EventsSink EventsSinkForTests
        {
            get
            {
                return _eventsSink;
            }
        }

        float IActiveReportItem.PrintWidth
        {
            get
            {
                // Without a report the print width is 0, which RecalcLayout turns into a
                // zero-width paper.
                return _report != null ? _report.PrintWidth : 0;
            }
        }

        IList<ISectionItem> IActiveReportItem.Sections
        {
            get {
                // Without a report, or with no sections, an empty array is returned.
                if (_report == null || _report.Sections.Count == 0)
                    return new ISectionItem[0];

                var sections = new List<ISectionItem>(_report.Sections.Count);
                // Collects, in layout order, every item that implements ISectionItem and returns
                // them as a read-only list.
                foreach (var surfaceItem in this.Items)
                {
                    var sectionItem = surfaceItem as ISectionItem;

                    if (sectionItem != null)
                        sections.Add(sectionItem);
                }

                return sections.AsReadOnly();
            }
        }

        void IActiveReportItem.UpdateWidth(float oldWidth)
        {
            // Sets the report's print width to the given old width through BehaviorsImpl; does
            // nothing without a report.
            if(_report == null) return;
            BehaviorsImpl.SetProperty(_report, "PrintWidth", oldWidth);
        }

        SectionReport IReportItem<SectionReport>.ReportItem { get { return _report; } }
        IComponent IReportItem.ReportItem { get { return this._report; } }

        internal IEnumerable<IControlItemView> GetControlViews(IControlItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // One view per section surface the control spans, taken from each surface.
            return GetSectionViews(item).Select(v => v.GetControlView(item));
        }
        /// <summary>
        /// A cross-section control gets one view per section from the given surface through its
        /// complementary section; any other control gets the surface's own view.
        /// </summary>
        internal IEnumerable<IControlItemView> CreateControlViews(IControlItem controlItem, SectionSurface surface)
        {
            if (controlItem == null)
                throw new ArgumentNullException("controlItem");
            if (surface == null)
                throw new ArgumentNullException("surface");
            var cs = controlItem as CrossSectionControlItem;
            if (cs != null)
            {
                var end = surface.GetComplementarySection();
                var sections = new List<SectionSurface>(GetSectionsBetween(surface, end));
                for (var i = 0; i < sections.Count; ++i)
                {
                    // The first section gets First, the last gets Last and those in between get
                    // Middle; with two sections they are First and Last, and with one section just
                    // First.
                    var part = i == 0
                                   ? CrossControlViewPart.First
                                   : (i < sections.Count - 1)
                                         ? CrossControlViewPart.Middle
                                         : CrossControlViewPart.Last;
                    // Cross-section items that are neither boxes nor lines yield no view.
                    if (cs is CrossSectionBoxControlItem)
                        yield return new CrossSectionBoxView(sections[i], controlItem, part);
                    else if (cs is CrossSectionLineControlItem)
                        yield return new CrossSectionLineView(sections[i], controlItem, part);
                }
            }
            else
            {
                yield return surface.GetControlView(controlItem);
            }
        }
        internal IEnumerable<SectionSurface> GetSectionViews(IControlItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            var surface = GetSectionSurface(item.Section);
            // If the control's section has no surface, nothing is yielded.
            if (surface == null)
                yield break;

            var ics = item as CrossSectionControlItem;
            if (ics != null)
            {
                // A cross-section control spans every section from its starting surface through
                // its ending surface.
                foreach (var sectionSurface in GetSectionsBetween(ics.StartingSurface, ics.EndingSurface))
                {
                    yield return sectionSurface;
                }
            }
            else
            {
                yield return surface;
            }
        }
        /// <summary>
        /// Yields section surfaces in layout order from start through end, inclusive; if end is not
        /// reached, it runs to the last section, and if start is absent it yields nothing.
        /// </summary>
        private IEnumerable<SectionSurface> GetSectionsBetween(SectionSurface start, SectionSurface end)
        {
            foreach (var surface in Items.OfType<SectionSurface>().SkipWhile(a => a != start))
            {
                yield return surface;
                if (surface == end)
                    break;
            }
        }
    }
}
