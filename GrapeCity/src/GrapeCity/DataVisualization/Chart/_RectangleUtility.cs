/*
 * Static rectangle helpers: the bounding box of several rectangles, their common overlap, and
 * inflate or scale operations applied to the result of clone() rather than to the argument itself.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _RectangleUtility
	{
		public static IRectangle _unionOfRectangles(params IRectangle[] rectangles)
		{
			double x = 0.0;
			double y = 0.0;
			double right = 0.0;
			double bottom = 0.0;

			// An empty argument list throws AssertError. With a single rectangle the loop is
			// skipped and that rectangle's bounds are returned.
			if (rectangles.Length == 0)
			{
				throw new AssertError(ErrorCode.UnexpectedEmptyArray, System.Array.Empty<object>());
			}
			else
			{
				x = rectangles[0].left;
				y = rectangles[0].top;
				right = rectangles[0].right;
				bottom = rectangles[0].bottom;

				for (var i = 1; i < rectangles.Length; i++)
				{
					var rc = rectangles[i];

					x = TypeScript.Math.Min(x, rc.left);
					y = TypeScript.Math.Min(y, rc.top);
					right = TypeScript.Math.Max(right, rc.right);
					bottom = TypeScript.Math.Max(bottom, rc.bottom);
				}
			}

			// Example: (0,0,10,10) and (5,5,10,10) give left 0, top 0, right 15 and bottom 15, so
			// the result is Rect(0,0,15,15).
			return new Rect(x, y, right - x, bottom - y);
		}

		public static IRectangle _intersectionOfRectangle(params IRectangle[] rectangles)
		{
			double x = 0.0;
			double y = 0.0;
			double right = 0.0;
			double bottom = 0.0;

			if (rectangles.Length == 0)
			{
				throw new AssertError(ErrorCode.UnexpectedEmptyArray, System.Array.Empty<object>());
			}
			else
			{
				x = rectangles[0].left;
				y = rectangles[0].top;
				right = rectangles[0].right;
				bottom = rectangles[0].bottom;

				for (var i = 1; i < rectangles.Length; i++)
				{
					var rc = rectangles[i];

					x = TypeScript.Math.Max(x, rc.left);
					y = TypeScript.Math.Max(y, rc.top);
					right = TypeScript.Math.Min(right, rc.right);
					bottom = TypeScript.Math.Min(bottom, rc.bottom);
				}
				
				// Disjoint inputs leave right below x or bottom below y, and these return an empty
				// rectangle at the origin instead of a negative size. Touching edges give zero
				// width or height but keep their position.
				if (right >= x && bottom >= y)
				{
					return new Rect(x, y, right - x, bottom - y);
				}
				else
				{
					return new Rect(0, 0, 0, 0);
				}
			}
		}

		public static IRectangle _inflateRectangle(IRectangle rectangle, double dx, double dy)
		{
			rectangle = rectangle.clone();
			rectangle.inflate(dx, dy);
			return rectangle;
		}

		public static IRectangle _scaleRectangle(IRectangle rectangle, double scale)
		{
			rectangle = rectangle.clone();

			// A scale of zero or less returns the clone unchanged. Otherwise the size is scaled
			// about the center, so width 10 at left 0 with scale 2 becomes width 20 at left -5.
			if (scale > 0)
			{
				var width = rectangle.width * scale;
				var height = rectangle.height * scale;
				rectangle.left -= (width - rectangle.width) / 2;
				rectangle.top -= (height - rectangle.height) / 2;
				rectangle.width = width;
				rectangle.height = height;
			}

			return rectangle;
		}
	}
}
