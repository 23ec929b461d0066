/*
 * Draws a double border side as two filled quadrilaterals, an outer band and an inner band with a
 * gap between them. DrawBorder sets a thickness of at least 3 and a band thickness of 35 percent
 * of it. A per-side function then computes both polygons from the side's start and end points. The
 * ends of each band are slanted using the widths of the neighbouring sides, so bands of adjacent
 * sides meet along a diagonal at the corners.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DoubleBorderRenderer : IBorderRenderer
	{
		/// <summary>
		/// Keyed by BoxSide. Each function returns the outer polygon as Item1 and the inner one as
		/// Item2, with four points each.
		/// </summary>
		private static readonly Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, float, Tuple<PointF[], PointF[]>>> actions;

		static DoubleBorderRenderer()
		{
			actions = new Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, float, Tuple<PointF[], PointF[]>>>();
			actions.Add(BoxSide.Left, Left);
			actions.Add(BoxSide.Right, Right);
			actions.Add(BoxSide.Top, Top);
			actions.Add(BoxSide.Bottom, Bottom);
		}

		public void DrawBorder(BoxStyle boxInfo, PointF start, PointF end, IDrawingCanvas canvas, BoxSide boxSide)
		{
			//the whole border is at least three units thick.
			var scrollThickness = boxInfo.BorderWidths[(int)boxSide];
			if (scrollThickness < 3)
			{
				scrollThickness = 3;
			}

			//line surface thickness is about one third of the whole border.
			var lineThickness = (float)(scrollThickness * 0.35);

			// The clamped thickness is passed on, but the corner offsets inside each function read
			// the neighbouring sides' raw BorderWidths.
			var result = actions[boxSide](boxInfo, start, end, scrollThickness, lineThickness);

			//draw fill border.
			using (var brush = canvas.CreateSolidBrush(boxInfo.BorderColors[(int)boxSide]))
			{
				// Both bands use the same brush, and the gap between them is left unpainted.
				canvas.FillPolygon(brush, result.Item1);
				canvas.FillPolygon(brush, result.Item2);
			}
		}

		#region computation of points to draw(fill) the border

		/// <summary>
		/// Across the side's thickness, the outer band spans 0 to 0.35 of it and the inner band
		/// 0.65 to 1.0. For a thickness of 10, the outer band covers X + 0 to X + 3.5 and the inner
		/// band X + 6.5 to X + 10.
		/// </summary>
		private static Tuple<PointF[], PointF[]> Left(BoxStyle boxInfo, PointF start, PointF end, float scrollThickness, float lineThickness)
		{
			//external surface
			var surface0 = new PointF[4];
			//internal surface
			var surface1 = new PointF[4];

			//start point: left top
			surface0[0].X = start.X;
			surface0[0].Y = start.Y;

			surface0[1].X = start.X + lineThickness;
			// The inner corner of the outer band is moved down by 35 percent of the top width,
			// which gives the slanted join with the top border's outer band.
			surface0[1].Y = start.Y + (float)(boxInfo.BorderWidths[0] * 0.35);

			surface0[2].X = end.X + lineThickness;
			surface0[2].Y = end.Y - (float)(boxInfo.BorderWidths[2] * 0.35);

			//end point: left bottom
			surface0[3].X = end.X;
			surface0[3].Y = end.Y;

			// lineThickness plus bigAddition is 0.65 of the thickness, which is the inner band's
			// starting offset.
			var bigAddition = (float)(scrollThickness * 0.3);

			//first point of the internal surface.
			surface1[0].X = start.X + lineThickness + bigAddition;
			surface1[0].Y = start.Y + (float)(boxInfo.BorderWidths[0] * 0.65);

			surface1[1].X = start.X + scrollThickness;
			// The innermost corner sits the full top width down, where it meets the inner edge of
			// the top border.
			surface1[1].Y = start.Y + boxInfo.BorderWidths[0];

			surface1[2].X = end.X + scrollThickness;
			surface1[2].Y = end.Y - boxInfo.BorderWidths[2];

			surface1[3].X = end.X + lineThickness + bigAddition;
			surface1[3].Y = end.Y - (float)(boxInfo.BorderWidths[2] * 0.65);

			return new Tuple<PointF[], PointF[]>(surface0, surface1);
		}

		/// <summary>
		/// Mirrors Left, subtracting the same offsets from X because the inside of the box lies to
		/// the left of the right edge.
		/// </summary>
		private static Tuple<PointF[], PointF[]> Right(BoxStyle boxInfo, PointF start, PointF end, float scrollThickness, float lineThickness)
		{
			//external surface
			var surface0 = new PointF[4];
			//internal surface
			var surface1 = new PointF[4];

			//start point: right top
			surface0[0].X = start.X;
			surface0[0].Y = start.Y;

			surface0[1].X = start.X - lineThickness;
			surface0[1].Y = start.Y + (float)(boxInfo.BorderWidths[0] * 0.35);

			surface0[2].X = end.X - lineThickness;
			surface0[2].Y = end.Y - (float)(boxInfo.BorderWidths[2] * 0.35);

			//end point: right bottom
			surface0[3].X = end.X;
			surface0[3].Y = end.Y;

			var bigAddition = (float)(scrollThickness * 0.3);

			//first point of the internal surface.
			surface1[0].X = start.X - lineThickness - bigAddition;
			surface1[0].Y = start.Y + (float)(boxInfo.BorderWidths[0] * 0.65);

			surface1[1].X = start.X - scrollThickness;
			surface1[1].Y = start.Y + boxInfo.BorderWidths[0];

			surface1[2].X = end.X - scrollThickness;
			surface1[2].Y = end.Y - boxInfo.BorderWidths[2];

			surface1[3].X = end.X - lineThickness - bigAddition;
			surface1[3].Y = end.Y - (float)(boxInfo.BorderWidths[2] * 0.65);

			return new Tuple<PointF[], PointF[]>(surface0, surface1);
		}

		/// <summary>
		/// Uses the same banding as Left turned on its side. Offsets along Y come from the
		/// thickness, while the X offsets at the two ends come from the left width (index 3) and
		/// the right width (index 1) to form the corner slants.
		/// </summary>
		private static Tuple<PointF[], PointF[]> Top(BoxStyle boxInfo, PointF start, PointF end, float scrollThickness, float lineThickness)
		{
			//external surface
			var surface0 = new PointF[4];
			//internal surface
			var surface1 = new PointF[4];

			//start point: left top
			surface0[0].X = start.X;
			surface0[0].Y = start.Y;

			surface0[1].X = start.X + (float)(boxInfo.BorderWidths[3] * 0.35);
			surface0[1].Y = start.Y + lineThickness;

			surface0[2].X = end.X - (float)(boxInfo.BorderWidths[1] * 0.35);
			surface0[2].Y = end.Y + lineThickness;

			//end point: right top
			surface0[3].X = end.X;
			surface0[3].Y = end.Y;

			var bigAddition = (float)(scrollThickness * 0.3);

			//first point of the internal surface.
			surface1[0].X = start.X + (float)(boxInfo.BorderWidths[3] * 0.65);
			surface1[0].Y = start.Y + lineThickness + bigAddition;

			surface1[1].X = start.X + boxInfo.BorderWidths[3];
			surface1[1].Y = start.Y + scrollThickness;

			surface1[2].X = end.X - boxInfo.BorderWidths[1];
			surface1[2].Y = end.Y + scrollThickness;

			surface1[3].X = end.X - (float)(boxInfo.BorderWidths[1] * 0.65);
			surface1[3].Y = end.Y + lineThickness + bigAddition;

			return new Tuple<PointF[], PointF[]>(surface0, surface1);
		}

		/// <summary>
		/// Mirrors Top, subtracting the Y offsets because the inside of the box lies above the
		/// bottom edge.
		/// </summary>
		private static Tuple<PointF[], PointF[]> Bottom(BoxStyle boxInfo, PointF start, PointF end, float scrollThickness, float lineThickness)
		{
			//external surface
			var surface0 = new PointF[4];
			//internal surface
			var surface1 = new PointF[4];

			//start point: left bottom
			surface0[0].X = start.X;
			surface0[0].Y = start.Y;

			surface0[1].X = start.X + (float)(boxInfo.BorderWidths[3] * 0.35);
			surface0[1].Y = start.Y - lineThickness;

			surface0[2].X = end.X - (float)(boxInfo.BorderWidths[1] * 0.35);
			surface0[2].Y = end.Y - lineThickness;

			//end point: right bottom
			surface0[3].X = end.X;
			surface0[3].Y = end.Y;

			var bigAddition = (float)(scrollThickness * 0.3);

			//first point of the internal surface.
			surface1[0].X = start.X + (float)(boxInfo.BorderWidths[3] * 0.65);
			surface1[0].Y = start.Y - lineThickness - bigAddition;

			surface1[1].X = start.X + boxInfo.BorderWidths[3];
			surface1[1].Y = start.Y - scrollThickness;

			surface1[2].X = end.X - boxInfo.BorderWidths[1];
			surface1[2].Y = end.Y - scrollThickness;

			surface1[3].X = end.X - (float)(boxInfo.BorderWidths[1] * 0.65);
			surface1[3].Y = end.Y - lineThickness - bigAddition;

			return new Tuple<PointF[], PointF[]>(surface0, surface1);
		}
		#endregion
	}
}
