/*
 * Plain data holder that describes a report part: naming strings, the name of a report item, a
 * size mode and its property definitions.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class ReportPart
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string ReportItemName { get; set; }
        public ReportPartSizeMode SizeMode { get; set; }
        /// <summary>
        /// Nothing initializes this here, so it stays null until it is assigned.
        /// </summary>
        public ReportPartPropertiesCollection Properties { get; set; }
    }
}
