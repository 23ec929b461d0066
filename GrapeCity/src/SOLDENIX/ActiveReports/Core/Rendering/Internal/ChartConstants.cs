/*
 * Holds the fixed sizes, ratios, colors and default lengths used when laying out and drawing
 * charts. Many float constants are in twips and derived from TWIPSPERPOINT. For example,
 * PLOTAREA_MARGIN is 12 × 20 = 240 twips, or 12 points. Values of type Length or Color are static
 * readonly objects created when the type initializes and shared by every caller. The class is
 * abstract and has only static members, so it is never instantiated.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Constant values used in Chart.
    /// </summary>
	abstract internal class ChartConstants
    {
        /// <summary>
        /// Twenty twips make one point. The twip-based constants below multiply this value to
        /// express sizes in points.
        /// </summary>
        public const float TWIPSPERPOINT = 20F;

        /// <summary>
        /// 2 × 20 = 40 twips, or 2 points. The minimal selection height below uses the same figure.
        /// </summary>
        public const float MINIMAL_SELECTION_WIDTH = TWIPSPERPOINT * 2;

        public const float MINIMAL_SELECTION_HEIGHT = TWIPSPERPOINT * 2;

        /// <summary>
        /// Static readonly rather than const, because a Length is an object built from a string at
        /// type initialization.
        /// </summary>
        public static readonly Length CHART_LINE_DEFAULTWEIGHT = new Length("3pt");

        public const int NTICK_DEFAULT = 8;

        public static readonly String AXIS_ENDCAP_ARROW = "Arrow";

        public static readonly String AXIS_ENDCAP_NONE = "None";

        public const float AXIS_ARROW_LEN_FACTOR = 1.5F;

        /// <summary>
        /// 2 × 20 = 40 twips, the same 2-point size as the minimal selection width.
        /// </summary>
        public const float AXIS_ARROW_MIN_WEIGHT = TWIPSPERPOINT * 2;

        public const float AXIS_ARROW_WEIGHT_RATIO = 3F;

        public const float AXIS_ARROW_TAIL_WIDTH_RATIO = 0.4f;

        public static readonly Length CMAJOR_TICK_LENGTH = new Length("3pt");

        public static readonly Length CMINOR_TICK_LENGTH = new Length("2pt");

        /// <summary>
        /// 20 / 2 = 10 twips, which is half a point, converted with points as the unit.
        /// </summary>
        public static readonly Length CLINE_WEIGHT = Length.FromTwips(TWIPSPERPOINT / 2, Length.Unit.Points); // WeightOf Axis and Cateogry lines

        public const float DEFAULT_AXIS_SCROLL_SIZE = 200F;

        public const float AXIS_AUTO_MINMAX_MARGIN = 0.05F;

        /// <summary>
        /// 5 × 20 = 100 twips, or 5 points. LEGEND_GAPS has the same value.
        /// </summary>
        public const float AXIS_TITLE_GAPS = TWIPSPERPOINT * 5;

        /// <summary>
        /// 3 × 20 = 60 twips, or 3 points.
        /// </summary>
        public const float AXIS_DEFAULT_ARROW_WEIGHT = TWIPSPERPOINT * 3;

        /// <summary>
        /// This value is for making an axis tick doesn't exceed the boundary of axis.
        /// </summary>
        public const float AXIS_MARGIN = 0.99F;

        public static readonly Length CDEF_LEGENDMARGIN = new Length("20pt");

        public static readonly Length CDEF_MARKER_SIZE = new Length("4pt");

        public static readonly Length CLINE3D_WEIGHT = new Length("3pt");

        public const float LEGEND_MARKER_HEIGHT_FACTOR = 1;

        public const float LEGEND_MARKER_WIDTH_FACTOR = 1.2f;

        public const float LEGEND_GAPS = TWIPSPERPOINT * 5;

        public const int LEGEND_MARKER_COUNT = 1; // Specifies Text Line Count to place marker.

        public const float LEGEND_MARKER_SIZE_FACTOR = 0.45f;

        public const float LEGEND_CANDLE_MARKER_HEIGHT_FACTOR = 2;

        public const float LEGEND_BUBBLE_MARKER_SIZE_FACTOR = 1.5f;

        public const float LEGEND_SIDE_ELASTICITY = 50F;

        public const float PLOTAREA_MARGIN = TWIPSPERPOINT * 12;

        public const float PLOTAREA_SPACING_RATIO = 0.02f;

        public const float CHARTAREA_SPACING_RATIO = 0.032f;

        public static readonly Color CPALETTE_FORECOLOR = Color.DimGray;

        public static readonly Color CPALETTE_BACKCOLOR = Color.LightGray;

        /// <summary>
        /// 4 × 20 = 80 twips, or 4 points.
        /// </summary>
        public const float CHART_BARS_BORDER_SENSITIVITY = TWIPSPERPOINT * 4;

        public const float CHART_FIN_WIDTH_RATIO = 0.4f;

        public const float CHART_DEF_POINT_WIDTH = 0.55f;

        public const float CHART_MAX_POINT_WIDTH = 20f;

        public const float CHART_DEF_3LINEBREAK_POINT_WIDTH = 0.9f;

        public static readonly Length CMAX_WALL_THICKNESS = new Length("15pt");

        public const float LAYERS_Z_MARGIN_FACTOR = 0.1f;

        public const float DOUGHNUT_EXPLODE_FACTOR = 0.2f;

        public const float DOUGHNUT_HOLESIZE_FACTOR = 0.4f;

        public const float DOUGHNUT_OUTSIDE_LABEL_OFFSET = 0.2f;

        public const float DOUGHNUT_OUTSIDE_LABEL_TICKLEN = 0.15f;

        public const float DOUGHNUT_MARGIN_RATIO = 0.03f;

        public const float MIN_BUBBLE_SIZE = 100f;

        public const float MAX_BUBBLE_SIZE_FACTOR = 0.25f;

        public const float PLOTAREA_DEPTH_FACTOR = 0.25f;

        public const float PERSPECTIVE_RATIO = 2f;

        public const int CMINOR_TICK_SPACING = 5;

    }
} // SOLDENIX.ActiveReports.Core.Rendering.Internal
