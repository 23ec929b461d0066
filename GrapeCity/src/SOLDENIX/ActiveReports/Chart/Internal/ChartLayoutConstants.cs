/*
 * Holds float, double and int layout constants grouped under axis arrow, legend, bar, bubble,
 * doughnut and funnel names; all are compile-time values that callers read through the type name.
 * The class is sealed and its constructor private, so it cannot be instantiated or subclassed, and
 * the constants differ only in internal or public access, which decides whether code outside the
 * assembly can see them.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class ChartLayoutConstants
    {
         internal const float AXIS_ARROW_LEN_FACTOR = 1.5f;
        internal const float AXIS_ARROW_MIN_WEIGHT = 2.0f;
        internal const float AXIS_ARROW_WEIGHT_RATIO = 3.0f;
        internal const float AXIS_ARROW_TAIL_WIDTH_RATIO = 0.4f;
        internal const int DEFAULT_AXIS_SCROLL_SIZE = 10;

         internal const float LEGEND_VERT_GAP_FACTOR = 1.4f;
        internal const float LEGEND_MARKER_HEIGHT_FACTOR = 0.6f;
        internal const float LEGEND_MARKER_WIDTH_FACTOR = 1.2f;
        internal const int LEGEND_GAPS = 5;
        internal const int LEGEND_MARKER_COUNT = 1;
        internal const float LEGEND_MARKER_SIZE_FACTOR = 0.45f;
        internal const float LEGEND_CANDLE_MARKER_HEIGHT_FACTOR = 1.5f;
        internal const float LEGEND_BUBBLE_MARKER_SIZE_FACTOR = 1.5f;
        internal const float LEGEND_SIDE_ELASTICITY = 50;
        public const float CHART_DEF_3LINEBREAK_POINT_WIDTH = 0.9f;

         internal const float CHART_BARS_BORDER_SENSITIVITY = 4f;
        public const double MIN_BUBBLE_SIZE = 1.0;

         public const float DOUGNNUT_OUTSIDE_LABEL_OFFSET = 0.2f;
        public const float DOUGHNUT_OUTSIDE_LABEL_TICKLEN = 0.15f;
        public const float DOUGHNUT_MARGIN_RATIO = 0.03f;
        public const float FUNNEL_TICKLEN_GAP = 3f;

        private ChartLayoutConstants()
        {
        }
    }
}
