/*
 * Holds one document map node (a label, a bookmark, two integer arrays and child nodes) whose
 * children are produced only when Children is first read and then kept. Both constructors end in
 * the one that takes a child factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;

namespace GrapeCity.ActiveReports.Rendering
{
    public class DocumentMapNode 
    {
        /// <summary>
        /// Shared node with empty label and bookmark, zero-length arrays and no children.
        /// </summary>
        public static readonly DocumentMapNode Empty =
            new DocumentMapNode("", "", null, null, Enumerable.Empty<DocumentMapNode>());

        private readonly Lazy<IItemCollection<DocumentMapNode>> _children;

        public DocumentMapNode(string label, string bookmark,  int[] levels, int[] numerics, IEnumerable<DocumentMapNode> children) :
            this(label, bookmark, levels, numerics, () => children.Memoize())
        {
        }

        public DocumentMapNode(string label, string bookmark, int[] levels, int[] numerics, Func<IEnumerable<DocumentMapNode>> childrenFn)
        {
            Label = label;
            Bookmark = bookmark;
            // Null arrays become zero-length arrays, so readers of Levels and Numerics never see
            // null.
            Levels = levels ?? new int[0];
            Numerics = numerics ?? new int[0];
            // PublicationOnly lets racing threads each run the factory, but all of them get the
            // first result that was stored. A factory result that is already an item collection is
            // used as is. A null result becomes an empty collection.
            _children = new Lazy<IItemCollection<DocumentMapNode>>(() => {
                var r = childrenFn();
                return (r as IItemCollection<DocumentMapNode>) ?? (r ?? Enumerable.Empty<DocumentMapNode>()).ToLazyItemCollection();
            }, System.Threading.LazyThreadSafetyMode.PublicationOnly);
        }

        public string Label { get; private set; }

        public string Bookmark { get; private set; }

        public int[] Levels { get; private set; }

        public int[] Numerics { get; private set; }
        
        public IItemCollection<DocumentMapNode> Children => _children.Value;
    }
}
