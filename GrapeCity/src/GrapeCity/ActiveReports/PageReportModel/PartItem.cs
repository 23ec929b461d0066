/*
 * A report item that carries library and part name strings, a collection of mapped properties and
 * an overflow name string.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [ToolboxItem(false)]
    public sealed class PartItem : ReportItem
    {
        public string Library { get; set; }
        public string ReportPart { get; set; }
        /// <summary>
        /// Starts as an empty collection, so callers can add to it at once, but the setter still
        /// accepts null.
        /// </summary>
        public MappedPropertiesCollection Properties { get; set; } = new MappedPropertiesCollection();
        public string OverflowName { get; set; }
    }
}
