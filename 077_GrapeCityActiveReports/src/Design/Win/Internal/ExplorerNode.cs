/*
 * A node of the explorer tree that holds its label, image, children, validity flag and parent
 * link, and reports changes through three callbacks given at construction. Setting Label, Image or
 * Children calls the matching callback, but only when the value actually changed. Assigning
 * children also rewires their Parent links, which GetPath and ToString walk upward.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ExplorerNode : ITreeNode
  {
    /// <summary>
    /// This is called after the label changes. It is never null, because the constructor rejects
    /// null, and Ignore is passed when no reaction is wanted.
    /// </summary>
    private readonly Action<ExplorerNode> _labelChangedHandler;
    private readonly Action<ExplorerNode> _imageChangedHandler;
    private readonly Action<ExplorerNode> _childrenChangedHandler;

    private string _label = string.Empty;
    private IEnumerable<ITreeNode> _children = new ITreeNode[] { };
    private Image _image;
    private bool _animate;
    private bool _isValid;

    /// <summary>
    /// A no-op callback for nodes whose owner needs no change notifications.
    /// </summary>
    public static Action<ExplorerNode> Ignore = (a) => { };

    public ExplorerNode()
      : this(Ignore, Ignore, Ignore, string.Empty, new ExplorerNode[0], null, true)
    {
    }

    public ExplorerNode(Action<ExplorerNode> labelChangedHandler, Action<ExplorerNode> imageChangedHandler, Action<ExplorerNode> childrenChangedHandler, string label, IEnumerable<ITreeNode> children, Image image, bool isValid)
    {
      if (labelChangedHandler == null)
      {
        throw new ArgumentNullException("labelChangeHandler");
      }

      if (imageChangedHandler == null)
      {
        throw new ArgumentNullException("imageChangeHandler");
      }

      if (childrenChangedHandler == null)
      {
        throw new ArgumentNullException("childrenImageHandler");
      }

      if (children == null)
      {
        throw new ArgumentNullException("children");
      }

      if (label == null)
      {
        throw new ArgumentNullException("label");
      }

      _labelChangedHandler = labelChangedHandler;
      _imageChangedHandler = imageChangedHandler;
      _childrenChangedHandler = childrenChangedHandler;
      _label = label;
      _image = image;
      _children = children;
      _isValid = isValid;
      // Every child must be an ExplorerNode, because each one is cast in order to set its Parent
      // to this node.
      _children.ForEach(a => ((ExplorerNode)a).Parent = this);
    }

    public bool Valid => _isValid;

    public bool Draggable { get; set; }

    /// <summary>
    /// Gets or sets label of nodes.
    /// </summary>
    public string Label
    {
      get
      {
        return _label;
      }

      set
      {
        if (value == null)
        {
          throw new ArgumentNullException();
        }

        // Assigning the current label again returns before the callback, so no redundant
        // notification is raised.
        if (value == _label)
        {
          return;
        }

        _label = value;
        _labelChangedHandler(this);
      }
    }

    public IEnumerable<ITreeNode> Children
    {
      get
      {
        return _children;
      }

      set
      {
        if (value == null)
        {
          throw new ArgumentNullException();
        }

        if (ReferenceEquals(value, _children))
        {
          return;
        }

        // Old children are detached first, so a node dropped from the list no longer reports this
        // node as its parent. A node that is in both lists ends up attached again.
        _children.ForEach(a => ((ExplorerNode)a).Parent = null);
        _children = value;
        _children.ForEach(a => ((ExplorerNode)a).Parent = this);
        _childrenChangedHandler(this);
      }
    }

    public ITreeNode Parent { get; set; }

    /// <summary>
    /// Gets or sets tag value.
    /// </summary>
    public object Tag { get; set; }

    public Image Image
    {
      get
      {
        return _image;
      }

      set
      {
        // The image is compared by reference, so an equal but separate image still counts as a
        // change. Null is accepted.
        if (ReferenceEquals(value, _image))
        {
          return;
        }

        _image = value;
        _imageChangedHandler(this);
      }
    }

    public bool ShowBusyIndicator
    {
      get
      {
        return _animate;
      }

      set
      {
        if (value == _animate)
        {
          return;
        }

        // The value is only stored, and no callback fires for this flag.
        _animate = value;
      }
    }

    public bool AutoExpand { get; set; }

    /// <summary>
    /// Walks up through the parents: for example, root "Report" with child "DataSources" and
    /// grandchild "DS1" gives "Report/DataSources/DS1".
    /// </summary>
    public string GetPath()
    {
      if (Parent != null)
      {
        return ((ExplorerNode)Parent).GetPath() + "/" + Label;
      }

      return Label;
    }

    public override string ToString()
    {
      var thisLabel = Label + "(" + GetHashCode().ToString() + ")";
      if (Parent != null)
      {
        return Parent?.ToString() + "/" + thisLabel;
      }

      return thisLabel;
    }
  }
}
