/*
 * Lets the user pick an XML path from a tree built out of a data schema. Top-level tables become
 * root nodes. String columns become leaves, and table-typed columns become branches whose children
 * come from the table their foreign key points to. The Query property turns the selected node into
 * a slash-separated path and, when set, walks the tree by that path to restore a selection. A
 * double-click picks the node and closes the dialog with OK, and a flag recorded on mouse press
 * keeps that double-click from expanding or collapsing the node.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal class XmlQueryDesignerForm : Form
	{
		private DataSchema _schema;

		public XmlQueryDesignerForm(DataSchema schema)
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			treeView.Font = DefaultFontFactory.GetApplicationDefaultFont(12f, FontStyle.Regular);
			_schema = schema;
			TreeNode[] nodes = CreateTree(_schema).ToArray();
			treeView.Nodes.AddRange(nodes);
			treeView.ExpandAll();
		}

		public string Query
		{
			get
			{
				TreeNode selectedNode = treeView.SelectedNode;
				if (selectedNode == null)
				{
					return "";
				}
				// The path is joined with the tree's separator, and Replace turns a backslash into
				// a slash, so nodes catalog, book and title give "catalog/book/title".
				return selectedNode.FullPath.Replace("\\", "/");
			}
			set
			{
				string[] nameTokens = value.Split(new char[] { '/' });
				TreeNode treeNode = SelectNode(treeView.Nodes, nameTokens);
				if (treeNode != null)
				{
					treeView.SelectedNode = treeNode;
				}
			}
		}

		private static TreeNode SelectNode(
			TreeNodeCollection currentNodes,
			IEnumerable<string> nameTokens)
		{
			// Walks one level per token, matching exact, case-sensitive text. On the first miss it
			// stops and returns the deepest match so far, so "a/b/x" selects b. A miss on the
			// first token returns null, and the setter leaves the selection alone.
			TreeNode lastMatchingNode = null;
			foreach (string curText in nameTokens)
			{
				TreeNode node = currentNodes.OfType<TreeNode>().FirstOrDefault(child => child.Text == curText);
				if (node == null)
				{
					break;
				}
				lastMatchingNode = node;
				currentNodes = node.Nodes;
			}
			return lastMatchingNode;
		}

		private static IEnumerable<TreeNode> CreateTree(DataSchema schema)
		{
			// Tables with '/' in the name are left out of the roots. Foreign keys are keyed by
			// source table name plus first source column name, and two keys that share that pair
			// make ToDictionary throw.
			IEnumerable<Table> tables = schema.Tables.Where(candidate => !candidate.Name.Name.Contains('/'));
			Dictionary<KeyValuePair<string, string>, ForeignKey> relations = schema.ForeignKeys.ToDictionary(foreignKey => new KeyValuePair<string, string>(foreignKey.Source.Name.Name, foreignKey.SourceColumns.First().Name));
			List<TreeNode> result = new List<TreeNode>();
			foreach (Table table in tables)
			{
				TreeNode treeNode = new TreeNode(table.Name.Name);
				treeNode.Nodes.AddRange(CreateTree(table, relations).ToArray());
				result.Add(treeNode);
			}
			return result;
		}

		private static IEnumerable<TreeNode> CreateTree(
			Table table,
			Dictionary<KeyValuePair<string, string>, ForeignKey> relations)
		{
			List<TreeNode> nodes = new List<TreeNode>();
			foreach (Column column in table.Columns)
			{
				// Text-node columns and string columns whose name contains a colon get no node.
				// Columns that are neither string nor table are skipped as well.
				if (column.DataType == typeof(string) && column.Name.EndsWith("text()"))
				{
					continue;
				}
				if (column.DataType == typeof(string))
				{
					if (!column.Name.Contains(":"))
					{
						nodes.Add(new TreeNode(column.Name));
					}
				}
				else if (column.DataType == typeof(Table))
				{
					TreeNode treeNode = new TreeNode(column.Name);
					// A table-typed column must have a foreign key for its table and column name;
					// otherwise the dictionary lookup throws KeyNotFoundException.
					TreeNode[] subNodes = CreateTree(relations[new KeyValuePair<string, string>(table.Name.Name, column.Name)].Destination, relations).ToArray();
					treeNode.Nodes.AddRange(subNodes);
					nodes.Add(treeNode);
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
			{
				treeView.SelectedNode = e.Node;
			}
			// Setting DialogResult on a modal form closes it, leaving the double-clicked node
			// selected for Query.
			DialogResult = DialogResult.OK;
		}

		private void treeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_dblClick = e.Clicks > 1;
		}

		/// <summary>
		/// Set on each mouse press in the tree; true only for the second press of a double-click.
		/// </summary>
		private bool _dblClick;
		private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			// Cancels only user collapses made during a double-click, so picking a node with a
			// double-click does not also fold it.
			if (_dblClick && e.Action == TreeViewAction.Collapse)
			{
				e.Cancel = true;
			}
		}

		private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (_dblClick && e.Action == TreeViewAction.Expand)
			{
				e.Cancel = true;
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing) { if (components != null) { components.Dispose(); } }
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XmlQueryDesignerForm));
			tableLayoutPanel1 = new TableLayoutPanel();
			groupBox1 = new GroupBox();
			lblSelectedValuePath = new Label();
			groupBox2 = new GroupBox();
			treeView = new TreeView();
			panel1 = new Panel();
			okButton = new Button();
			cancelButton = new Button();
			tableLayoutPanel1.SuspendLayout();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			panel1.SuspendLayout();
			SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
			tableLayoutPanel1.Controls.Add(groupBox1, 0, 1);
			tableLayoutPanel1.Controls.Add(groupBox2, 0, 0);
			tableLayoutPanel1.Controls.Add(panel1, 0, 2);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(lblSelectedValuePath);
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// lblSelectedValuePath
			// 
			lblSelectedValuePath.AutoEllipsis = true;
			lblSelectedValuePath.BackColor = Color.Transparent;
			resources.ApplyResources(lblSelectedValuePath, "lblSelectedValuePath");
			lblSelectedValuePath.ForeColor = Color.Black;
			lblSelectedValuePath.Name = "lblSelectedValuePath";
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(treeView);
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// 
			// treeView
			// 
			resources.ApplyResources(treeView, "treeView");
			treeView.Name = "treeView";
			treeView.BeforeCollapse += new TreeViewCancelEventHandler(treeView_BeforeCollapse);
			treeView.BeforeExpand += new TreeViewCancelEventHandler(treeView_BeforeExpand);
			treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);
			treeView.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(treeView_NodeMouseDoubleClick);
			treeView.MouseDown += new MouseEventHandler(treeView_MouseDown);
			// 
			// panel1
			// 
			panel1.Controls.Add(okButton);
			panel1.Controls.Add(cancelButton);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.DialogResult = DialogResult.OK;
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new System.EventHandler(okButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new System.EventHandler(cancelButton_Click);
			// 
			// XmlQueryDesignerForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			Controls.Add(tableLayoutPanel1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "XmlQueryDesignerForm";
			tableLayoutPanel1.ResumeLayout(false);
			groupBox1.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}
		#region DesignGenerated Code
		private global::System.ComponentModel.IContainer components;
		private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private global::System.Windows.Forms.GroupBox groupBox1;
		private global::System.Windows.Forms.Label lblSelectedValuePath;
		private global::System.Windows.Forms.GroupBox groupBox2;
		private global::System.Windows.Forms.TreeView treeView;
		private global::System.Windows.Forms.Panel panel1;
		private global::System.Windows.Forms.Button cancelButton;
		private global::System.Windows.Forms.Button okButton;
		#endregion
	}
}
