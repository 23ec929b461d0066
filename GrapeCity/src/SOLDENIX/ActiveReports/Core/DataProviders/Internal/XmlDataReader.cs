/*
 * Exposes an XPath node set as a DbDataReader. Each Read advances the iterator and keeps the
 * current node, and fields are read from that node through the XPath expressions in an IndexedList
 * of XmlFieldInfo. Depending on the field's kind, GetValue returns a string array, a nested
 * XmlDataReader, or a single value. Names missing from the schema are evaluated and appended, so
 * the schema can grow while reading.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Xml;
using System.Xml.XPath;
using GrapeCity.BI.Data.DataProviders.DataProviders;
using GrapeCity.BI.Data.DataProviders.Xml;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal sealed class XmlDataReader : TextDbDataReader
	{
		private readonly XPathNodeIterator m_nodeIterator;
		private XPathNavigator m_copyin;
		private readonly XmlNamespaceManager m_namespaceManager;

        private IndexedList m_dataSchema;

		private readonly bool m_hasRows;

		public XmlDataReader( XPathNodeIterator nodeIterator, XmlNamespaceManager namespaceManager, IEnumerable<XmlFieldInfo> data)
		{
			m_nodeIterator = nodeIterator ?? throw new ArgumentNullException( nameof(nodeIterator) );
			// Checks for rows on a clone, so the main iterator stays before the first node.
			m_hasRows = m_nodeIterator.Clone().MoveNext();

			if( namespaceManager != null )
				m_namespaceManager = namespaceManager;

			if (data != null)
			{
				m_dataSchema = new IndexedList();
				foreach (var field in data)
					m_dataSchema.AddItem(field);
			}
		}

		public override bool Read()
		{
			var result = m_nodeIterator.MoveNext();
			if( result )
				m_copyin = m_nodeIterator.Current;
			return result;
		}

		private XmlFieldInfo GetFieldSchema(int ordinal)
		{
			return m_dataSchema[ordinal];
		}

		public override Type GetFieldType(int ordinal)
		{
            return m_dataSchema == null ? typeof(object) : GetFieldSchema(ordinal).FieldType;
		}

		public override string GetName(int ordinal)
		{
            return m_dataSchema == null ? "": GetFieldSchema(ordinal).FieldName;
		}

		public override int GetOrdinal(string name)
		{
			if (m_dataSchema == null)
				return -1;

			if( name == null )
				throw new ArgumentNullException( nameof(name) );

			// First trying to compare as is
			int result = m_dataSchema[name];
			if( result >= 0 )
				return result;

			// An unknown name is treated as an XPath expression and appended to the schema, and
			// the ordinal that AddItem returns is handed back.
			return LocateColumnByExpression( name );
		}

		private int LocateColumnByExpression( string name )
		{
            // Before the first Read there is no current node, so the first node of a cloned
            // iterator serves as the sample and the reader's position is left unchanged. With no
            // nodes the navigator stays null.
            var navigator = m_copyin;
            if (navigator == null)
            {
                var temp = m_nodeIterator.Clone();
                if (temp.MoveNext())
                    navigator = temp.Current;
            }

            var fieldInfo = XmlNodeBuilder.EvaluateNode( name, navigator, m_namespaceManager );

			return m_dataSchema.AddItem( fieldInfo );
		}

		public override int FieldCount => m_dataSchema?.Count ?? 0;

        public override bool HasRows => m_hasRows;

		protected override DbDataReader GetDbDataReader( int ordinal )
		{
            if (m_dataSchema == null)
                return null;

			var fieldSchema = GetFieldSchema(ordinal);
            if (m_copyin == null)
                throw new InvalidOperationException(SharedStrings.MethodCallIsInvalidInContext);

            if (fieldSchema.Kind != NodeKind.ChildDataSet)
                throw new InvalidOperationException(SharedStrings.MethodCallIsInvalidInContext);

			return BuildDataReader( fieldSchema );
		}

		public override object GetValue( int ordinal )
		{
			if (m_dataSchema == null)
				return null;

			var fieldSchema = GetFieldSchema(ordinal);
			if (m_copyin == null)
				throw new InvalidOperationException(SharedStrings.MethodCallIsInvalidInContext);

		    switch (fieldSchema.Kind)
		    {
		        case NodeKind.ChildDataSet:
		            return BuildDataReader(fieldSchema);
		        
		        case NodeKind.ArrayOfValues:
		            return GetHashSetNodeData(fieldSchema.Expression);

		        default:
		            return GetSingleNodeData(fieldSchema.Expression);
		    }
		}

        private string[] GetHashSetNodeData(XPathExpression schemaField)
		{
            var iterator = m_copyin.Select(schemaField);
            // Count sizes the array up front, and the loop then copies each selected node's string
            // value.
            var values = new string[iterator.Count];
            int n = 0;
            while(iterator.MoveNext())
            {
                values[n] = iterator.Current.Value;
                ++n;
            }

            return values;
		}

		private DbDataReader BuildDataReader( XmlFieldInfo field )
		{
			// The nested reader selects relative to the current node and shares the namespace
			// manager. The field's children become its schema.
			return new XmlDataReader( m_copyin.Select( field.Expression ), m_namespaceManager, field.children );
		}

		private object GetSingleNodeData( XPathExpression schemaField )
		{
			// A field whose expression text equals the current node's local name yields that
			// node's own value, for example expression row on a <row> node.
			if( schemaField.Expression == m_copyin.LocalName )
				return m_copyin.Value;

			var data = m_copyin.Evaluate( schemaField );
            
            // Evaluate returns a number, string or boolean for non-node-set expressions, and these
            // come back unchanged. A node set gives its first node's value, or null if it is
            // empty.
            if (!(data is XPathNodeIterator iterator))
                return data;
            
            if (!iterator.MoveNext())   // no nodes
                return null;
            
            return iterator.Current.Value;
		}

		public override void Close()
		{
            // no-op. It's not a parsing reader at all
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
                // After disposal FieldCount is 0 and GetValue returns null.
                m_dataSchema = null;
				m_copyin = null;
			}
		}
	}
}
