/*
 * Shows a centred placeholder message when the list is empty, drawn after the default paint
 * through a window device context. The context is acquired for every message and released
 * afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	internal class ListBoxEx : ListBox
	{
		public ListBoxEx()
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
		}

		protected override void WndProc(ref Message m)
		{
			IntPtr hDC = NativeMethods2.GetWindowDC(Handle);

			System.Drawing.Graphics gr = System.Drawing.Graphics.FromHdc(hDC);
			int Msg = m.Msg;
			const int WM_PAINT = 0x0F;
			switch (Msg)
			{
				case WM_PAINT:
					base.WndProc(ref m);
					if (Items.Count == 0)
					{
						Rectangle r = ClientRectangle;
						// Shrinks the fill by 5 pixels on each side, for example 100×50 to 90×40
						// starting at (5,5).
						r.Inflate(-5, -5);
						using (Brush bkBrush = new SolidBrush(BackColor))
							gr.FillRectangle(bkBrush, r);

						StringFormat sf = new StringFormat();
						sf.Alignment = StringAlignment.Center;
						using (Brush forBrush = new SolidBrush(ForeColor))
							gr.DrawString(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.NoElements, Font, forBrush, r, sf);
					}
					break;
				default:
					base.WndProc(ref m);
					break;
			}
			gr.Dispose();

			NativeMethods2.ReleaseDC(m.HWnd, hDC);
		}
	}
}
