/*
 * Paints each side of a box border in two tones by splitting the mitred strip along the middle of
 * its width into an outer polygon and an inner polygon. The type constructor fills a static table
 * of per-side builders that return both polygons as a tuple. DrawBorder looks up the builder for
 * the side and fills Item1, then Item2, each with its own color. Left and top sides get the
 * darkened tone on the outer half and the base color on the inner half, while right and bottom
 * sides get the reverse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DualToneBorderPainter : IBorderRenderer
	{
		/// <summary>
		/// Each builder returns the outer half as Item1 and the inner half as Item2;
		/// DualTonePenBorderPainter reuses this table.
		/// </summary>
		protected static readonly Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, Tuple<PointF[], PointF[]>>> actions;

		static DualToneBorderPainter()
		{
			actions = new Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, Tuple<PointF[], PointF[]>>>();
			actions.Add(BoxSide.Left, BuildLeftBorderPolygons);
			actions.Add(BoxSide.Right, BuildRightBorderPolygons);
			actions.Add(BoxSide.Top, BuildTopBorderPolygons);
			actions.Add(BoxSide.Bottom, BuildBottomBorderPolygons);
		}

		public virtual void DrawBorder(BoxStyle boxInfo, PointF start, PointF end, IDrawingCanvas canvas, BoxSide boxSide)
		{
			float width = boxInfo.BorderWidths[(int)boxSide];
			Color color = boxInfo.BorderColors[(int)boxSide];
			// If any side's color differs from this side's, every side is drawn in gray and its
			// darker shade instead of its own color.
			color = boxInfo.BorderColors.All((Color c) => c.Equals(color)) ? color : Color.Gray;
			using PenEx pen = canvas.CreatePen(color);
			Color shade = BorderPainter.Darken(0.45, color);
			pen.Color = ((boxSide == BoxSide.Left || boxSide == BoxSide.Top) ? shade : color);
			Tuple<PointF[], PointF[]> tuple = actions[boxSide](boxInfo, start, end, width);
			using (BrushEx firstBrush = canvas.CreateSolidBrush(pen.Color))
			{
				canvas.FillPolygon(firstBrush, tuple.Item1);
			}
			pen.Color = ((boxSide == BoxSide.Left || boxSide == BoxSide.Top) ? color : shade);
			using BrushEx secondBrush = canvas.CreateSolidBrush(pen.Color);
			canvas.FillPolygon(secondBrush, tuple.Item2);
		}

		/// <summary>
		/// Splits at width/2 on X. For example, start (0,0), end (0,100), width 4 and
		/// BorderWidths[0] and [2] both 2 give outer (0,0),(2,0),(2,99),(0,100) and inner
		/// (2,1),(4,1),(4,98),(2,99). The inner half is trimmed by half of, then all of, the
		/// neighbouring widths.
		/// </summary>
		protected static Tuple<PointF[], PointF[]> BuildLeftBorderPolygons(BoxStyle style, PointF start, PointF end, float width)
		{
			PointF[] array = new PointF[4];
			PointF[] array2 = new PointF[4];
			array[0].X = start.X;
			array[0].Y = start.Y;
			array[1].X = start.X + width / 2f;
			array[1].Y = start.Y;
			array[2].X = end.X + width / 2f;
			array[2].Y = end.Y - style.BorderWidths[2] / 2f;
			array[3].X = end.X;
			array[3].Y = end.Y;
			array2[0].X = start.X + width / 2f;
			array2[0].Y = start.Y + style.BorderWidths[0] / 2f;
			array2[1].X = start.X + width;
			array2[1].Y = array2[0].Y;
			array2[2].X = end.X + width;
			array2[2].Y = end.Y - style.BorderWidths[2];
			array2[3].X = end.X + width / 2f;
			array2[3].Y = end.Y - style.BorderWidths[2] / 2f;
			return new Tuple<PointF[], PointF[]>(array, array2);
		}

		/// <summary>
		/// Mirror of the left builder toward smaller X, with the halfway line at start.X - width/2
		/// and end.X - width/2.
		/// </summary>
		protected static Tuple<PointF[], PointF[]> BuildRightBorderPolygons(BoxStyle style, PointF start, PointF end, float width)
		{
			PointF[] array = new PointF[4];
			PointF[] array2 = new PointF[4];
			array[0].X = start.X;
			array[0].Y = start.Y;
			array[1].X = start.X - width / 2f;
			array[1].Y = start.Y + style.BorderWidths[0] / 2f;
			array[2].X = end.X - width / 2f;
			array[2].Y = end.Y;
			array[3].X = end.X;
			array[3].Y = end.Y;
			array2[0].X = start.X - width / 2f;
			array2[0].Y = start.Y + style.BorderWidths[0] / 2f;
			array2[1].X = start.X - width;
			array2[1].Y = start.Y + style.BorderWidths[0];
			array2[2].X = end.X - width;
			array2[2].Y = end.Y - style.BorderWidths[2] / 2f;
			array2[3].X = end.X - width / 2f;
			array2[3].Y = end.Y - style.BorderWidths[2] / 2f;
			return new Tuple<PointF[], PointF[]>(array, array2);
		}

		/// <summary>
		/// Splits at width/2 on Y; the inner half is trimmed by half of BorderWidths[3] at the
		/// start and by up to all of BorderWidths[1] at the end.
		/// </summary>
		protected static Tuple<PointF[], PointF[]> BuildTopBorderPolygons(BoxStyle style, PointF start, PointF end, float width)
		{
			PointF[] array = new PointF[4];
			PointF[] array2 = new PointF[4];
			array[0].X = start.X;
			array[0].Y = start.Y;
			array[1].X = start.X;
			array[1].Y = start.Y + width / 2f;
			array[2].X = end.X - style.BorderWidths[1] / 2f;
			array[2].Y = end.Y + width / 2f;
			array[3].X = end.X;
			array[3].Y = end.Y;
			array2[0].X = start.X + style.BorderWidths[3] / 2f;
			array2[0].Y = start.Y + width / 2f;
			array2[1].X = start.X + style.BorderWidths[3] / 2f;
			array2[1].Y = start.Y + width;
			array2[2].X = end.X - style.BorderWidths[1];
			array2[2].Y = end.Y + width;
			array2[3].X = end.X - style.BorderWidths[1] / 2f;
			array2[3].Y = end.Y + width / 2f;
			return new Tuple<PointF[], PointF[]>(array, array2);
		}

		/// <summary>
		/// Mirror of the top builder toward smaller Y, trimming the inner half by up to
		/// BorderWidths[3] at the start and by half of BorderWidths[1] at the end.
		/// </summary>
		protected static Tuple<PointF[], PointF[]> BuildBottomBorderPolygons(BoxStyle style, PointF start, PointF end, float width)
		{
			PointF[] array = new PointF[4];
			PointF[] array2 = new PointF[4];
			array[0].X = start.X;
			array[0].Y = start.Y;
			array[1].X = start.X + style.BorderWidths[3] / 2f;
			array[1].Y = start.Y - width / 2f;
			array[2].X = end.X;
			array[2].Y = end.Y - width / 2f;
			array[3].X = end.X;
			array[3].Y = end.Y;
			array2[0].X = start.X + style.BorderWidths[3] / 2f;
			array2[0].Y = start.Y - width / 2f;
			array2[1].X = start.X + style.BorderWidths[3];
			array2[1].Y = start.Y - width;
			array2[2].X = end.X - style.BorderWidths[1] / 2f;
			array2[2].Y = end.Y - width;
			array2[3].X = end.X - style.BorderWidths[1] / 2f;
			array2[3].Y = end.Y - width / 2f;
			return new Tuple<PointF[], PointF[]>(array, array2);
		}
	}
}
