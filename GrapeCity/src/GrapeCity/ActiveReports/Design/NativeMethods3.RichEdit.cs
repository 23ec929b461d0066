using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The rich edit structures and message calls that UnicodeRichTextBox uses to read its text and text length in
	/// UTF-16 (written for the build: declared in no file of the tree; the layouts of the Windows headers, GETTEXTEX and
	/// GETTEXTLENGTHEX; its selection uses the page designer's NativeMethods.CHARRANGE). The calls work on Windows only.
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

		[DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
		internal static extern int SendMessage(IntPtr hWnd, int msg, ref GetTextExInfo wParam, StringBuilder lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
		internal static extern int SendMessage(IntPtr hWnd, int msg, ref GetTextLengthExInfo wParam, int lParam);
	}
}
