/*
 * Turns a control's repainting off and on with the Win32 WM_SETREDRAW message. SuspendDrawing must
 * be paired with ResumeDrawing, which also forces a repaint of anything changed while drawing was
 * off.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design
{
	internal class DrawingHelper
	{
		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

		public static void SuspendDrawing(Control c)
		{
			const int WM_SETREDRAW = 11;
			SendMessage(c.Handle, WM_SETREDRAW, false, 0);
		}

		public static void ResumeDrawing(Control c)
		{
			const int WM_SETREDRAW = 11;
			SendMessage(c.Handle, WM_SETREDRAW, true, 0);
			c.Refresh();
		}
	}
}
