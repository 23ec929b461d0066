/*
 * Draws double strokes for lines, ellipses and rounded rectangles by cutting the pen to a third of
 * its width and drawing two thin outlines. Each method saves the pen width first and restores it
 * last, but leaves the pen style set to solid.
 */
using System;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
	public static class PageDoubleLineExtensions
	{
		public static void DrawDoubleLine(this DrawCanvas canvas, float x1, float y1, float x2, float y2)
		{

			var penWidth = canvas.PenWidth;
			canvas.PenWidth = (short)(canvas.PenWidth / 3);
			canvas.PenStyle = PenStyles.Solid;
			float offsetX = 0;
			float offsetY = 0;
			// The gap comes from the saved full width, e.g. 432 / 144 / 3 = 1, so the strokes sit
			// at ±1 from the path.
			float offset = penWidth / 144f / 3f;
			float xd = x2 - x1;
			float yd = y2 - y1;
			if (yd == 0)
			{
				offsetY = offset;
			}
			else if (xd == 0)
			{
				offsetX = offset;
			}
			else
			{
				// Scaling (yd, xd) by offset / length gives a perpendicular shift of that size.
				// For (0,0)→(3,4) with offset 1, the shifts are 0.8 and 0.6.
				float ld = (float) Math.Sqrt(xd * xd + yd * yd);
				offsetX = offset * yd / ld;
				offsetY = offset * xd / ld;
			}

			canvas.DrawLine(x1 + offsetX, y1 - offsetY, x2 + offsetX, y2 - offsetY);
			canvas.DrawLine(x1 - offsetX, y1 + offsetY, x2 - offsetX, y2 + offsetY);

			canvas.PenWidth = penWidth;
		}

		public static void DrawEllipseDoubleLine(this DrawCanvas canvas, float left, float top, float width, float height)
		{
			var penWidth = canvas.PenWidth;
			canvas.PenWidth = (short)(canvas.PenWidth / 3);
			canvas.PenStyle = PenStyles.Solid;
			float offset = penWidth / 144f / 3f;
			var rect = new System.Drawing.RectangleF(left, top, width, height);

			canvas.DrawEllipse(rect.Left, rect.Top, rect.Width, rect.Height);
			// A negative Inflate shrinks each side by 2*offset, so the inner outline is 4*offset
			// narrower and shorter.
			rect.Inflate(-offset * 2, -offset * 2);
			canvas.DrawEllipse(rect.Left, rect.Top, rect.Width, rect.Height);
			canvas.PenWidth = penWidth;

		}

		public static void DrawRoundRectDoubleLine(this DrawCanvas canvas, float left, float top, float width, float height,
			float topLeftEdge, float topRightEdge, float bottomLeftEdge, float bottomRightEdge, float precision)
		{
			var penWidth = canvas.PenWidth;
			canvas.PenWidth = (short)(canvas.PenWidth / 3);
			canvas.PenStyle = PenStyles.Solid;
			float offset = penWidth / 144f / 3f;
			var rect = new System.Drawing.RectangleF(left, top, width, height);

			canvas.DrawRoundRect(rect.Left, rect.Top, rect.Width, rect.Height, topLeftEdge, topRightEdge, bottomLeftEdge, bottomRightEdge, precision);
			rect.Inflate(-offset * 2, -offset * 2);
            canvas.DrawRoundRect(rect.Left, rect.Top, rect.Width, rect.Height, 
                ToInternalEdge(topLeftEdge, offset), 
                ToInternalEdge(topRightEdge, offset), 
                ToInternalEdge(bottomLeftEdge, offset), 
                ToInternalEdge(bottomRightEdge, offset),
                precision);
            canvas.PenWidth = penWidth;
		}

        /// <summary>
        /// Shrinks the corner radius by 4*offset but keeps at least offset/2. With offset 1, an
        /// edge of 5 gives 1 and an edge of 2 gives 0.5.
        /// </summary>
        private static float ToInternalEdge(float outEdge, float lineThink) => Math.Max(outEdge - (lineThink * 4), (lineThink / 2));
	}
}
