/*
 * Runs a snap-line mover and a grid mover side by side and forwards BeginMove, EndMove and
 * PaintDecoration to both, grid first. MoveControls asks both movers and keeps the adjusted delta
 * that departs least from the requested one. It also records whether the snap-line result was
 * chosen.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	sealed class SnapSurfaceComposite : IControlMover
	{
		private readonly IControlMover _snapLinesSurface;
		private readonly IControlMover _snapGridSurface;

		internal SnapSurfaceComposite(Glyph designSurface, IServiceProvider serviceProvider)
		{
			_snapLinesSurface = new ControlMover(designSurface);
			_snapGridSurface = new SnapGridSurface(serviceProvider);
		}

		/// <summary>
		/// Accepts any two movers, for example substitutes, in place of building them from a glyph
		/// and service provider.
		/// </summary>
		internal SnapSurfaceComposite(IControlMover snapGridSurface, IControlMover snapLinesSurface)
		{
			_snapGridSurface = snapGridSurface;
			_snapLinesSurface = snapLinesSurface;
		}

		internal void SetIsSnappingToLine_FOR_TEST_ONLY(bool isSnappingToLine)
		{
			IsSnappingToLine = isSnappingToLine;
		}

		/// <summary>
		/// Returns s2 minus s1, which is how far a mover shifted the requested delta.
		/// </summary>
		private static SizeF Diff(SizeF s1, SizeF s2)
		{
			return new SizeF(s2.Width - s1.Width, s2.Height - s1.Height);
		}

		public void BeginMove(IList<IMovingPointsProvider> controlViews, HitTestPoints hitTestPoints)
		{
			this._snapGridSurface.BeginMove(controlViews, hitTestPoints);
			this._snapLinesSurface.BeginMove(controlViews, hitTestPoints);
		}

		public void EndMove()
		{
			this._snapGridSurface.EndMove();
			this._snapLinesSurface.EndMove();
		}

		public void PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
			this._snapGridSurface.PaintDecoration(delta, options);
			this._snapLinesSurface.PaintDecoration(delta, options);
		}

		/// <summary>
		/// Set to true only when the latest MoveControls returned the snap-line result, and reset
		/// at the start of each call.
		/// </summary>
		internal bool IsSnappingToLine { get; private set; }

		public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
		{
			SizeF deltaLine = this._snapLinesSurface.MoveControls(delta, options);

			IsSnappingToLine = false;
			//delta == deltaLine means there are no changes in controls position
			//snapping to lines
			if (deltaLine.Equals(delta))
				return this._snapGridSurface.MoveControls(delta, options);

			SizeF lineDiff = Diff(delta, deltaLine);
			// Euclidean length of the snap-line correction.
			double lineDist = Math.Sqrt(Math.Pow(lineDiff.Height, 2.0f) + Math.Pow(lineDiff.Width, 2.0f));

			//snappimg to grid
			SizeF deltaGrid = this._snapGridSurface.MoveControls(delta, options);

			// A grid mover that left the delta untouched makes no competing offer, so the line
			// result wins.
			if (deltaGrid.Equals(delta))
			{
				IsSnappingToLine = true;
				return deltaLine;
			}

			SizeF gridDiff = Diff(delta, deltaGrid);
			double gridDist = Math.Sqrt(Math.Pow(gridDiff.Height, 2.0f) + Math.Pow(gridDiff.Width, 2.0f));

			//determine what surface move closer to point
			if (lineDist < gridDist)
			{
				IsSnappingToLine = true;
				return deltaLine;
			}

			// Ties go to the grid. Example: for a requested delta (100,0), a line result of (90,0)
			// at distance 10 beats a grid result of (120,0) at distance 20.
			return deltaGrid;
		}

		public SizeF MoveByStep(SizeF direction, MoveControlsOptions options, SnapLineType restrictedTypes)
		{
			//can't implement snapping on key down
			return SizeF.Empty;
		}
	}
}
