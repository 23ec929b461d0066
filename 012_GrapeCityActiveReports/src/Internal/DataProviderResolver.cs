/*
 * Fills in the per-provider details that neither the defaults table nor a configuration entry has
 * to spell out. Each Resolve method returns the explicitly given value when it is non-empty and
 * otherwise derives one from the provider name, so configured values win over defaults. Editor
 * types are loaded from their type names. IsQueryDesignerSupported supplies the designer flag for
 * entries that do not set it.
 */
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using System;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class DataProviderResolver
	{
		public static (Type commandTextEditor, Type connectStringEditor) GetEditorTypes(string commandEditorTypeName, string connectEditorTypeName)
		{
			// Type.GetType here ignores case and returns null for an unknown or unloadable name
			// instead of throwing; an empty name skips the lookup entirely.
			var commandTextEditor = !string.IsNullOrEmpty(commandEditorTypeName) ? Type.GetType(commandEditorTypeName, false, true) : null;
			var connectStringEditor = !string.IsNullOrEmpty(connectEditorTypeName) ? Type.GetType(connectEditorTypeName, false, true) : null;
			return (commandTextEditor, connectStringEditor);
		}

		public static string ResolveAdapterAssemblyName(string name, string currentAdapter)
		{
			// Example: with currentAdapter empty and a name for which GetAdapter returns null, the
			// conditional access makes the result null too.
			return !string.IsNullOrEmpty(currentAdapter) ? currentAdapter : DefaultDataProvidersFactory.Instance.GetAdapter(name)?.GetType().AssemblyQualifiedName;
		}

		public static string ResolveSchemaProviderAssemblyName(string name, string currentSchema)
		{
			if (!string.IsNullOrEmpty(currentSchema))
			{
				return currentSchema;
			}
			// This switch compares exactly, so "sql" returns null here even though
			// IsQueryDesignerSupported accepts it. SQLITE and MSSQLITE share one schema provider.
			switch (name)
			{
				case DataProviderDefaults.SqlProviderName:
					return typeof(MssqlSchemaProvider).AssemblyQualifiedName;
				case DataProviderDefaults.XmlProviderName:
					return typeof(XmlSchemaProvider).AssemblyQualifiedName;
				case DataProviderDefaults.OleDbProviderName:
					return typeof(OleDbSchemaProvider).AssemblyQualifiedName;
				case DataProviderDefaults.MySqlProviderName:
					return typeof(MySQLSchemaProvider).AssemblyQualifiedName;
				case DataProviderDefaults.ExcelProviderName:
					return typeof(ExcelSchemaProvider).AssemblyQualifiedName;
				case DataProviderDefaults.OracleProviderName:
					return typeof(OracleSchemaProvider).AssemblyQualifiedName;
				case DataProviderDefaults.PgProviderName:
					return typeof(PostgreSQLSchemaProvider).AssemblyQualifiedName;
				case DataProviderDefaults.SqliteProviderName:
				case DataProviderDefaults.MsSqliteProviderName:
					return typeof(SQLiteSchemaProvider).AssemblyQualifiedName;
				default:
					return null;
			}
		}

		/// <summary>
		/// Ten names qualify, compared without regard to case. ODBC, DATASET, OBJECT, TESTING,
		/// MSSQLITE, null and any unknown name give false.
		/// </summary>
		public static bool IsQueryDesignerSupported(string providerName)
		{
			return string.Equals(providerName, DataProviderDefaults.SqlProviderName, StringComparison.InvariantCultureIgnoreCase)
			       || string.Equals(providerName, DataProviderDefaults.OleDbProviderName, StringComparison.InvariantCultureIgnoreCase)
			       || string.Equals(providerName, DataProviderDefaults.OracleProviderName, StringComparison.InvariantCultureIgnoreCase)
			       || string.Equals(providerName, DataProviderDefaults.PgProviderName, StringComparison.InvariantCultureIgnoreCase)
			       || string.Equals(providerName, DataProviderDefaults.MySqlProviderName, StringComparison.InvariantCultureIgnoreCase)
			       || string.Equals(providerName, DataProviderDefaults.SqliteProviderName, StringComparison.InvariantCultureIgnoreCase)
			       || string.Equals(providerName, DataProviderDefaults.JsonProviderName, StringComparison.InvariantCultureIgnoreCase)
			       || string.Equals(providerName, DataProviderDefaults.ExcelProviderName, StringComparison.InvariantCultureIgnoreCase)
			       || string.Equals(providerName, DataProviderDefaults.XmlProviderName, StringComparison.InvariantCultureIgnoreCase)
				   || string.Equals(providerName, DataProviderDefaults.CsvProviderName, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
