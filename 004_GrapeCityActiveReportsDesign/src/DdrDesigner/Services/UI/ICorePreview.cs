/*
 * Preview tool window with a Reload call, a scrolling mode setter, and events for locating a data
 * source, locating credentials and refreshing the report.
 */
using System;

using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    internal interface ICorePreview : ICoreToolWindow
    {
        void Reload();

        event LocateDataSourceEventHandler LocateDataSource;

        event LocateCredentialsEventHandler LocateCredentials;

        void SetScrollingMode(ScrollingMode designerServiceScrollingMode);

        event Action RefreshReportEvent;
    }
}
