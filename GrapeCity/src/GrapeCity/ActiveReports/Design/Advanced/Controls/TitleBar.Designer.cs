using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using NotSelectableButton = GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton;
    using PassThroughPanel = GrapeCity.ActiveReports.Advanced.Win.Controls.PassThroughPanel;
    partial class TitleBar
    {
        private System.ComponentModel.IContainer components;
        private PassThroughPanel mainPanel;
        private GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel leftPanel;
        private NotSelectableButton closeBtn;
        private NotSelectableButton saveBtn;
        private NotSelectableButton redoBtn;
        private NotSelectableButton undoBtn;
        private NotSelectableButton minimizeBtn;
        private NotSelectableButton maximizeBtn;
        private ToolTip toolTip;
        private PassThroughPanel sysMenuPanel;
        private TitleBarLabel titleBarLabel;
        private NotSelectableButton openBtn;
        private NotSelectableButton newBtn;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleBar));
            this.toolTip = new ToolTip(this.components);
            this.mainPanel = new PassThroughPanel();
            this.leftPanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(this.toolTip);
            this.titleBarLabel = new TitleBarLabel();
            this.minimizeBtn = new NotSelectableButton();
            this.maximizeBtn = new NotSelectableButton();
            this.closeBtn = new NotSelectableButton();
            this.saveBtn = new NotSelectableButton();
            this.openBtn = new NotSelectableButton();
            this.newBtn = new NotSelectableButton();
            this.redoBtn = new NotSelectableButton();
            this.undoBtn = new NotSelectableButton();
            this.sysMenuPanel = new PassThroughPanel();
            this.mainPanel.SuspendLayout();
            this.leftPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = Color.FromArgb(38, 166, 154);
            this.mainPanel.Controls.Add(this.titleBarLabel);
            this.mainPanel.Controls.Add(this.minimizeBtn);
            this.mainPanel.Controls.Add(this.maximizeBtn);
            this.mainPanel.Controls.Add(this.closeBtn);
            this.mainPanel.Controls.Add(this.leftPanel);
            this.mainPanel.Controls.Add(this.sysMenuPanel);
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Name = "mainPanel";
            // 
            // titleBarLabel
            // 
            resources.ApplyResources(this.titleBarLabel, "titleBarLabel");
            this.titleBarLabel.BackColor = Color.Transparent;
            this.titleBarLabel.Name = "titleBarLabel";
            // 
            // minimizeBtn
            // 
            resources.ApplyResources(this.minimizeBtn, "minimizeBtn");
            this.minimizeBtn.FlatAppearance.BorderSize = 0;
            this.minimizeBtn.ForeColor = Color.WhiteSmoke;
            this.minimizeBtn.HoverFontColor = Color.Empty;
            this.minimizeBtn.Name = "minimizeBtn";
            this.minimizeBtn.UseVisualStyleBackColor = true;
            this.minimizeBtn.Click += new System.EventHandler(this.minimizeBtn_Click);
            // 
            // maximizeBtn
            // 
            resources.ApplyResources(this.maximizeBtn, "maximizeBtn");
            this.maximizeBtn.FlatAppearance.BorderSize = 0;
            this.maximizeBtn.ForeColor = Color.WhiteSmoke;
            this.maximizeBtn.HoverFontColor = Color.Empty;
            this.maximizeBtn.Name = "maximizeBtn";
            this.maximizeBtn.UseVisualStyleBackColor = true;
            this.maximizeBtn.Click += new System.EventHandler(this.maximizeBtn_Click);
            // 
            // closeBtn
            // 
            resources.ApplyResources(this.closeBtn, "closeBtn");
            this.closeBtn.FlatAppearance.BorderSize = 0;
            this.closeBtn.FlatAppearance.MouseDownBackColor = Color.FromArgb(242, 89, 101);
            this.closeBtn.FlatAppearance.MouseOverBackColor = Color.FromArgb(202, 17, 35);
            this.closeBtn.ForeColor = Color.WhiteSmoke;
            this.closeBtn.HoverFontColor = Color.Empty;
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.UseVisualStyleBackColor = true;
            this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // leftPanel
            // 
            this.leftPanel.Controls.Add(this.saveBtn);
            this.leftPanel.Controls.Add(this.openBtn);
            this.leftPanel.Controls.Add(this.newBtn);
            this.leftPanel.Controls.Add(this.redoBtn);
            this.leftPanel.Controls.Add(this.undoBtn);
            resources.ApplyResources(this.leftPanel, "leftPanel");
            this.leftPanel.Name = "leftPanel";
            // 
            // saveBtn
            // 
            resources.ApplyResources(this.saveBtn, "saveBtn");
            this.saveBtn.FlatAppearance.BorderSize = 0;
            this.saveBtn.ForeColor = Color.WhiteSmoke;
            this.saveBtn.HoverFontColor = Color.Empty;
            this.saveBtn.Name = "saveBtn";
            this.saveBtn.UseVisualStyleBackColor = true;
            this.saveBtn.Click += new System.EventHandler(this.OnSaveReport);
            // 
            // openBtn
            // 
            resources.ApplyResources(this.openBtn, "openBtn");
            this.openBtn.FlatAppearance.BorderSize = 0;
            this.openBtn.ForeColor = Color.WhiteSmoke;
            this.openBtn.HoverFontColor = Color.Empty;
            this.openBtn.Name = "openBtn";
            this.openBtn.UseVisualStyleBackColor = true;
            this.openBtn.Click += new System.EventHandler(this.OnOpenReport);
            // 
            // newBtn
            // 
            resources.ApplyResources(this.newBtn, "newBtn");
            this.newBtn.FlatAppearance.BorderSize = 0;
            this.newBtn.ForeColor = Color.WhiteSmoke;
            this.newBtn.HoverFontColor = Color.Empty;
            this.newBtn.Name = "newBtn";
            this.newBtn.UseVisualStyleBackColor = true;
            this.newBtn.Click += new System.EventHandler(this.OnNewReport);
            // 
            // redoBtn
            // 
            resources.ApplyResources(this.redoBtn, "redoBtn");
            this.redoBtn.FlatAppearance.BorderSize = 0;
            this.redoBtn.ForeColor = Color.WhiteSmoke;
            this.redoBtn.HoverFontColor = Color.Empty;
            this.redoBtn.Name = "redoBtn";
            this.redoBtn.UseVisualStyleBackColor = true;
            this.redoBtn.Click += new System.EventHandler(this.redoBtn_Click);
            // 
            // undoBtn
            // 
            resources.ApplyResources(this.undoBtn, "undoBtn");
            this.undoBtn.FlatAppearance.BorderSize = 0;
            this.undoBtn.ForeColor = Color.WhiteSmoke;
            this.undoBtn.HoverFontColor = Color.Empty;
            this.undoBtn.Name = "undoBtn";
            this.undoBtn.UseVisualStyleBackColor = true;
            this.undoBtn.Click += new System.EventHandler(this.undoBtn_Click);
            // 
            // sysMenuPanel
            // 
            resources.ApplyResources(this.sysMenuPanel, "sysMenuPanel");
            this.sysMenuPanel.Name = "sysMenuPanel";
            // 
            // TitleBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(38, 166, 154);
            this.Controls.Add(this.mainPanel);
            this.Name = "TitleBar";
            this.mainPanel.ResumeLayout(false);
            this.leftPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
