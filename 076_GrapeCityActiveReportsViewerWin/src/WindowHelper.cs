using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	// Written for the build: declared nowhere; from its callers (the text box and zoom combo listeners, which place
	// text within a window's screen rectangle).
	internal static class WindowHelper
	{
		/// <summary>
		/// The screen rectangle of the window with the given handle; empty when no control owns it.
		/// </summary>
		public static Rectangle GetWindowRectangle(IntPtr handle)
		{
			Control control = Control.FromHandle(handle) ?? Control.FromChildHandle(handle);
			if (control == null)
				return Rectangle.Empty;
			return control.Parent != null ? control.Parent.RectangleToScreen(control.Bounds) : control.Bounds;
		}
	}
}
