/*
 * A title bar user control: a coloured panel that holds a back button and a WhiteSmoke title
 * label. A click on the button runs whatever BackAction delegate the owner has assigned. SetColor
 * recolours the panel and the button together.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    internal class FlatToolStripTitleControl : UserControl, IColorScheme
    {
        public Action BackAction;

        private IContainer components;
        private Panel mainPanel;
        private HoverButton backBtn;
        private Label titleLabel;

        public FlatToolStripTitleControl()
        {
            InitializeComponent();
            backBtn.blockClick = true;
            BackAction = null;
        }
        private void backBtn_Click(object sender, EventArgs e)
        {
            // The constructor leaves BackAction null, so until an owner assigns one, a click does
            // nothing.
            BackAction?.Invoke();
        }
        /// <summary>
        /// Both colours change together so that the button's idle background keeps matching the
        /// panel behind it; setting only the panel would leave the button in its designer-set
        /// colour.
        /// </summary>
        public void SetColor(Color color)
        {
            mainPanel.BackColor = color;
            backBtn.NonActiveColor = color;
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatToolStripTitleControl));
            this.mainPanel = new Panel();
            this.backBtn = new HoverButton();
            this.titleLabel = new Label();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = Color.FromArgb(38, 166, 154);
            this.mainPanel.Controls.Add(this.backBtn);
            this.mainPanel.Controls.Add(this.titleLabel);
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Name = "mainPanel";
            // 
            // backBtn
            // 
            this.backBtn.Active = false;
            this.backBtn.ActiveColor = Color.Empty;
            this.backBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources(this.backBtn, "backBtn");
            this.backBtn.FlatAppearance.BorderSize = 0;
            this.backBtn.HoverColor = Color.Empty;
            this.backBtn.HoverFontColor = Color.Empty;
            this.backBtn.IsTextShown = false;
            this.backBtn.Name = "backBtn";
            this.backBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
            this.backBtn.NonActiveFontColor = Color.Empty;
            this.backBtn.UseVisualStyleBackColor = true;
            this.backBtn.Click += new EventHandler(this.backBtn_Click);
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.ForeColor = Color.WhiteSmoke;
            this.titleLabel.Name = "titleLabel";
            // 
            // FlatToolStripTitleControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.mainPanel);
            this.Name = "FlatToolStripTitle";
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
