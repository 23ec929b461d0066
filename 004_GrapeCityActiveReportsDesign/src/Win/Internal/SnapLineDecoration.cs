/*
 * Draws one snap line between two fixed points and reports the screen region it covers.
 * UpdateScreenArea adds the line's bounding box to the invalid area, and PaintImpl draws the line
 * with a pen chosen by its type.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The general purpose implementation of the <see cref="IDecorationItem"/> interface.
	/// </summary>
	internal sealed class SnapLineDecoration : IDecorationItem
	{
		private readonly Point _start;
		private readonly Point _end;
		private readonly SnapLineType _type;
		private readonly Color _bgColor;

		public SnapLineDecoration(SnapLineType type, Point start, Point end, Color bgColor)
		{
			_type = type;
			_start = start;
			_end = end;
			_bgColor = bgColor;
		}

		/// <summary>
        /// The method updates screen area dependeds of current diagonal
		/// </summary>
		/// <param name="path">A graphics path</param>
		public void UpdateScreenArea(IInvalidAreaContainer path)
		{
			Point topLeft = _start;
			//Distance between anchors:
			int xDist = _start.X - _end.X;
			int yDist = _start.Y - _end.Y;
			//define location depends of quadrant
			if (xDist > 0)
			{
				// A positive distance means start lies right of end, so shifting left puts topLeft
				// at end.X; for example, start.X 50 and end.X 20 give topLeft.X 20 and width 30.
				topLeft.X -= xDist;
            }
			if (yDist > 0)
			{
				topLeft.Y -= yDist;
			}
			Rectangle invalidScreenRect = new Rectangle(topLeft, new Size(Math.Abs(xDist), Math.Abs(yDist)));
			invalidScreenRect.Inflate(1, 1);
			path.AddRectangle(invalidScreenRect);
		}
		public override string ToString()
		{
			return $"[start:{_start} end:{_end}]";
		}

		public void PaintImpl(Graphics graphics)
		{
			using (var pen = CreateSnapLinePen(_type, _bgColor))
			{
				graphics.DrawLine(pen, _start, _end);
			}
		}

		private static Pen CreateSnapLinePen(SnapLineType type, Color bgColor)
		{
			// Control snap lines get a 2-pixel pen in the decoration colour. Other types get a
			// 1-pixel pen whose colour depends on the background.
			if (type == SnapLineType.Control)
			{
				return new Pen(DesignPens.DecorationColor, 2);
			}

			return new Pen(DesignPens.GetBoundsSnapLineColor(bgColor));
		}
	}
}
