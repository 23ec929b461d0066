/*
 * Holds the in-memory object and the optional locate callback that ObjectDataCommand reads. No
 * real link is opened: Open does nothing, ConnectionString is only stored (null becomes empty),
 * and Close disposes, which drops SourceObject. Set SourceObject or LocateDataSource before
 * creating commands, because each command copies SourceObject when it is built.
 */
using System;
using System.Data;
using System.Data.Common;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters {

    sealed class ObjectDataConnection : DbConnection, IDataSourceLocatorEnabled {
        private object? _instance;
        private string _connectionString = "";

        public ObjectDataConnection() { }

        public object? SourceObject {
            get => _instance;
            set => _instance = value;
        }

        public override string ConnectionString {
            get => _connectionString;
            set {
                if (value == null) {
                    value = "";
                }
                _connectionString = value;
            }
        }

        public override void Open() { }
        public override void Close() {
            // Close and Dispose share one path, so a closed connection has no SourceObject, while
            // commands already created keep their own reference.
            Dispose();
        }
        public override void ChangeDatabase(string databaseName) {
            throw new NotImplementedException();
        }
        protected override DbCommand CreateDbCommand() {
            // Passing this connection lets the command read SourceObject now and LocateDataSource
            // later.
            return new ObjectDataCommand(this);
        }
        public override int ConnectionTimeout => 0;
        private readonly string _database;
        public override string Database => _database;
        private readonly ConnectionState _state;
        public override ConnectionState State => _state;
        private readonly string _dataSource;
        public override string DataSource => _dataSource;
        private readonly string _serverVersion;
        public override string ServerVersion => _serverVersion;
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
            throw new NotSupportedException();
        }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                SourceObject = null;
            }
        }
        /// <summary>
        /// A command consults this only when SourceObject was null at the moment that command was
        /// created.
        /// </summary>
        private Action<LocateDataSourceArgs>? _locateDataSource;

        public Action<LocateDataSourceArgs>? LocateDataSource {
            get => _locateDataSource;
            set => _locateDataSource = value;
        }
    }
}
