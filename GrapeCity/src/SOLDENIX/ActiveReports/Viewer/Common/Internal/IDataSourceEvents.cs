/*
 * Groups the LocateDataSource and LocateCredentials events under one interface for viewer code.
 */
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal interface IDataSourceEvents
    {
        event LocateDataSourceEventHandler LocateDataSource;

        event LocateCredentialsEventHandler LocateCredentials;
    }
}
