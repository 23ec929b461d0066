/*
 * Draws each side of a box border as a filled quadrilateral. Its inner edge is moved inward by the
 * side's own width and shortened by the widths of the neighbouring sides, so adjacent sides meet
 * on a diagonal. A static table, filled once in the type constructor, maps each BoxSide to the
 * builder for its polygon. DrawBorder reads the side's width and color, fetches the polygon and
 * fills it. Subclasses reuse the table and override only the coloring.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class BorderPainter2 : IBorderRenderer
	{
		/// <summary>
		/// Shared with subclasses; looking up a side that is not in the table throws
		/// KeyNotFoundException.
		/// </summary>
		protected static readonly Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, PointF[]>> actions;

		static BorderPainter2()
		{
			actions = new Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, PointF[]>>();
			actions.Add(BoxSide.Left, BuildLeftPolygon);
			actions.Add(BoxSide.Right, BuildRightPolygon);
			actions.Add(BoxSide.Top, BuildTopPolygon);
			actions.Add(BoxSide.Bottom, BuildBottomPolygon);
		}

		public virtual void DrawBorder(BoxStyle boxInfo, PointF start, PointF end, IDrawingCanvas canvas, BoxSide boxSide)
		{
			float width = boxInfo.BorderWidths[(int)boxSide];
			Color color = boxInfo.BorderColors[(int)boxSide];
			PointF[] item = actions[boxSide](boxInfo, start, end, width);
			using BrushEx brush = canvas.CreateSolidBrush(color);
			canvas.FillPolygon(brush, item);
		}

		/// <summary>
		/// Vertices run outer start, inner start, inner end, outer end. For example, start (0,0),
		/// end (0,100), width 4, BorderWidths[0]=2 and BorderWidths[2]=3 give
		/// (0,0),(4,2),(4,97),(0,100).
		/// </summary>
		protected static PointF[] BuildLeftPolygon(BoxStyle style, PointF start, PointF end, float width)
		{
			PointF[] array = new PointF[4];
			array[0].X = start.X;
			array[0].Y = start.Y;
			array[1].X = start.X + width;
			array[1].Y = start.Y + style.BorderWidths[0];
			array[2].X = end.X + width;
			array[2].Y = end.Y - style.BorderWidths[2];
			array[3].X = end.X;
			array[3].Y = end.Y;
			return array;
		}

		/// <summary>
		/// Same shape as the left polygon, but the inner edge lies width units toward smaller X.
		/// </summary>
		protected static PointF[] BuildRightPolygon(BoxStyle style, PointF start, PointF end, float width)
		{
			PointF[] array = new PointF[4];
			array[0].X = start.X;
			array[0].Y = start.Y;
			array[1].X = start.X - width;
			array[1].Y = start.Y + style.BorderWidths[0];
			array[2].X = end.X - width;
			array[2].Y = end.Y - style.BorderWidths[2];
			array[3].X = end.X;
			array[3].Y = end.Y;
			return array;
		}

		/// <summary>
		/// The inner edge lies width units toward larger Y and is shortened by BorderWidths[3] at
		/// the start and BorderWidths[1] at the end.
		/// </summary>
		protected static PointF[] BuildTopPolygon(BoxStyle style, PointF start, PointF end, float width)
		{
			PointF[] array = new PointF[4];
			array[0].X = start.X;
			array[0].Y = start.Y;
			array[1].X = start.X + style.BorderWidths[3];
			array[1].Y = start.Y + width;
			array[2].X = end.X - style.BorderWidths[1];
			array[2].Y = end.Y + width;
			array[3].X = end.X;
			array[3].Y = end.Y;
			return array;
		}

		/// <summary>
		/// Mirror of the top polygon, with the inner edge width units toward smaller Y.
		/// </summary>
		protected static PointF[] BuildBottomPolygon(BoxStyle style, PointF start, PointF end, float width)
		{
			PointF[] array = new PointF[4];
			array[0].X = start.X;
			array[0].Y = start.Y;
			array[1].X = start.X + style.BorderWidths[3];
			array[1].Y = start.Y - width;
			array[2].X = end.X - style.BorderWidths[1];
			array[2].Y = end.Y - width;
			array[3].X = end.X;
			array[3].Y = end.Y;
			return array;
		}
	}
}
