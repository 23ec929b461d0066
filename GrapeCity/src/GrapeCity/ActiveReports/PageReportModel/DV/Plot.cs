namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    public class Plot
    {
        /// <summary>
        /// Gets the name of the Plot.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Specifies the PlotEncodings of the Plot
        /// </summary>
        public PlotEncodings Encodings { get; set; } = new PlotEncodings();

        /// <summary>
        /// Specifies the configuration settings for a Chart.
        /// </summary>
        public PlotConfig Config { get; set; } = new PlotConfig();

        /// <summary>
        /// Specifies the chart type of the Plot
        /// </summary>
        public PlotChartType PlotChartType { get; set; }

        /// <summary>
        /// Specifies the PlotChartSubtype of the Plot
        /// </summary>
        public PlotChartSubtype PlotChartSubtype { get; set; }

        /// <summary>
        /// Separate from PlotChartType and PlotChartSubtype; SetDefault does not touch any of them.
        /// </summary>
        public ChartType Type { get; set; }

        /// <summary>
        /// Returns this so it can be chained after construction.
        /// </summary>
        public Plot SetDefault()
        {
            Config.SetDefault();
            return this;
        }

    }
}
