/*
 * Locates a data source from event args and exposes the Report it serves.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Services
{
    internal interface IDataSourceLocator
    {
        void LocateDataSource(LocateDataSourceEventArgs args);

        Report Report { get; }
    }
}
