/*
 * Snaps a move so that the dragged point of the first moving control lands on a grid whose step is
 * one over the steps-per-unit count, converted in metric mode. MoveControls rounds the point plus
 * delta to the nearest grid multiple, only along the axes the hit point moves. MoveByStep builds
 * on it to reach the adjacent grid line for arrow keys. BeginMove must come before either call,
 * and EndMove throws without it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
	/// <summary>
	/// Implements grid moving.
	/// In grid mode component move by GridX and GridY points.
	/// </summary>
	internal sealed class GridSurface : IDesignSurface
	{
		/// <summary>
		/// Returns IDesignSurface of GridSurface type with default settings for Grid X,Y and Measurement Unit.
		/// </summary>
		public static IDesignSurface FromGlobalSettings()
		{
			return new GridSurface(DesignSettings.DesignUnits, DesignSettings.GridX, DesignSettings.GridY);
		}

		public GridSurface(MeasurementUnits measurementUnits, int gridX, int gridY)
		{
			_stepX = CalculateGridStep(measurementUnits, gridX);
			_stepY = CalculateGridStep(measurementUnits, gridY);
		}

		public void BeginMove(IList<IControlItemView> controlViews, HitTestPoints hitTestPoints)
		{
			if (controlViews == null)
			{
				throw new ArgumentNullException("controlViews");
			}
			if (controlViews.Count == 0)
			{
				throw new ArgumentException("Expected at least one control", "controlViews");
			}
			if (!Enum.IsDefined(typeof(HitTestPoints), hitTestPoints) || hitTestPoints == HitTestPoints.HitNull)
			{
				throw new InvalidEnumArgumentException("hitTestPoints");
			}
			// Only the first control's moving point is used for snapping.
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

		/// <summary>
		/// Snaps the moving point of the control to the grid.
		/// </summary>
		public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
		{
			if (_movingControl == null)
			{
				throw new InvalidOperationException("No beginMove call was made");
			}
			if ((options & MoveControlsOptions.NoSnap) != 0)
			{
				return delta;
			}
			PointF movingPoint = _movingControl.GetMovingPoint(_hitTestPoints);
			PointF movedPoint = movingPoint + delta;
			PointF deltaPoint = movedPoint;
			bool applyX = true;
			bool applyY = true;
			// Top and bottom handles snap only Y, left and right handles only X, and every other
			// hit point snaps both.
			if (_hitTestPoints == HitTestPoints.HitTop || _hitTestPoints == HitTestPoints.HitBottom)
			{
				applyX = false;
			}
			else
			{
				if (_hitTestPoints == HitTestPoints.HitRight || _hitTestPoints == HitTestPoints.HitLeft)
				{
					applyY = false;
				}
			}
			if (applyX)
			{
				// With step 0.125, a moving point of 1.03 plus a delta of 0.2 gives 1.23; 1.23 /
				// 0.125 = 9.84 rounds to 10, so X becomes 1.25 and the returned width is 0.22.
				deltaPoint.X = (float)Math.Round(movedPoint.X / _stepX) * _stepX;
			}
			if (applyY)
			{
				deltaPoint.Y = (float)Math.Round(movedPoint.Y / _stepY) * _stepY;
			}
			return new SizeF(deltaPoint) - new SizeF(movingPoint);
		}

		/// <summary>
		/// Estimates a step size in inches according with 
		/// measurement units and count of steps per inch.
		/// </summary>
		private static float CalculateGridStep(MeasurementUnits measurementUnits, int stepsCount)
		{
			// A zero or negative count is treated as 1, which gives one step per unit and avoids
			// division by zero.
			if (stepsCount <= 0)
			{
				stepsCount = 1;
			}
			var result = 1.0f / stepsCount;
			if (measurementUnits == MeasurementUnits.Metric)
			{
				result /= DesignSettings.CmToInch;
			}
			return result;
		}

		/// <summary>Calculates step size for cursor keys moving case.</summary>
		public SizeF MoveByStep(SizeF delta, MoveControlsOptions options)
		{
			// Only the sign of each component is used. Without snapping, the result is one pixel
			// per axis. Otherwise a full step is snapped and then corrected by one step so the
			// move ends on the next grid line. With step 0.125 from X 1.1, 1.225 snaps to 1.25,
			// and the width of 0.15 exceeds the step, so it drops to 0.025. From X 1.03, 1.155
			// snaps to 1.125, giving 0.095.
			delta = new SizeF(Math.Sign(delta.Width), Math.Sign(delta.Height));
			var result = NullSurface.PixelStep;
			result.Width *= delta.Width;
			result.Height *= delta.Height;
			if ((options & MoveControlsOptions.NoSnap) == 0)
			{
				result = ((IDesignSurface)this).MoveControls(new SizeF(_stepX * delta.Width, _stepY * delta.Height), MoveControlsOptions.None);
				if (Math.Sign(result.Width) != delta.Width)
				{
					result.Width += delta.Width * _stepX;
				}
				else
				{
					if (Math.Abs(result.Width) > _stepX + 0.001f)
					{
						result.Width -= _stepX * delta.Width;
					}
				}
				if (Math.Sign(result.Height) != delta.Height)
				{
					result.Height += delta.Height * _stepY;
				}
				else
				{
					if (Math.Abs(result.Height) > _stepY + 0.001f)
					{
						result.Height -= _stepY * delta.Height;
					}
				}
				// Snapping can shift an axis whose key was not pressed, so that axis is zeroed.
				if (delta.Width == 0)
				{
					result.Width = 0;
				}
				if (delta.Height == 0)
				{
					result.Height = 0;
				}
			}
			return result;
		}

		public void PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
		}

		public void Dispose()
		{
		}

		private IControlItem _movingControl;
		private HitTestPoints _hitTestPoints;
		private readonly float _stepX;
		private readonly float _stepY;
	}
}
