/*
 * A WinForms control that shows a data schema as a tree of named fields and keeps the tree's
 * selection and check boxes in step with a view model. Assigning ViewModel subscribes to the
 * model's State and SelectedPath changes and its SelectedPaths collection. State changes switch
 * between a wait panel and the tree, and the tree is rebuilt when the model becomes ready. User
 * selections and checks flow back into the model. The mouse-down, expand, collapse and select
 * handlers share two flags so that double clicks don't toggle nodes and collapsing a node doesn't
 * count as a user selection.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal partial class TreeQueryEditorControl : UserControl
    {
        public TreeQueryEditorControl()
        {
            // The list must exist before the ViewModel assignment below, because that setter
            // stores its subscription handles here.
            _disposables = new List<System.IDisposable>();
            InitializeComponent();
            _waitPicture.Image = CommonResources.WaitNotification;
            Font = DefaultFontFactory.ApplicationDefaultFont;
            jsonTree.Font = DefaultFontFactory.ApplicationDefaultFont;
            jsonTree.HideSelection = false;
            // Assigning through the property rather than the field makes the subscriptions and
            // applies the initial state and path.
            ViewModel = new TreeQueryEditorViewModel();
        }

        private void SelectedPathsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Passes null because the change concerns the set of checked paths, which
            // SelectedQueries returns, rather than one path.
            OnSelectedQueryChanged?.Invoke(null);
        }

        /// <summary>
        /// Walks upward starting at the node's parent, so a node is not inside itself, and a null
        /// node gives false.
        /// </summary>
        private static bool IsInside(TreeNode node, TreeNode ancestor)
        {
            for (var current = node?.Parent; current != null; current = current.Parent)
            {
                if (current == ancestor)
                    return true;
            }
            return false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SelectedQuery
        {
            get => _viewModel.SelectedPath;
            set => _viewModel.SetPath(value);
        }

        /// <summary>
        /// Builds a new list on each call, so changing it does not affect the model.
        /// </summary>
        public List<string> SelectedQueries => _viewModel.SelectedPaths.ToList();

        public Task LoadSchemaAsync(Func<JsonSchema> getSchemaFunction)
        {
            return _viewModel.LoadSchemaAsync(getSchemaFunction);
        }

        public void LoadSchemaAsync(Func<DataSchema> getSchemaFunction)
        {
            _viewModel.LoadSchemaAsync(getSchemaFunction);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal TreeQueryEditorViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                // Reassigning the same instance returns early and does not subscribe twice.
                if (ReferenceEquals(_viewModel, value))
                    return;

                if (_viewModel is not null)
                {
                    // Disposing the Listen handles detaches this control from the old model's
                    // property changes.
                    foreach (var disposable in _disposables)
                    {
                        disposable.Dispose();
                    }
                    _disposables.Clear();
                    _viewModel.SelectedPaths.CollectionChanged -= SelectedPathsChanged;
                }

                _viewModel = value;
                if (_viewModel is not null)
                {
                    // SelectedPath has two listeners: one moves the tree to the path, the other
                    // raises OnSelectedQueryChanged with it.
                    _disposables.AddRange(new[]
                    {
                        _viewModel.Listen(x => x.State, () => StateChanged(_viewModel.State)),
                        _viewModel.Listen(x => x.SelectedPath, () => SetPath(_viewModel.SelectedPath)),
                        _viewModel.Listen(x => x.SelectedPath, () => OnSelectedQueryChanged?.Invoke(_viewModel.SelectedPath))
                    });
                    _viewModel.SelectedPaths.CollectionChanged += SelectedPathsChanged;

                    // Applies the new model's current values right away instead of waiting for the
                    // next change.
                    jsonTree.CheckBoxes = _viewModel.MultipleQueriesEnabled;
                    StateChanged(_viewModel.State);
                    SetPath(_viewModel.SelectedPath);
                }
            }
        }

        private void StateChanged(TreeQueryEditorViewModel.ModelState currentState)
        {
            switch (currentState)
            {
                // On an error, both the tree and the wait panel are hidden, and the exception goes
                // to OnError.
                case TreeQueryEditorViewModel.Error error:
                    jsonTree.Visible = false;
                    _waitPanel.Visible = false;
                    OnError?.Invoke(error.Exception);
                    break;
                case TreeQueryEditorViewModel.Preparing:
                    jsonTree.Visible = false;
                    _waitPanel.Visible = true;
                    _messageLabel.Text = "";
                    break;
                case TreeQueryEditorViewModel.Loading:
                    jsonTree.Visible = false;
                    _waitPanel.Visible = true;
                    _messageLabel.Text = CommonResources.Retrieving_JSON_Schema;
                    break;
                case TreeQueryEditorViewModel.Ready:
                    _waitPanel.Visible = false;
                    jsonTree.Visible = true;
                    // Ready replaces every node, so the previous selection is lost and is restored
                    // below through SetPath.
                    jsonTree.Nodes.Clear();
                    PopulateTree(jsonTree.Nodes, _viewModel.Fields);
                    jsonTree.ExpandAll();
                    jsonTree.Enabled = true;
                    Cursor = Cursors.Default;

                    SetPath(SelectedQuery);

                    break;
            }
        }

        private void PopulateTree(TreeNodeCollection nodes, IEnumerable<SchemaItemViewModel> items)
        {
            foreach (var child in items)
            {
                // Name holds the path so that Nodes.Find in SetPath can locate the node. Tag holds
                // the model item that the event handlers cast back.
                var node = new TreeNode(child.Name)
                {
                    Name = child.Path,
                    Tag = child
                };
                PopulateTree(node.Nodes, child.Children);
                nodes.Add(node);
            }
        }

        private void jsonTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Skips the one selection change that follows the collapse of an ancestor of the
            // selected node, then clears the flag.
            if (_afterCollapse)
            {
                _afterCollapse = false;
                return;
            }

            // An Unknown action means the selection was set in code, not by the user, so the model
            // is not updated again.
            if (e.Action != TreeViewAction.Unknown)
            {
                _viewModel.SetSelectedNode((SchemaItemViewModel)e.Node.Tag);

                OnAfterSelect?.Invoke(e);
            }
        }

        private void SetPath(string path)
        {
            // Detached while SelectedNode is set so that the change does not feed back into the
            // model as a new selection.
            jsonTree.AfterSelect -= jsonTree_AfterSelect;

            // Takes the first match in the whole tree. An empty path, or a path with no matching
            // node, leaves the current selection unchanged.
            TreeNode treeNode = string.IsNullOrEmpty(path) ? null : jsonTree.Nodes.Find(path, searchAllChildren: true).FirstOrDefault();
            if (treeNode != null)
            {
                jsonTree.SelectedNode = treeNode;
            }

            jsonTree.AfterSelect += jsonTree_AfterSelect;

            // This literal path clears the selection and scrolls to the first node instead of
            // selecting one.
            if (path == "=\"\"")
            {
                jsonTree.SelectedNode = null;
                if (jsonTree.Nodes?.Count > 0)
                    jsonTree.Nodes[0].EnsureVisible();

            }

            jsonTree.Select();
        }

        private void jsonTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // A double click selects the node in the model whatever its action, and then raises
            // this control's own MouseDoubleClick.
            _viewModel.SetSelectedNode((SchemaItemViewModel)e.Node.Tag);
            OnMouseDoubleClick(e);
        }

        private void jsonTree_MouseDown(object sender, MouseEventArgs e)
        {
            // Remembers whether the current press is a double click, for the expand and collapse
            // handlers that run after it.
            _dblClick = e.Clicks > 1;
        }

        private void jsonTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Cancels expansion caused by a double click, so double-clicking only selects the
            // node.
            if (_dblClick && e.Action == TreeViewAction.Expand)
            {
                e.Cancel = true;
            }
        }

        private void jsonTree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (_dblClick && e.Action == TreeViewAction.Collapse)
            {
                e.Cancel = true;
            }
            // The flag is set only if the collapse goes ahead and hides the selected node. In that
            // case, the selection move that follows is ignored by AfterSelect.
            _afterCollapse = !e.Cancel && IsInside(jsonTree.SelectedNode, e.Node);
        }

        private void jsonTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Pushes the check state into the model before notifying listeners.
            _viewModel.SetNodeCheckedState((SchemaItemViewModel)e.Node.Tag, e.Node.Checked);
            OnAfterCheck?.Invoke(e.Node);
        }

        public bool MultiDatasetsEnabled
        {
            get => _viewModel.MultipleQueriesEnabled;
            set
            {
                // Updates both the model flag and the tree's check boxes, keeping them the same.
                _viewModel.MultipleQueriesEnabled = value;
                jsonTree.CheckBoxes = value;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components is not null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            jsonTree = new TreeView();
            _messageLabel = new Label();
            _waitPanel = new TableLayoutPanel();
            _waitPicture = new PictureBox();
            _waitPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)_waitPicture).BeginInit();
            SuspendLayout();
            // 
            // jsonTree
            // 
            jsonTree.Dock = DockStyle.Fill;
            jsonTree.Font = new System.Drawing.Font("Segoe UI", 12F);
            jsonTree.Location = new System.Drawing.Point(0, 0);
            jsonTree.Margin = new Padding(0);
            jsonTree.Name = "jsonTree";
            jsonTree.RightToLeft = RightToLeft.No;
            jsonTree.Size = new System.Drawing.Size(799, 655);
            jsonTree.TabIndex = 0;
            jsonTree.AfterCheck += jsonTree_AfterCheck;
            jsonTree.BeforeCollapse += jsonTree_BeforeCollapse;
            jsonTree.BeforeExpand += jsonTree_BeforeExpand;
            jsonTree.AfterSelect += jsonTree_AfterSelect;
            jsonTree.NodeMouseDoubleClick += jsonTree_NodeMouseDoubleClick;
            jsonTree.MouseDown += jsonTree_MouseDown;
            // 
            // _messageLabel
            // 
            _messageLabel.Dock = DockStyle.Fill;
            _messageLabel.Font = new System.Drawing.Font("Segoe UI", 12F);
            _messageLabel.Location = new System.Drawing.Point(3, 327);
            _messageLabel.Name = "_messageLabel";
            _messageLabel.Size = new System.Drawing.Size(793, 328);
            _messageLabel.TabIndex = 1;
            _messageLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _waitPanel
            // 
            _waitPanel.BackColor = System.Drawing.Color.White;
            _waitPanel.ColumnCount = 1;
            _waitPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            _waitPanel.Controls.Add(_messageLabel, 0, 1);
            _waitPanel.Controls.Add(_waitPicture, 0, 0);
            _waitPanel.Dock = DockStyle.Fill;
            _waitPanel.Location = new System.Drawing.Point(0, 0);
            _waitPanel.Name = "_waitPanel";
            _waitPanel.RowCount = 2;
            _waitPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            _waitPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            _waitPanel.Size = new System.Drawing.Size(799, 655);
            _waitPanel.TabIndex = 2;
            // 
            // _waitPicture
            // 
            _waitPicture.Dock = DockStyle.Bottom;
            _waitPicture.Location = new System.Drawing.Point(3, 139);
            _waitPicture.Name = "_waitPicture";
            _waitPicture.Size = new System.Drawing.Size(793, 185);
            _waitPicture.SizeMode = PictureBoxSizeMode.AutoSize;
            _waitPicture.TabIndex = 2;
            _waitPicture.TabStop = false;
            // 
            // TreeQueryEditorControl
            // 
            Controls.Add(_waitPanel);
            Controls.Add(jsonTree);
            Margin = new Padding(4, 5, 4, 5);
            MaximumSize = new System.Drawing.Size(2869, 2431);
            MinimumSize = new System.Drawing.Size(100, 100);
            Name = "TreeQueryEditorControl";
            Size = new System.Drawing.Size(799, 655);
            _waitPanel.ResumeLayout(false);
            _waitPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)_waitPicture).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
