namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents a RDL Cover Flow component
    /// </summary>
  public class CoverFlow
  {
        /// <summary>
        /// Represents a RDL NavigationItem component
        /// </summary>
    public NavigationItem NavigationItem { get; set; }

        /// <summary>
        /// Represents a RDL Slider component
        /// </summary>
    public Slider Slider { get; set; }
  }
}
