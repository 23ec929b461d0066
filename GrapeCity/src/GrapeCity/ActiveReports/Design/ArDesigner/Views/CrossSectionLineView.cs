/*
 * Draws and edits one section's share of a cross-section line in the report designer. Each view is
 * bound to one part (top or bottom, etc.) of the line, and that part decides which endpoint handle
 * it shows and which snap points it reports. Hit testing, cursor choice, rendering, drag
 * decorations and snapping all read the shared Bounds and ControlItem from the base view. Section
 * geometry and part resolution are handed to CrossSectionBoxView's static helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;

	internal sealed class CrossSectionLineView : ArControlView
	{
		/// <summary>
		/// Which section part this view draws; it limits the start handle to the Top part and the
		/// end handle to the Bottom part.
		/// </summary>
		private readonly CrossControlViewPart _controlPart;

		public CrossSectionLineView(SectionSurface section, IControlItem controlItem, CrossControlViewPart part) : base(section, controlItem)
		{
			_controlPart = part;
		}

		/// <summary>
		/// Works out the part from the control item and section, so callers need not pass it.
		/// </summary>
		public CrossSectionLineView(SectionSurface section, IControlItem controlItem) : this(section, controlItem, CrossSectionBoxView.ResolvePart(controlItem, section))
		{
		}

		public override HitTestPoints HitTest(Point point)
		{
			var bounds = (RectangleF)this.Bounds;
			// Designer shows Resizebar on crss section outside of designer surface
			var x = point.X;
			var y = point.Y;
			// RectangleF.Inflate widens every side by the handle size, so clicks just off the thin
			// line still register.
			bounds.Inflate(this.AdornmentDimensions);
			if (!bounds.Contains(x, y))
				return HitTestPoints.HitNull;
			// Handle hits take priority; any other point inside the widened box counts as the
			// border, which GetCursor maps to the default cursor.
			var hit = AdornmentHitTest(point);
			if (hit != HitTestPoints.HitNull)
				return hit;
			return HitTestPoints.HitBorder;
		}

		public override Cursor GetCursor(HitTestPoints hitTest)
		{
			if (hitTest == HitTestPoints.HitMove)
				return Cursors.SizeAll;
			if (hitTest == HitTestPoints.HitPointStart)
				return Cursors.Cross;
			if (hitTest == HitTestPoints.HitPointEnd)
				return Cursors.Cross;
			return Cursors.Default;
		}

		public override void Render(IRenderContext renderContext)
		{
			var reportItem = (CrossSectionLine)ControlItem.ReportItem;
			var bounds = Bounds;
			using (var pen = new Pen(reportItem.LineColor, reportItem.LineWeight * renderContext.Graphics.DpiY / 144.0f))
			{
				if (reportItem.LineStyle != LineStyle.Transparent)
				{
					if (reportItem.LineStyle == LineStyle.Double)
					{
						pen.DashStyle = DashStyle.Solid;
						GraphicsUnitConverter.DrawDoubleLine(renderContext.Graphics, pen, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom);
					}
					else if (reportItem.LineStyle != LineStyle.Transparent)
					{
						// Maps the report line style onto GDI+ DashStyle by offset: the style
						// value just above Transparent lands on DashStyle.Solid (0), so the two enums
						// must keep matching order.
						pen.DashStyle = (DashStyle)(reportItem.LineStyle - 1);
						renderContext.Graphics.DrawLine(pen, new Point(bounds.Left, bounds.Top), new Point(bounds.Left, bounds.Bottom));
					}
				}
			}
		}

		protected override RectangleF SelectionFrameBounds => RectangleF.Empty;

		protected override IEnumerable<Adornment> GetAdornments()
		{
			//control bounds & adornment frame
			var bounds = Bounds;
			// Starts with a handle-sized square centred on the line's top-left point. For bounds
			// at (100,50), height 200 and 8x8 handles, r is (96,46,8,8).
			RectangleF r = new RectangleF(bounds.Location, AdornmentDimensions);
			r.Location -= new SizeF(AdornmentDimensions.Width / 2f, AdornmentDimensions.Height / 2f);

			if (_controlPart == CrossControlViewPart.Top)
				yield return CreateAdornment(HitTestPoints.HitPointStart, r);
			// A Top part stops after its start handle, and any part other than Top or Bottom gets
			// no handles.
			if (_controlPart != CrossControlViewPart.Bottom)
				yield break;
			// Moves the square down to the bottom end, to (96,246) in the example.
			r.Y += bounds.Height;
			yield return CreateAdornment(HitTestPoints.HitPointEnd, r);
		}

		public override IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end)
		{
			var rect = BehaviorsImpl.GetBoundingRectangle(start, end);
			SectionSurface section;
			RectangleF reportRect;
			// Normalizes the dragged rectangle into report space and back, so the guide matches
			// where the line would land.
			CrossSectionBoxView.ToReportNormalize(Surface, rect, out section, out reportRect);
			var designerRect = Surface.ToDesigner(reportRect);

			// A single vertical guide running down the left edge of the dropped area.
			yield return new SnapLine(SnapLineType.Control, designerRect.Location, designerRect.Location + new Size(0, designerRect.Height), Surface.DesignSurfaceView);

			if (GridSettings2.ShowDimensionLines)
			{
				foreach (var decorationItem in GetDimensionHelperDecorations(HitTestPoints.HitMove, reportRect))
					yield return decorationItem;
			}
		}

		public override IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF deltaf, DecorationViewOptions options)
		{
			var delta = Surface.ReportToLocal(deltaf);

			var r = Bounds;
			var start = r.Location;
			var end = new Point(r.Right, r.Bottom);

			switch (hitTestPoints)
			{
				case HitTestPoints.HitMove:
					// A move shifts both ends equally. For bounds (100,50)-(102,250) and delta
					// (10,5), start becomes (110,55) and end becomes (112,255).
					start += delta; end += delta;
					break;
				case HitTestPoints.HitPointStart:
					start += delta;
					// Dragging one end shifts only that end, and X is copied across so the line
					// stays vertical. With the same delta on the start handle, start is (110,55)
					// and end is (110,250).
					end.X = start.X;
					break;
				case HitTestPoints.HitPointEnd:
					end += delta;
					start.X = end.X;
					break;
				default:
					// don't show decorations for HitNull point
					yield break;
			}

			if (options.HasFlag(DecorationViewOptions.Boundaries))
				yield return new SnapLine(SnapLineType.Control, Surface.LocalToDesigner(start), Surface.LocalToDesigner(end), Surface.DesignSurfaceView);

			if (options.HasFlag(DecorationViewOptions.DimensionLines))
			{
				// Min and Max keep the rectangle valid when one end is dragged past the other.
				var rect = Rectangle.FromLTRB(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Max(start.X, end.X), Math.Max(start.Y, end.Y));
				foreach (var decorationItem in GetDimensionHelperDecorations(hitTestPoints, Surface.LocalToReport(rect)))
					yield return decorationItem;
			}
		}

		protected override void GetSectionRect(out RectangleF reportItemsBounds, out Rectangle controlBounds)
		{
			CrossSectionBoxView.GetSectionRectImpl(Surface, ControlItem, out reportItemsBounds, out controlBounds);
		}

		// Snap line in designer
		public override IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints)
		{
			bool moveFromStart = hitTestPoints == HitTestPoints.HitPointStart || hitTestPoints == HitTestPoints.HitMove;
			bool moveFromEnd = hitTestPoints == HitTestPoints.HitPointEnd || hitTestPoints == HitTestPoints.HitMove;
			var controlItem = (CrossSectionControlItem)ControlItem;

			// HitMove sets both flags, but each part reports only its own endpoint: Top gives the
			// start point and Bottom gives the end point, each snapping vertically and on the left
			// edge.
			if (moveFromStart && _controlPart == CrossControlViewPart.Top)
			{
				var ptf = controlItem.Start;
				yield return new SnapPoint(SnapLineType.BoundTop, ptf);
				yield return new SnapPoint(SnapLineType.BoundLeft, ptf);
			}

			if (moveFromEnd && _controlPart == CrossControlViewPart.Bottom)
			{
				var ptf = controlItem.End;
				yield return new SnapPoint(SnapLineType.BoundBottom, ptf);
				yield return new SnapPoint(SnapLineType.BoundLeft, ptf);
			}
		}

		public override IEnumerable<SnapPoint> GetFixedPoints()
		{
			// The fixed points are the same endpoints that a whole-line move would report for this
			// part.
			return GetMovingPoints(HitTestPoints.HitMove);
		}
	}
}
