/*
 * Turns mouse moves, resizes and drag-and-drop over the report design surface into snapped
 * movement. Initialize must run first: it fetches the selection, designer-host and conversion
 * services and builds the nested MoveResizeBehavior, which keeps a reference back to this service.
 * When a move starts, that behavior picks a grid, line, grid-and-line or no-op constraint from the
 * report designer's snap settings. It converts each pixel delta to design twips, passes it through
 * the constraint, and writes the constrained delta and the line-snap flag back here. The Begin
 * capture methods switch the behavior's options and clear decorations, and the End methods paint
 * the constraint's decoration for the last constrained delta.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using IServiceProvider = System.IServiceProvider;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal sealed class SurfaceMoveService : BehaviorServiceBase
{
    private MoveResizeBehavior _sizeMoveBehaviour;

    public SurfaceMoveService()
    {

    }

    public void Initialize(IServiceProvider serviceProvider)
    {
        // The behavior's constructor reads DesignerHost, so every service has to be assigned
        // before the behavior is created below.
        if (serviceProvider == null)
        {
            throw new ArgumentNullException("serviceProvider");
        }

        ServiceProvider = serviceProvider;
        SelectionService =
            DesignerUtilities.GetService<System.ComponentModel.Design.ISelectionService>(ServiceProvider, "SelectionService");
        DesignerHost =
            DesignerUtilities.GetService<System.ComponentModel.Design.IDesignerHost>(ServiceProvider, "IDesignerHost");
        ConversionService = DesignerUtilities.GetService<ConversionService>(ServiceProvider, "ConversionService");
        _sizeMoveBehaviour = new MoveResizeBehavior(this);
        // Copy is the starting mode. Begin capture calls overwrite it later.
        _sizeMoveBehaviour.Options = MoveControlsOptions.Copy;
    }

    internal Adorner Adorner { get; set; }
    private IServiceProvider ServiceProvider { get; set; }
    private System.ComponentModel.Design.ISelectionService SelectionService { get; set; }
    private System.ComponentModel.Design.IDesignerHost DesignerHost { get; set; }
    private ConversionService ConversionService { get; set; }
    /// <summary>
    /// Set by the behavior after each constrained move or drag-over step.
    /// </summary>
    public bool IsSnappingToLine { get; private set; }
    /// <summary>
    /// Looked up through the service provider on every access rather than cached.
    /// </summary>
    private DecorationManager DecorationLayer { get { return DesignerUtilities.GetService<DecorationManager>(ServiceProvider, "DecorationLayer"); } }
    public Behavior SizeMoveBehaviour { get { return _sizeMoveBehaviour; } }
    /// <summary>
    /// Last delta in design twips after the active constraint was applied. The End capture methods
    /// paint decorations for it.
    /// </summary>
    public SizeF ConstrainedDelta { get; private set; }
    public SnapResult MoveResult { get; set; }
    #region BeginResizeCapture/EndResizeCapture

    /// <summary>
    /// Decorations are cleared only when the tracked size changed at this location. A mouse move is
    /// then replayed with a null glyph, so the resize is constrained right away under Resize
    /// options.
    /// </summary>
    public void BeginResizeCapture(MouseButtons button, Point mouseLocation)
    {
        if (_sizeMoveBehaviour.TrackSizeChanged(mouseLocation))
        {
            DecorationLayer.Clear();
        }

        _sizeMoveBehaviour.Options = MoveControlsOptions.Resize;
        _sizeMoveBehaviour.OnMouseMove(null, button, mouseLocation);
    }

    public void EndResizeCapture(MouseButtons button, Point mouseLocation)
    {
        // Passes None, so neither copy nor no-snap behavior applies to the final resize
        // decoration.
        if (_sizeMoveBehaviour.SurfaceConstraints != null)
        {
            _sizeMoveBehaviour.SurfaceConstraints.PaintDecoration(ConstrainedDelta, MoveControlsOptions.None);
        }
    }

    #endregion

    #region BeginMoveCapture/EndMoveCapture

    public void BeginMoveCapture(MouseButtons button, Point mouseLocation)
    {
        // Restores Copy mode after a resize may have left the behavior in Resize mode.
        DecorationLayer.Clear();
        _sizeMoveBehaviour.Options = MoveControlsOptions.Copy;
    }

    public void EndMoveCapture(MouseButtons button, Point mouseLocation)
    {
        if (_sizeMoveBehaviour.SurfaceConstraints != null)
        {
            _sizeMoveBehaviour.SurfaceConstraints.PaintDecoration(
                ConstrainedDelta, GetMoveControlsOptions());
        }
    }

    /// <summary>
    /// Reads the live modifier keys. Ctrl adds Copy and Alt adds NoSnap, so Ctrl+Alt gives
    /// Copy|NoSnap and no modifier gives None. OnMouseMove uses the stored Options instead; this
    /// method serves the end of a move and drag-over.
    /// </summary>
    private static MoveControlsOptions GetMoveControlsOptions()
    {
        MoveControlsOptions options = MoveControlsOptions.None;

        if ((Control.ModifierKeys & Keys.Control) > 0)
        {
            options |= MoveControlsOptions.Copy;
        }

        if ((Control.ModifierKeys & Keys.Alt) > 0)
        {
            options |= MoveControlsOptions.NoSnap;
        }

        return options;
    }

    #endregion

    /// <summary>
    /// Stands for an item dragged onto the surface as a rectangle in twips, so constraints can snap
    /// it like a control already placed. Only the setter of Bounds is visible outside the class.
    /// </summary>
    internal sealed class DragSnapPoint : ControlView
    {
        public ReportComponentDesigner ContainerDesigner { get; set; }

        /// <summary>
        /// The hit-test argument is ignored, so the moving points are the same set as the fixed
        /// points.
        /// </summary>
        public IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints hitTestPoints)
        {
            return Glyph.GetFixedPoints(Bounds);
        }

        public IEnumerable<SnapPoint2> GetFixedPoints()
        {
            return Glyph.GetFixedPoints(Bounds);
        }

        public PointF GetMovingPoint(HitTestPoints hitTestPoints)
        {
            return Bounds.Location;
        }

        internal RectangleF Bounds { private get; set; }
    }

    /// <summary>
    /// Handles mouse and drag events for moving and resizing glyphs. Each event goes first to the
    /// optional auto scroller and then to the current constraint.
    /// </summary>
    internal sealed class MoveResizeBehavior : DefaultControlBehavior
    {
        private enum ConstraintType
        {
            Grid,
            Line,
            GridLine
        }

        private readonly SurfaceMoveService _designSurfaceConstraintsService;
        private readonly DragSnapPoint _dragSnapPoint = new DragSnapPoint();
        private readonly AutoScrollBehavior _autoScroller;
        /// <summary>
        /// Pixel offset collected from auto-scrolling while a move is in progress. It is added to
        /// each pointer delta so the item keeps up with the scrolled view. It is reset on mouse
        /// down and on drag enter.
        /// </summary>
        private Size _moveDelta;

        public MoveResizeBehavior(SurfaceMoveService designSurfaceConstraintsService)
        {
            var designerHost = designSurfaceConstraintsService.DesignerHost;
            // An auto scroller exists only under a ReportDefinitionDesigner root. Otherwise it
            // stays null and every handler skips it.
            if (designerHost != null && designerHost.RootComponent != null)
            {
                var rootDesigner = designerHost.GetDesigner(designerHost.RootComponent) as System.ComponentModel.Design.IRootDesigner;
                if (rootDesigner is ReportDefinitionDesigner)
                {
                    _autoScroller = new AutoScrollBehavior(rootDesigner as ReportDefinitionDesigner, OnAutoScroll);
                }
            }
            _designSurfaceConstraintsService = designSurfaceConstraintsService;
            this.SurfaceConstraints = NoConstraints.Instance;
        }

        private void OnAutoScroll(Size delta)
        {
            _moveDelta += delta;
        }

        /// <summary>
        /// Only non-null values are assigned in this class. It starts and is reset as
        /// NoConstraints.Instance.
        /// </summary>
        public ConstraintBase SurfaceConstraints { get; private set; }
        private bool DragFromToolBox { get; set; }
        internal MoveControlsOptions Options { get; set; }

        internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs captureEvent)
        {
            if (_autoScroller != null)
            {
                _autoScroller.OnMouseSizeCapture(glyph, captureEvent);
            }
            // The tracking info captured here is what OnMouseMove later reads for size changes.
            TrackingInfo = new MouseTrackingInfo(glyph, captureEvent);
        }

        public override void OnLoseCapture(Glyph glyph, EventArgs eventArgs)
        {
            if (_autoScroller != null)
            {
                _autoScroller.OnLoseCapture(glyph, eventArgs);
            }
            // Losing mouse capture ends the move exactly as a mouse-up does.
            EndMove();
        }

        public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
        {
            // The auto scroller gets the first chance at the press. If it handles the press, no
            // move starts.
            if (_autoScroller != null && _autoScroller.OnMouseDown(glyph, button, mouseLoc))
            {
                return true;
            }

            if (button != MouseButtons.Left)
            {
                return false;
            }

            // Only a left press on a control body or fixed-size glyph starts a move.
            if (!(glyph is ControlBodyGlyph) && !(glyph is FixedSizeGlyph))
            {
                return false;
            }

            // Scroll offset and toolbox state from an earlier gesture are dropped before new
            // constraints are built from the current selection.
            _moveDelta = Size.Empty;
            DragFromToolBox = false;
            SurfaceConstraints = CreateSurfaceConstraints(glyph);

            HitTestPoints hitTest = glyph.GetHitTestPoints(mouseLoc);
            // A press on no handle or on the border counts as a move when the glyph shows the
            // size-all cursor there.
            if (hitTest == HitTestPoints.None || hitTest == HitTestPoints.HitBorder)
            {
                if (glyph.GetHitTest(mouseLoc) == Cursors.SizeAll)
                {
                    hitTest = HitTestPoints.HitMove;
                }
            }

            // A body glyph moves the whole selection, primary first. Any other glyph moves alone.
            Glyph[] activeGlyphs = glyph is ControlBodyGlyph ? GetSelectedGlyphs().ToArray() : new[] { glyph };

            SurfaceConstraints.BeginMove(activeGlyphs, hitTest);

            return true;
        }

        public override bool OnMouseUp(Glyph glyph, MouseButtons button)
        {
            if (_autoScroller != null && _autoScroller.OnMouseUp(glyph, button))
            {
                return true;
            }
            // Returns true even when the move had nothing to end.
            EndMove();

            return true;
        }

        public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLocation)
        {
            // Auto-scrolling is bypassed while the primary selection is a GridRowColumn.
            if (!((_designSurfaceConstraintsService.SelectionService.PrimarySelection as ReportItemCustomTypeDescriptor) is GridRowColumn) && _autoScroller != null && _autoScroller.OnMouseMove(glyph, button, mouseLocation))
            {
                return true;
            }

            // Only a changed pointer location under size tracking is processed. Otherwise the
            // event is still reported as handled.
            if (TrackingInfo.TrackSize && TrackingInfo.LastLocation != mouseLocation)
            {
                if (SurfaceConstraints == null)
                {
                    return false;
                }

                Size sizeDelta = new Size(
                    TrackingInfo.GetHorizontalSizeChange(mouseLocation),
                    TrackingInfo.GetVerticalSizeChange(mouseLocation));

                // For example, 8 px of pointer movement plus 2 px of auto-scroll gives 10 px. That
                // total is converted to twips and constrained with the stored Options.
                sizeDelta += _moveDelta;

                SizeF designSizeDelta = _designSurfaceConstraintsService.ConversionService.ToDesignTwips(sizeDelta);
                SizeF moveDelta = SurfaceConstraints.MoveControls(designSizeDelta, Options);
                _designSurfaceConstraintsService.ConstrainedDelta = moveDelta;

                // A grid-line constraint reports whether it snapped to a line. Every other
                // constraint counts as not snapping here.
                var gridLeaningConstraints = this.SurfaceConstraints as GridLineConstraints;
                if (gridLeaningConstraints != null)
                {
                    _designSurfaceConstraintsService.IsSnappingToLine = gridLeaningConstraints.IsSnappingToLine;
                }
                else
                {
                    _designSurfaceConstraintsService.IsSnappingToLine = false;
                }

                TrackingInfo.LastLocation = mouseLocation;
                return true;
            }

            return true;
        }

        public override void OnDragEnter(Glyph glyph, DragEventArgs dragEventArgs)
        {
            if (_autoScroller != null)
            {
                _autoScroller.OnDragEnter(glyph, dragEventArgs);
            }
            // The drop point becomes the tracking origin for later drag-over deltas.
            _moveDelta = Size.Empty;

            TrackingInfo = new MouseTrackingInfo(new Point(dragEventArgs.X, dragEventArgs.Y));

            DragDropInfo info =
                new DragDropInfo(this, glyph, dragEventArgs, false);

            // Constraints are set up only when the data carries a navigator but no glyphs, and the
            // target container has a designer. Data that is not a report item leaves the existing
            // constraints in place.
            if (info.DataObjectNavigator != null
                && info.Glyphs == null
                && info.ContainerGlyph != null
                && info.ContainerGlyph.ComponentDesigner != null)
            {
                if (info.DataObjectNavigator.ObjectCategory !=
                    GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator.Category.ReportItem)
                {
                    DragFromToolBox = false;
                    return;
                }

                DragFromToolBox = true;
                // Selection is ignored, because the dragged item is not selected yet; the drag
                // snap point is what moves.
                SurfaceConstraints = CreateSurfaceConstraints(glyph, false);
                SurfaceConstraints.BeginMove(new ControlView[] { _dragSnapPoint }, HitTestPoints.HitMove);
            }
            else
            {
                DragFromToolBox = false;
            }
        }

        public override void OnDragDrop(Glyph glyph, DragEventArgs e)
        {
            if (_autoScroller != null)
            {
                _autoScroller.OnDragDrop(glyph, e);
            }
            // Decorations and constraints are dropped, but tracking info is not reset here as it
            // is in EndMove.
            _designSurfaceConstraintsService.DecorationLayer.Clear();
            SurfaceConstraints = NoConstraints.Instance;
        }

        public override void OnDragOver(Glyph glyph, DragEventArgs e)
        {
            if (_autoScroller != null)
            {
                _autoScroller.OnDragOver(glyph, e);
            }

            Point mouseLocation = new Point(e.X, e.Y);
            // By default the delta is measured from the origin recorded on drag enter.
            Size sizeDelta = new Size(
                mouseLocation.X - TrackingInfo.Point.X, mouseLocation.Y - TrackingInfo.Point.Y);

            if (TrackingInfo.TrackMove && TrackingInfo.LastLocation != mouseLocation)
            {
                // For toolbox drags or PageReportItem data, the delta is measured from the glyph's
                // location instead. Constraints are rebuilt on every step around the drag snap
                // point.
                if (DragFromToolBox || e.Data.GetDataPresent(typeof(PageReportItem)))
                {
                    sizeDelta = new Size(
                        mouseLocation.X - glyph.Bounds.Location.X, mouseLocation.Y - glyph.Bounds.Location.Y);

                    EnsureSurfaceConstraints(mouseLocation, glyph);

                    ReportComponentDesigner containerDesigner =
                        glyph.ComponentDesigner as ReportComponentDesigner;

                    // Without a container designer, the snap rectangle sits at the origin with an
                    // empty size.
                    SizeF surfaceOffset = containerDesigner == null
                                                 ? SizeF.Empty
                                                 : containerDesigner.GetReportOffsetForChild(null);

                    DesignSize itemSize = containerDesigner != null
                                                 ? GetPreferableSize(GetDragItemType(e), containerDesigner)
                                                 : new DesignSize();

                    _dragSnapPoint.ContainerDesigner = containerDesigner;
                    _dragSnapPoint.Bounds =
                        new RectangleF(new PointF(surfaceOffset.Width, surfaceOffset.Height),
                                       new SizeF(itemSize.Width.ToTwips(), itemSize.Height.ToTwips()));
                }

                sizeDelta += _moveDelta;

                SizeF designSizeDelta = _designSurfaceConstraintsService.ConversionService.ToDesignTwips(sizeDelta);
                // Uses the live modifier keys, so Ctrl and Alt can change mid-drag.
                SizeF moveDelta = SurfaceConstraints.MoveControls(designSizeDelta, SurfaceMoveService.GetMoveControlsOptions());
                _designSurfaceConstraintsService.ConstrainedDelta = moveDelta;

                var gridLeaningConstraints = this.SurfaceConstraints as GridLineConstraints;
                if (gridLeaningConstraints != null)
                {
                    _designSurfaceConstraintsService.IsSnappingToLine = gridLeaningConstraints.IsSnappingToLine;
                }
                else if (this.SurfaceConstraints is ControlMoveSnapper)
                {
                    _designSurfaceConstraintsService.IsSnappingToLine = true;
                }
                else
                {
                    _designSurfaceConstraintsService.IsSnappingToLine = false;
                }
            }
        }

        public override void OnDragLeave(Glyph glyph, EventArgs eventArgs)
        {
            if (_autoScroller != null)
            {
                _autoScroller.OnDragLeave(glyph, eventArgs);
            }
            base.OnDragLeave(glyph, eventArgs);
        }

        private void EndMove()
        {
            // The constraint finishes its move, then constraints and tracking return to their idle
            // state ready for the next gesture.
            _designSurfaceConstraintsService.DecorationLayer.Clear();

            if (SurfaceConstraints != null)
            {
                SurfaceConstraints.EndMove();
            }

            SurfaceConstraints = NoConstraints.Instance;
            TrackingInfo = new MouseTrackingInfo();
        }

        private void EnsureSurfaceConstraints(Point location, Glyph glyph)
        {
            if (!(glyph.Component is ReportItem))
            {
                SurfaceConstraints = NoConstraints.Instance;
            }

            // The tracking origin moves to the current location before the constraint is rebuilt
            // without consulting the selection.
            TrackingInfo = new MouseTrackingInfo(location);

            SurfaceConstraints = CreateSurfaceConstraints(glyph, false);
            SurfaceConstraints.BeginMove(new ControlView[] { _dragSnapPoint }, HitTestPoints.HitMove);
        }

        private Type GetDragItemType(DragEventArgs dragEventArgs)
        {
            // The dragged object's type decides the preferred size used for the snap rectangle.
            return DesignerUtilities.GetService<DataObjectService>(_designSurfaceConstraintsService.ServiceProvider, "IDataObjectService").GetDataObjectNavigator(dragEventArgs.Data).ObjectType;
        }

        private List<Glyph> GetSelectedGlyphs()
        {
            // Returns an empty list unless the primary selection is a ReportItem. Otherwise it
            // collects glyphs for the selected ReportComponents and puts the primary first; for
            // example, [A, B(primary), C] becomes [B, A, C].
            ICollection selected = _designSurfaceConstraintsService.SelectionService.GetSelectedComponents();
            var selectedGlyphs = new List<Glyph>(selected.Count);

            Glyph primarySelectionGlyph = GetPrimarySelectionGlyph();

            if (primarySelectionGlyph == null)
            {
                return new List<Glyph>(0);
            }

            selected.Cast<object>().ForEach(o =>
            {
                if (o is ReportComponent)
                {
                    selectedGlyphs.Add(DesignerUtilities.GetGlyph((ReportComponent)o));
                }
            });

            selectedGlyphs.Remove(primarySelectionGlyph);
            selectedGlyphs.Insert(0, primarySelectionGlyph);

            return selectedGlyphs;
        }

        private Glyph GetPrimarySelectionGlyph()
        {
            var primarySelection = _designSurfaceConstraintsService.SelectionService.PrimarySelection as ReportItem;
            return primarySelection != null ? DesignerUtilities.GetGlyph(primarySelection) : null;
        }

        private ConstraintBase CreateSurfaceConstraints(Glyph glyph)
        {
            return CreateSurfaceConstraints(glyph, true);
        }

        /// <summary>
        /// Checks run in order: missing glyph or component, fixed-page glyph, empty selection (only
        /// when useSelection is true), a root that is not a PageReport, and a missing
        /// ReportDesigner each give no constraints. After that, snap-to-grid plus snap-to-lines
        /// gives GridLine, grid alone gives Grid, lines alone gives Line, and neither gives none.
        /// </summary>
        private ConstraintBase CreateSurfaceConstraints(Glyph glyph, bool useSelection)
        {
            if (glyph == null || glyph.Component == null)
            {
                return NoConstraints.Instance;
            }

            if (glyph is FixedPageDesigner.FixedPageGlyph)
            {
                return NoConstraints.Instance;
            }

            if (useSelection && GetSelectedGlyphs().Count == 0)
            {
                return NoConstraints.Instance;
            }

            ReportDesigner designer;
            PageReport report;

            if ((report = _designSurfaceConstraintsService.DesignerHost.RootComponent as PageReport) == null)
            {
                return NoConstraints.Instance;
            }

            if ((designer = _designSurfaceConstraintsService.DesignerHost.GetDesigner(report.Report) as ReportDesigner) == null)
            {
                return NoConstraints.Instance;
            }

            if (designer.SnapToGrid && designer.SnapToLines)
            {
                return CreateSurfaceConstraints(glyph, ConstraintType.GridLine);
            }

            if (designer.SnapToGrid)
            {
                return CreateSurfaceConstraints(glyph, ConstraintType.Grid);
            }

            if (designer.SnapToLines)
            {
                return CreateSurfaceConstraints(glyph, ConstraintType.Line);
            }

            return NoConstraints.Instance;
        }

        /// <summary>
        /// Page glyphs, bodies and page headers or footers get constraints directly. A report item
        /// needs both a container designer (from its parent, or else the designer's parent) and a
        /// container glyph. Anything else gets no constraints.
        /// </summary>
        private ConstraintBase CreateSurfaceConstraints(Glyph glyph, ConstraintType constraintType)
        {
            if (glyph is FixedPageDesigner.PageGlyph)
            {
                return CreateConstraints(glyph, constraintType);
            }

            if (glyph.Component is Body || glyph.Component is PageHeaderFooter)
            {
                return CreateConstraints(glyph, constraintType);
            }

            ReportItem reportItem;
            if ((reportItem = glyph.Component as ReportItem) == null)
            {
                return NoConstraints.Instance;
            }

            ReportComponentDesigner containerDesigner =
                (_designSurfaceConstraintsService.DesignerHost.GetDesigner(reportItem.Parent)
                    as ReportComponentDesigner) ??
                glyph.ComponentDesigner.Parent as ReportComponentDesigner;

            if (containerDesigner == null)
            {
                return NoConstraints.Instance;
            }

            Glyph containerGlyph = DesignerUtilities.GetContainerGlyph(glyph, containerDesigner);
            if (containerGlyph == null)
            {
                return NoConstraints.Instance;
            }

            return CreateConstraints(glyph, constraintType);
        }

        /// <summary>
        /// A body or page header/footer acts as its own container. Grid constraints need only the
        /// site, while line and grid-line constraints snap within the container glyph.
        /// </summary>
        private ConstraintBase CreateConstraints(Glyph glyph, ConstraintType constraintType)
        {
            ISite site = glyph.Component.Site;

            Glyph containerGlyph;
            if (glyph.Component is Body || glyph.Component is PageHeaderFooter)
            {
                containerGlyph = glyph;
            }
            else
            {
                ReportComponentDesigner containerDesigner = null;
                ReportItem reportItem = glyph.Component as ReportItem;
                if (reportItem != null)
                {
                    containerDesigner =
                        _designSurfaceConstraintsService.DesignerHost.GetDesigner(reportItem.Parent)
                            as ReportComponentDesigner;
                }

                containerDesigner = containerDesigner ?? glyph.ComponentDesigner.Parent as ReportComponentDesigner;

                containerGlyph = DesignerUtilities.GetContainerGlyph(glyph, containerDesigner);
            }

            switch (constraintType)
            {
                case ConstraintType.Grid:
                    return new GridConstraints(site);
                case ConstraintType.Line:
                    return new ControlMoveSnapper(containerGlyph);
                case ConstraintType.GridLine:
                    return new GridLineConstraints(containerGlyph, site);
                default:
                    return NoConstraints.Instance;
            }
        }

        /// <summary>
        /// Lets the service ask whether the size being tracked changes at this location before it
        /// clears decorations.
        /// </summary>
        public bool TrackSizeChanged(Point mouseLocation)
        {
            return TrackingInfo.TrackSizeChanged(mouseLocation);
        }
    }
}
