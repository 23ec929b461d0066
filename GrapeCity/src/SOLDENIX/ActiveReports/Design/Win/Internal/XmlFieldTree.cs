/*
 * Builds a flat, deduplicated list of field nodes from XML nodes, where each node links to its
 * parent so that full and relative paths can be computed. BuildFieldTree walks the nodes
 * recursively, turning elements and attributes (prefixed with @) into FieldNodes. AddFieldTreeItem
 * keys each node by its full path, with the recordset pattern's parent path in front when the
 * pattern is nested, so repeated records merge into one node. The first node added becomes the
 * iterator, and GetRelativePath expresses other fields relative to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Used to build the hierarchical dataset field tree based on the specified recordset pattern.
  /// </summary>
  internal class XmlFieldTree
  {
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
        // Computed once and cached. For example, parent Order and name @id give Order/@id, and
        // later changes to Name or Parent are not reflected.
        if (_fullPath == null)
        {
          if (Parent == null)
            _fullPath = Name;
          else
          {
            string path = Parent.GetFullPath();
            _fullPath = path + "/" + Name;
          }
        }

        return _fullPath;
      }
    }

  	private FieldNode _iterNode;
  	private string _recordsetPattern;
  	private bool _queryWithNestedNodes;
		private readonly List<FieldNode> _fieldList = new List<FieldNode>();
		private readonly Dictionary<string, FieldNode> _nameLookup = new Dictionary<string, FieldNode>();

    public XmlFieldTree(string recordsetPattern)
    {
      if (recordsetPattern.StartsWith("/"))
		    _recordsetPattern = recordsetPattern.Substring(1);
      else
        _recordsetPattern = recordsetPattern;

      // Keeps only the part before the last slash. /Root/Orders/Order becomes Root/Orders with
      // nested queries on, while Order leaves the flag off.
      int index = _recordsetPattern.LastIndexOf('/');
      _queryWithNestedNodes = index != -1;
      if (_queryWithNestedNodes)
        _recordsetPattern = _recordsetPattern.Substring(0, index);
    }

    /// <summary>
    /// Gets the count of the Hierarchical Field List.
    /// </summary>
    public int Count { get { return _fieldList.Count; } }

    /// <summary>
    /// Adds the new hierarchical field.
    /// </summary>
    /// <param name="field">The field.</param>
    /// <param name="name">The name.</param>
		public void AddHierField(FieldNode field, string name)
    {
      // First registration wins, and a later field under the same name is ignored.
      if (_nameLookup.ContainsKey(name))
        return;

      _fieldList.Add(field);
      _nameLookup[name] = field;
    }
   
    /// <summary>
    /// Gets the Hierarchical Field List.
    /// </summary>
    public IEnumerable<FieldNode> Items { get { return _fieldList; } }

    /// <summary>
    /// Gets the hierarchical field registered under the specified name, or null.
    /// </summary>
    public FieldNode HierFieldExists(string name)
    {
      if (!_nameLookup.ContainsKey(name))
        return null;

      return _nameLookup[name];
    }
  	
		IEnumerable<FieldNode> GetAncestors(FieldNode a)
  	{
  		while (a.Parent != null)
  		{
  			yield return a.Parent;
  			a = a.Parent;
  		}
  	}
  	
		IEnumerable<FieldNode> GetAncestorsAndSelf(FieldNode a)
  	{
  		while (a != null)
  		{
  			yield return a;
  			a = a.Parent;
  		}
  	}
  	
  	public string GetRelativePath(FieldNode a)
  	{
  		if (_iterNode == null)
  			return null;
  		if (_iterNode == a)
  			return ".";
  		// When the iterator is an ancestor, the names below it are joined. For example, iterator
  		// Order and field Order/Item/@id give Item/@id.
  		if (GetAncestors(a).FirstOrDefault(b => b == _iterNode) != null)
  		{
  			return GetAncestors(a).TakeWhile(b => b != _iterNode).Aggregate(a.Name, (b, c) => c.Name + "/" + b);
  		}
  		// Marks persist between calls, so every listed field is cleared before the iterator chain
  		// is marked.
  		_fieldList.ForEach(b => b.Mark = false);
  		GetAncestorsAndSelf(_iterNode).ForEach(c => c.Mark = true);
  		string prefix = "";
  		FieldNode foundField = null;
  		// Walks up from a until it meets the iterator's chain, prefixing the names of nodes that
  		// are not on that chain.
  		foreach (FieldNode item in GetAncestorsAndSelf(a))
  		{
  			foundField = item;
  			if (item.Mark)
  				break;
  			else if (item.Name != null)
  				prefix = "/" + item.Name + prefix;
  		}
  		if (foundField == null)
  			return null;
  		// Counts the steps from the iterator up to the shared ancestor. For example, iterator
  		// Root/Orders/Order and field Root/Customer/Name meet at Root, giving 2 and the result
  		// ../../Customer/Name. With no shared ancestor, the count covers the whole iterator chain.
  		int aheadCount = GetAncestorsAndSelf(_iterNode).TakeWhile(b => b != foundField).Count();
  		string refPrefix = "..";
  		for (int i = 0; i < aheadCount - 1; i++)
  			refPrefix += "/..";
  		refPrefix += prefix;
  		return refPrefix;
  	}
  	
    /// <summary>
    /// Builds the field tree.
    /// </summary>
    /// <param name="xmlNodeList">The XML node list.</param>
    internal void BuildFieldTree(System.Xml.XmlNodeList xmlNodeList)
    {
      WalkNodes(null, xmlNodeList);
    }

    private void WalkNodes(FieldNode parent, XmlNodeList nodes)
    {
      if (nodes == null)
        return;

      foreach (XmlNode node in nodes)
      {
        // Text nodes and nodes without a local name get no field.
        if (node.LocalName == "" || node.LocalName == "#text")
          continue; // ignore

        string name = node.Name;
        // Attribute fields get a leading @, which keeps them apart from element names.
        FieldNode field = AddFieldTreeItem(parent, node.NodeType == XmlNodeType.Attribute ? "@" + name : name);

        // iterator node
        if (_iterNode == null)
        {
          // The first field added becomes the iterator that GetRelativePath measures from.
          field.IsIterator = true;
          _iterNode = field;
        }

        if (node.NodeType == XmlNodeType.Attribute)
          field.IsAttribute = true;
        else
        {
          var attrs = node.Attributes;
          // values have attributes too
          if (attrs != null)
            attrs.Cast<XmlAttribute>().Select(a => AddFieldTreeItem(field, "@" + a.Name)).ForEach(f => f.IsAttribute = true);
        }
        var kids = node.ChildNodes;

        if (kids.Count == 0)
          continue; // nothing more to do

        // Recomputed from the child count, so even the iterator's flag drops to false when the
        // node has a single child. A text child counts here.
        field.IsIterator = kids.Count > 1;

        WalkNodes(field, kids);
      }
    }

    private FieldNode AddFieldTreeItem(FieldNode parent, string name)
    {
      var field = new FieldNode(name, parent);

      // If there is an iterator pattern, append it to the evaluation path
      string stackfieldname = field.GetFullPath();
      if (!string.IsNullOrEmpty(_recordsetPattern))
      {
        // With a nested pattern, the key gains the pattern's parent path. For example, Root/Orders
        // plus Order gives Root/Orders/Order.
        if (_queryWithNestedNodes)
          stackfieldname = _recordsetPattern + "/" + stackfieldname;
      }

      if (stackfieldname != null)
      {
        // A matching key returns the existing node and drops the new one, so children of repeated
        // records attach to the shared node.
        FieldNode existingField = HierFieldExists(stackfieldname);
        if( existingField == null )
  		    AddHierField(field, stackfieldname);
  	    else
  		    field = existingField;
      }
      else
        AddHierField(field, stackfieldname);

      return field;
    }
	}
}
