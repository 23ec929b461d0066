/*
 * Dialog that shows an XML data schema as a tree and lets the user pick a node, exposed as a
 * '/'-separated path in Query. Root nodes come from tables whose names have no '/'. A Table-typed
 * column becomes a node whose children are the columns of the foreign key's destination table,
 * built recursively. The Query setter splits a path and walks the tree with SelectNode. A
 * double-click selects the node, sets the OK result, and is flagged on mouse-down so the expand or
 * collapse it would trigger is cancelled.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal partial class XmlQueryDesignerForm : Form
	{
		static XmlQueryDesignerForm()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		public XmlQueryDesignerForm(DataSchema schema)
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			treeView.Font = DefaultFontFactory.GetApplicationDefaultFont(12, FontStyle.Regular);
			LocalizeComponent();
			treeView.HideSelection = false;
			_schema = schema;
			var nodes = CreateTree(_schema).ToArray();
			treeView.Nodes.AddRange(nodes);
			treeView.ExpandAll();
		}

		void LocalizeComponent()
		{
			okButton.Text = CommonSmartPanel.OKButtonCaption;
			cancelButton.Text = CommonSmartPanel.CancelButtonCaption;
			groupBox2.Text = CommonSmartPanel.XmlQueryDesigner_DocumentTree;
			groupBox1.Text = CommonSmartPanel.XmlQueryDesigner_SelectedPath;
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public string Query
		{
			get
			{
				var node = treeView.SelectedNode;
				if (node == null)
					return "";
				// FullPath's backslashes become '/', so a path of Root, Item, Name reads
				// "Root/Item/Name".
				return node.FullPath.Replace(@"\", @"/");
			}
			set
			{
				var query = value.Split('/');
				var node = SelectNode(treeView.Nodes, query);
				if (node != null)
					treeView.SelectedNode = node;
			}
		}

		private static TreeNode SelectNode(TreeNodeCollection nodes, IEnumerable<string> querySplit, int index = 0)
		{
			// Contains is a loose match, so "Item" also picks "ItemList"; the exact full-path test
			// below decides which candidate wins.
			var newNodes = nodes.OfType<TreeNode>().Where(node => node.Text.Contains(querySplit.ElementAt(index))).ToArray();
			if (newNodes.Count() == 0)
				return null;
			foreach (var newNode in newNodes)
			{
				if (newNode.FullPath.Replace(@"\", @"/") == string.Join("/", querySplit))
					return newNode;
				// The last segment was reached without an exact full-path match, so the next
				// sibling is tried.
				if (querySplit.Count() - 1 == index)
					continue;
				TreeNode node = null;
				// A node whose text starts with the segment plus "/" spans more than one segment,
				// so the next segment is sought among the same siblings instead of among its
				// children.
				if (newNode.Text.StartsWith(querySplit.ElementAt(index) + "/"))
				{
					node = SelectNode(nodes, querySplit, index + 1);
				}
				else
				{
					node = SelectNode(newNode.Nodes, querySplit, index + 1);
				}
				if (node != null)
					return node;
			}
			return null;
		}

		private static IEnumerable<TreeNode> CreateTree(DataSchema schema)
		{
			// Tables whose name contains '/' do not become root nodes.
			var tables = schema.Tables.Where(g => !g.Name.Name.Contains('/'));
			// Keyed by source table name and first source column name; two foreign keys with the
			// same pair make ToDictionary throw.
			var foreignKeys = schema.ForeignKeys.ToDictionary(h => new KeyValuePair<string, string>(h.Source.Name.Name, h.SourceColumns.First().Name));
			List<TreeNode> nodes = new List<TreeNode>();
			foreach (var table in tables)
			{
				var node = new TreeNode(table.Name.Name);
				node.Nodes.AddRange(CreateTree(table, foreignKeys).ToArray());
				nodes.Add(node);
			}
			return nodes;
		}

		private static IEnumerable<TreeNode> CreateTree(Table source, Dictionary<KeyValuePair<string, string>, ForeignKey> foreignKeys)
		{
			List<TreeNode> nodes = new List<TreeNode>();
			foreach (var column in source.Columns)
			{
				// String columns ending in "text()" or containing ':' get no node.
				if (column.DataType == typeof(string) && column.Name.EndsWith(@"text()")) continue;
				if (column.DataType == typeof(string))
				{
					if (column.Name.Contains(":")) continue;
					nodes.Add(new TreeNode(column.Name));
				}
				else if (column.DataType == typeof(Table))
				{
					var node = new TreeNode(column.Name);

					// Each Table-typed column needs a foreign key entry for the pair of this
					// table's name and the column name; a missing pair throws
					// KeyNotFoundException.
					var newNodes = CreateTree(foreignKeys[new KeyValuePair<string, string>(source.Name.Name, column.Name)].Destination, foreignKeys).ToArray();
					node.Nodes.AddRange(newNodes);
					nodes.Add(node);
				}
			}
			return nodes;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			lblSelectedValuePath.Text = Query;
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void treeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node != null)
				treeView.SelectedNode = e.Node;
			// Setting DialogResult closes a modal dialog with OK after the double-clicked node is
			// selected.
			DialogResult = DialogResult.OK;
		}

		private void treeView_MouseDown(object sender, MouseEventArgs e)
		{
			// Set on every mouse-down, so it is true only from the second click of a double-click
			// on.
			_dblClick = e.Clicks > 1;
		}

		private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			if (_dblClick)
			{
				// Only expand and collapse actions are cancelled while the double-click flag is
				// set, so the tree keeps its shape when a node is chosen.
				if (e.Action == TreeViewAction.Collapse)
					e.Cancel = true;
			}
		}

		private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (_dblClick)
			{
				if (e.Action == TreeViewAction.Expand)
					e.Cancel = true;
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The designer container, when created, owns the form's components and is disposed
				// with it.
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
