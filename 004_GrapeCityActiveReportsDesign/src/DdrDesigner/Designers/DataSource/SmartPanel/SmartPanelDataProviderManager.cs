/*
 * Classifies data provider names into the kinds the smart panel distinguishes. Create reads the
 * provider list from the configuration manager and passes it to the private constructor. The
 * constructor fills a case-insensitive map from each provider's invariant name to a
 * SmartPanelProviderType. After construction the map is only read: GetSmartPanelProviderType looks
 * names up in it, and AvailableDataProviders returns the array the map was built from.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;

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
  private const string DefaultProviderTypeName = "SQL";
  /// <summary>
  /// Keyed by invariant name as spelled in the configuration and written only during construction.
  /// A provider whose name matches none of the known kinds is still stored, with the value Other.
  /// </summary>
  private readonly HybridDictionary _providerTypeMap;
  private const int ProviderTypeCount = 5;
  private readonly DataProviderInfo[] _dataProviderInfos;

  private SmartPanelDataProviderManager(DataProviderInfo[] dataProviderInfos)
  {
    this._dataProviderInfos = dataProviderInfos;
    // The map must exist before PopulateProviderList writes into it. The second argument makes key
    // comparison case-insensitive, and 5 is only the initial size.
    this._providerTypeMap = new HybridDictionary(5, true);
    this.PopulateProviderList();
  }

  private void PopulateProviderList()
  {
    // Names that differ only in case share one key, and the later entry overwrites the earlier
    // with the same kind, because the kind depends only on the name. HybridDictionary rejects a
    // null key, so each InvariantName must be non-null.
    foreach (DataProviderInfo dataProviderInfo in this._dataProviderInfos)
      this.AddDictionaryEntry(dataProviderInfo.InvariantName);
  }

  /// <summary>
  /// Matching ignores case, and so does the map, so the kind is found under any spelling. Names
  /// matching none of the constants map to Other.
  /// </summary>
  private void AddDictionaryEntry(string providerType)
  {
    if (string.Equals(providerType, "XML", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.Xml;
    else if (string.Equals(providerType, "JSON", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.Json;
    else if (string.Equals(providerType, "SQL", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.SqlClient;
    else if (string.Equals(providerType, "OLEDB", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.OleDb;
    else if (string.Equals(providerType, "ORACLE", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.Oracle;
    else if (string.Equals(providerType, "POSTGRESQL", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.PostgreSql;
    else if (string.Equals(providerType, "CSV", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.Csv;
    else if (string.Equals(providerType, "ODBC", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.Odbc;
    else if (string.Equals(providerType, "SQLITE", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.Sqlite;
    else if (string.Equals(providerType, "EXCEL", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.Excel;
    else if (string.Equals(providerType, "MYSQL", StringComparison.InvariantCultureIgnoreCase))
      this._providerTypeMap[providerType] = SmartPanelProviderType.MySql;
    else
      this._providerTypeMap[providerType] = SmartPanelProviderType.Other;
  }

  public DataProviderInfo[] AvailableDataProviders => this._dataProviderInfos;

  public SmartPanelProviderType GetSmartPanelProviderType(string dataProvider)
  {
    // The map lookup ignores case, so a provider is found whatever the case of its invariant name.
    dataProvider = dataProvider?.ToUpperInvariant();
    // Null or empty input falls back to SQL. That gives SqlClient only when a provider named SQL,
    // in any case, was configured; otherwise the lookup below misses and the result is Other.
    if (string.IsNullOrEmpty(dataProvider))
      dataProvider = "SQL";
    // Example: "xml" becomes "XML" and returns Xml if a provider with the invariant name Xml was
    // registered. Two cases both give Other: a name absent from the map, and a registered name
    // that matched none of the constants.
    return this._providerTypeMap.Contains(dataProvider) ? (SmartPanelProviderType) this._providerTypeMap[dataProvider] : SmartPanelProviderType.Other;
  }

  /// <summary>
  /// ToArray copies the DataProviders sequence, so the manager keeps a snapshot taken when it is
  /// created.
  /// </summary>
  public static SmartPanelDataProviderManager Create(IServiceProvider serviceProvider)
  {
    // The designer's configuration manager is held in the global services (the designers' EnsureConfigurationManager),
    // not in the designer's own service container.
    return new SmartPanelDataProviderManager(GrapeCity.ActiveReports.Design.Tools.GlobalServicesExtensions.EnsureConfigurationManager(GrapeCity.ActiveReports.Design.GlobalServices.Instance, serviceProvider).DataProviders.ToArray());
  }
}
