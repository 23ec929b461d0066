/*
 * Implements a collapsible ribbon tab made of two buttons. Clicking the main button expands the
 * tab and reports through two callbacks. Clicking the close button collapses the tab again.
 * Activate is the one place where the active flag, width, label, icon and close-button visibility
 * change together, and both ActivateTab and Deactivate go through it.
 */
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    internal class FlatRibbonTabControl : UserControl, IColorScheme
    {
        /// <summary>
        /// Lets ActivateTab return early, so clicking a tab that is already active raises no
        /// callbacks.
        /// </summary>
        private bool _isActive;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ButtonText { get; set; }

        private Image _activeImage;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image ActiveIcon
        {
            get { return _activeImage; }
            set
            {
                _activeImage = value;
                mainBtn.Image = _activeImage;
            }
        }

        private Image _inActiveImage;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image InActiveIcon
        {
            set
            {
                _inActiveImage = value;
                mainBtn.Image = _inActiveImage;
            }
            get
            {
                return _inActiveImage;
            }
        }

        /// <summary>
        /// Widths in pixels: 45 when collapsed (icon only, no label) and 150 when expanded with its
        /// label.
        /// </summary>
        private int _inActiveWidth = 45;
        private int _activeWidth = 150;

        /// <summary>
        /// Raised after activation with the new state, which is true on the only path that raises
        /// it.
        /// </summary>
        public Action<bool> ClickAction;
        /// <summary>
        /// Raised with true before the tab expands, and with false after the close button collapses
        /// it.
        /// </summary>
        public Action<bool> VisibilityAction;

        private IContainer components;
        private HoverButton mainBtn;
        private HoverTrackingButton closeBtn;
        private ToolTip toolTip;

        public FlatRibbonTabControl()
        {
            InitializeComponent();
            mainBtn.blockClick = true;
            closeBtn.blockClick = true;
            // Starts collapsed: 45 wide, with no label, the inactive icon and the close button
            // hidden.
            Activate(false);
        }

        void Activate(bool isActive)
        {
            _isActive = isActive;
            mainBtn.Active = isActive;
            // Hover and press colors match the current fill, so the button keeps the same color
            // under the mouse.
            mainBtn.FlatAppearance.MouseOverBackColor = isActive ? mainBtn.ActiveColor : mainBtn.NonActiveColor;
            mainBtn.FlatAppearance.MouseDownBackColor = isActive ? mainBtn.ActiveColor : mainBtn.NonActiveColor;
            mainBtn.ActiveFontColor = mainBtn.NonActiveColor;

            closeBtn.Active = isActive;
            closeBtn.Visible = isActive;

            // Only the width changes; the current height is kept.
            Size = new Size(isActive ? _activeWidth : _inActiveWidth, Size.Height);
            mainBtn.Text = isActive ? ButtonText : string.Empty;
            mainBtn.Image = isActive ? ActiveIcon : InActiveIcon;
        }

        private void CloseBtn_Click(object sender, System.EventArgs e)
        {
            // Collapses the tab first and then reports false; ClickAction is not raised on close.
            Deactivate();
            VisibilityAction?.Invoke(false);
        }

        public void ActivateTabClick(object sender, EventArgs e)
        {
            ActivateTab();
        }

        public void ActivateTab()
        {
            if (_isActive)
            {
                return;
            }
            // The order is visibility callback, then resize, then click callback, so ClickAction
            // runs after _isActive is already true.
            VisibilityAction?.Invoke(!_isActive);
            Activate(!_isActive);
            ClickAction?.Invoke(_isActive);
        }

        public void Deactivate()
        {
            Activate(false);
        }

        public void SetToolTip(string toolTipText)
        {
            toolTip.SetToolTip(mainBtn, toolTipText);
        }

        public void SetColor(Color color)
        {
            mainBtn.SetColor(color);
        }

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
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatRibbonTabControl));
            closeBtn = new HoverTrackingButton();
            mainBtn = new HoverButton();
            toolTip = new ToolTip(components);
            SuspendLayout();
            // 
            // closeBtn
            // 
            closeBtn.Active = false;
            closeBtn.ActiveColor = Color.FromArgb(241, 241, 241);
            closeBtn.ActiveFontColor = Color.Empty;
            closeBtn.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(closeBtn, "closeBtn");
            closeBtn.ForeColor = Color.Silver;
            closeBtn.HoverColor = Color.Empty;
            closeBtn.HoverFontColor = Color.Empty;
            closeBtn.IsTextShown = false;
            closeBtn.Name = "closeBtn";
            closeBtn.NonActiveColor = Color.Empty;
            closeBtn.NonActiveFontColor = Color.Empty;
            closeBtn.UseVisualStyleBackColor = false;
            closeBtn.Click += CloseBtn_Click;
            // 
            // mainBtn
            // 
            mainBtn.Active = false;
            mainBtn.ActiveColor = Color.FromArgb(241, 241, 241);
            mainBtn.ActiveFontColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(mainBtn, "mainBtn");
            mainBtn.HoverColor = Color.Empty;
            mainBtn.HoverFontColor = Color.Empty;
            mainBtn.IsTextShown = false;
            mainBtn.Name = "mainBtn";
            mainBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
            mainBtn.NonActiveFontColor = Color.WhiteSmoke;
            mainBtn.UseVisualStyleBackColor = false;
            mainBtn.Click += ActivateTabClick;
            // 
            // FlatRibbonTabControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(closeBtn);
            Controls.Add(mainBtn);
            Name = "FlatRibbonTab";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
