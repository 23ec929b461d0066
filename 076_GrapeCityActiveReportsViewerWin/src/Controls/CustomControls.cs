/*
 * Supplies two WinForms controls. The list box paints an extra centered text over its normal
 * content whenever a non-empty message has been set. The drop-down button toggles a pop-up panel
 * on click, tracks the open state in Active, and owner-draws its background, icon, text and an
 * arrow image that flips with that state. The pop-up's Closed event feeds back into Active, so
 * clicking the button while the panel is open hides the panel instead of reopening it.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    /// <summary>
    /// Setting Message only switches the overlay on or off; the drawn text is the localized
    /// search-pane "nothing found" string.
    /// </summary>
    internal sealed class CustomListBox : ListBox
    {
        private string _message = string.Empty;
        private const int WM_PAINT = 0xF;

        [DllImport("user32", EntryPoint = "GetWindowDC")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        public CustomListBox()
        {
            // ResizeRedraw repaints the whole control on resize, so the centered overlay is
            // redrawn at the new width.
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Message
        {
            set
            {
                _message = value;
                Invalidate();
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PAINT)
            {
                // The list box paints itself normally first, and the overlay is then drawn over
                // that result.
                base.WndProc(ref m);
                if (!string.IsNullOrEmpty(_message))
                {
                    // A window DC is used here; its origin is the window corner rather than the
                    // client corner, and the rectangle is shrunk by 5 pixels on each side to keep
                    // clear of the border. Mono has no user32 DCs: there it draws on the client area.
                    bool bMono = Type.GetType("Mono.Runtime") != null;
                    IntPtr hDC = bMono ? IntPtr.Zero : GetWindowDC(Handle);
                    using (var graphics = bMono ? CreateGraphics() : Graphics.FromHdc(hDC))
                    {
                        var rect = ClientRectangle;
                        rect.Inflate(-5, -5);
                        using (var brush = new SolidBrush(BackColor))
                            graphics.FillRectangle(brush, rect);
                        using (var brush = new SolidBrush(ForeColor))
                        {
                            // Only horizontal centering is set, so the text starts at the top of
                            // the inset rectangle.
                            var sf = new StringFormat { Alignment = StringAlignment.Center };
                            graphics.DrawString(ViewerStrings.SearchPane_NothingFound, Font, brush, rect, sf);
                        }
                    }
                    if (!bMono)
                        ReleaseDC(m.HWnd, hDC);
                }
            }
            else
                base.WndProc(ref m);
        }
    }

	[ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DropDownButton : HoverButton
	{
		/// <summary>
		/// The arrow images swap roles with the opening direction. Opened downward, the active
		/// state shows ArrowUp and the inactive state shows ArrowDown; opened upward, the two are
		/// reversed.
		/// </summary>
		private Image _activeImage;
        private Image _inActiveImage;

		private bool _isHover;
		private bool _openedDown;
		private int _panelVerticalOffset;
		private int _panelHorizontalOffset;
	    private bool _isActive;

		private PopUpDropDown _dropDown;
		/// <summary>
		/// Runs just before the pop-up is shown, for example to fill or resize the panel.
		/// </summary>
		public Action BeforeShowAction;
		private PopUpPanel _panel;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool Active
        {
            get { return _isActive; }

	        set
	        {
                // Invalidates only on a real change, because the arrow image drawn in OnPaint
                // depends on this value.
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
		/// When false, clicks are ignored entirely and the pop-up neither opens nor closes.
		/// </summary>
		public bool ClickAllow = true;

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

		    var res =new System.ComponentModel.ComponentResourceManager(typeof(DropDownButton));
		    _activeImage = _openedDown ? (Image) res.GetObject("ArrowUp") : (Image) res.GetObject("ArrowDown");
		    _inActiveImage = _openedDown ? (Image)res.GetObject("ArrowDown") : (Image)res.GetObject("ArrowUp");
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
			// Clicking toggles the pop-up: an active button hides its panel and an inactive one
			// opens it.
			if (!ClickAllow) return;

			if (Active)
			{
				HidePopUp();
			}
			else
			{
				OpenPopUp();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PopUpPanel PopUpPanel
        {
			get { return _panel; }
			set
			{
				_panel = value;
				if (_panel == null) return;
				// Every assignment of a non-null panel creates a new drop-down with the offsets
				// and direction captured in the constructor. Assigning null stores null but keeps
				// the previous drop-down.
				_dropDown = new PopUpDropDown(_panel, _panelVerticalOffset, _panelHorizontalOffset) {IsDropDown = _openedDown};
				_dropDown.Closed += _dropDown_Closed;
			}
		}

	    private void _dropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// If the pointer is over the button when the drop-down closes, Active stays true. The
			// click that closed the drop-down then reaches the Click handler as a hide request
			// rather than reopening the panel.
			if (ClientRectangle.Contains(PointToClient(Control.MousePosition))) return;
			Active = false;
		}

		public void OpenPopUp()
		{
			// Without an assigned panel there is nothing to show; BeforeShowAction runs first so
			// it can prepare the panel's contents.
			if(_dropDown == null) return;
		    BeforeShowAction?.Invoke();
			
			_dropDown.Show(this);
			Active = true;
		}

		public void HidePopUp()
		{
			_dropDown.Close();
			Active = false;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			const int horGap = 10;
			// The hover color is used only when the button is enabled; a disabled button always
			// paints BackColor.
			var bColor = Enabled && _isHover ? HoverColor : BackColor;

			e.Graphics.Clear(bColor);
			e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			if (Image != null)
			{
				// Horizontal position is centered but capped at horGap. With Width 80 and a
				// 16-pixel image, (80-16)/2 = 32 is capped to 10; with Width 20, it is (20-16)/2 =
				// 2, so the image is centered.
				if(Enabled)
				    e.Graphics.DrawImage(Image, new Rectangle(Math.Min((int)Math.Ceiling((Width - Image.Width) / 2f), horGap), (Height - Image.Height) / 2, Image.Width, Image.Height));
				else
				    e.Graphics.DrawImage(ToolStripRenderer.CreateDisabledImage(Image), new Rectangle(Math.Min((int)Math.Ceiling((Width - Image.Width) / 2f), horGap), (Height - Image.Height) / 2, Image.Width, Image.Height));
			}

		    // The arrow is drawn only when ShowArrow is true, using the active or inactive image
		    // to match the pop-up state.
		    var imageForAdd = ShowArrow 
                ? _isActive ? _activeImage : _inActiveImage 
                : null;

			if (!string.IsNullOrEmpty(Text) && IsTextShown)
			{
				var stringFormat = new StringFormat
				    {
				        LineAlignment = StringAlignment.Center,
				        FormatFlags = StringFormatFlags.NoWrap,
				        Alignment = StringAlignment.Center
				    };

                using (var brush = new SolidBrush(Enabled ? ForeColor : Color.FromArgb(100, 100, 100)))
			    {
			        // The room left for text excludes the image plus its gap and the arrow. With
			        // Width 80, a 16-pixel image and an 8-pixel arrow: 80-26-8 = 46.
			        var freeWidth = Width;
			        if (Image != null)
			        {
			            freeWidth -= Image.Width + horGap;
			        }
			        if (imageForAdd != null)
			        {
			            freeWidth -= imageForAdd.Width;
			        }
			        var size = e.Graphics.MeasureString(Text, Font);

			        if (TextAlign == ContentAlignment.BottomCenter || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.TopCenter)
			        {
			            // With an image present, text starts at Image.Width + 2*horGap (16+20 =
			            // 36) and is vertically aligned with the image. Without an image, it is
			            // centered in the free width and spans the clip height.
			            e.Graphics.DrawString(Text, Font, brush,
			                new Rectangle(
			                    Image != null ? Image.Width + horGap * 2 : (int)Math.Ceiling((freeWidth - size.Width) / 2f),
			                    Image != null ? (Height - Image.Height) / 2 : 0, (int)Math.Ceiling(size.Width),
			                    Image != null ? Image.Height : e.ClipRectangle.Height), stringFormat);
			        }
			        else
			        {
			            e.Graphics.DrawString(Text, Font, brush,
			                new Rectangle(
			                    Image != null ? Image.Width + horGap * 2 : Math.Min((int)Math.Ceiling((freeWidth - size.Width) / 2f), horGap),
			                    Image != null ? Height - Image.Height : 0, (int)Math.Ceiling(size.Width), Image != null ? Image.Height : e.ClipRectangle.Height),
			                stringFormat);
			        }
			    }
			}

			if (imageForAdd != null)
			{
				// The arrow is right-aligned to the button edge and vertically centered.
				e.Graphics.DrawImage(imageForAdd, new Rectangle(Width - imageForAdd.Width, (Height - imageForAdd.Height) / 2, imageForAdd.Width, imageForAdd.Height));
			}
		}
	}
}
