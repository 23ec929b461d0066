using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// TreeView that keeps Tab and Shift+Tab inside the tree, walking nodes in depth-first order.
    /// </summary>
    internal class SampleReportTree : TreeView
    {
        /// <summary>
        /// Processes a dialog key.
        /// This function will be triggered while any key will be pressed.
        /// This function will result to handle TAB keys, so that user can use Tab and ShiftTab
        /// when the focus is at the SampleReportTree control.
        /// </summary>
        /// <param name="keyData">One of the System.Windows.Forms.Keys
        /// values that represents the key to process.</param>
        /// <returns>true if the key was processed by the control; otherwise, false.</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Only a bare Tab or Shift+Tab is handled. Combinations with Ctrl or Alt go to the
            // base class.
            if (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift))
            {
                TreeNode nodeForSelecting = SelectedNode;
                if (nodeForSelecting != null)
                {
                    var nextNode = (keyData & Keys.Shift) != 0 ? GetPreviousNode(nodeForSelecting) : GetNextNode(nodeForSelecting);
                    if (nextNode != null)
                    {
                        SelectedNode = nextNode;
                        nextNode.EnsureVisible();
                    }
                }
                // The key is consumed even when nothing is selected or there is no neighbour, so
                // focus never leaves the tree through this path.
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
            if (node.Nodes.Count > 0)
            {
                return node.Nodes[0];
            }
            // With no children, the walk climbs until some ancestor has a next sibling. For a node
            // that is the last child of the last root, the loop ends at null.
            for (; node != null; node = node.Parent)
            {
                if (node.NextNode != null)
                {
                    return node.NextNode;
                }
            }
            // Past the very last node, the walk wraps to the first root.
            if (Nodes.Count > 0)
            {
                return Nodes[0];
            }
            return null;
        }

        private TreeNode GetPreviousNode(TreeNode node)
        {
            if (node == null)
            {
                return null;
            }
            // The previous node in depth-first order is the deepest last descendant of the
            // previous sibling.
            if (node.PrevNode != null)
            {
                node = node.PrevNode;
                while (node.Nodes.Count > 0)
                {
                    node = node.Nodes[node.Nodes.Count - 1];
                }
                return node;
            }
            var parent = node.Parent;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                // On the first root, the walk wraps to the deepest last node in the tree.
                return GetLastNode(Nodes);
            }
        }

        private TreeNode GetLastNode(TreeNodeCollection nodes)
        {
            if (nodes.Count == 0)
            {
                return null;
            }
            var child = nodes[nodes.Count - 1];
            while (child.Nodes.Count > 0)
            {
                child = child.Nodes[child.Nodes.Count - 1];
            }
            return child;
        }

        /// <summary>
        /// An empty tree with no selection counts as being on both the last node and the first
        /// node, because both sides are null.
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

        /// <summary>
        /// The first node in depth-first order is always the first root.
        /// </summary>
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
