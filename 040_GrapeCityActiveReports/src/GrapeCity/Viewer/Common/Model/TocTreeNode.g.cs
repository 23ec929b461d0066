using GrapeCity.ActiveReports.Rendering.Components.ToC;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace GrapeCity.Viewer.Common.Model
{
    /// <summary>
    /// ブックマークを表すクラスです。
    /// <para>
    /// <note>このクラスは <see cref=" Wpf.GrapeCity.ActiveReports.Viewer"/>で使用します。</note>
    /// 直接使用しないでください。
    /// </para>
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public struct Bookmark
    {
        private readonly string _name;

        internal Bookmark(string name)
        {
            _name = name;
        }

        /// <summary>
        /// ブックマーク名を取得します。
        /// </summary>
        public string Name => _name;
    }

    /// <summary>
    /// 目次のツリーノードを表すクラスです。
    /// <para>
    /// <note>このクラスは <see cref=" Wpf.GrapeCity.ActiveReports.Viewer"/>で使用します。</note>
    /// 直接使用しないでください。
    /// </para>
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class TocTreeNode : INotifyCollectionChanged
    {
        internal readonly GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode Node;

        private readonly List<TocTreeNode> _nodes = new List<TocTreeNode>();

        internal TocTreeNode(GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode tocTreeNode)
        {
            Node = tocTreeNode;

            if (tocTreeNode != null)
            {
                foreach (var node in tocTreeNode.Kids)
                    _nodes.Add(new TocTreeNode(node));
            }
        }

        /// <summary>
        /// ブックマーク情報を取得します。
        /// </summary>
        public Bookmark Bookmark => new Bookmark(Node?.Name ?? string.Empty);

        /// <summary>
        /// <see cref="Bookmark"/>が含有する子要素を取得します。 
        /// </summary>
        public List<TocTreeNode> Nodes => _nodes;

        /// <summary>
        /// <see cref="TocTreeNode"/>の変更通知イベントです。
        /// <para>
        /// <note>このクラスは <see cref=" Wpf.GrapeCity.ActiveReports.Viewer"/>で使用します。</note>
        /// 直接使用しないでください。
        /// </para>
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
