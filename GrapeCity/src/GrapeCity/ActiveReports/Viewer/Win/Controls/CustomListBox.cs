/*
 * List box that, after its normal painting, paints over its area with the centered
 * SearchPane_NothingFound text from the strings resources whenever Message is non-empty. The
 * Message setter invalidates, so the next WM_PAINT reflects the change. The overlay is drawn
 * through the window DC, whose origin is the window's outer corner.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal sealed class CustomListBox : ListBox //The main purpose of this class is to draw our own text for emply list.
	{
		[DllImport("user32")]
		private static extern IntPtr GetWindowDC(IntPtr hWnd);
		[DllImport("user32")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
		private const int WmPaint = 0x000F;

		private string _message = string.Empty;

		public CustomListBox()
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
		}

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
			if(m.Msg == WmPaint)
			{
				// The base paints first, so the overlay drawn below lands on top of the list
				// contents.
				base.WndProc(ref m);
				if(!String.IsNullOrEmpty(_message))
				{
					IntPtr hDC = GetWindowDC(Handle);
					using(Graphics g = Graphics.FromHdc(hDC))
					{
						Rectangle r = ClientRectangle;
						// The rectangle is shrunk by 5 pixels on each side, and both the
						// background fill and the text stay inside it; for example, a 200x100
						// client area gives a 190x90 rectangle.
						r.Inflate(-5, -5);
						using (SolidBrush backBrush = new SolidBrush(BackColor))
						{
							g.FillRectangle(backBrush, r);
						}
						using (SolidBrush textBrush = new SolidBrush(ForeColor))
						{
							StringFormat format = new StringFormat();
							format.Alignment = StringAlignment.Center;
							g.DrawString(strings.SearchPane_NothingFound, Font, textBrush, r, format);
						}
					}
					ReleaseDC(m.HWnd, hDC);
				}
			}
			else
			{
				base.WndProc(ref m);
			}
		}
	}
}
