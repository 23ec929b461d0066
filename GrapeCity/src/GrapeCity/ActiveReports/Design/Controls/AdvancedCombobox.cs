/*
 * A drop-down picker: a button shows the selected item's text and an arrow, and clicking it shows
 * an owner-drawn ListBox inside a panel hosted by a PopUpDropDown. The ListBox holds the items and
 * the selection, and the wrapper properties forward to it or to the button. The _opened flag
 * changes only through SetState; it swaps the arrow image and decides whether a button click opens
 * or closes the popup. A mouse click on a list row closes the popup and raises
 * SelectedItemChanged, while DropDownClosed handles closes that come from elsewhere. The same file
 * also holds ArMessageBox, a modal dialog with an icon, a header and body text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// Advanced ComboBox control class.
    /// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal partial class AdvancedCombobox : UserControl
    {
		/// <summary>
		/// Fixed pixel height of each list row, scaled for the current vertical DPI. It sets
		/// ListBox.ItemHeight and is the unit that ListMaxHeight rounds to and UpdateHeight
		/// multiplies by.
		/// </summary>
		private int _lineHeight = DpiScaler.ScaleToCurrentDpiY(30);

		/// <summary>
		/// Gets or sets value indicating color of border of control.
		/// </summary>
		public Color BorderColor
		{
			get { return button.BorderColor; }
			set { button.BorderColor = value; }
		}

		/// <summary>
		/// Gets or sets value indicating whether or not to paint border of control.
		/// </summary>
		public bool IsDrawBorder
		{
			get { return button.IsDrawBorder; }
			set { button.IsDrawBorder = value; }
		}

		/// <summary>
		/// Gets or sets background color of selected list item.
		/// </summary>
		public Color SelectedItemBackColor { get; set; } = Color.FromArgb(175, 175, 175);

		/// <summary>
		/// Gets or sets value indicating color of list item on mouse pass.
		/// </summary>
		public Color HoverItemBackColor { get; set; } = Color.FromArgb(216, 216, 216);

		/// <summary>
		/// Index of the row under the pointer, or -1 when there is none. ListBox_MouseMove keeps it
		/// current, and ListBox_DrawItem paints that row in HoverItemBackColor.
		/// </summary>
		private int prevIndex = -1;

        /// <summary>
        /// Gets list element collection.
        /// </summary>
        public ListBox.ObjectCollection Items
        {
	        get { return listBox.Items; }
        }
        /// <summary>
        /// Gets or sets the currently selected item.
        /// </summary>
        public object SelectedItem
        {
	        get { return listBox.SelectedItem; }
	        set { listBox.SelectedItem = value; }
        }
        /// <summary>
        /// Gets or sets the index of the currently selected item.
        /// </summary>
        public int SelectedIndex
        {
            get { return listBox.SelectedIndex; }
            set { listBox.SelectedIndex = value; }
        }

        /// <summary>
        /// Gets or sets value indicating color of background of button.
        /// </summary>
        public Color HoverButtonColor
        {
            get { return button.HoverColor; }
            set { button.HoverColor = value; }
        }

		/// <summary>
		/// Does nothing when the state is unchanged; otherwise it records the state, shows the up
		/// arrow when opened and the down arrow when closed, and repaints.
		/// </summary>
		private void SetState(bool opened)
		{
			if (this._opened == opened)
			{
				return;
			}

			this._opened = opened;
			button.Image = this._opened ? _openedImage : _closedImage;
			Invalidate();
		}

		private void ListBox_MouseLeave(object sender, EventArgs e)
		{
			// Clearing the hover index and repainting the whole list removes the hover highlight
			// once the pointer leaves.
			prevIndex = -1;
			listBox.Invalidate();
		}

		private void ListBox_MouseMove(object sender, MouseEventArgs e)
		{
			// The cursor position is mapped into list coordinates; IndexFromPoint yields
			// ListBox.NoMatches (-1) over empty space below the last row.
			var index = listBox.IndexFromPoint(listBox.PointToClient(Cursor.Position));
			// Only the rows whose hover state changed, the old one and the new one, are repainted
			// rather than the whole list.
			if (index != prevIndex)
			{
				if (prevIndex >= 0)
				{
					listBox.Invalidate(listBox.GetItemRectangle(prevIndex));
				}

				if (index >= 0)
				{
					listBox.Invalidate(listBox.GetItemRectangle(index));
				}
				prevIndex = index;
			}
		}

		private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// A negative index means there is no item to draw, as happens for an empty list.
			if (e.Index < 0)
			{
				return;
			}

			var itemFont = new Font(Font.FontFamily, 12, Font.Style);

			// For a selected row the arguments are rebuilt with the Selected bit cleared by XOR
			// and with SelectedItemBackColor as the back color, so DrawBackground paints that
			// color instead of the system highlight.
			if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				e = new DrawItemEventArgs(e.Graphics, itemFont, e.Bounds, e.Index, e.State ^ DrawItemState.Selected, ForeColor, SelectedItemBackColor);
			}

			e.DrawBackground();
			// Hover wins over selection: the row is filled with HoverItemBackColor when the
			// pointer is over it, and otherwise with the back color chosen above.
			using (var brush = new SolidBrush(e.Index == prevIndex ? HoverItemBackColor : e.BackColor))
			{
				e.Graphics.FillRectangle(brush, e.Bounds);
			}
			DrawItem(listBox.Items[e.Index].ToString(), e);
		}

		/// <summary>
		/// Draws item contents.
		/// </summary>
		/// <param name="value">Item string value.</param>
		/// <param name="e">Event args.</param>
		protected virtual void DrawItem(string value, DrawItemEventArgs e)
		{
			// The Graphics object is shared with the rest of the list's painting, so its smoothing
			// and text hints are saved here and restored after drawing.
			var smoothingMode = e.Graphics.SmoothingMode;
			var textRenderingHint = e.Graphics.TextRenderingHint;
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

			using (Brush brush = new SolidBrush(ForeColor))
			{
				var nowrap = StringFormatFlags.NoWrap;
				// Text is centered vertically and kept on a single line, so a long value is not
				// wrapped into a second line of the row.
				var format = new StringFormat { LineAlignment = StringAlignment.Center, FormatFlags = nowrap };
				e.Graphics.DrawString(value, Font, brush, e.Bounds, format);
			}
			e.Graphics.TextRenderingHint = textRenderingHint;
			e.Graphics.SmoothingMode = smoothingMode;
		}

		/// <summary>
		/// Occurs whenever value of element is changed.
		/// </summary>
		public event EventHandler SelectedItemChanged;

		/// <summary>
		/// Gets or sets font of button and list.
		/// </summary>
		public new Font Font
		{
				// Hides UserControl.Font. The value lives on the button, and DrawItem reads it for
				// the list rows too.
				get { return button.Font; }
				set { button.Font = value; }
		}

		/// <summary>
		/// Gets or sets foreground color of button and list items..
		/// </summary>
		public Color ForeColor
		{
			get { return button.ForeColor; }
			set { button.ForeColor = value; }
		}

		/// <summary>
		/// Starts as the system control color; BackColor returns this field rather than the
		/// inherited value.
		/// </summary>
		private Color _backColor = Color.FromKnownColor(KnownColor.Control);

		/// <summary>
		/// Gets or sets background color of button and list.
		/// </summary>
		public Color BackColor
		{
			get { return _backColor; }
			set
			{
				// The setter pushes the color to both the button and the list so the two stay in
				// step.
				_backColor = value;
				button.BackColor = _backColor;
				listBox.BackColor = _backColor;
			}
		}

		private int _listWidth = DpiScaler.ScaleToCurrentDpiX(200);
		/// <summary>
		/// Gets or sets value indicating the width of the list.
		/// </summary>
		public int ListWidth
		{
			get { return _listWidth; }
			set
			{
				// The value is taken in unscaled pixels and stored after DPI scaling, so the
				// getter returns the scaled width.
				_listWidth = DpiScaler.ScaleToCurrentDpiX(value);
				// Minimum and maximum width are both set to the new width, so the panel cannot be
				// resized away from it; the existing minimum height is kept.
				panel.MaximumSize = new Size(_listWidth, _listMaxHeight);
				panel.MinimumSize = new Size(_listWidth, panel.MinimumSize.Height);
				panel.Size = new Size(_listWidth, this.Size.Height);
			}
		}

		private int _listMaxHeight = DpiScaler.ScaleToCurrentDpiY(330);
		/// <summary>
		/// Gets or sets value indicating the max height of the list.
		/// </summary>
		public int ListMaxHeight
		{
			get { return _listMaxHeight; }
			set
			{
				// The scaled height is rounded up to a whole number of rows. For example, if
				// scaling gives 100 and _lineHeight is 30, then 100/30 = 3.33 rounds up to 4 and
				// the cap becomes 120. The decimal cast keeps the division from truncating.
				_listMaxHeight = ((int)Math.Ceiling(((decimal)DpiScaler.ScaleToCurrentDpiY(value) / _lineHeight)) * _lineHeight);
				panel.MaximumSize = new Size(_listWidth, _listMaxHeight);
			}
		}

		/// <summary>
		/// Gets a reference to inner ListBox.
		/// </summary>
		internal ListBox InnerListBox => listBox;

        /// <summary>
        /// Advanced ComboBox control class.
        /// </summary>
        public AdvancedCombobox()
        {
            // InitializeComponent must run first because it creates button and panel, which the
            // rest of the constructor configures.
            InitializeComponent();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedCombobox));
            _openedImage = (Image)resources.GetObject("ArrowUp");
            _closedImage = (Image)resources.GetObject("ArrowDown");
            // Both arrow images are rescaled to the current DPI once here; SetState later only
            // switches between them.
            _openedImage = DpiScaler.ScaleToCurrentDpi(_openedImage, _openedImage.Size);
            _closedImage = DpiScaler.ScaleToCurrentDpi(_closedImage, _closedImage.Size);

			panel.Name = "panel";
			panel.Size = DpiScaler.ScaleToCurrentDpi(new Size(160, 30));
			// The panel is held to the list width and at least one row in height, and its height
			// is capped by _listMaxHeight.
			panel.MinimumSize = new Size(_listWidth, _lineHeight);
			panel.MaximumSize = new Size(_listWidth, _listMaxHeight);
			panel.AutoSizeMode = AutoSizeMode.GrowOnly;
			panel.BackColor = Color.White;

			// The ListBox is built in code rather than in InitializeComponent, and it is placed
			// inside the panel that the popup hosts.
			listBox = new ListBox();
			listBox.Name = "listBox";
			listBox.Location = new Point(0, 0);
			listBox.Size = DpiScaler.ScaleToCurrentDpi(new Size(160, 30));
			listBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			listBox.BorderStyle = BorderStyle.None;
			listBox.BackColor = BackColor;
			listBox.SelectedIndexChanged += ListBox_SelectedIndexChanged;
			// Owner-drawn fixed rows make ListBox_DrawItem paint every row at ItemHeight. Turning
			// IntegralHeight off lets UpdateHeight set an exact height that is not forced to whole
			// rows.
			listBox.DrawMode = DrawMode.OwnerDrawFixed;
			listBox.IntegralHeight = false;
			listBox.DrawItem += ListBox_DrawItem;
			listBox.MouseMove += ListBox_MouseMove;
			listBox.MouseLeave += ListBox_MouseLeave;
			listBox.MouseClick += ListBox_MouseClick;
			listBox.ItemHeight = _lineHeight;

			panel.Controls.Add(listBox);

			// The popup wraps the panel, so it is created after the list has been added to that
			// panel.
			dropDown = new PopUpDropDown(panel, 0, 0)
	        {
		        IsDropDown = true
	        };
	        dropDown.Closed += DropDownClosed;
			// Enabling or disabling the control is mirrored onto the button, which then paints its
			// disabled look.
			EnabledChanged += AdvancedCombobox_EnabledChanged;
            button.Image = _closedImage;
        }

		private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Scrolls so the selected row is the first visible one, then copies its text onto the
			// button.
			listBox.TopIndex = listBox.SelectedIndex;
			UpdateText();
		}

		private void ListBox_MouseClick(object sender, MouseEventArgs e)
		{
			// SelectedItemChanged is raised only here, on a mouse click in the list. Setting
			// SelectedIndex or SelectedItem from code updates the button text but raises no event.
			dropDown.Close();
			SetState(false);
			SelectedItemChanged?.Invoke(this, e);
		}

		private void AdvancedCombobox_EnabledChanged(object sender, EventArgs e)
		{
			button.Enabled = Enabled;
		}

        private void button1_Click(object sender, EventArgs e)
        {
            // A click while opened closes the popup. Otherwise the list is first resized to its
            // item count, then shown under the button and focused for keyboard use.
            if (_opened)
            {
                dropDown.Close();
                SetState(false);
            }
            else
            {
                UpdateHeight();
                dropDown.Show(button);
                SetState(true);
                listBox.Focus();
            }
            // Either way the control's own Click event is raised with the button's arguments.
            this.OnClick(e);
        }

        private void DropDownClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // The popup also closes on clicks elsewhere. When the pointer is over this control the
            // state stays opened, so the button's Click handler that follows sees _opened and
            // closes the list instead of reopening it.
            if (!(ClientRectangle.Contains(PointToClient(Control.MousePosition))))
                SetState(false);
        }

        /// <summary>
        /// Method for update height of list.
        /// </summary>
	    public void UpdateHeight()
	    {
			// The height is item count times row height, capped by the panel's maximum. With
			// _lineHeight 30 and a 330 cap, 5 items give 150, while 20 items give 600, which is
			// cut to 330 and the list scrolls.
			panel.Size = listBox.Size = new Size(_listWidth, Math.Min(listBox.Items.Count * _lineHeight, panel.MaximumSize.Height));
	    }

		private void UpdateText()
        {
            // With no selection the text falls back to a single space, the same text the designer
            // assigns.
            button.Text = listBox.SelectedItem != null ? listBox.SelectedItem.ToString() : " ";
        }

		/// <summary>
		/// Advanced buttom class.
		/// </summary>
		private class AdvancedComboBoxButton : HoverButton
	    {
		    /// <summary>
		    /// Set on MouseEnter and cleared on MouseLeave; together with Enabled, OnPaint uses it
		    /// to choose between HoverColor and BackColor.
		    /// </summary>
		    private bool _isHover;
		    private Color _borderColor;
		    private bool _isDrawBorder;

		    public AdvancedComboBoxButton()
			{
				MouseEnter += OnMouseEnter;
				MouseLeave += OnMouseLeave;
				_borderColor = Color.Black;
				_isDrawBorder = false;
				CornerRadius = 4;
			}

			/// <summary>
			/// Gets or sets value indicating the radius of button corner. 
			/// </summary>
			internal int CornerRadius { get; set; }

			/// <summary>
			/// Gets or sets value indicating color of border of control.
			/// </summary>
			public Color BorderColor
			{
				get { return _borderColor; }
				set
				{
					_borderColor = value;
					// Both appearance setters repaint, so a change shows at once.
					Invalidate();
				}
			}

			/// <summary>
			/// Gets or sets value indicating whether or not to paint border of control.
			/// </summary>
			public bool IsDrawBorder
			{
				get { return _isDrawBorder; }
				set
				{
					_isDrawBorder = value;
					Invalidate();
				}
			}

			private void OnMouseLeave(object sender, EventArgs e)
			{
				_isHover = false;
			}

			private void OnMouseEnter(object sender, EventArgs e)
			{
				_isHover = true;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				var hint = e.Graphics.TextRenderingHint;
				var color = (Enabled && _isHover) ? HoverColor : BackColor;
				e.Graphics.Clear(color);
				e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				// r is inset one pixel on each side so the rounded border stays inside the
				// control; the disabled fill uses a further one-pixel inset.
				Rectangle r = new Rectangle(1, 1, Width - 2, Height - 2);
				if (!Enabled)
				{
					Rectangle rec = new Rectangle(r.X + 1, r.Y + 1, r.Width - 1, r.Height - 1);
					// A disabled button gets a fixed light gray rounded fill over the cleared
					// background.
					using (var brush = new SolidBrush(ColorExtension.ToColor("#F0F0F0")))
					{
						GraphicsUnitConverter.FillRound(e.Graphics, rec, brush, CornerRadius, CornerRadius, CornerRadius, CornerRadius);
					}
				}
				if (IsDrawBorder)
				{
					var smoothing = e.Graphics.SmoothingMode;
					e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

					using (Pen pen = new Pen(BorderColor))
					{
						GraphicsUnitConverter.DrawRoundedRectangle(e.Graphics, pen, r, new Size(CornerRadius, CornerRadius));
					}
					e.Graphics.SmoothingMode = smoothing;
				}

				var flags = TextFormatFlags.VerticalCenter;
				// Only the width of Bounds is used, and subtracting the image width gives the x
				// where the arrow is drawn flush to the right edge. For example, Width 120, Height
				// 40 and a 16-pixel image put the image at (104, 12), and the text box runs from x
				// 3 with width 120 - 16 - 3 - 3 = 98.
				var rect = Bounds;
				if (Image != null)
				{
					rect.Width -= Image.Width;
					
					// In the disabled state a grayed copy made by
					// ToolStripRenderer.CreateDisabledImage is drawn instead.
					if (Enabled)
						e.Graphics.DrawImage(Image, new Rectangle(rect.Width, (Height - Image.Height) / 2, Image.Width, Image.Height));
					else
						e.Graphics.DrawImage(ToolStripRenderer.CreateDisabledImage(Image), new Rectangle(rect.Width, (Height - Image.Height) / 2, Image.Width, Image.Height));
				}

				if (!string.IsNullOrEmpty(Text))
				{
					const int pad = 3;
					var padVector = new Point(pad, 0);

					// The text is vertically centered and drawn in ForeColor, or in a fixed gray
					// when the button is disabled.
					TextRenderer.DrawText(
						e.Graphics, Text, Font,
						new Rectangle(padVector, new Size(rect.Width - padVector.X - pad, Height)),
						Enabled ? ForeColor : Color.FromArgb(100, 100, 100),
						flags);
				}
				// The caller's text hint is restored here; the smoothing mode was already restored
				// inside the border branch.
				e.Graphics.TextRenderingHint = hint;
			}
	    }
	}

	internal partial class ArMessageBox : Form
	{
		internal ArMessageBox(string text, string header, string caption, MessageBoxIcon icon)
	    {
		    InitializeComponent();
			// The application default font replaces the font assigned in InitializeComponent.
			Font = DefaultFontFactory.ApplicationDefaultFont;

		    // Asterisk, Exclamation and Hand share values with Information, Warning and Error, so
		    // those members map here too. Any other icon, such as Question, leaves the picture
		    // empty.
		    switch (icon)
		    {
			    case MessageBoxIcon.Asterisk:
				    pictureBox.Image = SystemIcons.Information.ToBitmap();
				    break;
			    case MessageBoxIcon.Exclamation:
				    pictureBox.Image = SystemIcons.Warning.ToBitmap();
				    break;
			    case MessageBoxIcon.Hand:
				    pictureBox.Image = SystemIcons.Error.ToBitmap();
				    break;
			    default:
				    pictureBox.Image = null;
				    break;
		    }

		    // The caption becomes the window title, while header and text fill the two labels.
		    Text = caption;
		    headerLbl.Text = header;
		    textLbl.Text = text;
	    }

	    /// <summary>
	    /// Hides Form.Show. It builds the dialog and shows it modally over owner, returning once
	    /// the user closes it.
	    /// </summary>
	    public new static void Show(IWin32Window owner, string text, string header, string caption, MessageBoxIcon icon)
	    {
		    var form = new ArMessageBox(text, header, caption, icon);
		    form.ShowDialog(owner);
	    }
    }
}
