/*
 * Presents an XMLDataSource through IDbCommand. Only ExecuteReader does any work: each call
 * returns a new XmlDataReader over the same source. Every other member returns a fixed value, and
 * most setters discard their input. Connection is the only setting that is stored.
 */
using System;
using System.Data;

namespace GrapeCity.ActiveReports.Internal
{

    internal class XmlDataCommand : IDbCommand
    {
        private readonly Data.XMLDataSource _source;
        private IDbConnection _connection;

        public XmlDataCommand(Data.XMLDataSource source)
        {
            // Every reader is built from this source, so it must be set when the command is
            // created.
            if (source == null)
                throw new ArgumentNullException("source");
            this._source = source;
        }

        public Data.XMLDataSource Source
        {
            get { return _source; }
        }

        #region IDbCommand Members

        public void Prepare()
        {
        }

        public void Cancel()
        {
        }

        /// <summary>
        /// Returns null, so callers cannot create parameters here.
        /// </summary>
        public System.Data.IDbDataParameter CreateParameter()
        {
            return null;
        }

        public int ExecuteNonQuery()
        {
            return 0;
        }

        public System.Data.IDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// The behavior argument is ignored, and each call returns a separate reader.
        /// </summary>
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return new XmlDataReader(this._source);
        }

        public object ExecuteScalar()
        {
            return null;
        }

        /// <summary>
        /// Stored and returned as given; no other member shown reads it.
        /// </summary>
        public System.Data.IDbConnection Connection
        {
            get
            {
                return _connection;
            }
            set
            {
                _connection = value;
            }
        }

        public System.Data.IDbTransaction Transaction
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always empty; a value set here is discarded.
        /// </summary>
        public string CommandText
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public int CommandTimeout
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public System.Data.CommandType CommandType
        {
            get
            {
                return CommandType.Text;
            }
            set
            {
            }
        }

        /// <summary>
        /// Null rather than an empty collection, so callers must not enumerate it.
        /// </summary>
        public System.Data.IDataParameterCollection Parameters
        {
            get { return null; }
        }

        public System.Data.UpdateRowSource UpdatedRowSource
        {
            get
            {
                return UpdateRowSource.None;
            }
            set
            {
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Does nothing, and the source is not disposed.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

    }
}
