using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The Win32 window calls, structures and flags that ShadowedForm uses to draw its own frame (written for the
	/// build: declared in no file of the tree; only the members ShadowedForm names, with the values of the Windows
	/// headers). The calls work on Windows only.
	/// </summary>
	internal static partial class NativeMethods3
	{
		internal const int SIZE_RESTORED = 0;
		internal const int SIZE_MAXIMIZED = 2;
		internal const int MONITOR_DEFAULTTONEAREST = 2;

		[Flags]
		internal enum SWP
		{
			NOSIZE = 0x0001,
			FRAMECHANGED = 0x0020,
			STATECHANGED = 0x8000,
		}

		internal enum HT
		{
			CLIENT = 1,
			CAPTION = 2,
			SYSMENU = 3,
			TOP = 12,
			BOTTOMRIGHT = 17,
		}

		[Flags]
		internal enum WS
		{
			MAXIMIZEBOX = 0x00010000,
			MINIMIZEBOX = 0x00020000,
			THICKFRAME = 0x00040000,
			SYSMENU = 0x00080000,
			DLGFRAME = 0x00400000,
			BORDER = 0x00800000,
		}

		internal enum SC
		{
			CLOSE = 0xF060,
		}

		internal enum MF
		{
			ENABLED = 0x0000,
		}

		internal enum ShowWindowCommand
		{
			SHOWNORMAL = 1,
			SHOWMINIMIZED = 2,
			SHOWMAXIMIZED = 3,
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct Rect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			public void Offset(int dx, int dy)
			{
				Left += dx;
				Right += dx;
				Top += dy;
				Bottom += dy;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct Point
		{
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct WindowPosition
		{
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter;
			public int x;
			public int y;
			public int cx;
			public int cy;
			public SWP flags;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct WindowPlacement
		{
			public int length;
			public int flags;
			public ShowWindowCommand showCmd;
			public Point ptMinPosition;
			public Point ptMaxPosition;
			public Rect rcNormalPosition;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct MonitorInfo
		{
			public int cbSize;
			public Rect rcMonitor;
			public Rect rcWork;
			public int dwFlags;
		}

		[DllImport("user32.dll")]
		internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);

		[DllImport("user32.dll")]
		internal static extern bool EnableMenuItem(IntPtr hMenu, SC item, int enable);

		[DllImport("user32.dll")]
		internal static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw);

		[DllImport("user32.dll")]
		internal static extern IntPtr MonitorFromWindow(IntPtr hWnd, int flags);

		[DllImport("user32.dll")]
		internal static extern IntPtr DefWindowProc(IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "GetMonitorInfo")]
		private static extern bool GetMonitorInfoCore(IntPtr hMonitor, ref MonitorInfo info);

		internal static MonitorInfo GetMonitorInfo(IntPtr hMonitor)
		{
			var info = new MonitorInfo { cbSize = Marshal.SizeOf(typeof(MonitorInfo)) };
			GetMonitorInfoCore(hMonitor, ref info);
			return info;
		}

		[DllImport("user32.dll", EntryPoint = "GetWindowPlacement")]
		private static extern bool GetWindowPlacementCore(IntPtr hWnd, ref WindowPlacement placement);

		internal static WindowPlacement GetWindowPlacement(IntPtr hWnd)
		{
			var placement = new WindowPlacement { length = Marshal.SizeOf(typeof(WindowPlacement)) };
			GetWindowPlacementCore(hWnd, ref placement);
			return placement;
		}

		[DllImport("gdi32.dll")]
		internal static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

		[DllImport("gdi32.dll", EntryPoint = "CreateRectRgnIndirect")]
		private static extern IntPtr CreateRectRgnIndirectCore(ref Rect rect);

		internal static IntPtr CreateRectRgnIndirect(Rect rect)
		{
			return CreateRectRgnIndirectCore(ref rect);
		}

		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr handle);

		/// <summary>Deletes a GDI object once and clears the handle.</summary>
		internal static void SafeDeleteObject(ref IntPtr handle)
		{
			if (handle != IntPtr.Zero)
			{
				DeleteObject(handle);
				handle = IntPtr.Zero;
			}
		}
	}
}
