using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using GrapeCity.ActiveReports.AR;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// This class is used to allow binding to Json data.
    /// </summary>
    public class JsonDataSource : IDataSource, IParamQueryProvider, IXmlPersistable, IDbDataSource, IDisposable
    {
        /// <summary>
        /// Matches each "&lt;%...%&gt;" placeholder; the lazy ".*?" stops at the first "%&gt;", so
        /// "&lt;%a%&gt;x&lt;%b%&gt;" yields two matches, "&lt;%a%&gt;" and "&lt;%b%&gt;".
        /// </summary>
        private static readonly Regex _regex = new Regex(@"(?:\<%).*?(?:\%>)", RegexOptions.Compiled);
        private IDataReader _reader;
        private bool _eof;
        internal Func<string, string> GetParameterValueFn;

        internal IDataReader Reader => _reader;

        /// <summary>
        /// Reads the first data item.
        /// </summary>
        /// <param name="resourceLocator">The instance implements the IResourceLocator interface, handles additional needs for resource location.</param>
        public void MoveFirst(ResourceLocator resourceLocator = null)
        {
            // The locator is only replaced when a resource locator is passed; otherwise any
            // ResourceLocator set earlier stays in use.
            if (resourceLocator != null)
            {
                // Parsed from the processed string so that placeholders inside headers or method
                // values are resolved before they are checked.
                var connectionString = JsonConnectionString.FromString(ProcessedConnectionString);
                // Only plain GET requests with no custom headers, for both data and schema, are
                // routed through the resource locator, since it is given just a name and cannot
                // carry a method or headers.
                if (string.IsNullOrWhiteSpace(connectionString.Headers)
                    && (string.IsNullOrWhiteSpace(connectionString.Method) || connectionString.Method == "GET")
                    && string.IsNullOrWhiteSpace(connectionString.SchemaHeaders)
                    && (string.IsNullOrWhiteSpace(connectionString.SchemaMethod) || connectionString.SchemaMethod == "GET")
                )
                {
                    ResourceLocator = r => resourceLocator.GetResource(new ResourceInfo(r, ResourceType.Json)).Value;
                }
            }
            // Each call opens a fresh connection and reader; the reader from a previous call is
            // replaced here without being disposed.
            var cmd = CreateConnection().CreateCommand();
            cmd.CommandText = ProcessedJsonPath;
            _reader = cmd.ExecuteReader();
            // Read positions the reader on the first row, so EOF is true at once for an empty
            // result.
            _eof = !_reader.Read();
        }
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<string, Stream> ResourceLocator { get; set; }
        /// <summary>
        /// Reads the next data item.
        /// </summary>
        public void MoveNext()
        {
            // Must follow MoveFirst; _reader is null before it, and calling this throws.
            _eof = !_reader.Read();
        }
        /// <summary>
        /// Gets a value indicating if the current read position is the end of data set.
        /// </summary>
        public bool EOF => _eof;

        /// <summary>
        /// Gets data item from current position. 
        /// </summary>
        /// <param name="name">Name of the data item.</param>
        public object Field(string name)
        {
            // Column names are matched case-sensitively; an unknown name returns null rather than
            // throwing.
            var i = FindIndexColumn(name);
            return i != -1 ? _reader.GetValue(i) : null;
        }

        private int FindIndexColumn(string name)
        {
            // The column list is rebuilt on every lookup, so each Field call costs one pass over
            // all columns.
            var columns = GetColumns();
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i] == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns list of Column names from json.
        /// </summary>
        /// <returns>List of Column names.</returns>
        public List<string> GetColumns()
        {
            var result = new List<string>();
            for (var i = 0; i < _reader.FieldCount; i++)
            {
                result.Add(_reader.GetName(i));
            }
            // A reader with no columns means the JsonPath selected nothing usable, so this throws
            // instead of returning an empty list.
            return result.Count == 0 ? throw JsonDataSourceException.IncorrectPattern(JsonPath) : result;
        }

        /// <summary>
        /// Writes the raw ConnectionString and JsonPath, placeholders included, so parameters are
        /// resolved again after loading.
        /// </summary>
        void IXmlPersistable.XmlWrite(XmlDocument layoutDoc, XmlElement node)
        {
            XmlElement element = layoutDoc.CreateElement("JsonDataSource");
            node.AppendChild(element);

            XmlAttribute connAttrib = layoutDoc.CreateAttribute("ConnectionString");
            connAttrib.Value = ConnectionString;
            element.Attributes.Append(connAttrib);

            XmlAttribute selAttrib = layoutDoc.CreateAttribute("JsonPath");
            selAttrib.Value = JsonPath;
            element.Attributes.Append(selAttrib);
        }

        /// <summary>
        /// A missing attribute leaves the current value unchanged rather than clearing it.
        /// </summary>
        void IXmlPersistable.XmlRead(XmlNode node)
        {
            XmlAttribute connAttrib = node.Attributes["ConnectionString"];
            if (connAttrib != null)
            {
                ConnectionString = connAttrib.Value;
            }
            XmlAttribute selAttrib = node.Attributes["JsonPath"];
            if (selAttrib != null)
            {
                JsonPath = selAttrib.Value;
            }
        }

        private IDbConnection CreateConnection()
        {
            var factory = JsonDataProviderFactory.Instance;
            var connection = factory.CreateConnection();
            if (ResourceLocator != null)
            {
                // The cast assumes the provider's connection supports data-source location and
                // throws if it does not.
                var dataSourceLocator = (IDataSourceLocatorEnabled)connection;
                dataSourceLocator.LocateDataSource += args =>
                {
                    // Locator requests with an empty name are ignored and receive no data.
                    if (!string.IsNullOrEmpty(args.Name))
                    {
                        args.SetData(ResourceLocator(args.Name));
                    }
                };
            }
            // Set after the event handler is attached so that the handler is already in place for
            // any lookup the connection makes.
            connection.ConnectionString = ProcessedConnectionString;
            return connection;
        }

        /// <summary>
        /// Creates a new <see cref="IDbConnection"/> object.
        /// </summary>
        /// <returns>The <see cref="IDbConnection"/> object connected to JsonDataSource.</returns>
        IDbConnection IDbDataSource.CreateConnection()
        {
            return CreateConnection();
        }

        /// <summary>
        /// Don't use this to avoid unexpected behavior.
        /// Creates a new <see cref="IDbCommand"/> object with a specified command text.
        /// </summary>
        /// <param name="commandText">The command string.</param>
        /// <returns>The <see cref="IDbCommand"/> object initialized with the specified command text.</returns>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), Obsolete("Don't use this to avoid unexpected behavior.")]
        public IDbCommand CreateCommand(string commandText)
        {
            var cmd = ((IDbDataSource) this).CreateConnection().CreateCommand();
            cmd.CommandText = commandText;
            return cmd;
        }

        /// <summary>
        /// Creates a new instance of an <see cref="IDbCommand"/> object with a specified command text.
        /// </summary>
        /// <param name="commandText">The command string.</param>
        /// <param name="connection">The connection.</param>
        /// <returns>The <see cref="IDbCommand"/> object initialized with the specified command text.</returns>
        IDbCommand IDbDataSource.CreateCommand(string commandText, IDbConnection connection)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = commandText;
            return cmd;
        }

        /// <summary>
        /// Lists the distinct placeholders found in ConnectionString and JsonPath, with their
        /// delimiters, joined by ", ".
        /// </summary>
        string IParamQueryProvider.ParamQuery => string.Join(", ", GetParameters());

        /// <summary>
        /// Each placeholder such as "&lt;%p%&gt;" is passed whole to GetParameterValueFn; a null
        /// result leaves that placeholder in the string unchanged.
        /// </summary>
        private string ApplyParametersToString(string str)
        {
            var parameters = GetParameters();
            if (GetParameterValueFn != null)
            {
                foreach (var p in parameters)
                {
                    var fnValue = GetParameterValueFn.Invoke(p);
                    if (fnValue != null)
                    {
                        // Replace substitutes every occurrence, so a placeholder used twice is
                        // filled in both places with one value.
                        str = str.Replace(p, fnValue);
                    }
                }
            }
            return str;
        }

        private void GetParametersFromString(string str, HashSet<string> parameters)
        {
            // A null or empty string adds nothing.
            if (string.IsNullOrEmpty(str)) return;
            var substrings = _regex.Matches(str).Cast<Match>().Select(m => m.Value).ToList();
            // The set keeps the first occurrence of each placeholder, so duplicates within and
            // across strings collapse into one.
            var differentSubstrings = substrings
                .Where(value => !parameters.Contains(value)).ToList();
            foreach (var s in differentSubstrings)
            {
                parameters.Add(s);
            }
        }

        private HashSet<string> GetParameters()
        {
            var parameters = new HashSet<string>();
            // Connection string placeholders are gathered first, then JsonPath ones.
            GetParametersFromString(ConnectionString, parameters);
            GetParametersFromString(JsonPath, parameters);
            return parameters;
        }

        /// <summary>
        /// Gets the subset of ConnectionString for further JSON data generation. "data=" section.
        /// </summary>
        public string JsonData
        {
            get
            {
                // Reads the unprocessed string, so placeholders in the data section are returned
                // as they are.
                return JsonConnectionString.FromString(ConnectionString).Data;
            }
            set
            {
                // Rewrites the whole connection string through its parser, so its other parts may
                // come back in normalised form.
                var connString = JsonConnectionString.FromString(ConnectionString);
                connString.Data = value;
                ConnectionString = connString.ToString();
            }
        }
        private string ProcessedJsonPath => ApplyParametersToString(JsonPath);
        private string ProcessedConnectionString => ApplyParametersToString(ConnectionString);
        /// <summary>
        /// The connection string for the connection to your Json data source.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Selects fields that the report can use and defines the hierarchical structure in the data.
        /// </summary>
        public string JsonPath { get; set; }

        #region Implementation of IDbDataSource
        string IDbDataSource.CommandText
        {
            get { return ProcessedJsonPath; }
            // The setter is ignored; the command text always comes from JsonPath.
            set { }
        }

        int IDbDataSource.CommandTimeout
        {
            // Always reports 0 and ignores assignments.
            get { return 0; }
            set { /* do nothing */ }
        }
        #endregion

        public CredentialsMode CredentialsMode
        {
            // Always Auto; assignments have no effect.
            get { return CredentialsMode.Auto; }
            set { }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the reader is released; connections created by MoveFirst are not kept here.
                _reader?.Dispose();
            }
        }
    }
}
