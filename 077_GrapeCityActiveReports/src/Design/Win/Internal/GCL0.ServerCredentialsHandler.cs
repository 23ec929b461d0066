/*
 * Declares the credential services for data sources: a prompt, a cache keyed by DataSource or
 * server name, a resolver and a validator of stored credentials. The prompt, cache lookup and
 * resolution methods return Credentials2?, so callers must handle a result with no value. Each
 * service has one overload keyed by DataSource and another keyed by server, or by server and
 * database. The prompt, resolution and validation methods take an IWin32Window owner.
 */
using GrapeCity.ActiveReports.Data;
using System.Windows.Forms;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    interface ICredentialPromptService
    {
        Credentials2? ShowCredentialPrompt(DataSource ds, string webReportUrl, IWin32Window owner);
        Credentials2? ShowCredentialPrompt(string server, string database, IWin32Window owner);
    }
    /// <summary>
    /// Interface for storage with Credentials for specified DataSource/DataSet.
    /// </summary>
    interface CredentialsCache2
    {
        Credentials2? GetCredentials(DataSource ds);
        Credentials2? GetCredentials(string server);
        void SetCredentials(DataSource ds, Credentials2 credentials);
        void SetCredentials(string server, Credentials2 credentials);
        void ClearCredentials(DataSource dataSource);
        void ClearCredentials(GrapeCity.ActiveReports.Data.DbDataSource dataSource);
        void Clear();
    }
    interface CredentialsService
    {
        Credentials2? ResolveCredentials(DataSource ds, IWin32Window owner, IDataSourceService resolutionContext);
        Credentials2? ResolveCredentials(string server, string database, CredentialsMode mode, IWin32Window owner, IDataSourceService resolutionContext);
    }
    interface ICredentialValidator
    {
        bool EnsureCredentialsAreValid(IDataSourceService resolutionContext, DataSource ds, Credentials2 credsFromStore, IWin32Window owner);
        bool EnsureCredentialsAreValid(IDataSourceService resolutionContext, string server, string database, Credentials2 credsFromStore, IWin32Window owner);
    }
}
