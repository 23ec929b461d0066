using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Represents a data source that takes its data from csv file
    /// </summary>
    public class CsvDataSource : IDataSource, IParamQueryProvider, IXmlPersistable, IDbDataSource, IDisposable
    {
        private CsvReader _reader;
        private bool _eof;

        internal CsvReader Reader => _reader;

        /// <summary>
        /// Creates an instance of <see cref="CsvDataSource"/> class
        /// </summary>
        public CsvDataSource()
        {
        }

        /// <summary>
        /// Gets or sets the function that gets resource from specified name.
        /// </summary>
        /// <value>
        /// The function that gets resource from specified name.
        /// </value>
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Func<string, Stream> ResourceLocator { get; set; }

        /// <summary>
        /// Loads the specified data from stream
        /// </summary>
        [Obsolete("This is obsolete and will be removed in the next version")]
        public void Load(Func<string, Stream> getStream = null)
        {
            if (getStream != null)
            {
                ResourceLocator = getStream;
            }
            // A fresh reader is built on each call, so the source can be re-read from the start.
            // The previous reader is not disposed here.
            _reader = new CsvReader(this);

            _eof = false;
        }

        internal string FilePath
        {
            get
            {
                if (_reader != null)
                {
                    return _reader.FilePath;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// End of File status
        /// </summary>
        [Browsable(false)]
        public bool EOF
        {
            get { return _eof; }
        }

        /// <summary>
        /// Moves the cursor to the first record
        /// </summary>
        public void MoveFirst(ResourceLocator resourceLocator = null)
        {
            Func<string, Stream> getResource = null;
            if (resourceLocator != null)
            {
                getResource = (r) => resourceLocator.GetResource(new ResourceInfo(r, ResourceType.Data)).Value;
            }
            if (getResource != null)
            {
                ResourceLocator = getResource;
            }
            _reader = new CsvReader(this);

            _eof = false;

            // The cursor is positioned on the first row. _eof is set at once when the file has
            // no rows.
            if (!_reader.Read())
            {
                _eof = true;
            }
        }

        /// <summary>
        /// Moves the cursor to the next record
        /// </summary>
        public void MoveNext()
        {
            // Throws NullReferenceException if neither MoveFirst nor Load has created the reader
            // yet.
            _eof = !_reader.Read();
        }

        /// <summary>
        /// Get value of a column in the current row
        /// </summary>
        /// <param name="name">The name of the column</param>
        /// <returns>The value of the column</returns>
        public object Field(string name)
        {
            // -1 means the column is absent, and absent columns yield null rather than an
            // exception.
            int index = _reader.FindIndexColumn(name);
            if (index != -1)
            {
                return _reader.GetValue(index);
            }

            return null;
        }

        /// <summary>
        /// Gets a list of column names.
        /// </summary>
        /// <returns>List of column names</returns>
        public List<string> GetColumns()
        {
            List<string> fields = new List<string>();
            for (int i = 0; i < _reader.FieldCount; i++)
            {
                fields.Add(_reader.GetName(i));
            }
            return fields;
        }

        /// <summary>
        /// CSV sources expose no parameterised query.
        /// </summary>
        string IParamQueryProvider.ParamQuery => string.Empty;

        /// <summary>
        /// Only the connection string is persisted. Command text and timeout are not written and
        /// not read back.
        /// </summary>
        void IXmlPersistable.XmlWrite(XmlDocument layoutDoc, XmlElement node)
        {
            var element = layoutDoc.CreateElement("CsvDataSource");
            node.AppendChild(element);

            // Written in plain text, unlike the encrypted form ProviderSerializer uses for
            // database sources.
            var attr = layoutDoc.CreateAttribute("ConnectionString");
            attr.Value = this.ConnectionString;
            element.Attributes.Append(attr);
        }

        void IXmlPersistable.XmlRead(XmlNode node)
        {
            XmlAttribute attr = node.Attributes["ConnectionString"];
            if (attr != null)
            {
                this.ConnectionString = attr.Value;
            }
        }

        IDbConnection IDbDataSource.CreateConnection()
        {
            return new CsvConnection(this);
        }

        /// <summary>
        /// Don't use this to avoid unexpected behavior.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [Obsolete("Don't use this to avoid unexpected behavior.")]
        public IDbCommand CreateCommand(string commandText)
        {
            return new CsvCommand(this);
        }

        IDbCommand IDbDataSource.CreateCommand(string commandText, IDbConnection connection)
        {
            return new CsvCommand(this);
        }

        /// <summary>
        /// Gets or sets the connection string
        /// </summary>
        public string ConnectionString
        {
            get;
            set;
        }

        private string m_sCommandText;
        string IDbDataSource.CommandText
        {
            get
            {
                return m_sCommandText;
            }
            set
            {
                m_sCommandText = value;
            }
        }


        private int m_iCommandTimeout;
        int IDbDataSource.CommandTimeout
        {
            get
            {
                return m_iCommandTimeout;
            }
            set
            {
                m_iCommandTimeout = value;
            }
        }

        /// <summary>
        /// Determines how the data adapter will use credentials for the data source
        /// </summary>
        public CredentialsMode CredentialsMode { get => CredentialsMode.Auto; set { } }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the current reader is released, and the object can be reused afterwards
                // through MoveFirst.
                if (_reader != null)
                {
                    _reader.Dispose();
                }
            }
        }
    }
}
