using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// The XMLDataSource component represents a simple XML database or data container loaded from an XML file and stores the collection of data records retrieved from
	/// a specified data container.
	/// </summary>
	/// <remarks>
	/// In order to use the XML data source component, the component instance with <see cref="FileURL"/> and <see cref="RecordsetPattern"/>
	/// must be added to a report.
	/// </remarks>
	[TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win")]
	public sealed class XMLDataSource : IDataSource, IParamQueryProvider, IXmlPersistable, IDbDataSource
	{
		private string _fileUrl;
		private string _recordsetPattern;
		/// <summary>
		/// 'Recordset pattern' with 'additional parameters' replaced values stored here
		/// </summary>
		private string _processedRecordsetPattern;
		private bool _validateOnParse;
		private int _position;
		private int _nodeCount;
		private bool _bof;
		private bool _eof;
		private XmlDocument _document;
		private XmlNode _currentNode;
		private XmlNodeList _nodes;
		private XmlNamespaceManager _namespaceManager;

		/// <summary>
		/// Notifies clients that the data source has been changed.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Initializes a new instance of the <see cref="XMLDataSource"/> class.
		/// </summary>
		public XMLDataSource()
			: this(string.Empty, string.Empty)
		{
		}

		internal XMLDataSource(XmlDataCommand cmd)
			: this(cmd.Source.FileURL, cmd.Source.RecordsetPattern)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XMLDataSource"/> class.
		/// </summary>
		/// <param name="fileUrl"></param>
		/// <param name="recordsetPattern"></param>
		public XMLDataSource(string fileUrl, string recordsetPattern)
		{
			_fileUrl = fileUrl;
			_recordsetPattern = recordsetPattern;
			_document = null;
			_currentNode = null;
			_nodes = null;
			_namespaceManager = null;
			_validateOnParse = false;
			_position = 0;
			_nodeCount = 0;
			_bof = true;
			_eof = false;
		}

		/// <summary>
		/// Gets or sets the locator.
		/// </summary>
		/// <value>The locator.</value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<string, Stream> ResourceLocator { get; set; }

		/// <summary>
		/// Gets or sets the name of the file that contains the XML data.
		/// </summary>
		/// <value>The name of the file that contains the XML data.</value>
		/// <returns>A <see cref="string"/> value that contains the name of the file that contains the XML data.</returns>
		public string FileURL
		{
			get { return _fileUrl; }
			set
			{
				_fileUrl = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Gets or sets the data source query.
		/// </summary>
		/// <value>The XPATH query.</value>
		/// <returns>A <see cref="string"/> value that contains the XPath query.</returns>
		public string RecordsetPattern
		{
			get { return _recordsetPattern; }
			set
			{
				_recordsetPattern = value;
				_processedRecordsetPattern = null;
				_currentNode = null;
				_nodes = null;
				if (_nodes == null)
				{
					// A pattern containing "<%" is left unevaluated here;
					// ProcessedRecordsetPattern carries the substituted form and selects nodes
					// once it is set.
					if (_document != null && !string.IsNullOrEmpty(_recordsetPattern) && !_recordsetPattern.Contains("<%"))
					{
						// The pattern is not validated before the document is loaded, nor when it contains additional parameters that cannot be checked without evaluation.
						ExecutePattern(_document, _recordsetPattern, ref _nodes);
					}
				}
				
				InitializeValues();
				RaiseChanged();
			}
		}

		/// <summary>
		/// 'Recordset pattern' with 'additional parameters' replaced values
		/// </summary>
		internal string ProcessedRecordsetPattern
		{
			// Falls back to the raw pattern until a processed one has been assigned, so callers
			// always read the pattern that is actually in effect.
			get => _processedRecordsetPattern ?? _recordsetPattern;
			set
			{
				// Assigning the raw pattern back is a no-op, which keeps the current node list and
				// cursor position instead of reselecting them.
				if (value == _recordsetPattern)
				{
					return;
				}
				_processedRecordsetPattern = value;
				_currentNode = null;
				_nodes = null;
				if (_document != null && !string.IsNullOrEmpty(_processedRecordsetPattern))
				{
					ExecutePattern(_document, _processedRecordsetPattern, ref _nodes);
				}

				InitializeValues();
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether the XML is read with DTD processing prohibited and namespace support turned off.
		/// </summary>
		/// <value>A <see cref="bool"/> value that determines whether the XML is read with DTD processing prohibited and namespace support turned off.</value>
		[DefaultValue(false)]
		public bool ValidateOnParse
		{
			get { return _validateOnParse; }
			set
			{
				_validateOnParse = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Gets the XmlDocument that contains the records.
		/// </summary>
		/// <returns>XmlDocument that contains the records.</returns>
		public XmlDocument Document
		{
			get
			{
				EnsureNodeListAvailable();
				return _document;
			}
		}

		/// <summary>
		/// Gets the XmlNodeList that contains the data.
		/// </summary>
		/// <value>A <see cref="XmlNodeList"/> that contains the node list with the data. </value>
		/// <returns>A <see cref="XmlNodeList"/> that contains the data.</returns>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public XmlNodeList NodeList
		{
			get
			{
				EnsureNodeListAvailable();
				return _nodes;
			}
			set
			{
				_nodes = value;
				_currentNode = null;
				InitializeValues();
				RaiseChanged();
			}
		}

		/// <summary>
		/// Gets the count of the records.
		/// </summary>
		/// <value>Count of the records.</value>
		/// <returns>Count of the records.</returns>
		public int Count
		{
			get
			{
				EnsureNodeListAvailable();
				return _nodeCount;
			}
		}

		/// <summary>
		/// Gets the current position.
		/// </summary>
		/// <value>The current position.</value>
		/// <returns>Current position of data container.</returns>
		public int CurrentPosition
		{
			get
			{
				EnsureNodeListAvailable();
				return _position;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is eof.
		/// </summary>
		/// <value><see langword="true"/> if this instance is eof; otherwise, <see langword="false"/>.</value>
		/// <returns><b>True</b> when an end of file is reached, otherwise <b>False</b>.</returns>
		[Browsable(false)]
		public bool EOF => _eof;

		/// <summary>
		/// Gets a value indicating whether this instance is bof.
		/// </summary>
		/// <value><see langword="true"/> if this instance is bof; otherwise, <see langword="false"/>.</value>
		/// <returns><b>True</b> when a beginning of file is reached, otherwise <b>False</b>.</returns>
		[Browsable(false)]
		public bool BOF => _bof;

		/// <summary>
		/// Rewinds the cursor to the first record. EOF starts true only when there are no records,
		/// so a loop on EOF never enters for an empty selection.
		/// </summary>
		internal void InitializeValues()
		{
			_nodeCount = _nodes == null ? 0 : _nodes.Count;
			_position = 0;
			_bof = true;
			_eof = _nodeCount == 0;
		}

		/// <summary>
		/// The document object is reused across loads while the node list and current node are
		/// dropped, so nothing from the previous content survives a reload.
		/// </summary>
		private void PreLoad()
		{
			if (_document == null)
			{
				_document = new XmlDocument();
				// A null resolver keeps the document from fetching external DTDs or entities while
				// it loads.
				_document.XmlResolver = null;
			}

			if (_nodes != null)
			{
				_nodes = null;
			}

			if (_currentNode != null)
			{
				_currentNode = null;
			}
		}

		private void AfterLoad()
		{
			// Namespace prefixes are collected only from xmlns attributes on the root element;
			// prefixes declared deeper in the document are not registered and cannot be used in
			// XPath.
			_namespaceManager = new XmlNamespaceManager(_document.NameTable);
			try
			{
				if (_document.DocumentElement != null)
				{
					if (_document.DocumentElement.Attributes != null)
						foreach (XmlAttribute attr in _document.DocumentElement.Attributes)
						{
							if (attr != null &&
								!string.IsNullOrEmpty(attr.Prefix) &&
								attr.Prefix.Equals("xmlns", System.StringComparison.InvariantCultureIgnoreCase))
							{
								_namespaceManager.AddNamespace(attr.LocalName, attr.Value);
							}
						}
				}
			}
			catch (Exception)
			{ /* swallow this exception to continue with xpath that contains no namespaces */ }

			// Runs after the namespaces are registered, so a prefixed pattern can resolve against
			// them.
			if(!string.IsNullOrEmpty(ProcessedRecordsetPattern))
			{
				ExecutePattern(_document, ProcessedRecordsetPattern, ref _nodes);
			}

			InitializeValues();
		}

		internal void Load()
		{
			if (string.IsNullOrEmpty(FileURL))
			{
				// An empty FileURL fails before PreLoad, so a document that is already loaded is
				// left untouched.
				throw new ReportDataException(Resources.DataSourcesException1) {ErrorCode = ReportProcessingError.InvalidData};
			}
			PreLoad();
			// A supplied ResourceLocator takes precedence over the default lookup; either one
			// returning null is reported the same way as an empty FileURL.
			var stream = ResourceLocator != null
				? this.ResourceLocator(FileURL)
				: new DefaultResourceLocator().GetResource(new ResourceInfo(FileURL, ResourceType.XML)).Value;

			if (stream == null)
			{
				throw new ReportDataException(Resources.DataSourcesException1) {ErrorCode = ReportProcessingError.InvalidData};
			}

			if (_validateOnParse)
			{
				using (var txtr = new XmlTextReader(stream))
				{
					// With namespace support off, prefixed names become plain names containing a
					// colon, and the xmlns attributes still register prefixes in AfterLoad.
					txtr.Namespaces = false;
					var xtrs = new XmlReaderSettings
					{
						DtdProcessing = DtdProcessing.Prohibit,
						XmlResolver = null
					};
					using (var xtr = XmlReader.Create(txtr, xtrs))
						_document.Load(xtr);
				}
			}
			else
				_document.Load(stream);

			AfterLoad();
		}

		/// <summary>
		/// Loads the XML Document from a string.
		/// </summary>
		/// <param name="xmlFragment">Xml Document string.</param>
		public void LoadXML(string xmlFragment)
		{
			PreLoad();
			if (_validateOnParse)
			{
				using (var str = new StringReader(xmlFragment))
				using (var txtr = new XmlTextReader(str))
				{
					txtr.Namespaces = false;
					var xtrs = new XmlReaderSettings
					{
						DtdProcessing = DtdProcessing.Prohibit,
						XmlResolver = null
					};
					using (var xtr = XmlReader.Create(txtr, xtrs))
					_document.Load(xtr);
				}
			}
			else
				_document.LoadXml(xmlFragment);

			AfterLoad();
		}

		private void ExecutePattern(XmlDocument document, string pattern, ref XmlNodeList nodeList)
		{
			if (string.IsNullOrEmpty(pattern))
				{
				XmlElement element = document.DocumentElement;

					if (element == null)
					{
						throw new ReportDataException(Resources.DataSourcesException2) {ErrorCode = ReportProcessingError.InvalidData};
					}

					nodeList = element.ChildNodes;
				return;
				}

			string p = pattern;
			try
			{
				if (_namespaceManager != null)
				{
					nodeList = document.SelectNodes(p, _namespaceManager);
				}
				else
				{
					nodeList = document.SelectNodes(p);
				}
			}
			catch (Exception)
			{
				try
				{
					if (_namespaceManager != null)
					{
						// A trailing backslash is also treated as a separator, so "root\" is
						// retried as "root\*".
						if (p.EndsWith("/") || p.EndsWith(@"\"))
							nodeList = document.SelectNodes(p + "*", _namespaceManager);
						else
							nodeList = document.SelectNodes(p + "/*", _namespaceManager);
					}
					else if (p.EndsWith("/") || p.EndsWith(@"\"))
					{
						nodeList = document.SelectNodes(p + "*");
					}
					else
					{
						nodeList = document.SelectNodes(p + "/*");
					}
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Loads the document and selects nodes on first use. Throws if there is no file, no
		/// pattern, or the pattern matches nothing. When it returns, _nodes is non-null and
		/// non-empty unless NodeList was assigned from outside.
		/// </summary>
		internal bool EnsureNodeListAvailable()
		{
			if (_nodes != null)
			{
				return true;
			}

			if (_document == null)
			{
				Load();
			}

			// Selection runs before the FileURL check, so XML loaded through LoadXML works without
			// a file name. Load is only reached when no document exists yet.
			if (!string.IsNullOrEmpty(ProcessedRecordsetPattern))
			{
				_nodes = null;
				ExecutePattern(_document, ProcessedRecordsetPattern, ref _nodes);
				if (_nodes != null && _nodes.Count > 0)
				{
					InitializeValues();
					return true;
				}
			}

			if (string.IsNullOrEmpty(FileURL))
			{
				throw XmlDataSourceException.EmptyFileUrl();
			}

			if (string.IsNullOrEmpty(ProcessedRecordsetPattern))
			{
				throw XmlDataSourceException.EmptyRecordsetPattern();
			}

			if (_nodes == null || _nodes.Count == 0)
			{
				throw XmlDataSourceException.IncorrectPattern(ProcessedRecordsetPattern);
			}

			// Resets the cursor to the first record because the node list has just been replaced.
			InitializeValues();
			return true;
		}

		private void RaiseChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Makes the record at the current position the current record.
		/// </summary>
		public void MoveFirst()
		{
			EnsureNodeListAvailable();
			if (_position < _nodeCount)
			{
				_currentNode = _nodes[_position];
			}
		}

		/// <summary>
		/// Moves to the next record.
		/// </summary>
		public void MoveNext()
		{
			EnsureNodeListAvailable();
			// Once EOF is set, further calls leave the position at Count. Position never goes past
			// Count, and BOF is false after the first move.
			if (_eof)
			{
				return;
			}

			_position++;
			_bof = _position <= 0;
			_eof = _position >= _nodeCount;

			if (_nodes == null)
			{
				return;
			}

			if (_position < _nodeCount)
			{
				_currentNode = _nodes[_position];
			}
		}

		/// <summary>
		/// Gets the value of the specified field.
		/// </summary>
		/// <param name="name">The name of the field.</param>
		/// <param name="asNodeList">if set to <see langword="true"/> XPath value is parsed as a node list. Otherwise node list will not be parsed.</param>
		/// <returns>The value of the specified field.</returns>
		public object Field(string name, bool asNodeList)
		{
			return this.Field(name, asNodeList, true);
		}

		/// <summary>
		/// Gets the value of the specified field.
		/// </summary>
		/// <param name="name">The name of the field.</param>
		/// <param name="asNodeList">if set to <see langword="true"/> XPath value is parsed as a node list. Otherwise, node list will not be parsed.</param>
		/// <param name="isOutputformatNull">If <see langword="false"/> Double and DateTime values can be parsed. Otherwise, they cannot.</param>
		/// <returns>The value of the specified field.</returns>
		public object Field(string name, bool asNodeList, bool isOutputformatNull)
		{
			EnsureNodeListAvailable();
			if (_nodes == null || _nodes.Count == 0)
			{
				return null;
			}

			// Lazily selects the record at the current position when MoveFirst has not been called
			// yet.
			if (_currentNode == null && _position < _nodeCount)
			{
				_currentNode = _nodes[_position];
			}

			if (asNodeList)
			{
				XmlNodeList nodeList;
				if (_namespaceManager != null)
				{
					nodeList = _currentNode.SelectNodes(name, _namespaceManager);
				}
				else
				{
					nodeList = _currentNode.SelectNodes(name);
				}

				return nodeList;
			}

			XmlNode n;
			n = null;
			// A name starting with "=" is an expression rather than XPath, so only the direct
			// child-name match below is tried for it.
			if (!name.StartsWith("="))
			{
				if (_namespaceManager != null)
				{
					n = _currentNode.SelectSingleNode(name, _namespaceManager);
				}
				else
				{
					n = _currentNode.SelectSingleNode(name);
				}
			}

			if (n != null)
			{
				// A DataType attribute takes priority over isOutputformatNull. Only "datetime" and
				// "double" (case-insensitive) are converted; any other type, or text that fails to
				// parse, is returned as a string.
				if (n.Attributes != null)
				{
					// UI27587 : Checking for the existance of DataType attribute of a node and based on the value the data conversion is performing.
					var attrDataTypeName = n.Attributes["DataType"];
					if (attrDataTypeName != null && attrDataTypeName.Value != null)
						return GetValue(attrDataTypeName.Value.ToLower(), n.InnerText);
				}

				if (isOutputformatNull) return n.InnerText;
				// Doubles are parsed with the invariant culture but dates with the current
				// culture. "1.5" always becomes 1.5, and a text that parses as a number is never
				// treated as a date.
				if (double.TryParse(n.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double num)) return num;
				if (DateTime.TryParse(n.InnerText, out DateTime date)) return date;
				return n.InnerText;
			}

			// This fallback compares child names exactly. It covers names that are not valid XPath
			// and names starting with "=".
			foreach (XmlNode node in _currentNode.ChildNodes)
			{
				if (node != null && node.Name == name)
				{
					return node.InnerText;
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the same lookup order as Field, so a true result means Field finds a node rather
		/// than returning null through the fallback.
		/// </summary>
		internal bool FieldExists(string name)
		{
			EnsureNodeListAvailable();
			if (_nodes == null || _nodes.Count == 0)
			{
				return false;
			}

			if (_currentNode == null && _position < _nodeCount)
			{
				_currentNode = _nodes[_position];
			}
			XmlNode node = null;
			if (!name.StartsWith("="))
			{
				if (_namespaceManager != null)
				{
					node = _currentNode.SelectSingleNode(name, _namespaceManager);
				}
				else
				{
					node = _currentNode.SelectSingleNode(name);
				}
			}

			if (node != null)
			{
				return true;
			}

			foreach (XmlNode n in _currentNode.ChildNodes)
			{
				if (n != null && n.Name == name)
				{
					return true;
				}
			}

			return false;
		}

		internal static object GetValue(string typeName, string text)
		{
			switch (typeName)
			{
				case "datetime":
					if (DateTime.TryParse(text, out DateTime dateTimeValue))
						return dateTimeValue;
					break;

				case "double":
					if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue))
						return doubleValue;
					break;
			}

			return text;
		}

		/// <summary>
		/// Resets position and count and moves marker in the XML file to first record.
		/// </summary>
		internal void Reset()
		{
			InitializeValues();
			MoveFirst();
		}

		void IXmlPersistable.XmlWrite(XmlDocument layoutDoc, XmlElement node)
		{
			XmlElement el = layoutDoc.CreateElement("XmlDataSource");
			node.AppendChild(el);

			XmlAttribute attr = layoutDoc.CreateAttribute("FileURL");
			attr.Value = FileURL;
			el.Attributes.Append(attr);
			attr = layoutDoc.CreateAttribute("Pattern");
			attr.Value = RecordsetPattern;
			el.Attributes.Append(attr);
		}

		void IXmlPersistable.XmlRead(XmlNode node)
		{
			XmlAttribute attr = node.Attributes["FileURL"];
			if (attr != null)
			{
				FileURL = attr.Value;
			}

			attr = node.Attributes["Pattern"];
			if (attr != null)
			{
				RecordsetPattern = attr.Value;
			}
		}

		string IParamQueryProvider.ParamQuery
		{
			get { return RecordsetPattern; }
		}

		IDbConnection IDbDataSource.CreateConnection()
		{
			return new XmlDataConnection(this);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Don't use this to avoid unexpected behavior.")]
		public IDbCommand CreateCommand(string commandText)
		{
			return new XmlDataCommand(this);
		}

		IDbCommand IDbDataSource.CreateCommand(string commandText, IDbConnection connection)
		{
			return new XmlDataCommand(this);
		}

		string IDbDataSource.ConnectionString
		{
			get { return string.Empty; }
			set { /* NOTE: has no effect on the data source */ }
		}

		string IDbDataSource.CommandText
		{
			get { return string.Empty; }
			set { /* NOTE: has no effect on the data source */ }
		}

		int IDbDataSource.CommandTimeout
		{
			get { return 0; }
			set { /* NOTE: has no effect on the data source */ }
		}

		/// <summary>
		/// Gets or sets the user authentication method for the data source.
		/// </summary>
		public CredentialsMode CredentialsMode
		{
			get { return ActiveReports.Data.CredentialsMode.Auto; }
			set { /* NOTE: has no effect on the data source */ }
		}
	}

	/// <summary>
	/// Provides the exception that occurs when the <see cref="XMLDataSource"/> pattern is invalid.
	/// </summary>
	public sealed class XmlDataSourceException : Exception
	{
		/// <summary>
		/// Identifies the kind of error that occurred when the <b>XMLDataSource</b> pattern is invalid.
		/// </summary>
		public enum ErrorCodes
		{
			/// <summary>
			/// The <see cref="XMLDataSource.FileURL"/> property is empty.
			/// </summary>
			/// <seealso cref="XMLDataSource.FileURL"/>
			EmptyFileURL = 1,
			/// <summary>
			/// The <see cref="XMLDataSource.RecordsetPattern"/> property is empty.
			/// </summary>
			/// <seealso cref="XMLDataSource.RecordsetPattern"/>
			EmptyRecordsetPattern = 2,
			/// <summary>
			/// The <see cref="XMLDataSource.RecordsetPattern"/> property is incorrect.
			/// </summary>
			/// <seealso cref="XMLDataSource.RecordsetPattern"/>
			IncorrectRecordsetPattern = 3,
		}

		/// <summary>
		/// Gets the exception error code.
		/// </summary>
		public ErrorCodes ErrorCode
		{
			// The code is stored in Data as its enum name, so it is parsed back from that text.
			get { return (ErrorCodes) Enum.Parse(typeof(ErrorCodes), this.Data["ErrorCode"].ToString()); }
		}

		private XmlDataSourceException(ErrorCodes errorCode, string message)
			:base(message)
		{
			Data["ErrorCode"] = errorCode.ToString();
		}

		private XmlDataSourceException(ErrorCodes errorCode, string recordsetPattern, string message)
			: base(message)
		{
			Data["ErrorCode"] = errorCode.ToString();
			Data["RecordsetPattern"] = recordsetPattern;
		}

		internal static XmlDataSourceException EmptyFileUrl()
		{
		return new XmlDataSourceException(ErrorCodes.EmptyFileURL, Resources.DataSourcesException3);
		}

		internal static XmlDataSourceException EmptyRecordsetPattern()
		{
			return new XmlDataSourceException(ErrorCodes.EmptyRecordsetPattern, Resources.DataSourcesException4);
		}

		internal static XmlDataSourceException IncorrectPattern(string pattern)
		{
			return new XmlDataSourceException(ErrorCodes.IncorrectRecordsetPattern, pattern, CommonResources.RecordsetPatternIncorrect);
		}
	}
}
