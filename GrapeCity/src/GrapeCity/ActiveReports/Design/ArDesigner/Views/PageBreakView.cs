/*
 * Draws and handles interaction for a page-break marker on a report section surface. The marker is
 * a horizontal line across the full surface width with a small thick block at its left end. It is
 * selected through a widened vertical band and dragged by two move handles, one at each end. While
 * dragging, it shows a snap line and, if enabled, dimension lines. Snapping uses only its top
 * edge.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	internal class PageBreakView : ArControlView
	{
		private const int ThickHandleWidth = 8;

		public PageBreakView(SectionSurface surface, IControlItem item)
			: base(surface, item)
		{
		}

		public override HitTestPoints HitTest(Point point)
		{
			// The band is widened vertically by half a handle height, so a one-pixel line can
			// still be clicked. Any hit inside the band counts as the border, and move hits come
			// only from the adornments.
			var bounds = RectangleF.Inflate(Bounds, 0, AdornmentDimensions.Height / 2);
			return !bounds.Contains(point) ? HitTestPoints.HitNull : HitTestPoints.HitBorder;
		}

		public override Cursor GetCursor(HitTestPoints hitTest)
		{
			return hitTest != HitTestPoints.HitMove ? Cursors.Default : Cursors.SizeAll;
		}

		public override void Render(IRenderContext context)
		{
			var positiveRect = new RectangleF(ControlItem.Bounds.Location, SizeF.Empty);
			// Only the y coordinate comes from the control. The line always starts at x 0 and
			// spans the whole surface.
			var rect = new Rectangle(0, Surface.ToDevice(positiveRect).Top, Surface.Width, 3);

			context.Graphics.DrawLine(Pens.Black, rect.Location, rect.Location + new Size(rect.Width, 0));
			// The same 3-pixel-high rectangle is narrowed to 8 pixels to draw the thick marker at
			// the left edge.
			rect.Width = ThickHandleWidth;
			context.Graphics.FillRectangle(Brushes.Black, rect);
		}

		protected override IEnumerable<Adornment> GetAdornments()
		{
			var bounds = Bounds;
			// The handles sit at the left edge and at the right edge of the surface, each centred
			// vertically on the line.
			var topHandle = new PointF(bounds.X, bounds.Y - (AdornmentDimensions.Height / 2));
			var bottomHandle = new PointF(Surface.Width - AdornmentDimensions.Width,
				bounds.Y - (AdornmentDimensions.Height / 2));
			var adorn1 = new RectangleF(Point.Round(topHandle), AdornmentDimensions);
			var adorn2 = new RectangleF(Point.Round(bottomHandle), AdornmentDimensions);

			yield return CreateAdornment(HitTestPoints.HitMove, adorn1);
			yield return CreateAdornment(HitTestPoints.HitMove, adorn2);
		}

		/// <summary>
		/// An empty frame means no selection rectangle is drawn; the two handles show that the
		/// break is selected.
		/// </summary>
		protected override RectangleF SelectionFrameBounds => RectangleF.Empty;

		public override IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end)
		{
			// draw snap line
			Point device = Surface.ReportToLocal(end);
			// This builds a 1-pixel-high strip across the surface at the pointer's y position. It
			// is then converted to designer coordinates for the snap line and to report
			// coordinates for the dimension lines.
			var rect = BehaviorsImpl.GetBoundingRectangle(new Point(0, device.Y),
				new Point(Surface.Bounds.Width, device.Y + 1));
			Rectangle deviceRect2 = Surface.LocalToDesigner(rect);
			yield return new SnapLine(SnapLineType.Control, deviceRect2.Location,
				deviceRect2.Location + new Size(deviceRect2.Width, 0), Surface.DesignSurfaceView);
			var r = Surface.LocalToReport(rect);
			var linesGlyph = CreateDimensionLines(r);
			if (linesGlyph != null)
				yield return linesGlyph;
		}

		public override IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF delta,
			DecorationViewOptions options)
		{
			// These are the bounds the break would have after the proposed drag. Each flag in
			// options adds its own decoration independently.
			var newBounds = ControlItem.AdjustNewBounds(hitTestPoints, delta);
			var dr = Surface.ToDesigner(newBounds);
			if ((options & DecorationViewOptions.Boundaries) != 0)
			{
				yield return new SnapLine(SnapLineType.Control, dr.Location,
					dr.Location + new Size(dr.Width, 0), Surface.DesignSurfaceView);
			}

			if ((options & DecorationViewOptions.DimensionLines) != 0)
			{
				var linesGlyph = CreateDimensionLines(newBounds);
				if (linesGlyph != null)
					yield return linesGlyph;
			}
		}

		private DecorationItem CreateDimensionLines(RectangleF bounds)
		{
			// Returns null when dimension lines are turned off. Both callers skip a null result.
			bool showDimensionLines = GridSettings2.ShowDimensionLines;
			if (showDimensionLines)
			{
				RectangleF sectionRect = new RectangleF(0, 0, Surface.Report.PrintWidth, Surface.Section.Height);
				// The control rectangle has zero height at the break's top, so the glyph measures
				// from one y position within the section's print width and height.
				RectangleF controlRect = new RectangleF(0, bounds.Top, bounds.Width, 0);

				return new ControlLocationGlyph(LocationHelperType.Top | LocationHelperType.Bottom)
				{
					CtlRect = controlRect,
					CtlViewRect = Surface.ToDesigner(controlRect),
					SectionRect = sectionRect,
					SectionViewRect = Surface.ToDesigner(sectionRect),
					BackColor = Surface.Section.BackColor
				};
			}
			else
				return null;
		}

		public override Rectangle Bounds
		{
			get
			{
				var local = Surface.ReportToLocal(ControlItem.Bounds);
				// The width is replaced with the surface width, so hit testing and handles cover
				// the full line whatever the control's own width is.
				local.Width = Surface.Width;
				return local;
			}
		}

		public override IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTest)
		{
			// Only a move drag snaps. Other hit types return no points, so snapping does not apply
			// to them.
			return hitTest != HitTestPoints.HitMove
				? Enumerable.Empty<SnapPoint>()
				: GetFixedPoints();
		}

		public override IEnumerable<SnapPoint> GetFixedPoints()
		{
			var bounds = ControlItem.Bounds;
			// Both points use BoundTop at the left and right ends of the top edge, so snapping
			// aligns only the break's vertical position.
			yield return new SnapPoint(SnapLineType.BoundTop, bounds.Location);
			yield return new SnapPoint(SnapLineType.BoundTop, bounds.Location + new SizeF(bounds.Width, 0));
		}
	}
}
