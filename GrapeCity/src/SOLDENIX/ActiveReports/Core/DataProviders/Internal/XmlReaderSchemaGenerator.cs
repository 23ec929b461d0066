/*
 * Holds column descriptions for the XML reader, plus an XML text reader that hides namespaces. An
 * XmlFieldInfo pairs a kind, a compiled XPath expression, a CLR type and a name, with children
 * describing the columns of nested data sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;
using GrapeCity.BI.Data.DataProviders.Xml;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	[DebuggerDisplay("Field: {FullFieldName}")]
	internal class XmlFieldInfo
	{
		public static XmlFieldInfo CreateSingleValue( string name, XPathExpression xpath = null )
		{
			// Single values are typed as string, and the name itself is compiled as the XPath
			// unless one is passed.
			return new XmlFieldInfo(NodeKind.SingleValue, xpath ?? XPathExpression.Compile( name ), typeof(string), name);
		}

		public XmlFieldInfo(NodeKind nodeType, XPathExpression xpath, Type dataType, string name, List<XmlFieldInfo> childData = null)
		{
			m_nodeType = nodeType;
			m_xpath = xpath;
			m_dataType = dataType;
			m_name = name;
			children = childData ?? new List<XmlFieldInfo>();
		}

		public NodeKind Kind => m_nodeType;
		public XPathExpression Expression => m_xpath;
		public Type FieldType => m_dataType;
		public string FieldName => m_name;

		public readonly List<XmlFieldInfo> children;
		private NodeKind m_nodeType;
		private XPathExpression m_xpath;
		private Type m_dataType;
		private string m_name;
	}

	internal class NamespacelessXmlReader : XmlTextReader
	{
		public NamespacelessXmlReader(System.IO.TextReader reader)
			: base(reader)
		{ }

		public NamespacelessXmlReader(System.IO.Stream stream)
			: base(stream)
		{ }

		/// <summary>
		/// Every node reports an empty namespace URI and its local name, so x:row reads as row.
		/// </summary>
		public override string NamespaceURI
		{
			get { return string.Empty; }
		}
		public override string Name
		{
			get { return base.LocalName; }
		}
	}
}
