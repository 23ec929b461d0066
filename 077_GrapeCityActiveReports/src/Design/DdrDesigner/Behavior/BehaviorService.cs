/*
 * Runs the report designer's overlay layer. A transparent child window sits on top of the
 * designer, paints glyphs taken from a list of adorners, and sends mouse, keyboard and drag-drop
 * input to the glyph under the pointer and to that glyph's behavior. BehaviorService owns the
 * adorner collection, a behavior stack and cached designer services. It also owns a default
 * adorner whose glyph order is the z-order: a lower index is painted later and hit-tested first,
 * so it appears on top. The nested AdornerWindow paints, hit-tests and handles input. Its
 * TrackingInfo struct holds the state of one move or resize gesture, from mouse-down to mouse-up.
 * Other parts create toolbox items on a glyph's composite designer and shift peer items when a
 * report item is resized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.SectionDesigner.LayoutPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.Serializers;
using GrapeCity.ActiveReports.Design.Win.Internal.Windows.ReportItemGallery;
using GrapeCity.ActiveReports.PageReportModel;
using Component = System.ComponentModel.Component;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    /// <summary>
    /// One instance is built internally for each ReportDefinitionDesigner. The constructor needs a
    /// non-null service provider, because CacheCommonServices reads from it right away. Dispose
    /// releases the cached Graphics and the overlay window.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public sealed class BehaviorService : IDisposable
    {
        /// <summary>
        /// Holds every adorner. The constructor adds the default adorner first. AdornerWindow.Paint
        /// removes non-root adorners that have no glyphs left while it walks this collection.
        /// </summary>
        private readonly BehaviorServiceAdornerCollection _adorners;

        /// <summary>
        /// Created lazily from the overlay window by AdornerWindowGraphics, reused on later calls,
        /// and disposed in Dispose.
        /// </summary>
        private System.Drawing.Graphics graphics;
        /// <summary>
        /// Set while PaintGlyphsOnTop is drawing, so that a nested call made during that drawing
        /// returns at once instead of painting again.
        /// </summary>
        private bool repaintingGuard;
        private bool _isDisposed;

        /// <summary>
        /// Filled lazily by GetTrackSelectionService and kept once found.
        /// </summary>
        private ISelectionNotifier _trackSelection;

        /// <summary>
        /// Builds a new list on each read. Hit testing walks this copy, so adorners that Paint
        /// removes from _adorners do not disturb that enumeration.
        /// </summary>
        internal List<Adorner> ReadOnlyAdorners => _adorners.Cast<Adorner>().ToList();

        public BehaviorServiceAdornerCollection Adorners => _adorners;

        public Graphics AdornerWindowGraphics
        {
            get
            {
                // The Graphics object is created only once, but its clip is reset on every read to
                // the sections panel area. SetClip with a rectangle replaces any clip a previous
                // caller intersected, such as the one PaintGlyphsOnTop adds.
                if (this.graphics == null)
                    this.graphics = _adornerWindow.CreateGraphics();
                this.graphics.SetClip(_adornerWindow.GetOwnerClient());
                return this.graphics;
            }
        }

        public Point AdornerWindowPointToScreen(Point point) => _adornerWindow.PointToScreen(point);

        public Point AdornerWindowToScreen() => _adornerWindow.ToScreen();

        public Rectangle ControlRectInAdornerWindow(Control control)
        {
            // Returns an empty rectangle once the overlay window is disposed, so callers can still
            // run during teardown without touching a dead control.
            return _adornerWindow.IsDisposed ? Rectangle.Empty : _adornerWindow.ControlRect(control);
        }

        public Point ControlToAdornerWindow(Control control) => _adornerWindow.ControlLocation(control);

        /// <summary>
        /// The true argument also invalidates child controls of the overlay, so hosted editors
        /// repaint together with the glyphs.
        /// </summary>
        public void Invalidate() => _adornerWindow.Invalidate(true);

        public void Invalidate(Rectangle rect) => _adornerWindow.Invalidate(rect, true);

        public void Invalidate(Region region) => _adornerWindow.Invalidate(region, true);

        public void Update() => _adornerWindow.Update();

        public Point MapAdornerWindowPoint(IntPtr handle, Point point) => _adornerWindow.MapWindowPoint(handle, point);

        public Point ScreenToAdornerWindow(Point point) => _adornerWindow.ScreenToWindow(point);

        public Behavior CurrentBehavior => _behaviourStack.Current;

        public Behavior GetNextBehavior(Behavior behavior) => _behaviourStack.GetNext(behavior);

        /// <summary>
        /// Delegates to the stack. If the popped behavior is the one recorded as the capture
        /// behavior, that record is cleared so it does not outlive its stack entry.
        /// </summary>
        public Behavior PopBehavior(Behavior behavior)
        {
            var behaviour = _behaviourStack.Pop(behavior);
            if (behaviour != null && behaviour == _captureBehavior)
                _captureBehavior = null;
            return behaviour;
        }

        public void PushBehavior(Behavior behavior) => _behaviourStack.Push(behavior);

        /// <summary>
        /// Pushes like PushBehavior and also records the behavior as the capture behavior. Only one
        /// is recorded, so a later call replaces the earlier record.
        /// </summary>
        public void PushCaptureBehavior(Behavior behavior)
        {
            _behaviourStack.Push(behavior);
            _captureBehavior = behavior;
        }

        internal MouseMode MouseMode { get; set; }

        /// <summary>
        /// Reads the live keyboard state through Control.ModifierKeys, not the state stored with a
        /// mouse or key event. A key pressed after the event was queued is therefore seen.
        /// </summary>
        internal static bool IsControlPressed => (Control.ModifierKeys & Keys.Control) == Keys.Control;

        internal static bool IsShiftPressed => (Control.ModifierKeys & Keys.Shift) == Keys.Shift;

        /// <summary>
        /// When true, AdornerWindow.Paint fills the damaged area with the system control color and
        /// draws no glyphs.
        /// </summary>
        internal bool RepaintingDisabled { get; set; }

        internal ToolboxItem CurrentToolboxItem
        {
            get
            {
                // Yields null when there is no provider or no toolbox service, so callers can
                // treat "no service" and "nothing selected" the same way.
                if (ServiceProvider == null || ToolboxService == null)
                    return null;
                return ToolboxService.GetSelectedToolboxItem();
            }
        }

        internal ConversionService ConversionService => this._conversionService;

        internal void SelectedToolboxItemUsed() => ToolboxService.SelectedToolboxItemUsed();

        /// <summary>
        /// Adds the selected toolbox item to the composite designer behind the glyph. loc and size
        /// are overlay-window pixels, and size is negative when the user dragged up or to the left.
        /// Returns true only when the designer's Add returns a component.
        /// </summary>
        internal bool CreateToolboxItem(Glyph glyph, Point loc, Size size)
        {
            if (CurrentToolboxItem == null)
                return false;
            // Glyphs driven by TransparentBehavior never accept new items, and neither do glyphs
            // without a behavior.
            if (glyph == null || glyph.Behavior == null || glyph.Behavior.GetType() == typeof(TransparentBehavior))
                return false;
            if (!(glyph.ComponentDesigner is IReportItemCompositeDesigner designer) || glyph.Component == null)
                return false;
            // The report item type is resolved through the global service registered under that
            // key type. It is matched on both the toolbox item's type name and its full assembly
            // name, so same-named types from other assemblies are not confused.
            var service = GlobalServices.Instance.GetService(typeof(ActiveReportsServiceKey)) as ActiveReportsServiceKey;
            if (service == null)
                return false;
            Type type = service.GetReportItem((l) => l.Type.FullName == CurrentToolboxItem.TypeName && l.Type.Assembly.FullName == CurrentToolboxItem.AssemblyName.FullName);
            // CanAccept returns an object that is unboxed to bool here. The designer can refuse
            // the type at that point, for example a container that does not take this item kind.
            if (type == null || !(bool)designer.CanAccept(loc, type))
                return false;

            DesignPoint a = new DesignPoint();

            // Non-line items get their rectangle normalized. For example, loc (100,80) with size
            // (-30,-20) becomes loc (70,60) with size (30,20). Lines keep the signed size, because
            // the sign tells which way the line runs.
            if (!type.Equals(typeof(Line)))
            {
                if (size.Width < 0)
                {
                    loc.X += size.Width;
                    size.Width = -size.Width;
                }
                if (size.Height < 0)
                {
                    loc.Y += size.Height;
                    size.Height = -size.Height;
                }
            }
            var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            // An empty location leaves the default DesignPoint. Otherwise the point is made
            // relative to the glyph's top-left and then snapped to the grid. For example, (150,90)
            // over a glyph at (100,50) becomes (50,40) before conversion.
            if (!loc.IsEmpty)
            {
                loc = new Point(loc.X - glyph.Bounds.Left, loc.Y - glyph.Bounds.Top);
                a = _conversionService.ToGridPoint(loc);
            }
            // A plain click passes an empty size, which leaves the default DesignSize for the
            // designer to choose. A dragged size is converted to grid units, and any zero side is
            // widened by AjustSize.
            DesignSize b = new DesignSize();
            if (!size.IsEmpty)
                b = AjustSize(_conversionService.ToGridSize(size));
            // With Shift held, a line is forced to be horizontal or vertical by zeroing its
            // shorter extent. For a 2in by 0.5in drag the height becomes zero. On a tie the width
            // is zeroed, giving a vertical line.
            if (type.Equals(typeof(Line)) && IsShiftPressed)
            {
                if (Math.Abs(b.Width.ToTwips()) > Math.Abs(b.Height.ToTwips()))
                    b = new DesignSize(b.Width, cultureService.ZeroLength);
                else
                    b = new DesignSize(cultureService.ZeroLength, b.Height);
            }
            // The toolbox item is marked as used only when the add succeeded, so a refused drop
            // leaves it selected for another try.
            bool result = designer.Add(type, a, b) != null;
            if (result)
                SelectedToolboxItemUsed();

            return result;
        }

        /// <summary>
        /// Replaces each dimension equal to zero, in its own unit, with 0.1in. Other values pass
        /// through unchanged, including the negative extents a line may carry.
        /// </summary>
        private DesignSize AjustSize(DesignSize size)
        {
            Length width = size.Width == new Length(0.0d, size.Width.OriginalUnit) ? new Length("0.1in") : size.Width;
            Length height = size.Height == new Length(0.0d, size.Height.OriginalUnit) ? new Length("0.1in") : size.Height;
            return new DesignSize(width, height);
        }

        #region Services

        private readonly IServiceProvider _serviceProvider;
        private CoreUIService coreUIService;
        private IMasterContentService _masterContentService;
        private IToolboxService _toolboxService;
        private ICoreSelectionTrackService selectionService;
        private AdornerWindow _adornerWindow;
        private IDataObjectNavigatorFactory _dataObjectService;

        #region Services

        /// <summary>
        /// The stack of active behaviors. CurrentBehavior is its top, and GetNextBehavior walks
        /// downward from a given entry.
        /// </summary>
        private readonly BehaviorStack _behaviourStack;
        private DesignerActionUIService _designerActionService;
        private ConversionService _conversionService;
        /// <summary>
        /// The behavior most recently pushed by PushCaptureBehavior. It is cleared when PopBehavior
        /// removes that same behavior.
        /// </summary>
        private Behavior _captureBehavior;

        #endregion Services

        /// <summary>
        /// The default adorner is created and added before the services are cached and before the
        /// overlay window exists. AdornerWindow throws if owner is null, and CacheCommonServices
        /// dereferences the provider without a null check.
        /// </summary>
        internal BehaviorService(IServiceProvider serviceProvider, ReportDefinitionDesigner owner)
        {
            _serviceProvider = serviceProvider;
            _adorners = new BehaviorServiceAdornerCollection();
            _defaultAdorner = new Adorner(this);
            _adorners.Add(_defaultAdorner);
            _behaviourStack = new BehaviorStack();
            CacheCommonServices();
            _adornerWindow = new AdornerWindow(this, owner);
        }

        /// <summary>
        /// Inserts a glyph into the default adorner at a z-order place derived from the report
        /// component tree, then recursively adds the glyphs of child designers. A null glyph or one
        /// already present is ignored, and in that case its children are not revisited.
        /// </summary>
        public void AddToDefaultAdorner(Glyph glyph)
        {
            if (glyph == null)
                return;

            if (!_defaultAdorner.Glyphs.Contains(glyph))
            {
                int position = -1;
                var currentReportComponent = glyph.Component as IReportComponent;

                if (currentReportComponent != null)
                {
                    // Each existing glyph is examined in turn. If it is another glyph of the same
                    // component, or its component lies anywhere inside the new component, the
                    // insert point moves to just after it, below those descendants. The first
                    // glyph of a sibling component ends the scan with a ZIndex-based position.
                    for (int i = 0; i < _defaultAdorner.Glyphs.Count; i++)
                    {
                        var previouslyHandledReportComponent = _defaultAdorner.Glyphs[i].Component as IReportComponent;
                        if (_defaultAdorner.Glyphs[i] != glyph && _defaultAdorner.Glyphs[i].Component == glyph.Component ||
                            IsContainedIn(previouslyHandledReportComponent, currentReportComponent as IReportComponentContainer))
                            position = i + 1;
                        else if (previouslyHandledReportComponent != null && ReferenceEquals(previouslyHandledReportComponent.Parent, currentReportComponent.Parent))
                        {
                            position = GetGlyphPlacement(currentReportComponent, i);
                            break;
                        }
                    }
                }

                // If no related glyph was found, placement falls back to the parent. The parent is
                // taken from the designer hierarchy when the host knows one, otherwise from the
                // model's Parent. Inserting at the parent's own index puts the new glyph directly
                // above its parent.
                if (position < 0 && currentReportComponent != null)
                {
                    IReportComponent designerParent;
                    if (ServiceProvider != null
                        && ServiceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost host
                        && host.GetDesigner((IComponent)currentReportComponent) is ReportComponentDesigner designer
                        && designer.Parent is ReportComponentDesigner parentDesigner
                        && parentDesigner.Component != null)
                    {
                        designerParent = parentDesigner.Component as IReportComponent;
                    }
                    else
                    {
                        designerParent = currentReportComponent.Parent;
                    }

                    if (designerParent != null)
                        position = GetGlyphPlacement(designerParent);
                }

                if (position >= 0)
                {
                    _defaultAdorner.Glyphs.Insert(position, glyph);
                }
                else
                {
                    //report is only one item in _defaultAdorner, then we have to insert on 0 position,
                    //but this method is used to add items with drag-n-drop, so we have no information about shift situations
                    _defaultAdorner.Glyphs.Insert(0, glyph);
                }

                // Child designers are hosted as controls of the glyph's designer. Each one that is
                // a ReportComponentDesigner goes through the designer overload, so its default
                // glyphs are placed and it is told they are initialized.
                if (glyph.ComponentDesigner != null && glyph.ComponentDesigner.Controls.Count > 0)
                {
                    foreach (var control in glyph.ComponentDesigner.Controls)
                    {
                        if (control is ReportComponentDesigner ctlDesigner)
                            AddToDefaultAdorner(ctlDesigner);
                    }
                }
            }
        }

        /// <summary>
        /// Adds every default glyph of the designer, then calls OnControlGlyphInitialized even when
        /// the designer returned no glyphs. The designer is therefore notified on every call.
        /// </summary>
        internal void AddToDefaultAdorner(ReportComponentDesigner designer)
        {
            if (designer == null)
                return;

            var glyphs = designer.GetDefaultGlyphs();
            if (glyphs != null)
            {
                if (glyphs.Count > 0)
                {
                    foreach (Glyph glyph in glyphs)
                       AddToDefaultAdorner(glyph);
                }
            }

            designer.OnControlGlyphInitialized();
        }

        internal void RemoveFromDefaultAdorner(Glyph glyph)
        {
            if (glyph == null || _defaultAdorner == null || _defaultAdorner.Glyphs == null)
                return;

            _defaultAdorner.Glyphs.Remove(glyph);
        }

        /// <summary>
        /// Removes every glyph of the designer's component. When that component is a container, it
        /// also removes every glyph whose component is nested at any depth inside it. The index
        /// advances only when nothing was removed, because a removal shifts the next glyph into
        /// slot i.
        /// </summary>
        internal void RemoveFromDefaultAdorner(ReportComponentDesigner designer)
        {
            if (designer == null || _defaultAdorner == null || _defaultAdorner.Glyphs == null || designer.ControlGlyph == null)
                return;
            var parent = designer.ControlGlyph.Component as IReportComponentContainer;
            for (int i = 0; i < _defaultAdorner.Glyphs.Count;)
            {
                var component = _defaultAdorner.Glyphs[i].Component as IReportComponent;
                if (ReferenceEquals(component, designer.ControlGlyph.Component) || (parent != null && IsContainedIn(component, parent)))
                    _defaultAdorner.Glyphs.Remove(_defaultAdorner.Glyphs[i]);
                else
                    i++;
            }
        }

        /// <summary>
        /// Removes the glyph from the first adorner that holds it and stops there, so a glyph
        /// listed in several adorners stays in the others.
        /// </summary>
        public void RemoveGlyph(Glyph glyph)
        {
            foreach (Adorner adorner in Adorners)
            {
                if (adorner.Glyphs.Contains(glyph))
                {
                    adorner.Glyphs.Remove(glyph);
                    return;
                }
            }
        }

        internal bool ProcessKeyDown(Message msg) => _adornerWindow.ProcessKeyDown(msg);

        internal bool PreProcessKeyMessage(ref Message msg) => _adornerWindow.PreProcessMessage(ref msg);

        internal bool PreProcessMouseWheel(MouseEventArgs e) => _adornerWindow.PreProcessMouseWheel(e);

        #endregion Services

        /// <summary>
        /// Reads the selection service cached at construction. The result is null when that service
        /// is missing or the primary selection is not a component.
        /// </summary>
        internal IComponent GetPrimarySelection() => selectionService?.PrimarySelection as IComponent;

        #region Adorners

        private Adorner _defaultAdorner;

        /// <summary>
        /// Moves glyphToMove directly above glyphBase, where a lower index means on top. Example:
        /// base at index 2 and mover at 5; the mover is removed and inserted at 2, pushing base to
        /// 3. If the mover already sits above base, nothing changes.
        /// </summary>
        public void BringGlyphToFront(Glyph glyphToMove, Glyph glyphBase)
        {
            if (glyphToMove == null || glyphBase == null)
                return;

            int indexBase = _defaultAdorner.Glyphs.IndexOf(glyphBase);
            int indexFirst = _defaultAdorner.Glyphs.IndexOf(glyphToMove);

            if (indexBase < 0)
                return;

            if (indexBase < indexFirst || indexFirst < 0)
            {
                if (indexFirst >= 0)
                    _defaultAdorner.Glyphs.Remove(glyphToMove);

                _defaultAdorner.Glyphs.Insert(indexBase, glyphToMove);
            }
        }

        /// <summary>
        /// Maps the guid to a report item type, then selects each toolbox item whose type name
        /// matches it. The loop does not stop at the first match, so when several match, the last
        /// one stays selected.
        /// </summary>
        public void SetCurrentToolboxItemFromGuid(Guid currentItem)
        {
            if (ToolboxService != null)
            {
                var builder = new ActiveReportsServiceKey();
                Type type = builder.GetReportItem(currentItem);

                foreach (ToolboxItem item in ToolboxService.GetToolboxItems())
                {
                    if (item.TypeName != type.FullName)
                        continue;
                    ToolboxService.SetSelectedToolboxItem(item);
                }
            }
        }

        /// <summary>
        /// Puts glyphToMove directly below glyphBase. Example: base at 2 and mover at 0; removing
        /// the mover shifts base to 1, and inserting at base+1 puts the mover at 2. A glyph not yet
        /// in the list is inserted just after base.
        /// </summary>
        public void SendGlyphToBack(Glyph glyphToMove, Glyph glyphBase)
        {
            if (glyphToMove == null || glyphBase == null)
                return;

            int indexBase = _defaultAdorner.Glyphs.IndexOf(glyphBase);
            int indexFirst = _defaultAdorner.Glyphs.IndexOf(glyphToMove);

            if (indexBase == indexFirst)
                return;

            if (indexBase < 0)
                return;

            if (indexBase > indexFirst || indexFirst < 0)
            {
                if (indexFirst >= 0)
                {
                    _defaultAdorner.Glyphs.Remove(glyphToMove);
                    indexBase--;
                }

                _defaultAdorner.Glyphs.Insert(indexBase + 1, glyphToMove);
            }
        }

        /// <summary>
        /// Combines the bounds of every glyph owned by the designer, across all adorners.
        /// </summary>
        internal Rectangle GetAllGlyphsOutline(ReportComponentDesigner designer)
        {
            Rectangle outline = new Rectangle();
            foreach (Adorner adorner in Adorners)
            {
                foreach (Glyph glyph in adorner.Glyphs)
                {
                    if (glyph.ComponentDesigner == designer)
                        outline = Rectangle.Union(outline, glyph.Bounds);
                }
            }
            return outline;
        }

        /// <summary>
        /// Repaints, straight onto the cached window Graphics, the default adorner's glyphs above
        /// the given glyph, and then every adorner that comes before the default adorner. Content
        /// the glyph has just drawn outside the normal paint cycle gets covered again by items that
        /// sit above it.
        /// </summary>
        internal void PaintGlyphsOnTop(Glyph glyph, RectangleF clip)
        {
            Rectangle windowRect = _adornerWindow.ClientRectangle;
            // Returns early when the window has a size and the glyph lies entirely outside it.
            if (!windowRect.IsEmpty && !windowRect.IntersectsWith(glyph.ClipBounds))
                return;

            if (repaintingGuard)
                return;

            if (glyph == null && !_defaultAdorner.Glyphs.Contains(glyph))
                return;

            repaintingGuard = true;
            Graphics adornerGraphics = AdornerWindowGraphics;
            // Intersecting with the caller's clip limits this repaint to the area it asked for.
            // The next read of AdornerWindowGraphics resets the clip.
            adornerGraphics.SetClip(clip, CombineMode.Intersect);
            _adornerWindow.DrawGlyphs(adornerGraphics, _defaultAdorner, glyph);

            int defaultIndex;
            // Adorners that come before the default adorner are painted from the nearest to the
            // first, so Adorners[0] ends up topmost.
            if ((defaultIndex = Adorners.IndexOf(_defaultAdorner)) > 0)
            {
                for (int i = defaultIndex - 1; i >= 0; i--)
                    _adornerWindow.DrawGlyphs(adornerGraphics, Adorners[i], null);
            }
            repaintingGuard = false;
        }

        /// <summary>
        /// Builds the union of the clip regions of glyphs above the given glyph in its own adorner,
        /// counting only regions that overlap the glyph's bounds. The result is null when the glyph
        /// is outside the window or nothing above overlaps it. It is an empty Region when the glyph
        /// is topmost or belongs to no adorner.
        /// </summary>
        internal Region GetGlyphsOnTop(Glyph glyph)
        {
            Rectangle windowRect = _adornerWindow.ClientRectangle;
            bool isEmptyWindowRect = windowRect.IsEmpty;
            if (!isEmptyWindowRect && !windowRect.IntersectsWith(glyph.ClipBounds))
                return null;

            Adorner adorner = GetGlyphAdorner(glyph);
            int index;
            if (adorner == null || (index = adorner.Glyphs.IndexOf(glyph)) <= 0)
                return new Region();

            Region region = null;
            Rectangle bounds = glyph.Bounds;
            // Walks from the glyph just above the target toward index 0, skipping glyphs outside a
            // non-empty window.
            for (int i = index - 1; i >= 0; i--)
            {
                Glyph topGlyph = adorner.Glyphs[i];
                if (!isEmptyWindowRect && !windowRect.IntersectsWith(topGlyph.ClipBounds))
                    continue;

                Region topRegion = topGlyph.ClipRegion;
                if (topGlyph != null && topRegion.IsVisible(bounds))
                {
                    if (region == null)
                        region = topRegion;
                    else
                        region.Union(topRegion);
                }
            }
            return region;
        }

        /// <summary>
        /// A height change moves peers below the item, and a width change moves peers to its right.
        /// When both dimensions changed, both passes run, height first.
        /// </summary>
        internal void MovePeers(ReportItemDesigner designer, DesignSize oldSize, DesignSize newSize)
        {
            if (designer == null)
                return;

            if (oldSize.Height != newSize.Height)
                MoveItemsBelow(designer, oldSize.Height, newSize.Height);
            if (oldSize.Width != newSize.Width)
                MoveItemsOnRight(designer, oldSize.Width, newSize.Width);
        }

        #endregion Adorners

        // Disposal
        public void Dispose()
        {
            // Disposing twice is harmless. The behavior stack and the cached services are left as
            // they are. Only the Graphics, the window and the adorner list are released or
            // cleared.
            if (_isDisposed)
                return;

            if (this.graphics != null)
            {
                this.graphics.Dispose();
                this.graphics = null;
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

        #region Selection

        /// <summary>
        /// Returns the first adorner whose glyph list contains the glyph, or null.
        /// </summary>
        private Adorner GetGlyphAdorner(Glyph glyph)
        {
            foreach (Adorner adorner in Adorners)
            {
                if (adorner.Glyphs.Contains(glyph))
                    return adorner;
            }
            return null;
        }

        #endregion Selection

        #region TrackSelection

        /// <summary>
        /// Looked up once a provider exists and cached after the first successful lookup. A null
        /// result is retried on the next call.
        /// </summary>
        private ISelectionNotifier GetTrackSelectionService()
        {
            if (_trackSelection == null && ServiceProvider != null)
            {
                _trackSelection = ServiceProvider.GetService(typeof(ISelectionNotifier)) as ISelectionNotifier;
            }

            return _trackSelection;
        }

        #endregion TrackSelection

        #region ToolboxService

        internal CoreUIService CoreUIService => this.coreUIService;

        private IServiceProvider ServiceProvider => _serviceProvider;

        /// <summary>
        /// Fetched lazily and kept once found. The overlay window uses it to decide whether a glyph
        /// is protected master content.
        /// </summary>
        private IMasterContentService MasterContentService
        {
            get
            {
                if (_masterContentService == null && ServiceProvider != null)
                   _masterContentService = ServiceProvider.GetService(typeof(IMasterContentService)) as IMasterContentService;
                return _masterContentService;
            }
        }

        /// <summary>
        /// The ?? pattern stores the lookup result, but a null result is looked up again on the
        /// next read. Unlike the other lazy services, this one does not check the provider for
        /// null.
        /// </summary>
        private IToolboxService ToolboxService => this._toolboxService ?? (this._toolboxService = this.ServiceProvider.GetService(typeof(IToolboxService)) as IToolboxService);
        private ICoreSelectionTrackService SelectionService => this.selectionService;
        private IDataObjectNavigatorFactory DataObjectService => this._dataObjectService ?? (this._dataObjectService = this._serviceProvider.GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory);

        /// <summary>
        /// The setter casts its value to AdornerWindow, so any other Control type throws
        /// InvalidCastException.
        /// </summary>
        internal Control AdornerWindowControl
        {
            get { return _adornerWindow; }
            set { _adornerWindow = (AdornerWindow)value; }
        }

        private IMoveResizeCapture DesignSurfaceConstraintsService { get; set; }

        /// <summary>
        /// These services are read once, at construction, and never refreshed. The toolbox,
        /// master-content and data-object services, by contrast, are fetched lazily when first
        /// needed.
        /// </summary>
        private void CacheCommonServices()
        {
            _designerActionService = ServiceProvider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            selectionService = ServiceProvider.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
            coreUIService = ServiceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
            _conversionService = ServiceProvider.GetService(typeof(ConversionService)) as ConversionService;
            DesignSurfaceConstraintsService = ServiceProvider.GetService(typeof(IMoveResizeCapture)) as IMoveResizeCapture;
        }

        #endregion ToolboxService

        #region Glyph placement

        /// <summary>
        /// Walks upward from the component's parent and reports whether the container appears
        /// anywhere on that chain. A component is not counted as contained in itself, and null
        /// arguments give false.
        /// </summary>
        private static bool IsContainedIn(IReportComponent component, IReportComponentContainer container)
        {
            if (component == null || container == null)
                return false;

            for (IReportComponentContainer parent = component.Parent; parent != null; parent = parent.Parent)
            {
                if (parent == container)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the component's own glyph wherever it appears. Failing that, it
        /// places the component among its peers, starting at the first peer glyph found. It returns
        /// -1 when neither exists or the list is missing.
        /// </summary>
        private int GetGlyphPlacement(IReportComponent component)
        {
            GlyphCollection glyphs = _defaultAdorner.Glyphs;
            if (component == null || glyphs == null)
                return -1;

            int firstPeerIndex = -1;
            for (int i = 0; i < _defaultAdorner.Glyphs.Count; i++)
            {
                var current = _defaultAdorner.Glyphs[i].Component as IReportComponent;
                if (current == component)
                    return i;
                if (current != null && firstPeerIndex < 0 && ReferenceEquals(current.Parent, component.Parent))
                    firstPeerIndex = i;
            }

            if (firstPeerIndex >= 0)
                return GetGlyphPlacement(component, firstPeerIndex);
            return -1;
        }

        /// <summary>
        /// Walks forward from startIndex over glyphs whose components belong to the parent's
        /// subtree. At the first sibling with ZIndex less than or equal to the item's, it returns
        /// the start of that sibling's block of descendant glyphs. If the run of subtree glyphs
        /// ends first, the item goes where it ended.
        /// </summary>
        private int GetGlyphPlacement(IReportComponent component, int startIndex)
        {
            GlyphCollection glyphs = _defaultAdorner.Glyphs;
            var item = component as ReportItem;
            if (item == null || glyphs == null)
                return startIndex;

            int index = startIndex;
            for (; index < glyphs.Count; index++)
            {
                var current = glyphs[index].Component as ReportItem;
                // Example: A (Z 5) at 0, B's children at 1 and 2, B (Z 2) at 3, and the new item
                // has Z 3. A is passed, the children are passed as members of the subtree, and B
                // matches. FindFirstNonChild(B, 2) then returns 1, so the order becomes A, new
                // item, B's children, B.
                if (current != null && !ReferenceEquals(current, item) && ReferenceEquals(current.Parent, component.Parent) && current.ZIndex <= item.ZIndex)
                    return FindFirstNonChild(current as IReportComponentContainer, index - 1);
                if (current == null || !IsContainedIn(current, component.Parent))
                    break;
            }
            return index;
        }

        /// <summary>
        /// Scans backward from startIndex to find where the container's contiguous block of
        /// descendant glyphs begins. It returns the slot after the nearest glyph that is not a
        /// descendant, or 0 when every earlier glyph is a descendant.
        /// </summary>
        private int FindFirstNonChild(IReportComponentContainer container, int startIndex)
        {
            if (container == null)
                return startIndex + 1;

            GlyphCollection glyphs = _defaultAdorner.Glyphs;
            if (startIndex < 0 || glyphs == null)
                return startIndex + 1;

            for (int i = startIndex; i >= 0; i--)
            {
                if (!IsContainedIn(glyphs[i].Component as ReportItem, container))
                    return i + 1;
            }
            return 0;
        }

        #endregion Glyph placement

        #region Move peers

        /// <summary>
        /// Collects peers whose Top is not above the resized item's old bottom and sorts them by
        /// Top. For each peer not yet moved, it computes that peer's new Top. That peer and every
        /// later peer starting at or below its bottom shift by the same offset, and each peer moves
        /// at most once.
        /// </summary>
        private static void MoveItemsBelow(ReportComponentDesigner designer, Length oldHeight, Length newHeight)
        {
            var item = designer.Component as ReportItem;
            IRdlContainer container;
            if (item == null || (container = item.Parent as IRdlContainer) == null)
                return;

            var itemsBelow = new List<ReportItem>();
            // Example: item Top 1in, old height 1in, new height 1.5in, so the old bottom is 2in. A
            // peer at 2.25in qualifies, and one at 1.5in does not.
            Length oldBottom = item.Top + oldHeight;
            foreach (ReportItem peer in container.ReportItems)
            {
                if (!ReferenceEquals(peer, item) && !DesignerHelpers.ApproxLess(peer.Top, oldBottom))
                    itemsBelow.Add(peer);
            }

            // Writing Top through the property descriptor, instead of the setter, lets component
            // change notifications fire for sited items.
            PropertyDescriptor topProperty = TypeDescriptor.GetProperties(typeof(ReportItem))["Top"];
            itemsBelow.Sort((IComparer<ReportItem>)ReportItemTopComparer.Instance);
            var movedItems = new List<ReportItem>();
            foreach (ReportItem peer in itemsBelow)
            {
                if (movedItems.Contains(peer))
                    continue;

                Length offset = GetNewItemTop(container.ReportItems, peer, item, oldHeight, newHeight) - peer.Top;
                if (DesignerHelpers.ApproxEquals(offset.ToTwips(), 0f))
                    continue;

                Length peerBottom = peer.Top + peer.Height;
                for (int i = itemsBelow.IndexOf(peer); i < itemsBelow.Count; i++)
                {
                    ReportItem next = itemsBelow[i];
                    if (movedItems.Contains(next))
                        continue;
                    if (DesignerHelpers.ApproxGreaterOrEquals(next.Top, peerBottom) || ReferenceEquals(next, peer))
                    {
                        topProperty.SetValue(next, next.Top + offset);
                        movedItems.Add(next);
                    }
                }
            }
        }

        /// <summary>
        /// The horizontal twin of MoveItemsBelow. It uses Left, Width and the item's old right
        /// edge, and peers whose Left is at or beyond that edge are moved right or left together.
        /// </summary>
        private static void MoveItemsOnRight(ReportComponentDesigner designer, Length oldWidth, Length newWidth)
        {
            var item = designer.Component as ReportItem;
            IRdlContainer container;
            if (item == null || (container = item.Parent as IRdlContainer) == null)
                return;

            var itemsOnRight = new List<ReportItem>();
            Length oldRight = item.Left + oldWidth;
            foreach (ReportItem peer in container.ReportItems)
            {
                if (!ReferenceEquals(peer, item) && DesignerHelpers.ApproxGreaterOrEquals(peer.Left, oldRight))
                    itemsOnRight.Add(peer);
            }

            PropertyDescriptor leftProperty = TypeDescriptor.GetProperties(typeof(ReportItem))["Left"];
            itemsOnRight.Sort((IComparer<ReportItem>)ReportItemLeftComparer.Instance);
            var movedItems = new List<ReportItem>();
            foreach (ReportItem peer in itemsOnRight)
            {
                if (movedItems.Contains(peer))
                    continue;

                Length offset = GetNewItemLeft(container.ReportItems, peer, item, oldWidth, newWidth) - peer.Left;
                if (DesignerHelpers.ApproxEquals(offset.ToTwips(), 0f))
                    continue;

                Length peerRight = peer.Left + peer.Width;
                for (int i = itemsOnRight.IndexOf(peer); i < itemsOnRight.Count; i++)
                {
                    ReportItem next = itemsOnRight[i];
                    if (movedItems.Contains(next))
                        continue;
                    if (DesignerHelpers.ApproxGreaterOrEquals(next.Left, peerRight) || ReferenceEquals(next, peer))
                    {
                        leftProperty.SetValue(next, next.Left + offset);
                        movedItems.Add(next);
                    }
                }
            }
        }

        /// <summary>
        /// Finds where a peer should now start after resizedItem changed width. Gaps are measured
        /// from each peer's right edge to item.Left, and peers overlapping the item are skipped.
        /// The resized item is measured at its old width. A default-constructed Length with
        /// IsUndefined set means no such neighbour exists.
        /// </summary>
        private static Length GetNewItemLeft(IEnumerable<ReportItem> items, ReportItem item, ReportItem resizedItem, Length oldWidth, Length newWidth)
        {
            Length minGap = new Length();
            Length resizedGap = new Length();
            Length newResizedGap = new Length();
            Length nearestRight = new Length();
            Length gap;
            foreach (ReportItem peer in items)
            {
                if (ReferenceEquals(peer, item))
                    continue;

                Length peerRight = ReferenceEquals(peer, resizedItem) ? resizedItem.Left + oldWidth : peer.Left + peer.Width;
                gap = item.Left - peerRight;
                if (gap.ToTwips() < 0f)
                    continue;

                if (ReferenceEquals(peer, resizedItem))
                {
                    resizedGap = gap;
                    newResizedGap = item.Left - (resizedItem.Left + newWidth);
                }
                else if (minGap.IsUndefined || DesignerHelpers.ApproxGreater(minGap, gap))
                {
                    minGap = gap;
                    nearestRight = peerRight;
                }
            }

            if (minGap.IsUndefined && resizedGap.IsUndefined)
                return item.Left;

            // Growing keeps the item at the smaller of the two gaps. Example: the gap to the
            // resized item was 0.25in and its new right edge is 0.25in past item.Left, so
            // newResizedGap is -0.25. The item moves right by 0.25 - (-0.25) = 0.5in.
            gap = minGap.IsUndefined ? resizedGap : Length.FromTwips(Math.Min(minGap.ToTwips(), resizedGap.ToTwips()), minGap.OriginalUnit);
            if (newWidth > oldWidth && newResizedGap < gap)
                return item.Left + (gap - newResizedGap);

            // Shrinking pulls the item back only when the resized item was its nearest left
            // neighbour. Example: resized Left 0 goes from 2in to 1in wide, item Left is 2.5in,
            // and another peer ends at 1.5in. The gap is 0.5, the nearest right edge is max(1.5,
            // 1.0), so the new Left is 2.0in.
            if (newWidth < oldWidth && (minGap.IsUndefined || resizedGap < minGap))
            {
                if (minGap.IsUndefined)
                    return item.Left + (newWidth - oldWidth);
                if (DesignerHelpers.ApproxGreater(resizedItem.Left + newWidth, nearestRight))
                    nearestRight = resizedItem.Left + newWidth;
                return nearestRight + gap;
            }
            return item.Left;
        }

        /// <summary>
        /// Vertical counterpart of GetNewItemLeft, using Top, Height and bottom edges. It has the
        /// same grow, shrink and unchanged cases.
        /// </summary>
        private static Length GetNewItemTop(IEnumerable<ReportItem> items, ReportItem item, ReportItem resizedItem, Length oldHeight, Length newHeight)
        {
            Length minGap = new Length();
            Length resizedGap = new Length();
            Length newResizedGap = new Length();
            Length nearestBottom = new Length();
            Length gap;
            foreach (ReportItem peer in items)
            {
                if (ReferenceEquals(peer, item))
                    continue;

                Length peerBottom = ReferenceEquals(peer, resizedItem) ? resizedItem.Top + oldHeight : peer.Top + peer.Height;
                gap = item.Top - peerBottom;
                if (gap.ToTwips() < 0f)
                    continue;

                if (ReferenceEquals(peer, resizedItem))
                {
                    resizedGap = gap;
                    newResizedGap = item.Top - (resizedItem.Top + newHeight);
                }
                else if (minGap.IsUndefined || DesignerHelpers.ApproxGreater(minGap, gap))
                {
                    minGap = gap;
                    nearestBottom = peerBottom;
                }
            }

            if (minGap.IsUndefined && resizedGap.IsUndefined)
                return item.Top;

            gap = minGap.IsUndefined ? resizedGap : Length.FromTwips(Math.Min(minGap.ToTwips(), resizedGap.ToTwips()), minGap.OriginalUnit);
            if (newHeight > oldHeight && newResizedGap < gap)
                return item.Top + (gap - newResizedGap);

            if (newHeight < oldHeight && (minGap.IsUndefined || resizedGap < minGap))
            {
                if (minGap.IsUndefined)
                    return item.Top + (newHeight - oldHeight);
                if (DesignerHelpers.ApproxGreater(resizedItem.Top + newHeight, nearestBottom))
                    nearestBottom = resizedItem.Top + newHeight;
                return nearestBottom + gap;
            }
            return item.Top;
        }

        #endregion Move peers

        #region Class AdornerWindow

        // AdornerWindow actually does the work of painting 
        // and hit testing the adorners.
        // Note this is not exposed
        internal class AdornerWindow : Control
        {
            /// <summary>
            /// One notch of a standard mouse wheel reports a delta of 120, so a Ctrl+wheel notch
            /// changes the zoom scale by exactly one step.
            /// </summary>
            private const float MouseWheelDelta = 120f;

            /// <summary>
            /// Filled only by the DesignerHost property getter. Code that reads this field directly
            /// sees null until that property has been read once.
            /// </summary>
            private IDesignerHost _designerHost;
            private ReportDefinitionDesigner _owner;
            /// <summary>
            /// The glyph hit on the last mouse-down. Mouse-up compares against it to detect a click
            /// without a drag, and it is cleared when a move or size ends.
            /// </summary>
            private Glyph _lastClickedGlyph;
            /// <summary>
            /// The glyph that last received OnMouseEnter, used to pair it with OnMouseLeave when
            /// the pointer moves onto another glyph.
            /// </summary>
            private Glyph _lastEnteredGlyph;
            private bool isDisposed;
            /// <summary>
            /// The window parents itself to the owner and accepts drops. It uses user-paint,
            /// opaque, double-buffered styles, so no background erase hides the designer beneath.
            /// It follows the owner's SizeChanged, and Dispose unhooks that handler.
            /// </summary>
            public AdornerWindow(BehaviorService behaviorService, ReportDefinitionDesigner owner)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException(nameof(owner));
                }

                BehaviorService = behaviorService;
                _owner = owner;
                AllowDrop = true;
                SetStyle(
                    ControlStyles.UserPaint |
                    ControlStyles.Opaque |
                    ControlStyles.StandardClick |
                    ControlStyles.StandardDoubleClick |
                    ControlStyles.AllPaintingInWmPaint, true);
                _owner.SizeChanged += new EventHandler(OnOwnerBoundsChanged);
                UpdateStyles();

                Text = "reportsAdornerWindow";
                Parent = owner;
                DoubleBuffered = true;
            }

            /// <summary>
            /// True when the designer host offers IPackageService. Coordinates are then computed by
            /// summing control offsets instead of mapping native window handles. It stays false
            /// until DesignerHost has been read at least once.
            /// </summary>
            private bool VsHosted => _designerHost?.GetService(typeof(IPackageService)) != null;

            protected override CreateParams CreateParams
            {
                get
                {
                    // The initial window rectangle copies the owner's bounds at handle creation.
                    // After that, AdjustBounds keeps it in step.
                    CreateParams baseParams = base.CreateParams;
                    baseParams.Style |= 0x00010000; // WS_TABSTOP
                    baseParams.Style &= ~0x06000000; // WS_CLIPSIBLINGS | WS_CLIPCHILDREN
                    baseParams.ExStyle |= 0x00000020; // WS_EX_TRANSPARENT
                    baseParams.X = _owner.Left;
                    baseParams.Y = _owner.Top;
                    baseParams.Width = _owner.Width;
                    baseParams.Height = _owner.Height;
                    return baseParams;
                }
            }

            /// <summary>
            /// Runs only once. The handler is removed with a new delegate instance, which works
            /// because delegates compare by target and method. Nulling _owner makes WndProc fall
            /// through to the base afterwards. base.Dispose always runs because it sits in the
            /// finally block.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (isDisposed)
                    return;

                try
                {
                    if (disposing)
                    {
                        _owner.SizeChanged -= new EventHandler(OnOwnerBoundsChanged);

                        BehaviorService = null;
                        _owner = null;
                        AllowDrop = false;
                    }

                    isDisposed = true;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }

            public Point ToScreen() => PointToScreen(Bounds.Location);

            /// <summary>
            /// Without a parent, the control gets an empty rectangle. In hosted mode the location
            /// is the summed offset chain. Otherwise the location is mapped from the parent's
            /// native window into this one, and a parent without a handle yields (0,0).
            /// </summary>
            public Rectangle ControlRect(Control control)
            {
                if (control == null || control.Parent == null)
                    return new Rectangle();

                if (VsHosted)
                {
                    return new Rectangle(FindLocation(control), control.Size);
                }
                Point pt = Point.Empty;
                if (control.Parent.IsHandleCreated)
                    pt = MapWindowPoint(control.Parent.Handle, control.Location);

                return new Rectangle(pt, control.Size);
            }

            /// <summary>
            /// Adds the Left and Top of the control and of each ancestor, stopping before the
            /// top-level control. Example: a control at (10,5) inside a panel at (20,30) on a form
            /// gives (30,35).
            /// </summary>
            private static Point FindLocation(Control control)
            {
                Point location = new Point();
                for (Control walker = control; walker.Parent != null; walker = walker.Parent)
                {
                    location.Offset(walker.Left, walker.Top);
                }
                return location;
            }

            /// <summary>
            /// Outside hosted mode, the location goes from the parent's client coordinates to
            /// screen coordinates and then into this window's client coordinates. A control without
            /// a parent uses its Location as a screen point.
            /// </summary>
            public Point ControlLocation(Control control)
            {
                if (VsHosted)
                {
                    return FindLocation(control);
                }

                Point p = control.Parent?.PointToScreen(control.Location) ?? control.Location;
                return PointToClient(p);
            }

            /// <summary>
            /// Uses the native MapWindowPoints call. If that call yields no single point, the input
            /// point is returned unmapped.
            /// </summary>
            public Point MapWindowPoint(IntPtr handle, Point point)
            {
                Point[] pts = NativeMethods.MapWindowPoints(handle, Handle, new[] { point });
                if (pts == null || pts.Length != 1)
                {
                    return point;
                }
                return pts[0];
            }

            public Point ScreenToWindow(Point point)
            {
                return PointToClient(point);
            }

            protected override void OnPaint(PaintEventArgs pe)
            {
                // Nothing is drawn until a report is loaded, or when the damaged area has no width
                // or height.
                if (_owner.PageReport == null || _owner.PageReport.Report == null)
                    return;

                Rectangle clipRect = pe.ClipRectangle;
                if (clipRect.Width == 0 || clipRect.Height == 0)
                    return;

                GlyphCollection glyphs = Paint(pe.Graphics, clipRect);
                // Selected control body glyphs then draw their parent selection over everything
                // that Paint produced.
                DrawSelectedControlGlyphs(glyphs, pe.Graphics);
            }

            private void DrawSelectedControlGlyphs(GlyphCollection glyphs, Graphics graphics)
            {
                foreach (var glyph in glyphs.OfType<ControlBodyGlyph>())
                    glyph.DoParentSelection(graphics);
            }

            /// <summary>
            /// Root adorners, as decided by the owner, are painted first and unclipped. The clip is
            /// then narrowed to the sections panel, and the other adorners are painted from last to
            /// first, so Adorners[0] lands on top. Selected control glyphs from every adorner are
            /// collected for the caller.
            /// </summary>
            private GlyphCollection Paint(Graphics graphics, Rectangle clipRect)
            {
                GlyphCollection drawn = new GlyphCollection();

                // fill in required background if told to
                if (this.BehaviorService.RepaintingDisabled)
                {
                    graphics.FillRectangle(SystemBrushes.Control, clipRect);
                    return drawn;
                }

                if (this.BehaviorService.Adorners.Count == 0)
                    return null;

                var topLevelAdorners = this.BehaviorService.Adorners.Cast<Adorner>().Where(j => _owner.IsRootAdorner(j));
                foreach (Adorner adorner in topLevelAdorners)
                    drawn.AddRange(DrawGlyphs(graphics, adorner));

                Rectangle oldClip = GetOwnerClient();
                graphics.SetClip(oldClip, CombineMode.Intersect);

                // Walking backward keeps earlier indexes valid when empty adorners are removed.
                // The loop also stops once the clip has no area left.
                for (int i = this.BehaviorService.Adorners.Count - 1; i >= 0 && this.BehaviorService.Adorners.Count > 0; i--)
                {
                    RectangleF visRect = graphics.ClipBounds;
                    if (visRect.Width <= 0 || visRect.Height <= 0)
                        break;

                    Adorner adorner = this.BehaviorService.Adorners[i];
                    if (_owner.IsRootAdorner(adorner))
                        continue;
                    if (adorner == null || adorner.Glyphs.Count == 0)
                    {
                        // Remove adorners from the collection that have zero glyphs
                        if (this.BehaviorService.Adorners.Count > i)
                            this.BehaviorService.Adorners.RemoveAt(i);

                        continue;
                    }

                    drawn.AddRange(DrawGlyphs(graphics, adorner));
                }

                return drawn;
            }

            /// <summary>
            /// A disabled adorner contributes nothing, neither painted glyphs nor selected glyphs.
            /// </summary>
            private GlyphCollection DrawGlyphs(Graphics graphics, Adorner adorner)
            {
                GlyphCollection drawn = new GlyphCollection();
                if (adorner.Enabled)
                    DrawGlyphs(graphics, adorner, null, ref drawn);
                return drawn;
            }

            /// <summary>
            /// Used by PaintGlyphsOnTop. The collected list is thrown away here, but the private
            /// overload still repaints the selected glyphs at the end.
            /// </summary>
            internal void DrawGlyphs(Graphics graphics, Adorner adorner, Glyph beginGlyph)
            {
                GlyphCollection drawn = new GlyphCollection();
                DrawGlyphs(graphics, adorner, beginGlyph, ref drawn);
            }

            /// <summary>
            /// Runs in two passes, bottom to top. The first pass drops glyphs whose component lost
            /// its Site and collects selected control glyphs. The second paints each glyph under
            /// its own saved clip, applying master-content disabling and layer transparency. The
            /// selected glyphs are then painted once more so their frames stay visible.
            /// </summary>
            private void DrawGlyphs(Graphics graphics, Adorner adorner, Glyph beginGlyph, ref GlyphCollection drawn)
            {
                // The float clip bounds are truncated to ints for the cheap intersection tests
                // below.
                Rectangle clipRectangle = new Rectangle((int)graphics.ClipBounds.Left, (int)graphics.ClipBounds.Top, (int)graphics.ClipBounds.Width, (int)graphics.ClipBounds.Height);
                bool isEmptyClipRectangle = clipRectangle.IsEmpty;
                if (!isEmptyClipRectangle)
                {
                    if (beginGlyph != null && !clipRectangle.IntersectsWith(beginGlyph.ClipBounds))
                        return;
                }
                if (adorner == null)
                    return;
                Rectangle beginBounds = beginGlyph?.Bounds ?? new Rectangle();
                // With a begin glyph, the walk starts just above it, so only glyphs over it are
                // handled. A begin glyph missing from the adorner gives a start of -2, and nothing
                // is drawn.
                for (int i = beginGlyph != null ? adorner.Glyphs.IndexOf(beginGlyph) - 1 : adorner.Glyphs.Count - 1; i >= 0; i--)
                {
                    Glyph glyph = adorner.Glyphs[i];
                    if (!isEmptyClipRectangle && !clipRectangle.IntersectsWith(glyph.Bounds))
                        continue;

                    // Only glyphs whose clip bounds overlap the begin glyph matter when repainting
                    // on top of it.
                    if (beginGlyph != null)
                    {
                        var bound = glyph.ClipBounds;
                        if (!bound.IntersectsWith(beginBounds))
                            continue;
                    }

                    if (glyph == null || (glyph.Component != null && glyph.Component.Site == null))
                    {
                        // component removed, remove glyph from collection
                        if (adorner.Glyphs.Count > i)
                            adorner.Glyphs.RemoveAt(i);

                        if (adorner.Glyphs.Count == 0)
                            break;

                        continue;
                    }

                    if (drawn == null)
                        drawn = new GlyphCollection();

                    if (glyph is ControlBodyGlyph ctlGlyph && ctlGlyph.ComponentDesigner is ReportComponentDesigner ctlGlyphDesigner && ctlGlyphDesigner.IsComponentSelected)
                        drawn.Add(ctlGlyph);
                }

                // Caches, per parent designer or bound container, the clip computed for its first
                // child. Later siblings then reuse it instead of building the path again. The
                // value is either a boxed Rectangle or a GraphicsPath.
                var visiteList = new Dictionary<ReportComponentDesigner, object>();
                for (int i = beginGlyph != null ? adorner.Glyphs.IndexOf(beginGlyph) - 1 : adorner.Glyphs.Count - 1; i >= 0; i--)
                {
                    Glyph glyph = adorner.Glyphs[i];

                    Rectangle glyphBound = glyph.ClipBounds;
                    Rectangle fixedBound = GetActualGlyphBounds(glyph);
                    if (!graphics.ClipBounds.IsEmpty && !graphics.ClipBounds.IntersectsWith(fixedBound))
                        continue;

                    // Each glyph's clip and transform changes are undone in finally. That also
                    // happens on the continue paths inside the try block.
                    GraphicsState state = graphics.Save();

                    try
                    {
                        // Get clip region for glyph that has a parent
                        if ((glyph as ControlBodyGlyph)?.ComponentDesigner is ReportComponentDesigner designer && designer.ControlGlyph == glyph)
                        {
                            var parentDesigner = DesignerHelpers.GetParentDesigner(glyph);
                            ReportComponentDesigner targetForExtendedPath = parentDesigner;
                            if (DesignerHelpers.IsBound(glyph, out ReportItemDesigner container))
                                targetForExtendedPath = container;
                            GraphicsPath clippingPath;
                            Rectangle? clippingRect;
                            if (targetForExtendedPath != null && visiteList.ContainsKey(targetForExtendedPath))
                            {
                                var pth = visiteList[targetForExtendedPath];
                                clippingPath = pth as GraphicsPath;
                                clippingRect = pth as Rectangle?;
                            }
                            else
                            {
                                DesignerHelpers.GetParentClipPath(parentDesigner, container, glyph, graphics, out clippingPath, out clippingRect);
                                if (targetForExtendedPath != null)
                                    visiteList.Add(targetForExtendedPath, clippingRect != null ? (object)clippingRect : clippingPath);
                            }
                            if (clippingRect != null)
                            {
                                graphics.SetClip(clippingRect.Value, CombineMode.Intersect);
                            }
                            else if (clippingPath != null)
                            {
                                graphics.SetClip(clippingPath, CombineMode.Intersect);
                            }
                        }

                        if (beginGlyph != null)
                            graphics.SetClip(glyphBound, CombineMode.Intersect);

                        // Protected glyphs are rendered into an offscreen bitmap shifted so that
                        // glyphBound's corner is at the origin, then drawn grayed with
                        // DrawImageDisabled. The body and page header or footer are exempt. The
                        // continue skips normal painting, and the state is still restored.
                        if (!(glyph.Component is PageReportModel.Body || glyph.Component is PageReportModel.PageHeaderFooter) &&
                            DesignerHelpers.IsGlyphProtected(this.BehaviorService.MasterContentService, glyph))
                        {
                            using (var bitmap = new Bitmap(glyphBound.Width, glyphBound.Height))
                            {
                                using (var intGraphics = Graphics.FromImage(bitmap))
                                {
                                    intGraphics.TranslateTransform(-glyphBound.Left, -glyphBound.Top);
                                    glyph.Paint(new PaintEventArgs(intGraphics, glyphBound));

                                    ControlPaint.DrawImageDisabled(graphics, bitmap, glyphBound.Left, glyphBound.Top, DesignerHelpers.DefaultDisabledBackgroundColor);
                                }
                            }
                            continue;
                        }
                        // The item's layer is found by case-insensitive name among the report's
                        // layers. Items that are not report items get no layer and paint normally.
                        var reportItem = glyph.Component as ReportItem;
                        var report = reportItem != null ? DesignerHelpers.GetReportFromServiceProvider(reportItem.Site) : null;
                        var layer = report?.Layers.FirstOrDefault(
                            l => string.Equals(l.Name, reportItem.LayerName, StringComparison.InvariantCultureIgnoreCase));
                        // The designer-visibility check comes after the protected branch, so
                        // protected glyphs are drawn grayed regardless of it.
                        if (!DesignerHelpers.GetDesignerVisible(glyph)) continue;
                        // Layer transparency applies only to glyphs that allow it, are not among
                        // the selected glyphs being collected, and are not a fixed page, and only
                        // when the layer's DesignerTransparency is nonzero.
                        if (glyph.CanBeTransparent && !drawn.Contains(glyph) && !(reportItem is GrapeCity.ActiveReports.PageReportModel.FixedPage) && layer != null && layer.DesignerTransparency != 0)
                        {
                            // Opacity is one minus the layer transparency, with a floor of zero.
                            // For example, 0.3 gives alpha 0.7, and 1.5 gives 0.
                            float alpha = Math.Max(0, 1 - layer.DesignerTransparency);

                            // An identity colour matrix except for the alpha row, which scales
                            // every pixel's opacity by alpha.
                            var colorMatrix = new ColorMatrix(new float[][]
                            {
                                new float[] {1f, 0, 0, 0, 0},
                                new float[] {0, 1f, 0, 0, 0},
                                new float[] {0, 0, 1f, 0, 0},
                                new float[] {0, 0, 0, alpha, 0},
                                new float[] {0, 0, 0, 0, 1f}
                            });

                            // Image glyphs take the matrix and blend themselves, without an
                            // intermediate bitmap.
                            if (glyph is IImageGlyph imageGlyph)
                            {
                                imageGlyph.Paint(new PaintEventArgs(graphics, glyphBound), colorMatrix);
                            }
                            else
                            {
                                // Other glyphs are painted into a bitmap the size of their fixed
                                // bounds that is pre-filled with a key colour. Pixels still
                                // holding that exact colour become transparent, then the bitmap is
                                // blended through the matrix. A glyph that paints that exact
                                // colour would lose those pixels too.
                                using (var bitmap = new Bitmap(fixedBound.Width, fixedBound.Height))
                                {
                                    using (var tmpGraphics = Graphics.FromImage(bitmap))
                                    {
                                        Color fillColor = Color.FromArgb(255, 254, 255, 255);
                                        tmpGraphics.Clear(fillColor);
                                        tmpGraphics.TranslateTransform(-fixedBound.Left, -fixedBound.Top);
                                        glyph.Paint(new PaintEventArgs(tmpGraphics, glyphBound));

                                        bitmap.MakeTransparent(fillColor);

                                        var attributes = new ImageAttributes();
                                        attributes.SetColorMatrix(
                                            colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                                        graphics.DrawImage(bitmap, fixedBound, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
                                    }
                                }
                            }
                        }
                        else
                        {
                            glyph.Paint(new PaintEventArgs(graphics, glyphBound));
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing glyph gets its exception text drawn in its bounds, and drawing
                        // of this adorner stops. The remaining glyphs and the selected-glyph pass
                        // are skipped.
                        DumpStack(graphics, glyph.Bounds, e);
                        return;
                    }
                    finally
                    {
                        graphics.Restore(state);
                    }
                }

                // Selected control glyphs are painted last, over everything else, so their
                // selection frames are never hidden.
                foreach (Glyph glyph in drawn)
                {
                    // glyphs should always draw themselves
                    try
                    {
                        glyph.Paint(new PaintEventArgs(graphics, new Rectangle()));
                    }
                    catch (Exception e)
                    {
                        DumpStack(graphics, glyph.Bounds, e);
                        return;
                    }
                }
            }

            #region Adjust image clip rectangle

            /// <summary>
            /// Gives the rectangle used to decide whether a glyph needs painting. Lines are widened
            /// by their stroke. Fixed-size items use their fixed bounds grown by one pixel. Other
            /// report items use their clip bounds adjusted for borders.
            /// </summary>
            private Rectangle GetActualGlyphBounds(Glyph glyph)
            {
                if (!(glyph.ComponentDesigner is ReportComponentDesigner designer))
                    return glyph.ClipBounds;

                if (glyph.ComponentDesigner is LineDesigner lineDesigner)
                    return MakeLineClientRect(glyph.ClipBounds, lineDesigner.ConversionService.ToDisplayWidth(lineDesigner.GetLineWidth()));

                var bounds = DesignerHelpers.GetFixedSizeBounds(glyph.Component, glyph.ControlBounds, designer.ConversionService);

                if (!bounds.IsEmpty)
                {
                    bounds.Width += 1;
                    bounds.Height += 1;
                    return DesignerHelpers.MakeClientRect(bounds, designer.BorderStyles);
                }
                return DesignerHelpers.MakeClientRect(glyph.ClipBounds, designer.BorderStyles);
            }

            /// <summary>
            /// Special case for line item drag
            /// </summary>
            /// <param name="oldRc">Cliprect borders</param>
            /// <param name="rcWidth">Line width</param>
            /// <returns>Clipping Rectangle</returns>
            internal static Rectangle MakeLineClientRect(Rectangle oldRc, int rcWidth)
            {
                // The slope is taken from the clip rectangle's diagonal, and a one-pixel-wide
                // rectangle counts as vertical. The rectangle is then grown by the stroke across
                // that slope, rounding up. Example: (10,20,101,1) with width 4 gives angle 0, so
                // the result is (10,18,101,5).
                double angle = oldRc.Width == 1 ? Math.PI / 2 : Math.Atan((oldRc.Height - 1f) / (oldRc.Width - 1f));

                double x = oldRc.X - Math.Ceiling(rcWidth * Math.Sin(angle) / 2);

                double y = oldRc.Y - Math.Ceiling(rcWidth * Math.Cos(angle) / 2);
                double width = oldRc.Width + Math.Ceiling(rcWidth * Math.Sin(angle));
                double height = oldRc.Height + Math.Ceiling(rcWidth * Math.Cos(angle));

                return new Rectangle((int)x, (int)y, (int)width, (int)height);
            }

            #endregion

            /// <summary>
            /// Draws a white box with a black border and writes the exception message and stack
            /// trace inside it in 8pt sans serif, inset by 2 pixels.
            /// </summary>
            private static void DumpStack(Graphics g, Rectangle b, Exception e)
            {
                using (Font font = new Font(FontFamily.GenericSansSerif.Name, 8))
                {
                    g.FillRectangle(Brushes.White, b);
                    ControlPaint.DrawBorder(g, b, Color.Black, ButtonBorderStyle.Solid);
                    RectangleF rf = b;
                    rf.Inflate(-2, -2);
                    string str = e.Message + "\r\n" + e.StackTrace;
                    g.DrawString(str, font, Brushes.Black, rf);
                }
            }

            /// <summary>
            /// Content placeholder glyphs are always clipped. Any other glyph is clipped only when
            /// it is not bound inside a container designer.
            /// </summary>
            private static bool GlyphShouldBeClipped(Glyph glyph)
            {
                if (glyph != null && glyph.ComponentDesigner is ContentPlaceHolderDesigner)
                    return true;
                return !DesignerHelpers.IsBound(glyph, out ReportItemDesigner _);
            }

            protected override void WndProc(ref Message m)
            {
                // Once disposed, the window no longer has an owner and hands every message
                // straight to the base class.
                if (_owner == null)
                {
                    base.WndProc(ref m);
                    return;
                }

                try
                {
                    // hittest transparent to mouse
                    if (m.Msg == 0x0084 /* WM_NCHITTEST */ && !Capture && !trackingInfo.TrackingSize && !trackingInfo.TrackingMove)
                    {
                        Point pt = ScreenToWindow(new Point((int)NativeMethods.LoWord(m.LParam), (int)NativeMethods.HiWord(m.LParam)));
                        Glyph glyph;
                        Cursor cursor = HitTestAdorners(pt, null, out glyph);
                        if (glyph != null && glyph.Behavior != null && cursor != null && glyph.Behavior.GetSizeMoveCapabilities(glyph, pt, cursor) == SizeMoveCapabilities.None &&
                            glyph.ContainsFocusedEditor(pt))
                        {
                            m.Result = (IntPtr)NativeMethods.HTTRANSPARENT;
                            return;
                        }
                    }

                    // The owner can consume non-client messages before the window sees them.
                    if (_owner.PreProcessNCMessages(ref m))
                        return;

                    switch (m.Msg)
                    {
                        case 0x0201: // WM_LBUTTONDOWN
                            // A left press while capture is still held ends the previous gesture
                            // first, so no tracking state leaks into the new one.
                            if (Capture)
                            {
                                EndCapture(null);
                            }
                            break;
                    }
                }
                catch (Exception)
                {
                    // defensive
                }

                try { base.WndProc(ref m); }
                catch (Exception)
                {
                    // canceling a drag from one window to another in the same process throws an exception.
                    // we'll just ignore it.
                }
            }

            private BehaviorService BehaviorService { get; set; }

            /// <summary>
            /// The sections panel's client area in this window's coordinates. Painting is clipped
            /// to it, so glyphs do not draw over rulers or scroll bars.
            /// </summary>
            internal Rectangle GetOwnerClient() => new Rectangle(ControlLocation(_owner.SectionsPanel), _owner.SectionsPanel.ClientSize);

            #region Capture

            /// <summary>
            /// A mutable struct stored in a field. Its methods are called on the field itself, so
            /// their changes persist; copying it into a local would lose them.
            /// </summary>
            private TrackingInfo trackingInfo;

            #endregion Capture

            #region Selection

            private static bool IsReportOrSection(object item)
            {
                return item is Report
                       || item is Body
                       || item is PageHeaderFooter
                       || item is PageDescriptor;
            }

            /// <summary>
            /// Matches the layer designer rather than a model object, because layers appear in the
            /// selection through their designer.
            /// </summary>
            private static bool IsLayer(object item)
            {
                return item is LayerDesigner;
            }

            private static bool IsReportOrSectionOrLayer(object item)
            {
                return IsReportOrSection(item) || IsLayer(item);
            }

            /// <summary>
            /// Also treats layer designers like reports and sections, so they cannot join a
            /// multi-selection.
            /// </summary>
            private bool CanCombine(object curSelObject)
            {
                // don't allow combinations if the object selected is not a report item
                // and there isn't a current report item
                return !IsReportOrSectionOrLayer(curSelObject)
                       && !IsReportOrSectionOrLayer(
                           this.BehaviorService.SelectionService.PrimarySelection);
            }

            #endregion Selection

            #region Hittest

            private IDesignerHost DesignerHost => _designerHost ??
                                                  (_designerHost = this.BehaviorService.ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);

            /// <summary>
            /// Glyphs of selected components are tested first, but a hit only counts when it offers
            /// size or move capability. A hit on a move or size handle wins outright. Otherwise a
            /// glyph stacked above it takes precedence. Top-level adorners come next, then a
            /// snapshot of every adorner.
            /// </summary>
            private Cursor HitTestAdorners(Point pt, GlyphCollection skipGlyphs, out Glyph knob, bool isSelectionService)
            {
                knob = null;

                if (this.BehaviorService.Adorners == null || this.BehaviorService.Adorners.Count == 0)
                {
                    return null;
                }

                foreach (var comp in this.BehaviorService.SelectionService.GetSelectedComponents())
                {
                    IComponent component = comp as IComponent;
                    if (component == null) continue;
                    Glyph glyph = FindComponentGlyph(component, this.BehaviorService, DesignerHost);
                    if (glyph != null)
                    {
                        Cursor curs = HitTestGlyph(glyph, pt, skipGlyphs, isSelectionService);
                        if (curs != null && glyph.Behavior.GetSizeMoveCapabilities(glyph, pt, curs) != SizeMoveCapabilities.None)
                        {
                            knob = glyph;
                            // if this glyph was positively hit tested, then it should receive the event
                            if (knob.HitTestMoveOrSizeHandle(pt))
                            {
                                return curs;
                            }
                            return HitTestGlyphsOnTop(glyph, pt, skipGlyphs, ref knob, isSelectionService) ?? curs;
                        }
                    }
                }
                
                foreach (Adorner adorner in this.BehaviorService.Adorners.TopLevel)
                {
                    Cursor cursor = HitTestSingleAdorner(adorner, pt, skipGlyphs, out knob, isSelectionService);
                    if (cursor != null)
                        return cursor;
                }

                foreach (Adorner adorner in this.BehaviorService.ReadOnlyAdorners)
                {
                    Cursor cursor = HitTestSingleAdorner(adorner, pt, skipGlyphs, out knob, isSelectionService);
                    if (cursor != null)
                        return cursor;
                }

                return null;
            }

            /// <summary>
            /// Glyphs are tested in index order, so the topmost glyph under the point wins. knob
            /// stays null when nothing is hit.
            /// </summary>
            private Cursor HitTestSingleAdorner(Adorner adorner, Point pt, GlyphCollection skipGlyphs, out Glyph knob, bool isSelectionService)
            {
                knob = null;
                if (adorner.Glyphs != null && adorner.Glyphs.Count > 0)
                {
                    for (int i = 0; i < adorner.Glyphs.Count; i++)
                    {
                        Glyph glyph = adorner.Glyphs[i];

                        // hit test glyph
                        Cursor curs = HitTestGlyph(glyph, pt, skipGlyphs, isSelectionService);
                        if (curs != null)
                        {
                            knob = glyph;
                            return curs;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Returns the first cell whose designer's control glyph contains the point, or null.
            /// </summary>
            private static CellRegion GetCellFromPoint(Point pt, CellRegionList cells)
            {
                foreach (CellRegion cell in cells)
                {
                    if (cell.Designer == null)
                        continue;
                    if (cell.Designer.ControlGlyph == null)
                        continue;
                    if (!cell.Designer.ControlGlyph.Bounds.Contains(pt))
                        continue;
                    return cell;
                }

                return null;
            }

            /// <summary>
            /// Decides grid-cell hits. A grid designer inside a grid accepts the point unless its
            /// cell there is already selected, and Shift alone overrides that. Any other child of a
            /// grid accepts only if it is a selected cell and the modifiers are not exactly Shift.
            /// Glyphs outside grids always pass.
            /// </summary>
            private static bool TestCompositeItem(Glyph glyph, Point pt)
            {
                Control parent = glyph.ComponentDesigner.Parent;
                if (parent is IGridDesigner)
                {
                    IGridDesigner designer = glyph.ComponentDesigner as IGridDesigner;
                    if (designer != null)
                    {
                        CellRegion cellFromPoint = GetCellFromPoint(pt, designer.Cells);
                        return !designer.GetSelection().IsCellSelected(cellFromPoint) || Control.ModifierKeys == Keys.Shift;
                    }

                    CellRegion[] sela = ((IGridDesigner)parent).GetSelection().Cells;
                    bool found = false;
                    foreach (CellRegion cell in sela)
                    {
                        if (cell.Designer == glyph.ComponentDesigner)
                        {
                            found = true;
                            break;
                        }
                    }

                    return found && ModifierKeys != Keys.Shift;
                }
                return true;
            }

            private Cursor HitTestGlyphsOnTop(Glyph currGlyph, Point pt, GlyphCollection skipGlyphs, ref Glyph knob, bool isSelectionService)
            {
                Adorner adorner = this.BehaviorService.GetGlyphAdorner(currGlyph);
                int i;
                // Returns null when the glyph is topmost or not in any adorner. knob is only
                // replaced when some glyph above is hit.
                if (adorner == null || (i = adorner.Glyphs.IndexOf(currGlyph)) <= 0)
                    return null;
                // Glyphs are stored z-ordered in the glyphs collection. Glyphs with a given
                // z-order always occupy a lower index than glyphs that are below (in z) the glyph
                // being iterated.
                for (int j = 0; j < i; j++)
                {
                    Glyph testGlyph = adorner.Glyphs[j];

                    Cursor curs = HitTestGlyph(testGlyph, pt, skipGlyphs, isSelectionService);
                    if (curs != null)
                    {
                        knob = testGlyph;
                        return curs;
                    }
                }
                return null;
            }

            private Cursor HitTestAdorners(Point pt, GlyphCollection skipGlyphs, out Glyph knob)
            {
                return HitTestAdorners(pt, skipGlyphs, out knob, false);
            }

            private Cursor HitTestGlyph(Glyph g, Point pt, GlyphCollection stop, bool isSelectionService)
            {
                if (stop != null)
                {
                    // Skip glyphs, meaning the dragged items, give no cursor. Neither does any
                    // glyph covered by one of them at this point.
                    if (stop.Contains(g) || IsGlyphCovered(g, stop, pt))
                        return null;
                }
                return HitTestGlyph(g, pt, isSelectionService);
            }

            /// <summary>
            /// Inactive items are never hit. Selection-aware tests use GetHitSelectionTest. A
            /// control glyph hit is accepted if the item is selected and the point is in a move or
            /// size area, if the item is not bound, or if the point is inside its container's
            /// client rectangle. Otherwise it is rejected, so parts clipped away by the container
            /// cannot be clicked.
            /// </summary>
            private Cursor HitTestGlyph(Glyph g, Point pt, bool isSelectionService)
            {
                if (g == null)
                    return null;
                Cursor result;
                if (!DesignerHelpers.IsActiveItem(g))
                    result = null;
                else if (!isSelectionService)
                    result = g.GetHitTest(pt);
                else
                    result = g.GetHitSelectionTest(pt);

                if (result != null && IsDefaultGlyph(g) && g.ComponentDesigner != null)
                {
                    if (this.BehaviorService.SelectionService.GetComponentSelected(g.Component) && IsInMoveSizeArea(g, pt, result))
                        return result;

                    if (!DesignerHelpers.IsBound(g, out ReportItemDesigner glyphDesigner))
                        return result;

                    if (glyphDesigner != null && DesignerHelpers.GetClientRectangle(glyphDesigner).Contains(pt))
                        return result;

                    return null;
                }

                return result;
            }

            private static bool IsInMoveSizeArea(Glyph glyph, Point pt, Cursor cursor)
            {
                if (glyph == null || glyph.Behavior == null)
                    return false;

                SizeMoveCapabilities capabilities = glyph.Behavior.GetSizeMoveCapabilities(glyph, pt, cursor);

                // True when the behavior reports either move or size capability at that point with
                // that cursor.
                return (capabilities & SizeMoveCapabilities.CanMove) != 0 || (capabilities & SizeMoveCapabilities.CanSize) != 0;
            }

            private static bool IsDefaultGlyph(Glyph glyph)
            {
                if (glyph == null)
                    return false;

                if (!(glyph.ComponentDesigner is ReportComponentDesigner designer))
                    return false;

                // Only the designer's own control glyph counts, not its handles or other glyphs.
                return ReferenceEquals(designer.ControlGlyph, glyph);
            }

            /// <summary>
            /// True when a dragged glyph also lies under the point and g is not that glyph's direct
            /// parent designer. During a drag, the dragged items' own container therefore stays a
            /// valid target, while other items hidden under them do not.
            /// </summary>
            private static bool IsGlyphCovered(Glyph g, GlyphCollection stopCollection, Point pt)
            {
                if (g == null || !g.Bounds.Contains(pt) || stopCollection == null || stopCollection.Count == 0)
                    return false;

                foreach (Glyph glyph in stopCollection)
                {
                    if (glyph.Bounds.Contains(pt))
                    {
                        var designer = glyph.ComponentDesigner as ReportComponentDesigner;
                        if (designer != null)
                        {
                            designer = designer.Parent;
                            if (designer != null)
                            {
                                if (g.ComponentDesigner != designer)
                                    return true;
                            }
                        }
                    }
                }
                return false;
            }

            #endregion Hittest

            #region Find Glyph & Designer

            internal static Glyph FindComponentGlyph(IComponent component, BehaviorService behaviorSvc, IDesignerHost host)
            {
                if (component == null)
                {
                    return null;
                }

                // Charts can own several glyphs. For them all matches are collected and a
                // ControlBodyGlyph is preferred. For any other component, the first matching glyph
                // is returned at once.
                bool isChart = component is PageReportModel.Chart || component is GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

                var saveGlyphs = new List<Glyph>();
                foreach (Adorner adorner in behaviorSvc.Adorners)
                {
                    foreach (Glyph glyph in adorner.Glyphs)
                    {
                        if (glyph.Component == component)
                        {
                            if (isChart == false)
                            {
                                return glyph;
                            }

                            saveGlyphs.Add(glyph);
                        }
                    }
                }

                if (saveGlyphs.Count > 0)
                {
                    Glyph tempGlyph = saveGlyphs[0];
                    if (saveGlyphs.Count > 1)
                    {
                        foreach (Glyph item in saveGlyphs)
                        {
                            if (item is ControlBodyGlyph)
                            {
                                tempGlyph = item;
                                break;
                            }
                        }
                    }
                    return tempGlyph;
                }

                // A child element with no glyph of its own resolves to its parent item's control
                // glyph through the designer host.
                if (component is IReportItemChild child)
                {
                    if (host.GetDesigner((IComponent)child.Parent) is ReportItemDesigner designer && designer != null)
                    {
                        return designer.ControlGlyph;
                    }
                }

                return null;
            }

            #endregion

            #region Mouse handling

            private void EndCapture(MouseEventArgs mea)
            {
                // before setting capture false, do cleanup on tracking
                if (trackingInfo.TrackingMove || trackingInfo.TrackingSize)
                    _lastClickedGlyph = null;
                trackingInfo.StopTrackingSelectedGlyphs(mea);
                // A default TrackingInfo has no window, and Initialize would dereference it, so
                // Refresh runs only for a struct built by the constructor.
                if (!trackingInfo.Equals(new TrackingInfo()))
                {
                    // so the glyph will re-create its cached cursor
                    trackingInfo.Refresh();
                }
                SetCapture(false);
            }

            private void SetCapture(bool set)
            {
                if (Capture != set)
                {
                    Capture = set;
                }
            }

            /// <summary>
            /// Capture is taken only when tracking really starts, meaning there was something to
            /// move, size or forward to.
            /// </summary>
            private void StartCapture()
            {
                if (trackingInfo.StartTrackingSelectedGlyphs())
                {
                    SetCapture(true);
                }
            }

            /// <summary>
            /// Every mouse, key, drag and size handler forwards its event to this service when it
            /// exists. It is fetched lazily from the designer host.
            /// </summary>
            private IARDesignerService _eudService;

            private IARDesignerService EudService => _eudService ??
                                                     (_eudService = DesignerHost.GetService(typeof(IARDesignerService)) as IARDesignerService);

            /// <summary>
            /// Set by a left press in Pan mode or a middle press in any other mode, and cleared on
            /// mouse-up. While set, mouse moves scroll the owner.
            /// </summary>
            private bool _isActivePanMode;
            private Cursor _hand1Cursor;

            protected override void OnMouseDown(MouseEventArgs ea)
            {
                if (EudService != null)
                {
                    EudService.OnCallMouseDown(this, ea);
                }

                // && binds tighter than ||, so the condition reads as: (left button and Pan mode)
                // or (middle button and not Pan mode).
                if (ea.Button == MouseButtons.Left && this.BehaviorService.MouseMode == MouseMode.Pan ||
                    ea.Button == MouseButtons.Middle && this.BehaviorService.MouseMode != MouseMode.Pan)
                {
                    _lastMousePosition = new Point(ea.X, ea.Y);
                    _lastMouseOffsetSignX = 0;
                    _lastMouseOffsetSignY = 0;
                    this.Cursor = ClickCursor;
                    _isActivePanMode = true;
                }

                // In Pan mode the press only focuses the owner. A middle-button pan in other modes
                // continues into the normal hit-test and selection code below.
                if (this.BehaviorService.MouseMode == MouseMode.Pan)
                {
                    _owner.Focus();
                    base.OnMouseDown(ea);
                    return;
                }

                _lastClickedGlyph = null;
                try
                {
                    // Releases any stale capture before hit testing, so the new press starts
                    // clean.
                    SetCapture(false);
                    Point pt = new Point(ea.X, ea.Y);
                    Cursor curs = HitTestAdorners(pt, null, out Glyph g, true);
                    if (curs == null)
                        return;
                    if (g == null)
                        return;
                    object hitComp = g.GetObjectAtPoint(ea.Location);
                    // Grouping: (not a report item and glyph inactive) or the hit object inactive
                    // as a report item. Clicks on inactive content are ignored.
                    if (!(hitComp is ReportItem) && !DesignerHelpers.IsActiveItem(g) || !DesignerHelpers.IsActiveItem(hitComp as ReportItem))
                        return;
                    _lastClickedGlyph = g;
                    bool isGlyphProtected = DesignerHelpers.IsGlyphProtected(this.BehaviorService.MasterContentService, g);
                    if (this.BehaviorService.SelectionService != null && !(hitComp is TxIgnoreSelection))
                    {
                        // Protected glyphs substitute the whole report for the hit object, so the
                        // click selects the report.
                        var selType = ProcessSelection(g, ea.Button, ref hitComp);

                        // try to figure out whether this mousedown will result in sizing or dragging.
                        bool selectRange = ea.Button == MouseButtons.Left && (BehaviorService.IsShiftPressed || BehaviorService.IsControlPressed);
                        bool hitComponentIsReportOrSection =
                            IsReportOrSection(hitComp);
                        // With Shift or Ctrl held, the selection is not changed now when pressing
                        // on the move cursor or on a report or section. Mouse-move or mouse-up
                        // decide instead, so a modifier drag can move the current set.
                        bool isMoveCursor = curs == Cursors.SizeAll;
                        bool isCopying = selectRange && hitComponentIsReportOrSection;
                        bool isMoving = selectRange && isMoveCursor;
                        if (!(isCopying || isMoving))
                        {
                            // sizing keeps the current selection, except for grid rows and columns
                            bool isSizeCursor = curs == Cursors.SizeNS || curs == Cursors.SizeWE || curs == Cursors.SizeNESW || curs == Cursors.SizeNWSE;
                            bool isGridRowColumn = hitComp is GridRowColumn;
                            // Pressing a sizing handle on one of several selected items keeps them
                            // all selected, so they resize together.
                            if (!isSizeCursor || isGridRowColumn)
                                this.BehaviorService.SelectionService.SetSelectedComponents(new[] { hitComp }, selType);
                        }

                        // When CommandBarMenuService is set, the menu call happens here on press.
                        // Otherwise OnMouseUp shows it, and only for the right button.
                        if (this.BehaviorService.CoreUIService != null && this.BehaviorService.CoreUIService.CommandBarMenuService)
                            this.BehaviorService.CoreUIService.ShowContextMenu(g.Component, g.UIContext, PointToScreen(new Point(ea.X, ea.Y)));
                    }

                    // Protected glyphs get selection only. No behavior callbacks run and no
                    // tracking starts.
                    if (!isGlyphProtected)
                    {
                        g.Behavior.OnMouseDown(g, ea.Button, new Point(ea.X, ea.Y));
                        if (g.Behavior.DisableAllCommands)
                            return;

                        // StandardDoubleClick is on, so the second press of a double-click arrives
                        // here with Clicks equal to 2.
                        if (ea.Clicks == 2)
                        {
                            g.Behavior.OnMouseDoubleClick(g, ea.Button, new Point(ea.X, ea.Y));
                        }

                        TextItemDesigner textItemDesigner = g.ComponentDesigner as TextItemDesigner;
                        // The size and move behavior is skipped only when the designer is a text
                        // item whose first control is an in-place editor and its text editor is
                        // active. Any other designer proceeds.
                        if (textItemDesigner?.Controls.Count == 0 || !(textItemDesigner?.Controls[0] is InPlaceEditor) || !(g.ComponentDesigner is ITextEditorDesigner textEditorItem) || !textEditorItem.TextEditor.Active)
                        {
                            this.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnMouseDown(g, ea.Button, new Point(ea.X, ea.Y));
                        }

                        if (this.BehaviorService.SelectionService != null)
                        {
                            if (this.BehaviorService.ToolboxService != null)
                            {
                                ToolboxItem currItem =
                                    this.BehaviorService.ToolboxService.GetSelectedToolboxItem();
                                // When nothing is selected and a toolbox item is chosen, the
                                // components it creates become the selection.
                                if (this.BehaviorService.SelectionService.SelectionCount == 0 &&
                                    currItem != null)
                                {
                                    this.BehaviorService.SelectionService.SetSelectedComponents(
                                        currItem.CreateComponents());
                                }
                            }

                            // Captures the glyph, cursor and press point. Capture itself starts
                            // later, in OnMouseMove, once the pointer leaves the drag box.
                            trackingInfo = new TrackingInfo(this, g, curs, new Point(ea.X, ea.Y));
                        }
                    }
                }
                finally
                {
                    base.OnMouseDown(ea);
                }
            }

            /// <summary>
            /// Returns Replace for an unprotected item when it cannot be combined with the
            /// selection or is already the single primary selection. A right-click on an item
            /// already selected returns Click, keeping a multi-selection. For protected glyphs the
            /// selected object becomes the report.
            /// </summary>
            private SelectionTypes ProcessSelection(Glyph g, MouseButtons button, ref object selectedItem)
            {
                if (!DesignerHelpers.IsGlyphProtected(this.BehaviorService.MasterContentService, g))
                {
                    if (button != MouseButtons.Right || !this.BehaviorService.SelectionService.GetComponentSelected(selectedItem))
                    {
                        bool isPossible = CanCombine(selectedItem);
                        if (!isPossible
                            || this.BehaviorService.SelectionService.SelectionCount == 1
                            && selectedItem == this.BehaviorService.SelectionService.PrimarySelection)
                        {
                            return SelectionTypes.Replace;
                        }
                    }
                }
                else
                {
                    selectedItem = _owner.PageReport != null ? _owner.PageReport.Report : null;
                }
                return SelectionTypes.Click;
            }

            protected override void OnMouseCaptureChanged(EventArgs e)
            {
                base.OnMouseCaptureChanged(e);
            }

            protected override void OnMouseUp(MouseEventArgs ea)
            {
                if (EudService != null)
                {
                    EudService.OnCallMouseUp(this, ea);
                }

                // Releasing a pan only restores the cursor. No hit testing or click handling
                // follows.
                if (_isActivePanMode)
                {
                    this.Cursor = DefaultCursor;
                    _isActivePanMode = false;
                    base.OnMouseUp(ea);
                    return;
                }

                try
                {
                    if (Capture)
                    {
                        // Ending capture finishes any drag or resize before the release is treated
                        // as a click.
                        EndCapture(ea);
                    }

                    Glyph g;
                    if (HitTestAdorners(new Point(ea.X, ea.Y), null, out g) == null)
                        return;
                    if (g != null)
                    {
                        bool selectRange = ea.Button == MouseButtons.Left && (BehaviorService.IsShiftPressed || BehaviorService.IsControlPressed);
                        bool isMoveCursor = trackingInfo.Cursor == Cursors.SizeAll;
                        // The modifier selection skipped on press is applied here, but only when
                        // the release lands on the same glyph. After a real drag, EndCapture has
                        // already cleared _lastClickedGlyph.
                        bool isMultiSelection = selectRange && this.BehaviorService.SelectionService != null && g == _lastClickedGlyph && isMoveCursor;
                        if (isMultiSelection)
                        {
                            object selectedItem = _lastClickedGlyph.Component;
                            var selType = ProcessSelection(_lastClickedGlyph, ea.Button, ref selectedItem);

                            if (!IsReportOrSection(selectedItem))
                            {
                                this.BehaviorService.SelectionService.SetSelectedComponents(new[] { selectedItem }, selType);
                            }
                        }

                        this.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnMouseUp(g, ea.Button);
                        g.Behavior.OnMouseUp(g, ea.Button);
                    }
                    if (ea.Button != MouseButtons.Right)
                    {
                        //single click with no dragging
                        //used to add item from toolbox without dragging this one to designer surface
                        if (g == _lastClickedGlyph && ea.Clicks == 1)
                            this.BehaviorService.CreateToolboxItem(g, new Point(ea.X, ea.Y), new Size());
                        return;
                    }

                    //Show the context menu on right click
                    if (this.BehaviorService.CoreUIService != null && !this.BehaviorService.CoreUIService.CommandBarMenuService)
                        this.BehaviorService.CoreUIService.ShowContextMenu(g.Component, g.UIContext, PointToScreen(new Point(ea.X, ea.Y)));
                }
                finally
                {
                    // Always cleared, so the next gesture starts without a remembered glyph.
                    _lastClickedGlyph = null;
                    base.OnMouseUp(ea);
                }
            }

            /// <summary>
            /// Hand cursors built lazily from embedded resource bytes. The first is used while
            /// hovering in Pan mode, the second while dragging.
            /// </summary>
            private Cursor DefaultCursor => _hand1Cursor ??
                                            (_hand1Cursor = new Cursor(new MemoryStream(CommonResources.Hand1)));

            private Cursor _hand2Cursor;
            private Cursor ClickCursor => _hand2Cursor ??
                                            (_hand2Cursor = new Cursor(new MemoryStream(CommonResources.Hand2)));

            /// <summary>
            /// The last pointer position during a pan, used to compute per-move scroll offsets.
            /// </summary>
            private Point _lastMousePosition = Point.Empty;
            private int _lastMouseOffsetSignX;
            private int _lastMouseOffsetSignY;

            protected override void OnMouseMove(MouseEventArgs ea)
            {
                if (EudService != null)
                {
                    EudService.OnCallMouseMove(this, ea);
                }

                if (_isActivePanMode)
                {
                    // The owner scrolls by the pointer's movement since the last event.
                    UpdateScrollPosition(ea.X, ea.Y);
                }
                
                if (this.BehaviorService.MouseMode == MouseMode.Pan || _isActivePanMode)
                {
                    this.Cursor = _isActivePanMode ? ClickCursor : DefaultCursor;
                    base.OnMouseMove(ea);
                    return;
                }

                try
                {
                    if (Capture)
                    {
                        // While captured, every move goes to the tracking state, which drags,
                        // resizes or forwards to the container glyph.
                        trackingInfo.OnMouseMoveSelectedGlyphs(ea);
                        return;
                    }

                    if ((ea.Button & MouseButtons.Left) == MouseButtons.Left)
                    {
                        // Track returns true once the pointer leaves the small box around the
                        // press point. A modifier drag adds the unselected clicked item to the
                        // selection, then Refresh recollects the glyphs that will move, before
                        // capture starts.
                        if (trackingInfo.Track(new Point(ea.X, ea.Y)))
                        {
                            bool selectRange = BehaviorService.IsShiftPressed || BehaviorService.IsControlPressed;
                            bool isMoveCursor = trackingInfo.Cursor == Cursors.SizeAll;
                            bool isMultiSelection = selectRange && _lastClickedGlyph != null && this.BehaviorService.SelectionService != null && isMoveCursor;
                            if (isMultiSelection)
                            {
                                object selectedItem = _lastClickedGlyph.Component;
                                var selType = ProcessSelection(_lastClickedGlyph, ea.Button, ref selectedItem);
                                bool isReportSection = !IsReportOrSection(selectedItem);
                                bool isSelection = this.BehaviorService.SelectionService.GetComponentSelected(_lastClickedGlyph.Component);
                                if (isReportSection && !isSelection)
                                {
                                    this.BehaviorService.SelectionService.SetSelectedComponents(new[] { selectedItem }, selType);
                                    trackingInfo.Refresh();
                                }
                            }
                            StartCapture();
                        }
                    }

                    Glyph glyph;
                    Cursor cursor = HitTestAdorners(new Point(ea.X, ea.Y), null, out glyph);

                    //Track entering/leaving glyphs
                    if (glyph != null)
                    {
                        // Enter and leave fire in pairs as the pointer moves between glyphs.
                        // Moving onto empty space sends no leave.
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

                    Point point = new Point(ea.X, ea.Y);

                    if (cursor != null && !trackingInfo.TrackingMove && !trackingInfo.TrackingSize)
                    {
                        if (glyph != null && glyph.Behavior != null)
                        {
                            // Hover moves reach the glyph behavior inside a Begin and End
                            // move-capture pair, so the constraint service can observe them.
                            this.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(ea.Button, point);
                            glyph.Behavior.OnMouseMove(glyph, ea.Button, point);
                            this.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(ea.Button, point);
                        }
                    }

                    // Over an acceptor while a toolbox item is chosen, the cursor becomes the
                    // toolbox service's cursor when it sets one, otherwise a cross.
                    if (cursor == Cursors.Default && glyph != null && this.BehaviorService.CurrentToolboxItem != null && glyph.Behavior != null && glyph.Behavior.GetType() != (typeof(TransparentBehavior)))
                    {
                        if (glyph.ComponentDesigner is IReportItemCompositeDesigner designer)
                        {
                            ToolboxItem item = this.BehaviorService.CurrentToolboxItem;
                            Type type = Type.GetType($"{item.TypeName},{item.AssemblyName}");
                            if ((bool)designer.CanAccept(point, type))
                            {
                                cursor = this.BehaviorService.ToolboxService.SetCursor()
                                    ? Cursor.Current
                                    : Cursors.Cross;
                            }
                        }

                    }

                    this.Cursor = cursor ?? Cursors.Default;
                }
                finally
                {
                    base.OnMouseMove(ea);
                }
            }

            private void UpdateScrollPosition(int x, int y)
            {
                // Scrolling runs opposite to the drag so the content follows the hand. Dragging 10
                // pixels right lowers the scroll X by 10.
                int offsetX = x - _lastMousePosition.X;
                int offsetY = y - _lastMousePosition.Y;
                _lastMousePosition.X = x;
                _lastMousePosition.Y = y;
                Point scrollPos = _owner.ScrollPosition;
                _owner.ScrollPosition = new Point(scrollPos.X - offsetX, scrollPos.Y - offsetY);
            }

            internal bool PreProcessMouseWheel(MouseEventArgs e)
            {
                // Zoom applies only with Ctrl held and no capture. Otherwise false lets normal
                // wheel scrolling happen.
                if (Capture || (ModifierKeys & Keys.Control) != Keys.Control)
                {
                    return false;
                }

                // For example, a delta of -240, two notches toward the user, changes the scale by
                // -2.
                this.BehaviorService._conversionService.IncrementScale(e.Delta / MouseWheelDelta);

                return true;
            }


            #endregion Mouse handling

            #region Mouse events

            protected override void OnMouseEnter(EventArgs ea)
            {
                base.OnMouseEnter(ea);
                if (EudService != null)
                {
                    EudService.OnCallMouseEnter(this, ea);
                }
            }

            protected override void OnMouseHover(EventArgs ea)
            {
                base.OnMouseHover(ea);
                if (EudService != null)
                {
                    EudService.OnCallMouseHover(this, ea);
                }
            }

            protected override void OnMouseLeave(EventArgs ea)
            {
                base.OnMouseLeave(ea);
                if (EudService != null)
                {
                    EudService.OnCallMouseLeave(this, ea);
                }
            }

            protected override void OnMouseDoubleClick(MouseEventArgs ea)
            {
                base.OnMouseDoubleClick(ea);
                if (EudService != null)
                {
                    EudService.OnCallMouseDoubleClick(this, ea);
                }
            }

            protected override void OnClick(EventArgs ea)
            {
                base.OnClick(ea);
                if (EudService != null)
                {
                    EudService.OnCallClick(this, ea);
                }
            }

            protected override void OnMouseClick(MouseEventArgs ea)
            {
                base.OnMouseClick(ea);
                if (EudService != null)
                {
                    EudService.OnCallMouseClick(this, ea);
                }
            }

            protected override void OnDoubleClick(EventArgs ea)
            {
                base.OnDoubleClick(ea);
                if (EudService != null)
                {
                    EudService.OnCallDoubleClick(this, ea);
                }
            }

            #endregion Mouse events

            #region Key events

            /// <summary>
            /// The key code comes from the low 16 bits of wParam. Each modifier counts as down when
            /// GetKeyState returns a negative value, meaning its high bit is set.
            /// </summary>
            private static KeyEventArgs CreateKeyEventArgs(int wparam)
            {
                Keys key = (Keys)(wparam & 0xFFFF);
                Keys modifiers =
                    NativeMethods.GetKeyState((int)Keys.ShiftKey) < 0 ? Keys.Shift : Keys.None;
                if (NativeMethods.GetKeyState((int)Keys.ControlKey) < 0)
                {
                    modifiers |= Keys.Control;
                }
                if (NativeMethods.GetKeyState((int)Keys.Menu) < 0)
                {
                    modifiers |= Keys.Alt;
                }
                return new KeyEventArgs(key | modifiers);
            }

            internal bool ProcessKeyDown(Message msg)
            {
                KeyEventArgs ke = CreateKeyEventArgs((int)msg.WParam);
                KeyDownHandler(ke);

                return ke.Handled;
            }

            /// <summary>
            /// Handles key-down, key-up and character messages. Returning true consumes the message
            /// so it goes no further.
            /// </summary>
            public override bool PreProcessMessage(ref Message msg)
            {
                switch ((WindowMessage)msg.Msg)
                {
                    case WindowMessage.KEYFIRST:
                        return HandleKeyDownMessage(msg);
                    case WindowMessage.KEYUP:
                        return HandleKeyUpMessage(msg);
                    case WindowMessage.CHAR:
                        return HandleKeyPressMessage(msg);
                    default:
                        return false;
                }
            }

            private bool HandleKeyPressMessage(Message msg)
            {
                // Character input is only forwarded to the optional service and is never consumed.
                KeyPressEventArgs kpe = new KeyPressEventArgs((char)(int)msg.WParam);
                if (EudService != null)
                {
                    EudService.OnCallKeyPress(this, kpe);
                }
                return false;
            }

            private bool HandleKeyUpMessage(Message msg)
            {
                KeyEventArgs ke = CreateKeyEventArgs((int)msg.WParam);
                if (EudService != null)
                {
                    EudService.OnCallKeyUp(this, ke);
                }

                if (Capture)
                {
                    // While a drag is captured, releasing Ctrl re-runs drag feedback at the
                    // current pointer position, so the copy or move effect updates at once.
                    if ((int)Keys.ControlKey == (int)msg.WParam)
                    {
                        trackingInfo.GetFeedback();
                        return true;
                    }
                }

                return false;
            }

            private bool HandleKeyDownMessage(Message msg)
            {
                KeyEventArgs ke = CreateKeyEventArgs((int)msg.WParam);
                if (EudService != null)
                {
                    EudService.OnCallKeyDown(this, ke);
                }

                if (Capture)
                {
                    if ((int)Keys.ControlKey == (int)msg.WParam)
                    {
                        trackingInfo.GetFeedback();
                        return true;
                    }
                    // Escape cancels the gesture. EndCapture(null) makes the drag end with a
                    // drag-leave instead of a drop.
                    if ((int)Keys.Escape == (int)msg.WParam)
                    {
                        EndCapture(null);
                        return true;
                    }
                }
                else if ((int)msg.WParam == (int)Keys.Escape)
                    return ParentSelection();

                return false;
            }

            /// <summary>
            /// Replaces the selection with the nearest enclosing item, section or page descriptor.
            /// Returns false when nothing is selected, when the selection is already a body,
            /// header/footer or page descriptor, or when no distinct parent exists.
            /// </summary>
            private bool ParentSelection()
            {
                if (!(this.DesignerHost.GetService(typeof(ICoreSelectionTrackService)) is ICoreSelectionTrackService selection))
                    return false;

                var primarySelection = selection.PrimarySelection;
                if (primarySelection == null
                    || primarySelection is Body
                    || primarySelection is PageHeaderFooter
                    || primarySelection is PageDescriptor)
                {
                    return false;
                }

                IComponent parent = GetParentItem(primarySelection, DesignerHelpers.GetFplDesigner(_owner.PageReport.Report, this.DesignerHost));

                if (parent == null || parent == primarySelection)
                    return false;

                selection.SetSelectedComponents(new IComponent[] { parent }, SelectionTypes.Replace);
                return true;
            }

            /// <summary>
            /// Climbs parent links until it reaches a report item, body, header/footer or page
            /// descriptor. With a fixed-page designer, a Page is swapped for its PageDescriptor so
            /// the page can be selected. The result is null when the chain ends first.
            /// </summary>
            private static IComponent GetParentItem(object selectedItem, FixedPageDesigner fixedDesigner)
            {
                object parent = selectedItem;
                do
                {
                    if (parent is IReportItemChild)
                        parent = (parent as IReportItemChild).Parent;
                    else if (parent is IReportComponent)
                        parent = (parent as IReportComponent).Parent;
                    else
                        parent = null;
                    if (fixedDesigner != null && parent is Page page)
                    {
                        parent = fixedDesigner.PageDescriptors.FirstOrDefault(d => d.Page == page);
                    }
                } while (parent != null && !(parent is ReportItem) && !(parent is Body) && !(parent is PageHeaderFooter) && !(parent is PageDescriptor));
                return parent as IComponent;
            }

            /// <summary>
            /// Keys are ignored while an in-place rich text or text editor has focus. Otherwise the
            /// key goes to the primary selection's glyph behavior and bubbles up through parent
            /// designers' control glyphs until one marks it handled.
            /// </summary>
            private void KeyDownHandler(KeyEventArgs ke)
            {
                if (DesignerHost == null || this.BehaviorService.SelectionService == null || this.BehaviorService.CoreUIService == null)
                    return;

                if (this.BehaviorService.SelectionService.PrimarySelection is IComponent component)
                {
                    RichTextBox richBox = this.BehaviorService.CoreUIService.GetInPlaceEditor(DesignerHost.GetDesigner(component) as ReportComponentDesigner);
                    if (richBox != null && richBox.Focused)
                        return;
                    var textEditorItem = DesignerHost.GetDesigner(component) as ITextEditorDesigner;
                    if (textEditorItem != null && textEditorItem.TextEditor.Active && textEditorItem.TextEditor.Focused)
                        return;
                }
                if (this.BehaviorService.SelectionService.PrimarySelection is IComponent primarySelection)
                {
                    Glyph g = FindComponentGlyph(primarySelection, this.BehaviorService, DesignerHost);
                    while (g != null)
                    {
                        g.Behavior.OnKeyDown(g, ke);
                        if (ke.Handled)
                        {
                            return;
                        }

                        if (g.ComponentDesigner is ReportComponentDesigner reportComponentDesigner && reportComponentDesigner.Parent is ReportComponentDesigner parentComponentDesigner)
                        {
                            g = parentComponentDesigner.ControlGlyph;
                        }
                        else
                        {
                            g = null;
                        }
                    }
                }
            }

            #endregion Key events

            #region DragDrop

            /// <summary>
            /// Created on drag enter and discarded on drag leave. A drop without an enter is
            /// ignored.
            /// </summary>
            private AdornerDragDropTracker dragDropTracker;

            protected override void OnDragEnter(DragEventArgs de)
            {
                dragDropTracker = new AdornerDragDropTracker(this, de);
                base.OnDragEnter(de);
                if (EudService != null)
                {
                    EudService.OnCallDragEnter(this, de);
                }
            }

            protected override void OnDragLeave(EventArgs ea)
            {
                if (dragDropTracker != null)
                {
                    dragDropTracker.DragLeave();
                    dragDropTracker = null;
                }

                // The selection service resyncs its logical selection after an external drag
                // leaves the surface.
                this.BehaviorService.SelectionService.SynchronizeLogicalSelection();
                base.OnDragLeave(ea);
                if (EudService != null)
                {
                    EudService.OnCallDragLeave(this, ea);
                }
            }

            protected override void OnDragOver(DragEventArgs de)
            {
                if (dragDropTracker == null || !dragDropTracker.DragOver(de))
                    base.OnDragOver(de);
                if (EudService != null)
                {
                    EudService.OnCallDragOver(this, de);
                }
            }

            protected override void OnDragDrop(DragEventArgs de)
            {
                if (dragDropTracker == null)
                    return;
                dragDropTracker.Drop(de);
                ISelectionNotifier trackSelection = this.BehaviorService.GetTrackSelectionService();
                if (trackSelection != null)
                {
                    trackSelection.ShowFrame();
                }
                // After a drop, the tracked selection frame is shown and the logical selection is
                // cleared.
                this.BehaviorService.SelectionService.LogicalSelection = null;

                if (EudService != null)
                {
                    EudService.OnCallDragDrop(this, de);
                }
            }

            /// <summary>
            /// Tracks an external drag over the surface. It converts screen coordinates from the
            /// drag events into window coordinates and forwards each event to the glyph under the
            /// pointer and to the shared size and move behavior.
            /// </summary>
            private sealed class AdornerDragDropTracker
            {
                private readonly AdornerWindow adornerWindow;
                private Point point;
                private Glyph currentGlyph;

                public AdornerDragDropTracker(AdornerWindow adornerWindow, DragEventArgs de)
                {
                    this.adornerWindow = adornerWindow;
                    point = adornerWindow.ScreenToWindow(new Point(de.X, de.Y));
                    // A hit on entry notifies both behaviors, and the effect they choose is copied
                    // back to the system event.
                    if (adornerWindow.HitTestAdorners(point, null, out currentGlyph) != null)
                    {
                        if (currentGlyph != null && currentGlyph.Behavior != null)
                        {
                            DragEventArgs dgEa = new DragEventArgs(de.Data, de.KeyState,
                                point.X, point.Y, de.AllowedEffect,
                                de.Effect);
                            adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour
                                .OnDragEnter(currentGlyph, dgEa);
                            currentGlyph.Behavior.OnDragEnter(currentGlyph, dgEa);
                            de.Effect = dgEa.Effect;
                        }
                    }
                }

                /// <summary>
                /// Drops on the glyph recorded by the last drag-over, without a new hit test.
                /// Dropped toolbox data marks the selected toolbox item as used.
                /// </summary>
                public void Drop(DragEventArgs de)
                {
                    if (currentGlyph == null || currentGlyph.Behavior == null)
                    {
                        return;
                    }
                    point = adornerWindow.ScreenToWindow(new Point(de.X, de.Y));

                    DragEventArgs dgEa = new DragEventArgs(de.Data, de.KeyState,
                        point.X, point.Y, de.AllowedEffect,
                        de.Effect);

                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragDrop(
                        currentGlyph, dgEa);
                    currentGlyph.Behavior.OnDragDrop(currentGlyph, dgEa);
                    if (adornerWindow.BehaviorService != null && adornerWindow.BehaviorService.DataObjectService != null && adornerWindow.BehaviorService.DataObjectService.IsToolboxData(de.Data))
                    {
                        adornerWindow.BehaviorService.SelectedToolboxItemUsed();
                    }
                }

                public bool DragOver(DragEventArgs de)
                {
                    Point pt = adornerWindow.ScreenToWindow(new Point(de.X, de.Y));
                    // An unchanged point returns false, so the base OnDragOver still raises the
                    // public event.
                    if (point == pt)
                        return false;
                    point = pt;

                    Glyph newCurrentGlyph;
                    Cursor cursor = adornerWindow.HitTestAdorners(point, null, out newCurrentGlyph);
                    newCurrentGlyph = DesignerHelpers.GetDragTargetGlyph(newCurrentGlyph, de);
                    if (cursor == null || newCurrentGlyph == null || newCurrentGlyph.Behavior == null)
                    {
                        if (currentGlyph != null && currentGlyph.Behavior != null)
                        {
                            currentGlyph.Behavior.OnDragLeave(currentGlyph, EventArgs.Empty);
                        }

                        return false;
                    }

                    DragEventArgs ea = new DragEventArgs(de.Data, de.KeyState, point.X,
                        point.Y, de.AllowedEffect, de.Effect);
                    // Enter and leave fire when the target's behavior object changes, not the
                    // glyph. Glyphs that share a behavior count as one target.
                    if (currentGlyph == null || currentGlyph.Behavior != newCurrentGlyph.Behavior)
                    {
                        if (currentGlyph != null && currentGlyph.Behavior != null)
                            currentGlyph.Behavior.OnDragLeave(currentGlyph, EventArgs.Empty);
                        //crossing glyph boundries
                        newCurrentGlyph.Behavior.OnDragEnter(newCurrentGlyph, ea);
                    }

                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(MouseButtons.None,
                        point);
                    if (currentGlyph == null || currentGlyph.Behavior != newCurrentGlyph.Behavior)
                    {
                        // Layout panel and fixed page glyphs also notify the size and move
                        // behavior on entry, since drops land directly on them.
                        if (newCurrentGlyph is LayoutPanelGlyph ||
                            newCurrentGlyph is FixedPageDesigner.FixedPageGlyph)
                            adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragEnter(
                                newCurrentGlyph, ea);
                    }

                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragOver(
                        newCurrentGlyph, ea);
                    newCurrentGlyph.Behavior.OnDragOver(newCurrentGlyph, ea);


                    de.Effect = ea.Effect;
                    // Feedback is given only when the target accepted a copy or a move.
                    if ((de.Effect & (DragDropEffects.Copy | DragDropEffects.Move)) != 0)
                    {
                        newCurrentGlyph.Behavior.OnGiveFeedback(newCurrentGlyph,
                            new GiveFeedbackEventArgs(de.Effect, false));
                    }

                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(MouseButtons.None,
                        point);


                    currentGlyph = newCurrentGlyph;
                    return true;
                }

                public void DragLeave()
                {
                    if (currentGlyph == null || currentGlyph.Behavior == null)
                    {
                        return;
                    }
                    currentGlyph.Behavior.OnDragLeave(currentGlyph, EventArgs.Empty);
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragLeave(
                        currentGlyph, EventArgs.Empty);
                }
            }


            #endregion DragDrop

            #region Events

            private void OnOwnerBoundsChanged(object sender, EventArgs e) => AdjustBounds();

            /// <summary>
            /// Matches the owner's bounds minus any visible scroll bars of the sections panel, so
            /// the overlay never covers them.
            /// </summary>
            internal void AdjustBounds()
            {
                if (_owner == null)
                    return;
                var bounds = _owner.Bounds;
                if (_owner.SectionsPanel is Panel panel)
                {
                    if (panel.HorizontalScroll.Visible)
                        bounds.Height -= SystemInformation.HorizontalScrollBarHeight;
                    if (panel.VerticalScroll.Visible)
                        bounds.Width -= SystemInformation.VerticalScrollBarWidth;
                }
                Bounds = bounds;
            }

            protected override void OnSizeChanged(EventArgs e)
            {
                base.OnSizeChanged(e);
                if (EudService != null)
                {
                    EudService.OnCallSizeChanged(this, e);
                }
            }

            protected override void OnMouseWheel(MouseEventArgs e)
            {
                base.OnMouseWheel(e);
                if (EudService != null)
                {
                    EudService.OnCallMouseWheel(this, e);
                }
            }

            protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
            {
                base.OnGiveFeedback(gfbevent);
                if (EudService != null)
                {
                    EudService.OnCallGiveFeedback(this, gfbevent);
                }
            }

            #endregion Events

            #region TrackingInfo

            /// <summary>
            /// State for one press-to-release gesture. It records what the pressed glyph can do at
            /// the press point, the glyphs that will move or size with it, the glyphs to skip
            /// during drop hit testing, and the current drop target.
            /// </summary>
            private struct TrackingInfo
            {
                private GlyphCollection selectedGlyphs;
                private GlyphCollection skipGlyphs;
                private Rectangle dragBoxFromMouseDown;
                private readonly AdornerWindow adornerWindow;
                private IMoveResizeCapture constraintService;
                private Cursor cursor;
                private Point point;
                private SizeMoveCapabilities capabilities;
                private bool trackingSize;
                private bool trackingMove;
                private DragDropEffects targetEffects;
                private Glyph containerGlyph;
                public TrackingInfo(AdornerWindow adornerWindow, Glyph containerGlyph, Cursor curs, Point pt)
                {
                    // The struct is cleared first, so every field is definitely assigned before
                    // use, as struct constructors require.
                    this = default(TrackingInfo);
                    if (adornerWindow == null || adornerWindow.BehaviorService == null)
                    {
                        throw new ArgumentNullException(nameof(adornerWindow));
                    }

                    this.adornerWindow = adornerWindow;
                    cursor = curs;
                    point = pt;
                    this.containerGlyph = containerGlyph;
                    Initialize();
                }

                internal void Refresh()
                {
                    Initialize();
                }

                /// <summary>
                /// Recomputes capabilities and the glyph sets from the stored glyph, cursor and
                /// point. Size beats move when both are reported. Refresh calls it after the
                /// selection changes, so newly selected siblings join the gesture.
                /// </summary>
                private void Initialize()
                {
                    trackingMove = false;
                    trackingSize = false;
                    capabilities = SizeMoveCapabilities.None;
                    targetEffects = DragDropEffects.None;
                    selectedGlyphs = new GlyphCollection();
                    constraintService = this.adornerWindow.BehaviorService.DesignSurfaceConstraintsService;
                    if (containerGlyph == null)
                        capabilities = SizeMoveCapabilities.None;
                    else
                        capabilities = containerGlyph.Behavior.GetSizeMoveCapabilities(containerGlyph, point, cursor);
                    trackingMove = (capabilities & SizeMoveCapabilities.CanMove) != 0
                                   && (capabilities & SizeMoveCapabilities.CanSize) == 0;

                    trackingSize = (capabilities & SizeMoveCapabilities.CanSize) != 0;
                    if (trackingMove || trackingSize)
                    {
                        Size dragSize;
                        if (trackingSize)
                        {
                            dragSize = SystemInformation.DragSize;
                        }
                        else
                        {
                            // Moves need a larger start box than sizes. With a 3-pixel frame, a
                            // press at (100,100) gives a 6x6 box at (97,97).
                            dragSize = new Size(ControlBodyGlyph.SelectionFrameSize.Width * 2,
                                ControlBodyGlyph.SelectionFrameSize.Height * 2);
                        }

                        dragBoxFromMouseDown =
                            new Rectangle(new Point(point.X - dragSize.Width / 2, point.Y - dragSize.Height / 2),
                                dragSize);

                        RememberSelectedGlyphs(containerGlyph, this.adornerWindow.BehaviorService._defaultAdorner);
                        RememberSkipGlyphs(containerGlyph);
                    }
                    else
                    {
                        dragBoxFromMouseDown = Rectangle.Empty;
                    }

                    // With no glyphs collected, neither a move nor a size can run.
                    if (SelectedGlyphs.Count == 0)
                    {
                        trackingMove = false;
                        trackingSize = false;
                    }
                }

                private GlyphCollection SelectedGlyphs => selectedGlyphs;

                private GlyphCollection SkipGlyphs => skipGlyphs;

                public Cursor Cursor => cursor;

                public bool TrackingSize => trackingSize;

                public bool TrackingMove => trackingMove;

                /// <summary>
                /// Without move or size the box is empty, and Rectangle.Empty contains no point.
                /// Any move then returns true, so capture starts and later moves are forwarded to
                /// the container glyph.
                /// </summary>
                public bool Track(Point pt)
                {
                    if (SelectedGlyphs == null || SelectedGlyphs.Count == 0)
                    {
                        if (containerGlyph == null)
                            return false;
                    }

                    return !dragBoxFromMouseDown.Contains(pt);
                }

                /// <summary>
                /// Begins the drag or the size capture. It still returns true with neither, as long
                /// as a container glyph exists, so capture and forwarding go ahead.
                /// </summary>
                public bool StartTrackingSelectedGlyphs()
                {
                    if (SelectedGlyphs == null || SelectedGlyphs.Count == 0)
                    {
                        if (containerGlyph == null)
                            return false;
                    }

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

                public void OnMouseMoveSelectedGlyphs(MouseEventArgs mea)
                {
                    if (TrackingMove)
                    {
                        DragOverSelectedGlyphs(new Point(mea.X, mea.Y));
                    }
                    else if (TrackingSize)
                    {
                        adornerWindow.Cursor = cursor;
                        ResizeSelectedGlyphs(mea);
                    }
                    else
                    {
                        if (containerGlyph != null && containerGlyph.Behavior != null)
                            containerGlyph.Behavior.OnMouseMove(containerGlyph, mea.Button, new Point(mea.X, mea.Y));
                    }
                }

                /// <summary>
                /// A cancelled gesture passes null. The button for the container's mouse-up then
                /// comes from the current mouse button state.
                /// </summary>
                public void StopTrackingSelectedGlyphs(MouseEventArgs mea)
                {
                    if (TrackingMove)
                    {
                        EndDragSelectedGlyphs(mea);
                    }
                    else if (TrackingSize)
                    {
                        EndSizeSelectedGlyphs(mea);
                    }
                    else
                    {
                        if (containerGlyph != null)
                        {
                            if (containerGlyph.Behavior != null)
                            {
                                MouseButtons button = mea != null ? mea.Button : Control.MouseButtons;
                                containerGlyph.Behavior.OnMouseUp(containerGlyph, button);
                            }
                        }
                    }
                }

                /// <summary>
                /// Only moves react. A drag-over at the current pointer position picks up the
                /// changed key state.
                /// </summary>
                public void GetFeedback()
                {
                    if (TrackingMove)
                    {
                        DragOverSelectedGlyphs(adornerWindow.PointToClient(Control.MousePosition));
                    }
                }

                #region Size

                private void EndSizeSelectedGlyphs(MouseEventArgs mea)
                {
                    if (SelectedGlyphs.Count == 0)
                        return;

                    // The first glyph's designer owns the transaction for the whole set. Nothing
                    // happens if its component is no longer sited.
                    var designer = SelectedGlyphs[0].ComponentDesigner as ReportComponentDesigner;
                    if (designer == null)
                        return;

                    if (designer.Component == null || designer.Component.Site == null)
                        return;

                    // bundle the endingsizes changes in a transaction
                    designer.StartTransaction();

                    try
                    {
                        foreach (Glyph glyph in SelectedGlyphs)
                        {
                            if (glyph == null)
                                continue;
                            if (glyph.Behavior is DefaultControlBehavior controlBehavior)
                            {
                                controlBehavior.OnMouseUp(glyph,
                                    mea != null ? mea.Button : MouseButtons.None);
                                controlBehavior.OnLoseCapture(glyph, EventArgs.Empty);
                            }
                        }

                        // The shared size and move behavior is told capture is lost once, for the
                        // first glyph, after every glyph behavior has finished.
                        constraintService.SizeMoveBehaviour.OnLoseCapture(SelectedGlyphs[0], EventArgs.Empty);
                    }
                    finally
                    {
                        designer.EndTransaction();
                    }
                }

                private void OnMouseSizeCaptureSelectedGlyphs()
                {
                    // The constraint behavior gets the size capture for the first glyph. Then
                    // every glyph with a default control behavior gets the same arguments.
                    SizeMoveEventArgs sizeMoveArgs = new SizeMoveEventArgs(capabilities, point);
                    if (SelectedGlyphs.Count > 0)
                    {
                        constraintService.SizeMoveBehaviour.OnMouseSizeCapture(SelectedGlyphs[0], sizeMoveArgs);
                    }
                    foreach (Glyph glyph in SelectedGlyphs)
                    {
                        if (glyph == null)
                            continue;
                        if (glyph.Behavior is DefaultControlBehavior controlBehavior)
                        {
                            controlBehavior.OnMouseSizeCapture(glyph, sizeMoveArgs);
                        }
                    }
                }

                private void ResizeSelectedGlyphs(MouseEventArgs mea)
                {
                    // Per-glyph resizing happens between Begin and End resize capture, so
                    // constraints apply to the set as a whole. Glyphs whose component lost its
                    // Site are skipped.
                    if (SelectedGlyphs.Count > 0)
                        constraintService.BeginResizeCapture(mea.Button,
                            new Point(mea.X, mea.Y));
                    foreach (Glyph glyph in SelectedGlyphs)
                    {
                        if (glyph == null)
                            continue;
                        if (glyph.Behavior is DefaultControlBehavior controlBehavior &&
                            glyph.Component != null && glyph.Component.Site != null)
                        {
                            controlBehavior.OnMouseMove(glyph, mea.Button,
                                new Point(mea.X, mea.Y));
                        }
                    }

                    if (SelectedGlyphs.Count > 0)
                    {
                        constraintService.EndResizeCapture(mea.Button,
                            new Point(mea.X, mea.Y));
                    }
                }

                #endregion Size

                #region Drag

                /// <summary>
                /// A drag needs the first selected glyph's designer to have a parent with a control
                /// glyph and a behavior. That parent glyph becomes the initial drop target. It
                /// receives drag-enter with a data object wrapping the selected glyphs, and the
                /// effect it chooses is kept.
                /// </summary>
                private void BeginDragSelectedGlyphs()
                {
                    targetEffects = DragDropEffects.None;
                    if (SelectedGlyphs.Count == 0)
                        return;

                    ReportComponentDesigner designer = SelectedGlyphs[0].ComponentDesigner as ReportComponentDesigner;
                    if (designer?.Parent?.ControlGlyph == null ||
                        designer.Parent.ControlGlyph.Behavior == null)
                    {
                        return;
                    }

                    foreach (Glyph glyph in SelectedGlyphs)
                    {
                        glyph.Behavior.OnBeginDrag(glyph, EventArgs.Empty);
                    }
                    containerGlyph = designer.Parent.ControlGlyph;

                    DragEventArgs dgEa = GetDragEventArgs(point);
                    constraintService.SizeMoveBehaviour.OnDragEnter(containerGlyph, dgEa);
                    designer.Parent.ControlGlyph.Behavior.OnDragEnter(containerGlyph, dgEa);

                    targetEffects = dgEa.Effect;
                }

                private void DragOverSelectedGlyphs(Point pt)
                {
                    Behavior prevBehavior = containerGlyph == null ? null : containerGlyph.Behavior;
                    Glyph prevGlyph = containerGlyph;
                    // Dragged items are skipped in the hit test, so the target is whatever lies
                    // beneath them. With no valid target, the previous one gets drag-leave and the
                    // cursor shows No.
                    Cursor cursor = adornerWindow.HitTestAdorners(pt, SkipGlyphs, out containerGlyph);
                    containerGlyph = DesignerHelpers.GetDragTargetGlyph(containerGlyph);
                    if (cursor == null || containerGlyph == null || containerGlyph.Behavior == null)
                    {
                        if (prevBehavior != null)
                            prevBehavior.OnDragLeave(prevGlyph, EventArgs.Empty);
                        adornerWindow.Cursor = Cursors.No;
                        return;
                    }

                    if (prevBehavior != containerGlyph.Behavior)
                    {
                        if (prevBehavior != null)
                        {
                            prevBehavior.OnDragLeave(prevGlyph, EventArgs.Empty);
                        }
                        // The enter event uses the press point, while the drag-over below uses the
                        // current point.
                        containerGlyph.Behavior.OnDragEnter(containerGlyph, GetDragEventArgs(point));
                    }

                    DragEventArgs dgEa = GetDragEventArgs(pt);
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(
                        MouseButtons.None, pt);
                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragOver(
                        containerGlyph, dgEa);
                    containerGlyph.Behavior.OnDragOver(containerGlyph, dgEa);
                    targetEffects = dgEa.Effect;

                    if ((targetEffects & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
                    {
                        adornerWindow.Cursor = Cursors.No;
                    }
                    else
                    {
                        containerGlyph.Behavior.OnGiveFeedback(containerGlyph,
                            new GiveFeedbackEventArgs(targetEffects, false));
                    }

                    adornerWindow.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(
                        MouseButtons.None, pt);
                }

                /// <summary>
                /// Every selected glyph gets mouse-up first. When cancelled, the target only gets
                /// drag-leave. A drop happens only if the glyph under the release point is the same
                /// target the last drag-over used; otherwise the previous target gets drag-leave.
                /// </summary>
                private void EndDragSelectedGlyphs(MouseEventArgs mea)
                {
                    if (SelectedGlyphs != null)
                    {
                        foreach (Glyph glyph in SelectedGlyphs)
                        {
                            glyph.Behavior.OnMouseUp(glyph,
                                mea != null ? mea.Button : MouseButtons.None);
                        }
                    }

                    if (mea == null)
                    {
                        if (containerGlyph != null)
                        {
                            if (containerGlyph.Behavior != null)
                            {
                                containerGlyph.Behavior.OnDragLeave(containerGlyph, EventArgs.Empty);
                            }
                        }
                        return;
                    }
                    Glyph oldGlyph = containerGlyph;
                    Behavior prevBehavior = containerGlyph == null ? null : containerGlyph.Behavior;
                    Cursor cursor = adornerWindow.HitTestAdorners(new Point(mea.X, mea.Y), SkipGlyphs, out containerGlyph);
                    containerGlyph = DesignerHelpers.GetDragTargetGlyph(containerGlyph);
                    if (cursor == null
                        || containerGlyph == null
                        || containerGlyph.Behavior == null
                        || containerGlyph != oldGlyph)
                    {
                        if (prevBehavior != null)
                            prevBehavior.OnDragLeave(oldGlyph, EventArgs.Empty);
                        return;
                    }
                    DragEventArgs dgEa = GetDragEventArgs(new Point(mea.X, mea.Y));
                    containerGlyph.Behavior.OnDragDrop(containerGlyph, dgEa);
                }

                private DragEventArgs GetDragEventArgs(Point pt)
                {
                    // The data is the collection of dragged glyphs, not serialized components.
                    // Copy and move are both allowed, and the current key state is included.
                    return new DragEventArgs(new System.Windows.Forms.DataObject(SelectedGlyphs), Behavior.GetKeyState(), pt.X, pt.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                }

                #endregion Drag

                #region CollectGlyphs

                /// <summary>
                /// A container glyph that is not a body glyph is tracked alone. For a body glyph,
                /// every selected body glyph sharing its parent designer is collected, so only
                /// siblings move together.
                /// </summary>
                private void RememberSelectedGlyphs(Glyph containerGlyph, Adorner adorner)
                {
                    if (adorner == null)
                        return;

                    if (containerGlyph == null)
                        return;

                    if (!(containerGlyph is ControlBodyGlyph currentBody))
                    {
                        selectedGlyphs.Add(containerGlyph);
                        return;
                    }

                    foreach (Glyph item in adorner.Glyphs) //Select items
                    {
                        if (item is ControlBodyGlyph body)
                        {
                            ReportComponentDesigner designer = body.ComponentDesigner as ReportComponentDesigner;
                            ReportComponentDesigner parentDesigner = designer;
                            if (parentDesigner != null && parentDesigner.IsComponentSelected
                                && currentBody.ComponentDesigner != null
                                && currentBody.ComponentDesigner.Parent == body.ComponentDesigner.Parent)
                                selectedGlyphs.Add(body);
                        }
                    }
                }

                /// <summary>
                /// Skips the dragged glyphs, plus the first fixed-size glyph of the pressed
                /// component, so neither can become the drop target.
                /// </summary>
                private void RememberSkipGlyphs(Glyph glyph)
                {
                    skipGlyphs = new GlyphCollection();
                    skipGlyphs.AddRange(SelectedGlyphs);
                    if (glyph == null)
                        return;
                    var ctlGlyph = glyph as ControlBodyGlyph;
                    if (ctlGlyph == null)
                        return;
                    foreach (Adorner adorner in adornerWindow.BehaviorService.Adorners)
                    {
                        foreach (Glyph g in adorner.Glyphs)
                        {
                            if (g is FixedSizeGlyph && g.Component == ctlGlyph.Component)
                            {
                                skipGlyphs.Add(g);
                                return;
                            }

                        }
                    }
                }

                #endregion CollectGlyphs
            }

            #endregion TrackingInfo
        }

        #endregion Class AdornerWindow
        
        /// <summary>
        /// Lets the owner resync the overlay after layout changes that do not raise its SizeChanged
        /// event.
        /// </summary>
        internal void AdjustAdornerWindowBounds() => _adornerWindow.AdjustBounds();

    }

}
