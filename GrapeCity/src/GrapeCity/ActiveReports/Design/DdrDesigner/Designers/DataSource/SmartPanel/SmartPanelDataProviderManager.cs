/*
 * Maps data provider invariant names to the smart panel's provider categories. At creation the
 * manager takes the SchemaProvider service and walks its available providers once, recording each
 * name against a category; a name it does not recognise is recorded as Other. Later lookups use
 * only that map, so a specific category comes back only for providers the schema provider listed,
 * and the map is not refreshed afterwards.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Win.Internal;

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
		private const string DefaultProviderTypeName = SqlProviderTypeName;

		/// <summary>
		/// Keys are the invariant names as reported, compared case-insensitively because the
		/// dictionary is created with caseInsensitive set to true.
		/// </summary>
		private readonly HybridDictionary _providerTypeMap;
		/// <summary>
		/// Only an initial size hint; the map grows past it when more providers are listed.
		/// </summary>
		private const int ProviderTypeCount = 5;
		private readonly SchemaProvider _schemaProvider;

		/// <summary>
		/// Instances come from Create. The schema provider must not be null, because
		/// PopulateProviderList enumerates it straight away.
		/// </summary>
		private SmartPanelDataProviderManager(SchemaProvider schemaProvider)
		{
			_schemaProvider = schemaProvider;
			_providerTypeMap = new HybridDictionary(ProviderTypeCount, true);
			PopulateProviderList();
		}

		private void PopulateProviderList()
		{
			// A duplicate name, in any casing, overwrites the same entry rather than adding a
			// second one.
			foreach (DataProviderInfo dataProviderInfo in _schemaProvider.AvailableDataProviders)
			{
				AddDictionaryEntry(dataProviderInfo.InvariantName);
			}
		}

		private void AddDictionaryEntry(string providerTypeString)
		{
			// Each test ignores case, so "Sqlite" and "SQLITE" both map to Sqlite; a name that
			// matches none of the constants is still stored, as Other.
			if (String.Equals(providerTypeString, XmlProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.Xml;
			}
			else if (String.Equals(providerTypeString, JsonProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.Json;
			}
			else if (String.Equals(providerTypeString, SqlProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.SqlClient;
			}
			else if (String.Equals(providerTypeString, OleDbProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.OleDb;
			}
			else if (String.Equals(providerTypeString, OracleProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.Oracle;
			}
			else if (String.Equals(providerTypeString, PostgreSqlProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.PostgreSql;
			}
			else if (String.Equals(providerTypeString, CsvProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.Csv;
			}
			else if (String.Equals(providerTypeString, OdbcProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.Odbc;
			}
			else if (String.Equals(providerTypeString, SqliteProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.Sqlite;
			}
			else if (String.Equals(providerTypeString, ExcelProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.Excel;
			}
			else if (String.Equals(providerTypeString, MySqlProviderTypeName, StringComparison.InvariantCultureIgnoreCase))
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.MySql;
			}
			else
			{
				_providerTypeMap[providerTypeString] = SmartPanelProviderType.Other;
			}
		}

		public DataProviderInfo[] AvailableDataProviders => _schemaProvider.AvailableDataProviders;

		public SmartPanelProviderType GetSmartPanelProviderType(string providerType)
		{
			// Upper-cased with the invariant culture. A null or empty name falls back to "SQL".
			providerType = providerType?.ToUpperInvariant();
			if (String.IsNullOrEmpty(providerType))
			{
				providerType = DefaultProviderTypeName;
			}
			// A name missing from the map yields Other even when it is a known kind. For example,
			// "oracle" becomes "ORACLE" and returns Other if no ORACLE provider was listed. The
			// "SQL" default behaves the same way when no SQL provider is listed.
			return _providerTypeMap.Contains(providerType)
				? (SmartPanelProviderType)_providerTypeMap[providerType]
				: SmartPanelProviderType.Other;
		}

		public static SmartPanelDataProviderManager Create(IServiceProvider serviceProvider)
		{
			// The lookup uses as, so a service provider without a SchemaProvider hands null to the
			// constructor.
			SchemaProvider service = serviceProvider.GetService(typeof(SchemaProvider)) as SchemaProvider;
			return new SmartPanelDataProviderManager(service);
		}
	}
}
