/*
 * Keeps one static ConnectionBuilderManager that holds a connection builder matched to the data
 * provider of the data source being edited. Create reuses the cached manager while the provider
 * name stays the same, ignoring case, and otherwise builds a new one and raises
 * ConnectionBuilderChanged with it as sender. Reset disposes the current builder and clears the
 * cache, so the next Create builds afresh. The provider name is mapped to a
 * SmartPanelProviderType, and that type selects the builder class.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class ConnectionBuilderManager
    {
        /// <summary>
        /// Shared by every caller; Create replaces it and Reset clears it.
        /// </summary>
        private static ConnectionBuilderManager _connectionBuilderManager;

        private readonly IConnectionBuilder _connectionBuilder;

        private readonly string _dataProvider;

        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Static event, so subscribers stay attached across managers and receive the current
        /// cached manager as sender.
        /// </summary>
        public static event EventHandler ConnectionBuilderChanged;

        private ConnectionBuilderManager(IServiceProvider serviceProvider, ExpressionInfo connectionString, string provider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            // Assigned before CreateConnectionBuilder runs, because that method reads
            // _serviceProvider.
            _serviceProvider = serviceProvider;
            _dataProvider = provider;
            _connectionBuilder = CreateConnectionBuilder(connectionString, provider);
        }

        private IConnectionBuilder CreateConnectionBuilder(ExpressionInfo connectionString, string dataProvider)
        {
            var provider = SmartPanelDataProviderManager.Create(_serviceProvider).GetSmartPanelProviderType(dataProvider);
            // Without an IExpressionEvaluatorService the method returns null for every provider,
            // so ConnectionBuilder can be null.
            if (_serviceProvider.GetService(typeof(IExpressionEvaluatorService)) is not IExpressionEvaluatorService service)
            {
                return null;
            }
            if (provider == SmartPanelProviderType.OleDb)
            {
                return new OleDbConnectionBuilder() { ConnectionString = connectionString };
            }
            if (provider == SmartPanelProviderType.SqlServer)
            {
                return new SqlConnectionBuilder() { ConnectionString = connectionString };
            }
            if (provider == SmartPanelProviderType.Oracle)
            {
                return new OracleConnectionBuilder() { ConnectionString = connectionString };
            }
            if (provider == SmartPanelProviderType.PostgreSql)
            {
                return new PostgreSqlConnectionBuilder() { ConnectionString = connectionString };
            }
            if (provider == SmartPanelProviderType.Xml)
            {
                return new XmlConnectionBuilder(connectionString, service);
            }
            if (provider == SmartPanelProviderType.Json)
            {
                return new JsonConnectionBuilder(connectionString, service);
            }
            if (provider == SmartPanelProviderType.Csv)
            {
                return new CsvConnectionBuilder() { ConnectionString = connectionString };
            }
            if (provider == SmartPanelProviderType.Sqlite)
            {
                return new SqliteConnectionBuilder() { ConnectionString = connectionString };
            }
            if (provider == SmartPanelProviderType.MySql)
            {
                return new MySqlConnectionBuilder() { ConnectionString = connectionString };
            }
            if (provider == SmartPanelProviderType.Excel)
            {
                return new ExcelConnectionBuilder() { ConnectionString = connectionString };
            }
            if (provider == SmartPanelProviderType.Odbc)
            {
                return new OdbcConnectionBuilder() { ConnectionString = connectionString };
            }
            // Provider types with no dedicated builder fall back to ExpressionConnectionBuilder,
            // which receives the connection string through its constructor.
            return new ExpressionConnectionBuilder(connectionString);
        }

        private string DataProvider => _dataProvider;

        public IConnectionBuilder ConnectionBuilder => _connectionBuilder;

        private static void OnConnectionBuilderChanged()
        {
            ConnectionBuilderManager.ConnectionBuilderChanged?.Invoke(_connectionBuilderManager, EventArgs.Empty);
        }

        /// <summary>
        /// Example: Create(sp, a, "P1") builds a manager and raises the event; a later Create(sp,
        /// b, "p1") matches ignoring case and returns the same manager, which still holds the
        /// builder made from a, and raises nothing; Create(sp, b, "P2") replaces the manager and
        /// raises the event again.
        /// </summary>
        public static ConnectionBuilderManager Create(IServiceProvider serviceProvider, ExpressionInfo connectionString, string provider)
        {
            if (_connectionBuilderManager == null)
            {
                _connectionBuilderManager = new ConnectionBuilderManager(serviceProvider, connectionString, provider);
                OnConnectionBuilderChanged();
            }
            else if (string.Compare(provider, _connectionBuilderManager.DataProvider, ignoreCase: true, CultureInfo.InvariantCulture) != 0)
            {
                _connectionBuilderManager = new ConnectionBuilderManager(serviceProvider, connectionString, provider);
                OnConnectionBuilderChanged();
            }
            return _connectionBuilderManager;
        }

        public static void Reset()
        {
            // Both the manager and its builder may be null, so Reset can be called when nothing is
            // cached.
            _connectionBuilderManager?.ConnectionBuilder?.Dispose();
            _connectionBuilderManager = null;
        }
    }
}
