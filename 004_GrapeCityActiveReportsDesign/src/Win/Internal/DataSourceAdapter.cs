/*
 * Wraps a data source object and exposes its CSV, XML, JSON, database and list settings as typed
 * read-only properties. Each property passes the GetPropertyValue or GetEnumPropertyValue
 * extension a lambda naming a member of the matching source type. GetTypeName gives the runtime
 * class name of the wrapped object. The two methods forward calls to a database source through
 * CallMethod and cast the object it returns.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;
using Expression = System.Linq.Expressions.Expression;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Encapsulates data source
    /// You can access it from mulitple designers through Linq Expressions
    /// </summary>
    internal class DataSourceAdapter
    {
        /// <summary>
        /// Held as object, not IComponent as in the other adapters, so any data source instance can
        /// be wrapped; the constructor does not check for null.
        /// </summary>
        public readonly object Component;

        public DataSourceAdapter(object field)
        {
            Component = field;
        }

        public string Name
        {
            get { return Component.GetPropertyValue<PageReportModel.DataSource, string>(x => x.Name); }
        }


        public string GetTypeName()
        {
            // Null-conditional: a null Component gives null instead of throwing; otherwise the
            // name of its runtime class.
            return Component?.GetType().Name;
        }

        #region Csv properties

        public string CsvConnectionString
        {
            get { return Component.GetPropertyValue<CsvDataSource, string>(x => x.ConnectionString); }
        }

        #endregion

        #region XmlDataSource

        public string XmlFileUrl => Component.GetPropertyValue<XMLDataSource, string>(x => x.FileURL);

        public string XmlPath => Component.GetPropertyValue<XMLDataSource, string>(x => x.RecordsetPattern);

        #endregion

        #region JsonDataSource

        public string JsonConnectionString => Component.GetPropertyValue<JsonDataSource, string>(x => x.ConnectionString);

        public string JsonPath => Component.GetPropertyValue<JsonDataSource, string>(x => x.JsonPath);

        #endregion

        #region Database data source

        public string DbConnectionString
        {
            get { return Component.GetPropertyValue<DbDataSource, string>(x => x.ConnectionString); }
        }

        public string DbSql
        {
            get { return Component.GetPropertyValue<DbDataSource, string>(x => x.SQL); }
        }

        public string DbProviderName
        {
            get { return Component.GetPropertyValue<DbDataSource, string>(x => x.ProviderName); }
        }

        public string CommandText
        {
            get { return Component.GetPropertyValue<DbDataSource, string>(x => x.CommandText); }
        }

        public CredentialsMode CredentialsMode
        {
            get { return Component.GetEnumPropertyValue<DbDataSource, CredentialsMode>(x => x.CredentialsMode); }
        }

        #endregion

        #region List data source
        public IDataReader ListDataReader
        {
            get { return Component.GetPropertyValue<ListDataSource, IDataReader>(x => x.DataReader); }
        }

        #endregion

        public IDbConnection CreateConnection()
        {
            // Passes a null argument array because CreateConnection takes no arguments; a null
            // result passes the direct cast, but any other object that is not an IDbConnection
            // throws InvalidCastException.
            return (IDbConnection)Component.CallMethod<DbDataSource>(x => x.CreateConnection(), null);
        }

        public string SetCredentials(string userid, string password)
        {
            // The nulls in the lambda only let it name the two-argument SetCredentials; the real
            // userid and password go in the array, in that order, and the result is cast to
            // string.
            return (string)Component.CallMethod<DbDataSource>(x => x.SetCredentials(null, null),
                new object[] { userid, password });
        }
    }
}
