/*
 * Works out how far a drag, resize or keyboard step of design-surface controls should be adjusted
 * so that the controls' edges line up with nearby controls or the container, and draws the
 * matching guide lines. A move runs in a fixed order: BeginMove records the dragged controls and
 * the grabbed handle, then MoveControls, MoveByStep or PaintDecoration may be called any number of
 * times, and EndMove drops the cached state. Snap points of the moving controls are built once per
 * move, while the fixed points of the container and other controls are rebuilt whenever the move
 * options change. The static Snap, UpdateMovingSnapPoint, UpdateResizingSnapPoint and AreSnappable
 * methods do the pairwise matching and hold no state of their own.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ControlMoveSnapper : ControlBehaviorBase
    {
        /// <summary>
        /// Tolerance for treating two snap coordinates as already aligned; it is used both for
        /// keyboard stepping and for deciding which guide lines to draw.
        /// </summary>
        public const Single SnapMatchDistance = 0.001F;
        /// <summary>
        /// Screen distance in pixels inside which a drag is pulled onto a snap line; the
        /// constructor turns it into design twips.
        /// </summary>
        internal const int DefaultSnapPixels = 5;


        /// <summary>
        /// Copy of the controls passed to BeginMove; null outside a move, which MoveControls and
        /// MoveByStep reject.
        /// </summary>
        private IList<ControlView> _movingControlViews = null;
        /// <summary>
        /// Built lazily from _movingControlViews and the grabbed handle, and reused until EndMove
        /// sets it back to null.
        /// </summary>
        private List<SnapPoint2> _movingSnapPoints = null;
        /// <summary>
        /// Points of the container and the other controls that the moving points may snap to;
        /// rebuilt by EnsureSnapPointsCalculated when the options change.
        /// </summary>
        private List<SnapPoint2> _fixedSnapPoints = null;
        private HitTestPoints _hitTestPoints;
        /// <summary>
        /// Options used the last time the fixed points were built, so a change can be detected.
        /// </summary>
        private MoveControlsOptions _moveOptions = MoveControlsOptions.None;
        private readonly Single _sensitivity = 1.0f;
        private readonly DdrDesigner.Behavior.Glyph _designSurface;
        private readonly bool _isMultiSection;
        /// <summary>
        /// Capture distance in design twips derived from DefaultSnapPixels.
        /// </summary>
        private readonly float _snapDistance;
        private IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Needs a sited glyph: the site is the service provider used to find the conversion,
        /// decoration, selection and behavior services.
        /// </summary>
        internal ControlMoveSnapper(DdrDesigner.Behavior.Glyph designSurface)
        {
            _designSurface = designSurface;
            _isMultiSection = DesignerUtilities.IsMultiSectionReport(_designSurface.Component);
            // A report component designer converts the pixel distance with its own conversion
            // service, so any scale it applies is honoured; other designers use the unscaled
            // conversion.
            _snapDistance = _designSurface.ComponentDesigner is DdrDesigner.Designers.ReportComponentDesigner componentDesigner
                ? componentDesigner.ConversionService.XToDesignTwips(DefaultSnapPixels)
                : ConversionService.XToDesignTwipsUnscaled(DefaultSnapPixels);

            ServiceProvider = designSurface.Component.Site;

            // This check runs after the snap distance has been worked out, so an unsited component
            // fails only here.
            if (ServiceProvider == null)
            {
                throw new ArgumentException("unsited component");
            }
        }

        private Single Sensitivity
        {
            get { return _sensitivity; }
        }


        public HitTestPoints HitTestPoints
        {
            get { return _hitTestPoints; }
        }

        /// <summary>
        /// Starts a move: takes a copy of the list so later changes to the caller's list do not
        /// affect it, and resets the remembered options. Moving snap points are built only while
        /// that cache is null, so EndMove must run between two moves for the new controls' points
        /// to be used.
        /// </summary>
        public void BeginMove(IList<ControlView> controlViews, HitTestPoints hitTestPoints)
        {
            if (controlViews is null)
            {
                throw new ArgumentNullException("controlViews");
            }

            _movingControlViews = new List<ControlView>(controlViews);
            _hitTestPoints = hitTestPoints;
            _moveOptions = MoveControlsOptions.None;
        }

        /// <summary>
        /// Ends a move by releasing all three caches and resetting the handle to HitNull, so the
        /// next move starts from scratch.
        /// </summary>
        public void EndMove()
        {
            if (_fixedSnapPoints is not null)
            {
                _fixedSnapPoints.Clear();
                _fixedSnapPoints = null;
            }

            if (!(_movingSnapPoints is null))
            {
                _movingSnapPoints.Clear();
                _movingSnapPoints = null;
            }

            if (!(_movingControlViews is null))
            {
                _movingControlViews.Clear();
                _movingControlViews = null;
            }

            _hitTestPoints = HitTestPoints.HitNull;
        }

        /// <summary>
        /// Returns the drag delta adjusted so that the nearest snappable edge lands exactly on a
        /// snap line. For example, with a fixed edge at X 1000, a moving edge that the delta brings
        /// to X 1040 and a capture distance of 75, the horizontal match is -40 and the returned
        /// width is the input width minus 40. With NoSnap set, the delta comes back unchanged and
        /// no snap result is published.
        /// </summary>
        public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
        {
            if (_movingControlViews == null)
            {
                throw new InvalidOperationException("No beginMove call was made");
            }

            if ((options & MoveControlsOptions.NoSnap) != 0)
            {
                return delta;
            }

            EnsureSnapPointsCalculated(options);
            // The cached moving points are shifted by the current delta before matching, so the
            // check uses the position the controls would reach; resize handling is chosen only
            // when the options equal Resize exactly.
            SnapResult result = Snap(_movingSnapPoints.Select(p => p.Move(delta)).ToArray(),
                _fixedSnapPoints, DoHorizontalSnap, DoVerticalSnap,
                Sensitivity, _snapDistance, delta, options == MoveControlsOptions.Resize);

            // The snap result is handed to the behavior service only when it is a
            // SurfaceMoveService; a result with no snap point on either axis is replaced by an
            // empty one, so old guide information does not remain.
            var snapService = DesignerUtilities.GetService<BehaviorServiceBase>(ServiceProvider, "Service not found") as SurfaceMoveService;
            if (snapService is not null)
            {
                if (!result.HorizontalSnapPoint.IsEmpty || !result.VerticalSnapPoint.IsEmpty)
                {
                    snapService.MoveResult = result;
                }
                else
                {
                    snapService.MoveResult = new SnapResult(null, 0f, null, 0f);
                }
            }
            // HorizontalDelta and VerticalDelta are zero on an axis with no match, so that axis
            // keeps the caller's delta.
            delta.Width += result.HorizontalDelta;
            delta.Height += result.VerticalDelta;
            return delta;
        }

        /// <summary>
        /// Moves one keyboard step in the sign of the given direction: without snapping it returns
        /// a step of 1 per axis, otherwise the distance to the nearest snap line ahead on each
        /// axis.
        /// </summary>
        public SizeF MoveByStep(SizeF direction, MoveControlsOptions options, SnapLineType restrictedTypes)
        {
            if (_movingControlViews == null)
            {
                throw new InvalidOperationException("No beginMove call was made");
            }

            // Only the sign of each component is kept, so any magnitude becomes -1, 0 or 1.
            direction = new SizeF(Math.Sign(direction.Width), Math.Sign(direction.Height));
            var delta = new SizeF(1, 1);
            delta.Width *= direction.Width;
            delta.Height *= direction.Height;

            if ((options & MoveControlsOptions.NoSnap) != 0)
            {
                return delta;
            }

            EnsureSnapPointsCalculated(options);
            // The snapped step replaces the unit step completely; an axis with no snap line ahead
            // gets 0, not 1.
            delta = CalculateNearestStep(direction, _movingSnapPoints, _fixedSnapPoints, restrictedTypes);

            // An axis that the grabbed handle cannot move is zeroed, so a side handle steps along
            // one axis only.
            if (!DoHorizontalSnap)
            {
                delta.Width = 0;
            }

            if (!DoVerticalSnap)
            {
                delta.Height = 0;
            }

            return delta;

        }

        /// <summary>
        /// Adds guide lines for the edges that the delta brings into near-exact alignment; it must
        /// be called while a move is active, because the moving points are built from the controls
        /// passed to BeginMove.
        /// </summary>
        public void PaintDecoration(SizeF delta, MoveControlsOptions options)
        {
            if ((options & MoveControlsOptions.NoSnap) != 0)
            {
                return;
            }

            EnsureSnapPointsCalculated(options);

            var transfomedMovingPoints = _movingSnapPoints.Select(p => p.Move(delta));
            var decorationLayer = DesignerUtilities.GetService<DecorationManager>(ServiceProvider, "DecorationLayer");

            DrawSnapLines(decorationLayer, transfomedMovingPoints, _fixedSnapPoints, DoHorizontalSnap, DoVerticalSnap);
        }

        /// <summary>
        /// X-axis snapping is off only when the top or bottom handle is grabbed, since those resize
        /// only vertically.
        /// </summary>
        private Boolean DoHorizontalSnap
        {
            get
            {
                return _hitTestPoints != HitTestPoints.HitBottom &&
                    _hitTestPoints != HitTestPoints.HitTop;
            }
        }

        /// <summary>
        /// Y-axis snapping is off only when the left or right handle is grabbed.
        /// </summary>
        private Boolean DoVerticalSnap
        {
            get
            {
                return _hitTestPoints != HitTestPoints.HitLeft &&
                    _hitTestPoints != HitTestPoints.HitRight;
            }
        }

        /// <summary>
        /// Builds the moving points once per move and rebuilds the fixed points when the options
        /// differ from the last call, when none exist yet, or on every call while VolatileContainer
        /// is set.
        /// </summary>
        private void EnsureSnapPointsCalculated(MoveControlsOptions options)
        {
            if (_movingSnapPoints == null)
            {
                _movingSnapPoints = new List<SnapPoint2>();
                foreach (ControlView controlView in _movingControlViews)
                {
                    _movingSnapPoints.AddRange(GetSnapPoints(controlView, _hitTestPoints));
                }
            }

            // Returning early here keeps the fixed set from being rebuilt on every mouse move for
            // the same options.
            if (options == _moveOptions && _fixedSnapPoints != null &&
                (options & MoveControlsOptions.VolatileContainer) == 0)
            {
                return;
            }

            _moveOptions = options;

            if (_fixedSnapPoints != null)
            {
                _fixedSnapPoints.Clear();
            }
            else
            {
                _fixedSnapPoints = new List<SnapPoint2>();
            }

            // The container's own edges are tagged Container so AreSnappable and
            // CalculateNearestStep can treat them differently from sibling controls.
            var containerSnapPoints = GetSnapPoints(_designSurface, HitTestPoints.HitNull);

            _fixedSnapPoints.AddRange(containerSnapPoints.Select(p =>
                p.AddSnapLineType(SnapLineType.Container)));

            var fixedControlViews = GetFixedControlViews(options);

            // With NoSnap the fixed set holds only the container's points.
            if (fixedControlViews == null)
            {
                return;
            }

            foreach (ControlView controlView in fixedControlViews)
            {
                _fixedSnapPoints.AddRange(GetSnapPoints(controlView, HitTestPoints.HitNull));
            }

            // The unit of the first fixed point with a defined left edge becomes the unit for all
            // moving points, so that the offsets worked out later subtract lengths of the same
            // unit.
            var offset = _fixedSnapPoints
                .FirstOrDefault(p => !p.ComponentLeft.IsUndefined)?.ComponentLeft.OriginalUnit;

            if (offset is not null)
            {
                _movingSnapPoints = ConvertPoints(_movingSnapPoints, offset.Value);
            }
        }

        /// <summary>
        /// Rewrites all four edges of each point into centimetres, inches, points or picas,
        /// changing the points in place; any other unit leaves the points as they are.
        /// </summary>
        private List<SnapPoint2> ConvertPoints(List<SnapPoint2> points, Length.Unit unit)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (unit == Length.Unit.CM)
                {
                    points[i].ComponentLeft = new Length(points[i].ComponentLeft.ToCentimeters(), unit);
                    points[i].ComponentBottom = new Length(points[i].ComponentBottom.ToCentimeters(), unit);
                    points[i].ComponentRight = new Length(points[i].ComponentRight.ToCentimeters(), unit);
                    points[i].ComponentTop = new Length(points[i].ComponentTop.ToCentimeters(), unit);
                }
                else if (unit == Length.Unit.Inch)
                {
                    points[i].ComponentLeft = new Length(points[i].ComponentLeft.ToInches(), unit);
                    points[i].ComponentBottom = new Length(points[i].ComponentBottom.ToInches(), unit);
                    points[i].ComponentRight = new Length(points[i].ComponentRight.ToInches(), unit);
                    points[i].ComponentTop = new Length(points[i].ComponentTop.ToInches(), unit);
                }
                else if (unit == Length.Unit.Point)
                {
                    points[i].ComponentLeft = new Length(points[i].ComponentLeft.ToPoints(), unit);
                    points[i].ComponentBottom = new Length(points[i].ComponentBottom.ToPoints(), unit);
                    points[i].ComponentRight = new Length(points[i].ComponentRight.ToPoints(), unit);
                    points[i].ComponentTop = new Length(points[i].ComponentTop.ToPoints(), unit);
                }
                else if (unit == Length.Unit.Pica)
                {
                    points[i].ComponentLeft = new Length(points[i].ComponentLeft.ToPica(), unit);
                    points[i].ComponentBottom = new Length(points[i].ComponentBottom.ToPica(), unit);
                    points[i].ComponentRight = new Length(points[i].ComponentRight.ToPica(), unit);
                    points[i].ComponentTop = new Length(points[i].ComponentTop.ToPica(), unit);
                }
            }

            return points;
        }

        /// <summary>
        /// Chooses which controls count as snap targets: every snap glyph of the report definition,
        /// or of this surface when there is no definition designer, except the surface itself.
        /// </summary>
        private IEnumerable<ControlView> GetFixedControlViews(MoveControlsOptions moveOptions)
        {
            // Exact comparison, so NoSnap combined with other flags does not reach this return.
            if (moveOptions == MoveControlsOptions.NoSnap)
            {
                return null;
            }

            var definitionDesigner = DesignerUtilities.GetReportDefinitionDesigner(_designSurface.Component);
            IEnumerable<ControlView> allControlViews = (definitionDesigner != null
                ? definitionDesigner.GetAllSnapGlyphs()
                : _designSurface.GetAllSnapGlyphs())
                .Except(new[] { _designSurface })
                .Cast<ControlView>();
            // When copying, the originals stay in place, so the moving controls themselves remain
            // valid targets.
            if (moveOptions == MoveControlsOptions.Copy)
            {
                return allControlViews;
            }
            // A moving control that is a container carries its child glyphs with it, so those
            // children and the moving controls are removed from the targets.
            var subControls = _movingControlViews.OfType<DdrDesigner.Behavior.Glyph>()
                .SelectMany(g => g.GetAllSnapGlyphs().Cast<ControlView>());
            return allControlViews.Except(subControls).Except(_movingControlViews);

        }

        /// <summary>
        /// Compares each moving point with each snappable fixed point and keeps, per axis, the
        /// closest fixed line within snapDistance times sensitivity on either side. The match is
        /// fixed minus moving, so adding it to the delta puts the moving edge on the line. An axis
        /// with no match reports 0 and an empty point.
        /// </summary>
        internal static SnapResult Snap(IEnumerable<SnapPoint2> movingSnapPoints, IEnumerable<SnapPoint2> fixedSnapPoints,
            bool doHorizontalSnap, bool doVerticalSnap, float sensitivity, float snapDistance,
            SizeF delta = default, bool resize = false)
        {
            // When neither axis may snap, the loops are skipped and an empty result is returned.
            if (!doHorizontalSnap && !doVerticalSnap)
            {
                return new SnapResult(SnapPoint2.Empty, 0f, SnapPoint2.Empty, 0f);
            }

            float bestHorizontalMatch = Single.PositiveInfinity;
            SnapPoint2 bestHorizontalPoint = SnapPoint2.Empty;
            SnapPoint2 horizontalMovingPoint = SnapPoint2.Empty;
            SnapPoint2 horizontalFixedPoint = SnapPoint2.Empty;

            float bestVerticalMatch = Single.PositiveInfinity;
            SnapPoint2 bestVerticalPoint = SnapPoint2.Empty;
            SnapPoint2 verticalMovingPoint = SnapPoint2.Empty;
            SnapPoint2 verticalFixedPoint = SnapPoint2.Empty;

            foreach (SnapPoint2 movingSnapPoint in movingSnapPoints)
            {
                foreach (SnapPoint2 fixedSnapPoint in fixedSnapPoints)
                {
                    if (!AreSnappable(fixedSnapPoint, movingSnapPoint))
                    {
                        continue;
                    }

                    // The fixed point's direction decides whether it offers an X line, a Y line or
                    // both.
                    if (doHorizontalSnap && IsHorizontalSnapDirection(fixedSnapPoint.SnapDirection))
                    {
                        float negativeDistance = snapDistance * sensitivity;
                        float positiveDistance = snapDistance * sensitivity;

                        // Snap if moving point is within sensible distance
                        // and it's nearer than best known candidate match
                        if (fixedSnapPoint.X - negativeDistance <= movingSnapPoint.X &&
                            movingSnapPoint.X <= fixedSnapPoint.X + positiveDistance)
                        {
                            float distance = fixedSnapPoint.X - movingSnapPoint.X;
                            // Strict comparison keeps the first of several equally close
                            // candidates.
                            if (Math.Abs(distance) < Math.Abs(bestHorizontalMatch))
                            {
                                bestHorizontalMatch = distance;
                                // For a resize, only the winning pair is recorded here; the point
                                // is rebuilt once after the loops because it needs the delta.
                                if (resize)
                                {
                                    horizontalMovingPoint = movingSnapPoint;
                                    horizontalFixedPoint = fixedSnapPoint;
                                }
                                else
                                {
                                    bestHorizontalPoint = UpdateMovingSnapPoint(movingSnapPoint, fixedSnapPoint);
                                }
                            }
                        }
                    }
                    if (doVerticalSnap && IsVerticalSnapDirection(fixedSnapPoint.SnapDirection))
                    {
                        float negativeDistance = snapDistance * sensitivity;
                        float positiveDistance = snapDistance * sensitivity;

                        // Snap if moving point is within sensible distance
                        // and it's nearer than best known candidate match
                        if (fixedSnapPoint.Y - negativeDistance <= movingSnapPoint.Y &&
                            movingSnapPoint.Y <= fixedSnapPoint.Y + positiveDistance)
                        {
                            float distance = fixedSnapPoint.Y - movingSnapPoint.Y;
                            if (Math.Abs(distance) < Math.Abs(bestVerticalMatch))
                            {
                                bestVerticalMatch = distance;

                                if (resize)
                                {
                                    verticalMovingPoint = movingSnapPoint;
                                    verticalFixedPoint = fixedSnapPoint;
                                }
                                else
                                {
                                    bestVerticalPoint = UpdateMovingSnapPoint(movingSnapPoint, fixedSnapPoint);
                                }
                            }
                        }
                    }
                }
            }

            // The matches are still infinite when nothing was found, which marks an axis that did
            // not snap.
            if (resize && !Single.IsInfinity(bestHorizontalMatch))
            {
                bestHorizontalPoint = UpdateResizingSnapPoint(horizontalMovingPoint, horizontalFixedPoint, delta);
            }

            if (resize && !Single.IsInfinity(bestVerticalMatch))
            {
                bestVerticalPoint = UpdateResizingSnapPoint(verticalMovingPoint, verticalFixedPoint, delta);
            }

            // Infinity is turned into 0 so callers can add the match to the delta directly.
            bestHorizontalMatch = Single.IsInfinity(bestHorizontalMatch) ? 0.0f : bestHorizontalMatch;
            bestVerticalMatch = Single.IsInfinity(bestVerticalMatch) ? 0.0f : bestVerticalMatch;

            return new SnapResult(bestHorizontalPoint, bestHorizontalMatch, bestVerticalPoint, bestVerticalMatch);
        }

        /// <summary>
        /// Records on the moving point how far its edge must shift to meet the fixed edge:
        /// OffsetLeft for left or right edges and OffsetTop for top or bottom edges. For example, a
        /// fixed BoundRight at 2in and a moving BoundLeft at 1.9in give an OffsetLeft of 0.1in.
        /// Because the fixed type is tested with HasFlag, a fixed point with several flags runs
        /// several blocks, and the last matching block sets the offset.
        /// </summary>
        internal static SnapPoint2 UpdateMovingSnapPoint(SnapPoint2 movingSnapPoint, SnapPoint2 fixedSnapPoint)
        {
            if (fixedSnapPoint.SnapLineType.HasFlag(SnapLineType.BoundRight))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundLeft)
                {
                    movingSnapPoint.OffsetLeft = fixedSnapPoint.ComponentRight - movingSnapPoint.ComponentLeft;
                }

                if (movingSnapPoint.SnapLineType == SnapLineType.BoundRight)
                {
                    movingSnapPoint.OffsetLeft = fixedSnapPoint.ComponentRight - movingSnapPoint.ComponentRight;
                }
            }

            if (fixedSnapPoint.SnapLineType.HasFlag(SnapLineType.BoundLeft))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundLeft)
                {
                    movingSnapPoint.OffsetLeft = fixedSnapPoint.ComponentLeft - movingSnapPoint.ComponentLeft;
                }

                if (movingSnapPoint.SnapLineType == SnapLineType.BoundRight)
                {
                    movingSnapPoint.OffsetLeft = fixedSnapPoint.ComponentLeft - movingSnapPoint.ComponentRight;
                }
            }

            if (fixedSnapPoint.SnapLineType.HasFlag(SnapLineType.BoundTop))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundTop)
                {
                    movingSnapPoint.OffsetTop = fixedSnapPoint.ComponentTop - movingSnapPoint.ComponentTop;
                }

                if (movingSnapPoint.SnapLineType == SnapLineType.BoundBottom)
                {
                    movingSnapPoint.OffsetTop = fixedSnapPoint.ComponentTop - movingSnapPoint.ComponentBottom;
                }
            }

            if (fixedSnapPoint.SnapLineType.HasFlag(SnapLineType.BoundBottom))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundTop)
                {
                    movingSnapPoint.OffsetTop = fixedSnapPoint.ComponentBottom - movingSnapPoint.ComponentTop;
                }

                if (movingSnapPoint.SnapLineType == SnapLineType.BoundBottom)
                {
                    movingSnapPoint.OffsetTop = fixedSnapPoint.ComponentBottom - movingSnapPoint.ComponentBottom;
                }
            }

            return movingSnapPoint;
        }

        /// <summary>
        /// For a resize, copies the fixed edge onto the matching edge of the moving point, then
        /// passes the point and the drag delta to one of the two size helpers. Left and right edges
        /// call UpdateTopOrBottodalteVikSize, and top and bottom edges call
        /// UpdateLeftOrRigthComponentSize.
        /// </summary>
        internal static SnapPoint2 UpdateResizingSnapPoint(SnapPoint2 movingSnapPoint, SnapPoint2 fixedSnapPoint, SizeF delta)
        {
            if (fixedSnapPoint.SnapLineType.HasFlag(SnapLineType.BoundRight))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundLeft)
                {
                    movingSnapPoint.ComponentLeft = fixedSnapPoint.ComponentRight;
                    UpdateTopOrBottodalteVikSize(movingSnapPoint, delta);
                }

                if (movingSnapPoint.SnapLineType == SnapLineType.BoundRight)
                {
                    movingSnapPoint.ComponentRight = fixedSnapPoint.ComponentRight;
                    UpdateTopOrBottodalteVikSize(movingSnapPoint, delta);
                }
            }

            if (fixedSnapPoint.SnapLineType.HasFlag(SnapLineType.BoundLeft))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundLeft)
                {
                    movingSnapPoint.ComponentLeft = fixedSnapPoint.ComponentLeft;
                    UpdateTopOrBottodalteVikSize(movingSnapPoint, delta);
                }

                if (movingSnapPoint.SnapLineType == SnapLineType.BoundRight)
                {
                    movingSnapPoint.ComponentRight = fixedSnapPoint.ComponentLeft;
                    UpdateTopOrBottodalteVikSize(movingSnapPoint, delta);
                }
            }

            if (fixedSnapPoint.SnapLineType.HasFlag(SnapLineType.BoundTop))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundTop)
                {
                    movingSnapPoint.ComponentTop = fixedSnapPoint.ComponentTop;
                    UpdateLeftOrRigthComponentSize(movingSnapPoint, delta);
                }

                if (movingSnapPoint.SnapLineType == SnapLineType.BoundBottom)
                {
                    movingSnapPoint.ComponentBottom = fixedSnapPoint.ComponentTop;
                    UpdateLeftOrRigthComponentSize(movingSnapPoint, delta);
                }
            }

            if (fixedSnapPoint.SnapLineType.HasFlag(SnapLineType.BoundBottom))
            {
                if (movingSnapPoint.SnapLineType == SnapLineType.BoundTop)
                {
                    movingSnapPoint.ComponentTop = fixedSnapPoint.ComponentBottom;
                    UpdateLeftOrRigthComponentSize(movingSnapPoint, delta);
                }

                if (movingSnapPoint.SnapLineType == SnapLineType.BoundBottom)
                {
                    movingSnapPoint.ComponentBottom = fixedSnapPoint.ComponentBottom;
                    UpdateLeftOrRigthComponentSize(movingSnapPoint, delta);
                }
            }

            return movingSnapPoint;
        }

        /// <summary>
        /// Converts the delta width from twips into the left edge's unit and adds it to the left
        /// edge for a left-side handle, or to the right edge for a right-side handle; other handles
        /// leave the point unchanged.
        /// </summary>
        private static SnapPoint2 UpdateLeftOrRigthComponentSize(SnapPoint2 snapPoint, SizeF delta)
        {
            var width = Length.FromTwips(delta.Width, snapPoint.ComponentLeft.OriginalUnit);

            if (snapPoint.HitPoint == HitTestPoints.HitLeft ||
                snapPoint.HitPoint == HitTestPoints.HitUpperLeft ||
                snapPoint.HitPoint == HitTestPoints.HitLowerLeft)
            {
                snapPoint.ComponentLeft += width;
            }
            else if (snapPoint.HitPoint == HitTestPoints.HitRight ||
                snapPoint.HitPoint == HitTestPoints.HitUpperRight ||
                snapPoint.HitPoint == HitTestPoints.HitLowerRight)
            {
                snapPoint.ComponentRight += width;
            }
            return snapPoint;
        }

        /// <summary>
        /// Converts the delta height from twips into the top edge's unit and adds it to the top
        /// edge for an upper handle, or to the bottom edge for a lower handle; other handles leave
        /// the point unchanged.
        /// </summary>
        private static SnapPoint2 UpdateTopOrBottodalteVikSize(SnapPoint2 snapPoint, SizeF delta)
        {
            var length = Length.FromTwips(delta.Height, snapPoint.ComponentTop.OriginalUnit);

            if (snapPoint.HitPoint == HitTestPoints.HitTop ||
                snapPoint.HitPoint == HitTestPoints.HitUpperLeft ||
                snapPoint.HitPoint == HitTestPoints.HitUpperRight)
            {
                snapPoint.ComponentTop += length;
            }
            else if (snapPoint.HitPoint == HitTestPoints.HitBottom ||
                snapPoint.HitPoint == HitTestPoints.HitLowerRight ||
                snapPoint.HitPoint == HitTestPoints.HitLowerLeft)
            {
                snapPoint.ComponentBottom += length;
            }
            return snapPoint;
        }

        /// <summary>
        /// Decides whether two points may snap together, comparing their edge types with the
        /// Container flag removed.
        /// </summary>
        private static Boolean AreSnappable(SnapPoint2 fixedPoint, SnapPoint2 movingPoint)
        {
            SnapLineType movingType = movingPoint.SnapLineType & ~SnapLineType.Container;
            SnapLineType fixedType = fixedPoint.SnapLineType & ~SnapLineType.Container;

            // Across sections, top and bottom edges never pair, because their Y values are not in
            // the same space; left and right edges may still line up.
            if (fixedPoint.SectionIndex != movingPoint.SectionIndex)
            {
                if (movingType == SnapLineType.BoundTop || movingType == SnapLineType.BoundBottom)
                {
                    return false;
                }
            }

            // Like edges always pair, for example left with left, container or not.
            if (movingType == fixedType)
            {
                return true;
            }
            // A container edge pairs only with the same kind of edge, so a control can align
            // inside its container but not butt against it from outside.
            if ((fixedPoint.SnapLineType & SnapLineType.Container) == SnapLineType.Container)
            {
                return false;
            }

            // Otherwise only opposite edges touch: left to right, right to left, top to bottom and
            // bottom to top.
            return
                (movingType == SnapLineType.BoundLeft && fixedType == SnapLineType.BoundRight) ||
                (movingType == SnapLineType.BoundRight && fixedType == SnapLineType.BoundLeft) ||
                (movingType == SnapLineType.BoundTop && fixedType == SnapLineType.BoundBottom) ||
                (movingType == SnapLineType.BoundBottom && fixedType == SnapLineType.BoundTop);
        }

        /// <summary>
        /// Finds, per axis, the shortest distance in the step direction to a snappable fixed line.
        /// For example, moving right from X 900 with fixed lines at 1000 and 1200 gives 100. Lines
        /// behind the moving edge or already within SnapMatchDistance are skipped, and with a zero
        /// direction no candidate matches.
        /// </summary>
        private static SizeF CalculateNearestStep(SizeF direction,
            IEnumerable<SnapPoint2> movingPoints, IEnumerable<SnapPoint2> fixedPoints,
            SnapLineType restrictedTypes)
        {
            var distance = new SizeF(float.PositiveInfinity, float.PositiveInfinity);

            foreach (var movingPoint in movingPoints)
            {
                foreach (var fixedPoint in fixedPoints)
                {
                    if (!AreSnappable(fixedPoint, movingPoint))
                    {
                        continue;
                    }

                    // A point is restricted only when it is a container edge whose type shares a
                    // flag with restrictedTypes.
                    var restricted = ((fixedPoint.SnapLineType & SnapLineType.Container) == SnapLineType.Container)
                        && ((fixedPoint.SnapLineType & restrictedTypes) > 0);

                    if ((fixedPoint.SnapDirection & SnapDirection.Horizontal) != 0)
                    {
                        var dx = fixedPoint.X - movingPoint.X;
                        if (Math.Abs(dx) < SnapMatchDistance)
                        {
                            // Standing on a restricted container edge sets the axis to negative
                            // infinity; Math.Min keeps it there, and the final check turns it into
                            // 0, so the step is blocked.
                            if (restricted)
                            {
                                distance.Width = Single.NegativeInfinity;
                            }
                        }
                        else if (Math.Sign(dx) == direction.Width)
                        {
                            distance.Width = Math.Min(distance.Width, Math.Abs(dx));
                        }
                    }

                    if ((fixedPoint.SnapDirection & SnapDirection.Vertical) != 0)
                    {
                        var dy = fixedPoint.Y - movingPoint.Y;
                        if (Math.Abs(dy) < SnapMatchDistance)
                        {
                            if (restricted)
                            {
                                distance.Height = Single.NegativeInfinity;
                            }
                        }
                        else if (Math.Sign(dy) == direction.Height)
                        {
                            distance.Height = Math.Min(distance.Height, Math.Abs(dy));
                        }
                    }
                }
            }

            // IsInfinity is true for both infinities, so an axis with no candidate and a blocked
            // axis both end up as 0.
            if (float.IsInfinity(distance.Width))
            {
                distance.Width = 0.0f;
            }
            if (float.IsInfinity(distance.Height))
            {
                distance.Height = 0.0f;
            }

            // The distances are positive, so multiplying by the direction restores the sign of the
            // step.
            distance.Width *= direction.Width;
            distance.Height *= direction.Height;
            return distance;
        }


        /// <summary>
        /// Turns a snap position in twips into display coordinates: when the first control in the
        /// sections panel is a report component designer, its report offset is removed and its
        /// glyph location added, and otherwise only the twips conversion is applied.
        /// </summary>
        internal Point ConvertSnapCoordinates(PointF p, DdrDesigner.Behavior.Glyph glyphContainer)
        {
            var service = DesignerUtilities.GetService<ConversionService>(ServiceProvider, "ConversionService");
            var definitionDesigner = DesignerUtilities.GetReportDefinitionDesigner(glyphContainer.Component);
            var loc = Point.Empty;
            if (definitionDesigner is not null)
            {
                if (definitionDesigner.SectionsPanel.Controls[0] is ReportComponentDesigner section)
                {
                    p -= section.GetReportOffset();
                    loc = section.ControlGlyph.Bounds.Location;
                }
            }
            return new Point(service.HorizontalTwipsToDisplayUnits(p.X) + loc.X,
                             service.VerticalTwipsToDisplayUnits(p.Y) + loc.Y);
        }

        /// <summary>
        /// Adds one guide line per pair of snappable points lying within SnapMatchDistance on an
        /// enabled axis, so lines appear only once the edges actually line up; without a decoration
        /// layer nothing is drawn.
        /// </summary>
        private void DrawSnapLines(DecorationManager decorationLayer, IEnumerable<SnapPoint2> movingSnapPoints, IEnumerable<SnapPoint2> fixedSnapPoints,
            bool doHorizontalSnap, bool doVerticalSnap)
        {
            if (decorationLayer == null)
            {
                return;
            }

            if (!doHorizontalSnap && !doVerticalSnap)
            {
                return;
            }

            float leftSnap = SnapMatchDistance * Sensitivity; // twips
            float rightSnap = SnapMatchDistance * Sensitivity; // twips

            // The line colour comes from the section designer's back colour when it is a report
            // component designer, or otherwise from the designer's BackColor.
            var service = _designSurface.ComponentDesigner is DdrDesigner.Designers.ReportComponentDesigner sectionDesigner ?
                            sectionDesigner.GetDesignerBackColor() : _designSurface.ComponentDesigner.BackColor;

            var offset = _designSurface.ComponentDesigner is DdrDesigner.Designers.ReportComponentDesigner ?
                ((DdrDesigner.Designers.ReportComponentDesigner)_designSurface.ComponentDesigner).GetReportOffset() : SizeF.Empty;
            var conversionService = DesignerUtilities.GetService<ConversionService>(ServiceProvider, "ConversionService");
            var selService = DesignerUtilities.GetService<ISelectionService>(ServiceProvider, "SelectionService");
            foreach (var movingSnapPoint in movingSnapPoints)
            {
                foreach (var fixedSnapPoint in fixedSnapPoints)
                {
                    if (!AreSnappable(fixedSnapPoint, movingSnapPoint))
                    {
                        continue;
                    }

                    // Unlike Snap, which tests the fixed point's direction, this test uses the
                    // moving point's direction.
                    if (doHorizontalSnap && IsHorizontalSnapDirection(movingSnapPoint.SnapDirection))
                    {
                        if (Math.Abs(fixedSnapPoint.X - movingSnapPoint.X) < leftSnap)
                        {
                            // Both points are converted to PointF and their X values set to the
                            // average, so the line is exactly vertical and runs between the two
                            // points' Y positions.
                            PointF start = movingSnapPoint;
                            PointF end = fixedSnapPoint;
                            start.X = end.X = (start.X + end.X) / 2;

                            var line = new SnapLineDecoration(
                                movingSnapPoint.SnapLineType,
                                ConvertSnapCoordinates(start, _designSurface),
                                ConvertSnapCoordinates(end, _designSurface), service);
                            decorationLayer.Add(line);
                        }
                    }

                    if (doVerticalSnap && IsVerticalSnapDirection(movingSnapPoint.SnapDirection))
                    {
                        if (Math.Abs(fixedSnapPoint.Y - movingSnapPoint.Y) < rightSnap)
                        {
                            // Here the Y values are averaged instead, giving a horizontal line
                            // between the two points' X positions.
                            PointF start = movingSnapPoint;
                            PointF end = fixedSnapPoint;
                            start.Y = end.Y = (start.Y + end.Y) / 2;

                            var line = new SnapLineDecoration(
                                movingSnapPoint.SnapLineType,
                                ConvertSnapCoordinates(start, _designSurface),
                                ConvertSnapCoordinates(end, _designSurface), service);
                            decorationLayer.Add(line);
                        }
                    }
                }
            }
        }

        private static bool IsVerticalSnapDirection(SnapDirection direction)
        {
            return (direction & SnapDirection.Vertical) == SnapDirection.Vertical;
        }

        private static bool IsHorizontalSnapDirection(SnapDirection direction)
        {
            return (direction & SnapDirection.Horizontal) == SnapDirection.Horizontal;
        }

        /// <summary>
        /// HitNull asks the glyph for its fixed points; any other handle asks for the points that
        /// move with that handle. In a multi-section report, points from a section glyph are tagged
        /// with the section index that AreSnappable uses to keep vertical snapping inside one
        /// section.
        /// </summary>
        internal IEnumerable<SnapPoint2> GetSnapPoints(ControlView glyph, HitTestPoints hitTestPoints)
        {
            IEnumerable<SnapPoint2> result = hitTestPoints == HitTestPoints.HitNull
                ? glyph.GetFixedPoints()
                : glyph.GetMovingPoints(hitTestPoints);

            if (_isMultiSection && glyph is SectionGlyph snap)
            {
                var index = snap.GetSectionIndex();
                result = result.Select(p => p.SetSectionIndex(index));
            }

            return result;
        }
    }
}
