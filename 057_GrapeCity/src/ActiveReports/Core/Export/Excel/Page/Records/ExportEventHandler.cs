/*
 * Delegate type for handlers that receive a sender and TagEventArgs.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal delegate void ExportEventHandler(object sender, TagEventArgs e);
}
