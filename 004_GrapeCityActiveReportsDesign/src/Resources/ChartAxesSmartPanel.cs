namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The chart axes smart panel's strings and images, read by the smart panel pages (written for the build:
    /// declared in no file of the tree; strings from the names the pages read, ChartAxesSmartPanel.resx; the
    /// images are blank placeholders of the icon size their names give).
    /// </summary>
    internal class ChartAxesSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.ChartAxesSmartPanel", typeof(ChartAxesSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AxesXAxisSubTitle => ResourceManager.GetString("AxesXAxisSubTitle", Culture);
        internal static string AxesXAxisTitle => ResourceManager.GetString("AxesXAxisTitle", Culture);
        internal static string AxesYAxisSubTitle => ResourceManager.GetString("AxesYAxisSubTitle", Culture);
        internal static string AxesYAxisTitle => ResourceManager.GetString("AxesYAxisTitle", Culture);
        internal static string AxisBorder => ResourceManager.GetString("AxisBorder", Culture);
        internal static string AxisLabelsSubTitle => ResourceManager.GetString("AxisLabelsSubTitle", Culture);
        internal static string AxisLabelsTitle => ResourceManager.GetString("AxisLabelsTitle", Culture);
        internal static string AxisLineStyleSubTitle => ResourceManager.GetString("AxisLineStyleSubTitle", Culture);
        internal static string AxisLineStyleTitle => ResourceManager.GetString("AxisLineStyleTitle", Culture);
        internal static string AxisLocationLabel => ResourceManager.GetString("AxisLocationLabel", Culture);
        internal static string AxisMajorGridlinesSubTitle => ResourceManager.GetString("AxisMajorGridlinesSubTitle", Culture);
        internal static string AxisMajorGridlinesTitle => ResourceManager.GetString("AxisMajorGridlinesTitle", Culture);
        internal static string AxisMarginLabel => ResourceManager.GetString("AxisMarginLabel", Culture);
        internal static string AxisMinorGridlinesSubTitle => ResourceManager.GetString("AxisMinorGridlinesSubTitle", Culture);
        internal static string AxisMinorGridlinesTitle => ResourceManager.GetString("AxisMinorGridlinesTitle", Culture);
        internal static string AxisNameLabel => ResourceManager.GetString("AxisNameLabel", Culture);
        internal static string AxisOtherSubTitle => ResourceManager.GetString("AxisOtherSubTitle", Culture);
        internal static string AxisOtherTitle => ResourceManager.GetString("AxisOtherTitle", Culture);
        internal static string AxisScaleSubTitle => ResourceManager.GetString("AxisScaleSubTitle", Culture);
        internal static string AxisScaleTitle => ResourceManager.GetString("AxisScaleTitle", Culture);
        internal static string AxisStyleEndCap => ResourceManager.GetString("AxisStyleEndCap", Culture);
        internal static string AxisTitleSubTitle => ResourceManager.GetString("AxisTitleSubTitle", Culture);
        internal static string AxisTitleTitle => ResourceManager.GetString("AxisTitleTitle", Culture);
        internal static string ChartAxesSubTitle => ResourceManager.GetString("ChartAxesSubTitle", Culture);
        internal static string ChartAxesTitle => ResourceManager.GetString("ChartAxesTitle", Culture);
        internal static string ChartAxisGridlineIntervalLabel => ResourceManager.GetString("ChartAxisGridlineIntervalLabel", Culture);
        internal static string ChartAxisLabelsFormatCodeLabel => ResourceManager.GetString("ChartAxisLabelsFormatCodeLabel", Culture);
        internal static string ChartAxisLabelsTextOrientationLabel => ResourceManager.GetString("ChartAxisLabelsTextOrientationLabel", Culture);
        internal static string ChartAxisOtherCrossAtLabel => ResourceManager.GetString("ChartAxisOtherCrossAtLabel", Culture);
        internal static string ChartAxisOtherInterlacedStripsLabel => ResourceManager.GetString("ChartAxisOtherInterlacedStripsLabel", Culture);
        internal static string ChartAxisOtherLineBorderLabel => ResourceManager.GetString("ChartAxisOtherLineBorderLabel", Culture);
        internal static string ChartAxisOtherReferenceLineLabel => ResourceManager.GetString("ChartAxisOtherReferenceLineLabel", Culture);
        internal static string ChartAxisOtherReferenceLineLegendLabel => ResourceManager.GetString("ChartAxisOtherReferenceLineLegendLabel", Culture);
        internal static string ChartAxisOtherReferenceLineValueLabel => ResourceManager.GetString("ChartAxisOtherReferenceLineValueLabel", Culture);
        internal static string ChartAxisOtherReversedLabel => ResourceManager.GetString("ChartAxisOtherReversedLabel", Culture);
        internal static string ChartAxisOtherSideMarginsLabel => ResourceManager.GetString("ChartAxisOtherSideMarginsLabel", Culture);
        internal static string ChartAxisScaleLogarithmicLabel => ResourceManager.GetString("ChartAxisScaleLogarithmicLabel", Culture);
        internal static string ChartAxisScaleMaximumLabel => ResourceManager.GetString("ChartAxisScaleMaximumLabel", Culture);
        internal static string ChartAxisScaleMinimumLabel => ResourceManager.GetString("ChartAxisScaleMinimumLabel", Culture);
        internal static string ChartAxisScaleNumericOrTimeLabel => ResourceManager.GetString("ChartAxisScaleNumericOrTimeLabel", Culture);
        internal static string ChartAxisShowMajorGridlinesLabel => ResourceManager.GetString("ChartAxisShowMajorGridlinesLabel", Culture);
        internal static string ChartAxisShowMinorGridlinesLabel => ResourceManager.GetString("ChartAxisShowMinorGridlinesLabel", Culture);
        internal static string ChartAxisTextAlignmentLabel => ResourceManager.GetString("ChartAxisTextAlignmentLabel", Culture);
        internal static string ChartAxisTextOrientationLabel => ResourceManager.GetString("ChartAxisTextOrientationLabel", Culture);
        internal static string ChartAxisTickMarkLabel => ResourceManager.GetString("ChartAxisTickMarkLabel", Culture);
        internal static string ChartSmartPanelAxesName => ResourceManager.GetString("ChartSmartPanelAxesName", Culture);
        internal static string ChartSmartPanelAxesTitle => ResourceManager.GetString("ChartSmartPanelAxesTitle", Culture);
        internal static string ChartXAxisHomePageTitle => ResourceManager.GetString("ChartXAxisHomePageTitle", Culture);
        internal static string ChartXAxisLabelsPageTitle => ResourceManager.GetString("ChartXAxisLabelsPageTitle", Culture);
        internal static string ChartXAxisLineStylePageTitle => ResourceManager.GetString("ChartXAxisLineStylePageTitle", Culture);
        internal static string ChartXAxisMajorGridLinesPageTitle => ResourceManager.GetString("ChartXAxisMajorGridLinesPageTitle", Culture);
        internal static string ChartXAxisMinorGridLinesPageTitle => ResourceManager.GetString("ChartXAxisMinorGridLinesPageTitle", Culture);
        internal static string ChartXAxisOtherPageTitle => ResourceManager.GetString("ChartXAxisOtherPageTitle", Culture);
        internal static string ChartXAxisScalePageTitle => ResourceManager.GetString("ChartXAxisScalePageTitle", Culture);
        internal static string ChartXAxisShowLabels => ResourceManager.GetString("ChartXAxisShowLabels", Culture);
        internal static string ChartXAxisTitleLabel => ResourceManager.GetString("ChartXAxisTitleLabel", Culture);
        internal static string ChartXAxisTitlePageTitle => ResourceManager.GetString("ChartXAxisTitlePageTitle", Culture);
        internal static string ChartYAxisHomePageTitle => ResourceManager.GetString("ChartYAxisHomePageTitle", Culture);
        internal static string ChartYAxisLabelsPageTitle => ResourceManager.GetString("ChartYAxisLabelsPageTitle", Culture);
        internal static string ChartYAxisLineStylePageTitle => ResourceManager.GetString("ChartYAxisLineStylePageTitle", Culture);
        internal static string ChartYAxisMajorGridLinesPageTitle => ResourceManager.GetString("ChartYAxisMajorGridLinesPageTitle", Culture);
        internal static string ChartYAxisMinorGridLinesPageTitle => ResourceManager.GetString("ChartYAxisMinorGridLinesPageTitle", Culture);
        internal static string ChartYAxisOtherPageTitle => ResourceManager.GetString("ChartYAxisOtherPageTitle", Culture);
        internal static string ChartYAxisPageTitle => ResourceManager.GetString("ChartYAxisPageTitle", Culture);
        internal static string ChartYAxisScalePageTitle => ResourceManager.GetString("ChartYAxisScalePageTitle", Culture);
        internal static string ChartYAxisShowLabels => ResourceManager.GetString("ChartYAxisShowLabels", Culture);
        internal static string ChartYAxisTitleLabel => ResourceManager.GetString("ChartYAxisTitleLabel", Culture);
        internal static string ChartYAxisTitlePageTitle => ResourceManager.GetString("ChartYAxisTitlePageTitle", Culture);
        internal static global::System.Drawing.Bitmap Labels_16 => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap Labels_32 => new global::System.Drawing.Bitmap(32, 32);
        internal static global::System.Drawing.Bitmap LineStyle_16 => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap LineStyle_32 => new global::System.Drawing.Bitmap(32, 32);
        internal static global::System.Drawing.Bitmap Major_Gridlines_16 => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap Major_Gridlines_32 => new global::System.Drawing.Bitmap(32, 32);
        internal static global::System.Drawing.Bitmap Minor_Gridlines_16 => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap Minor_Gridlines_32 => new global::System.Drawing.Bitmap(32, 32);
        internal static global::System.Drawing.Bitmap Other_16 => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap Other_32 => new global::System.Drawing.Bitmap(32, 32);
        internal static global::System.Drawing.Bitmap Scale_16 => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap Scale_32 => new global::System.Drawing.Bitmap(32, 32);
        internal static global::System.Drawing.Bitmap Title_16 => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap Title_32 => new global::System.Drawing.Bitmap(32, 32);
        internal static string YAxisTitle => ResourceManager.GetString("YAxisTitle", Culture);
    }
}
