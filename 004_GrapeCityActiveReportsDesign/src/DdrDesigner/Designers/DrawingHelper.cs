/*
 * Turns painting of a WinForms control off and on by sending WM_SETREDRAW to its window handle
 * through user32.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class DrawingHelper
	{
		private const int WM_SETREDRAW = 11;

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

		public static void SuspendDrawing(Control parent)
		{
			SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
		}

		public static void ResumeDrawing(Control parent)
		{
			SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
			// Re-enabling redraw does not repaint by itself, so Refresh shows the changes made
			// while drawing was off.
			parent.Refresh();
		}
	}
}
