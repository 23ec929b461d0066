/*
 * Paints a shortcut button as a DPI-scaled icon centred above a one-line caption, adding a sunken
 * border when pressed.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/// <summary>
	/// ShortCut Button
	/// </summary>
	internal partial class ShortCutButton
	{
		public ShortCutButton(string caption, Bitmap bitmap)
		{
			// Scaled once here, so Draw keeps using the DPI that was in effect when the button was
			// created.
			this._imageSize = DpiScaler.ScaleToCurrentDpiX(ImageSize);
			this.caption = caption;
			this.bitmap = bitmap;
		}
		
		public void Draw(Graphics g, Font font, StringFormat sf, bool pressed)
		{
			RectangleF rect = this.rect;
			if (pressed)
			{
				// Dark left and top edges with light right and bottom edges give the pressed,
				// sunken look.
				ControlPaint.DrawBorder(g, Rectangle.Round(rect), SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid, SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid, SystemColors.ControlLightLight, 1, ButtonBorderStyle.Solid, SystemColors.ControlLightLight, 1, ButtonBorderStyle.Solid);
			}
            // Keeps a 4-unit margin on every side, then reserves one font height at the bottom for
            // the caption.
            rect.Inflate(-4f, -4f);
            var h = font.Height;
			var outer = rect;
			outer.Height -= h;

			g.DrawImage(bitmap, outer.Left + (outer.Width - _imageSize) / 2, outer.Top + (outer.Height - _imageSize) / 2, _imageSize, _imageSize);

			var captionRect = rect;
			captionRect.Y = outer.Bottom;
			captionRect.Height = h;
			g.DrawString(caption, font, SystemBrushes.ControlLight, captionRect, sf);
		}
        
        private const int ImageSize = 48;
        private int _imageSize;
        private string caption;
	}
}
