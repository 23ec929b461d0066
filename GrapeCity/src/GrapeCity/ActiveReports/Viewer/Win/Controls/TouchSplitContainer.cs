/*
 * A split container that blocks pan gestures on itself and restores its earlier pan setting when a
 * gesture targets another window.
 */
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class TouchSplitContainer : SplitContainer
	{
		private NativeMethods.GESTURECONFIG[] _originalConfig;

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == NativeMethods.WM_GESTURENOTIFY)
			{
				if (IsHandleCreated)
				{
					var gestureNotify = (NativeMethods.GESTURENOTIFYSTRUCT)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.GESTURENOTIFYSTRUCT));
					// On the first gesture aimed at this container, the current pan configuration
					// is saved and pan is then blocked. A gesture aimed elsewhere restores the
					// saved configuration and clears it, so it is saved again next time.
					if (gestureNotify.hwndTarget == this.Handle)
					{
						if (_originalConfig == null)
							_originalConfig = NativeMethods.GetPanGestureConfig(Handle);
						NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfigBlockPan, Handle);
					}
					else if (_originalConfig != null)
					{
						NativeMethods.SetHWndTouchInfo(_originalConfig, Handle);
						_originalConfig = null;
					}
				}
			}
			// The base handler runs for every message, gesture notifications included.
			base.WndProc(ref m);
		}
	}
}
