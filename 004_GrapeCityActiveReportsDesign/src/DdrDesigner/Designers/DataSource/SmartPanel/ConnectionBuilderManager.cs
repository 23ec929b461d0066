/*
 * Keeps one shared connection builder for the smart panel, chosen from the data provider's smart
 * panel type, and rebuilds it only when a different provider name is requested. Create is the
 * entry point: it either returns the cached manager or constructs a new one, whose constructor
 * asks SmartPanelDataProviderManager to classify the provider and then maps that type to a
 * concrete builder. Each time the cache is replaced, the static ConnectionBuilderChanged event
 * fires with the new manager as sender. Reset disposes the cached builder and clears the cache, so
 * the next Create builds a fresh one whatever provider it is given.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Controls.DataSource.SmartPanel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class ConnectionBuilderManager
    {
        /// <summary>
        /// Static cache shared by every caller in the process; Create and Reset are the only places
        /// that replace it.
        /// </summary>
        private static ConnectionBuilderManager _connectionBuilderManager;
        private readonly IConnectionBuilder _connectionBuilder;
        private readonly string _dataProvider;
        private readonly IServiceProvider _serviceProvider;

        private ConnectionBuilderManager(IServiceProvider serviceProvider, ExpressionInfo connectionString, string dataProvider)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException(nameof(serviceProvider));

            _serviceProvider = serviceProvider;
            _dataProvider = dataProvider;
            _connectionBuilder = CreateConnectionBuilder(connectionString, dataProvider);
        }

        /// <summary>
        /// Returns null whenever no IExpressionEvaluatorService is registered, even for providers
        /// whose builders do not use the evaluator. Only the Xml and Json builders receive the
        /// evaluator; the others get just the connection string.
        /// </summary>
        private IConnectionBuilder CreateConnectionBuilder(ExpressionInfo connectionString, string dataProvider)
        {
            var providerType =
                SmartPanelDataProviderManager.Create(_serviceProvider).GetSmartPanelProviderType(dataProvider);

            var expressionEvaluator = _serviceProvider.GetService<IExpressionEvaluatorService>();
            if (expressionEvaluator == null)
                return null;

            switch (providerType)
            {
                case SmartPanelProviderType.Sql:
                    return new SqlConnectionBuilder
                    {
                        ConnectionString = connectionString
                    };
                case SmartPanelProviderType.OleDb:
                    return new OleDbConnectionBuilder
                    {
                        ConnectionString = connectionString
                    };
                case SmartPanelProviderType.Odbc:
                    return new OdbcConnectionBuilder
                    {
                        ConnectionString = connectionString
                    };
                case SmartPanelProviderType.Oracle:
                    return new OracleConnectionBuilder
                    {
                        ConnectionString = connectionString
                    };
                case SmartPanelProviderType.PostgreSql:
                    return new PostgreSqlConnectionBuilder
                    {
                        ConnectionString = connectionString
                    };
                case SmartPanelProviderType.Xml:
                    return new XmlConnectionBuilder(connectionString, expressionEvaluator);
                case SmartPanelProviderType.Json:
                    return new JsonConnectionBuilder(connectionString, expressionEvaluator);
                case SmartPanelProviderType.Csv:
                    return new CsvConnectionBuilder
                    {
                        ConnectionString = connectionString
                    };
                case SmartPanelProviderType.Sqlite:
                    return new SqliteConnectionBuilder
                    {
                        ConnectionString = connectionString
                    };
                case SmartPanelProviderType.MySql:
                    return new MySqlConnectionBuilder
                    {
                        ConnectionString = connectionString
                    };
                case SmartPanelProviderType.Excel:
                    return new ExcelConnectionBuilder
                    {
                        ConnectionString = connectionString
                    };
                // Every provider type without its own case, such as Other, gets a builder that
                // edits the connection string as a plain expression.
                default:
                    return new ExpressionConnectionBuilder(connectionString);
            }
        }

        #region Properties

        private string DataProvider
        {
            get
            {
                return _dataProvider;
            }
        }

        public IConnectionBuilder ConnectionBuilder
        {
            get
            {
                return _connectionBuilder;
            }
        }

        #endregion

        #region ConnectionBuilderChanged event

        public static event EventHandler ConnectionBuilderChanged;

        /// <summary>
        /// Create assigns the cache before calling this, so handlers receive the newly built
        /// manager as sender.
        /// </summary>
        private static void OnConnectionBuilderChanged()
        {
            if (ConnectionBuilderChanged != null)
            {
                ConnectionBuilderChanged(_connectionBuilderManager, EventArgs.Empty);
            }
        }

        #endregion

        #region public static methods

        /// <summary>
        /// A repeat call with the same provider ignores its service provider and connection string.
        /// For example, Create(sp, cs1, "SQL") followed by Create(sp, cs2, "sql") returns the first
        /// manager, whose builder still holds cs1, and raises no event.
        /// </summary>
        public static ConnectionBuilderManager Create(IServiceProvider serviceProvider, ExpressionInfo connectionString, string dataProvider)
        {
            if (_connectionBuilderManager == null)
            {
                _connectionBuilderManager = new ConnectionBuilderManager(serviceProvider, connectionString, dataProvider);
                OnConnectionBuilderChanged();
                return _connectionBuilderManager;
            }

            // The comparison is case-insensitive and culture-invariant, and two null provider
            // names count as equal.
            if (string.Compare(dataProvider, _connectionBuilderManager.DataProvider, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
            {
                _connectionBuilderManager = new ConnectionBuilderManager(serviceProvider, connectionString, dataProvider);
                OnConnectionBuilderChanged();
                return _connectionBuilderManager;
            }

            return _connectionBuilderManager;
        }

        /// <summary>
        /// Call this when the cached builder must not be reused. Disposing happens before the
        /// reference is dropped, so any later use of the old ConnectionBuilder sees a disposed
        /// object.
        /// </summary>
        public static void Reset()
        {
            if (_connectionBuilderManager != null)
            {
                if (_connectionBuilderManager.ConnectionBuilder != null)
                {
                    _connectionBuilderManager.ConnectionBuilder.Dispose();
                }
            }

            _connectionBuilderManager = null;
        }

        #endregion
    }
}
