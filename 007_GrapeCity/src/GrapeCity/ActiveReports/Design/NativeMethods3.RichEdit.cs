using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The rich edit structures and message calls that UnicodeRichTextBox uses to read its text, text length and
	/// selection in UTF-16 (written for the build: declared in no file of the tree; the layouts of the Windows headers,
	/// GETTEXTEX, GETTEXTLENGTHEX and CHARRANGE). The calls work on Windows only.
	/// </summary>
	internal static partial class NativeMethods3
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct GetTextExInfo
		{
			public int cb;
			public int flags;
			public int codepage;
			public IntPtr lpDefaultChar;
			public IntPtr lpUsedDefChar;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct GetTextLengthExInfo
		{
			public int flags;
			public int codepage;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct CharRange
		{
			public int cpMin;
			public int cpMax;
		}

		[DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
		internal static extern int SendMessage(IntPtr hWnd, int msg, ref GetTextExInfo wParam, StringBuilder lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
		internal static extern int SendMessage(IntPtr hWnd, int msg, ref GetTextLengthExInfo wParam, int lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
		internal static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref CharRange lParam);
	}
}
