/*
 * Exposes a CsvDataSource through IDbCommand, so code that expects a command can still get a CSV
 * reader. The command keeps the source it was built with. Both ExecuteReader overloads end in a
 * new CsvRecordReader over that source. The rest of the command surface answers with fixed values
 * and has no effect on what the reader returns.
 */
using GrapeCity.ActiveReports.Data;
using System;
using System.Data;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Only ExecuteReader does work; the other command members return fixed defaults and their
    /// setters are ignored.
    /// </summary>
    internal class CsvDataCommand : IDbCommand
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards. Every reader this command creates
        /// is built from it.
        /// </summary>
        private readonly CsvDataSource _source;

        public CsvDataCommand(CsvDataSource source)
        {
            // Null is rejected here so ExecuteReader never passes null to CsvRecordReader, whose
            // constructor reads the source without a check.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            _source = source;
        }

        /// <summary>
        /// Returns the same instance passed to the constructor, so callers can reach the CSV
        /// settings the reader will use.
        /// </summary>
        public CsvDataSource Source
        {
            get { return _source; }
        }

        #region IDbCommand Members

        void IDbCommand.Prepare()
        {
        }

        void IDbCommand.Cancel()
        {
        }

        /// <summary>
        /// No parameter object is ever created, and Parameters is null too, so nothing here carries
        /// query parameters.
        /// </summary>
        IDbDataParameter IDbCommand.CreateParameter()
        {
            return null;
        }

        /// <summary>
        /// Reports zero rows affected because no statement runs.
        /// </summary>
        int IDbCommand.ExecuteNonQuery()
        {
            return 0;
        }

        IDataReader IDbCommand.ExecuteReader()
        {
            // Forwards to the public overload; the CloseConnection value passed here has no effect
            // there.
            return ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// The behavior argument is ignored; each call opens a new reader over the source's
        /// connection string.
        /// </summary>
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            // The command keeps no reference to the reader it returns, so the caller must close or
            // dispose each one.
            return new CsvRecordReader(_source);
        }

        object IDbCommand.ExecuteScalar()
        {
            return null;
        }

        /// <summary>
        /// The connection is only stored here; nothing in this class reads it.
        /// </summary>
        public IDbConnection Connection
        {
            get;
            set;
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

        /// <summary>
        /// Assigned text is dropped and reads back as empty, so the data read depends only on the
        /// source.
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

        /// <summary>
        /// Reads as 0 whatever is assigned; no timeout is applied anywhere in this class.
        /// </summary>
        public int CommandTimeout
        {
            get
            {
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

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases nothing, because the command owns no resources; readers it returned stay open
        /// until disposed themselves.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
