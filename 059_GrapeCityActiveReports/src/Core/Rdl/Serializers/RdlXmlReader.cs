using System;
using System.Xml;
using System.Xml.Schema;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    /// <summary>
    /// Wrapper around an XmlReader that can validate the file against the
    /// report file format schema and maps known report namespaces to the
    /// namespace of its manager.
    /// </summary>
    internal sealed class RdlXmlReader : XmlReader, IXmlLineInfo, IDisposable
    {
        #region Private Members
        /// <summary>
        /// Manager whose NamespaceUri stands in for recognised report namespaces in NamespaceURI.
        /// </summary>
        private ImportManager _manager;
        /// <summary>
        /// Inner reader; every override below except NamespaceURI hands straight through to it.
        /// </summary>
        private XmlReader _xtr;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an XmlReader wrapper around the xmlReader object.
        /// </summary>
        /// <param name="manager">The manager used while the report is read.</param>
        /// <param name="xmlReader">The XmlReader over which the wrapper is to
        /// be built.</param>
        public RdlXmlReader(XmlReader xmlReader, ImportManager manager)
        {
            if (xmlReader == null)
                throw new ArgumentNullException(nameof(xmlReader));
            if (manager == null)
                throw new ArgumentNullException(nameof(manager));
            _manager = manager;
            XmlReaderSettings settings = new XmlReaderSettings();
            // The input reader is wrapped again by XmlReader.Create with default settings, so no
            // schema validation is done.
            _xtr = XmlReader.Create(xmlReader, settings);
        }

        /// <summary>
        /// Constructs an XmlReader wrapper around the xmlReader object.
        /// </summary>
        /// <param name="xmlReader">The XmlReader over which the wrapper is to
        /// be built.</param>
        /// <param name="manager">The manager used while the report is read.</param>
        /// <param name="schemas">A list of XmlSchemas which should be used
        /// to validate the file</param>
        public RdlXmlReader(XmlReader xmlReader, ImportManager manager, XmlSchema[] schemas)
        {
            if (xmlReader == null)
                throw new ArgumentNullException(nameof(xmlReader));
            if (manager == null)
                throw new ArgumentNullException(nameof(manager));
            if (schemas == null)
                throw new ArgumentNullException(nameof(schemas));
            // At least one schema is required, because this constructor always turns on schema
            // validation.
            if (schemas.Length < 1)
                throw new ArgumentException("No schema specified.");
            _manager = manager;
            XmlReaderSettings settings = SetupSchemaValidation(schemas);
            _xtr = XmlReader.Create(xmlReader, settings);
        }

        public RdlXmlReader(XmlReader xmlReader, ImportManager manager, XmlReaderSettings settings)
        {
            if (xmlReader == null)
                throw new ArgumentNullException(nameof(xmlReader));
            if (manager == null)
                throw new ArgumentNullException(nameof(manager));
            _manager = manager;
            // The caller's settings are used as given, including any validation or DTD options
            // they carry.
            _xtr = XmlReader.Create(xmlReader, settings);
        }

        public ImportManager Manager
        {
            get { return _manager; }
        }

        private XmlReaderSettings SetupSchemaValidation(XmlSchema[] schemas)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            foreach (System.Xml.Schema.XmlSchema schema in schemas)
                settings.Schemas.Add(schema);
            settings.ValidationType = ValidationType.Schema;
            // With a handler attached, validation errors and warnings go to the handler and are
            // not thrown by the reader.
            settings.ValidationEventHandler += new ValidationEventHandler(validationHandler);
            return settings;
        }

        public bool ReadBool()
        {
            // Lower-casing lets "True" and "FALSE" parse, because XmlConvert.ToBoolean accepts
            // only lower-case literals, 1 or 0.
            return XmlConvert.ToBoolean(ReadString().ToLower()); 
        }

        private void validationHandler(object sender, ValidationEventArgs arg)
        {
            // The check needs a match after index 0, so a message that starts with this namespace
            // text is not matched.
            if (arg.Message != null && arg.Message.IndexOf("http://schemas.microsoft.com/SQLServer/reporting/reportdesigner") > 0)
            {
                // Validation messages mentioning the report designer namespace are returned from
                // early and not acted on.
                return;	//workaround for Microsoft designer, ignore error caused by a non existing schema file with specs of the designer
            }
        }

        #endregion
        #region XmlReader Overrides

        public override string GetAttribute(string name)
        {
            return _xtr.GetAttribute(name);
        }
        public override string GetAttribute(string name, string namespaceURI)
        {
            return _xtr.GetAttribute(name, namespaceURI);
        }
        public override string GetAttribute(int i)
        {
            return _xtr.GetAttribute(i);
        }
        public override bool MoveToAttribute(string name)
        {
            return _xtr.MoveToAttribute(name);
        }
        public override bool MoveToAttribute(string name, string ns)
        {
            return _xtr.MoveToAttribute(name, ns);
        }
        public override bool MoveToFirstAttribute()
        {
            return _xtr.MoveToFirstAttribute();
        }
        public override bool MoveToNextAttribute()
        {
            return _xtr.MoveToNextAttribute();
        }
        public override bool MoveToElement()
        {
            return _xtr.MoveToElement();
        }
        public override bool ReadAttributeValue()
        {
            return _xtr.ReadAttributeValue();
        }
        public override bool Read()
        {
            return _xtr.Read();
        }
        public override void Close()
        {
            _xtr.Close();
        }
        public override string LookupNamespace(string prefix)
        {
            return _xtr.LookupNamespace(prefix);
        }
        public override void ResolveEntity()
        {
            _xtr.ResolveEntity();
        }
        public override XmlNodeType NodeType
        {
            get
            {
                return _xtr.NodeType;
            }
        }
        public override string LocalName
        {
            get
            {
                return _xtr.LocalName;
            }
        }
        /// <summary>
        /// Any namespace starting with the cdn prefix followed by "20" is reported as the manager's
        /// namespace, so surrogates registered under one namespace read files from several
        /// versions.
        /// </summary>
        public override string NamespaceURI
        {
            get
            {
                return _xtr.NamespaceURI == _manager.NamespaceUri || _xtr.NamespaceURI.StartsWith("http://cdn.grapecity.com/ActiveReports/reporting/20") ? _manager.NamespaceUri : _xtr.NamespaceURI;
            }
        }
        public override string Prefix
        {
            get
            {
                return _xtr.Prefix;
            }
        }
        public override bool HasValue
        {
            get
            {
                return _xtr.HasValue;
            }
        }
        public override string Value
        {
            get
            {
                return _xtr.Value;
            }
        }
        public override int Depth
        {
            get
            {
                return _xtr.Depth;
            }
        }
        public override string BaseURI
        {
            get
            {
                return _xtr.BaseURI;
            }
        }
        public override bool IsEmptyElement
        {
            get
            {
                return _xtr.IsEmptyElement;
            }
        }
        public override int AttributeCount
        {
            get
            {
                return _xtr.AttributeCount;
            }
        }
        public override bool EOF
        {
            get
            {
                return _xtr.EOF;
            }
        }
        public override ReadState ReadState
        {
            get
            {
                return _xtr.ReadState;
            }
        }
        public override XmlNameTable NameTable
        {
            get
            {
                return _xtr.NameTable;
            }
        }
        #endregion
        /// <summary>
        /// Returns value indicating if XmlReader has line info
        /// </summary>
        /// <returns>True if has line info</returns>
        public bool HasLineInfo()
        {
            // Returns false when the inner reader offers no line info, instead of throwing.
            return _xtr is IXmlLineInfo && ((IXmlLineInfo)_xtr).HasLineInfo();
        }
        /// <summary>
        /// Gets current line position
        /// </summary>
        public int LinePosition
        {
            get
            {
                // -1 means the inner reader gives no line info.
                return (_xtr as IXmlLineInfo) != null ? (_xtr as IXmlLineInfo).LinePosition : -1;
            }
        }
        /// <summary>
        /// Gets current linenumber
        /// </summary>
        public int LineNumber
        {
            get
            {
                return (_xtr as IXmlLineInfo) != null ? (_xtr as IXmlLineInfo).LineNumber : -1;
            }
        }
        /// <summary>
        /// Reads up to the descendant element specified by name. If an item is found
        /// the return value is True, otherwise the reader has passed the end of
        /// the current element and the return value is false.
        /// </summary>
        /// <param name="name">Item to locate.</param>
        /// <returns>True if the item was located, otherwise False.</returns>
        public bool ReadToDescendant(string name)
        {
            // Returns false at once on a non-element or an empty element, without moving the
            // reader.
            if (_xtr.NodeType != XmlNodeType.Element || IsEmptyElement)
                return false;
            int depth = _xtr.Depth;
            _xtr.Read();
            // The loop stops at the first node at or above the start depth, so a false result
            // leaves the reader past the start element's end tag.
            while (depth < _xtr.Depth) //we need a deeper level -> has more children
            {
                // Compares the qualified Name, so a prefixed element does not match an unprefixed
                // name.
                if (_xtr.NodeType == XmlNodeType.Element && name == _xtr.Name)
                    return true;
                _xtr.Read();
            }
            return false;
        }
        /// <summary>
        /// Releases the wrapped reader
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Closes the inner reader only on an explicit dispose.
            if (disposing)
            {
                if (_xtr != null)
                    _xtr.Close();
                GC.SuppressFinalize(this);
            }
        }
    }
}
