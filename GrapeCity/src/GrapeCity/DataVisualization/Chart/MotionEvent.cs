/*
 * Models a pointer or touch event as an action code plus an x,y position, and can test whether
 * that position falls inside a rectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class MotionEvent
    {
        /// <summary>
        /// Action codes are plain doubles, and the constructor accepts any double, not only these
        /// values.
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

        private double _action;
        /// <summary>
        /// The action is read-only after construction, while x and y can still be reassigned.
        /// </summary>
        public double action
        {
            get => _action;
        }

        private double _x = 0;
        public double x
        {
            get => _x;
            set => _x = value;
        }

        private double _y = 0;
        public double y
        {
            get => _y;
            set => _y = value;
        }

        /// <summary>
        /// Omitted coordinates default to 0, so new MotionEvent(MotionEvent.ACTION_CLICK) sits at
        /// (0, 0).
        /// </summary>
        public MotionEvent(double action, double x = 0, double y = 0)
        {
            _x = x;
            _y = y;

            _action = action;
        }

        public bool contains(IRectangle rectangle)
        {
            // A null rectangle gives false instead of throwing; otherwise a Point is built from
            // the current x and y, and the test is left to the rectangle.
            return rectangle != null && rectangle.contains(new Point(x, y));
        }
    }
}
