/*
 * Wraps user32 interop for the WinForms viewer: window, edit and combo box message constants,
 * P/Invoke declarations and the marshalled structs they take. Gesture setup passes a GESTURECONFIG
 * array such as GestureConfig or GestureConfigBlockPan to SetHWndTouchInfo, and
 * GetPanGestureConfig reads a window's current pan setting back. Status, IsMultiTouchReady and
 * IsMouseEventFromTouch catch DllNotFoundException and EntryPointNotFoundException and report no
 * touch instead of throwing. The word helpers split packed lParam values into signed coordinates.
 * The only shared state is the two static readonly config arrays.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	[SecuritySafeCritical]
	internal class NativeMethods
	{
		public const int EM_GETRECT = 0x00B2;
		public const int EM_SETRECTNP = 0x00B4;
		public const int EM_GETMARGINS = 0x00d4;
		public const int WM_SETFONT = 0x0030;
		public const int WM_PAINT = 0x000F;
		public const int GW_CHILD = 5;
		public const int WM_SIZE = 0x0005;
		public const int WM_WINDOWPOSCHANGING = 0x0046;
		public const int WM_CONTEXTMENU = 0x007b;
		public const int CB_SETITEMHEIGHT = 0x153;
		public const int CB_GETITEMHEIGHT = 0x154;
		public const uint GC_ALLGESTURES = 0x00000001;
		public const uint WM_GESTURE = 0x0119;
		public const uint WM_GESTURENOTIFY = 0x011A;
		public const uint GF_BEGIN = 0x00000001;
		public const uint GF_INERTIA = 0x00000002;
		public const uint GF_END = 0x00000004;
		public const uint GID_BEGIN = 1;
		public const uint GID_END = 2;
		public const uint GID_ZOOM = 3;
		public const uint GID_PAN = 4;
		public const uint GID_ROTATE = 5;
		public const uint GID_TWOFINGERTAP = 6;
		public const uint GID_PRESSANDTAP = 7;
		public const uint GC_PAN = 0x00000001;
		public const uint GC_PAN_WITH_SINGLE_FINGER_VERTICALLY = 0x00000002;
		public const uint GC_PAN_WITH_SINGLE_FINGER_HORIZONTALLY = 0x00000004;
		public const uint GC_PAN_WITH_GUTTER = 0x00000008;
		public const uint GC_PAN_WITH_INTERTIA = 0x00000010;
		/// <summary>
		/// Bit mask compared against GetMessageExtraInfo in IsMouseEventFromTouch; a message counts
		/// as touch only when every bit of this mask is set.
		/// </summary>
		public const uint MOUSEEVENTF_FROMTOUCH = 0xFF515700;
		/// <summary>
		/// Asks for one-finger pan both vertically and horizontally and blocks the gutter and
		/// inertia options for pan.
		/// </summary>
		internal static readonly GESTURECONFIG[] GestureConfig = new[] {
			new GESTURECONFIG()	{ dwID = GID_PAN, dwWant = GC_PAN_WITH_SINGLE_FINGER_VERTICALLY | GC_PAN_WITH_SINGLE_FINGER_HORIZONTALLY, dwBlock = GC_PAN_WITH_GUTTER | GC_PAN_WITH_INTERTIA }
		};
		/// <summary>
		/// Wants no pan options and blocks GC_PAN itself, which turns pan gestures off for the
		/// window it is applied to.
		/// </summary>
		internal static readonly GESTURECONFIG[] GestureConfigBlockPan = new[] {
			new GESTURECONFIG()	{ dwID = GID_PAN, dwWant = 0, dwBlock = GC_PAN }
		};

		[DllImport("user32", EntryPoint = "GetSystemMetrics")]
		public static extern int GetSystemMetrics(DigitizerIndex nIndex);

		[DllImport("user32", EntryPoint = "SetGestureConfig")]
		public static extern bool SetGestureConfig(IntPtr hWnd, uint dwReserved, uint cIDs, GESTURECONFIG[] pGestureConfig, uint cbSize);

		[DllImport("user32", EntryPoint = "GetGestureConfig")]
		public static extern bool GetGestureConfig(IntPtr hWnd, uint dwReserved, uint dwFlags, IntPtr pcIDs, GESTURECONFIG[] pGestureConfig, uint cbSize);

		[DllImport("user32", EntryPoint = "GetGestureInfo")]
		public static extern bool GetGestureInfo(IntPtr hGestureInfo, ref GESTUREINFO pGestureInfo);

		[DllImport("user32", EntryPoint = "SendMessage")]
		public static extern void SendMessage(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

		/// <summary>
		/// The SendMessage overloads differ only in how wParam and lParam are marshalled; this one
		/// passes a pointer to the caller's RECT so the native side can read or fill it.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref RECT lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

		[DllImport("user32", EntryPoint = "SendMessage")]
		public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32", EntryPoint = "CloseGestureInfoHandle")]
		public static extern bool CloseGestureInfoHandle(IntPtr hGestureInfo);

		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		internal static extern IntPtr GetMessageExtraInfo();
		public enum DeviceContextValues : uint
		{
			Window = 0x00000001, // DCX_WINDOW
			Cache = 0x00000002, // DCX_CACHE
			NoResetAttrs = 0x00000004, // DCX_NORESETATTRS
			ClipChildren = 0x00000008, // DCX_CLIPCHILDREN
			ClipSiblings = 0x00000010, // DCX_CLIPSIBLINGS
			ParentClip = 0x00000020, // DCX_PARENTCLIP
			ExcludeRgn = 0x00000040, // DCX_EXCLUDERGN
			IntersectRgn = 0x00000080, // DCX_INTERSECTRGN
			ExcludeUpdate = 0x00000100, // DCX_EXCLUDEUPDATE
			IntersectUpdate = 0x00000200, // DCX_INTERSECTUPDATE
			LockWindowUpdate = 0x00000400, // DCX_LOCKWINDOWUPDATE
			UseStyle = 0x00010000, // DCX_USESTYLE
			Validate = 0x00200000, // DCX_VALIDATE
		}
		/// <summary>
		/// Three uints in this order, 12 bytes, matching the native layout; callers pass
		/// Marshal.SizeOf of this type as cbSize.
		/// </summary>
		public struct GESTURECONFIG
		{
			public uint dwID;
			public uint dwWant;
			public uint dwBlock;
		};
		/// <summary>
		/// Field order must match the native struct, because it is marshalled by ref into
		/// GetGestureInfo.
		/// </summary>
		public struct GESTUREINFO
		{
			internal uint cbSize;
			internal uint dwFlags;
			internal uint dwID;
			internal IntPtr hwndTarget;
			internal POINTS ptsLocation;
			internal uint dwInstanceID;
			internal uint dwSequenceID;
			internal ulong ullArguments;
			internal uint cbExtraArgs;
		};
		public struct GESTURENOTIFYSTRUCT
		{
			public uint cbSize;
			public uint dwFlags;
			public IntPtr hwndTarget;
			public POINTS ptsLocation;
			public uint dwInstanceID;
		};
		[System.Flags]
		internal enum DigitizerStatus : byte
		{
			IntegratedTouch = 0x01,
			ExternalTouch = 0x02,
			IntegratedPan = 0x04,
			ExternalPan = 0x08,
			MultiInput = 0x40,
			StackReady = 0x80,
		}
		/// <summary>
		/// Two signed 16-bit coordinates, as packed in the native message structures.
		/// </summary>
		public struct POINTS
		{
			internal short x;
			internal short y;
		};
		public struct RECT
		{
			public int Left;        // x position of upper-left corner
			public int Top;         // y position of upper-left corner
			public int Right;       // x position of lower-right corner
			public int Bottom;      // y position of lower-right corner
		}
		public enum DigitizerIndex : int
		{
			SM_DIGITIZER = 94,
			SM_MAXIMUMTOUCHES = 95,
		}
		#region Methods

		/// <summary>
		/// Builds a one-entry array asking for GID_PAN, writes that count into an unmanaged int
		/// that GetGestureConfig reads through pcIDs, and returns the same array with dwWant and
		/// dwBlock as the native call filled them.
		/// </summary>
		public static GESTURECONFIG[] GetPanGestureConfig(IntPtr hWnd)
		{
			var configs = new[] {
					new GESTURECONFIG(){ dwID = GID_PAN }
				};
			var pInput = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
			System.Runtime.InteropServices.Marshal.WriteInt32(pInput, configs.Length);
			NativeMethods.GetGestureConfig(hWnd, 0, 0, pInput, configs, (uint)Marshal.SizeOf(typeof(GESTURECONFIG)));
			// The count buffer is only needed for the duration of the call, so it is freed before
			// the array is returned.
			System.Runtime.InteropServices.Marshal.FreeHGlobal(pInput);
			return configs;
		}

		/// <summary>
		/// Takes the low 16 bits as a signed value, so 0xFFFF in the low word gives -1 rather than
		/// 65535.
		/// </summary>
		private static int GET_X_LPARAM(int lParam)
		{
			return NativeMethods.LoWord(lParam);
		}

		private static int GET_Y_LPARAM(int lParam)
		{
			return NativeMethods.HiWord(lParam);
		}

		/// <summary>
		/// Example: lParam 0x0014FFFF gives x = -1 from the low word and y = 20 from the high word.
		/// </summary>
		public static Point GetPointFromLParam(int lParam)
		{
			return new Point(GET_X_LPARAM(lParam), GET_Y_LPARAM(lParam));
		}
		public static bool IsMouseEventFromTouch
		{
			get
			{
				// Where user32 can't be called (no Windows), no mouse message comes from touch.
				try
				{
					// The pointer is read whole on 64-bit and as int on 32-bit; either way it is
					// widened to long before masking, and the result is true only when all mask
					// bits are present.
					return ((Is64BitProcess ? (long)GetMessageExtraInfo().ToInt64() : GetMessageExtraInfo().ToInt32()) & MOUSEEVENTF_FROMTOUCH) == MOUSEEVENTF_FROMTOUCH;
				}
				catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Pointer size of 8 bytes means a 64-bit process.
		/// </summary>
		private static bool Is64BitProcess => System.IntPtr.Size == 8;
		/// <summary>
		/// Gets system-level digitizer capabilities.
		/// </summary>
		public static DigitizerStatus Status
		{
			[SecuritySafeCritical]
			get
			{
				// Where user32 can't be called (no Windows), there is no digitizer.
				try
				{
					// The SM_DIGITIZER flags are cast to the byte-sized enum, so only the low
					// eight bits are kept.
					return (DigitizerStatus)GetSystemMetrics(DigitizerIndex.SM_DIGITIZER);
				}
				catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets whether multi-touch is ready.
		/// </summary>
		public static bool IsMultiTouchReady
		{
			get
			{
				// The test passes when either of these two bits is set; for example, a status of
				// 0x80 alone counts as ready.
				const DigitizerStatus MULTITOUCH_READY = DigitizerStatus.MultiInput | DigitizerStatus.StackReady;
				return (Status & MULTITOUCH_READY) != 0;
			}
		}

		/// <summary>
		///   Sets information about how to handle touch input for the specified window.
		/// </summary>
		/// <param name="targets"> Array of configuration information that identifies which gestures the window should retrieve messages for. </param>
		public static void SetHWndTouchInfo(GESTURECONFIG[] targets, IntPtr hWnd)
		{
			// The count comes from the array length, so an empty array passes zero entries.
			uint targetCount = (uint)targets.Length;
			NativeMethods.SetGestureConfig(hWnd, 0, targetCount, targets, (uint)Marshal.SizeOf(typeof(GESTURECONFIG)));
		}
		#endregion
		/// <summary>
		/// Truncates to the low 16 bits, for example 0x00140005 gives 5.
		/// </summary>
		internal static short LoWord(int number)
		{
			return (short)number;
		}

		/// <summary>
		/// Arithmetic shift then truncation, for example 0x00140005 gives 20, and a negative high
		/// word stays negative.
		/// </summary>
		internal static short HiWord(int number)
		{
			return (short)(number >> 16);
		}

		/// <summary>
		/// Keeps the low 32 bits of a 64-bit value.
		/// </summary>
		internal static int LoDWord(long number)
		{
			return (int)number;
		}

		/// <summary>
		/// Shifts the upper 32 bits down, so the sign of the high half is kept.
		/// </summary>
		internal static int HiDWord(long number)
		{
			return (int)(number >> 32);
		}

		/// <summary>
		/// The new Gesture API is only available for Windows 7 and above.
		/// </summary>
		internal static bool IsGestureSupported
		{
			// Gestures (user32) are Windows 7 (6.1) and later; other systems have none.
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= GestureMinSupportedOS; }
		}

		/// <summary>
		/// Compared with Version &gt;=, so any 6.1 build such as 6.1.7601 or any later version such
		/// as 10.0 passes, while 6.0 does not.
		/// </summary>
		private static readonly Version GestureMinSupportedOS = new Version(6, 1);

	}
}
