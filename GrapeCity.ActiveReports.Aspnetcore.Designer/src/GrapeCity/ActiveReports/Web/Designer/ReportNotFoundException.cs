using System;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Web.Designer
{
    /// <summary>
    /// Exception thrown when the report either does not exists against the given id, 
    /// or does not belong to the given designer session.
    /// </summary>
    public class ReportNotFoundException : Viewer.ReportNotFoundException
    {
        /// <summary>
        /// Initializes a new instance of ReportNotFoundException with 
        /// given report id.
        /// </summary>
        public ReportNotFoundException(string report) : base(report)
        {
        }

        /// <summary>
        /// Initializes a new instance of ReportNotFoundException with 
        /// given report id and inner exception.
        /// </summary>
        public ReportNotFoundException(string report, Exception innerException) : base(report, innerException)
        {
        }
    }
}
