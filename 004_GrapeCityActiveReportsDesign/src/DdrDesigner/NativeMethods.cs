using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
	/// <summary>
	/// The Win32 calls, messages and structures the page designer uses: the design surface's key state, hit test and
	/// window point mapping (BehaviorService), the rich text editor's paragraph format, selection and OLE callback results
	/// (TextEditor, TextEditorController), the user locale's measurement and paper size (DesignerCultureService) and the
	/// forwarded messages of the report definition designer.
	/// </summary>
	internal static class NativeMethods
	{
		public const int WM_PAINT = 0x000F;
		public const int WM_MOUSEWHEEL = 0x020A;
		public const int EM_SETPARAFORMAT = 0x0447;
		public const int EM_REPLACESEL = 0x00C2;
		public const int EM_EXGETSEL = 0x0434;
		public const int EM_EXSETSEL = 0x0437;
		public const uint PFM_STARTINDENT = 0x01;
		public const uint PFM_RIGHTINDENT = 0x02;
		public const uint PFM_ALIGNMENT = 0x08;
		public const uint PFM_SPACEBEFORE = 0x40;
		public const uint PFM_SPACEAFTER = 0x80;
		public static readonly IntPtr HTTRANSPARENT = new IntPtr(-1);
		public const uint S_OK = 0;
		public const uint E_NOTIMPL = 0x80004001;

		[StructLayout(LayoutKind.Sequential)]
		public struct CHARRANGE
		{
			public int cpMin;
			public int cpMax;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PARAFORMAT2
		{
			public int cbSize;
			public uint dwMask;
			public short wNumbering;
			public short wReserved;
			public int dxStartIndent;
			public int dxRightIndent;
			public int dxOffset;
			public short wAlignment;
			public short cTabCount;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public int[] rgxTabs;
			public int dySpaceBefore;
			public int dySpaceAfter;
			public int dyLineSpacing;
			public short sStyle;
			public byte bLineSpacingRule;
			public byte bOutlineLevel;
			public short wShadingWeight;
			public short wShadingStyle;
			public short wNumberingStart;
			public short wNumberingStyle;
			public short wNumberingTab;
			public short wBorderSpace;
			public short wBorderWidth;
			public short wBorders;
		}

		/// <summary>The system colour indices the smart panels' colour table reads beside SystemColors.</summary>
		public enum SysColorIndex
		{
			COLOR_GRADIENTACTIVECAPTION = 27,
			COLOR_GRADIENTINACTIVECAPTION = 28
		}

		/// <summary>The colour of a system colour index (the caption gradients' end colours).</summary>
		public static Color GetSysColorEx(SysColorIndex index)
		{
			return index == SysColorIndex.COLOR_GRADIENTINACTIVECAPTION ? SystemColors.GradientInactiveCaption : SystemColors.GradientActiveCaption;
		}

		/// <summary>The signed high word of a message parameter (a wheel delta or a screen y).</summary>
		public static int HiWord(IntPtr value)
		{
			return unchecked((short)((long)value >> 16));
		}

		/// <summary>The signed low word of a message parameter (a screen x).</summary>
		public static int LoWord(IntPtr value)
		{
			return unchecked((short)(long)value);
		}

		/// <summary>The points given, mapped from one window's coordinates to another's (through the two
		/// controls' screen mapping where both windows are this process's controls, as on Mono, which has no
		/// user32 MapWindowPoints).</summary>
		public static Point[] MapWindowPoints(IntPtr from, IntPtr to, Point[] points)
		{
			var mapped = (Point[])points.Clone();
			var source = System.Windows.Forms.Control.FromHandle(from);
			var target = System.Windows.Forms.Control.FromHandle(to);
			if (source != null && target != null)
			{
				for (var i = 0; i < mapped.Length; i++)
					mapped[i] = target.PointToClient(source.PointToScreen(mapped[i]));
				return mapped;
			}
			MapWindowPoints(from, to, mapped, mapped.Length);
			return mapped;
		}

		[DllImport("user32.dll")]
		private static extern int MapWindowPoints(IntPtr hWndFrom, IntPtr hWndTo, [In, Out] Point[] points, int count);

		[DllImport("user32.dll")]
		public static extern short GetKeyState(int virtualKey);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, ref CHARRANGE lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, ref PARAFORMAT2 lParam);

		/// <summary>SendInput's event kinds and the mouse button flags the designer replays (DesignerUtilities.ReSendInput).</summary>
		public const uint INPUT_MOUSE = 0;
		public const uint INPUT_KEYBOARD = 1;
		public const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
		public const uint MOUSEEVENTF_RIGHTDOWN = 0x0008;

		[StructLayout(LayoutKind.Sequential)]
		public struct MOUSEINPUT
		{
			public int dx;
			public int dy;
			public uint mouseData;
			public uint dwFlags;
			public uint time;
			public IntPtr dwExtraInfo;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct KEYBDINPUT
		{
			public ushort wVk;
			public ushort wScan;
			public uint dwFlags;
			public uint time;
			public int dwExtraInfo;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct KEYBDINPUT64
		{
			public ushort wVk;
			public ushort wScan;
			public uint dwFlags;
			public uint time;
			public long dwExtraInfo;
		}

		/// <summary>A SendInput event in a 32-bit process (the union after a 4-byte type).</summary>
		[StructLayout(LayoutKind.Explicit)]
		public struct INPUT
		{
			[FieldOffset(0)] public uint type;
			[FieldOffset(4)] public MOUSEINPUT mi;
			[FieldOffset(4)] public KEYBDINPUT ki;
		}

		/// <summary>A SendInput event in a 64-bit process (the union aligned to 8 bytes).</summary>
		[StructLayout(LayoutKind.Explicit)]
		public struct INPUT64
		{
			[FieldOffset(0)] public uint type;
			[FieldOffset(8)] public MOUSEINPUT mi;
			[FieldOffset(8)] public KEYBDINPUT64 ki;
		}

		public static bool Is64BitProcess()
		{
			return IntPtr.Size == 8;
		}

		[DllImport("user32.dll", SetLastError = true)]
		public static extern uint SendInput(uint nInputs, ref INPUT pInputs, int cbSize);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern uint SendInput(uint nInputs, ref INPUT64 pInputs, int cbSize);

		/// <summary>The common controls version (DesignerUtilities.DisableThemes) and the call that turns a window's visual styles off.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct DLLVERSIONINFO
		{
			public int cbSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformID;
		}

		[DllImport("comctl32.dll")]
		public static extern int DllGetVersion(ref DLLVERSIONINFO pdvi);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		public static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

		[DllImport("kernel32.dll")]
		public static extern int GetUserDefaultLCID();

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern int GetLocaleInfo(int locale, int type, StringBuilder data, int size);
	}
}
