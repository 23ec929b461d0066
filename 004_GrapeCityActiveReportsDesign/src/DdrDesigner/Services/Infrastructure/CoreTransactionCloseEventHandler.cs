/*
 * Handler signature for the event that closes a core transaction.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    internal delegate void CoreTransactionCloseEventHandler(object sender, CoreTransactionCloseEventArgs e);
}
