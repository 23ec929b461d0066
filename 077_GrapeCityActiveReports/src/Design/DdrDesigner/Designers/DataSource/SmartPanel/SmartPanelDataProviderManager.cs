/*
 * Builds a map from the invariant name of each data provider reported by the designer's data
 * source service to a SmartPanelProviderType, then answers lookups against it. Create fetches the
 * service and passes it to the private constructor, which fills the map at once; the map is not
 * rebuilt, so a name absent at that moment resolves to Other. Known names such as XML, JSON or SQL
 * get their own type, and any other reported name gets Other.
 */
using System;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class SmartPanelDataProviderManager
    {
        private const string XmlProviderTypeName = "XML";
        private const string JsonProviderTypeName = "JSON";
        private const string SqlProviderTypeName = "SQL";
        private const string OleDbProviderTypeName = "OLEDB";
        private const string OracleProviderTypeName = "ORACLE";
        private const string PostgreSqlProviderTypeName = "POSTGRESQL";
        private const string OdbcProviderTypeName = "ODBC";
        private const string CsvProviderTypeName = "CSV";
        private const string SqliteProviderTypeName = "SQLITE";
        private const string MySqlProviderTypeName = "MYSQL";
        private const string ExcelProviderTypeName = "EXCEL";
        /// <summary>
        /// Used when a lookup gets a null or empty name; since it equals the SQL name, such lookups
        /// yield SqlClient only if the service reported a SQL provider.
        /// </summary>
        private const string DefaultProviderTypeName = SqlProviderTypeName;

        private readonly HybridDictionary _providerTypeMap;
        private const int ProviderTypeCount = 5;
        private readonly Win.Internal.IDataSourceService _schemaProvider;

        private SmartPanelDataProviderManager(Win.Internal.IDataSourceService schemaProvider)
        {
            _schemaProvider = schemaProvider;
            // The second argument makes key comparison ignore case; ProviderTypeCount is only an
            // initial size, and the dictionary still grows past five entries.
            _providerTypeMap = new HybridDictionary(ProviderTypeCount, true);
            PopulateProviderList();
        }

        private void PopulateProviderList()
        {
            foreach (var info in _schemaProvider.AvailableDataProviders)
                AddDictionaryEntry(info.InvariantName);
        }

        /// <summary>
        /// Compares the name with each known constant in turn and stores the first match; the
        /// indexer overwrites, so a name reported twice in any casing keeps one entry instead of
        /// throwing as Add would.
        /// </summary>
        private void AddDictionaryEntry(string providerName)
        {
            if (string.Equals(providerName, XmlProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.Xml;
            else if (string.Equals(providerName, JsonProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.Json;
            else if (string.Equals(providerName, DefaultProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.SqlClient;
            else if (string.Equals(providerName, OleDbProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.OleDb;
            else if (string.Equals(providerName, OracleProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.Oracle;
            else if (string.Equals(providerName, PostgreSqlProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.PostgreSql;
            else if (string.Equals(providerName, CsvProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.Csv;
            else if (string.Equals(providerName, OdbcProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.Odbc;
            else if (string.Equals(providerName, SqliteProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.Sqlite;
            else if (string.Equals(providerName, ExcelProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.Excel;
            else if (string.Equals(providerName, MySqlProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
                _providerTypeMap[providerName] = SmartPanelProviderType.MySql;
            else
                _providerTypeMap[providerName] = SmartPanelProviderType.Other;
        }

        /// <summary>
        /// Passes the service's list through unchanged, read again on each access rather than taken
        /// from the map.
        /// </summary>
        public GrapeCity.ActiveReports.Configuration.DataProviderInfo[] AvailableDataProviders => _schemaProvider.AvailableDataProviders;

        public SmartPanelProviderType GetSmartPanelProviderType(string providerName)
        {
            // For example, null becomes "SQL" below and yields SqlClient, while "sqlite" becomes
            // "SQLITE" and yields Sqlite if that provider was reported.
            providerName = providerName?.ToUpper();

            if (string.IsNullOrEmpty(providerName))
                providerName = DefaultProviderTypeName;

            // The map is keyed by each provider's name as reported and compares keys without
            // regard to case; a name not found this way yields Other.
            return _providerTypeMap.Contains(providerName)
                ? (SmartPanelProviderType)_providerTypeMap[providerName]
                : SmartPanelProviderType.Other;
        }

        /// <summary>
        /// The only way to build an instance; the service is fetched by type and cast with as.
        /// </summary>
        public static SmartPanelDataProviderManager Create(IServiceProvider serviceProvider)
        {
            var schemaProvider = serviceProvider.GetService(typeof(Win.Internal.IDataSourceService)) as GrapeCity.ActiveReports.Design.Win.Internal.IDataSourceService;
            return new SmartPanelDataProviderManager(schemaProvider);
        }
    }
}
