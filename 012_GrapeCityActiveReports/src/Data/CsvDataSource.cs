namespace GrapeCity.ActiveReports.Data
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Xml;
    using GrapeCity.ActiveReports.Internal;
    using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
    using GrapeCity.BI.Data.DataProviders;
    using GrapeCity.BI.Data.DataProviders.Csv;

    /// <summary>
    /// Provides access to a CSV data source.
    /// </summary>
    public class CsvDataSource : IDataSource, IParamQueryProvider, IXmlPersistable, IDbDataSource, IDisposable
    {
        /// <summary>
        /// _reader stays null until Load or MoveFirst runs. MoveNext, Field and GetColumns need one
        /// of them to have run first.
        /// </summary>
        private CsvDataReader _reader;
        private bool _eof;
        internal Func<string, string> GetParameterValueFn;
        private string _commandText;
        private int _commandTimeout;

        internal IDataReader Reader => _reader;

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvDataSource"/> class.
        /// </summary>
        public CsvDataSource()
        {
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<string, Stream> ResourceLocator { get; set; }

        /// <summary>
        /// Loads the CSV from the specified file and initializes the fields array.
        /// </summary>
        /// <param name="getStream">The get stream.</param>
        [Obsolete("This is obsolete and will be removed in the next version")]
        public void Load(Func<string, Stream> getStream = null)
        {
            if (getStream != null)
            {
                ResourceLocator = getStream;
            }

            // Unlike MoveFirst, no record is read here and EOF is set to false even for an empty
            // source.
            _reader?.Dispose();
            _reader = ExecuteReader();
            _eof = false;
        }

        /// <summary>
        /// Gets a value indicating whether the last record is read.
        /// </summary>
        /// <value>
        /// <b>true</b> if the last record is read; otherwise, <b>false</b>.
        /// </value>
        [Browsable(false)]
        public bool EOF => _eof;

        /// <summary>
        /// Resets a <see cref="DataSource"/> to the first record in the <see cref="Fields"/> collection and initializes the record for reading.
        /// </summary>
        /// <param name="resourceLocator">The resource locator used to resolve the CSV file.</param>
        public void MoveFirst(ResourceLocator resourceLocator = null)
        {
            if (resourceLocator != null)
            {
                // A non-null argument replaces any locator set before. A null argument keeps the
                // current one.
                ResourceLocator = (r) =>
                {
                    var blob = resourceLocator.GetResource(new ResourceInfo(r, ResourceType.File));
                    return blob.Value;
                };
            }

            // Each call builds a new connection and reader, so reading restarts from the first
            // record.
            _reader?.Dispose();
            _reader = ExecuteReader();
            // Read moves onto the first record, so EOF is true at once for a source with no rows.
            _eof = !_reader.Read();
        }

        private CsvDataReader ExecuteReader()
        {
            return (CsvDataReader)CreateConnection().CreateCommand().ExecuteReader();
        }

        private IDbConnection CreateConnection()
        {
            var conn = CsvDataProviderFactory.Instance.CreateConnection();
            if (ResourceLocator != null) // resource locator file can be not specified
            {
                ((IDataSourceLocatorEnabled)conn).LocateDataSource += args =>
                {
                    // Empty names and web requests are not passed to ResourceLocator. Only other
                    // names are resolved through it.
                    if (!string.IsNullOrEmpty(args.Name) && !WebRequestHelper.IsWebRequest(args.Name))
                    {
                        args.SetData(ResourceLocator(args.Name));
                    }
                };
            }

            // Parameters are substituted into the connection string before the connection sees it.
            conn.ConnectionString = ProcessedConnectionString;
            return conn;
        }

        /// <summary>
        /// Moves to the next record.
        /// </summary>
        public void MoveNext() => _eof = !_reader.Read();

        /// <summary>
        /// Returns the value of the field specified by the name.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <returns>The field value, or null if the column is not found.</returns>
        public object Field(string name)
        {
            var columnIndex = _reader.FindIndexColumn(name);

            // -1 means the column was not found, and null is returned.
            return columnIndex == -1 ? null : _reader.GetValue(columnIndex);
        }

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <returns>The column names.</returns>
        public List<string> GetColumns()
        {
            var columns = new List<string>();

            for (var i = 0; i < _reader.FieldCount; i++)
            {
                columns.Add(_reader.GetName(i));
            }

            return columns;
        }

        /// <summary>
        /// The parameter names found in the connection string, joined by ", ".
        /// </summary>
        string IParamQueryProvider.ParamQuery => string.Join(", ", GetParameters());

        private string ApplyParametersToString(string str)
        {
            return ParameterResolver.Apply(str, GetParameters(), GetParameterValueFn);
        }

        /// <summary>
        /// Only the connection string is scanned for parameters. CommandText is not.
        /// </summary>
        private HashSet<string> GetParameters()
        {
            return ParameterResolver.Get(new[] { ConnectionString });
        }

        private string ProcessedConnectionString => ApplyParametersToString(ConnectionString);

        /// <summary>
        /// Only ConnectionString is persisted. Command text and timeout are not written.
        /// </summary>
        void IXmlPersistable.XmlWrite(XmlDocument layoutDoc, XmlElement node)
        {
            var newNode = layoutDoc.CreateElement("CsvDataSource");
            node.AppendChild(newNode);
            var attr = layoutDoc.CreateAttribute("ConnectionString");
            attr.Value = ConnectionString;
            newNode.Attributes.Append(attr);
        }

        void IXmlPersistable.XmlRead(XmlNode node)
        {
            var attribute = node.Attributes!["ConnectionString"];
            // A missing attribute leaves ConnectionString unchanged.
            if (attribute != null)
            {
                ConnectionString = attribute.Value!;
            }
        }

        IDbConnection IDbDataSource.CreateConnection()
        {
            return CreateConnection();
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Don't use this to avoid unexpected behavior.")]
        public IDbCommand CreateCommand(string commandText)
        {
            var cmd = CreateConnection().CreateCommand();
            cmd.CommandText = commandText;
            return cmd;
        }

        IDbCommand IDbDataSource.CreateCommand(string commandText, IDbConnection connection)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = commandText;
            return cmd;
        }

        /// <summary>
        /// Gets or sets a connection string used to open the data source.
        /// </summary>
        public string ConnectionString { get; set; }

        string IDbDataSource.CommandText
        {
            get => _commandText;
            set => _commandText = value;
        }

        int IDbDataSource.CommandTimeout
        {
            get => _commandTimeout;
            set => _commandTimeout = value;
        }

        /// <summary>
        /// Gets or sets credentials mode. By default, value is Auto.
        /// </summary>
        public CredentialsMode CredentialsMode
        {
            get => CredentialsMode.Auto;
            set {}
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the reader is disposed here.
            if (disposing && _reader != null)
            {
                _reader.Dispose();
            }
        }
    }
}
