namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Describes a range of a legend.
    /// </summary>
    public class LegendRangeOption
    {
        /// <summary>
        /// Gets or sets the upper bound of the range.
        /// </summary>
        public double To { get; set; }

        /// <summary>
        /// Gets or sets the title of the range.
        /// </summary>
        public string Title { get; set; }
    }
}
