/*
 * Draws the four borders of a laid-out box onto a drawing canvas. A constructor decides which
 * sides to draw from the box's border widths and placement, and queues one delegate per side.
 * ProcessDrawBorders then either strokes a single rectangle or runs the queued delegates in order.
 * Each side delegate turns an edge of the back area into a start and an end point and hands them
 * to the shared renderer registered for that side's border style.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class BoxBorderRenderer
	{
		private readonly BoxStyle boxInfo;
		private readonly RectangleF backArea;
		private readonly IDrawingCanvas canvas;

		/// <summary>
		/// Shared by every instance and filled once by the static constructor. Each Draw method
		/// looks up its side's style here, so any style that reaches drawing must have an entry.
		/// </summary>
		private static readonly Dictionary<BorderStyle, IBorderRenderer> borderStyleDictionary =
			new Dictionary<BorderStyle, IBorderRenderer>();

		/// <summary>
		/// Side delegates queued by a constructor. The list stays empty when the box has no border
		/// colors, and ProcessDrawBorders then draws nothing.
		/// </summary>
		private readonly List<Action<RectangleF, BoxStyle, IDrawingCanvas>> customDrawing =
			new List<Action<RectangleF, BoxStyle, IDrawingCanvas>>();

		static BoxBorderRenderer()
		{
			borderStyleDictionary.Add(BorderStyle.Double, new DoubleBorderRenderer());
			borderStyleDictionary.Add(BorderStyle.Groove, new GrooveBorderRenderer());
			borderStyleDictionary.Add(BorderStyle.Ridge, new RidgeBorderRenderer());
			borderStyleDictionary.Add(BorderStyle.Inset, new InsetBorderRenderer());
			borderStyleDictionary.Add(BorderStyle.Outset, new OutsetBorderRenderer());
			borderStyleDictionary.Add(BorderStyle.Dashed, new DashedBorderRenderer());
			borderStyleDictionary.Add(BorderStyle.Dotted, new DottedBorderRenderer());
			borderStyleDictionary.Add(BorderStyle.Solid, new SolidBorderRenderer());
		}

		/// <summary>
		/// BorderWidths is read as top, right, bottom, left (indices 0 to 3), matching the Draw
		/// methods. A side is queued only when its width is positive, and setting handleTop or
		/// handleBottom to false suppresses that side whatever its width.
		/// </summary>
		public BoxBorderRenderer(BoxStyle boxInfo, RectangleF backArea, IDrawingCanvas canvas, bool handleTop = true,
			bool handleBottom = true)
		{
			this.boxInfo = boxInfo;
			this.backArea = backArea;
			this.canvas = canvas;

			if (this.boxInfo.HasNoBorderColors)
			{
				return;
			}

			if (boxInfo.BorderWidths[3] > 0)
				customDrawing.Add(DrawLeft);
			if (boxInfo.BorderWidths[0] > 0 && handleTop)
				customDrawing.Add(DrawTop);
			if (boxInfo.BorderWidths[1] > 0)
				customDrawing.Add(DrawRight);
			if (handleBottom && boxInfo.BorderWidths[2] > 0)
				customDrawing.Add(DrawBottom);
		}

		/// <summary>
		/// For an inline element split over several boxes, the opening side gets a border only on
		/// the first box and the closing side only on the last. In right-to-left text the left edge
		/// closes the element, so a middle box draws just its top and bottom.
		/// </summary>
		public BoxBorderRenderer(BoxStyle boxInfo, RectangleF backArea, IDrawingCanvas canvas, bool leftToRight, bool isFirstBoxOfInlineElement,
			bool isLastBoxOfInlineElement)
		{
			this.boxInfo = boxInfo;
			this.backArea = backArea;
			this.canvas = canvas;

			if (this.boxInfo.HasNoBorderColors)
				return;

			if (leftToRight && isFirstBoxOfInlineElement || !leftToRight && isLastBoxOfInlineElement)
			{
				if (boxInfo.BorderWidths[3] > 0)
					customDrawing.Add(DrawLeft);
			}

			if (leftToRight && isLastBoxOfInlineElement || !leftToRight && isFirstBoxOfInlineElement)
			{
				if (boxInfo.BorderWidths[1] > 0)
					customDrawing.Add(DrawRight);
			}

			if (boxInfo.BorderWidths[0] > 0)
				customDrawing.Add(DrawTop);

			if (boxInfo.BorderWidths[2] > 0)
				customDrawing.Add(DrawBottom);
		}

		public void ProcessDrawBorders()
		{
			// A count of four means every side was queued, and only then is the single-rectangle
			// shortcut tried.
			if (customDrawing.Count == 4)
			{
				if (boxInfo.BorderWidths.All(bw => bw == boxInfo.BorderWidths[0])
				&& boxInfo.BorderColors.All(bc => bc == boxInfo.BorderColors[0])
				&& boxInfo.BorderStyles.All(bs => bs == BorderStyle.Solid))
				{
					using (var pen = canvas.CreatePen(boxInfo.BorderColors[0], boxInfo.BorderWidths[0]))
					{
						RectangleF bounds = backArea;
						// The pen is centered on the rectangle's outline, so shrinking by half the
						// width keeps the stroke inside backArea. For example, width 2 on a 100 by
						// 50 area at the origin gives bounds (1, 1, 98, 48), and the stroke covers
						// 0 to 2 on each edge.
						bounds.Inflate(new SizeF(-boxInfo.BorderWidths[0] / 2, -boxInfo.BorderWidths[0] / 2));
						canvas.DrawRectangle(pen, bounds);
					}

					return;
				}
			}

			// Otherwise each side is drawn separately in the order it was queued, so mixed widths,
			// colors or styles render per side.
			foreach (var action in customDrawing)
			{
				action(backArea, boxInfo, canvas);
			}
		}

		private static void DrawTop(RectangleF backArea, BoxStyle boxInfo, IDrawingCanvas canvas)
		{
			var topLeft = new PointF() { X = backArea.Left, Y = backArea.Top };
			var topRight = new PointF() { X = backArea.Right, Y = topLeft.Y };

			borderStyleDictionary[boxInfo.BorderStyles[0]].DrawBorder(boxInfo, topLeft,
				topRight, canvas, BoxSide.Top);
		}

		private static void DrawBottom(RectangleF backArea, BoxStyle boxInfo, IDrawingCanvas canvas)
		{
			var bottomLeft = new PointF() { X = backArea.Left, Y = backArea.Bottom };
			var bottomRight = new PointF() { X = backArea.Right, Y = bottomLeft.Y };

			borderStyleDictionary[boxInfo.BorderStyles[2]].DrawBorder(boxInfo, bottomLeft,
				bottomRight, canvas, BoxSide.Bottom);
		}

		private static void DrawRight(RectangleF backArea, BoxStyle boxInfo, IDrawingCanvas canvas)
		{
			var topRight = new PointF() { X = backArea.Right, Y = backArea.Top };
			var bottomRight = new PointF() { X = topRight.X, Y = backArea.Bottom };

			borderStyleDictionary[boxInfo.BorderStyles[1]].DrawBorder(boxInfo, topRight,
				bottomRight, canvas, BoxSide.Right);
		}

		private static void DrawLeft(RectangleF backArea, BoxStyle boxInfo, IDrawingCanvas canvas)
		{
			var topLeft = new PointF() { X = backArea.Left, Y = backArea.Top };
			var bottomLeft = new PointF() { X = topLeft.X, Y = backArea.Bottom };

			borderStyleDictionary[boxInfo.BorderStyles[3]].DrawBorder(boxInfo, topLeft,
				bottomLeft, canvas, BoxSide.Left);
		}
	}
}
