/*
 * Builds a fixed catalogue of data source providers, each pairing a category, a data source kind,
 * a provider key string and a caption from the wizard resources. Each instance is immutable once
 * constructed, and the static instances are gathered into one array for listing or lookup.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataSourceProvider
	{
		public readonly DataSourceType Category;
		public readonly DataSources Type;
		/// <summary>
		/// Keys are not unique: Json and JsonAPI both use "JSON", so telling them apart needs
		/// Category or Type as well.
		/// </summary>
		public readonly string Provider;
		public readonly string Name;
		public DataSourceProvider(DataSourceType category, DataSources type, string provider, string name)
		{
			Category = category;
			Type = type;
			Provider = provider;
			Name = name;
		}

		public static readonly DataSourceProvider MSSQLServer = new DataSourceProvider(DataSourceType.DataBase, DataSources.MSSQLServer, "SQL", DataBindingWizardResources.MSSQLCaption);
		public static readonly DataSourceProvider MySQL = new DataSourceProvider(DataSourceType.DataBase, DataSources.MySQL, "MYSQL", DataBindingWizardResources.MySQLCaption);
		public static readonly DataSourceProvider PostgreSQL = new DataSourceProvider(DataSourceType.DataBase, DataSources.PostgreSQL, "POSTGRESQL", DataBindingWizardResources.PostgreSQLCaption);
		public static readonly DataSourceProvider SQLite = new DataSourceProvider(DataSourceType.DataBase, DataSources.SQLite, "SQLITE", DataBindingWizardResources.SQLiteCaption);
		public static readonly DataSourceProvider Json = new DataSourceProvider(DataSourceType.File, DataSources.Json, "JSON", DataBindingWizardResources.JsonCaption);
		public static readonly DataSourceProvider XML = new DataSourceProvider(DataSourceType.File, DataSources.XML, "XML", DataBindingWizardResources.XmlCaption);
		public static readonly DataSourceProvider CSV = new DataSourceProvider(DataSourceType.File, DataSources.CSV, "CSV", DataBindingWizardResources.CsvCaption);
		public static readonly DataSourceProvider XLS = new DataSourceProvider(DataSourceType.File, DataSources.XLS, "EXCEL", DataBindingWizardResources.XlsCaption);
		/// <summary>
		/// Shares the "JSON" key with Json but is filed under the web API category instead of file.
		/// </summary>
		public static readonly DataSourceProvider JsonAPI = new DataSourceProvider(DataSourceType.WebAPI, DataSources.JsonAPI, "JSON", DataBindingWizardResources.JsonApiCaption);
		public static readonly DataSourceProvider Object = new DataSourceProvider(DataSourceType.Programmatic, DataSources.Object, "OBJECT", DataBindingWizardResources.ObjectCaption);

		/// <summary>
		/// Static initializers run in textual order, so this array must stay below the ten
		/// instances; moved above them, every element would be null.
		/// </summary>
		public static DataSourceProvider[] KnownProviders = new DataSourceProvider[]
		{
			 MSSQLServer, MySQL, PostgreSQL, SQLite, Json, XML, CSV, XLS, JsonAPI, Object
		};
	}
}
