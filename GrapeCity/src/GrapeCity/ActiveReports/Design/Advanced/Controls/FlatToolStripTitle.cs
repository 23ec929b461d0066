/*
 * A colored title strip with a back button and a label. Clicking the button runs BackAction, and
 * SetColor recolors the strip together with the button's idle color.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class FlatToolStripTitle : UserControl, IColorScheme
    {
        /// <summary>
        /// Run when the back button is clicked; if it is null, the click does nothing.
        /// </summary>
        public Action BackAction;

        # region Public

        /// <summary>
        /// The default constructor.
        /// </summary>
        public FlatToolStripTitle()
        {
            InitializeComponent();
            backBtn.blockClick = true;
        }

        /// <summary>
        /// Event handler for ToolStripTitleBackClick event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backBtn_Click(object sender, EventArgs e)
        {
            BackAction?.Invoke();
        }

        /// <summary>
        /// Defines the back button colors.
        /// </summary>
        /// <param name="color">Color to set.</param>
        public void SetColor(Color color)
        {
            // Setting both keeps the inactive button the same color as the strip, matching the
            // shared starting color InitializeComponent gives them.
            mainPanel.BackColor = color;
            backBtn.NonActiveColor = color;
        }
        #endregion // Public

        #region Component Designer generated code

        private IContainer components;
        private Panel mainPanel;
        private HoverButton backBtn;
        private Label titleLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        /// <summary>
        /// Builds mainPanel holding the back button and the title label, with the remaining layout
        /// and text applied from resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatToolStripTitle));
            mainPanel = new Panel();
            backBtn = new HoverButton();
            titleLabel = new Label();
            mainPanel.SuspendLayout();
            SuspendLayout();
            // 
            // mainPanel
            // 
            mainPanel.BackColor = Color.FromArgb(38, 166, 154);
            mainPanel.Controls.Add(backBtn);
            mainPanel.Controls.Add(titleLabel);
            resources.ApplyResources(mainPanel, "mainPanel");
            mainPanel.Name = "mainPanel";
            // 
            // backBtn
            // 
            backBtn.Active = false;
            backBtn.ActiveColor = Color.Empty;
            backBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources(backBtn, "backBtn");
            backBtn.FlatAppearance.BorderSize = 0;
            backBtn.HoverColor = Color.Empty;
            backBtn.HoverFontColor = Color.Empty;
            backBtn.IsTextShown = false;
            backBtn.Name = "backBtn";
            backBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
            backBtn.NonActiveFontColor = Color.Empty;
            backBtn.UseVisualStyleBackColor = true;
            backBtn.Click += backBtn_Click;
            // 
            // titleLabel
            // 
            resources.ApplyResources(titleLabel, "titleLabel");
            titleLabel.ForeColor = Color.WhiteSmoke;
            titleLabel.Name = "titleLabel";
            // 
            // FlatToolStripTitle
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(mainPanel);
            Name = "FlatToolStripTitle";
            mainPanel.ResumeLayout(false);
            mainPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
