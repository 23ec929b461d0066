/*
 * Builds the list of available data providers from a configuration section. Create starts from the
 * built-in defaults and reads each Extension element into a DataProviderInfo. For several database
 * names it fills in adapter and schema provider types that the element omits. Each configured
 * entry replaces any default with the same name, and the surviving entries are returned as a
 * DataProviderInfoCollection. GetDefaultAndAdditionalDataProviders extends the same defaults with
 * Excel, MySQL, PostgreSQL and SQLite entries whose factories are named by type string.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.Testing;
using GrapeCity.BI.Data.DataProviders.Xml;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed partial class DataProviderSectionHandler : IConfigurationSectionHandler
	{
		/// <summary>
		/// Element and attribute names are read from each Extension element. The upper-case
		/// provider constants are matched against the Name attribute and serve as dictionary keys.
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

		public object Create(object configContext, object section, XmlNode configNode)
		{
			// The defaults dictionary has case-insensitive keys, so a configured "sql" entry
			// replaces the built-in SQL entry.
			HybridDictionary providers = GetDefaultDataProviders();

			foreach (XmlNode node in configNode.ChildNodes)
			{
				XmlAttribute typeNode;
				XmlAttribute schemaProv;
				string type;
				string provider;
				string defaultSchProvider;
				string providerName;
				string providerDisplayName;
				bool querySupported;

				// Other child elements, as well as comment and whitespace nodes, are skipped.
				if (node.Name != ExtensionNodeName)
				{
					continue;
				}

				XmlAttribute providerNode = node.Attributes[NameAttributeName];
				typeNode = node.Attributes[TypeAttributeName];
				XmlAttribute defaultAdapter = node.Attributes[AdapterTypeAttributeName];
				schemaProv = node.Attributes[SchemaProviderTypeAttributeName];
				XmlAttribute providerDisplayNameAttribute = node.Attributes[DisplayNameAttributeName];
				XmlAttribute editorTypeNode = node.Attributes[CommandTextEditorTypeName];
				XmlAttribute editorTypeNode2 = node.Attributes[ConnectStringEditorTypeName];
				XmlAttribute querySupportedAttribute = node.Attributes[QueryDesignerSupportedAttributeName];

				// Name and Type must both be present and non-empty; every other attribute is
				// optional.
				if (!IsValidAttribute(providerNode) || !IsValidAttribute(typeNode))
				{
					continue;
				}

				type = typeNode.Value;
				provider = defaultAdapter != null ? defaultAdapter.Value : null;
				defaultSchProvider = schemaProv != null ? schemaProv.Value : null;
				providerName = providerNode.Value;
				providerDisplayName = providerDisplayNameAttribute != null ? providerDisplayNameAttribute.Value : null;
				// An attribute that parses as a boolean wins. A missing or unparsable one, such as
				// "yes", falls back to true only for SQL and OLEDB, compared ignoring case.
				querySupported = querySupportedAttribute != null && bool.TryParse(querySupportedAttribute.Value, out var result) ? result : IsQueryDesignerSupported(providerName);

				// An empty or absent DisplayName falls back to the Name value.
				if (string.IsNullOrEmpty(providerDisplayName))
				{
					providerDisplayName = providerName;
				}

				try
				{
					if (!string.IsNullOrEmpty(type))
					{
						DataProviderInfo info;

						bool validEditor1 = IsValidAttribute(editorTypeNode);
						bool validEditor2 = IsValidAttribute(editorTypeNode2);

						// Editor types are resolved ignoring case and without throwing, so an
						// unresolvable name becomes null and the entry is still kept.
						if (validEditor1 || validEditor2)
						{
							Type editorType1 = null;
							Type editorType2 = null;
							if (validEditor1)
							{
								editorType1 = Type.GetType(editorTypeNode.Value, false, true);
							}

							if (validEditor2)
							{
								editorType2 = Type.GetType(editorTypeNode2.Value, false, true);
							}
							info = new DataProviderInfo(providerName, type, providerDisplayName, editorType1, editorType2, querySupported, provider, defaultSchProvider, true);
						}
						else
						{
							info = new DataProviderInfo(providerName, type, providerDisplayName, querySupported, provider, defaultSchProvider, true);
						}

						// These name tests are case-sensitive, so only exact upper-case names
						// receive the adapter and schema defaults below. When no AdapterType is
						// given, the adapter type comes from the factory's adapter for that name,
						// and a failure there drops the element through the catch.
						if (providerName == MySqlProviderName || providerName == "ORACLE" || providerName == PgProviderName || providerName == SqliteProviderName || providerName == "MSSQLITE")
						{
							if (string.IsNullOrEmpty(info.AdapterAssemblyQualifiedName))
							{
								Type assQualName = GrapeCity.ActiveReports.Rendering.Data.DataProvidersFactory.Instance.GetAdapter(providerName).GetType();
								info = new DataProviderInfo(providerName, type, providerDisplayName, info.CommandTextEditorType, info.ConnectStringEditorType, querySupported, assQualName.AssemblyQualifiedName, defaultSchProvider, true);
							}
						}

						if (providerName == "ORACLE" && string.IsNullOrEmpty(info.SchemaProviderAssemblyQualifiedName))
						{
							Type schemaProviderAssemblyQualName = typeof(OracleSchemaProvider);
							// Each schema default rebuilds the info, keeping the editors and
							// adapter, and passes true in the querySupported position regardless
							// of the attribute.
							info = new DataProviderInfo(providerName, type, providerDisplayName, info.CommandTextEditorType, info.ConnectStringEditorType, true, info.AdapterAssemblyQualifiedName, schemaProviderAssemblyQualName.AssemblyQualifiedName, true);
						}

						if (providerName == PgProviderName && string.IsNullOrEmpty(info.SchemaProviderAssemblyQualifiedName))
						{
							Type schemaProviderAssemblyQualName = typeof(PostgreSQLSchemaProvider);
							info = new DataProviderInfo(providerName, type, providerDisplayName, info.CommandTextEditorType, info.ConnectStringEditorType, true, info.AdapterAssemblyQualifiedName, schemaProviderAssemblyQualName.AssemblyQualifiedName, true);
						}

						if (providerName == SqliteProviderName || providerName == "MSSQLITE")
						{
							if (string.IsNullOrEmpty(info.SchemaProviderAssemblyQualifiedName))
							{
								Type schemaProviderAssemblyQualName = typeof(SQLiteSchemaProvider);
								info = new DataProviderInfo(providerName, type, providerDisplayName, info.CommandTextEditorType, info.ConnectStringEditorType, true, info.AdapterAssemblyQualifiedName, schemaProviderAssemblyQualName.AssemblyQualifiedName, true);
							}
						}

						if (providerName == MySqlProviderName && string.IsNullOrEmpty(info.SchemaProviderAssemblyQualifiedName))
						{
							Type schemaProviderAssemblyQualName = typeof(MySQLSchemaProvider);
							info = new DataProviderInfo(providerName, type, providerDisplayName, info.CommandTextEditorType, info.ConnectStringEditorType, true, info.AdapterAssemblyQualifiedName, schemaProviderAssemblyQualName.AssemblyQualifiedName, true);
						}

						if (providerName == ExcelProviderName && string.IsNullOrEmpty(info.SchemaProviderAssemblyQualifiedName))
						{
							Type schemaProviderAssemblyQualName = typeof(ExcelSchemaProvider);
							info = new DataProviderInfo(providerName, type, providerDisplayName, info.CommandTextEditorType, info.ConnectStringEditorType, true, info.AdapterAssemblyQualifiedName, schemaProviderAssemblyQualName.AssemblyQualifiedName, true);
						}

						// Removing first lets a configured provider override a default or an
						// earlier element of the same name, so the last one wins.
						if (providers.Contains(providerName))
						{
							providers.Remove(providerName);
						}

						providers.Add(providerName, info);
					}
				}
				catch (Exception)
				{
					// An exception while building an entry drops only that element; the rest of
					// the section is still read.
					continue;
				}
			}

			var retColl = new DataProviderInfoCollection();

			foreach (DataProviderInfo provider in providers.Values)
			{
				retColl.Add(provider);
			}

			return retColl;
		}

		private static bool IsValidAttribute(XmlAttribute a)
		{
			// True only for a present attribute with a non-empty value.
			return !string.IsNullOrEmpty(a != null ? a.Value : null);
		}

		private bool IsQueryDesignerSupported(string providerName)
		{
			// Supplies the QueryDesignerSupported default when the attribute is absent or is not a
			// valid boolean.
			return string.Equals(providerName, SqlProviderName, StringComparison.InvariantCultureIgnoreCase) || string.Equals(providerName, OleDbProviderName, StringComparison.InvariantCultureIgnoreCase);
		}

		internal static HybridDictionary GetDefaultDataProviders()
		{
			// The keys are case-insensitive, and 9 is the initial size hint.
			var defaultProviders = new HybridDictionary(9, true);

			// The SqlClient, OleDb and Odbc entries touch types from separate libraries. Each is
			// therefore passed to Suppress with the type-load and file-load exceptions that
			// loading those types can raise.
			Suppress<TypeLoadException, System.IO.FileNotFoundException, System.IO.FileLoadException>(() =>
					defaultProviders.Add(SqlProviderName, new DataProviderInfo(SqlProviderName, typeof(System.Data.SqlClient.SqlClientFactory).AssemblyQualifiedName,
					CommonResources.SqlDataProviderCaption, true, null, typeof(MssqlSchemaProvider).AssemblyQualifiedName))
				);

			Suppress<TypeLoadException, System.IO.FileNotFoundException, System.IO.FileLoadException>(() =>
					defaultProviders.Add(OleDbProviderName, new DataProviderInfo(OleDbProviderName, typeof(System.Data.OleDb.OleDbFactory).AssemblyQualifiedName,
					CommonResources.OleDbDataProviderCaption, true, null, typeof(OleDbSchemaProvider).AssemblyQualifiedName))
				);

			// The Testing, XML, JSON, DataSet, Object and CSV entries are added without that
			// wrapper. Add throws on a duplicate key, so each name must appear only once.
			defaultProviders.Add(TestingProviderName, new DataProviderInfo(TestingProviderName,
				typeof(TestingDataProviderFactory).AssemblyQualifiedName, "Testing", false));

			Suppress<TypeLoadException, System.IO.FileNotFoundException, System.IO.FileLoadException>(() =>
					defaultProviders.Add(OdbcProviderName, new DataProviderInfo(OdbcProviderName, typeof(System.Data.Odbc.OdbcFactory).AssemblyQualifiedName,
					CommonResources.OdbcDataProviderCaption, false))
				);

			defaultProviders.Add(XmlProviderName, new DataProviderInfo(XmlProviderName, typeof(XmlDataProviderFactory).AssemblyQualifiedName,
				CommonResources.XmlDataProviderCaption, true, null, typeof(DbConnectionSchemaProvider).AssemblyQualifiedName));

			defaultProviders.Add(JsonProviderName, new DataProviderInfo(JsonProviderName, typeof(JsonDataProviderFactory).AssemblyQualifiedName,
				CommonResources.JsonDataProviderCaption, true));

			defaultProviders.Add(DataSetProviderName, new DataProviderInfo(DataSetProviderName, typeof(DataSetDataProviderFactory).AssemblyQualifiedName,
				CommonResources.DatasetDataProviderCaption, false));

			defaultProviders.Add(ObjectProviderName, new DataProviderInfo(ObjectProviderName, typeof(ObjectDataProviderFactory).AssemblyQualifiedName,
				CommonResources.ObjectDataProviderCaption, false));

			defaultProviders.Add(CsvProviderName, new DataProviderInfo(CsvProviderName, typeof(CsvDataProviderFactory).AssemblyQualifiedName,
				CommonResources.CsvDataProviderCaption, false));

			return defaultProviders;
		}

		/// <summary>
		/// Adds four providers to a fresh defaults dictionary. Their factory types are given as
		/// assembly-qualified strings, so their assemblies are neither referenced nor loaded at
		/// this point.
		/// </summary>
		internal static HybridDictionary GetDefaultAndAdditionalDataProviders()
		{
			var soldenix = "SOLDENIX";
			var defaultProviders = GetDefaultDataProviders();
			defaultProviders.Add(ExcelProviderName, new DataProviderInfo(ExcelProviderName, $"GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelDataProviderFactory, {soldenix}.ActiveReports.Core.DataProviders.Excel",
					CommonResources.ExcelDataProviderCaption, false, null, typeof(ExcelSchemaProvider).AssemblyQualifiedName));
			defaultProviders.Add(MySqlProviderName, new DataProviderInfo(MySqlProviderName, "MySqlConnector.MySqlConnectorFactory, MySqlConnector",
					CommonResources.MySqlDataProviderCaption, false));
			defaultProviders.Add(PgProviderName, new DataProviderInfo(PgProviderName, "Npgsql.NpgsqlFactory, Npgsql",
					CommonResources.PgDataProviderCaption, false));
			defaultProviders.Add(SqliteProviderName, new DataProviderInfo(SqliteProviderName, "System.Data.SQLite.SQLiteFactory, System.Data.SQLite",
					CommonResources.SqliteDataProviderCaption, false, null, null, true));

			return defaultProviders;
		}
	}
}
