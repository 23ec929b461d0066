using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The rich edit character format structures and the message call that the section designer's in-place rich text
	/// editor (RichTextDesignTime) uses to read whether bold, italic or underline runs through the whole selection
	/// (written for the build: declared in no file of the tree; the layouts of the Windows headers, CHARFORMATA and
	/// CHARFORMAT2W). The call works on Windows only.
	/// </summary>
	internal static partial class NativeMethods3
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		internal sealed class CharFormat
		{
			public int cbSize = Marshal.SizeOf(typeof(CharFormat));
			public int dwMask;
			public int dwEffects;
			public int yHeight;
			public int yOffset;
			public int crTextColor;
			public byte bCharSet;
			public byte bPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] szFaceName = new byte[32];
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal sealed class CharFormat2
		{
			public int cbSize = Marshal.SizeOf(typeof(CharFormat2));
			public int dwMask;
			public int dwEffects;
			public int yHeight;
			public int yOffset;
			public int crTextColor;
			public byte bCharSet;
			public byte bPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szFaceName = string.Empty;
			public short wWeight;
			public short sSpacing;
			public int crBackColor;
			public int lcid;
			public int dwReserved;
			public short sStyle;
			public short wKerning;
			public byte bUnderlineType;
			public byte bAnimation;
			public byte bRevAuthor;
			public byte bReserved1;
		}

		[DllImport("user32.dll", EntryPoint = "SendMessageA", CharSet = CharSet.Ansi)]
		internal static extern int SendMessage(HandleRef hWnd, int msg, int wParam, [In, Out] CharFormat lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
		internal static extern int SendMessage(HandleRef hWnd, int msg, int wParam, [In, Out] CharFormat2 lParam);
	}
}
