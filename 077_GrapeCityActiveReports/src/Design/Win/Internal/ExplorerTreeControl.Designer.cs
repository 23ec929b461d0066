using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ExplorerTreeControl
	{
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.TreeView treeView;
		protected System.Windows.Forms.ImageList imageList1;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.treeView = new System.Windows.Forms.TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			this.treeView.HideSelection = false;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.Size = new System.Drawing.Size(150, 150);
			this.treeView.TabIndex = 0;
			this.treeView.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.OnTreeViewNodeMouseDoubleClick);
			this.treeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.OnDrawTreeViewNode);
			this.treeView.KeyDown += new KeyEventHandler(this.OnTreeViewKeyDown);
			this.treeView.ItemDrag += new ItemDragEventHandler(this.OnTreeViewItemDrag);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// GenericExplorer
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.treeView);
			this.Name = "GenericExplorer";
			this.ResumeLayout(false);
		}
	}
}
