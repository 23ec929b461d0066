/*
 * Builds the list of data providers available to reports. Create starts from the built-in set
 * returned by GetDefaultDataProviders, then reads each Extension element of a configuration
 * section and adds or replaces an entry keyed by its Name. For several known database names it
 * fills in a default adapter type, a default schema provider type and query designer support when
 * the element leaves them out. Keys compare without regard to case, so a configured entry replaces
 * a built-in one of the same name in any casing.
 */
using System;
using System.Xml;
using System.Configuration;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.Testing;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed partial class DataProviderSectionHandler : IConfigurationSectionHandler
	{
		/// <summary>
		/// Element and attribute names read from each configuration entry; XML lookups by these
		/// names are case-sensitive.
		/// </summary>
		private const string ExtensionNodeName = "Extension";
		private const string NameAttributeName = "Name";
		private const string TypeAttributeName = "Type";
		private const string AdapterTypeAttributeName = "AdapterType";
		private const string SchemaProviderTypeAttributeName = "SchemaProviderType";
		private const string QueryDesignerSupportedAttributeName = "QueryDesignerSupported";
		private const string DisplayNameAttributeName = "DisplayName";
		private const string CommandTextEditorTypeName = "CommandTextEditorType";
		private const string ConnectStringEditorTypeName = "ConnectStringEditorType";

		/// <summary>
		/// Provider keys. The provider dictionary ignores case, but the is-pattern tests in Create
		/// compare against these exact upper-case strings.
		/// </summary>
		private const string OdbcProviderName = "ODBC";
		private const string SqlProviderName = "SQL";
		private const string ObjectProviderName = "OBJECT";
		private const string DataSetProviderName = "DATASET";
		private const string OleDbProviderName = "OLEDB";
		private const string TestingProviderName = "TESTING";
		private const string XmlProviderName = "XML";
		private const string JsonProviderName = "JSON";
		private const string CsvProviderName = "CSV";
		private const string ExcelProviderName = "EXCEL";
		private const string MySqlProviderName = "MYSQL";
		private const string PgProviderName = "POSTGRESQL";
		private const string SqliteProviderName = "SQLITE";

		public object Create(Object parent, Object configContext, XmlNode section)
		{
			// Defaults go in first so that configured entries with the same name can replace them
			// below.
			HybridDictionary providersList = GetDefaultDataProviders();

			foreach (XmlNode child in section.ChildNodes)
			{
				// Comments, text nodes and elements with any other name are skipped.
				if (child.Name != ExtensionNodeName) continue;

				XmlAttribute nameAttr = child.Attributes[NameAttributeName];
				XmlAttribute typeAttr = child.Attributes[TypeAttributeName];
				XmlAttribute adapterType = child.Attributes[AdapterTypeAttributeName];
				XmlAttribute schemaProviderType = child.Attributes[SchemaProviderTypeAttributeName];
				XmlAttribute displayName = child.Attributes[DisplayNameAttributeName];
				XmlAttribute commandTextEditorType = child.Attributes[CommandTextEditorTypeName];
				XmlAttribute connectStringEditorType = child.Attributes[ConnectStringEditorTypeName];
				XmlAttribute QueryDesignerSupportedAttr = child.Attributes[QueryDesignerSupportedAttributeName];
				// Name and Type must both be present and non-empty; an entry missing either is
				// ignored, and any default of that name stays.
				if (!IsValidAttribute(nameAttr) || !IsValidAttribute(typeAttr)) continue;

				string provType = typeAttr.Value;
				string adapterTypeStr = adapterType?.Value;
				string schemaProviderStr = schemaProviderType?.Value;
				string extName = nameAttr.Value;
				string displayNameStr = displayName?.Value;
				// An absent or unparsable value such as "yes" falls back to the name check:
				// Name="oledb" then gives true, and Name="JSON" gives false.
				if (!bool.TryParse(QueryDesignerSupportedAttr?.Value, out var isQueryDesignerSupported))
				{
					isQueryDesignerSupported = IsQueryDesignerSupported(extName);
				}

				// Name="CSV" with no DisplayName is shown as CSV.
				if (string.IsNullOrEmpty(displayNameStr))
				{
					displayNameStr = extName;
				}

				// Any exception while building this entry drops only this entry and the loop
				// continues; an existing default of the same name survives, because it is removed
				// only just before the new entry is added.
				try
				{
					if (!string.IsNullOrEmpty(provType))
					{
						DataProviderInfo dpInfo;
						bool hasCommandTextEditorType = IsValidAttribute(commandTextEditorType);
						bool hasConnectStringEditorType = IsValidAttribute(connectStringEditorType);

						// Editor types are resolved only when at least one is given. Type.GetType
						// with throwOnError false and ignoreCase true returns null for a type it
						// cannot find, so that editor is left unset and the entry is still kept.
						if (hasCommandTextEditorType || hasConnectStringEditorType)
						{
							Type commandTextEditorTypeValue = null;
							if (hasCommandTextEditorType)
							{
								commandTextEditorTypeValue = Type.GetType(commandTextEditorType.Value, false, true);
							}

							Type connectStringEditorTypeValue = null;
							if (hasConnectStringEditorType)
							{
								connectStringEditorTypeValue = Type.GetType(connectStringEditorType.Value, false, true);
							}

							dpInfo = new DataProviderInfo(extName, provType, displayNameStr, commandTextEditorTypeValue, connectStringEditorTypeValue, isQueryDesignerSupported, adapterTypeStr, schemaProviderStr, fromConfigFile: true);
						}
						else
						{
							dpInfo = new DataProviderInfo(extName, provType, displayNameStr, isQueryDesignerSupported, adapterTypeStr, schemaProviderStr, fromConfigFile: true);
						}

						// For these names, a missing adapter is filled with the assembly-qualified
						// name of the object returned by the default factory's
						// GetAdapter(extName). The match is case-sensitive, so Name="mysql" skips
						// this step.
						if (extName is MySqlProviderName or "ORACLE" or PgProviderName or SqliteProviderName or "MSSQLITE")
						{
							if (string.IsNullOrEmpty(dpInfo.AdapterAssemblyQualifiedName))
							{
								string adapterTypeStrFromProvider = DefaultDataProvidersFactory.Instance.GetAdapter(extName).GetType().AssemblyQualifiedName;
								// DataProviderInfo is rebuilt rather than modified; the resolved
								// editor types are carried over and only the adapter name changes.
								dpInfo = new DataProviderInfo(extName, provType, displayNameStr, dpInfo.CommandTextEditorType, dpInfo.ConnectStringEditorType, isQueryDesignerSupported, adapterTypeStrFromProvider, schemaProviderStr, fromConfigFile: true);	
							}
						}

						// Each of these blocks fills in a built-in schema provider for one
						// database name when none was configured, and forces query designer
						// support on whatever the attribute said. For example, Extension with
						// Name="MYSQL" and a Type but nothing else ends up with the default
						// adapter, MySQLSchemaProvider and the query designer on.
						if (extName is "ORACLE" && string.IsNullOrEmpty(dpInfo.SchemaProviderAssemblyQualifiedName))
						{
							string schemaProviderStrFromProvider = typeof(OracleSchemaProvider).AssemblyQualifiedName;
							dpInfo = new DataProviderInfo(extName, provType, displayNameStr, dpInfo.CommandTextEditorType, dpInfo.ConnectStringEditorType, true, dpInfo.AdapterAssemblyQualifiedName, schemaProviderStrFromProvider, fromConfigFile: true);
						}

						if (extName is PgProviderName && string.IsNullOrEmpty(dpInfo.SchemaProviderAssemblyQualifiedName))
						{
							string schemaProviderStrFromProvider = typeof(PostgreSQLSchemaProvider).AssemblyQualifiedName;
							dpInfo = new DataProviderInfo(extName, provType, displayNameStr, dpInfo.CommandTextEditorType, dpInfo.ConnectStringEditorType, true, dpInfo.AdapterAssemblyQualifiedName, schemaProviderStrFromProvider, fromConfigFile: true);
						}

						if (extName is SqliteProviderName or "MSSQLITE")
						{
							if (string.IsNullOrEmpty(dpInfo.SchemaProviderAssemblyQualifiedName))
							{
								string schemaProviderStrFromProvider = typeof(SQLiteSchemaProvider).AssemblyQualifiedName;
								dpInfo = new DataProviderInfo(extName, provType, displayNameStr, dpInfo.CommandTextEditorType, dpInfo.ConnectStringEditorType, true, dpInfo.AdapterAssemblyQualifiedName, schemaProviderStrFromProvider, fromConfigFile: true);
							}
						}

						if (extName is MySqlProviderName && string.IsNullOrEmpty(dpInfo.SchemaProviderAssemblyQualifiedName))
						{
							string schemaProviderStrFromProvider = typeof(MySQLSchemaProvider).AssemblyQualifiedName;
							dpInfo = new DataProviderInfo(extName, provType, displayNameStr, dpInfo.CommandTextEditorType, dpInfo.ConnectStringEditorType, true, dpInfo.AdapterAssemblyQualifiedName, schemaProviderStrFromProvider, fromConfigFile: true);
						}

						if (extName is ExcelProviderName && string.IsNullOrEmpty(dpInfo.SchemaProviderAssemblyQualifiedName))
						{
							string schemaProviderStrFromProvider = typeof(ExcelSchemaProvider).AssemblyQualifiedName;
							dpInfo = new DataProviderInfo(extName, provType, displayNameStr, dpInfo.CommandTextEditorType, dpInfo.ConnectStringEditorType, true, dpInfo.AdapterAssemblyQualifiedName, schemaProviderStrFromProvider, fromConfigFile: true);	
						}

						// Rewrites already stored value for provider with the same name. This is ok because we need to allow users to override settings in config file.
						if (providersList.Contains(extName))
						{
							providersList.Remove(extName);
						}
						// Because keys ignore case, Name="sql" replaces the built-in SQL entry,
						// and the stored key becomes "sql".
						providersList.Add(extName, dpInfo);
					}
				}
				// If we find faulty/unrecognized datatype, just ignore it
				catch (Exception)
				{
				}
			}

			// Create returns a DataProviderInfoCollection filled from the dictionary values, not
			// the dictionary itself.
			DataProviderInfoCollection col = new DataProviderInfoCollection();
			foreach (DataProviderInfo info in providersList.Values)
				col.Add(info);

			return col;
		}

		/// <summary>
		/// True only for an attribute that is present and has a non-empty value; whitespace counts
		/// as non-empty.
		/// </summary>
		private static bool IsValidAttribute(XmlAttribute attribute)
		{
			return (!string.IsNullOrEmpty(attribute?.Value));
		}

		/// <summary>
		/// Default query designer support for configured entries is limited to SQL and OLEDB,
		/// compared ignoring case.
		/// </summary>
		private bool IsQueryDesignerSupported(string providerName)
		{
			return string.Equals(providerName, SqlProviderName, StringComparison.InvariantCultureIgnoreCase)
				|| string.Equals(providerName, OleDbProviderName, StringComparison.InvariantCultureIgnoreCase);
		}

		internal static HybridDictionary GetDefaultDataProviders()
		{
			// Capacity 9 matches the nine built-in entries; the true argument makes key lookups
			// case-insensitive.
			HybridDictionary defaultProviders = new HybridDictionary(9, true);

			/*SqlClient*/
			Suppress<TypeLoadException, FileNotFoundException, FileLoadException>(() =>
			{
				// SQL, OLEDB and ODBC are each added inside a Suppress call typed on
				// TypeLoadException, FileNotFoundException and FileLoadException. These are the
				// errors raised when a factory type has to be resolved from an assembly that is
				// absent or fails to load.
				defaultProviders.Add(SqlProviderName,
					new DataProviderInfo(SqlProviderName, typeof(System.Data.SqlClient.SqlClientFactory).AssemblyQualifiedName,
						CommonResources.SqlDataProviderCaption,
						true,
						null,
						typeof(MssqlSchemaProvider).AssemblyQualifiedName));
			});

			/*OleDb*/
			Suppress<TypeLoadException, FileNotFoundException, FileLoadException>(() =>
			{
				defaultProviders.Add(OleDbProviderName,
					new DataProviderInfo(OleDbProviderName, typeof(System.Data.OleDb.OleDbFactory).AssemblyQualifiedName,
						CommonResources.OleDbDataProviderCaption,
						true,
						null,
						typeof(OleDbSchemaProvider).AssemblyQualifiedName));
			});

			// Testing
			defaultProviders.Add(TestingProviderName,
					new DataProviderInfo(TestingProviderName, typeof(TestingDataProviderFactory).AssemblyQualifiedName,
					"Testing"));

			/*Odbc*/
			Suppress<TypeLoadException, FileNotFoundException, FileLoadException>(() =>
			{
				// ODBC passes only a name, a factory and a caption, with no query designer flag
				// and no schema provider.
				defaultProviders.Add(OdbcProviderName,
					new DataProviderInfo(OdbcProviderName, typeof(System.Data.Odbc.OdbcFactory).AssemblyQualifiedName,
						CommonResources.OdbcDataProviderCaption));
			});

			/*Xml*/
			defaultProviders.Add(XmlProviderName,
				new DataProviderInfo(XmlProviderName, typeof(XmlDataProviderFactory).AssemblyQualifiedName,
					CommonResources.XmlDataProviderCaption,
					true, null,
					typeof(DbSchemaProvider).AssemblyQualifiedName));

			/*Json*/
			defaultProviders.Add(JsonProviderName,
				new DataProviderInfo(JsonProviderName, typeof(JsonDataProviderFactory).AssemblyQualifiedName,
				CommonResources.JsonDataProviderCaption,
				true));

			/*DataSet*/
			defaultProviders.Add(DataSetProviderName,
				new DataProviderInfo(DataSetProviderName, typeof(DataSetDataProviderFactory).AssemblyQualifiedName,
					CommonResources.DatasetDataProviderCaption));

			/*Object*/
			defaultProviders.Add(ObjectProviderName,
				new DataProviderInfo(ObjectProviderName, typeof(ObjectDataProviderFactory).AssemblyQualifiedName,
					CommonResources.ObjectDataProviderCaption));

			/*CSV*/
			defaultProviders.Add(CsvProviderName,
				new DataProviderInfo(CsvProviderName, typeof(CsvDataProviderFactory).AssemblyQualifiedName,
				CommonResources.CsvDataProviderCaption));

			// Holds SQL, OLEDB, TESTING, ODBC, XML, JSON, DATASET, OBJECT and CSV, less any of
			// SQL, OLEDB or ODBC whose add did not complete.
			return defaultProviders;
		}


		/// <summary>
		/// Adds EXCEL, MYSQL, POSTGRESQL and SQLITE to a fresh default set. Their factories are
		/// given as assembly-qualified type strings rather than typeof, so building this list does
		/// not need those assemblies loaded. HybridDictionary.Add throws on an existing key, but
		/// the defaults contain none of these four names.
		/// </summary>
		internal static HybridDictionary GetDefaultAndAdditionalDataProviders()
		{
			var assemblySoldenix = "SOLDENIX";
			var providers = GetDefaultDataProviders();
			// Excel is registered with query designer support off and its own schema provider.
			providers.Add(ExcelProviderName, new DataProviderInfo(ExcelProviderName, $"GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelDataProviderFactory, {assemblySoldenix}.ActiveReports.Core.DataProviders.Excel",
					CommonResources.ExcelDataProviderCaption,
					false, null,
					typeof(ExcelSchemaProvider).AssemblyQualifiedName));
			providers.Add(MySqlProviderName, new DataProviderInfo(MySqlProviderName, $"MySqlConnector.MySqlConnectorFactory, MySqlConnector",
					CommonResources.MySqlDataProviderCaption));
			providers.Add(PgProviderName, new DataProviderInfo(PgProviderName, $"Npgsql.NpgsqlFactory, Npgsql",
					CommonResources.PgDataProviderCaption));
			providers.Add(SqliteProviderName, new DataProviderInfo(SqliteProviderName, $"System.Data.SQLite.SQLiteFactory, System.Data.SQLite",
					CommonResources.SqliteDataProviderCaption, false, null, null, true));
			return providers;
		}
	}
}
