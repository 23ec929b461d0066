/*
 * Shows a data schema as a tree in which the user picks one field path, or several with check
 * boxes, backed by a TreeQueryEditorViewModel. State changes on the view model switch between the
 * wait panel and the tree, rebuild the tree on Ready and report errors through OnError. Selection
 * flows both ways: user clicks and checks go into the view model, and view-model path changes come
 * back through SetPath. A double-click flag and a collapse flag stop double-clicks from toggling
 * nodes and keep selection moves caused by a collapse out of the view model.
 */
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.Resources;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal partial class TreeQueryEditorControl: UserControl
	{
		public TreeQueryEditorControl()
		{
			InitializeComponent();
			_waitPicture.Image = CommonResources.WaitNotification;
			Font = DefaultFontFactory.ApplicationDefaultFont;
			jsonTree.Font = DefaultFontFactory.ApplicationDefaultFont;
			ViewModel = new TreeQueryEditorViewModel();
			// Listeners get the new path when the single path changes, and null when the checked
			// set changes.
			ViewModel.Listen(x => x.SelectedPath, a => OnSelectedQueryChanged?.Invoke(a.SelectedPath));
			ViewModel.SelectedPaths.CollectionChanged += (a, b) => OnSelectedQueryChanged?.Invoke(null);
		}

		public string SelectedQuery
		{
			get
			{
				return _viewModel.SelectedPath;
			}
			set
			{
				_viewModel.SetPath(value);
			}
		}

		public List<string> SelectedQueries => _viewModel.SelectedPaths.ToList();

		public System.Threading.Tasks.Task LoadSchemaAsync(Func<DataSchemaResult> getSchema)
		{
			return _viewModel.LoadSchemaAsync(getSchema);
		}

		/// <summary>
		/// Unlike the DataSchemaResult overload, this one returns nothing, so the caller cannot
		/// await the load.
		/// </summary>
		public void LoadSchemaAsync(Func<DataSchema> getSchema)
		{
			_viewModel.LoadSchemaAsync(getSchema);
		}

		internal TreeQueryEditorViewModel ViewModel
		{
			get
			{
				return _viewModel;
			}
			set
			{
				// When the view model is replaced, the old subscriptions are disposed so the old
				// model stops driving this control. The new model is then subscribed, and the
				// check boxes, state and selection are synced at once.
				if (ReferenceEquals(_viewModel, value))
					return;

				if (_viewModel != null)
				{
					foreach (var disposable in _disposables)
						disposable.Dispose();

					_disposables.Clear();
				}

				_viewModel = value;
				if (_viewModel != null)
				{
					_disposables.AddRange(new[]
					{
						_viewModel.Listen(x => x.State, () => 
							this.StateChanged(_viewModel.State)),
						_viewModel.Listen(x => x.SelectedPath, () => SetPath(_viewModel.SelectedPath))
					});

					jsonTree.CheckBoxes = _viewModel.MultipleQueriesEnabled;
					StateChanged(_viewModel.State);
					SetPath(_viewModel.SelectedPath);
				}
			}
		}

		private void StateChanged(TreeQueryEditorViewModel.ModelState state)
		{
			switch (state)
			{
				// Error hides both the tree and the wait panel and leaves it to the host to show
				// the exception.
				case TreeQueryEditorViewModel.Error error:
					jsonTree.Visible = false;
					_waitPanel.Visible = false;
					OnError?.Invoke(error.Exception);
					break;
				case TreeQueryEditorViewModel.Preparing _:
					jsonTree.Visible = false;
					_waitPanel.Visible = true;
					_messageLabel.Text = "";
					break;
				case TreeQueryEditorViewModel.Loading _:
					jsonTree.Visible = false;
					_waitPanel.Visible = true;
					_messageLabel.Text = CommonResources.Retrieving_JSON_Schema;
					break;
				case TreeQueryEditorViewModel.Ready _:
					_waitPanel.Visible = false;
					jsonTree.Visible = true;
					// The old nodes are cleared first, so reaching Ready again shows each field once.
					jsonTree.Nodes.Clear();
					PopulateTree(jsonTree.Nodes, _viewModel.Fields);
					jsonTree.ExpandAll();
					jsonTree.Enabled = true;
					Cursor = Cursors.Default;
					// Reselects the current path now that the new nodes exist, because Nodes.Find
					// in SetPath can only match nodes already in the tree.
					this.SetPath(SelectedQuery);
					break;
			}
		}

		private void PopulateTree(TreeNodeCollection node, IEnumerable<SchemaItemViewModel> fields)
		{
			foreach (var item in fields)
			{
				// Name holds the path so that Nodes.Find can locate the node, and Tag holds the
				// item so that handlers can pass it back to the view model.
				var treeNode = new TreeNode(item.Name)
				{
					Name = item.Path,
					Tag = item
				};
				PopulateTree(treeNode.Nodes, item.Children);
				node.Add(treeNode);
			}
		}

		private void jsonTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Swallows the one selection change the tree makes on its own when a collapse hides
			// the selected node.
			if (_afterCollapse)
			{
				_afterCollapse = false;
				return;
			}

			// Unknown marks a selection set from code, so only user actions reach the view model
			// and the host.
			if (e.Action != TreeViewAction.Unknown)
			{
				_viewModel.SetSelectedNode((SchemaItemViewModel) e.Node.Tag);
				OnAfterSelect?.Invoke(e);
			}
		}

		private void SetPath(string path)
		{
			// Detaching the handler keeps a selection made from code from feeding back into the
			// view model.
			jsonTree.AfterSelect -= jsonTree_AfterSelect;
			// Find searches every level by Name; a path not in the tree leaves the current
			// selection as it is.
			var node = string.IsNullOrEmpty(path) ? null : jsonTree.Nodes.Find(path, true).FirstOrDefault();
			if (node != null)
			{
				jsonTree.SelectedNode = node;
			}
			jsonTree.AfterSelect += jsonTree_AfterSelect;

			// The literal path ="" clears the selection and scrolls back to the first node.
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
			_viewModel.SetSelectedNode((SchemaItemViewModel)e.Node.Tag);
			OnMouseDoubleClick(e);
		}

		private void jsonTree_MouseDown(object sender, MouseEventArgs e)
		{
			// A click count above one marks a double-click, and the expand or collapse handlers
			// that follow in the same gesture read this flag.
			_dblClick = e.Clicks > 1;
		}

		private void jsonTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// A double-click only selects the node, in NodeMouseDoubleClick, and never toggles its
			// expansion.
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
				{
					e.Cancel = true;
				}
			}

			// Set only when the collapse hides the selected node, because only then does the
			// tree move the selection and raise AfterSelect.
			_afterCollapse = !e.Cancel && IsInsideBranch(jsonTree.SelectedNode, e.Node);
		}

		private static bool IsInsideBranch(TreeNode node, TreeNode branch)
		{
			// The walk starts at the node's parent, so a node is not inside itself, and a null
			// node gives false. For example, collapsing A while A.B.C is selected returns true.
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
			// Forwards every check change to the view model and the host, whatever its Action.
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
				// The ViewModel setter copies this same flag to the check boxes whenever a model
				// is attached.
				_viewModel.MultipleQueriesEnabled = value;
				jsonTree.CheckBoxes = value;
			}
		}

		public System.Action<Exception> OnError;

		internal System.Action<TreeNode> OnAfterCheck;

		internal System.Action<TreeViewEventArgs> OnAfterSelect;

		public System.Action<string> OnSelectedQueryChanged;

		private TreeQueryEditorViewModel _viewModel;
		private readonly List<IDisposable> _disposables = new List<IDisposable>();
		private bool _dblClick;
		private bool _afterCollapse;
	}
}
