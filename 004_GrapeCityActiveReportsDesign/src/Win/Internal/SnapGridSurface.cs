/*
 * Snaps a dragged or resized control to a square grid whose spacing is the report designer's grid
 * spacing in twips. BeginMove stores the first moving control and the grabbed handle. MoveControls
 * converts that handle's point into container-relative coordinates, adds the requested delta, and
 * rounds the result to the nearest grid multiple. It then returns the delta that lands the point
 * on the grid, and EndMove clears the stored state. MoveByStep reuses MoveControls to nudge by
 * exactly one grid cell, so with snapping on it also needs a prior BeginMove.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Printing;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Design.DdrDesigner;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using CalroRenamics.Globalization;

	sealed class SnapGridSurface : IControlMover
	{
		/// <summary>
		/// Holds the first control passed to BeginMove and is null outside a move; MoveControls and
		/// EndMove check it to detect calls made out of order.
		/// </summary>
		private IMovingPointsProvider _movingControl;
		IServiceProvider ServiceProvider { get; set; }
		ConversionService ConversionService { get; set; }

		IDesignerHost DesignerHost { get; set; }
		/// <summary>
		/// Returns null when the root component is not a PageReport, and the constructor reads
		/// GridSpacing through this property, so a PageReport root is expected.
		/// </summary>
		private ReportDesigner ReportDesigner
		{
			get
			{
				var pageReport = DesignerHost.RootComponent as PageReport;
				if (pageReport == null)
					return null;
				return DesignerHost.GetDesigner(pageReport.Report) as ReportDesigner;
			}
		}


		private	HitTestPoints _hitTestPoints;
		private readonly float _stepX;
		private readonly float _stepY;

		/// <summary>
		/// Subtracts the owning container's report offset so that rounding happens on the grid of
		/// the container the control sits in. A ControlGlyph with a container uses
		/// GetReportOffsetForChild(null), a ControlBodyGlyph falls back to its designer's
		/// GetReportOffset, and any other point is returned unchanged.
		/// </summary>
		private PointF RecalcCoordinates(PointF point)
		{
			ControlGlyph container = _movingControl as ControlGlyph;
			var ownerDesigner = container == null ? null : container.ContainerDesigner;
			SizeF childOffset = ownerDesigner == null ? SizeF.Empty : ownerDesigner.GetReportOffsetForChild(null);

			if (ownerDesigner == null)
			{
				ControlBodyGlyph controlBodyGlyph = _movingControl as ControlBodyGlyph;
				ownerDesigner = controlBodyGlyph != null ? controlBodyGlyph.ComponentDesigner as ReportComponentDesigner : null;
				childOffset = ownerDesigner == null ? SizeF.Empty : ownerDesigner.GetReportOffset();
			}

			return point - childOffset;
		}

		public SnapGridSurface(IServiceProvider serviceProvider)
		{
			ServiceProvider = serviceProvider;
			ConversionService = ReportHelper.GetService<ConversionService>(ServiceProvider, "ConversionService");
			DesignerHost = ReportHelper.GetService<IDesignerHost>(ServiceProvider, "IDesignerHost");
			// Both steps come from the same GridSpacing, so the grid cells are square.
			_stepX = ReportDesigner.GridSpacing.ToTwips();
			_stepY = ReportDesigner.GridSpacing.ToTwips();
		}

		void IControlMover.BeginMove(IList<IMovingPointsProvider> controlViews, HitTestPoints hitTestPoints)
		{
			if (controlViews == null)
				throw new ArgumentNullException("controlViews");
			if (controlViews.Count == 0)
				throw new ArgumentException("Expected at least one control", "controlViews");

			if (controlViews.Count > 0)
			{
				_movingControl = controlViews[0];
				_hitTestPoints = hitTestPoints;
			}
		}

		void IControlMover.EndMove()
		{
			if (_movingControl == null)
				throw new InvalidOperationException("EndMove call without prior BeginMove");
			_movingControl = null;
			_hitTestPoints = HitTestPoints.HitNull;
		}

		void IControlMover.PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
		}

		SizeF IControlMover.MoveControls(SizeF delta, MoveControlsOptions options)
		{
			if (_movingControl == null)
				throw new InvalidOperationException("No beginMove call was made");

			if ((options & MoveControlsOptions.NoSnap) != 0)
				return delta;

			// With no grabbed handle, an empty delta is returned and the control does not move.
			if (_hitTestPoints == HitTestPoints.HitNull)
				return SizeF.Empty;

			PointF currentPoint = RecalcCoordinates(_movingControl.GetMovingPoint(_hitTestPoints));
			PointF totalPoint = currentPoint + delta;
			PointF snappedPoint = totalPoint;

			bool snapX = true;
			bool snapY = true;
			// Dragging an edge handle snaps only the axis that edge moves; corners and whole-body
			// drags snap both axes.
			if (_hitTestPoints == HitTestPoints.HitTop || _hitTestPoints == HitTestPoints.HitBottom)
				snapX = false;
			else if (_hitTestPoints == HitTestPoints.HitRight || _hitTestPoints == HitTestPoints.HitLeft)
				snapY = false;

			// Example with a 180-twip step: point X 170 plus delta 30 gives 200, which rounds to 1
			// step, so snapped X is 180.
			if (snapX)
				snappedPoint.X = (float)Math.Round(totalPoint.X / _stepX) * _stepX;

			if (snapY)
				snappedPoint.Y = (float)Math.Round(totalPoint.Y / _stepY) * _stepY;

			// Subtracting the unsnapped point turns the snapped position back into a delta; in the
			// example above the caller receives 10 instead of 30.
			return (new SizeF(snappedPoint)) - new SizeF(currentPoint);
		}

		SizeF IControlMover.MoveByStep(SizeF direction, MoveControlsOptions options, SnapLineType restrictedTypes)
		{
			// Reduces each component of the direction to -1, 0 or 1.
			direction = new SizeF(Math.Sign(direction.Width), Math.Sign(direction.Height));

			SizeF delta = PixelStep;
			delta.Width *= direction.Width;
			delta.Height *= direction.Height;

			if ((options & MoveControlsOptions.NoSnap) == 0)
			{
				// Requests a full grid step and lets MoveControls round it. Rounding can
				// overshoot: at X 100 with a 180 step, the result 360 gives a delta of 260, so one
				// step is subtracted to land on 180, the next grid line.
				delta = (this as IControlMover).MoveControls(new SizeF(_stepX * direction.Width, _stepY * direction.Height), MoveControlsOptions.None);

				// A rounded delta that points the wrong way or is zero gets an extra step, and one
				// longer than a step loses one. The 0.001 margin keeps exact one-step deltas from
				// being trimmed by float error.
				if (Math.Sign(delta.Width) != direction.Width)
					delta.Width += direction.Width * _stepX;
				else if (Math.Abs(delta.Width) > _stepX + 0.001f)
					delta.Width -= _stepX * direction.Width;

				if (Math.Sign(delta.Height) != direction.Height)
					delta.Height += direction.Height * _stepY;
				else if (Math.Abs(delta.Height) > _stepY + 0.001f)
					delta.Height -= _stepY * direction.Height;

				// Axes that were not requested are zeroed, because MoveControls may have snapped
				// them.
				if (direction.Width == 0)
					delta.Width = 0;
				if (direction.Height == 0)
					delta.Height = 0;
			}

			return delta;
		}

		internal const int GridConstraintStep = 1000;

		const int PointsPerInch = 72;

		private static readonly float TwipsPerPoint = new Length("1pt").ToTwips();

		/// <summary>
		/// Unsnapped key step, computed as dpi times twips per point divided by 72. At 96 dpi with
		/// 20 twips per point, this gives about 26.67.
		/// </summary>
		public static SizeF PixelStep
		{
			get
			{
				return new SizeF(
					Globals.dpiX * TwipsPerPoint / PointsPerInch,
					Globals.dpiY * TwipsPerPoint / PointsPerInch);
			}
		}
	}
}
