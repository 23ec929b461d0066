/*
 * Makes Tab and Shift+Tab move the selection through the nodes in depth-first order, wrapping at
 * both ends, instead of moving focus away. The wizard panel uses IsFirstNode and IsLastNode to let
 * focus leave the tree at those ends.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// The TreeView control for displaying Sample Reports and Groups in Wizard.
    /// </summary>
    internal class ReportTreeView : TreeView
    {
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The key is consumed even when nothing is selected, so Tab never leaves the tree
            // through this path; EnsureVisible expands any collapsed ancestors of the new node.
            if (keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab))
            {
                TreeNode selectedNode = SelectedNode;
                if (selectedNode != null)
                {
                    var nextNode = (keyData & Keys.Shift) != 0
                        ? GetPreviousNode(selectedNode)
                        : GetNextNode(selectedNode);
                    if (nextNode != null)
                    {
                        SelectedNode = nextNode;
                        nextNode.EnsureVisible();
                    }
                }

                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        private TreeNode GetNextNode(TreeNode node)
        {
            if (node == null)
            {
                return null;
            }

            // Pre-order successor: the first child even when the node is collapsed, else the next
            // sibling of the node or of its nearest ancestor that has one, else a wrap to the
            // first root node.
            if (node.Nodes.Count > 0)
            {
                return node.Nodes[0];
            }

            while (node != null)
            {
                if (node.NextNode != null)
                {
                    return node.NextNode;
                }

                node = node.Parent;
            }

            return (Nodes.Count > 0) ? Nodes[0] : null;
        }

        private TreeNode GetPreviousNode(TreeNode node)
        {
            if (node == null)
            {
                return null;
            }

            // Pre-order predecessor: the deepest last descendant of the previous sibling, else the
            // parent, else a wrap to the tree's final node; for example, from the first root node
            // it returns GetLastNode(Nodes).
            if (node.PrevNode != null)
            {
                node = node.PrevNode;
                while (node.Nodes.Count > 0)
                {
                    node = node.Nodes[node.Nodes.Count - 1];
                }

                return node;
            }

            return node.Parent ?? GetLastNode(Nodes);
        }

        /// <summary>
        /// Follows last children down from the last node in the collection to reach the final node
        /// in pre-order; returns null for an empty collection.
        /// </summary>
        private TreeNode GetLastNode(TreeNodeCollection nodes)
        {
            if (nodes.Count == 0)
            {
                return null;
            }

            TreeNode lastNode = nodes[nodes.Count - 1];
            while (lastNode.Nodes.Count > 0)
            {
                lastNode = lastNode.Nodes[lastNode.Nodes.Count - 1];
            }

            return lastNode;
        }

        /// <summary>
        /// With no nodes and no selection this returns true, since both sides are null; IsFirstNode
        /// behaves the same way.
        /// </summary>
        internal bool IsLastNode()
        {
            TreeNode lastNode = GetLastNode(Nodes);
            return SelectedNode == lastNode;
        }

        internal bool IsFirstNode()
        {
            TreeNode firstNode = GetFirstNode();
            return SelectedNode == firstNode;
        }

        internal TreeNode GetFirstNode()
        {
            if (Nodes.Count == 0)
            {
                return null;
            }

            return Nodes[0];
        }
    }
}
