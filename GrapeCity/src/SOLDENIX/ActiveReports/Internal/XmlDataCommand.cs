/*
 * Exposes an XMLDataSource through IDbCommand, so report data code can get an XML reader by the
 * usual command path. Both ExecuteReader overloads end in a new XmlDataReader over the source held
 * here. Unlike the CSV command, every member is public rather than an explicit interface
 * implementation. The connection is kept in a backing field that only its own getter reads.
 */
using GrapeCity.ActiveReports.Data;
using System;
using System.Data;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Only ExecuteReader does work; the other command members are fixed defaults or ignored.
    /// </summary>
    internal class XmlDataCommand : IDbCommand
    {
        /// <summary>
        /// Never null after construction; every reader this command creates wraps this same
        /// instance.
        /// </summary>
        private readonly XMLDataSource _source;
        /// <summary>
        /// Whatever is assigned is returned unchanged; nothing in this class opens, checks or
        /// closes it.
        /// </summary>
        private IDbConnection _connection;

        /// <summary>
        /// Rejects null, so readers are never built over a missing source.
        /// </summary>
        public XmlDataCommand(XMLDataSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            _source = source;
        }

        public XMLDataSource Source
        {
            get { return _source; }
        }

        public void Prepare()
        {
        }

        public void Cancel()
        {
        }

        /// <summary>
        /// Returns null, and Parameters is null too, so parameters cannot be attached to this
        /// command.
        /// </summary>
        public IDbDataParameter CreateParameter()
        {
            return null;
        }

        public int ExecuteNonQuery()
        {
            return 0;
        }

        public IDataReader ExecuteReader()
        {
            // Forwards to the overload below; CloseConnection has no effect there, and the
            // connection is never passed to the reader.
            return ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// The behavior argument is ignored; each call makes a new reader over the same shared
        /// source, so readers share its cursor.
        /// </summary>
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return new XmlDataReader(_source);
        }

        public object ExecuteScalar()
        {
            // No scalar is computed; callers get null.
            return null;
        }

        public IDbConnection Connection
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

        public IDbTransaction Transaction
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public string CommandText
        {
            get
            {
                // Assigned text is dropped, so only the XML source decides what is read.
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
                // Reads as 0 whatever is assigned.
                return 0x0;
            }
            set
            {
            }
        }

        public CommandType CommandType
        {
            get
            {
                return CommandType.Text;
            }
            set
            {
            }
        }

        public IDataParameterCollection Parameters
        {
            get
            {
                return null;
            }
        }

        public UpdateRowSource UpdatedRowSource
        {
            get
            {
                return UpdateRowSource.None;
            }
            set
            {
            }
        }

        /// <summary>
        /// Nothing to release; the source and any connection that was assigned are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
