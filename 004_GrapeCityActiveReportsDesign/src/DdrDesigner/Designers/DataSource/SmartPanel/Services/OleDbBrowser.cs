/*
 * Lists the catalog names of an OLE DB data source, or the schemas named after the user when the
 * provider reports no catalogs, without blocking the caller. The public method runs the static
 * worker on the thread pool. The worker gets an unopened connection from GetConnection, which
 * formats a connection string and creates the connection through the configured OLEDB provider
 * factory. It then reads schema tables through OleDbSchemaHelper and closes the connection in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.Services
{
    internal class OleDbBrowser:IOleDbBrowser
    {
        private const string CatalogName = "CATALOG_NAME";
        private const string SchemaName = "SCHEMA_NAME";
        private const string CnnStringIntegratedSecurity = "Provider={0};Data Source={1};Integrated Security=SSPI;";
        private const string CnnStringUserIdPassword = "Provider={0};Data Source={1};User Id={2};Password={3};";

        /// <summary>
        /// The task's result is an empty array when no connection can be built; exceptions from
        /// opening or querying fault the task instead.
        /// </summary>
        public Task<string[]> GetInitialCatalogsList(bool trustedAuth, string provider, string dataSource, string user, string password)
        {
            return Task.Run(
            () => GetInitialCatalogList(trustedAuth, provider, dataSource, user, password));
        }

        /// <summary>
        /// Returns catalog names when the provider supports catalogs, otherwise schema names
        /// filtered by the user.
        /// </summary>
        private static string[] GetInitialCatalogList(bool trustedAuth, string provider, string dataSource, string user, string password)
        {
            DbConnection connection = null;
            DataTable otherData = null;
            try
            {
                connection = GetConnection(trustedAuth, provider, dataSource, user, password);

                if (connection == null)
                {
                    return Array.Empty<string>();
                }

                var schemaCatalogs = new List<string>();

                connection.Open();

                if (connection.State == ConnectionState.Open)
                {
                    // Passing new object[1] (one null restriction) asks for every row of the
                    // Schemata table.
                    var schemaGuid = OleDbSchemaHelper.GetOleDbSchemaGuidPropetyValue(connection, "Schemata");
                    otherData = OleDbSchemaHelper.InvokeGetOledbSchemaTable(connection, new object[] { schemaGuid, new object[1] });
                    // No schemata rows, or a first row with a non-empty CATALOG_NAME, is taken to
                    // mean the provider has catalogs, so the Catalogs table is listed. A first row
                    // with an empty catalog name falls through to the schema listing below.
                    if (otherData.Rows.Count == 0 || otherData.Rows[0][CatalogName].ToString() != "")
                    {
                        var catalogsGuid = OleDbSchemaHelper.GetOleDbSchemaGuidPropetyValue(connection, "Catalogs");
                        using (var data = OleDbSchemaHelper.InvokeGetOledbSchemaTable(connection, new object[] { catalogsGuid, new object[1] }))
                        {
                            foreach (DataRow row in data.Rows)
                            {
                                schemaCatalogs.Add(row[CatalogName].ToString());
                            }
                        }
                    }
                    else
                    {
                        // Without a user name there is nothing to filter schemas by, so the result
                        // is empty.
                        if (string.IsNullOrEmpty(user))
                        {
                            return Array.Empty<string>();
                        }

                        // The user name goes in the second restriction slot, so only matching
                        // schema rows come back.
                        otherData = OleDbSchemaHelper.InvokeGetOledbSchemaTable(connection, new object[] { schemaGuid, new object[] { null, user } });
                        foreach (DataRow row in otherData.Rows)
                        {
                            schemaCatalogs.Add(row[SchemaName].ToString());
                        }
                    }
                }

                return schemaCatalogs.ToArray();
            }
            finally
            {
                // Runs on every exit path, including the early returns; the connection is closed
                // only if it reached the Open state.
                otherData?.Dispose();
                if (connection?.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        private static DbConnection GetConnection(bool trustedSecurity, string provider, string dataSource, string userId, string password)
        {
            // An empty provider or data source yields null, which the caller turns into an empty
            // list.
            if (provider.Length == 0 || dataSource.Length == 0)
                return null;

            // For example, provider "P" and source "D" with trusted security give "Provider=P;Data
            // Source=D;Integrated Security=SSPI;".
            var connectString = trustedSecurity
                ? string.Format(CnnStringIntegratedSecurity, provider, dataSource)
                : string.Format(CnnStringUserIdPassword, provider, dataSource, userId, password);

            try
            {
                var cm = GlobalServices.Instance.GetService(typeof(IConfigurationManager)) as IConfigurationManager;
                // Only configured providers whose invariant name is OLEDB are offered to the
                // factory lookup.
                var factory = DataProviderFactories.GetFactory("OLEDB", cm.DataProviders.Where(x => x.InvariantName == "OLEDB").ToArray());
                if (factory == null)
                    return null;

                var conn = factory.CreateConnection();
                conn.ConnectionString = connectString;
                return conn;
            }
            catch (Exception)
            {
            }

            // Reached when creating the factory or the connection throws.
            return null;
        }
    }
}
