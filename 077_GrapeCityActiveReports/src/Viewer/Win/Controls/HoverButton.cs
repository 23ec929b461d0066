using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    /// <summary>
    /// Returns a clickable button that can toggle Active state.
    /// Indicates that it is clickable to the user by changing BackColor on mouse enter and mouse leave
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class HoverButton : Button, IColorScheme
    {
        /// <summary>
        /// When true, clicks leave the Active state unchanged, while hover colouring still applies.
        /// </summary>
        public bool blockClick;

        #region Properties

        /// <summary>
        /// Holds the last non-empty Text so IsTextShown can hide the label and bring it back.
        /// </summary>
        private string _cachedText;
        /// <summary>
        /// Gets or sets a value indicating whether the button text is shown.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the button has text; otherwise, <c>false</c>.
        /// </returns>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsTextShown
        {
            // Reports shown whenever Text is non-empty, so setting Text directly also changes this
            // value.
            get { return !String.IsNullOrEmpty(Text); }
            set
            {
                Text = value ? _cachedText : String.Empty;
            }
        }

        /// <summary>
        /// BackColor of the HoverButton in active state
        /// </summary>
        [DisplayName("Active color")]
        [Description("Back color when button is active.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ActiveColor { get; set; }

        /// <summary>
        /// BackColor of the HoverButton in non-active state
        /// </summary>
        [DisplayName("Non Active color")]
        [Description("Back color when button is not active.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color NonActiveColor { get; set; }

        /// <summary>
        /// ForeColor of the HoverButton in active state
        /// </summary>
        [DisplayName("Active font color")]
        [Description("Font color when button is active.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ActiveFontColor { get; set; }

        /// <summary>
        /// ForeColor of the HoverButton in non-active state
        /// </summary>
        [DisplayName("Non Active font color")]
        [Description("Font color when button is not active.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color NonActiveFontColor { get; set; }

        /// <summary>
        /// MouseOverBackColor and MouseDownBackColor when button in non-active state
        /// </summary>
        [DisplayName("Hover color")]
        [Description("Back color when button is hover.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color HoverColor { get; set; }

        /// <summary>
        /// ForeColor of the HoverButton when the mouse enters it
        /// </summary>
        [DisplayName("Hover font color")]
        [Description("Font color when button is hover.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color HoverFontColor { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// For the designer
        /// </summary>
        public HoverButton()
        {
            // Not selectable, so clicking does not take focus or draw a focus rectangle.
            SetStyle(ControlStyles.Selectable, false);
            FlatAppearance.BorderSize = 0;
            FlatStyle = FlatStyle.Flat;

            MouseEnter += MouseEnterBtn;
            MouseLeave += MouseLeaveBtn;
            MouseClick += MouseClickBtn;

            _isActive = false;

            blockClick = false;

            // Seeds HoverColor from the flat-style default, so hover still shows a colour if none
            // is set.
            HoverColor = FlatAppearance.MouseOverBackColor;
        }

        #endregion

        #region Mouse functions
        /// <summary>
        /// Flat style reads its hover and pressed colours from FlatAppearance, so they are swapped
        /// here to match the current state before the pointer is over the button.
        /// </summary>
        private void MouseEnterBtn(object sender, EventArgs e)
        {
            if (!_isActive)
            {
                FlatAppearance.MouseOverBackColor = HoverColor;
                FlatAppearance.MouseDownBackColor = HoverColor;
            }
            else
            {
                FlatAppearance.MouseOverBackColor = ActiveColor;
                FlatAppearance.MouseDownBackColor = ActiveColor;
            }

            // Color.Empty means no hover font colour was set, so the current ForeColor is kept.
            if (HoverFontColor != Color.Empty)
            {
                ForeColor = HoverFontColor;
            }
        }

        /// <summary>
        /// On leave an inactive button resets all colours, including the hover colours set on
        /// enter.
        /// </summary>
        private void MouseLeaveBtn(object sender, EventArgs e)
        {
            if (_isActive)
                ForeColor = ActiveFontColor;
            else
                Deactivate();
        }

        private void MouseClickBtn(object sender, EventArgs e)
        {
            if (blockClick)
                return;
            // The setter raises ActiveChanged; Activate then also sets the hover colours, which
            // the setter leaves alone.
            Active = !Active;
            if (_isActive)
                Activate();
        }
        #endregion

        #region Toggle status

        #region Button status

        private bool _isActive;

        /// <summary>
        /// Raised when the Active state of the button changes.
        /// </summary>
        public event EventHandler ActiveChanged;

        /// <summary>
        /// Gets or sets a value indicating whether this HoverButton is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual bool Active
        {
            get { return _isActive; }
            set
            {
                // Setting the same value does nothing, so ActiveChanged fires only on a real
                // change.
                if (_isActive == value)
                    return;

                _isActive = value;
                BackColor = value ? ActiveColor : NonActiveColor;
                ForeColor = value ? ActiveFontColor : NonActiveFontColor;

                ActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // Empty values are not cached, so hiding text with IsTextShown = false keeps the
                // previous label.
                if (!String.IsNullOrEmpty(value))
                {
                    _cachedText = value;
                }
            }
        }

        private void Activate()
        {
            BackColor = ActiveColor;
            ForeColor = ActiveFontColor;
            FlatAppearance.MouseOverBackColor = ActiveColor;
            FlatAppearance.MouseDownBackColor = ActiveColor;
        }

        private void Deactivate()
        {
            BackColor = NonActiveColor;
            ForeColor = NonActiveFontColor;
            FlatAppearance.MouseOverBackColor = NonActiveColor;
            FlatAppearance.MouseDownBackColor = NonActiveColor;
        }
        #endregion

        /// <summary>
        /// One colour serves as the inactive background and the active text colour; only the one
        /// visible in the current state is applied now.
        /// </summary>
        public void SetColor(Color color)
        {
            NonActiveColor = color;
            ActiveFontColor = color;
            if (!_isActive)
                BackColor = color;
            else
                ForeColor = color;
        }
    }
}
