/*
 * Filters a proposed move or resize delta for the selected controls through a chain of
 * adjustments. The main surface (or NullSurface when none is given) snaps first, then a fine
 * GridSurface rounds the delta. After that, clamps keep sizes non-negative and left/top edges at
 * or above zero, keep cross-section controls between their starting and ending surfaces, and keep
 * the vertical bounds of everything being moved within fixed limits. BeginMove must come before
 * any MoveControls or MoveByStep call, because it stores the copied control list and hit point
 * that every later step reads; EndMove clears them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
	internal sealed class CommonSurfaceConstraints : IDesignSurface
	{
		/// <summary>
		/// Vertical limits for the union of every moving control's resulting bounds, cross sections
		/// included; ApplySectionSizeContstraints trims delta.Height so the top stays at or above
		/// -800 and the bottom at or below 10000.
		/// </summary>
		private const int BoundsTopConstraint = -800;
		private const int BoundsBottomConstraint = 10000;

		/// <summary>
		/// Used as both grid steps of the internal GridSurface, which gives a step of 1/1000 of a
		/// unit (further divided by the metric factor for metric units), so deltas are rounded
		/// finely rather than to the visible grid.
		/// </summary>
		internal const int GridConstraintStep = 1000;

		/// <summary>
		/// GetResultingBoundaries starts its running minimum width and height here, so a reported
		/// minimum is below zero only when some adjusted control ends up with a negative width or
		/// height.
		/// </summary>
		private static readonly SizeF MinAllowedSize = new SizeF(0, 0);

		/// <summary>
		/// Copy of the list passed to BeginMove; null means no move is in progress, and each Apply
		/// step throws in that state.
		/// </summary>
		private IList<IControlItemView> _movingControlViews;
		private HitTestPoints _hitTestPoints;
		private readonly IDesignSurface _mainSurface;
		private readonly IDesignSurface _gridConstraints;

		public CommonSurfaceConstraints(IDesignSurface mainSurface, MeasurementUnits measurementUnits)
		{
			// Substituting the no-op surface lets every later call delegate without null checks.
			_mainSurface = mainSurface ?? NullSurface.Instance;
			_gridConstraints = new GridSurface(measurementUnits, GridConstraintStep, GridConstraintStep);
		}

		public void BeginMove(IList<IControlItemView> controlViews, HitTestPoints hitTestPoints)
		{
			if (controlViews == null)
			{
				throw new ArgumentNullException(nameof(controlViews));
			}
			// Copied so later changes to the caller's list do not alter the set being constrained.
			_movingControlViews = new List<IControlItemView>(controlViews);
			_hitTestPoints = hitTestPoints;
			_gridConstraints.BeginMove(controlViews, hitTestPoints);
			_mainSurface.BeginMove(controlViews, hitTestPoints);
		}

		public void EndMove()
		{
			_movingControlViews = null;
			_hitTestPoints = HitTestPoints.HitNull;
			_gridConstraints.EndMove();
			_mainSurface.EndMove();
		}

		public SizeF MoveControls(SizeF delta, MoveControlsOptions options)
		{
			// The main surface snaps first; the clamps run afterwards, so the limits override
			// snapping. Cross-section vertical limits apply here only while resizing.
			delta = _mainSurface.MoveControls(delta, options);
			delta = ApplySectionControlsConstraints(delta);
			delta = ApplyCrossSectionConstraints(delta, false);
			delta = ApplySectionSizeContstraints(delta);

			return delta;
		}

		public SizeF MoveByStep(SizeF delta, MoveControlsOptions options)
		{
			var adjustedDelta = _mainSurface.MoveByStep(delta, options);

			var fineAdjustedDelta = ApplySectionControlsConstraints(adjustedDelta);
			// Passing true applies the cross-section vertical limits even for a plain move
			// (HitMove), which MoveControls skips.
			fineAdjustedDelta = ApplyCrossSectionConstraints(fineAdjustedDelta, true);
			fineAdjustedDelta = ApplySectionSizeContstraints(fineAdjustedDelta);

			return fineAdjustedDelta;
		}

		public void PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
			_mainSurface.PaintDecoration(delta, options);
		}

		/// <summary>
		/// Unions the bounds each filtered control would have after AdjustNewBounds with the delta.
		/// minControlSize reports the smallest width and height among controls that are neither
		/// lines nor page breaks, capped at MinAllowedSize.
		/// </summary>
		private static RectangleF GetResultingBoundaries(IEnumerable<IControlItemView> controls, SizeF controlDelta, HitTestPoints hitTestPoints, GetBoundariesFilters filter, out SizeF minControlSize)
		{
			var top = float.MaxValue;
			var left = float.MaxValue;
			var right = float.MinValue;
			var bottom = float.MinValue;
			var empty = true;
			var minX = MinAllowedSize.Width;
			var minY = MinAllowedSize.Height;

			foreach (var control in FilterControls(controls, filter))
			{
				empty = false;
				var rc = GetResultingBoundaries(control, controlDelta, hitTestPoints);

				top = Math.Min(top, rc.Top);
				left = Math.Min(left, rc.Left);
				right = Math.Max(right, rc.Right);
				bottom = Math.Max(bottom, rc.Bottom);
				// Lines and page breaks are left out of the size minimum, so their zero or
				// negative extents never shrink the delta.
				if (control is ILineControlItem == false && control is PageBreakControlItem == false)
				{
					minX = Math.Min(minX, rc.Width);
					minY = Math.Min(minY, rc.Height);
				}
			}

			minControlSize = new SizeF(minX, minY);
			if (!empty)
			{
				return RectangleF.FromLTRB(left, top, right, bottom);
			}
			else
			{
				// With no matching controls the union is RectangleF.Empty and minControlSize stays
				// at MinAllowedSize.
				return RectangleF.Empty;
			}
		}

		private static RectangleF GetResultingBoundaries(IControlItem control, SizeF delta, HitTestPoints hitTestPoints)
		{
			return control.AdjustNewBounds(hitTestPoints, delta);
		}

		[Flags]
		private enum GetBoundariesFilters
		{
			Line = 1,
			PageBreak = 2,
			Rectangular = 4,
			CrossSection = 8,
			AllInSection = Line | PageBreak | Rectangular,
			All = Line | PageBreak | Rectangular | CrossSection,
		}
		private static IEnumerable<IControlItem> FilterControls(IEnumerable<IControlItemView> controls, GetBoundariesFilters filter)
		{
			var showLine = (filter & GetBoundariesFilters.Line) != 0;
			var showPageBreak = (filter & GetBoundariesFilters.PageBreak) != 0;
			var showRectangularElements = (filter & GetBoundariesFilters.Rectangular) != 0;
			var showCrossSections = (filter & GetBoundariesFilters.CrossSection) != 0;
			foreach (var controlView in controls)
			{
				var control = controlView.ControlItem;

				// Each control falls into exactly one category, checked in order: line, page
				// break, cross-section report item, otherwise rectangular.
				var allowed = control is ILineControlItem ? showLine
					: control is IPageBreakControlItem ? showPageBreak
					: control.ReportItem is SectionReportModel.CrossSectionControl ? showCrossSections
					: showRectangularElements;

				if (allowed)
				{
					yield return control;
				}
			}
		}

		private SizeF ApplySectionControlsConstraints(SizeF delta)
		{
			if (_movingControlViews == null)
			{
				throw new InvalidOperationException("Call to MoveControls before BeginMove");
			}

			if (_movingControlViews.Count == 0)
			{
				return delta;
			}

			// Rounds to the 1/1000 grid before measuring, so the clamps below work on the rounded
			// delta.
			delta = _gridConstraints.MoveControls(delta, MoveControlsOptions.None);

			// When a start or end point is dragged, only line controls are measured; otherwise
			// every in-section control is measured except cross sections.
			var includeAll = _hitTestPoints == HitTestPoints.HitPointStart || _hitTestPoints == HitTestPoints.HitPointEnd;
			var viewBoundaries = GetResultingBoundaries(_movingControlViews, delta, _hitTestPoints, includeAll ? GetBoundariesFilters.Line : GetBoundariesFilters.AllInSection, out var minControlSize);

			var minX = minControlSize.Width - MinAllowedSize.Width;
			var minY = minControlSize.Height;

			if (_movingControlViews.Any(x => x.ControlItem is IPageBreakControlItem == false)) // by spec page break must have zero height
			{
				minY -= MinAllowedSize.Height;
			}

			// Shrinks the delta by the overshoot. Example: a control 0.5 wide resized with
			// delta.Width -0.7 gets width -0.2, so minX is -0.2 and delta.Width becomes -0.7 +
			// (-0.2 × -1) = -0.5, leaving width 0.
			if (minX < 0)
			{
				delta.Width += minX * Math.Sign(delta.Width);
			}

			if (minY < 0)
			{
				delta.Height += minY * Math.Sign(delta.Height);
			}

			//restrict control resize based on the viewBoundaries
			if (viewBoundaries.X < 0)
			{
				delta.Width += -viewBoundaries.X;
			}
			if (viewBoundaries.Y < 0)
			{
				delta.Height += -viewBoundaries.Y;
			}

			// by spec we wouldn't show widths and x coord for page breaks
			if (FilterControls(_movingControlViews, GetBoundariesFilters.PageBreak).Any())
			{
				delta.Width = 0;
			}

			return delta;
		}

		private SizeF ApplyCrossSectionConstraints(SizeF delta, bool disableResizeRestriction)
		{
			if (_movingControlViews == null)
			{
				throw new InvalidOperationException("Call to MoveControls before BeginMove");
			}

			// Corrections accumulate in delta, so each later cross section is measured with the
			// already adjusted delta. All checks for one control use the borders computed at the
			// start of its iteration.
			foreach (var control in FilterControls(_movingControlViews, GetBoundariesFilters.CrossSection))
			{
				var newCsBorders = GetResultingBoundaries(control, delta, _hitTestPoints);

				if (newCsBorders.Left < 0)
				{
					delta.Width -= newCsBorders.Left;
				}

				var newCsWidth = newCsBorders.Width;
				// Cross-section line controls are exempt from the minimum width.
				if (control is CrossSectionLineControlItem == false)
				{
					newCsWidth -= MinAllowedSize.Width;
				}


				if (newCsWidth < 0)
				{
					delta.Width += newCsWidth * Math.Sign(delta.Width);
				}

				// Keeps the top edge within the vertical span of the starting surface and the
				// bottom edge within that of the ending surface. Both spans are mapped to report
				// coordinates through CurrentSurface.ToReport.
				if (disableResizeRestriction || _hitTestPoints != HitTestPoints.HitMove)
				{
					var crossSection = (CrossSectionControlItem)control;
					var csStart = crossSection.CurrentSurface.ToReport(crossSection.StartingSurface.Bounds);
					var csEnd = crossSection.CurrentSurface.ToReport(crossSection.EndingSurface.Bounds);

					// Example: a top 0.3 below the start surface's bottom reduces delta.Height by
					// 0.3.
					if (newCsBorders.Top > csStart.Bottom)
					{
						delta.Height -= newCsBorders.Top - csStart.Bottom;
					}

					if (newCsBorders.Bottom > csEnd.Bottom)
					{
						delta.Height -= newCsBorders.Bottom - csEnd.Bottom;
					}

					if (newCsBorders.Top < csStart.Top)
					{
						delta.Height += csStart.Top - newCsBorders.Top;
					}

					if (newCsBorders.Bottom < csEnd.Top)
					{
						delta.Height += csEnd.Top - newCsBorders.Bottom;
					}
				}
			}

			return delta;
		}

		private SizeF ApplySectionSizeContstraints(SizeF delta)
		{
			if (_movingControlViews == null)
			{
				throw new InvalidOperationException("Call to MoveControls before BeginMove");
			}

			if (_movingControlViews.Count == 0)
			{
				return delta;
			}

			// Adding additional constraints for section size
			var viewBoundariesSection = GetResultingBoundaries(_movingControlViews, delta, _hitTestPoints, GetBoundariesFilters.All, out var dummy);
			if (viewBoundariesSection.Top < BoundsTopConstraint)
			{
				delta.Height += BoundsTopConstraint - viewBoundariesSection.Top;
			}
			if (viewBoundariesSection.Bottom > BoundsBottomConstraint)
			{
				delta.Height -= viewBoundariesSection.Bottom - BoundsBottomConstraint;
			}

			return delta;
		}

		public void Dispose()
		{
			// Disposes both surfaces this instance owns, including the one created in the
			// constructor.
			_mainSurface?.Dispose();
			_gridConstraints?.Dispose();
		}
	}
}
