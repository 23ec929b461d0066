// Written for the build: the menu item of Teltavik.Slp.UI.Menus, with the members its callers in
// the SLP programs use.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Teltavik.Slp.UI.Menus
{
	/// <summary>
	/// A System.Windows.Forms.MenuItem that, when OwnerDraw is set, draws itself with an icon
	/// (Icon, or ImageList[ImageIndex] with IconTransparentColor left out), its text and
	/// ShortcutText. A click runs ClickHandler, or raises Click when no ClickHandler is set.
	/// Operation is a free value that handlers read back.
	/// </summary>
	public class MenuItemEx : MenuItem
	{
		private const int IconWidth = 16;
		private const int Margin = 4;

		private EventHandler clickHandler;
		private Icon icon;
		private Color iconTransparentColor = Color.Empty;
		private int nImageIndex = -1;
		private ImageList imageList;
		private string sOperation;
		private string sShortcutText = "";

		public MenuItemEx()
		{
		}

		public MenuItemEx(string text, EventHandler onClick)
			: base(text, onClick)
		{
		}

		public EventHandler ClickHandler
		{
			get { return clickHandler; }
			set { clickHandler = value; }
		}

		public Icon Icon
		{
			get { return icon; }
			set { icon = value; }
		}

		public Color IconTransparentColor
		{
			get { return iconTransparentColor; }
			set { iconTransparentColor = value; }
		}

		public int ImageIndex
		{
			get { return nImageIndex; }
			set { nImageIndex = value; }
		}

		public ImageList ImageList
		{
			get { return imageList; }
			set { imageList = value; }
		}

		public string Operation
		{
			get { return sOperation; }
			set { sOperation = value; }
		}

		public string ShortcutText
		{
			get { return sShortcutText; }
			set { sShortcutText = value; }
		}

		private bool IsSeparator
		{
			get { return Text == "-"; }
		}

		private bool IsTopLevel
		{
			get { return Parent is MainMenu; }
		}

		private Image ItemImage
		{
			get
			{
				if (imageList != null && nImageIndex >= 0 && nImageIndex < imageList.Images.Count)
					return imageList.Images[nImageIndex];
				return null;
			}
		}

		protected override void OnClick(EventArgs e)
		{
			if (clickHandler != null)
				clickHandler(this, e);
			else
				base.OnClick(e);
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			base.OnMeasureItem(e);
			if (IsSeparator)
			{
				e.ItemHeight = 8;
				e.ItemWidth = IconWidth;
				return;
			}
			Font font = SystemInformation.MenuFont;
			Size textSize = TextRenderer.MeasureText(e.Graphics, Text, font);
			e.ItemHeight = Math.Max(SystemInformation.MenuHeight, IconWidth + Margin);
			if (IsTopLevel)
			{
				e.ItemWidth = textSize.Width;
				return;
			}
			int nWidth = IconWidth + 3 * Margin + textSize.Width;
			if (!string.IsNullOrEmpty(sShortcutText))
				nWidth += 4 * Margin + TextRenderer.MeasureText(e.Graphics, sShortcutText, font).Width;
			e.ItemWidth = nWidth;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			Graphics g = e.Graphics;
			Rectangle rc = e.Bounds;
			bool bSelected = (e.State & DrawItemState.Selected) != 0;
			bool bHot = (e.State & DrawItemState.HotLight) != 0;

			using (Brush back = new SolidBrush(bSelected || bHot ? SystemColors.Highlight : SystemColors.Menu))
			{
				g.FillRectangle(back, rc);
			}
			if (IsSeparator)
			{
				int y = rc.Top + rc.Height / 2;
				g.DrawLine(SystemPens.ControlDark, rc.Left + IconWidth + 2 * Margin, y, rc.Right - Margin, y);
				return;
			}

			Font font = SystemInformation.MenuFont;
			Color textColor = !Enabled ? SystemColors.GrayText : (bSelected || bHot ? SystemColors.HighlightText : SystemColors.MenuText);
			TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;
			if (IsTopLevel)
			{
				TextRenderer.DrawText(g, Text, font, rc, textColor, flags | TextFormatFlags.HorizontalCenter);
				return;
			}

			Rectangle rcIcon = new Rectangle(rc.Left + Margin, rc.Top + (rc.Height - IconWidth) / 2, IconWidth, IconWidth);
			Image image = ItemImage;
			if (icon != null)
			{
				g.DrawIcon(icon, rcIcon);
				if (Checked)
					ControlPaint.DrawBorder3D(g, Rectangle.Inflate(rcIcon, 1, 1), Border3DStyle.SunkenOuter);
			}
			else if (image != null)
			{
				if (!Enabled)
				{
					ControlPaint.DrawImageDisabled(g, image, rcIcon.Left, rcIcon.Top, SystemColors.Menu);
				}
				else
				{
					using (ImageAttributes attributes = new ImageAttributes())
					{
						if (!iconTransparentColor.IsEmpty)
							attributes.SetColorKey(iconTransparentColor, iconTransparentColor);
						g.DrawImage(image, rcIcon, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
					}
				}
				if (Checked)
					ControlPaint.DrawBorder3D(g, Rectangle.Inflate(rcIcon, 1, 1), Border3DStyle.SunkenOuter);
			}
			else if (Checked)
			{
				ControlPaint.DrawMenuGlyph(g, rcIcon, RadioCheck ? MenuGlyph.Bullet : MenuGlyph.Checkmark, textColor, Color.Transparent);
			}

			Rectangle rcText = new Rectangle(rcIcon.Right + 2 * Margin, rc.Top, rc.Right - rcIcon.Right - 3 * Margin, rc.Height);
			TextRenderer.DrawText(g, Text, font, rcText, textColor, flags);
			if (!string.IsNullOrEmpty(sShortcutText))
				TextRenderer.DrawText(g, sShortcutText, font, rcText, textColor, flags | TextFormatFlags.Right);
		}
	}
}
