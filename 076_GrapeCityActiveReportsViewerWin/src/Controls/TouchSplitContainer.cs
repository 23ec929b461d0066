/*
 * Stops a touch pan on the splitter itself from being used to move the panel divider. On
 * WM_GESTURENOTIFY, the target window decides whether pan is blocked or the saved settings are put
 * back.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[SupportedOSPlatform("windows")]
	internal class TouchSplitContainer : SplitContainer
	{
		private NativeMethods.GESTURECONFIG[] _originalConfig;

		protected override void WndProc(ref Message msg)
		{
			if (msg.Msg == NativeMethods.WM_GESTURENOTIFY && IsHandleCreated)
			{
				var gestureNotify = (NativeMethods.GESTURENOTIFYSTRUCT) Marshal.PtrToStructure(msg.LParam, typeof(NativeMethods.GESTURENOTIFYSTRUCT));
				if (gestureNotify.hwndTarget == Handle)
				{
					// Saves the pan settings only once, so repeated notifications never overwrite
					// them with the blocked configuration.
					if (_originalConfig == null)
						_originalConfig = NativeMethods.GetPanGestureConfig(Handle);
					// block all pan-interactions
					// protect from touch pan gesture using on this splitter to move the panel divider
					NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfigBlockPan, Handle);
				}
				else if (_originalConfig != null)
				{
					// A gesture aimed at another window restores the saved settings and clears
					// them, ready for the next save.
					NativeMethods.SetHWndTouchInfo(_originalConfig, Handle);
					_originalConfig = null;
				}
			}
			base.WndProc(ref msg);
		}
	}
}
