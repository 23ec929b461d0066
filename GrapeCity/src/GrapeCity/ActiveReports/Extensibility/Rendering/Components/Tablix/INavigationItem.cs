namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a navigation item.
    /// </summary>
    public interface INavigationItem
    {
        /// <summary>
        /// Gets or sets ReportItemReference.
        /// </summary>
        string ReportItemReference { get; set; }

        /// <summary>
        /// Gets or sets ReportItem.
        /// </summary>
        IReportItem ReportItem { get; set; }
    }
}
