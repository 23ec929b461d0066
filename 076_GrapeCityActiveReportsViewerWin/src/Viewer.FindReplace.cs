/*
 * Builds the control tree with layout suspended. The outer split container holds the report-panes
 * split container in its second panel, and the toolstrip panel holds the main and touch
 * toolstrips. Resources are applied, then each layout resumes.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model.Interactivity;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    public partial class Viewer
    {
        private System.ComponentModel.IContainer components;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.TouchSplitContainer displayAreaSplitContainer;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.TouchSplitContainer _reportPanesContainer;
        private System.Windows.Forms.ToolStripPanel toolStripPanel1;
        private GrapeCity.ActiveReports.Viewer.Win.Views.MainToolstrip mainToolstrip;
        private GrapeCity.ActiveReports.Viewer.Win.Views.TouchModeToolstrip _touchModeToolstrip;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Viewer));
            this.displayAreaSplitContainer = new GrapeCity.ActiveReports.Viewer.Win.Controls.TouchSplitContainer();
            this._reportPanesContainer = new GrapeCity.ActiveReports.Viewer.Win.Controls.TouchSplitContainer();
            this.toolStripPanel1 = new System.Windows.Forms.ToolStripPanel();
            this.mainToolstrip = new GrapeCity.ActiveReports.Viewer.Win.Views.MainToolstrip();
            this._touchModeToolstrip = new GrapeCity.ActiveReports.Viewer.Win.Views.TouchModeToolstrip();
            ((System.ComponentModel.ISupportInitialize)(this.displayAreaSplitContainer)).BeginInit();
            this.displayAreaSplitContainer.Panel2.SuspendLayout();
            this.displayAreaSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._reportPanesContainer)).BeginInit();
            this._reportPanesContainer.SuspendLayout();
            this.toolStripPanel1.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.displayAreaSplitContainer, "displayAreaSplitContainer");
            this.displayAreaSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.displayAreaSplitContainer.Name = "displayAreaSplitContainer";
            // 
            // displayAreaSplitContainer.Panel2
            // 
            this.displayAreaSplitContainer.Panel2.Controls.Add(this._reportPanesContainer);
            // 
            // _reportPanesContainer
            // 
            resources.ApplyResources(this._reportPanesContainer, "_reportPanesContainer");
            this._reportPanesContainer.Name = "_reportPanesContainer";
            // 
            // toolStripPanel1
            // 
            this.toolStripPanel1.Controls.Add(this.mainToolstrip);
            this.toolStripPanel1.Controls.Add(this._touchModeToolstrip);
            resources.ApplyResources(this.toolStripPanel1, "toolStripPanel1");
            this.toolStripPanel1.Name = "toolStripPanel1";
            this.toolStripPanel1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.toolStripPanel1.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // mainToolstrip
            // 
            resources.ApplyResources(this.mainToolstrip, "mainToolstrip");
            this.mainToolstrip.Name = "mainToolstrip";
            // 
            // _touchModeToolstrip
            // 
            resources.ApplyResources(this._touchModeToolstrip, "_touchModeToolstrip");
            this._touchModeToolstrip.Name = "_touchModeToolstrip";
            // 
            // Viewer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.displayAreaSplitContainer);
            this.Controls.Add(this.toolStripPanel1);
            this.Name = "Viewer";
            this.displayAreaSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.displayAreaSplitContainer)).EndInit();
            this.displayAreaSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._reportPanesContainer)).EndInit();
            this._reportPanesContainer.ResumeLayout(false);
            this.toolStripPanel1.ResumeLayout(false);
            this.toolStripPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
