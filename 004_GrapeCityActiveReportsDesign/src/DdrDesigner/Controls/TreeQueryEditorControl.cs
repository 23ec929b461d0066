/*
 * A Windows Forms user control that shows a data schema as a tree and lets the user pick one path
 * or, with check boxes, several. It binds to a TreeQueryEditorViewModel. The view model's State
 * decides whether the wait panel, the tree or the error callback is shown, and its SelectedPath is
 * mirrored into the tree's selection. User selections and checks flow back into the view model,
 * and the resulting changes reach the host through OnSelectedQueryChanged. Double-clicks pick a
 * node without expanding or collapsing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
    internal class TreeQueryEditorControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private TreeQueryEditorViewModel _viewModel;
        private PictureBox _waitPicture;

        /// <summary>
        /// Raised with the exception when the view model enters the Error state; the tree and the
        /// wait panel are both hidden then, so showing the error is left to the handler.
        /// </summary>
        public Action<Exception> OnError;
        internal Action<TreeNode> OnAfterCheck;
        internal Action<TreeViewEventArgs> OnAfterSelect;
        /// <summary>
        /// Receives the new SelectedPath on single selection, and null whenever the checked-path
        /// collection changes.
        /// </summary>
        public Action<string> OnSelectedQueryChanged;
        /// <summary>
        /// Subscriptions to the current view model; they are disposed and cleared whenever
        /// ViewModel is replaced.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        /// <summary>
        /// True when the last mouse press on the tree was a double-click; it is used to cancel the
        /// expand or collapse that the double-click would cause.
        /// </summary>
        private bool _dblClick;
        /// <summary>
        /// Consumed by jsonTree_AfterSelect, which skips exactly one event and then resets it.
        /// </summary>
        private bool _afterCollapse;

        public TreeQueryEditorControl()
        {
            InitializeComponent();
            _waitPicture.Image = CommonResources.WaitNotification;
            Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            jsonTree.Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            jsonTree.HideSelection = false;
            // The two handlers below are attached to this first view model; they are not stored in
            // _disposables, so replacing ViewModel does not detach them.
            ViewModel = new TreeQueryEditorViewModel();
            ViewModel.Listen(x => x.SelectedPath, x =>
            {
                OnSelectedQueryChanged?.Invoke(x.SelectedPath);
            });
            // Any change to the checked set is reported with null instead of a path; the set
            // itself is read through SelectedQueries.
            ViewModel.SelectedPaths.CollectionChanged += (sender, args) =>
            {
                OnSelectedQueryChanged?.Invoke(null);
            };
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public string SelectedQuery
        {
            get
            {
                return _viewModel.SelectedPath;
            }
            set
            {
                // Goes through the view model's SetPath, which replaces an unknown path with the
                // first root's path once the schema is Ready; the resulting SelectedPath change
                // then reaches the tree through the listener set up in ViewModel.
                _viewModel.SetPath(value);
            }
        }

        public List<string> SelectedQueries
        {
            get
            {
                // Returns a copy, so callers cannot alter the view model's collection through it.
                return _viewModel.SelectedPaths.ToList();
            }
        }

        public Task LoadSchemaAsync(Func<ISchemaView> getSchema)
        {
            // The state changes raised while loading drive StateChanged, which rebuilds the tree
            // when Ready arrives.
            return _viewModel.LoadSchemaAsync(getSchema);
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal TreeQueryEditorViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Assigning the same instance does nothing, so the existing subscriptions are
                // kept.
                if (_viewModel == value)
                {
                    return;
                }

                if (_viewModel != null)
                {
                    // Subscriptions made for the previous view model are disposed so its changes
                    // stop reaching this control.
                    foreach (var disposable in _disposables)
                    {
                        disposable.Dispose();
                    }
                    _disposables.Clear();
                }

                _viewModel = value;
                if (_viewModel != null)
                {
                    _disposables.AddRange(new IDisposable[]
                    {
                        _viewModel.Listen(
                            x => x.State,
                            () => { StateChanged(_viewModel.State); }),
                        _viewModel.Listen(
                            x => x.SelectedPath,
                            () =>
                            {
                                SetPath(_viewModel.SelectedPath);
                            }),
                    });
                    // Check boxes follow the new model's mode, then the current state and path are
                    // applied directly so the control matches a model that already holds data.
                    jsonTree.CheckBoxes = _viewModel.MultipleQueriesEnabled;
                    StateChanged(_viewModel.State);
                    SetPath(_viewModel.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Maps each state to what is visible: Error hides everything and reports, Preparing and
        /// Loading show the wait panel (Loading with a message), and Ready rebuilds the tree from
        /// Fields, expands it and reselects the current path.
        /// </summary>
        private void StateChanged(TreeQueryEditorViewModel.ModelState state)
        {
            if (state is TreeQueryEditorViewModel.Error e)
            {
                jsonTree.Visible = false;
                _waitPanel.Visible = false;
                OnError?.Invoke(e.Exception);
            }
            else if (state is TreeQueryEditorViewModel.Preparing)
            {
                jsonTree.Visible = false;
                _waitPanel.Visible = true;
                _messageLabel.Text = "";
            }
            else if (state is TreeQueryEditorViewModel.Loading)
            {
                jsonTree.Visible = false;
                _waitPanel.Visible = true;
                _messageLabel.Text = CommonResources.Retrieving_JSON_Schema;
            }
            else if (state is TreeQueryEditorViewModel.Ready)
            {
                _waitPanel.Visible = false;
                jsonTree.Visible = true;
                // Nodes from any earlier load are cleared before the tree is filled again.
                jsonTree.Nodes.Clear();
                PopulateTree(jsonTree.Nodes, _viewModel.Fields);
                jsonTree.ExpandAll();
                jsonTree.Enabled = true;
                Cursor = Cursors.Default;
                // Reselects after the rebuild, because Nodes.Clear discarded the TreeNode objects
                // that held the old selection.
                SetPath(SelectedQuery);
            }
            RefreshUI();
        }

        /// <summary>
        /// Invalidate followed by Update paints each control immediately instead of waiting for the
        /// message loop.
        /// </summary>
        private void RefreshUI()
        {
            jsonTree.Invalidate();
            jsonTree.Update();
            _waitPanel.Invalidate();
            _waitPanel.Update();
            _messageLabel.Invalidate();
            _messageLabel.Update();
        }

        /// <summary>
        /// Recursively mirrors the view-model tree; each node's Name is the item's Path so
        /// Nodes.Find can look it up by path, and Tag holds the item so event handlers can pass it
        /// back to the view model.
        /// </summary>
        private void PopulateTree(TreeNodeCollection parent, IEnumerable<SchemaItemViewModel> fields)
        {
            foreach (var field in fields)
            {
                var node = new TreeNode(field.Name)
                {
                    Name = field.Path,
                    Tag = field,
                };
                PopulateTree(node.Nodes, field.Children);
                parent.Add(node);
            }
         }

        private void jsonTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Skips the single AfterSelect raised when a collapse moves the selection off a hidden
            // node, so that move does not change the view model's path.
            if (_afterCollapse)
            {
                _afterCollapse = false;
                return;
            }
            // Programmatic SelectedNode assignments arrive with TreeViewAction.Unknown, so only
            // mouse or keyboard selections update the view model.
            if (e.Action != TreeViewAction.Unknown)
            {
                _viewModel.SetSelectedNode((SchemaItemViewModel)e.Node.Tag);
                OnAfterSelect?.Invoke(e);
            }
        }
        
        /// <summary>
        /// Selects the node whose key equals value, searching all levels, with AfterSelect detached
        /// so this selection does not feed back into the view model; an unknown or empty value
        /// leaves the current selection as it is.
        /// </summary>
        private void SetPath(string value)
        {
            jsonTree.AfterSelect -= jsonTree_AfterSelect;
            var node = string.IsNullOrEmpty(value) ? null : jsonTree.Nodes.Find(value, true).FirstOrDefault();
            if (node != null)
            {
                jsonTree.SelectedNode = node;
            }
            jsonTree.AfterSelect += jsonTree_AfterSelect;
            // A value of exactly ="" clears the selection and scrolls the first root node into
            // view.
            if (value == "=\"\"")
            {
                jsonTree.SelectedNode = null;
                if (jsonTree.Nodes?.Count > 0)
                {
                    jsonTree.Nodes[0].EnsureVisible();
                }
            }
            // Gives the tree input focus.
            jsonTree.Select();
        }

        private void jsonTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // In multiple mode the view model ignores this call, so the double-click only raises
            // the control's own MouseDoubleClick.
            _viewModel.SetSelectedNode((SchemaItemViewModel)e.Node.Tag);
            OnMouseDoubleClick(e);
        }

        private void jsonTree_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks is 2 on the second press of a double-click; the flag stays set until the next
            // mouse press.
            _dblClick = (e.Clicks > 1);
        }

        private void jsonTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Cancels the expand a double-click would trigger, so double-clicking only picks the
            // node.
            if (_dblClick && (e.Action == TreeViewAction.Expand))
            {
                e.Cancel = true;
            }
        }

        private void jsonTree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (_dblClick && (e.Action == TreeViewAction.Collapse))
            {
                e.Cancel = true;
            }
            // The flag is set only when the collapse hides the selected node, because only then
            // does the tree move the selection and raise AfterSelect.
            _afterCollapse = !e.Cancel && IsInsideBranch(jsonTree.SelectedNode, e.Node);
        }

        /// <summary>
        /// True when branch is a strict ancestor of node; the walk starts at node's parent, so node
        /// equal to branch or a null node gives false. Example: with the selection at $.a.b,
        /// collapsing $.a gives true and collapsing $.a.b gives false.
        /// </summary>
        private static bool IsInsideBranch(TreeNode node, TreeNode branch)
        {
            for (var n = node?.Parent; n != null; n = n.Parent)
            {
                if (n == branch)
                {
                    return true;
                }
            }
            return false;
        }

        private void jsonTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Takes effect only in multiple mode, where it adds or removes the node's path in
            // SelectedPaths.
            _viewModel.SetNodeCheckedState((SchemaItemViewModel)e.Node.Tag, e.Node.Checked);
            OnAfterCheck?.Invoke(e.Node);
        }

        public bool MultiDatasetsEnabled
        {
            get
            {
                return _viewModel.MultipleQueriesEnabled;
            }
            set
            {
                // Changing the mode clears both the single selection and the checked selections in
                // the view model.
                _viewModel.MultipleQueriesEnabled = value;
                jsonTree.CheckBoxes = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            jsonTree = new System.Windows.Forms.TreeView();
            this._messageLabel = new System.Windows.Forms.Label();
            this._waitPanel = new System.Windows.Forms.TableLayoutPanel();
            this._waitPicture = new System.Windows.Forms.PictureBox();
            this._waitPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._waitPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // jsonTree
            // 
            jsonTree.Dock = System.Windows.Forms.DockStyle.Fill;
            jsonTree.Font = new System.Drawing.Font("Segoe UI", 12F);
            jsonTree.Location = new System.Drawing.Point(0, 0);
            jsonTree.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            jsonTree.Name = "jsonTree";
            jsonTree.RightToLeft = System.Windows.Forms.RightToLeft.No;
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
            this._messageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._messageLabel.Font = new System.Drawing.Font("Segoe UI", 12F);
            this._messageLabel.Location = new System.Drawing.Point(3, 327);
            this._messageLabel.Name = "_messageLabel";
            this._messageLabel.Size = new System.Drawing.Size(793, 328);
            this._messageLabel.TabIndex = 1;
            this._messageLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _waitPanel
            // 
            this._waitPanel.BackColor = System.Drawing.Color.White;
            this._waitPanel.ColumnCount = 1;
            this._waitPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._waitPanel.Controls.Add(this._messageLabel, 0, 1);
            this._waitPanel.Controls.Add(this._waitPicture, 0, 0);
            this._waitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._waitPanel.Location = new System.Drawing.Point(0, 0);
            this._waitPanel.Name = "_waitPanel";
            this._waitPanel.RowCount = 2;
            this._waitPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._waitPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._waitPanel.Size = new System.Drawing.Size(799, 655);
            this._waitPanel.TabIndex = 2;
            // 
            // _waitPicture
            // 
            this._waitPicture.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._waitPicture.Location = new System.Drawing.Point(3, 139);
            this._waitPicture.Name = "_waitPicture";
            this._waitPicture.Size = new System.Drawing.Size(793, 185);
            this._waitPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._waitPicture.TabIndex = 2;
            this._waitPicture.TabStop = false;
            // 
            // TreeQueryEditorControl
            // 
            this.Controls.Add(this._waitPanel);
            this.Controls.Add(jsonTree);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximumSize = new System.Drawing.Size(2869, 2431);
            this.MinimumSize = new System.Drawing.Size(100, 100);
            this.Name = "TreeQueryEditorControl";
            this.Size = new System.Drawing.Size(799, 655);
            this._waitPanel.ResumeLayout(false);
            this._waitPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._waitPicture)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private TreeView jsonTree;

        private System.Windows.Forms.Label _messageLabel;
        private System.Windows.Forms.TableLayoutPanel _waitPanel;
    }
}
