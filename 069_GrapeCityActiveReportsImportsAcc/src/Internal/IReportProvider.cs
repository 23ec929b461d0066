using System.IO;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Opens reports by name, lists the reports in a database and exports a report to XML; IReport
    /// instances are disposable.
    /// </summary>
    internal interface IReportProvider
    {
        /// <summary>
        /// Opens a specified Access report.
        /// </summary>
        /// <param name="reportName">The name of the report, which should be open.</param>
        /// <returns>An instance of the <see cref="IReport"/> interface.</returns>
        IReport OpenReport(string reportName);

        /// <summary>
        /// Gets a list of report names that are located inside the database.
        /// </summary>
        /// <returns>An array of report names that are located inside the database.</returns>
        string[] GetReportList();

        /// <summary>
        /// Exports a specified Access report to XML format.
        /// </summary>
        /// <param name="reportName">The name of the report.</param>
        /// <param name="tempDirectory">Unique directory for exporting processes.</param>
        void ExportXml(string reportName, DirectoryInfo tempDirectory);
    }
}
