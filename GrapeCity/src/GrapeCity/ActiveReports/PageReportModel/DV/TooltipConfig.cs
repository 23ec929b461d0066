namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Specifies the tooltip options of the chart.
    /// </summary>
    public class TooltipConfig
    {
        /// <summary>
        /// Specifies the format of tooltip.
        /// </summary>
        public string Template { get; set; } = string.Empty;
        /// <summary>
        /// Nothing to default yet; it exists so PlotConfig.SetDefault can treat all sub-configs
        /// alike.
        /// </summary>
        public TooltipConfig SetDefault()
        {
            return this;
        }

    }
}
