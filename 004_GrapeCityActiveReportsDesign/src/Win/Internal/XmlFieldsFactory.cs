/*
 * Turns an XML data source into a tree of field nodes under one document root. Create wraps a
 * deferred function in a FieldLoadTask for the owner control. When run, that function selects
 * nodes with the recordset pattern, first registering the root element's prefixed namespaces, or
 * uses the raw node list if no document loaded. GetFields then nests the builder's items by parent
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class XmlFieldsFactory
	{
		public static FieldLoadTask Create(DataSourceAdapter dataSource, ResourceLocator resourceLocator, Control owner)
		{
			var getFieldsFn = GetFieldsFn(dataSource, resourceLocator);
			return new FieldLoadTask(owner, getFieldsFn);
		}

		private static Func<List<FieldNode>> GetFieldsFn(DataSourceAdapter dataSource, ResourceLocator resourceLocator)
		{
			var xmlDataSource = new XMLDataSource(dataSource.XmlFileUrl, dataSource.XmlPath);
			if (resourceLocator != null)
			{
				// Each resource reference r is resolved as ResourceType.Other, and its Value is
				// returned.
				xmlDataSource.ResourceLocator = r => resourceLocator.GetResource(new ResourceInfo(r, ResourceType.Other)).Value;
			}

			// Only the data source is set up here; reading and tree building wait until the
			// returned function is called.
			return () =>
			{
				var arXmlDataSource = new XmlFieldTreeBuilder(xmlDataSource.RecordsetPattern);
				if (xmlDataSource.Document == null)
				{
					// With no loaded document the builder runs over the raw node list, and its field
					// list is returned.
					arXmlDataSource.BuildFieldTree(xmlDataSource.NodeList);
					return GetFields(arXmlDataSource);
				}

				var xmlns = new System.Xml.XmlNamespaceManager(xmlDataSource.Document.NameTable);
				var docElement = xmlDataSource.Document.DocumentElement;
				if (docElement != null)
				{
					var attributes = docElement.Attributes.Cast<System.Xml.XmlAttribute>();
					// Only prefixed declarations such as xmlns:a are registered, under their local
					// name a; a default xmlns has an empty prefix and is skipped.
					foreach (var attrib in attributes.Where(attrib => attrib.Prefix == "xmlns"))
					{
						xmlns.AddNamespace(attrib.LocalName, attrib.Value);
					}
				}

				var nodeLIst = xmlDataSource.Document.SelectNodes(xmlDataSource.RecordsetPattern, xmlns);
				arXmlDataSource.BuildFieldTree(nodeLIst);
				return GetFields(arXmlDataSource);
			};
		}

		private static List<FieldNode> GetFields(XmlFieldTreeBuilder xmlTreeBuilder)
		{
			var rootNode = new FieldNode
			{
				Name = CommonResources.ReportExplorerXmlDocument,
				Type = FieldInfoType.Document
			};

			var parentNode = rootNode.Children;
			var relationships = new Dictionary<string, FieldNode>();
			foreach (var item in xmlTreeBuilder.Items)
			{
				var arXmlNode = new FieldNode
				{
					Name = item.Name,
					DataField = xmlTreeBuilder.GetRelativePath(item),
					Type = item.IsAttribute && !item.IsIterator ? FieldInfoType.Attribute : FieldInfoType.Bound
				};

				var parentPath = item.Parent == null ? null : item.Parent.GetFullPath();

				// An item whose parent path is not yet mapped goes under the root as a Node, so a
				// parent must come before its children in Items.
				if (parentPath != null && relationships.ContainsKey(parentPath))
				{
					relationships[parentPath].Children.Add(arXmlNode);
				}
				else
				{
					parentNode.Add(arXmlNode);
					arXmlNode.Type = FieldInfoType.Node;
				}

				if (item.IsIterator)
				{
					// Iterator overrides Attribute, Bound and Node alike.
					arXmlNode.Type = FieldInfoType.Iterator;
				}

				// A repeated full path overwrites the mapping, so later children attach to the
				// newest node.
				relationships[item.GetFullPath()] = arXmlNode;
			}

			return new List<FieldNode>(1) { rootNode };
		}
	}
}
