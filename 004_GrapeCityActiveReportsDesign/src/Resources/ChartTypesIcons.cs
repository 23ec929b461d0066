namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The chart type gallery's captions (chart types, subtypes and the financial and other groups), read by the chart
    /// smart panel's type panel and AdvancedChartGalleryButtonCaptionHelper (written for the build: declared in no file
    /// of the tree; captions from the names they read, ChartTypesIcons.resx). The gallery's 3D subtype images, which
    /// the type panel asks the ResourceManager for by type and subtype name, are not in the tree: it gets none.
    /// </summary>
    internal class ChartTypesIcons
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.ChartTypesIcons", typeof(ChartTypesIcons).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AreaChartType => ResourceManager.GetString("AreaChartType", Culture);
        internal static string BarChartType => ResourceManager.GetString("BarChartType", Culture);
        internal static string BubbleChartType => ResourceManager.GetString("BubbleChartType", Culture);
        internal static string CandlestickChartSubType => ResourceManager.GetString("CandlestickChartSubType", Culture);
        internal static string ColumnChartType => ResourceManager.GetString("ColumnChartType", Culture);
        internal static string ConnectedChartSubType => ResourceManager.GetString("ConnectedChartSubType", Culture);
        internal static string DotPlotChartType => ResourceManager.GetString("DotPlotChartType", Culture);
        internal static string DoughnutChartType => ResourceManager.GetString("DoughnutChartType", Culture);
        internal static string ExplodedChartSubType => ResourceManager.GetString("ExplodedChartSubType", Culture);
        internal static string FinancialChartTypes => ResourceManager.GetString("FinancialChartTypes", Culture);
        internal static string FunnelChartType => ResourceManager.GetString("FunnelChartType", Culture);
        internal static string GanttChartType => ResourceManager.GetString("GanttChartType", Culture);
        internal static string HighLowCloseChartSubType => ResourceManager.GetString("HighLowCloseChartSubType", Culture);
        internal static string KagiChartType => ResourceManager.GetString("KagiChartType", Culture);
        internal static string LineChartSubType => ResourceManager.GetString("LineChartSubType", Culture);
        internal static string LineChartType => ResourceManager.GetString("LineChartType", Culture);
        internal static string OpenHighLowCloseChartSubType => ResourceManager.GetString("OpenHighLowCloseChartSubType", Culture);
        internal static string OtherChartTypes => ResourceManager.GetString("OtherChartTypes", Culture);
        internal static string PercentStackedChartSubType => ResourceManager.GetString("PercentStackedChartSubType", Culture);
        internal static string PieChartType => ResourceManager.GetString("PieChartType", Culture);
        internal static string PlainChartSubType => ResourceManager.GetString("PlainChartSubType", Culture);
        internal static string PointAndFigureChartType => ResourceManager.GetString("PointAndFigureChartType", Culture);
        internal static string PyramidChartType => ResourceManager.GetString("PyramidChartType", Culture);
        internal static string RenkoChartType => ResourceManager.GetString("RenkoChartType", Culture);
        internal static string ScatterChartType => ResourceManager.GetString("ScatterChartType", Culture);
        internal static string SmoothChartSubType => ResourceManager.GetString("SmoothChartSubType", Culture);
        internal static string SmoothLineChartSubType => ResourceManager.GetString("SmoothLineChartSubType", Culture);
        internal static string SmoothlyConnectedChartSubType => ResourceManager.GetString("SmoothlyConnectedChartSubType", Culture);
        internal static string StackedChartSubType => ResourceManager.GetString("StackedChartSubType", Culture);
        internal static string ThreeLineBreakChartType => ResourceManager.GetString("ThreeLineBreakChartType", Culture);
    }
}
