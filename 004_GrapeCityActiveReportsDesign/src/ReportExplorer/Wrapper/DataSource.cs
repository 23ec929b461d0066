/*
 * Wraps an untyped data source object so the report explorer can read its settings by name. Each
 * member goes through Utils with a lambda that names the member on one concrete type:
 * PageReportModel.DataSource, CsvDataSource, XMLDataSource, JsonDataSource, DbDataSource or
 * ListDataSource. That lets one wrapper serve several kinds of source.
 */
namespace GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper
{
    using System.Data;

    using GrapeCity.ActiveReports.Data;

    internal class DataSource
    {
        /// <summary>
        /// Set once by the constructor, which accepts any object, including null.
        /// </summary>
        public readonly object Component;

        public DataSource(object field)
        {
            this.Component = field;
        }

        public string Name => Utils.GetPropertyValue<PageReportModel.DataSource, string>(this.Component, x => x.Name);

        public string GetTypeName()
        {
            // Yields the runtime type's short name without namespace, or null when Component is
            // null.
            return this.Component?.GetType().Name;
        }

        public string CsvConnectionString => Utils.GetPropertyValue<CsvDataSource, string>(this.Component, x => x.ConnectionString);

        public string XmlFileUrl => Utils.GetPropertyValue<XMLDataSource, string>(this.Component, x => x.FileURL);

        public string XmlPath => Utils.GetPropertyValue<XMLDataSource, string>(this.Component, x => x.RecordsetPattern);

        public string JsonConnectionString => Utils.GetPropertyValue<JsonDataSource, string>(this.Component, x => x.ConnectionString);

        public string JsonPath => Utils.GetPropertyValue<JsonDataSource, string>(this.Component, x => x.JsonPath);

        public string DbConnectionString => Utils.GetPropertyValue<DbDataSource, string>(this.Component, x => x.ConnectionString);

        public string DbSql => Utils.GetPropertyValue<DbDataSource, string>(this.Component, x => x.SQL);

        public string DbProviderName => Utils.GetPropertyValue<DbDataSource, string>(this.Component, x => x.ProviderName);

        public string CommandText => Utils.GetPropertyValue<DbDataSource, string>(this.Component, x => x.CommandText);

        public CredentialsMode CredentialsMode => Utils.GetEnumPropertyValue<DbDataSource, CredentialsMode>(this.Component, x => x.CredentialsMode);

        public IDataReader ListDataReader => Utils.GetPropertyValue<ListDataSource, IDataReader>(this.Component, x => x.DataReader);

        public IDbConnection CreateConnection()
        {
            // The explicit cast throws if CallMethod returns a non-null object that is not an
            // IDbConnection; a null result passes through.
            return (IDbConnection)Utils.CallMethod<DbDataSource>(this.Component, x => x.CreateConnection());
        }

        /// <summary>
        /// The credentials go both into the lambda and into the argument array handed to
        /// CallMethod.
        /// </summary>
        public string SetCredentials(string userid, string password) => (string)Utils.CallMethod<DbDataSource>(Component, x => x.SetCredentials(userid, password), new object[] { userid, password });
    }
}
