/*
 * Defines a fixed catalog of data source choices for the data binding wizard, each pairing a
 * category, a DataSources value, a provider key string and a caption read from
 * DataBindingWizardResources. The named static instances are built once and gathered into
 * KnownProviders, which callers can enumerate to list every supported source.
 */
using GrapeCity.ActiveReports.Design.Configuration;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
	internal class DataSourceDescriptor
	{
		public readonly DataSourceType Category;
		public readonly DataSources Type;
		/// <summary>
		/// Provider keys are not unique: Json and JsonAPI both use "JSON" and differ only in
		/// Category and Type, so a lookup by this string alone can match either entry.
		/// </summary>
		public readonly string Provider;
		public readonly string Name;

		public DataSourceDescriptor(DataSourceType category, DataSources type, string provider, string name)
		{
			Category = category;
			Type = type;
			Provider = provider;
			Name = name;
		}

		/// <summary>
		/// The four database entries come first, followed by the file, web API and programmatic
		/// entries, and KnownProviders keeps this same order.
		/// </summary>
		public static readonly DataSourceDescriptor MSSQLServer = new DataSourceDescriptor(DataSourceType.DataBase, DataSources.MSSQLServer, "SQL", DataBindingWizardResources.MSSQLCaption);
		public static readonly DataSourceDescriptor MySQL = new DataSourceDescriptor(DataSourceType.DataBase, DataSources.MySQL, "MYSQL", DataBindingWizardResources.MySQLCaption);
		public static readonly DataSourceDescriptor PostgreSQL = new DataSourceDescriptor(DataSourceType.DataBase, DataSources.PostgreSQL, "POSTGRESQL", DataBindingWizardResources.PostgreSQLCaption);
		public static readonly DataSourceDescriptor SQLite = new DataSourceDescriptor(DataSourceType.DataBase, DataSources.SQLite, "SQLITE", DataBindingWizardResources.SQLiteCaption);
		public static readonly DataSourceDescriptor Json = new DataSourceDescriptor(DataSourceType.File, DataSources.Json, "JSON", DataBindingWizardResources.JsonCaption);
		public static readonly DataSourceDescriptor XML = new DataSourceDescriptor(DataSourceType.File, DataSources.XML, "XML", DataBindingWizardResources.XmlCaption);
		public static readonly DataSourceDescriptor CSV = new DataSourceDescriptor(DataSourceType.File, DataSources.CSV, "CSV", DataBindingWizardResources.CsvCaption);
		public static readonly DataSourceDescriptor XLS = new DataSourceDescriptor(DataSourceType.File, DataSources.XLS, "EXCEL", DataBindingWizardResources.XlsCaption);
		public static readonly DataSourceDescriptor JsonAPI = new DataSourceDescriptor(DataSourceType.WebAPI, DataSources.JsonAPI, "JSON", DataBindingWizardResources.JsonApiCaption);
		public static readonly DataSourceDescriptor Object = new DataSourceDescriptor(DataSourceType.Programmatic, DataSources.Object, "OBJECT", DataBindingWizardResources.ObjectCaption);

		/// <summary>
		/// Holds all ten descriptors in declaration order as references to the static fields above,
		/// so the same objects are reached through the named fields and through this array.
		/// </summary>
		public static DataSourceDescriptor[] KnownProviders = {
			MSSQLServer,
			MySQL,
			PostgreSQL,
			SQLite,
			Json,
			XML,
			CSV,
			XLS,
			JsonAPI,
			Object
		};
	}
}
