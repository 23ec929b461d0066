/*
 * Works out per-provider defaults from a provider name: whether the query designer applies, which
 * schema provider type to use and which adapter type the default factory supplies. It also turns
 * optional editor type names into Type objects. An explicit adapter or schema value always takes
 * precedence over the computed default. DataProviderDefaults calls these helpers with null current
 * values, and the configuration handler passes values read from XML attributes.
 */
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using System;

namespace GrapeCity.ActiveReports.Configuration
{
    internal static class DataProviderUtils
    {
        /// <summary>
        /// Each name is resolved with Type.GetType, with throwOnError false and ignoreCase true. A
        /// null or empty name gives null without a lookup, and a type that is not found gives null
        /// instead of a TypeLoadException. The two results are independent, so one can be null
        /// while the other resolves.
        /// </summary>
        public static (Type? CommandEditorType, Type? ConnectEditorType) GetEditorTypes(string? commandEditorTypeName, string? connectEditorTypeName)
        {
            var commandTextEditorType = !string.IsNullOrEmpty(commandEditorTypeName) ?
                Type.GetType(commandEditorTypeName, false, true) : null;
            var connectStringEditorType = !string.IsNullOrEmpty(connectEditorTypeName) ?
                Type.GetType(connectEditorTypeName, false, true) : null;

            return (commandTextEditorType, connectStringEditorType);
        }

        /// <summary>
        /// A non-empty currentAdapter is returned unchanged. Otherwise the default factory is asked
        /// for an adapter for the name.
        /// </summary>
        public static string? ResolveAdapterAssemblyName(string name, string? currentAdapter)
        {
            if (!string.IsNullOrEmpty(currentAdapter))
            {
                return currentAdapter;
            }

            // Use default adapter name from DataProvidersFactory
            var adapter = (object)DefaultDataProvidersFactory.Instance.GetAdapter(name);
            // The result is the assembly-qualified name of the adapter's runtime type, or null
            // when GetAdapter returns null. The cast to object lets the null-conditional operator
            // apply here.
            return adapter?.GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// A non-empty currentSchema wins. Otherwise the name picks a built-in schema provider
        /// type, and names without one, such as JSON, CSV, ODBC, OBJECT and DATASET, give null.
        /// </summary>
        public static string? ResolveSchemaProviderAssemblyName(string name, string? currentSchema)
        {
            if (!string.IsNullOrEmpty(currentSchema))
            {
                return currentSchema;
            }

            // A switch on string constants compares exactly and case-sensitively, so "SQL" maps to
            // the MSSQL schema provider while "sql" falls through to null. SQLITE and MSSQLITE
            // both map to SQLiteSchemaProvider.
            string? schemaName = name switch
            {
                DataProviderDefaults.SqlProviderName => typeof(MssqlSchemaProvider).AssemblyQualifiedName,
                DataProviderDefaults.OleDbProviderName => typeof(OleDbSchemaProvider).AssemblyQualifiedName,
                DataProviderDefaults.OracleProviderName => typeof(OracleSchemaProvider).AssemblyQualifiedName,
                DataProviderDefaults.PgProviderName => typeof(PostgreSQLSchemaProvider).AssemblyQualifiedName,
                DataProviderDefaults.SqliteProviderName => typeof(SQLiteSchemaProvider).AssemblyQualifiedName,
                DataProviderDefaults.MsSqliteProviderName => typeof(SQLiteSchemaProvider).AssemblyQualifiedName,
                DataProviderDefaults.MySqlProviderName => typeof(MySQLSchemaProvider).AssemblyQualifiedName,
                DataProviderDefaults.ExcelProviderName => typeof(ExcelSchemaProvider).AssemblyQualifiedName,
                DataProviderDefaults.XmlProviderName => typeof(XmlSchemaProvider).AssemblyQualifiedName,
                _ => null
            };

            return schemaName;
        }

        /// <summary>
        /// True for ten keys, SQL, OLEDB, ORACLE, POSTGRESQL, MYSQL, SQLITE, JSON, EXCEL, XML and
        /// CSV, compared ignoring case, so "Json" gives true and "ODBC" or "MSSQLITE" gives false.
        /// </summary>
        public static bool IsQueryDesignerSupported(string providerName) =>
            string.Equals(providerName, DataProviderDefaults.SqlProviderName, System.StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(providerName, DataProviderDefaults.OleDbProviderName, System.StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(providerName, DataProviderDefaults.OracleProviderName, System.StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(providerName, DataProviderDefaults.PgProviderName, System.StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(providerName, DataProviderDefaults.MySqlProviderName, System.StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(providerName, DataProviderDefaults.SqliteProviderName, System.StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(providerName, DataProviderDefaults.JsonProviderName, System.StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(providerName, DataProviderDefaults.ExcelProviderName, System.StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(providerName, DataProviderDefaults.XmlProviderName, System.StringComparison.InvariantCultureIgnoreCase) ||
            string.Equals(providerName, DataProviderDefaults.CsvProviderName, System.StringComparison.InvariantCultureIgnoreCase);
    }
}
