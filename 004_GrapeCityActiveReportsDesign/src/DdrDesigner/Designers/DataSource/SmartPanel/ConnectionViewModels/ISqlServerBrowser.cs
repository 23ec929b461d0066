/*
 * Asynchronously lists the database names on a server for a given authentication mode and
 * credentials; the token parameter, named none, allows cancellation.
 */
using System.Threading;
using System.Threading.Tasks;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal interface ISqlServerBrowser
    {
        Task<string[]> GetDbNames(string server, SqlServerBrowser.AuthenticationMode authenticationMode,
            string user, string password, CancellationToken none);
    }
}
