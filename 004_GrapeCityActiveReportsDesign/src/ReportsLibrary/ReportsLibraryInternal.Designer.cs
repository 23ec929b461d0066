using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
    partial class ReportsLibraryInternal
    {
        private IContainer components;
        internal TreeViewEx treeViewMain;
        private ContextMenuStrip contextMenuStripLibrary;
        private ToolStripMenuItem toolStripMenuItemAddFromFile;
        private ToolStripMenuItem clearToolStripMenuItem;
        private ToolStripMenuItem hideMenuItem;

        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(ReportsLibraryInternal));
            this.contextMenuStripLibrary = new ContextMenuStrip(this.components);
            this.toolStripMenuItemAddFromFile = new ToolStripMenuItem();
            this.clearToolStripMenuItem = new ToolStripMenuItem();
            this.hideMenuItem = new ToolStripMenuItem();
            this.treeViewMain = new TreeViewEx();
            this.contextMenuStripLibrary.SuspendLayout();
            this.SuspendLayout();
            //
            // contextMenuStripLibrary
            //
            this.contextMenuStripLibrary.Items.AddRange(new ToolStripItem[]
            {
                this.toolStripMenuItemAddFromFile,
                this.clearToolStripMenuItem,
                this.hideMenuItem
            });
            this.contextMenuStripLibrary.Name = "contextMenuStripLibrary";
            resources.ApplyResources(this.contextMenuStripLibrary, "contextMenuStripLibrary");
            this.contextMenuStripLibrary.Opening += new CancelEventHandler(this.contextMenuStripLibrary_Opening);
            //
            // toolStripMenuItemAddFromFile
            //
            this.toolStripMenuItemAddFromFile.Name = "toolStripMenuItemAddFromFile";
            resources.ApplyResources(this.toolStripMenuItemAddFromFile, "toolStripMenuItemAddFromFile");
            this.toolStripMenuItemAddFromFile.Text = CommonResources.AddReportIntoLibraryFromFile;
            this.toolStripMenuItemAddFromFile.Click += new System.EventHandler(this.toolStripMenuItemAddFromFile_Click);
            //
            // clearToolStripMenuItem
            //
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            resources.ApplyResources(this.clearToolStripMenuItem, "clearToolStripMenuItem");
            this.clearToolStripMenuItem.Text = CommonResources.ClearLibraryReports;
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.OnClearMenuItemClick);
            //
            // hideMenuItem
            //
            this.hideMenuItem.Name = "hideMenuItem";
            resources.ApplyResources(this.hideMenuItem, "hideMenuItem");
            this.hideMenuItem.Text = CommonResources.HideLibraryItem;
            this.hideMenuItem.Click += new System.EventHandler(this.hideMenuItem_Click);
            //
            // treeViewMain
            //
            resources.ApplyResources(this.treeViewMain, "treeViewMain");
            this.treeViewMain.HideSelection = false;
            this.treeViewMain.Name = "treeViewMain";
            this.treeViewMain.ItemDrag += new ItemDragEventHandler(this.treeViewMain_ItemDrag);
            this.treeViewMain.SelectedTextColor = Color.FromArgb(51, 102, 153);
            //
            // ReportsLibraryInternal
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.treeViewMain);
            this.Name = "ReportsLibraryInternal";
            this.contextMenuStripLibrary.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
