/*
 * Draws, hit-tests and drags extra resize handles that set a report item's fixed size in the
 * designer, but only when DesignerHelpers.IsFplReport accepts the item's component; otherwise
 * nearly every member returns early or falls back to the control bounds. FixedSizeHandles builds
 * the handle rectangles from the fixed-size bounds and turns a point into a handle hit, which the
 * glyph maps to cursors and HitTestPoints. FixedSizeBehavior drives a drag: mouse down records the
 * handle and starting size, mouse moves store a clamped preview in RenderingFixedSize, and mouse
 * up either writes it to the FixedSize shadow property with a change notification or discards it.
 * The MainGlyph methods adjust the same preview and property when the item itself is resized.
 * Whenever RenderingFixedSize is set, it takes precedence over the stored FixedSize in bounds and
 * handle calculations.
 */
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    /// <summary>
    /// Describes a glyph that will indicate resizing handles for the fixed size
    /// of a report item.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class FixedSizeGlyph : Glyph
    {
        /// <summary>
        /// Holds the handle layout for one glyph. Which handles exist is fixed at construction, but
        /// their rectangles are rebuilt from the current fixed-size bounds on every Draw and
        /// HitTest call, so they follow a live preview.
        /// </summary>
        private class FixedSizeHandles
        {
            #region Private Fields

            private readonly FixedSizeGlyph _fixedSizeGlyph;
            private readonly ReportItemDesigner _designer;
            private readonly GrabHandles _grabHandles;
            private readonly ConversionService _conversionService;
            /// <summary>
            /// Each handle rectangle stays null unless its flag is in _grabHandles; once set, it is
            /// only overwritten and never cleared.
            /// </summary>
            private Rectangle? _grabRight;
            private Rectangle? _grabBottom;
            private Rectangle? _grabBottomRight;

            #endregion

            public FixedSizeHandles(FixedSizeGlyph glyph, ReportItemDesigner designer, GrabHandles grabHandles,
                ConversionService conversionService)
            {
                _fixedSizeGlyph = glyph;
                _designer = designer;
                _grabHandles = grabHandles;
                _conversionService = conversionService;
            }

            /// <summary>
            /// Paint fixed size resizing handles.
            /// </summary>
            /// <param name="graphics"></param>
            public void Draw(Graphics graphics)
            {
                // Handles are skipped when the glyph is not FPL, when ControlIsBound is true, or
                // when the item does not support a fixed size.
                if (!_fixedSizeGlyph.IsFPL)
                    return;

                if (ControlIsBound || !DesignerHelpers.IsFixedSizeApplicable(_designer.ReportItem))
                    return;

                // Geometry is recomputed before drawing so a preview set by a drag or a main glyph
                // resize is drawn at its current size.
                CalculateGeometry();

                if (_grabRight != null)
                    DrawGrabHandle(graphics, _grabRight.Value);
                if (_grabBottomRight != null)
                    DrawGrabHandle(graphics, _grabBottomRight.Value);
                if (_grabBottom != null)
                    DrawGrabHandle(graphics, _grabBottom.Value);
            }

            /// <summary>
            /// grabHandleRectangle is a struct parameter, so shrinking it leaves the stored handle
            /// rectangle unchanged; an 8 by 8 handle is drawn as a 7 by 7 ellipse, filled gray and
            /// outlined black.
            /// </summary>
            private static void DrawGrabHandle(Graphics graphics, Rectangle grabHandleRectangle)
            {
                //Adjust the grab size by 1 pixel in both width and height to account for zero
                //actually being 1 pixel when drawing the rectangle.
                grabHandleRectangle.Width -= 1;
                grabHandleRectangle.Height -= 1;
                graphics.FillEllipse(Brushes.Gray, grabHandleRectangle);
                graphics.DrawEllipse(Pens.Black, grabHandleRectangle);
            }

            private void CalculateGeometry()
            {
                if (ControlIsBound)
                {
                    return;
                }

                // Starts from the fixed-size bounds in display units; a non-null
                // RenderingFixedSize replaces them, converted from design lengths to display width
                // and height.
                Size fixedSize = _fixedSizeGlyph.GetFixedSize();
                if (_fixedSizeGlyph.RenderingFixedSize != null)
                {
                    DesignSize renderingFixedSize = _fixedSizeGlyph.RenderingFixedSize.Value;
                    fixedSize = new Size(_conversionService.ToDisplayWidth(renderingFixedSize.Width), _conversionService.ToDisplayHeight(renderingFixedSize.Height));
                }

                // The rectangle is sized to the fixed size plus one handle, so the handles sit
                // just past it. For ClipBounds at (10,20) and a fixed size of 100 by 40, it
                // becomes (10,20,108,48).
                Rectangle controlRectangle = _fixedSizeGlyph.ClipBounds;
                controlRectangle.Size = fixedSize + FixedSizeGlyph.GrabHandleSize;

                // The right handle is centred on the fixed height: in the example above it lands
                // at (118, 20 + (40 - 8) / 2 = 36).
                if ((_grabHandles & GrabHandles.Right) == GrabHandles.Right)
                {
                    _grabRight = new Rectangle(controlRectangle.Right,
                        controlRectangle.Top + (fixedSize.Height - GrabHandleSize.Height) / 2,
                        GrabHandleSize.Width, GrabHandleSize.Height);
                }

                // The bottom handle is centred on the fixed width: (10 + (100 - 8) / 2 = 56, 68)
                // in the example.
                if ((_grabHandles & GrabHandles.Bottom) == GrabHandles.Bottom)
                {
                    _grabBottom = new Rectangle(
                        controlRectangle.Left + (fixedSize.Width - GrabHandleSize.Width) / 2,
                        controlRectangle.Bottom,
                        GrabHandleSize.Width, GrabHandleSize.Height);
                }

                // The corner handle takes the rectangle's right and bottom edges: (118, 68) in the
                // example.
                if ((_grabHandles & GrabHandles.BottomRight) == GrabHandles.BottomRight)
                {
                    _grabBottomRight = new Rectangle(controlRectangle.Right,
                        controlRectangle.Bottom,
                        GrabHandleSize.Width, GrabHandleSize.Height);
                }
            }

            /// <summary>
            /// Specifies the result of a HitTest
            /// </summary>
            public enum HitResult
            {
                /// <summary> HitTest passed, not point over specific HitTestGrabHandle, however, point is over the glyph </summary>
                Nothing,
                /// <summary> HitTest passed, and point is over the right HitTestGrabHandle </summary>
                GrabHandleRight,
                /// <summary> HitTest passed, and point is over the bottom HitTestGrabHandle </summary>
                GrabHandleBottom,
                /// <summary> HitTest passed, and point is over the bottom right HitTestGrabHandle </summary>
                GrabHandleBottomRight
            }

            /// <summary>
            /// Specifies what grab handles to test for.
            /// </summary>
            [Flags]
            public enum GrabHandles
            {
                /// <summary>
                /// Use to specify only the grab handle on the right side of the control.
                /// </summary>
                Right = 1,

                /// <summary>
                /// Use to specify only the grab handle on the bottom of the control.
                /// </summary>
                Bottom = 2,

                /// <summary>
                /// Use to specify only the grab handle on the lower right of the control.
                /// </summary>
                BottomRight = 4,

                /// <summary>
                /// Use to specify all grab handles around the entire control.
                /// </summary>
                All = Right | Bottom | BottomRight
            }

            /// <summary>
            /// Check for a hit on the appropriate grab handle
            /// </summary>
            /// <param name="point">Point to perform hittest on</param>
            /// <returns>HitResult indicating what was hit</returns>
            public HitResult HitTest(Point point)
            {
                // Uses the same conditions as Draw, so a handle can only be hit when it is also
                // drawn.
                if (!_fixedSizeGlyph.IsFPL)
                    return HitResult.Nothing;

                if (ControlIsBound || !DesignerHelpers.IsFixedSizeApplicable(_designer.ReportItem))
                {
                    return HitResult.Nothing;
                }

                CalculateGeometry();

                // Handles are tested right, bottom, then bottom-right; where rectangles overlap,
                // the earlier one is reported.
                if (_grabRight != null)
                {
                    if (_grabRight.Value.Contains(point))
                    {
                        return HitResult.GrabHandleRight;
                    }
                }

                if (_grabBottom != null)
                {
                    if (_grabBottom.Value.Contains(point))
                    {
                        return HitResult.GrabHandleBottom;
                    }
                }

                if (_grabBottomRight != null)
                {
                    if (_grabBottomRight.Value.Contains(point))
                    {
                        return HitResult.GrabHandleBottomRight;
                    }
                }

                return HitResult.Nothing;
            }

            /// <summary>
            /// True when the designer has no control glyph or that glyph has no behavior; otherwise
            /// it is the inverse of the behavior's CanMoveGlyph answer. While it is true, no
            /// handles are drawn or hit.
            /// </summary>
            private bool ControlIsBound
            {
                get
                {
                    Glyph controlGlyph = _designer.ControlGlyph;
                    if (controlGlyph != null && controlGlyph.Behavior != null)
                    {
                        return !controlGlyph.Behavior.CanMoveGlyph(controlGlyph);
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Mouse behavior for the glyph. A drag runs OnMouseDown, OnMouseSizeCapture, any number of
        /// OnMouseMove calls, then OnMouseUp or OnLoseCapture; the last two reset FixedSize and
        /// TrackingInfo so the next drag starts clean.
        /// </summary>
        private class FixedSizeBehavior : DefaultControlBehavior
        {
            #region Private Fields

            /// <summary>
            /// Snapshot of the stored fixed size at mouse down. It is reported as the old value
            /// when the change is committed, and GetFixedSizeBoundsAsTwips uses it instead of the
            /// stored value while it is set.
            /// </summary>
            internal DesignSize? FixedSize;
            /// <summary>
            /// Fixed-size bounds size in display units at mouse down. Every move adds the total
            /// constrained delta to this start value, not to the result of the previous move.
            /// </summary>
            private Size _fixedSize;
            /// <summary>
            /// Handle hit at mouse down, passed to the dimension helper.
            /// </summary>
            private HitTestPoints _hitTestPoints;
            #endregion

            #region Behavior Overrides

            /// <summary>
            /// Returns true for any FPL FixedSizeGlyph with a designer, even when no handle was
            /// hit. The start state is recorded only for a left-button press on a handle.
            /// </summary>
            public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mousePoint)
            {
                FixedSizeGlyph controlGlyph = glyph as FixedSizeGlyph;
                if (controlGlyph == null || controlGlyph.ComponentDesigner == null)
                    return false;

                if (!controlGlyph.IsFPL)
                    return false;

                // The hit test uses the current handle geometry, so a press over a handle that is
                // not drawn records HitNull.
                _hitTestPoints = controlGlyph.GetHitTestPoints(mousePoint);
                if (button == MouseButtons.Left && _hitTestPoints != HitTestPoints.HitNull)
                {
                    AddDimensionHelperForFixedSize(controlGlyph);
                    FixedSize = controlGlyph.FixedSize;
                    _fixedSize = controlGlyph.GetFixedSize();
                }

                return true;
            }

            public override bool OnMouseUp(Glyph glyph, MouseButtons button)
            {
                FixedSizeGlyph controlGlyph = glyph as FixedSizeGlyph;
                if (controlGlyph == null || controlGlyph.ComponentDesigner == null)
                    return false;

                if (!controlGlyph.IsFPL)
                    return false;

                // A left-button release commits the preview and any other button discards it;
                // dragged glyphs are cleared first in both cases.
                if (TrackingInfo.TrackSize)
                {
                    ClearDraggedGlyphs(controlGlyph);
                    if (button == MouseButtons.Left)
                    {
                        ResizeComponentFixedSize(controlGlyph);
                    }
                    else
                    {
                        RevertComponentDesignerFixedSize(controlGlyph);
                    }
                }

                // Cleared on every release so GetFixedSizeBoundsAsTwips goes back to the stored
                // size.
                FixedSize = null;
                TrackingInfo = new MouseTrackingInfo();
                return false;
            }

            public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mousePoint)
            {
                FixedSizeGlyph controlGlyph = glyph as FixedSizeGlyph;
                if (controlGlyph == null || controlGlyph.ComponentDesigner == null)
                    return false;

                if (!controlGlyph.IsFPL)
                    return false;

                // Work is done only while a size drag is tracked and the pointer has actually
                // moved. The shadow is redrawn from GetFixedSizeBounds, which already reflects the
                // new preview.
                if (TrackingInfo.TrackSize)
                {
                    if (TrackingInfo.LastLocation != mousePoint)
                    {
                        ClearShadows(controlGlyph.Component, false);
                        bool ret = ResizeComponentDesignerFixedSize(controlGlyph);
                        TrackingInfo.LastLocation = mousePoint;
                        controlGlyph.DrawShadow(controlGlyph.GetFixedSizeBounds());
                        return ret;
                    }
                }
                return false;
            }

            internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs c)
            {
                FixedSizeGlyph controlGlyph = glyph as FixedSizeGlyph;
                // A glyph that is not a FixedSizeGlyph still starts tracking; only a
                // FixedSizeGlyph outside an FPL report is ignored.
                if (controlGlyph != null)
                {
                    if (!controlGlyph.IsFPL)
                        return;
                }
                TrackingInfo = new MouseTrackingInfo(glyph, c);
            }

            public override void OnLoseCapture(Glyph glyph, EventArgs e)
            {
                FixedSizeGlyph controlGlyph = glyph as FixedSizeGlyph;
                if (controlGlyph != null)
                {
                    if (!controlGlyph.IsFPL)
                        return;
                }

                // Losing capture mid-drag discards the preview rather than committing it.
                if (TrackingInfo.TrackSize)
                {
                    RevertComponentDesignerFixedSize(glyph as FixedSizeGlyph);
                }

                FixedSize = null;
                TrackingInfo = new MouseTrackingInfo();
            }

            public override void OnDragEnter(Glyph glyph, DragEventArgs e)
            {
            }

            /// <summary>
            /// Sets the effect to None, so nothing can be dropped over the fixed-size handles.
            /// </summary>
            public override void OnDragOver(Glyph glyph, DragEventArgs e)
            {
                if (e != null)
                {
                    e.Effect = DragDropEffects.None;
                }
            }

            public override void OnDragLeave(Glyph glyph, EventArgs e)
            {
            }

            public override void OnDragDrop(Glyph glyph, DragEventArgs e)
            {
            }

            public override void OnGiveFeedback(Glyph glyph, GiveFeedbackEventArgs e)
            {
            }

            /// <summary>
            /// Returns true for any field selection and does nothing else.
            /// </summary>
            public override bool OnFieldSelected(Glyph glyph, IDataObject data)
            {
                return true;
            }
            #endregion

            #region Helper Functions

            /// <summary>
            /// Updates the preview during a drag and returns whether the new size differs from the
            /// size at mouse down.
            /// </summary>
            private bool ResizeComponentDesignerFixedSize(FixedSizeGlyph fixedSizeGlyph)
            {
                if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
                {
                    return false;
                }

                if (!fixedSizeGlyph.IsFPL)
                    return false;

                if (!TrackingInfo.TrackSize)
                {
                    return false;
                }

                ClearDecorationLayer(fixedSizeGlyph.Component);   //To ensure there are no lingering snap lines.

                var reportItemDesigner = fixedSizeGlyph.ComponentDesigner as ReportItemDesigner;
                if (reportItemDesigner == null)
                    return false;

                ConversionService conversionService = DesignerHelpers.GetService<ConversionService>(fixedSizeGlyph.Component.Site, "Unable to retrieve ConversionService");
                IMoveResizeCapture sizeMoveLayer = DesignerHelpers.GetService<IMoveResizeCapture>(fixedSizeGlyph.Component.Site, "Unable to retrieve SizeMoveLayer");
                // The move layer's ConstrainedDelta is converted to display units and added to the
                // start size: a start of 100 by 40 with a delta of (15, 0) gives 115 by 40.
                Size uncontrainedDelta = conversionService.ToDisplaySize(sizeMoveLayer.ConstrainedDelta);
                Size newFixedSize = _fixedSize + uncontrainedDelta;

                if (_fixedSize != newFixedSize)
                {
                    // The previous preview, or the stored size when there is none, is kept so the
                    // area the old frame covered is invalidated.
                    DesignSize renderingFixedSize = fixedSizeGlyph.RenderingFixedSize ?? fixedSizeGlyph.FixedSize;
                    var designTwips = conversionService.ToDesignTwips(newFixedSize);
                    // The new display size is converted back to twips, then to lengths in the
                    // default unit. RestrictToMinMaxSize clamps it before it becomes the preview.
                    var newFixed = new DesignSize(Length.FromTwips(designTwips.Width, conversionService.DefaultLengthUnit), Length.FromTwips(designTwips.Height, conversionService.DefaultLengthUnit));
                    fixedSizeGlyph.RenderingFixedSize = reportItemDesigner.RestrictToMinMaxSize(newFixed);

                    // Invalidates the union of the glyph's clip bounds and the old frame, grown by
                    // two handle sizes (16 pixels each way), so the handles outside the frame are
                    // repainted too.
                    var invalidRect = fixedSizeGlyph.ClipBounds;
                    invalidRect = Rectangle.Union(invalidRect, new Rectangle(invalidRect.Location, conversionService.ToDisplaySize(renderingFixedSize.Width, renderingFixedSize.Height)));
                    invalidRect = new Rectangle(invalidRect.Location, invalidRect.Size + FixedSizeGlyph.GrabHandleSize + FixedSizeGlyph.GrabHandleSize);
                    fixedSizeGlyph.BehaviorService.Invalidate(invalidRect);
                }

                // The dimension helper is refreshed on every move, whether or not the size
                // changed.
                AddDimensionHelperForFixedSize(fixedSizeGlyph);
                return _fixedSize != newFixedSize;
            }

            /// <summary>
            /// Discards the preview without touching the stored FixedSize. The whole adorner area
            /// is invalidated only if a preview existed.
            /// </summary>
            private void RevertComponentDesignerFixedSize(FixedSizeGlyph fixedSizeGlyph)
            {
                if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
                {
                    return;
                }

                if (!fixedSizeGlyph.IsFPL)
                    return;

                if (fixedSizeGlyph.ComponentDesigner is ReportItemDesigner)
                {
                    if (fixedSizeGlyph.RenderingFixedSize != null)
                    {
                        fixedSizeGlyph.RenderingFixedSize = null;
                        fixedSizeGlyph.BehaviorService.Invalidate();
                    }
                }
            }

            /// <summary>
            /// Commits the preview through the FixedSize shadow property. Nothing is written unless
            /// the designer, the preview, the mouse-down snapshot and the property are all present.
            /// </summary>
            private void ResizeComponentFixedSize(FixedSizeGlyph fixedSizeGlyph)
            {
                if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
                {
                    return;
                }

                if (!fixedSizeGlyph.IsFPL)
                    return;

                var reportItemDesigner = fixedSizeGlyph.ComponentDesigner as ReportItemDesigner;
                if (reportItemDesigner != null && fixedSizeGlyph.RenderingFixedSize != null && FixedSize != null && fixedSizeGlyph.FixedSizeProperty != null)
                {
                    DesignSize designRenderingFixedSize = fixedSizeGlyph.RenderingFixedSize.Value;
                    ConversionService conversionService = DesignerHelpers.GetService<ConversionService>(fixedSizeGlyph.Component.Site, "Unable to retrieve ConversionService");
                    var cs = conversionService;
                    // Each dimension is converted to display units and back to a rounded length in
                    // its own original unit, so the stored value matches what was shown on screen.
                    Length fixedSizeDeltaX = cs.XToRoundedDesignLength(cs.ToDisplayWidth(designRenderingFixedSize.Width), designRenderingFixedSize.Width.OriginalUnit);
                    Length fixedSizeDeltaY = conversionService.YToRoundedDesignLength(conversionService.ToDisplayHeight(designRenderingFixedSize.Height), designRenderingFixedSize.Height.OriginalUnit);
                    var newDesignSize = new DesignSize(fixedSizeDeltaX, fixedSizeDeltaY);

                    var oldFixedSize = FixedSize;
                    fixedSizeGlyph.FixedSizeProperty.SetValue(reportItemDesigner, newDesignSize);
                    if (fixedSizeGlyph.ComponentChangeService != null)
                    {
                        // The snapshot from mouse down is the old value, so the whole drag is
                        // reported as a single change.
                        fixedSizeGlyph.ComponentChangeService.OnComponentChanged(reportItemDesigner.Component, fixedSizeGlyph.FixedSizeProperty, oldFixedSize, newDesignSize);
                    }
                }
                // Once the guards above pass, the preview is cleared whether or not a value was
                // written.
                fixedSizeGlyph.RenderingFixedSize = null;
            }

            /// <summary>
            /// Adds a dimension helper for the fixed-size bounds and the handle hit at mouse down;
            /// only a ReportItem component with a ReportItemDesigner gets one.
            /// </summary>
            private void AddDimensionHelperForFixedSize(FixedSizeGlyph fixedSizeGlyph)
            {
                if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
                {
                    return;
                }

                EnsureDimensionLinesController(fixedSizeGlyph);
                if (fixedSizeGlyph.Component is ReportItem && fixedSizeGlyph.ComponentDesigner is ReportItemDesigner)
                {
                    DimensionLinesController.AddDimensionHelper((ReportItem)fixedSizeGlyph.Component, fixedSizeGlyph.GetFixedSizeBounds(), Point.Empty, _hitTestPoints, false);
                }
            }
            #endregion Helper Functions
        }

        #region Private Constants

        /// <summary>
        /// Size in pixels of each fixed-size handle. It is also added to bounds and invalidation
        /// rectangles to leave room for the handles.
        /// </summary>
        private static readonly Size GrabHandleSize = new Size(8, 8);
        #endregion

        #region Private Fields
        private readonly BehaviorService _behaviorService;
        private readonly IComponentChangeService _componentChangeService;
        private readonly ReportItemDesigner _designer;
        /// <summary>
        /// Chooses the handle set and whether width may be fixed. FixedSizeGlyphBehavior.Default
        /// gets only a bottom handle, and the MainGlyph methods force its width to zero.
        /// </summary>
        private readonly FixedSizeGlyphBehavior _behavior;
        private readonly FixedSizeHandles _fixedSizeHandles;

        /// <summary>
        /// Cached by FixedSizeProperty.
        /// </summary>
        private PropertyDescriptor _fixedSizeProperty;
        #endregion

        public static Size FixedSizeFrameSize
        {
            get { return GrabHandleSize; }
        }

        /// <summary>
        /// The item's component must already be sited, since the change service is fetched from its
        /// Site. Default behavior gets only the bottom handle; any other value gets all three.
        /// </summary>
        public FixedSizeGlyph(BehaviorService behaviorService, ReportItemDesigner designer, FixedSizeGlyphBehavior behavior) : base(new FixedSizeBehavior())
        {
            _behaviorService = behaviorService;
            _designer = designer;
            _behavior = behavior;
            _fixedSizeHandles = new FixedSizeHandles(this, designer, behavior == FixedSizeGlyphBehavior.Default ? FixedSizeHandles.GrabHandles.Bottom : FixedSizeHandles.GrabHandles.All, behaviorService.ConversionService);
            _componentChangeService = designer.Component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
        }

        /// <summary>
        /// Gate for nearly every member: the designer must exist and its component must belong to
        /// an FPL report.
        /// </summary>
        private bool IsFPL => _designer != null && DesignerHelpers.IsFplReport(_designer.Component);

        /// <summary>
        /// Sets a preview while the main glyph is being resized and writes nothing. Each dimension
        /// is the stored value minus the delta, so a stored height of 2in with a height delta of
        /// 0.5in previews 1.5in. Width is forced to zero in Default behavior, and a call with both
        /// deltas about zero is ignored.
        /// </summary>
        internal void MainGlyphResizing(Length deltaWidth, Length deltaHeight)
        {
            if (!IsFPL)
                return;

            if (deltaWidth.ApproxEquals(Length.Zero) && deltaHeight.ApproxEquals(Length.Zero))
            {
                return;
            }

            var actualFixedSize = FixedSize;
            RenderingFixedSize = new DesignSize(_behavior == FixedSizeGlyphBehavior.Default ? Length.Zero : actualFixedSize.Width - deltaWidth, actualFixedSize.Height - deltaHeight);
        }

        /// <summary>
        /// Decides, before the main glyph is resized, whether the fixed size must shrink; if so, it
        /// writes the shrunk size and also previews it.
        /// </summary>
        internal void MainGlyphUpdateBeforeResize(Length deltaWidth, Length deltaHeight)
        {
            if (!IsFPL)
                return;

            // The stored size first goes through UpdateFixedSize, so a dimension the component
            // already covers counts as zero. A dimension at or below zero, and width in Default
            // behavior, stays zero in the candidate.
            var actualFixedSize = UpdateFixedSize(FixedSize, Length.Zero, Length.Zero);
            var fixedSizeCandidate = new DesignSize(_behavior == FixedSizeGlyphBehavior.Default || actualFixedSize.Width.ApproxLessOrEquals(Length.Zero) ? Length.Zero : actualFixedSize.Width - deltaWidth,
                actualFixedSize.Height.ApproxLessOrEquals(Length.Zero) ? Length.Zero : actualFixedSize.Height - deltaHeight);

            // Both dimensions shrink: UpdateFixedSize is rerun with the deltas, so any dimension
            // that the component size minus delta would cover becomes zero before it is written
            // and previewed.
            if (fixedSizeCandidate.Width.ApproxLess(actualFixedSize.Width) && fixedSizeCandidate.Height.ApproxLess(actualFixedSize.Height))
            {
                fixedSizeCandidate = UpdateFixedSize(fixedSizeCandidate, deltaWidth, deltaHeight);
                MainGlyphUpdateImpl(fixedSizeCandidate);
                RenderingFixedSize = fixedSizeCandidate;
                return;
            }

            //Optional recalc only one.
            if (fixedSizeCandidate.Width.ApproxLess(actualFixedSize.Width))
            {
                // Only width shrinks, so height keeps its current value. With a stored 3in by 2in,
                // a component of 1in by 1in and a delta of 0.5in by 0, the candidate is 2.5in by
                // 2in; it lands here and 2.5in by 2in is written.
                fixedSizeCandidate = UpdateFixedSize(new DesignSize(fixedSizeCandidate.Width, actualFixedSize.Height), deltaWidth, Length.Zero);
                MainGlyphUpdateImpl(fixedSizeCandidate);
                RenderingFixedSize = fixedSizeCandidate;
                return;
            }

            if (fixedSizeCandidate.Height.ApproxLess(actualFixedSize.Height))
            {
                // Only height shrinks, so width keeps its current value and only the height delta
                // is applied.
                fixedSizeCandidate = UpdateFixedSize(new DesignSize(actualFixedSize.Width, fixedSizeCandidate.Height), Length.Zero, deltaHeight);
                MainGlyphUpdateImpl(fixedSizeCandidate);
                RenderingFixedSize = fixedSizeCandidate;
                return;
            }

            RenderingFixedSize = actualFixedSize;  //Fallback to start fixedSize.
        }

        /// <summary>
        /// Finishes a main glyph resize. It takes the current preview, which must be set, clears
        /// it, and writes the resulting size.
        /// </summary>
        internal void MainGlyphUpdate(Length deltaWidth, Length deltaHeight)
        {
            if (!IsFPL)
                return;

            var actualFixedSize = RenderingFixedSize.Value;
            RenderingFixedSize = null;
            var fixedSizeCandidate = new DesignSize((_behavior == FixedSizeGlyphBehavior.Default || actualFixedSize.Width.ApproxLessOrEquals(Length.Zero)) ? Length.Zero : actualFixedSize.Width,
                (actualFixedSize.Height.ApproxLessOrEquals(Length.Zero)) ? Length.Zero : actualFixedSize.Height);
            // A positive dimension grows by the size of a negative delta: a previewed height of
            // 1.5in with a delta of -0.25in becomes 1.75in. A positive delta leaves the dimension
            // unchanged.
            if (fixedSizeCandidate.Width.ApproxGreater(Length.Zero) && deltaWidth.ApproxLess(Length.Zero))
            {
                fixedSizeCandidate = new DesignSize(fixedSizeCandidate.Width - deltaWidth, fixedSizeCandidate.Height);
            }

            if (fixedSizeCandidate.Height.ApproxGreater(Length.Zero) && deltaHeight.ApproxLess(Length.Zero))
            {
                fixedSizeCandidate = new DesignSize(fixedSizeCandidate.Width, fixedSizeCandidate.Height - deltaHeight);
            }

            // Dimensions the component now covers are zeroed before the value is written.
            fixedSizeCandidate = UpdateFixedSize(fixedSizeCandidate, Length.Zero, Length.Zero);

            MainGlyphUpdateImpl(fixedSizeCandidate);
        }

        /// <summary>
        /// Writes a fixed size through the shadow property and raises a component change, using the
        /// value read before the write as the old value. It does nothing when the property is
        /// missing.
        /// </summary>
        private void MainGlyphUpdateImpl(DesignSize designFixedSize)
        {
            if (FixedSizeProperty == null)
            {
                return;
            }

            var oldFixedSize = FixedSize;
            FixedSizeProperty.SetValue(_designer, designFixedSize);
            if (_componentChangeService != null)
            {
                _componentChangeService.OnComponentChanged(_designer.Component, FixedSizeProperty, oldFixedSize, designFixedSize);
            }
        }

        /// <summary>
        /// Zeroes each dimension the component would cover after the delta is subtracted. A
        /// component height of 2in, a delta of 0.5in and a candidate height of 1.2in give 1.5in
        /// &gt;= 1.2in, so the height becomes zero. The zero comes from the designer's culture
        /// service.
        /// </summary>
        private DesignSize UpdateFixedSize(DesignSize fixedSizeCandidate, Length deltaWidth, Length deltaHeight)
        {
            if ((_designer.ComponentWidth - deltaWidth).ApproxGreaterOrEquals(fixedSizeCandidate.Width))
            {
                fixedSizeCandidate = new DesignSize(_designer.DesignerCultureService.ZeroLength, fixedSizeCandidate.Height);
            }
            if ((_designer.ComponentHeight - deltaHeight).ApproxGreaterOrEquals(fixedSizeCandidate.Height))
            {
                fixedSizeCandidate = new DesignSize(fixedSizeCandidate.Width, _designer.DesignerCultureService.ZeroLength);
            }

            return fixedSizeCandidate;
        }

        /// <summary>
        /// Drops the preview so the bounds fall back to the stored FixedSize.
        /// </summary>
        internal void MainGlyphReset()
        {
            if (!IsFPL)
                return;

            RenderingFixedSize = null;
        }

        #region Overrides

        public override Cursor GetHitTest(Point point)
        {
            if (!IsFPL)
                return null;

            Cursor cursor = null;
            // A cursor is offered only when this item is the single selected component; in every
            // other case the result is null.
            if (_designer.IsComponentSelected)
            {
                if (_designer.SelectionService.SelectionCount == 1)
                {
                    // we want to check to see if we hit one of our grab handles
                    int ht = (int)_fixedSizeHandles.HitTest(point);
                    switch (ht)
                    {
                        case (int)FixedSizeHandles.HitResult.GrabHandleBottom:
                            cursor = Cursors.SizeNS;
                            break;

                        case (int)FixedSizeHandles.HitResult.GrabHandleRight:
                            cursor = Cursors.SizeWE;
                            break;

                        case (int)FixedSizeHandles.HitResult.GrabHandleBottomRight:
                            cursor = Cursors.SizeNWSE;
                            break;
                    }
                }
            }
            return cursor;
        }

        internal override HitTestPoints GetHitTestPoints(Point p)
        {
            if (!IsFPL)
                return HitTestPoints.HitNull;

            // Unlike GetHitTest, this mapping does not check the selection.
            int ht = (int)_fixedSizeHandles.HitTest(p);
            switch (ht)
            {
                case (int)FixedSizeHandles.HitResult.GrabHandleRight:
                    return HitTestPoints.HitRight;
                case (int)FixedSizeHandles.HitResult.GrabHandleBottom:
                    return HitTestPoints.HitBottom;
                case (int)FixedSizeHandles.HitResult.GrabHandleBottomRight:
                    return HitTestPoints.HitLowerRight;
            }
            return HitTestPoints.HitNull;
        }

        /// <summary>
        /// Covers the control and the fixed-size frame plus room for the handles, one dimension at
        /// a time. If the fixed size exceeds the control size plus the body glyph's handle size, 8
        /// is added to it; otherwise the result is control size plus body handle size plus 8. A
        /// control 100 wide with a fixed width of 150 that passes the test gives 158.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                Rectangle controlRect = ControlBounds;
                if (!IsFPL)
                    return controlRect;

                var fixedSize = GetFixedSize();
                Size grabHandleRectSize = ControlBodyGlyph.GrabHandleSize;
                if (fixedSize.Height > controlRect.Height + grabHandleRectSize.Height)
                {
                    fixedSize.Height = fixedSize.Height + GrabHandleSize.Height;
                }
                else
                {
                    fixedSize.Height = controlRect.Height + grabHandleRectSize.Height + GrabHandleSize.Height;
                }

                if (fixedSize.Width > controlRect.Width + grabHandleRectSize.Width)
                {
                    fixedSize.Width = fixedSize.Width + GrabHandleSize.Width;
                }
                else
                {
                    fixedSize.Width = controlRect.Width + grabHandleRectSize.Width + GrabHandleSize.Width;
                }

                return new Rectangle(controlRect.Location, fixedSize);
            }
        }

        /// <summary>
        /// Returns an empty rectangle without a designer or parent, and the designer's own Bounds
        /// without a behavior service. Otherwise it returns the control's rectangle in adorner
        /// window coordinates.
        /// </summary>
        protected internal override Rectangle ControlBounds
        {
            get
            {
                if (_designer == null || _designer.Parent == null)
                {
                    return new Rectangle();
                }
                if (_behaviorService == null)
                {
                    return _designer.Bounds; //fallback
                }
                return _behaviorService.ControlRectInAdornerWindow(_designer);
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Looked up from the designer's shadow properties on first use and cached. A missing
        /// property yields null and is looked up again on the next call.
        /// </summary>
        private PropertyDescriptor FixedSizeProperty
        {
            get { return _fixedSizeProperty ?? (_fixedSizeProperty = _designer.ShadowProperties["FixedSize"]); }
        }

        /// <summary>
        /// The stored fixed size read through the shadow property, or DesignSize.Empty when the
        /// property or its value is missing.
        /// </summary>
        internal DesignSize FixedSize
        {
            get
            {
                if (FixedSizeProperty != null)
                {
                    var value = FixedSizeProperty.GetValue(_designer);
                    if (value != null)
                        return (DesignSize)value;
                }

                return DesignSize.Empty;
            }
        }

        /// <summary>
        /// Preview size shown during a drag or a main glyph resize. While non-null, it replaces
        /// FixedSize in GetFixedSizeBounds and in the handle geometry; commit, revert,
        /// MainGlyphUpdate and MainGlyphReset clear it.
        /// </summary>
        private DesignSize? RenderingFixedSize { get; set; }

        public void RenderFixedSizeFrame(Graphics graphics)
        {
            if (!IsFPL)
                return;

            if (!DesignerHelpers.IsFixedSizeApplicable(Component as ReportItem))
                return;

            // The frame is drawn between the control bounds and GetFixedSizeBounds in the default
            // component border color, so it follows a live preview.
            DesignerHelpers.RenderFixedSizeFrame(graphics, ControlBounds, GetFixedSizeBounds(), ReportComponentDesigner.ComponentBorders.DefaultColor);
        }

        /// <summary>
        /// Returns the control bounds when the glyph is not FPL or a fixed size does not apply.
        /// Otherwise DesignerHelpers.GetFixedSizeBounds lays the preview, or the stored size, out
        /// against the control bounds.
        /// </summary>
        public Rectangle GetFixedSizeBounds()
        {
            if (!IsFPL)
                return ControlBounds;
            if (!DesignerHelpers.IsFixedSizeApplicable(Component as ReportItem))
                return ControlBounds;

            var fixedSizeCandidate = RenderingFixedSize ?? FixedSize;
            return DesignerHelpers.GetFixedSizeBounds(fixedSizeCandidate, ControlBounds, _designer.ConversionService);
        }
        /// <summary>
        /// Size of GetFixedSizeBounds, in the same display units as those bounds.
        /// </summary>
        private Size GetFixedSize()
        {
            return GetFixedSizeBounds().Size;
        }

        /// <summary>
        /// Fixed-size rectangle in twips for snapping: the component's left and top plus the report
        /// offset. It is sized by the behavior's mouse-down snapshot while one is held and by the
        /// stored FixedSize otherwise, and it ignores any preview.
        /// </summary>
        private RectangleF GetFixedSizeBoundsAsTwips()
        {
            if (_designer == null)
            {
                return new RectangleF();
            }

            SizeF reportOffset = _designer.GetReportOffset();
            DesignSize fixedSize = this.Behavior.FixedSize ?? FixedSize;
            return new RectangleF(_designer.ComponentLeft.ToTwips() + reportOffset.Width,
                _designer.ComponentTop.ToTwips() + reportOffset.Height,
                fixedSize.Width.ToTwips(), fixedSize.Height.ToTwips());
        }

        #endregion Private Properties

        #region Public Methods

        public override void Paint(PaintEventArgs pe)
        {
            if (!IsFPL)
                return;

            // Only the handles are painted here; RenderFixedSizeFrame draws the frame.
            _fixedSizeHandles.Draw(pe.Graphics);
        }

        public override Control ComponentDesigner
        {
            get { return _designer; }
        }

        public override IComponent Component
        {
            get { return _designer == null ? null : _designer.Component; }
        }

        #endregion

        #region Private Properties

        private BehaviorService BehaviorService
        {
            get { return _behaviorService; }
        }

        /// <summary>
        /// Gives access to the mouse-down snapshot held by the FixedSizeBehavior passed to the base
        /// constructor.
        /// </summary>
        private FixedSizeBehavior Behavior
        {
            get { return base.Behavior as FixedSizeBehavior; }
        }

        private IComponentChangeService ComponentChangeService
        {
            get { return _componentChangeService; }
        }
        #endregion

        /// <summary>
        /// Snap points are taken from the fixed-size rectangle rather than the control rectangle.
        /// </summary>
        internal override System.Collections.Generic.IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints htp)
        {
            return GetMovingPoints(htp, GetFixedSizeBoundsAsTwips());
        }

        internal override System.Collections.Generic.IEnumerable<SnapPoint2> GetFixedPoints()
        {
            return GetFixedPoints(GetFixedSizeBoundsAsTwips());
        }

        /// <summary>
        /// Moves the rectangle's location to the dragged edge: for a rectangle at (1440, 720) that
        /// is 2880 by 1440 twips, HitLowerRight gives (4320, 2160). Any other hit value throws
        /// InvalidEnumArgumentException.
        /// </summary>
        internal override PointF GetMovingPoint(HitTestPoints htp)
        {
            var rect = GetFixedSizeBoundsAsTwips();
            var newControlPoint = rect.Location;
            switch (htp)
            {
                case HitTestPoints.HitRight:
                    newControlPoint.X += rect.Width;
                    break;
                case HitTestPoints.HitBottom:
                    newControlPoint.Y += rect.Height;
                    break;
                case HitTestPoints.HitLowerRight:
                    newControlPoint.Y += rect.Height;
                    newControlPoint.X += rect.Width;
                    break;
                default:
                    throw new InvalidEnumArgumentException("hitTestPoints");
            }
            return newControlPoint;
        }
    }
}
