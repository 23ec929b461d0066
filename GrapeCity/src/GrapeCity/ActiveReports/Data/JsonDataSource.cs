using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Represents a data source for a JSON file.
    /// </summary>
    /// <doc>
    /// <example>
    /// This example uses a JsonDataSource component to load data from a JSON data file. 
    /// <code lang="cs">
    ///var report = new ActiveReport();
    ///var json = new JsonDataSource();
    ///json.ConnectionString =
    ///    @"Data Source=Data.json;Option=2";
    ///json.JsonPath = @"$.[*]";
    ///report.DataSource = json;
    ///report.Run();
    ///report.Document.Save(@"SimpleReport.rdlx");
    /// </code>
    /// JSON File (Data.json)
    /// <code lang="json">
    ///[
    ///  {
    ///    "customerCode": "ALFKIX",
    ///    "customerName": "Alfreds Futterkiste",
    ///    "city": "Berlin",
    ///    "country": "Germany"
    ///  },
    ///  {
    ///    "customerCode": "ANATRX",
    ///    "customerName": "Ana Trujillo Emparedados y helados",
    ///    "city": "México D.F.",
    ///    "country": "Mexico"
    ///  },
    ///  {
    ///    "customerCode": "ANTONX",
    ///    "customerName": "Antonio Moreno Taquería",
    ///    "city": "México D.F.",
    ///    "country": "Mexico"
    ///  }
    ///]
    /// </code>
    /// </example>
    /// </doc>

    /// <doc>
    /// <example>
    /// This example uses data processing with JsonDataSource. 
    /// <code lang="cs">
    ///var report = new ActiveReport();
    ///var json = new JsonDataSource();
    ///json.ConnectionString =
    ///    @"Data Source=Data.json;Option=2";
    ///json.JsonPath = @"$.Customer";
    ///report.DataSource = json;
    ///report.Run();
    ///report.Document.Save(@"SimpleReport.rdlx");
    /// </code>
    /// JSON File (Data.json)
    /// <code lang="json">
    ///{
    ///  "Customer" : 
    ///    {
    ///      "customerCode": "ALFKIX",
    ///      "customerName": "Alfreds Futterkiste",
    ///      "city": "Berlin",
    ///      "country": "Germany"
    ///    }
    ///}
    /// </code>
    /// </example>
    /// </doc>

    /// <doc>
    /// <example>
    /// This example shows how to load jsondata from a table in the database.
    /// <code lang="cs">
    ///var report = new ActiveReport();
    /// 
    ///var con = new SQLiteConnection();
    ///con.ConnectionString = @"Data Source=" + connectionStringJson;
    ///con.SetPassword("jsonpassw");
    ///con.Open();
    ///
    ///var cmd = con.CreateCommand();
    ///cmd.CommandText = "SELECT Data FROM DATA_JSON";
    ///var reader = cmd.ExecuteReader();
    ///reader.Read();
    ///string data = reader.GetValue(0).ToString();
    ///reader.Close();
    ///
    ///// Create a json data source and deserialize
    ///var jsonDataSource = new JsonDataSource();
    ///jsonDataSource.JsonData = data;
    ///
    ///report.DataSource = jsonDataSource;
    ///
    ///report.Document.Save(@"SimpleReport.rdlx");
    /// </code>
    /// </example>
    /// 
    /// </doc>

    public class JsonDataSource : DataSourceBase, IQueryParameterSource, IXmlPersistable, IDbConnectionFactory, IDisposable
	{
		/// <summary>
		/// Filled only by MoveFirst. MoveNext, Field and GetColumns dereference it without a check,
		/// so MoveFirst must run first.
		/// </summary>
		private IDataReader _reader;
		private bool _eof;

		/// <summary>
		/// Returns the value for a whole placeholder such as "&lt;%Name%&gt;". A null result leaves
		/// that placeholder untouched.
		/// </summary>
		internal Func<string, string> GetParameterValueFn;
		internal IDataReader Reader => _reader;

		/// <summary>
		/// Moves the current position to the first record in the collection. 
		/// </summary>
		/// <param name="resourceLocator">A resource used to retrieve the json file.</param>
		public void MoveFirst(ResourceLocator resourceLocator = null)
        {
            if (resourceLocator != null)
			{
				// Replaces any ResourceLocator set earlier. It stays in effect for later
				// connections too.
				this.ResourceLocator = path => resourceLocator.GetResource(new ResourceInfo(path, ResourceType.DataFile)).Value;
            }
            // Every call opens a new connection and reader. The previous reader is replaced
            // without being disposed here.
            var cmd = this.CreateConnection().CreateCommand();
            cmd.CommandText = this.ProcessedJsonPath;
            _reader = cmd.ExecuteReader();
            // EOF is true when there is no first row. Field values then come from an unread
            // reader.
            _eof = !_reader.Read();
        }

        /// <summary>
        /// A function to return resource stream. When this function is not set, DefaultResourceLocator is used.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<string, Stream> ResourceLocator { get; set; }

        /// <summary>
        /// Moves the current position to the next record in the collection. 
        /// </summary>
        public void MoveNext()
        {
            _eof = !_reader.Read();
        }

        /// <summary>
        /// Checks if the current record is the last in the collection.
        /// </summary>
        public bool EOF => _eof;

        /// <summary>
        /// Gets the value of the specified field in the current record. 
        /// </summary>
        /// <param name="name">The field's name.</param>
        /// <returns>The value of the specified field.</returns>
        public object Field(string name)
        {
            // Column names are matched case-sensitively, and the column list is rebuilt on every
            // lookup.
            var index = FindIndexColumn(name);
            if (index != -1)
                return _reader.GetValue(index);
            return null;
        }

        private int FindIndexColumn(string name)
        {
            var cols = GetColumns();
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i] == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Retrieves the columns of the JSON collection. 
        /// </summary>
        /// <returns>A list of the names of the columns.</returns>
        public List<string> GetColumns()
        {
            var columns = new List<string>();
            for (int i = 0; i < _reader.FieldCount; i++)
            {
                columns.Add(_reader.GetName(i));
            }
            return columns;
        }

		void IXmlPersistable.XmlWrite(XmlDocument xmlDoc, XmlElement parent)
        {
            XmlElement el = xmlDoc.CreateElement("JsonDataSource");
            parent.AppendChild(el);

            XmlAttribute attr = xmlDoc.CreateAttribute("ConnectionString");
            attr.Value = this.ConnectionString;
            el.Attributes.Append(attr);

            attr = xmlDoc.CreateAttribute("JsonPath");
            attr.Value = JsonPath;
            el.Attributes.Append(attr);
        }

        void IXmlPersistable.XmlRead(XmlNode node)
        {
            XmlAttribute attr = node.Attributes["ConnectionString"];
            if (attr != null)
            {
                ConnectionString = attr.Value;
            }

            attr = node.Attributes["JsonPath"];
            if (attr != null)
            {
                JsonPath = attr.Value;
            }
        }

        private IDbConnection CreateConnection()
        {
            var con = JsonDataProviderFactory.Instance.CreateConnection();
            con.ConnectionString = this.ProcessedConnectionString;

            // Only connections that implement IResourceLocatorEnabled receive the locator. Others
            // resolve the data themselves.
            if (con is IResourceLocatorEnabled enabled)
            {
                enabled.ResourceLocator = this.ResourceLocator;
            }
            return con;
        }

        IDbConnection IDbConnectionFactory.CreateConnection()
        {
            return CreateConnection();
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), System.Obsolete("Don't use this to avoid unexpected behavior.")]
        public IDbCommand CreateCommand(string commandText)
        {
            var cmd = ((IDbConnectionFactory)this).CreateConnection().CreateCommand();
            cmd.CommandText = commandText;
            return cmd;
        }

        IDbCommand IDbConnectionFactory.CreateCommand(string value, IDbConnection connection)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = value;
            return cmd;
        }

		/// <summary>
		/// The distinct placeholders from the connection string and JsonPath, joined with ", ".
		/// </summary>
		string IQueryParameterSource.ParamQuery => string.Join(", ", GetParameters());

        private string ApplyParametersToString(string str)
        {
            var parameters = GetParameters();
            if (this.GetParameterValueFn != null)
            {
                foreach (var parameter in parameters)
                {
                    var val = this.GetParameterValueFn(parameter);
                    if (val != null)
                    {
                        // Every occurrence of the placeholder text is replaced. The order follows
                        // HashSet enumeration.
                        str = str.Replace(parameter, val);
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Lazily matches each "&lt;%...%&gt;" span separately. "&lt;%a%&gt;&lt;%b%&gt;" yields two
        /// placeholders. The pattern does not match across newlines.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"(?:\<%).*?(?:\%>)", RegexOptions.Compiled);

        private void GetParametersFromString(string str, HashSet<string> parameters)
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }

            foreach (var param in _regex.Matches(str).Cast<Match>().Select(by => by.Value).ToList().Where(cc => !parameters.Contains(cc)))
            {
                parameters.Add(param);
            }
        }

        private HashSet<string> GetParameters()
        {
            var parameters = new HashSet<string>();
            GetParametersFromString(this.ConnectionString, parameters);
            GetParametersFromString(this.JsonPath, parameters);
            return parameters;
        }

        /// <summary>
        /// Gets the data written in JSON format as an object.
        /// </summary>
        public string JsonData
        {
            // Data is read from and written into the connection string itself. The setter rewrites
            // ConnectionString with the data embedded.
            get
            {
                var jsonConnection = JsonConnectionString.FromString(this.ConnectionString);
                return jsonConnection.Data;
            }
            set
            {
                var jsonConnection = JsonConnectionString.FromString(this.ConnectionString);
                jsonConnection.Data = value;
                this.ConnectionString = jsonConnection.ToString();
            }
        }

        private string ProcessedJsonPath => ApplyParametersToString(this.JsonPath);

        private string ProcessedConnectionString => ApplyParametersToString(this.ConnectionString);

        /// <summary>
        /// Gets or sets the connection string used to connect to the 
        /// data source.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Gets or sets the string value of JsonPath method to select 
        /// a specified portion of the data.
        /// </summary>
        /// <example>
        /// The following examples show several types of expression that can be used.
        /// <code lang="xml">
        ///JsonPath = "$.address.city"
        ///JsonPath = "$.[?(@.address.city == \"Mexico\")]"
        ///JsonPath = "$.[*]" //This will select everything under the root $.
        ///JsonPath = "$.[?,(@.address.city, @.address.state)]"
        /// </code>
        /// </example>
        public string JsonPath { get; set; }

        /// <summary>
        /// The setter is ignored. Commands always take their text from the processed JsonPath.
        /// </summary>
        string IDbConnectionFactory.CommandText
        {
            get
            {
                return this.ProcessedJsonPath;
            }
            set
            {
                // no-op
            }
        }

        int IDbConnectionFactory.CommandTimeout
        {
            get
            {
                return 0;
            }
            set
            {
                // no-op
            }
        }

		/// <summary>
		/// Releases the resources used by this JsonDataSource.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes this instance and its _reader
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_reader?.Dispose();
			}
		}
    }
}
