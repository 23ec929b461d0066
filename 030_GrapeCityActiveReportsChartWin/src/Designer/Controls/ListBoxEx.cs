using GrapeCity.ActiveReports.Chart.Win.GridSelection;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// Summary description for ListBoxEx.
	/// </summary>
	internal class ListBoxEx : System.Windows.Forms.ListBox
	{
		private const int WM_PAINT = 0x000F;

		public ListBoxEx()
		{
			// Enable double buffering in order to avoid flicker
			this.SetStyle(ControlStyles.DoubleBuffer, true);
		}

		#region Overrides

		/// <summary>
		/// A window DC is acquired and released for every message, not only for WM_PAINT.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// Handle the WM_PAINT because it must be handled differently, depending on whether the ListBox is empty.
			var windowDC = NativeMethods.GetWindowDC(Handle);
			var g = System.Drawing.Graphics.FromHdc(windowDC);
			if(m.Msg == WM_PAINT)
			{
				// when the control is empty
				base.WndProc(ref m);
				if(Items.Count == 0)
				{
					 Rectangle clientRect = this.ClientRectangle;
					  // The text area shrinks on each side by margin, padding and one item height,
					  // for example 3+0+13 = 16 pixels per side.
					  clientRect.Inflate(-(this.Margin.Horizontal + this.Padding.Horizontal + this.ItemHeight),
                        -(this.Margin.Vertical + this.Padding.Vertical + this.ItemHeight));

                    // Clears an 18 pixel wide strip at the left of the text area before the text
                    // is drawn.
                    Rectangle erase = new Rectangle(clientRect.Location, new  Size(18, this.Height));
                    using(System.Drawing.Brush backBrush = new System.Drawing.SolidBrush(this.BackColor))
                    {
                        g.FillRectangle(backBrush, erase);
                    }

                    clientRect.Inflate(0, -2);

					StringFormat strFormat = new StringFormat ();
					strFormat.Alignment  = System.Drawing.StringAlignment.Center;

					clientRect.Inflate(-5,0); //We gotta make it a little narrower so it doesn't fail- the Owner draw is drawing too far away

					using ( System.Drawing.Brush brush = new System.Drawing.SolidBrush( this.ForeColor ) ) 
					{
						g.DrawString (string.Format (ResourceStrings.ListBoxExNotDefined), Font, brush , clientRect, strFormat);
					}
				}
			}
			else
			{
				// Pass the message to the base class' method
				base.WndProc (ref m);
			}
			
			g.Dispose();
			// The DC is released against m.HWnd, which for messages sent to this control is the
			// same as Handle.
			NativeMethods.ReleaseDC(m.HWnd, windowDC);
		}

		#endregion
	}

}
