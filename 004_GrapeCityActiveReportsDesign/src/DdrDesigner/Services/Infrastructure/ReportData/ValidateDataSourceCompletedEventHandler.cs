/*
 * Handler signature for data source validation's Started and Completed events.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal delegate void ValidateDataSourceCompletedEventHandler(object sender, ValidateDataSourceCompletedEventArgs args);
}
