using System;

namespace GrapeCity.ActiveReports.Web.Viewer
{
    /// <summary> Internal.</summary>
    public class ReportNotFoundException : Exception
    {
        private const string message = "Report not found.";
        /// <summary>
        /// Gets a report name which causes.
        /// </summary>
        public string Report { get; private set; }

        /// <summary> Internal.</summary>
        public ReportNotFoundException(string report) : base(message)
        {
            this.Report = report;
        }

        /// <summary> Internal.</summary>
        public ReportNotFoundException(string report, Exception innerException) : base(message, innerException)
        {
            // Only this overload also records the report name in Data, so it ends up in ErrorData.
            this.Data[nameof(Report)] = Report = report;
        }
    }
}
