/*
 * A ribbon tab switches between a narrow, icon-only inactive state and a wider active state with
 * text and a close button. Activate is the one place that changes the state flag, width, text,
 * image and hover colors. The constructor, ActivateTab and Deactivate all go through it. Clicking
 * the main button calls VisibilityAction(true), activates the tab, then calls ClickAction. The
 * close button collapses the tab, then calls VisibilityAction(false).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal partial class FlatRibbonTab : UserControl, IColorScheme
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ButtonText { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image ActiveIcon
        {
            get { return _activeImage; }
            set { _activeImage = value; mainBtn.Image = _activeImage; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image InActiveIcon
        {
            get { return _inActiveImage; }
            set { _inActiveImage = value; mainBtn.Image = _inActiveImage; }
        }

        /// <summary>
        /// Widths in pixels that Activate applies: 45 when collapsed, 150 when active.
        /// </summary>
        private int _inActiveWidth = 45;
        private int _activeWidth = 150;
        private bool _isActive;

        private Image _activeImage;
        private Image _inActiveImage;
        public Action<bool> ClickAction;
        public Action<bool> VisibilityAction;

        public FlatRibbonTab()
        {
            InitializeComponent();
            mainBtn.blockClick = true;
            closeBtn.blockClick = true;
            // Starts collapsed: width 45, no text, close button hidden and InActiveIcon shown.
            Activate(false);
        }

        private void Activate(bool a)
        {
            _isActive = a;
            mainBtn.Active = a;
            // To preserve the passive tab style when hovering over it
            mainBtn.FlatAppearance.MouseOverBackColor = a ? mainBtn.ActiveColor : mainBtn.NonActiveColor;
            mainBtn.FlatAppearance.MouseDownBackColor = a ? mainBtn.ActiveColor : mainBtn.NonActiveColor;
            // The active text color is the inactive background color, so the text is drawn in that
            // color (38,166,154 from the designer) over the light active background.
            mainBtn.ActiveFontColor = mainBtn.NonActiveColor;
            closeBtn.Active = a;
            closeBtn.Visible = a;
            // Only the width changes; the height stays as it is.
            Size = new Size(a ? _activeWidth : _inActiveWidth, Size.Height);
            mainBtn.Text = a ? ButtonText : string.Empty;
            mainBtn.Image = a ? ActiveIcon : InActiveIcon;
        }

        private void CloseBtn_Click(object a, EventArgs b)
        {
            Deactivate();
            // The tab is collapsed before the callback runs, so VisibilityAction(false) sees it
            // already inactive.
            VisibilityAction?.Invoke(false);
        }

        public void ActivateTabClick(object a, EventArgs b)
        {
            ActivateTab();
        }

        public void ActivateTab()
        {
            // Past this check _isActive is false, so a click calls VisibilityAction(true),
            // Activate(true) and ClickAction(true). Clicking an active tab does nothing.
            if (_isActive) return;
            VisibilityAction(!_isActive);
            Activate(!_isActive);
            ClickAction?.Invoke(_isActive);
        }

        public void Deactivate()
        {
            Activate(false);
        }

        public void SetToolTip(string a)
        {
            toolTip.SetToolTip(mainBtn, a);
        }

        public void SetColor(Color a)
        {
            mainBtn.SetColor(a);
        }
    }
}
