/*
 * Pairs an action code with a pointer position and tests whether that position falls inside a
 * rectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class MotionEvent
	{
		/// <summary>
		/// Action codes are plain doubles, and the constructor accepts any value, so action is not
		/// limited to these codes.
		/// </summary>
		public static double ACTION_DOWN = 0;
		public static double ACTION_UP = 1;
		public static double ACTION_MOVE = 2;
		public static double ACTION_CANCEL = 3;
		public static double ACTION_OUTSIDE = 4;
		public static double ACTION_MOUSE_DOWN = 5;
		public static double ACTION_MOUSE_MOVE = 6;
		public static double ACTION_MOUSE_UP = 7;
		public static double ACTION_MOUSE_OVER = 8;
		public static double ACTION_MOUSE_OUT = 9;
		public static double ACTION_CLICK = 10;
		public static double ACTION_MOUSE_ENTER = 11;
		public static double ACTION_MOUSE_LEAVE = 12;
		public static double ACTION_WHEEL = 13;

		public double action { get; }
		public double x { get; set; }
		public double y { get; set; }

		public MotionEvent(double action, double x = 0, double y = 0)
		{
			this.x = x;
			this.y = y;
			this.action = action;
		}

		/// <summary>
		/// A null rectangle gives false; otherwise x and y become a Point, and the rectangle's own
		/// contains test decides the result.
		/// </summary>
		public bool contains(IRectangle rectangle)
		{
			if (rectangle != null)
			{
				return rectangle.contains(new Point(x, y));
			}

			return false;
		}
	}
}
