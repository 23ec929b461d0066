/*
 * Adds snapping to moving, resizing and dragging report items on the design surface. Initialize
 * resolves the host services and builds one MoveResizeBehavior, which handles glyph mouse and drag
 * events. It picks a grid, line, combined or null SnapSurface from the report designer's
 * SnapToGrid and SnapToLines flags, converts pixel deltas to design twips and writes the snapped
 * delta and line-snapping flag back to the outer service. The Begin and End capture methods set
 * the behavior's options and repaint snap decorations around a gesture. An optional
 * AutoScrollBehavior sees each event first, and its scroll offsets are added to movement deltas.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using Glyph=GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph;
using IServiceProvider=System.IServiceProvider;
using PageReport=GrapeCity.ActiveReports.PageReport;
using Point=System.Drawing.Point;
using Type=System.Type;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignSurfaceConstraints : DesignSurfaceConstraintsService
    {
    	
        public DesignSurfaceConstraints()
        {
        }
        /// <summary>
        /// Must run before any other member is used. DesignerHost is assigned before
        /// MoveResizeBehavior is built because its constructor reads the host to decide whether to
        /// create the auto-scroller.
        /// </summary>
        public void Initialize(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            ServiceProvider = serviceProvider;
            SelectionService = ReportDesignHelpers.GetService<ISelectionService>(ServiceProvider, "SelectionService");
            this.DesignerHost = ReportDesignHelpers.GetService<IDesignerHost>(ServiceProvider, "IDesignerHost");
            ConversionService = ReportDesignHelpers.GetService<ConversionService>(ServiceProvider, "ConversionService");
            _sizeMoveBehaviour = new MoveResizeBehavior(this);
            
            // Options is read only by OnMouseMove. Drag-over steps use the live modifier keys
            // instead, and the Begin capture methods switch Options per gesture.
            this._sizeMoveBehaviour.Options = MoveControlsOptions.Copy;
        }

        internal Adorner Adorner { get; set; }

        private IServiceProvider ServiceProvider { get; set; }

        private ISelectionService SelectionService { get; set; }

        private IDesignerHost DesignerHost { get; set; }

        private ConversionService ConversionService { get; set; }

        /// <summary>
        /// Set by the behavior after each constrained step. It takes the CompositeSnapSurface's own
        /// flag, is true for a line-only SnapController during drag-over, and is false otherwise.
        /// </summary>
        public bool IsSnappingToLine
        {
            get;
            private set;
        }

        /// <summary>
        /// Resolved from the service provider on every access rather than cached.
        /// </summary>
        private DecorationManager DecorationLayer => ReportDesignHelpers.GetService<DecorationManager>(ServiceProvider, "DecorationLayer");

        #region ISizeMoveBehaviorService コピー

        private MoveResizeBehavior _sizeMoveBehaviour;

        public Behavior SizeMoveBehaviour => _sizeMoveBehaviour;

        /// <summary>
        /// The last snapped delta in design twips. The behavior writes it on each tracked mouse or
        /// drag step, and the End capture methods paint it.
        /// </summary>
        public SizeF ConstrainedDelta { get; private set; }

        public SnapResult2 MoveResult { get; set; }

        /// <summary>
        /// Clears decorations only when the tracked size has changed. It then switches to Resize
        /// and replays the location through OnMouseMove with no glyph, so the resize delta is
        /// constrained and ConstrainedDelta is updated at once.
        /// </summary>
        public void BeginResizeCapture(MouseButtons button, Point captureMouseLocation)
        {
            if(this._sizeMoveBehaviour.TrackSizeChanged(captureMouseLocation)) this.DecorationLayer.Clear();
            this._sizeMoveBehaviour.Options = MoveControlsOptions.Resize;
            this._sizeMoveBehaviour.OnMouseMove(null, button, captureMouseLocation);
        }

        public void EndResizeCapture(MouseButtons button, Point captureMouseLocation)
        {
            if (this._sizeMoveBehaviour.SurfaceConstraints != null)
            {
                // Painted with no options, so a resize's decoration ignores the Ctrl and Alt keys.
                this._sizeMoveBehaviour.SurfaceConstraints.PaintDecoration(
                    this.ConstrainedDelta, MoveControlsOptions.None);
            }
        }

        public void BeginMoveCapture(MouseButtons button, Point captureMouseLocation)
        {
            // Unlike resize, decorations are cleared unconditionally and no move step runs here;
            // the step comes with the next mouse or drag event.
            this.DecorationLayer.Clear();
            this._sizeMoveBehaviour.Options = MoveControlsOptions.Copy;
        }

        public void EndMoveCapture(MouseButtons button, Point captureMouseLocation)
        {
            if (this._sizeMoveBehaviour.SurfaceConstraints != null)
            {
                this._sizeMoveBehaviour.SurfaceConstraints.PaintDecoration(
                    this.ConstrainedDelta, GetMoveControlsOptions());
            }
        }

        /// <summary>
        /// Reads the keyboard state at call time. Ctrl adds Copy and Alt adds NoSnap, so both
        /// together give Copy|NoSnap and neither gives None.
        /// </summary>
        private static MoveControlsOptions GetMoveControlsOptions()
        {
            var moveControlsOptions = MoveControlsOptions.None;
            if ((Control.ModifierKeys & Keys.Control) > 0)
                moveControlsOptions |= MoveControlsOptions.Copy;
            if ((Control.ModifierKeys & Keys.Alt) > 0)
                moveControlsOptions |= MoveControlsOptions.NoSnap;
            return moveControlsOptions;
        }
        #endregion

        /// <summary>
        /// Represents an item dragged in from outside the surface, giving the snap surface
        /// something to move. OnDragOver sets its Bounds from the target container's offset and the
        /// item's preferred size.
        /// </summary>
        internal sealed class DragSnapPoint : ControlView
        {
            public ReportComponentDesigner ContainerDesigner { get; set; }

            /// <summary>
            /// Returns the same points as GetFixedPoints for any edge, since this view is only ever
            /// begun with HitMove.
            /// </summary>
            public IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints resizingEdge)
            {
                return Glyph.GetFixedPoints(Bounds);
            }

            public IEnumerable<SnapPoint2> GetFixedPoints()
            {
                return Glyph.GetFixedPoints(Bounds);
            }

            public PointF GetMovingPoint(HitTestPoints resizingEdge)
            {
                return Bounds.Location;
            }

            /// <summary>
            /// Only this class's point methods read it; OnDragOver writes it.
            /// </summary>
            internal RectangleF Bounds { private get; set; }
        }

        internal sealed class MoveResizeBehavior : DefaultControlBehavior
        {
            private readonly DesignSurfaceConstraints _designSurfaceConstraintsService;

            /// <summary>
            /// Created only when the root designer is a ReportDefinitionDesigner; otherwise it is
            /// null and every handler skips it. When present, it gets each event first and, in the
            /// mouse handlers, may consume it.
            /// </summary>
            private readonly AutoScrollBehavior _autoScroller;

            /// <summary>
            /// Scroll offset in pixels gathered from OnAutoScroll during one gesture. It is added
            /// to every movement delta so items follow content that scrolls under the pointer, and
            /// it is reset on mouse down and drag enter. Example: 10 px of pointer movement plus 30
            /// px of scroll gives a 40 px delta.
            /// </summary>
            private Size _moveDelta;

            public SnapSurface SurfaceConstraints { get; private set; }

            private bool DragFromToolBox { get; set; }

            internal MoveControlsOptions Options
            {
                get; set;
            }

            private readonly DragSnapPoint _dragSnapPoint = new DragSnapPoint();

            public MoveResizeBehavior(DesignSurfaceConstraints designSurfaceConstraintsService)
            {
                var host = designSurfaceConstraintsService.DesignerHost;
                if (host != null && host.RootComponent != null)
                {
                    var designer = host.GetDesigner(host.RootComponent) as IRootDesigner;
                    if (designer is ReportDefinitionDesigner)
                    {
                        _autoScroller = new AutoScrollBehavior(designer as ReportDefinitionDesigner, OnAutoScroll);
                    }
                }

                _designSurfaceConstraintsService = designSurfaceConstraintsService;
                // Starts as the null surface so handlers can call it before any gesture has begun.
                SurfaceConstraints = NullSnapSurface.Instance;
            }

            private void OnAutoScroll(Size delta)
            {
                _moveDelta += delta;
            }

            internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs e)
            {
                if(_autoScroller != null)
                {
                    _autoScroller.OnMouseSizeCapture(glyph, e);
                }
                // Records the glyph and starting point that OnMouseMove measures size changes
                // against.
                TrackingInfo = new MouseTrackingInfo(glyph, e);
            }

            public override void OnLoseCapture(Glyph glyph, EventArgs e)
            {
                if (_autoScroller != null)
                {
                    _autoScroller.OnLoseCapture(glyph, e);
                }
                EndMove();
            }

            public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLocation)
            {
                if (_autoScroller != null && _autoScroller.OnMouseDown(glyph, button, mouseLocation))
                {
                    return true;
                }
                if (button != MouseButtons.Left)
                {
                    return false;
                }

                // Only item bodies and fixed-size glyphs start a tracked gesture here; for any
                // other glyph false is returned and the event is not handled.
                if (!(glyph is ControlBodyGlyph) && !(glyph is FixedSizeGlyph))
                {
                    return false;
                }
                _moveDelta = Size.Empty;
                DragFromToolBox = false;
                // Built with the selection check, so when the primary selection is not a
                // ReportItem the null surface is used and nothing snaps.
                SurfaceConstraints = CreateSurfaceConstraints(glyph);

                var resizingEdge = glyph.GetHitTestPoints(mouseLocation);
                // A hit on no handle or on the border counts as a move when the glyph shows the
                // SizeAll cursor there; otherwise the edge passes on as reported.
                if (resizingEdge == HitTestPoints.HitNull || resizingEdge == HitTestPoints.HitBorder)
                {
                    var cursor = glyph.GetHitTest(mouseLocation);
                    if (cursor == Cursors.SizeAll)
                    {
                        resizingEdge = HitTestPoints.HitMove;
                    }                    
                }
                // A body glyph moves the whole selection with the primary item first; a fixed-size
                // glyph moves alone.
                var glyphs = glyph is ControlBodyGlyph ? GetSelectedGlyphs().ToArray() : new[]{glyph};

                SurfaceConstraints.BeginMove(glyphs, resizingEdge);
                return true;
            }

            public override bool OnMouseUp(Glyph glyph, MouseButtons button)
            {
                if (_autoScroller != null && _autoScroller.OnMouseUp(glyph, button))
                {
                    return true;
                }
                // Ends the gesture unless the auto-scroller claimed the release; true is returned
                // either way.
                EndMove();
                return true;
            }

            public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLocation)
            {
                var selectedItem = _designSurfaceConstraintsService.SelectionService.PrimarySelection as ReportItemCustomTypeDescriptor;
                bool isGridRowColumn = selectedItem is GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GridRowColumn;
                //if move the grid items, avoid move the unbound row, and if move the unbound row, avoid move the other items
                if (!isGridRowColumn && _autoScroller != null && _autoScroller.OnMouseMove(glyph, button, mouseLocation))
                {
                    return true;
                }                

                // Acts only while a size track is active and the pointer has actually moved, so
                // repeated events at one location do nothing.
                if (TrackingInfo.TrackSize && TrackingInfo.LastLocation != mouseLocation)
                {
                    if (SurfaceConstraints == null)
                    {
                        return false;
                    }

                    // The size change since capture from TrackingInfo, plus accumulated scroll, is
                    // converted to design twips because the snap surfaces work in twips.
                    var delta = new Size(
                        TrackingInfo.GetHorizontalSizeChange(mouseLocation),
                        TrackingInfo.GetVerticalSizeChange(mouseLocation));
                    delta += _moveDelta;
                    var deltaTwips = _designSurfaceConstraintsService.ConversionService.ToDesignTwips(delta);

                    // The surface returns the delta after grid or line snapping under the current
                    // Options. It is published so the End capture methods can paint it.
                    var constrainedDelta = SurfaceConstraints.MoveControls(deltaTwips, Options);
                    _designSurfaceConstraintsService.ConstrainedDelta = constrainedDelta;

                    var surfaceConstraints = SurfaceConstraints as CompositeSnapSurface;
                    if (surfaceConstraints != null)
                    {
                        _designSurfaceConstraintsService.IsSnappingToLine = surfaceConstraints.IsSnappingToLine;
                    }
                    else
                    {
                        _designSurfaceConstraintsService.IsSnappingToLine = false;
                    }

                    TrackingInfo.LastLocation = mouseLocation;
                    return true;
                }
                // Returns true even when no step ran, so the event counts as handled.
                return true;
            }

            public override void OnDragEnter(Glyph glyph, DragEventArgs e)
            {
                if (_autoScroller != null)
                {
                    _autoScroller.OnDragEnter(glyph, e);
                }
                _moveDelta = Size.Empty;
                // The drag-enter point becomes the reference that OnDragOver measures its default
                // delta against.
                TrackingInfo = new MouseTrackingInfo(new Point(e.X, e.Y));

                var info = new DragDropInfo(this, glyph, e, false);
                // Navigator data with no glyphs of its own, dropped on a container that has a
                // designer, is treated as an item dragged in from outside. Only the ReportItem
                // category gets a snap surface.
                if (info.DataObjectNavigator != null && info.Glyphs == null && info.ContainerGlyph != null && info.ContainerGlyph.ComponentDesigner != null)
                {
                    if (info.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportItem)
                    {
                        //Editor items do come easy because they don't have the resizing option, 
                        //and so we skip the code that creates a SurfaceConstraint on mouse action that enables the snapping behaviour on editor item.
                        DragFromToolBox = false;
                        return;
                    }

                    DragFromToolBox = true;
                    // No selection check is made because the dragged-in item is not selected. The
                    // surface moves _dragSnapPoint as a whole.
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
                _designSurfaceConstraintsService.DecorationLayer.Clear();
                //set surfaceconstrains empty after dragged to avoid get crazy after nested drop and move
                SurfaceConstraints = NullSnapSurface.Instance;

            }



            public override void OnDragOver(Glyph glyph, DragEventArgs e)
            {
                if (_autoScroller != null)
                {
                    _autoScroller.OnDragOver(glyph, e);
                }
                var point = new Point(e.X, e.Y);
                // By default the delta is measured from the drag-enter point.
                var delta = new Size(point.X - TrackingInfo.Point.X, point.Y - TrackingInfo.Point.Y);

                if (TrackingInfo.TrackMove && TrackingInfo.LastLocation != point)
                {
                    // For toolbox drags and ReportItemEntry data, the delta is measured from the
                    // target glyph's origin instead. The surface is rebuilt around the glyph under
                    // the pointer on each step, so it follows whichever container the drag is
                    // over.
                    if (DragFromToolBox || e.Data.GetDataPresent(typeof(ReportItemEntry)))
                    {
                        delta = new Size(
                            point.X - glyph.Bounds.Location.X,
                            point.Y - glyph.Bounds.Location.Y);
                        EnsureSurfaceConstraints(point, glyph);

                        var pointGlyph = (glyph.ComponentDesigner as ReportComponentDesigner);
                        // With no ReportComponentDesigner the offset is zero and the preferred
                        // size is empty, giving a zero-size rectangle at the origin.
                        var pointGlyphOffset = pointGlyph == null ? SizeF.Empty : pointGlyph.GetReportOffsetForChild(null);

                        var preferableSizeInMillimeters = pointGlyph != null ?
                            GetPreferableSize(GetDragItemType(e), pointGlyph) : new DesignSize();

                        _dragSnapPoint.ContainerDesigner = pointGlyph;
                        // Bounds are in twips: the container's report offset gives the location,
                        // and the preferred size is converted from millimeters.
                        _dragSnapPoint.Bounds = new RectangleF(
                            new PointF(pointGlyphOffset.Width, pointGlyphOffset.Height),
                            new SizeF(preferableSizeInMillimeters.Width.ToTwips(), preferableSizeInMillimeters.Height.ToTwips()));
                    }

                    delta += _moveDelta;
                    var deltaTwips = _designSurfaceConstraintsService.ConversionService.ToDesignTwips(delta);

                    // Drag steps take their options from the live Ctrl and Alt keys, not from
                    // Options.
                    var constrainedDelta = SurfaceConstraints.MoveControls(deltaTwips, GetMoveControlsOptions());
                    _designSurfaceConstraintsService.ConstrainedDelta = constrainedDelta;

                    var surfaceConstraints = SurfaceConstraints as CompositeSnapSurface;
                    if (surfaceConstraints != null)
                    {
                        _designSurfaceConstraintsService.IsSnappingToLine = surfaceConstraints.IsSnappingToLine;
                    }
                    else if (SurfaceConstraints is SnapController)
                    {
                        // A line-only surface reports line snapping as on for every drag step.
                        _designSurfaceConstraintsService.IsSnappingToLine = true;
                    }
                    else
                    {
                        _designSurfaceConstraintsService.IsSnappingToLine = false;
                    }
                }
            }

            public override void OnDragLeave(Glyph glyph, EventArgs e)
            {
                if (_autoScroller != null)
                {
                    _autoScroller.OnDragLeave(glyph, e);
                }
                base.OnDragLeave(glyph, e);
            }

            /// <summary>
            /// Clears decorations and lets the current surface finish. It then returns to the null
            /// surface and a fresh tracking state, so no later event continues the old gesture.
            /// </summary>
            private void EndMove()
            {
                _designSurfaceConstraintsService.DecorationLayer.Clear();
                if (SurfaceConstraints != null)
                {
                    SurfaceConstraints.EndMove();
                }
                SurfaceConstraints = NullSnapSurface.Instance;
                TrackingInfo = new MouseTrackingInfo();
            }

            private void EnsureSurfaceConstraints(Point point, Glyph glyph)
            {
                var z = glyph.Component as ReportItem;
                if (z == null)
                {
                    SurfaceConstraints = NullSnapSurface.Instance;
                }
                // Resets the tracking origin to the current point, then builds a new surface
                // around glyph without a selection check.
                TrackingInfo = new MouseTrackingInfo(point);
                SurfaceConstraints = CreateSurfaceConstraints(glyph, false);
                SurfaceConstraints.BeginMove(new ControlView[] { _dragSnapPoint }, HitTestPoints.HitMove);
            }

            private Type GetDragItemType(DragEventArgs e)
            {
                var dataObjectService = ReportDesignHelpers.GetService<DataObjectNavigatorService2>(_designSurfaceConstraintsService.ServiceProvider, "IDataObjectService");
                // Asks the data object service for the navigator over the drag data and returns
                // the type it describes, which selects the preferred size.
                return dataObjectService.GetDataObjectNavigator(e.Data).ObjectType;
            }

            /// <summary>
            /// Returns an empty list when the primary selection is not a ReportItem. Otherwise it
            /// returns the glyphs of every selected ReportComponent, with the primary's glyph moved
            /// to the front.
            /// </summary>
            private List<Glyph> GetSelectedGlyphs()
            {
                var selectedComponents = _designSurfaceConstraintsService.SelectionService.GetSelectedComponents();
                var selectedGlyphs = new List<Glyph>(selectedComponents.Count);
               
                var primarySelectionGlyph = GetPrimarySelectionGlyph();
                if (primarySelectionGlyph == null)
                {
                    return new List<Glyph>(0);
                }

                EnumerableExtensions3.ForEach(selectedComponents.Cast<object>(), (object item) =>
                {
                    if (item is ReportComponent)
                    {
                        selectedGlyphs.Add(ReportDesignHelpers.GetGlyph((ReportComponent)item));
                    }
                });
                // Example: a selection of A, B (primary), C yields [B, A, C]. Removing before
                // inserting keeps the primary from appearing twice.
                selectedGlyphs.Remove(primarySelectionGlyph);
                selectedGlyphs.Insert(0, primarySelectionGlyph);
                return selectedGlyphs;
            }

            private Glyph GetPrimarySelectionGlyph()
            {
                var primarySelectionItem = _designSurfaceConstraintsService.SelectionService.PrimarySelection as ReportItem;
                if (primarySelectionItem != null)
                {
                    return ReportDesignHelpers.GetGlyph(primarySelectionItem);
                }
                return null;
            }

            private SnapSurface CreateSurfaceConstraints(Glyph glyph)
            {
                return CreateSurfaceConstraints(glyph, true);
            }

            /// <summary>
            /// Falls back to the null surface in five cases: a missing glyph or component, a
            /// fixed-page glyph, an empty selection when chkSelected is set, a root that is not a
            /// PageReport, or no ReportDesigner for its report.
            /// </summary>
            private SnapSurface CreateSurfaceConstraints(Glyph glyph, bool chkSelected)
            {
                if (glyph == null || glyph.Component == null)
                {
                    return NullSnapSurface.Instance;
                }

                if (glyph is FixedPageDesigner.FixedPageGlyph)
                {
                    return NullSnapSurface.Instance;
                }

                if (chkSelected && GetSelectedGlyphs().Count == 0)
                {
                    return NullSnapSurface.Instance;
                }

                var model = _designSurfaceConstraintsService.DesignerHost.RootComponent as PageReport;
                if (model == null)
                {
                    return NullSnapSurface.Instance;
                }

                var reportDesigner = _designSurfaceConstraintsService.DesignerHost.GetDesigner(model.Report) as ReportDesigner;
                if (reportDesigner == null)
                {
                    return NullSnapSurface.Instance;
                }

                // Both flags give the combined grid-and-line surface, either flag alone gives its
                // own surface, and neither gives the null surface.
                if (reportDesigner.SnapToGrid && reportDesigner.SnapToLines)
                {
                    return CreateSurfaceConstraints(glyph, ConstraintType.GridLine);
                }
                if (reportDesigner.SnapToGrid)
                {
                    return CreateSurfaceConstraints(glyph, ConstraintType.Grid);
                }
                if (reportDesigner.SnapToLines)
                {
                    return CreateSurfaceConstraints(glyph, ConstraintType.Line);
                }

                return NullSnapSurface.Instance;
            }

            /// <summary>
            /// Page glyphs and body or page header/footer sections are accepted directly. A report
            /// item needs a parent ReportComponentDesigner and a container glyph, or no snapping
            /// applies. The designer comes from the item's Parent, or else from the glyph
            /// designer's parent.
            /// </summary>
            private SnapSurface CreateSurfaceConstraints(Glyph glyph, ConstraintType constraintType)
            {
                if (glyph is FixedPageDesigner.PageGlyph)
                {
                    return CreateConstraints(glyph, constraintType);
                }

                if (glyph.Component is Body || glyph.Component is PageHeaderFooter)
                {
                    return CreateConstraints(glyph, constraintType);

                }

                if (!(glyph.Component is ReportItem reportItem))
                {
                    return NullSnapSurface.Instance;
                }

                var reportComponentDesigner = _designSurfaceConstraintsService.DesignerHost.GetDesigner(reportItem.Parent) as ReportComponentDesigner
                              ?? glyph.ComponentDesigner.Parent as ReportComponentDesigner;
                if (reportComponentDesigner == null)
                {
                    return NullSnapSurface.Instance;
                }

                var containerGlyph = ReportDesignHelpers.GetContainerGlyph(glyph, reportComponentDesigner);
                if (containerGlyph == null)
                {
                    return NullSnapSurface.Instance;
                }

                return CreateConstraints(glyph, constraintType);
            }

            /// <summary>
            /// The container glyph is the section itself for a body or header/footer, and otherwise
            /// is found through the item's parent designer. Grid snapping needs only the site, line
            /// snapping only the container, and the combined surface both.
            /// </summary>
            private SnapSurface CreateConstraints(Glyph glyph, ConstraintType constraintType)
            {
                var site = glyph.Component.Site;
                Glyph containerGlyph;
                if (glyph.Component is Body || glyph.Component is PageHeaderFooter)
                {
                    containerGlyph = glyph;
                }
                else
                {
                    ReportComponentDesigner parentReportComponentDesignerInternal = null;
                    if (glyph.Component is ReportItem parentReportComponentDesigner)
                    {
                        parentReportComponentDesignerInternal = _designSurfaceConstraintsService.DesignerHost.GetDesigner(parentReportComponentDesigner.Parent) as ReportComponentDesigner;
                    }

                    parentReportComponentDesignerInternal = parentReportComponentDesignerInternal ?? glyph.ComponentDesigner.Parent as ReportComponentDesigner;
                    containerGlyph = ReportDesignHelpers.GetContainerGlyph(glyph, parentReportComponentDesignerInternal);
                }

                switch (constraintType)
                {
                    case ConstraintType.Grid:
                        return new GridSnapSurface(site);
                    case ConstraintType.Line:
                        return new SnapController(containerGlyph);
                    case ConstraintType.GridLine:
                        return new CompositeSnapSurface(containerGlyph, site);
                    default:
                        return NullSnapSurface.Instance;
                }
            }
            /// <summary>
            /// Lets BeginResizeCapture ask whether the tracked size differs at location before it
            /// clears decorations.
            /// </summary>
            public bool TrackSizeChanged(Point location)
            {
                return TrackingInfo.TrackSizeChanged(location);
            }
        }

        /// <summary>
        /// Chosen from the report designer's SnapToGrid and SnapToLines flags.
        /// </summary>
        private enum ConstraintType
        {
            Grid,
            Line,
            GridLine
        }
    }
}
