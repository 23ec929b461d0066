/*
 * Draws and edits the piece of a cross-section line control shown on one section surface, as a
 * vertical segment down the left edge of the view's bounds. The part (top or bottom) is fixed at
 * construction in _controlPart, and it decides which single end handle GetAdornments offers and
 * which endpoint GetMovingPoints reports for snapping. HitTest and GetCursor turn mouse positions
 * into handle hits and cursors. While dragging, the GetDecorations overloads build snap lines and
 * optional dimension helpers, forcing both ends to one X so the preview stays vertical.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CalroRenamics.Globalization;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	using DoubleLinePainter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;

	internal sealed class CrossSectionLineView : ArControlView
	{
		/// <summary>
		/// Which end of the cross-section line this view owns; it selects the handle and snap
		/// points offered.
		/// </summary>
		private readonly CrossControlViewPart _controlPart;

		public CrossSectionLineView(SectionSurface surface, IControlItem controlItem, CrossControlViewPart part)
            : base(surface, controlItem)
        {
			_controlPart = part;
		}

		/// <summary>
		/// Resolves the part from the control item and surface when the caller does not supply one.
		/// </summary>
		public CrossSectionLineView(SectionSurface surface, IControlItem controlItem)
			: this(surface, controlItem, CrossSectionBoxView.ResolvePart(controlItem, surface))
		{
		}

		public override HitTestPoints HitTest(Point p)
		{
			RectangleF inflatedRect = Bounds;
			int x = p.X;
			int y = p.Y;

			// Inflating by the adornment size lets handles that stick out past the bounds still be
			// hit; a zero-width vertical line otherwise could never contain a point.
			inflatedRect.Inflate(AdornmentDimensions);
			if (!inflatedRect.Contains(x, y))
			{
				return HitTestPoints.HitNull;
			}

			HitTestPoints point = AdornmentHitTest(p);
			if (point != HitTestPoints.HitNull)
			{
				return point;
			}

			// Any point inside the inflated bounds that misses a handle counts as a border hit,
			// which GetCursor maps to the default cursor.
			return HitTestPoints.HitBorder;
		}

		public override Cursor GetCursor(HitTestPoints hitTestPoint)
		{
			if (hitTestPoint == HitTestPoints.HitMove)
			{
				return Cursors.SizeAll;
			}

			if (hitTestPoint == HitTestPoints.HitPointStart)
			{
				return Cursors.Cross;
			}

			if (hitTestPoint == HitTestPoints.HitPointEnd)
			{
				return Cursors.Cross;
			}

			return Cursors.Default;
		}

		public override void Render(IRenderContext context)
		{
			CrossSectionLine crossSectionLine = (CrossSectionLine)ControlItem.ReportItem;
			var rect = Bounds;
			// Width scales line weight by device DPI over 144, e.g. weight 1 at DpiY 96 gives a
			// pen about 0.67 pixels wide.
			using (var pen = new Pen(crossSectionLine.LineColor, crossSectionLine.LineWeight * context.Graphics.DpiY / 144f))
			{
				if (crossSectionLine.LineStyle != LineStyle.Transparent)
				{
					if (crossSectionLine.LineStyle == LineStyle.Double)
					{
						pen.DashStyle = DashStyle.Solid;
						DoubleLinePainter.DrawDoubleLine(context.Graphics, pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
					}
					else if (crossSectionLine.LineStyle != LineStyle.Transparent)
					{
						// Maps style to dash style by a numeric offset of one, so the two enums'
						// orders must stay aligned.
						pen.DashStyle = (DashStyle)(crossSectionLine.LineStyle - 1);
						// Draws from Top to Bottom at Left only; the width of the bounds is
						// ignored.
						context.Graphics.DrawLine(pen, new Point(rect.Left, rect.Top), new Point(rect.Left, rect.Bottom));
					}
				}
			}
		}

		protected override RectangleF SelectionFrameBounds
		{
			get { return RectangleF.Empty; }
		}

		protected override IEnumerable<Adornment> GetAdornments()
		{
			var rect = Bounds;

			// A square of adornment size centred on the bounds' top-left corner, e.g. 8x8 at
			// (10,20) starts at (6,16).
			var adornmentRect = new RectangleF(rect.Location, AdornmentDimensions);
			adornmentRect.Location -=
				new SizeF(AdornmentDimensions.Width / 2f, AdornmentDimensions.Height / 2f);

			if (_controlPart == CrossControlViewPart.Top)
			{
				yield return CreateAdornment(HitTestPoints.HitPointStart, adornmentRect);
			}

			if (_controlPart == CrossControlViewPart.Bottom)
			{
				// Moves the handle to the bottom end, e.g. height 50 shifts it from Y 16 to 66.
				adornmentRect.Y += rect.Height;
				yield return CreateAdornment(HitTestPoints.HitPointEnd, adornmentRect);
			}
		}

		public override IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end)
		{
			var rect = Behaviors.BehaviorsImpl.GetBoundingRectangle(start, end);
			end.X = start.X;

			// Normalizes the dragged rectangle to report units, then converts back so the snap
			// line matches the placed control.
			CrossSectionBoxView.ToReportNormalize(Surface, rect, out _, out var reportBounds);
			var bounds = Surface.ToDesigner(reportBounds);

			yield return new SnapLine(SnapLineType.Control, bounds.Location,
				bounds.Location + new Size(0, bounds.Height), Surface.DesignSurfaceView);

			if (Globals.ShowDimensionLines)
			{
				foreach (var item in GetDimensionHelperDecorations(HitTestPoints.HitMove, reportBounds))
				{
					yield return item;
				}
			}
		}

		public override IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF deltaf,
			DecorationViewOptions options)
		{
			var delta = Surface.ReportToLocal(deltaf);

			var bounds = Bounds;
			var start = bounds.Location;
			var end = new Point(bounds.Right, bounds.Bottom);

			switch (hitTestPoints)
			{
				case HitTestPoints.HitMove:
					// Moving shifts both ends by the same delta, keeping length and verticality.
					start += delta;
					end += delta;
					break;
				case HitTestPoints.HitPointStart:
					start += delta;
					// Dragging the start handle pulls the end to the same X, e.g. delta (5,3) on
					// start (10,20) and end (10,70) gives (15,23) and (15,70).
					end.X = start.X;
					break;
				case HitTestPoints.HitPointEnd:
					end += delta;
					start.X = end.X;
					break;
				default:
					yield break;
			}
			
			if ((options & DecorationViewOptions.Boundaries) != 0)
			{
				yield return new SnapLine(SnapLineType.Control, Surface.LocalToDesigner(start),
					Surface.LocalToDesigner(end), Surface.DesignSurfaceView);
			}
			if ((options & DecorationViewOptions.DimensionLines) != 0)
			{
				// Min and max normalize the rectangle, because a dragged end may cross the other
				// end.
				var newRect = Rectangle.FromLTRB(
					System.Math.Min(start.X, end.X), System.Math.Min(start.Y, end.Y),
					System.Math.Max(start.X, end.X), System.Math.Max(start.Y, end.Y));

				var reportNewRect = Surface.LocalToReport(newRect);

				foreach (var item in GetDimensionHelperDecorations(hitTestPoints, reportNewRect))
				{
					yield return item;
				}
			}
		}

		protected override void GetSectionRect(out RectangleF sectionRectOut, out Rectangle sectionViewRectOut)
		{
			CrossSectionBoxView.GetSectionRectImpl(Surface, ControlItem, out sectionRectOut, out sectionViewRectOut);
		}

		public override IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints)
		{
			var startMoved = hitTestPoints == HitTestPoints.HitPointStart || hitTestPoints == HitTestPoints.HitMove;
			var endMoved = hitTestPoints == HitTestPoints.HitPointEnd || hitTestPoints == HitTestPoints.HitMove;
			var crossSectionLineItem = (CrossSectionControlItem)ControlItem;

			if (startMoved)
			{
				// Only the top part owns the start point, so a bottom-part view yields nothing for
				// a start drag.
				if (_controlPart == CrossControlViewPart.Top)
				{
					var point = crossSectionLineItem.Start;
					yield return new SnapPoint(SnapLineType.BoundTop, point);
					yield return new SnapPoint(SnapLineType.BoundLeft, point);
				}
			}

			if (endMoved)
			{
				if (_controlPart == CrossControlViewPart.Bottom)
				{
					var point = crossSectionLineItem.End;
					yield return new SnapPoint(SnapLineType.BoundBottom, point);
					yield return new SnapPoint(SnapLineType.BoundLeft, point);
				}
			}
		}

		public override IEnumerable<SnapPoint> GetFixedPoints()
		{
			// Reuses the HitMove case, so the fixed points are this part's own endpoint and its
			// left coordinate.
			return GetMovingPoints(HitTestPoints.HitMove);
		}
	}
}
