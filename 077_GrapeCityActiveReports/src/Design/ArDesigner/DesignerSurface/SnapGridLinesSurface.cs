/*
 * Combines snap lines and the global grid, picking for each move whichever adjustment stays closer
 * to the user's motion. Both inner surfaces receive BeginMove, EndMove, painting and disposal,
 * with the grid going first each time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
	internal sealed class SnapGridLinesSurface : IDesignSurface
	{
		private IDesignSurface _snapLinesSurface;
		private IDesignSurface _snapGridSurface;

		internal SnapGridLinesSurface(DesignSurfaceView surfaceView, float pixelDelta)
		{
			_snapLinesSurface = new SnapLineSurface(surfaceView, pixelDelta);
			_snapGridSurface = GridSurface.FromGlobalSettings();
		}

		void IDesignSurface.BeginMove(IList<IControlItemView> controlViews, HitTestPoints hitTestPoints)
		{
			_snapGridSurface.BeginMove(controlViews, hitTestPoints);

			_snapLinesSurface.BeginMove(controlViews, hitTestPoints);
		}
		void IDesignSurface.EndMove()
		{
			_snapGridSurface.EndMove();
			_snapLinesSurface.EndMove();
		}
		void IDesignSurface.PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
			_snapGridSurface.PaintDecoration(delta, options);
			_snapLinesSurface.PaintDecoration(delta, options);
		}
		SizeF IDesignSurface.MoveControls(SizeF delta, MoveControlsOptions options)
		{
			// If snap lines leave the delta unchanged, the grid decides. Otherwise the distance
			// each surface shifts the delta is compared and the smaller wins, with ties going to
			// the grid. For example, a delta of (0.3, 0) becomes (0.32, 0) by lines and (0.25, 0)
			// by grid: 0.02 against 0.05, so the snap-line result is used.
			var result = _snapLinesSurface.MoveControls(delta, options);
			if (result.Equals(delta)) // snap line is not moved.
			{
				return _snapGridSurface.MoveControls(delta, options);
			}
			SizeF originDist = Diff(delta, result);
			double snapLineOrigin = Math.Sqrt(originDist.Height * originDist.Height +
			                                  originDist.Width * originDist.Width);
			var gridMove = _snapGridSurface.MoveControls(delta, options);
			if (gridMove.Equals(delta)) // grid is not moved.
			{
				return result;
			}
			var gridDist = Diff(delta, gridMove);
			double gridOrigin = Math.Sqrt(gridDist.Height * gridDist.Height +
										  gridDist.Width * gridDist.Width);
			return snapLineOrigin < gridOrigin ? result : gridMove;
		}

		SizeF IDesignSurface.MoveByStep(SizeF delta, MoveControlsOptions options)
		{
			var result = _snapLinesSurface.MoveByStep(delta, options);
			double snapLineOrigin = Math.Sqrt(result.Height * result.Height +
											  result.Width * result.Width);
			// A zero-length step counts as infinite, so a surface that would not move loses to one
			// that would; if both are zero, the grid's zero step is returned.
			if (snapLineOrigin == 0)
			{
				snapLineOrigin = Double.PositiveInfinity;
			}
			var gridMove = _snapGridSurface.MoveByStep(delta, options);
			double gridOrigin = Math.Sqrt(gridMove.Height * gridMove.Height +
										  gridMove.Width * gridMove.Width);
			if (gridOrigin == 0)
			{
				gridOrigin = Double.PositiveInfinity;
			}
			return snapLineOrigin < gridOrigin ? result : gridMove;
		}

		void IDisposable.Dispose()
		{
			_snapGridSurface.Dispose();
			_snapLinesSurface.Dispose();
		}

		/// <summary>
		/// Returns b minus a for each component.
		/// </summary>
		private SizeF Diff(SizeF a, SizeF b)
		{
			return new SizeF(b.Width - a.Width, b.Height - a.Height);
		}
	}
}
