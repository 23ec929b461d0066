/*
 * Shows an XML data schema as a tree so the user can pick a node path, which the Query property
 * exposes as a slash-separated string. Root tables whose names have no '/' become top nodes.
 * String columns become leaves, and table-typed columns become branches filled from the foreign
 * key for their table and column. A double click selects a node and closes with OK, and MouseDown
 * records the click count so that double click does not also toggle expansion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	using Table = GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.Table;
	internal partial class XmlQueryDesignerForm : Form
	{
		private DataSchema _schema;
		/// <summary>
		/// Set on every mouse down in the tree; true when the press is part of a double click.
		/// </summary>
		private bool _dblClick;

		static XmlQueryDesignerForm()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		/// <summary>
		/// Initializes a new instance of the XmlQueryDesignerForm class.
		/// </summary>
		public XmlQueryDesignerForm(DataSchema schema)
		{
			this.InitializeComponent();

			this.Font = DefaultFontFactory.ApplicationDefaultFont;
			this.treeView.Font = DefaultFontFactory.GetApplicationDefaultFont(12f, System.Drawing.FontStyle.Regular);

			this.LocalizeComponent();

			this.treeView.HideSelection = false;
			this._schema = schema;
			var items = CreateTree(this._schema).ToArray();
			this.treeView.Nodes.AddRange(items);
			this.treeView.ExpandAll();
		}

		private void LocalizeComponent()
		{
			this.okButton.Text = CommonSmartPanel.OKButtonCaption;
			this.cancelButton.Text = CommonSmartPanel.CancelButtonCaption;
			this.groupBox2.Text = CommonSmartPanel.XmlQueryDesigner_DocumentTree;
			this.groupBox1.Text = CommonSmartPanel.XmlQueryDesigner_SelectedPath;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Query
		{
			get
			{
				var node = this.treeView.SelectedNode;
				if (node == null)
				{
					return "";
				}

				// FullPath joins node texts with the TreeView's default backslash separator, so
				// node c under b under a gives "a/b/c"; with no selection the result is an empty
				// string.
				return node.FullPath.Replace("\\", "/");
			}
			set
			{
				// value must not be null; a path that matches no node leaves the current selection
				// unchanged.
				var querySplit = value.Split('/');
				var selectedNode = SelectNode(this.treeView.Nodes, querySplit);
				if (selectedNode != null)
				{
					this.treeView.SelectedNode = selectedNode;
				}
			}
		}

		private static TreeNode SelectNode(TreeNodeCollection nodes, IEnumerable<string> querySplit, int index = 0)
		{
			// Candidates are the nodes at this level whose text contains the segment at index; one
			// whose full path equals the whole query is returned at once, and at the last segment
			// the others are skipped.
			var items = nodes.OfType<TreeNode>().Where(node => node.Text.Contains(querySplit.ElementAt(index)));
			if (items.Count() == 0)
			{
				return null;
			}

			foreach (var item in items)
			{
				if (item.FullPath.Replace("\\", "/") == string.Join("/", querySplit))
				{
					return item;
				}

				if (querySplit.Count() - 1 == index)
				{
					continue;
				}

				TreeNode treeNode = null;
				// A node whose text starts with the segment plus "/" spans several segments, so
				// the search stays at this level for the next segment instead of descending.
				if (item.Text.StartsWith(querySplit.ElementAt(index) + "/"))
				{
					treeNode = SelectNode(nodes, querySplit, index + 1);
				}
				else
				{
					treeNode = SelectNode(item.Nodes, querySplit, index + 1);
				}
				if (treeNode != null)
				{
					return treeNode;
				}
			}
			return null;
		}

		private static IEnumerable<TreeNode> CreateTree(DataSchema dataSchema)
		{
			var rootTables = dataSchema.Tables.Where(table => !table.Name.Name.Contains('/'));

			// Two foreign keys with the same source table and first source column make
			// ToDictionary throw.
			var dictionary = dataSchema.ForeignKeys.ToDictionary(
				key => new KeyValuePair<string, string>(key.Source.Name.Name, key.SourceColumns.First().Name),
				key => key);

			List<TreeNode> treeNodes = new List<TreeNode>();
			foreach (var root in rootTables)
			{
				var treeNode = new TreeNode(root.Name.Name);
				treeNode.Nodes.AddRange(CreateTree(root, dictionary).ToArray());
				treeNodes.Add(treeNode);
			}

			return treeNodes;
		}

		private static IEnumerable<TreeNode> CreateTree(
			Table table,
			Dictionary<KeyValuePair<string, string>,
			ForeignKey> keys)
		{
			List<TreeNode> nodes = new List<TreeNode>();
			foreach (var column in table.Columns)
			{
				if (column.DataType == typeof(string) && column.Name.EndsWith("text()"))
				{
					// not include as node.
					continue;
				}

				if (column.DataType == typeof(string))
				{
					if (column.Name.Contains(":"))
					{
						// ignore nodes with namespace
						continue;
					}
					nodes.Add(new TreeNode(column.Name));
				}
				else if (column.DataType == typeof(Table))
				{
					var node = new TreeNode(column.Name);
					// A Table column needs a foreign key for its table and column name, or the
					// lookup throws; the recursion follows that key's destination table.
					var child = CreateTree(keys[new KeyValuePair<string, string>(table.Name.Name, column.Name)].Destination, keys).ToArray();
					node.Nodes.AddRange(child);
					nodes.Add(node);
				}
			}

			return nodes;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			this.lblSelectedValuePath.Text = this.Query;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void treeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node != null)
			{
				this.treeView.SelectedNode = e.Node;
			}

			this.DialogResult = DialogResult.OK;
		}

		private void treeView_MouseDown(object sender, MouseEventArgs e)
		{
			this._dblClick = e.Clicks > 1;
		}

		/// <summary>
		/// While _dblClick is set, user-driven collapses, and expands below, are cancelled so that
		/// a double click only selects the node.
		/// </summary>
		private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			if (this._dblClick)
			{
				if (e.Action == TreeViewAction.Collapse)
				{
					e.Cancel = true;
				}
			}
		}

		private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (this._dblClick)
			{
				if (e.Action == TreeViewAction.Expand)
				{
					e.Cancel = true;
				}
			}
		}
	}
}
