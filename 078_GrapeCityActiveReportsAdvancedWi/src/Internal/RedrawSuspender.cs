/*
 * Stops a control from repainting while this object exists. The constructor sends WM_SETREDRAW
 * with 0, and Dispose sends it with 1 and calls Refresh so that changes made in between are
 * painted at once.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
	internal class RedrawSuspender : IDisposable
	{
		private readonly Control _control;

		private const int SETREDRAW = 11;

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, IntPtr lParam);

		public RedrawSuspender(Control control)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}
			_control = control;
			SendMessage(_control.Handle, 11, 0, IntPtr.Zero);
		}

		public void Dispose()
		{
			SendMessage(_control.Handle, 11, 1, IntPtr.Zero);
			_control.Refresh();
		}
	}
}
