namespace GrapeCity.DataVisualization.Chart
{
    public class _Constants
    {
        /// <summary>
        /// Shared layout and behaviour defaults for all chart views; distances marked in points use
        /// that unit.
        /// </summary>
        public const double Precision = 0.01;
        public const double LabelPadding = 2;

        public const double TooltipThreshold = 15;

        public const string BarLineStroke = "#000000";

        public const double MiterSize = 4;

        public const double MajorTick = 4; // points
        public const double MinorTick = 2; // points
        public const double LogBase = 10;
        public const double AxisOrigin = 0;
        /// <summary>
        /// Fraction of the available category slot that a bar fills.
        /// </summary>
        public const double BarWidth = 0.7;
        public const double TextOffset = 0; // points
        public const double ViewSize = 1;
        public const double AnimationStay = 200;

        public const double SymbolValue = 15;

        public const double NeedleEndOffset = 10;

        public const double AnimationDuration = 200;

        public const double AnimationStartDelay = 0;

        public const double AnimationEndDelay = 0;

        public const double Padding = 0;

        public const double Margin = 0;

        public const double StrokeWidth = 0;

        public const string DataPointTextScope = "DataPoint";

        public const string ClusterTextScope = "Cluster";

        /// <summary>
        /// Zoom in accelerated speed
        /// </summary>
        public const double ZoomInAcceleratedSpeed = 1.1;

        /// <summary>
        /// Zoom out accelerated speed
        /// </summary>
        public const double ZoomOutAcceleratedSpeed = 0.9;

        /// <summary>
        /// Fraction of the chart size that an axis may take at most, with a smaller limit applied
        /// when the axis value is set explicitly.
        /// </summary>
        public const double AxisMaxWidthOrHeight = 0.75;

        public const double AxisSetValueMaxWidthOrHeight = 0.5;

        /// <summary>
        /// Maximum major tick count, prevent generating too many ticks that may cause app freeze.
        /// </summary>
        public const double MaxMajorTickCount = 1000;

        /// <summary>
        /// Maximum minor tick count, prevent generating too many ticks that may cause app freeze.
        /// </summary>
        public const double MaxMinorTickCount = 2000;
    }
}
