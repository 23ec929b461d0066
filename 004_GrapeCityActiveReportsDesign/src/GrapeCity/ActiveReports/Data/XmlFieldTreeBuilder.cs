using System.Collections.Generic;

using GrapeCity.ActiveReports;

using System.Xml;
using System.Linq;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Helps to build XMLField Hierarchies
	/// </summary>
	internal class XmlFieldTreeBuilder
	{
		/// <summary>
		/// Defines an XmlField for the FieldList of this XmlFieldTreeBuilder
		/// </summary>
		internal class XmlField
		{
			/// <summary>
			/// Constructor. Creates an instance of the class with given values.
			/// </summary>
			/// <param name="name">Name of the field.</param>
			/// <param name="parent">The parent XmlField of the field.</param>
			public XmlField(string name, XmlField parent)
			{
				Name = name;
				Parent = parent;
				// The path is computed lazily and then cached. Changing Name or Parent afterwards
				// leaves a stale value.
				_fullPath = null;
				IsAttribute = false;
				IsIterator = false;
			}
			/// <summary>
			/// The Name of the field
			/// </summary>
			public string Name;
			/// <summary>
			/// The parent XmlField of the field
			/// </summary>
			public XmlField Parent;
			/// <summary>
			/// Set to true if the field is an attribute of a field
			/// </summary>
			public bool IsAttribute;
			/// <summary>
			/// Set to true if the field is an iterator.
			/// In other words the field has more than one value (child).
			/// </summary>
			public bool IsIterator;
			private string _fullPath;

			/// <summary>
			/// Scratch flag used by GetRelativePath to mark the iterator's ancestor chain.
			/// </summary>
			internal bool Mark;

			/// <summary>
			/// Get the full path of a given field
			/// </summary>
			/// <returns>The full path as string</returns>
			public string GetFullPath()
			{
				if (_fullPath == null)
				{
					if (Parent == null)
						_fullPath = Name;
					else
					{
						var parentString = Parent.GetFullPath();
						// Paths join names with "/", e.g. root "a" with child "@id" gives "a/@id".
						_fullPath = parentString + "/" + Name;
					}
				}
				return _fullPath ;
			}
		}

        /// <summary>
        /// The first field walked becomes the iterator. Relative paths are computed against it.
        /// </summary>
        private XmlField _iterNode;

        private readonly List<XmlField> _fieldList = new List<XmlField>();
        private readonly Dictionary<string, XmlField> _nameLookup = new Dictionary<string, XmlField>();
        private string _recordsetPattern;
        private bool _queryWithNestedNodes;

        /// <summary>
        /// Constructor. Initializes a new instance of the class with given values.
        /// </summary>
        /// <param name="recordsetPattern"></param>
        public XmlFieldTreeBuilder(string recordsetPattern)
        {
            // A leading slash is dropped, and the last step is removed. For example, "/a/b/c"
            // leaves "a/b" with nested querying on, while "item" stays "item" with it off.
            if (recordsetPattern.StartsWith("/"))
                _recordsetPattern = recordsetPattern.Substring(1);
            else
                _recordsetPattern = recordsetPattern;
            var idx = _recordsetPattern.LastIndexOf('/');
            _queryWithNestedNodes = idx != -1;
            if (_queryWithNestedNodes)
                _recordsetPattern = _recordsetPattern.Substring(0, idx);
        }

        /// <summary>
        /// Gets the number of XmlFields in this XmlFieldTreeBuilder
        /// </summary>
        public int Count => _fieldList.Count;

        /// <summary>
        /// Adds an XmlField to this XmlFieldTreeBuilder by field and its full path
        /// </summary>
        /// <param name="field">XmlField to add</param>
        /// <param name="fullpath">Full path of the given field</param>
        public void AddHierField(XmlField field, string fullpath)
        {
            // Duplicates by full path are ignored, so the first field registered for a path is
            // kept.
            if (_nameLookup.ContainsKey(fullpath))
                return;
            _fieldList.Add(field);
            _nameLookup[fullpath] = field;
        }

        /// <summary>
        /// Gets the enumerator of the Items (XmlField) in this XmlFieldTreeBuilder
        /// </summary>
        public IEnumerable<XmlField> Items => _fieldList;

        /// <summary>
        /// Checks if a field is added to the FieldList of this XmlFieldTreeBuilder
        /// </summary>
        /// <param name="fullPath">The full path to look for </param>
        /// <returns>The XmlField object if it exists, otherwise null</returns>
        public XmlField HierFieldExists(string fullPath)
        {
            if (!_nameLookup.ContainsKey(fullPath))
                return null;
            return _nameLookup[fullPath];
        }

        private IEnumerable<XmlField> GetAncestors(XmlField field)
        {
            var currentNode = field.Parent;
            while (currentNode != null)
            {
                yield return currentNode;
                currentNode = currentNode.Parent;
            }
        }

        private IEnumerable<XmlField> GetAncestorsAndSelf(XmlField field)
        {
            var currentNode = field;
            while (currentNode != null)
            {
                yield return currentNode;
                currentNode = currentNode.Parent;
            }
        }

        /// <summary>
        /// Get the baseName of the relative path of the toNode 
        /// </summary>
        /// <param name="toNode"></param>
        /// <returns></returns>
        public string GetRelativePath(XmlField toNode)
        {
			// Don't return any Xpath when there is no iterator node
            if (_iterNode == null)
                return null;

			// The iterator itself is addressed as ".".
			if (_iterNode == toNode)
				return ".";

            // If the node is a descendant return the baseName with "/ separators
            if (GetAncestors(toNode).FirstOrDefault(f => f == _iterNode) != null)
            {
                // For a descendant, the path is built from the names below the iterator. For
                // example, iterator x with target x/y/z gives "y/z".
                return GetAncestors(toNode).TakeWhile(f => f != _iterNode)
                    .Aggregate(toNode.Name, (current, fieldItem) => fieldItem.Name + "/" + current);
            }

            // Its not a descendent.
            // Mark all of the children of the iterator so we 
            // can track where the relative path differs.
            _fieldList.ForEach(f => { f.Mark = false; });
            GetAncestorsAndSelf(_iterNode).ForEach(f => { f.Mark = true; });
            var relPath = "";
            XmlField foundField = null;
            // Go up the ancestors of the target node until we 
            // find one on the iterator's path
            foreach (var field in GetAncestorsAndSelf(toNode))
            {
                foundField = field;
                if (field.Mark)
                    break;

                if (field.Name != null)
                    relPath = "/" + field.Name + relPath;
            }
            // we shouldn't hit the root
            if (foundField == null)
                return null;

            // How many levels above the iterator did we stop?
            var levelsUp = GetAncestorsAndSelf(_iterNode).TakeWhile(f => f != foundField).Count();
            var prefix = "..";
            // Prepend ".." for each level up we went
            for (var i = 0; i < (levelsUp-1); i++ )
            {
                prefix += "/..";
            }
            prefix += relPath;
            return prefix;
        }

        #region Xml field analyzing helper methods
        // Following methods are added since system is lacking in this respect
        // in XmlDocument. XmlDataDocument doesn't do a better job either.
        internal void BuildFieldTree(XmlNodeList nodeList)
        {
            WalkNodes(null, nodeList);
        }

        /// <summary>
        /// Recursively adds each element, attribute and child to the tree. Empty names and text
        /// nodes are skipped.
        /// </summary>
        private void WalkNodes(XmlField parentField, XmlNodeList nodeList)
        {
            if (nodeList == null)
                return;

            foreach (XmlNode node in nodeList)
            {
                if (node.LocalName == "")
                    continue;
                if (node.LocalName == "#text")
                    continue;
                var name = node.Name;
                // Attribute nodes get an "@" prefix so they cannot collide with an element of the
                // same name.
                var pField = AddFieldTreeItem(parentField, node.NodeType == XmlNodeType.Attribute ? "@" + name : name);
                if (_iterNode == null)
                {
                    pField.IsIterator = true;
                    _iterNode = pField;
                }

				// Add new element for each attribute of the element
				if (node.NodeType == XmlNodeType.Attribute)
                {
                    pField.IsAttribute = true;
                }
                else
                {
                    var attColl = node.Attributes;
                    if (attColl != null)
                    {
                        attColl.Cast<XmlAttribute>().Select(attrib => AddFieldTreeItem(pField, "@" + attrib.Name))
                            .ToList().ForEach(f => { f.IsAttribute = true; });
                    }
                }

                // Check for child nodes and traverse them
                var childNodeList = node.ChildNodes;
                if (childNodeList.Count == 0)
                    continue;
                // A node is flagged as an iterator only when it has more than one child. This can
                // overwrite the flag set on the first field.
                pField.IsIterator = childNodeList.Count > 1;
                WalkNodes(pField, childNodeList);
            }
        }

        /// <summary>
        /// Adds a Field to the FieldList of this XmlFieldTreeBuilder
        /// </summary>
        /// <param name="parentField">The parent XmlField of the field baseName</param>
        /// <param name="baseName">The node baseName</param>
        /// <returns>An XmlField object</returns>
        private XmlField AddFieldTreeItem(XmlField parentField, string baseName)
        {
            // When a field with the same lookup path already exists, that instance is returned, so
            // repeated records merge into one branch.
            var field = new XmlField(baseName, parentField);
            var fullPath = field.GetFullPath();
            
            // append recordskey to fullpath to construct the unique xpath for this field which is to be used for lookup purposes.
            if (!string.IsNullOrEmpty(_recordsetPattern) && _queryWithNestedNodes)
                fullPath = _recordsetPattern+ "/" + fullPath;
                
            if (fullPath != null)
            {
                var node = HierFieldExists(fullPath);
                if (node == null)
                    AddHierField(field, fullPath);
                else
                    field = node;
            }
            else
            {
                AddHierField(field, fullPath);
            }
            return field;
        }

        #endregion
    }
}
