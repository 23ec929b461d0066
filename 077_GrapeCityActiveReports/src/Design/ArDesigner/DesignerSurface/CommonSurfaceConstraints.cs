/*
 * Constrains a drag or arrow-key move of report controls on the designer surface. MoveControls and
 * MoveByStep first let the wrapped main surface adjust the delta. They then pass it through three
 * clamps in order: section-control limits, cross-section limits and the overall vertical range,
 * each correcting the delta the previous one left. BeginMove must come first, since it stores a
 * copy of the moving views and the hit point that every clamp reads. EndMove clears that state, so
 * a later move throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using IPageBreakControlItem = GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems.IPageBreakControlItem;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
	/// <summary>
	///     Enforces the following constraints:
	///     When we move the controls on the sections the designer surface is constrained by
	///     a region. the area on which the controls can be moved is bound by the boundaries
	///     of the report sections.
	/// </summary>
	internal sealed class CommonSurfaceConstraints : IDesignSurface
	{
		/// <summary>
		/// After the move, the top and bottom of the union of all moving controls are kept within
		/// [-800, 10000]; see ApplySectionSizeContstraints.
		/// </summary>
		private const int BoundsTopConstraint = -800;
		private const int BoundsBottomConstraint = 10000;
		/// <summary>
		/// Steps per unit for the inner GridSurface, so every section-control delta is first
		/// rounded to a step of 1/1000 as computed there.
		/// </summary>
		internal const int GridConstraintStep = 1000;
		private static readonly SizeF MinAllowedSize = new SizeF(0, 0);

		/// <summary>
		/// Each flag selects a category that FilterControls yields; Rectangular covers any control
		/// that is not a line, page break or cross-section control.
		/// </summary>
		[Flags]
		private enum GetBoundariesFilters
		{
			Line = 1,
			PageBreak = 2,
			Rectangular = 4,
			CrossSection = 8,
			AllInSection = Line | PageBreak | Rectangular,
			All = AllInSection | CrossSection
		}

		private IList<IControlItemView> _movingControlViews;
		private HitTestPoints _hitTestPoints;
		private readonly IDesignSurface _mainSurface;
		private readonly IDesignSurface _gridConstraints;

		public CommonSurfaceConstraints(IDesignSurface mainSurface, MeasurementUnits measurementUnits)
		{
			// A null main surface is replaced by the pass-through NullSurface, so the move methods
			// call it without null checks.
			_mainSurface = mainSurface ?? (IDesignSurface) NullSurface.Instance;
			_gridConstraints = new GridSurface(measurementUnits, GridConstraintStep, GridConstraintStep);
		}

		public void BeginMove(IList<IControlItemView> controlViews, HitTestPoints hitTestPoints)
		{
			if (controlViews == null)
			{
				throw new ArgumentNullException("controlViews");
			}
			// The list is copied, so later changes to the caller's list do not alter the set being
			// constrained.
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
			delta = _mainSurface.MoveControls(delta, options);
			delta = ApplySectionControlsConstraints(delta);
			delta = ApplyCrossSectionConstraints(delta, false);
			delta = ApplySectionSizeContstraints(delta);
			return delta;
		}

		public SizeF MoveByStep(SizeF delta, MoveControlsOptions options)
		{
			SizeF result = _mainSurface.MoveByStep(delta, options);
			SizeF result1 = ApplySectionControlsConstraints(result);
			result1 = ApplyCrossSectionConstraints(result1, true);
			result1 = ApplySectionSizeContstraints(result1);
			return result1;
		}

		public void PaintDecoration(SizeF delta, MoveControlsOptions options)
		{
			_mainSurface.PaintDecoration(delta, options);
		}

		/// <summary>
		/// Unions the bounds each filtered control would have after AdjustNewBounds with this delta
		/// and hit point. It also reports the smallest resulting width and height, capped at
		/// MinAllowedSize, among controls that are neither lines nor page breaks. It returns
		/// RectangleF.Empty when no control passes the filter, which turns the callers' edge checks
		/// into no-ops.
		/// </summary>
		private static RectangleF GetResultingBoundaries(IEnumerable<IControlItemView> controlViews, SizeF delta, HitTestPoints hitTestPoints,
			GetBoundariesFilters filter, out SizeF minMovingBoundaries)
		{
			float minT = float.MaxValue;
			float minL = float.MaxValue;
			float maxR = float.MinValue;
			float maxB = float.MinValue;
			bool empty = true;
			float minAllowedWidth = MinAllowedSize.Width;
			float minAllowedHight = MinAllowedSize.Height;
			foreach (IControlItem controlItem in FilterControls(controlViews, filter))
			{
				empty = false;
				RectangleF bounds = GetResultingBoundaries(controlItem, delta, hitTestPoints);
				minT = Math.Min(minT, bounds.Top);
				minL = Math.Min(minL, bounds.Left);
				maxR = Math.Max(maxR, bounds.Right);
				maxB = Math.Max(maxB, bounds.Bottom);
				// A negative width or height of a line or page break does not feed the minimum
				// size, so the size clamp never corrects it.
				if (!(controlItem is ILineControlItem) && !(controlItem is Design.ArDesigner.ControlItems.PageBreakControlItem))
				{
					minAllowedWidth = Math.Min(minAllowedWidth, bounds.Width);
					minAllowedHight = Math.Min(minAllowedHight, bounds.Height);
				}
			}
			minMovingBoundaries = new SizeF(minAllowedWidth, minAllowedHight);
			return empty ? RectangleF.Empty : RectangleF.FromLTRB(minL, minT, maxR, maxB);
		}

		private static RectangleF GetResultingBoundaries(IControlItem controlItem, SizeF delta, HitTestPoints hitTestPoints)
		{
			return controlItem.AdjustNewBounds(hitTestPoints, delta);
		}

		private static IEnumerable<IControlItem> FilterControls(IEnumerable<IControlItemView> controlViews, GetBoundariesFilters filter)
		{
			// A category is skipped when its bit is clear, so only controls whose bit is set in
			// filter are yielded; filter Line yields just the line controls.
			bool getLines = (filter & GetBoundariesFilters.Line) == 0;
			bool getPageBreak = (filter & GetBoundariesFilters.PageBreak) == 0;
			bool getRectangular = (filter & GetBoundariesFilters.Rectangular) == 0;
			bool getCrossSection = (filter & GetBoundariesFilters.CrossSection) == 0;
			foreach (IControlItemView view in controlViews)
			{
				IControlItem controlItem = view.ControlItem;
				if (controlItem is ILineControlItem)
				{
					if (getLines)
					{
						continue;
					}
				}
				else if (controlItem is IPageBreakControlItem)
				{
					if (getPageBreak)
					{
						continue;
					}
				}
				else if (controlItem.ReportItem is SectionReportModel.CrossSectionControl)
				{
					if (getCrossSection)
					{
						continue;
					}
				}
				else if (getRectangular)
				{
					continue;
				}
				yield return controlItem;
			}
		}

		/// <summary>
		/// Keeps in-section controls from shrinking below the minimum size or crossing the left and
		/// top edges at 0, and blocks horizontal movement while a page break is moving.
		/// </summary>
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

			delta = _gridConstraints.MoveControls(delta, MoveControlsOptions.None);

			SizeF minAllowedBound;
			// Dragging a line's start or end point checks only lines; other hit points check
			// lines, page breaks and rectangular controls, but not cross-section controls.
			bool allSides = _hitTestPoints == HitTestPoints.HitPointStart || _hitTestPoints == HitTestPoints.HitPointEnd;
			var filter = allSides ? GetBoundariesFilters.Line : GetBoundariesFilters.AllInSection;
			RectangleF newOutside = GetResultingBoundaries(_movingControlViews, delta, _hitTestPoints, filter, out minAllowedBound);
			float allowedWidth = minAllowedBound.Width - MinAllowedSize.Width;
			float allowedHeight = minAllowedBound.Height;
			if (_movingControlViews.Any(h => !(h.ControlItem is IPageBreakControlItem)))
			{
				allowedHeight -= MinAllowedSize.Height;
			}

			if (allowedWidth < 0)
			{
				// A negative slack pulls the delta back toward zero: a minimum width of -0.2 with
				// delta.Width -0.5 gives -0.5 + (-0.2)(-1) = -0.3.
				delta.Width += allowedWidth * Math.Sign(delta.Width);
			}
			if (allowedHeight < 0)
			{
				delta.Height += allowedHeight * Math.Sign(delta.Height);
			}

			if (newOutside.X < 0)
			{
				// This shifts the delta so the leftmost edge lands at 0: an X of -0.1 with
				// delta.Width -0.4 gives -0.3.
				delta.Width += -newOutside.X;
			}

			if (newOutside.Y < 0)
			{
				delta.Height += -newOutside.Y;
			}

			// Any moving page break pins the whole selection horizontally.
			if (FilterControls(_movingControlViews, GetBoundariesFilters.PageBreak).Any())
			{
				delta.Width = 0;
			}
			return delta;
		}

		/// <summary>
		/// For each moving cross-section control, keeps its left at 0 or more and its width from
		/// going negative. It also keeps its top inside the starting section and its bottom inside
		/// the ending section, but a HitMove drag skips this check unless constrainAll is set, as
		/// MoveByStep sets it. Every correction changes the shared delta.
		/// </summary>
		private SizeF ApplyCrossSectionConstraints(SizeF delta, bool constrainAll)
		{
			if (_movingControlViews == null)
			{
				throw new InvalidOperationException("Call to MoveControls before BeginMove");
			}
			foreach (IControlItem controlItem in FilterControls(_movingControlViews, GetBoundariesFilters.CrossSection))
			{
				RectangleF newPos = GetResultingBoundaries(controlItem, delta, _hitTestPoints);
				if (newPos.Left < 0)
				{
					delta.Width -= newPos.Left;
				}
				float minW = newPos.Width;
				if (!(controlItem is CrossSectionLineControlItem))
				{
					minW -= MinAllowedSize.Width;
				}
				if (minW < 0)
				{
					delta.Width += minW * Math.Sign(delta.Width);
				}
				if (!constrainAll && _hitTestPoints == HitTestPoints.HitMove) continue;
				var cs = (CrossSectionControlItem)controlItem;
				// Both section bounds are converted into report coordinates so they can be
				// compared with newPos.
				RectangleF v1 = cs.CurrentSurface.ToReport(cs.StartingSurface.Bounds);
				RectangleF v2 = cs.CurrentSurface.ToReport(cs.EndingSurface.Bounds);
				// down move from section top
				if (newPos.Top > v1.Bottom)
				{
					delta.Height -= newPos.Top - v1.Bottom;
				}
				// down move from section bottom
				if (newPos.Bottom > v2.Bottom)
				{
					delta.Height -= newPos.Bottom - v2.Bottom;
				}
				// up move from section top
				if (newPos.Top < v1.Top)
				{
					delta.Height += v1.Top - newPos.Top;
				}
				// up move from section bottom
				if (newPos.Bottom < v2.Top)
				{
					delta.Height += v2.Top - newPos.Bottom;
				}
			}

			return delta;
		}

		/// <summary>
		/// Holds the union of all moving controls, cross-section ones included, within the vertical
		/// range: a top of -850 adds 50 to delta.Height, and a bottom of 10040 subtracts 40.
		/// </summary>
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

			SizeF minAllowedBound;

			RectangleF outside = GetResultingBoundaries(_movingControlViews, delta, _hitTestPoints, GetBoundariesFilters.All, out minAllowedBound);

			if (outside.Top < BoundsTopConstraint)
			{
				delta.Height += BoundsTopConstraint - outside.Top;
			}
			if (outside.Bottom > BoundsBottomConstraint)
			{
				delta.Height -= outside.Bottom - BoundsBottomConstraint;
			}
			return delta;
		}

		/// <summary>
		/// The main surface passed to the constructor is disposed here too, so this object owns it.
		/// </summary>
		public void Dispose()
		{
			if (_mainSurface != null)
			{
				_mainSurface.Dispose();
			}
			if (_gridConstraints != null)
			{
				_gridConstraints.Dispose();
			}
		}
	}
}
