using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters
{
    /// <summary>
    /// Pairs a created report item with a text description of it.
    /// </summary>
    public sealed class ReportItemDescriptor
    {
        public ReportItemDescriptor(ReportItem reportItem, string description)
        {
            ReportItem = reportItem;
            Description = description;
        }

        /// <summary>
        /// The Report item to be added on the report definition
        /// </summary>
        public ReportItem ReportItem { get; }

        /// <summary>
        /// Stored as given; it may be null.
        /// </summary>
        public string Description { get; }
    }
}
