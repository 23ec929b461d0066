namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    partial class SidebarView
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip menuButtons;
        private System.Windows.Forms.Panel ContentPanel;
        private System.Windows.Forms.ToolStripButton btnThumbnails;
        private System.Windows.Forms.ToolStripButton btnSearch;
        private System.Windows.Forms.ToolStripButton btnToc;
        private System.Windows.Forms.ToolStripButton btnParameters;
        private System.Windows.Forms.ToolStripSeparator thumbTocSeparator;
        private System.Windows.Forms.ToolStripSeparator tocSearhSeparator;
        private System.Windows.Forms.ToolStripSeparator searchParametersSeparator;
        private System.Windows.Forms.Panel captionPanel;
        private System.Windows.Forms.Label captionLabel;
        private System.Windows.Forms.Panel flatToolsPanel;
        private System.Windows.Forms.Panel flatButtonsPanel;
        private Controls.HoverButton btnThumbnailsFlat;
        private Controls.HoverButton btnParametersFlat;
        private Controls.HoverButton btnSearchFlat;
        private Controls.HoverButton btnTocFlat;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStrip zoomMenu;
        private System.Windows.Forms.ToolStripButton zoomIn;
        private System.Windows.Forms.ToolStripButton zoomOut;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SidebarView));
            this.menuButtons = new System.Windows.Forms.ToolStrip();
            this.btnThumbnails = new System.Windows.Forms.ToolStripButton();
            this.thumbTocSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.btnToc = new System.Windows.Forms.ToolStripButton();
            this.tocSearhSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.btnSearch = new System.Windows.Forms.ToolStripButton();
            this.searchParametersSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.btnParameters = new System.Windows.Forms.ToolStripButton();
            this.ContentPanel = new System.Windows.Forms.Panel();
            this.captionPanel = new System.Windows.Forms.Panel();
            this.zoomMenu = new System.Windows.Forms.ToolStrip();
            this.zoomIn = new System.Windows.Forms.ToolStripButton();
            this.zoomOut = new System.Windows.Forms.ToolStripButton();
            this.captionLabel = new System.Windows.Forms.Label();
            this.flatToolsPanel = new System.Windows.Forms.Panel();
            this.flatButtonsPanel = new System.Windows.Forms.Panel();
            this.btnParametersFlat = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.btnSearchFlat = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.btnTocFlat = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.btnThumbnailsFlat = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.menuButtons.SuspendLayout();
            this.captionPanel.SuspendLayout();
            this.zoomMenu.SuspendLayout();
            this.flatToolsPanel.SuspendLayout();
            this.flatButtonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuButtons
            // 
            resources.ApplyResources(this.menuButtons, "menuButtons");
            this.menuButtons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.menuButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnThumbnails,
            this.thumbTocSeparator,
            this.btnToc,
            this.tocSearhSeparator,
            this.btnSearch,
            this.searchParametersSeparator,
            this.btnParameters});
            this.menuButtons.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.menuButtons.Name = "menuButtons";
            // 
            // btnThumbnails
            // 
            resources.ApplyResources(this.btnThumbnails, "btnThumbnails");
            this.btnThumbnails.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnThumbnails.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.ThumbnailsPanel;
            this.btnThumbnails.Name = "btnThumbnails";
            // 
            // thumbTocSeparator
            // 
            this.thumbTocSeparator.Name = "thumbTocSeparator";
            resources.ApplyResources(this.thumbTocSeparator, "thumbTocSeparator");
            // 
            // btnToc
            // 
            resources.ApplyResources(this.btnToc, "btnToc");
            this.btnToc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnToc.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.Bookmarpanel;
            this.btnToc.Name = "btnToc";
            // 
            // tocSearhSeparator
            // 
            this.tocSearhSeparator.Name = "tocSearhSeparator";
            resources.ApplyResources(this.tocSearhSeparator, "tocSearhSeparator");
            // 
            // btnSearch
            // 
            resources.ApplyResources(this.btnSearch, "btnSearch");
            this.btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSearch.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.FindResultsPanel;
            this.btnSearch.Name = "btnSearch";
            // 
            // searchParametersSeparator
            // 
            this.searchParametersSeparator.Name = "searchParametersSeparator";
            resources.ApplyResources(this.searchParametersSeparator, "searchParametersSeparator");
            // 
            // btnParameters
            // 
            resources.ApplyResources(this.btnParameters, "btnParameters");
            this.btnParameters.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnParameters.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.ParameterPanel;
            this.btnParameters.Name = "btnParameters";
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            this.ContentPanel.Name = "ContentPanel";
            // 
            // captionPanel
            // 
            this.captionPanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.captionPanel.Controls.Add(this.zoomMenu);
            this.captionPanel.Controls.Add(this.captionLabel);
            resources.ApplyResources(this.captionPanel, "captionPanel");
            this.captionPanel.Name = "captionPanel";
            // 
            // zoomMenu
            // 
            this.zoomMenu.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.zoomMenu.CanOverflow = false;
            this.zoomMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.zoomMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zoomOut,
            this.zoomIn});
            resources.ApplyResources(this.zoomMenu, "zoomMenu");
            this.zoomMenu.Name = "zoomMenu";
            // 
            // zoomIn
            // 
            this.zoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.zoomIn, "zoomIn");
            this.zoomIn.Name = "zoomIn";
            // 
            // zoomOut
            // 
            this.zoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.zoomOut, "zoomOut");
            this.zoomOut.Name = "zoomOut";
            // 
            // captionLabel
            // 
            this.captionLabel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            resources.ApplyResources(this.captionLabel, "captionLabel");
            this.captionLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.captionLabel.Name = "captionLabel";
            // 
            // flatToolsPanel
            // 
            this.flatToolsPanel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.flatToolsPanel.Controls.Add(this.flatButtonsPanel);
            resources.ApplyResources(this.flatToolsPanel, "flatToolsPanel");
            this.flatToolsPanel.Name = "flatToolsPanel";
            // 
            // flatButtonsPanel
            // 
            resources.ApplyResources(this.flatButtonsPanel, "flatButtonsPanel");
            this.flatButtonsPanel.Controls.Add(this.btnParametersFlat);
            this.flatButtonsPanel.Controls.Add(this.btnSearchFlat);
            this.flatButtonsPanel.Controls.Add(this.btnTocFlat);
            this.flatButtonsPanel.Controls.Add(this.btnThumbnailsFlat);
            this.flatButtonsPanel.Name = "flatButtonsPanel";
            // 
            // btnParametersFlat
            // 
            resources.ApplyResources(this.btnParametersFlat, "btnParametersFlat");
            this.btnParametersFlat.Active = false;
            this.btnParametersFlat.blockClick = true;
            this.btnParametersFlat.ActiveColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.btnParametersFlat.ActiveFontColor = System.Drawing.Color.Empty;
            this.btnParametersFlat.FlatAppearance.BorderSize = 0;
            this.btnParametersFlat.HoverColor = System.Drawing.Color.Empty;
            this.btnParametersFlat.HoverFontColor = System.Drawing.Color.Empty;
            this.btnParametersFlat.IsTextShown = false;
            this.btnParametersFlat.Name = "btnParametersFlat";
            this.btnParametersFlat.NonActiveColor = System.Drawing.Color.Empty;
            this.btnParametersFlat.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip1.SetToolTip(this.btnParametersFlat, resources.GetString("btnParametersFlat.ToolTip"));
            this.btnParametersFlat.UseVisualStyleBackColor = true;
            this.btnParametersFlat.Click += new System.EventHandler(this.FlatSidebarButtonClick);
            // 
            // btnSearchFlat
            // 
            resources.ApplyResources(this.btnSearchFlat, "btnSearchFlat");
            this.btnSearchFlat.Active = false;
            this.btnSearchFlat.blockClick = true;
            this.btnSearchFlat.ActiveColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.btnSearchFlat.ActiveFontColor = System.Drawing.Color.Empty;
            this.btnSearchFlat.FlatAppearance.BorderSize = 0;
            this.btnSearchFlat.HoverColor = System.Drawing.Color.Empty;
            this.btnSearchFlat.HoverFontColor = System.Drawing.Color.Empty;
            this.btnSearchFlat.IsTextShown = false;
            this.btnSearchFlat.Name = "btnSearchFlat";
            this.btnSearchFlat.NonActiveColor = System.Drawing.Color.Empty;
            this.btnSearchFlat.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip1.SetToolTip(this.btnSearchFlat, resources.GetString("btnSearchFlat.ToolTip"));
            this.btnSearchFlat.UseVisualStyleBackColor = true;
            this.btnSearchFlat.Click += new System.EventHandler(this.FlatSidebarButtonClick);
            // 
            // btnTocFlat
            // 
            resources.ApplyResources(this.btnTocFlat, "btnTocFlat");
            this.btnTocFlat.Active = false;
            this.btnTocFlat.blockClick = true;
            this.btnTocFlat.ActiveColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.btnTocFlat.ActiveFontColor = System.Drawing.Color.Empty;
            this.btnTocFlat.FlatAppearance.BorderSize = 0;
            this.btnTocFlat.HoverColor = System.Drawing.Color.Empty;
            this.btnTocFlat.HoverFontColor = System.Drawing.Color.Empty;
            this.btnTocFlat.IsTextShown = false;
            this.btnTocFlat.Name = "btnTocFlat";
            this.btnTocFlat.NonActiveColor = System.Drawing.Color.Empty;
            this.btnTocFlat.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip1.SetToolTip(this.btnTocFlat, resources.GetString("btnTocFlat.ToolTip"));
            this.btnTocFlat.UseVisualStyleBackColor = true;
            this.btnTocFlat.Click += new System.EventHandler(this.FlatSidebarButtonClick);
            // 
            // btnThumbnailsFlat
            // 
            resources.ApplyResources(this.btnThumbnailsFlat, "btnThumbnailsFlat");
            this.btnThumbnailsFlat.Active = false;
            this.btnThumbnailsFlat.blockClick = true;
            this.btnThumbnailsFlat.ActiveColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.btnThumbnailsFlat.ActiveFontColor = System.Drawing.Color.Empty;
            this.btnThumbnailsFlat.FlatAppearance.BorderSize = 0;
            this.btnThumbnailsFlat.HoverColor = System.Drawing.Color.Empty;
            this.btnThumbnailsFlat.HoverFontColor = System.Drawing.Color.Empty;
            this.btnThumbnailsFlat.IsTextShown = false;
            this.btnThumbnailsFlat.Name = "btnThumbnailsFlat";
            this.btnThumbnailsFlat.NonActiveColor = System.Drawing.Color.Empty;
            this.btnThumbnailsFlat.NonActiveFontColor = System.Drawing.Color.Empty;
            this.toolTip1.SetToolTip(this.btnThumbnailsFlat, resources.GetString("btnThumbnailsFlat.ToolTip"));
            this.btnThumbnailsFlat.UseVisualStyleBackColor = true;
            this.btnThumbnailsFlat.Click += new System.EventHandler(this.FlatSidebarButtonClick);
            // 
            // SidebarView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ContentPanel);
            this.Controls.Add(this.menuButtons);
            this.Controls.Add(this.flatToolsPanel);
            this.Controls.Add(this.captionPanel);
            this.Name = "SidebarView";
            this.menuButtons.ResumeLayout(false);
            this.menuButtons.PerformLayout();
            this.captionPanel.ResumeLayout(false);
            this.captionPanel.PerformLayout();
            this.zoomMenu.ResumeLayout(false);
            this.zoomMenu.PerformLayout();
            this.flatToolsPanel.ResumeLayout(false);
            this.flatButtonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
