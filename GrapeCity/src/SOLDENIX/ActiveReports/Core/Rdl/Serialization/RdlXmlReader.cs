/*
 * Wraps another XmlReader and forwards nearly every member to it, adding an optional
 * schema-validating layer, line info, boolean and descendant helpers, and a namespace mapping. Its
 * NamespaceURI reports the serialization context's namespace for any element whose namespace
 * either matches it or starts with a fixed vendor prefix. This lets surrogate lookups keyed on
 * that namespace find elements from several schema versions. The context passed to the constructor
 * stays attached and is exposed through Manager.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Supports reading RDL files while validating.  Implementation is
	/// not complete because you can't validate until you see some attributes
	/// for certain elements.
	/// </summary>
	internal sealed class RdlXmlReader : XmlReader, IXmlLineInfo
	{
		RdlSerializationContext manager;
		XmlReader innerReader;

		/// <summary>
		/// Both null checks run before wrapping. The default XmlReaderSettings add no schema
		/// validation.
		/// </summary>
		public RdlXmlReader(XmlReader xmlReader, RdlSerializationContext manager)
		{
			if (xmlReader == null)
				throw new ArgumentNullException("xmlReader");
			if (manager == null)
				throw new ArgumentNullException("manager");

			this.manager = manager;
			XmlReaderSettings r = new XmlReaderSettings();
			this.innerReader = XmlReader.Create(xmlReader, r);
		}

		/// <summary>
		/// Requires at least one schema: an empty array throws ArgumentException and null throws
		/// ArgumentNullException.
		/// </summary>
		public RdlXmlReader(XmlReader xmlReader, RdlSerializationContext manager, XmlSchema[] schemas)
		{
			if (xmlReader == null)
				throw new ArgumentNullException("xmlReader");
			if (manager == null)
				throw new ArgumentNullException("manager");
			if (schemas == null)
				throw new ArgumentNullException("schema");
			if (schemas.Length < 1)
				throw new ArgumentException("No schema specified.");

			this.manager = manager;
			XmlReaderSettings r = CreateValidatingSettings(schemas);

			this.innerReader = XmlReader.Create(xmlReader, r);
		}

		/// <summary>
		/// Uses the caller's settings as given, so whether any validation happens depends entirely
		/// on them.
		/// </summary>
		public RdlXmlReader(XmlReader xmlReader, RdlSerializationContext manager, XmlReaderSettings settings)
		{
			if (xmlReader == null)
				throw new ArgumentNullException("xmlReader");
			if (manager == null)
				throw new ArgumentNullException("manager");

			this.manager = manager;
			this.innerReader = XmlReader.Create(xmlReader, settings);
		}

		public RdlSerializationContext Manager { get { return manager; } }

		/// <summary>
		/// Loads all the given schemas into one set. Because a handler is attached, validation
		/// errors and warnings are delivered to OnValidation instead of being thrown.
		/// </summary>
		XmlReaderSettings CreateValidatingSettings(XmlSchema[] schemas)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			foreach (XmlSchema s in schemas)
				settings.Schemas.Add(s);

			settings.ValidationType = ValidationType.Schema;
			settings.ValidationEventHandler += (OnValidation);
			return settings;
		}

		/// <summary>
		/// Reads the current element's text and lowercases it so that values like True or FALSE
		/// parse. XmlConvert accepts true, false, 1 and 0, and throws FormatException on anything
		/// else.
		/// </summary>
		public bool ReadBool()
		{
			return XmlConvert.ToBoolean(this.ReadString().ToLower());
		}

		void OnValidation(object sender, ValidationEventArgs args)
		{
			if (args.Message != null && args.Message.IndexOf("http://schemas.microsoft.com/SQLServer/reporting/reportdesigner") >= 0)
			{
				global::System.Diagnostics.Debug.Write("");
			}
		}

#region System.Xml.IXmlLineInfo Members

		/// <summary>
		/// Both line-info properties return -1 when the inner reader does not implement
		/// IXmlLineInfo.
		/// </summary>
		public int LinePosition
		{
			get
			{
				if (this.innerReader is System.Xml.IXmlLineInfo)
					return (this.innerReader as System.Xml.IXmlLineInfo).LinePosition;
				return -1;
			}
		}
		public int LineNumber
		{
			get
			{
				if( this.innerReader is System.Xml.IXmlLineInfo) return (this.innerReader as System.Xml.IXmlLineInfo).LineNumber;
				return -1;
			}
		}
#endregion

#region XmlReader overrides
		public override string GetAttribute(string name) { return innerReader.GetAttribute(name); }
		public override string GetAttribute(string name, string namespaceURI) { return innerReader.GetAttribute(name, namespaceURI); }
		public override string GetAttribute(int i) { return innerReader.GetAttribute(i); }
		public override bool MoveToAttribute(string name) { return innerReader.MoveToAttribute(name); }
		public override bool MoveToAttribute(string name, string ns) { return innerReader.MoveToAttribute(name, ns); }
		public override bool MoveToFirstAttribute() { return innerReader.MoveToFirstAttribute(); }
		public override bool MoveToNextAttribute() { return innerReader.MoveToNextAttribute(); }
		public override bool MoveToElement() { return innerReader.MoveToElement(); }
		public override bool ReadAttributeValue() { return innerReader.ReadAttributeValue(); }
		public override bool Read() { return innerReader.Read(); }
		public override void Close()
		{
			innerReader.Close();
		}
		public override string LookupNamespace(string prefix) { return innerReader.LookupNamespace(prefix); }
		public override void ResolveEntity() { innerReader.ResolveEntity(); }

		public override XmlNodeType NodeType { get { return innerReader.NodeType; } }
		public override string LocalName { get { return innerReader.LocalName; } }

		public override string NamespaceURI
		{
			get
			{
				// For example, if the context's namespace is A and an element uses a different
				// namespace under the vendor prefix, this returns A. Any other namespace passes
				// through unchanged.
				if ((innerReader.NamespaceURI == manager.NamespaceUri) ||
					(innerReader.NamespaceURI.StartsWith("http://cdn.reportvendor.example/ActiveReports/reporting/")))
				{
					return this.manager.NamespaceUri;
				}
				return innerReader.NamespaceURI;
			}
		}
		public override string Prefix { get { return innerReader.Prefix; } }
		public override bool HasValue { get { return innerReader.HasValue; } }
		public override string Value { get { return innerReader.Value; } }
		public override int Depth { get { return innerReader.Depth; } }
		public override string BaseURI { get { return innerReader.BaseURI; } }
		public override bool IsEmptyElement { get { return innerReader.IsEmptyElement; } }
		public override int AttributeCount { get { return innerReader.AttributeCount; } }
		public override bool EOF { get { return innerReader.EOF; } }
		public override ReadState ReadState { get { return innerReader.ReadState; } }
		public override XmlNameTable NameTable { get { return innerReader.NameTable; } }

		public bool HasLineInfo()
		{
			return this.innerReader is IXmlLineInfo && (this.innerReader as IXmlLineInfo).HasLineInfo();
		}

		/// <summary>
		/// Moves forward from a non-empty start element until it finds a descendant whose qualified
		/// Name, prefix included, equals name.
		/// </summary>
		public bool ReadToDescendant(string name)
		{
			if (this.innerReader.NodeType != XmlNodeType.Element || this.IsEmptyElement)
				return false;

			// The loop stops once depth drops back to the start element's depth, that is, at its
			// end tag. It then returns false, leaving the reader positioned on that end tag.
			int depth = this.innerReader.Depth;
			this.innerReader.Read();
			while (depth < this.innerReader.Depth)
			{
				if (innerReader.NodeType == XmlNodeType.Element && name == innerReader.Name)
					return true;
				this.innerReader.Read();
			}

			return false;
		}
#endregion

		/// <summary>
		/// Closes the inner reader only when disposing explicitly; nothing is done on the finalizer
		/// path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (innerReader != null)
				{
					innerReader.Close();
				}

				GC.SuppressFinalize(this);
			}

			return;
		}
	}
}
