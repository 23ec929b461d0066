/*
 * Combines snap-line and grid snapping by running both and keeping the result that alters the
 * requested delta least. For keyboard steps it keeps the shorter non-zero step. Begin, end,
 * painting and disposal are forwarded to both surfaces, grid first.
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
		internal SnapGridLinesSurface(DesignSurfaceView surfaceView, float toleranceInInch)
		{
			_snapLinesSurface = new SnapLineSurface(surfaceView, toleranceInInch);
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

		SizeF IDesignSurface.MoveControls(SizeF controlDelta, MoveControlsOptions options)
		{
			var resultByLineSurface = _snapLinesSurface.MoveControls(controlDelta, options);
			// The line surface leaving the delta unchanged is taken to mean no snap line is in
			// reach, so the grid decides alone.
			if(resultByLineSurface.Equals(controlDelta))
			{
				return _snapGridSurface.MoveControls(controlDelta, options);
			}

			var resultByLineSurfaceDiff = Diff(controlDelta, resultByLineSurface);
			var linelength = Math.Sqrt((resultByLineSurfaceDiff.Height * resultByLineSurfaceDiff.Height) + (resultByLineSurfaceDiff.Width * resultByLineSurfaceDiff.Width));

			var resultByGridSurface = _snapGridSurface.MoveControls(controlDelta, options);
			if(resultByGridSurface.Equals(controlDelta))
			{
				return resultByLineSurface;
			}
			var resultByGridSurfaceDiff = Diff(controlDelta, resultByGridSurface);
			var gridlength = Math.Sqrt((resultByGridSurfaceDiff.Height * resultByGridSurfaceDiff.Height) + (resultByGridSurfaceDiff.Width * resultByGridSurfaceDiff.Width));

			// The adjustment distances are Euclidean. Example: for delta (0.3, 0), a line result
			// of (0.28, 0) differs by 0.02 and a grid result of (0.25, 0) by 0.05, so the line
			// result wins; on a tie the grid result is returned.
			return linelength < gridlength ? resultByLineSurface : resultByGridSurface;
		}

		SizeF IDesignSurface.MoveByStep(SizeF delta, MoveControlsOptions options)
		{
			var resultByLineSurface = _snapLinesSurface.MoveByStep(delta, options);
			var linelength = Math.Sqrt((resultByLineSurface.Height * resultByLineSurface.Height) + (resultByLineSurface.Width * resultByLineSurface.Width));
			// A zero step counts as infinitely long so a surface that does not move loses. If both
			// steps are zero, neither is smaller and the grid's zero step is returned.
			if(linelength == 0)
			{
				linelength = double.PositiveInfinity;
			}
			var resultByGridSurface = _snapGridSurface.MoveByStep(delta, options);
			var gridlength = Math.Sqrt((resultByGridSurface.Height * resultByGridSurface.Height) + (resultByGridSurface.Width * resultByGridSurface.Width));
			if(gridlength == 0)
			{
				gridlength = double.PositiveInfinity;
			}

			return linelength < gridlength ? resultByLineSurface : resultByGridSurface;
		}

		void IDisposable.Dispose()
		{
			_snapGridSurface.Dispose();
			_snapLinesSurface.Dispose();
		}

		private SizeF Diff(SizeF a,SizeF b)
		{
			return new SizeF(b.Width - a.Width, b.Height - a.Height);
		}
	}
}
