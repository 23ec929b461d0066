/*
 * Runs CSV queries for a CsvDbConnection: executing creates a CsvDataReader from the connection
 * string and hands it OpenDataStream to obtain the raw data. OpenDataStream first asks the
 * connection's LocateDataSource callback for in-memory data and keeps whatever it returns in the
 * data field. It loads the path through ResourceLoader only when the callback supplied nothing.
 * CanBeCached fills that same field, so calling it before execution pre-fetches the callback data
 * that later stream opens reuse.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal sealed class CsvDbCommand : TextDbCommand, IExDbCommand
    {
        private const string DatareaderAlreadyOpenErrorMessage =
            "There is already an open DataReader associated with this Command which must be closed first";
        /// <summary>
        /// Used only as the timeout passed to ResourceLoader.GetStream when the data comes from a
        /// path.
        /// </summary>
        private int commandTimeout;
        private CsvDataReader reader;
        /// <summary>
        /// Data returned by the LocateDataSource callback; once non-null it is reused on every
        /// later stream open without calling the callback again.
        /// </summary>
        private object data;

        public override int CommandTimeout
        {
            get => commandTimeout;

            set => commandTimeout = value;
        }

        public CsvDbCommand()
            : this(string.Empty)
        { }

        public CsvDbCommand(string commandText)
            : this(commandText, (CsvDbConnection)null)
        { }

        public CsvDbCommand(string commandText, CsvDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        /// <summary>
        /// Only one reader may be open per command: a second execute throws while the last reader
        /// is still open.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if (reader != null && !reader.IsClosed)
            {
                throw new InvalidOperationException(DatareaderAlreadyOpenErrorMessage);
            }

            reader = new CsvDataReader(Connection.ConnectionString, OpenDataStream);
            return reader;
        }

        private Stream OpenDataStream(string path)
        {
            var locator = DataLocator ?? nullData;
            // Short-circuit: the callback runs only while data is still null. A string becomes a
            // UTF-8 MemoryStream, a byte array is wrapped in one, a Stream is returned as is, and
            // any other type throws WrongDataSourceType.
            if (data != null || (data = locator(path)) != null)
            {
                if (data is string)
                {
                    return new MemoryStream(Encoding.UTF8.GetBytes((string)data));
                }
                else if (data is Stream)
                {
                    return (Stream)data;
                }
                else if (data is byte[])
                {
                    return new MemoryStream((byte[])data);
                }

                throw CsvDataProviderException.WrongDataSourceType(data.GetType().Name);
            }

            // Reached only when the callback gave nothing, so an empty path means there is no
            // source at all.
            if (string.IsNullOrEmpty(path))
            {
                throw CsvDataProviderException.NoDataHasBeenSet;
            }

            var resource = new ResourceInfo(path);
            Stream stream;
            try
            {
                stream = ResourceLoader.GetStream(resource, CommandTimeout);
            }
            catch (Exception ex)
            {
                throw CsvDataProviderException.DataAccessError(ex);
            }

            if (stream == null)
            {
                throw new InvalidOperationException("LocateDataSource should be specified.");
            }

            return stream;
        }

        private Func<string, object> DataLocator
        {
            get
            {
                var callback = ((TextDbConnection)Connection).LocateDataSource;
                if (callback != null)
                {
                    return path =>
                    {
                        // The args carry the requested path plus this command's Parameters. The
                        // result counts only if the callback set HasTheDataBeenSet, so a callback
                        // that leaves it unset yields null and the path is loaded instead.
                        var args = new LocateDataSourceArgs(path, Parameters);
                        callback(args);
                        return args.HasTheDataBeenSet
                            ? args.Data
                            : null;
                    };
                }

                return null;
            }
        }

        private CsvDbConnection CsvConnection => (CsvDbConnection)Connection;

        public bool CanBeCached
        {
            get
            {
                // Calls the callback with the parsed connection string's path and stores its
                // answer in data, so true means no in-memory data was supplied and the source must
                // be read from the path.
                if (DataLocator != null)
                {
                    data = DataLocator(CsvConnection.ParsedConnectionString.Path);
                }

                return data  == null;
            }
        }
    }
}
