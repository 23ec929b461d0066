/*
 * A TreeView in which Tab and Shift+Tab step through the nodes in depth-first order, wrapping at
 * both ends, instead of leaving the control. It also offers first and last node checks, which
 * SampleReportPage uses to decide when Tab should leave the tree after all.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    [ToolboxItem(false)]
    internal class SampleReportTreeView : TreeView
    {
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Keys.Back (8) is already contained in Keys.Tab (9), so the second test is the same
            // as Tab plus Shift.
            if (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Back | Keys.Shift))
            {
                var node = SelectedNode;
                if (node != null)
                {
                    var nextNode = (keyData & Keys.Shift) != 0 ? GetPreviousNode(node) : GetNextNode(node);
                    if (nextNode != null)
                    {
                        SelectedNode = nextNode;
                        nextNode.EnsureVisible();
                    }
                }
                // Tab is consumed even with no node selected, so focus stays in the tree.
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Depth-first successor: the first child if there is one, otherwise the next sibling of
        /// the node or of its nearest ancestor. With root A holding A1 and A2, then root B, A2
        /// leads to B, and B wraps to A.
        /// </summary>
        private TreeNode GetNextNode(TreeNode node)
        {
            if (node == null)
                return null;

            if (node.Nodes.Count > 0)
                return node.Nodes[0];

            while (true)
            {
                if (node.NextNode != null)
                    return node.NextNode;

                node = node.Parent;

                if (node == null)
                    break;
            }

            return Nodes.Count > 0 ? Nodes[0] : null;
        }

        /// <summary>
        /// Depth-first predecessor: the deepest last descendant of the previous sibling, otherwise
        /// the parent. From the first root it wraps to the last node of the whole tree.
        /// </summary>
        private TreeNode GetPreviousNode(TreeNode node)
        {
            if (node == null)
                return null;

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

        private TreeNode GetLastNode(TreeNodeCollection nodes)
        {
            if (nodes.Count == 0)
                return null;

            var lastNode = nodes[nodes.Count - 1];

            while (lastNode.Nodes.Count > 0)
            {
                lastNode = lastNode.Nodes[lastNode.Nodes.Count - 1];
            }

            return lastNode;
        }

        /// <summary>
        /// In an empty tree with no selection, both sides are null and this returns true.
        /// IsFirstNode behaves the same way.
        /// </summary>
        internal bool IsLastNode()
        {
            var lastNode = GetLastNode(Nodes);
            return SelectedNode == lastNode;
        }

        internal bool IsFirstNode()
        {
            var firstNode = GetFirstNode();
            return SelectedNode == firstNode;
        }

        internal TreeNode GetFirstNode()
        {
            return Nodes.Count == 0 ? null : Nodes[0];
        }
    }
}
