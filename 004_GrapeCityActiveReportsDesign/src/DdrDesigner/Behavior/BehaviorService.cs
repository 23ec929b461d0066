/*
 * Provides the overlay layer of a report design surface: an ordered collection of adorners holding
 * glyphs, a stack of behaviors, and a transparent AdornerWindow child control laid over the
 * ReportDefinitionDesigner that paints the glyphs and routes mouse, keyboard and drag-drop input
 * to their behaviors. Designers register glyphs in the default adorner through
 * AddToDefaultAdorner, which keeps them in z-order; index 0 is the topmost glyph, so painting
 * walks each adorner from its last glyph to its first and hit testing walks from its first glyph
 * to its last. A mouse down creates a TrackingInfo that starts mouse capture once the pointer
 * leaves a small drag box, and then drives move or resize through the IMoveResizeCapture service.
 * External drags go through AdornerDragDropTracker instead. MovePeers shifts sibling items after a
 * resize so the gaps between them are kept. Services are fetched once by CacheCommonServices in
 * the constructor, and several members assume they were found.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior {
    using DecorationLayer2 = GrapeCity.ActiveReports.Design.Win.Internal.DecorationManager;
    using TrackSelectionService = GrapeCity.ActiveReports.Design.ITrackSelectionService;
    using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
    /// <summary>
    /// Owns the adorners, the behavior stack and the overlay window of one report designer. Dispose
    /// releases the cached Graphics and the window and clears the adorners, after which the
    /// Invalidate and Update methods do nothing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class BehaviorService : IDisposable {
        /// <summary>
        /// Ordered adorner list. The default adorner is added first, so it starts at index 0.
        /// PaintImpl removes adorners that are null or have no glyphs while it paints.
        /// </summary>
        readonly BehaviorServiceAdornerCollection _adorners;
        /// <summary>
        /// Created on first use of AdornerWindowGraphics and kept until Dispose, so the same
        /// Graphics object is shared by every caller.
        /// </summary>
        Graphics? graphics;
        /// <summary>
        /// Set while PaintGlyphsOnTop draws, so that a nested call made during that drawing returns
        /// at once instead of painting again.
        /// </summary>
        bool repaintingGuard;
        bool _isDisposed = false;
        /// <summary>
        /// Fetched from the service provider on first use by GetTrackSelectionService and then
        /// cached.
        /// </summary>
        TrackSelectionService? _trackSelection;
        readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Filled once by CacheCommonServices. It stays null when the provider has no
        /// ICoreSelectionTrackService, which is why several callers test for null first.
        /// </summary>
        ICoreSelectionTrackService? selectionService;
        CoreUIService coreUIService;
        IMasterContentService? _masterContentService;
        IToolboxService? _toolboxService;
        IDataObjectNavigatorFactory? _dataObjectService;
        /// <summary>
        /// The overlay control that paints and receives input. Dispose sets it to null, which the
        /// Invalidate and Update methods allow for through their null-conditional calls.
        /// </summary>
        AdornerWindow _adornerWindow;
        readonly BehaviorStack _behaviourStack;
        DesignerActionUIService? _designerActionService;
        ConversionService _conversionService;
        /// <summary>
        /// The behavior pushed last through PushCaptureBehavior. It is cleared only when that same
        /// behavior is popped.
        /// </summary>
        Behavior? _captureBehavior;
        /// <summary>
        /// Adorner that holds the control glyphs of all designers in z-order. AddToDefaultAdorner,
        /// the Remove methods, BringGlyphToFront and SendGlyphToBack work on it alone.
        /// </summary>
        Adorner _defaultAdorner;

        /// <summary>
        /// Builds a new list on each call. Callers can therefore iterate it while painting removes
        /// empty adorners from the live collection.
        /// </summary>
        internal List<Adorner> ReadOnlyAdorners => _adorners.Cast<Adorner>().ToList();

        public BehaviorServiceAdornerCollection Adorners => _adorners;

        /// <summary>
        /// Returns the cached window Graphics with its clip reset to the sections panel area on
        /// every access. A clip narrowed by an earlier caller, such as PaintGlyphsOnTop, therefore
        /// does not carry over to the next caller.
        /// </summary>
        public Graphics AdornerWindowGraphics {
            get {
                if (graphics is null) {
                    graphics = _adornerWindow.CreateGraphics();
                }

                graphics.SetClip(_adornerWindow.GetOwnerClient());
                return graphics;
            }
        }

        public Point AdornerWindowPointToScreen(Point point) {
            return _adornerWindow.PointToScreen(point);
        }

        public Point AdornerWindowToScreen() {
            return _adornerWindow.ToScreen();
        }

        /// <summary>
        /// Gives an empty rectangle once the window is disposed, so layout code that runs during
        /// teardown does not touch a dead control.
        /// </summary>
        public Rectangle ControlRectInAdornerWindow(Control control) {
            if (_adornerWindow.IsDisposed) {
                return Rectangle.Empty;
            }
            return _adornerWindow.ControlRect(control);
        }

        public Point ControlToAdornerWindow(Control control) {
            return _adornerWindow.ControlLocation(control);
        }

        /// <summary>
        /// Invalidation passes true so child controls of the overlay repaint too. After Dispose
        /// these calls do nothing because the window field is null.
        /// </summary>
        public void Invalidate() { _adornerWindow?.Invalidate(true); }
        public void Invalidate(Rectangle rect) { _adornerWindow?.Invalidate(rect, true); }
        public void Invalidate(Region region) { _adornerWindow?.Invalidate(region, true); }
        public void Update() { _adornerWindow?.Update(); }

        public Point MapAdornerWindowPoint(IntPtr handle, Point point) {
            return _adornerWindow.MapWindowPoint(handle, point);
        }

        public Point ScreenToAdornerWindow(Point point) {
            return _adornerWindow.ScreenToWindow(point);
        }

        public Behavior? CurrentBehavior {
            get { return _behaviourStack.Current; }
        }

        /// <summary>
        /// Asks the stack for the behavior next to the given one, so a behavior can hand an event
        /// on to the one beside it.
        /// </summary>
        public Behavior? GetNextBehavior(Behavior behavior) {
            return _behaviourStack.GetNext(behavior);
        }

        /// <summary>
        /// Removes the behavior from the stack. If it was the capture behavior, the capture is
        /// dropped too, so a stale capture never outlives its behavior.
        /// </summary>
        public Behavior? PopBehavior(Behavior behavior) {
            Behavior pop = _behaviourStack.Pop(behavior);
            if(pop != null) {
                if(pop == _captureBehavior) {
                    _captureBehavior = null;
                }
            }
            return pop;
        }

        public void PushBehavior(Behavior behavior) {
            _behaviourStack.Push(behavior);
        }

        /// <summary>
        /// Same as PushBehavior but also records the behavior as the capture owner until
        /// PopBehavior removes it.
        /// </summary>
        public void PushCaptureBehavior(Behavior behavior) {
            _behaviourStack.Push(behavior);
            _captureBehavior = behavior;
        }

        /// <summary>
        /// Pan and MarqueeZoom switch the AdornerWindow mouse handlers away from glyph interaction;
        /// any other value gives normal selection and editing.
        /// </summary>
        internal MouseMode MouseMode { get; set; }

        /// <summary>
        /// Reads the live keyboard state through Control.ModifierKeys, not the state stored in a
        /// particular event, so the result reflects the moment of the call.
        /// </summary>
        internal static bool IsControlPressed =>
                (Control.ModifierKeys & Keys.Control) == Keys.Control;

        internal static bool IsShiftPressed =>
                (Control.ModifierKeys & Keys.Shift) == Keys.Shift;

        internal bool RepaintingDisabled { get; set; }

        /// <summary>
        /// Null when there is no service provider or no toolbox service; otherwise the item the
        /// toolbox currently has selected, which may also be null.
        /// </summary>
        internal ToolboxItem? CurrentToolboxItem {
            get {
                return ServiceProvider is null || ToolboxService is null ? null : ToolboxService.GetSelectedToolboxItem();
            }
        }

        internal ConversionService ConversionService {
            get { return _conversionService; }
        }

        internal void SelectedToolboxItemUsed() {
            ToolboxService.SelectedToolboxItemUsed();
        }

        /// <summary>
        /// Creates a report item from the selected toolbox item inside the composite designer of
        /// the glyph. Returns false when no toolbox item is selected, when the glyph is missing,
        /// has no behavior or uses TransparentBehavior, when its designer is not composite or has
        /// no component, when no bitmap resolver is registered, or when the designer refuses the
        /// type at that point. Returns true only when the designer's Add produced an item.
        /// </summary>
        internal bool CreateToolboxItem(Glyph glyph, Point location, Size size) {
            if(CurrentToolboxItem is null) {
                return false;
            }
            if(glyph is null || glyph.Behavior is null || glyph.Behavior.GetType() == typeof(TransparentBehavior)) {
                return false;
            }
            if(!(glyph.ComponentDesigner is IReportItemCompositeDesigner designer) || glyph.Component is null) {
                return false;
            }
            // The resolver comes from GlobalServices, not from the service provider of this
            // instance.
            if(GlobalServices.Instance.GetService(typeof(IBitmapResolverService)) is not IBitmapResolverService reportItemManager) {
                return false;
            }
            // The toolbox item is matched to a report item type by full type name and full
            // assembly name together, so a type of the same name from another assembly does not
            // match.
            var reportItemType = reportItemManager.GetReportItem(itemInfo => itemInfo.Type.FullName == CurrentToolboxItem.TypeName && itemInfo.Type.Assembly.FullName == CurrentToolboxItem.AssemblyName.FullName);
            if(reportItemType is null || !designer.CanAccept(location, reportItemType)) {
                return false;
            }
            var initialLocation = new DesignPoint();
            var initialSize = new DesignSize();
            // A drag that went up or left gives a negative size. Except for lines, whose direction
            // matters, the rectangle is flipped: location (100,80) with size (-30,-20) becomes
            // location (70,60) with size (30,20).
            if(!reportItemType.Equals(typeof(Line))) {
                if(size.Width < 0) {
                    location.X += size.Width;
                    size.Width = -size.Width;
                }
                if(size.Height < 0) {
                    location.Y += size.Height;
                    size.Height = -size.Height;
                }
            }
            var resolver = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            // The point is made relative to the top-left corner of the glyph and then converted to
            // a grid point. An empty location leaves the default DesignPoint.
            if(!location.IsEmpty) {
                location = new Point(location.X - glyph.Bounds.Left, location.Y - glyph.Bounds.Top);
                initialLocation = _conversionService.ToGridPoint(location);
            }
            if(!size.IsEmpty) {
                // An empty size, as passed by a plain click from OnMouseUp, leaves the default
                // DesignSize; a dragged size is converted to grid units and zero sides are widened
                // by AjustSize.
                initialSize = AjustSize(_conversionService.ToGridSize(size));
            }
            // With Shift held, a line is snapped to the axis where it is longer. A drag of 1440 by
            // 200 twips keeps the width and sets the height to the culture service's zero length,
            // giving a horizontal line.
            if(reportItemType.Equals(typeof(Line)) && IsShiftPressed) {
                initialSize = Math.Abs(initialSize.Width.ToTwips()) > Math.Abs(initialSize.Height.ToTwips()) ? new DesignSize(initialSize.Width, resolver.ZeroLength) : new DesignSize(resolver.ZeroLength, initialSize.Height);
            }
            // The toolbox item is marked as used only when the designer actually added an item.
            var result = designer.Add(reportItemType, initialLocation, initialSize) is not null;
            if(result) {
                SelectedToolboxItemUsed();
            }
            return result;
        }

        /// <summary>
        /// Replaces a side equal to zero in its own unit with 0.1 inch, so a drag that collapsed to
        /// a line in one direction still creates an item that has some area.
        /// </summary>
        private DesignSize AjustSize(DesignSize initialSize) {
            var width = initialSize.Width == new Length(0, initialSize.Width.OriginalUnit) ? new Length("0.1in") : initialSize.Width;
            var height = initialSize.Height == new Length(0, initialSize.Height.OriginalUnit) ? new Length("0.1in") : initialSize.Height;
            return new DesignSize(width, height);
        }

        /// <summary>
        /// Builds the default adorner and the behavior stack, caches the services, and only then
        /// creates the overlay window, which attaches itself to the owner as a child control.
        /// </summary>
        internal BehaviorService(IServiceProvider serviceProvider, ReportDefinitionDesigner windowOwner) {
            _serviceProvider = serviceProvider;
            _adorners = new BehaviorServiceAdornerCollection();
            _defaultAdorner = new Adorner(this);
            _adorners.Add(_defaultAdorner);
            _behaviourStack = new BehaviorStack();
            CacheCommonServices();
            _adornerWindow = new AdornerWindow(this, windowOwner);
        }

        /// <summary>
        /// Transparent control laid over the designer. It paints all adorners, hit-tests glyphs for
        /// cursors and clicks, manages pan and marquee zoom modes, and forwards each mouse, key and
        /// drag event to EudService when that service is present.
        /// </summary>
        internal class AdornerWindow : Control {
            /// <summary>
            /// Size of one wheel notch in Windows mouse wheel messages. PreProcessMouseWheel
            /// divides the event delta by it, so one notch asks for one scale step.
            /// </summary>
            const float MouseWheelDelta = 120;
            const float ScaleChangePerWheelDelta = 0.1f;
            IDesignerHost? _designerHost = null;
            ReportDefinitionDesigner _owner;
            /// <summary>
            /// Glyph hit at mouse down. OnMouseUp creates a toolbox item only when the button comes
            /// up on this same glyph, and its finally block clears the field. In marquee mode it
            /// names the glyph whose decoration layer draws the rubber band.
            /// </summary>
            private Glyph? _lastClickedGlyph;
            /// <summary>
            /// Glyph the pointer was last over, used to pair OnMouseEnter and OnMouseLeave calls on
            /// behaviors as the pointer moves between glyphs.
            /// </summary>
            private Glyph? _lastEnteredGlyph;
            private bool isDisposed;
            /// <summary>
            /// Mutable struct that holds the move or resize state between mouse down and mouse up.
            /// Its default value means no tracking is set up.
            /// </summary>
            TrackingInfo trackingInfo;
            /// <summary>
            /// Anchor point in window coordinates: the previous mouse position while panning, and
            /// the start corner of the rectangle while in marquee zoom.
            /// </summary>
            private Point _lastMousePosition = Point.Empty;
            private IARDesignerService? _eudService;
            private bool _isActivePanMode;
            private bool _isActiveMarqueeZoomMode;
            /// <summary>
            /// Hand cursors for pan mode, loaded from resources on first use and kept afterwards.
            /// </summary>
            private Cursor? _hand1Cursor;
            private Cursor? _hand2Cursor;

            /// <summary>
            /// Throws when owner is null. Opaque and UserPaint styles stop the background from
            /// being erased, so only glyphs draw on the overlay; the owner's SizeChanged event
            /// keeps the overlay bounds in step, and making the owner the Parent places the window
            /// inside it.
            /// </summary>
            public AdornerWindow(BehaviorService behaviorService, ReportDefinitionDesigner owner) {
                if(owner is null) {
                    throw new ArgumentNullException(nameof(owner));
                }
                BehaviorService = behaviorService;
                _owner = owner;
                AllowDrop = true;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.StandardDoubleClick | ControlStyles.StandardClick | ControlStyles.Opaque | ControlStyles.UserPaint, true);
                _owner.SizeChanged += OnOwnerBoundsChanged;
                UpdateStyles();
                Text = "reportsAdornerWindow";
                Parent = owner;
                DoubleBuffered = true;
            }

            /// <summary>
            /// True when the designer host supplies an IPackageService. In that case control
            /// positions are summed from parent offsets instead of mapped through window handles.
            /// </summary>
            private bool VsHosted => _designerHost?.GetService(typeof(IPackageService)) != null;

            /// <summary>
            /// The native window is created with the owner's position and size and with
            /// WS_EX_TRANSPARENT in the extended style; two general style bits are also changed
            /// before creation.
            /// </summary>
            protected override CreateParams CreateParams {
                get {
                    var createParams = base.CreateParams;
                    createParams.Style = createParams.Style | 0x00010000;
                    createParams.Style = createParams.Style & ~0x06000000;
                    createParams.ExStyle = createParams.ExStyle | (int)PInvoke.ExtendedWindowStyles.WS_EX_TRANSPARENT;
                    createParams.X = _owner.Left;
                    createParams.Y = _owner.Top;
                    createParams.Width = _owner.Width;
                    createParams.Height = _owner.Height;
                    return createParams;
                }
            }

            /// <summary>
            /// Runs once. It unhooks the owner's SizeChanged handler and drops the owner and
            /// service references when disposing managed state, and base.Dispose runs in the
            /// finally block even if that clean-up throws.
            /// </summary>
            protected override void Dispose(bool disposing) {
                if (isDisposed) {
                    return;
                }
                try {
                    if(disposing) {
                        _owner.SizeChanged -= OnOwnerBoundsChanged;
                        BehaviorService = null;
                        _owner = null!;
                        AllowDrop = false;
                    }
                    isDisposed = true;
                } finally {
                    base.Dispose(disposing);
                }
            }

            public Point ToScreen() {
                return PointToScreen(Bounds.Location);
            }

            /// <summary>
            /// Gives the rectangle of a control in overlay coordinates. A control without a parent
            /// yields an empty rectangle. The location is mapped from the parent's window, and a
            /// mapped result of exactly (0,0), or a parent without a handle, falls back to the
            /// control's own Location.
            /// </summary>
            public Rectangle ControlRect(Control control) {
                if(control?.Parent is null) {
                    return new Rectangle();
                }
                if(VsHosted) {
                    return new Rectangle(FindLocation(control), control.Size);
                }
                var location = Point.Empty;
                if(control.Parent.IsHandleCreated) {
                    location = MapWindowPoint(control.Parent.Handle, control.Location);
                }
                return new Rectangle(location.IsEmpty ? control.Location : location, control.Size);
            }

            /// <summary>
            /// Sums Left and Top of the control and of every ancestor that itself has a parent; the
            /// topmost ancestor is not counted. A control at (10,5) in a panel at (20,30) inside a
            /// form gives (30,35).
            /// </summary>
            private static Point FindLocation(Control control) {
                var location = new Point();
                for(var parent = control; parent.Parent != null; parent = parent.Parent) {
                    location.Offset(parent.Left, parent.Top);
                }
                return location;
            }

            /// <summary>
            /// Converts the control's location to screen coordinates through its parent and then to
            /// overlay client coordinates. Without a parent the Location itself is treated as a
            /// screen point.
            /// </summary>
            public Point ControlLocation(Control control) {
                if(VsHosted) {
                    return FindLocation(control);
                }
                var location = control.Parent?.PointToScreen(control.Location) ?? control.Location;
                return PointToClient(location);
            }

            /// <summary>
            /// Maps the point from the coordinate space of the given window to this one, and
            /// returns the input unchanged when the mapping does not produce exactly one point.
            /// </summary>
            public Point MapWindowPoint(IntPtr handle, Point point) {
                var pts = NativeMethods.MapWindowPoints(handle, Handle, new[] { point });
                return pts?.Length == 1 ? pts[0] : point;
            }

            public Point ScreenToWindow(Point point) {
                return PointToClient(point);
            }

            /// <summary>
            /// Nothing is drawn until the owner has a report, or when the invalid area has no width
            /// or height. Parent-selection frames of selected glyphs are drawn after all glyphs, so
            /// they appear above them.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e) {
                if(_owner.PageReport is null || _owner.PageReport.Report is null) {
                    return;
                }

                var rectToPaint = e.ClipRectangle;
                if(rectToPaint.Width == 0 || rectToPaint.Height == 0) {
                    return;
                }
                var selectedGlyphs = PaintImpl(e.Graphics, rectToPaint);
                DrawSelectedControlGlyphs(selectedGlyphs, e.Graphics);
            }

            private void DrawSelectedControlGlyphs(GlyphCollection selectedGlyphs, Graphics graphics) {
                foreach(var glyph in selectedGlyphs.OfType<ControlBodyGlyph>()) {
                    glyph.DoParentSelection(graphics);
                }
            }

            /// <summary>
            /// With repainting disabled the area is only filled with the control color. Otherwise
            /// root adorners are drawn first without the panel clip, then the clip is narrowed to
            /// the sections panel and the other adorners are drawn from the last to the first, so
            /// earlier adorners end up on top.
            /// </summary>
            private GlyphCollection PaintImpl(Graphics graphics, Rectangle clipRectangle) {
                var selectedGlyphs = new GlyphCollection();
                if(BehaviorService.RepaintingDisabled) {
                    graphics.FillRectangle(SystemBrushes.Control, clipRectangle);
                    return selectedGlyphs;
                }
                if(BehaviorService.Adorners.Count == 0) {
                    return selectedGlyphs;
                }

                foreach(var adorner in BehaviorService.Adorners.Cast<Adorner>().Where(adorner => _owner.IsRootAdorner(adorner))) {
                    selectedGlyphs.AddRange(DrawGlyphs(graphics, adorner));
                }

                var rect = GetOwnerClient();
                graphics.SetClip(rect, CombineMode.Intersect);

                // The loop walks backwards so that RemoveAt on an empty adorner does not shift
                // adorners that are still to be visited; the count test stops it if the list
                // empties.
                for(int i = BehaviorService.Adorners.Count - 1; i >= 0 && BehaviorService.Adorners.Count > 0; i--) {
                    var bounds = graphics.ClipBounds;
                    // Once the clip is empty nothing further can be drawn, so the remaining
                    // adorners are skipped without being removed.
                    if(bounds.Width <= 0 || bounds.Height <= 0) {
                        continue;
                    }
                    var adorner = BehaviorService.Adorners[i];
                    if(_owner.IsRootAdorner(adorner)) {
                        continue;
                    }

                    if(adorner is null || adorner.Glyphs.Count == 0) {
                        if(BehaviorService.Adorners.Count > i) {
                            BehaviorService.Adorners.RemoveAt(i);
                        }
                        continue;
                    }

                    selectedGlyphs.AddRange(DrawGlyphs(graphics, adorner));
                }
                return selectedGlyphs;
            }

            /// <summary>
            /// A disabled adorner draws nothing and adds no selected glyphs.
            /// </summary>
            private GlyphCollection DrawGlyphs(Graphics graphics, Adorner adorner) {
                var selectedGlyphs = new GlyphCollection();
                if(adorner.Enabled) {
                    DrawGlyphs(graphics, adorner, null, ref selectedGlyphs);
                }
                return selectedGlyphs;
            }

            /// <summary>
            /// Used by PaintGlyphsOnTop to redraw only the glyphs that lie above lastGlyphToPaint;
            /// the selected glyphs found here are painted again at the end and then discarded.
            /// </summary>
            internal void DrawGlyphs(Graphics graphics, Adorner adorner, Glyph lastGlyphToPaint) {
                var selectedGlyphs = new GlyphCollection();
                DrawGlyphs(graphics, adorner, lastGlyphToPaint, ref selectedGlyphs);
            }

            /// <summary>
            /// Works in two passes over the glyphs, from the bottom of the z-order up. The first
            /// pass removes glyphs whose component has lost its site and collects the control body
            /// glyphs of selected components. The second pass paints each glyph inside its parent's
            /// clip and then repaints the selected glyphs last, so they stay on top.
            /// </summary>
            private void DrawGlyphs(Graphics graphics, Adorner adorner, Glyph? lastGlyphToPaint, ref GlyphCollection selectedGlyphs) {
                var rectToDraw = new Rectangle((int)graphics.ClipBounds.Left, (int)graphics.ClipBounds.Top, (int)graphics.ClipBounds.Width, (int)graphics.ClipBounds.Height);
                var clipIsEmpty = rectToDraw.IsEmpty;
                if(!clipIsEmpty) {
                    // When redrawing above a given glyph and that glyph lies outside the clip, no
                    // glyph above it needs painting either.
                    if(lastGlyphToPaint != null && !rectToDraw.IntersectsWith(lastGlyphToPaint.ClipBounds)) {
                        return;
                    }
                }
                if (adorner is null) {
                    return;
                }
                var lastRect = lastGlyphToPaint?.Bounds ?? new Rectangle();
                // Starts just above lastGlyphToPaint, at its index minus one, or at the bottom
                // glyph when no such glyph is given. Walking down to index 0 paints lower glyphs
                // first so higher ones cover them.
                for(int i = (lastGlyphToPaint != null ? adorner.Glyphs.IndexOf(lastGlyphToPaint) - 1 : adorner.Glyphs.Count - 1); i >= 0; i--) {
                    var glyph = adorner.Glyphs[i];
                    if(!clipIsEmpty && !rectToDraw.IntersectsWith(glyph.Bounds)) {
                        continue;
                    }
                    if(lastGlyphToPaint != null) {
                        var intersects = glyph.ClipBounds.IntersectsWith(lastRect);
                        if(!intersects) {
                            continue;
                        }
                    }
                    // A glyph whose component has no site belongs to a component that is no longer
                    // on the surface, so it is dropped here. Walking backwards keeps RemoveAt from
                    // skipping glyphs, and the loop stops if the adorner is emptied.
                    if ((glyph is null) || ((glyph.Component != null) && glyph.Component.Site == null)) {
                        if (adorner.Glyphs.Count > i) {
                            adorner.Glyphs.RemoveAt(i);
                        }
                        if(adorner.Glyphs.Count == 0) {
                            break;
                        }
                        continue;
                    }
                    if(selectedGlyphs is null) {
                        selectedGlyphs = new GlyphCollection();
                    }

                    var controlBodyGlyph = glyph as ControlBodyGlyph;
                    var designer = controlBodyGlyph?.ComponentDesigner as ReportComponentDesigner;
                    if(designer != null && designer.IsComponentSelected) {
                        selectedGlyphs.Add(controlBodyGlyph);
                    }
                }
                // Caches the clip of each parent designer, stored either as a boxed Rectangle or
                // as a GraphicsPath, so siblings in the same container do not recompute the clip.
                var clipBoundsTable = new Dictionary<ReportComponentDesigner, object>();
                for(var i = (lastGlyphToPaint != null ? adorner.Glyphs.IndexOf(lastGlyphToPaint) - 1 : adorner.Glyphs.Count - 1); i >= 0; i--) {
                    var glyph = adorner.Glyphs[i];
                    var clipBounds = glyph.ClipBounds;
                    var actualbound = GetActualGlyphBounds(glyph);
                    if(!graphics.ClipBounds.IsEmpty &&
                        !graphics.ClipBounds.IntersectsWith(actualbound)) {
                        continue;
                    }

                    // Each glyph's clip and transform changes are undone in the finally block, so
                    // they never leak into the next glyph.
                    var saveState = graphics.Save();

                    try {
                        var item = glyph as ControlBodyGlyph;
                        var reportComponentDesigner = item?.ComponentDesigner as ReportComponentDesigner;
                        // Only a designer's own control glyph is clipped to its parent, or to the
                        // item it is bound to, so child content cannot paint outside its
                        // container.
                        if(reportComponentDesigner != null && reportComponentDesigner.ControlGlyph == glyph) {
                            var parentDesigner = glyph.GetParentDesigner();
                            ReportComponentDesigner parentComponentDesigner = parentDesigner;
                            if(glyph.IsBound(out ReportItemDesigner boundComponentDesigner)) {
                                parentComponentDesigner = boundComponentDesigner;
                            }
                            GraphicsPath? path;
                            Rectangle? controlRect;
                            if(parentComponentDesigner != null && clipBoundsTable.ContainsKey(parentComponentDesigner)) {
                                var clipObj = clipBoundsTable[parentComponentDesigner];
                                path = clipObj as GraphicsPath;
                                controlRect = clipObj as Rectangle?;
                            } else {
                                ReportHelper.GetParentClipPath(parentDesigner, boundComponentDesigner, glyph, graphics, out path, out controlRect);
                                if(parentComponentDesigner != null) {
                                    clipBoundsTable.Add(parentComponentDesigner, controlRect.HasValue ? (object)controlRect : path!);
                                }
                            }
                            if(controlRect.HasValue) {
                                graphics.SetClip(controlRect.Value, CombineMode.Intersect);
                            } else if(path is not null) {
                                graphics.SetClip(path, CombineMode.Intersect);
                            }
                        }
                        // When only glyphs above another glyph are redrawn, each one is clipped to
                        // its own clip bounds as well.
                        if(lastGlyphToPaint != null) {
                            graphics.SetClip(clipBounds, CombineMode.Intersect);
                        }

                        // Glyphs protected by master content are drawn into a bitmap and then
                        // drawn greyed through ControlPaint.DrawImageDisabled. The body and page
                        // header or footer are left out and are painted normally.
                        if(!(glyph.Component is Body) && !(glyph.Component is PageHeaderFooter) && ReportHelper.IsGlyphProtected(BehaviorService.MasterContentService, glyph)) {
                            using(var bitmap = new Bitmap(clipBounds.Width, clipBounds.Height)) {
                                using(var bg = Graphics.FromImage(bitmap)) {
                                    bg.TranslateTransform(-clipBounds.Left, -clipBounds.Top);
                                    glyph.Paint(new PaintEventArgs(bg, clipBounds));
                                    ControlPaint.DrawImageDisabled(graphics, bitmap, clipBounds.Left, clipBounds.Top, ReportHelper.DefaultDisabledBackgroundColor);
                                }
                            }
                        } else {
                            var item1 = glyph.Component as ReportItem;
                            GrapeCity.ActiveReports.PageReportModel.Report? report = item1?.Site.GetReportFromServiceProvider();
                            GrapeCity.ActiveReports.PageReportModel.Layer? selectedReportLayer = report?.Layers.FirstOrDefault(l =>
                                    string.Equals(l.Name, item1!.LayerName, StringComparison.InvariantCultureIgnoreCase));
                            if(glyph.GetDesignerVisible()) {
                                // A layer with a DesignerTransparency other than 0 fades its items
                                // unless they are selected, are fixed pages or the glyph cannot be
                                // transparent. The alpha factor is 1 minus the transparency,
                                // floored at 0: a transparency of 0.3 gives 0.7 opacity.
                                if(glyph.CanBeTransparent && !selectedGlyphs.Contains(glyph) && !(item1 is FixedPage) && selectedReportLayer != null && selectedReportLayer.DesignerTransparency != 0) {
                                    float TrPercent = Math.Max(0.0f, 1.0f - selectedReportLayer.DesignerTransparency);

                                    // Identity color matrix except for the alpha row, which scales
                                    // each pixel's alpha by TrPercent.
                                    float[][] ptsArry ={
                                        new float[]{1, 0, 0, 0, 0},
                                        new float[]{0, 1, 0, 0, 0},
                                        new float[]{0, 0, 1, 0, 0},
                                        new float[]{0, 0, 0, TrPercent, 0},
                                        new float[]{0, 0, 0, 0, 1}
                                        };
                                    System.Drawing.Imaging.ColorMatrix mtrx = new System.Drawing.Imaging.ColorMatrix(ptsArry);

                                    // Image glyphs apply the matrix while they paint; other glyphs
                                    // go through an off-screen bitmap.
                                    var imageGlyph = glyph as IImageGlyph;
                                    if (imageGlyph is not null) {
                                        imageGlyph.Paint(new PaintEventArgs(graphics, clipBounds), mtrx);
                                    } else {
                                        // The glyph is painted into a bitmap cleared with a fixed
                                        // color, and that color is then made transparent, so only
                                        // the glyph's own pixels take the alpha scaling when the
                                        // bitmap is drawn back at the glyph's actual bounds.
                                        using (Bitmap img = new Bitmap(actualbound.Width, actualbound.Height))
                                        using (Graphics picGraph = Graphics.FromImage(img))
                                        {
                                            using (System.Drawing.Imaging.ImageAttributes imgAttr = new System.Drawing.Imaging.ImageAttributes())
                                            {
                                                Color alternativeColor = Color.FromArgb(255, 254, 255, 255);
                                                picGraph.Clear(alternativeColor);
                                                picGraph.TranslateTransform(-actualbound.Left, -actualbound.Top);
                                                glyph.Paint(new PaintEventArgs(picGraph, clipBounds));
                                                img.MakeTransparent(alternativeColor);
                                                imgAttr.SetColorMatrix(mtrx, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                                                graphics.DrawImage(img, actualbound, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttr);
                                            }
                                        }
                                    }
                                } else {
                                    glyph.Paint(new PaintEventArgs(graphics, clipBounds));
                                }
                            }
                        }
                    } catch(Exception ex) {
                        DumpStack(graphics, glyph.Bounds, ex);
                        return;
                    } finally {
                        graphics.Restore(saveState);
                    }
                }
                // Selected glyphs are painted a second time after all others, with an empty
                // rectangle passed as their clip in the event arguments.
                foreach(Glyph designer in selectedGlyphs) {
                    try {
                        designer.Paint(new PaintEventArgs(graphics, new Rectangle()));
                    } catch(Exception ex) {
                        DumpStack(graphics, designer.Bounds, ex);
                        return;
                    }
                }
            }

            /// <summary>
            /// Bounds used to decide whether a glyph meets the clip. Lines are widened by their
            /// display width, fixed-size items use their fixed bounds plus one pixel on each axis,
            /// and other report components are reduced to their client area by their border styles.
            /// </summary>
            private Rectangle GetActualGlyphBounds(Glyph glyph) {
                var rect = glyph.ClipBounds;

                if(!(glyph.ComponentDesigner is ReportComponentDesigner designer)) {
                    return rect;
                }

                if(glyph.ComponentDesigner is LineDesigner lineDesigner) {
                    return MakeLineClientRect(rect, lineDesigner.ConversionService.ToDisplayWidth(lineDesigner.GetLineWidth()));
                }

                var fixedBounds = glyph.Component.GetFixedSizeBounds(glyph.ControlBounds, designer.ConversionService);
                if(!fixedBounds.IsEmpty) {
                    fixedBounds.Width += 1;
                    fixedBounds.Height += 1;
                    rect = fixedBounds;
                }
                return rect.MakeClientRect(designer.BorderStyles);
            }

            /// <summary>
            /// Grows a line's rectangle by the part of the pen width that sticks out across the
            /// line's angle. With width 1 the angle is a right angle, so a 3-pixel pen moves X left
            /// by ceil(1.5)=2 and adds 3 to the width while Y is unchanged; a 101x101 box at 45
            /// degrees with a 4-pixel pen moves both edges by ceil(1.414)=2 and grows each side by
            /// ceil(2.83)=3.
            /// </summary>
            internal static Rectangle MakeLineClientRect(Rectangle bounds, int displayLineWidth) {
                var angle = bounds.Width == 1 ? Math.PI / 2 : Math.Atan((bounds.Height - 1f) / (bounds.Width - 1f));
                var x = bounds.X - Math.Ceiling(displayLineWidth * Math.Sin(angle) / 2);
                var y = bounds.Y - Math.Ceiling(displayLineWidth * Math.Cos(angle) / 2);
                var width = bounds.Width + Math.Ceiling(displayLineWidth * Math.Sin(angle));
                var height = bounds.Height + Math.Ceiling(displayLineWidth * Math.Cos(angle));
                return new Rectangle((int)x, (int)y, (int)width, (int)height);
            }

            /// <summary>
            /// Shows a painting failure in place: white fill, black border, and the exception text
            /// inset by two pixels, in an 8-point sans-serif font.
            /// </summary>
            private static void DumpStack(Graphics graphics, Rectangle bounds, Exception ex) {
                using(var font = new Font(FontFamily.GenericSansSerif.Name, 8.0f)) {
                    graphics.FillRectangle(Brushes.White, bounds);
                    ControlPaint.DrawBorder(graphics, bounds, Color.Black, ButtonBorderStyle.Solid);
                    var textBounds = (RectangleF)bounds;
                    textBounds.Inflate(-2, -2);
                    var message = ex.Message + "\r\n" + ex.StackTrace;
                    graphics.DrawString(message, font, Brushes.Black, textBounds);
                }
            }

            private static bool GlyphShouldBeClipped(Glyph glyph) {
                if(glyph != null) {
                    if(glyph.ComponentDesigner is ContentPlaceHolderDesigner) {
                        return true;
                    }
                }
                return !glyph.IsBound(out _);
            }

            /// <summary>
            /// Before normal handling, a hit-test message over a focused in-place editor is
            /// answered as transparent when the glyph there offers no size or move, so input goes
            /// to the editor beneath. The owner may then consume non-client messages, and a left
            /// button down during capture ends the capture. Exceptions from this part and from base
            /// handling are caught and ignored, so message processing carries on.
            /// </summary>
            protected override void WndProc(ref Message message) {
                if(_owner is null) {
                    base.WndProc(ref message);
                    return;
                }
#pragma warning disable CA1031 // Do not catch general exception types
                try {
                    if (message.Msg == (int)PInvoke.WindowMessages.WM_NCHITTEST &&
                            !Capture && !trackingInfo.TrackingSize && !trackingInfo.TrackingMove) {
                        // The hit-test message carries screen coordinates in the low and high
                        // words of LParam, so they are converted to overlay coordinates first.
                        var point = ScreenToWindow(new Point((int)NativeMethods.LoWord(message.LParam),
                                    (int)NativeMethods.HiWord(message.LParam)));
                        var cursor = HitTestAdorners(point, null, out var glyph) as Cursor;
                        if (glyph != null && glyph.Behavior != null && cursor != null && glyph.Behavior.GetSizeMoveCapabilities(glyph, point, cursor) == SizeMoveCapabilities.None &&
                            glyph.ContainsFocusedEditor(point)) {
                            message.Result = NativeMethods.HTTRANSPARENT;
                            return;
                        }
                    }
                    if (_owner.PreProcessNCMessages(ref message)) {
                        return;
                    }
                    if (message.Msg == (int)PInvoke.WindowMessages.WM_LBUTTONDOWN && Capture) {
                        EndCapture(null);
                    }
                }
                catch (Exception)
#pragma warning restore CA1031 // Do not catch general exception types
                {
                }
#pragma warning disable CA1031 // Do not catch general exception types
                try {
                    base.WndProc(ref message);
                }
                catch (Exception) {
                }
#pragma warning restore CA1031 // Do not catch general exception types
            }

            BehaviorService? BehaviorService { get; set; }

            /// <summary>
            /// Area of the sections panel in overlay coordinates; it is used as the clip for all
            /// non-root adorners.
            /// </summary>
            internal Rectangle GetOwnerClient() {
                return new Rectangle(ControlLocation(_owner.SectionsPanel), _owner.SectionsPanel.ClientSize);
            }

            private static bool IsReportOrSection(object? selection) {
                return selection is Report
                        || selection is Body
                        || selection is PageHeaderFooter
                        || selection is Designers.FixedPage.PageDescriptor;
            }

            private static bool IsLayer(object? selection) {
                return selection is LayerDesigner;
            }

            private static bool IsReportOrSectionOrLayer(object? selection) {
                return IsReportOrSection(selection) || IsLayer(selection);
            }

            /// <summary>
            /// Multi-selection is only possible when neither the clicked object nor the current
            /// primary selection is a report, section, page descriptor or layer.
            /// </summary>
            private bool CanCombine(object selection) {
                return !IsReportOrSectionOrLayer(selection)
                        && !IsReportOrSectionOrLayer(BehaviorService.SelectionService.PrimarySelection);
            }

            /// <summary>
            /// Looked up on first use and cached; a null result is looked up again on the next
            /// access.
            /// </summary>
            private IDesignerHost? DesignerHost {
                get { return _designerHost ?? (_designerHost = BehaviorService.ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost); }
            }

            /// <summary>
            /// Finds the cursor and glyph under a point. Glyphs of selected components are tested
            /// first, so their handles win even where other glyphs cover them; a hit off a move or
            /// size handle still yields to glyphs that lie above it. Next come the top-level
            /// adorners, and then a snapshot of all adorners. The first non-null cursor wins; null
            /// means nothing was hit.
            /// </summary>
            private Cursor? HitTestAdorners(Point point, GlyphCollection skipGlyphs, out Glyph? activeGlyph, bool useSelection) {
                activeGlyph = null;
                if (BehaviorService.Adorners == null || BehaviorService.Adorners.Count == 0) {
                    return null;
                }

                Cursor? cursor;

                foreach (var component in BehaviorService.SelectionService.GetSelectedComponents().Cast<object?>().OfType<IComponent?>()) {
                    Glyph? glyph;
                    if ((glyph = FindComponentGlyph(component!, BehaviorService, DesignerHost)) != null) {
                        cursor = HitTestGlyph(glyph, point, skipGlyphs, useSelection);
                        if (cursor != null && glyph.Behavior.GetSizeMoveCapabilities(glyph, point, cursor) != SizeMoveCapabilities.None) {
                            activeGlyph = glyph;
                            // A point on the move or size handle of a selected glyph goes straight
                            // to that glyph, even if other glyphs are drawn above it.
                            if (activeGlyph.HitTestMoveOrSizeHandle(point)) {
                                return cursor;
                            }
                            return HitTestGlyphsOnTop(glyph, point, skipGlyphs, ref activeGlyph, useSelection) ?? cursor;
                        }
                    }
                }

                foreach (Adorner adorner in BehaviorService.Adorners.TopLevel) {
                    Debug.Assert(adorner != null);
                    cursor = HitTestSingleAdorner(adorner, point, skipGlyphs, out activeGlyph, useSelection);
                    if (cursor != null) {
                        return cursor;
                    }
                }

                foreach(var adorner in BehaviorService.ReadOnlyAdorners) {
                    Debug.Assert(adorner != null);
                    cursor = HitTestSingleAdorner(adorner, point, skipGlyphs, out activeGlyph, useSelection);
                    if(cursor != null) {
                        return cursor;
                    }
                }

                return null;
            }

            /// <summary>
            /// Tests glyphs from index 0 upward, so the topmost glyph under the point wins.
            /// </summary>
            private Cursor? HitTestSingleAdorner(Adorner adorner, Point point, GlyphCollection? skipGlyphs, out Glyph? activeGlyph, bool useSelection) {
                activeGlyph = null;

                if (adorner.Glyphs != null && adorner.Glyphs.Count > 0) {
                    for (var i = 0; i < adorner.Glyphs.Count; i++) {
                        var glyph = adorner.Glyphs[i];
                        Cursor? cursor;
                        if ((cursor = HitTestGlyph(glyph, point, skipGlyphs, useSelection)) != null) {
                            activeGlyph = glyph;
                            return cursor;
                        }
                    }
                }
                return null;
            }

            private static TableCell2? GetCellFromPoint(Point point, TableCellCollection cells) {
                return cells.Cast<TableCell2>().FirstOrDefault(cell => cell.Designer != null && cell.Designer.ControlGlyph != null && cell.Designer.ControlGlyph.Bounds.Contains(point));
            }

            private static bool TestCompositeItem(Glyph? glyph, Point point) {
                var parent = glyph!.ComponentDesigner!.Parent;
                if (parent is IGridController) {
                    var composite = glyph.ComponentDesigner as IGridController;
                    if (composite != null ) {
                        var cell = GetCellFromPoint(point, composite.Cells);
                        return !composite.GetSelection().IsCellSelected(cell) || Control.ModifierKeys == Keys.Shift;
                    }
                    var cells = ((IGridController)parent).GetSelection().Cells;
                    var found = false;
                    foreach(var t in cells) {
                        if(t.Designer == glyph.ComponentDesigner) {
                            found = true;
                            break;
                        }
                    }
                    return found && Control.ModifierKeys != Keys.Shift;
                }
                return true;
            }

            /// <summary>
            /// Tests only the glyphs above the given glyph in its adorner. It returns null when the
            /// glyph is first, or is not in any adorner.
            /// </summary>
            private Cursor? HitTestGlyphsOnTop(Glyph glyph, Point point, GlyphCollection? skipGlyphs, ref Glyph? activeGlyph, bool useSelection) {
                var adorner = BehaviorService.GetGlyphAdorner(glyph);
                int index;
                if (adorner == null || (index = adorner.Glyphs.IndexOf(glyph)) <= 0) {
                    return null;
                }
                for (var i = 0; i < index; i++) {
                    var currentGlyph = adorner.Glyphs[i];
                    Cursor? cursor;
                    if ((cursor = HitTestGlyph(currentGlyph, point, skipGlyphs, useSelection)) != null) {
                        activeGlyph = currentGlyph;
                        return cursor;
                    }
                }
                return null;
            }

            private Cursor? HitTestAdorners(Point point, GlyphCollection? skipGlyphs, out Glyph? activeGlyph) {
                return HitTestAdorners(point, skipGlyphs, out activeGlyph, false);
            }

            /// <summary>
            /// During a drag, the glyphs being dragged are in skipGlyphs, so they and the glyphs
            /// they cover are left out and the hit lands on the drop target below.
            /// </summary>
            private Cursor? HitTestGlyph(Glyph? glyph, Point point, GlyphCollection? skipGlyphs, bool useSelection) {
                if (skipGlyphs != null && (skipGlyphs.Contains(glyph!) || IsGlyphCovered(glyph, skipGlyphs, point))) {
                    return null;
                }
                return HitTestGlyph(glyph, point, useSelection);
            }

            /// <summary>
            /// An inactive glyph never hits. The selection test is used for clicks and the plain
            /// test for hover. A designer's bound default glyph hits only inside its bound item's
            /// client rectangle, or on its move or size area when its component is selected; any
            /// other glyph keeps the cursor it returned.
            /// </summary>
            private Cursor? HitTestGlyph(Glyph? glyph, Point point, bool useSelection) {
                if (glyph is null) {
                    return null;
                }

                Cursor? cursor;
                if (!glyph.IsActiveItem()) {
                    cursor = null;
                }
                else {
                    if (!useSelection) {
                        cursor = glyph.GetHitTest(point);
                    }
                    else {
                        cursor = glyph.GetHitSelectionTest(point);
                    }
                }

                if (cursor == null || !IsDefaultGlyph(glyph) || glyph.ComponentDesigner == null ||
                    (BehaviorService.SelectionService.GetComponentSelected(glyph.Component) &&
                        IsInMoveSizeArea(glyph, point, cursor)) ||
                    !glyph.IsBound(out ReportItemDesigner? bounded) || (bounded != null && bounded.GetClientRectangle().Contains(point))
                ) {
                    return cursor;
                }
                return null;
            }

            /// <summary>
            /// True when the behavior reports that the point can move or size the glyph; a glyph
            /// without a behavior has no such area.
            /// </summary>
            private static bool IsInMoveSizeArea(Glyph glyph, Point point, Cursor cursor) {
                if(glyph is null || glyph.Behavior is null) {
                    return false;
                }
                var capabilities = glyph.Behavior.GetSizeMoveCapabilities(glyph, point, cursor);
                return (capabilities & SizeMoveCapabilities.CanMove) != 0 || (capabilities & SizeMoveCapabilities.CanSize) != 0;
            }

            /// <summary>
            /// True only for the ControlGlyph of a ReportComponentDesigner, that is, the main glyph
            /// of a designer rather than an extra glyph it adds.
            /// </summary>
            private static bool IsDefaultGlyph(Glyph glyph) {
                return glyph is not null && glyph.ComponentDesigner is ReportComponentDesigner designer && designer.ControlGlyph == glyph;
            }

            /// <summary>
            /// A glyph counts as covered at the point when some covering glyph also contains the
            /// point and belongs to a designer whose parent is not this glyph's designer; the
            /// glyph's own direct children therefore do not cover it.
            /// </summary>
            private static bool IsGlyphCovered(Glyph glyph, GlyphCollection coveringGlyphs, Point point) {
                if(glyph is null || !glyph.Bounds.Contains(point) || coveringGlyphs == null || coveringGlyphs.Count == 0) {
                    return false;
                }

                foreach(Glyph item in coveringGlyphs) {
                    if(item.Bounds.Contains(point)) {
                        if(item.ComponentDesigner is ReportComponentDesigner designer1 && designer1.Parent != null && glyph.ComponentDesigner != designer1.Parent) {
                            return true;
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// Returns the first glyph of the component found across all adorners. Charts can own
            /// several glyphs, so for them all matches are gathered and a ControlBodyGlyph is
            /// preferred. A child of a report item with no glyph of its own falls back to its
            /// parent designer's control glyph.
            /// </summary>
            internal static Glyph? FindComponentGlyph(IComponent component, BehaviorService behaviorService, IDesignerHost designerHost) {
                if(component is null) {
                    return null;
                }

                var NotBaseGlyph = (component is Chart || component is Core.ReportItems.Chart.Definition.Chart);
                var Glyphs = new List<Glyph>();

                foreach (Adorner adorner in behaviorService.Adorners) {
                    foreach (Glyph glyph in adorner.Glyphs) {
                        if (glyph.Component == component) {
                            if (!NotBaseGlyph) {
                                return glyph;
                            }
                            Glyphs.Add(glyph);
                        }
                    }
                }

                if(Glyphs.Count > 0) {
                    var mainGlyph = Glyphs[0];
                    if(Glyphs.Count > 1) {
                        foreach(var glyph in Glyphs) {
                            if(glyph is ControlBodyGlyph) {
                                mainGlyph = glyph;
                                break;
                            }
                        }
                    }
                    return mainGlyph;
                }

                if(component is IReportItemChild childComponent) {
                    if (designerHost.GetDesigner((IComponent)childComponent.Parent) is ReportItemDesigner designer)
                        return designer.ControlGlyph;
                }

                return null;
            }

            /// <summary>
            /// After a real move or size, the clicked glyph is forgotten so the mouse up does not
            /// also create a toolbox item. Tracking is stopped, a non-default TrackingInfo is
            /// rebuilt for the current selection, and capture is released. A null argument, as when
            /// Escape is pressed, makes a drag end without a drop.
            /// </summary>
            private void EndCapture(MouseEventArgs? e) {
                if(trackingInfo.TrackingMove || trackingInfo.TrackingSize) {
                    _lastClickedGlyph = null;
                }

                trackingInfo.StopTrackingSelectedGlyphs(e!);

                if(!trackingInfo.Equals(default(TrackingInfo))) {
                    trackingInfo.Refresh();
                }
                SetCapture(false);
            }

            /// <summary>
            /// Assigns Capture only when it changes, which avoids needless capture-changed
            /// notifications.
            /// </summary>
            private void SetCapture(bool capture) {
                if(Capture != capture) {
                    Capture = capture;
                }
            }

            /// <summary>
            /// Capture is taken only when tracking can start, so mouse moves are routed to the
            /// tracker from then on.
            /// </summary>
            private void StartCapture() {
                if(trackingInfo.StartTrackingSelectedGlyphs()) {
                    SetCapture(true);
                }
            }

            /// <summary>
            /// Looked up from the designer host on first use and cached. Every input override
            /// forwards its event to it when it is present.
            /// </summary>
            private IARDesignerService? EudService {
                get { return _eudService ?? (_eudService = DesignerHost.GetService(typeof(IARDesignerService)) as IARDesignerService); }
            }

            /// <summary>
            /// Left button in Pan mode, or middle button in any other mode, starts panning; left
            /// button in MarqueeZoom starts a zoom rectangle. Only Pan and MarqueeZoom modes stop
            /// here, so a middle-button pan in another mode still runs normal glyph handling.
            /// Normal handling hit-tests with the selection test, updates selection, shows the
            /// context menu when CommandBarMenuService is set, and then starts behaviors and
            /// tracking unless the glyph is protected.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e) {
                EudService?.OnCallMouseDown(this, e);
                if ((e.Button == MouseButtons.Left && BehaviorService.MouseMode == MouseMode.Pan) ||
                        (e.Button == MouseButtons.Middle && BehaviorService.MouseMode != MouseMode.Pan)) {
                    _lastMousePosition = new Point(e.X, e.Y);
                    Cursor = ClickCursor;
                    _isActivePanMode = true;
                }
                if (e.Button == MouseButtons.Left && BehaviorService.MouseMode == MouseMode.MarqueeZoom) {
                    HitTestAdorners(e.Location, null, out var activeGlyph, true);
                    _lastClickedGlyph = activeGlyph;
                    _lastMousePosition = e.Location;
                    _isActiveMarqueeZoomMode = true;
                    Cursor = Cursors.Default;
                }
                if (BehaviorService.MouseMode == MouseMode.Pan || BehaviorService.MouseMode == MouseMode.MarqueeZoom) {
                    _owner.Focus();
                    base.OnMouseDown(e);
                    return;
                }
                _lastClickedGlyph = null;
                try {
                    SetCapture(false);
                    Glyph? activeGlyph;
                    var point = new Point(e.X, e.Y);
                    var cursor = HitTestAdorners(point, null, out activeGlyph, true);
                    if (cursor == null) {
                        return;
                    }
                    if (activeGlyph is null) {
                        return;
                    }
                    var selection = activeGlyph.GetObjectAtPoint(e.Location);
                    // The click is ignored when the object at the point, or the glyph itself, is
                    // not active.
                    if ((!(selection is ReportItem) && !activeGlyph.IsActiveItem()) || (!(selection as ReportItem)!.IsActiveItem())) {
                        return;
                    }
                    _lastClickedGlyph = activeGlyph;
                    var glyphIsProtected = ReportHelper.IsGlyphProtected(BehaviorService.MasterContentService, activeGlyph);
                    if(BehaviorService.SelectionService != null && !(selection is TxIgnoreSelection)) {
                        var selectionType = ProcessSelection(activeGlyph, e.Button, ref selection);
                        // Shift or Ctrl with the left button is a modifier click. On a report or
                        // section it replaces the selection. On a SizeAll cursor the toggle is
                        // deferred to mouse move or mouse up, so a drag of an existing selection
                        // is not broken. Otherwise the clicked object becomes the selection,
                        // unless the cursor is a resize cursor, which keeps a multi-selection for
                        // group resize; grid rows and columns are always selected.
                        bool isSelect = e.Button == MouseButtons.Left && (IsShiftPressed || IsControlPressed);
                        bool canSelectReportItem = IsReportOrSection(selection);
                        bool isTracking = cursor == Cursors.SizeAll;
                        bool canReplaceSelection = isSelect && canSelectReportItem;
                        bool canModifySelection = isSelect && isTracking;
                        bool canUpdateSelectionToActive = !canReplaceSelection && !canModifySelection;
                        bool canIncludeInSelection = cursor == Cursors.SizeNS || cursor == Cursors.SizeWE || cursor == Cursors.SizeNESW || cursor == Cursors.SizeNWSE;
                        if (canUpdateSelectionToActive)
                        {
                            bool isGridRowColumn = selection is GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GridRowColumn;
                            if (!canIncludeInSelection || isGridRowColumn)
                            {
                                BehaviorService.SelectionService.SetSelectedComponents(new[] { selection }, selectionType);
                            }
                        }
                        if (BehaviorService.CoreUIService != null && BehaviorService.CoreUIService.CommandBarMenuService)
                        {
                            BehaviorService.CoreUIService.ShowContextMenu(activeGlyph.Component, activeGlyph.UIContext, PointToScreen(new Point(e.X, e.Y)));
                        }
                    }
                    if(!glyphIsProtected) {
                        activeGlyph.Behavior.OnMouseDown(activeGlyph, e.Button, new Point(e.X, e.Y));
                        if(activeGlyph.Behavior.DisableAllCommands) {
                            return;
                        }
                        if(e.Clicks == 2) {
                            activeGlyph.Behavior.OnMouseDoubleClick(activeGlyph, e.Button, new Point(e.X, e.Y));
                        }

                        // The shared size-move behavior skips the mouse down only when the
                        // designer is a TextItemDesigner whose first control is a TextItemEditor
                        // and whose text editor is active; in that case the click goes to text
                        // editing.
                        if (!(activeGlyph.ComponentDesigner is TextItemDesigner &&
                                ((TextItemDesigner)activeGlyph.ComponentDesigner).Controls.Count != 0 &&
                                ((TextItemDesigner)activeGlyph.ComponentDesigner).Controls[0] is TextItemEditor) ||
                             !(activeGlyph.ComponentDesigner is ITextEditorDesigner) ||
                             !((ITextEditorDesigner)activeGlyph.ComponentDesigner).TextEditor.Active) {
                            BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnMouseDown(activeGlyph, e.Button, new Point(e.X, e.Y));
                        }

                        if (BehaviorService.SelectionService != null) {
                            if (BehaviorService.ToolboxService != null) {
                                ToolboxItem? toolboxItem = BehaviorService.ToolboxService.GetSelectedToolboxItem();
                                // With nothing selected, a selected toolbox item's components
                                // become the selection before tracking starts.
                                if(BehaviorService.SelectionService.SelectionCount == 0 && toolboxItem != null) {
                                    BehaviorService.SelectionService.SetSelectedComponents(toolboxItem.CreateComponents());
                                }
                            }
                            // A new TrackingInfo is built only when a selection service exists;
                            // otherwise the previous tracking state is kept.
                            trackingInfo = new TrackingInfo(this, activeGlyph, cursor, new Point(e.X, e.Y));
                        }
                    }
                } finally {
                    base.OnMouseDown(e);
                }
            }

            /// <summary>
            /// Decides how a click changes the selection. On a protected glyph the selection is
            /// redirected to the report and Click is returned. Otherwise Replace is returned unless
            /// this is a right click on something already selected, or the item can join the
            /// selection and is not the sole primary selection; a right click on one of several
            /// selected items therefore keeps them all.
            /// </summary>
            private SelectionTypes ProcessSelection(Glyph glyph, MouseButtons button, ref object? selection) {
                if(!ReportHelper.IsGlyphProtected(BehaviorService.MasterContentService, glyph)) {
                    if((button != MouseButtons.Right || !BehaviorService.SelectionService.GetComponentSelected(selection)) && (!CanCombine(selection!) || (BehaviorService.SelectionService.SelectionCount == 1 && selection == BehaviorService.SelectionService.PrimarySelection))) {
                        return SelectionTypes.Replace;
                    }
                } else {
                    selection = _owner.PageReport != null ? _owner.PageReport.Report : null;
                }
                return SelectionTypes.Click;
            }

            protected override void OnMouseCaptureChanged(EventArgs e) {
                base.OnMouseCaptureChanged(e);
            }

            /// <summary>
            /// Ends a pan or marquee zoom, otherwise ends capture and hit-tests the release point.
            /// A deferred modifier click is applied when the button comes up on the glyph that was
            /// pressed. A single non-right click on that same glyph creates the selected toolbox
            /// item there, and a right click shows the context menu when CommandBarMenuService is
            /// false.
            /// </summary>
            protected override void OnMouseUp(MouseEventArgs e) {
                EudService?.OnCallMouseUp(this, e);
                if (_isActivePanMode) {
                    Cursor = DefaultCursor;
                    _isActivePanMode = false;
                    base.OnMouseUp(e);
                    return;
                }
                if (_isActiveMarqueeZoomMode) {
                    // The rectangle runs from the mouse-down point to the release point;
                    // ZoomToSelection ignores it when it is tiny.
                    var selectionRect = GetSelectionRectangle(_lastMousePosition, e.Location);
                    ZoomToSelection(selectionRect);
                    ClearRubberBand();
                    _isActiveMarqueeZoomMode = false;
                    base.OnMouseUp(e);
                    return;
                }
                try {
                    if(Capture) {
                        EndCapture(e);
                    }
                    Glyph? activeGlyph;
                    var cursor = HitTestAdorners(new Point(e.X, e.Y), null, out activeGlyph);
                    if (cursor == null) {
                        return;
                    }
                    if(activeGlyph != null) {
                        var isSelect = e.Button == MouseButtons.Left && (IsShiftPressed || IsControlPressed);
                        var isTracking = trackingInfo.Cursor == Cursors.SizeAll;
                        if(isSelect && BehaviorService.SelectionService != null && activeGlyph == _lastClickedGlyph && isTracking) {
                            var selection = _lastClickedGlyph.Component;
                            var selectionType = ProcessSelection(_lastClickedGlyph, e.Button, ref selection);
                            if(!IsReportOrSection(selection)) {
                                BehaviorService.SelectionService.SetSelectedComponents(new[] { selection }, selectionType);
                            }
                        }
                        BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnMouseUp(activeGlyph, e.Button);
                        activeGlyph.Behavior.OnMouseUp(activeGlyph, e.Button);
                    }
                    if(e.Button != MouseButtons.Right) {
                        if(activeGlyph == _lastClickedGlyph && e.Clicks == 1) {
                            // An empty size lets CreateToolboxItem keep the default DesignSize for
                            // an item placed by a click.
                            BehaviorService.CreateToolboxItem(activeGlyph, new Point(e.X, e.Y), new Size());
                        }
                        return;
                    }
                    if(BehaviorService.CoreUIService != null && !BehaviorService.CoreUIService.CommandBarMenuService) {
                        BehaviorService.CoreUIService.ShowContextMenu(activeGlyph.Component, activeGlyph.UIContext, PointToScreen(new Point(e.X, e.Y)));
                    }
                }
                finally {
                    _lastClickedGlyph = null;
                    base.OnMouseUp(e);
                }
            }

            /// <summary>
            /// Zooms so that a dragged rectangle fills the visible area, then scrolls to centre it.
            /// Rectangles under 20 pixels on both sides are ignored, so a 30x10 rectangle still
            /// zooms. With 800x600 available and a 200x100 rectangle at zoom 1, the factor is
            /// min(6, 4)=4 and the zoom becomes 4; at zoom 2 the request of 8 is clamped to 4,
            /// giving a relative factor of 2.
            /// </summary>
            private void ZoomToSelection(Rectangle selection) {
                if(selection.Width < 20 && selection.Height < 20)
                    return;

                var rulerSize = _owner.GetRulerSize();
                var emptySpace = SectionDesigner.EmptySpaceLength;
                var visibleClientSize = _owner.ClientSize;
                var scrollPosition = _owner.ScrollPosition;
                var baseZoom = BehaviorService._conversionService.ScalingFactor;

                // The available area leaves out the scroll bars and rulers, so the zoomed
                // selection is not hidden behind them.
                var visibleClientZoomAvailableSize = new SizeF(
                    visibleClientSize.Width - SystemInformation.VerticalScrollBarWidth - rulerSize.Width,
                    visibleClientSize.Height - SystemInformation.HorizontalScrollBarHeight - rulerSize.Height);
                var selectionZoom = Math.Min(visibleClientZoomAvailableSize.Height / selection.Height, visibleClientZoomAvailableSize.Width / selection.Width);
                var newZoom = Clamp(baseZoom * selectionZoom, 0.5f, 4f);
                selectionZoom = newZoom / baseZoom;

                // Ruler and empty-space offsets grow with the zoom and have to be subtracted from
                // the scaled centre when the new scroll position is computed.
                var rulerEmptySpaceWidth = new SizeF(
                    rulerSize.Width * selectionZoom + emptySpace * (selectionZoom - 1),
                    rulerSize.Height * selectionZoom + emptySpace * (selectionZoom - 1));

                // Centre of the rectangle in scrolled content coordinates, before the zoom.
                var selectionCenter = new PointF(
                    scrollPosition.X + selection.Left + selection.Width / 2f,
                    scrollPosition.Y + selection.Top + selection.Height / 2f);

                var selectionCentralTransform = new PointF(
                    selectionCenter.X * selectionZoom - visibleClientZoomAvailableSize.Width / 2 - rulerEmptySpaceWidth.Width,
                    selectionCenter.Y * selectionZoom - visibleClientZoomAvailableSize.Height / 2 - rulerEmptySpaceWidth.Height);
                var newScrollPosition = new Point((int)Math.Round(selectionCentralTransform.X), (int)Math.Round(selectionCentralTransform.Y));

                // The scale is written only when it changes by more than 0.01, and the scroll only
                // when the position changes, so near no-op requests cause no relayout.
                if(Math.Abs(newZoom - baseZoom) > 0.01f) {
                    BehaviorService._conversionService.ScalingFactor = newZoom;
                }
                if(scrollPosition != newScrollPosition) {
                    _owner.ScrollPosition = newScrollPosition;
                }
            }

            /// <summary>
            /// Builds a normalized rectangle from any two corners: start (50,40) and end (10,70)
            /// give (10,40) with size 40x30.
            /// </summary>
            private Rectangle GetSelectionRectangle(Point start, Point end) {
                return new(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Abs(start.X - end.X), Math.Abs(start.Y - end.Y));
            }

            private float Clamp(float value, float min, float max) {
                return Math.Min(Math.Max(value, min), max);
            }

            private Cursor DefaultCursor => _hand1Cursor ??= new Cursor(new MemoryStream(CommonResources.Hand1));

            private Cursor ClickCursor => _hand2Cursor ??= new Cursor(new MemoryStream(CommonResources.Hand2));

            /// <summary>
            /// Panning scrolls with the pointer and marquee mode draws the rubber band; both stop
            /// here. Otherwise, during capture the move goes to the tracker; without capture,
            /// leaving the drag box with the left button down applies a deferred modifier selection
            /// and starts capture. The method then pairs enter and leave calls on behaviors, lets
            /// the behavior under the pointer see the move inside a move capture, and sets the
            /// cursor, with a toolbox cursor where the item can be dropped.
            /// </summary>
            protected override void OnMouseMove(MouseEventArgs e) {
                EudService?.OnCallMouseMove(this, e);
                if(_isActivePanMode) {
                    UpdateScrollPosition(e.X, e.Y);
                }
                if(BehaviorService.MouseMode == MouseMode.Pan || _isActivePanMode) {
                    Cursor = _isActivePanMode ? ClickCursor : DefaultCursor;
                    base.OnMouseMove(e);
                    return;
                }
                if(_isActiveMarqueeZoomMode) {
                    DrawRubberBand(e.Location);
                }
                if(BehaviorService.MouseMode == MouseMode.MarqueeZoom || _isActiveMarqueeZoomMode) {
                    Cursor = Cursors.Default;
                    base.OnMouseMove(e);
                    return;
                }
                try {
                    if (Capture) {
                        trackingInfo.OnMouseMoveSelectedGlyphs(e);
                        return;
                    }
                    Glyph? activeGlyph = null;
                    var point = new Point(e.X, e.Y);
                    // Track is true once the pointer has left the drag box set up at mouse down;
                    // this threshold stops small jitters on a click from starting a move.
                    if ((e.Button & MouseButtons.Left) == MouseButtons.Left && trackingInfo.Track(point)) {
                        var isSelectOperation = IsShiftPressed || IsControlPressed;
                        var isTracking = trackingInfo.Cursor == Cursors.SizeAll;
                        if (isSelectOperation && _lastClickedGlyph != null && BehaviorService.SelectionService != null && isTracking) {
                            var selection = _lastClickedGlyph.Component;
                            var selectionType = ProcessSelection(_lastClickedGlyph, e.Button, ref selection);
                            var canSelectReportItem = !IsReportOrSection(selection);
                            var isAlreadySelected = BehaviorService.SelectionService.GetComponentSelected(_lastClickedGlyph.Component);
                            if (canSelectReportItem && !isAlreadySelected) {
                                BehaviorService.SelectionService.SetSelectedComponents(new[] { selection }, selectionType);
                                trackingInfo.Refresh();
                            }
                        }
                        StartCapture();
                    }

                    var cursor = HitTestAdorners(new Point(e.X, e.Y), null, out activeGlyph);
                    if(activeGlyph != null) {
                        // Leave and enter are sent only when the pointer reaches another glyph;
                        // moving over empty space sends no leave.
                        if (_lastEnteredGlyph == null) {
                            _lastEnteredGlyph = activeGlyph;
                            activeGlyph.Behavior.OnMouseEnter(activeGlyph);
                        } else if(_lastEnteredGlyph != activeGlyph) {
                            _lastEnteredGlyph.Behavior.OnMouseLeave(_lastEnteredGlyph);
                            activeGlyph.Behavior.OnMouseEnter(activeGlyph);
                            _lastEnteredGlyph = activeGlyph;
                        }
                    }
                    var pt = new Point(e.X, e.Y);
                    // Behavior hover moves are wrapped in BeginMoveCapture and EndMoveCapture, but
                    // not while a move or size is being tracked.
                    if (cursor != null && !trackingInfo.TrackingMove && !trackingInfo.TrackingSize && activeGlyph != null && activeGlyph.Behavior != null) {
                        BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(e.Button, pt);
                        activeGlyph.Behavior.OnMouseMove(activeGlyph, e.Button, pt);
                        BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(e.Button, pt);
                    }
                    if (cursor == Cursors.Default && activeGlyph != null && BehaviorService.CurrentToolboxItem != null && activeGlyph.Behavior != null && activeGlyph.Behavior.GetType() != typeof(TransparentBehavior)) {
                        var designer = activeGlyph.ComponentDesigner as IReportItemCompositeDesigner;
                        if (designer is not null) {
                            var itemInfo = BehaviorService.CurrentToolboxItem;
                            // Builds an assembly-qualified name from the toolbox item's type and
                            // assembly names. If the type cannot be loaded, CanAccept receives
                            // null.
                            var itemType = Type.GetType(string.Format("{0},{1}", itemInfo.TypeName, itemInfo.AssemblyName));
                            if (designer.CanAccept(pt, itemType)) {
                                // When the toolbox service sets the cursor itself, the current
                                // cursor is kept; otherwise a cross shows that the item can be
                                // dropped.
                                cursor = BehaviorService.ToolboxService.SetCursor() ? Cursor.Current : Cursors.Cross;
                            }
                        }
                    }
                    Cursor = cursor ?? Cursors.Default;
                } finally {
                    base.OnMouseMove(e);
                }
            }

            /// <summary>
            /// Scrolls by the opposite of the mouse delta, so the content follows the pointer:
            /// moving 15 pixels right lowers the scroll X by 15.
            /// </summary>
            private void UpdateScrollPosition(int x, int y) {
                var deltaX = x - _lastMousePosition.X;
                var deltaY = y - _lastMousePosition.Y;
                _lastMousePosition.X = x;
                _lastMousePosition.Y = y;
                var scrollPosition = _owner.ScrollPosition;
                _owner.ScrollPosition = new Point(scrollPosition.X - deltaX, scrollPosition.Y - deltaY);
            }

            /// <summary>
            /// The decoration layer is taken from the site of the glyph's component; an unsited or
            /// missing glyph has none.
            /// </summary>
            private DecorationLayer2? GetDecorationLayer(Glyph? glyph) {
                if(glyph is null || glyph.Component is null || glyph.Component.Site is null) {
                    return null;
                }

                return glyph.Component.Site.GetService(typeof(DecorationLayer2)) as DecorationLayer2;
            }

            /// <summary>
            /// Replaces the previous rubber band with one for the current rectangle. Nothing is
            /// drawn when no glyph was hit at mouse down or its site has no decoration layer.
            /// </summary>
            private void DrawRubberBand(Point currentMousePosition) {
                var rect = GetSelectionRectangle(_lastMousePosition, currentMousePosition);
                if(_lastClickedGlyph is null) {
                    return;
                }

                var layer = GetDecorationLayer(_lastClickedGlyph);
                layer?.Clear();
                if(layer is null) {
                    return;
                }
                layer.Add(new RubberBandDecoration(rect, true));
            }

            private void ClearRubberBand() {
                if(_lastClickedGlyph is null) {
                    return;
                }
                GetDecorationLayer(_lastClickedGlyph)?.Clear();
            }

            /// <summary>
            /// Ctrl plus wheel zooms while keeping the content under the pointer fixed; without
            /// Ctrl, or during capture, the wheel is left to normal scrolling. With factor 2, mouse
            /// (100,50), scroll (0,0) and ruler plus empty space 30 on each axis, the point becomes
            /// ((100-30)*2, (50-30)*2) = (140,40) and the new scroll is (140-100+30, 40-50+30) =
            /// (70,20).
            /// </summary>
            internal bool PreProcessMouseWheel(MouseEventArgs e) {
                if(Capture || (ModifierKeys & Keys.Control) != Keys.Control) {
                    return false;
                }
                var mousePoint = e.Location;
                var scrollPosition = _owner.ScrollPosition;
                var baseZoom = BehaviorService._conversionService.ScalingFactor;
                BehaviorService._conversionService.IncrementScale(e.Delta / MouseWheelDelta);
                var zoom = BehaviorService._conversionService.ScalingFactor;
                // When the scale is already at its limit the zoom does not change, and the scroll
                // position is left alone.
                if(zoom != baseZoom) {
                    var rulerSize = _owner.GetRulerSize();
                    var emptySpace = SectionDesigner.EmptySpaceLength;
                    var zoomFactor = zoom / baseZoom;
                    var rulerEmptySpace = new SizeF(rulerSize.Width + emptySpace, rulerSize.Height + emptySpace);
                    var mousePointTransform = new PointF((mousePoint.X + scrollPosition.X - rulerEmptySpace.Width) * zoomFactor, (mousePoint.Y + scrollPosition.Y - rulerEmptySpace.Height) * zoomFactor);
                    var newScrollPosition = new Point((int)Math.Round(mousePointTransform.X - mousePoint.X + rulerEmptySpace.Width), (int)Math.Round(mousePointTransform.Y - mousePoint.Y + rulerEmptySpace.Height));
                    _owner.ScrollPosition = newScrollPosition;
                }
                return true;
            }

            /// <summary>
            /// The mouse, click and size overrides below run base handling first and then hand the
            /// same event to EudService when it is present.
            /// </summary>
            protected override void OnMouseEnter(EventArgs e) {
                base.OnMouseEnter(e);
                EudService?.OnCallMouseEnter(this, e);
            }

            protected override void OnMouseHover(EventArgs e) {
                base.OnMouseHover(e);
                EudService?.OnCallMouseHover(this, e);
            }

            protected override void OnMouseLeave(EventArgs e) {
                base.OnMouseLeave(e);
                EudService?.OnCallMouseLeave(this, e);
            }

            protected override void OnMouseDoubleClick(MouseEventArgs e) {
                base.OnMouseDoubleClick(e);
                EudService?.OnCallMouseDoubleClick(this, e);
            }

            protected override void OnClick(EventArgs e) {
                base.OnClick(e);
                EudService?.OnCallClick(this, e);
            }

            protected override void OnMouseClick(MouseEventArgs e) {
                base.OnMouseClick(e);
                EudService?.OnCallMouseClick(this, e);
            }

            protected override void OnDoubleClick(EventArgs e) {
                base.OnDoubleClick(e);
                EudService?.OnCallDoubleClick(this, e);
            }

            /// <summary>
            /// Takes the key code from the low 16 bits of the message parameter and adds Shift,
            /// Ctrl and Alt from GetKeyState, where a negative result means the key is down.
            /// </summary>
            static KeyEventArgs CreateKeyEventArgs(int keyData)
            {
                Keys keyCode = (Keys)(keyData & 0xFFFF);
                Keys keyModifiers = 0;
                if (NativeMethods.GetKeyState((int)Keys.ShiftKey) < 0)
                    keyModifiers |= Keys.Shift;
                if (NativeMethods.GetKeyState((int)Keys.ControlKey) < 0)
                    keyModifiers |= Keys.Control;
                if (NativeMethods.GetKeyState((int)Keys.Menu) < 0)
                    keyModifiers |= Keys.Alt;
                return new KeyEventArgs(keyCode | keyModifiers);
            }

            /// <summary>
            /// Lets the designer route a key-down message through the glyph behaviors; the return
            /// value tells whether a behavior handled it.
            /// </summary>
            internal bool ProcessKeyDown(Message msg)
            {
                var e = CreateKeyEventArgs(msg.WParam.ToInt32());
                KeyDownHandler(e);
                return e.Handled;
            }

            /// <summary>
            /// Intercepts key messages before normal dispatch. WM.KEYFIRST has the same value as
            /// the key-down message. Returning true means the message is consumed.
            /// </summary>
            public override bool PreProcessMessage(ref Message msg) {
                switch((WM)msg.Msg) {
                    case WM.KEYFIRST:
                        return HandleKeyDownMessage(msg);
                    case WM.KEYUP:
                        return HandleKeyUpMessage(msg);
                    case WM.CHAR:
                        return HandleKeyPressMessage(msg);
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Key presses are only forwarded to EudService and are never consumed.
            /// </summary>
            bool HandleKeyPressMessage(Message msg) {
                var e = new KeyPressEventArgs((char)msg.WParam);
                EudService?.OnCallKeyPress(this, e);
                return false;
            }

            /// <summary>
            /// During capture, releasing Ctrl re-runs drag feedback, because the drag effect
            /// depends on the key state read in GetDragEventArgs; the message is then consumed.
            /// </summary>
            bool HandleKeyUpMessage(Message msg) {
                var e = CreateKeyEventArgs(msg.WParam.ToInt32());
                EudService?.OnCallKeyUp(this, e);
                if(Capture) {
                    if(msg.WParam.ToInt32() == (int)Keys.ControlKey) {
                        trackingInfo.GetFeedback();
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// During capture, Ctrl refreshes drag feedback and Escape cancels the drag or resize
            /// through EndCapture(null). Without capture, Escape moves the selection to the parent
            /// item.
            /// </summary>
            bool HandleKeyDownMessage(Message msg) {
                var e = CreateKeyEventArgs(msg.WParam.ToInt32());
                EudService?.OnCallKeyDown(this, e);
                if(Capture) {
                    if(msg.WParam.ToInt32() == (int)Keys.ControlKey) {
                        trackingInfo.GetFeedback();
                        return true;
                    }
                    if(msg.WParam.ToInt32() == (int)Keys.Escape) {
                        EndCapture(null);
                        return true;
                    }
                }
                else {
                    if(msg.WParam.ToInt32() == (int)Keys.Escape) {
                        return ParentSelection();
                    }
                }
                return false;
            }

            /// <summary>
            /// Selects the nearest selectable ancestor of the primary selection. It returns false,
            /// leaving the key unhandled, for no selection, for sections and page descriptors, and
            /// when no distinct parent exists.
            /// </summary>
            private bool ParentSelection() {
                if(!(DesignerHost.GetService(typeof(ICoreSelectionTrackService)) is ICoreSelectionTrackService CoreSelService)) {
                    return false;
                }
                var selection = CoreSelService.PrimarySelection;
                if(selection == null || selection is Body || selection is PageHeaderFooter || selection is Designers.FixedPage.PageDescriptor) {
                    return false;
                }

                var parent = GetParentItem(selection, _owner.PageReport.Report.GetFplDesigner(DesignerHost));
                if(parent == null || parent == selection) {
                    return false;
                }
                CoreSelService.SetSelectedComponents(new[] { parent }, SelectionTypes.Replace);
                return true;
            }

            /// <summary>
            /// Climbs parent links through report item children and report components until it
            /// reaches a ReportItem, Body, PageHeaderFooter or PageDescriptor. A Page is swapped
            /// for its PageDescriptor when a fixed-page designer exists. It returns null when the
            /// chain runs out.
            /// </summary>
            private static IComponent? GetParentItem(object selection, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner? fplDesigner) {
                var parent = selection;
                do {
                    if(parent is IReportItemChild designer) {
                        parent = designer.Parent;
                    } else if(parent is IReportComponent reportComponent) {
                        parent = reportComponent.Parent;
                    } else {
                        parent = null;
                    }
                    if(fplDesigner != null) {
                        if(parent is Page page) {
                            parent = fplDesigner.PageDescriptors.FirstOrDefault(pageDescriptor => pageDescriptor.Page == page);
                        }
                    }

                } while(
                    parent != null &&
                    !(parent is ReportItem) &&
                    !(parent is Body) &&
                    !(parent is PageHeaderFooter) &&
                    !(parent is Designers.FixedPage.PageDescriptor)
                );
                return parent as IComponent;
            }

            /// <summary>
            /// Key handling is skipped while an in-place editor or an active text editor has focus,
            /// so typing reaches the editor. Otherwise the key is offered to the selected item's
            /// glyph behavior and then to each parent designer's control glyph in turn until one
            /// sets Handled.
            /// </summary>
            void KeyDownHandler(KeyEventArgs e) {
                if (DesignerHost is null || BehaviorService.SelectionService is null || BehaviorService.CoreUIService is null) {
                    return;
                }
                var serviceSelection = BehaviorService.SelectionService.PrimarySelection as IComponent;
                if (serviceSelection != null) {
                    var inPlaceEditor = BehaviorService.CoreUIService.GetInPlaceEditor(DesignerHost.GetDesigner(serviceSelection) as ReportComponentDesigner);
                    if (inPlaceEditor != null && inPlaceEditor.Focused) {
                        return;
                    }
                    if (DesignerHost.GetDesigner(serviceSelection) is ITextEditorDesigner textEditorDesigner &&
                            textEditorDesigner.TextEditor.Active && textEditorDesigner.TextEditor.Focused) {
                        return;
                    }
                }

                if(serviceSelection != null) {
                    var glyph = FindComponentGlyph(serviceSelection, BehaviorService, DesignerHost);
                    while(glyph != null) {
                        glyph.Behavior.OnKeyDown(glyph, e);
                        if(e.Handled) {
                            return;
                        }
                        var designer = glyph.ComponentDesigner as ReportComponentDesigner;
                        designer = designer?.Parent;
                        glyph = designer?.ControlGlyph;
                    }
                }
            }

            /// <summary>
            /// External drag state, created on drag enter and cleared on drag leave. OnDragDrop
            /// uses it without clearing it.
            /// </summary>
            AdornerDragDropTracker? dragDropTracker;

            protected override void OnDragEnter(DragEventArgs drgevent) {
                dragDropTracker = new AdornerDragDropTracker(this, drgevent);
                base.OnDragEnter(drgevent);
                EudService?.OnCallDragEnter(this, drgevent);
            }

            protected override void OnDragLeave(EventArgs e) {
                if(dragDropTracker != null) {
                    dragDropTracker.DragLeave();
                    dragDropTracker = null;
                }
                // Leaving the window restores the logical selection, which may have been changed
                // while the drag hovered over targets.
                BehaviorService.SelectionService.SynchronizeLogicalSelection();
                base.OnDragLeave(e);
                EudService?.OnCallDragLeave(this, e);
            }

            /// <summary>
            /// The base handler runs only when no target glyph took the drag-over, including
            /// repeated events at the same point.
            /// </summary>
            protected override void OnDragOver(DragEventArgs drgevent) {
                if(dragDropTracker is null || !dragDropTracker.DragOver(drgevent)) {
                    base.OnDragOver(drgevent);
                }
                EudService?.OnCallDragOver(this, drgevent);
            }

            /// <summary>
            /// After the tracker delivers the drop, the selection frame is shown again and the
            /// logical selection is cleared. A drop without a preceding drag enter is ignored.
            /// </summary>
            protected override void OnDragDrop(DragEventArgs drgevent) {
                if(dragDropTracker == null) {
                    return;
                }

                dragDropTracker.Drop(drgevent);

                if(BehaviorService == null) {
                    return;
                }

                BehaviorService.GetTrackSelectionService()?.ShowFrame();
                BehaviorService.SelectionService.LogicalSelection = null;
                EudService?.OnCallDragDrop(this, drgevent);
            }

            void OnOwnerBoundsChanged(object? sender, EventArgs e) {
                AdjustBounds();
            }

            /// <summary>
            /// Matches the owner's bounds minus any visible scroll bars of the sections panel, so
            /// the overlay never covers them. An 800x600 owner with a vertical scroll bar 17 pixels
            /// wide gives a 783-pixel-wide overlay.
            /// </summary>
            internal void AdjustBounds() {
                if (_owner is null) {
                    return;
                }
                var rect = _owner.Bounds;
                if(_owner.SectionsPanel is Panel panel) {
                    if(panel.HorizontalScroll.Visible) {
                        rect.Height -= SystemInformation.HorizontalScrollBarHeight;
                    }
                    if(panel.VerticalScroll.Visible) {
                        rect.Width -= SystemInformation.VerticalScrollBarWidth;
                    }
                }
                Bounds = rect;
            }

            protected override void OnSizeChanged(EventArgs e) {
                base.OnSizeChanged(e);
                EudService?.OnCallSizeChanged(this, e);
            }

            protected override void OnMouseWheel(MouseEventArgs e) {
                base.OnMouseWheel(e);
                EudService?.OnCallMouseWheel(this, e);
            }

            protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent) {
                base.OnGiveFeedback(gfbevent);
                EudService?.OnCallGiveFeedback(this, gfbevent);
            }

            /// <summary>
            /// State of one internal move or resize, from mouse down to mouse up. Being a struct
            /// held in a field, it has to be changed through that field; a local copy would not
            /// carry its changes back.
            /// </summary>
            struct TrackingInfo {
                GlyphCollection selectedGlyphs;
                GlyphCollection? skipGlyphs;
                Rectangle dragBoxFromMouseDown;
                readonly AdornerWindow adornerWindow;
                IMoveResizeCapture? constraintService;
                readonly Cursor? cursor;
                readonly Point point;
                SizeMoveCapabilities capabilities;
                bool trackingSize;
                bool trackingMove;
                DragDropEffects targetEffects;
                Glyph? containerGlyph;

                /// <summary>
                /// Zeroes all fields first, then throws when the window or its BehaviorService is
                /// missing. The glyph under the mouse becomes the initial container glyph.
                /// </summary>
                public TrackingInfo(AdornerWindow adornerWindow, Glyph? currentGlyph, Cursor? cursor, Point point) {
                    this = new TrackingInfo();
                    if(adornerWindow is null || adornerWindow.BehaviorService is null) {
                        throw new ArgumentNullException(nameof(adornerWindow));
                    }

                    this.adornerWindow = adornerWindow;
                    this.cursor = cursor;
                    this.point = point;
                    containerGlyph = currentGlyph;
                    Initialize();
                }

                internal void Refresh() {
                    Initialize();
                }

                /// <summary>
                /// Works out from the container glyph's capabilities whether this is a resize or a
                /// move; size wins when both are allowed. It builds the drag box, sized by the
                /// system drag size for resizing and twice the selection frame for moving, centred
                /// on the mouse-down point; a 3x3 frame at (100,100) gives the box (97,97,6,6).
                /// With no glyphs selected, both tracking modes are turned off.
                /// </summary>
                void Initialize() {
                    trackingMove = false;
                    trackingSize = false;
                    capabilities = SizeMoveCapabilities.None;
                    targetEffects = DragDropEffects.None;
                    selectedGlyphs = new GlyphCollection();
                    constraintService = adornerWindow.BehaviorService.DesignSurfaceConstraintsService;
                    if(containerGlyph == null) {
                        capabilities = SizeMoveCapabilities.None;
                    } else {
                        capabilities = containerGlyph.Behavior.GetSizeMoveCapabilities(containerGlyph, point, cursor!);
                    }

                    trackingMove = ((capabilities & SizeMoveCapabilities.CanMove) != 0) && ((capabilities & SizeMoveCapabilities.CanSize) == 0);
                    trackingSize = (capabilities & SizeMoveCapabilities.CanSize) != 0;
                    if(trackingMove || trackingSize) {
                        Size dragSize;
                        if(trackingSize) {
                            dragSize = SystemInformation.DragSize;
                        } else {
                            dragSize = new Size(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
                        }
                        dragBoxFromMouseDown = new Rectangle(new Point(point.X - dragSize.Width / 2, point.Y - dragSize.Height / 2), dragSize);
                        RememberSelectedGlyphs(containerGlyph, adornerWindow.BehaviorService._defaultAdorner);
                        RememberSkipGlyphs(containerGlyph);
                    } else {
                        dragBoxFromMouseDown = Rectangle.Empty;
                    }

                    // Without remembered glyphs there is nothing to move or size, so tracking
                    // falls back to passing mouse events to the container.
                    if(SelectedGlyphs.Count == 0) {
                        trackingMove = false;
                        trackingSize = false;
                    }
                }

                GlyphCollection SelectedGlyphs => selectedGlyphs;

                GlyphCollection? SkipGlyphs => skipGlyphs;

                public Cursor? Cursor => cursor;

                public bool TrackingSize => trackingSize;

                public bool TrackingMove => trackingMove;

                /// <summary>
                /// Returns false only when there are no selected glyphs and no container. When
                /// neither a move nor a size is set up the drag box is Rectangle.Empty, which
                /// contains no point, so any move returns true at once.
                /// </summary>
                public bool Track(Point point) {
                    if(SelectedGlyphs == null || SelectedGlyphs.Count == 0) {
                        if(containerGlyph == null) {
                            return false;
                        }
                    }
                    return !dragBoxFromMouseDown.Contains(point);
                }

                /// <summary>
                /// Starts a drag or a size capture for the selected glyphs. It returns true even
                /// when neither applies, so capture is still taken and later moves go to the
                /// container's behavior.
                /// </summary>
                public bool StartTrackingSelectedGlyphs() {
                    if(SelectedGlyphs == null || SelectedGlyphs.Count == 0) {
                        if(containerGlyph == null) {
                            return false;
                        }
                    }
                    if(TrackingMove) {
                        BeginDragSelectedGlyphs();
                    } else if(TrackingSize) {
                        OnMouseSizeCaptureSelectedGlyphs();
                    }
                    return true;
                }

                public void OnMouseMoveSelectedGlyphs(MouseEventArgs e) {
                    if(TrackingMove) {
                        DragOverSelectedGlyphs(new Point(e.X, e.Y));
                    } else if(TrackingSize) {
                        adornerWindow.Cursor = cursor!;
                        ResizeSelectedGlyphs(e);
                    } else {
                        if(containerGlyph != null && containerGlyph.Behavior != null) {
                            containerGlyph.Behavior.OnMouseMove(containerGlyph, e.Button, new Point(e.X, e.Y));
                        }
                    }
                }

                /// <summary>
                /// A null argument, from Escape or a left button down during capture, passes
                /// MouseButtons.None to the end handlers, or the current mouse buttons to the
                /// container behavior.
                /// </summary>
                public void StopTrackingSelectedGlyphs(MouseEventArgs? e) {
                    if(TrackingMove) {
                        EndDragSelectedGlyphs(e!);
                    } else if(TrackingSize) {
                        EndSizeSelectedGlyphs(e!);
                    } else {
                        if(containerGlyph != null) {
                            if(containerGlyph.Behavior != null) {
                                var mouseButtons = e == null ? Control.MouseButtons : e.Button;
                                containerGlyph.Behavior.OnMouseUp(containerGlyph, mouseButtons);
                            }
                        }
                    }
                }

                /// <summary>
                /// Re-runs drag-over at the current pointer position, so a change in a modifier key
                /// updates the effect without the mouse moving.
                /// </summary>
                public void GetFeedback() {
                    if(TrackingMove) {
                        DragOverSelectedGlyphs(adornerWindow.PointToClient(Control.MousePosition));
                    }
                }

                /// <summary>
                /// Finishes a resize inside one transaction opened on the first selected glyph's
                /// designer, so all resized glyphs commit together. Nothing happens when that
                /// designer's component has no site.
                /// </summary>
                private void EndSizeSelectedGlyphs(MouseEventArgs? e) {
                    if(SelectedGlyphs.Count == 0) {
                        return;
                    }
                    var designer = SelectedGlyphs[0].ComponentDesigner as ReportComponentDesigner;
                    if(designer is null) {
                        return;
                    }
                    if(designer.Component is null || designer.Component.Site is null) {
                        return;
                    }
                    designer.StartTransaction();
                    try {
                        foreach(Glyph glyph in SelectedGlyphs) {
                            if(glyph != null) {
                                if(glyph.Behavior is DefaultControlBehavior behavior) {
                                    behavior.OnMouseUp(glyph, e == null ? MouseButtons.None : e.Button);
                                    behavior.OnLoseCapture(glyph, EventArgs.Empty);
                                }
                            }
                        }
                        constraintService.SizeMoveBehaviour.OnLoseCapture(SelectedGlyphs[0], EventArgs.Empty);
                    }
                    finally {
                        designer.EndTransaction();
                    }
                }

                /// <summary>
                /// The shared size-move behavior receives the capture for the first glyph only;
                /// each glyph with a DefaultControlBehavior then receives it as well.
                /// </summary>
                private void OnMouseSizeCaptureSelectedGlyphs() {
                    var e = new SizeMoveEventArgs(capabilities, point);
                    if(SelectedGlyphs.Count > 0) {
                        constraintService.SizeMoveBehaviour.OnMouseSizeCapture(SelectedGlyphs[0], e);
                    }
                    foreach(Glyph glyph in SelectedGlyphs) {
                        if(glyph != null) {
                            if(glyph.Behavior is DefaultControlBehavior behavior) {
                                behavior.OnMouseSizeCapture(glyph, e);
                            }
                        }
                    }
                }

                /// <summary>
                /// Each resize step is wrapped in BeginResizeCapture and EndResizeCapture; glyphs
                /// whose component has lost its site are skipped.
                /// </summary>
                private void ResizeSelectedGlyphs(MouseEventArgs e) {
                    if(SelectedGlyphs.Count > 0) {
                        constraintService.BeginResizeCapture(e.Button, new Point(e.X, e.Y));
                    }
                    foreach(Glyph glyph in SelectedGlyphs) {
                        if(glyph != null) {
                            if(glyph.Behavior is DefaultControlBehavior behavior && glyph.Component != null && glyph.Component.Site != null) {
                                behavior.OnMouseMove(glyph, e.Button, new Point(e.X, e.Y));
                            }
                        }
                    }
                    if(SelectedGlyphs.Count > 0) {
                        constraintService.EndResizeCapture(e.Button, new Point(e.X, e.Y));
                    }
                }

                /// <summary>
                /// The container becomes the control glyph of the first selected glyph's parent
                /// designer. Each selected glyph gets OnBeginDrag, and the container gets drag
                /// enter at the original mouse-down point. Without such a parent nothing is started
                /// and the effect stays None.
                /// </summary>
                private void BeginDragSelectedGlyphs() {
                    targetEffects = DragDropEffects.None;
                    if(SelectedGlyphs.Count == 0) {
                        return;
                    }
                    var designer = SelectedGlyphs[0].ComponentDesigner as ReportComponentDesigner;
                    designer = designer?.Parent;
                    if(designer is not null && designer.ControlGlyph != null && designer.ControlGlyph.Behavior != null) {
                        foreach(Glyph glyph in SelectedGlyphs) {
                            glyph.Behavior.OnBeginDrag(glyph, EventArgs.Empty);
                        }
                        containerGlyph = designer.ControlGlyph;
                        var e = GetDragEventArgs(point);
                        constraintService.SizeMoveBehaviour.OnDragEnter(containerGlyph, e);
                        designer.ControlGlyph.Behavior.OnDragEnter(containerGlyph, e);
                        targetEffects = e.Effect;
                    }
                }

                /// <summary>
                /// Hit-tests past the dragged glyphs to find a drop target. On a change of target
                /// behavior it sends leave to the old one and enter to the new one, using the
                /// mouse-down point for enter. It then runs drag-over inside a move capture and
                /// shows the No cursor when there is no target or the effect has neither Copy nor
                /// Move.
                /// </summary>
                private void DragOverSelectedGlyphs(Point point) {
                    var previousBehavior = containerGlyph == null ? null : containerGlyph.Behavior;
                    var lastRTFGlyph = containerGlyph;
                    var cursor = adornerWindow.HitTestAdorners(point, SkipGlyphs, out containerGlyph);
                    containerGlyph = ReportHelper.GetDragTargetGlyph(containerGlyph);
                    if(cursor == null || containerGlyph == null || containerGlyph.Behavior == null) {
                        if(previousBehavior != null) {
                            previousBehavior.OnDragLeave(lastRTFGlyph!, EventArgs.Empty);
                        }
                        adornerWindow.Cursor = Cursors.No;
                    } else {
                        if(previousBehavior != containerGlyph.Behavior) {
                            if(previousBehavior != null) {
                                previousBehavior.OnDragLeave(lastRTFGlyph!, EventArgs.Empty);
                            }
                            containerGlyph.Behavior.OnDragEnter(containerGlyph, GetDragEventArgs(this.point));
                        }
                        var e = GetDragEventArgs(point);
                        adornerWindow.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(MouseButtons.None, point);
                        adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragOver(containerGlyph, e);
                        containerGlyph.Behavior.OnDragOver(containerGlyph, e);
                        targetEffects = e.Effect;
                        DragDropEffects allowedEffects = targetEffects & (DragDropEffects.Copy | DragDropEffects.Move);
                        if(allowedEffects == DragDropEffects.None) {
                            adornerWindow.Cursor = Cursors.No;
                        } else {
                            containerGlyph.Behavior.OnGiveFeedback(containerGlyph, new GiveFeedbackEventArgs(targetEffects, false));
                        }
                        adornerWindow.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(MouseButtons.None, point);
                    }
                }

                /// <summary>
                /// Each selected glyph receives mouse up. On a cancel (null argument) the container
                /// receives drag leave and there is no drop. Otherwise the drop goes to the target
                /// under the pointer only if it is the same glyph as the last drag-over target; a
                /// different one just receives leave.
                /// </summary>
                private void EndDragSelectedGlyphs(MouseEventArgs? e) {
                    if(SelectedGlyphs != null) {
                        foreach(Glyph glyph in SelectedGlyphs) {
                            glyph.Behavior.OnMouseUp(glyph, e == null ? MouseButtons.None : e.Button);
                        }
                    }
                    if(e == null) {
                        if(containerGlyph != null && containerGlyph.Behavior != null) {
                            containerGlyph.Behavior.OnDragLeave(containerGlyph, EventArgs.Empty);
                        }
                        return;
                    }
                    var lastRTFGlyph = containerGlyph;
                    var previousBehavior = containerGlyph == null ? null : containerGlyph.Behavior;
                    var cursor = adornerWindow.HitTestAdorners(new Point(e.X, e.Y), SkipGlyphs, out containerGlyph);
                    containerGlyph = ReportHelper.GetDragTargetGlyph(containerGlyph);
                    if(cursor == null || containerGlyph == null || containerGlyph.Behavior == null || containerGlyph != lastRTFGlyph) {
                        if(previousBehavior != null) {
                            previousBehavior.OnDragLeave(lastRTFGlyph!, EventArgs.Empty);
                        }
                    } else {
                        var dragEventArgs = GetDragEventArgs(new Point(e.X, e.Y));
                        containerGlyph.Behavior.OnDragDrop(containerGlyph, dragEventArgs);
                    }
                }

                /// <summary>
                /// The drag data is the collection of selected glyphs, with Copy and Move allowed
                /// and the key state read at the time of the call.
                /// </summary>
                private DragEventArgs GetDragEventArgs(Point point) {
                    return new DragEventArgs(new DataObject(SelectedGlyphs), Behavior.GetKeyState(), point.X, point.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                }

                /// <summary>
                /// A glyph that is not a ControlBodyGlyph is tracked alone. For a control body
                /// glyph, every selected control body glyph in the adorner that shares its parent
                /// designer is tracked, so selected siblings move together while selected items in
                /// other containers stay put.
                /// </summary>
                private void RememberSelectedGlyphs(Glyph? selectedGlyph, Adorner adorner) {
                    if(adorner == null) {
                        return;
                    }
                    if(selectedGlyph is null) {
                        return;
                    }
                    if(!(selectedGlyph is ControlBodyGlyph thisGlyph)) {
                        selectedGlyphs.Add(selectedGlyph);
                        return;
                    }

                    foreach(Glyph item in adorner.Glyphs) {
                        if(item is ControlBodyGlyph glyph) {
                            var designer = glyph.ComponentDesigner as ReportComponentDesigner;
                            var reportComponentDesigner = designer;
                            if(reportComponentDesigner != null && reportComponentDesigner.IsComponentSelected && thisGlyph.ComponentDesigner != null && thisGlyph.ComponentDesigner.Parent == glyph.ComponentDesigner.Parent) {
                                selectedGlyphs.Add(glyph);
                            }
                        }
                    }
                }

                /// <summary>
                /// The skip list holds the dragged glyphs plus the first FixedSizeGlyph of the
                /// clicked component, so none of them is hit-tested as a drop target.
                /// </summary>
                private void RememberSkipGlyphs(Glyph? selectedGlyph) {
                    skipGlyphs = new GlyphCollection();
                    skipGlyphs.AddRange(SelectedGlyphs);
                    if(selectedGlyph == null) {
                        return;
                    }
                    if(!(selectedGlyph is ControlBodyGlyph item)) {
                        return;
                    }
                    foreach(Adorner adorner in adornerWindow.BehaviorService.Adorners) {
                        foreach(Glyph glyph in adorner.Glyphs) {
                            if(glyph is FixedSizeGlyph fixedSizeGlyph && fixedSizeGlyph.Component == item.Component) {
                                skipGlyphs.Add(fixedSizeGlyph);
                                return;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Handles drags that come from outside the overlay, such as toolbox or data items.
            /// Event coordinates arrive in screen space and are converted to overlay coordinates
            /// before hit testing.
            /// </summary>
            sealed class AdornerDragDropTracker {
                readonly AdornerWindow _adornerWindow;
                Point _point;
                Glyph? _currentGlyph;

                /// <summary>
                /// On entry, the glyph under the pointer receives drag enter, first through the
                /// shared size-move behavior and then through its own behavior, and the effect it
                /// chooses is copied back to the event.
                /// </summary>
                public AdornerDragDropTracker(AdornerWindow adornerWindow, DragEventArgs drgevent) {
                    _adornerWindow = adornerWindow;
                    _point = adornerWindow.ScreenToWindow(new Point(drgevent.X, drgevent.Y));

                    if(adornerWindow.HitTestAdorners(_point, null, out _currentGlyph) != null) {
                        if(_currentGlyph is not null && _currentGlyph.Behavior is not null) {
                            var e = new DragEventArgs(drgevent.Data, drgevent.KeyState, _point.X, _point.Y, drgevent.AllowedEffect, drgevent.Effect);
                            adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragEnter(_currentGlyph, e);
                            _currentGlyph.Behavior.OnDragEnter(_currentGlyph, e);
                            drgevent.Effect = e.Effect;
                        }
                    }
                }

                /// <summary>
                /// Delivers the drop to the glyph from the last drag-over. A drop of toolbox data
                /// also marks the toolbox item as used.
                /// </summary>
                public void Drop(DragEventArgs drgevent) {
                    if (_currentGlyph is null || _currentGlyph.Behavior is null) {
                        return;
                    }

                    _point = _adornerWindow.ScreenToWindow(new Point(drgevent.X, drgevent.Y));
                    var e = new DragEventArgs(drgevent.Data, drgevent.KeyState, _point.X, _point.Y, drgevent.AllowedEffect, drgevent.Effect);
                    _adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragDrop(_currentGlyph, e);
                    _currentGlyph.Behavior.OnDragDrop(_currentGlyph, e);
                    //Setting selected tools item as Pointer
                    if(_adornerWindow.BehaviorService != null && _adornerWindow.BehaviorService.DataObjectService != null
                            && _adornerWindow.BehaviorService.DataObjectService.IsToolboxData(drgevent.Data)) {
                        _adornerWindow.BehaviorService.SelectedToolboxItemUsed();
                    }
                }

                /// <summary>
                /// Returns false, so the base handler runs, when the point has not changed or no
                /// target glyph is found. Data sets and data fields are refused over areas
                /// restricted by a master report. A change of target behavior sends leave and
                /// enter; moving onto a layout panel or fixed page also notifies the shared
                /// size-move behavior. Drag-over runs inside a move capture and feedback is given
                /// only for Copy or Move.
                /// </summary>
                public bool DragOver(DragEventArgs drgevent) {
                    var point = _adornerWindow.ScreenToWindow(new Point(drgevent.X, drgevent.Y));

                    if(_point == point) {
                        return false;
                    }
                    _point = point;

                    Glyph? glyph;
                    var cursor = _adornerWindow.HitTestAdorners(_point, null, out glyph);
                    glyph = ReportHelper.GetDragTargetGlyph(glyph, drgevent);
                    if(cursor is null || glyph is null || glyph.Behavior is null) {
                        if(_currentGlyph is not null && _currentGlyph.Behavior is not null) {
                            _currentGlyph.Behavior.OnDragLeave(_currentGlyph, EventArgs.Empty);
                        }
                        return false;
                    }
                    var dataObjectService = glyph.Component.Site.GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory;
                    if(dataObjectService != null) {
                        var navigator = dataObjectService.GetDataObjectNavigator(drgevent.Data);
                        if(navigator is object && (((IDataSetResolver)navigator).IsDataSet() || ((IDataFieldValueResolver)navigator).IsDataField())) {
                            if(IsMasterReportRestrictedArea(glyph.Component, _adornerWindow.DesignerHost)) {
                                return false;
                            }
                        }
                    }
                    var e = new DragEventArgs(drgevent.Data, drgevent.KeyState, _point.X, _point.Y, drgevent.AllowedEffect, drgevent.Effect);
                    if(_currentGlyph == null || _currentGlyph.Behavior != glyph.Behavior) {
                        if(_currentGlyph is not null && _currentGlyph.Behavior is not null) {
                            _currentGlyph.Behavior.OnDragLeave(_currentGlyph, EventArgs.Empty);
                        }
                        glyph.Behavior.OnDragEnter(glyph, e);
                    }
                    _adornerWindow.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(MouseButtons.None, _point);
                    if (_currentGlyph is not null) {
                        if (_currentGlyph.Behavior != glyph.Behavior) {
                            //Operations for case when we drag a ReportItem on another ReportItem. For example, drag a ReportItem on layout panel or move ReportItem to another FixedPage.
                            if (glyph is SectionDesigner.LayoutPanel.LayoutPanelGlyph || glyph is FixedPageDesigner.FixedPageGlyph) {
                                _adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragEnter(glyph, e);
                            }
                        }
                    }
                    _adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragOver(glyph, e);
                    glyph.Behavior.OnDragOver(glyph, e);
                    drgevent.Effect = e.Effect;
                    DragDropEffects allowedEffects = drgevent.Effect & (DragDropEffects.Copy | DragDropEffects.Move);
                    if(allowedEffects != DragDropEffects.None) {
                        glyph.Behavior.OnGiveFeedback(glyph, new GiveFeedbackEventArgs(drgevent.Effect, false));
                    }
                    _adornerWindow.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(MouseButtons.None, _point);
                    _currentGlyph = glyph;
                    return true;
                }

                /// <summary>
                /// Walks up the parent chain of the component. A content placeholder on the way
                /// allows the drop; a report that is not a master but names a MasterReport
                /// restricts it; reaching the top without either allows it.
                /// </summary>
                private bool IsMasterReportRestrictedArea(IComponent component, IDesignerHost host) {
                    var master = component as IReportComponent;
                    if(master == null) {
                        return false;
                    }
                    do {
                        if(host.GetDesigner((IComponent)master) is ContentPlaceHolderDesigner) {
                            return false;
                        }
                        if(master is Report report && !report.IsMaster &&
                            !string.IsNullOrEmpty(report.MasterReport)) {
                            return true;
                        }
                        master = master.Parent;
                    } while(master != null);
                    return false;
                }

                /// <summary>
                /// Sends drag leave to the current target glyph's behavior and to the shared
                /// size-move behavior.
                /// </summary>
                public void DragLeave() {
                    if(_currentGlyph is not null && _currentGlyph.Behavior is not null) {
                        _currentGlyph.Behavior.OnDragLeave(_currentGlyph, EventArgs.Empty);
                        _adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragLeave(_currentGlyph, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a glyph once into the default adorner at its z-order place, then repeats for
        /// child designers. While scanning, another glyph of the same component or a glyph of a
        /// descendant pushes the index past it, keeping a container below its children; the first
        /// sibling found hands placement over to z-index ordering. Without a match the glyph goes
        /// next to its parent's glyph, and failing that at index 0, the top.
        /// </summary>
        public void AddToDefaultAdorner(Glyph? glyph) {
            if(glyph is null) {
                return;
            }
            if(!_defaultAdorner.Glyphs.Contains(glyph)) {
                int index = -1;
                var component = glyph.Component as IReportComponent;
                if(component != null) {
                    for(int i = 0; i < _defaultAdorner.Glyphs.Count; i++) {
                        var glyphComponent = _defaultAdorner.Glyphs[i].Component as IReportComponent;
                        if((_defaultAdorner.Glyphs[i] != glyph && _defaultAdorner.Glyphs[i].Component == glyph.Component) ||
                            IsContainedIn(glyphComponent, component as IReportComponentContainer)) {
                            index = i + 1;
                        } else if((glyphComponent is not null) && glyphComponent.Parent == component.Parent) {
                            index = GetGlyphPlacement(component, i);
                            break;
                        }
                    }
                }
                if(index < 0 && component != null) {
                    IReportComponent? componentParent;
                    // The parent is taken from the designer tree when one is available, and
                    // otherwise from the component's own Parent link.
                    if(ServiceProvider is not null && ServiceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost
                            && designerHost.GetDesigner((IComponent)component) is ReportComponentDesigner reportComponentDesigner && reportComponentDesigner.Parent is ReportComponentDesigner reportComponentDesigner1 && reportComponentDesigner1.Component is not null) {
                        componentParent = reportComponentDesigner1.Component as IReportComponent;
                    } else {
                        componentParent = component.Parent;
                    }
                    if(componentParent != null) {
                        index = GetGlyphPlacement(componentParent);
                    }
                }
                if(index >= 0) {
                    _defaultAdorner.Glyphs.Insert(index, glyph);
                } else {
                    _defaultAdorner.Glyphs.Insert(0, glyph);
                }

                if(glyph.ComponentDesigner != null && glyph.ComponentDesigner.Controls.Count > 0) {
                    foreach(var item in glyph.ComponentDesigner.Controls) {
                        if(item is ReportComponentDesigner controlDesigner) {
                            AddToDefaultAdorner(controlDesigner);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds each default glyph of the designer, then tells the designer that its control glyph
        /// is initialized; this call happens even when there are no glyphs.
        /// </summary>
        internal void AddToDefaultAdorner(ReportComponentDesigner? designer) {
            if(designer is null) {
                return;
            }
            var glyphs = designer.GetDefaultGlyphs();
            if(glyphs != null && glyphs.Count > 0) {
                foreach(Glyph glyph in glyphs) {
                    AddToDefaultAdorner(glyph);
                }
            }
            designer.OnControlGlyphInitialized();
        }

        internal void RemoveFromDefaultAdorner(Glyph glyph) {
            if(glyph is null || _defaultAdorner is null || _defaultAdorner.Glyphs is null) {
                return;
            }
            _defaultAdorner.Glyphs.Remove(glyph);
        }

        /// <summary>
        /// Removes every glyph of the designer's component and of any component nested inside it.
        /// The index advances only when nothing was removed, because Remove shifts the following
        /// glyphs down.
        /// </summary>
        internal void RemoveFromDefaultAdorner(ReportComponentDesigner designer) {
            if(designer is null || _defaultAdorner is null || _defaultAdorner.Glyphs is null || designer.ControlGlyph is null) {
                return;
            }
            var containerComponent = designer.ControlGlyph.Component as IReportComponentContainer;
            for(int i = 0; i < _defaultAdorner.Glyphs.Count;) {
                var glyphComponent = _defaultAdorner.Glyphs[i].Component as IReportComponent;
                if(glyphComponent == designer.ControlGlyph.Component || (containerComponent != null && IsContainedIn(glyphComponent, containerComponent))) {
                    _defaultAdorner.Glyphs.Remove(_defaultAdorner.Glyphs[i]);
                } else {
                    i++;
                }
            }
        }

        /// <summary>
        /// Returns the first adorner that holds the glyph, or null when none does.
        /// </summary>
        Adorner GetGlyphAdorner(Glyph glyph) {
            foreach(Adorner adorner in Adorners) {
                if(adorner.Glyphs.Contains(glyph)) {
                    return adorner;
                }
            }
            return null!;
        }

        /// <summary>
        /// Fetched and cached on first use; while it is still null, a later call asks the provider
        /// again.
        /// </summary>
        TrackSelectionService? GetTrackSelectionService() {
            if(_trackSelection == null) {
                if(ServiceProvider is not null) {
                    _trackSelection = ServiceProvider.GetService(typeof(TrackSelectionService)) as TrackSelectionService;
                    Debug.Assert(_trackSelection is not null, "TrackSelectionService not available");
                }
            }
            return _trackSelection;
        }

        /// <summary>
        /// Removes the glyph from the adorner that holds it.
        /// </summary>
        public void RemoveGlyph(Glyph glyph) {
            // Only the first adorner that contains the glyph is changed.
            foreach(Adorner adorner in Adorners) {
                if(adorner.Glyphs.Contains(glyph)) {
                    adorner.Glyphs.Remove(glyph);
                    return;
                }
            }
        }

        internal bool ProcessKeyDown(Message message) {
            return _adornerWindow.ProcessKeyDown(message);
        }

        internal bool PreProcessKeyMessage(ref Message message) {
            return _adornerWindow.PreProcessMessage(ref message);
        }

        internal bool PreProcessMouseWheel(MouseEventArgs e) {
            return _adornerWindow.PreProcessMouseWheel(e);
        }

        internal IComponent? GetPrimarySelection() {
            return selectionService?.PrimarySelection as IComponent;
        }

        /// <summary>
        /// Moves glyphToMove just above the glyphBase
        /// </summary>
        public void BringGlyphToFront(Glyph glyphToMove, Glyph glyphBase) {
            // The glyph moves to the index of glyphBase, which places it directly above that
            // glyph; a glyph that is not yet in the list is inserted there. Base at 5 and glyph at
            // 8: the glyph is removed and inserted at 5, and the base shifts to 6. A glyph already
            // above the base is not moved.
            if (glyphToMove is null || glyphBase is null)
                return;
            var indexBase = _defaultAdorner.Glyphs.IndexOf(glyphBase);
            var indexToMove = _defaultAdorner.Glyphs.IndexOf(glyphToMove);

            if (indexBase < 0)
                return;
            if (indexBase < indexToMove || indexToMove < 0) {
                if (indexToMove >= 0)
                    _defaultAdorner.Glyphs.Remove(glyphToMove);
                _defaultAdorner.Glyphs.Insert(indexBase, glyphToMove);
            }
        }

        public void SetCurrentToolboxItemFromGuid(Guid currentItem)
        {
            // Every toolbox item whose type name matches the resolved report item type is set as
            // selected in turn, so the last match remains selected.
            if(ToolboxService != null)
            {
                var reportItemManager = new IBitmapResolverService();
                var reportItemType = reportItemManager.GetReportItem(currentItem);
                foreach(ToolboxItem item in ToolboxService.GetToolboxItems())
                {
                    if (item.TypeName == reportItemType.FullName)
                    {
                        ToolboxService.SetSelectedToolboxItem(item);
                    }
                }
            }
        }

        /// <summary>
        /// Moves glyphToMove just below the glyphBase
        /// </summary>
        public void SendGlyphToBack(Glyph glyphToMove, Glyph glyphBase) {
            // The glyph is placed directly below glyphBase. Base 2 and glyph 1: the glyph is
            // removed, so the base shifts to 1, and the glyph is inserted at 2. A glyph absent
            // from the list with base 3 is inserted at 4. A glyph already below the base is not
            // moved.
            if (glyphToMove is null || glyphBase is null)
                return;
            var indexBase = _defaultAdorner.Glyphs.IndexOf(glyphBase);
            var indexToMove = _defaultAdorner.Glyphs.IndexOf(glyphToMove);

            if (indexBase == indexToMove)
                return;
            if (indexBase < 0)
                return;
            if (indexBase > indexToMove || indexToMove < 0) {
                if (indexToMove >= 0) {
                    _defaultAdorner.Glyphs.Remove(glyphToMove);
                    indexBase--;
                }
                _defaultAdorner.Glyphs.Insert(indexBase + 1, glyphToMove);
            }
        }

        /// <summary>
        /// Unions the bounds of every glyph that belongs to the designer, in every adorner,
        /// starting from an empty rectangle.
        /// </summary>
        internal Rectangle GetAllGlyphsOutline(ReportComponentDesigner designer) {
            var total = new Rectangle();
            foreach(var adorner in Adorners) {
                foreach(Glyph glyph in ((Adorner)adorner).Glyphs) {
                    if(glyph.ComponentDesigner == designer) {
                        total = Rectangle.Union(total, glyph.Bounds);
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Redraws, straight onto the window graphics, the glyphs above the given glyph in the
        /// default adorner and then all adorners before the default adorner, inside the given clip.
        /// It returns early when the glyph is outside the window or a redraw is already in
        /// progress.
        /// </summary>
        internal void PaintGlyphsOnTop(Glyph? glyph, RectangleF clip) {

            var impl = _adornerWindow;
            var windowClient = impl.ClientRectangle;
            if(!windowClient.IsEmpty) {
                if(!windowClient.IntersectsWith(glyph!.ClipBounds)) {
                    return;
                }
            }

            if(repaintingGuard) {
                return;
            }

            if(glyph is null) {
                if(!_defaultAdorner.Glyphs.Contains(glyph!)) {
                    return;
                }
            }

            repaintingGuard = true;
            var graphics = AdornerWindowGraphics;
            // Access to AdornerWindowGraphics resets the clip to the sections panel, so the
            // caller's clip is intersected with it here.
            graphics.SetClip(clip, CombineMode.Intersect);

            impl.DrawGlyphs(graphics, _defaultAdorner, glyph!);

            var index = Adorners.IndexOf(_defaultAdorner);
            if(index > 0) {
                for(var i = index - 1; i >= 0; i--) {
                    impl.DrawGlyphs(graphics, Adorners[i], null!);
                }
            }

            repaintingGuard = false;
        }

        /// <summary>
        /// Returns the union of the clip regions of glyphs above the given glyph whose regions
        /// reach its bounds. It returns null when the glyph is outside the window or nothing
        /// overlaps it, and an empty Region when the glyph is topmost or not held by any adorner.
        /// </summary>
        internal Region? GetGlyphsOnTop(Glyph? glyph) {
            var impl = _adornerWindow;

            var windowClient = impl.ClientRectangle;
            var windowClientIsEmpty = windowClient.IsEmpty;
            if(!windowClientIsEmpty) {
                if(!windowClient.IntersectsWith(glyph!.ClipBounds)) {
                    return null;
                }
            }
            var adorner = GetGlyphAdorner(glyph!);
            int index;

            if(adorner is null || (index = adorner.Glyphs.IndexOf(glyph!)) <= 0) {
                return new Region();
            }
            var collisions = default(Region?);
            var glyphBounds = glyph!.Bounds;
            for(var i = index - 1; i >= 0; i--) {
                var foundGlyph = adorner.Glyphs[i];
                var foundGlyphClipBounds = foundGlyph.ClipBounds;
                if(windowClientIsEmpty || windowClient.IntersectsWith(foundGlyphClipBounds)) {
                    var foundGlyphRegion = foundGlyph.ClipRegion;
                    if(foundGlyph != null && foundGlyphRegion.IsVisible(glyphBounds)) {
                        if(collisions is null) {
                            collisions = foundGlyphRegion;
                        } else {
                            collisions.Union(foundGlyphRegion);
                        }
                    }
                }
            }
            return collisions;
        }

        /// <summary>
        /// After a resize, a change in height moves the items below and a change in width moves the
        /// items to the right, keeping the gaps between peers.
        /// </summary>
        internal void MovePeers(ReportItemDesigner designer, DesignSize oldSize, DesignSize newSize) {
            if(designer is null) {
                return;
            }
            if(oldSize.Height != newSize.Height) {
                MoveItemsBelow(designer, oldSize.Height, newSize.Height);
            }
            if(oldSize.Width != newSize.Width) {
                MoveItemsOnRight(designer, oldSize.Width, newSize.Width);
            }
        }

        /// <summary>
        /// Runs once. It disposes the cached Graphics and the overlay window and clears the adorner
        /// list.
        /// </summary>
        public void Dispose() {
            if(_isDisposed) {
                return;
            }
            if(graphics != null) {
                graphics.Dispose();
                graphics = null;
            }
            if(_adornerWindow != null) {
                _adornerWindow.Dispose();
                _adornerWindow = null!;
            }
            _adorners.Clear();
            _defaultAdorner = null!;
            _isDisposed = true;
        }

        private IServiceProvider ServiceProvider => _serviceProvider;

        internal CoreUIService CoreUIService => coreUIService;

        /// <summary>
        /// Fetched on first use; while it is null, a later call asks the provider again.
        /// </summary>
        private IMasterContentService? MasterContentService {
            get {
                if(_masterContentService == null) {
                    if(ServiceProvider != null) {
                        _masterContentService = ServiceProvider.GetService(typeof(IMasterContentService)) as IMasterContentService;
                    }
                }
                return _masterContentService;
            }
        }

        /// <summary>
        /// Fetched on first use; a null result is looked up again on the next access.
        /// </summary>
        private IToolboxService? ToolboxService {
            get { return _toolboxService ?? (_toolboxService = ServiceProvider.GetService(typeof(IToolboxService)) as IToolboxService); }
        }

        private ICoreSelectionTrackService? SelectionService => selectionService;

        private IDataObjectNavigatorFactory? DataObjectService {
            get { return _dataObjectService ?? (_dataObjectService = _serviceProvider.GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory); }
        }

        internal Control AdornerWindowControl {
            get { return _adornerWindow; }
            // The setter casts, so assigning a control that is not an AdornerWindow throws an
            // InvalidCastException.
            set { _adornerWindow = (AdornerWindow)value; }
        }

        private IMoveResizeCapture DesignSurfaceConstraintsService { get; set; }

        /// <summary>
        /// Each service is fetched with an as-cast, so a missing one is stored as null; code that
        /// uses the conversion and constraint services assumes they were found.
        /// </summary>
        private void CacheCommonServices() {
            _designerActionService = ServiceProvider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            selectionService = ServiceProvider.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
            coreUIService = ServiceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
            _conversionService = ServiceProvider.GetService(typeof(ConversionService)) as ConversionService;
            DesignSurfaceConstraintsService = ServiceProvider.GetService(typeof(IMoveResizeCapture)) as IMoveResizeCapture;
        }

        /// <summary>
        /// True only when the container is a strict ancestor of the component; a component is not
        /// counted as inside itself.
        /// </summary>
        private static bool IsContainedIn(IReportComponent? component, IReportComponentContainer? containerComponent) {
            if(component is null || containerComponent is null) {
                return false;
            }
            for(var parent = component.Parent; parent != null; parent = parent.Parent) {
                if(parent == containerComponent) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the component's own glyph when it has one. Otherwise it finds the
        /// first sibling glyph and places by z-index from there, or returns -1 when there is
        /// neither.
        /// </summary>
        private int GetGlyphPlacement(IReportComponent component) {
            var glyphs = _defaultAdorner.Glyphs;
            if(component is null || glyphs is null) {
                return -1;
            }
            int siblingIndex = -1;
            for(int i = 0; i < _defaultAdorner.Glyphs.Count; i++) {
                var glyphComponent = _defaultAdorner.Glyphs[i].Component as IReportComponent;
                if(glyphComponent == component) {
                    return i;
                }
                if(glyphComponent != null && siblingIndex < 0 && glyphComponent.Parent == component.Parent) {
                    siblingIndex = i;
                }
            }
            if(siblingIndex >= 0) {
                return GetGlyphPlacement(component, siblingIndex);
            }
            return -1;
        }

        /// <summary>
        /// Scans forward while glyphs belong to the parent's subtree. It stops at the first other
        /// sibling whose ZIndex is at most the new item's and places the item before that sibling's
        /// block of descendants. With [childOfA, A] where A has ZIndex 3 and the new item ZIndex 5,
        /// the scan stops at A and FindFirstNonChild returns 0. An item that is not a ReportItem
        /// keeps the starting index.
        /// </summary>
        private int GetGlyphPlacement(IReportComponent component, int startingIndex) {
            var glyphs = _defaultAdorner.Glyphs;
            if(!(component is ReportItem reportItem) || glyphs is null) {
                return startingIndex;
            }
            int index = startingIndex;
            for(; index < glyphs.Count; index++) {
                var item = glyphs[index].Component as ReportItem;
                if(item != null && item != reportItem && ((ReportComponent)item).Parent == component.Parent && item.ZIndex <= reportItem.ZIndex) {
                    return FindFirstNonChild(item as IReportComponentContainer, index - 1);
                }
                if(item is null || !IsContainedIn(item, component.Parent)) {
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Walks back from startingIndex while glyphs belong to the container's descendants and
        /// returns the index just after the first glyph that does not, or 0 when every glyph does.
        /// </summary>
        private int FindFirstNonChild(IReportComponentContainer? component, int startingIndex) {
            if(component is null) {
                return startingIndex + 1;
            }
            var glyphs = _defaultAdorner.Glyphs;
            if(startingIndex < 0 || glyphs is null) {
                return startingIndex + 1;
            }
            for(int i = startingIndex; i >= 0; i--) {
                if(!IsContainedIn(glyphs[i].Component as ReportItem, component)) {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Candidates are peers whose Top is at or below the old bottom of the resized item. Sorted
        /// by Top, each candidate not yet moved gets a new top from GetNewItemTop. It and every
        /// later candidate starting at or below its old bottom are then moved by the same delta, so
        /// items stacked beneath it keep their spacing.
        /// </summary>
        static void MoveItemsBelow(ReportComponentDesigner designer, Length oldHeight, Length newHeight) {
            var item = designer.Component as ReportItem;
            if(!(item is not null && item.Parent is IRdlContainer parent)) {
                return;
            }
            var currentReportItems = new List<ReportItem>();
            var currentItemBottom = item.Top + oldHeight;
            var neighbourTop = new Length();
            foreach(ReportItem reportItem in parent.ReportItems) {
                if(reportItem != item) {
                    if(reportItem.Top.ApproxLess(currentItemBottom)) {
                        var currentBottom = reportItem.Top + reportItem.Height;
                        if(neighbourTop.IsUndefined || currentBottom.ApproxGreater(neighbourTop)) {
                            neighbourTop = currentBottom;
                        }
                    } else {
                        currentReportItems.Add(reportItem);
                    }
                }
            }

            // Top is set through its property descriptor, so the change goes through the component
            // model rather than a direct field write.
            var topProperty = TypeDescriptor.GetProperties(typeof(ReportItem))[nameof(ReportItem.Top)]!;
            currentReportItems.Sort(TopOrderComparer.Instance);

            var movedItems = new List<ReportItem>();
            foreach(var reportItem in currentReportItems) {
                if(movedItems.Contains(reportItem)) {
                    continue;
                }
                var newItemTop = GetNewItemTop(parent.ReportItems, reportItem, item, oldHeight, newHeight);
                var delta = newItemTop - reportItem.Top;
                if(delta.ToTwips().ApproxEquals(0)) {
                    continue;
                }
                var neighborBottom = reportItem.Top + reportItem.Height;
                for(var i = currentReportItems.IndexOf(reportItem); i < currentReportItems.Count; i++) {
                    var movedReportItem = currentReportItems[i];
                    if(movedItems.Contains(movedReportItem)) {
                        continue;
                    }
                    if(movedReportItem.Top.ApproxGreaterOrEquals(neighborBottom) || movedReportItem == reportItem) {
                        topProperty.SetValue(movedReportItem, movedReportItem.Top + delta);
                        movedItems.Add(movedReportItem);
                    }
                }
            }
        }

        /// <summary>
        /// Same as MoveItemsBelow along the horizontal axis: peers starting at or right of the old
        /// right edge move left or right by the delta computed for the first one in each group.
        /// </summary>
        static void MoveItemsOnRight(ReportComponentDesigner designer, Length oldWidth, Length newWidth) {
            var item = designer.Component as ReportItem;
            if(!(item is not null && item.Parent is IRdlContainer parent)) {
                return;
            }
            var currentReportItems = new List<ReportItem>();
            var currentItemRightEdge = item.Left + oldWidth;
            foreach(var reportItem in parent.ReportItems) {
                if(reportItem != item && reportItem.Left.ApproxGreaterOrEquals(currentItemRightEdge)) {
                    currentReportItems.Add(reportItem);
                }
            }

            var leftProperty = TypeDescriptor.GetProperties(typeof(ReportItem))[nameof(ReportItem.Left)]!;
            currentReportItems.Sort(LeftOrderComparer.Instance);

            var movedItems = new List<ReportItem>();
            foreach(var reportItem in currentReportItems) {
                if(movedItems.Contains(reportItem)) {
                    continue;
                }
                var newItemLeft = GetNewItemLeft(parent.ReportItems, reportItem, item, oldWidth, newWidth);
                var delta = newItemLeft - reportItem.Left;
                if(delta.ToTwips().ApproxEquals(0)) {
                    continue;
                }
                var neighborRight = reportItem.Left + reportItem.Width;
                for(var i = currentReportItems.IndexOf(reportItem); i < currentReportItems.Count; i++) {
                    var movedReportItem = currentReportItems[i];
                    if(movedItems.Contains(movedReportItem)) {
                        continue;
                    }
                    if(movedReportItem.Left.ApproxGreaterOrEquals(neighborRight) || movedReportItem == reportItem) {
                        leftProperty.SetValue(movedReportItem, movedReportItem.Left + delta);
                        movedItems.Add(movedReportItem);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the gap between forItem and the nearest edge to its left. Sized item at 0 growing
        /// from 2in to 3in, forItem at 3in and no other peers: the gap is 1in and the new distance
        /// 0, so it returns 4in; shrinking to 1in returns 3 + (1 - 2) = 2in. A closer peer whose
        /// right edge is at 2.5in caps the gap at 0.5in, so the same growth returns 3.5in.
        /// </summary>
        static Length GetNewItemLeft(IEnumerable<ReportItem> peerItems, ReportItem forItem, ReportItem sizedItem, Length oldWidth, Length newWidth) {
            var leftNeighborDistance = new Length();
            var sizedItemRightDistance = new Length();
            var neighborDistance = new Length();
            var neighborRight = new Length();
            var delta = new Length();
            foreach(var reportItem in peerItems) {
                if(reportItem == forItem) {
                    continue;
                }
                // The resized item is measured at its old width, since the gaps are those before
                // the resize.
                var peerRight = reportItem == sizedItem ? sizedItem.Left + oldWidth : reportItem.Left + reportItem.Width;
                delta = forItem.Left - peerRight;
                if(delta.ToTwips() < 0) {
                    continue;
                }
                if(reportItem == sizedItem) {
                    sizedItemRightDistance = delta;
                    neighborDistance = forItem.Left - (sizedItem.Left + newWidth);
                } else if(leftNeighborDistance.IsUndefined || leftNeighborDistance.ApproxGreater(delta)) {
                    leftNeighborDistance = delta;
                    neighborRight = peerRight;
                }
            }
            if(leftNeighborDistance.IsUndefined && sizedItemRightDistance.IsUndefined) {
                return forItem.Left;
            }
            delta = leftNeighborDistance.IsUndefined ? sizedItemRightDistance : Length.FromTwips(Math.Min(leftNeighborDistance.ToTwips(), sizedItemRightDistance.ToTwips()), leftNeighborDistance.OriginalUnit);
            if(newWidth > oldWidth && neighborDistance < delta) {
                return forItem.Left + (delta - neighborDistance);
            }
            // On shrink, forItem follows only when the resized item was its nearest left neighbor.
            // It is then placed at the larger of the other neighbor's right edge and the new right
            // edge, plus the gap.
            if(newWidth < oldWidth) {
                if(leftNeighborDistance.IsUndefined || sizedItemRightDistance < leftNeighborDistance) {
                    if(leftNeighborDistance.IsUndefined) {
                        return forItem.Left + (newWidth - oldWidth);
                    }
                    if((sizedItem.Left + newWidth).ApproxGreater(neighborRight)) {
                        neighborRight = sizedItem.Left + newWidth;
                    }
                    return neighborRight + delta;
                }
            }
            return forItem.Left;
        }

        /// <summary>
        /// Vertical twin of GetNewItemLeft. With the sized item at 0 growing from 1in to 2in and
        /// forItem at 1.5in, the gap 0.5in is kept by returning 2.5in; shrinking to 0.5in with no
        /// other neighbor returns 1in.
        /// </summary>
        static Length GetNewItemTop(IEnumerable<ReportItem> peerItems, ReportItem forItem, ReportItem sizedItem, Length oldHeight, Length newHeight) {
            var topNeighborDistance = new Length();
            var sizedItemBottomDistance = new Length();
            var neighborDistance = new Length();
            var neighborBottom = new Length();
            var delta = new Length();
            foreach(var reportItem in peerItems) {
                if(reportItem == forItem) {
                    continue;
                }
                var peerBottom = reportItem == sizedItem ? sizedItem.Top + oldHeight : reportItem.Top + reportItem.Height;
                delta = forItem.Top - peerBottom;
                if(delta.ToTwips() < 0) {
                    continue;
                }
                if(reportItem == sizedItem) {
                    sizedItemBottomDistance = delta;
                    neighborDistance = forItem.Top - (sizedItem.Top + newHeight);
                } else if(topNeighborDistance.IsUndefined || topNeighborDistance.ApproxGreater(delta)) {
                    topNeighborDistance = delta;
                    neighborBottom = peerBottom;
                }
            }
            if(topNeighborDistance.IsUndefined && sizedItemBottomDistance.IsUndefined) {
                return forItem.Top;
            }
            delta = topNeighborDistance.IsUndefined ? sizedItemBottomDistance : Length.FromTwips(Math.Min(topNeighborDistance.ToTwips(), sizedItemBottomDistance.ToTwips()), topNeighborDistance.OriginalUnit);
            if(newHeight > oldHeight && neighborDistance < delta) {
                return forItem.Top + (delta - neighborDistance);
            }
            if(newHeight < oldHeight) {
                if(topNeighborDistance.IsUndefined || sizedItemBottomDistance < topNeighborDistance) {
                    if(topNeighborDistance.IsUndefined) {
                        return forItem.Top + (newHeight - oldHeight);
                    }
                    if((sizedItem.Top + newHeight).ApproxGreater(neighborBottom)) {
                        neighborBottom = sizedItem.Top + newHeight;
                    }
                    return neighborBottom + delta;
                }
            }
            return forItem.Top;
        }

        /// <summary>
        /// Called when the sections panel's scroll bars or the owner's size change in ways the
        /// SizeChanged handler does not catch.
        /// </summary>
        internal void AdjustAdornerWindowBounds() {
            _adornerWindow.AdjustBounds();
        }
    }
}
