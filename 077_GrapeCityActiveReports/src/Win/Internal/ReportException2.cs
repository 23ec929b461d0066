/*
 * An exception type visible only inside its assembly, built from a message and optionally a
 * causing exception.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
    using System;

    class ReportException2 : Exception
    {
        public ReportException2(string message) : base(message)
        {
        }
        /// <summary>
        /// The wrapped exception becomes InnerException, so the original failure stays reachable.
        /// </summary>
        public ReportException2(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
