/*
 * Works like a combo box built from two parts: a button that shows the current selection and a
 * list box hosted in a pop-up drop-down. Clicking the button sizes the list to its item count,
 * shows the pop-up and swaps the arrow image. Clicking an item closes the pop-up and raises
 * SelectedItemChanged. Selection changes in the list box update the button caption. The list box
 * is owner-drawn so the hovered item and the selected item get their own background colors. Font,
 * ForeColor, border and hover color are kept on the inner button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win;
using static GrapeCity.ActiveReports.Viewer.Win.Internal.DpiScaling;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <exclude/>
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	internal class AdvancedCombobox : UserControl
	{
		/// <summary>
		/// Height of one list row in pixels, scaled for the current DPI; it is the list box item
		/// height and the unit that UpdateHeight and ListMaxHeight work in.
		/// </summary>
		private int _lineHeight = DpiScaler.ScaleToCurrentDpiY(30);
		private PopUpDropDown dropDown;
		private ListBox listBox;
		private System.ComponentModel.IContainer components;
		private AdvancedComboBoxButton button;
		/// <summary>
		/// Container handed to the pop-up drop-down; it holds the list box, and its minimum and
		/// maximum sizes bound how large the drop-down list can grow.
		/// </summary>
		private PopUpPanel panel;

		internal ListBox InnerListBox
		{
			get
			{
				return listBox;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool IsDrawBorder
		{
			get
			{
				return button.IsDrawBorder;
			}
			set
			{
				button.IsDrawBorder = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BorderColor
		{
			get
			{
				return button.BorderColor;
			}
			set
			{
				button.BorderColor = value;
			}
		}

		public ListBox.ObjectCollection Items
		{
			get
			{
				return listBox.Items;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public object SelectedItem
		{
			get
			{
				return listBox.SelectedItem;
			}
			set
			{
				listBox.SelectedItem = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int SelectedIndex
		{
			get
			{
				return listBox.SelectedIndex;
			}
			set
			{
				listBox.SelectedIndex = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color SelectedItemBackColor { get; set; } = Color.FromArgb(175, 175, 175);

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color HoverItemBackColor { get; set; } = Color.FromArgb(216, 216, 216);

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color HoverButtonColor
		{
			get
			{
				return button.HoverColor;
			}
			set
			{
				button.HoverColor = value;
			}
		}
		private Image _openedImage;
		private Image _closedImage;
		/// <summary>
		/// Whether the drop-down is shown; only SetState changes it, which keeps the arrow image in
		/// step with it.
		/// </summary>
		private bool _opened;

		/// <summary>
		/// Does nothing when the state is unchanged, so repeated close calls neither swap the image
		/// nor repaint again.
		/// </summary>
		private void SetState(bool value)
		{
			if (_opened != value)
			{
				_opened = value;
				button.Image = _opened ? _openedImage : _closedImage;
				Invalidate();
			}
		}

		/// <summary>
		/// Index of the list item under the mouse, or -1 when there is none; ListBox_DrawItem uses
		/// it to choose the hover background.
		/// </summary>
		private int prevIndex = -1;

		private void ListBox_MouseLeave(object sender, EventArgs e)
		{
			// Clearing the index and repainting the whole list removes the hover highlight once
			// the pointer leaves.
			prevIndex = -1;
			listBox.Invalidate();
		}

		private void ListBox_MouseMove(object sender, MouseEventArgs e)
		{
			// Uses the current cursor position rather than the event point; IndexFromPoint returns
			// -1 when no item lies under it.
			var index = listBox.IndexFromPoint(listBox.PointToClient(Cursor.Position));
			if (index != prevIndex)
			{
				// Only the old and new hover rows are repainted, e.g. moving from row 2 to row 3
				// invalidates just those two item rectangles.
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
			// Index is -1 when there is no item to draw, such as in an empty list.
			if (e.Index < 0)
			{
				return;
			}

			var drawFont = new Font(Font.FontFamily, 12, Font.Style);

			// For a selected item the event args are rebuilt with the Selected flag cleared by XOR
			// and SelectedItemBackColor as background, so DrawBackground paints the custom color
			// rather than the system highlight.
			if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				e = new DrawItemEventArgs(e.Graphics, drawFont,
				e.Bounds, e.Index, e.State ^ DrawItemState.Selected, ForeColor, SelectedItemBackColor);
			}

			e.DrawBackground();
			// Hover wins over selection: this fill covers whatever DrawBackground painted.
			var backColor = e.Index == prevIndex ? HoverItemBackColor : e.BackColor;
			using (var backgroundBrush = new SolidBrush(backColor))
			{
				e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
			}
			DrawItem(listBox.Items[e.Index].ToString(), e);
		}

		/// <summary>
		/// Draws the text vertically centered and unwrapped, using the control's Font and
		/// ForeColor; smoothing and text hints are saved first and restored after, since the
		/// Graphics object belongs to the list box's paint pass.
		/// </summary>
		protected virtual void DrawItem(string data, DrawItemEventArgs e)
		{
			var prevSmoothing = e.Graphics.SmoothingMode;
			var prevRendering = e.Graphics.TextRenderingHint;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			using (Brush b = new SolidBrush(ForeColor))
			{
				var s = new StringFormat {LineAlignment = StringAlignment.Center, FormatFlags =  StringFormatFlags.NoWrap};
				e.Graphics.DrawString(data, Font, b, e.Bounds, s);
			}
			e.Graphics.TextRenderingHint = prevRendering;
			e.Graphics.SmoothingMode = prevSmoothing;
		}
		/// <summary>
		/// Raised only from a mouse click on a list item, not when SelectedIndex or SelectedItem is
		/// set in code.
		/// </summary>
		private EventHandler selectedItemChanged;
		public event EventHandler SelectedItemChanged
		{
			add
			{
				selectedItemChanged += value;
			}
			remove
			{
				selectedItemChanged -= value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public new Font Font
		{
			get
			{
				return button.Font;
			}
			set
			{
				button.Font = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public new Color ForeColor
		{
			get
			{
				return button.ForeColor;
			}
			set
			{
				button.ForeColor = value;
			}
		}

		/// <summary>
		/// Kept here and pushed to both the button and the list box whenever it is set.
		/// </summary>
		private Color _backColor = Color.FromKnownColor(KnownColor.Control);
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public new Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
				button.BackColor = _backColor;
				listBox.BackColor = _backColor;
			}
		}

		private int _listWidth = DpiScaler.ScaleToCurrentDpiX(200);

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int ListWidth
		{
			get
			{
				return _listWidth;
			}
			set
			{
				// The value is taken in 96-DPI pixels and scaled on set, so the getter returns the
				// scaled width; the panel's minimum and maximum widths both become this width,
				// fixing the pop-up width.
				_listWidth = DpiScaler.ScaleToCurrentDpiX(value);
				panel.MaximumSize = new Size(_listWidth, _listMaxHeight);
				panel.MinimumSize = new Size(_listWidth, panel.MinimumSize.Height);
				// The height here is the combo's own height; UpdateHeight sets the real list
				// height before each opening.
				panel.Size = new Size(_listWidth, Size.Height);
			}
		}

		private int _listMaxHeight = DpiScaler.ScaleToCurrentDpiY(330);

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int ListMaxHeight
		{
			get
			{
				return _listMaxHeight;
			}
			set
			{
				// Rounds the scaled height up to whole rows: at 96 DPI with 30-pixel rows, 100
				// becomes ceil(100/30)=4 rows, i.e. 120 pixels, so the list never ends in a
				// partial row.
				_listMaxHeight = (int)(Math.Ceiling((decimal)DpiScaler.ScaleToCurrentDpiY(value) / _lineHeight) * _lineHeight);
				panel.MaximumSize = new Size(_listWidth, _listMaxHeight);
			}
		}

		public AdvancedCombobox()
		{
			// Must run first, since it creates the button and panel that the rest of the
			// constructor configures.
			InitializeComponent();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedCombobox));

			_openedImage =
				(Image)resources.GetObject("ArrowUp");
			_closedImage =
				(Image)resources.GetObject("ArrowDown");

			// dpi scale
			_openedImage = _openedImage.ScaleToCurrentDpi(_openedImage.Size);
			// The arrow images are scaled once here; SetState only switches between these two
			// instances.
			_closedImage = _closedImage.ScaleToCurrentDpi(_closedImage.Size);

			panel.Name = "panel";
			panel.Size = new Size(160, 30).ScaleToCurrentDpi();
			panel.MinimumSize = new Size(_listWidth, _lineHeight);
			panel.MaximumSize = new Size(_listWidth, _listMaxHeight);
			panel.AutoSizeMode = AutoSizeMode.GrowOnly;
			panel.BackColor = Color.White;

			listBox = new ListBox();
			listBox.Name = "listBox";
			listBox.Location = new Point(0, 0);
			listBox.Size = new Size(160, 30).ScaleToCurrentDpi();
			listBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			listBox.BorderStyle = BorderStyle.None;
			listBox.BackColor = BackColor;
			listBox.SelectedIndexChanged += ListBox_SelectedIndexChanged;
			listBox.DrawMode = DrawMode.OwnerDrawFixed;
			// IntegralHeight is off so the list box keeps the exact height UpdateHeight gives it
			// instead of snapping to whole rows.
			listBox.IntegralHeight = false;
			listBox.DrawItem += ListBox_DrawItem;
			listBox.MouseMove += ListBox_MouseMove;
			listBox.MouseLeave += ListBox_MouseLeave;
			listBox.MouseClick += ListBox_MouseClick;
			// Matching ItemHeight to _lineHeight makes item count times _lineHeight in
			// UpdateHeight equal the list's full height.
			listBox.ItemHeight = _lineHeight;
			panel.Controls.Add(listBox);

			dropDown = new PopUpDropDown(panel, 0, 0);
			dropDown.IsDropDown = true;
			dropDown.Closed += dropDown_Closed;

			EnabledChanged += AdvancedCombobox_EnabledChanged;
			button.Image = _closedImage;
		}

		private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Scrolls the selected item to the top of the visible list and refreshes the button
			// caption.
			listBox.TopIndex = listBox.SelectedIndex;
			UpdateText();
		}

		private void ListBox_MouseClick(object sender, MouseEventArgs e)
		{
			dropDown.Close();
			SetState(false);
			if (selectedItemChanged != null)
			{
				selectedItemChanged(this, e);
			}
		}

		private void AdvancedCombobox_EnabledChanged(object sender, EventArgs e)
		{
			button.Enabled = Enabled;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			if (_opened)
			{
				dropDown.Close();
				SetState(false);
			}
			else
			{
				UpdateHeight();
				// The height is recomputed before each opening so items added since the last one
				// are counted; focus moves to the list so it receives keyboard input.
				dropDown.Show(button);
				SetState(true);
				listBox.Focus();
			}
			// Raises this control's own Click after the button has toggled the pop-up.
			OnClick(e);
		}

		/// <summary>
		/// When the pop-up closes because of a click outside the control, the state is reset. If
		/// the pointer is over this control, the state stays open so the following button click
		/// closes it instead of reopening the pop-up.
		/// </summary>
		void dropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			if (!ClientRectangle.Contains(PointToClient(Control.MousePosition)))
			{
				SetState(false);
			}
		}

		public void UpdateHeight()
		{
			// E.g. 5 items of 30 pixels request 150 pixels, while 20 items request 600 and are
			// capped at the panel's maximum height (330 at 96 DPI); with no items the requested
			// height is zero.
			listBox.Size = panel.Size = new Size(_listWidth, Math.Min(listBox.Items.Count * _lineHeight, panel.MaximumSize.Height));
		}

		private void UpdateText()
		{
			// With no selection the caption falls back to a single space, the same text
			// InitializeComponent starts with.
			button.Text = listBox.SelectedItem != null ? listBox.SelectedItem.ToString() : " ";
		}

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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedCombobox));
			this.button = new AdvancedComboBoxButton();
			this.panel = new PopUpPanel();
			this.SuspendLayout();
			// 
			// button
			// 
			this.button.Active = false;
			this.button.ActiveColor = Color.Empty;
			this.button.ActiveFontColor = Color.Black;
			this.button.BackColor = Color.FromArgb(241, 241, 241);
			this.button.HoverColor = Color.FromArgb(216, 216, 216);
			this.button.Dock = DockStyle.Fill;
			this.button.Image = (Image)resources.GetObject("button.Image");
			this.button.Text = " ";
			this.button.Location = new Point(0, 0);
			this.button.MinimumSize = new Size(50, 20);
			this.button.Name = "button";
			this.button.NonActiveColor = Color.Empty;
			this.button.NonActiveFontColor = Color.Black;
			this.button.Size = new Size(120, 40);
			this.button.TabIndex = 0;
			this.button.UseVisualStyleBackColor = false;
			this.button.Click += new System.EventHandler(this.button1_Click);
			// 
			// AdvancedCombobox
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.button);
			this.Name = "AdvancedCombobox";
			this.Size = new Size(120, 40);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Button that paints its own background, an optional rounded border, the image at the
		/// right edge and the text at the left; the hover flag comes from the mouse enter and leave
		/// events.
		/// </summary>
		private class AdvancedComboBoxButton : HoverButton
		{
			public AdvancedComboBoxButton()
			{
				this.MouseEnter += new System.EventHandler(this.OnMouseEnter);
				this.MouseLeave += new System.EventHandler(this.OnMouseLeave);
				this._borderColor = Color.Black;
				this._isDrawBorder = false;
				CornerRadius = 4;
			}

			private bool _isHover;
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			internal int CornerRadius { get; set; }

			private Color _borderColor;

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public Color BorderColor
			{
				get
				{
					return this._borderColor;
				}
				set
				{
					this._borderColor = value;
					this.Invalidate();
				}
			}

			private bool _isDrawBorder;

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public bool IsDrawBorder
			{
				get
				{
					return this._isDrawBorder;
				}
				set
				{
					this._isDrawBorder = value;
					this.Invalidate();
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
				var prevRendering = e.Graphics.TextRenderingHint;
				// The hover color is used only while enabled and under the pointer.
				Color back = Enabled && _isHover ? HoverColor : BackColor;
				e.Graphics.Clear(back);
				e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				// The border rectangle is inset one pixel from each edge of the client area.
				var rect = new Rectangle(1, 1, Width - 2, Height - 2);
				if (!Enabled)
				{
					var disabledRect = new Rectangle(rect.X + 1, rect.Y + 1, rect.Width - 1, rect.Height - 1);
					using (var br = new SolidBrush("#F0F0F0".ToColor()))
					{
						e.Graphics.FillRound(disabledRect, br, CornerRadius, CornerRadius, CornerRadius, CornerRadius);
					}
				}
				if (IsDrawBorder)
				{
					var prevSmoothing = e.Graphics.SmoothingMode;
					e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

					using (var pen = new Pen(BorderColor))
					{
						e.Graphics.DrawRoundedRectangle(pen, rect, new Size(CornerRadius, CornerRadius));
					}

					e.Graphics.SmoothingMode = prevSmoothing;
				}

				var flags = TextFormatFlags.VerticalCenter;
				// Only the width of Bounds is used: e.g. width 120 with a 16-pixel image puts the
				// image at x 104, and the text then runs from x 3 with width 98.
				var textBounds = Bounds;

				if (Image != null)
				{
					textBounds.Width -= Image.Width;
					if (Enabled)
					{
						e.Graphics.DrawImage(Image, new Rectangle(textBounds.Width, (Height - Image.Height) / 2, Image.Width, Image.Height));
					}
					else
					{
						e.Graphics.DrawImage(ToolStripRenderer.CreateDisabledImage(Image), new Rectangle(textBounds.Width, (Height - Image.Height) / 2, Image.Width, Image.Height));
					}
				}

				if (!string.IsNullOrEmpty(Text))
				{
					var margin = 3;

					var textLocation = new Point(margin, 0);
					var textRect = new Rectangle(textLocation,
						new Size(textBounds.Width - textLocation.X - margin, Height));

					TextRenderer.DrawText(e.Graphics, Text, Font,
						textRect,
						Enabled ? ForeColor : Color.FromArgb(100, 100, 100),
						 flags
						);
				}
				// Restores the text hint that was changed for this paint pass.
				e.Graphics.TextRenderingHint = prevRendering;
			}
		}
	}
}
