/*
 * Snaps report controls to alignment targets while they are dragged or resized on a design
 * surface, and draws guide lines where edges meet. A move runs BeginMove, then any number of
 * MoveControls, MoveByStep or PaintDecoration calls, then EndMove. Between these calls, fields
 * hold the moving control views, their cached snap points, the fixed snap points and the handle
 * being dragged. Fixed points come from the surface itself, tagged as container edges, and from
 * the other snap glyphs except the moving ones and their children; they are rebuilt when the move
 * options change. For each axis, Snap picks the nearest fixed point within the snap distance and
 * returns the correction to add to the drag delta, while AreSnappable decides which edge types may
 * meet.
 */
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Bound to one surface glyph for its whole life. Only the per-move fields change: BeginMove
    /// and the lazy snap-point build fill them, and EndMove empties them.
    /// </summary>
    internal sealed class SnapController : SnapSurface
    {
        /// <summary>
        /// Reads the glyph's component and designer to fix the snap distance and the multi-section
        /// flag. It then requires the component to be sited, because every service lookup below
        /// goes through that site.
        /// </summary>
        internal SnapController(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph glyph)
        {
            this._designSurface = glyph;
            this._isMultiSection = ReportDesignHelpers.IsMultiSectionReport(this._designSurface.Component);
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner reportComponentDesigner = this._designSurface.ComponentDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner;
            // The snap distance is 5 display units expressed in design twips. It uses the
            // designer's own conversion service when the designer is a ReportComponentDesigner,
            // and the static unscaled conversion otherwise.
            this._snapDistance = ((reportComponentDesigner == null) ? GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.XToDesignTwipsUnscaled(5) : reportComponentDesigner.ConversionService.XToDesignTwips(5));
            this.ServiceProvider = glyph.Component.Site;
            // An unsited component has no service provider, so construction fails here with
            // ArgumentException rather than later inside a move.
            if (this.ServiceProvider == null)
            {
                throw new ArgumentException("unsited component");
            }
        }

        private IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Always 1 here: _sensitivity is readonly, starts at 1 and the constructor never assigns
        /// it. It multiplies both the snap range and the guide-line match distance.
        /// </summary>
        private float Sensitivity
        {
            get
            {
                return this._sensitivity;
            }
        }

        /// <summary>
        /// The handle being dragged during a move. It is HitNull outside one, and also while a
        /// whole control is moved rather than resized.
        /// </summary>
        public GrapeCity.ActiveReports.Design.HitTestPoints HitTestPoints
        {
            get
            {
                return this._hitTestPoints;
            }
        }

        /// <summary>
        /// Starts a move for the given views and handle. Later MoveControls, MoveByStep and
        /// PaintDecoration calls need this. Only EndMove clears the cached moving snap points, so
        /// each move should be closed by EndMove before the next BeginMove.
        /// </summary>
        public void BeginMove(IList<ControlView> controlViews, GrapeCity.ActiveReports.Design.HitTestPoints hitTestPoints)
        {
            if (controlViews == null)
            {
                throw new ArgumentNullException("controlViews");
            }
            // Copies the list, so later changes to the caller's list do not alter the set being
            // moved.
            this._movingControlViews = new List<ControlView>(controlViews);
            this._hitTestPoints = hitTestPoints;
            // Resetting the options does not force a rebuild by itself. The rebuild happens
            // because EndMove leaves _fixedSnapPoints null, and EnsureSnapPointsCalculated
            // rebuilds whenever it is null.
            this._moveOptions = MoveControlsOptions.None;
        }

        /// <summary>
        /// Drops all per-move caches, so the next move recomputes both the moving and the fixed
        /// snap points from scratch.
        /// </summary>
        public void EndMove()
        {
            if (this._fixedSnapPoints != null)
            {
                this._fixedSnapPoints.Clear();
                this._fixedSnapPoints = null;
            }
            if (this._movingSnapPoints != null)
            {
                this._movingSnapPoints.Clear();
                this._movingSnapPoints = null;
            }
            if (this._movingControlViews != null)
            {
                this._movingControlViews.Clear();
                this._movingControlViews = null;
            }
            this._hitTestPoints = GrapeCity.ActiveReports.Design.HitTestPoints.HitNull;
        }

        /// <summary>
        /// Returns the drag delta corrected so the nearest snappable edges line up. The snap points
        /// are moved by the raw delta, matched against the fixed points, and the per-axis
        /// correction from Snap is added back to the delta.
        /// </summary>
        public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
        {
            SizeF result = delta;
            if (this._movingControlViews == null)
            {
                throw new InvalidOperationException("No beginMove call was made");
            }
            // With the NoSnap flag set, the raw delta passes through unchanged and no snap points
            // are computed.
            if ((options & MoveControlsOptions.NoSnap) != MoveControlsOptions.None)
            {
                return result;
            }
            this.EnsureSnapPointsCalculated(options);
            // Each cached moving point is shifted by the raw delta, giving where the control would
            // land before snapping.
            IEnumerable<SnapPoint2> arg = from point in this._movingSnapPoints
                select point.Move(delta);
            SnapPoint2[] movingSnapPoints = arg.ToArray();
            // Resizing is assumed only when options equals Resize exactly; Resize combined with
            // any other flag takes the moving branch of Snap.
            SnapResult2 snapResult = SnapController.Snap(movingSnapPoints, this._fixedSnapPoints, this.DoHorizontalSnap, this.DoVerticalSnap, this.Sensitivity, this._snapDistance, delta, options ==MoveControlsOptions.Resize);
            // The surface constraints service receives the last snap result. If neither axis found
            // a target, it receives a result with null points and zero deltas, so stale matches
            // from an earlier call do not linger.
            DesignSurfaceConstraints service = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(this.ServiceProvider, "Service not found") as DesignSurfaceConstraints;
            if (service != null)
            {
                if (!snapResult.HorizontalSnapPoint.IsEmpty || !snapResult.VerticalSnapPoint.IsEmpty)
                {
                    service.MoveResult = snapResult;
                }
                else
                {
                    service.MoveResult = new SnapResult2(null, 0f, null, 0f);
                }
            }
            // Example: the drag delta width is 100 and, after moving, a left edge sits at 1050
            // while a fixed left edge is at 1000 within range. The horizontal delta is -50, so the
            // returned width is 50 and the edge lands on 1000.
            result.Width += snapResult.HorizontalDelta;
            result.Height += snapResult.VerticalDelta;
            return result;
        }

        /// <summary>
        /// Computes a keyboard-style step: on each axis, the distance to the nearest fixed point
        /// lying ahead in the step's direction. An axis with no target ahead, or with snapping off,
        /// yields 0.
        /// </summary>
        public SizeF MoveByStep(SizeF delta, MoveControlsOptions options, SnapLineType type)
        {
            if (this._movingControlViews == null)
            {
                throw new InvalidOperationException("No beginMove call was made");
            }
            // Only the direction of the delta is kept. Example: (7, -3) becomes (1, -1), and (0,
            // 4) becomes (0, 1).
            delta = new SizeF((float)Math.Sign(delta.Width), (float)Math.Sign(delta.Height));
            // The default one-unit step in the requested direction, returned only when snapping is
            // turned off.
            SizeF result = new SizeF(1f, 1f);
            result.Width *= delta.Width;
            result.Height *= delta.Height;
            if ((options & MoveControlsOptions.NoSnap) != MoveControlsOptions.None)
            {
                return result;
            }
            this.EnsureSnapPointsCalculated(options);
            // Replaces the one-unit step entirely. The result holds signed twip distances, not
            // unit counts.
            result = SnapController.CalculateNearestStep(delta, this._movingSnapPoints, this._fixedSnapPoints, type);
            // Zeroed after the search, so dragging a top or bottom handle never steps sideways,
            // and dragging a left or right handle never steps vertically.
            if (!this.DoHorizontalSnap)
            {
                result.Width = 0f;
            }
            if (!this.DoVerticalSnap)
            {
                result.Height = 0f;
            }
            return result;
        }

        /// <summary>
        /// Adds guide lines to the decoration layer for every moving/fixed pair that coincides
        /// after shifting by delta. Lines need near-exact matches, so delta should already be the
        /// snapped value returned by MoveControls.
        /// </summary>
        public void PaintDecoration(SizeF delta, MoveControlsOptions options)
        {
            if ((options & MoveControlsOptions.NoSnap) != MoveControlsOptions.None)
            {
                return;
            }
            this.EnsureSnapPointsCalculated(options);
            IEnumerable<SnapPoint2> movingSnapPoints = from point in this._movingSnapPoints
                select point.Move(delta);
            DecorationManager service = ReportDesignHelpers.GetService<DecorationManager>(this.ServiceProvider, "DecorationLayer");
            this.DrawSnapLines(service, movingSnapPoints, this._fixedSnapPoints, this.DoHorizontalSnap, this.DoVerticalSnap);
        }

        /// <summary>
        /// False while a top or bottom handle is dragged, since only the vertical edge moves then.
        /// True for every other handle and for a whole-control move (HitNull).
        /// </summary>
        private bool DoHorizontalSnap
        {
            get
            {
                return this._hitTestPoints != GrapeCity.ActiveReports.Design.HitTestPoints.HitBottom && this._hitTestPoints != GrapeCity.ActiveReports.Design.HitTestPoints.HitTop;
            }
        }

        /// <summary>
        /// False while a left or right handle is dragged. True otherwise, including HitNull.
        /// </summary>
        private bool DoVerticalSnap
        {
            get
            {
                return this._hitTestPoints != GrapeCity.ActiveReports.Design.HitTestPoints.HitLeft && this._hitTestPoints != GrapeCity.ActiveReports.Design.HitTestPoints.HitRight;
            }
        }

        /// <summary>
        /// Builds the moving snap points once per move. The fixed points are rebuilt on the first
        /// call, when options differ from the last call, or on every call while VolatileContainer
        /// is set. After a rebuild the moving points are converted into the unit of the fixed
        /// points.
        /// </summary>
        private void EnsureSnapPointsCalculated(MoveControlsOptions options)
        {
            // The moving points depend only on the views and handle, which stay the same for the
            // whole move, so they are built only when EndMove has cleared them.
            if (this._movingSnapPoints == null)
            {
                this._movingSnapPoints = new List<SnapPoint2>();
                foreach (ControlView controlView in this._movingControlViews)
                {
                    this._movingSnapPoints.AddRange(this.GetSnapPoints(controlView, this._hitTestPoints));
                }
            }
            // Reusing the fixed points is allowed only if options are unchanged, they already
            // exist and the VolatileContainer flag is absent.
            if (options == this._moveOptions && this._fixedSnapPoints != null && (options & MoveControlsOptions.VolatileContainer) == MoveControlsOptions.None)
            {
                return;
            }
            this._moveOptions = options;
            // The existing list is emptied and reused rather than replaced.
            if (this._fixedSnapPoints != null)
            {
                this._fixedSnapPoints.Clear();
            }
            else
            {
                this._fixedSnapPoints = new List<SnapPoint2>();
            }
            // The surface's own edges come first and carry the Container flag. This makes
            // AreSnappable match them only against edges of the same type.
            IEnumerable<SnapPoint2> snapPoints = this.GetSnapPoints(this._designSurface, GrapeCity.ActiveReports.Design.HitTestPoints.HitNull);
            this._fixedSnapPoints.AddRange(from SnapPoint2 cp in snapPoints
                select cp.AddSnapLineType(SnapLineType.Container));
            // A null result returns early, which skips the unit conversion below.
            IEnumerable<ControlView> fixedControlViews = this.GetFixedControlViews(options);
            if (fixedControlViews == null)
            {
                return;
            }
            foreach (ControlView controlView in fixedControlViews)
            {
                this._fixedSnapPoints.AddRange(this.GetSnapPoints(controlView, GrapeCity.ActiveReports.Design.HitTestPoints.HitNull));
            }
            // Takes the unit from the first fixed point with a defined left edge. If no fixed
            // point has one, the moving points keep their own units.
            SnapPoint2 firstOrDefault = (from cr in this._fixedSnapPoints
                where cr.ComponentLeft.IsUndefined != true
                select cr).FirstOrDefault<SnapPoint2>();
            Length.Unit? unit = (firstOrDefault != null) ? new Length.Unit?(firstOrDefault.ComponentLeft.OriginalUnit) : null;
            if (unit == null)
            {
                return;
            }
            // Conversion runs after every fixed rebuild. The moving lengths then share the unit of
            // the fixed lengths they are later subtracted from or assigned into.
            this._movingSnapPoints = this.ConvertPoints(this._movingSnapPoints, unit.Value);
        }

        /// <summary>
        /// Rewrites all four edges of each point, in place, as lengths in the target unit, and
        /// returns the same list. A unit other than centimeters, inches, points or picas leaves the
        /// points unchanged.
        /// </summary>
        private List<SnapPoint2> ConvertPoints(List<SnapPoint2> movingSnapsPoints, Length.Unit unit)
        {
            for (int i = 0; i < movingSnapsPoints.Count; i++)
            {
                if (unit == Length.Unit.Centimeters)
                {
                    movingSnapsPoints[i].ComponentLeft = new Length((double)movingSnapsPoints[i].ComponentLeft.ToCentimeters(), unit);
                    movingSnapsPoints[i].ComponentBottom = new Length((double)movingSnapsPoints[i].ComponentBottom.ToCentimeters(), unit);
                    movingSnapsPoints[i].ComponentRight = new Length((double)movingSnapsPoints[i].ComponentRight.ToCentimeters(), unit);
                    movingSnapsPoints[i].ComponentTop = new Length((double)movingSnapsPoints[i].ComponentTop.ToCentimeters(), unit);
                }
                else if (unit == Length.Unit.Inches)
                {
                    movingSnapsPoints[i].ComponentLeft = new Length((double)movingSnapsPoints[i].ComponentLeft.ToInches(), unit);
                    movingSnapsPoints[i].ComponentBottom = new Length((double)movingSnapsPoints[i].ComponentBottom.ToInches(), unit);
                    movingSnapsPoints[i].ComponentRight = new Length((double)movingSnapsPoints[i].ComponentRight.ToInches(), unit);
                    movingSnapsPoints[i].ComponentTop = new Length((double)movingSnapsPoints[i].ComponentTop.ToInches(), unit);
                }
                else if (unit == Length.Unit.Points)
                {
                    movingSnapsPoints[i].ComponentLeft = new Length((double)movingSnapsPoints[i].ComponentLeft.ToPoints(), unit);
                    movingSnapsPoints[i].ComponentBottom = new Length((double)movingSnapsPoints[i].ComponentBottom.ToPoints(), unit);
                    movingSnapsPoints[i].ComponentRight = new Length((double)movingSnapsPoints[i].ComponentRight.ToPoints(), unit);
                    movingSnapsPoints[i].ComponentTop = new Length((double)movingSnapsPoints[i].ComponentTop.ToPoints(), unit);
                }
                else if (unit == Length.Unit.Picas)
                {
                    movingSnapsPoints[i].ComponentLeft = new Length((double)movingSnapsPoints[i].ComponentLeft.ToPica(), unit);
                    movingSnapsPoints[i].ComponentBottom = new Length((double)movingSnapsPoints[i].ComponentBottom.ToPica(), unit);
                    movingSnapsPoints[i].ComponentRight = new Length((double)movingSnapsPoints[i].ComponentRight.ToPica(), unit);
                    movingSnapsPoints[i].ComponentTop = new Length((double)movingSnapsPoints[i].ComponentTop.ToPica(), unit);
                }
            }
            return movingSnapsPoints;
        }

        /// <summary>
        /// Lists the control views that moving controls may snap to. Returns null only when options
        /// equals NoSnap exactly.
        /// </summary>
        private IEnumerable<ControlView> GetFixedControlViews(MoveControlsOptions options)
        {
            if (options == MoveControlsOptions.NoSnap)
            {
                return null;
            }
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner reportDefinitionDesigner = ReportDesignHelpers.GetReportDefinitionDesigner(this._designSurface.Component);
            // Prefers the whole report's snap glyphs when a report definition designer exists,
            // falling back to the surface's own. The surface glyph is removed because its edges
            // are already added as container points. Every remaining glyph must be a ControlView
            // or the cast throws.
            IEnumerable<ControlView> enumerable = ((reportDefinitionDesigner != null) ? reportDefinitionDesigner.GetAllSnapGlyphs() : this._designSurface.GetAllSnapGlyphs()).Except(new Glyph[] { this._designSurface }).Cast<ControlView>();
            // For an exact Copy, the moving views themselves stay in the result as targets.
            if (options == MoveControlsOptions.Copy)
            {
                return enumerable;
            }
            // Collects every snap glyph nested under a moving glyph. These children travel with
            // their parent, so they and the moving views are removed from the targets.
            IEnumerable<ControlView> enumerable2 = this._movingControlViews.OfType<Glyph>()
                                           .SelectMany(cd => cd.GetAllSnapGlyphs().Cast<ControlView>());
            return enumerable.Except(enumerable2).Except(this._movingControlViews);
        }

        /// <summary>
        /// For each axis, finds the moving/fixed pair that may snap and whose coordinates lie
        /// within snapDistance × sensitivity. It keeps the pair with the smallest gap. The returned
        /// deltas are fixed minus moving, so adding them to the drag delta lands the moving edge on
        /// the fixed one.
        /// </summary>
        internal static SnapResult2 Snap(IEnumerable<SnapPoint2> movingSnapPoints, IEnumerable<SnapPoint2> fixedSnapPoints, bool doHorizontalSnap, bool doVerticalSnap, float sensitivity, float snapDistance, SizeF delta = default(SizeF), bool isResizing = false)
        {
            // With both axes disabled, no pairs are examined and both deltas are zero.
            if (!doHorizontalSnap && !doVerticalSnap)
            {
                return new SnapResult2(SnapPoint2.Empty, 0f, SnapPoint2.Empty, 0f);
            }
            // Infinity stands for "no match yet": any in-range distance beats it in the comparison
            // below. It also tells the resize step afterwards whether a match was found.
            float horizontalDelta = float.PositiveInfinity;
            SnapPoint2 horizontalSnapPoint = SnapPoint2.Empty;
            SnapPoint2 horizontalMovingPoint = SnapPoint2.Empty;
            SnapPoint2 horizontalFixedPoint = SnapPoint2.Empty;
            float verticalDelta = float.PositiveInfinity;
            SnapPoint2 verticalSnapPoint = SnapPoint2.Empty;
            SnapPoint2 verticalMovingPoint = SnapPoint2.Empty;
            SnapPoint2 verticalFixedPoint = SnapPoint2.Empty;
            foreach (SnapPoint2 movingPoint in movingSnapPoints)
            {
                foreach (SnapPoint2 fixedPoint in fixedSnapPoints)
                {
                    if (SnapController.AreSnappable(fixedPoint, movingPoint))
                    {
                        // Whether a pair counts on the X axis is decided by the fixed point's
                        // direction, not the moving point's.
                        if (doHorizontalSnap && SnapController.IsHorizontalSnapDirection(fixedPoint.SnapDirection))
                        {
                            float range = snapDistance * sensitivity;
                            // The range test is inclusive at both ends. Example: with range 75 and
                            // a fixed X of 1000, moving X values from 925 to 1075 qualify.
                            if (fixedPoint.X - range <= movingPoint.X && movingPoint.X <= fixedPoint.X + range)
                            {
                                float distance = fixedPoint.X - movingPoint.X;
                                // A strict comparison keeps the first pair found on ties. Example:
                                // moving X 1040 against fixed X 1000 and 1100 gives -40 and 60, so
                                // -40 wins.
                                if (Math.Abs(distance) < Math.Abs(horizontalDelta))
                                {
                                    horizontalDelta = distance;
                                    if (isResizing)
                                    {
                                        horizontalMovingPoint = movingPoint;
                                        horizontalFixedPoint = fixedPoint;
                                    }
                                    else
                                    {
                                        // Every improvement rewrites the offsets of that moving
                                        // point, so earlier candidates that lost may also carry
                                        // changed offsets.
                                        horizontalSnapPoint = SnapController.UpdateMovingSnapPoint(movingPoint, fixedPoint);
                                    }
                                }
                            }
                        }
                        if (doVerticalSnap && SnapController.IsVerticalSnapDirection(fixedPoint.SnapDirection))
                        {
                            float range2 = snapDistance * sensitivity;
                            if (fixedPoint.Y - range2 <= movingPoint.Y && movingPoint.Y <= fixedPoint.Y + range2)
                            {
                                float distance2 = fixedPoint.Y - movingPoint.Y;
                                if (Math.Abs(distance2) < Math.Abs(verticalDelta))
                                {
                                    verticalDelta = distance2;
                                    if (isResizing)
                                    {
                                        verticalMovingPoint = movingPoint;
                                        verticalFixedPoint = fixedPoint;
                                    }
                                    else
                                    {
                                        verticalSnapPoint = SnapController.UpdateMovingSnapPoint(movingPoint, fixedPoint);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The resize update changes the moving point, so it is made once, for the nearest pair.
            if (isResizing && !float.IsInfinity(horizontalDelta))
            {
                horizontalSnapPoint = SnapController.UpdateResizingSnapPoint(horizontalMovingPoint, horizontalFixedPoint, delta);
            }
            if (isResizing && !float.IsInfinity(verticalDelta))
            {
                verticalSnapPoint = SnapController.UpdateResizingSnapPoint(verticalMovingPoint, verticalFixedPoint, delta);
            }
            // Axes without a match report a zero correction, leaving the drag delta unchanged on
            // that axis.
            horizontalDelta = float.IsInfinity(horizontalDelta) ? 0f : horizontalDelta;
            verticalDelta = float.IsInfinity(verticalDelta) ? 0f : verticalDelta;
            return new SnapResult2(horizontalSnapPoint, horizontalDelta, verticalSnapPoint, verticalDelta);
        }

        /// <summary>
        /// Records, as a Length difference, how far the matched moving edge must shift to sit on
        /// the fixed edge. Horizontal offsets go to OffsetLeft and vertical ones to OffsetTop. The
        /// fixed type is tested with HasFlag, so the Container flag does not block a match. The
        /// moving type must equal one edge exactly. The same object is returned.
        /// </summary>
        internal static SnapPoint2 UpdateMovingSnapPoint(SnapPoint2 movingSnapPoint, SnapPoint2 nearestPoint)
        {
            if (nearestPoint.SnapLineType.HasFlag(SnapLineType.BoundRight))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundLeft)
                {
                    // Example: a fixed right edge at 2in and a moving left edge at 1.9in give
                    // OffsetLeft 0.1in, so the two controls abut.
                    movingSnapPoint.OffsetLeft = nearestPoint.ComponentRight - movingSnapPoint.ComponentLeft;
                }
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundRight)
                {
                    movingSnapPoint.OffsetLeft = nearestPoint.ComponentRight - movingSnapPoint.ComponentRight;
                }
            }
            if (nearestPoint.SnapLineType.HasFlag(SnapLineType.BoundLeft))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundLeft)
                {
                    movingSnapPoint.OffsetLeft = nearestPoint.ComponentLeft - movingSnapPoint.ComponentLeft;
                }
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundRight)
                {
                    movingSnapPoint.OffsetLeft = nearestPoint.ComponentLeft - movingSnapPoint.ComponentRight;
                }
            }
            if (nearestPoint.SnapLineType.HasFlag(SnapLineType.BoundTop))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundTop)
                {
                    movingSnapPoint.OffsetTop = nearestPoint.ComponentTop - movingSnapPoint.ComponentTop;
                }
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundBottom)
                {
                    movingSnapPoint.OffsetTop = nearestPoint.ComponentTop - movingSnapPoint.ComponentBottom;
                }
            }
            if (nearestPoint.SnapLineType.HasFlag(SnapLineType.BoundBottom))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundTop)
                {
                    movingSnapPoint.OffsetTop = nearestPoint.ComponentBottom - movingSnapPoint.ComponentTop;
                }
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundBottom)
                {
                    movingSnapPoint.OffsetTop = nearestPoint.ComponentBottom - movingSnapPoint.ComponentBottom;
                }
            }
            return movingSnapPoint;
        }

        /// <summary>
        /// For a resize, moves the matched moving edge onto the fixed edge's value. It then adds
        /// the drag on the other axis to the edge given by the handle, so a corner drag keeps its
        /// unsnapped component.
        /// </summary>
        internal static SnapPoint2 UpdateResizingSnapPoint(SnapPoint2 movingSnapPoint, SnapPoint2 nearestPoint, SizeF delta)
        {
            if (nearestPoint.SnapLineType.HasFlag(SnapLineType.BoundRight))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundLeft)
                {
                    movingSnapPoint.ComponentLeft = nearestPoint.ComponentRight;
                    // After a horizontal snap, the vertical part of the drag is applied to the top
                    // or bottom edge, as chosen by the handle.
                    UpdateTopOrBottodalteVikSize(movingSnapPoint, delta);
                }
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundRight)
                {
                    movingSnapPoint.ComponentRight = nearestPoint.ComponentRight;
                    UpdateTopOrBottodalteVikSize(movingSnapPoint, delta);
                }
            }
            if (nearestPoint.SnapLineType.HasFlag(SnapLineType.BoundLeft))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundLeft)
                {
                    movingSnapPoint.ComponentLeft = nearestPoint.ComponentLeft;
                    UpdateTopOrBottodalteVikSize(movingSnapPoint, delta);
                }
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundRight)
                {
                    movingSnapPoint.ComponentRight = nearestPoint.ComponentLeft;
                    UpdateTopOrBottodalteVikSize(movingSnapPoint, delta);
                }
            }
            if (nearestPoint.SnapLineType.HasFlag(SnapLineType.BoundTop))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundTop)
                {
                    movingSnapPoint.ComponentTop = nearestPoint.ComponentTop;
                    // After a vertical snap, the horizontal part of the drag is applied to the
                    // left or right edge, as chosen by the handle.
                    UpdateLeftOrRigthComponentSize(movingSnapPoint, delta);
                }
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundBottom)
                {
                    movingSnapPoint.ComponentBottom = nearestPoint.ComponentTop;
                    UpdateLeftOrRigthComponentSize(movingSnapPoint, delta);
                }
            }
            if (nearestPoint.SnapLineType.HasFlag(SnapLineType.BoundBottom))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundTop)
                {
                    movingSnapPoint.ComponentTop = nearestPoint.ComponentBottom;
                    UpdateLeftOrRigthComponentSize(movingSnapPoint, delta);
                }
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundBottom)
                {
                    movingSnapPoint.ComponentBottom = nearestPoint.ComponentBottom;
                    UpdateLeftOrRigthComponentSize(movingSnapPoint, delta);
                }
            }
            return movingSnapPoint;
        }

        /// <summary>
        /// Adds delta.Width, read as twips, to the left edge for left-side handles or to the right
        /// edge for right-side handles. Top, bottom and HitNull handles change nothing.
        /// </summary>
        private static SnapPoint2 UpdateLeftOrRigthComponentSize(SnapPoint2 movingSnapPoint, SizeF delta)
        {
            // Example: a delta width of 1440 twips with a left edge held in inches becomes 1in.
            Length width = Length.FromTwips(
                delta.Width, movingSnapPoint.ComponentLeft.OriginalUnit);
            if (movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitLeft ||
               movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitUpperLeft ||
               movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitLowerLeft)
            {
                movingSnapPoint.ComponentLeft = movingSnapPoint.ComponentLeft + width;
            }
            else if (
                movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitRight ||
               movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitUpperRight ||
               movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitLowerRight)
            {
                movingSnapPoint.ComponentRight = movingSnapPoint.ComponentRight + width;
            }
            return movingSnapPoint;
        }

        /// <summary>
        /// Adds delta.Height, read as twips, to the top edge for upper handles or to the bottom
        /// edge for lower handles. Left, right and HitNull handles change nothing.
        /// </summary>
        private static SnapPoint2 UpdateTopOrBottodalteVikSize(SnapPoint2 movingSnapPoint, SizeF delta)
        {
            Length height = Length.FromTwips(delta.Height, movingSnapPoint.ComponentTop.OriginalUnit);
            if (movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitTop || 
                movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitUpperLeft ||
                movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitUpperRight)
            {
                movingSnapPoint.ComponentTop = movingSnapPoint.ComponentTop + height;
            }
            else if (
                movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitBottom ||
                movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitLowerRight ||
                movingSnapPoint.HitPoint == GrapeCity.ActiveReports.Design.HitTestPoints.HitLowerLeft)
            {
                movingSnapPoint.ComponentBottom = movingSnapPoint.ComponentBottom + height;
            }
            return movingSnapPoint;
        }

        /// <summary>
        /// The first argument is the fixed point and the second the moving one at every call site
        /// here. Like edges always match. Opposite edges match only when the fixed point is not a
        /// container edge. Top and bottom edges never match across sections.
        /// </summary>
        private static bool AreSnappable(SnapPoint2 fpt, SnapPoint2 fpp)
        {
            // The Container flag is masked off so edge types can be compared directly.
            SnapLineType snapLineType = fpp.SnapLineType & ~SnapLineType.Container;
            SnapLineType snapLineType2 = fpt.SnapLineType & ~SnapLineType.Container;
            // Points from different sections keep only their left and right edges, because their
            // vertical coordinates are not comparable.
            if (fpt.SectionIndex != fpp.SectionIndex)
            {
                if (snapLineType == SnapLineType.BoundTop || snapLineType == SnapLineType.BoundBottom)
                {
                    return false;
                }
            }
            if (snapLineType == snapLineType2)
            {
                return true;
            }

            // Reached only for unlike edge types. Container edges accept only like edges: a moving
            // left edge can align with the surface's left edge but not sit against its right.
            if ((fpt.SnapLineType & SnapLineType.Container) == SnapLineType.Container)
            {
                return false;
            }
            // Opposite edges make neighbours touch. Example: a moving left edge may snap to
            // another control's right edge.
            if ((snapLineType == SnapLineType.BoundLeft && snapLineType2 == SnapLineType.BoundRight) || 
                (snapLineType == SnapLineType.BoundRight && snapLineType2 == SnapLineType.BoundLeft) ||
                (snapLineType == SnapLineType.BoundTop && snapLineType2 == SnapLineType.BoundBottom) ||
                (snapLineType == SnapLineType.BoundBottom && snapLineType2 == SnapLineType.BoundTop))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For each axis, returns the smallest non-zero gap lying in the step's direction, signed
        /// by that direction. Zero is returned when nothing lies ahead, or when a moving point
        /// already sits on a container edge whose type is in snapLineTypes.
        /// </summary>
        private static SizeF CalculateNearestStep(SizeF delta, IEnumerable<SnapPoint2> movingSnapPoints, IEnumerable<SnapPoint2> fixedSnapPoints, SnapLineType snapLineTypes)
        {
            // Both axes start at +infinity, meaning "nothing found ahead yet".
            SizeF empty = new SizeF(float.PositiveInfinity, float.PositiveInfinity);
            foreach (SnapPoint2 fpt in movingSnapPoints)
            {
                foreach (SnapPoint2 fpp in fixedSnapPoints)
                {
                    if (SnapController.AreSnappable(fpp, fpt))
                    {
                        // True only for a surface edge that shares at least one flag with the
                        // requested snapLineTypes.
                        bool isRequestedContainerEdge = (fpp.SnapLineType & SnapLineType.Container) == SnapLineType.Container && ((int)fpp.SnapLineType & (int)snapLineTypes) > 0;
                        if ((fpp.SnapDirection & SnapDirection.Horizontal) != 0)
                        {
                            float dx = fpp.X - fpt.X;
                            // Gaps under 0.001 count as already aligned and are never a step
                            // target. On a requested container edge, -infinity is stored: later
                            // Math.Min calls cannot raise it, and it ends as a zero step.
                            if (Math.Abs(dx) < 0.001f)
                            {
                                if (isRequestedContainerEdge)
                                {
                                    empty.Width = float.NegativeInfinity;
                                }
                            }
                            else if (Math.Sign(dx) == delta.Width)
                            {
                                // Only points ahead count: Math.Sign(dx) must equal the normalized
                                // direction. A zero direction never matches, so that axis ends at
                                // 0.
                                empty.Width = Math.Min(empty.Width, Math.Abs(dx));
                            }
                        }
                        if ((fpp.SnapDirection & SnapDirection.Vertical) != 0)
                        {
                            float dy = fpp.Y - fpt.Y;
                            if (Math.Abs(dy) < 0.001f)
                            {
                                if (isRequestedContainerEdge)
                                {
                                    empty.Height = float.NegativeInfinity;
                                }
                            }
                            else if (Math.Sign(dy) == delta.Height)
                            {
                                empty.Height = Math.Min(empty.Height, Math.Abs(dy));
                            }
                        }
                    }
                }
            }
            // Infinity of either sign becomes 0: +infinity means no target ahead, and -infinity
            // means blocked at a container edge.
            if (float.IsInfinity(empty.Width))
            {
                empty.Width = 0f;
            }
            if (float.IsInfinity(empty.Height))
            {
                empty.Height = 0f;
            }
            // Reapplies the direction. Example: a nearest gap of 240 with direction -1 returns
            // -240.
            empty.Width *= delta.Width;
            empty.Height *= delta.Height;
            return empty;
        }

        /// <summary>
        /// Turns a twip location into an integer display point. When the report has a definition
        /// designer whose first section control is a ReportComponentDesigner, the location is first
        /// made relative to that report and the result is shifted by that control's glyph position.
        /// </summary>
        internal Point ConvertSnapCoordinates(PointF location, GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph glyph)
        {
            GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService service = ReportDesignHelpers.GetService<GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService>(this.ServiceProvider, "ConversionService");
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner reportDefinitionDesigner = ReportDesignHelpers.GetReportDefinitionDesigner(glyph.Component);
            Point point = Point.Empty;
            if (reportDefinitionDesigner != null)
            {
                GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner reportComponentDesigner = reportDefinitionDesigner.SectionsPanel.Controls[0] as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner;
                if (reportComponentDesigner != null)
                {
                    location -= reportComponentDesigner.GetReportOffset();
                    point = reportComponentDesigner.ControlGlyph.Bounds.Location;
                }
            }
            // Without a matching designer the offset stays Point.Empty, so only the
            // twip-to-display conversion applies.
            return new Point(service.HorizontalTwipsToDisplayUnits(location.X) + point.X, service.VerticalTwipsToDisplayUnits(location.Y) + point.Y);
        }

        /// <summary>
        /// Adds one SnapLinePainter for each snappable pair whose coordinates on an enabled axis
        /// are practically equal. Nothing is drawn without a decoration layer or when both axes are
        /// off.
        /// </summary>
        private void DrawSnapLines(DecorationManager decorationLayer, IEnumerable<SnapPoint2> movingSnapPoints, IEnumerable<SnapPoint2> fixedSnapPoints, bool doHorizontalSnap, bool doVerticalSnap)
        {
            if (decorationLayer == null)
            {
                return;
            }
            if (!doHorizontalSnap && !doVerticalSnap)
            {
                return;
            }
            // Both match distances are 0.001 × 1, so lines show only for edges that already
            // coincide, not for edges merely within snap range.
            float xMatchDistance = SnapMatchDistance * this.Sensitivity; // dragging horizontally, show vertical lines
            float yMatchDistance = SnapMatchDistance * this.Sensitivity; // dragging vertically, show horizontal lines
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner reportComponentDesigner = this._designSurface.ComponentDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner;
            // The line colour comes from the designer's back colour, through GetDesignerBackColor
            // when a ReportComponentDesigner is present.
            Color lineColor = (reportComponentDesigner != null) ? reportComponentDesigner.GetDesignerBackColor() : this._designSurface.ComponentDesigner.BackColor;
            ReportDesignHelpers.GetService<GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService>(this.ServiceProvider, "ConversionService");
            ReportDesignHelpers.GetService<ISelectionService>(this.ServiceProvider, "SelectionService");
            foreach (SnapPoint2 fpp in movingSnapPoints)
            {
                foreach (SnapPoint2 fpt in fixedSnapPoints)
                {
                    if (SnapController.AreSnappable(fpt, fpp))
                    {
                        if (doHorizontalSnap)
                        {
                            if (SnapController.IsHorizontalSnapDirection(fpp.SnapDirection))
                            {
                                // Unlike Snap, the direction test here uses the moving point's
                                // direction.
                                if (Math.Abs(fpt.X - fpp.X) < xMatchDistance)
                                {
                                    PointF location = (PointF)fpp;
                                    PointF location2 = (PointF)fpt;
                                    // Both endpoints take the average X, so the painted line is
                                    // exactly vertical even when the points differ by up to the
                                    // match distance.
                                    location.X = (location2.X = (location.X + location2.X) / 2f);
                                    SnapLinePainter item = new SnapLinePainter(fpp.SnapLineType, this.ConvertSnapCoordinates(location, this._designSurface), this.ConvertSnapCoordinates(location2, this._designSurface), lineColor);
                                    decorationLayer.Add(item);
                                }
                            }
                        }
                        if (doVerticalSnap)
                        {
                            if (SnapController.IsVerticalSnapDirection(fpp.SnapDirection))
                            {
                                if (Math.Abs(fpt.Y - fpp.Y) < yMatchDistance)
                                {
                                    PointF location3 = (PointF)fpp;
                                    PointF location4 = (PointF)fpt;
                                    // Both endpoints take the average Y, so the painted line is
                                    // exactly horizontal.
                                    location3.Y = (location4.Y = (location3.Y + location4.Y) / 2f);
                                    SnapLinePainter item2 = new SnapLinePainter(fpp.SnapLineType, this.ConvertSnapCoordinates(location3, this._designSurface), this.ConvertSnapCoordinates(location4, this._designSurface), lineColor);
                                    decorationLayer.Add(item2);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when every Vertical bit is set in direction.
        /// </summary>
        private static bool IsVerticalSnapDirection(SnapDirection direction)
        {
            return (direction & SnapDirection.Vertical) == SnapDirection.Vertical;
        }

        private static bool IsHorizontalSnapDirection(SnapDirection direction)
        {
            return (direction & SnapDirection.Horizontal) == SnapDirection.Horizontal;
        }

        /// <summary>
        /// HitNull selects the view's fixed points, used for targets and whole-control moves. Any
        /// other handle selects the points that move with that handle. In multi-section reports,
        /// each point is also tagged with its section index so AreSnappable can compare sections.
        /// </summary>
        internal IEnumerable<SnapPoint2> GetSnapPoints(ControlView controlView, GrapeCity.ActiveReports.Design.HitTestPoints hitTestPoints)
        {
            IEnumerable<SnapPoint2> enumerable = (hitTestPoints == GrapeCity.ActiveReports.Design.HitTestPoints.HitNull) ? controlView.GetFixedPoints() : controlView.GetMovingPoints(hitTestPoints);
            if (this._isMultiSection)
            {
                ISectionIndexProvider sectionProvider = controlView as ISectionIndexProvider;
                if (sectionProvider != null)
                {
                    int indexSection = sectionProvider.GetSectionIndex();
                    // The tagging is deferred and runs when the sequence is enumerated, for
                    // example inside AddRange.
                    enumerable = from cc in enumerable
                                 select cc.SetSectionIndex(indexSection);
                }
            }
            return enumerable;
        }

        /// <summary>
        /// The tolerance below which a moving and a fixed coordinate count as coinciding when guide
        /// lines are drawn.
        /// </summary>
        public const float SnapMatchDistance = 0.001f;

        internal const int DefaultSnapPixels = 5;

        private IList<ControlView> _movingControlViews;

        /// <summary>
        /// Built lazily per move from the moving views, then converted to the fixed points' unit.
        /// It is cleared only by EndMove.
        /// </summary>
        private List<SnapPoint2> _movingSnapPoints;

        /// <summary>
        /// Surface edges (container-tagged) followed by the edges of the target controls. Rebuilt
        /// according to the move options.
        /// </summary>
        private List<SnapPoint2> _fixedSnapPoints;

        private HitTestPoints _hitTestPoints;

        private MoveControlsOptions _moveOptions;

        private readonly float _sensitivity = 1f;

        private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph _designSurface;

        private readonly bool _isMultiSection;

        /// <summary>
        /// The snap range in design twips, equal to 5 display units, set once in the constructor.
        /// </summary>
        private readonly float _snapDistance;
    }
}
