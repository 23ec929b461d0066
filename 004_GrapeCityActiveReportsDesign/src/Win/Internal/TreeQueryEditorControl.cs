/*
 * Shows the fields of a schema held by a SchemaTreeViewModel as a TreeView, and sends the user's
 * selections and checkbox changes back to that model. The ViewModel setter subscribes to the
 * model's State and SelectedPath. Each state change switches between the wait panel and the tree,
 * and the Ready state rebuilds the tree from Fields. SetPath moves the tree's selection to the
 * model's path with the AfterSelect handler detached, so that selection is not sent back to the
 * model. The mouse-down, expand and collapse handlers share two flags, so a double-click selects a
 * node without expanding or collapsing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
    /// <summary>
    /// Tree control to select queries from a JSON schema
    /// </summary>
    internal partial class TreeQueryEditorControl : UserControl
    {
        /// <summary>
        /// Holds the subscriptions made in the ViewModel setter, so they can be disposed when
        /// another model is assigned.
        /// </summary>
        private readonly List<IDisposable> _disposables = new();
        private SchemaTreeViewModel _viewModel;
        /// <summary>
        /// Set on every mouse-down, and true when the press is part of a double-click. BeforeExpand
        /// and BeforeCollapse read it.
        /// </summary>
        private bool _dblClick = false;
        /// <summary>
        /// Set by every BeforeCollapse, even a cancelled one, and cleared by the next AfterSelect,
        /// which is then ignored.
        /// </summary>
        private bool _afterCollapse = false;

        /// <summary>
        /// Initializes <see cref="TreeQueryEditorControl"/>
        /// </summary>
        public TreeQueryEditorControl()
        {
            InitializeComponent();
            _waitPicture.Image = CommonResources.WaitNotification;
            Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            jsonTree.Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            jsonTree.HideSelection = false;
            // The two subscriptions made here are not stored in _disposables, so they stay
            // attached to this first model even if ViewModel is replaced.
            ViewModel = new SchemaTreeViewModel();
            ViewModel.Listen(x => x.SelectedPath, x => OnSelectedQueryChanged?.Invoke(x.SelectedPath));
            // Any change to the checked set raises OnSelectedQueryChanged with null rather than
            // with a path.
            ViewModel.SelectedPaths.CollectionChanged += (sender, args) => OnSelectedQueryChanged?.Invoke(null);
        }

        /// <summary>
        /// Listens to JSON tree errors
        /// </summary>
        public Action<Exception> OnError;

        internal Action<TreeNode> OnAfterCheck;

        internal Action<TreeViewEventArgs> OnAfterSelect;

        /// <summary>
        /// Listens to selected query change
        /// </summary>
        public Action<string> OnSelectedQueryChanged;

        /// <summary>
        /// Selected query
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SelectedQuery
        {
            get => _viewModel.SelectedPath;
            // The value goes to the model, and the tree follows through the SelectedPath listener
            // registered in the ViewModel setter.
            set => _viewModel.SetPath(value);
        }

        /// <summary>
        /// Selected queries
        /// </summary>
        public List<string> SelectedQueries => _viewModel.SelectedPaths.ToList();

        /// <summary>
        /// Loads schema asynchronously using a function to retrieve schema
        /// </summary>
        /// <param name="getSchema">Function to retrieve schema</param>
        /// <returns>Task</returns>
        public Task LoadSchemaAsync(Func<DataSchema2> getSchema)
        {
            return _viewModel.LoadSchemaAsync(getSchema);
        }

        /// <summary>
        /// View Model
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal SchemaTreeViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                // Returning early on the same instance keeps the subscriptions from being
                // registered twice.
                if (ReferenceEquals(_viewModel, value))
                {
                    return;
                }
                // Unsubscribes from the old model before attaching to the new one.
                if (_viewModel != null)
                {
                    foreach (var l in _disposables)
                    {
                        l.Dispose();
                    }
                    _disposables.Clear();
                }
                _viewModel = value;
                if (_viewModel != null)
                {
                    _disposables.AddRange(new IDisposable[]{
                        _viewModel.Listen(x => x.State, ()=>StateChanged(_viewModel.State)),
                        _viewModel.Listen(x => x.SelectedPath, ()=>SetPath(_viewModel.SelectedPath))
                    });
                    // Applies the new model's checkbox mode, state and path at once, instead of
                    // waiting for the next change.
                    jsonTree.CheckBoxes = _viewModel.MultipleQueriesEnabled;
                    StateChanged(_viewModel.State);
                    SetPath(_viewModel.SelectedPath);
                }
            }
        }

        private void StateChanged(SchemaTreeViewModel.ModelState state)
        {
            switch (state)
            {
                // Hides both the tree and the wait panel and leaves the error display to OnError
                // subscribers.
                case SchemaTreeViewModel.Error error:
                    jsonTree.Visible = false;
                    _waitPanel.Visible = false;
                    OnError?.Invoke(error.Exception);
                    break;
                case SchemaTreeViewModel.Preparing _:
                    jsonTree.Visible = false;
                    _waitPanel.Visible = true;
                    _messageLabel.Text = string.Empty;
                    break;
                case SchemaTreeViewModel.Loading _:
                    jsonTree.Visible = false;
                    _waitPanel.Visible = true;
                    _messageLabel.Text = CommonResources.Retrieving_JSON_Schema;
                    break;
                // Clearing the nodes drops the old selection, so after rebuilding and expanding,
                // the selected query is applied again.
                case SchemaTreeViewModel.Ready _:
                    _waitPanel.Visible = false;
                    jsonTree.Visible = true;
                    jsonTree.Nodes.Clear();
                    PopulateTree(jsonTree.Nodes, _viewModel.Fields);
                    jsonTree.ExpandAll();
                    jsonTree.Enabled = true;
                    Cursor = Cursors.Default;
                    SetPath(SelectedQuery);
                    break;
                default:
                    break;
            }
            RefreshUI();
        }

        /// <summary>
        /// Invalidate followed by Update repaints each control at once, so a visibility or text
        /// change shows immediately rather than at the next message-loop paint.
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
        /// Recursive. Children are built before their node is added. Name holds the path so that
        /// Nodes.Find in SetPath can locate a node, and Tag holds the item that the event handlers
        /// cast back.
        /// </summary>
        private void PopulateTree(TreeNodeCollection parent, IEnumerable<JsonSchemaItemViewModel> fields)
        {
            foreach (var f in fields)
            {
                var item = new TreeNode(f.Name) { Name = f.Path, Tag = f };
                PopulateTree(item.Nodes, f.Children);
                parent.Add(item);
            }
        }

        private void jsonTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (_afterCollapse)
            {
                _afterCollapse = false;
                return;
            }

            // Unknown marks a selection made by code, such as in SetPath, so only mouse or
            // keyboard selections reach the model and OnAfterSelect.
            if (e.Action != TreeViewAction.Unknown)
            {
                _viewModel.SetSelectedNode((JsonSchemaItemViewModel)e.Node.Tag);
                OnAfterSelect?.Invoke(e);
            }
        }

        private void SetPath(string value)
        {
            // Detached so that selecting a node here does not run the handler and write back to
            // the model.
            jsonTree.AfterSelect -= jsonTree_AfterSelect;
            // A null or empty path selects nothing. Otherwise Find searches every level by Name
            // and takes the first match, and with no match the current selection stays.
            var node = string.IsNullOrEmpty(value) ? null : jsonTree.Nodes.Find(value, true)?.FirstOrDefault();
            if(node != null)
                jsonTree.SelectedNode = node;
            jsonTree.AfterSelect += jsonTree_AfterSelect;
            // This literal path clears the selection and scrolls back to the first root node.
            if (value == "=\"\"")
            {
                jsonTree.SelectedNode = null;
                if (jsonTree.Nodes?.Count > 0)
                    jsonTree.Nodes[0].EnsureVisible();
            }
            jsonTree.Select();
        }

        private void jsonTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Selects the double-clicked node in the model, then raises this control's own
            // MouseDoubleClick event for the host.
            _viewModel.SetSelectedNode((JsonSchemaItemViewModel)e.Node.Tag);
            OnMouseDoubleClick(e);
        }


        private void jsonTree_MouseDown(object sender, MouseEventArgs e)
        {
            _dblClick = e.Clicks > 1;
        }

        private void jsonTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only user-triggered expansions are cancelled during a double-click, so ExpandAll and
            // code-driven expansion still work.
            if (_dblClick)
            {
                if (e.Action == TreeViewAction.Expand)
                    e.Cancel = true;
            }
        }

        private void jsonTree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (_dblClick)
            {
                if (e.Action == TreeViewAction.Collapse)
                    e.Cancel = true;
            }
            // Flags the AfterSelect that may follow a collapse so it is skipped, even when the
            // collapse was cancelled.
            _afterCollapse = true;
        }

        private void jsonTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Sends the node's new checked state to the model, which updates SelectedPaths, before
            // notifying OnAfterCheck.
            _viewModel.SetNodeCheckedState((JsonSchemaItemViewModel) e.Node.Tag, e.Node.Checked);
            OnAfterCheck?.Invoke(e.Node);
        }

        /// <summary>
        /// Gets or sets a value indicating if multiple dataset fields are enabled in the tree
        /// </summary>
        public bool MultiDatasetsEnabled
        {
            get => _viewModel.MultipleQueriesEnabled;
            set
            {
                // Keeps the model's flag and the tree's checkboxes in step. The ViewModel setter
                // does the same when a model is assigned.
                _viewModel.MultipleQueriesEnabled = value;
                jsonTree.CheckBoxes = value;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
