/*
 * Delegate signatures for native callbacks: a hook-style window procedure and a window enumeration
 * callback.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal delegate IntPtr NativeWindowProc(int code, IntPtr wParam, IntPtr lParam);

	internal delegate bool WindowEnumProc(IntPtr hWnd, IntPtr lParam);
}
