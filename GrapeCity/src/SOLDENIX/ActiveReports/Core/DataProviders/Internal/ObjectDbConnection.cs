/*
 * Acts as a connection that holds only an in-memory object in Source. There is no server, so Open
 * does nothing, and Database, DataSource and ServerVersion stay null. Commands copy Source when
 * they are created, so Source must be set before CreateCommand.
 */
using System;
using System.Data;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
    internal sealed class ObjectDbConnection : DbConnection
    {
        public ObjectDbConnection()
        {
        }

        public object Source
        {
            get { return this.source; }
            set { this.source = value; }
        }

        public override string ConnectionString
        {
            get { return this.connectionString; }

            // Null becomes an empty string, so the getter never returns null.
            set
            {
                if ((value == null))
                {
                    value = "";
                }

                this.connectionString = value;
            }
        }

        public override void Open()
        {
            //ignore;
        }

        /// <summary>
        /// Goes through Component.Dispose, which calls Dispose(true) and so clears Source; Open
        /// does not restore it.
        /// </summary>
        public override void Close()
        {
            base.Dispose();
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbCommand CreateDbCommand()
        {
            return new ObjectDbCommand(this);
        }

        public override int ConnectionTimeout
        {
            get { return 0; }
        }

        public override string Database
        {
            get { return this.database; }
        }

        public override ConnectionState State
        {
            get { return this.state; }
        }

        public override string DataSource
        {
            get { return this.dataSource; }
        }

        public override string ServerVersion
        {
            get { return this.serverVersion; }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Source = null;
            }
        }

        private object source;

        private string connectionString = "";

        private readonly string database;

        /// <summary>
        /// Never assigned, so State always reports ConnectionState.Closed, even after Open.
        /// </summary>
        private readonly ConnectionState state;

        private readonly string dataSource;

        private readonly string serverVersion;
    }
}
