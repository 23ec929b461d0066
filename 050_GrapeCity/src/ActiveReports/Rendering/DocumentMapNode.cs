using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;

namespace GrapeCity.ActiveReports.Rendering
{
  /// <summary>
  /// The outline node of a document map.
  /// </summary>
  public class DocumentMapNode
  {
    /// <summary>
    /// Represents an empty node.
    /// </summary>
    public static readonly DocumentMapNode Empty = new("", "", null, null, Enumerable.Empty<DocumentMapNode>());

    /// <summary>
    /// Children are built once, on first access to Children.
    /// </summary>
    private readonly Lazy<IItemCollection<DocumentMapNode>> _children;

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentMapNode" />.
    /// </summary>
    /// <param name="label">The label of the node.</param>
    /// <param name="bookmark">The bookmark of the node.</param>
    /// <param name="levels">The levels of numeric hierarchy.</param>
    /// <param name="numerics">The numeric portion of the hierarchy.</param>
    /// <param name="children">The collection of child nodes.</param>
    public DocumentMapNode(string label, string bookmark, int[] levels, int[] numerics, IEnumerable<DocumentMapNode> children)
      : this(label, bookmark, levels, numerics, () => children.Memoize())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentMapNode" />.
    /// </summary>
    /// <param name="label">The label of the node.</param>
    /// <param name="bookmark">The bookmark of the node.</param>
    /// <param name="levels">The levels of numeric hierarchy.</param>
    /// <param name="numerics">The numeric portion of the hierarchy.</param>
    /// <param name="childrenFn">The function used to know the child nodes.</param>
    public DocumentMapNode(string label, string bookmark, int[] levels, int[] numerics, Func<IEnumerable<DocumentMapNode>> childrenFn)
    {
      Label = label;
      Bookmark = bookmark;
      Levels = levels ?? Array.Empty<int>();
      Numerics = numerics ?? Array.Empty<int>();
      // Child sequences that are already item collections are kept; null becomes an empty
      // collection.
      _children = new Lazy<IItemCollection<DocumentMapNode>>(() =>
      {
        var children = childrenFn();
        return children as IItemCollection<DocumentMapNode>
               ?? ((IEnumerable<DocumentMapNode>)children ?? Enumerable.Empty<DocumentMapNode>()).ToLazyItemCollection();
      }, LazyThreadSafetyMode.PublicationOnly);
    }

    /// <summary>
    /// Gets the label of the node.
    /// </summary>
    public string Label { get; private set; }

    /// <summary>
    /// Gets the bookmark of the node.
    /// </summary>
    /// <value>Bookmark can't be <see langword="null" />.</value>
    public string Bookmark { get; private set; }

    /// <summary>
    /// Gets the levels of numeric hierarchy.
    /// </summary>
    public int[] Levels { get; private set; }

    /// <summary>
    /// Gets the numeric portion of the hierarchy.
    /// </summary>
    public int[] Numerics { get; private set; }

    /// <summary>
    /// Gets the child nodes.
    /// </summary>
    public IItemCollection<DocumentMapNode> Children => _children.Value;
  }
}
