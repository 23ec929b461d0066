using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
  partial class FlatRibbonTitle
  {
    private IContainer components = null;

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
      ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatRibbonTitle));
      this.tabPanel = new Panel();
      this.chartBtn = new HoverButton();
      this.rtbBtn = new HoverButton();
      this.propertyGridTab = new FlatRibbonTab();
      this.libraryTab = new FlatRibbonTab();
      this.scriptEditorBtn = new HoverButton();
      this.reportBtn = new HoverButton();
      this.layoutBtn = new HoverButton();
      this.homeBtn = new HoverButton();
      this.fileBtn = new HoverButton();
      this.toolBoxPanel = new Panel();
      this.menuLabel = new Label();
      this.expandToolBoxBtn = new HoverButton();
      this.toolTip = new ToolTip();
      this.tabPanel.SuspendLayout();
      this.toolBoxPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabPanel
      // 
      this.tabPanel.BackColor = Color.FromArgb(38, 166, 154);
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
      this.chartBtn.ActiveColor = Color.FromArgb(241, 241, 241);
      this.chartBtn.ActiveFontColor = Color.FromArgb(38, 166, 154);
      resources.ApplyResources(this.chartBtn, "chartBtn");
      this.chartBtn.BackColor = Color.FromArgb(38, 166, 154);
      this.chartBtn.ForeColor = Color.WhiteSmoke;
      this.chartBtn.HoverColor = Color.Empty;
      this.chartBtn.HoverFontColor = Color.Empty;
      this.chartBtn.IsTextShown = true;
      this.chartBtn.Name = "chartBtn";
      this.chartBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
      this.chartBtn.NonActiveFontColor = Color.WhiteSmoke;
      this.chartBtn.UseVisualStyleBackColor = false;
      this.chartBtn.Click += new System.EventHandler(this.chartBtn_Click);
      // 
      // rtbBtn
      // 
      this.rtbBtn.Active = false;
      this.rtbBtn.ActiveColor = Color.FromArgb(241, 241, 241);
      this.rtbBtn.ActiveFontColor = Color.FromArgb(38, 166, 154);
      resources.ApplyResources(this.rtbBtn, "rtbBtn");
      this.rtbBtn.BackColor = Color.FromArgb(38, 166, 154);
      this.rtbBtn.ForeColor = Color.WhiteSmoke;
      this.rtbBtn.HoverColor = Color.Empty;
      this.rtbBtn.HoverFontColor = Color.Empty;
      this.rtbBtn.IsTextShown = true;
      this.rtbBtn.Name = "rtbBtn";
      this.rtbBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
      this.rtbBtn.NonActiveFontColor = Color.WhiteSmoke;
      this.rtbBtn.UseVisualStyleBackColor = false;
      this.rtbBtn.Click += new System.EventHandler(this.RtbBtn_Click);
      // 
      // propertyGridTab
      // 
      this.propertyGridTab.ActiveIcon = AdvancedResources.properties_icon;
      resources.ApplyResources(this.propertyGridTab, "propertyGridTab");
      this.propertyGridTab.ButtonText = AdvancedResources.PropertyGrid;
      this.propertyGridTab.ForeColor = Color.WhiteSmoke;
      this.propertyGridTab.InActiveIcon = AdvancedResources.properties_icon_inactive;
      this.propertyGridTab.Name = "propertyGridTab";
      // 
      // libraryTab
      // 
      this.libraryTab.ActiveIcon = AdvancedResources.library_icon;
      resources.ApplyResources(this.libraryTab, "libraryTab");
      this.libraryTab.ButtonText = AdvancedResources.Library;
      this.libraryTab.ForeColor = Color.WhiteSmoke;
      this.libraryTab.InActiveIcon = AdvancedResources.library_icon_inactive;
      this.libraryTab.Name = "libraryTab";
      // 
      // scriptEditorBtn
      // 
      this.scriptEditorBtn.Active = false;
      this.scriptEditorBtn.ActiveColor = Color.FromArgb(241, 241, 241);
      this.scriptEditorBtn.ActiveFontColor = Color.FromArgb(38, 166, 154);
      resources.ApplyResources(this.scriptEditorBtn, "scriptEditorBtn");
      this.scriptEditorBtn.BackColor = Color.FromArgb(38, 166, 154);
      this.scriptEditorBtn.ForeColor = Color.WhiteSmoke;
      this.scriptEditorBtn.HoverColor = Color.Empty;
      this.scriptEditorBtn.HoverFontColor = Color.Empty;
      this.scriptEditorBtn.IsTextShown = true;
      this.scriptEditorBtn.Name = "scriptEditorBtn";
      this.scriptEditorBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
      this.scriptEditorBtn.NonActiveFontColor = Color.WhiteSmoke;
      this.scriptEditorBtn.Text = AdvancedResources.ScriptEditor;
      this.scriptEditorBtn.UseVisualStyleBackColor = false;
      this.scriptEditorBtn.Click += new System.EventHandler(this.scriptEditorBtn_Click);
      // 
      // reportBtn
      // 
      this.reportBtn.Active = false;
      this.reportBtn.ActiveColor = Color.FromArgb(241, 241, 241);
      this.reportBtn.ActiveFontColor = Color.FromArgb(38, 166, 154);
      resources.ApplyResources(this.reportBtn, "reportBtn");
      this.reportBtn.BackColor = Color.FromArgb(38, 166, 154);
      this.reportBtn.ForeColor = Color.WhiteSmoke;
      this.reportBtn.HoverColor = Color.Empty;
      this.reportBtn.HoverFontColor = Color.Empty;
      this.reportBtn.IsTextShown = true;
      this.reportBtn.Name = "reportBtn";
      this.reportBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
      this.reportBtn.NonActiveFontColor = Color.WhiteSmoke;
      this.reportBtn.Text = AdvancedResources.Report;
      this.reportBtn.UseVisualStyleBackColor = false;
      this.reportBtn.Click += new System.EventHandler(this.reportBtn_Click);
      // 
      // layoutBtn
      // 
      this.layoutBtn.Active = false;
      this.layoutBtn.ActiveColor = Color.FromArgb(241, 241, 241);
      this.layoutBtn.ActiveFontColor = Color.FromArgb(38, 166, 154);
      resources.ApplyResources(this.layoutBtn, "layoutBtn");
      this.layoutBtn.BackColor = Color.FromArgb(38, 166, 154);
      this.layoutBtn.ForeColor = Color.WhiteSmoke;
      this.layoutBtn.HoverColor = Color.Empty;
      this.layoutBtn.HoverFontColor = Color.Empty;
      this.layoutBtn.IsTextShown = true;
      this.layoutBtn.Name = "layoutBtn";
      this.layoutBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
      this.layoutBtn.NonActiveFontColor = Color.WhiteSmoke;
      this.layoutBtn.UseVisualStyleBackColor = false;
      this.layoutBtn.Click += new System.EventHandler(this.aligmentBtn_Click);
      // 
      // homeBtn
      // 
      this.homeBtn.Active = false;
      this.homeBtn.ActiveColor = Color.FromArgb(241, 241, 241);
      this.homeBtn.ActiveFontColor = Color.FromArgb(38, 166, 154);
      resources.ApplyResources(this.homeBtn, "homeBtn");
      this.homeBtn.BackColor = Color.FromArgb(38, 166, 154);
      this.homeBtn.ForeColor = Color.WhiteSmoke;
      this.homeBtn.HoverColor = Color.Empty;
      this.homeBtn.HoverFontColor = Color.Empty;
      this.homeBtn.IsTextShown = true;
      this.homeBtn.Name = "homeBtn";
      this.homeBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
      this.homeBtn.NonActiveFontColor = Color.WhiteSmoke;
      this.homeBtn.Text = AdvancedResources.Home;
      this.homeBtn.UseVisualStyleBackColor = false;
      this.homeBtn.Click += new System.EventHandler(this.homeBtn_Click);
      // 
      // fileBtn
      // 
      this.fileBtn.Active = false;
      this.fileBtn.ActiveColor = Color.FromArgb(241, 241, 241);
      this.fileBtn.ActiveFontColor = Color.FromArgb(38, 166, 154);
      resources.ApplyResources(this.fileBtn, "fileBtn");
      this.fileBtn.BackColor = Color.FromArgb(38, 166, 154);
      this.fileBtn.ForeColor = Color.WhiteSmoke;
      this.fileBtn.HoverColor = Color.Empty;
      this.fileBtn.HoverFontColor = Color.Empty;
      this.fileBtn.IsTextShown = true;
      this.fileBtn.Name = "fileBtn";
      this.fileBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
      this.fileBtn.NonActiveFontColor = Color.WhiteSmoke;
      this.fileBtn.Text = AdvancedResources.File;
      this.fileBtn.UseVisualStyleBackColor = false;
      this.fileBtn.Click += new System.EventHandler(this.fileBtn_Click);
      // 
      // toolBoxPanel
      // 
      this.toolBoxPanel.Controls.Add(this.menuLabel);
      this.toolBoxPanel.Controls.Add(this.expandToolBoxBtn);
      resources.ApplyResources(this.toolBoxPanel, "toolBoxPanel");
      this.toolBoxPanel.ForeColor = Color.WhiteSmoke;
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
      this.expandToolBoxBtn.ActiveColor = Color.FromArgb(241, 241, 241);
      this.expandToolBoxBtn.ActiveFontColor = Color.FromArgb(34, 34, 34);
      resources.ApplyResources(this.expandToolBoxBtn, "expandToolBoxBtn");
      this.expandToolBoxBtn.BackColor = Color.FromArgb(38, 166, 154);
      this.expandToolBoxBtn.ForeColor = Color.WhiteSmoke;
      this.expandToolBoxBtn.HoverColor = Color.Empty;
      this.expandToolBoxBtn.HoverFontColor = Color.Empty;
      this.expandToolBoxBtn.Image = AdvancedResources.menu_thin_fill;
      this.expandToolBoxBtn.IsTextShown = false;
      this.expandToolBoxBtn.Name = "expandToolBoxBtn";
      this.expandToolBoxBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
      this.expandToolBoxBtn.NonActiveFontColor = Color.WhiteSmoke;
      this.expandToolBoxBtn.UseVisualStyleBackColor = false;
      this.expandToolBoxBtn.Click += new System.EventHandler(this.expandToolBoxBtn_Click);
      // 
      // FlatRibbonTitle
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.tabPanel);
      this.Name = "FlatRibbonTitle";
      this.tabPanel.ResumeLayout(false);
      this.tabPanel.PerformLayout();
      this.toolBoxPanel.ResumeLayout(false);
      this.toolBoxPanel.PerformLayout();
      this.ResumeLayout(false);
    }

    private Panel tabPanel;
    private FlatRibbonTab libraryTab;
    private FlatRibbonTab propertyGridTab;
    private HoverButton reportBtn;
    private HoverButton homeBtn;
    private HoverButton fileBtn;
    private HoverButton expandToolBoxBtn;
    private Panel toolBoxPanel;
    private ToolTip toolTip;
    private Label menuLabel;
    private HoverButton scriptEditorBtn;
    private HoverButton rtbBtn;
    private HoverButton layoutBtn;
    private HoverButton chartBtn;
  }
}
