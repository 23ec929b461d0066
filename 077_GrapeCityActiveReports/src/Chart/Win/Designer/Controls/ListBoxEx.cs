/*
 * A ListBox with double buffering that paints normally and, when it has no items, draws a centered
 * localized "no items" message over the client area. The window DC is taken and released around
 * every message, but only WM_PAINT uses it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	internal class ListBoxEx : ListBox
	{
		private const int WM_PAINT = 0x000F;

		public ListBoxEx()
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
		}

		protected override void WndProc(ref Message m)
		{
			IntPtr hdc = NativeMethods2.GetWindowDC(Handle);
			Graphics g = Graphics.FromHdc(hdc);

			if (m.Msg == WM_PAINT)
			{
				// The default paint runs first so the message is drawn over it.
				base.WndProc(ref m);

				if (Items.Count == 0)
				{
					Rectangle rcClient = ClientRectangle;
					// The message area is inset 5 pixels per side, so a 100x80 client becomes
					// 90x70 at (5,5), which leaves the border untouched.
					rcClient.Inflate(-5, -5);
					using (Brush brClear = new SolidBrush(BackColor))
					{
						g.FillRectangle(brClear, rcClient);
					}
					StringFormat _Format = new StringFormat();
					_Format.Alignment = StringAlignment.Center;
					using (Brush txtBr = new SolidBrush(ForeColor))
					{
						g.DrawString(string.Format(Globalization.strings.ListBoxExNoItems, new object[0]), Font, txtBr, rcClient, _Format);
					}
				}
			}
			else
			{
				base.WndProc(ref m);
			}
			g.Dispose();
			NativeMethods2.ReleaseDC(m.HWnd, hdc);
		}
	}
}
