/*
 * Describes each data source the designer offers as an immutable record: a category, a DataSources
 * value, a provider key string and a display caption taken from the data binding wizard resources.
 * Ten predefined instances are created as static fields and then gathered into KnownProviders.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Design.DataBindingWizard;
    using GrapeCity.ActiveReports.ReportsCore.Configuration;

    internal class DataSourceDescriptor
    {
        public readonly DataSources Type;
        /// <summary>
        /// The provider key is not unique. Json and JsonAPI both use "JSON" and differ only in
        /// Category and Type, so a lookup by this key alone can match two entries.
        /// </summary>
        public readonly string Provider;
        public readonly string Name;
        public readonly DataSourceType Category;

        /// <summary>
        /// Stores the four values exactly as given, with no validation, so null or empty provider
        /// and name strings are accepted.
        /// </summary>
        public DataSourceDescriptor(DataSourceType category, DataSources type, string provider, string name)
        {
            Category = category;
            Type = type;
            Provider = provider;
            Name = name;
        }

        /// <summary>
        /// Each caption is read from the wizard resources once, when the type is first initialized,
        /// and stays fixed for the life of the instance.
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
        /// Static initializers run in textual order, so these fields must stay declared above this
        /// array. If they were moved below it, every entry would be null. The array lists the
        /// sources by category: four databases, four files, the web API and then the programmatic
        /// source.
        /// </summary>
        public static DataSourceDescriptor[] KnownProviders =
        {
            MSSQLServer, 
            MySQL, 
            PostgreSQL, 
            SQLite, 
            Json, 
            XML, 
            CSV, 
            XLS, 
            JsonAPI, 
            Object, 
        };
    }
}
