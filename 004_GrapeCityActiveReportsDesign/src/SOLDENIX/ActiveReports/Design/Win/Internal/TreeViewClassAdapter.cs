/*
 * Maps the check boxes under the tree's first root node to a list of class names. A user check
 * raises a change carrying the checked names in node order, and setting a value checks exactly the
 * nodes with matching names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class TreeViewClassAdapter : ControlAdapter<List<string>>
    {
        public TreeViewClassAdapter(TreeView treeView)
        {
            _disposables = new DisposableList();
            if (treeView == null)
            {
                throw new ArgumentNullException(nameof(treeView));
            }

            _treeView = treeView;
            _treeView.AfterCheck += OnSelectionChanged;
            _disposables.Add(() => _treeView.AfterCheck -= OnSelectionChanged);
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            var classes = new List<string>();
            foreach (TreeNode node in _treeView.Nodes[0].Nodes)
            {
                if(node.Checked)
                    classes.Add(node.Text);
            }

            OnContentChanged(classes);

        }

        protected override void SetValueImpl(List<string> value)
        {
            var classesList = _treeView.Nodes[0].Nodes;
            // Each Checked assignment raises AfterCheck, so OnSelectionChanged also runs during
            // these loops.
            foreach (var node in classesList) ((TreeNode)node).Checked = false;
            // Example: children A, B, C with value [C, X] leave only C checked, since X matches no
            // node.
            foreach (var nodeText in value)
            {
                foreach (TreeNode node in classesList)
                {
                    if (node.Text == nodeText) node.Checked = true;
                }
            }
        }

        /// <summary>
        /// Unhooks the AfterCheck handler added in the constructor.
        /// </summary>
        public override void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
