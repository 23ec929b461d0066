/*
 * Keeps a string list and the checked children of the tree's first root in step. Check changes are
 * reported upward as a list of node texts, and an incoming list sets the checks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class TreeViewSelectionAdapter : ControlAdapter<List<string>>
    {
        public TreeViewSelectionAdapter(TreeView treeView)
        {
            // The list is created before the null check, so a throw leaves no handler subscribed.
            _disposables = new DisposableList();

            if (treeView is null)
            {
                throw new ArgumentNullException(nameof(treeView));
            }

            _treeView = treeView;
            // Registering the unsubscribe lets Dispose detach the handler from the tree.
            _treeView.AfterCheck += OnSelectionChanged;
            _disposables.Add(
                () => _treeView.AfterCheck -= OnSelectionChanged
            );
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            List<string> checkednodes = new List<string>();
            // Only the direct children of Nodes[0] are read. For example, children A, B and C with
            // only B checked report ["B"].
            foreach (TreeNode node in _treeView.Nodes[0].Nodes)
            {
                if (node.Checked)
                {
                    checkednodes.Add(node.Text);
                }
            }
            OnContentChanged(checkednodes);
        }

        protected override void SetValueImpl(List<string> selectedClasses)
        {
            var nodes = _treeView.Nodes[0].Nodes;

            // Every node is unchecked first so that classes missing from the list end unchecked.
            // Each change raises AfterCheck, so OnSelectionChanged runs once per changed node.
            foreach (object node in nodes)
            {
                ((TreeNode)node).Checked = false;
            }
            foreach (string sourceClass in selectedClasses)
            {
                foreach (TreeNode node in nodes)
                {
                    // Matching is by exact node text. Duplicate texts are all checked, and names
                    // with no node are ignored.
                    if (node.Text == sourceClass)
                    {
                        node.Checked = true;
                    }
                }
            }
        }

        public override void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
