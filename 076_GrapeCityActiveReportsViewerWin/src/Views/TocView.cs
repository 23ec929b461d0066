/*
 * Shows a report's table of contents as a WinForms tree bound to a TocViewModel. When the model's
 * bookmark root changes, the tree is rebuilt from the root's children, and each tree node is
 * tagged with its TocTreeNode. The tree is then expanded or collapsed to match the model's
 * Expanded flag. Selecting a node writes its bookmark back to the model.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using TocTreeNode = GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal sealed class TocView : TreeView
    {
        /// <summary>
        /// Set by Dispose so the bookmark binding stops rebuilding a tree that is being torn down.
        /// </summary>
        private bool _disposed;

        public TocView(TocViewModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            model.Bind(m => m.AllBookmarks, this, (TocView tree, TocTreeNode tocRoot) =>
            {
                if (_disposed)
                    return;

                // BeginUpdate and EndUpdate wrap the clear and rebuild so the tree repaints once;
                // a null root leaves the tree empty.
                tree.BeginUpdate();
                tree.Nodes.Clear();

                if (tocRoot != null)
                    PopulateBookmarks(tree.Nodes, tocRoot.Kids);

                CheckExpanding(model, tree);

                if (tree.Nodes.Count > 0)
                    tree.Nodes[0].EnsureVisible();

                tree.EndUpdate();
            });
            model.Bind(m => m.Expanded, this, (tree, _) => CheckExpanding(model, tree));

            model.ContextMenu = this.ContextMenuStrip;

            model.Bind(m => m.ContextMenu, this, (tree, menu) => tree.ContextMenuStrip = menu as ContextMenuStrip);
            model.Bind(m => m.Text, this, (tree, text) => tree.Text = text);

            // Tag holds the TocTreeNode set in PopulateBookmarks, so the cast matches every node
            // this view creates.
            AfterSelect += (sender, e) =>
            {
                if (e.Node != null)
                    model.SelectedBookmark = (TocTreeNode)e.Node.Tag;
            };
        }

        protected override void Dispose(bool disposing)
        {
            _disposed = true;
            base.Dispose(disposing);
        }

        private static void PopulateBookmarks(TreeNodeCollection collection, System.Collections.Generic.IEnumerable<TocTreeNode> tocList)
        {
            foreach (var item in tocList)
            {
                // Tabs in bookmark names are replaced with spaces.
                var node = new TreeNode(item.Name.Replace("\t", " "))
                {
                    Tag = item
                };

                collection.Add(node);

                // Leaf items are not recursed into; any other item adds its Kids beneath the new
                // node, depth first.
                if (!item.IsLeaf)
                {
                    PopulateBookmarks(node.Nodes, item.Kids);
                }
            }
        }

        private static void CheckExpanding(TocViewModel model, TocView view)
        {
            if (model.Expanded)
                view.ExpandAll();
            else
                view.CollapseAll();
        }

        public void SetMode(UITheme mode)
        {
            if (mode == UITheme.Modern)
            {
                BorderStyle = BorderStyle.None;
            }
            else
            {
                BorderStyle = BorderStyle.FixedSingle;
            }
        }
    }
}
