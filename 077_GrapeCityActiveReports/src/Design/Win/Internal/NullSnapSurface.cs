/*
 * A do-nothing IControlMover reached through one shared static instance. Its MoveControls and
 * MoveByStep return the requested delta unchanged, and its begin, end and paint calls do nothing.
 * It can stand wherever a mover is required but no snapping or decoration should happen.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A surface that neither snaps nor changes the movement of selected controls.
    /// </summary>
    internal sealed class NullSnapSurface : IControlMover
    {
        /// <summary>
        /// The private constructor leaves Instance as the only way to obtain this mover.
        /// </summary>
        private NullSnapSurface()
        {
        }

        public static IControlMover Instance { get { return Surface; } }

        public void BeginMove(IList<ISnapPointsProvider> controlViews, HitTestPoints hitTestPoints)
        {
        }

        public void EndMove()
        {
        }

        public void PaintDecoration(SizeF delta, MoveControlsOptions options)
        {
        }

        /// <summary>
        /// Returning the requested delta makes a move behave as if snapping were off.
        /// </summary>
        public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
        {
            return delta;
        }

        public SizeF MoveByStep(SizeF delta, MoveControlsOptions options, DdrDesigner.Behavior.SnapLines.SnapLineType snapLineType)
        {
            return delta;
        }
#pragma warning disable S1450 // Private fields only used as local variables in methods should become local variables
        /// <summary>
        /// Created once when the class is first used, so Instance hands out the same object every
        /// time.
        /// </summary>
        private static readonly IControlMover Surface = new NullSnapSurface();
#pragma warning restore S1450 // Private fields only used as local variables in methods should become local variables
    }
}
