namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents a RDL NavigationItem component
    /// </summary>
    public class NavigationItem
    {   
        /// <summary>
        /// Represents a RDL ReportItemReference component
        /// </summary>
        public string ReportItemReference { get; set; }

        /// <summary>
        /// Represents a RDL ReportItem component
        /// </summary>
        public ReportItem ReportItem { get; set; }
    }
}
