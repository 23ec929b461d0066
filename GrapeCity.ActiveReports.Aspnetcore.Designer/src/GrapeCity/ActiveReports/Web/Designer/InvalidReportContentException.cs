using System;

namespace GrapeCity.ActiveReports.Web.Designer
{
    /// <summary>
    /// Exception thrown when a report's content is unsupported (ErrorCode.InvalidReportContent); declared nowhere: written from ErrorHandlingMiddleware and ReportReferences, as
    /// ThemeNotFoundException beside it.
    /// </summary>
	public class InvalidReportContentException : Exception
	{
        /// <summary>
        /// Initializes a new instance of InvalidReportContentException.
        /// </summary>
        public InvalidReportContentException() { }

        /// <summary>
        /// Initializes a new instance of InvalidReportContentException with its message.
        /// </summary>
        public InvalidReportContentException(string message) : base(message) { }
    }
}
