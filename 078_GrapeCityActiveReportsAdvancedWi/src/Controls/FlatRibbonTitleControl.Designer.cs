using GrapeCity.ActiveReports.Advanced.Win.Resources;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    partial class FlatRibbonTitleControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatRibbonTitleControl));
            this.tabPanel = new System.Windows.Forms.Panel();
            this.chartBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.rtbBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.propertyGridTab = new FlatRibbonTabControl();
            this.libraryTab = new FlatRibbonTabControl();
            this.scriptEditorBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.reportBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.layoutBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.homeBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.fileBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.toolBoxPanel = new System.Windows.Forms.Panel();
            this.menuLabel = new System.Windows.Forms.Label();
            this.expandToolBoxBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            this.toolTip = new System.Windows.Forms.ToolTip();
            this.tabPanel.SuspendLayout();
            this.toolBoxPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPanel
            // 
            this.tabPanel.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.tabPanel.Controls.Add(this.chartBtn);
            this.tabPanel.Controls.Add(this.rtbBtn);
            this.tabPanel.Controls.Add(this.propertyGridTab);
            this.tabPanel.Controls.Add(this.libraryTab);
            this.tabPanel.Controls.Add(this.scriptEditorBtn);
            this.tabPanel.Controls.Add(this.reportBtn);
            this.tabPanel.Controls.Add(this.layoutBtn);
            this.tabPanel.Controls.Add(this.homeBtn);
            this.tabPanel.Controls.Add(this.fileBtn);
            this.tabPanel.Controls.Add(this.toolBoxPanel);
            resources.ApplyResources(this.tabPanel, "tabPanel");
            this.tabPanel.Name = "tabPanel";
            // 
            // chartBtn
            // 
            this.chartBtn.Active = false;
            this.chartBtn.ActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.chartBtn.ActiveFontColor = System.Drawing.Color.FromArgb(38, 166, 154);
            resources.ApplyResources(this.chartBtn, "chartBtn");
            this.chartBtn.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.chartBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.chartBtn.HoverColor = System.Drawing.Color.Empty;
            this.chartBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.chartBtn.IsTextShown = true;
            this.chartBtn.Name = "chartBtn";
            this.chartBtn.NonActiveColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.chartBtn.NonActiveFontColor = System.Drawing.Color.WhiteSmoke;
            this.chartBtn.UseVisualStyleBackColor = false;
            this.chartBtn.Click += new System.EventHandler(this.chartBtn_Click);
            // 
            // rtbBtn
            // 
            this.rtbBtn.Active = false;
            this.rtbBtn.ActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.rtbBtn.ActiveFontColor = System.Drawing.Color.FromArgb(38, 166, 154);
            resources.ApplyResources(this.rtbBtn, "rtbBtn");
            this.rtbBtn.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.rtbBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.rtbBtn.HoverColor = System.Drawing.Color.Empty;
            this.rtbBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.rtbBtn.IsTextShown = true;
            this.rtbBtn.Name = "rtbBtn";
            this.rtbBtn.NonActiveColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.rtbBtn.NonActiveFontColor = System.Drawing.Color.WhiteSmoke;
            this.rtbBtn.UseVisualStyleBackColor = false;
            this.rtbBtn.Click += new System.EventHandler(this.RtbBtn_Click);
            // 
            // propertyGridTab
            // 
            this.propertyGridTab.ActiveIcon = AdvancedResources.properties_icon;
            resources.ApplyResources(this.propertyGridTab, "propertyGridTab");
            this.propertyGridTab.ButtonText = AdvancedResources.PropertyGrid;
            this.propertyGridTab.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.propertyGridTab.InActiveIcon = AdvancedResources.properties_icon_inactive;
            this.propertyGridTab.Name = "propertyGridTab";
            // 
            // libraryTab
            // 
            this.libraryTab.ActiveIcon = AdvancedResources.library_icon;
            resources.ApplyResources(this.libraryTab, "libraryTab");
            this.libraryTab.ButtonText = AdvancedResources.Library;
            this.libraryTab.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.libraryTab.InActiveIcon = AdvancedResources.library_icon_inactive;
            this.libraryTab.Name = "libraryTab";
            // 
            // scriptEditorBtn
            // 
            this.scriptEditorBtn.Active = false;
            this.scriptEditorBtn.ActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.scriptEditorBtn.ActiveFontColor = System.Drawing.Color.FromArgb(38, 166, 154);
            resources.ApplyResources(this.scriptEditorBtn, "scriptEditorBtn");
            this.scriptEditorBtn.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.scriptEditorBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.scriptEditorBtn.HoverColor = System.Drawing.Color.Empty;
            this.scriptEditorBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.scriptEditorBtn.IsTextShown = true;
            this.scriptEditorBtn.Name = "scriptEditorBtn";
            this.scriptEditorBtn.NonActiveColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.scriptEditorBtn.NonActiveFontColor = System.Drawing.Color.WhiteSmoke;
            this.scriptEditorBtn.Text = AdvancedResources.ScriptEditor;
            this.scriptEditorBtn.UseVisualStyleBackColor = false;
            this.scriptEditorBtn.Click += new System.EventHandler(this.scriptEditorBtn_Click);
            // 
            // reportBtn
            // 
            this.reportBtn.Active = false;
            this.reportBtn.ActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.reportBtn.ActiveFontColor = System.Drawing.Color.FromArgb(38, 166, 154);
            resources.ApplyResources(this.reportBtn, "reportBtn");
            this.reportBtn.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.reportBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.reportBtn.HoverColor = System.Drawing.Color.Empty;
            this.reportBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.reportBtn.IsTextShown = true;
            this.reportBtn.Name = "reportBtn";
            this.reportBtn.NonActiveColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.reportBtn.NonActiveFontColor = System.Drawing.Color.WhiteSmoke;
            this.reportBtn.Text = AdvancedResources.Report;
            this.reportBtn.UseVisualStyleBackColor = false;
            this.reportBtn.Click += new System.EventHandler(this.reportBtn_Click);
            // 
            // layoutBtn
            // 
            this.layoutBtn.Active = false;
            this.layoutBtn.ActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.layoutBtn.ActiveFontColor = System.Drawing.Color.FromArgb(38, 166, 154);
            resources.ApplyResources(this.layoutBtn, "layoutBtn");
            this.layoutBtn.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.layoutBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.layoutBtn.HoverColor = System.Drawing.Color.Empty;
            this.layoutBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.layoutBtn.IsTextShown = true;
            this.layoutBtn.Name = "layoutBtn";
            this.layoutBtn.NonActiveColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.layoutBtn.NonActiveFontColor = System.Drawing.Color.WhiteSmoke;
            this.layoutBtn.UseVisualStyleBackColor = false;
            this.layoutBtn.Click += new System.EventHandler(this.aligmentBtn_Click);
            // 
            // homeBtn
            // 
            this.homeBtn.Active = false;
            this.homeBtn.ActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.homeBtn.ActiveFontColor = System.Drawing.Color.FromArgb(38, 166, 154);
            resources.ApplyResources(this.homeBtn, "homeBtn");
            this.homeBtn.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.homeBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.homeBtn.HoverColor = System.Drawing.Color.Empty;
            this.homeBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.homeBtn.IsTextShown = true;
            this.homeBtn.Name = "homeBtn";
            this.homeBtn.NonActiveColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.homeBtn.NonActiveFontColor = System.Drawing.Color.WhiteSmoke;
            this.homeBtn.Text = AdvancedResources.Home;
            this.homeBtn.UseVisualStyleBackColor = false;
            this.homeBtn.Click += new System.EventHandler(this.homeBtn_Click);
            // 
            // fileBtn
            // 
            this.fileBtn.Active = false;
            this.fileBtn.ActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.fileBtn.ActiveFontColor = System.Drawing.Color.FromArgb(38, 166, 154);
            resources.ApplyResources(this.fileBtn, "fileBtn");
            this.fileBtn.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.fileBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.fileBtn.HoverColor = System.Drawing.Color.Empty;
            this.fileBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.fileBtn.IsTextShown = true;
            this.fileBtn.Name = "fileBtn";
            this.fileBtn.NonActiveColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.fileBtn.NonActiveFontColor = System.Drawing.Color.WhiteSmoke;
            this.fileBtn.Text = AdvancedResources.File;
            this.fileBtn.UseVisualStyleBackColor = false;
            this.fileBtn.Click += new System.EventHandler(this.fileBtn_Click);
            // 
            // toolBoxPanel
            // 
            this.toolBoxPanel.Controls.Add(this.menuLabel);
            this.toolBoxPanel.Controls.Add(this.expandToolBoxBtn);
            resources.ApplyResources(this.toolBoxPanel, "toolBoxPanel");
            this.toolBoxPanel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.toolBoxPanel.Name = "toolBoxPanel";
            // 
            // menuLabel
            // 
            resources.ApplyResources(this.menuLabel, "menuLabel");
            this.menuLabel.Name = "menuLabel";
            // 
            // expandToolBoxBtn
            // 
            this.expandToolBoxBtn.Active = false;
            this.expandToolBoxBtn.ActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.expandToolBoxBtn.ActiveFontColor = System.Drawing.Color.FromArgb(34, 34, 34);
            resources.ApplyResources(this.expandToolBoxBtn, "expandToolBoxBtn");
            this.expandToolBoxBtn.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.expandToolBoxBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.expandToolBoxBtn.HoverColor = System.Drawing.Color.Empty;
            this.expandToolBoxBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.expandToolBoxBtn.BackgroundImage = AdvancedResources.menu_thin_fill;
            this.expandToolBoxBtn.IsTextShown = false;
            this.expandToolBoxBtn.Name = "expandToolBoxBtn";
            this.expandToolBoxBtn.NonActiveColor = System.Drawing.Color.FromArgb(38, 166, 154);
            this.expandToolBoxBtn.NonActiveFontColor = System.Drawing.Color.WhiteSmoke;
            this.expandToolBoxBtn.UseVisualStyleBackColor = false;
            this.expandToolBoxBtn.Click += new System.EventHandler(this.expandToolBoxBtn_Click);
            // 
            // FlatRibbonTitleControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabPanel);
            this.Name = "FlatRibbonTitle";
            this.tabPanel.ResumeLayout(false);
            this.tabPanel.PerformLayout();
            this.toolBoxPanel.ResumeLayout(false);
            this.toolBoxPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Panel tabPanel;
        private FlatRibbonTabControl libraryTab;
        private FlatRibbonTabControl propertyGridTab;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton reportBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton homeBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton fileBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton expandToolBoxBtn;
        private System.Windows.Forms.Panel toolBoxPanel;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label menuLabel;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton scriptEditorBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton rtbBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton layoutBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton chartBtn;
    }
}
