using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Builds a tree of possible fields from an XML data file.
	/// </summary>
	internal class FieldTree
	{
		/// <summary>
		/// Represents a data field (maps to an XmlNode).
		/// </summary>
		internal class FieldItem
		{
			/// <summary>
			/// The name of the field.
			/// </summary>
			public string Name;

			/// <summary>
			/// The parent of this field.
			/// </summary>
			public FieldItem Parent;
			public bool IsAttribute;
			public bool IsIterator;
			/// <summary>
			/// Cached by the first GetFullPath call, so Name and Parent must not change after that
			/// or the path goes stale.
			/// </summary>
			private string _fullPath;

			/// <summary>
			/// Scratch flag for GetRelativePath, meaningful only during one call.
			/// </summary>
			internal bool Mark;

			public FieldItem(string name, FieldItem parent)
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
						string parentPath =
							Parent.GetFullPath();
						_fullPath = parentPath + "/" + Name;
					}
				}

				return _fullPath;
			} //GetFullPath
		} //end FieldItem

		/// <summary>
		/// The first node WalkNodes adds; every relative path is measured from it.
		/// </summary>
		private FieldItem _iterNode;
		private readonly List<FieldItem> _fieldList = new List<FieldItem>();
		private readonly Dictionary<string, FieldItem> _nameLookup = new Dictionary<string, FieldItem>();
		private string _recordsetPattern;
		private bool _queryWithNestedNodes;

		/// <summary>
		/// Initializes a new instance of <see cref="FieldTree"/> class.
		/// </summary>
		/// <param name="recordsetPattern">Recordset</param>
		public FieldTree(string recordsetPattern)
		{
			if (recordsetPattern.StartsWith("/"))
			{
				_recordsetPattern = recordsetPattern.Substring(1);
			}
			else
			{
				_recordsetPattern = recordsetPattern;
			}
			// Drops a leading slash, then everything from the last slash on. "/root/items/item"
			// becomes "root/items" with nested queries on. "item" stays as is with them off.
			int tIndex = _recordsetPattern.LastIndexOf('/');
			_queryWithNestedNodes = tIndex != -1;
			if (_queryWithNestedNodes)
			{
				_recordsetPattern = _recordsetPattern.Substring(0, tIndex);
			}
		}

		/// <summary>
		/// Gets the number of items.
		/// </summary>
		public int Count
		{
			get
			{
				return _fieldList.Count;
			}
		}

		/// <summary>
		/// Adds a FieldItem to the tree.
		/// </summary>
		/// <param name="field">The field to add.</param>
		/// <param name="fullpath">The full path to the field. Used for indexing.</param>
		public void AddHierField(FieldItem field, string fullpath)
		{
			// A duplicate path is ignored, so the first field stored for it stays.
			if (_nameLookup.ContainsKey(fullpath))
			{
				return;
			}

			_fieldList.Add(field);
			_nameLookup[fullpath] = field;
		}

		/// <summary>
		/// Gets an enumeration of tree items.
		/// </summary>
		public IEnumerable<FieldItem> Items
		{
			get
			{
				return _fieldList;
			}
		}

		/// <summary>
		/// Returns the field with the given path.
		/// </summary>
		/// <param name="fullPath">Field path</param>
		/// <returns></returns>
		public FieldItem HierFieldExists(string fullPath)
		{
			if (!_nameLookup.ContainsKey(fullPath))
			{
				return null;
			}
			return _nameLookup[fullPath];
		}

		private IEnumerable<FieldItem> GetAncestors(FieldItem field)
		{
			for (FieldItem ancestor = field.Parent; ancestor != null; ancestor = ancestor.Parent)
				yield return ancestor;
		}

		private IEnumerable<FieldItem> GetAncestorsAndSelf(FieldItem field)
		{
			for (FieldItem ancestor = field; ancestor != null; ancestor = ancestor.Parent)
				yield return ancestor;
		}

		/// <summary>
		/// Returns a relative path from the current node to another
		/// node in the field tree. This assumes the current node is an iterator node.
		/// </summary>
		/// <param name="toNode">Field to get a path from</param>
		/// <returns></returns>
		public string GetRelativePath(FieldItem toNode)
		{
			if (_iterNode == null)
			{
				return null;
			}
			if (ReferenceEquals(_iterNode, toNode))
			{
				return ".";
			}
			// For a descendant of the iterator, the path is the names below the iterator down to
			// toNode. Iterator item and toNode item/a/b give "a/b".
			if (GetAncestors(toNode).FirstOrDefault(f => ReferenceEquals(f, _iterNode)) != null)
			{
				return GetAncestors(toNode).TakeWhile(f => !ReferenceEquals(f, _iterNode)).Aggregate(toNode.Name, (current, fieldItem) => fieldItem.Name + "/" + current);
			}

			// Marks left by an earlier call must be cleared before the iterator and its ancestors
			// are marked.
			_fieldList.ForEach(field => field.Mark = false);
			EnumerableExtensions3.ForEach(GetAncestorsAndSelf(_iterNode), f => f.Mark = true);

			string path = "";
			FieldItem foundField = null;
			// Climbs from toNode to the first marked node, the nearest ancestor shared with the
			// iterator, and collects the names below it.
			foreach (FieldItem ancestor in GetAncestorsAndSelf(toNode))
			{
				foundField = ancestor;
				if (ancestor.Mark)
				{
					break;
				}
				if (ancestor.Name != null)
				{
					path = "/" + ancestor.Name + path;
				}
			}
			if (foundField == null)
			{
				return null;
			}

			// Steps the iterator climbs to the shared ancestor, minus the one written as the
			// leading "..". With iterator root/a/item and toNode root/y this is 1, giving
			// "../../y".
			int tLevelsUp =
				GetAncestorsAndSelf(_iterNode).TakeWhile(f => !ReferenceEquals(f, foundField)).Count() - 1;
			string relativePath = "..";
			for (int i = 0; i < tLevelsUp; i++)
			{
				relativePath += "/..";
			}
			relativePath += path;

			return relativePath;
		}

		/// <summary>
		/// Builds the tree from XML.
		/// </summary>
		/// <param name="nodeList">The node list.</param>
		internal void BuildFieldTree(XmlNodeList nodeList)
		{
			WalkNodes(null, nodeList);
		}

		/// <summary>
		/// A recursive function to populate the tree with XML data.
		/// </summary>
		/// <param name="parentField">The parent field.</param>
		/// <param name="nodeList">The node list.</param>
		private void WalkNodes(FieldItem parentField, XmlNodeList nodeList)
		{
			if (nodeList == null)
			{
				return;
			}
			foreach (XmlNode xmlNode in nodeList)
			{
				// Nameless nodes and text content are not fields.
				if (xmlNode.LocalName == "" || xmlNode.LocalName == "#text")
				{
					continue;
				}

				string nodeName = xmlNode.Name;
				// Attributes are stored with an "@" prefix, as in XPath.
				FieldItem rField = AddFieldTreeItem(parentField, xmlNode.NodeType == XmlNodeType.Attribute ? "@" + nodeName : nodeName);
				// Only the first node walked becomes the iterator.
				if (_iterNode == null)
				{
					rField.IsIterator = true;
					_iterNode = rField;
				}
				if (xmlNode.NodeType == XmlNodeType.Attribute)
				{
					rField.IsAttribute = true;
				}
				else
				{
					XmlAttributeCollection attribs = xmlNode.Attributes;
					if (attribs != null)
					{
						EnumerableExtensions3.ForEach(attribs.Cast<XmlAttribute>().Select(attrib => AddFieldTreeItem(rField, "@" + attrib.Name)),
							f => f.IsAttribute = true);
					}
				}
				XmlNodeList childList = xmlNode.ChildNodes;
				// Leaves end here. Below, IsIterator is reset to whether there are several child
				// nodes, text nodes included. This can clear the flag on the first node while
				// _iterNode still points to it.
				if (childList.Count == 0)
				{
					continue;
				}

				//	Recursively call for children
				rField.IsIterator = childList.Count > 1;
				WalkNodes(rField, childList);
			}
		}

		private FieldItem AddFieldTreeItem(FieldItem parentField, string baseName)
		{
			FieldItem newField = new FieldItem(baseName, parentField);
			string path = newField.GetFullPath();
			// Keys get the recordset prefix only when the pattern had nested levels, e.g.
			// "root/items" + "/item/a".
			if (!string.IsNullOrEmpty(_recordsetPattern) && _queryWithNestedNodes)
			{
				path = _recordsetPattern + "/" + path;
			}

			if (path != null)
			{
				// A repeated element reuses the stored field, so sibling records with the same
				// name merge into one.
				FieldItem tExistsField = HierFieldExists(path);
				if (tExistsField == null)
				{
					AddHierField(newField, path);
				}
				else
				{
					newField = tExistsField;
				}
			}
			else
			{
				AddHierField(newField, path);
			}
			return newField;
		}
	} //end FieldTree
} //end namespace
