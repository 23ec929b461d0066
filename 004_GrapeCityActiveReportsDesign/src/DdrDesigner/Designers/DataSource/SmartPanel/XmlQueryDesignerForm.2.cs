/*
 * Shows an XML data schema as a tree of tables, string columns and nested tables reached through
 * foreign keys, and lets the user pick a node whose slash-separated path becomes the query. The
 * constructor builds the tree from the schema and expands it all. The Query getter turns the
 * selected node's tree path into slash form, and the setter walks a slash path down the tree to
 * select the deepest match. A mouse-down flag records double clicks so the expand and collapse
 * handlers cancel toggling; a double click instead selects the node and sets the dialog result to
 * OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Viewer.Win;
using WinDrawing = System.Drawing;
using WinForms = System.Windows.Forms;
using ComponentModel = System.ComponentModel;
using Xml = System.Xml;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal partial class XmlQueryDesignerForm : WinForms.Form
	{
		public XmlQueryDesignerForm(DataSchema schema)
		{
			InitializeComponent();

			Font = DefaultFontFactory.ApplicationDefaultFont;
			treeView.Font = DefaultFontFactory.GetApplicationDefaultFont(12.0f, WinDrawing.FontStyle.Regular);

			_schema = schema;
			var nodes = CreateTree(_schema).ToArray();
			treeView.Nodes.AddRange(nodes);
			treeView.ExpandAll();
		}

		public string Query {
			get {
				var lastNode = treeView.SelectedNode;
				// FullPath joins node texts with the tree's separator, and each backslash becomes
				// '/', so with the default separator a node Item under Orders gives Orders/Item.
				return lastNode == null ? "" : lastNode.FullPath.Replace("\\", "/");
			}
			set {
				string[] path = value.Split('/');
				var node = SelectNode(treeView.Nodes, path);
				if (node != null) {
					treeView.SelectedNode = node;
				}
			}
		}

		/// <summary>
		/// Matches each segment against the first child with equal text and stops at the first
		/// miss, returning the deepest match or null: "Orders/Missing" gives Orders.
		/// </summary>
		private static WinForms.TreeNode SelectNode(WinForms.TreeNodeCollection collection, IEnumerable<string> path)
		{
			WinForms.TreeNode node = null;
			foreach (var curText in path) {
				var curNode = collection.OfType<WinForms.TreeNode>().FirstOrDefault(e => e.Text == curText);
				if (curNode == null) {
					break;
				}
				node = curNode;
				collection = curNode.Nodes;
			}
			return node;
		}

		private static IEnumerable<WinForms.TreeNode> CreateTree(DataSchema schema)
		{
			// ToDictionary throws if two foreign keys share a source table and first source
			// column.
			var tables = schema.Tables.Where(g => !g.Name.Name.Contains('/'));
			var foreignKeys = schema.ForeignKeys.ToDictionary(g => new KeyValuePair<string, string>(g.Source.Name.Name, g.SourceColumns.First().Name), g => g);
			var nodes = new List<WinForms.TreeNode>();
			foreach (var table in tables) {
				var nd = new WinForms.TreeNode(table.Name.Name);
				nd.Nodes.AddRange(CreateTree(table, foreignKeys).ToArray());
				nodes.Add(nd);
			}
			return nodes;
		}

		private static IEnumerable<WinForms.TreeNode> CreateTree(Table table, Dictionary<KeyValuePair<string, string>, ForeignKey> fks)
		{
			var nodes = new List<WinForms.TreeNode>();
			foreach (var column in table.Columns) {
				// Nested table columns follow the foreign key found by table and column name, and
				// a missing key throws; data types other than string and Table add no node.
				if (column.DataType == typeof(string) && column.Name.EndsWith("text()")) continue;

				if (column.DataType == typeof(string)) {
					if (!column.Name.Contains(":")) {
						nodes.Add(new WinForms.TreeNode(column.Name));
					}
				}
				else if (column.DataType == typeof(Table)) {
					var nd = new WinForms.TreeNode(column.Name);
					var nd2 = CreateTree(fks[new KeyValuePair<string, string>(table.Name.Name, column.Name)].Destination, fks).ToArray();
					nd.Nodes.AddRange(nd2);
					nodes.Add(nd);
				}
			}
			return nodes;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void treeView_AfterSelect(object sender, WinForms.TreeViewEventArgs e)
		{
			lblSelectedValuePath.Text = Query;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void treeView_NodeMouseDoubleClick(object sender, WinForms.TreeNodeMouseClickEventArgs e)
		{
			if (e.Node != null) {
				treeView.SelectedNode = e.Node;
			}
			DialogResult = WinForms.DialogResult.OK;
		}

		private void treeView_MouseDown(object sender, WinForms.MouseEventArgs e)
		{
			_dblClick = e.Clicks > 1;
		}

		private void treeView_BeforeCollapse(object sender, WinForms.TreeViewCancelEventArgs e)
		{
			if (_dblClick) {
				if (e.Action == WinForms.TreeViewAction.Collapse) {
					e.Cancel = true;
				}
			}
		}

		private void treeView_BeforeExpand(object sender, WinForms.TreeViewCancelEventArgs e)
		{
			if (_dblClick) {
				if (e.Action == WinForms.TreeViewAction.Expand) {
					e.Cancel = true;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
