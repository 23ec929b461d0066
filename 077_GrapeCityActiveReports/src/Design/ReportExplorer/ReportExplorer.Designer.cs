namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	partial class ReportExplorer
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.ToolStrip toolbarToolStrip;
		private System.Windows.Forms.ToolStripDropDownButton tsddbAdd;
		private System.Windows.Forms.ToolStripMenuItem addDataSourceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addDataSetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addParameterToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addSlicerToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addEmbeddedImageToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton tsbEdit;
		private System.Windows.Forms.ToolStripButton tsbDelete;
		private System.Windows.Forms.ToolStripButton tsbAddDataDisplayRegion;
		private System.Windows.Forms.ToolStripButton tsbShareDataSource;
		private System.Windows.Forms.ToolStripButton tsbEditSharedDataSource;
		private System.Windows.Forms.ToolStripMenuItem addEmbeddedStylesheetToolStripMenuItem;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportExplorer));
			this.explorer = new GrapeCity.ActiveReports.Design.Win.Internal.ExplorerTreeControl();
			this.toolbarToolStrip = new System.Windows.Forms.ToolStrip();
			this.tsddbAdd = new System.Windows.Forms.ToolStripDropDownButton();
			this.addDataSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addDataSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addParameterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addSlicerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addEmbeddedImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addEmbeddedStylesheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbAddDataDisplayRegion = new System.Windows.Forms.ToolStripButton();
			this.tsbEdit = new System.Windows.Forms.ToolStripButton();
			this.tsbDelete = new System.Windows.Forms.ToolStripButton();
			this.tsbShareDataSource = new System.Windows.Forms.ToolStripButton();
			this.tsbEditSharedDataSource = new System.Windows.Forms.ToolStripButton();
			this.toolbarToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// genericExplorer1
			// 
			resources.ApplyResources(this.explorer, "genericExplorer1");
			this.explorer.Name = "genericExplorer1";
			this.explorer.RightToLeft = this.RightToLeft;
			this.explorer.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.explorer.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			// 
			// toolbarToolStrip
			// 
			this.toolbarToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsddbAdd,
            this.tsbEdit,
            this.tsbDelete,
            this.tsbAddDataDisplayRegion,
            this.tsbShareDataSource,
            this.tsbEditSharedDataSource});
			resources.ApplyResources(this.toolbarToolStrip, "toolbarToolStrip");
			this.toolbarToolStrip.Name = "toolbarToolStrip";
			this.toolbarToolStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolbarToolStrip_ItemClicked);
			// 
			// tsddbAdd
			// 
			this.tsddbAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsddbAdd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addDataSourceToolStripMenuItem,
            this.addDataSetToolStripMenuItem,
            this.addParameterToolStripMenuItem,
            this.addSlicerToolStripMenuItem,
			this.addEmbeddedImageToolStripMenuItem,
			this.addEmbeddedStylesheetToolStripMenuItem});
			resources.ApplyResources(this.tsddbAdd, "tsddbAdd");
			this.tsddbAdd.Name = "tsddbAdd";
			// 
			// addDataSourceToolStripMenuItem
			// 
			this.addDataSourceToolStripMenuItem.Name = "addDataSourceToolStripMenuItem";
			resources.ApplyResources(this.addDataSourceToolStripMenuItem, "addDataSourceToolStripMenuItem");
			// 
			// addDataSetToolStripMenuItem
			// 
			this.addDataSetToolStripMenuItem.Name = "addDataSetToolStripMenuItem";
			resources.ApplyResources(this.addDataSetToolStripMenuItem, "addDataSetToolStripMenuItem");
			// 
			// addParameterToolStripMenuItem
			// 
			this.addParameterToolStripMenuItem.Name = "addParameterToolStripMenuItem";
			resources.ApplyResources(this.addParameterToolStripMenuItem, "addParameterToolStripMenuItem");
			// 
			// addSlicerToolStripMenuItem
			// 
			this.addSlicerToolStripMenuItem.Name = "addSlicerToolStripMenuItem";
			resources.ApplyResources(this.addSlicerToolStripMenuItem, "addSlicerToolStripMenuItem");
			// 
			// addEmbeddedImageToolStripMenuItem
			// 
			this.addEmbeddedImageToolStripMenuItem.Name = "addEmbeddedImageToolStripMenuItem";
			resources.ApplyResources(this.addEmbeddedImageToolStripMenuItem, "addEmbeddedImageToolStripMenuItem");
			// 
			// addEmbeddedStylesheetToolStripMenuItem
			// 
			this.addEmbeddedStylesheetToolStripMenuItem.Name = "addEmbeddedStylesheetToolStripMenuItem";
			resources.ApplyResources(this.addEmbeddedStylesheetToolStripMenuItem, "addEmbeddedStylesheetToolStripMenuItem");
			// 
			// tsbEdit
			// 
			this.tsbEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbEdit, "tsbEdit");
			this.tsbEdit.Name = "tsbEdit";
			// 
			// tsbDelete
			// 
			this.tsbDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbDelete, "tsbDelete");
			this.tsbDelete.Name = "tsbDelete";
			// 
			// tsbAddDataDisplayRegion
			// 
			this.tsbAddDataDisplayRegion.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbAddDataDisplayRegion, "tsbAddDataDisplayRegion");
			this.tsbAddDataDisplayRegion.Name = "tsbAddDataDisplayRegion";
			// 
			// tsbShareDataSource
			// 
			this.tsbShareDataSource.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbShareDataSource, "tsbShareDataSource");
			this.tsbShareDataSource.Name = "tsbShareDataSource";
			// 
			// tsbEditSharedDataSource
			// 
			this.tsbEditSharedDataSource.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbEditSharedDataSource, "tsbEditSharedDataSource");
			this.tsbEditSharedDataSource.Name = "tsbEditSharedDataSource";
			// 
			// ReportExplorer
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.explorer);
			this.Controls.Add(this.toolbarToolStrip);
			this.Name = "ReportExplorer";
			this.toolbarToolStrip.ResumeLayout(false);
			this.toolbarToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
