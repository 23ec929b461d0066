using System;
using System.Runtime.InteropServices;
using WindowMessage = GrapeCity.ActiveReports.Design.WindowMessage;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
	/// <summary>
	/// Written from its callers (the designer form's ShadowedForm and its ShadowWindowForm): the
	/// Win32 calls and structures they use to draw a layered shadow window, resize it with the
	/// owner, and clip a maximized borderless form to the monitor's work area.
	/// </summary>
	internal static class NativeMethods
	{
		internal enum HitTestValues
		{
			HTCLIENT = 1,
			HTLEFT = 10,
			HTRIGHT = 11,
			HTTOP = 12,
			HTTOPLEFT = 13,
			HTTOPRIGHT = 14,
			HTBOTTOM = 15,
			HTBOTTOMLEFT = 16,
			HTBOTTOMRIGHT = 17,
		}

		/// <summary>The wParam of WM_SIZING: the edge being dragged.</summary>
		internal enum SizingWindowSide
		{
			Left = 1,
			Right = 2,
			Top = 3,
			TopLeft = 4,
			TopRight = 5,
			Bottom = 6,
			BottomLeft = 7,
			BottomRight = 8,
		}

		internal enum ShowWindowCommand
		{
			HIDE = 0,
			SHOWNORMAL = 1,
			SHOWMINIMIZED = 2,
			SHOWMAXIMIZED = 3,
		}

		internal static class AlphaConstants
		{
			public const byte SRC_OVER = 0x00;
			public const byte SRC_ALPHA = 0x01;
		}

		internal enum LayeredWindowFlags
		{
			ALPHA = 0x02,
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct NativePoint
		{
			public int x;
			public int y;

			public NativePoint(int x, int y)
			{
				this.x = x;
				this.y = y;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct NativeSize
		{
			public int cx;
			public int cy;

			public NativeSize(int cx, int cy)
			{
				this.cx = cx;
				this.cy = cy;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct NativeRect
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
		internal struct NativeMinMaxInfo
		{
			public NativePoint ptReserved;
			public NativePoint ptMaxSize;
			public NativePoint ptMaxPosition;
			public NativePoint ptMinTrackSize;
			public NativePoint ptMaxTrackSize;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct NativeWindowPos
		{
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter;
			public int x;
			public int y;
			public int cx;
			public int cy;
			public int flags;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct NativeBlendFunction
		{
			public byte BlendOp;
			public byte BlendFlags;
			public byte SourceConstantAlpha;
			public byte AlphaFormat;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct WindowPlacement
		{
			public int length;
			public int flags;
			public ShowWindowCommand showCmd;
			public NativePoint ptMinPosition;
			public NativePoint ptMaxPosition;
			public NativeRect rcNormalPosition;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct MonitorInfo
		{
			public int cbSize;
			public NativeRect rcMonitor;
			public NativeRect rcWork;
			public int dwFlags;
		}

		[DllImport("user32.dll")]
		public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr DefWindowProc(IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);

		[DllImport("user32.dll")]
		public static extern bool EnableMenuItem(IntPtr hMenu, int idEnableItem, int enable);

		[DllImport("user32.dll")]
		public static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw);

		[DllImport("user32.dll")]
		public static extern IntPtr MonitorFromWindow(IntPtr hWnd, int flags);

		[DllImport("user32.dll", EntryPoint = "GetMonitorInfo")]
		private static extern bool _GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo info);

		public static MonitorInfo GetMonitorInfo(IntPtr hMonitor)
		{
			var info = new MonitorInfo { cbSize = Marshal.SizeOf(typeof(MonitorInfo)) };
			if (!_GetMonitorInfo(hMonitor, ref info))
				throw new System.ComponentModel.Win32Exception();
			return info;
		}

		[DllImport("user32.dll", EntryPoint = "GetWindowPlacement")]
		private static extern bool _GetWindowPlacement(IntPtr hWnd, ref WindowPlacement placement);

		public static WindowPlacement GetWindowPlacement(IntPtr hWnd)
		{
			var placement = new WindowPlacement { length = Marshal.SizeOf(typeof(WindowPlacement)) };
			if (!_GetWindowPlacement(hWnd, ref placement))
				throw new System.ComponentModel.Win32Exception();
			return placement;
		}

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

		[DllImport("gdi32.dll", EntryPoint = "CreateRectRgnIndirect")]
		private static extern IntPtr _CreateRectRgnIndirect(ref NativeRect rect);

		public static IntPtr CreateRectRgnIndirect(NativeRect rect)
		{
			return _CreateRectRgnIndirect(ref rect);
		}

		/// <summary>Deletes the GDI object, if any, and zeroes the handle.</summary>
		public static void SafeDeleteObject(ref IntPtr handle)
		{
			if (handle != IntPtr.Zero)
				DeleteObject(handle);
			handle = IntPtr.Zero;
		}

		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(IntPtr hDC);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		[DllImport("user32.dll")]
		public static extern bool UpdateLayeredWindow(IntPtr hWnd, IntPtr hdcDst, ref NativePoint pptDst, ref NativeSize psize, IntPtr hdcSrc, ref NativePoint pptSrc, int crKey, ref NativeBlendFunction pblend, LayeredWindowFlags dwFlags);
	}
}
