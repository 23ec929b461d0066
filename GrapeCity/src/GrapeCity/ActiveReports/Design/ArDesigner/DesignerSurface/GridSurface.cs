/*
 * Snaps a delta so the moving point of the first selected control lands on a grid whose step comes
 * from a count of grid lines per unit. For metric units the step is divided by a metric conversion
 * factor. Edge handles snap only along the axis they resize. Keyboard steps move to the next grid
 * line in the requested direction, or by one pixel step when snapping is off. The stored control
 * and hit point are set by BeginMove, which MoveControls requires.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
	internal sealed class GridSurface : IDesignSurface
	{
		private IControlItem _movingControl;
		private HitTestPoints _hitTestPoints;
		private readonly float _stepX;
		private readonly float _stepY;

		public static IDesignSurface FromGlobalSettings()
		{
			return new GridSurface(GridSettings2.DesignUnits, GridSettings2.GridX, GridSettings2.GridY);
		}

		public GridSurface(MeasurementUnits units, int gridStepX, int gridStepY)
		{
			_stepX = CalculateGridStep(units, gridStepX);
			_stepY = CalculateGridStep(units, gridStepY);
		}

		public void BeginMove(IList<IControlItemView> controlViews, HitTestPoints hitTestPoints)
		{
			if (controlViews == null)
			{
				throw new ArgumentNullException(nameof(controlViews));
			}

			if (controlViews.Count == 0)
			{
				throw new ArgumentException("Expected at least one control", nameof(controlViews));
			}

			if (!Enum.IsDefined(typeof(HitTestPoints), hitTestPoints) || hitTestPoints == HitTestPoints.HitNull)
			{
				throw new InvalidEnumArgumentException(nameof(hitTestPoints));
			}

			// Only the first control's moving point drives the snap; the other selected controls
			// receive the same delta.
			_movingControl = controlViews[0].ControlItem;
			_hitTestPoints = hitTestPoints;
		}

		public void EndMove()
		{
			if (_movingControl == null)
			{
				throw new InvalidOperationException("EndMove call without prior BeginMove");
			}

			_movingControl = null;
			_hitTestPoints = HitTestPoints.HitNull;
		}

		public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
		{
			if (_movingControl == null)
			{
				throw new InvalidOperationException("No beginMove call was made");
			}

			// NoSnap returns the delta unchanged.
			if ((options & MoveControlsOptions.NoSnap) != 0)
			{
				return delta;
			}

			var currentPoint = _movingControl.GetMovingPoint(_hitTestPoints);
			var targetPoint = currentPoint + delta;

			// now snap the new point to our minor grid
			var target = targetPoint;
			var snapX = true;
			var snapY = true;
			// Top and bottom handles snap only Y, and left and right handles only X; corners and
			// moves snap both axes.
			if (_hitTestPoints == HitTestPoints.HitTop || _hitTestPoints == HitTestPoints.HitBottom)
			{
				snapX = false;
			}
			else if (_hitTestPoints == HitTestPoints.HitRight || _hitTestPoints == HitTestPoints.HitLeft)
			{
				snapY = false;
			}

			if (snapX)
			{
				// Example with step 0.125: a current X of 1.0 plus 0.3 gives 1.3, and
				// Math.Round(10.4) = 10 gives 1.25, so the returned width is 0.25. Exact midpoints
				// round to the even multiple.
				target.X = (float)Math.Round(targetPoint.X / _stepX) * _stepX;
			}
			if (snapY)
			{
				target.Y = (float)Math.Round(targetPoint.Y / _stepY) * _stepY;
			}

			return new SizeF(target) - new SizeF(currentPoint);
		}

		public SizeF MoveByStep(SizeF delta, MoveControlsOptions options)
		{
			// Only the sign of each component is kept, so step size never depends on the magnitude
			// asked for.
			delta = new SizeF(Math.Sign(delta.Width), Math.Sign(delta.Height));
			var scale = NullSurface.PixelStep;
			scale.Width *= delta.Width;
			scale.Height *= delta.Height;

			if ((options & MoveControlsOptions.NoSnap) == 0)
			{
				scale = MoveControls(new SizeF(_stepX * delta.Width, _stepY * delta.Height), MoveControlsOptions.None);

				// Corrects the snapped full-step move to land on the next grid line. Example with
				// step 0.125 and X at 1.3: moving right snaps 1.425 to 1.375 (+0.075, kept);
				// moving left snaps 1.175 to 1.125 (-0.175, over a step, so +0.125 gives -0.05 and
				// lands on 1.25).
				if (Math.Sign(scale.Width) != delta.Width)
				{
					scale.Width += delta.Width * _stepX;
				}
				else if (Math.Abs(scale.Width) > _stepX + 0.001f)
				{
					scale.Width -= _stepX * delta.Width;
				}

				if (Math.Sign(scale.Height) != delta.Height)
				{
					scale.Height += delta.Height * _stepY;
				}
				else if (Math.Abs(scale.Height) > _stepY + 0.001f)
				{
					scale.Height -= _stepY * delta.Height;
				}
				// An axis not requested stays still, even if the sign corrections above changed
				// it.
				if (delta.Width == 0)
				{
					scale.Width = 0;
				}
				if (delta.Height == 0)
				{
					scale.Height = 0;
				}
			}
			return scale;
		}

		public void PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
			// Nothing to decorate
		}

		private static float CalculateGridStep(MeasurementUnits units, int gridStep)
		{
			// Non-positive counts are treated as 1 so the division below is defined.
			if (gridStep <= 0)
			{
				gridStep = 1;
			}

			// Example: 8 grid lines per inch gives a step of 1/8 = 0.125 inch.
			var result = 1f / gridStep;
			if (units == MeasurementUnits.Metric)
			{
				result /= GridSettings2.CmToInch;
			}
			return result;
		}

		public void Dispose()
		{
		}
	}
}
