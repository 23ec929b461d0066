/*
 * Snaps controls that are being moved or resized on the report designer surface to the edges of
 * other controls and of sections, and draws guide lines where points line up. A drag begins with
 * BeginMove, which records the moving views and the grabbed handle. MoveControls, MoveByStep and
 * PaintDecoration then build the snap points lazily through EnsureSnapPointsCalculated and reuse
 * them on later calls. EndMove or Dispose drops the cached points and removes the decoration
 * layer. Snap and CalculateNearestStep compare each moving point with each fixed point that
 * AreSnappable accepts, handling one axis at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using SnapLine = GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer.SnapLine;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
    using SnapResult = GrapeCity.ActiveReports.Design.ArDesigner.SnapLines.SnapResult;
    internal sealed class SnapLineSurface : IDesignSurface
    {
        /// <summary>
        /// Distance below which two points count as aligned. CalculateNearestStep skips targets
        /// this close, and DrawSnapLines multiplies it by Sensitivity to decide when to draw a
        /// line.
        /// </summary>
        private const float SnapMatchDistance = 0.001f;

        private IList<IControlItemView> _movingControlViews;
        /// <summary>
        /// Snap points of the moving views. They are built on first use during a drag and are then
        /// shifted by each delta rather than rebuilt.
        /// </summary>
        private List<SurfaceSnapPoint> _movingSnapPoints;
        /// <summary>
        /// Section boundaries plus the points of the non-moving controls. They are rebuilt whenever
        /// the options passed in differ from _moveOptions.
        /// </summary>
        private List<SurfaceSnapPoint> _fixedSnapPoints;
        /// <summary>
        /// Created on the first PaintDecoration and removed from the view in EndMove.
        /// </summary>
        private IDecorationLayer _decorationLayer;
        /// <summary>
        /// The handle being dragged. HitNull means the whole control moves; any other value means a
        /// resize, which limits both the points that move and the axes that snap.
        /// </summary>
        private HitTestPoints _hitTestPoints;
        /// <summary>
        /// Options the fixed points were last built for.
        /// </summary>
        private MoveControlsOptions _moveOptions;

        private readonly DesignSurfaceView _designSurfaceView;
        /// <summary>
        /// Scales each fixed point's snap distance in Snap and the line tolerance in DrawSnapLines.
        /// </summary>
        private readonly float _sensitivity;

        internal SnapLineSurface(DesignSurfaceView designSurfaceView, float sensitivity)
        {
            // Zero would shrink every snap window to a single exact point, and a negative value
            // would leave it empty, so both are rejected.
            if (sensitivity <= 0)
            {
                throw new ArgumentOutOfRangeException("sensitivity");
            }

            _designSurfaceView = designSurfaceView;
            _sensitivity = sensitivity;
        }

        private float Sensitivity
        {
            get { return _sensitivity; }
        }

        public void BeginMove(IList<IControlItemView> controlViews, HitTestPoints hitTestPoints)
        {
            if (controlViews == null)
            {
                throw new ArgumentNullException("controlViews");
            }

            // An empty list leaves the previous moving views and handle in place; only the options
            // below are reset.
            if (controlViews.Count > 0)
            {
                // Copied so that later changes to the caller's list do not alter the set being
                // moved.
                _movingControlViews = new List<IControlItemView>(controlViews);
                _hitTestPoints = hitTestPoints;
            }

            // Because EndMove also leaves the fixed list null, the next EnsureSnapPointsCalculated
            // rebuilds the fixed points for this drag.
            _moveOptions = MoveControlsOptions.None;
        }

        /// <summary>
        /// Each field is checked for null first, so calling this twice, or without a BeginMove,
        /// only resets the handle.
        /// </summary>
        public void EndMove()
        {
            if (_fixedSnapPoints != null)
            {
                _fixedSnapPoints.Clear();
                _fixedSnapPoints = null;
            }

            if (_movingSnapPoints != null)
            {
                _movingSnapPoints.Clear();
                _movingSnapPoints = null;
            }

            if (_movingControlViews != null)
            {
                _movingControlViews.Clear();
                _movingControlViews = null;
            }

            if (_decorationLayer != null)
            {
                // The layer was created by the view, so it is removed through the view rather than
                // only dropped.
                _designSurfaceView.RemoveDecorationLayer(_decorationLayer);
                _decorationLayer = null;
            }

            _hitTestPoints = HitTestPoints.HitNull;
        }

        /// <summary>
        /// Returns the delta the caller should apply. This is the requested delta plus, on each
        /// allowed axis, the smallest correction that brings a moving point onto a fixed one.
        /// </summary>
        public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
        {
            if (_movingControlViews == null)
            {
                throw new InvalidOperationException("No beginMove call was made");
            }

            // With snapping off, lines left by an earlier call are cleared and the delta passes
            // through unchanged.
            if ((options & MoveControlsOptions.NoSnap) != 0)
            {
                if (_decorationLayer != null)
                {
                    _decorationLayer.Clear();
                }

                return delta;
            }

            EnsureSnapPointsCalculated(options);

            // The moving points are shifted by the delta first, so distances are measured from
            // where the controls would land. Example: a left edge at X 1.0 with a delta width of
            // 0.48 is tested at 1.48. A fixed edge at 1.5 within range gives HorizontalDelta 0.02,
            // so the returned width is 0.5.
            var result = Snap(
                _movingSnapPoints.ConvertAll(by => SurfaceSnapPoint.Move(delta, by)), _fixedSnapPoints, DoHorizontalSnap,
                DoVerticalSnap,
                Sensitivity);

            delta.Width += result.HorizontalDelta;
            delta.Height += result.VerticalDelta;

            return delta;
        }

        /// <summary>
        /// Keyboard nudge. Returns a signed step that carries the selection to the next snappable
        /// position along each axis whose sign is non-zero.
        /// </summary>
        public SizeF MoveByStep(SizeF sign, MoveControlsOptions options)
        {
            if (_movingControlViews == null)
            {
                throw new InvalidOperationException("No beginMove call was made");
            }

            // Only the direction of each component matters, so each is reduced to -1, 0 or 1.
            sign = new SizeF(Math.Sign(sign.Width), Math.Sign(sign.Height));
            var result = NullSurface.PixelStep;
            result.Width *= sign.Width;
            result.Height *= sign.Height;

            // Without snapping, the step is one PixelStep in the requested direction.
            if ((options & MoveControlsOptions.NoSnap) != 0)
            {
                return result;
            }

            EnsureSnapPointsCalculated(options);

            // With snapping, the pixel step is replaced. An axis with no snappable fixed point
            // ahead yields 0 on that axis.
            result = CalculateNearestStep(sign, _movingSnapPoints, _fixedSnapPoints);

            // Axes disabled by the resize handle get no movement.
            if (!DoHorizontalSnap)
            {
                result.Width = 0;
            }

            if (!DoVerticalSnap)
            {
                result.Height = 0;
            }

            return result;
        }

        /// <summary>
        /// Draws lines for every moving point that, after being shifted by delta, coincides with a
        /// fixed point.
        /// </summary>
        public void PaintDecoration(SizeF delta, MoveControlsOptions options)
        {
            // Unlike MoveControls, NoSnap here leaves any existing layer untouched.
            if ((options & MoveControlsOptions.NoSnap) != 0)
            {
                return;
            }

            EnsureSnapPointsCalculated(options);

            DrawSnapLines(
                _movingSnapPoints.ConvertAll(by => SurfaceSnapPoint.Move(delta, by)), _fixedSnapPoints, DoHorizontalSnap,
                DoVerticalSnap);
        }

        /// <summary>
        /// False while a top or bottom handle is dragged, so X corrections are suppressed for those
        /// resizes.
        /// </summary>
        private bool DoHorizontalSnap
        {
            get
            {
                return (_hitTestPoints != HitTestPoints.HitBottom) &&
                       (_hitTestPoints != HitTestPoints.HitTop);
            }
        }

        /// <summary>
        /// False while a left or right handle is dragged, so Y corrections are suppressed for those
        /// resizes.
        /// </summary>
        private bool DoVerticalSnap
        {
            get
            {
                return (_hitTestPoints != HitTestPoints.HitLeft) &&
                       (_hitTestPoints != HitTestPoints.HitRight);
            }
        }

        private void EnsureSnapPointsCalculated(MoveControlsOptions options)
        {
            if (_movingSnapPoints == null)
            {
                // Moving points are computed once per drag, because they depend only on the views
                // and the handle, and both stay fixed until EndMove.
                _movingSnapPoints = _movingControlViews.SelectMany(cb => GetSnapPoints(cb, _hitTestPoints),
                    (cc, b) => new SurfaceSnapPoint(b, cc.Surface)).ToList();
            }

            // Fixed points depend on the options because Copy keeps the originals of the moved
            // controls as targets. A change of options therefore rebuilds the list in place.
            if (options != _moveOptions || _fixedSnapPoints == null)
            {
                _moveOptions = options;

                if (_fixedSnapPoints != null)
                {
                    _fixedSnapPoints.Clear();
                }
                else
                {
                    _fixedSnapPoints = new List<SurfaceSnapPoint>();
                }

                AddSectionsBoundaries();

                // Controls in collapsed sections are not offered as targets. Fixed views use
                // HitNull, so they contribute their full set of fixed points.
                var fixedSnapPoints = GetFixedControlViews(options)
                    .Where(cd => _designSurfaceView.IsSectionExpanded(cd.Surface))
                    .SelectMany(ce => GetSnapPoints(ce, HitTestPoints.HitNull), (cg, b) => new SurfaceSnapPoint(b, cg.Surface))
                    .ToList();
                _fixedSnapPoints.AddRange(fixedSnapPoints);
            }
        }

        /// <summary>
        /// Returns the views of every report control except those being moved. In Copy mode the
        /// moved controls are kept as well, since their originals stay where they were.
        /// </summary>
        private IEnumerable<IControlItemView> GetFixedControlViews(MoveControlsOptions options)
        {
            var moveOptions = options;

            var movedItems = _movingControlViews.Select(by => by.ControlItem).Distinct().ToList();

            return GetAllReportControls(_designSurfaceView)
                .Where(cb => cb != null && (!movedItems.Contains(cb) || moveOptions == MoveControlsOptions.Copy))
                .SelectMany(cc => _designSurfaceView.GetControlViews(cc), (cd, b) => b);
        }

        private static IEnumerable<IControlItem> GetAllReportControls(DesignSurfaceView designer)
        {
            // Each section's controls are paired with that section. A CrossSectionControlItem may
            // appear under several sections, so it is kept only where the section's ReportItem is
            // its parent, which yields one set of points per control.
            return ((IActiveReportItem)designer).Sections
                .SelectMany(by => by.Controls, (cb, b) => new SectionControlPair<ISectionItem, IControlItem>(cb, b))
                .Where(cc => !(cc.controlItem is CrossSectionControlItem) ||
                             cc.controlItem.ReportItem.Parent == cc.section.ReportItem)
                .Select(cd => cd.controlItem);
        }

        /// <summary>
        /// Adds fixed points for every section's edges, each in that section's own surface
        /// coordinates, at X 0 and at the report's PrintWidth. Nothing is added when the view has
        /// no report.
        /// </summary>
        private void AddSectionsBoundaries()
        {
            SectionReport report = _designSurfaceView.Report;
            if (report == null)
            {
                return;
            }

            SectionCollection sections = report.Sections;
            for (int i = 0; i < sections.Count; i++)
            {
                Section section = sections[i];
                SectionSurface sectionSurface = _designSurfaceView.GetSectionSurface(section);

                // The first section also contributes __Section and SectionRight points at its top
                // corners.
                if (i == 0)
                {
                    _fixedSnapPoints.Add(new SurfaceSnapPoint(
                        new SnapPoint(SnapLineType.__Section, PointF.Empty), sectionSurface));
                    _fixedSnapPoints.Add(new SurfaceSnapPoint(
                        new SnapPoint(SnapLineType.SectionRight, new PointF(report.PrintWidth, 0)), sectionSurface));
                }

                // The last section also contributes __Section and SectionRight points at its
                // bottom corners. A report with a single section gets both sets.
                if (i == sections.Count - 1)
                {
                    _fixedSnapPoints.Add(new SurfaceSnapPoint(
                        new SnapPoint(SnapLineType.__Section, new PointF(0, section.Height)), sectionSurface));
                    _fixedSnapPoints.Add(new SurfaceSnapPoint(
                        new SnapPoint(SnapLineType.SectionRight, new PointF(report.PrintWidth, section.Height)),
                        sectionSurface));
                }

                // Every section gets top and bottom points at both ends of the printable width.
                _fixedSnapPoints.Add(new SurfaceSnapPoint(
                    new SnapPoint(SnapLineType.SectionTop, PointF.Empty), sectionSurface));
                _fixedSnapPoints.Add(new SurfaceSnapPoint(
                    new SnapPoint(SnapLineType.SectionTop, new PointF(report.PrintWidth, 0)), sectionSurface));
                _fixedSnapPoints.Add(new SurfaceSnapPoint(
                    new SnapPoint(SnapLineType.SectionBottom, new PointF(0, section.Height)), sectionSurface));
                _fixedSnapPoints.Add(new SurfaceSnapPoint(
                    new SnapPoint(SnapLineType.SectionBottom, new PointF(report.PrintWidth, section.Height)),
                    sectionSurface));
            }
        }

        /// <summary>
        /// Finds, separately for X and Y, the in-range fixed point nearest to any moving point. It
        /// returns the signed distance from the moving point to that fixed point together with the
        /// moving point that produced it.
        /// </summary>
        internal static SnapResult Snap(IEnumerable<SurfaceSnapPoint> movingPoints, IEnumerable<SurfaceSnapPoint> fixedPoints,
            bool doHorizontalSnap, bool doVerticalSnap, float multiplier)
        {
            float horLength = float.PositiveInfinity;
            SnapPoint horMovingPoint = SnapPoint.Empty;
            float vertLength = float.PositiveInfinity;
            SnapPoint vertMovingPoint = SnapPoint.Empty;

            // With both axes disabled, the loops are skipped and the result is all zero.
            if (doHorizontalSnap || doVerticalSnap)
            {
                foreach (var movingPoint in movingPoints)
                {
                    foreach (var fixedPoint in fixedPoints)
                    {
                        if (AreSnappable(fixedPoint, movingPoint))
                        {
                            if (doHorizontalSnap && IsHorizontalSnapDirection(fixedPoint.SnapDirection))
                            {
                                float left = fixedPoint.SnapDistance.Left * multiplier;
                                float right = fixedPoint.SnapDistance.Right * multiplier;

                                // The window is asymmetric and scaled by multiplier. Example:
                                // fixed X 2.0, Left 0.05, Right 0.1 and multiplier 2 accept moving
                                // X values from 1.9 to 2.2. A moving X of 1.95 gives a length of
                                // 0.05.
                                if (fixedPoint.X - left <= movingPoint.X && movingPoint.X <= fixedPoint.X + right)
                                {
                                    float length = fixedPoint.X - movingPoint.X;

                                    // The comparison is strict, so on equal distances the first
                                    // pair found is kept.
                                    if (Math.Abs(length) < Math.Abs(horLength))
                                    {
                                        horLength = length;
                                        horMovingPoint = movingPoint;
                                    }
                                }
                            }

                            if (doVerticalSnap && IsVerticalSnapDirection(fixedPoint.SnapDirection))
                            {
                                float top = fixedPoint.SnapDistance.Top * multiplier;
                                float bottom = fixedPoint.SnapDistance.Bottom * multiplier;

                                if (fixedPoint.Y - top <= movingPoint.Y && movingPoint.Y <= fixedPoint.Y + bottom)
                                {
                                    float length = fixedPoint.Y - movingPoint.Y;

                                    if (Math.Abs(length) < Math.Abs(vertLength))
                                    {
                                        vertLength = length;
                                        vertMovingPoint = movingPoint;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // When nothing was in range, the infinity becomes 0 and the matching moving point
            // stays SnapPoint.Empty.
            horLength = float.IsInfinity(horLength) ? 0 : horLength;
            vertLength = float.IsInfinity(vertLength) ? 0 : vertLength;
            return new SnapResult(horMovingPoint, horLength, vertMovingPoint, vertLength);
        }

        /// <summary>
        /// Decides whether a moving point may snap to a fixed point. This requires compatible
        /// surfaces and matching snap line types.
        /// </summary>
        private static bool AreSnappable(SurfaceSnapPoint fixedPoint, SurfaceSnapPoint movingPoint)
        {
            SnapDirection snapDirFixed = fixedPoint.SnapDirection;
            SnapDirection snapDirMoving = movingPoint.SnapDirection;

            if (snapDirFixed == snapDirMoving)
            {
                if (snapDirFixed == SnapDirection.Vertical)
                {
                    // Two vertical points can match only when both lie on the same surface.
                    if (fixedPoint.Surface != movingPoint.Surface)
                    {
                        return false;
                    }
                }
            }

            SnapLineType hitFixed = fixedPoint.SnapLineType;
            SnapLineType hitMoving = movingPoint.SnapLineType;

            // The __Section bits are masked off, so a section boundary can match a control point
            // of the same line type.
            if ((hitFixed & ~SnapLineType.__Section) != (hitMoving & ~SnapLineType.__Section))
            {
                // When the types differ, only opposite bounds may snap, such as one control's
                // right edge to another's left edge.
                if ((hitFixed == SnapLineType.BoundLeft && hitMoving == SnapLineType.BoundRight) ||
                    (hitFixed == SnapLineType.BoundRight && hitMoving == SnapLineType.BoundLeft) ||
                    (hitFixed == SnapLineType.BoundTop && hitMoving == SnapLineType.BoundBottom) ||
                    (hitFixed == SnapLineType.BoundBottom && hitMoving == SnapLineType.BoundTop))
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// For each axis, finds the shortest distance to a snappable fixed point that lies strictly
        /// in the direction of sign. The result is signed, and is 0 when there is no such point.
        /// </summary>
        private static SizeF CalculateNearestStep(SizeF sign, IEnumerable<SurfaceSnapPoint> movingPoints,
            IEnumerable<SurfaceSnapPoint> fixedPoints)
        {
            SizeF result = new SizeF(float.MaxValue, float.MaxValue);
            float snapMatchDistance = Math.Max(SnapMatchDistance, SnapMatchDistance);

            foreach (var movingPoint in movingPoints)
            {
                foreach (var fixedPoint in fixedPoints)
                {
                    if (AreSnappable(fixedPoint, movingPoint))
                    {
                        if ((fixedPoint.SnapDirection & SnapDirection.Horizontal) != 0)
                        {
                            float horDiff = fixedPoint.X - movingPoint.X;
                            // A target no farther than SnapMatchDistance counts as already
                            // reached, so the step moves on to the next one. Example: with
                            // sign.Width 1, a moving X of 1.0 and fixed X values of 1.0005, 1.5
                            // and 0.8, only 1.5 qualifies, giving 0.5.
                            if (Math.Sign(horDiff) == sign.Width && Math.Abs(horDiff) > snapMatchDistance)
                            {
                                result.Width = Math.Min(result.Width, Math.Abs(horDiff));
                            }
                        }

                        if ((fixedPoint.SnapDirection & SnapDirection.Vertical) != 0)
                        {
                            float vertDiff = fixedPoint.Y - movingPoint.Y;
                            if (Math.Sign(vertDiff) == sign.Height && Math.Abs(vertDiff) > snapMatchDistance)
                            {
                                result.Height = Math.Min(result.Height, Math.Abs(vertDiff));
                            }
                        }
                    }
                }
            }

            // MaxValue means no target was found on that axis.
            if (result.Width == float.MaxValue)
            {
                result.Width = 0;
            }

            if (result.Height == float.MaxValue)
            {
                result.Height = 0;
            }

            // Restores the direction; an axis with sign 0 always ends at 0.
            result.Width *= sign.Width;
            result.Height *= sign.Height;

            return result;
        }

        /// <summary>
        /// Rebuilds the decoration layer with one line for each pair of points that coincide within
        /// SnapMatchDistance times Sensitivity.
        /// </summary>
        private void DrawSnapLines(IEnumerable<SurfaceSnapPoint> movingPoints, IEnumerable<SurfaceSnapPoint> fixedPoints,
            bool doHorizontalSnap, bool doVerticalSnap)
        {
            // The layer is created once per drag and then cleared before each redraw.
            if (_decorationLayer == null)
            {
                _decorationLayer = _designSurfaceView.CreateDecorationLayer();
            }
            else
            {
                _decorationLayer.Clear();
            }

            if (doHorizontalSnap || doVerticalSnap)
            {
                foreach (var movingPoint in movingPoints)
                {
                    foreach (var fixedPoint in fixedPoints)
                    {
                        if (AreSnappable(fixedPoint, movingPoint))
                        {
                            float snapMatchDistanceHorizontal = SnapMatchDistance * Sensitivity;
                            float snapMatchDistanceVertical = SnapMatchDistance * Sensitivity;

                            // Alignment in X is drawn as a vertical line. Both ends take the
                            // average X of the two designer points, so rounding differences do not
                            // slant the line.
                            if (doHorizontalSnap && IsHorizontalSnapDirection(movingPoint.SnapDirection) &&
                                Math.Abs(fixedPoint.X - movingPoint.X) < snapMatchDistanceHorizontal)
                            {
                                Point start = movingPoint.ToDesignerPoint();
                                Point end = fixedPoint.ToDesignerPoint();
                                start.X = end.X = (start.X + end.X) / 2;
                                SnapLine snapLine = new SnapLine(movingPoint.SnapLineType, start, end, _designSurfaceView);
                                _decorationLayer.Add(snapLine);
                            }
                            else if (doVerticalSnap && IsVerticalSnapDirection(movingPoint.SnapDirection) &&
                                     (Math.Abs(fixedPoint.Y - movingPoint.Y) < snapMatchDistanceVertical))
                            {
                                // Because this branch is an else, at most one line is drawn per
                                // pair. Alignment in Y is drawn as a horizontal line at the
                                // average Y.
                                Point start = movingPoint.ToDesignerPoint();
                                Point end = fixedPoint.ToDesignerPoint();
                                start.Y = end.Y = (start.Y + end.Y) / 2;
                                SnapLine snapLine = new SnapLine(movingPoint.SnapLineType, start, end, _designSurfaceView);
                                _decorationLayer.Add(snapLine);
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
        /// A non-null handle means a resize, so the provider supplies only the points that the
        /// handle moves; HitNull takes the provider's fixed points.
        /// </summary>
        private static IEnumerable<SnapPoint> GetSnapPoints(ISnapPointProvider provider, HitTestPoints hitTestPoints)
        {
            return (hitTestPoints != HitTestPoints.HitNull) ? provider.GetMovingPoints(hitTestPoints) : provider.GetFixedPoints();
        }

        /// <summary>
        /// Disposing releases the same state as ending a drag, including the decoration layer.
        /// </summary>
        public void Dispose()
        {
            EndMove();
        }
    }
}
