using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Rendering.Components.ToC
{
    /// <summary>Represents a Table of Contents node structure.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class TocTreeNode : INotifyCollectionChanged
    {
        /// <summary>
        /// Identity of a child: two children with the same name differ if page or area differ.
        /// </summary>
        private struct Bookmark
        {
            public readonly string Name;
            public readonly int Page;
            public readonly RectangleF Area;
            public Bookmark(string name, int page, RectangleF area)
            {
                Name = name;
                Page = page;
                Area = area;
            }

            /// <summary>
            /// Null names hash as empty so nodes without a name can still be keys.
            /// </summary>
            public override int GetHashCode() => (Name ?? String.Empty).GetHashCode() ^ Page ^ Area.GetHashCode();

            public override bool Equals(object obj)
            {
                // Casts without a type check; only Bookmark values are used as keys in this class.
                var b = (Bookmark)obj;
                if (Name == b.Name)
                {
                    if (Page == b.Page)
                        return Area == b.Area;
                }
                return false;
            }

            public static bool operator ==(Bookmark a, Bookmark b)
            {
                // Both structs are boxed separately, so this check is always false and equality
                // falls through to Equals.
                if (ReferenceEquals(a, b))
                    return true;

                return a.Equals(b);
            }

            public static bool operator !=(Bookmark a, Bookmark b) => !(a == b);
        }

        private readonly Bookmark _bookmark;

        // OrderedDictionary is used to preserve order of elements in report TOC tree.
        private readonly System.Collections.Specialized.IOrderedDictionary _childNodes =
            new System.Collections.Specialized.OrderedDictionary();
        
        // dictionary of child nodes with their names as keys;
        // the dictionary is needed for faster searching by name.
        private readonly IDictionary<string, TocTreeNode> _childNodeNames =
            new Dictionary<string, TocTreeNode>();

        /// <summary>
        /// Leaves the bookmark at its default, so Name is null and Page is 0.
        /// </summary>
        internal TocTreeNode() { }

        /// <summary>Creates ToC tree node.</summary>
        /// <param name="name">Node name.</param>
        public TocTreeNode(string name)
        {
            _bookmark = new Bookmark(name, 0, RectangleF.Empty);
            Id = string.Empty;
        }

        /// <summary>Creates ToC tree node.</summary>
        /// <param name="name">Node name.</param>
        /// <param name="page">Node page.</param>
        /// <param name="area">Node area.</param>
        public TocTreeNode(string name, int page, RectangleF area)
        {
            _bookmark = new Bookmark(name, page, area);
            Id = string.Empty;
        }

        /// <summary>Creates ToC tree node.</summary>
        /// <param name="name">Node name.</param>
        /// <param name="page">Node page.</param>
        /// <param name="area">Node area.</param>
        /// <param name="nodes">Child nodes.</param>
        public TocTreeNode(string name, int page, RectangleF area, IEnumerable<TocTreeNode> nodes) : this(name, page, area)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException(nameof(nodes));
            }

            foreach (TocTreeNode child in nodes)
            {
                // Later children with the same name, page and area replace earlier ones in place;
                // by name, the last one wins.
                _childNodes[new Bookmark(child.Name, child.Page, child.Area)] = child;
                _childNodeNames[child.Name] = child;
            }
        }

        /// <summary>Gets the node area.</summary>
        public RectangleF Area => _bookmark.Area;

        /// <summary>Gets node anchor.</summary>
        [JsonPropertyName("anchor")]
        public string Id { get; set; }

        /// <summary>Gets the node name.</summary>
        [JsonPropertyName("name")]
        public string Name => _bookmark.Name;

        /// <summary>Gets the node page number.</summary>
        [JsonPropertyName("page")]
        public int Page => _bookmark.Page;

        /// <summary>Gets node flag indicating that node does not have child nodes.</summary>
        [JsonPropertyName("isLeaf")]
        public bool IsLeaf => _childNodes.Count == 0;

        /// <summary>Gets child nodes.</summary>
        [JsonPropertyName("kids")]
        public List<TocTreeNode> Kids => _childNodes.Values.Cast<TocTreeNode>().ToList();

        /// <summary>Searches the node with specified name.</summary>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TocTreeNode Get(string name)
        {
            // Returns the first child added under this name in Add, even when several share the
            // name.
            if (!_childNodeNames.TryGetValue(name, out var child))
                return null;
            return child;
        }

        /// <summary>Searches the node with specified name, page number and area.</summary>
        /// <param name="name">Node's name.</param>
        /// <param name="page">Node's page number.</param>
        /// <param name="area">Node's area.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TocTreeNode Get(string name, int page, RectangleF area)
        {
            // Returns null when no child matches all three values.
            return (TocTreeNode)_childNodes[new Bookmark(name, page, area)];
        }

        /// <summary>Adds new node or returns the existing node with the same name, page number and area.</summary>
        /// <param name="name">Node name.</param>
        /// <param name="page">Node page number.</param>
        /// <param name="area">Node area</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception>
        public TocTreeNode Add(string name, int page, RectangleF area)
        {
            var bookmark = new Bookmark(name, page, area);
            // The OrderedDictionary indexer returns null for a missing key, so no exception is
            // raised for new bookmarks.
            if (_childNodes[bookmark] is TocTreeNode child)
                return child;

            child = new TocTreeNode(name, page, area);
            _childNodes[bookmark] = child;
            // Keeps the first node for a name so that name lookups stay stable as same-named
            // siblings are added.
            if (!_childNodeNames.ContainsKey(bookmark.Name))
                _childNodeNames[bookmark.Name] = child;
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add, new[] { child }, _childNodes.Count - 1));
            // Child changes bubble up, so a root subscriber sees additions anywhere in the tree,
            // with the child's own index in the event.
            child.CollectionChanged += (s, e) =>
            {
                RaiseCollectionChanged(e);
            };
            return child;
        }

        /// <summary>Occurs when the node item has changed.</summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
        }
    }
}
