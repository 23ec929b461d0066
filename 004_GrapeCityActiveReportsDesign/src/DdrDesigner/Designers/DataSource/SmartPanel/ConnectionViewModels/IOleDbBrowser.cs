/*
 * Asynchronously fetches catalog names for an OLE DB provider and data source, using either
 * trusted or supplied credentials.
 */
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal interface IOleDbBrowser
    {
        Task<string[]> GetInitialCatalogsList(bool trustedAuth, string provider, string dataSource, string user, string password);
    }
}
