using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Suspends redrawing of a control for the span of a using block. The constructor sends the
	/// redraw message with 0 to stop painting, and Dispose sends it with 1 to resume painting and
	/// then forces a Refresh so changes made in between appear at once.
	/// </summary>
	internal class FormUpdateSuspender : IDisposable
	{
		private const int SETREDRAW = 11;

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

		private readonly Control _control;

		public FormUpdateSuspender(Control control)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}
			_control = control;
			SendMessage(_control.Handle, SETREDRAW, 0, IntPtr.Zero);
		}

		public void Dispose()
		{
			SendMessage(_control.Handle, SETREDRAW, 1, IntPtr.Zero);
			// Refresh is needed because re-enabling redraw on its own does not repaint the changes
			// made while painting was off.
			_control.Refresh();
		}
	}
}
