using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Configuration
{
    /// <summary>
    /// Result type that both report type section handlers are cast to.
    /// </summary>
    public sealed class ReportTypesConfiguration
    {
        /// <summary>
        /// Gets or sets the collection of report types
        /// </summary>
        public IEnumerable<ReportTypes> ReportTypes { get; set; }
    }
}
