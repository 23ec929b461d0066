using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Used for chart rendering
    /// </summary>
    internal abstract class ChartStyleDefaults
    {
        /// <summary>
        /// Default twips per point Factor
        /// </summary>
        public const float TWIPSPERPOINT = 20.0F;

        /// <summary>
        /// Minimal width of the selection
        /// </summary>
        public const float MINIMAL_SELECTION_WIDTH = 40.0F;

        /// <summary>
        /// Minimal Height of the selection
        /// </summary>
        public const float MINIMAL_SELECTION_HEIGHT = 40.0F;

        /// <summary>
        /// The default number of ticks
        /// </summary>
        public const int NTICK_DEFAULT = 8;

        /// <summary>
        /// Length factor for the axis arrow
        /// </summary>
        public const float AXIS_ARROW_LEN_FACTOR = 1.5F;

        /// <summary>
        /// Minimal weight of the axis archor
        /// </summary>
        public const float AXIS_ARROW_MIN_WEIGHT = 40.0F;

        /// <summary>
        /// Ratio between Width and Weight of the arrow cap
        /// </summary>
        public const float AXIS_ARROW_WEIGHT_RATIO = 3.0F;

        /// <summary>
        /// Ratio between head and tail width
        /// </summary>
        public const float AXIS_ARROW_TAIL_WIDTH_RATIO = 0.4F;

        /// <summary>
        /// Default magnitude of an axis scroll point
        /// </summary>
        public const float DEFAULT_AXIS_SCROLL_SIZE = 200.0F;

        /// <summary>
        /// Proportional margin of axis autoscale
        /// </summary>
        public const float AXIS_AUTO_MINMAX_MARGIN = .05F;

        /// <summary>
        /// Territory between axis title and axis line
        /// </summary>
        public const float AXIS_TITLE_GAPS = 100.0F;

        /// <summary>
        /// Default weight of the axis arrow
        /// </summary>
        public const float AXIS_DEFAULT_ARROW_WEIGHT = 60.0F;

        /// <summary>
        /// Intervals as close as .99F does not catch the deduction progress.
        /// </summary>
        public const float AXIS_MARGIN = .99F; // intervals as close to 1 as .99 are.

        /// <summary>
        /// Legend marker height factor
        /// </summary>
        public const float LEGEND_MARKER_HEIGHT_FACTOR = 1.0F;

        /// <summary>
        /// Legend marker weight factor
        /// </summary>
        public const float LEGEND_MARKER_WIDTH_FACTOR = 1.2F;

        /// <summary>
        /// Distance between markers
        /// </summary>
        public const float LEGEND_GAPS = 100.0F;

        /// <summary>
        /// Legend channels count
        /// </summary>
        /// <remarks>It is defined as 1 now.</remarks>
        public const int LEGEND_MARKER_COUNT = 1;

        /// <summary>
        /// Size factor of the legend markerd;
        /// </summary>
        public const float LEGEND_MARKER_SIZE_FACTOR = .45F;

        /// <summary>
        /// Legend candle marker height factor
        /// </summary>
        public const float LEGEND_CANDLE_MARKER_HEIGHT_FACTOR = 2.0F;

        /// <summary>
        /// Legend bubble marker size factor
        /// </summary>
        public const float LEGEND_BUBBLE_MARKER_SIZE_FACTOR = 1.5F;

        /// <summary>
        /// Legend overflow margin
        /// </summary>
        public const float LEGEND_SIDE_ELASTICITY = 50.0F;

        /// <summary>
        /// Space between plotarea border and chart area border or adjacent bars of the same sesies
        /// </summary>
        public const float PLOTAREA_MARGIN = 240.0F;

        /// <summary>
        /// Space between adjacent bars of different series (plotarea width units)
        /// </summary>
        public const float PLOTAREA_SPACING_RATIO = .02F;

        /// <summary>
        /// Space between adjacent bars of diffrent categories (bar width units)
        /// </summary>
        public const float CHARTAREA_SPACING_RATIO = .032F;

        /// <summary>
        /// Sensitivity of axis/layers borders events
        /// </summary>
        public const float CHART_BARS_BORDER_SENSITIVITY = 80.0F;

        /// <summary>
        /// Width of the line fin boundies
        /// </summary>
        public const float CHART_FIN_WIDTH_RATIO = .4F;

        /// <summary>
        /// Default point width (heigth) of twips. 0.55 inch ~ 11 pt ~ 275 twips
        /// </summary>
        public const float CHART_DEF_POINT_WIDTH = .55F;

        /// <summary>
        /// Maximal point width (size)
        /// </summary>
        public const float CHART_MAX_POINT_WIDTH = 20.0F;

        /// <summary>
        /// Default point width (size) for 3 line break charts
        /// </summary>
        public const float CHART_DEF_3LINEBREAK_POINT_WIDTH = .9F;

        /// <summary>
        /// Vertical space factor (depends on legend orientation) between visible areas on plotarea
        /// </summary>
        public const float LAYERS_Z_MARGIN_FACTOR = .1F;

        /// <summary>
        /// Explode factor of doughnut parts form there initial position
        /// </summary>
        /// <remarks>Original size of is a 1.0</remarks>
        public const float DOUGHNUT_EXPLODE_FACTOR = .2F;

        /// <summary>
        /// Relative size of the 2D-chart hole (transparent area into the pie)
        /// </summary>
        /// <remarks>Ratio to the pie size</remarks>
        public const float DOUGHNUT_HOLESIZE_FACTOR = .4F;

        /// <summary>
        /// Distance between outside label and tick end
        /// </summary>
        /// <remarks>Ratio to the pie size</remarks>
        public const float DOUGHNUT_OUTSIDE_LABEL_OFFSET = .2F;

        /// <summary>
        /// Template size (len) of the tick-mark
        /// </summary>
        /// <remarks>Ratio to the pie size</remarks>
        public const float DOUGHNUT_OUTSIDE_LABEL_TICKLEN = .15F;

        /// <summary>
        /// Margin space around Col 2D chart
        /// </summary>
        /// <remarks>Ratio to the pie size</remarks>
        public const float DOUGHNUT_MARGIN_RATIO = .03F;

        /// <summary>
        /// Default Minimal bubble size (in twips)
        /// </summary>
        public const float MIN_BUBBLE_SIZE = 100.0F; // default minimal bubble size

        /// <summary>
        /// Default maximal bubble size (relative to min(chartarea size))
        /// </summary>
        public const float MAX_BUBBLE_SIZE_FACTOR = .25F;

        /// <summary>
        /// Depth factor. It's how many times box depth less then box width.
        /// </summary>
        public const float PLOTAREA_DEPTH_FACTOR = .25F; // e.g. if factor = 0.25, then box depth
        // is 4 times less then box width

        /// <summary>
        /// Perspective ratio
        /// </summary>
        public const float PERSPECTIVE_RATIO = 2.0F;

        /// <summary>
        /// Number of minor grid ticks between major ticks
        /// </summary>
        public const int CMINOR_TICK_SPACING = 5;

        /// <summary>
        /// Axis end cap name
        /// </summary>
        public static readonly string AXIS_ENDCAP_ARROW = "Arrow";

        /// <summary>
        /// Axis end cap name
        /// </summary>
        public static readonly string AXIS_ENDCAP_NONE = "None";

        /// <summary>
        /// Defalt line width
        /// </summary>
        public static readonly Length CHART_LINE_DEFAULTWEIGHT = new Length("3pt");

        /// <summary>
        /// Major tick mark length
        /// </summary>
        public static readonly Length CMAJOR_TICK_LENGTH = new Length("3pt");

        /// <summary>
        /// Minor tick mark length
        /// </summary>
        public static readonly Length CMINOR_TICK_LENGTH = new Length("2pt");

        /// <summary>
        /// Gridline and plotarea border widths
        /// </summary>
        public static readonly Length CLINE_WEIGHT = Length.FromTwips(10.0f);

        /// <summary>
        /// Legend margins
        /// </summary>
        public static readonly Length CDEF_LEGENDMARGIN = new Length("20pt");

        /// <summary>
        /// Default marker size
        /// </summary>
        public static readonly Length CDEF_MARKER_SIZE = new Length("4pt");

        /// <summary>
        /// Line weights in 3d chart
        /// </summary>
        public static readonly Length CLINE3D_WEIGHT = new Length("3pt");

        /// <summary>
        /// Sets maximal wall thickness
        /// </summary>
        public static readonly Length CMAX_WALL_THICKNESS = new Length("15pt");

        /// <summary>
        /// Default soft colors
        /// </summary>
        public static readonly Color CPALETTE_FORECOLOR = Color.DimGray;

        /// <summary>
        /// Palette background color
        /// </summary>
        public static readonly Color CPALETTE_BACKCOLOR = Color.LightGray;
    }
}
