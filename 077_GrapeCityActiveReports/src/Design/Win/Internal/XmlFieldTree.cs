/*
 * Builds a tree of element and attribute fields from XML nodes and produces paths between them.
 * WalkNodes visits nodes depth-first, and AddFieldTreeItem merges nodes that share a full path
 * into one FieldNode indexed by that path. The first node added becomes the iterator node.
 * GetRelativePath then expresses any field's location relative to that iterator, so BuildFieldTree
 * must run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class XmlFieldTree
	{
		/// <summary>
		/// The first field added by WalkNodes; every relative path is measured from it.
		/// </summary>
		private FieldNode _iterNode;

		private readonly List<FieldNode> _fieldList = new List<FieldNode>();

		private readonly Dictionary<string, FieldNode> _nameLookup = new Dictionary<string, FieldNode>();

		private string _recordsetPattern;

		private bool _queryWithNestedNodes;

		public int Count => _fieldList.Count;

		/// <summary>
		/// Strips a leading slash. If a slash remains, it keeps only the part before the last one
		/// and flags the query as nested. For example, "/root/items/item" becomes "root/items",
		/// while "items" stays as it is with the flag off.
		/// </summary>
		public XmlFieldTree(string recordsetPattern)
		{
			if (recordsetPattern.StartsWith("/"))
			{
				_recordsetPattern = recordsetPattern.Substring(1);
			}
			else
			{
				_recordsetPattern = recordsetPattern;
			}
			int num = _recordsetPattern.LastIndexOf('/');
			_queryWithNestedNodes = num != -1;
			if (_queryWithNestedNodes)
			{
				_recordsetPattern = _recordsetPattern.Substring(0, num);
			}
		}

		/// <summary>
		/// The first field added under a key wins and later ones with the same key are ignored, so
		/// Count is the number of distinct keys.
		/// </summary>
		public void AddHierField(FieldNode field, string key)
		{
			if (!_nameLookup.ContainsKey(key))
			{
				_fieldList.Add(field);
				_nameLookup[key] = field;
			}
		}

		public IEnumerable<FieldNode> Items => _fieldList;

		public FieldNode HierFieldExists(string key)
		{
			if (!_nameLookup.ContainsKey(key))
			{
				return null;
			}
			return _nameLookup[key];
		}

		private IEnumerable<FieldNode> GetAncestors(FieldNode field)
		{
			FieldNode parent = field.Parent;
			while (parent != null)
			{
				yield return parent;
				parent = parent.Parent;
			}
		}

		private IEnumerable<FieldNode> GetAncestorsAndSelf(FieldNode field)
		{
			for (FieldNode parent = field; parent != null; parent = parent.Parent)
			{
				yield return parent;
			}
		}

		public string GetRelativePath(FieldNode field)
		{
			if (_iterNode == null)
			{
				return null;
			}
			if (_iterNode == field)
			{
				return ".";
			}
			if (GetAncestors(field).FirstOrDefault((FieldNode item) => item == _iterNode) != null)
			{
				return GetAncestors(field).TakeWhile((FieldNode item) => item != _iterNode).Aggregate(field.Name, (string current, FieldNode item) => item.Name + "/" + current);
			}
			// Marks the iterator and its ancestors so the walk up from field can stop at the first
			// ancestor they share.
			_fieldList.ForEach(delegate(FieldNode item)
			{
				item.Mark = false;
			});
			GetAncestorsAndSelf(_iterNode).ForEach(delegate(FieldNode item)
			{
				item.Mark = true;
			});
			string text = "";
			FieldNode foundField = null;
			foreach (FieldNode item in GetAncestorsAndSelf(field))
			{
				foundField = item;
				if (item.Mark)
				{
					break;
				}
				if (item.Name != null)
				{
					text = "/" + item.Name + text;
				}
			}
			if (foundField == null)
			{
				return null;
			}
			// Counts the steps from the iterator up to that shared node. With iterator
			// root/items/item and field root/header/title, the shared node is root, the count is
			// 2, and the result is "../../header/title".
			int num = GetAncestorsAndSelf(_iterNode).TakeWhile((FieldNode item) => item != foundField).Count();
			string text2 = "..";
			for (int i = 0; i < num - 1; i++)
			{
				text2 += "/..";
			}
			return text2 + text;
		}

		internal void BuildFieldTree(XmlNodeList nodeElementList)
		{
			WalkNodes(null, nodeElementList);
		}

		private void WalkNodes(FieldNode parentField, XmlNodeList childNodes)
		{
			if (childNodes == null)
			{
				return;
			}
			foreach (XmlNode childNode in childNodes)
			{
				// Text and unnamed nodes are skipped, and attribute nodes get an "@" prefix.
				if (childNode.LocalName == "" || childNode.LocalName == "#text")
				{
					continue;
				}
				string text = childNode.Name;
				FieldNode field = AddFieldTreeItem(parentField, (childNode.NodeType == XmlNodeType.Attribute) ? ("@" + text) : text);
				if (_iterNode == null)
				{
					field.IsIterator = true;
					_iterNode = field;
				}
				if (childNode.NodeType == XmlNodeType.Attribute)
				{
					field.IsAttribute = true;
				}
				else
				{
					XmlAttributeCollection attributes = childNode.Attributes;
					if (attributes != null)
					{
						attributes.Cast<XmlAttribute>().Select((XmlAttribute a) => AddFieldTreeItem(field, "@" + a.Name)).ForEach(delegate(FieldNode i)
						{
							i.IsAttribute = true;
						});
					}
				}
				XmlNodeList childNodes2 = childNode.ChildNodes;
				if (childNodes2.Count != 0)
				{
					// Nodes are merged by path, so a repeated element reuses the existing
					// FieldNode and its children attach there. IsIterator is overwritten here,
					// including on the iterator node, and text children count toward it.
					field.IsIterator = childNodes2.Count > 1;
					WalkNodes(field, childNodes2);
				}
			}
		}

		/// <summary>
		/// The lookup key is the node's path, prefixed with the recordset pattern when the query is
		/// nested. Pattern "root/items" and top-level node "item" give "root/items/item".
		/// </summary>
		private FieldNode AddFieldTreeItem(FieldNode parentField, string key)
		{
			FieldNode field = new FieldNode(key, parentField);
			string fullPath = field.GetFullPath();
			if (!string.IsNullOrEmpty(_recordsetPattern) && _queryWithNestedNodes)
			{
				fullPath = _recordsetPattern + "/" + fullPath;
			}
			if (fullPath != null)
			{
				FieldNode existing = HierFieldExists(fullPath);
				if (existing == null)
				{
					AddHierField(field, fullPath);
				}
				else
				{
					field = existing;
				}
			}
			else
			{
				AddHierField(field, fullPath);
			}
			return field;
		}

		internal class FieldNode
		{
			public string Name;

			public FieldNode Parent;

			public bool IsAttribute;

			public bool IsIterator;

			private string _fullPath;

			internal bool Mark;

			public FieldNode(string name, FieldNode parent)
			{
				Name = name;
				Parent = parent;
				_fullPath = null;
				IsAttribute = false;
				IsIterator = false;
			}

			public string GetFullPath()
			{
				if (_fullPath == null)
				{
					if (Parent == null)
					{
						_fullPath = Name;
					}
					else
					{
						string parentPath = Parent.GetFullPath();
						_fullPath = parentPath + "/" + Name;
					}
				}
				return _fullPath;
			}
		}
	}
}
