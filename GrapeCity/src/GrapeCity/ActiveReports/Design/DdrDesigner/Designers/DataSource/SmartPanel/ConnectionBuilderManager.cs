/*
 * Keeps one shared manager in a static field and hands out the connection builder it created for a
 * given data provider name. Create reuses the cached instance while the requested provider name
 * matches the cached one case-insensitively; otherwise it builds a new instance and raises the
 * static ConnectionBuilderChanged event. The builder itself is chosen once, in the constructor, by
 * mapping the provider name to a smart-panel provider type. Reset disposes the cached builder and
 * clears the cache, so the next Create always builds afresh.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
using JsonConnectionBuilder = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider.JsonConnectionBuilder;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class ConnectionBuilderManager
	{
		/// <summary>
		/// The single cached instance shared by all callers; only Create replaces it and only Reset
		/// clears it.
		/// </summary>
		private static ConnectionBuilderManager _connectionBuilderManager;
		/// <summary>
		/// Set once in the constructor and can be null when the service provider offers no
		/// IExpressionEvaluatorService.
		/// </summary>
		private readonly IConnectionBuilder _connectionBuilder;
		private readonly string _dataProvider;
		private readonly IServiceProvider _serviceProvider;

		/// <summary>
		/// Reached only through Create; _serviceProvider must be assigned before
		/// CreateConnectionBuilder runs because that method reads it.
		/// </summary>
		private ConnectionBuilderManager(IServiceProvider serviceProvider, ExpressionInfo expressionInfo, string dataProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException(nameof(serviceProvider));
			}
			_serviceProvider = serviceProvider;
			_dataProvider = dataProvider;
			_connectionBuilder = CreateConnectionBuilder(expressionInfo, dataProvider);
		}

		/// <summary>
		/// The evaluator check comes before the type checks, so a missing
		/// IExpressionEvaluatorService yields null even for Csv and Excel, whose builders do not
		/// use the evaluator.
		/// </summary>
		private IConnectionBuilder CreateConnectionBuilder(ExpressionInfo expressionInfo, string dataProvider)
		{
			var manager = SmartPanelDataProviderManager.Create(_serviceProvider);
			var smartPanelProviderType = manager.GetSmartPanelProviderType(dataProvider);

			var expressionEvaluatorService = _serviceProvider.GetService<IExpressionEvaluatorService>();
			if (expressionEvaluatorService == null)
			{
				return null;
			}

			if (smartPanelProviderType == SmartPanelProviderType.OleDb)
			{
				return new OleDbConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}
			if (smartPanelProviderType == SmartPanelProviderType.SqlClient)
			{
				return new SqlConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}
			if (smartPanelProviderType == SmartPanelProviderType.Oracle)
			{
				return new OracleConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}
			if (smartPanelProviderType == SmartPanelProviderType.PostgreSql)
			{
				return new PostgreSqlConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}
			if (smartPanelProviderType == SmartPanelProviderType.AnalysisServices)
			{
				return new AnalysisServicesConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}
			if (smartPanelProviderType == SmartPanelProviderType.Xml)
			{
				return new XmlConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}

			if (smartPanelProviderType == SmartPanelProviderType.Json)
			{
				return new JsonConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}

			if (smartPanelProviderType == SmartPanelProviderType.Csv)
			{
				// Csv and Excel builders take no evaluator and receive the expression through
				// their ConnectionString property instead of a constructor.
				return new CsvConnectionBuilder { ConnectionString = expressionInfo };
			}

			if (smartPanelProviderType == SmartPanelProviderType.Sqlite)
			{
				return new SqliteConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}

			if (smartPanelProviderType == SmartPanelProviderType.MySql)
			{
				return new MySqlConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}
			if (smartPanelProviderType == SmartPanelProviderType.Excel)
			{
				return new ExcelConnectionBuilder { ConnectionString = expressionInfo };
			}
			if (smartPanelProviderType == SmartPanelProviderType.Odbc)
			{
				return new OdbcConnectionBuilder(expressionInfo, expressionEvaluatorService);
			}
			// Any provider type not matched above gets a builder that wraps the raw expression.
			return new ExpressionConnectionBuilder(expressionInfo);
		}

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

		/// <summary>
		/// Static, so handlers stay attached across instances; it fires only when Create builds a
		/// new instance, never on reuse or Reset.
		/// </summary>
		public static event EventHandler ConnectionBuilderChanged;

		private static void OnConnectionBuilderChanged()
		{
			if (ConnectionBuilderChanged != null)
			{
				// The sender is the newly cached instance, because Create assigns the field before
				// calling this method.
				ConnectionBuilderChanged(_connectionBuilderManager, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Example: Create(sp, e1, "SQL") followed by Create(sp, e2, "sql") returns the first
		/// instance and ignores e2 and the second service provider; a following Create(sp, e3,
		/// "OLEDB") builds a new instance and raises the event.
		/// </summary>
		public static ConnectionBuilderManager Create(
			IServiceProvider serviceProvider, ExpressionInfo expressionInfo, string dataProvider)
		{
			if (_connectionBuilderManager == null)
			{
				_connectionBuilderManager = new ConnectionBuilderManager(
					serviceProvider, expressionInfo, dataProvider);
				OnConnectionBuilderChanged();
				return _connectionBuilderManager;
			}

			// string.Compare treats two nulls as equal, so a null provider name reuses an instance
			// that was also created with null.
			if (string.Compare(dataProvider, _connectionBuilderManager.DataProvider, true, CultureInfo.InvariantCulture) != 0)
			{
				_connectionBuilderManager = new ConnectionBuilderManager(
					serviceProvider, expressionInfo, dataProvider);
				OnConnectionBuilderChanged();
				return _connectionBuilderManager;
			}

			return _connectionBuilderManager;
		}

		/// <summary>
		/// Clears the cache without raising ConnectionBuilderChanged; callers holding the old
		/// builder keep a disposed object.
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
	}
}
