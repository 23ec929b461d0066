/*
 * Describes each data source offered for binding as a category, a source kind, a provider
 * invariant name and a display caption taken from resources. Ten static descriptors are created
 * once, when the class is first used, and KnownProviders gathers them in a fixed order, which a
 * filtered result keeps. No instances other than these ten are created in this class, because the
 * constructor is only called for the static fields.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataSourceDescriptor
    {
        public DataSourceDescriptor(
            Configuration.DataSourceType category,
            DataBindingWizard.DataSources type,
            string provider,
            string name)
        {
            Category = category;
            Type = type;
            Provider = provider;
            Name = name;
        }
        /// <summary>
        /// All four fields are readonly and set only by the constructor, so a descriptor never
        /// changes after it is created.
        /// </summary>
        public readonly Configuration.DataSourceType Category;
        public readonly DataBindingWizard.DataSources Type;
        public readonly string Provider;
        public readonly string Name;

        /// <summary>
        /// Four database entries share the DataBase category and differ by provider key: SQL,
        /// MYSQL, POSTGRESQL and SQLITE.
        /// </summary>
        public static readonly DataSourceDescriptor MSSQLServer = new DataSourceDescriptor(
            Configuration.DataSourceType.DataBase,
            DataBindingWizard.DataSources.MSSQLServer,
            "SQL",
            DataBindingWizard.DataBindingWizardResources.MSSQLCaption);

        public static readonly DataSourceDescriptor MySQL = new DataSourceDescriptor(
            Configuration.DataSourceType.DataBase,
            DataBindingWizard.DataSources.MySQL,
            "MYSQL",
            DataBindingWizard.DataBindingWizardResources.MySQLCaption);

        public static readonly DataSourceDescriptor PostgreSQL = new DataSourceDescriptor(
            Configuration.DataSourceType.DataBase,
            DataBindingWizard.DataSources.PostgreSQL,
            "POSTGRESQL",
            DataBindingWizard.DataBindingWizardResources.PostgreSQLCaption);

        public static readonly DataSourceDescriptor SQLite = new DataSourceDescriptor(
            Configuration.DataSourceType.DataBase,
            DataBindingWizard.DataSources.SQLite,
            "SQLITE",
            DataBindingWizard.DataBindingWizardResources.SQLiteCaption);

        /// <summary>
        /// Json and JsonAPI both use the provider key JSON and differ only in category and type, so
        /// matching on Provider alone cannot tell them apart.
        /// </summary>
        public static readonly DataSourceDescriptor Json = new DataSourceDescriptor(
            Configuration.DataSourceType.File,
            DataBindingWizard.DataSources.Json,
            "JSON",
            DataBindingWizard.DataBindingWizardResources.JsonCaption);

        public static readonly DataSourceDescriptor XML = new DataSourceDescriptor(
            Configuration.DataSourceType.File,
            DataBindingWizard.DataSources.XML,
            "XML",
            DataBindingWizard.DataBindingWizardResources.XmlCaption);

        public static readonly DataSourceDescriptor CSV = new DataSourceDescriptor(
            Configuration.DataSourceType.File,
            DataBindingWizard.DataSources.CSV,
            "CSV",
            DataBindingWizard.DataBindingWizardResources.CsvCaption);

        /// <summary>
        /// Excel files are keyed as EXCEL while their source type is named XLS.
        /// </summary>
        public static readonly DataSourceDescriptor XLS = new DataSourceDescriptor(
            Configuration.DataSourceType.File,
            DataBindingWizard.DataSources.XLS,
            "EXCEL",
            DataBindingWizard.DataBindingWizardResources.XlsCaption);

        public static readonly DataSourceDescriptor JsonAPI = new DataSourceDescriptor(
            Configuration.DataSourceType.WebAPI,
            DataBindingWizard.DataSources.JsonAPI,
            "JSON",
            DataBindingWizard.DataBindingWizardResources.JsonApiCaption);

        /// <summary>
        /// The only descriptor in the Programmatic category.
        /// </summary>
        public static readonly DataSourceDescriptor Object = new DataSourceDescriptor(
            Configuration.DataSourceType.Programmatic,
            DataBindingWizard.DataSources.Object,
            "OBJECT",
            DataBindingWizard.DataBindingWizardResources.ObjectCaption);

        /// <summary>
        /// Holds each of the ten descriptors above exactly once, in database, file, web API and
        /// programmatic order.
        /// </summary>
        public static DataSourceDescriptor[] KnownProviders = new[]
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
