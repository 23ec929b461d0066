/*
 * Designer view for a line report control: it hit-tests, draws and decorates a line by its two
 * endpoints rather than by a box. HitTest and GetAdornments both convert the control item's
 * inch-based StartPoint and EndPoint to device units, so the endpoint handles and the hit areas
 * line up. GetCursor maps the hit result to a mouse cursor. The GetDecorations overloads and
 * GetMovingPoints/GetFixedPoints feed snap lines, dimension lines and snap points while the user
 * moves the whole line or drags one end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	using DesignerOptions = GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2;

	internal class LineView : ArControlView
	{
		public LineView(SectionSurface surface, IControlItem control)
			: base(surface, control)
		{
		}

		/// <summary>
		/// The bounds, grown by the adornment size, act as a quick reject. Inside them, the point
		/// must also lie within one adornment width of the line itself; a hit on an endpoint handle
		/// wins over a plain move hit.
		/// </summary>
		public override HitTestPoints HitTest(Point clientPoint)
		{
			int clientX = clientPoint.X, clientY = clientPoint.Y;
			PointF startPoint = DesignerOptions.InchesToDevice(((ILineControlItem)ControlItem).StartPoint);
			PointF endPoint = DesignerOptions.InchesToDevice(((ILineControlItem)ControlItem).EndPoint);
			RectangleF r = Rectangle.Round(DesignerOptions.InchesToDevice(ControlItem.Bounds));
			r.Inflate(AdornmentDimensions);
			if (r.Contains(clientX, clientY))
			{
				// For a nearly vertical line the slope would blow up, so only the horizontal
				// distance to the end point's X is checked.
				if (Math.Abs(endPoint.X - startPoint.X) < AdornmentDimensions.Width)
				{
					if (Math.Abs(clientX - endPoint.X) > AdornmentDimensions.Width)
						return HitTestPoints.HitNull;
				}
				else
				{
					// Interpolates the line's Y at the click's X and compares vertical distance:
					// start (0,0), end (100,50), click (40,25) gives rateX 0.4, line Y 20 and
					// distance 5, a hit if the adornment width is 7.
					double rateX = (clientX - startPoint.X) / (endPoint.X - startPoint.X);
					double distance = Math.Abs(clientY - (startPoint.Y + rateX * (endPoint.Y - startPoint.Y)));
					if (distance > AdornmentDimensions.Width)
						return HitTestPoints.HitNull;
				}
				HitTestPoints result = AdornmentHitTest(clientPoint);
				// A click on the line but off both handles becomes HitMove, so the whole line is
				// dragged.
				return (result == HitTestPoints.HitNull) ? HitTestPoints.HitMove : result;
			}
			return HitTestPoints.HitNull;
		}

		/// <summary>
		/// Move shows the four-way arrow and either endpoint shows a cross; every other value gets
		/// the default cursor.
		/// </summary>
		public override Cursor GetCursor(HitTestPoints hitPoint)
		{
			switch (hitPoint)
			{
				case HitTestPoints.HitMove:
					return Cursors.SizeAll;
				case HitTestPoints.HitPointStart:
				case HitTestPoints.HitPointEnd:
					return Cursors.Cross;
			}
			return Cursors.Default;
		}

		public override void Render(IRenderContext renderContext)
		{
			ILineControlItem line = (ILineControlItem)ControlItem;
			Line modelLine = (Line)ControlItem.ReportItem;
			Point start = Surface.ReportToLocal(line.StartPoint);
			Point end = Surface.ReportToLocal(line.EndPoint);
			// Pen width scales LineWeight by DpiY/144; for example, weight 1 at 96 DPI gives a pen
			// about 0.67 pixels wide.
			using (Pen pen = new Pen(modelLine.LineColor, modelLine.LineWeight * renderContext.Graphics.DpiY / 144f))
			{
				if (modelLine.LineStyle == LineStyle.Double)
				{
					pen.DashStyle = DashStyle.Solid;
					DoubleLineRenderer.DrawDoubleLine(renderContext.Graphics, pen, start.X, start.Y, end.X, end.Y);
				}
				else if (modelLine.LineStyle != LineStyle.Transparent)
				{
					// Relies on each remaining LineStyle value being one above the matching
					// DashStyle value. Transparent lines are not drawn at all.
					pen.DashStyle = (DashStyle)((int)modelLine.LineStyle - 1);
					renderContext.Graphics.DrawLine(pen, start, end);
				}
			}
		}

		protected override RectangleF SelectionFrameBounds
		{
			// An empty rectangle is returned; the line's selection handles come from GetAdornments
			// instead.
			get { return RectangleF.Empty; }
		}

		protected override IEnumerable<Adornment> GetAdornments()
		{
			PointF startPoint = DesignerOptions.InchesToDevice(((ILineControlItem)ControlItem).StartPoint);
			PointF endPoint = DesignerOptions.InchesToDevice(((ILineControlItem)ControlItem).EndPoint);
			// Each handle is an adornment-sized square, shifted by half its width so it is centred
			// on its endpoint.
			var startRect = new RectangleF(startPoint, AdornmentDimensions);
			var endRect = new RectangleF(endPoint, AdornmentDimensions);
			float halfAdornmentWidth = AdornmentDimensions.Width / 2;
			startRect.Offset(-halfAdornmentWidth, -halfAdornmentWidth);
			endRect.Offset(-halfAdornmentWidth, -halfAdornmentWidth);
			yield return CreateAdornment(HitTestPoints.HitPointStart, startRect);
			yield return CreateAdornment(HitTestPoints.HitPointEnd, endRect);
		}

		/// <summary>
		/// Dimension lines here are always built as if the end point is being dragged.
		/// </summary>
		public override IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end)
		{
			yield return new SnapLine(SnapLineType.Control, Surface.ToDesigner(start), Surface.ToDesigner(end), Surface.DesignSurfaceView);
			if (DesignerOptions.ShowDimensionLines)
				foreach (var decoration in CreateDimensionLines(HitTestPoints.HitPointEnd, start, end))
					yield return decoration;
		}

		/// <summary>
		/// deltaf is added to the inch-based model points, so it is in report units. The hit value
		/// decides which endpoints shift, and any other value yields no decorations.
		/// </summary>
		public override IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF deltaf, DecorationViewOptions options)
		{
			ILineControlItem line = (ILineControlItem)ControlItem;
			PointF start = line.StartPoint;
			PointF end = line.EndPoint;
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
				yield return new SnapLine(SnapLineType.Control, Surface.ToDesigner(start), Surface.ToDesigner(end), Surface.DesignSurfaceView);
			// Dimension lines need both the caller's option flag and the DimHelperLines layout
			// mode.
			if ((options & DecorationViewOptions.DimensionLines) != 0 && (DesignerOptions.LayoutMode & LayoutMode.DimHelperLines) != 0)
				foreach (DecorationItem di in CreateDimensionLines(hitTestPoints, start, end))
					yield return di;
		}

		/// <summary>
		/// Converts both points to designer coordinates before handing them to the shared factory.
		/// </summary>
		private IEnumerable<DecorationItem> CreateDimensionLines(HitTestPoints hitTestPoints, PointF start, PointF end)
		{
			foreach (DecorationItem decoration in DecorationFactory.CreateDimensionLines(
				hitTestPoints,
				Surface.DesignSurfaceView,
				ToDesigner(start),
				ToDesigner(end)))
				yield return decoration;
		}

		/// <summary>
		/// Dragging one end offers that single point for snapping on all four sides.
		/// </summary>
		public override IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints)
		{
			ILineControlItem ctrlItem = (ILineControlItem)ControlItem;
			switch (hitTestPoints)
			{
				case HitTestPoints.HitPointStart:
					return new[]
					{
						new SnapPoint(SnapLineType.BoundTop, ctrlItem.StartPoint),
						new SnapPoint(SnapLineType.BoundBottom, ctrlItem.StartPoint),
						new SnapPoint(SnapLineType.BoundLeft, ctrlItem.StartPoint),
						new SnapPoint(SnapLineType.BoundRight, ctrlItem.StartPoint)
					};
				case HitTestPoints.HitPointEnd:
					return new[]
					{
						new SnapPoint(SnapLineType.BoundTop, ctrlItem.EndPoint),
						new SnapPoint(SnapLineType.BoundBottom, ctrlItem.EndPoint),
						new SnapPoint(SnapLineType.BoundLeft, ctrlItem.EndPoint),
						new SnapPoint(SnapLineType.BoundRight, ctrlItem.EndPoint)
					};
				case HitTestPoints.HitMove:
					// When the whole line moves, the point with the smaller Y snaps as the top and
					// the one with the smaller X as the left, so a line drawn in either direction
					// snaps like a box.
					bool startYIsLower = ctrlItem.StartPoint.Y < ctrlItem.EndPoint.Y;
					bool startXIsFurther = ctrlItem.StartPoint.X < ctrlItem.EndPoint.X;
					return new[]
					{
						new SnapPoint(SnapLineType.BoundTop, startYIsLower ? ctrlItem.StartPoint : ctrlItem.EndPoint),
						new SnapPoint(SnapLineType.BoundBottom, startYIsLower ? ctrlItem.EndPoint : ctrlItem.StartPoint),
						new SnapPoint(SnapLineType.BoundLeft, startXIsFurther ? ctrlItem.StartPoint : ctrlItem.EndPoint),
						new SnapPoint(SnapLineType.BoundRight, startXIsFurther ? ctrlItem.EndPoint : ctrlItem.StartPoint)
					};
			}
			return new SnapPoint[0];
		}

		/// <summary>
		/// Other items snap against the same four points that a moving line offers.
		/// </summary>
		public override IEnumerable<SnapPoint> GetFixedPoints()
		{
			return GetMovingPoints(HitTestPoints.HitMove);
		}
	}
}
