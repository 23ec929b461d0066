/*
 * Loads an XML document from a file resource or a string, selects record nodes with an XPath
 * recordset pattern, and walks them as a forward cursor whose fields are read by XPath relative to
 * the current node. Loading is lazy: Count, CurrentPosition, Document, NodeList, the Move methods
 * and Field all go through EnsureNodeListAvailable, which loads the file when no document exists
 * yet and then runs the pattern. Changing RecordsetPattern or ProcessedRecordsetPattern re-runs
 * selection against an already loaded document without reloading it. Whenever the node list is
 * replaced, InitializeValues resets count, position, BOF and EOF.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml;
using System.IO;
using GrapeCity.ActiveReports.Properties;
using Res = GrapeCity.ActiveReports.Properties.Resources;
using System.Globalization;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
    [TypeConverter(typeof(XmlDataSourceConverter))]
    public sealed class XMLDataSource : DataSourceBase, IQueryParameterSource, IXmlPersistable, IDbConnectionFactory
    {
        #region Private

        private string _fileUrl;
        private string _recordsetPattern;
        /// <summary>
        /// Pattern after parameter substitution; null means ProcessedRecordsetPattern falls back to
        /// the raw _recordsetPattern.
        /// </summary>
        private string _processedRecordsetPattern;
        private bool _validateOnParse;
        /// <summary>
        /// Zero-based index into _nodes of the current record; it equals _nodeCount once the cursor
        /// has run past the last record.
        /// </summary>
        private int _position;
        private int _nodeCount;
        private bool _bof;
        private bool _eof;
        XmlDocument _document;
        XmlNode _currentNode;
        XmlNodeList _nodes;
        /// <summary>
        /// Rebuilt by AfterLoad from the root element's prefixed xmlns attributes; null until the
        /// first load, in which case XPath runs without namespace resolution.
        /// </summary>
        XmlNamespaceManager _namespaceManager;

        #endregion // Private

        #region Public Events

        /// <summary>
		/// Occurs when the object has changed.
		/// </summary>
		public event EventHandler Changed;
		#endregion

		#region Constructor

		/// <summary>
		/// Nothing is loaded here; the empty URL only causes an exception once data is first
		/// requested.
		/// </summary>
		public XMLDataSource()
			: this(string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// Copies only the URL and pattern from the command's source, so this instance loads its
		/// own document.
		/// </summary>
		internal XMLDataSource(XmlDataCommand sqlCommand)
			: this(sqlCommand.Source.FileURL, sqlCommand.Source.RecordsetPattern)
		{

		}

		/// <summary>
		/// Stores settings without any I/O. EOF starts false and the count starts at zero until
		/// InitializeValues runs after a load or a list change.
		/// </summary>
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


		#endregion

		/// <summary>
		/// A function to return resource stream. When this function is not set, DefaultResourceLocator is used.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<string, Stream> ResourceLocator { get; set; }

        #region Public Props

        /// <summary>
        /// Provides a URL for accessing a web and/or local resource.
        /// </summary>
        public string FileURL
        {
            get { return _fileUrl; }
            set
            {
				_fileUrl = value;

				RaiseChanged();
			}
        }

        public string RecordsetPattern
        {
            get { return _recordsetPattern; }
            set
            {
                _recordsetPattern = value;
                // Clearing the processed value makes ProcessedRecordsetPattern return the new raw
                // pattern until a processed value is set again.
                _processedRecordsetPattern = null;

                // Any existing node list is dropped, so the new pattern is run against the
                // loaded document.
                _nodes = null;
                _currentNode = null;
                if (_nodes == null)
                {
                    // Make sure the nodes are updated. But do not reload the data - that should only occur when
                    // DataSource is reloaded.

                    if (_document != null &&
						!string.IsNullOrEmpty(_recordsetPattern)
						// if the pattern has a <% in it, do not try to execute it here. We will do it later when
						// the pattern is processed.
						&& (!_recordsetPattern.Contains("<%")))
					{
						ExecutePattern(_document, _recordsetPattern, out _nodes);
					}
                }

                // With no matches or no loaded document, _nodes is null, so this leaves Count at 0
                // and EOF true.
                InitializeValues();
                RaiseChanged();
            }
        }

        /// <summary>
        /// Holds the pattern after placeholder substitution; load and lazy selection use this value
        /// instead of the raw pattern.
        /// </summary>
        internal string ProcessedRecordsetPattern
        {
            get
            {
                if (_processedRecordsetPattern != null)
                    return _processedRecordsetPattern;
                else
                    return _recordsetPattern;
            }
            set
            {
                // A value equal to the raw pattern returns early, leaving the node list, position
                // and any earlier processed value unchanged.
                if (value == this._recordsetPattern)
                    return;

                _processedRecordsetPattern = value;

                _currentNode = null;
                _nodes = null;

                // If no document is loaded yet, _nodes stays null and is built later by
                // EnsureNodeListAvailable.
                if (_document != null && !string.IsNullOrEmpty(_processedRecordsetPattern))
                {
                    ExecutePattern(_document, _processedRecordsetPattern, out _nodes);
                }

                // Unlike the public pattern setter, this path does not raise Changed.
                InitializeValues();
            }
        }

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
		/// Reading this property can trigger a file load through EnsureNodeListAvailable.
		/// </summary>
		public XmlDocument Document
		{
			get
			{
				EnsureNodeListAvailable();
				return _document;
			}
		}

		public XmlNodeList NodeList
		{
			get
			{
				EnsureNodeListAvailable();
				return _nodes;
			}
			set
			{
				// Replaces the records directly, bypassing the pattern; the cursor restarts at the
				// first of the supplied nodes.
				_nodes = value;
				_currentNode = null;
				InitializeValues();
				RaiseChanged();
			}
		}

        public int Count
        {
            get
            {
                EnsureNodeListAvailable();
                return _nodeCount;
            }
        }

        public int CurrentPosition
        {
            get
            {
                EnsureNodeListAvailable();
                return _position;
            }
        }

        [Browsable(false)]
        public bool EOF
        {
            get { return _eof; }
        }

        [Browsable(false)]
        public bool BOF
        {
            get { return _bof; }
        }
        #endregion

        #region internal Methods
        /// <summary>
        /// Resets the record count and the current position.
        /// </summary>
        internal void InitializeValues()
        {
            // For example, a list of 3 nodes gives count 3, position 0, BOF true and EOF false; a
            // null list gives count 0 and EOF true.
            _nodeCount = _nodes == null ? 0 : _nodes.Count;
            _position = 0;
            _bof = true;
            _eof = (_nodeCount == 0);
        }

        /// <summary>
        /// Keeps an existing XmlDocument instance for Load to refill and drops the node list and
        /// current node so nothing points into the previous content.
        /// </summary>
        private void PreLoad()
        {
            if (_document == null)
                _document = new XmlDocument();

            if (_nodes != null)
                _nodes = null;

            if (_currentNode != null)
                _currentNode = null;
        }

        private void AfterLoad()
        {
            // Built from the freshly loaded document's name table, so prefixes from an earlier
            // document are not kept.
            _namespaceManager = new XmlNamespaceManager(_document.NameTable);
            try
            {
                if (_document.DocumentElement != null)
                {
                    if (_document.DocumentElement.Attributes != null)
                    {
                        foreach (XmlAttribute attr in _document.DocumentElement.Attributes)
                        {
                            // Only prefixed declarations such as xmlns:ns="..." are registered
                            // under their local name; a default xmlns="..." has no prefix and is
                            // skipped.
                            if (attr != null && !string.IsNullOrEmpty(attr.Prefix) && attr.Prefix.Equals("xmlns", StringComparison.InvariantCultureIgnoreCase))
                            {
                                _namespaceManager.AddNamespace(attr.LocalName, attr.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // for backward compatibility, no exception should be thrown here
            }

            // Uses the processed pattern so substituted parameter values apply; an empty pattern
            // leaves _nodes null and count 0.
            if (!string.IsNullOrEmpty(ProcessedRecordsetPattern))
            {
                ExecutePattern(_document, ProcessedRecordsetPattern, out _nodes);
            }

            InitializeValues();
        }

        internal void Load()
        {
            // Both a missing URL and a missing stream raise the same exception before the document
            // is touched.
            if (string.IsNullOrEmpty(FileURL))
            {
                throw new ReportDataException(Resources.DataSourcesException1)
                {
                    ErrorCode = ReportProcessingError.InvalidData
                };
            }
            PreLoad();

            // A custom ResourceLocator takes precedence; otherwise the default locator resolves
            // the URL as a data file.
            var stream = ResourceLocator != null ? ResourceLocator(this.FileURL) : new DefaultResourceLocator().GetResource(new ResourceInfo(this.FileURL, ResourceType.DataFile)).Value;
            if (stream == null)
            {
                throw new ReportDataException(Resources.DataSourcesException1)
                {
                    ErrorCode = ReportProcessingError.InvalidData,
                };
            }

            if (_validateOnParse)
            {
                // Namespaces is off and no XmlResolver is set, so validation runs without fetching
                // any external entities or schemas.
                using (var textReader = new XmlTextReader(stream) { Namespaces = false, XmlResolver = null })
                using (XmlReader validatingReader = new XmlValidatingReader(textReader) { XmlResolver = null })
                {
                    _document.Load(validatingReader);
                }
            }
            else
            {
                _document.Load(stream);
            }
            AfterLoad();
        }

        /// <summary>
        /// Parses a string instead of a file, so FileURL is not needed; the processed pattern is
        /// then applied as in Load.
        /// </summary>
        public void LoadXML(string xmlFragment)
        {
            PreLoad();

            if (_validateOnParse)
            {
                using (TextReader txtReader = new StringReader(xmlFragment))
                using (var textReader = new XmlTextReader(txtReader) { Namespaces = false, XmlResolver = null })
                using (XmlReader validatingReader = new XmlValidatingReader(textReader) { XmlResolver = null })
                {
                    _document.Load(validatingReader);
                }
            }
            else
            {
                _document.LoadXml(xmlFragment);
            }

            AfterLoad();
        }

        private void ExecutePattern(XmlDocument document, string expr, out XmlNodeList nodes)
        {
            if (string.IsNullOrEmpty(expr))
            {
                XmlElement element = document.DocumentElement;
                if (element == null)
                {
                    throw new ReportDataException(Res.DataSourcesException2)
                    {
                        ErrorCode = ReportProcessingError.InvalidData
                    };
                }
                nodes = element.ChildNodes;
            }
            else
            {
                string match = expr;
                try
                {
                    if (_namespaceManager != null)
                    {
                        nodes = document.SelectNodes(match, _namespaceManager);
                    }
                    else
                    {
                        nodes = document.SelectNodes(match);
                    }

                }
                catch (Exception)
                {
                    try
                    {
                        if (_namespaceManager != null)
                        {
                            if (match.EndsWith("/") || match.EndsWith("\\"))
                            {
                                nodes = document.SelectNodes(match + "*", _namespaceManager);
                            }
                            else
                            {
                                nodes = document.SelectNodes(match + "/*", _namespaceManager);
                            }
                        }
                        else if (match.EndsWith("/") || match.EndsWith("\\"))
                        {
                            nodes = document.SelectNodes(match + "*");
                        }
                        else
                        {
                            nodes = document.SelectNodes(match + "/*");
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns immediately if a node list already exists. Otherwise it loads the file when
        /// there is no document, runs the processed pattern and resets the cursor. An empty pattern
        /// skips selection and reaches the exceptions below.
        /// </summary>
        internal bool EnsureNodeListAvailable()
        {
            if (_nodes == null)
            {
                if (_document == null)
                {
                    Load();
                }

                // A non-null list resets Count and position before returning early.
                if (!string.IsNullOrEmpty(ProcessedRecordsetPattern))
                {
                    _nodes = null;
                    ExecutePattern(_document, ProcessedRecordsetPattern, out _nodes);

                    if (_nodes != null)
                    {
                        InitializeValues();
                        return true;
                    }
                }

                if (string.IsNullOrEmpty(FileURL))
                {
                    // Reached when the pattern is empty or selected nothing and no URL is set,
                    // e.g. after LoadXML.
                    throw new ReportDataException(Resources.DataSourcesException3)
                    {
                        ErrorCode = ReportProcessingError.InvalidData,
                    };
                }

                if (string.IsNullOrEmpty(ProcessedRecordsetPattern))
                {
                    throw new ReportDataException(Resources.DataSourcesException4)
                    {
                        ErrorCode = ReportProcessingError.InvalidData
                    };
                }
                if (_nodes == null)
                {
                    throw new ReportDataException(Resources.DataSourcesException5)
                    {
                        ErrorCode = ReportProcessingError.InvalidData
                    };
                }

                InitializeValues();
            }

            return true;
        }

        /// <summary>
        /// No-op when no handler is attached.
        /// </summary>
        private void RaiseChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        #endregion // internal Methods

        #region Public Methods

		/// <summary>
		/// Points _currentNode at the current _position, which is the first record only after
		/// InitializeValues; Reset does both steps. With no records nothing is selected.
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
        /// For 2 records: from position 0, one call moves to 1 with EOF false and makes node 1
        /// current; the next moves to 2 with EOF true and leaves node 1 current; later calls stop
        /// at the EOF check.
        /// </summary>
        public void MoveNext()
		{
			EnsureNodeListAvailable();

			if (_eof)
				return;

			_position++;
			// If the position is before the first record, then the current record is the first record.
			_bof = (_position <= 0);
			_eof = (_position >= _nodeCount);

			if (_nodes == null)
				return;
			if (_position < _nodeCount)
			{
				_currentNode = _nodes[_position];
			}
		}

        /// <summary>
        /// Passes true for isOutputformatNull, so values come back as raw text unless the node has
        /// a DataType attribute.
        /// </summary>
        public object Field(string name, bool asNodeList)
		{
			return this.Field(name, asNodeList, true);
		}

		/// <summary>
		/// The name is tried as XPath relative to the current record, and otherwise matched against
		/// the names of the record's direct children.
		/// </summary>
		public object Field(string name, bool asNodeList, bool isOutputformatNull)
        {
            EnsureNodeListAvailable();

            if (_nodes == null || _nodes.Count == 0)
                return null;

            // Selects the record at the current position if no Move call has set one yet.
            if (_currentNode == null && _position < _nodeCount)
            {
                _currentNode = _nodes[_position];
            }

            // Returns every match of the XPath relative to the current record instead of a single
            // value.
            if (asNodeList)
            {
                XmlNodeList nodes;

                if (_namespaceManager != null)
                {
                    nodes = _currentNode.SelectNodes(name, _namespaceManager);
                }
                else
                {
                    nodes = _currentNode.SelectNodes(name);
                }

                return nodes;
            }

			XmlNode node = null;

			// Names starting with "=" skip XPath and are only matched against child node names
			// below.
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
				if (node.Attributes != null)
				{
					// A DataType attribute on the matched node decides the conversion, e.g.
					// DataType="Double" with text "3.5" returns the double 3.5.
					XmlAttribute attr = node.Attributes["DataType"];
					if (attr?.Value != null)
					{
						return GetValue(attr.Value.ToLower(), node.InnerText);
					}
				}

				if (isOutputformatNull)
                {
					return node.InnerText;
                }

				// Without a DataType, an invariant-culture number is tried first, then a
				// current-culture date; e.g. "12" returns 12.0 and "abc" stays a string.
				if (double.TryParse(node.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out var val))
				{
					return val;
                }

				if (DateTime.TryParse(node.InnerText, out DateTime date))
				{
					return date;
                }

				return node.InnerText;
			}

			// maybe it is a child node
			foreach (XmlNode childNode in _currentNode.ChildNodes)
			{
				if (childNode != null && childNode.Name == name)
				{
					return childNode.InnerText;
				}
			}

			return null;
        }

        /// <summary>
        /// Follows the same lookup steps as Field, without converting any value.
        /// </summary>
        internal bool FieldExists(string name)
        {
            EnsureNodeListAvailable();

            if (_nodes == null || _nodes.Count == 0)
                return false;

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
                return true;

            // maybe it is a child node
            foreach (XmlNode childNode in _currentNode.ChildNodes)
            {
                if (childNode != null && childNode.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Expects an already lower-cased type name; unknown types or text that fails to parse
        /// return the original string.
        /// </summary>
        internal static object GetValue(string type, string value)
        {
	        switch (type)
	        {
		        case "datetime":
			        if (DateTime.TryParse(value, out var date))
			        {
				        return date;
			        }
			        break;
		        case "double":
			        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var val))
			        {
				        return val;
			        }
			        break;
	        }

	        return value;
        }

		/// <summary>
		/// Rewinds to the first record of the existing node list without reloading or reselecting.
		/// </summary>
		internal void Reset()
		{
			this.InitializeValues();
			this.MoveFirst();
		}
		#endregion

        #region IXmlPersistable Members

        /// <summary>
        /// Stores the raw pattern, so parameter placeholders are kept rather than their substituted
        /// values.
        /// </summary>
        void IXmlPersistable.XmlWrite(XmlDocument xmlDoc, XmlElement parent)
        {
            XmlElement el = xmlDoc.CreateElement("XmlDataSource");
            parent.AppendChild(el);

            XmlAttribute attr = xmlDoc.CreateAttribute("FileURL");
            attr.Value = FileURL;
            el.Attributes.Append(attr);

            attr = xmlDoc.CreateAttribute("Pattern");
            attr.Value = RecordsetPattern;
            el.Attributes.Append(attr);
        }

        /// <summary>
        /// Assigning through the properties raises Changed for each attribute present and re-runs
        /// the pattern if a document is already loaded.
        /// </summary>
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

        #endregion

        #region IReportBinding

        string IQueryParameterSource.ParamQuery
        {
            get
            {
                // Exposes the raw pattern so any placeholders in it can be found and given values.
                return _recordsetPattern;
            }
        }

        IDbConnection IDbConnectionFactory.CreateConnection()
        {
            // Connections and commands wrap this instance, so they share its document and cursor.
            return new XmlDataConnection(this);
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), System.Obsolete("Don't use this to avoid unexpected behavior.")]
        public IDbCommand CreateCommand(string commandText)
        {
            return new XmlDataCommand(this);
        }

		IDbCommand IDbConnectionFactory.CreateCommand(string parCommandText, IDbConnection connection)
		{
			// The command text is ignored; the command works from this source's own URL and
			// pattern.
			return new XmlDataCommand(this);
		}

        /// <summary>
        /// The URL and pattern take the place of a connection string, so it reads as empty and
        /// assigned values are discarded.
        /// </summary>
        string IDbConnectionFactory.ConnectionString
        {
            get
            {
                return string.Empty;
            }
            set
            {
                // no-op
            }
        }

        /// <summary>
        /// Command text reads as empty and assignments are discarded; the pattern selects the
        /// records instead.
        /// </summary>
        string IDbConnectionFactory.CommandText
        {
            get
            {
                return string.Empty;
            }
            set
            {
                // no-op
            }
        }

        /// <summary>
        /// Timeout reads as 0 and assignments are discarded.
        /// </summary>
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

		#endregion
	}
}
