/*
 * Draws and handles a page break on a section design surface as a horizontal marker that spans the
 * surface's full width, whatever width the control itself has. Bounds, hit testing, rendering and
 * adornments are all built from the control's top edge in local coordinates. There are two move
 * handles, one at each end, and no selection frame. During a drag, the decoration methods supply a
 * horizontal snap line and, when the designer option is on, dimension lines. The snap point
 * methods expose only points on the top edge.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	using DesignerOptions = GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2;

	internal class PageBreakView : ArControlView
	{
		public PageBreakView(SectionSurface surface, IControlItem pageBreak) : base(surface, pageBreak)
		{
		}

		public override HitTestPoints HitTest(System.Drawing.Point point)
		{
			RectangleF r = Bounds;
			// The hit zone extends half an adornment height above and below the bounds, so a thin
			// break is still easy to grab. Every point inside it reports HitBorder, and move hits
			// come from the adornments.
			if (!RectangleF.Inflate(r, 0, AdornmentDimensions.Height / 2).Contains(point))
				return HitTestPoints.HitNull;

			return HitTestPoints.HitBorder;
		}

		public override Cursor GetCursor(HitTestPoints hitTestPoints)
		{
			if (hitTestPoints == HitTestPoints.HitMove)
				return Cursors.SizeAll;
			else
				return Cursors.Default;
		}

		public override void Render(IRenderContext context)
		{
			// Only the location is converted. A zero-size rectangle yields the top edge in device
			// coordinates, and the line is then drawn across the whole surface width regardless of
			// the control's width.
			RectangleF selectedReportBounds = new RectangleF(ControlItem.Bounds.Location, SizeF.Empty);

			Rectangle localBounds = Surface.ToDevice(selectedReportBounds);

			var rect = new Rectangle(0, localBounds.Top, Surface.Width, 3);
			context.Graphics.DrawLine(Pens.Black, rect.Location, rect.Location + new Size(rect.Width, 0));
			// The same rectangle is reused to fill an 8 by 3 tab at the left end of the line as
			// the visible marker.
			rect.Width = 8;
			context.Graphics.FillRectangle(Brushes.Black, rect);
		}

		protected override IEnumerable<Adornment> GetAdornments()
		{

			RectangleF r = Bounds;

			// Both handles are centred vertically on the top edge. The right handle is placed so
			// that its right side meets the surface's right edge; for example, with a surface
			// width of 500 and a handle width of 8, it starts at x 492.
			var leftLocation = new PointF(r.X, r.Y - AdornmentDimensions.Height / 2);
			var rightLocation = new PointF(Surface.Width - AdornmentDimensions.Width, r.Y - AdornmentDimensions.Height / 2);

			var leftBounds = new RectangleF(Point.Round(leftLocation), AdornmentDimensions);
			var rightBounds = new RectangleF(Point.Round(rightLocation), AdornmentDimensions);

			yield return CreateAdornment(HitTestPoints.HitMove, leftBounds);
			yield return CreateAdornment(HitTestPoints.HitMove, rightBounds);
		}

		protected override RectangleF SelectionFrameBounds
		{
			get { return RectangleF.Empty; }
		}

		public override IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF delta, DecorationViewOptions options)
		{
			// The rectangle the control would have after applying delta at this hit point is
			// converted to designer coordinates, and the snap line runs along its top edge.
			var neededRect = ControlItem.AdjustNewBounds(hitTestPoints, delta);
			var localRect = Surface.ToDesigner(neededRect);

			if ((options & DecorationViewOptions.Boundaries) != 0)
				yield return new SnapLine(SnapLineType.Control, localRect.Location, localRect.Location + new Size(localRect.Width, 0), Surface.DesignSurfaceView);

			if ((options & DecorationViewOptions.DimensionLines) != 0)
			{
				var dimensionLines = CreateDimensionLines(neededRect);
				if (dimensionLines != null)
					yield return dimensionLines;
			}
		}

		public override IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end)
		{
			Point p = Surface.ReportToLocal(end);
			// This is a one-pixel-high strip across the full section width at the end point's Y.
			// The snap line and dimension lines therefore follow the pointer rather than the
			// control's current bounds.
			var sectionLocalRect = BehaviorsImpl.GetBoundingRectangle(new Point(0, p.Y), new Point(Surface.Bounds.Width, p.Y + 1)); ;
			var sectionRect = Surface.LocalToDesigner(sectionLocalRect);

			yield return new SnapLine(SnapLineType.Control, sectionRect.Location, sectionRect.Location + new Size(sectionRect.Width, 0), Surface.DesignSurfaceView);

			var dimensionLines = CreateDimensionLines(Surface.LocalToReport(sectionLocalRect));
			if (dimensionLines != null)
				yield return dimensionLines;
		}

		private DecorationItem CreateDimensionLines(RectangleF neededRect)
		{
			if (DesignerOptions.ShowDimensionLines)
			{
				// The glyph is measured against the whole section, using the report's print width
				// and the section height. A zero-height rectangle at the break's top stands for
				// the control.
				var reportRect = new RectangleF(0, 0, Surface.Report.PrintWidth, Surface.Section.Height);
				var clientRect = new RectangleF(0, neededRect.Top, neededRect.Width, 0);

				return new ControlLocationGlyph(LocationHelperType.Top | LocationHelperType.Bottom)
				{
					CtlRect = clientRect,
					CtlViewRect = Surface.ToDesigner(clientRect),
					SectionRect = reportRect,
					SectionViewRect = Surface.ToDesigner(reportRect),
					BackColor = Surface.Section.BackColor
				};
			}

			return null;
		}

		public override Rectangle Bounds
		{
			get
			{
				Rectangle rectangle = Surface.ReportToLocal(ControlItem.Bounds);
				rectangle.Width = Surface.Width;
				return rectangle;
			}
		}

		public override IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints)
		{
			// Only a move drags snap points. Any other hit point returns an empty set, so no
			// alignment happens for it.
			if (hitTestPoints != HitTestPoints.HitMove)
				return new SnapPoint[0];

			return GetFixedPoints();
		}

		public override IEnumerable<SnapPoint> GetFixedPoints()
		{
			var bounds = ControlItem.Bounds;
			yield return new SnapPoint(SnapLineType.BoundTop, bounds.Location);
			yield return new SnapPoint(SnapLineType.BoundTop, bounds.Location + new SizeF(bounds.Width, 0));
		}
	}
}
