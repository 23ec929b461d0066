using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews
{
    partial class PreviewNavigationToolStrip
    {
        private System.ComponentModel.IContainer components = null;
        private ToolStripButton tsbFirstPage;
        private ToolStripButton tsbPrevPage;
        private ToolStripTextBox tstbCurrent;
        private ToolStripButton tsbNextPage;
        private ToolStripButton tsbLastPage;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewNavigationToolStrip));
            this.tsbFirstPage = new ToolStripButton();
            this.tsbPrevPage = new ToolStripButton();
            this.tstbCurrent = new ToolStripTextBox();
            this.tsbNextPage = new ToolStripButton();
            this.tsbLastPage = new ToolStripButton();
            this.SuspendLayout();

            this.tsbFirstPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbFirstPage, "tsbFirstPage");
            this.tsbFirstPage.Name = "tsbFirstPage";

            this.tsbPrevPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbPrevPage, "tsbPrevPage");
            this.tsbPrevPage.Name = "tsbPrevPage";

            resources.ApplyResources(this.tstbCurrent, "tstbCurrent");
            this.tstbCurrent.Name = "tstbCurrent";

            this.tsbNextPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbNextPage, "tsbNextPage");
            this.tsbNextPage.Name = "tsbNextPage";

            this.tsbLastPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbLastPage, "tsbLastPage");
            this.tsbLastPage.Name = "tsbLastPage";

            this.Items.AddRange(new ToolStripItem[] { tsbFirstPage, tsbPrevPage, tstbCurrent, tsbNextPage, tsbLastPage });
            this.ResumeLayout(false);
        }
    }
}
