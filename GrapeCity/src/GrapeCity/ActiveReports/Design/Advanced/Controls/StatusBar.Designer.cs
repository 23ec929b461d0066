using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using PassThroughPanel = GrapeCity.ActiveReports.Advanced.Win.Controls.PassThroughPanel;
    using ImageHoverButton = GrapeCity.ActiveReports.Advanced.Win.Controls.ImageHoverButton;
    partial class StatusBar
    {
        private System.ComponentModel.IContainer components;
        private PassThroughPanel mainPanel;
        private Button resizeBtn;
        private PassThroughPictureBox resizeCorner;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton gridBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton gridSettingsBtn;
        private ZoomStatusBarPanel zoomStatusBarPanel;
        private ToolTip toolTip;
        private ImageHoverButton selectModeBtn;
        private ImageHoverButton panModeBtn;
        private Panel toolModePanel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusBar));
            this.mainPanel = new PassThroughPanel();
            this.toolModePanel = new Panel();
            this.panModeBtn = new ImageHoverButton();
            this.selectModeBtn = new ImageHoverButton();
            this.resizeBtn = new Button();
            this.gridBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(false, 3, 0);
            this.gridSettingsBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(false, 3, 0);
            this.zoomStatusBarPanel = new ZoomStatusBarPanel();
            this.resizeCorner = new PassThroughPictureBox();
            this.toolTip = new ToolTip(this.components);
            this.mainPanel.SuspendLayout();
            this.toolModePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resizeCorner)).BeginInit();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = Color.FromArgb(38, 45, 64);
            this.mainPanel.Controls.Add(this.toolModePanel);
            this.mainPanel.Controls.Add(this.resizeBtn);
            this.mainPanel.Controls.Add(this.gridBtn);
            this.mainPanel.Controls.Add(this.gridSettingsBtn);
            this.mainPanel.Controls.Add(this.zoomStatusBarPanel);
            this.mainPanel.Controls.Add(this.resizeCorner);
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Name = "mainPanel";
            // 
            // toolModePanel
            // 
            this.toolModePanel.Controls.Add(this.panModeBtn);
            this.toolModePanel.Controls.Add(this.selectModeBtn);
            resources.ApplyResources(this.toolModePanel, "toolModePanel");
            this.toolModePanel.Name = "toolModePanel";
            // 
            // panModeBtn
            // 
            this.panModeBtn.Active = false;
            this.panModeBtn.blockClick = true;
            this.panModeBtn.ActiveColor = Color.Empty;
            this.panModeBtn.ActiveFontColor = Color.Empty;
            this.panModeBtn.ActiveImage = (Image)resources.GetObject("panModeBtn.ActiveImage");
            this.panModeBtn.ActiveText = null;
            resources.ApplyResources(this.panModeBtn, "panModeBtn");
            this.panModeBtn.FlatAppearance.BorderSize = 0;
            this.panModeBtn.HoverColor = Color.Empty;
            this.panModeBtn.HoverFontColor = Color.Empty;
            this.panModeBtn.InActiveImage = (Image)resources.GetObject("panModeBtn.InActiveImage");
            this.panModeBtn.InActiveText = null;
            this.panModeBtn.IsTextShown = false;
            this.panModeBtn.Name = "panModeBtn";
            this.panModeBtn.NonActiveColor = Color.Empty;
            this.panModeBtn.NonActiveFontColor = Color.Empty;
            this.toolTip.SetToolTip(this.panModeBtn, resources.GetString("panModeBtn.ToolTip"));
            this.panModeBtn.UseVisualStyleBackColor = true;
            this.panModeBtn.Click += new System.EventHandler(this.panModeBtn_Click);
            // 
            // selectModeBtn
            // 
            this.selectModeBtn.Active = false;
            this.selectModeBtn.blockClick = true;
            this.selectModeBtn.ActiveColor = Color.Empty;
            this.selectModeBtn.ActiveFontColor = Color.Empty;
            this.selectModeBtn.ActiveImage = (Image)resources.GetObject("selectModeBtn.ActiveImage");
            this.selectModeBtn.ActiveText = null;
            resources.ApplyResources(this.selectModeBtn, "selectModeBtn");
            this.selectModeBtn.FlatAppearance.BorderSize = 0;
            this.selectModeBtn.HoverColor = Color.Empty;
            this.selectModeBtn.HoverFontColor = Color.Empty;
            this.selectModeBtn.InActiveImage = (Image)resources.GetObject("selectModeBtn.InActiveImage");
            this.selectModeBtn.InActiveText = null;
            this.selectModeBtn.IsTextShown = false;
            this.selectModeBtn.Name = "selectModeBtn";
            this.selectModeBtn.NonActiveColor = Color.Empty;
            this.selectModeBtn.NonActiveFontColor = Color.Empty;
            this.toolTip.SetToolTip(this.selectModeBtn, resources.GetString("selectModeBtn.ToolTip"));
            this.selectModeBtn.UseVisualStyleBackColor = true;
            this.selectModeBtn.Click += new System.EventHandler(this.selectModeBtn_Click);
            // 
            // resizeBtn
            // 
            this.resizeBtn.Cursor = Cursors.SizeNWSE;
            resources.ApplyResources(this.resizeBtn, "resizeBtn");
            this.resizeBtn.FlatAppearance.BorderSize = 0;
            this.resizeBtn.Name = "resizeBtn";
            this.resizeBtn.UseVisualStyleBackColor = true;
            // 
            // gridBtn
            // 
            resources.ApplyResources(this.gridBtn, "gridBtn");
            this.gridBtn.FlatAppearance.BorderSize = 0;
            this.gridBtn.HoverFontColor = Color.Empty;
            this.gridBtn.Image = AdvancedResources.grid_small;
            this.gridBtn.Name = "gridBtn";
            this.gridBtn.UseVisualStyleBackColor = true;
            this.gridBtn.ShowArrow = false;
            this.gridBtn.HoverColor = Color.FromArgb(45, 54, 76);
            // 
            // gridSettingsBtn
            // 
            resources.ApplyResources(this.gridSettingsBtn, "gridSettingsBtn");
            this.gridSettingsBtn.FlatAppearance.BorderSize = 0;
            this.gridSettingsBtn.HoverFontColor = Color.Empty;
            this.gridSettingsBtn.Image = AdvancedResources.magnet_small;
            this.gridSettingsBtn.Name = "gridSettingsBtn";
            this.gridSettingsBtn.UseVisualStyleBackColor = true;
            this.gridSettingsBtn.ShowArrow = false;
            this.gridSettingsBtn.HoverColor = Color.FromArgb(45, 54, 76);
            // 
            // zoomStatusBarPanel
            // 
            this.zoomStatusBarPanel.BackColor = Color.FromArgb(38, 45, 64);
            resources.ApplyResources(this.zoomStatusBarPanel, "zoomStatusBarPanel");
            this.zoomStatusBarPanel.ForeColor = Color.WhiteSmoke;
            this.zoomStatusBarPanel.Name = "zoomStatusBarPanel";
            this.zoomStatusBarPanel.ReportDesigner = null;
            // 
            // resizeCorner
            // 
            resources.ApplyResources(this.resizeCorner, "resizeCorner");
            this.resizeCorner.Cursor = Cursors.SizeNWSE;
            this.resizeCorner.Name = "resizeCorner";
            this.resizeCorner.TabStop = false;
            this.resizeCorner.MouseDown += new MouseEventHandler(this.resizeCorner_MouseDown);
            this.resizeCorner.MouseMove += new MouseEventHandler(this.resizeCorner_MouseMove);
            this.resizeCorner.MouseUp += new MouseEventHandler(this.resizeCorner_MouseUp);
            // 
            // StatusBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.mainPanel);
            this.Name = "StatusBar";
            this.mainPanel.ResumeLayout(false);
            this.toolModePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.resizeCorner)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
