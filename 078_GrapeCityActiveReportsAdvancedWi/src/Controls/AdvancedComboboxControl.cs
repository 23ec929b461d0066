/*
 * A toolbar drop-down: a button shows the current value with an arrow image, and clicking it opens
 * a PopUpDropDown hosting a panel that holds an owner-drawn ListBox. Changing the list selection
 * stores the selected item as the value and refreshes the button text. A mouse click in the list
 * closes the popup, swaps the arrow back and raises SelectedItemChanged. The _opened flag keeps
 * the popup state and the arrow image in step, and prevIndex tracks the hovered row for painting.
 * The constructor must run InitializeComponent before building the list, because button and panel
 * are created there.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    /// <summary>
    /// custom combobox in toolbar where we need DropDown container is ToolStripDropDown.
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal partial class AdvancedComboboxControl : UserControl
    {
        /// <summary>
        /// Row height in pixels, scaled for the current DPI; used as ItemHeight, to size the popup,
        /// and to round ListMaxHeight to whole rows.
        /// </summary>
        int _lineHeight = DpiScaling.ScaleToCurrentDpiY(30);
        PopUpDropDown dropDown;
        ListBox listBox;
        /// <summary>
        /// Index of the row under the mouse, or -1 when none; that row is painted with
        /// HoverItemBackColor.
        /// </summary>
        int prevIndex = -1;
        /// <summary>
        /// What the button shows; written by the Value setter and by list selection changes.
        /// </summary>
        object _value;
        private Color _backColor = Color.FromKnownColor(KnownColor.Control);
        private int _listWidth = DpiScaling.ScaleToCurrentDpiX(200);
        private int _listMaxHeight = DpiScaling.ScaleToCurrentDpiY(330);
        /// <summary>
        /// Arrow images swapped by SetState; _opened mirrors whether the popup is shown.
        /// </summary>
        private Image _openedImage;
        private Image _closedImage;
        private bool _opened;

        /// <summary>
        /// Inner ListBox control.
        /// </summary>
        internal ListBox InnerListBox => listBox;

        /// <summary>
        /// Draw border around of AdvancedCombobox, default value is false.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsDrawBorder
        {
            get { return button.IsDrawBorder; }
            set { button.IsDrawBorder = value; }
        }

        /// <summary>
        /// Get or set the border color, default value is black.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color BorderColor
        {
            get { return button.BorderColor; }
            set { button.BorderColor = value; }
        }

        /// <summary>
        /// Dropdown items collection.
        /// </summary>
        public new ListBox.ObjectCollection Items
        {
            // Exposes the list's own collection; popup height only follows item count when
            // UpdateHeight runs, which the button click does before showing.
            get { return listBox.Items; }
        }

        /// <summary>
        /// Get or set Text value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Value
        {
            get { return _value; }
            set
            {
                // Only the button text changes here; the list selection is left as it is, so a
                // value not in Items can still be shown.
                _value = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Selected item.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public object SelectedItem
        {
            get { return listBox.SelectedItem; }
            // A changed selection fires ListBox_SelectedIndexChanged, which updates the value and
            // text; SelectedItemChanged is not raised from here.
            set { listBox.SelectedItem = value; }
        }

        /// <summary>
        /// Selected item index.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int SelectedIndex
        {
            get { return listBox.SelectedIndex; }
            // Setting -1 clears the selection, so the stored value becomes null and the button
            // shows a single space.
            set { listBox.SelectedIndex = value; }   
        }

        /// <summary>
        /// Get or set the button background color when it is hovered.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color HoverButtonColor
        {
            get { return button.HoverColor; }
            set { button.HoverColor = value; }
        }

        private void SetState(bool opened)
        {
            // Acts only on a real change, so repeated calls neither swap the image nor repaint.
            if (_opened != opened)
            {
                _opened = opened;
                button.Image = _opened ? _openedImage : _closedImage;
                Invalidate();
            }
        }

        void ListBox_MouseLeave(object sender, EventArgs e)
        {
            // Clearing prevIndex and repainting removes the hover highlight once the mouse leaves
            // the list.
            prevIndex = -1;
            listBox.Invalidate();
        }

        void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // The row under the cursor, or -1 when the cursor is below the last item.
            var ind = listBox.IndexFromPoint(listBox.PointToClient(System.Windows.Forms.Cursor.Position));
            if (ind != prevIndex)
            {
                // Only the previous and new hovered rows are invalidated, so just those two
                // repaint.
                if (prevIndex >= 0) listBox.Invalidate(listBox.GetItemRectangle(prevIndex));
                if (ind >= 0) listBox.Invalidate(listBox.GetItemRectangle(ind));
                prevIndex = ind;
            }
        }

        void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when the list has no items; nothing to draw.
            if (e.Index < 0)
                return;

            Font font = new Font(this.Font.FontFamily, 12f, Font.Style);
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                // For the selected row, the args are rebuilt with the Selected flag removed and
                // SelectedItemBackColor as back color, so DrawBackground uses that color instead
                // of the system highlight.
                e = new DrawItemEventArgs(e.Graphics, font, e.Bounds, e.Index, e.State ^ DrawItemState.Selected, ForeColor, SelectedItemBackColor);//Deselect an item.
            }
            e.DrawBackground();
            Rectangle rc = e.Bounds;
            // Hover color takes precedence over the selection color; the fill below paints over
            // what DrawBackground drew.
            Color back = (e.Index == prevIndex) ? HoverItemBackColor : e.BackColor;
            using (var backBrush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(backBrush, e.Bounds);
            }

            // The item's ToString value is the text shown.
            DrawItem(listBox.Items[e.Index].ToString(), e);
        }

        /// <summary>
        /// draw string on item
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        protected virtual void DrawItem(string s, DrawItemEventArgs e)
        {
            // Graphics settings are saved and restored so this item's antialiasing and ClearType
            // hint do not carry into later drawing on the same Graphics.
            SmoothingMode oldsmooth = e.Graphics.SmoothingMode;
            TextRenderingHint oldRenderingHint = e.Graphics.TextRenderingHint;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            using (var textBrush = new SolidBrush(ForeColor))
            {
                var format = new StringFormat
                {
                    LineAlignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.NoWrap,
                };
                // Uses the control Font (the button's font), vertically centered and without
                // wrapping, clipped to the row bounds.
                e.Graphics.DrawString(s, this.Font, textBrush, e.Bounds, format);
            }

            e.Graphics.TextRenderingHint = oldRenderingHint;
            e.Graphics.SmoothingMode = oldsmooth;
        }

        /// <summary>
        /// Raises when <see cref="SelectedItem"/> was changed.
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Get or set a button font.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new Font Font
        {
            get
            {
                // Font is stored on the button; list item text is drawn with it too.
                return button.Font;
            }

            set
            {
                button.Font = value;
            }
        }

        /// <summary>
        /// Get or set a button text color.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new Color ForeColor
        {
            get
            {
                return button.ForeColor;
            }

            set
            {
                // Stored on the button; list item text uses the same color.
                button.ForeColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected item background color. Default value is the color created from ARGB values 175,175,175.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color SelectedItemBackColor { get; set; } = Color.FromArgb(175, 175, 175);

        /// <summary>
        /// Gets or sets the background color when item is hovered. Default value is the color created from ARGB values 216,216,216.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color HoverItemBackColor { get; set; } = Color.FromArgb(216, 216, 216);

        /// <summary>
        /// Gets or sets the background Color for the control, The default is <see cref="SystemColors.Control"/>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new Color BackColor
        {
            get { return _backColor; }
            set
            {
                // The color is applied to both the button and the list; the panel keeps the white
                // set in the constructor.
                _backColor = value;
                button.BackColor = _backColor;
                listBox.BackColor = _backColor;
            }
        }

        /// <summary>
        /// Get or set the width of the list of the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ListWidth
        {
            get
            { return _listWidth; }
            set
            {
                // The value passed in is scaled to the current DPI, and the getter returns the
                // scaled pixel width, not the value passed in.
                _listWidth = DpiScaling.ScaleToCurrentDpiX(value);
                panel.MaximumSize = new Size(_listWidth, _listMaxHeight);
                // Minimum and maximum width both equal the list width, pinning the popup width.
                panel.MinimumSize = new Size(_listWidth, panel.MinimumSize.Height);
                panel.Size = new Size(_listWidth, Size.Height);
            }
        }

        /// <summary>
        /// Get or set MaxHeight for the list of the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ListMaxHeight
        {
            get { return _listMaxHeight; }
            set
            {
                // Scaled height rounded up to whole rows: at a scale of 1 with 30-pixel rows, 100
                // gives ceil(100/30)=4 rows, so 120.
                _listMaxHeight = (int)Math.Ceiling((decimal)DpiScaling.ScaleToCurrentDpiY(value) / _lineHeight) * _lineHeight;
                panel.MaximumSize = new Size(_listWidth, _listMaxHeight);
            }
        }

        public AdvancedComboboxControl()
        {
            // Creates button and panel, which the code below configures.
            InitializeComponent();

            ComponentResourceManager resources = new ComponentResourceManager(typeof(AdvancedComboboxControl));
            // Arrow images come from the control's resources and are scaled to the current DPI.
            _openedImage = (Image)resources.GetObject("ArrowUp");
            _closedImage = (Image)resources.GetObject("ArrowDown");
            _openedImage = DpiScaling.ScaleToCurrentDpi(_openedImage, _openedImage.Size);
            _closedImage = DpiScaling.ScaleToCurrentDpi(_closedImage, _closedImage.Size);
            this.panel.Name = "panel";
            this.panel.Size = DpiScaling.ScaleToCurrentDpi(new Size(160, 30));
            // Panel height ranges from one row up to the maximum list height, with width fixed at
            // the list width.
            this.panel.MinimumSize = new Size(_listWidth, _lineHeight);
            this.panel.MaximumSize = new Size(_listWidth, _listMaxHeight);
            this.panel.AutoSizeMode = AutoSizeMode.GrowOnly;
            this.panel.BackColor = Color.White;
            listBox = new ListBox();
            this.listBox.Name = "listBox";
            this.listBox.Location = new Point(0, 0);
            this.listBox.Size = DpiScaling.ScaleToCurrentDpi(new Size(160, 30));
            // Anchored left and right so the list width follows the panel.
            this.listBox.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.listBox.BorderStyle = BorderStyle.None;
            this.listBox.BackColor = BackColor;
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.ListBox_SelectedIndexChanged);
            // Fixed owner drawing sends all painting to ListBox_DrawItem; IntegralHeight off lets
            // UpdateHeight set the height exactly.
            this.listBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBox.IntegralHeight = false;
            this.listBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
            this.listBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseMove);
            this.listBox.MouseLeave += new System.EventHandler(this.ListBox_MouseLeave);
            this.listBox.MouseClick += new MouseEventHandler(this.ListBox_MouseClick);
            this.listBox.ItemHeight = _lineHeight;
            this.panel.Controls.Add(listBox);
            // The popup hosts the panel; its Closed handler keeps the arrow state in sync when it
            // closes on its own.
            this.dropDown = new PopUpDropDown(this.panel, 0, 0) { IsDropDown = true };
            this.dropDown.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.DropDownClosed);
            this.EnabledChanged += new System.EventHandler(AdvancedCombobox_EnabledChanged);
            this.button.Image = _closedImage;
            // With no value yet, the button shows a single space.
            UpdateText();
        }

        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Scrolls so the selected row is the first visible one.
            listBox.TopIndex = listBox.SelectedIndex;
            // Written to the field directly; UpdateText below does what the Value setter would.
            _value = listBox.SelectedItem;
            UpdateText();
        }

        private void ListBox_MouseClick(object sender, MouseEventArgs e)
        {
            // Any click in the list closes the popup, and SelectedItemChanged is raised even when
            // the same item is clicked again, after the popup is already closed.
            dropDown.Close();
            SetState(false);
            if (SelectedItemChanged != null)
                SelectedItemChanged(this, e);
        }

        private void AdvancedCombobox_EnabledChanged(object sender, EventArgs e)
        {
            // Mirrors the control's Enabled state so the button paints its disabled look.
            button.Enabled = this.Enabled;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Toggles: a click while open closes the popup, otherwise it opens.
            if (_opened)
            {
                dropDown.Close();
                SetState(false);
            }
            else
            {
                // Resizes to the current item count before showing, e.g. 5 items at 30 pixels give
                // 150, capped at the panel maximum.
                UpdateHeight();
                dropDown.Show(button);
                SetState(true);
                // Focus moves to the list so the keyboard can change the selection.
                listBox.Focus();
            }

            // The control's own Click is raised after the toggle.
            OnClick(e);
        }

        private void DropDownClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // When the popup closes from a click outside this control, the arrow is reset here; if
            // the mouse is over the control, _opened stays true so the following button click is
            // taken as a close instead of reopening.
            if (!this.ClientRectangle.Contains(this.PointToClient(Control.MousePosition)))
            {
                SetState(false);
            }
        }

        /// <summary>
        /// Update height of the list.
        /// </summary>
        public void UpdateHeight()
        {
            (panel.Size, listBox.Size) = (new Size(_listWidth, Math.Min(listBox.Items.Count * _lineHeight, panel.MaximumSize.Height)),
                                                                     new Size(_listWidth, Math.Min(listBox.Items.Count * _lineHeight, panel.MaximumSize.Height)));
        }

        private void UpdateText()
        {
            // A null value shows a single space.
            button.Text = Value != null ? Value.ToString() : " ";
        }

        /// <summary>
        /// Button that paints its own background, optional rounded border, right-aligned arrow and
        /// left-aligned text.
        /// </summary>
        class AdvancedComboBoxButton : HoverButton
        {
            /// <summary>
            /// Set by mouse enter and leave and read in OnPaint to choose the hover color.
            /// </summary>
            bool _isHover;
            private Color _borderColor;
            private bool _isDrawBorder;
            
            public AdvancedComboBoxButton()            
            {
                MouseEnter += OnMouseEnter;
                MouseLeave += OnMouseLeave;
                _borderColor = Color.Black;
                _isDrawBorder = false;
                // Radius used for both the disabled fill and the border.
                CornerRadius = 4;
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            internal int CornerRadius { get; set; }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public Color BorderColor
            {
                get { return _borderColor; }
                set
                {
                    _borderColor = value;
                    Invalidate();
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public bool IsDrawBorder
            {
                get { return _isDrawBorder; }
                set
                {
                    _isDrawBorder = value;
                    Invalidate();
                }
            }

            void OnMouseLeave(object sender, EventArgs e)
            {
                _isHover = false;
            }

            void OnMouseEnter(object sender, EventArgs e)
            {
                _isHover = true;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                TextRenderingHint oldrenderhint = e.Graphics.TextRenderingHint;
                // HoverColor only while enabled and hovered; otherwise BackColor.
                Color color = (Enabled && _isHover) ? HoverColor : BackColor;
                e.Graphics.Clear(color);
                e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                // One-pixel inset rectangle used for the border and, inset once more, for the
                // disabled fill.
                Rectangle cliprect = new Rectangle(1, 1, Width - 2, Height - 2);
                if (!Enabled)
                {
                    // Disabled state: a light gray rounded fill inside the border.
                    Rectangle fillrect = new Rectangle(cliprect.X + 1, cliprect.Y + 1, cliprect.Width - 1, cliprect.Height - 1);
                    using (var hoverBrush = new SolidBrush(ActiveReports.Rendering.Tools.ColorExtension.ToColor("#F0F0F0")))
                    {
                        RoundedShapes.FillRound(e.Graphics, fillrect, hoverBrush, CornerRadius, CornerRadius, CornerRadius, CornerRadius);
                    }
                }

                if (IsDrawBorder)
                {
                    var oldMode = e.Graphics.SmoothingMode;
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    using (Pen borderPen = new Pen(BorderColor))
                    {
                        RoundedShapes.DrawRoundedRectangle(e.Graphics, borderPen, cliprect, new Size(CornerRadius, CornerRadius));
                    }
                    e.Graphics.SmoothingMode = oldMode;
                }

                TextFormatFlags flags = TextFormatFlags.VerticalCenter;
                // Bounds is docked at (0,0), so its width equals the button width; the image takes
                // the right edge, e.g. width 120 and a 16-pixel image put the arrow at x=104.
                var rect = Bounds;
                if (Image != null)
                {
                    rect.Width -= Image.Width;
                    if (Enabled)
                        e.Graphics.DrawImage(Image, new Rectangle(rect.Width, ((Height - Image.Height) / 2), Image.Width, Image.Height));
                    else
                        e.Graphics.DrawImage(ToolStripRenderer.CreateDisabledImage(Image), new Rectangle(rect.Width, ((Height - Image.Height) / 2), Image.Width, Image.Height));
                }

                if (!string.IsNullOrEmpty(Text))
                {
                    const int leftMargin = 3;
                    var pt = new Point(leftMargin, 0);
                    // Text area spans from the 3-pixel left margin up to the arrow minus another 3
                    // pixels, e.g. 104-3-3=98; disabled text is drawn in gray.
                    TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(pt, new Size(rect.Width - pt.X - leftMargin, Height)), (Enabled ? ForeColor : Color.FromArgb(100, 100, 100)), flags);
                }

                // Restores the text hint saved at the start of painting.
                e.Graphics.TextRenderingHint = oldrenderhint;
            }
        }

    }


}
