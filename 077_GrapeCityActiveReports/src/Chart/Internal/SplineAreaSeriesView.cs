/*
 * Draws a 3D spline area. DrawAreaFill trims the points, then adds the floor and side walls, the
 * curve itself and the filled region under it, in an order that depends on the view. The walls
 * take the series width as their depth, and each is drawn in a temporary plane set inside a
 * StateScope. Tension is fixed at 0.5 for both the curve and the fill.
 */
using System;
using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class SplineAreaSeriesView : AreaSeries {
		private float tension = 0.5f;
		public SplineAreaSeriesView(SeriesView layer) : base(layer, true) {
		}
		protected override void DrawAreaFill(ProjectionRenderer device, ArrayList points, ChartSeries2 seriesView) {
			ExtendedLineStyle style = seriesView.Style as ExtendedLineStyle;
			if (style == null) {
				return;
			}
			if (points.Count < 2)
				return;
			int count = points.Count;
			int start = 0;
			// Vertical end segments are trimmed as in AreaSeriesView, so spPoints holds only the
			// curve points.
			if (((PointF)points[count - 1]).X == ((PointF)points[count - 2]).X) {
				count -= 1;
			}
			if (((PointF)points[0]).X == ((PointF)points[1]).X) {
				--count;
				start = 1;
			}
			if (count < 2)
				return;
			PointF[] spPoints = new PointF[count];
			for (int i = 0; i < count; ++i) {
				spPoints[i] = (PointF)points[i + start];
			}
			Graphics.Backdrop back = null;
			if (style.LineBackdrop != null) {
				back = style.LineBackdrop.GraphicsBackdrop;
			}
			else if (style.Backdrop != null) {
				back = style.Backdrop.GraphicsBackdrop;
			}
			TensionCurve3D spline = new TensionCurve3D(style.Line, back, style.Width, tension, spPoints);
			if (spline.LineStyle != null && spline.LineStyle.Weight == 0) {
				spline.LineStyle = null;
			}
			// Five passes fix the draw order: the Y wall facing +Y, one X wall, the curve and
			// fill, the other X wall, and then the Y wall facing -Y. Each wall is drawn only when
			// its condition holds.
			for (int baseplane = -1; baseplane < 4; ++baseplane) {
				if (baseplane == 1) {
					if (spline.LineStyle != null || spline.FillStyle != null) {
						device.AddItem(spline);
					}
					FillArea(device, style.Line, back, spPoints);
				}
				else if (baseplane == 0 || baseplane == 2) { // axis-X walls
					// points[0] is the untrimmed first point, used as the base height of the wall.
					PointF startPoint = (PointF)points[0];
					bool isDirected = !device.IsVectorOrientedToObserver(Vector3d.UnitX);
					// Which curve end each X wall uses flips with whether +X faces the observer,
					// so the walls drawn before and after the curve swap with the view.
					PointF endPoint = spPoints[isDirected ? // left or right wall
						((baseplane == 0) ? count - 1 : 0) :
						((baseplane == 0) ? 0 : count - 1)];
					// A wall of zero height is skipped.
					if (endPoint.Y != startPoint.Y) {
						DrawSideWall(device, style, startPoint, endPoint);
					}
				}
				else if (baseplane == 3 || baseplane == -1) { // axis-Y walls
					// A Y wall is drawn only when its side faces the observer.
					if ((baseplane == 3 && device.IsVectorOrientedToObserver(-Vector3d.UnitY)) ||
						(baseplane == -1 && device.IsVectorOrientedToObserver(Vector3d.UnitY))) {
						PointF startPoint = (PointF)points[0];
						PointF endPoint = spPoints[count - 1];
						// Skipped when the floor wall would have no length.
						if (startPoint.X != endPoint.X) {
							DrawFloorWall(device, style, startPoint, endPoint);
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds a vertical wall at endPoint.X that rises from startPoint.Y to endPoint.Y, with
		/// the series width as its depth.
		/// </summary>
		private void DrawSideWall(ProjectionRenderer device, ExtendedLineStyle style, PointF startPoint, PointF endPoint) {
			using (new ProjectionRenderer.StateScope(device)) {
				device.SetPlane(
					device.PlaneOrigin + new Vector3d(endPoint.X, startPoint.Y, 0),
					-Vector3d.UnitZ, Vector3d.UnitY);
				RectangleF rc = new RectangleF(
					0, 0, style.Width, maxY - minY);
				Graphics.Backdrop back = style.Backdrop.GraphicsBackdrop;
				// A left-to-right (Horizontal) gradient across a wall this thin is replaced by the gradient's
				// second colour as a solid fill.
				if (back.GraphicsBackdropStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient && back.Gradient == Graphics.GradientType.Horizontal) {
					back = new Graphics.Backdrop(back.GraphicsColor2);
				}
				else {
					back.FitToRectangle(rc);
				}
				RectangleShape wall = new RectangleShape(style.Line, back, 0, 0, style.Width, endPoint.Y - startPoint.Y);
				device.AddItem(wall);
			}
		}
		/// <summary>
		/// Builds the floor strip from startPoint.X to endPoint.X, one series width deep. The fill
		/// rectangle uses the absolute length, while the wall keeps the signed length.
		/// </summary>
		private void DrawFloorWall(ProjectionRenderer device, ExtendedLineStyle style, PointF startPoint, PointF endPoint) {
			using (new ProjectionRenderer.StateScope(device)) {
				device.SetPlane(
					device.PlaneOrigin + new Vector3d(startPoint.X, 0, 0),
					Vector3d.UnitX, -Vector3d.UnitZ);
				RectangleF rc = new RectangleF(
					0, 0, Math.Abs(endPoint.X - startPoint.X), style.Width);
				Graphics.Backdrop back = style.Backdrop.GraphicsBackdrop;
				if (back.GraphicsBackdropStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient && back.Gradient == Graphics.GradientType.Horizontal) {
					back = new Graphics.Backdrop(back.GraphicsColor2);
				}
				else {
					back.FitToRectangle(rc);
				}
				RectangleShape wall = new RectangleShape(style.Line, back, 0, 0, endPoint.X - startPoint.X, style.Width);
				device.AddItem(wall);
			}
		}
		/// <summary>
		/// Outlines the area between the curve and the plane's zero Y line: up from (first X, 0),
		/// along the curve, down to (last X, 0), and closed.
		/// </summary>
		private void FillArea(ProjectionRenderer device, Graphics.Line line, Graphics.Backdrop backdrop, PointF[] points) {
			using (Drawing.Drawing2D.GraphicsPath g = new Drawing.Drawing2D.GraphicsPath()) {
				PointF start = points[0];
				g.AddLine(start.X, 0, start.X, start.Y);
				g.AddCurve(points, tension);
				PointF end = points[points.Length - 1];
				g.AddLine(end.X, end.Y, end.X, 0);
				g.CloseFigure();
				device.FillPath(backdrop, g);
			}
		}
		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView) {
			return this.CreateLegendItemsWithMarker(seriesView, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Area);
		}
	}
}
