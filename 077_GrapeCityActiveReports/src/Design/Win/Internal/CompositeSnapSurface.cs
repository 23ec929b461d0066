/*
 * Combines two movers, one snapping to lines drawn from other controls and one snapping to the
 * grid, behind the same IControlMover interface. Begin, end and paint calls go to both, grid
 * first. MoveControls asks each for an adjusted delta and keeps whichever shifts the requested
 * delta by the smaller distance. IsSnappingToLine records whether the line result won. MoveByStep
 * returns an empty size whatever its input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Intercommunicates between a designer and users.
    /// </summary>
    /// <remarks>
    /// This surface forwards calls to the snap line surface and the grid snap surface.
    /// </remarks>
    internal sealed class CompositeSnapSurface : IControlMover
    {
        private readonly IControlMover _snapLinesSurface;
        private readonly IControlMover _snapGridSurface;

        /// <summary>
        /// Builds the line snapper on the glyph and the grid snapper from the service provider.
        /// </summary>
        internal CompositeSnapSurface(Glyph glyph, IServiceProvider provider)
        {
            _snapLinesSurface = new ControlMoveSnapper(glyph);
            _snapGridSurface = new GridSnapSurface(provider);
        }

        /// <summary>
        /// Takes both movers from the caller; note the grid mover comes first in the parameter
        /// order.
        /// </summary>
        internal CompositeSnapSurface(IControlMover snapGrid, IControlMover snapLines)
        {
            _snapGridSurface = snapGrid;
            _snapLinesSurface = snapLines;
        }

        internal void SetIsSnappingToLine_FOR_TEST_ONLY(bool value)
        {
            IsSnappingToLine = value;
        }

        /// <summary>
        /// Per-axis change from the requested delta to a snapper's result, used to measure how far
        /// that snapper pulled the move.
        /// </summary>
        private static SizeF Diff(SizeF sizeBefore, SizeF sizeAfter)
        {
            return new SizeF(sizeAfter.Width - sizeBefore.Width,
                                    sizeAfter.Height - sizeBefore.Height);
        }

        public void BeginMove(IList<ISnapPointsProvider> controlViews, HitTestPoints hitTestPoints)
        {
            _snapGridSurface.BeginMove(controlViews, hitTestPoints);
            _snapLinesSurface.BeginMove(controlViews, hitTestPoints);
        }

        public void EndMove()
        {
            _snapGridSurface.EndMove();
            _snapLinesSurface.EndMove();
        }

        public void PaintDecoration(SizeF delta, MoveControlsOptions options)
        {
            _snapGridSurface.PaintDecoration(delta, options);
            _snapLinesSurface.PaintDecoration(delta, options);
        }

        /// <summary>
        /// Gets whether snaps to line or not.
        /// </summary>
        internal bool IsSnappingToLine { get; private set; }

        public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
        {
            var snapLineDelta = _snapLinesSurface.MoveControls(delta, options);
            // Reset on every call so the flag reflects only this move.
            IsSnappingToLine = false;
            // An unchanged delta means no line snap applied, so the grid result is returned with
            // the flag left false.
            if(snapLineDelta.Equals(delta))
            {
                return _snapGridSurface.MoveControls(delta, options);
            }

            var snapLineMove = Diff(delta, snapLineDelta);
            // Euclidean length of the line adjustment. Example: a delta of (10,0) snapped to
            // (13,0) gives a move of (3,0) and a distance of 3.
            var snapLineDist = Math.Sqrt(snapLineMove.Height * snapLineMove.Height + snapLineMove.Width * snapLineMove.Width);

            var gridDelta = _snapGridSurface.MoveControls(delta, options);
            // The grid left the delta alone while a line changed it, so the line result is used.
            if(gridDelta.Equals(delta))
            {
                IsSnappingToLine = true;
                return snapLineDelta;
            }

            var gridMove = Diff(delta, gridDelta);
            var gridDist = Math.Sqrt(gridMove.Height * gridMove.Height + gridMove.Width * gridMove.Width);

            // Only a strictly closer line snap wins; on a tie the grid delta is returned. Example:
            // a line distance of 3 against a grid distance of 5 returns the line delta and sets
            // the flag.
            if(snapLineDist < gridDist)
            {
                IsSnappingToLine = true;
                return snapLineDelta;
            }
            return gridDelta;
        }

        public SizeF MoveByStep(SizeF delta, MoveControlsOptions options, SnapLineType snapLineType)
        {
            // Neither snapper is consulted here.
            return SizeF.Empty;
        }
    }
}
