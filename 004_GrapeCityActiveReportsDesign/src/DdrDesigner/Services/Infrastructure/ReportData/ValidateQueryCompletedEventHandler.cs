/*
 * Handler signature for query validation's Started and Completed events.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal delegate void ValidateQueryCompletedEventHandler(object sender, ValidateQueryCompletedEventArgs args);
}
