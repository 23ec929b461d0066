using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Written for the build: the half of WheelRedirectFilter that no file holds (its state, Attach, SendMessage), from its callers
	// (the scrollbars and the toolbox attach themselves; the viewer's scrollbars call it as MouseWheelRedirector).
	internal partial class WheelRedirectFilter
	{
		private static bool _active;
		private static WheelRedirectFilter instance;
		private Control currentControl;

		/// <summary>
		/// Hooks the handlers Detach unhooks, so the filter learns which control is under the pointer.
		/// </summary>
		public static void Attach(Control ctl)
		{
			if (instance == null)
			{
				instance = new WheelRedirectFilter();
			}
			ctl.MouseEnter += new EventHandler(instance.ControlMouseEnter);
			ctl.MouseLeave += new EventHandler(instance.ControlMouseLeaveOrDisposed);
			ctl.Disposed += new EventHandler(instance.ControlMouseLeaveOrDisposed);
		}

		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}
