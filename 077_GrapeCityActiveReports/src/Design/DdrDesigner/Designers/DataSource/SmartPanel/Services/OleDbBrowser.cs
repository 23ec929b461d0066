/*
 * Lists the catalogs or schemas that an OLE DB source offers, on a thread-pool task. A connection
 * string is built from the provider, source and either integrated security or user id and
 * password, and the connection is opened. The method then reads catalogs, or, when the provider
 * reports schemas without catalog names, the schemas filtered by the user name. An empty provider
 * or source gives an empty array.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.Services
{
    internal class OleDbBrowser : IOleDbBrowser
    {
        public Task<string[]> GetInitialCatalogsList(bool trustedAuth, string provider, string dataSource, string user, string password)
        {
            return Task.Run(() => GetInitialCatalogList(trustedAuth, provider, dataSource, user, password));
        }

        private const string CatalogName = "CATALOG_NAME";
        private const string SchemaName = "SCHEMA_NAME";

        const string CnnStringIntegratedSecurity = "Provider={0};Data Source={1};Integrated Security=SSPI;";
        const string CnnStringUserIdPassword = "Provider={0};Data Source={1};User Id={2};Password={3};";

        /// <summary>
        /// Query errors are not caught, so they fault the returned task. The finally block still
        /// runs cleanup.
        /// </summary>
        private static string[] GetInitialCatalogList(bool trustedAuth, string provider, string dataSource, string user, string password)
        {
            OleDbConnection dbConn = null;
            DataTable dbSchema = null;
            try
            {
                dbConn = GetConnection(trustedAuth, provider, dataSource, user, password);
                if (dbConn == null)
                {
                    return Array.Empty<string>();
                }

                var results = new List<string>();
                dbConn.Open();
                if (dbConn.State == ConnectionState.Open)
                {
                    dbSchema = dbConn.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[] { null });
                    // An empty Schemata table, or a first row with a non-empty `CATALOG_NAME`,
                    // means catalogs can be listed directly.
                    if (dbSchema.Rows.Count == 0 || dbSchema.Rows[0][CatalogName].ToString() != "")
                    {
                        using (var dbTable = dbConn.GetOleDbSchemaTable(OleDbSchemaGuid.Catalogs, new object[] { null }))
                            foreach (DataRow row in dbTable.Rows)
                                results.Add(row[CatalogName].ToString());
                    }
                    else
                    {
                        // The schema fallback needs a user name to filter on, so without one the
                        // result is empty.
                        if (string.IsNullOrEmpty(user))
                        {
                            return Array.Empty<string>();
                        }

                        dbSchema = dbConn.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[] { null, user });
                        foreach (DataRow row in dbSchema.Rows)
                            results.Add(row[SchemaName].ToString());
                    }
                }

                return results.ToArray();
            }
            finally
            {
                // Only the table last assigned to `dbSchema` is disposed here.
                if (dbSchema != null)
                {
                    dbSchema.Dispose();
                }

                if (dbConn != null && dbConn.State == ConnectionState.Open)
                {
                    dbConn.Close();
                }
            }
        }

        private static OleDbConnection GetConnection(
            bool trustedAuth,
            string provider,
            string dataSource,
            string user,
            string password)
        {
            // Both `provider` and `dataSource` must be non-null. A zero length in either one
            // returns null, which the caller turns into an empty array.
            if (provider.Length == 0 || dataSource.Length == 0)
            {
                return null;
            }

            // The user id and password go into the string unescaped, as given.
            string cnnString = trustedAuth
                ? string.Format(CnnStringIntegratedSecurity, provider, dataSource)
                : string.Format(CnnStringUserIdPassword, provider, dataSource, user, password);

            OleDbConnection connection = null;
            try
            {
                // If the constructor throws, the exception is dropped and null is returned, which
                // also yields an empty array.
                connection = new OleDbConnection(cnnString);
#pragma warning disable 168
            }
            catch (Exception e)
#pragma warning restore 168
            {
#pragma warning disable 168
            }
            return connection;
        }
    }
}
