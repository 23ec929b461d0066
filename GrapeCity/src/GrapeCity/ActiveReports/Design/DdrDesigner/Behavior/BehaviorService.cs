/*
 * Provides the overlay layer of the report design surface. BehaviorService owns an ordered
 * collection of adorners, each holding glyphs, plus a stack of behaviors and a transparent child
 * control, AdornerWindow2, laid over the owning report designer. The window paints the glyphs of
 * every adorner. It hit-tests mouse positions against them to pick a glyph and a cursor, then
 * routes mouse, key and drag-drop messages to that glyph's behavior and to the size/move behaviour
 * of the constraints service. GlyphTrackingInfo carries one press through a drag or resize to
 * release, and DragDropTracker does the same for external drags. The outer class keeps the default
 * adorner's glyph order in step with the component tree and shifts sibling items when one is
 * resized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Keys = System.Windows.Forms.Keys;
using Rectangle = System.Drawing.Rectangle;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageReportModelBody = GrapeCity.ActiveReports.PageReportModel.Body;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    /// <summary>ActiveReports behavior service.</summary>
    public sealed class BehaviorService : IDisposable
    {
        /// <summary>
        /// Adorners that are painted and hit-tested. A lower index is painted later and tested
        /// earlier, so index 0 is on top.
        /// </summary>
        private readonly BehaviorServiceAdornerCollection _adorners;
        /// <summary>
        /// Graphics for the adorner window, created on first use by AdornerWindowGraphics, reused
        /// after that and disposed in Dispose.
        /// </summary>
        private Graphics graphics;

        /// <summary>
        /// Set while PaintGlyphsOnTop draws, so a nested call made during that paint returns at
        /// once.
        /// </summary>
        private bool repaintingGuard;

        #region Declarations
        private bool _isDisposed;
        /// <summary>
        /// Fetched lazily by GetTrackSelectionService. It stays null when there is no provider or
        /// the service is not registered.
        /// </summary>
        private ITrackSelectionService _trackSelection;

        private readonly IServiceProvider _serviceProvider;
        private CoreUIService coreUIService;
        private IMasterContentService _masterContentService;
        private IToolboxService _toolboxService;
        private ICoreSelectionTrackService selectionService;
        private DataObjectNavigatorService2 _dataObjectService;
        private AdornerWindow2 _adornerWindow;
        private readonly BehaviorStack _behaviourStack;
        private DesignerActionUIService _designerActionService;
        private ConversionService _conversionService;
        /// <summary>
        /// The behavior last pushed with PushCaptureBehavior. PopBehavior clears it when that
        /// behavior comes off the stack.
        /// </summary>
        private Behavior _captureBehavior;
        /// <summary>
        /// Adorner that holds the glyphs of report items. AddToDefaultAdorner keeps its order as
        /// the stacking order, so a lower index is drawn above a higher one.
        /// </summary>
        private Adorner _defaultAdorner;
        #endregion

        #region Initilization
        /// <summary>
        /// Services are cached before AdornerWindow2 is created, because the window's painting and
        /// input handlers read them back through this instance. AdornerWindow2 throws
        /// ArgumentNullException for a null owner, so construction fails in that case.
        /// </summary>
        internal BehaviorService(IServiceProvider serviceProvider, ReportDefinitionDesigner owner)
        {
            _serviceProvider = serviceProvider;
            _adorners = new BehaviorServiceAdornerCollection();
            _defaultAdorner = new Adorner(this);
            // The default adorner is the first entry, at index 0, until other adorners are
            // inserted.
            _adorners.Add(_defaultAdorner);
            _behaviourStack = new BehaviorStack();
            CacheCommonServices();
            _adornerWindow = new AdornerWindow2(this, owner);
        }
        #endregion

        #region Properties
        /// <summary>
        /// A copy taken at call time. Callers can iterate it while painting removes empty adorners
        /// from the live collection.
        /// </summary>
        internal List<Adorner> ReadOnlyAdorners => _adorners.Cast<Adorner>().ToList();

        /// <summary>Represents a collection of Adorners used by the Behavior service.</summary>
        public BehaviorServiceAdornerCollection Adorners => _adorners;

        /// <summary>AdornerWindowGraphics objects provide access to the AdornerWindow drawing surface.</summary>
        public Graphics AdornerWindowGraphics
        {
            get
            {
                // The Graphics is created once. Each read replaces its clip with the sections
                // panel's client area in window coordinates, which discards any clip a previous
                // caller set.
                if (graphics == null) { graphics = _adornerWindow.CreateGraphics(); }

                graphics.SetClip(_adornerWindow.GetOwnerClient());
                return graphics;
            }
        }

        /// <summary>Translates a screen point to the AdornerWindow layer.</summary>
        /// <returns>The translated point.</returns>
        /// <param name="point">The point to translate.</param>
        public Point AdornerWindowPointToScreen(Point point) => _adornerWindow.PointToScreen(point);

        /// <summary>Translates the location of the AdornerWindow control to screen coordinates.</summary>
        /// <returns>The translated point.</returns>
        public Point AdornerWindowToScreen() => _adornerWindow.ToScreen();

        /// <summary>Translates the bounding rectangle of a control to the AdornerWindow.</summary>
        /// <returns>The translated rectangle.</returns>
        /// <param name="control">The control to translate.</param>
        public Rectangle ControlRectInAdornerWindow(Control control) => _adornerWindow.ControlRect(control);

        /// <summary>Translates the location of a control to the AdornerWindow.</summary>
        /// <returns>The translated point.</returns>
        /// <param name="control">The control to translate.</param>
        public Point ControlToAdornerWindow(Control control) => _adornerWindow.ControlLocation(control);

        /// <summary>Forces the invalidation of the entire AdornerWindow client area and immediately redraws the surface.</summary>
        public void Invalidate() => _adornerWindow.Invalidate(true);

        /// <summary>Invalidates the specified region of the AdornerWindow control and causes a paint message to be sent to the AdornerWindow.</summary>
        /// <param name="rect">A Rectangle structure that represents the region to invalidate.</param>
        public void Invalidate(Rectangle rect) => _adornerWindow.Invalidate(rect, true);

        /// <summary>Invalidates the specified region of the AdornerWindow.</summary>
        /// <param name="region">A Region Structure that represents the region to invalidate.</param>
        public void Invalidate(Region region) => _adornerWindow.Invalidate(region, true);

        /// <summary>Forces the AdornerWindow to immediately repaint any invalidated regions in its update region.</summary>
        public void Update() => _adornerWindow.Update();

        /// <summary>Maps the specified point = and size structure from the coordinate space of a child window to the AdornerWindow.</summary>
        /// <returns>The translated point.</returns>
        /// <param name="handle">The window handle from which the coordinates are to be translated.</param>
        /// <param name="point">The point and size structure to be translated.</param>
        public Point MapAdornerWindowPoint(IntPtr handle, Point point) => _adornerWindow.MapWindowPoint(handle, point);

        /// <summary>Converts the specified screen point to a point in the AdornerWindow client coordinates.</summary>
        /// <returns>The translated point.</returns>
        /// <param name="point">The point to translate.</param>
        public Point ScreenToAdornerWindow(Point point) => _adornerWindow.ScreenToWindow(point);

        /// <summary>Gets the currently active behavior.</summary>
        public Behavior CurrentBehavior => _behaviourStack.Current;
        #endregion

        #region Behaviour
        /// <summary>Returns the Behavior (from the stack of Behaviors) that follows the given Behavior in the stack.</summary>
        /// <returns>The next behavior.</returns>
        /// <param name="behavior">The reference behavior.</param>
        public Behavior GetNextBehavior(Behavior behavior) => _behaviourStack.GetNext(behavior);

        /// <summary>Pops a given Behavior off of the Behavior stack.</summary>
        /// <returns>The detached behavior.</returns>
        /// <param name="behavior">The behavior to remove.</param>
        public Behavior PopBehavior(Behavior behavior)
        {
            // The stack decides what is popped. When the popped behavior is the one registered for
            // capture, the capture reference is dropped so later code no longer sees it as
            // capturing.
            Behavior poppedBehavior = _behaviourStack.Pop(behavior);
            if (poppedBehavior != null)
            {
                if (poppedBehavior == _captureBehavior) { _captureBehavior = null; }
            }
            return poppedBehavior;
        }

        /// <summary>Pushes a Behavior onto the Behavior stack.</summary>
        /// <param name="behavior">The behavior to push.</param>
        public void PushBehavior(Behavior behavior)
        {
            _behaviourStack.Push(behavior);
        }

        /// <summary>
        /// Pushes a Behavior onto the Behavior stack, implicitly "capturing" the mouse for the new Behavior.
        /// </summary>
        /// <param name="behavior">The behavior to push.</param>
        public void PushCaptureBehavior(Behavior behavior)
        {
            // Unlike PushBehavior, this also records the behavior for capture and replaces any
            // earlier capture behavior without popping it.
            _behaviourStack.Push(behavior);
            _captureBehavior = behavior;
        }
        #endregion

        /// <summary>
        /// Pan makes a left-button drag scroll the view instead of selecting or moving items. In
        /// other modes the middle button pans (see OnMouseDown).
        /// </summary>
        internal MouseMode MouseMode { get; set; }

        /// <summary>
        /// Reads the live keyboard state at the moment of the call, not the state carried by an
        /// event, so it reflects keys held when the handler runs.
        /// </summary>
        internal static bool IsControlPressed => (Control.ModifierKeys & Keys.Control) == Keys.Control;

        internal static bool IsShiftPressed => (Control.ModifierKeys & Keys.Shift) == Keys.Shift;

        /// <summary>
        /// While true, Paint fills the invalid area with the system control color and draws no
        /// glyphs or selection frames.
        /// </summary>
        internal bool RepaintingDisabled { get; set; }

        internal ToolboxItem CurrentToolboxItem
        {
            get
            {
                // Returns null when there is no service provider or no toolbox service, so callers
                // can treat "no tool selected" and "no toolbox" the same way.
                if (ServiceProvider == null || ToolboxService == null) { return null; }
                return ToolboxService.GetSelectedToolboxItem();
            }
        }

        internal ConversionService ConversionService => _conversionService;

        internal void SelectedToolboxItemUsed()
        {
            // Tells the toolbox that its selected item was consumed. It is called after a
            // successful add here and after a drop of toolbox data in DragDropTracker.Drop.
            ToolboxService.SelectedToolboxItemUsed();
        }

        /// <summary>
        /// Adds the selected toolbox item to the composite designer under the glyph and returns
        /// true on success. It returns false without side effects when no tool is selected or the
        /// glyph has no behavior or a TransparentBehavior. It also returns false when the designer
        /// is not composite, the resolver is missing, or the type is unknown or refused at that
        /// point. OnMouseUp calls it with an empty Size, so a click places an item of default size.
        /// </summary>
        internal bool CreateToolboxItem(Glyph glyph, Point location, Size size)
        {
            if (CurrentToolboxItem == null) { return false; }
            if (glyph == null || glyph.Behavior == null || glyph.Behavior.GetType() == typeof(TransparentBehavior))
            {
                return false;
            }

            if (!(glyph.ComponentDesigner is IReportItemCompositeDesigner parent) || glyph.Component == null)
            {
                return false;
            }

            if (!(GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) is ReportItemToolboxProvider2 resolver))
            {
                return false;
            }

            // A report item type matches only when both its full type name and its assembly's full
            // name equal those of the selected toolbox item.
            var reportItemType =
                resolver.GetReportItem(
                    item => item.Type.FullName == CurrentToolboxItem.TypeName && item.Type.Assembly.FullName == CurrentToolboxItem.AssemblyName.FullName);

            if (reportItemType == null || !parent.CanAccept(location, reportItemType))
            {
                return false;
            }

            DesignPoint dp = default(DesignPoint);

            // For items other than lines, a drag toward the top or left is normalized to a
            // positive size. For example, location (100,50) with size (-30,20) becomes location
            // (70,50) with size (30,20). Lines keep the sign because it encodes their direction.
            if (!reportItemType.Equals(typeof(Line)))
            {
                if (size.Width < 0)
                {
                    location.X += size.Width;
                    size.Width = -size.Width;
                }
                if (size.Height < 0)
                {
                    location.Y += size.Height;
                    size.Height = -size.Height;
                }
            }

            var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;

            // The location is made relative to the glyph's bounds before grid conversion. For a
            // glyph at (40,10), a point (100,50) becomes (60,40). An empty location leaves the
            // design point at its default value.
            if (!location.IsEmpty)
            {
                location = new Point(location.X - glyph.Bounds.Left, location.Y - glyph.Bounds.Top);
                dp = _conversionService.ToGridPoint(location);
            }

            var gridCoordinate = default(DesignSize);
            // An empty size leaves the default DesignSize, which is what a plain click from
            // OnMouseUp produces. A non-empty size is converted to grid units, and AjustSize
            // replaces zero sides.
            if (!size.IsEmpty)
            {
                gridCoordinate = AjustSize(_conversionService.ToGridSize(size));
            }

            // Shift while drawing a line snaps it to an axis by the larger magnitude. A 2in by
            // 0.5in drag becomes horizontal with zero height. On a tie the width is zeroed, so the
            // line becomes vertical.
            if (reportItemType.Equals(typeof(Line)) && IsShiftPressed)
            {
                if (Math.Abs(gridCoordinate.Width.ToTwips()) > Math.Abs(gridCoordinate.Height.ToTwips()))
                {
                    gridCoordinate = new DesignSize(gridCoordinate.Width, cultureService.ZeroLength);
                }
                else
                {
                    gridCoordinate = new DesignSize(cultureService.ZeroLength, gridCoordinate.Height);
                }
            }

            // Success is a non-null result from the composite designer's Add. Only then is the
            // toolbox item marked as used.
            bool added = parent.Add(reportItemType, dp, gridCoordinate) != null;

            if (added)
            {
                SelectedToolboxItemUsed();
            }
            return added;
        }

        /// <summary>
        /// A zero width or height, compared in its own unit, becomes 0.1in so a dragged-out item
        /// never has a zero side. Non-zero values pass unchanged, including negative ones kept for
        /// lines.
        /// </summary>
        private DesignSize AjustSize(DesignSize gridCoordinate)
        {
            var w = gridCoordinate.Width == new Length(0, gridCoordinate.Width.OriginalUnit) ? new Length("0.1in") : gridCoordinate.Width;
            var h = gridCoordinate.Height == new Length(0, gridCoordinate.Height.OriginalUnit) ? new Length("0.1in") : gridCoordinate.Height;
            return new DesignSize(w, h);
        }

        /// <summary>Provides data for the AdornerWindow object.</summary>
        internal class AdornerWindow2 : Control
        {
            #region Declarations
            /// <summary>
            /// One wheel notch in Windows delta units. PreProcessMouseWheel divides the delta by
            /// it, so each notch passes 1 or -1 to IncrementScale.
            /// </summary>
            private const float MouseWheelDelta = 120;
            private const float ScaleChangePerWheelDelta = 0.1f;
            /// <summary>
            /// Win32 message and window-style values used by WndProc and CreateParams.
            /// </summary>
            private const int WM_NCHITTEST = 0x0084;
            private const int WM_LBUTTONDOWN = 0x0201;
            private const int WS_CLIPSIBLINGS = 0x04000000;
            private const int WS_CLIPCHILDREN = 0x02000000;
            private const int WS_EX_TRANSPARENT = 0x00000020;
            /// <summary>
            /// The point of the previous pan step. UpdateScrollPosition scrolls by the difference
            /// from it and then overwrites it.
            /// </summary>
            private Point _lastMousePosition = Point.Empty;
            private IDesignerHost _designerHost;
            private ReportDefinitionDesigner _owner;
            /// <summary>
            /// The glyph under the last accepted press. It is cleared when each release ends and
            /// when a move or size drag ends. A modifier-click selection on release and toolbox
            /// creation happen only when the release hits this same glyph.
            /// </summary>
            private Glyph _lastClickedGlyph;
            /// <summary>
            /// The glyph that last got OnMouseEnter. OnMouseMove sends it OnMouseLeave only when a
            /// different glyph is hit.
            /// </summary>
            private Glyph _lastEnteredGlyph;
            private bool isDisposed;
            #endregion

            #region Initialization

            public AdornerWindow2(BehaviorService behaviorService, ReportDefinitionDesigner owner)
            {
                // Owner is required because CreateParams, painting and bounds all read it.
                if (owner == null)
                {
                    throw new ArgumentNullException(nameof(owner));
                }

                BehaviorService = behaviorService;
                _owner = owner;
                this.AllowDrop = true;
                // User paint with Opaque means the framework paints no background, so OnPaint
                // alone decides what appears. StandardClick and StandardDoubleClick keep click
                // events raised.
                SetStyle(
                    ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.StandardClick |
                    ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint, true);
                // Keeps this window sized to the owner through AdjustBounds. Dispose removes the
                // handler.
                _owner.SizeChanged += OnOwnerBoundsChanged;
                UpdateStyles();
                Text = "reportsAdornerWindow";
                Parent = owner;
                DoubleBuffered = true;
            }
            #endregion

            #region Properties

            /// <summary>
            /// Reads the cached host field rather than the DesignerHost property, so it stays false
            /// until DesignerHost has been read once. When true, positions are summed from control
            /// offsets instead of being mapped through window handles.
            /// </summary>
            private bool VsHosted => _designerHost?.GetService(typeof(IPackageService)) != null;

            protected override CreateParams CreateParams
            {
                get
                {
                    // Clip-siblings and clip-children are removed and the transparent extended
                    // style is added, so the window draws over the designer's child controls.
                    // Initial bounds copy the owner's, except during the early call made before
                    // the owner is set.
                    CreateParams cp = base.CreateParams;
                    cp.Style |= 0x10000;
                    cp.Style &= ~(WS_CLIPSIBLINGS | WS_CLIPCHILDREN);
                    cp.ExStyle |= WS_EX_TRANSPARENT;
                    // Mono's Control constructor reads CreateParams before this constructor has set the owner.
                    if (_owner == null)
                        return cp;
                    cp.X = _owner.Left;
                    cp.Y = _owner.Top;

                    cp.Width = _owner.Width;
                    cp.Height = _owner.Height;
                    return cp;
                }
            }
            #endregion

            #region Methods

            protected override void Dispose(bool disposing)
            {
                // Runs once. The managed branch detaches from the owner and drops references. The
                // finally block makes base.Dispose run even if detaching throws.
                if (!isDisposed)
                {
                    try
                    {
                        if (disposing)
                        {
                            _owner.SizeChanged -= OnOwnerBoundsChanged;
                            BehaviorService = null;
                            _owner = null;
                            this.AllowDrop = false;
                        }
                        isDisposed = true;
                    }
                    finally
                    {
                        base.Dispose(disposing);
                    }
                }
            }

            /// <summary>
            /// Treats Bounds.Location as a client point and converts it to screen coordinates.
            /// </summary>
            public Point ToScreen() => PointToScreen(Bounds.Location);

            public Rectangle ControlRect(Control control)
            {
                // A control with no parent yields an empty rectangle, so callers get nothing to
                // hit or paint.
                if (control == null || control.Parent == null) { return Rectangle.Empty; }
                // A parent with no window yet is placed by its locations: asking for its Handle makes
                // the window, which Mono makes at least 1x1, and a table's grid takes that size
                // change for a resize (its columns and rows shrank to their minimum).
                if (VsHosted || !control.Parent.IsHandleCreated)
                {
                    return new Rectangle(FindLocation(control), control.Size);
                }
                // Maps the control's location from its parent's client space into this window with
                // the native MapWindowPoints, then keeps the control's own size.
                return new Rectangle(MapWindowPoint(control.Parent.Handle, control.Location), control.Size);
            }

            /// <summary>
            /// Adds Left and Top of the control and of each ancestor that has a parent, so the
            /// top-level ancestor's own offset is left out. A control at (10,5) inside a panel at
            /// (20,30) on a form gives (30,35), relative to the form's client area.
            /// </summary>
            private static Point FindLocation(Control control)
            {
                var location = new Point();
                for (var c = control; c.Parent != null; c = c.Parent)
                    location.Offset(c.Left, c.Top);
                return location;
            }

            /// <summary>
            /// Outside VsHosted, the location goes to screen space through the parent and back into
            /// this window's client space. A control without a parent has its Location taken as a
            /// screen point.
            /// </summary>
            public Point ControlLocation(Control control)
            {
                if (VsHosted)
                {
                    return FindLocation(control);
                }

                var controlPoint = control.Parent != null ? control.Parent.PointToScreen(control.Location) : control.Location;
                return PointToClient(controlPoint);
            }

            public Point MapWindowPoint(IntPtr handle, Point point)
            {
                // Native mapping from the given window into this one. A null result, or a count
                // other than one, returns the input point unchanged.
                Point[] points = NativeMethods.MapWindowPoints(handle, Handle, new[] { point });

                if (points == null || points.Length != 1) { return point; }

                return points[0];
            }

            public Point ScreenToWindow(Point point) => PointToClient(point);

            protected override void OnPaint(PaintEventArgs pe)
            {
                // Nothing is drawn until a report is loaded. Because the style is opaque, whatever
                // was on screen stays in that area.
                if (_owner.PageReport == null || _owner.PageReport.Report == null) { return; }
                var clipRectangle = pe.ClipRectangle;
                if ((clipRectangle.Width == 0) || (clipRectangle.Height == 0)) { return; }
                // Glyphs are painted first, then parent-selection marks for the selected control
                // glyphs that Paint collected, so those marks sit on top.
                var SelectedGlyphs = Paint(pe.Graphics, clipRectangle);
                DrawSelectedControlGlyphs(SelectedGlyphs, pe.Graphics);
            }

            /// <summary>
            /// Each selected ControlBodyGlyph draws its parent selection with the window's
            /// Graphics.
            /// </summary>
            private void DrawSelectedControlGlyphs(GlyphCollection glyphs, Graphics g)
            {
                foreach (var glyph in glyphs.OfType<ControlBodyGlyph>())
                {
                    glyph.DoParentSelection(g);
                }
            }

            /// <summary>
            /// Root adorners are painted first over the whole client area. The others are painted
            /// after clipping to the sections panel client area. Adorners are visited from the last
            /// index to the first, so index 0 ends up on top. Returns an empty collection when there
            /// are no adorners or repainting is disabled.
            /// </summary>
            private GlyphCollection Paint(Graphics graphics, Rectangle clipRectangle)
            {
                var SelectedGlyphs = new GlyphCollection();
                // Disabled repainting still covers the invalid area with the control color, and it
                // returns no selected glyphs, so no selection marks follow.
                if (BehaviorService.RepaintingDisabled)
                {
                    graphics.FillRectangle(SystemBrushes.Control, clipRectangle);
                    return SelectedGlyphs;
                }
                if (BehaviorService.Adorners.Count == 0) { return SelectedGlyphs; }

                // Root adorners are drawn without the sections panel clip, so they can cover areas
                // outside that panel.
                foreach (var adorner in BehaviorService.Adorners.Cast<Adorner>().Where(ci => _owner.IsRootAdorner(ci)))
                {
                    SelectedGlyphs.AddRange(DrawGlyphs(graphics, adorner));
                }

                var ownerClient = GetOwnerClient();
                // The intersection keeps any narrower clip the paint event already had.
                graphics.SetClip(ownerClient, CombineMode.Intersect);
                // The count is checked again on each pass because empty adorners are removed
                // inside the loop, which shrinks the collection.
                for (var i = BehaviorService.Adorners.Count - 1; i >= 0 && BehaviorService.Adorners.Count > 0; i--)
                {
                    var clip = graphics.ClipBounds;
                    // Once clipping leaves nothing, every remaining iteration is skipped,
                    // including the removal of empty adorners.
                    if (clip.Width <= 0 || clip.Height <= 0) { continue; }
                    var adorner = BehaviorService.Adorners[i];
                    if (_owner.IsRootAdorner(adorner)) { continue; } // Root adorners have already been drawn
                    if (adorner == null || adorner.Glyphs.Count == 0)
                    {
                        // A non-root adorner that is null or has no glyphs is removed from the
                        // collection during painting.
                        if (BehaviorService.Adorners.Count > i) { BehaviorService.Adorners.RemoveAt(i); }
                        continue;
                    }
                    SelectedGlyphs.AddRange(DrawGlyphs(graphics, adorner));
                }
                return SelectedGlyphs;
            }

            /// <summary>
            /// A disabled adorner draws nothing and contributes no selected glyphs.
            /// </summary>
            private GlyphCollection DrawGlyphs(Graphics graphics, Adorner adorner)
            {
                if (adorner.Enabled)
                {
                    var r = new GlyphCollection();
                    DrawGlyphs(graphics, adorner, null, ref r);
                    return r;
                }
                return new GlyphCollection();
            }

            /// <summary>
            /// Same drawing with the selected-glyph list discarded. PaintGlyphsOnTop uses it to
            /// redraw only what lies above a glyph.
            /// </summary>
            internal void DrawGlyphs(Graphics graphics, Adorner adorner, Glyph stopAt)
            {
                var dummySelectedGlyphs = new GlyphCollection();
                DrawGlyphs(graphics, adorner, stopAt, ref dummySelectedGlyphs);
            }

            /// <summary>
            /// Works in two passes from high index to low, so index 0 is drawn last. The first pass
            /// removes glyphs whose component lost its site and collects selected control glyphs.
            /// The second pass paints each glyph in its own saved graphics state, and the selected
            /// glyphs are then painted again on top. With stopAt, only glyphs above it whose clip
            /// bounds touch its bounds are drawn.
            /// </summary>
            internal void DrawGlyphs(Graphics graphics, Adorner adorner, Glyph stopAt, ref GlyphCollection SelectedGlyphs)
            {
                // The float clip bounds are truncated to integers. An empty clip means no limit,
                // for both the first pass and the second pass.
                var clipRectangle = new Rectangle((int)graphics.ClipBounds.Left, (int)graphics.ClipBounds.Top, (int)graphics.ClipBounds.Width, (int)graphics.ClipBounds.Height);
                bool clipRectangleIsEmpty = clipRectangle.IsEmpty;
                if (!clipRectangleIsEmpty && stopAt != null)
                {
                    // When stopAt lies outside the current clip, nothing above it needs
                    // repainting.
                    if (!clipRectangle.IntersectsWith(stopAt.ClipBounds)) { return; }
                }
                if (adorner == null) { return; }
                // If stopAt is at index 3, indexes 2, 1 and 0 are visited. If stopAt is not in
                // this adorner, IndexOf gives -1 and the start of -2 draws nothing.
                var start = stopAt != null ? adorner.Glyphs.IndexOf(stopAt) - 1 : adorner.Glyphs.Count - 1;
                var bounds = stopAt?.Bounds ?? Rectangle.Empty;

                for (var i = start; i >= 0; i--)
                {
                    Glyph glyph = adorner.Glyphs[i];
                    if (clipRectangleIsEmpty || clipRectangle.IntersectsWith(glyph.Bounds))
                    {
                        if (stopAt != null)
                        {
                            Rectangle glyphsEdges = glyph.ClipBounds;
                            if (!glyphsEdges.IntersectsWith(bounds)) { continue; }
                        }

                        // Glyphs of components that are no longer sited are removed from the
                        // adorner. The loop stops once the adorner is empty.
                        if (glyph == null || glyph.Component != null && glyph.Component.Site == null)
                        {
                            if (adorner.Glyphs.Count > i) { adorner.Glyphs.RemoveAt(i); }
                            if (adorner.Glyphs.Count == 0) { break; }
                            continue;
                        }
                        if (SelectedGlyphs == null) { SelectedGlyphs = new GlyphCollection(); }
                        var controlGlyph = glyph as ControlBodyGlyph;
                        ReportComponentDesigner parentDesigner = null;
                        if (controlGlyph != null)
                        {
                            // Only a ControlBodyGlyph whose designer is a ReportComponentDesigner
                            // reporting IsComponentSelected joins the selected list.
                            if ((controlGlyph.ComponentDesigner as ReportComponentDesigner) is ReportComponentDesigner testDesigner)
                            {
                                parentDesigner = testDesigner;
                                if (parentDesigner.IsComponentSelected)
                                {
                                    SelectedGlyphs.Add(controlGlyph);
                                }
                            }
                        }
                    }
                }

                // The start index is computed again because the first pass may have removed glyphs
                // and shifted the indexes.
                start = stopAt != null ? adorner.Glyphs.IndexOf(stopAt) - 1 : adorner.Glyphs.Count - 1;
                // Clip per parent designer, stored as either a boxed Rectangle or a GraphicsPath,
                // so siblings in one call reuse one computation.
                var parentGraphics = new Dictionary<ReportComponentDesigner, object>();
                for (var i = start; i >= 0; i--)
                {
                    var glyph = adorner.Glyphs[i];
                    var cbound = glyph.ClipBounds;
                    // Visibility uses bounds that include borders or line width, so a thick border
                    // that extends past ClipBounds still gets repainted.
                    var displayBounds = GetActualGlyphBounds(glyph);
                    if (!graphics.ClipBounds.IsEmpty && !graphics.ClipBounds.IntersectsWith(displayBounds))
                    {
                        continue;
                    }
                    // Each glyph's clip changes are undone by Restore in the finally block, so
                    // they never reach the next glyph.
                    GraphicsState state = graphics.Save();
                    try
                    {
                        var gd = glyph is ControlBodyGlyph glyphGlyph ? glyphGlyph.ComponentDesigner as ReportComponentDesigner : null;

                        if (gd != null && gd.ControlGlyph == glyph) // The main glyph of a designer is clipped by its parent designer area
                        {
                            var gd1 = ReportDesignHelpers.GetParentDesigner(glyph);
                            var gd2 = gd1;
                            // A bound item is clipped by its section designer and is cached under
                            // that key. Other items use their parent designer as the key.
                            if (ReportDesignHelpers.IsBound(glyph, out var sectionDesigner))
                            {
                                gd2 = sectionDesigner;
                            }

                            GraphicsPath clipPath;
                            Rectangle? clippingEdges;
                            if (gd2 != null && parentGraphics.ContainsKey(gd2))
                            {
                                // Only one of the two casts succeeds, matching what was stored.
                                var p = parentGraphics[gd2];
                                clipPath = p as GraphicsPath;
                                clippingEdges = p as Rectangle?;
                            }
                            else
                            {
                                ReportDesignHelpers.GetParentClipPath(gd1, sectionDesigner, glyph, graphics, out clipPath, out clippingEdges);
                                if (gd2 != null) { parentGraphics.Add(gd2, clippingEdges.HasValue ? (object)clippingEdges : (object)clipPath); }
                            }
                            // A rectangle is preferred when GetParentClipPath produced one.
                            // Otherwise the path is used, and if both are null no extra clip is
                            // applied.
                            if (clippingEdges.HasValue) { graphics.SetClip(clippingEdges.Value, CombineMode.Intersect); }
                            else if (clipPath != null) { graphics.SetClip(clipPath, CombineMode.Intersect); }
                        }

                        if (stopAt != null)
                        {
                            // When repainting above a glyph, each glyph is limited to its own clip
                            // bounds as well.
                            graphics.SetClip(cbound, CombineMode.Intersect);
                        }
                        
                        // Glyphs that the master content service reports as protected are drawn
                        // greyed, except body and page header or footer glyphs. The glyph is
                        // painted into a bitmap the size of its clip bounds, which is then drawn
                        // disabled. The continue skips normal painting, and the finally block
                        // still restores the state.
                        if ((!(glyph.Component is PageReportModelBody) && !(glyph.Component is PageHeaderFooter)) && ReportDesignHelpers.IsGlyphProtected(BehaviorService.MasterContentService, glyph))
                        {
                            using (Bitmap bmp = new Bitmap(cbound.Width, cbound.Height))
                            {
                                using (Graphics g = Graphics.FromImage(bmp))
                                {
                                    // The translation makes the glyph's clip-bounds origin land on
                                    // the bitmap's top-left pixel.
                                    g.TranslateTransform(-cbound.Left, -cbound.Top);
                                    glyph.Paint(new PaintEventArgs(g, cbound));
                                    ControlPaint.DrawImageDisabled(graphics, bmp, cbound.Left, cbound.Top, ReportDesignHelpers.DefaultDisabledBackgroundColor);
                                }
                            }

                            continue;
                        }

                        var reportItem = glyph.Component as ReportItem;
                        var report = reportItem != null ? ReportDesignHelpers.GetReportFromServiceProvider(reportItem.Site) : null;
                        // The layer is found by name, ignoring case, in the report reached through
                        // the item's site. It is null for non-items or when no layer matches.
                        var layer = report?.Layers.FirstOrDefault(fn => string.Equals(fn.Name, reportItem.LayerName, StringComparison.InvariantCultureIgnoreCase));
                        if (ReportDesignHelpers.GetDesignerVisible(glyph))
                        {
                            // Layer transparency applies only to glyphs that allow it, are not
                            // selected, are not a FixedPage and sit on a layer with non-zero
                            // DesignerTransparency. Alpha is 1 minus transparency, floored at 0,
                            // so 0.3 gives 0.7 and 1.5 gives 0.
                            if (glyph.CanBeTransparent && !SelectedGlyphs.Contains(glyph) && !(reportItem is FixedPage) && layer != null && layer.DesignerTransparency != 0)
                            {
                                var alpha = Math.Max(0, 1.0f - layer.DesignerTransparency);

                                // An identity color matrix except that alpha is scaled by the
                                // computed factor.
                                ColorMatrix colorMatrix = new ColorMatrix(new float[][]{new float[]{1.0f, 0.0f, 0.0f, 0.0f, 0.0f}, new float[]{0.0f, 1.0f, 0.0f, 0.0f, 0.0f}, new float[]{0.0f, 0.0f, 1.0f, 0.0f, 0.0f}, new float[] { 0.0f, 0.0f, 0.0f, alpha, 0.0f }, new float[]{0.0f, 0.0f, 0.0f, 0.0f, 1.0f}});

                                if (glyph is IImageGlyph img)
                                {
                                    // Image glyphs apply the matrix themselves while drawing.
                                    img.Paint(new PaintEventArgs(graphics, cbound), colorMatrix);
                                }
                                else
                                {
                                    // Other glyphs are rendered off-screen at their display size,
                                    // the background is keyed out, and the result is drawn through
                                    // the matrix.
                                    using (var image = new Bitmap(displayBounds.Width, displayBounds.Height))
                                    {
                                        using (Graphics imageGraphics = Graphics.FromImage(image))
                                        {
                                            Color backColor = Color.FromArgb(255, 254, 255, 255); // Nearly white background that is made transparent afterwards
                                            imageGraphics.Clear(backColor);
                                            // Shifts drawing so the glyph's display origin lands
                                            // at the bitmap's top-left pixel.
                                            imageGraphics.TranslateTransform(-displayBounds.Left, -displayBounds.Top);
                                            glyph.Paint(new PaintEventArgs(imageGraphics, cbound));
                                            image.MakeTransparent(backColor);
                                            var imgAttre = new ImageAttributes();
                                            imgAttre.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                                            graphics.DrawImage(image, displayBounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgAttre);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                glyph.Paint(new PaintEventArgs(graphics, cbound));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing glyph gets its error text drawn in its bounds. The whole call
                        // then returns, so later glyphs and the final selected-glyph pass are
                        // skipped. The finally block still restores the state.
                        DumpStack(graphics, glyph.Bounds, ex);
                        return;
                    }
                    finally
                    {
                        graphics.Restore(state);
                    }
                }
                // Selected glyphs are painted once more, last, with an empty clip rectangle in the
                // arguments, so their frames lie above everything else drawn in this call.
                foreach (Glyph selectedGlyph in SelectedGlyphs)
                {
                    try
                    {
                        selectedGlyph.Paint(new PaintEventArgs(graphics, default(Rectangle)));
                    }
                    catch (Exception ex)
                    {
                        DumpStack(graphics, selectedGlyph.Bounds, ex);
                        return;
                    }
                }
            }

            /// <summary>
            /// Display bounds: plain glyphs use ClipBounds and lines are widened by their stroke.
            /// Fixed-size bounds, when present, replace them and grow by one pixel each way. The
            /// result for designers is then passed through MakeClientRect with the border styles.
            /// </summary>
            private Rectangle GetActualGlyphBounds(Glyph glyph)
            {
                var bounds = glyph.ClipBounds;
                if (!(glyph.ComponentDesigner is ReportComponentDesigner rd)) { return bounds; }
                if (glyph.ComponentDesigner is LineDesigner line)
                {
                    return MakeLineClientRect(bounds, line.ConversionService.ToDisplayWidth(line.GetLineWidth()));
                }
                var fixedSizeBounds = ReportDesignHelpers.GetFixedSizeBounds(glyph.Component, glyph.ControlBounds, rd.ConversionService);
                if (!fixedSizeBounds.IsEmpty)
                {
                    fixedSizeBounds.Width++;
                    fixedSizeBounds.Height++;
                    bounds = fixedSizeBounds;
                }
                return ReportDesignHelpers.MakeClientRect(bounds, rd.BorderStyles);
            }

            internal static Rectangle MakeLineClientRect(Rectangle b, int dw)
            {
                // Grows a line's box by the pen width projected on its angle. For bounds 101x1 and
                // width 4 the angle is 0, so Y moves up 2 and height becomes 5. A width of 1 means
                // vertical (angle pi/2), so X moves left 2 and width grows by 4.
                double angleRadians = b.Width == 1 ? Math.PI / 2 : (Math.Atan((b.Height - 1.0f) / (b.Width - 1.0f)));
                double x = b.X - Math.Ceiling(dw * Math.Sin(angleRadians) / 2);
                double y = b.Y - Math.Ceiling(dw * Math.Cos(angleRadians) / 2);
                double cw = b.Width + Math.Ceiling(dw * Math.Sin(angleRadians));
                double ch = b.Height + Math.Ceiling(dw * Math.Cos(angleRadians));
                return new Rectangle((int)x, (int)y, (int)cw, (int)ch);
            }

            /// <summary>
            /// Paints the exception message and stack trace in an 8-point sans-serif font. The text
            /// sits on a white box with a black border and is inset 2 pixels, so a painting failure
            /// shows in place.
            /// </summary>
            private static void DumpStack(Graphics g, Rectangle r, Exception ex)
            {

                using (Font f = new Font(FontFamily.GenericSansSerif.Name, 8))
                {
                    g.FillRectangle(Brushes.White, r);
                    ControlPaint.DrawBorder(g, r, Color.Black, ButtonBorderStyle.Solid);
                    RectangleF rf = r;
                    rf.Inflate(-2, -2);
                    string s = ex.Message + "\r\n" + ex.StackTrace;
                    g.DrawString(s, f, Brushes.Black, rf);
                }
            }

            /// <summary>
            /// True for content placeholder designers and for glyphs that IsBound does not report
            /// as bound.
            /// </summary>
            private static bool GlyphShouldBeClipped(Glyph glyph)
            {
                if (glyph != null && glyph.ComponentDesigner is ContentPlaceHolderDesigner) { return true; }
                return !ReportDesignHelpers.IsBound(glyph, out var boundDesigner);
            }

            protected override void WndProc(ref Message m)
            {
                // After Dispose clears the owner, messages go straight to the base handler.
                if (_owner == null)
                {
                    base.WndProc(ref m);
                    return;
                }
                try
                {
                    // A hit test while nothing is captured or tracked: LParam packs screen
                    // coordinates in its low and high words. When the glyph there offers no size
                    // or move and has a focused editor at that point, HTTRANSPARENT passes the hit
                    // to the window below, so the editor receives the mouse.
                    if (m.Msg == WM_NCHITTEST && !Capture && !trackingInfo.TrackingSize && !trackingInfo.TrackingMove)
                    {
                        Glyph glyph;
                        var loc = ScreenToWindow(new Point((int)NativeMethods.LoWord(m.LParam), (int)NativeMethods.HiWord(m.LParam)));
                        var s = HitTestAdorners(loc, null, out glyph);
                        if (glyph != null && glyph.Behavior != null && s != null && glyph.Behavior.GetSizeMoveCapabilities(glyph, loc, s) == SizeMoveCapabilities.None && glyph.ContainsFocusedEditor(loc)) // Do not allow to see resize/move handles if text is edited
                        {
                            m.Result = NativeMethods.HTTRANSPARENT;
                            return;
                        }
                    }
                    // The owner may consume non-client messages. In that case the base handler
                    // does not run.
                    if (_owner.PreProcessNCMessages(ref m)) { return; }
                    if (m.Msg == WM_LBUTTONDOWN && Capture)
                    {
                        // A new left press while capture is still held ends the old tracking
                        // first. EndCapture gets null, so a pending drag ends without a drop.
                        EndCapture(null);
                    }
                }
                catch (Exception)
                {
                }

                // Exceptions from both the pre-processing and the base handler are swallowed, so
                // one failing message does not break the message loop.
                try
                {
                    base.WndProc(ref m);
                }
                catch (Exception)
                {
                }
            }

            #endregion

            #region Service
            /// <summary>
            /// Set in the constructor and cleared in Dispose. Handlers that run after disposal
            /// would find it null.
            /// </summary>
            private BehaviorService BehaviorService { get; set; }
            #endregion

            #region Bounds
            /// <summary>
            /// The sections panel's client area in this window's coordinates. It is the clip used
            /// for non-root adorners and for AdornerWindowGraphics.
            /// </summary>
            internal Rectangle GetOwnerClient() => new Rectangle(ControlLocation(_owner.SectionsPanel), _owner.SectionsPanel.ClientSize);
            #endregion

            #region ReportSections
            private static bool IsReportOrSection(object obj) => obj is Report || obj is PageReportModelBody || obj is PageHeaderFooter || obj is PageDescriptor;

            private static bool IsLayer(object obj) => obj is Designers.ReportDesigner.LayerDesigner;

            private static bool IsReportOrSectionOrLayer(object obj) => IsReportOrSection(obj) || IsLayer(obj);

            /// <summary>
            /// False when either the clicked object or the primary selection is the report, a
            /// section, a page descriptor or a layer designer. ProcessSelection then forces a
            /// replace, so these never join a multi-selection.
            /// </summary>
            private bool CanCombine(Object glyph) => !IsReportOrSectionOrLayer(glyph) && !IsReportOrSectionOrLayer(BehaviorService.SelectionService.PrimarySelection);
            #endregion


            #region Methods
            private IDesignerHost DesignerHost
            {
                // Fetched from the service provider on first use and cached. VsHosted only reads
                // the cached field.
                get => _designerHost ?? (_designerHost = BehaviorService.ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
            }


            /// <summary>
            /// Searches in priority order. Glyphs of selected components come first, but only where
            /// the hit allows size or move: a size or move handle wins at once, and otherwise a
            /// glyph stacked above in the same adorner is preferred. Top-level adorners come next,
            /// then all adorners through a snapshot. glyphsOnly switches to the selection hit test.
            /// A null cursor means no hit.
            /// </summary>
            private Cursor HitTestAdorners(Point loc, GlyphCollection skipGlyphs, out Glyph glyph, bool glyphsOnly)
            {
                glyph = null;
                if (BehaviorService.Adorners == null || BehaviorService.Adorners.Count == 0)
                {
                    return null;
                }

                foreach (var selection in BehaviorService.SelectionService.GetSelectedComponents())
                {
                    if (selection is IComponent component)
                    {
                        // find the Glyph corresponding to this Component
                        Glyph componentGlyph;
                        if ((componentGlyph = FindComponentGlyph(component, BehaviorService, DesignerHost)) != null)
                        {
                            Cursor cursor = HitTestGlyph(componentGlyph, loc, skipGlyphs, glyphsOnly);
                            if (cursor != null && componentGlyph.Behavior.GetSizeMoveCapabilities(componentGlyph, loc, cursor) != SizeMoveCapabilities.None)
                            {
                                glyph = componentGlyph;
                                // Handles of a selected item take priority even over glyphs
                                // stacked above it.
                                if (glyph.HitTestMoveOrSizeHandle(loc))
                                {
                                    return cursor;
                                }
                                return HitTestGlyphsOnTop(componentGlyph, loc, skipGlyphs, ref glyph, glyphsOnly) ?? cursor;
                            }
                        }
                    }
                }
                foreach (Adorner adorner in BehaviorService.Adorners.TopLevel)
                {
                    var cursor = HitTestSingleAdorner(adorner, loc, skipGlyphs, out glyph, glyphsOnly);
                    if (cursor != null)
                    {
                        return cursor;
                    }
                }
       
                // ReadOnlyAdorners is a copy, so handlers reached during the test cannot disturb
                // this iteration.
                foreach (var adorner in BehaviorService.ReadOnlyAdorners)
                {
                    var cursor = HitTestSingleAdorner(adorner, loc, skipGlyphs, out glyph, glyphsOnly);
                    if (cursor != null)
                    {
                        return cursor;
                    }
                }
                return null;
            }

            /// <summary>
            /// Tests from index 0 upward, so the topmost glyph of the adorner wins. hitGlyph stays
            /// null when nothing is hit.
            /// </summary>
            private Cursor HitTestSingleAdorner(Adorner adorner, Point loc, GlyphCollection skipGlyphs, out Glyph hitGlyph, bool glyphsOnly)
            {
                hitGlyph = null;
                if (adorner.Glyphs != null)
                {
                    if (adorner.Glyphs.Count > 0)
                    {
                        for (int i = 0; i < adorner.Glyphs.Count; i++)
                        {
                            Glyph glyph = adorner.Glyphs[i];
                            Cursor cursor;
                            if ((cursor = HitTestGlyph(glyph, loc, skipGlyphs, glyphsOnly)) != null)
                            {
                                hitGlyph = glyph;
                                return cursor;
                            }
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Returns the first cell whose designer's control glyph contains the point. Cells
            /// without a designer or glyph are skipped, and null means no cell.
            /// </summary>
            private static CellRange2 GetCellFromPoint(Point mouseLoc, CellRangeList Cells)
            {
                foreach (CellRange2 cell in Cells)
                {
                    if (cell.Designer == null) { continue; }
                    if (cell.Designer.ControlGlyph == null) { continue; }
                    if (!cell.Designer.ControlGlyph.Bounds.Contains(mouseLoc)) { continue; }
                    return cell;
                }
                return null;
            }

            /// <summary>
            /// Under a grid parent, a grid glyph passes when the hit cell is not selected or only
            /// Shift is held. Another glyph passes when its designer is in the parent grid's
            /// selection and the modifiers are not exactly Shift. Glyphs without a grid parent
            /// always pass.
            /// </summary>
            private static bool TestCompositeItem(Glyph glyph, Point loc)
            {
                var composite = glyph.ComponentDesigner.Parent;
                if (composite is IGridDesigner parentGrid)
                {
                    // Check containers to be in selection
                    if (glyph.ComponentDesigner is IGridDesigner gridDesigner)
                    {
                        CellRange2 hitCell = GetCellFromPoint(loc, gridDesigner.Cells);
                        return !gridDesigner.GetSelection().IsCellSelected(hitCell) || Control.ModifierKeys == Keys.Shift;
                    }
                    // Test non-containers for containment in the parent selection
                    CellRange2[] cells = parentGrid.GetSelection().Cells;
                    var found = false;
                    foreach (CellRange2 cell in cells)
                        if (cell.Designer == glyph.ComponentDesigner)
                        {
                            found = true;
                            break;
                        }

                    return found && Control.ModifierKeys != Keys.Shift;
                }
                return true;
            }

            /// <summary>
            /// Checks glyphs at lower indexes in the same adorner, which are drawn above the given
            /// glyph. It returns null when the glyph is first or belongs to no adorner.
            /// </summary>
            private Cursor HitTestGlyphsOnTop(Glyph glyph, Point loc, GlyphCollection skipGlyphs, ref Glyph hitGlyph, bool glyphsOnly)
            {
                Adorner adorner = BehaviorService.GetGlyphAdorner(glyph);
                int start;
                if (adorner == null || (start = adorner.Glyphs.IndexOf(glyph)) <= 0) { return null; }
                for (int i = 0; i < start; i++)
                {
                    Glyph g = adorner.Glyphs[i];
                    Cursor cursor;
                    if ((cursor = HitTestGlyph(g, loc, skipGlyphs, glyphsOnly)) != null)
                    {
                        hitGlyph = g;
                        return cursor;
                    }
                }
                return null;
            }

            private Cursor HitTestAdorners(System.Drawing.Point loc, GlyphCollection skipGlyphs, out Glyph glyph)
            {
                return HitTestAdorners(loc, skipGlyphs, out glyph, false);
            }

            private Cursor HitTestGlyph(Glyph glyph, Point loc, GlyphCollection skipGlyphs, bool glyphsOnly)
            {
                // Glyphs being dragged, or those covered by them at the point, are not hit. This
                // keeps a dragged item from becoming its own drop target.
                if (skipGlyphs != null && (skipGlyphs.Contains(glyph) || IsGlyphCovered(glyph, skipGlyphs, loc))) { return null; }
                return HitTestGlyph(glyph, loc, glyphsOnly);
            }

            private Cursor HitTestGlyph(Glyph glyph, Point loc, bool glyphsOnly)
            {
                if (glyph == null) { return null; }
                // Inactive items get no cursor. glyphsOnly selects the selection hit test over the
                // general one.
                var s = ReportDesignHelpers.IsActiveItem(glyph) ? (!glyphsOnly ? glyph.GetHitTest(loc) : glyph.GetHitSelectionTest(loc)) : null;
                // The hit cursor is kept for a null hit, a glyph that is not its designer's main
                // glyph or has no designer, a selected component hit in its move or size area, an
                // unbound glyph, or a point inside the bound designer's client rectangle. The one
                // case rejected is the main glyph of a bound item hit elsewhere.
                if (s == null || !IsDefaultGlyph(glyph) || glyph.ComponentDesigner == null ||
                    (BehaviorService.SelectionService.GetComponentSelected(glyph.Component) && IsInMoveSizeArea(glyph, loc, s)) ||
                    !ReportDesignHelpers.IsBound(glyph, out var bc) || bc != null && ReportDesignHelpers.GetClientRectangle(bc).Contains(loc)) { return s; }
                return null;
            }

            private static bool IsInMoveSizeArea(Glyph glyph, Point loc, Cursor cursor)
            {
                // True when the glyph's behavior reports CanMove or CanSize for this point and
                // cursor. A missing behavior gives false.
                if (glyph == null || glyph.Behavior == null) { return false; }
                var sizeMove = glyph.Behavior.GetSizeMoveCapabilities(glyph, loc, cursor);
                return (sizeMove & SizeMoveCapabilities.CanMove) != 0 || (sizeMove & SizeMoveCapabilities.CanSize) != 0;
            }

            /// <summary>
            /// True only for the ControlGlyph of a ReportComponentDesigner, the glyph that
            /// represents the item itself.
            /// </summary>
            private static bool IsDefaultGlyph(Glyph glyph) => (glyph != null) && (glyph.ComponentDesigner is ReportComponentDesigner rd) && (rd.ControlGlyph == glyph);

            /// <summary>
            /// A glyph counts as covered at the point when one of the overlapping glyphs there has
            /// a parent designer other than the tested glyph's designer. A dragged child therefore
            /// never hides its own container, so the container stays a drop target.
            /// </summary>
            private static bool IsGlyphCovered(Glyph testGlyph, GlyphCollection overlappingGlyphs, Point loc)
            {
                if (testGlyph == null || !testGlyph.Bounds.Contains(loc) || overlappingGlyphs == null || overlappingGlyphs.Count == 0) { return false; }
                foreach (Glyph test in overlappingGlyphs)
                {
                    if (test.Bounds.Contains(loc))
                    {
                        if (test.ComponentDesigner is ReportComponentDesigner rd)
                        {
                            var parentRD = rd.Parent;
                            if (parentRD != null && testGlyph.ComponentDesigner != parentRD)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns the first glyph of the component in adorner order. Charts may own several
            /// glyphs, so all are gathered and the first ControlBodyGlyph is preferred, else the
            /// first found. With no glyph, an IReportItemChild falls back to the control glyph of
            /// its parent item's designer, which uses designerHost.
            /// </summary>
            internal static Glyph FindComponentGlyph(IComponent component, BehaviorService behaviorService, IDesignerHost designerHost)
            {
                if (component == null) { return null; }
                var testingChart = component is GrapeCity.ActiveReports.PageReportModel.Chart || component is GrapeCity.ActiveReports.PageReportModel.DV.Chart;
                var list = new List<Glyph>();
                // check to see if a Glyph has been created for the Component that has been selected
                foreach (var adorner in behaviorService.Adorners)
                {
                    foreach (Glyph g in ((Adorner)adorner).Glyphs)
                    {
                        if (g.Component == component)
                        {
                            if (!testingChart) { return g; }
                            list.Add(g);
                        }
                    }
                }
                if (list.Count > 0)
                {
                    var result = list[0];
                    if (list.Count > 1)
                        foreach (var g in list)
                        {
                            if (g is ControlBodyGlyph) { result = g; break; }
                        }
                    return result;
                }
                if (component is IReportItemChild child)
                {
                    if (designerHost.GetDesigner(child.Parent) is ReportItemDesigner designer) { return designer.ControlGlyph; }
                }
                return null;
            }

            #endregion

            #region Mouse Events

            private void EndCapture(System.Windows.Forms.MouseEventArgs e)
            {
                // A press that became a move or size drag clears the clicked glyph, so the release
                // is not treated as a click.
                if (trackingInfo.TrackingMove || trackingInfo.TrackingSize) { _lastClickedGlyph = null; }
                // A null argument (Escape or a new press) ends a drag without dropping.
                // EndDragSelectedGlyphs then only sends drag-leave.
                trackingInfo.StopTrackingSelectedGlyphs(e);
                // Refresh reads the service through adornerWindow, which a default tracker lacks.
                // It therefore runs only for a tracker built by a press, and it recomputes from
                // the state left after tracking.
                if (!trackingInfo.Equals(default(GlyphTrackingInfo)))
                {
                    trackingInfo.Refresh();
                }
                SetCapture(false);
            }

            private void SetCapture(bool capture)
            {
                // Assigns only when the value differs.
                if (Capture != capture) { Capture = capture; }
            }

            private void StartCapture()
            {
                // if tracking was successfully begun, capture the mouse
                if (trackingInfo.StartTrackingSelectedGlyphs()) { SetCapture(true); }
            }

            /// <summary>
            /// State of the current press, replaced on every mouse-down. It is a mutable struct
            /// field, so calls through it change the stored value in place.
            /// </summary>
            GlyphTrackingInfo trackingInfo;
            private GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService _eudService;
            /// <summary>
            /// True from a press that starts panning until the next release, which resets it and
            /// the cursor.
            /// </summary>
            private bool _isActivePanMode;
            private Cursor _hand1Cursor;
            private Cursor _hand2Cursor;
            private int _lastMouseOffsetSignX;
            private int _lastMouseOffsetSignY;

            /// <summary>
            /// Fetched from the designer host once. Every mouse, key, drag and size handler
            /// forwards its event to it when present.
            /// </summary>
            GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService EudService => _eudService ?? (_eudService = DesignerHost.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)) as GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService);

            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (EudService != null) { EudService.OnCallMouseDown(this, e); }

                // Panning starts with the left button in Pan mode, or with the middle button in
                // any other mode.
                if ((e.Button == MouseButtons.Left && BehaviorService.MouseMode == MouseMode.Pan) ||
                    (e.Button == MouseButtons.Middle && BehaviorService.MouseMode != MouseMode.Pan))
                {
                    _lastMousePosition = new Point(e.X, e.Y);
                    _lastMouseOffsetSignX = 0;
                    _lastMouseOffsetSignY = 0;
                    Cursor = ClickCursor;
                    _isActivePanMode = true;
                }

                // In Pan mode the press only focuses the owner. No hit testing, selection or
                // tracking happens.
                if (BehaviorService.MouseMode == MouseMode.Pan)
                {
                    _owner.Focus();
                    base.OnMouseDown(e);
                    return;
                }

                _lastClickedGlyph = null;
                // The previous press's tracker is discarded, so a stale drag cannot carry over
                // into this press.
                trackingInfo = default(GlyphTrackingInfo);
                try
                {
                    SetCapture(false);
                    var loc = new Point(e.X, e.Y);
                    // Presses use the selection hit test. With no cursor or glyph the early return
                    // still runs the finally block, so base handling happens.
                    Cursor cursor = HitTestAdorners(loc, null, out var glyph, true);
                    if (cursor == null) { return; }
                    if (glyph == null) { return; }
                    var obj = glyph.GetObjectAtPoint(e.Location);
                    // The press is ignored unless the object under the point and the glyph pass
                    // the IsActiveItem checks as combined here.
                    if ((!(obj is ReportItem) && !ReportDesignHelpers.IsActiveItem(glyph)) || (!ReportDesignHelpers.IsActiveItem(obj as ReportItem))) { return; }
                    _lastClickedGlyph = glyph;
                    var protectedGlyph = ReportDesignHelpers.IsGlyphProtected(BehaviorService.MasterContentService, glyph);
                    if (BehaviorService.SelectionService != null && !(obj is TxIgnoreSelection))
                    {
                        // For a protected glyph, ProcessSelection replaces obj with the report, so
                        // the report is selected instead.
                        var behavior = ProcessSelection(glyph, e.Button, ref obj);
                        bool mouseSelectionTest = e.Button == MouseButtons.Left && (IsShiftPressed || IsControlPressed);
                        bool reportOrSection = IsReportOrSection(obj);
                        bool sizeAllCursor = cursor == Cursors.SizeAll;
                        if (!(mouseSelectionTest && reportOrSection) && !(mouseSelectionTest && sizeAllCursor)) // The selection is decided later for modifier clicks
                        {
                            bool sizingCursor = cursor == Cursors.SizeNS || cursor == Cursors.SizeWE || cursor == Cursors.SizeNESW || cursor == Cursors.SizeNWSE; // We've clicked on a sizing grip
                            bool resizeLine = obj is GridRowColumn;
                            // A press on a sizing grip keeps the current selection so the resize
                            // applies to all selected items. A GridRowColumn is the exception and
                            // is still selected.
                            if (!sizingCursor || resizeLine)
                            {
                                BehaviorService.SelectionService.SetSelectedComponents(new[] { obj }, behavior);
                            }
                        }

                        // With CommandBarMenuService set, the context menu opens on press. Without
                        // it, OnMouseUp opens it on right-button release.
                        if (BehaviorService.CoreUIService != null && BehaviorService.CoreUIService.CommandBarMenuService) { BehaviorService.CoreUIService.ShowContextMenu(glyph.Component, glyph.UIContext, PointToScreen(new Point(e.X, e.Y))); }
                    }

                    // Protected glyphs can be selected but get no behavior calls and no tracker.
                    if (!protectedGlyph)
                    {
                        glyph.Behavior.OnMouseDown(glyph, e.Button, new Point(e.X, e.Y));
                        // A behavior that disables all commands stops processing here, so there is
                        // no double click, no size or move notification and no tracker.
                        if (glyph.Behavior.DisableAllCommands) { return; }
                        // A double click is recognised on the press through Clicks == 2, after the
                        // normal press notification.
                        if (e.Clicks == 2)
                        {
                            glyph.Behavior.OnMouseDoubleClick(glyph, e.Button, new Point(e.X, e.Y));
                        }

                        // Do not pass the click to the size/move behaviour while the text editor is active
                        bool textEditorActive = glyph.ComponentDesigner is TextItemDesigner textDesigner && textDesigner.Controls.Count != 0 &&
                            textDesigner.Controls[0] is RichTextItemEditor &&
                            glyph.ComponentDesigner is ITextEditorDesigner textEditorDesigner && textEditorDesigner.TextEditor.Active;
                        if (!textEditorActive)
                        {
                            BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnMouseDown(glyph, e.Button, new Point(e.X, e.Y));
                        }

                        if (BehaviorService.SelectionService != null)
                        {
                            // Make sure that the toolbox item is preserved and reset after selecting another item
                            if (BehaviorService.ToolboxService != null)
                            {
                                ToolboxItem tool = BehaviorService.ToolboxService.GetSelectedToolboxItem();

                                // If the press left nothing selected while a tool is chosen, the
                                // components the tool creates are selected.
                                if (BehaviorService.SelectionService.SelectionCount == 0 && tool != null)
                                {
                                    BehaviorService.SelectionService.SetSelectedComponents(tool.CreateComponents());
                                }
                            }

                            // The tracker records the glyph, cursor and point. From them it
                            // decides whether later moves resize, move or just forward to the
                            // glyph.
                            trackingInfo = new GlyphTrackingInfo(this, glyph, cursor, new Point(e.X, e.Y));
                        }
                    }
                }
                finally
                {
                    base.OnMouseDown(e);
                }
            }

            private SelectionTypes ProcessSelection(Glyph glyph, MouseButtons buttons, ref Object clickObject)
            {
                // For a protected glyph, the click always targets the report (null if no page
                // report is loaded) as a Click.
                var clickIsIncluded = !ReportDesignHelpers.IsGlyphProtected(BehaviorService.MasterContentService, glyph);
                if (!clickIsIncluded)
                {
                    clickObject = _owner.PageReport != null ? _owner.PageReport.Report : null;
                    return SelectionTypes.Click;
                }

                // Replace is used unless it is a right click on an already selected object. It
                // also needs the object to be uncombinable, or to be the single selected primary
                // selection. Otherwise it is Click. A left click on a section gives Replace. A
                // left click on an unselected item while another item is selected gives Click.
                return (buttons != MouseButtons.Right || !BehaviorService.SelectionService.GetComponentSelected(clickObject)) && (!CanCombine(clickObject) || BehaviorService.SelectionService.SelectionCount == 1 && clickObject == BehaviorService.SelectionService.PrimarySelection) ? SelectionTypes.Replace : SelectionTypes.Click;
            }

            protected override void OnMouseCaptureChanged(EventArgs e)
            {
                base.OnMouseCaptureChanged(e);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                if (EudService != null) { EudService.OnCallMouseUp(this, e); }

                // Releasing a pan resets the cursor and skips all glyph handling.
                if (_isActivePanMode)
                {
                    Cursor = DefaultCursor;
                    _isActivePanMode = false;
                    base.OnMouseUp(e);
                    return;
                }

                try
                {
                    // Ending capture with the real event lets a pending drag drop or a resize
                    // commit at the release point.
                    if (Capture) { EndCapture(e); }
                    if (HitTestAdorners(new Point(e.X, e.Y), null, out var glyph) == null) { return; }

                    if (glyph != null)
                    {
                        bool mouseSelectionTest = e.Button == MouseButtons.Left && (IsShiftPressed || IsControlPressed);
                        bool resizingNotAllowed = trackingInfo.Cursor == Cursors.SizeAll;
                        // A modifier click that pressed with the SizeAll cursor is applied on
                        // release on the same glyph, as OnMouseDown deferred it.
                        if (mouseSelectionTest && BehaviorService.SelectionService != null && glyph == _lastClickedGlyph && resizingNotAllowed)
                        {
                            Object selection = _lastClickedGlyph.Component;
                            var siZ = ProcessSelection(_lastClickedGlyph, e.Button, ref selection);
                            if (!IsReportOrSection(selection))  // Do not select the report or a section by a modifier click
                            {
                                BehaviorService.SelectionService.SetSelectedComponents(new[] { selection }, siZ);
                            }
                        }
                        // The constraint service's size/move behaviour hears the release before
                        // the glyph's own behavior.
                        BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnMouseUp(glyph, e.Button);
                        glyph.Behavior.OnMouseUp(glyph, e.Button);
                    }

                    if (e.Button != MouseButtons.Right)
                    {
                        // A single click released on the pressed glyph places the selected toolbox
                        // item at that point with default size. For non-right buttons, the context
                        // menu code below is skipped.
                        if (glyph == _lastClickedGlyph && e.Clicks == 1)
                        {
                            BehaviorService.CreateToolboxItem(glyph, new Point(e.X, e.Y), new Size());
                        }
                        return;
                    }

                    // Right-button release opens the context menu when it was not already opened
                    // on press.
                    if (BehaviorService.CoreUIService != null && !BehaviorService.CoreUIService.CommandBarMenuService) { BehaviorService.CoreUIService.ShowContextMenu(glyph.Component, glyph.UIContext, PointToScreen(new Point(e.X, e.Y))); }
                }
                finally
                {
                    // Always cleared, so the next release cannot match a stale press.
                    _lastClickedGlyph = null;
                    base.OnMouseUp(e);
                }
            }

            /// <summary>
            /// Hand cursors loaded from embedded resources on first use: one while hovering in Pan
            /// mode, one while a pan drag is active.
            /// </summary>
            private Cursor DefaultCursor => _hand1Cursor ?? (_hand1Cursor = new Cursor(new MemoryStream(CommonResources.Hand1)));

            private Cursor ClickCursor => _hand2Cursor ?? (_hand2Cursor = new Cursor(new MemoryStream(CommonResources.Hand2)));

            protected override void OnMouseMove(MouseEventArgs e)
            {
                if (EudService != null) { EudService.OnCallMouseMove(this, e); }

                // While panning, each move scrolls by the distance from the previous position.
                if (_isActivePanMode) { UpdateScrollPosition(e.X, e.Y); }

                if (BehaviorService.MouseMode == MouseMode.Pan || _isActivePanMode)
                {
                    Cursor = _isActivePanMode ? ClickCursor : DefaultCursor;
                    base.OnMouseMove(e);
                    return;
                }

                try
                {
                    // While captured, moves go only to the tracker. There is no hit testing, hover
                    // notification or cursor change here.
                    if (Capture) //Track selected glyph if we're capturing the mouse
                    {
                        trackingInfo.OnMouseMoveSelectedGlyphs(e);
                        return;
                    }

                    //If the user is holding the left mouse button down and dragging check to see if the user caused a Drag event
                    if (((e.Button & MouseButtons.Left) == MouseButtons.Left) && trackingInfo.Track(new Point(e.X, e.Y)))
                    {
                        // Post selection
                        bool mouseSelectionTest = IsShiftPressed || IsControlPressed;
                        bool resizingNotAllowed = trackingInfo.Cursor == Cursors.SizeAll;
                        // A modifier press with the SizeAll cursor that starts dragging selects
                        // the item first if it is unselected. Refresh then gathers the selected
                        // glyphs again so it moves with the others.
                        if (mouseSelectionTest && _lastClickedGlyph != null && BehaviorService.SelectionService != null && resizingNotAllowed)
                        {
                            Object selection = _lastClickedGlyph.Component;
                            var siZ = ProcessSelection(_lastClickedGlyph, e.Button, ref selection);
                            bool selectIt = !IsReportOrSection(selection);  // Do not select the report or a section by a modifier click
                            bool glyphSelected = BehaviorService.SelectionService.GetComponentSelected(_lastClickedGlyph.Component);

                            if (selectIt && !glyphSelected)
                            {
                                BehaviorService.SelectionService.SetSelectedComponents(new[] { selection }, siZ);
                                trackingInfo.Refresh();
                            }
                        }
                        // begin the drag-and-drop capture
                        StartCapture();
                    }

                    Cursor cursor = HitTestAdorners(new Point(e.X, e.Y), null, out var glyph);
                    if (glyph != null)
                    {
                        // Enter and leave are sent only on changes between glyphs. Passing over
                        // empty space does not send a leave.
                        if (_lastEnteredGlyph == null)
                        {
                            _lastEnteredGlyph = glyph;
                            glyph.Behavior.OnMouseEnter(glyph);
                        }
                        else if (_lastEnteredGlyph != glyph)
                        {
                            _lastEnteredGlyph.Behavior.OnMouseLeave(_lastEnteredGlyph);
                            glyph.Behavior.OnMouseEnter(glyph);
                            _lastEnteredGlyph = glyph;
                        }
                    }

                    var loc = new Point(e.X, e.Y);

                    // Hover moves reach the glyph's behavior only when no move or size tracking is
                    // set. Begin and EndMoveCapture bracket the call for the constraint service.
                    if (cursor != null && !trackingInfo.TrackingMove && !trackingInfo.TrackingSize && glyph != null && glyph.Behavior != null)
                    {
                        BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(e.Button, loc);
                        glyph.Behavior.OnMouseMove(glyph, e.Button, loc);
                        BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(e.Button, loc);
                    }

                    // Over an accepting composite with a tool selected, the toolbox may set its
                    // own cursor. Otherwise a cross shows. The type is resolved from
                    // "TypeName,AssemblyName".
                    if (cursor == Cursors.Default && glyph != null && BehaviorService.CurrentToolboxItem != null)
                    {
                        if (glyph.Behavior != null && glyph.Behavior.GetType() != typeof(TransparentBehavior))
                        {
                            if (glyph.ComponentDesigner is IReportItemCompositeDesigner designer)
                            {
                                ToolboxItem item = BehaviorService.CurrentToolboxItem;
                                Type tType = Type.GetType($"{item.TypeName},{item.AssemblyName}");
                                if (designer.CanAccept(loc, tType))
                                {
                                    cursor = BehaviorService.ToolboxService.SetCursor() ? Cursor.Current : Cursors.Cross;
                                }
                            }
                        }
                    }

                    // A null hit cursor shows the default cursor.
                    Cursor = cursor ?? Cursors.Default;
                }
                finally
                {
                    base.OnMouseMove(e);
                }
            }

            private void UpdateScrollPosition(int newX, int newY)
            {
                // The view scrolls against the pointer. Moving right 15 pixels lowers
                // ScrollPosition.X by 15, so the content follows the hand.
                int dx = newX - _lastMousePosition.X;
                int dy = newY - _lastMousePosition.Y;
                _lastMousePosition.X = newX;
                _lastMousePosition.Y = newY;

                Point scrollPosition = _owner.ScrollPosition;
                _owner.ScrollPosition = new Point(scrollPosition.X - dx, scrollPosition.Y - dy);
            }

            internal bool PreProcessMouseWheel(MouseEventArgs e)
            {
                // Ctrl plus wheel zooms unless the mouse is captured. A delta of 120 increments
                // scale by 1, and -240 by -2. Returning true consumes the wheel so it does not
                // scroll.
                if (!Capture && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    BehaviorService._conversionService.IncrementScale(e.Delta / MouseWheelDelta);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// This handler and the similar ones below run the base handler first, then forward the
            /// event to EudService.
            /// </summary>
            protected override void OnMouseEnter(EventArgs e)
            {
                base.OnMouseEnter(e);

                if (EudService != null) { EudService.OnCallMouseEnter(this, e); }
            }

            protected override void OnMouseHover(EventArgs e)
            {
                base.OnMouseHover(e);

                if (EudService != null) { EudService.OnCallMouseHover(this, e); }
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);

                if (EudService != null) { EudService.OnCallMouseLeave(this, e); }
            }

            protected override void OnMouseDoubleClick(MouseEventArgs e)
            {
                base.OnMouseDoubleClick(e);

                if (EudService != null) { EudService.OnCallMouseDoubleClick(this, e); }
            }

            protected override void OnClick(EventArgs e)
            {
                base.OnClick(e);

                if (EudService != null) { EudService.OnCallClick(this, e); }
            }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                base.OnMouseClick(e);

                if (EudService != null) { EudService.OnCallMouseClick(this, e); }
            }

            protected override void OnDoubleClick(EventArgs e)
            {
                base.OnDoubleClick(e);

                if (EudService != null) { EudService.OnCallDoubleClick(this, e); }
            }
            #endregion

            #region Key Handling
            /// <summary>
            /// The key code is the low 16 bits of WParam. Modifiers come from the live key state,
            /// where a negative value means the key is down. The Delete key with Ctrl held gives
            /// Keys.Delete | Keys.Control.
            /// </summary>
            private static KeyEventArgs CreateKeyEventArgs(int val)
            {
                var keyCode = val & 0xffff;
                var modifier = 0;

                if (NativeMethods.GetKeyState((int)Keys.ShiftKey) < 0)
                    modifier |= (int)Keys.Shift;
                if (NativeMethods.GetKeyState((int)Keys.ControlKey) < 0)
                    modifier |= (int)Keys.Control;
                if (NativeMethods.GetKeyState((int)Keys.Menu) < 0)
                    modifier |= (int)Keys.Alt;
                return new KeyEventArgs((Keys)(keyCode | modifier));
            }

            internal bool ProcessKeyDown(Message m)
            {
                // Runs the selection's key handling. The result tells the caller whether a
                // behavior marked the key handled.
                KeyEventArgs args = CreateKeyEventArgs(m.WParam.ToInt32());
                KeyDownHandler(args);
                return args.Handled;
            }

            //we use PreProcessMessage to handle these key events because 
            //utilizing the KeyDown, KeyUp, and KeyPress events will not 
            //enable us to process events from the arrow keys or the TAB key.
            //
            //This method pre-processes keyboard input messages intended for controls.
            public override bool PreProcessMessage(ref Message m)
            {
                // Only these three message kinds are examined. Any other returns false and is
                // dispatched normally.
                switch ((WindowMessage)m.Msg)
                {
                    case WindowMessage.KEYFIRST:
                        return HandleKeyDownMessage(m);
                    case WindowMessage.KEYUP:
                        return HandleKeyUpMessage(m);
                    case WindowMessage.CHAR:
                        return HandleKeyPressMessage(m);
                }
                return false;
            }

            private bool HandleKeyPressMessage(Message msg)
            {
                // Key presses are only forwarded and never consumed.
                KeyPressEventArgs e = new KeyPressEventArgs((char)(int)msg.WParam);

                if (EudService != null) { EudService.OnCallKeyPress(this, e); }

                return false;
            }

            private bool HandleKeyUpMessage(Message msg)
            {
                KeyEventArgs args = CreateKeyEventArgs(msg.WParam.ToInt32());

                if (EudService != null) { EudService.OnCallKeyUp(this, args); }

                if (Capture)
                {
                    // During a drag, releasing Ctrl triggers new drop feedback because the allowed
                    // effect may depend on Ctrl. The message is consumed.
                    if (msg.WParam.ToInt32() == (int)Keys.ControlKey)
                    {
                        trackingInfo.GetFeedback();
                        return true;
                    }
                }
                return false;
            }

            private bool HandleKeyDownMessage(Message msg)
            {
                KeyEventArgs args = CreateKeyEventArgs(msg.WParam.ToInt32());

                if (EudService != null) { EudService.OnCallKeyDown(this, args); }

                if (Capture)
                {
                    // During a drag, pressing Ctrl triggers new feedback. Escape ends tracking
                    // without a drop and is consumed.
                    if (msg.WParam.ToInt32() == (int)Keys.ControlKey)
                    {
                        trackingInfo.GetFeedback();
                        return true;
                    }
                    else if (msg.WParam.ToInt32() == (int)Keys.Escape)
                    {
                        EndCapture(null);
                        return true;
                    }
                }
                else if (msg.WParam.ToInt32() == (int)Keys.Escape)
                {
                    // Outside a drag, Escape moves the selection to the parent item.
                    return ParentSelection();
                }
                return false;
            }

            private bool ParentSelection()
            {
                var cs = DesignerHost.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
                if (cs == null) { return false; }

                var r = cs.PrimarySelection;
                // The report body, header or footer and page descriptors have no parent to move
                // to, so the key is not consumed.
                if (r == null || r is PageReportModelBody || r is PageHeaderFooter || r is PageDescriptor) { return false; } // Do not select report
                var parentComponent = GetParentItem(r, ReportDesignHelpers.GetFplDesigner(_owner.PageReport.Report, DesignerHost));
                // The key is left unconsumed when no parent is found or the walk returns the same
                // object.
                if (parentComponent == null || parentComponent == r) { return false; } // Cannot find parent, or parent == child
                cs.SetSelectedComponents(new IComponent[] { parentComponent }, SelectionTypes.Replace);
                return true;
            }

            /// <summary>
            /// Walks up Parent links until it reaches a report item, body, header or footer, page
            /// descriptor or null. In a fixed page layout, a Page is replaced by its page
            /// descriptor. For a text box inside a rectangle, the result is the rectangle.
            /// </summary>
            private static IComponent GetParentItem(object child, FixedPageDesigner fplDesigner)
            {
                var parent = child;
                do
                {
                    #region Get parent

                    if (parent is IReportItemChild) { parent = (parent as IReportItemChild).Parent; }
                    else if (parent is IReportComponent) { parent = (parent as IReportComponent).Parent; }
                    else { parent = null; }

                    #endregion

                    #region Pages of a fixed page layout are represented by their page descriptors

                    if (fplDesigner != null)
                    {
                        if (parent is Page page) { parent = fplDesigner.PageDescriptors.FirstOrDefault(pd => pd.Page == page); }
                    }

                    #endregion
                }
                while (parent != null && !(parent is ReportItem) && !(parent is PageReportModelBody) && !(parent is PageHeaderFooter) && !(parent is PageDescriptor));
                return parent as IComponent;
            }

            private void KeyDownHandler(KeyEventArgs e)
            {
                // Without the host, selection or UI service, keys go unhandled here.
                if (DesignerHost == null ||
                    BehaviorService.SelectionService == null ||
                    BehaviorService.CoreUIService == null) { return; }

                IComponent component = BehaviorService.SelectionService.PrimarySelection as IComponent;
                if (component != null)
                {
                    RichTextBox editor =
                        BehaviorService.CoreUIService.GetInPlaceEditor(DesignerHost.GetDesigner(component) as ReportComponentDesigner);
                    // While an in-place or text editor of the selection has focus, keys go to the
                    // editor and not to glyph behaviors.
                    if ((editor != null && editor.Focused) ||

                        (DesignerHost.GetDesigner(component) is ITextEditorDesigner td && td.TextEditor.Active && td.TextEditor.Focused))
                    {
                        return;
                    }
                }

                if (component != null)
                {
                    Glyph glyph = FindComponentGlyph(component, BehaviorService, DesignerHost);
                    // The key bubbles up from the primary selection's glyph through each parent
                    // designer's control glyph until a behavior sets Handled or no parent remains.
                    while (glyph != null)
                    {
                        glyph.Behavior.OnKeyDown(glyph, e);
                        if (e.Handled) { break; }
                        glyph = (glyph.ComponentDesigner as ReportComponentDesigner)?.Parent?.ControlGlyph;
                    }
                }
            }
            #endregion

            #region Drag + Drop
            protected override void OnDragEnter(DragEventArgs e)
            {
                // Each drag entry builds a new tracker, which hit-tests the entry point and
                // notifies the target.
                dragDropTracker = new DragDropTracker(this, e);
                base.OnDragEnter(e);

                if (EudService != null) { EudService.OnCallDragEnter(this, e); }
            }

            protected override void OnDragLeave(EventArgs e)
            {
                if (dragDropTracker != null)
                {
                    dragDropTracker.DragLeave();
                    dragDropTracker = null;
                }
                // After notifying the last target, the logical selection is synchronized with the
                // actual one.
                BehaviorService.SelectionService.SynchronizeLogicalSelection();
                base.OnDragLeave(e);

                if (EudService != null) { EudService.OnCallDragLeave(this, e); }
            }

            protected override void OnDragOver(DragEventArgs e)
            {
                // The base handler runs only when no tracker exists or the tracker did not handle
                // the move, for example when the point is unchanged or there is no target.
                if (dragDropTracker == null || !dragDropTracker.DragOver(e))
                {
                    base.OnDragOver(e);
                }

                if (EudService != null) { EudService.OnCallDragOver(this, e); }
            }

            DragDropTracker dragDropTracker;

            protected override void OnDragDrop(DragEventArgs e)
            {
                // With no tracker, the drop does nothing, and it is not forwarded either.
                if (dragDropTracker == null) { return; }

                dragDropTracker.Drop(e);

                ITrackSelectionService trackSelectionService = BehaviorService.GetTrackSelectionService();
                // After the drop the selection frame is shown again and the logical selection is
                // cleared.
                trackSelectionService?.ShowFrame();

                BehaviorService.SelectionService.LogicalSelection = null;

                if (EudService != null) { EudService.OnCallDragDrop(this, e); }
            }


            /// <summary>
            /// Follows one external drag over the window. It keeps the last point in window
            /// coordinates and the glyph currently targeted. Its notifications go first to the
            /// constraint service's size/move behaviour, then to the target's behavior, and the
            /// effect they set is copied back to the caller's arguments.
            /// </summary>
            internal sealed class DragDropTracker
            {
                public DragDropTracker(AdornerWindow2 adorner, DragEventArgs e)
                {
                    this.adornerWindow = adorner;
                    this.point = adorner.ScreenToWindow(new Point(e.X, e.Y));

                    if (adorner.HitTestAdorners(point, null, out this.currentGlyph) != null)
                    {
                        if (currentGlyph != null && currentGlyph.Behavior != null)
                        {
                            // Fresh arguments carry window coordinates in place of screen ones, so
                            // behaviors work in this window's space.
                            var dragEventArgs = new DragEventArgs(e.Data, e.KeyState, point.X, point.Y, e.AllowedEffect, e.Effect);
                            adorner.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragEnter(currentGlyph, dragEventArgs);
                            currentGlyph.Behavior.OnDragEnter(currentGlyph, dragEventArgs);
                            e.Effect = dragEventArgs.Effect;
                        }
                    }
                }

                public void Drop(DragEventArgs e)
                {
                    // A drop with no target since the last drag-over is ignored.
                    if (currentGlyph == null || currentGlyph.Behavior == null) { return; }
                    this.point = adornerWindow.ScreenToWindow(new Point(e.X, e.Y));
                    var dragEventArgs = new DragEventArgs(e.Data, e.KeyState, point.X, point.Y, e.AllowedEffect, e.Effect);
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragDrop(currentGlyph, dragEventArgs);
                    currentGlyph.Behavior.OnDragDrop(currentGlyph, dragEventArgs);
                    // Dropping toolbox data consumes the selected toolbox item, as a click
                    // placement does.
                    if (adornerWindow.BehaviorService != null &&
                        adornerWindow.BehaviorService.DataObjectService != null &&
                        adornerWindow.BehaviorService.DataObjectService.IsToolboxData(e.Data))
                    {
                        adornerWindow.BehaviorService.SelectedToolboxItemUsed();
                    }
                }

                public bool DragOver(DragEventArgs e)
                {
                    Point mouseLoc = adornerWindow.ScreenToWindow(new Point(e.X, e.Y));
                    // An unchanged point returns false without notifications, so the base
                    // drag-over runs instead.
                    if (point == mouseLoc) { return false; }
                    this.point = mouseLoc;

                    Glyph newGlyph;
                    Cursor cursor = adornerWindow.HitTestAdorners(point, null, out newGlyph);
                    newGlyph = ReportDesignHelpers.GetDragTargetGlyph(newGlyph, e);
                    // Losing the target sends drag-leave to the old one and returns false.
                    if (cursor == null || newGlyph == null || newGlyph.Behavior == null)
                    {
                        if (currentGlyph != null && currentGlyph.Behavior != null)
                        {
                            currentGlyph.Behavior.OnDragLeave(currentGlyph, EventArgs.Empty);
                        }
                        currentGlyph = null;
                        return false;
                    }

                    var dragEventArgs = new DragEventArgs(e.Data, e.KeyState, point.X, point.Y, e.AllowedEffect, e.Effect);

                    // Targets are compared by behavior, not glyph. Moving between glyphs that
                    // share one behavior instance sends no leave or enter.
                    if (currentGlyph == null || currentGlyph.Behavior != newGlyph.Behavior)
                    {
                        if (currentGlyph != null && currentGlyph.Behavior != null)
                        {
                            currentGlyph.Behavior.OnDragLeave(currentGlyph, EventArgs.Empty);
                        }
                        newGlyph.Behavior.OnDragEnter(newGlyph, dragEventArgs);
                    }

                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(MouseButtons.None, point);
                    if (currentGlyph == null || currentGlyph.Behavior != newGlyph.Behavior)
                    {
                        // Layout panels and fixed pages also get the size/move behaviour's
                        // drag-enter when they become the target.
                        if (newGlyph is Designers.SectionDesigner.LayoutPanel.LayoutPanelGlyph || newGlyph is FixedPageDesigner.FixedPageGlyph)
                        {
                            adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragEnter(newGlyph, dragEventArgs);
                        }
                    }
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragOver(newGlyph, dragEventArgs);
                    newGlyph.Behavior.OnDragOver(newGlyph, dragEventArgs);
                    e.Effect = dragEventArgs.Effect;
                    // Feedback is given only when copy or move is allowed.
                    if ((e.Effect & (DragDropEffects.Copy | DragDropEffects.Move)) != 0)
                    {
                        newGlyph.Behavior.OnGiveFeedback(newGlyph, new GiveFeedbackEventArgs(e.Effect, false));
                    }
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(MouseButtons.None, point);
                    currentGlyph = newGlyph;
                    return true;
                }

                public void DragLeave()
                {
                    // Leave is sent only to a live target. The glyph behavior hears it before the
                    // size/move behaviour.
                    if (currentGlyph == null || currentGlyph.Behavior == null) { return; }
                    currentGlyph.Behavior.OnDragLeave(currentGlyph, EventArgs.Empty);
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragLeave(currentGlyph, EventArgs.Empty);
                }

                private Point point;
                private Glyph currentGlyph;
                private readonly AdornerWindow2 adornerWindow;
            }
            #endregion

            private void OnOwnerBoundsChanged(object sender, EventArgs e) => AdjustBounds();

            /// <summary>
            /// Fits the window to the owner's bounds rectangle. For example, 800x600 with a visible
            /// vertical scroll bar of width 17 gives 783x600.
            /// </summary>
            internal void AdjustBounds()
            {
                if (_owner == null) { return; }
                var r = _owner.Bounds;
                if (_owner.SectionsPanel is System.Windows.Forms.Panel panel) // Do not overlap the scrollbars of the sections panel
                {
                    if (panel.HorizontalScroll.Visible)
                    {
                        r.Height -= SystemInformation.HorizontalScrollBarHeight;
                    }
                    if (panel.VerticalScroll.Visible)
                    {
                        r.Width -= SystemInformation.VerticalScrollBarWidth;
                    }
                }

                Bounds = r;
            }

            protected override void OnSizeChanged(EventArgs e)
            {
                base.OnSizeChanged(e);

                if (EudService != null) { EudService.OnCallSizeChanged(this, e); }
            }

            /// <summary>
            /// Zooming is not done here. PreProcessMouseWheel handles it before the message
            /// arrives.
            /// </summary>
            protected override void OnMouseWheel(MouseEventArgs e)
            {
                base.OnMouseWheel(e);

                if (EudService != null) { EudService.OnCallMouseWheel(this, e); }
            }

            protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
            {
                base.OnGiveFeedback(gfbevent);

                if (EudService != null) { EudService.OnCallGiveFeedback(this, gfbevent); }
            }

            /// <summary>
            /// Tracks one press. It holds the pressed glyph (later the drop container), its
            /// size/move capabilities, a drag threshold box, the selected glyphs that move
            /// together, and the glyphs hit tests must skip. As a struct, copies diverge, so
            /// AdornerWindow2 works on its stored field.
            /// </summary>
            internal struct GlyphTrackingInfo
            {
                #region Declarations

                private GlyphCollection selectedGlyphs;
                private GlyphCollection skipGlyphs;
                private Rectangle dragBoxFromMouseDown;
                private readonly AdornerWindow2 adornerWindow;
                private DesignSurfaceConstraintsService constraintService;
                private Cursor cursor;
                private Point point;
                private SizeMoveCapabilities capabilities;
                private bool trackingSize;
                private bool trackingMove;
                private DragDropEffects targetEffects;
                private Glyph containerGlyph;
                #endregion

                public GlyphTrackingInfo(AdornerWindow2 adornerWindow, Glyph glyph, Cursor cursor, Point point)
                {
                    // Zeroing the whole struct first gives every field a value before the
                    // read-only window field is set.
                    this = new GlyphTrackingInfo();
                    if (adornerWindow == null || adornerWindow.BehaviorService == null)
                        throw new ArgumentNullException(nameof(adornerWindow));

                    this.adornerWindow = adornerWindow;
                    this.cursor = cursor;
                    this.point = point;
                    this.containerGlyph = glyph;
                    Initialize();
                }

                #region Methods
                internal void Refresh()
                {
                    // Recomputes from the stored point, cursor and current containerGlyph. After a
                    // drag, containerGlyph is the last drop target rather than the pressed glyph.
                    Initialize();
                }

                private void Initialize()
                {
                    trackingMove = false;
                    trackingSize = false;
                    capabilities = SizeMoveCapabilities.None;
                    targetEffects = DragDropEffects.None;
                    selectedGlyphs = new GlyphCollection();
                    constraintService = adornerWindow.BehaviorService.DesignSurfaceConstraintsService;
                    if (containerGlyph == null) { capabilities = SizeMoveCapabilities.None; }
                    else { capabilities = containerGlyph.Behavior.GetSizeMoveCapabilities(containerGlyph, point, cursor); }

                    // CanMove together with CanSize means resize. A pure move needs CanMove
                    // without CanSize.
                    trackingMove = ((capabilities & SizeMoveCapabilities.CanMove) != 0) &&
                             ((capabilities & SizeMoveCapabilities.CanSize) == 0);
                    trackingSize = ((capabilities & SizeMoveCapabilities.CanSize) != 0);

                    if (trackingMove || trackingSize)
                    {
                        // The threshold box is the system drag size for resizing, or twice the
                        // selection frame for moving, centred on the press. A 3x3 frame pressed at
                        // (100,50) gives a 6x6 box at (97,47).
                        Size dragSize = trackingSize ? SystemInformation.DragSize : new Size(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
                        dragBoxFromMouseDown = new Rectangle(new Point(point.X - dragSize.Width / 2, point.Y - dragSize.Height / 2), dragSize);
                        RememberSelectedGlyphs(containerGlyph, adornerWindow.BehaviorService._defaultAdorner);
                        RememberSkipGlyphs(containerGlyph);
                    }
                    else
                    {
                        dragBoxFromMouseDown = Rectangle.Empty;
                    }

                    // Without collected glyphs neither mode is active, though the drag box remains
                    // for Track.
                    if (SelectedGlyphs.Count == 0)
                    {
                        trackingMove = false;
                        trackingSize = false;
                    }
                }

                private GlyphCollection SelectedGlyphs => selectedGlyphs;

                private GlyphCollection SkipGlyphs => skipGlyphs;

                #endregion
                #region Properties
                public Cursor Cursor => cursor;
                public bool TrackingSize => trackingSize;
                public bool TrackingMove => trackingMove;
                #endregion

                #region Track methods
                ///<summary>
                ///Tests whether the mouse is moved far enough from the start point
                ///to warrant starting a drag.
                ///</summary>
                ///<param name="pt">
                ///The current mouse position.
                ///</param>
                public bool Track(Point pt)
                {
                    // Returns false only when nothing is selected and no glyph was pressed.
                    // Otherwise it returns true once the point leaves the box. With the box at
                    // (97,47) of size 6x6, (102,52) stays inside and (104,50) starts a drag.
                    if (SelectedGlyphs == null || SelectedGlyphs.Count == 0) { if (containerGlyph == null) { return false; } }

                    return !dragBoxFromMouseDown.Contains(pt);
                }

                /// <summary>
                /// Depending on whether we're sizing or dragging,
                /// performs the appropriate action to synchronize this tracker with the
                /// AdornerWindow window.
                /// </summary>
                /// <returns>false if there is nothing to track.</returns>
                public bool StartTrackingSelectedGlyphs()
                {
                    // Returns true even in neither mode, so capture is taken and the pressed
                    // glyph's behavior gets later moves.
                    if (SelectedGlyphs == null || SelectedGlyphs.Count == 0) { if (containerGlyph == null) { return false; } }

                    if (TrackingMove)
                    {
                        BeginDragSelectedGlyphs();
                    }
                    else if (TrackingSize)
                    {
                        OnMouseSizeCaptureSelectedGlyphs();
                    }
                    return true;
                }

                ///<summary>
                ///Called by the MouseMove event handler.
                ///</summary>
                ///<param name="e">
                ///Mouse click event information.
                ///</param>
                public void OnMouseMoveSelectedGlyphs(MouseEventArgs e)
                {
                    if (TrackingMove)
                    {
                        DragOverSelectedGlyphs(new Point(e.X, e.Y));
                    }
                    else if (TrackingSize)
                    {
                        // During a resize the window cursor stays the one from the press, whatever
                        // the pointer passes over.
                        adornerWindow.Cursor = cursor;
                        ResizeSelectedGlyphs(e);
                    }
                    else
                    {
                        if (containerGlyph != null && containerGlyph.Behavior != null)
                        {
                            containerGlyph.Behavior.OnMouseMove(containerGlyph, e.Button, new Point(e.X, e.Y));
                        }
                    }
                }


                ///<summary>
                ///Calls the appropriate method to end the drag or resize operation,
                ///depending on which one we're currently involved with.
                ///</summary>
                ///<param name="e">
                ///Mouse click event information.
                ///</param>
                public void StopTrackingSelectedGlyphs(MouseEventArgs e)
                {
                    if (TrackingMove)
                    {
                        EndDragSelectedGlyphs(e);
                    }
                    else if (TrackingSize)
                    {
                        EndSizeSelectedGlyphs(e);
                    }
                    else
                    {
                        if (containerGlyph != null)
                        {
                            if (containerGlyph.Behavior != null)
                            {
                                // Escape or a new press passes null, so the buttons currently held
                                // are reported.
                                MouseButtons buttons = e != null ? e.Button : Control.MouseButtons;
                                containerGlyph.Behavior.OnMouseUp(containerGlyph, buttons);
                            }
                        }
                    }
                }

                /// <summary>
                /// Called by the key handlers; if we're in the process of dragging we
                /// simulate a drag over at the current mouse position, because the
                /// available drop effects may change with the pressed keys.
                /// </summary>
                public void GetFeedback()
                {
                    if (TrackingMove)
                    {
                        DragOverSelectedGlyphs(adornerWindow.PointToClient(Control.MousePosition));
                    }
                }
                #endregion

                #region Sizing

                private void EndSizeSelectedGlyphs(MouseEventArgs e)
                {
                    // Resizes commit only when the first selected glyph has a sited
                    // ReportComponentDesigner. Its transaction wraps all releases and is closed in
                    // finally even if a behavior throws.
                    if (SelectedGlyphs.Count == 0) { return; }
                    var rcd = SelectedGlyphs[0].ComponentDesigner as ReportComponentDesigner;
                    if (rcd == null) { return; }

                    if (rcd.Component == null || rcd.Component.Site == null)
                    {
                        return;
                    }
                    rcd.StartTransaction();
                    try
                    {
                        foreach (Glyph sg in SelectedGlyphs)
                        {
                            if (sg != null)
                            {
                                var dg = sg.Behavior as DefaultControlBehavior;
                                // A null event reports button value 0, meaning no button.
                                if (dg != null) { dg.OnMouseUp(sg, e != null ? e.Button : 0); dg.OnLoseCapture(sg, EventArgs.Empty); }
                            }
                        }
                        // The size/move behaviour hears lose-capture once, for the first selected
                        // glyph.
                        constraintService.SizeMoveBehaviour.OnLoseCapture(SelectedGlyphs[0], EventArgs.Empty);
                    }
                    finally { rcd.EndTransaction(); }
                }

                private void OnMouseSizeCaptureSelectedGlyphs()
                {
                    // One argument object is shared by the size/move behaviour (first glyph only)
                    // and every DefaultControlBehavior.
                    var nSD = new SizeMoveEventArgs(capabilities, point);
                    if (SelectedGlyphs.Count > 0)
                    {
                        constraintService.SizeMoveBehaviour.OnMouseSizeCapture(SelectedGlyphs[0], nSD);
                    }
                    foreach (Glyph sgIn in SelectedGlyphs)
                    {
                        if (sgIn != null)
                        {
                            var dgIn = sgIn.Behavior as DefaultControlBehavior;
                            if (dgIn != null)
                            {
                                dgIn.OnMouseSizeCapture(sgIn, nSD);
                            }
                        }
                    }
                }

                private void ResizeSelectedGlyphs(MouseEventArgs e)
                {
                    if (SelectedGlyphs.Count > 0)
                    {
                        // Begin and EndResizeCapture bracket each move so the constraint service
                        // sees all selected resizes of one step together. Unsited components are
                        // skipped.
                        constraintService.BeginResizeCapture(e.Button, new Point(e.X, e.Y));
                    }
                    foreach (Glyph sgIn in SelectedGlyphs)
                    {
                        if (sgIn != null)
                        {
                            var dg = sgIn.Behavior as DefaultControlBehavior;
                            if (dg != null && sgIn.Component != null && sgIn.Component.Site != null)
                            {
                                dg.OnMouseMove(sgIn, e.Button, new Point(e.X, e.Y));
                            }
                        }
                    }
                    if (SelectedGlyphs.Count > 0)
                    {
                        constraintService.EndResizeCapture(e.Button, new Point(e.X, e.Y));
                    }
                }
                #endregion
                #region Drag

                private void BeginDragSelectedGlyphs()
                {

                    // Reset first so an early return leaves no stale effect.
                    targetEffects = DragDropEffects.None;

                    if (SelectedGlyphs.Count == 0) { return; }
                    var rcd = SelectedGlyphs[0].ComponentDesigner as ReportComponentDesigner;
                    if (rcd == null) { return; }
                    // The drop target starts as the parent of the first selected item. Without a
                    // parent control glyph and behavior, the drag starts with the pressed glyph as
                    // container.
                    rcd = rcd.Parent;
                    if (rcd == null || rcd.ControlGlyph == null || rcd.ControlGlyph.Behavior == null) { return; }
                    foreach (Glyph sg in SelectedGlyphs)
                    {
                        // Every selected glyph's behavior is told that the drag began before the
                        // container hears drag-enter at the press point.
                        sg.Behavior.OnBeginDrag(sg, EventArgs.Empty);
                    }
                    containerGlyph = rcd.ControlGlyph;
                    DragEventArgs dea = GetDragEventArgs(point);
                    constraintService.SizeMoveBehaviour.OnDragEnter(containerGlyph, dea);
                    rcd.ControlGlyph.Behavior.OnDragEnter(containerGlyph, dea);
                    targetEffects = dea.Effect;
                }

                ///<summary>
                ///Called during the MouseOver mode of a drag operation. This drags
                ///a simulated Glyph border from its original location to a new location
                ///at the mouse cursor.
                ///</summary>
                ///<param name="pt">
                ///The current mouse position.
                ///</param>
                private void DragOverSelectedGlyphs(Point pt)
                {
                    Behavior behaviour = containerGlyph == null ? null : containerGlyph.Behavior;
                    Glyph tmpGlyph = containerGlyph;
                    // Hit testing skips the dragged glyphs, so the target is what lies beneath
                    // them.
                    Cursor cnd = adornerWindow.HitTestAdorners(pt, SkipGlyphs, out containerGlyph);
                    containerGlyph = ReportDesignHelpers.GetDragTargetGlyph(containerGlyph);
                    if (cnd == null || containerGlyph == null || containerGlyph.Behavior == null)
                    {
                        // With no target the cursor shows No, and the previous target hears
                        // drag-leave.
                        if (behaviour != null) { behaviour.OnDragLeave(tmpGlyph, EventArgs.Empty); }
                        adornerWindow.Cursor = Cursors.No;
                        return;
                    }

                    if (behaviour != containerGlyph.Behavior)
                    {
                        if (behaviour != null) { behaviour.OnDragLeave(tmpGlyph, EventArgs.Empty); }
                        // A new target is entered with arguments at the original press point.
                        // Drag-over then uses the current point.
                        containerGlyph.Behavior.OnDragEnter(containerGlyph, GetDragEventArgs(point));
                    }

                    DragEventArgs dea = GetDragEventArgs(pt);
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(MouseButtons.None, pt);
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragOver(containerGlyph, dea);
                    containerGlyph.Behavior.OnDragOver(containerGlyph, dea);
                    targetEffects = dea.Effect;

                    // Neither copy nor move allowed shows the No cursor. Otherwise the target
                    // gives its own feedback.
                    if ((targetEffects & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
                    {
                        adornerWindow.Cursor = Cursors.No;
                    }
                    else
                    {
                        containerGlyph.Behavior.OnGiveFeedback(containerGlyph, new GiveFeedbackEventArgs(targetEffects, false));
                    }
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(MouseButtons.None, pt);
                }

                ///<summary>
                ///Called when we're in the process of drag and drop and we want to end the
                ///process by dropping the components in their new places.
                ///</summary>
                ///<param name="e">
                ///Mouse click event information.
                ///</param>
                private void EndDragSelectedGlyphs(MouseEventArgs e)
                {
                    if (SelectedGlyphs != null)
                    {
                        foreach (Glyph sg in SelectedGlyphs)
                        {
                            // Every selected glyph hears mouse-up before any drop. A null event
                            // reports button value 0.
                            sg.Behavior.OnMouseUp(sg, e != null ? e.Button : 0);
                        }
                    }
                    // A null event (Escape or a new press) cancels: the last target hears leave
                    // and nothing is dropped.
                    if (e == null)
                    {
                        if (containerGlyph != null && containerGlyph.Behavior != null)
                        {
                            containerGlyph.Behavior.OnDragLeave(containerGlyph, EventArgs.Empty);
                        }
                        return;
                    }
                    Glyph tgh = containerGlyph;
                    Behavior bh = containerGlyph == null ? null : containerGlyph.Behavior;
                    Cursor cnd = adornerWindow.HitTestAdorners(new Point(e.X, e.Y), SkipGlyphs, out containerGlyph);
                    containerGlyph = ReportDesignHelpers.GetDragTargetGlyph(containerGlyph);
                    // Dropping happens only when the release hits the same glyph that received the
                    // last drag-over. Otherwise the old target hears leave.
                    if (cnd == null || containerGlyph == null || containerGlyph.Behavior == null || containerGlyph != tgh)
                    {
                        if (bh != null) { bh.OnDragLeave(tgh, EventArgs.Empty); }
                        return;
                    }
                    DragEventArgs dea = GetDragEventArgs(new Point(e.X, e.Y));
                    containerGlyph.Behavior.OnDragDrop(containerGlyph, dea);
                }
                #endregion

                #region Helper methods

                private DragEventArgs GetDragEventArgs(Point p)
                {
                    // The data object wraps the selected glyph collection. Copy and move are
                    // allowed, the key state is read live, and the effect starts as None for
                    // behaviors to set.
                    return new DragEventArgs(new DataObject(SelectedGlyphs), Behavior.GetKeyState(), p.X, p.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                }

                private void RememberSelectedGlyphs(Glyph glyph, Adorner adorner)
                {
                    if (adorner == null) { return; }
                    if (glyph == null) { return; }
                    // A glyph that is not a ControlBodyGlyph is tracked alone.
                    var g = glyph as ControlBodyGlyph;
                    if (g == null)
                    {
                        selectedGlyphs.Add(glyph);
                        return;
                    }
                    foreach (var gg in adorner.Glyphs)
                    {
                        var cg = gg as ControlBodyGlyph;
                        if (cg != null)
                        {
                            var cd = cg.ComponentDesigner as ReportComponentDesigner;
                            var scd = cd;
                            // Only selected control glyphs whose designer shares the pressed
                            // glyph's parent designer are gathered, in adorner order. Selected
                            // items in other containers stay put, and the pressed glyph is
                            // included only if selected.
                            if (cd != null && scd.IsComponentSelected && g.ComponentDesigner != null && g.ComponentDesigner.Parent == cg.ComponentDesigner.Parent)
                            {
                                selectedGlyphs.Add(cg);
                            }
                        }
                    }
                }

                private void RememberSkipGlyphs(Glyph glyph)
                {
                    // Skip glyphs are the selected glyphs plus the first FixedSizeGlyph of the
                    // pressed component, so neither can become a drop target.
                    skipGlyphs = new GlyphCollection();
                    skipGlyphs.AddRange(SelectedGlyphs);
                    if (glyph == null) { return; }
                    var controlBodyGlyph = glyph as ControlBodyGlyph;
                    if (controlBodyGlyph == null) { return; }
                    foreach (var adorner in adornerWindow.BehaviorService.Adorners)
                    {
                        foreach (Glyph g in ((Adorner)adorner).Glyphs)
                        {
                            if (g is FixedSizeGlyph && g.Component == controlBodyGlyph.Component)
                            {
                                skipGlyphs.Add(g);
                                return;
                            }
                        }
                    }
                }
                #endregion
            }

        }

        #region Glyph method

        /// <summary>Adds a Glyph to the default Adorner.</summary>
        /// <param name="glyph">The Glyph to add to the default Adorner.</param>
        public void AddToDefaultAdorner(Glyph glyph)
        {
            // A null glyph is ignored, and a glyph already in the default adorner is not added
            // again.
            if (glyph == null)
            {
                return;
            }
            if (!_defaultAdorner.Glyphs.Contains(glyph))
            {
                var i = -1;
                var component = glyph.Component as IReportComponent;
                if (component != null)
                {
                    for (var count = 0; count < _defaultAdorner.Glyphs.Count; count++)
                    {
                        var item = _defaultAdorner.Glyphs[count].Component as IReportComponent;

                        // Glyphs of the same component and glyphs of nested components push the
                        // insertion point after them. This places the new glyph below its own
                        // children.
                        if (((_defaultAdorner.Glyphs[count] != glyph && _defaultAdorner.Glyphs[count].Component == glyph.Component) || IsContainedIn(item, component as IReportComponentContainer)))
                        {
                            i = count + 1;
                        }
                        else
                        {
                            if (item != null && item.Parent == component.Parent)
                            {
                                // The first sibling found fixes the place by ZIndex. See the
                                // two-argument GetGlyphPlacement.
                                i = GetGlyphPlacement(component, count);
                                break;
                            }
                        }
                    }
                }
                // With no neighbour found, the glyph goes at its parent's place. The parent comes
                // from the designer tree when available, otherwise from the component. That puts
                // it just above the parent's glyph.
                if (i < 0 && component != null)
                {
                    IReportComponent parent;
                    if (ServiceProvider != null &&
                        ServiceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost &&
                        designerHost.GetDesigner(component) is ReportComponentDesigner designer &&
                        designer.Parent is ReportComponentDesigner dParent && dParent.Component != null)
                    {
                        parent = dParent.Component as IReportComponent;
                    }
                    else
                    {
                        parent = component.Parent;
                    }
                    if (parent != null)
                    {
                        i = GetGlyphPlacement(parent);
                    }
                }
                if (i >= 0)
                {
                    _defaultAdorner.Glyphs.Insert(i, glyph);
                }
                else
                {
                    // With no place found, the glyph goes on top, at index 0.
                    _defaultAdorner.Glyphs.Insert(0, glyph);
                }

                // Nested designers hosted as child controls have their glyphs added as well,
                // recursively through the designer overload.
                if (glyph.ComponentDesigner != null && glyph.ComponentDesigner.Controls.Count > 0)
                {
                    foreach (Control c in glyph.ComponentDesigner.Controls)
                    {
                        if (c is ReportComponentDesigner tc)
                        {
                            AddToDefaultAdorner(tc);
                        }
                    }
                }
            }
        }

        internal void AddToDefaultAdorner(ReportComponentDesigner designer)
        {
            if (designer == null)
            {
                return;
            }
            // Adds each default glyph of the designer, then tells the designer its control glyph
            // is in place. This also happens when it has no glyphs.
            GlyphCollection glyphCollection = designer.GetDefaultGlyphs();

            if (glyphCollection != null)
            {
                if (glyphCollection.Count > 0)
                {
                    foreach (Glyph g in glyphCollection)
                    {
                        AddToDefaultAdorner(g);
                    }
                }
            }

            designer.OnControlGlyphInitialized();
        }

        internal void RemoveFromDefaultAdorner(Glyph glyph)
        {
            if ((glyph != null) && (_defaultAdorner != null) && (_defaultAdorner.Glyphs != null))
            {
                // Removes only from the default adorner. Other adorners keep the glyph (compare
                // RemoveGlyph).
                _defaultAdorner.Glyphs.Remove(glyph);
            }
        }

        internal void RemoveFromDefaultAdorner(ReportComponentDesigner designer)
        {
            if (designer == null ||
              _defaultAdorner == null ||
              _defaultAdorner.Glyphs == null ||
              designer.ControlGlyph == null)
            {
                return;
            }

            var parent = designer.ControlGlyph.Component as IReportComponentContainer;
            int count = 0;
            // Removes every glyph of the designer's component and of components nested anywhere
            // within it. The index advances only when nothing was removed, because removal shifts
            // later glyphs down.
            while (count < _defaultAdorner.Glyphs.Count)
            {
                IReportComponent component = _defaultAdorner.Glyphs[count].Component as IReportComponent;
                if ((component == designer.ControlGlyph.Component) ||
                  ((parent != null) && IsContainedIn(component, parent)))
                {
                    _defaultAdorner.Glyphs.Remove(_defaultAdorner.Glyphs[count]);
                }
                else
                {
                    count++;
                }
            }
        }

        /// <summary>Removes the given Glyph from any Adorner that contains it.</summary>
        /// <param name="glyph">The Glyph to remove.</param>
        public void RemoveGlyph(Glyph glyph)
        {
            // Only the first adorner holding the glyph loses it.
            foreach (Adorner adorner in Adorners)
            {
                if (adorner.Glyphs.Contains(glyph))
                {
                    adorner.Glyphs.Remove(glyph);
                    break;
                }
            }
        }
        #endregion

        #region ProcessKeyDown

        internal bool ProcessKeyDown(Message m)
        {
            // Key-down messages from the host go to the adorner window's handling of the
            // selection.
            return _adornerWindow.ProcessKeyDown(m);
        }

        /// <summary>Filters out a message before it is dispatched.</summary>
        /// <returns>true if the message was filtered and should not be dispatched; false if the message was not filtered and should be dispatched.</returns>
        /// <param name="m">The message to be dispatched; you cannot modify this message.</param>
        internal bool PreProcessKeyMessage(ref Message m)
        {
            return _adornerWindow.PreProcessMessage(ref m);
        }

        internal bool PreProcessMouseWheel(MouseEventArgs e)
        {
            return _adornerWindow.PreProcessMouseWheel(e);
        }

        internal IComponent GetPrimarySelection()
        {
            // Null when the selection service is missing or the primary selection is not a
            // component.
            return selectionService != null ? selectionService.PrimarySelection as IComponent : null;
        }
        #endregion

        #region Stacking Order Management

        /// <summary>Brings the Glyph to just before the base glyph in the stacking order.</summary>
        /// <param name="glyphToMove">The Glyph to move.</param>
        /// <param name="glyphBase">The Glyph to move it in front of.</param>
        public void BringGlyphToFront(Glyph glyphToMove, Glyph glyphBase)
        {
            if (glyphToMove == null || glyphBase == null)
            {
                return;
            }
            // Moves glyphToMove into glyphBase's index, pushing the base one step behind it. In
            // [X, B, M], bringing M before B gives [X, M, B]. Nothing happens if the base is
            // absent or the glyph is already above it.
            int destinationIndex = _defaultAdorner.Glyphs.IndexOf(glyphBase);
            int currentIndex = _defaultAdorner.Glyphs.IndexOf(glyphToMove);
            if (destinationIndex == -1)
            {
                return;
            }
            if ((destinationIndex < currentIndex) || (currentIndex < 0))
            {
                if (currentIndex >= 0)
                {
                    _defaultAdorner.Glyphs.Remove(glyphToMove);
                }
                _defaultAdorner.Glyphs.Insert(destinationIndex, glyphToMove);
            }
        }

        /// <summary>Sets the current toolbox item used by double clicking in CoreDesignForm as a current toolbox item used by double clicking in Designer.</summary>
        /// <param name="currentItem">Guid of selected toolbox item</param>
        public void SetCurrentToolboxItemFromGuid(Guid currentItem)
        {
            if (ToolboxService != null)
            {
                // Selects each toolbox item whose type name matches the type found for the Guid,
                // so the last match wins.
                ReportItemToolboxProvider2 tmpClass = new ReportItemToolboxProvider2();
                var type = tmpClass.GetReportItem(currentItem);
                foreach (ToolboxItem itemInCollection in ToolboxService.GetToolboxItems())
                {
                    if (itemInCollection.TypeName == type.FullName)
                    {
                        ToolboxService.SetSelectedToolboxItem(itemInCollection);
                    }
                }
            }
        }

        /// <summary>Brings the Glyph just behind the base glyph in the stacking order.</summary>
        /// <param name="glyphToMove">The Glyph to move.</param>
        /// <param name="glyphBase">The Glyph to move it behind of.</param>
        public void SendGlyphToBack(Glyph glyphToMove, Glyph glyphBase)
        {
            if (glyphToMove == null || glyphBase == null)
            {
                return;
            }
            // Places glyphToMove directly after glyphBase. From [M, X, B], sending M behind B
            // gives [X, B, M]. Removing M first shifts B down, which the decrement accounts for.
            // An absent glyph is inserted after the base.
            int destinationIndex = _defaultAdorner.Glyphs.IndexOf(glyphBase);
            int currentIndex = _defaultAdorner.Glyphs.IndexOf(glyphToMove);
            if (destinationIndex == currentIndex)
            {
                return;
            }
            if (destinationIndex == -1)
            {
                return;
            }
            if ((destinationIndex > currentIndex) || (currentIndex < 0))
            {
                if (currentIndex >= 0)
                {
                    _defaultAdorner.Glyphs.Remove(glyphToMove);
                    destinationIndex--;
                }
                _defaultAdorner.Glyphs.Insert(destinationIndex + 1, glyphToMove);
            }
        }
        #endregion

        #region Methods
        internal Rectangle GetAllGlyphsOutline(ReportComponentDesigner component)
        {
            // Unites the bounds of all glyphs of the designer across every adorner. With no glyphs
            // the result is the empty default rectangle.
            Rectangle bounds = default(Rectangle);
            foreach (Adorner adorner in Adorners)
            {
                foreach (Glyph g in adorner.Glyphs)
                {
                    if (g.ComponentDesigner == component)
                    {
                        bounds = Rectangle.Union(bounds, g.Bounds);
                    }
                }
            }
            return bounds;
        }

        internal void PaintGlyphsOnTop(Glyph glyph, RectangleF clipRect)
        {
            // Nothing is repainted when the glyph lies outside the window's client area, or while
            // another such repaint is in progress.
            var r = _adornerWindow.ClientRectangle;
            if (!r.IsEmpty)
            {
                if (!r.IntersectsWith(glyph.ClipBounds)) { return; } // Repaint only if this area is visible
            }
            if (repaintingGuard) { return; }
            if (glyph == null)
            {
                if (!_defaultAdorner.Glyphs.Contains(glyph)) { return; }
            }
            repaintingGuard = true;
            // The shared Graphics is clipped to the owner client first, then narrowed to the
            // requested rectangle.
            System.Drawing.Graphics g = AdornerWindowGraphics;
            // If a specific clip rect has been requested, set the clip rect
            g.SetClip(clipRect, CombineMode.Intersect);
            // Redraws glyphs stacked above the given one in the default adorner, then every
            // adorner placed before the default adorner, all of them fully, so overlays stay on
            // top.
            _adornerWindow.DrawGlyphs(g, _defaultAdorner, glyph);
            int defaultAdornerIndex;
            if ((defaultAdornerIndex = Adorners.IndexOf(_defaultAdorner)) > 0) // Adorners above the default adorner are painted as well
            {
                for (int i = defaultAdornerIndex - 1; i >= 0; i--)
                {
                    _adornerWindow.DrawGlyphs(g, Adorners[i], null);
                }
            }
            repaintingGuard = false;
        }

        internal Region GetGlyphsOnTop(Glyph stopAt)
        {
            // Returns null when the glyph is off screen or no glyph above it overlaps it. It
            // returns an empty region when the glyph is first in its adorner or in no adorner.
            var cr = _adornerWindow.ClientRectangle;
            var crEmpty = cr.IsEmpty;
            if (!crEmpty)
            {
                if (!cr.IntersectsWith(stopAt.ClipBounds)) { return null; } // Repaint only if this area is visible
            }
            Adorner adorner = GetGlyphAdorner(stopAt);
            int start;
            if (adorner == null || (start = adorner.Glyphs.IndexOf(stopAt)) <= 0) { return new Region(Rectangle.Empty); }
            Region result = null;
            Rectangle bounds = stopAt.Bounds;
            // Unites the clip regions of the glyphs above stopAt that are on screen and overlap
            // its bounds.
            for (int i = start - 1; i >= 0; i--)
            {
                var g = adorner.Glyphs[i];
                var c = g.ClipBounds;
                if (crEmpty || cr.IntersectsWith(c))
                {
                    var clipRegion = g.ClipRegion;
                    if (g != null && clipRegion.IsVisible(bounds))
                    {
                        if (result == null)
                        {
                            result = clipRegion;
                        }
                        else
                        {
                            result.Union(clipRegion);
                        }
                    }
                }
            }
            return result;
        }

        internal void MovePeers(ReportItemDesigner designer, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize oldSize, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize newSize)
        {
            if (designer == null)
            {
                return;
            }
            // A height change pushes items below. A width change pushes items to the right. Both
            // can happen in one call.
            if (oldSize.Height != newSize.Height)
            {
                MoveItemsBelow(designer, oldSize.Height, newSize.Height);
            }
            if (oldSize.Width != newSize.Width)
            {
                MoveItemsOnRight(designer, oldSize.Width, newSize.Width);
            }
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            // Safe to call twice. The cached Graphics is disposed before the window it was created
            // from.
            if (_isDisposed) { return; }
            if (graphics != null)
            {
                graphics.Dispose();
                graphics = null;
            }
            if (_adornerWindow != null)
            {
                _adornerWindow.Dispose();
                _adornerWindow = null;
            }
            _adorners.Clear();
            _defaultAdorner = null;
            _isDisposed = true;
        }
        #endregion
        private Adorner GetGlyphAdorner(Glyph glyph)
        {
            // Returns the first adorner holding the glyph, or null.
            Adorner hitAdorner = null;
            foreach (Adorner adorner in Adorners)
            {
                if (adorner.Glyphs.Contains(glyph)) { return adorner; }
            }
            return hitAdorner;
        }

        #region GetTrackSelectionService
        private ITrackSelectionService GetTrackSelectionService()
        {
            // Looked up once a provider exists. A null result is looked up again on the next call.
            if (_trackSelection == null)
            {
                if (ServiceProvider != null)
                {
                    _trackSelection = ServiceProvider.GetService(typeof(ITrackSelectionService)) as ITrackSelectionService;
                }
            }
            return _trackSelection;
        }
        #endregion

        #region Implementation
        #region Properties
        private IServiceProvider ServiceProvider => _serviceProvider;

        internal CoreUIService CoreUIService => coreUIService;

        /// <summary>
        /// Looked up on first use. It stays null without a provider, and a null result is looked up
        /// again on a later call.
        /// </summary>
        private IMasterContentService MasterContentService
        {
            get
            {
                if (_masterContentService == null)
                {
                    if (ServiceProvider != null)
                    {
                        _masterContentService = ServiceProvider.GetService(typeof(IMasterContentService)) as IMasterContentService;
                    }
                }
                return _masterContentService;
            }
        }

        /// <summary>
        /// Cached after the first non-null lookup. Reading it with no provider throws.
        /// </summary>
        private IToolboxService ToolboxService => _toolboxService ?? (_toolboxService = ServiceProvider.GetService(typeof(IToolboxService)) as IToolboxService);

        private ICoreSelectionTrackService SelectionService => selectionService;

        private DataObjectNavigatorService2 DataObjectService => _dataObjectService ?? (_dataObjectService = _serviceProvider.GetService(typeof(DataObjectNavigatorService2)) as DataObjectNavigatorService2);

        internal Control AdornerWindowControl
        {
            get => _adornerWindow;
            // The setter casts, so any control other than an AdornerWindow2 throws
            // InvalidCastException.
            set => _adornerWindow = (AdornerWindow2)value;
        }
        private DesignSurfaceConstraintsService DesignSurfaceConstraintsService { get; set; }
        #endregion

        #region Methods
        private void CacheCommonServices()
        {
            // Read once at construction. Services registered later are not seen, except those
            // fetched lazily by the properties above.
            _designerActionService = ServiceProvider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            selectionService = ServiceProvider.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
            coreUIService = ServiceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
            _conversionService = ServiceProvider.GetService(typeof(ConversionService)) as ConversionService;
            DesignSurfaceConstraintsService = ServiceProvider.GetService(typeof(DesignSurfaceConstraintsService)) as DesignSurfaceConstraintsService;
        }

        /// <summary>
        /// True when parent is an ancestor of the component at any depth. A component is not
        /// contained in itself. A text box in a table inside rectangle R is contained in R.
        /// </summary>
        private static bool IsContainedIn(IReportComponent component, IReportComponentContainer parent)
        {
            if (component == null || parent == null) { return false; }
            while (component != null)
            {
                if (component.Parent == parent) { return true; }
                component = component.Parent;
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the component's own glyph if present. Otherwise it places the
        /// component from its first sibling by ZIndex, or returns -1 with no sibling either.
        /// </summary>
        private int GetGlyphPlacement(IReportComponent component)
        {
            var glyphs = _defaultAdorner.Glyphs;
            if (component == null || glyphs == null)
            {
                return -1;
            }
            var lastSibling = -1;
            for (var count = 0; count < _defaultAdorner.Glyphs.Count; count++)
            {
                var item = _defaultAdorner.Glyphs[count].Component as IReportComponent;
                if (item == component)
                {
                    return count;
                }
                if (item != null && lastSibling < 0 && item.Parent == component.Parent)
                {
                    lastSibling = count;
                }
            }

            return lastSibling >= 0 ? GetGlyphPlacement(component, lastSibling) : -1;
        }


        /// <summary>
        /// Walks from a sibling's index past siblings with a higher ZIndex and their descendants.
        /// It stops before the first sibling with a ZIndex less than or equal to the new one, ahead
        /// of that sibling's children. With [A-child, A(z5), B(z2)], adding C(z3) starting at A
        /// gives index 2, so the result is [A-child, A, C, B].
        /// </summary>
        private int GetGlyphPlacement(IReportComponent control, int glyphIndex)
        {
            var glyphs = _defaultAdorner.Glyphs;
            var component = control as ReportItem;

            if (component == null || glyphs == null)
            {
                return glyphIndex;
            }
            int count = glyphIndex;
            for (;
              count < glyphs.Count;
              count++)
            {
                var item = glyphs[count].Component as ReportItem;
                // An equal ZIndex places the new item above the existing sibling.
                if (item != null &&
                  item != component &&
                  item.Parent == control.Parent &&
                  item.ZIndex <= component.ZIndex)
                {
                    return FindFirstNonChild(item as IReportComponentContainer, count - 1);
                }
                // Leaving the parent's range stops the scan, so the item goes last among its
                // siblings.
                if (item == null || !IsContainedIn(item, control.Parent))
                {
                    break;
                }
            }
            return count;
        }

        /// <summary>
        /// Scans back from start while glyphs belong to the container. It returns the index just
        /// after the nearest non-child, which is where the container's block of children begins.
        /// </summary>
        private int FindFirstNonChild(IReportComponentContainer container, int start)
        {
            if (container == null) { return start + 1; }
            var glyphs = _defaultAdorner.Glyphs;
            if (start < 0 || glyphs == null)
            {
                return start + 1;
            }
            for (int count = start; count >= 0; count--)
            {
                if (!IsContainedIn(glyphs[count].Component as ReportItem, container))
                {
                    return count + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Candidates are siblings whose top is at or below the resized item's old bottom, sorted
        /// by top. Each candidate not yet moved gets a new top. That delta then moves it and every
        /// later unmoved candidate starting at or below its bottom, so each item moves at most once
        /// per call.
        /// </summary>
        private static void MoveItemsBelow(ReportComponentDesigner designer, Length oldSize, Length newSize)
        {
            var ri = designer.Component as ReportItem; if (ri == null) { return; }
            var container = ri.Parent as IRdlContainer; if (container == null) { return; }
            List<ReportItem> changed = new List<ReportItem>();
            Length oldTop = ri.Top + oldSize;
            Length maxBottom = default(Length);
            // Top is changed through a TypeDescriptor property descriptor, not by assigning the
            // property directly.
            var t = System.ComponentModel.TypeDescriptor.GetProperties(typeof(ReportItem))["Top"];
            foreach (ReportItem item in container.ReportItems)
            {
                if (item != ri)
                {
                    if (ReportDesignHelpers.ApproxLess(item.Top, oldTop))
                    {
                        Length bottom = item.Top + item.Height;
                        if (maxBottom.IsUndefined || ReportDesignHelpers.ApproxGreater(bottom, maxBottom))
                        {
                            maxBottom = bottom;
                        }
                    }
                    else
                    {
                        changed.Add(item);
                    }
                }
            }

            changed.Sort(TopComparer.Instance);
            List<ReportItem> moved = new List<ReportItem>();
            foreach (ReportItem item in changed)
            {
                if (!moved.Contains(item))
                {
                    Length newTop = GetNewItemTop(container.ReportItems, item, ri, oldSize, newSize);
                    Length delta = newTop - item.Top;
                    // Candidates with no real shift are skipped, so they do not drag the items
                    // below them along.
                    if (ReportDesignHelpers.ApproxEquals(delta.ToTwips(), 0))
                    {
                        continue;
                    }
                    Length edge = item.Top + item.Height;
                    for (int i = changed.IndexOf(item); i < changed.Count; i++)
                    {
                        ReportItem temp = changed[i];
                        if (!moved.Contains(temp))
                        {
                            if (ReportDesignHelpers.ApproxGreaterOrEquals(temp.Top, edge) || temp == item)
                            {
                                t.SetValue(temp, temp.Top + delta);
                                moved.Add(temp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same push as MoveItemsBelow along the horizontal axis. Candidates start at or right
        /// of the old right edge and are sorted by left.
        /// </summary>
        private static void MoveItemsOnRight(ReportComponentDesigner designer, Length oldSize, Length newSize)
        {
            var ri = designer.Component as ReportItem; if (ri == null) { return; }
            var container = ri.Parent as IRdlContainer; if (container == null) { return; }
            List<ReportItem> changed = new List<ReportItem>();
            Length oldLeft = ri.Left + oldSize;
            var left = System.ComponentModel.TypeDescriptor.GetProperties(typeof(ReportItem))["Left"];
            foreach (ReportItem item in container.ReportItems)
            {
                if (item != ri && ReportDesignHelpers.ApproxGreaterOrEquals(item.Left, oldLeft))
                {
                    changed.Add(item);
                }
            }
            changed.Sort(LeftComparer.Instance);
            List<ReportItem> moved = new List<ReportItem>();
            foreach (ReportItem item in changed)
            {
                if (!moved.Contains(item))
                {
                    Length newLeft = GetNewItemLeft(container.ReportItems, item, ri, oldSize, newSize);
                    Length delta = newLeft - item.Left;
                    if (ReportDesignHelpers.ApproxEquals(delta.ToTwips(), 0))
                    {
                        continue;
                    }
                    Length edge = item.Left + item.Width;
                    for (int i = changed.IndexOf(item); i < changed.Count; i++)
                    {
                        ReportItem temp = changed[i];
                        if (!moved.Contains(temp))
                        {
                            if (ReportDesignHelpers.ApproxGreaterOrEquals(temp.Left, edge) || temp == item)
                            {
                                left.SetValue(temp, temp.Left + delta);
                                moved.Add(temp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the gap between source and the nearest item on its left. If target's old right was
        /// 100, source is at 130 and nothing else lies between, growing target to 150 gives 180 and
        /// shrinking to 80 gives 110. When another item is nearer, the smaller gap counts, and
        /// shrinking moves source only when target was the nearer one.
        /// </summary>
        private static Length GetNewItemLeft(IEnumerable<ReportItem> items, ReportItem source, ReportItem target, Length oldLength, Length newLength)
        {
            Length minRight, maxLeftForOldLength = default(Length), maxLeftForNewLength = default(Length), maxRightForOldLength = default(Length), maxRightForNewLength = default(Length), newSpan;
            foreach (ReportItem item in items)
            {
                if (item != source)
                {
                    Length right = item == target ? target.Left + oldLength : item.Left + item.Width;
                    newSpan = source.Left - right;
                    if (newSpan.ToTwips() >= 0)
                    {
                        if (item == target)
                        {
                            maxLeftForNewLength = newSpan;
                            maxRightForOldLength = source.Left - (target.Left + newLength);
                        }
                        else if (maxLeftForOldLength.IsUndefined || ReportDesignHelpers.ApproxGreater(maxLeftForOldLength, newSpan))
                        {
                            maxLeftForOldLength = newSpan;
                            maxRightForNewLength = right;
                        }
                    }
                }
            }
            // With nothing to the left of source, it does not move.
            if (maxLeftForOldLength.IsUndefined && maxLeftForNewLength.IsUndefined)
            {
                return source.Left;
            }
            newSpan = maxLeftForOldLength.IsUndefined ? maxLeftForNewLength : Length.FromTwips(Math.Min(maxLeftForOldLength.ToTwips(), maxLeftForNewLength.ToTwips()), maxLeftForOldLength.OriginalUnit);
            minRight = maxRightForOldLength;
            if (newLength > oldLength && minRight < newSpan)
            {
                return source.Left + (newSpan - minRight);
            }
            if (newLength < oldLength)
            {
                if (maxLeftForOldLength.IsUndefined || maxLeftForNewLength < maxLeftForOldLength)
                {
                    if (maxLeftForOldLength.IsUndefined)
                    {
                        return source.Left + (newLength - oldLength);
                    }
                    if (ReportDesignHelpers.ApproxGreater(target.Left + newLength, maxRightForNewLength))
                    {
                        maxRightForNewLength = target.Left + newLength;
                    }
                    return maxRightForNewLength + newSpan;
                }
            }

            return source.Left;
        }

        /// <summary>
        /// The vertical counterpart of GetNewItemLeft. It keeps the gap between source and the
        /// nearest item above it when target's height changes.
        /// </summary>
        private static Length GetNewItemTop(IEnumerable<ReportItem> items, ReportItem source, ReportItem target, Length oldLength, Length newLength)
        {
            Length minBottom, maxTopForOldLength = default(Length), maxTopForNewLength = default(Length), maxBottomForOldLength = default(Length), maxBottomForNewLength = default(Length), newSpan;
            foreach (ReportItem item in items)
            {
                if (item != source)
                {
                    Length bottom = item == target ? target.Top + oldLength : item.Top + item.Height;
                    newSpan = source.Top - bottom;
                    if (newSpan.ToTwips() >= 0)
                    {
                        if (item == target)
                        {
                            maxTopForNewLength = newSpan;
                            maxBottomForOldLength = source.Top - (target.Top + newLength);
                        }
                        else if (maxTopForOldLength.IsUndefined || ReportDesignHelpers.ApproxGreater(maxTopForOldLength, newSpan))
                        {
                            maxTopForOldLength = newSpan;
                            maxBottomForNewLength = bottom;
                        }
                    }
                }
            }
            // With nothing above source, it does not move.
            if (maxTopForOldLength.IsUndefined && maxTopForNewLength.IsUndefined)
            {
                return source.Top;
            }
            newSpan = maxTopForOldLength.IsUndefined ? maxTopForNewLength : Length.FromTwips(Math.Min(maxTopForOldLength.ToTwips(), maxTopForNewLength.ToTwips()), maxTopForOldLength.OriginalUnit);
            minBottom = maxBottomForOldLength;
            if (newLength > oldLength && minBottom < newSpan)
            {
                return source.Top + (newSpan - minBottom);
            }
            if (newLength < oldLength)
            {
                if (maxTopForOldLength.IsUndefined || maxTopForNewLength < maxTopForOldLength)
                {
                    if (maxTopForOldLength.IsUndefined)
                    {
                        return source.Top + (newLength - oldLength);
                    }
                    if (ReportDesignHelpers.ApproxGreater(target.Top + newLength, maxBottomForNewLength))
                    {
                        maxBottomForNewLength = target.Top + newLength;
                    }
                    return maxBottomForNewLength + newSpan;
                }
            }
            return source.Top;
        }
        #endregion

        internal void AdjustAdornerWindowBounds()
        {
            // Public entry for refitting the overlay to the owner, the same work done on each
            // owner size change.
            _adornerWindow.AdjustBounds();
        }
        #endregion
    }
}
