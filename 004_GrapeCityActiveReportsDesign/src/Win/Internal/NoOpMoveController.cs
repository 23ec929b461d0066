/*
 * Provides one shared IControlMover that moves and paints nothing. Begin, end and paint calls do
 * nothing, and both move methods hand back the offset they were given.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class NoOpMoveController : IControlMover
	{
		/// <summary>
		/// The private constructor leaves the static Instance as the only object of this type.
		/// </summary>
		private NoOpMoveController()
		{
		}

		private static readonly IControlMover Surface = new NoOpMoveController();

		public static IControlMover Instance
		{
			get
			{
				return NoOpMoveController.Surface;
			}
		}

		public void BeginMove(IList<IMovingPointsProvider> controlViews, HitTestPoints hitTestPoints)
		{
		}

		public void EndMove()
        {
        }

		public void PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
		}

		public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
		{
			// The requested delta comes back unchanged, with no snapping or limiting applied.
			return delta;
		}

		public SizeF MoveByStep(SizeF direction, MoveControlsOptions options, SnapLines.SnapLineType restrictedTypes)
		{
			return direction;
		}
	}
}
