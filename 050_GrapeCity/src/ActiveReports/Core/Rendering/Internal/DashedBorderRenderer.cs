/*
 * Draws one side of a box border as a dashed line in the side's width and color. The line is
 * shifted into the box by a per-side function looked up in a static table, which the dotted
 * renderer reuses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DashedBorderRenderer : IBorderRenderer
	{
		#region Static
		/// <summary>
		/// Keyed by BoxSide. Each function takes the edge's start and end points plus the line
		/// width and returns the shifted pair.
		/// </summary>
		protected static readonly Dictionary<BoxSide, Func<PointF, PointF, float, Tuple<PointF, PointF>>> actions;
		//the point shifts below move each border line inward by half of its width,
		//so that the line is drawn inside the box instead of being centered on its edge.

		static DashedBorderRenderer()
		{
			actions = new Dictionary<BoxSide, Func<PointF, PointF, float, Tuple<PointF, PointF>>>();
			actions.Add(BoxSide.Left, MoveLeftLine);
			actions.Add(BoxSide.Right, MoveRightLine);
			actions.Add(BoxSide.Top, MoveTopLine);
			actions.Add(BoxSide.Bottom, MoveBottomLine);
		}
		#endregion

		public virtual void DrawBorder(BoxStyle boxInfo, PointF start, PointF end, IDrawingCanvas canvas, BoxSide boxSide)
		{
			// Width and color are read at (int)boxSide, so the BoxSide values must line up with
			// the indices of BorderWidths and BorderColors.
			var lineWidth = boxInfo.BorderWidths[(int)boxSide];
			var lineColor = boxInfo.BorderColors[(int)boxSide];
			using (var pen = canvas.CreatePen(lineColor))
			{
				pen.DashStyle = PenStyleEx.Dash;
				pen.Width = lineWidth;
				var result = actions[boxSide](start, end, lineWidth);
				canvas.DrawLine(pen, result.Item1, result.Item2);
			}
		}

		#region Compute points to draw

		protected static Tuple<PointF, PointF> MoveLeftLine(PointF start, PointF end, float lineWidth)
		{
			start.X = start.X + lineWidth / 2;
			// Copying the shifted X to the end point keeps the line vertical. For a left edge at X
			// = 10 with width 4, both points move to X = 12, so the 4-unit pen covers 10 to 14.
			end.X = start.X;
			return new Tuple<PointF, PointF>(start, end);
		}

		protected static Tuple<PointF, PointF> MoveRightLine(PointF start, PointF end, float lineWidth)
		{
			// Right and bottom edges shift the other way, toward smaller X or Y, because the
			// inside of the box lies there.
			start.X = start.X - lineWidth / 2;
			end.X = start.X;
			return new Tuple<PointF, PointF>(start, end);
		}

		protected static Tuple<PointF, PointF> MoveTopLine(PointF start, PointF end, float lineWidth)
		{
			start.Y = start.Y + lineWidth / 2;
			end.Y = start.Y;
			return new Tuple<PointF, PointF>(start, end);
		}

		protected static Tuple<PointF, PointF> MoveBottomLine(PointF start, PointF end, float lineWidth)
		{
			start.Y = start.Y - lineWidth / 2;
			end.Y = start.Y;
			return new Tuple<PointF, PointF>(start, end);
		}
		#endregion
	}
}
