using System;
using System.Data;
using System.Data.Common;
using DataProviders = GrapeCity.BI.Data.DataProviders;
using DocumentModel = GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    /// <summary>
    /// IDbConnectionAdapter implementation for "text" data providers
    /// such as CSV, Excel or XML.
    /// </summary>
    /// <remarks>
    /// Such providers do not keep connections
    /// (because of no "connection state" concept, and use no SSPI at all)
    /// and do not support many other things.
    /// </remarks>
    internal class TextDbConnectionAdapter :
        DocumentModel.IDbConnectionAdapter,
        DocumentModel.IDbConnectionAdapterWithDataSource,
        DocumentModel.IDbCommandAdapterWithCache
    {
        public static readonly TextDbConnectionAdapter Instance = new TextDbConnectionAdapter();

        /// <inheritdoc />
        public void SetCredentials(DbConnection connection, global::GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials credentials) =>
            throw new NotSupportedException();

        /// <inheritdoc />
        public virtual void SetConnectionString(DbConnection connection, string connectionString, DocumentModel.DbConnectionAdapterContext _) =>
            throw new NotSupportedException();

        /// <inheritdoc />
        public bool IsCredentialsSupported => false;

        /// <inheritdoc />
        public virtual bool IsSetConnectionStringSupported => false;

        /// <inheritdoc />
        public bool SetDataSourceLocator(IDbConnection connection, Action<DocumentModel.LocateDataSourceArgs> func)
        {
            if (connection is global::GrapeCity.BI.Data.DataProviders.IDataSourceLocatorEnabled target && func != null)
            {
                target.LocateDataSource = (a) =>
                {
                    var args = new DocumentModel.LocateDataSourceArgs(a.Name, a.Parameters);
                    func(args);
                    if (args.HasTheDataBeenSet)
                        a.SetData(args.Data);
                };
                return true;
            }
            return false;
        }

        /// <inheritdoc />
        public bool CanBeCached(IDbCommand command) =>
            command is global::GrapeCity.BI.Data.DataProviders.IExDbCommand extendedCommand && extendedCommand.CanBeCached;
    }
}
