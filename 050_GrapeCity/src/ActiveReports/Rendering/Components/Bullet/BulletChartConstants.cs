namespace GrapeCity.ActiveReports.Rendering.Components.Bullet
{
    /// <summary>
    /// Provides details of BulletChart properties.
    /// </summary>
    public static class BulletChartConstants
    {
        /// <summary>
        /// Represents the display name for BulletType property.
        /// </summary>
        public const string BulletTypePropertyName = "bullet:Type";
        /// <summary>
        /// Represents the display name for Value property.
        /// </summary>
        public const string ValuePropertyName = "bullet:Value";
        /// <summary>
        ///  Represents the display name for BackgroundColor property in Style Element of BulletChart. 
        /// </summary>
        public const string BackgroundColorPropertyName = "bullet:BackgroundColor";
        /// <summary>
        /// Represents the display name for LineColor property in Style element of BulletChart.
        /// </summary>
        public const string ValueColorPropertyName = "bullet:Value.LineColor";
        /// <summary>
        /// Represents the display name for MarkerValue property of BulletChart.
        /// </summary>
        public const string MarkerValuePropertyName = "bullet:MarkerValue";
        /// <summary>
        /// Represents the display name for MarkerShape property of BulletChart.
        /// </summary>
        public const string MarkerShapePropertyName = "bullet:MarkerShape";
        /// <summary>
        /// Represents the display name for Min property in Max, Min, Interval Group of BulletChart.
        /// </summary>
        public const string MinPropertyName = "bullet:Min";
        /// <summary>
        /// Represents the display name for Max property in Max, Min, Interval Group of BulletChart.
        /// </summary>
        public const string MaxPropertyName = "bullet:Max";
        /// <summary>
        /// Represents the display name for Interval property of Max, Min, Interval Group.
        /// </summary>
        public const string IntervalPropertyName = "bullet:Interval";
        /// <summary>
        /// Represents the display name for TickLine Element of BulletChart Item.
        /// </summary>
        public const string TicksPropertyName = "bullet:Ticks";
        /// <summary>
        /// Represents the display name for TickMark Element of BulletChart Item.
        /// </summary>
        public const string TickMarksPropertyName = "bullet:TickMark";
        /// <summary>
        /// Represents the display name for ShowLabels property in Labels section of Bullet Chart.
        /// </summary>
        public const string ShowLabelsPropertyName = "bullet:ShowLabels";
        /// <summary>
        /// Represents the display name for Labels element of Bullet Chart.
        /// </summary>
        public const string LabelsPropertyName = "bullet:Labels";
        /// <summary>
        /// Represents the display name for LabelFormat property in Labels Section of Bullet Chart.
        /// </summary>
        public const string LabelFormatPropertyName = "bullet:LabelFormat";
        /// <summary>
        /// Represents the display name for Ranges element of BulletChart Item.
        /// </summary>
        public const string RangesPropertyName = "bullet:Ranges";
        /// <summary>
        /// Represents the prefix for BulletChart Item.
        /// </summary>
        public const string BulletChartPrefix = "bullet:";

    }
}
