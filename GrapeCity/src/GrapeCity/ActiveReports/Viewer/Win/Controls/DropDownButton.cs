/*
 * A flat button that opens and closes a PopUpDropDown built around the assigned PopUpPanel, using
 * Active to record whether the popup is shown. A click calls HidePopUp when Active is true and
 * OpenPopUp otherwise, unless ClickAllow is false. When the popup closes by some other route,
 * Active is cleared only if the mouse is outside the button. Otherwise the click that dismissed
 * the popup reaches the button while still active, and it runs HidePopUp instead of reopening the
 * popup. OnPaint draws the fill, an optional left image, the text, and an arrow at the right edge
 * chosen by Active.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	public class DropDownButton : HoverButton
	{
		private Image _activeImage;
		private Image _inActiveImage;
		private bool _isHover;

		/// <summary>
		/// Passed to the popup as IsDropDown, and it decides which arrow resource counts as the
		/// active one.
		/// </summary>
		private bool _openedDown;

		private int _panelVerticalOffset;
		private int _panelHorizontalOffset;
		private bool _isActive;
        /// <summary>
        /// Gets or set if the button is in active state 
        /// </summary>
        public override bool Active
        {
            get => _isActive;
            // The setter repaints only on a real change, so the arrow image swaps without
            // redundant invalidation.
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets and sets whether to show arrow
        /// </summary>
        public bool ShowArrow { get; set; }

        private PopUpDropDown _dropDown;

		/// <summary>
		/// When false, clicks are ignored entirely, so the popup can neither open nor close from
		/// the button.
		/// </summary>
		public bool ClickAllow = true;

		/// <summary>
		/// Action will be called before showing of the pop up
		/// </summary>
		public System.Action BeforeShowAction;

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
			
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DropDownButton));
			// The arrow pair is mirrored by direction: with openedDown true, ArrowUp shows while
			// active and ArrowDown while inactive; with false, the reverse.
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
			// This check comes first, so a disallowed click leaves Active and the popup untouched.
			if(!ClickAllow)
			{
				return;
			}
			if (Active)
			{
				HidePopUp();
			}
			else//Open
			{
				OpenPopUp();
			}
		}

		#region Popup

		private PopUpPanel _panel;
		public PopUpPanel PopUpPanel
		{
			get => _panel;
            set
			{
				// A null value is stored but creates no popup, so OpenPopUp does nothing until a
				// non-null panel is set. Each non-null assignment builds a new PopUpDropDown using
				// the offsets captured in the constructor.
				_panel = value;

				if (_panel == null)
				{
					return;
				}

				_dropDown = new PopUpDropDown(_panel, _panelVerticalOffset, _panelHorizontalOffset)
				{
					IsDropDown = _openedDown
				};
				_dropDown.Closed += _dropDown_Closed;
			}
		}

		private void _dropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// Active stays true when the closing click landed on the button, so the following
			// Click runs HidePopUp rather than reopening.
			if(!ClientRectangle.Contains(PointToClient(MousePosition)))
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

			// The callback runs before Show, so it can prepare the panel's contents before they
			// appear.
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

		#region draw
		protected override void OnPaint(PaintEventArgs e)
		{
			// A 10-pixel value that caps the image's left inset and pads the gap between the image
			// and the text.
			int offset = 10;

			Color fillColor = Enabled && _isHover ? HoverColor : BackColor;
			e.Graphics.Clear(fillColor);

			e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
			
			using (SolidBrush br = new SolidBrush(fillColor))
			{
				e.Graphics.FillRectangle(br, new Rectangle(0, 0, Width, Height));
			}

			if (Image != null)
			{
				if (Enabled)
				{
					// The image is centred but kept at most 10 px from the left. For example,
					// Width 100 with a 16 px image gives ceil(42)=42, clamped to 10. Width 24
					// gives ceil(4)=4, which stays centred.
					e.Graphics.DrawImage(Image, new Rectangle(Math.Min((int)Math.Ceiling((Width - Image.Width)/2f), offset), 
						(Height - Image.Height)/2,
						Image.Width, Image.Height));
				}
				else
				{
					e.Graphics.DrawImage(ToolStripRenderer.CreateDisabledImage(Image),
						new Rectangle(Math.Min((int)Math.Ceiling((Width - Image.Width)/2f), offset),
							(Height - Image.Height)/2,
							Image.Width, Image.Height));
				}				
			}

			// No arrow is drawn or reserved for unless ShowArrow is set.
			Image img = ShowArrow ? _isActive ? _activeImage : _inActiveImage : null;

			if(!string.IsNullOrEmpty(Text) && IsTextShown)
			{
				StringFormat sf = new StringFormat
				{
					LineAlignment = StringAlignment.Center,
					FormatFlags = StringFormatFlags.NoWrap
				};
				
				using (SolidBrush tbr = new SolidBrush(Enabled ? ForeColor : Color.FromArgb(100, 100, 100)))
				{
					// Width available to text after the image, its padding and the arrow. For
					// example, Width 120 with a 16 px image and an 8 px arrow gives 120-26-8=86.
					int textWidth = Width;
					if (Image != null)
					{
						textWidth -= (Image.Width + offset);
					}
					if (img != null)
					{
						textWidth -= img.Width;
					}

					SizeF size = e.Graphics.MeasureString(Text, Font);

					// Centred alignments put text either 2×offset past the image or centred within
					// textWidth. Other alignments, when there is no image, use the centred
					// position clamped to 10 px. The text rectangle is exactly the measured text
					// width.
					if (TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.BottomCenter || TextAlign == ContentAlignment.TopCenter)
					{
						e.Graphics.DrawString(Text, Font, tbr,
							new Rectangle(Image != null ? Image.Width + offset*2 : (int) Math.Ceiling((textWidth-size.Width)/2f),
								0, (int)Math.Ceiling(size.Width), Height), sf);
					}
					else
					{
						e.Graphics.DrawString(Text, Font, tbr,
							new Rectangle(Image != null ? Image.Width + offset*2 : Math.Min((int)Math.Ceiling((textWidth-size.Width)/2f),offset), 
								0, (int)Math.Ceiling(size.Width), Height), sf);
					}
					
				}
			}
			
			if (img != null)
			{
				// The arrow sits flush with the right edge and is centred vertically, in the space
				// subtracted from textWidth.
				e.Graphics.DrawImage(img, new Rectangle(Width - img.Width, (Height - img.Height) / 2, img.Width, img.Height));
			}
		}

		#endregion
	}
}
