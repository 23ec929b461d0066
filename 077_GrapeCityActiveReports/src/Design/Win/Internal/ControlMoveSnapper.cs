/*
 * Snaps controls that are being dragged or resized in the report designer to nearby edges of other
 * controls and of the design surface, and draws guide lines where edges line up. A move series
 * starts with BeginMove, which records the moving views and the grabbed hit point. MoveControls,
 * MoveByStep and PaintDecoration then build two point lists on first use: moving points from the
 * moving views, and fixed points from the surface and every other snap glyph. They compare the two
 * lists pair by pair. MoveControls adds the nearest in-range distance to the drag offset and
 * publishes the match to the move-result service, MoveByStep finds the next alignment for keyboard
 * steps, and PaintDecoration adds snap-line decorations. EndMove drops all cached lists so the
 * next series rebuilds them.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Handles snapping and snap-line display.
	/// </summary>
	internal sealed class ControlMoveSnapper : IControlMover
	{
		/// <summary>
		/// The distance within which snap points are considered to match.
		/// </summary>
		public const float SnapMatchDistance = 0.001f;

		/// <summary>
		/// Snap radius in screen pixels; the constructor converts it once into _snapDistance
		/// through XToDesignTwips.
		/// </summary>
		internal const int DefaultSnapPixels = 5;

		/// <summary>
		/// Private copy of the views passed to BeginMove; it is null outside a move series, and
		/// MoveControls and MoveByStep reject that with InvalidOperationException.
		/// </summary>
		IList<ISnapPointsProvider> _movingControlViews;
		/// <summary>
		/// Snap points of the moving views, built once per series and kept until EndMove, so each
		/// call offsets these base points by the current delta instead of querying the views again.
		/// </summary>
		List<SnapPoint2> _movingSnapPoints;
		/// <summary>
		/// Snap points of the surface and every non-moving glyph; they are rebuilt when the options
		/// change or the container is volatile.
		/// </summary>
		List<SnapPoint2> _fixedSnapPoints;
		HitTestPoints _hitTestPoints;
		/// <summary>
		/// Multiplier on both the snap window in Snap and the snap-line threshold in DrawSnapLines;
		/// it stays at 1 here.
		/// </summary>
		readonly float _sensitivity = 1f;
		/// <summary>
		/// Options used for the last fixed-point build; EnsureSnapPointsCalculated compares against
		/// them to decide whether to rebuild.
		/// </summary>
		MoveControlsOptions _moveOptions;

		readonly Glyph _designSurface;
		/// <summary>
		/// When true, GetSnapPoints tags points with their section index so AreSnappable can keep
		/// top and bottom edges from snapping across sections.
		/// </summary>
		readonly bool _isMultiSection;
		readonly float _snapDistance;

		IServiceProvider ServiceProvider { get; set; }

		private float Sensitivity
		{
			get
			{
				return _sensitivity;
			}
		}

		/// <summary>
		/// Initializes a new instance of the ControlMoveSnapper class.
		/// </summary>
		internal ControlMoveSnapper(Glyph designSurface)
		{
			_designSurface = designSurface;
			_isMultiSection = DesignerUtilities.IsMultiSectionReport(_designSurface.Component);

			// Five pixels becomes a twip distance through the designer's own conversion service
			// when the surface has a ReportComponentDesigner, otherwise through the unscaled
			// static conversion; the value then stays fixed for this instance.
			_snapDistance = _designSurface.ComponentDesigner is ReportComponentDesigner designer
				? designer.ConversionService.XToDesignTwips(DefaultSnapPixels) : ConversionService.XToDesignTwipsUnscaled(DefaultSnapPixels);

			// The decoration layer, the move-result capture and the conversion service are all
			// resolved through this site, so an unsited component cannot be used.
			ServiceProvider = designSurface.Component.Site;
			if (ServiceProvider == null)
				throw new ArgumentException("unsited component");
		}

		/// <summary>
		/// Gets which points on the control(s) being moved are to be considered.
		/// </summary>
		public HitTestPoints HitTestPoints
		{
			get
			{
				return _hitTestPoints;
			}
		}

		/// <summary>
		/// Called when a series of MoveControls calls are going to occur.
		/// </summary>
		public void BeginMove(IList<ISnapPointsProvider> controlViews, HitTestPoints hitTestPoints)
		{
			if (controlViews == null)
				throw new ArgumentNullException(nameof(controlViews));
			// Copying keeps EndMove's Clear from emptying the caller's list. The cached snap
			// points are not reset here, so EndMove must run between series or the previous
			// series' points are reused.
			_movingControlViews = new List<ISnapPointsProvider>(controlViews);
			_hitTestPoints = hitTestPoints;
			_moveOptions = MoveControlsOptions.None;
		}

		/// <summary>
		/// The mover interface's form: the views that are snap point providers (the glyphs) move.
		/// </summary>
		void IControlMover.BeginMove(IList<IMovingPointsProvider> controlViews, HitTestPoints hitTestPoints) =>
			BeginMove(controlViews?.OfType<ISnapPointsProvider>().ToList(), hitTestPoints);

		/// <summary>
		/// Called when a series of MoveControls calls is complete.
		/// </summary>
		public void EndMove()
		{
			// Clearing and nulling both lists makes the next series' first
			// EnsureSnapPointsCalculated call rebuild both point sets.
			if (_fixedSnapPoints != null)
			{
				_fixedSnapPoints.Clear();
				_fixedSnapPoints = null;
			}
			if (_movingSnapPoints != null)
			{
				_movingSnapPoints.Clear();
				_movingSnapPoints = null;
			}
			if (_movingControlViews != null)
			{
				_movingControlViews.Clear();
				_movingControlViews = null;
			}
			// HitNull turns on both DoHorizontalSnap and DoVerticalSnap until the next BeginMove.
			_hitTestPoints = HitTestPoints.HitNull;
		}

		/// <summary>
		/// Returns the offset adjusted so that the nearest moving point lands on a fixed point
		/// within _snapDistance. Example: with a snap distance of 75 and sensitivity 1, a moving
		/// left edge at 1400 after the offset and a fixed edge at 1440 are 40 apart. That lies
		/// inside the window from 1365 to 1515, so 40 is added to the offset width. With the NoSnap
		/// flag the offset comes back unchanged.
		/// </summary>
		public SizeF MoveControls(SizeF offset, MoveControlsOptions options)
		{
			SizeF delta = offset;
			if (_movingControlViews == null)
				throw new InvalidOperationException("No beginMove call was made");
			if ((options & MoveControlsOptions.NoSnap) != 0)
				return delta;
			EnsureSnapPointsCalculated(options);
			// Resize mode applies only when the options equal Resize exactly; in that mode the
			// offset itself is passed as the size that UpdateResizingSnapPoint applies.
			var snapResult = Snap(_movingSnapPoints.Select(c => c.Move(delta)).ToArray(), _fixedSnapPoints, DoHorizontalSnap, DoVerticalSnap, Sensitivity, _snapDistance, delta, options == MoveControlsOptions.Resize);

			// The result is published only if the registered IMoveResizeCapture is a
			// MoveResultService; when neither axis snapped, an empty SnapResult replaces any
			// earlier match.
			var layer = DesignerUtilities.GetService<IMoveResizeCapture>(ServiceProvider, "Service not found") as MoveResultService;
			if (layer != null)
			{
				if (!snapResult.HorizontalSnapPoint.IsEmpty || !snapResult.VerticalSnapPoint.IsEmpty)
				{
					layer.MoveResult = snapResult;
				}
				else
				{
					layer.MoveResult = new SnapResult(null, 0, null, 0);
				}
			}

			// The delta is zero on an axis with no match, so that axis keeps the raw offset.
			delta.Width += snapResult.HorizontalDelta;
			delta.Height += snapResult.VerticalDelta;
			return delta;
		}

		/// <summary>
		/// Computes one keyboard step: one unit per axis under NoSnap. Otherwise each axis gets the
		/// distance to the nearest snappable fixed point ahead on it, zero if none lies ahead, and
		/// zero on an axis that the hit point excludes.
		/// </summary>
		public SizeF MoveByStep(SizeF direction, MoveControlsOptions options, SnapLineType snapLineType)
		{
			if (_movingControlViews == null)
				throw new InvalidOperationException("No beginMove call was made");
			// Only the sign of each component counts; for example (-3, 0) becomes (-1, 0).
			direction = new SizeF(Math.Sign(direction.Width), Math.Sign(direction.Height));
			SizeF step = new SizeF(1, 1);
			step.Width *= direction.Width;
			step.Height *= direction.Height;
			if ((options & MoveControlsOptions.NoSnap) != 0)
				return step;
			EnsureSnapPointsCalculated(options);
			step = CalculateNearestStep(direction, _movingSnapPoints, _fixedSnapPoints, snapLineType);
			if (!DoHorizontalSnap)
				step.Width = 0;
			if (!DoVerticalSnap)
				step.Height = 0;
			return step;
		}

		/// <summary>
		/// Adds snap lines for the current offset to the DecorationManager without changing the
		/// offset.
		/// </summary>
		public void PaintDecoration(SizeF offset, MoveControlsOptions options)
		{
			SizeF delta = offset;
			if ((options & MoveControlsOptions.NoSnap) != 0)
				return;
			EnsureSnapPointsCalculated(options);
			IEnumerable<SnapPoint2> movingPoints = _movingSnapPoints.Select(c => c.Move(delta));
			DecorationManager decorationLayer = DesignerUtilities.GetService<DecorationManager>(ServiceProvider, "DecorationLayer");
			DrawSnapLines(decorationLayer, movingPoints, _fixedSnapPoints, DoHorizontalSnap, DoVerticalSnap);
		}

		/// <summary>
		/// Horizontal snapping aligns X values, so it is off while only the top or bottom edge is
		/// dragged; every other hit point, HitNull included, leaves it on.
		/// </summary>
		private bool DoHorizontalSnap => _hitTestPoints != HitTestPoints.HitBottom && _hitTestPoints != HitTestPoints.HitTop;

		/// <summary>
		/// Vertical snapping aligns Y values and is off for HitLeft and HitRight.
		/// </summary>
		private bool DoVerticalSnap => _hitTestPoints != HitTestPoints.HitLeft && _hitTestPoints != HitTestPoints.HitRight;

		/// <summary>
		/// Moving points are built once per series. Fixed points are rebuilt when none exist, when
		/// the options differ from the last build, or on every call while VolatileContainer is set.
		/// They start with the surface's own points, marked Container, followed by the other
		/// glyphs' points. The moving points are then converted into the unit of the first fixed
		/// point whose ComponentLeft is defined, so the component lengths of both sets share one
		/// unit when UpdateMovingSnapPoint subtracts them.
		/// </summary>
		private void EnsureSnapPointsCalculated(MoveControlsOptions options)
		{
			if (_movingSnapPoints == null)
			{
				_movingSnapPoints = new List<SnapPoint2>();

				foreach (ISnapPointsProvider controlView in _movingControlViews)
					_movingSnapPoints.AddRange(GetSnapPoints(controlView, _hitTestPoints));
			}
			if ((options == _moveOptions) && _fixedSnapPoints != null && ((options & MoveControlsOptions.VolatileContainer) == 0))
				return;
			_moveOptions = options;
			if (_fixedSnapPoints != null)
				_fixedSnapPoints.Clear();
			else
				_fixedSnapPoints = new List<SnapPoint2>();

			var bandSnapPoints = GetSnapPoints(_designSurface, HitTestPoints.HitNull);
			// The Container flag lets AreSnappable limit surface edges to same-type matches and
			// lets CalculateNearestStep stop at them.
			_fixedSnapPoints.AddRange(bandSnapPoints.Select(j => j.AddSnapLineType(SnapLineType.Container)));

			var fixedControlViews = GetFixedControlViews(options);

			if (fixedControlViews == null)
				return;

			foreach (ISnapPointsProvider controlView in fixedControlViews)
				_fixedSnapPoints.AddRange(GetSnapPoints(controlView, HitTestPoints.HitNull));
			var componentInCm = _fixedSnapPoints.FirstOrDefault(k => !k.ComponentLeft.IsUndefined);
			Length.Unit? destUnit = null;
			if (componentInCm != null)
				destUnit = componentInCm.ComponentLeft.OriginalUnit;
			if (destUnit != null)
				_movingSnapPoints = ConvertPoints(_movingSnapPoints, (Length.Unit)destUnit);
		}

		/// <summary>
		/// Rewrites the four component lengths of each point in place, each as a new Length built
		/// from its converted value and tagged with the given unit. Units other than centimeters,
		/// inches, points and picas leave the points unchanged. The same list is returned.
		/// </summary>
		private List<SnapPoint2> ConvertPoints(List<SnapPoint2> points, Length.Unit unit)
		{
			for (int i = 0; i < points.Count; i++)
			{
				if (unit == Length.Unit.Centimeters)
				{
					points[i].ComponentLeft = new Length(points[i].ComponentLeft.ToCentimeters(), unit);
					points[i].ComponentBottom = new Length(points[i].ComponentBottom.ToCentimeters(), unit);
					points[i].ComponentRight = new Length(points[i].ComponentRight.ToCentimeters(), unit);
					points[i].ComponentTop = new Length(points[i].ComponentTop.ToCentimeters(), unit);
				}
				else if (unit == Length.Unit.Inches)
				{
					points[i].ComponentLeft = new Length(points[i].ComponentLeft.ToInches(), unit);
					points[i].ComponentBottom = new Length(points[i].ComponentBottom.ToInches(), unit);
					points[i].ComponentRight = new Length(points[i].ComponentRight.ToInches(), unit);
					points[i].ComponentTop = new Length(points[i].ComponentTop.ToInches(), unit);
				}
				else if (unit == Length.Unit.Points)
				{
					points[i].ComponentLeft = new Length(points[i].ComponentLeft.ToPoints(), unit);
					points[i].ComponentBottom = new Length(points[i].ComponentBottom.ToPoints(), unit);
					points[i].ComponentRight = new Length(points[i].ComponentRight.ToPoints(), unit);
					points[i].ComponentTop = new Length(points[i].ComponentTop.ToPoints(), unit);
				}
				else if (unit == Length.Unit.Picas)
				{
					points[i].ComponentLeft = new Length(points[i].ComponentLeft.ToPica(), unit);
					points[i].ComponentBottom = new Length(points[i].ComponentBottom.ToPica(), unit);
					points[i].ComponentRight = new Length(points[i].ComponentRight.ToPica(), unit);
					points[i].ComponentTop = new Length(points[i].ComponentTop.ToPica(), unit);
				}
			}
			return points;
		}

		/// <summary>
		/// Collects snap targets: every snap glyph from the report definition designer, or from the
		/// surface when there is none, minus the surface itself, whose points are added separately.
		/// Except has set semantics, so duplicates drop out as well. The sequence is lazy and runs
		/// when EnsureSnapPointsCalculated iterates it.
		/// </summary>
		private IEnumerable<ISnapPointsProvider> GetFixedControlViews(MoveControlsOptions options)
		{
			if (options == MoveControlsOptions.NoSnap)
				return null;

			ReportDefinitionDesigner reportDefinitionDesigner = DesignerUtilities.GetReportDefinitionDesigner(_designSurface.Component);

			IEnumerable<ISnapPointsProvider> allGlyphs = (reportDefinitionDesigner != null ? reportDefinitionDesigner.GetAllSnapGlyphs() : _designSurface.GetAllSnapGlyphs())
				.Except(new Glyph[] { _designSurface }).Cast<ISnapPointsProvider>();

			// With Copy exactly, nothing more is excluded, so the moving views and their nested
			// glyphs remain snap targets.
			if (options == MoveControlsOptions.Copy)
				return allGlyphs;

			// For other options, each moving glyph and every snap glyph nested in it is excluded,
			// so a control cannot snap to itself or its children.
			IEnumerable<ISnapPointsProvider> moveGlyphs = _movingControlViews.OfType<Glyph>().SelectMany(e => e.GetAllSnapGlyphs().Cast<ISnapPointsProvider>());
			return allGlyphs.Except(moveGlyphs).Except(_movingControlViews);
		}

		/// <summary>
		/// For each axis, finds the pair closest together among pairs that AreSnappable accepts and
		/// that lie within snapDistance times sensitivity. Deltas are fixed minus moving, so adding
		/// them to the offset closes the gap. The strict less-than keeps the first pair found on
		/// ties. An axis with no match returns delta 0 and an empty point. The matched moving point
		/// is updated either with offsets to the fixed edge or, when resizing, with new component
		/// edges.
		/// </summary>
		internal static SnapResult Snap(IEnumerable<SnapPoint2> movingPoints, IEnumerable<SnapPoint2> fixedPoints, bool snapHorizontal, bool snapVertical, float sensitivity, float snapDistance, SizeF glyphSize = default(SizeF), bool isResizing = false)
		{
			if (!snapHorizontal && !snapVertical)
				return new SnapResult(SnapPoint2.Empty, 0, SnapPoint2.Empty, 0);
			float horizontalDelta = float.PositiveInfinity;
			SnapPoint2 snapPointHorizontal = SnapPoint2.Empty;
			float verticalDelta = float.PositiveInfinity;
			SnapPoint2 snapPointVertical = SnapPoint2.Empty;
			foreach (SnapPoint2 snapPointMoved in movingPoints)
			{
				foreach (SnapPoint2 snapPointFixed in fixedPoints)
				{
					if (!AreSnappable(snapPointFixed, snapPointMoved))
					{
						continue;
					}

					if (snapHorizontal && IsHorizontalSnapDirection(snapPointFixed.SnapDirection))
					{
						// smin and smax are equal, so the window is symmetric around the fixed X.
						float smin = snapDistance * sensitivity;
						float smax = snapDistance * sensitivity;
						if (snapPointFixed.X - smin <= snapPointMoved.X && snapPointMoved.X <= snapPointFixed.X + smax)
						{
							float xDistance = snapPointFixed.X - snapPointMoved.X;
							if (System.Math.Abs(xDistance) < System.Math.Abs(horizontalDelta))
							{
								horizontalDelta = xDistance;
								snapPointHorizontal = isResizing ? UpdateResizingSnapPoint(snapPointMoved, snapPointFixed, glyphSize) : UpdateMovingSnapPoint(snapPointMoved, snapPointFixed);
							}
						}
					}
					// Same test on Y, written inline; the window is again snapDistance times
					// sensitivity on each side.
					if (snapVertical && IsVerticalSnapDirection(snapPointFixed.SnapDirection) && snapPointFixed.Y - snapDistance * sensitivity <= snapPointMoved.Y && snapPointMoved.Y <= snapPointFixed.Y + snapDistance * sensitivity)
					{
						float yDistance = snapPointFixed.Y - snapPointMoved.Y;
						if (System.Math.Abs(yDistance) < System.Math.Abs(verticalDelta))
						{
							verticalDelta = yDistance;
							snapPointVertical = isResizing ? UpdateResizingSnapPoint(snapPointMoved, snapPointFixed, glyphSize) : UpdateMovingSnapPoint(snapPointMoved, snapPointFixed);
						}
					}
				}
			}
			// Infinity means no pair was in range on that axis.
			horizontalDelta = float.IsInfinity(horizontalDelta) ? 0f : horizontalDelta;
			verticalDelta = float.IsInfinity(verticalDelta) ? 0f : verticalDelta;
			return new SnapResult(snapPointHorizontal, horizontalDelta, snapPointVertical, verticalDelta);
		}

		/// <summary>
		/// Stores on the moving point the length from its edge to the fixed edge it met: OffsetLeft
		/// for left or right edges, OffsetTop for top or bottom edges. Fixed types are tested with
		/// HasFlag, so a Container fixed edge still matches, while moving types must be equal.
		/// Example: a fixed right edge at 2 in and a moving left edge at 1.5 in give an OffsetLeft
		/// of 0.5 in. The same object is returned.
		/// </summary>
		internal static SnapPoint2 UpdateMovingSnapPoint(SnapPoint2 snapPointMoved, SnapPoint2 snapPointFixed)
		{
			if (snapPointFixed.SnapLineType.HasFlag(SnapLineType.BoundRight))
			{
				if (snapPointMoved.SnapLineType == SnapLineType.BoundLeft)
				{
					snapPointMoved.OffsetLeft = snapPointFixed.ComponentRight - snapPointMoved.ComponentLeft;
				}

				if (snapPointMoved.SnapLineType == SnapLineType.BoundRight)
				{
					snapPointMoved.OffsetLeft = snapPointFixed.ComponentRight - snapPointMoved.ComponentRight;
				}
			}

			if (snapPointFixed.SnapLineType.HasFlag(SnapLineType.BoundLeft))
			{
				if (snapPointMoved.SnapLineType == SnapLineType.BoundLeft)
				{
					snapPointMoved.OffsetLeft = snapPointFixed.ComponentLeft - snapPointMoved.ComponentLeft;
				}

				if (snapPointMoved.SnapLineType == SnapLineType.BoundRight)
				{
					snapPointMoved.OffsetLeft = snapPointFixed.ComponentLeft - snapPointMoved.ComponentRight;
				}
			}

			if (snapPointFixed.SnapLineType.HasFlag(SnapLineType.BoundTop))
			{
				if (snapPointMoved.SnapLineType == SnapLineType.BoundTop)
				{
					snapPointMoved.OffsetTop = snapPointFixed.ComponentTop - snapPointMoved.ComponentTop;
				}

				if (snapPointMoved.SnapLineType == SnapLineType.BoundBottom)
				{
					snapPointMoved.OffsetTop = snapPointFixed.ComponentTop - snapPointMoved.ComponentBottom;
				}
			}

			if (snapPointFixed.SnapLineType.HasFlag(SnapLineType.BoundBottom))
			{
				if (snapPointMoved.SnapLineType == SnapLineType.BoundTop)
				{
					snapPointMoved.OffsetTop = snapPointFixed.ComponentBottom - snapPointMoved.ComponentTop;
				}

				if (snapPointMoved.SnapLineType == SnapLineType.BoundBottom)
				{
					snapPointMoved.OffsetTop = snapPointFixed.ComponentBottom - snapPointMoved.ComponentBottom;
				}
			}

			return snapPointMoved;
		}

		/// <summary>
		/// For resizing, copies the fixed edge value onto the matching edge of the moving point,
		/// then calls the size helper named in each branch with glyphSize. As in
		/// UpdateMovingSnapPoint, fixed types are tested with HasFlag and moving types by equality.
		/// </summary>
		internal static SnapPoint2 UpdateResizingSnapPoint(SnapPoint2 snapPointMoved, SnapPoint2 snapPointFixed, SizeF glyphSize)
		{
			if (snapPointFixed.SnapLineType.HasFlag(SnapLineType.BoundRight))
			{
				if (snapPointMoved.SnapLineType == SnapLineType.BoundLeft)
				{
					snapPointMoved.ComponentLeft = snapPointFixed.ComponentRight;
					UpdateTopOrBottodalteVikSize(snapPointMoved, glyphSize);
				}

				if (snapPointMoved.SnapLineType == SnapLineType.BoundRight)
				{
					snapPointMoved.ComponentRight = snapPointFixed.ComponentRight;
					UpdateTopOrBottodalteVikSize(snapPointMoved, glyphSize);
				}
			}

			if (snapPointFixed.SnapLineType.HasFlag(SnapLineType.BoundLeft))
			{
				if (snapPointMoved.SnapLineType == SnapLineType.BoundLeft)
				{
					snapPointMoved.ComponentLeft = snapPointFixed.ComponentLeft;
					UpdateTopOrBottodalteVikSize(snapPointMoved, glyphSize);
				}

				if (snapPointMoved.SnapLineType == SnapLineType.BoundRight)
				{
					snapPointMoved.ComponentRight = snapPointFixed.ComponentLeft;
					UpdateTopOrBottodalteVikSize(snapPointMoved, glyphSize);
				}
			}

			if (snapPointFixed.SnapLineType.HasFlag(SnapLineType.BoundTop))
			{
				if (snapPointMoved.SnapLineType == SnapLineType.BoundTop)
				{
					snapPointMoved.ComponentTop = snapPointFixed.ComponentTop;
					UpdateLeftOrRigthComponentSize(snapPointMoved, glyphSize);
				}

				if (snapPointMoved.SnapLineType == SnapLineType.BoundBottom)
				{
					snapPointMoved.ComponentBottom = snapPointFixed.ComponentTop;
					UpdateLeftOrRigthComponentSize(snapPointMoved, glyphSize);
				}
			}

			if (snapPointFixed.SnapLineType.HasFlag(SnapLineType.BoundBottom))
			{
				if (snapPointMoved.SnapLineType == SnapLineType.BoundTop)
				{
					snapPointMoved.ComponentTop = snapPointFixed.ComponentBottom;
					UpdateLeftOrRigthComponentSize(snapPointMoved, glyphSize);
				}

				if (snapPointMoved.SnapLineType == SnapLineType.BoundBottom)
				{
					snapPointMoved.ComponentBottom = snapPointFixed.ComponentBottom;
					UpdateLeftOrRigthComponentSize(snapPointMoved, glyphSize);
				}
			}

			return snapPointMoved;
		}

		/// <summary>
		/// Reads glyphSize.Width as twips and makes it a Length in ComponentLeft's unit. It adds
		/// that length to the left edge for left-side hit points or to the right edge for
		/// right-side ones; other hit points leave the point unchanged. Callers ignore the return
		/// value and rely on the change to the object.
		/// </summary>
		private static SnapPoint2 UpdateLeftOrRigthComponentSize(SnapPoint2 snapPointMoved, SizeF glyphSize)
		{
			Length newWidth = Length.FromTwips(glyphSize.Width, snapPointMoved.ComponentLeft.OriginalUnit);
			if (snapPointMoved.HitPoint == HitTestPoints.HitLeft
				|| snapPointMoved.HitPoint == HitTestPoints.HitUpperLeft
				|| snapPointMoved.HitPoint == HitTestPoints.HitLowerLeft)
			{
				snapPointMoved.ComponentLeft = snapPointMoved.ComponentLeft + newWidth;
			}
			else if (snapPointMoved.HitPoint == HitTestPoints.HitRight
				|| snapPointMoved.HitPoint == HitTestPoints.HitUpperRight
				|| snapPointMoved.HitPoint == HitTestPoints.HitLowerRight)
			{
				snapPointMoved.ComponentRight = snapPointMoved.ComponentRight + newWidth;
			}

			return snapPointMoved;
		}

		/// <summary>
		/// Height counterpart of UpdateLeftOrRigthComponentSize: adds glyphSize.Height, in
		/// ComponentTop's unit, to the top edge for top-side hit points or to the bottom edge for
		/// bottom-side ones.
		/// </summary>
		private static SnapPoint2 UpdateTopOrBottodalteVikSize(SnapPoint2 snapPointMoved, SizeF glyphSize)
		{
			Length newHeight = Length.FromTwips(glyphSize.Height, snapPointMoved.ComponentTop.OriginalUnit);
			if (snapPointMoved.HitPoint == HitTestPoints.HitTop
				|| snapPointMoved.HitPoint == HitTestPoints.HitUpperLeft
				|| snapPointMoved.HitPoint == HitTestPoints.HitUpperRight)
			{
				snapPointMoved.ComponentTop = snapPointMoved.ComponentTop + newHeight;
			}
			else if (snapPointMoved.HitPoint == HitTestPoints.HitBottom
				|| snapPointMoved.HitPoint == HitTestPoints.HitLowerRight
				|| snapPointMoved.HitPoint == HitTestPoints.HitLowerLeft)
			{
				snapPointMoved.ComponentBottom = snapPointMoved.ComponentBottom + newHeight;
			}

			return snapPointMoved;
		}

		/// <summary>
		/// Example: a moving BoundLeft meets a fixed BoundRight marked Container; the masked types
		/// differ and the fixed point is a container, so the result is false. Against an ordinary
		/// fixed BoundRight the result is true.
		/// </summary>
		private static bool AreSnappable(SnapPoint2 fixedPoint, SnapPoint2 movingPoint)
		{
			//Ignore flags such as SnapLineType.Container
			const SnapLineType sltMask = ~SnapLineType.Container;
			SnapLineType sltB = movingPoint.SnapLineType & sltMask;
			SnapLineType sltA = fixedPoint.SnapLineType & sltMask;
			// Across different sections, only top and bottom moving edges are rejected; left and
			// right edges may still align.
			if (fixedPoint.SectionIndex != movingPoint.SectionIndex)
			{
				if (sltB == SnapLineType.BoundTop || sltB == SnapLineType.BoundBottom)
					return false;
			}
			// Equal masked types always match, container points included.
			if (sltB == sltA)
				return true;

			// Container points match only their own edge type; ordinary points also match the
			// opposite edge, as tested below.
			if ((fixedPoint.SnapLineType & SnapLineType.Container) == SnapLineType.Container)
				return false;

			if (sltB == SnapLineType.BoundLeft && sltA == SnapLineType.BoundRight)
				return true;
			if (sltB == SnapLineType.BoundRight && sltA == SnapLineType.BoundLeft)
				return true;
			if (sltB == SnapLineType.BoundTop && sltA == SnapLineType.BoundBottom)
				return true;
			if (sltB == SnapLineType.BoundBottom && sltA == SnapLineType.BoundTop)
				return true;
			return false;
		}

		/// <summary>
		/// Scans snappable pairs for the shortest distance ahead on each axis and signs the result
		/// by direction. Example: direction width +1, moving X 900, and fixed X values 1000 and
		/// 1200 give distances 100 and 300, so the width becomes 100. Pairs closer than
		/// SnapMatchDistance count as already aligned and are skipped. The exception is an aligned
		/// container edge whose type shares a bit with snapLineType: it sets the axis to negative
		/// infinity, which Math.Min keeps, so the step on that axis ends as zero.
		/// </summary>
		private static SizeF CalculateNearestStep(SizeF direction, IEnumerable<SnapPoint2> movingPoints, IEnumerable<SnapPoint2> fixedPoints, SnapLineType snapLineType)
		{
			var size = new SizeF(float.PositiveInfinity, float.PositiveInfinity);
			foreach (SnapPoint2 snapPoint in movingPoints)
			{
				foreach (SnapPoint2 snapPointFixed in fixedPoints)
				{
					if (AreSnappable(snapPointFixed, snapPoint))
					{
						bool isContainer = (snapPointFixed.SnapLineType & SnapLineType.Container) == SnapLineType.Container
							&& ((int)snapPointFixed.SnapLineType & (int)snapLineType) > 0;
						if ((snapPointFixed.SnapDirection & SnapDirection.Horizontal) != 0)
						{
							float xDistance = (float)(snapPointFixed.X - snapPoint.X);
							if (Math.Abs(xDistance) < SnapMatchDistance)
							{
								if (isContainer)
									size.Width = float.NegativeInfinity;
							}
							else if (Math.Sign(xDistance) == direction.Width)
							{
								size.Width = Math.Min(size.Width, Math.Abs(xDistance));
							}
						}

						if ((snapPointFixed.SnapDirection & SnapDirection.Vertical) != 0)
						{
							float yDistance = (float)(snapPointFixed.Y - snapPoint.Y);
							if (Math.Abs(yDistance) < SnapMatchDistance)
							{
								if (isContainer)
									size.Height = float.NegativeInfinity;
							}
							else if (Math.Sign(yDistance) == direction.Height)
							{
								size.Height = Math.Min(size.Height, Math.Abs(yDistance));
							}
						}
					}
				}
			}

			// Both positive infinity (nothing ahead) and negative infinity (a container edge
			// blocks) become 0.
			if (float.IsInfinity(size.Width))
				size.Width = 0;
			if (float.IsInfinity(size.Height))
				size.Height = 0;

			size.Width *= direction.Width;
			size.Height *= direction.Height;
			return size;
		}

		/// <summary>
		/// Converts through HorizontalTwipsToDisplayUnits and VerticalTwipsToDisplayUnits. When a
		/// report definition designer exists and its first sections-panel control is a
		/// ReportComponentDesigner, that designer's report offset is subtracted first and its
		/// control glyph location is added afterwards.
		/// </summary>
		internal Point ConvertSnapCoordinates(PointF point, Glyph glyph)
		{
			ConversionService service = DesignerUtilities.GetService<ConversionService>(ServiceProvider, "ConversionService");
			Point s_pt = Point.Empty;
			var reportDefinitionDesigner = DesignerUtilities.GetReportDefinitionDesigner(glyph.Component);
			if (reportDefinitionDesigner != null)
			{
				ReportComponentDesigner ss = reportDefinitionDesigner.SectionsPanel.Controls[0] as ReportComponentDesigner;
				if (ss != null)
				{
					point -= ss.GetReportOffset();
					s_pt = ss.ControlGlyph.Bounds.Location;
				}
			}
			return new Point(service.HorizontalTwipsToDisplayUnits(point.X) + s_pt.X
				, service.VerticalTwipsToDisplayUnits(point.Y) + s_pt.Y);
		}

		/// <summary>
		/// Adds a line for each snappable pair already aligned to within SnapMatchDistance times
		/// Sensitivity, so lines appear only once the edges sit together, not while they are merely
		/// within snap range. The direction test here uses the moving point's SnapDirection.
		/// </summary>
		private void DrawSnapLines(DecorationManager decorationLayer, IEnumerable<SnapPoint2> movingPoints, IEnumerable<SnapPoint2> fixedPoints, bool snapHorizontal, bool snapVertical)
		{
			if (decorationLayer == null || snapHorizontal == false && snapVertical == false)
				return;
			float minHorSnaplineDist = SnapMatchDistance * Sensitivity;
			float minVertSnaplineDist = SnapMatchDistance * Sensitivity;
			// The designer's back color is passed to each SnapLineDecoration.
			var currentOffset = _designSurface.ComponentDesigner is ReportComponentDesigner designer
				? designer.GetDesignerBackColor()
				: _designSurface.ComponentDesigner.BackColor;

			foreach (SnapPoint2 snapPointMove in movingPoints)
			{
				foreach (SnapPoint2 snapPointFixed in fixedPoints)
				{
					if (!AreSnappable(snapPointFixed, snapPointMove))
						continue;

					// Snapping left or right edges of the rectangles?
					if (snapHorizontal == true && IsHorizontalSnapDirection(snapPointMove.SnapDirection))
					{
						if (Math.Abs(snapPointFixed.X - snapPointMove.X) < minHorSnaplineDist)
						{
							// OK - we snapped the boxes together - now draw a visual line
							PointF ptFrom = (PointF)snapPointMove;
							PointF ptTo = (PointF)snapPointFixed;

							//Align line in the middle
							ptFrom.X = ptTo.X = (ptFrom.X + ptTo.X) / 2;

							// After averaging, both ends share one X, so the line is vertical; for
							// example, 1000.0004 and 1000 both become 1000.0002. Both ends are
							// converted to display coordinates before the line is added.
							var snapLine = new SnapLineDecoration(snapPointMove.SnapLineType,
								ConvertSnapCoordinates(ptFrom, _designSurface),
								ConvertSnapCoordinates(ptTo, _designSurface), currentOffset);

							decorationLayer.Add(snapLine);
						}
					}

					// Snapping top or bottom edges of the rectangles?
					if (snapVertical == true && IsVerticalSnapDirection(snapPointMove.SnapDirection))
					{
						if (Math.Abs(snapPointFixed.Y - snapPointMove.Y) < minVertSnaplineDist)
						{
							// OK - we snapped the boxes together - now draw a visual line
							PointF ptFrom = (PointF)snapPointMove;
							PointF ptTo = (PointF)snapPointFixed;

							//Align line in the middle
							ptFrom.Y = ptTo.Y = (ptFrom.Y + ptTo.Y) / 2;

							// Here both ends share one Y, so the line is horizontal.
							var snapLine = new SnapLineDecoration(snapPointMove.SnapLineType,
								ConvertSnapCoordinates(ptFrom, _designSurface),
								ConvertSnapCoordinates(ptTo, _designSurface), currentOffset);

							decorationLayer.Add(snapLine);
						}
					}
				}
			}
		}

		/// <summary>
		/// True only when every bit of Vertical is set in the direction.
		/// </summary>
		private static bool IsVerticalSnapDirection(SnapDirection direction)
		{
			return (direction & SnapDirection.Vertical) == SnapDirection.Vertical;
		}

		private static bool IsHorizontalSnapDirection(SnapDirection direction)
		{
			return (direction & SnapDirection.Horizontal) == SnapDirection.Horizontal;
		}

		/// <summary>
		/// Returns fixed points for HitNull and moving points for any specific hit point. In a
		/// multi-section report, points from a provider that reports a section index are stamped
		/// with that index through a lazy Select, and AreSnappable later compares it.
		/// </summary>
		internal IEnumerable<SnapPoint2> GetSnapPoints(ISnapPointsProvider provider, HitTestPoints hitTestPoints)
		{
			IEnumerable<SnapPoint2> snapPoints = (hitTestPoints == HitTestPoints.HitNull) ? provider.GetFixedPoints() : provider.GetMovingPoints(hitTestPoints);

			if (_isMultiSection && provider is ISectionSnapPointsProvider glyph)
			{
				var sectionIndex = glyph.GetSectionIndex();
				snapPoints = snapPoints.Select(e => e.SetSectionIndex(sectionIndex));
			}

			return snapPoints;
		}
	}
}
