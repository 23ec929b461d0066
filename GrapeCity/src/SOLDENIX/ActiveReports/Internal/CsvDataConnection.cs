/*
 * Exposes a CsvDataSource through IDbConnection, so code that expects a database connection can
 * create CSV commands. Open, Close and ChangeDatabase do nothing, and State reports Open, so no
 * call order is needed before CreateCommand. Every command it creates wraps the one source held
 * here.
 */
using GrapeCity.ActiveReports.Data;
using System;
using System.Data;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// A stub connection that is always Open; only CreateCommand and Database use the source.
    /// </summary>
    internal class CsvDataConnection : IDbConnection
    {
        /// <summary>
        /// Set once and shared with every command this connection creates.
        /// </summary>
        private readonly CsvDataSource _source;

        /// <summary>
        /// Throws ArgumentNullException on a null source, so CreateCommand never builds a command
        /// over null.
        /// </summary>
        public CsvDataConnection(CsvDataSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            _source = source;
        }

        #region IDbConnection Members

        IDbTransaction IDbConnection.BeginTransaction()
        {
            return null;
        }

        IDbTransaction IDbConnection.BeginTransaction(IsolationLevel il)
        {
            return null;
        }

        void IDbConnection.Close()
        {
        }

        void IDbConnection.ChangeDatabase(string databaseName)
        {
        }

        /// <summary>
        /// Each call returns a new command, and all of them wrap the same source instance.
        /// </summary>
        public IDbCommand CreateCommand()
        {
            return new CsvDataCommand(_source);
        }

        void IDbConnection.Open()
        {
        }

        /// <summary>
        /// Reads as empty and ignores assignments; the CSV location comes from the source's
        /// FilePath, which Database returns.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public int ConnectionTimeout
        {
            get
            {
                return 0x0;
            }
        }

        /// <summary>
        /// Returns the CSV file path, or an empty string when no path is set.
        /// </summary>
        public string Database
        {
            get
            {
                if (_source == null)
                {
                    return string.Empty;
                }
                return _source.FilePath ?? string.Empty;
            }
        }

        /// <summary>
        /// Reports Open even after Close, since Close does nothing.
        /// </summary>
        public ConnectionState State
        {
            get
            {
                return ConnectionState.Open;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Nothing to release; the source is not disposed here.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
