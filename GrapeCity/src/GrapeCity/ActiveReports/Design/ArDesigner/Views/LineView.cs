/*
 * Provides the report designer's view of a line control, working from the line's start and end
 * points rather than a bounding rectangle. Hit testing, adornments and handles convert those
 * points from inches to device pixels with GridSettings2. Rendering maps them through
 * Surface.ReportToLocal, and decorations map them through Surface.ToDesigner. During a drag, the
 * hit-test result picks which end moves, and that drives decorations, dimension glyphs and snap
 * points. Two small endpoint handles replace the usual selection frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;

	internal class LineView : ArControlView
	{
		public LineView(SectionSurface parent, IControlItem control)
			: base(parent, control)
		{
		}

		/// <summary>
		/// Checks in three stages: the inflated bounding box first, then closeness to the segment,
		/// then the endpoint handles; a hit elsewhere on the line means move.
		/// </summary>
		public override HitTestPoints HitTest(Point p)
		{
			var x = p.X;
			var y = p.Y;
			var start = GridSettings2.InchesToDevice(((ILineControlItem)ControlItem).StartPoint);
			var end = GridSettings2.InchesToDevice(((ILineControlItem)ControlItem).EndPoint);
			RectangleF outerRect = Rectangle.Round(GridSettings2.InchesToDevice(ControlItem.Bounds));
			outerRect.Inflate(AdornmentDimensions);
			if (!outerRect.Contains(x, y))
				return HitTestPoints.HitNull;

			// For a near-vertical line the slope below would divide by almost zero, so only the
			// horizontal distance to the line's x is checked.
			if (Math.Abs(end.X - start.X) < AdornmentDimensions.Width)
			{
				if (Math.Abs(x - end.X) > AdornmentDimensions.Width)
					return HitTestPoints.HitNull;
			}
			else
			{
				// Gets the line's y at the point's x and measures the vertical gap, not the
				// perpendicular one. Example: start (0,0), end (100,50), x=40 gives k=0.4 and line
				// y=20, so y=25 is 5 off.
				double k = (x - start.X) / (end.X - start.X);
				if (Math.Abs(y - (start.Y + k * (end.Y - start.Y))) > AdornmentDimensions.Width)
					return HitTestPoints.HitNull;
			}

			// A zero result means no handle was hit, so the whole line is moved.
			var result = AdornmentHitTest(p);
			return result == 0 ? HitTestPoints.HitMove : result;
		}

		public override Cursor GetCursor(HitTestPoints hitTest)
		{
			Cursor cursor;
			switch (hitTest)
			{
				case HitTestPoints.HitMove:
					cursor = Cursors.SizeAll;
					break;
				case HitTestPoints.HitPointStart:
				case HitTestPoints.HitPointEnd:
					cursor = Cursors.Cross;
					break;
				default:
					cursor = Cursors.Default;
					break;
			}
			return cursor;
		}

		public override void Render(IRenderContext context)
		{
			var item = (ILineControlItem)ControlItem;
			var line = (Line)ControlItem.ReportItem;
			var start = Surface.ReportToLocal(item.StartPoint);
			var end = Surface.ReportToLocal(item.EndPoint);
			// Scales LineWeight by DpiY/144, so a weight of 1 at 96 DPI gives a pen about 0.67
			// pixels wide.
			using (var pen = new Pen(line.LineColor, line.LineWeight * context.Graphics.DpiY / 144))
			{
				if (line.LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Double)
				{
					pen.DashStyle = DashStyle.Solid;
					GraphicsUnitConverter.DrawDoubleLine(context.Graphics, pen, start.X, start.Y, end.X, end.Y);
				}
				else if (line.LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Transparent)
				{
					//Doesn't draw line
				}
				else
				{
					// Maps each remaining style to the DashStyle whose numeric value is one lower.
					pen.DashStyle = (DashStyle)((int)line.LineStyle - 1);
					context.Graphics.DrawLine(pen, start, end);
				}
			}
		}

		/// <summary>
		/// An empty frame suppresses the rectangular selection box; the endpoint handles mark
		/// selection instead.
		/// </summary>
		protected override RectangleF SelectionFrameBounds => RectangleF.Empty;

		protected override IEnumerable<Adornment> GetAdornments()
		{
			var start = GridSettings2.InchesToDevice(((ILineControlItem)ControlItem).StartPoint);
			var end = GridSettings2.InchesToDevice(((ILineControlItem)ControlItem).EndPoint);
			var startRect = new RectangleF(start, AdornmentDimensions);
			var endRect = new RectangleF(end, AdornmentDimensions);
			var halfWidth = AdornmentDimensions.Width / 2;
			// Centers each handle square on its endpoint. Example: width 6 at endpoint (50,20)
			// gives a square from (47,17).
			startRect.Offset(-halfWidth, -halfWidth);
			endRect.Offset(-halfWidth, -halfWidth);
			yield return CreateAdornment(HitTestPoints.HitPointStart, startRect);
			yield return CreateAdornment(HitTestPoints.HitPointEnd, endRect);
		}

		/// <summary>
		/// Used while a line is being drawn: a snap line along the segment plus, if enabled, a
		/// dimension glyph for the end point only.
		/// </summary>
		public override IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end)
		{
			yield return new SnapLine(SnapLineType.Control,
				Surface.ToDesigner(start), Surface.ToDesigner(end), Surface.DesignSurfaceView);

			if (!GridSettings2.ShowDimensionLines)
				yield break;

			foreach (var item in CreateDimensionLines(HitTestPoints.HitPointEnd, start, end))
			{
				yield return item;
			}
		}

		/// <summary>
		/// Shifts one or both ends by the drag delta according to the grabbed handle; any other hit
		/// code yields no decorations.
		/// </summary>
		public override IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF deltaf, DecorationViewOptions options)
		{
			var ctl = (ILineControlItem)ControlItem;
			var start = ctl.StartPoint;
			var end = ctl.EndPoint;
			switch (hitTestPoints)
			{
				case HitTestPoints.HitMove:
					start += deltaf;
					end += deltaf;
					break;
				case HitTestPoints.HitPointStart:
					start += deltaf;
					break;
				case HitTestPoints.HitPointEnd:
					end += deltaf;
					break;
				default:
					yield break;
			}

			if ((options & DecorationViewOptions.Boundaries) != 0)
			{
				yield return new SnapLine(SnapLineType.Control,
					Surface.ToDesigner(start), Surface.ToDesigner(end), Surface.DesignSurfaceView);
			}

			// Dimension glyphs need both the caller's option flag and the DimHelperLines layout
			// mode.
			if ((options & DecorationViewOptions.DimensionLines) == 0 || (GridSettings2.LayoutMode & LayoutMode.DimHelperLines) == 0)
				yield break;

			foreach (var item in CreateDimensionLines(hitTestPoints, start, end))
			{
				yield return item;
			}
		}

		private IEnumerable<DecorationItem> CreateDimensionLines(HitTestPoints hitTestPoints, PointF start, PointF end)
		{
			// The section area in report units, from the origin, is PrintWidth wide and as tall as
			// the section.
			var parentRegion = new RectangleF(0, 0, Surface.Report.PrintWidth, Surface.Section.Height);
			IEnumerable<PointF> enumerable;
			switch (hitTestPoints)
			{
				case HitTestPoints.HitMove:
					enumerable = new[] { start, end };
					break;
				case HitTestPoints.HitPointStart:
					enumerable = new[] { start };
					break;
				case HitTestPoints.HitPointEnd:
					enumerable = new[] { end };
					break;
				default:
					yield break;//Do not show anything during resizing.
			}

			// Each edge band is a quarter of the region, but at least 2. Example: a width of 6.5
			// gives 1.625, raised to 2.
			var deltaX = Math.Max(parentRegion.Width / 4, 2);
			var deltaY = Math.Max(parentRegion.Height / 4, 2);

			//line ends which lie in parentRegion
			foreach (var pt in enumerable
				.Where(parentRegion.Contains)
				)
			{
				// Flags combine, so an end near a corner gets, say, Left and Top. Strict
				// comparisons leave a point exactly on an edge unflagged.
				var location = LocationHelperType.None;
				//left 
				if (pt.X > parentRegion.Left && pt.X < parentRegion.Left + deltaX)
				{
					location |= LocationHelperType.Left;
				}
				//top
				if (pt.Y > parentRegion.Top && pt.Y < parentRegion.Top + deltaY)
				{
					location |= LocationHelperType.Top;
				}
				//right
				if (pt.X > parentRegion.Right - deltaX && pt.X < parentRegion.Right)
				{
					location |= LocationHelperType.Right;
				}
				//bottom
				if (pt.Y > parentRegion.Bottom - deltaY && pt.Y < parentRegion.Bottom)
				{
					location |= LocationHelperType.Bottom;
				}

				// The glyph gets a zero-size rectangle at the end point, in both report and
				// designer coordinates.
				yield return new ControlLocationGlyph(location)
				{
					CtlRect = new RectangleF(pt, SizeF.Empty),
					CtlViewRect = new Rectangle(Surface.ToDesigner(pt), Size.Empty),
					SectionRect = parentRegion,
					SectionViewRect = Surface.ToDesigner(parentRegion),
					BackColor = Surface.Section.BackColor
				};
			}
		}

		public override IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints)
		{
			var ctl = (ILineControlItem)ControlItem;
			switch (hitTestPoints)
			{
				// Dragging a single end snaps that point against all four bound lines.
				case HitTestPoints.HitPointStart:
					return new[]
					{
						new SnapPoint(SnapLineType.BoundTop, ctl.StartPoint),
						new SnapPoint(SnapLineType.BoundBottom, ctl.StartPoint),
						new SnapPoint(SnapLineType.BoundLeft, ctl.StartPoint),
						new SnapPoint(SnapLineType.BoundRight, ctl.StartPoint),
					};
				case HitTestPoints.HitPointEnd:
					return new[]
					{
						new SnapPoint(SnapLineType.BoundTop, ctl.EndPoint),
						new SnapPoint(SnapLineType.BoundBottom, ctl.EndPoint),
						new SnapPoint(SnapLineType.BoundLeft, ctl.EndPoint),
						new SnapPoint(SnapLineType.BoundRight, ctl.EndPoint),
					};
				case HitTestPoints.HitMove:
					// When moving the whole line, the higher end gives BoundTop and the lower
					// BoundBottom. Likewise the end with the smaller X gives BoundLeft.
					var isStartTop = ctl.StartPoint.Y < ctl.EndPoint.Y;
					var isStartRight = ctl.StartPoint.X < ctl.EndPoint.X;
					return new[]
					{
						new SnapPoint(SnapLineType.BoundTop, (isStartTop ? ctl.StartPoint : ctl.EndPoint)),
						new SnapPoint(SnapLineType.BoundBottom, (isStartTop ? ctl.EndPoint : ctl.StartPoint)),
						new SnapPoint(SnapLineType.BoundLeft, (isStartRight ? ctl.StartPoint : ctl.EndPoint)),
						new SnapPoint(SnapLineType.BoundRight, (isStartRight ? ctl.EndPoint : ctl.StartPoint)),
					};
			}
			// Any other hit code offers nothing to snap.
			return new SnapPoint[0];
		}

		public override IEnumerable<SnapPoint> GetFixedPoints()
		{
			// When another item is dragged, this line offers the same four extreme points as when
			// the whole line moves.
			return GetMovingPoints(HitTestPoints.HitMove);
		}
	}
}
