/*
 * Receives a reports library item to add as a report part.
 */
namespace GrapeCity.ActiveReports.Design.ReportsLibrary.ReportPartConsumer
{
    internal interface IReportPartConsumer
    {
        void AddReportPart(ReportsLibraryReportItem reportPart);
    }
}
