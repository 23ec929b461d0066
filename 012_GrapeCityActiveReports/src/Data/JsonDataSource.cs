using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.AR;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Represents an JsonDataSource object based on JSON data file.
	/// </summary>
	public class JsonDataSource : IDataSource, IParameterizedQuery, IXmlPersistable, IDbDataProvider, IDisposable
	{
		/// <summary>
		/// Moves the reader to the first row.
		/// </summary>
		public void MoveFirst(ResourceLocator resourceLocator = null)
		{
			// A supplied locator replaces ResourceLocator for this call and every later
			// connection. Names are resolved as JSON resources.
			if (resourceLocator != null)
			{
				ResourceLocator = r => resourceLocator.GetResource(new ResourceInfo(r, ResourceType.Json)).Value;
			}
			// Each call builds a new connection and reader from the parameter-applied path, so
			// MoveFirst always restarts from the first row.
			var command = CreateConnection().CreateCommand();
			command.CommandText = ProcessedJsonPath;
			_reader = command.ExecuteReader();
			// EOF is already true here when the query returns no rows, so callers must check it
			// before reading fields.
			_eof = !_reader.Read();
		}

		private IDataReader _reader;
		private bool _eof;

		internal IDataReader Reader => _reader;

		/// <summary>
		/// Gets or sets a method that provides for accessing external data sources.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<string, Stream> ResourceLocator { get; set; }

		/// <summary>
		/// Moves the reader to the next row.
		/// </summary>
		public void MoveNext()
		{
			_eof = !_reader.Read();
		}

		/// <summary>
		/// Gets whether it is the last row in the reader.
		/// </summary>
		public bool EOF => _eof;

		/// <summary>
		/// Returns the value of the specified field.
		/// </summary>
		public object Field(string name)
		{
			// A name that matches no column gives null instead of throwing. GetColumns still
			// throws if the reader has no fields at all.
			var i = FindIndexColumn(name);
			if (i != -1)
			{
				return _reader.GetValue(i);
			}
			return null;
		}

		private int FindIndexColumn(string name)
		{
			// The column list is rebuilt on every lookup. Matching is exact and case-sensitive,
			// and the first duplicate name wins.
			var columns = GetColumns();
			for (var i = 0; i < columns.Count; i++)
			{
				if (columns[i] == name)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Retrieves the name of all columns in the table.
		/// </summary>
		/// <returns>A list of column names.</returns>
		public List<string> GetColumns()
		{
			List<string> ColNames = new List<string>();
			for (int j = 0; j < _reader.FieldCount; j++)
			{
				ColNames.Add(_reader.GetName(j));
			}

			// Zero columns is taken to mean the JSON path matched nothing. The error reports the
			// raw JsonPath, not the parameter-applied one.
			if (ColNames.Count() == 0)
				throw JsonDataSourceException.IncorrectPattern(JsonPath);

			return ColNames;
		}

		#region Serialization

		void IXmlPersistable.XmlWrite(XmlDocument layoutDoc, XmlElement node)
		{
			// Raw strings are written, with parameter markers left in, so a reloaded layout can
			// still be parameterized.
			XmlElement dataSourceNode = layoutDoc.CreateElement("JsonDataSource");
			node.AppendChild(dataSourceNode);

			XmlAttribute connectionAttribute = layoutDoc.CreateAttribute("ConnectionString");
			connectionAttribute.Value = ConnectionString;
			dataSourceNode.Attributes.Append(connectionAttribute);

			XmlAttribute jsonPathAttribute = layoutDoc.CreateAttribute("JsonPath");
			jsonPathAttribute.Value = JsonPath;
			dataSourceNode.Attributes.Append(jsonPathAttribute);
		}

		void IXmlPersistable.XmlRead(XmlNode node)
		{
			// A missing attribute leaves the current value as it is, rather than clearing it.
			XmlAttribute connectionAttribute = node.Attributes["ConnectionString"];
			if (connectionAttribute != null)
			{
				ConnectionString = connectionAttribute.Value;
			}

			XmlAttribute jsonPathAttribute = node.Attributes["JsonPath"];
			if (jsonPathAttribute != null)
			{
				JsonPath = jsonPathAttribute.Value;
			}
		}

		#endregion

		#region IDbDataProvider
		private IDbConnection CreateConnection()
		{
			var connection = JsonDataProviderFactory.Instance.CreateConnection();
			// The locate handler is attached only when a locator exists. Empty names and web
			// addresses are left to the provider's own loading.
			if (ResourceLocator != null)
			{
				var pr = (IDataSourceLocatorEnabled)connection;
				pr.LocateDataSource += args =>
				{
					if (!string.IsNullOrEmpty(args.Name) && !WebRequestHelper.IsWebRequest(args.Name))
					{
						args.SetData(ResourceLocator(args.Name));
					}
				};
			}
			// The handler is attached before the connection string is set, so it is in place for
			// any lookup the string triggers.
			connection.ConnectionString = ProcessedConnectionString;
			return connection;
		}

		IDbConnection IDbDataProvider.CreateConnection()
		{
			return CreateConnection();
		}

		/// <summary>
		/// Don't call this method to avoid unexpected behavior.
		/// </summary>
		/// <param name="commandText"></param>
		/// <returns></returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Don't use this to avoid unexpected behavior.")]
		public IDbCommand CreateCommand(string commandText)
		{
			var command = ((IDbDataProvider)this).CreateConnection().CreateCommand();
			command.CommandText = commandText;
			return command;
		}

		IDbCommand IDbDataProvider.CreateCommand(string commandText, IDbConnection connection)
		{
			IDbCommand command = connection.CreateCommand();
			command.CommandText = commandText;

			return command;
		}
		#endregion

		#region Query parameters
		/// <summary>
		/// Lists parameter names found in both strings, for example "a, b".
		/// </summary>
		string IParameterizedQuery.ParamQuery => string.Join(", ", GetParameters());

		private string ApplyParametersToString(string str)
		{
			return ParameterResolver.Apply(str, GetParameters(), GetParameterValueFn);
		}

		private HashSet<string> GetParameters()
		{
			// A HashSet, so a name used in both the connection string and the path appears only
			// once.
			return ParameterResolver.Get(new[] { ConnectionString, JsonPath });
		}

		internal Func<string, string> GetParameterValueFn;

		#endregion

		/// <summary>
		/// Gets or sets the data in json format.
		/// </summary>
		public string JsonData
		{
			// JSON text is stored inside ConnectionString rather than in a field of its own.
			// Setting it rewrites the whole connection string through JsonConnectionString.
			get => JsonConnectionString.FromString(ConnectionString).Data;
			set
			{
				var cs = JsonConnectionString.FromString(ConnectionString);
				cs.Data = value;
				ConnectionString = cs.ToString();
			}
		}

		/// <summary>
		/// Parameters are applied again on every read. The raw properties are kept for
		/// serialization.
		/// </summary>
		private string ProcessedJsonPath => ApplyParametersToString(JsonPath);

		private string ProcessedConnectionString => ApplyParametersToString(ConnectionString);

		/// <summary>
		/// Gets or sets the connection string for connecting to the JSON file.
		/// </summary>
		public string ConnectionString { get; set; }

		/// <summary>
		/// Gets or sets the name of the JSON path for connecting to the JSON file.
		/// </summary>
		public string JsonPath { get; set; }

		#region IDbDataProvider Members
		string IDbDataProvider.CommandText
		{
			get
			{
				return ProcessedJsonPath;
			}
			// The assigned value is ignored; command text always comes from JsonPath.
			set
			{
			}
		}

		int IDbDataProvider.CommandTimeout
		{
			get
			{
				// Always 0, and the setter ignores any value.
				return 0;
			}
			set
			{
			}
		}
		#endregion

		#region Obsolete Properties
		/// <summary>
		/// Gets the credentials mode, which is always <b>Auto</b>. Setting it has no effect.
		/// </summary>
		public CredentialsMode CredentialsMode { get => CredentialsMode.Auto; set { } }
		#endregion

		/// <summary>
		/// Performs tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Performs tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the reader from the most recent MoveFirst is released here.
				_reader?.Dispose();
			}
		}
	}

	/// <summary>
	/// An exception thrown by JsonDataSource if something goes wrong.
	/// </summary>
	public sealed class JsonDataSourceException : Exception
	{
		/// <summary>
		/// Known error codes.
		/// </summary>
		public enum ErrorCodes
		{
			/// <summary>
			/// Incorrect recordset pattern.
			/// </summary>
			IncorrectRecordsetPattern = 1,
		}

		/// <summary>
		/// Error code.
		/// </summary>
		public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());

		/// <summary>
		/// The code is stored in Data as the enum name, so ErrorCode can parse it back.
		/// </summary>
		private JsonDataSourceException(ErrorCodes errorCode, string message) : base(message)
		{
			Data["ErrorCode"] = errorCode.ToString();
		}

		internal static JsonDataSourceException IncorrectPattern(string jsonPath)
		{
			// The unprocessed JSON path is added to Data to help diagnose a pattern that matched
			// nothing.
			return new JsonDataSourceException(
				ErrorCodes.IncorrectRecordsetPattern, CommonResources.RecordsetPatternIncorrect)
			{
				Data =
				{
					["JsonPath"] = jsonPath
				}
			};
		}
	}
}
