/*
 * A flat button that shows and hides a pop-up panel. Active is the state shared by the click
 * handler, OpenPopUp, HidePopUp and the drop-down's Closed event, and it also picks which arrow
 * OnPaint draws. The opening direction and offsets are fixed in the constructor, but they only
 * take effect when PopUpPanel is assigned, because that is when the drop-down is built. OnPaint
 * draws the whole face itself: the background, an optional image, the text, and an arrow at the
 * right edge.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;


    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    public class DropDownButton : HoverButton
    {
        #region Public Interface

        /// <summary>
        /// Arrow drawn while the pop-up is open; _inActiveImage is the opposite arrow, and the
        /// constructor swaps the pair according to openedDown.
        /// </summary>
        private Image _activeImage;
        private Image _inActiveImage;
        /// <summary>
        /// Set by MouseEnter and MouseLeave; OnPaint uses HoverColor as background only when this
        /// is true and the button is Enabled.
        /// </summary>
        private bool _isHover;
        private bool _openedDown;
        private int _panelVerticalOffset;
        private int _panelHorizontalOffset;
        private bool _isActive;
        /// <summary>
        /// Null until a non-null PopUpPanel is assigned; OpenPopUp does nothing while it is null.
        /// </summary>
        private PopUpDropDown _dropDown;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool Active
        {
            get
            {
                return _isActive;
            }

            set
            {
                // Repaints only on a real change, so the arrow flips when the pop-up opens or
                // closes.
                if (_isActive != value)
                {
                    _isActive = value;
                    Invalidate();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ShowArrow { get; set; }


        /// <summary>
        /// When false, clicks neither open nor close the pop-up, but OpenPopUp and HidePopUp still
        /// work when called directly.
        /// </summary>
        public bool ClickAllow = true; // allow and forbid dropping

        /// <summary>
        /// Button constructor
        /// </summary>
        /// <param name="openedDown">Flag if panel will be shown in the bottom</param>
        /// <param name="verticalOffset">Vertical offset in pixels (positive value for upper panels)</param>
        /// <param name="horisontalOffset">Horisontal offset in pixels (positive value for left aligned panels)</param>
        public DropDownButton(bool openedDown = true, int verticalOffset = 0, int horisontalOffset = 0)
        {
            _openedDown = openedDown;
            _panelVerticalOffset = verticalOffset;
            _panelHorizontalOffset = horisontalOffset;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Active = false;
            Click += DropDownButton_Click;
            MouseEnter += DropDownButton_MouseEnter;
            MouseLeave += DropDownButton_MouseLeave;
            var resources = new ComponentResourceManager(typeof(DropDownButton));
            // The open-state arrow is ArrowUp for a panel that opens below, and ArrowDown
            // otherwise.
            _activeImage = _openedDown ? (Image)resources.GetObject("ArrowUp") : (Image)resources.GetObject("ArrowDown");
            _inActiveImage = _openedDown ? (Image)resources.GetObject("ArrowDown") : (Image)resources.GetObject("ArrowUp");
        }

        private void DropDownButton_MouseLeave(object sender, EventArgs e)
        {
            _isHover = false;
        }

        private void DropDownButton_MouseEnter(object sender, EventArgs e)
        {
            _isHover = true;
        }

        private void DropDownButton_Click(object sender, EventArgs e)
        {
            if (ClickAllow)
            {
                // A click while the pop-up is open closes it instead of reopening it.
                if (Active)
                {
                    HidePopUp();
                    return;
                }

                OpenPopUp();
            }
        }

        /// <summary>
        /// Invoked by OpenPopUp just before the drop-down is shown, so callers can refresh the
        /// panel content first.
        /// </summary>
        public Action BeforeShowAction;

        private PopUpPanel _panel;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public PopUpPanel PopUpPanel
        {
            get
            {
                return _panel;
            }
            set
            {
                _panel = value;
                if (_panel == null)
                {
                    return;
                }

                // Each non-null assignment builds a new drop-down from the panel and the direction
                // and offsets given to the constructor.
                _dropDown = new PopUpDropDown(_panel, _panelVerticalOffset, _panelHorizontalOffset);
                _dropDown.IsDropDown = _openedDown;
                _dropDown.Closed += _dropDown_Closed;
            }
        }

        private void _dropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // If the drop-down closed because this button was pressed, the cursor is over the
            // button and Active stays true, so the following Click runs HidePopUp instead of
            // reopening; a close from anywhere else clears Active here.
            if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                Active = false;
            }
        }

        public void OpenPopUp()
        {
            if (_dropDown == null)
            {
                return;
            }

            BeforeShowAction?.Invoke();

            _dropDown.Show(this);
            Active = true;
        }

        public void HidePopUp()
        {
            _dropDown.Close();
            Active = false;
       }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            // Left inset in pixels for the image, cap on the left offset of non-centered text, and
            // half the gap after the image.
            const int Margin = 10;

            var boundColor = Enabled && _isHover ? HoverColor : BackColor;
            e.Graphics.Clear(boundColor);
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            #region draw image

            if (Image != null)
            {
                if (Enabled)
                {
                    // X centers the image but never exceeds Margin: Width 80 with a 16-pixel image
                    // gives ceil(64/2)=32, which is capped to 10, while Width 24 gives 4.
                    e.Graphics.DrawImage(Image,
                        new Rectangle(
                        Math.Min((int)Math.Ceiling((Width - Image.Width) / 2f), Margin),
                        (Height - Image.Height) / 2,
                        Image.Width,
                        Image.Height));
                }
                else
                {
                    // When disabled, a greyed copy from ToolStripRenderer is drawn in the same
                    // rectangle.
                    e.Graphics.DrawImage(ToolStripRenderer.CreateDisabledImage(Image),
                        new Rectangle(
                        Math.Min((int)Math.Ceiling((Width - Image.Width) / 2f), Margin),
                        (Height - Image.Height) / 2,
                        Image.Width,
                        Image.Height));
                }
            }
            #endregion

            // Null when ShowArrow is false; otherwise the open or closed arrow, chosen by Active.
            var arrowImage = ShowArrow ? _isActive ? _activeImage : _inActiveImage : null;


            #region draw text
            if (!string.IsNullOrEmpty(Text) && IsTextShown)
            {
                var verticalCenterFormat = new StringFormat
                {
                    LineAlignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.NoWrap,
                    Alignment = StringAlignment.Center
                };
                using (var brush = new SolidBrush(Enabled ? ForeColor : Color.FromArgb(100, 100, 100)))
                {
                    // Width left for the text after taking off the image plus Margin and the
                    // arrow; it is used only when there is no image.
                    var width = Width;
                    if (Image != null)
                    {
                        width -= Image.Width + Margin;
                    }
                    if (arrowImage != null)
                    {
                        width -= arrowImage.Width;
                    }

                    var textSize = e.Graphics.MeasureString(Text, Font);
                    if (TextAlign == ContentAlignment.MiddleCenter ||
                        TextAlign == ContentAlignment.BottomCenter ||
                        TextAlign == ContentAlignment.TopCenter)
                    {
                        // With an image, the text starts at image width plus 2×Margin; without one
                        // it is centered: Width 100, a 12-pixel arrow and text 40 wide give width
                        // 88 and x = ceil(48/2) = 24.
                        e.Graphics.DrawString(Text, Font, brush, new Rectangle(Image != null ? Image.Width + Margin * 2 : (int)Math.Ceiling((width - textSize.Width) / 2f), 0, (int)Math.Ceiling(textSize.Width), e.ClipRectangle.Height), verticalCenterFormat);
                    }
                    else
                    {
                        // Other alignments use the same start but capped at Margin, so the example
                        // above starts at 10; the text is centered vertically in every case.
                        e.Graphics.DrawString(Text, Font, brush, new Rectangle(Image != null ? Image.Width + Margin * 2 : Math.Min((int)Math.Ceiling((width - textSize.Width) / 2f), Margin), 0, (int)Math.Ceiling(textSize.Width), e.ClipRectangle.Height), verticalCenterFormat);
                    }
                }
            }
            #endregion

            #region draw down arrow
            if (arrowImage != null)
            {
                // The arrow sits flush with the right edge and is centered vertically.
                e.Graphics.DrawImage(arrowImage,
                    new Rectangle(
                    Width - arrowImage.Width,
                    (Height - arrowImage.Height) / 2,
                    arrowImage.Width,
                    arrowImage.Height));
            }
            #endregion
        }
    }
}
