/*
 * Handler signature for the event that opens a core transaction.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    internal delegate void CoreTransactionOpenEventHandler(object sender, CoreTransactionOpenEventArgs e);
}
