namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using System;
	using System.Drawing.Printing;
	using System.Runtime.InteropServices;
	using System.Text;

	/// <summary>
	/// The Windows calls of the viewer's print dialog (user32, comdlg32, winspool): the PRINTDLG structure the dialog
	/// fills, and the window calls its hook makes on the dialog's controls. Written from CustomPrintDialog's and
	/// PrintDialogState's calls; off Windows the libraries are missing and the calls throw DllNotFoundException.
	/// </summary>
	internal static class NativeMethods
	{
		internal static readonly HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

		internal delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>The PRINTDLG fields the dialog's settings read and write.</summary>
		internal interface IPrintDlgSettings
		{
			IntPtr Owner { get; set; }
			IntPtr DevMode { get; set; }
			IntPtr DevNames { get; set; }
			int Flags { get; set; }
			short FromPage { get; set; }
			short ToPage { get; set; }
			short MinPage { get; set; }
			short MaxPage { get; set; }
			short Copies { get; set; }
			WndProc PrintHook { get; set; }
		}

		internal enum ShowWindowCommands
		{
			Hide = 0,
			Show = 5
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct NativeRect
		{
			public int left, top, right, bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct NativePoint
		{
			public int x, y;
		}

		/// <summary>PRINTDLG as a 64-bit process lays it out (natural alignment).</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private sealed class PrintDlg64 : IPrintDlgSettings
		{
			public int lStructSize = Marshal.SizeOf(typeof(PrintDlg64));
			public IntPtr hwndOwner, hDevMode, hDevNames, hDC;
			public int flags;
			public short nFromPage, nToPage, nMinPage, nMaxPage, nCopies;
			public IntPtr hInstance, lCustData;
			public WndProc lpfnPrintHook, lpfnSetupHook;
			public string lpPrintTemplateName, lpSetupTemplateName;
			public IntPtr hPrintTemplate, hSetupTemplate;

			public IntPtr Owner { get => hwndOwner; set => hwndOwner = value; }
			public IntPtr DevMode { get => hDevMode; set => hDevMode = value; }
			public IntPtr DevNames { get => hDevNames; set => hDevNames = value; }
			public int Flags { get => flags; set => flags = value; }
			public short FromPage { get => nFromPage; set => nFromPage = value; }
			public short ToPage { get => nToPage; set => nToPage = value; }
			public short MinPage { get => nMinPage; set => nMinPage = value; }
			public short MaxPage { get => nMaxPage; set => nMaxPage = value; }
			public short Copies { get => nCopies; set => nCopies = value; }
			public WndProc PrintHook { get => lpfnPrintHook; set => lpfnPrintHook = value; }
		}

		/// <summary>PRINTDLG as a 32-bit process lays it out (packed on 1 byte).</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 1)]
		private sealed class PrintDlg32 : IPrintDlgSettings
		{
			public int lStructSize = Marshal.SizeOf(typeof(PrintDlg32));
			public IntPtr hwndOwner, hDevMode, hDevNames, hDC;
			public int flags;
			public short nFromPage, nToPage, nMinPage, nMaxPage, nCopies;
			public IntPtr hInstance, lCustData;
			public WndProc lpfnPrintHook, lpfnSetupHook;
			public string lpPrintTemplateName, lpSetupTemplateName;
			public IntPtr hPrintTemplate, hSetupTemplate;

			public IntPtr Owner { get => hwndOwner; set => hwndOwner = value; }
			public IntPtr DevMode { get => hDevMode; set => hDevMode = value; }
			public IntPtr DevNames { get => hDevNames; set => hDevNames = value; }
			public int Flags { get => flags; set => flags = value; }
			public short FromPage { get => nFromPage; set => nFromPage = value; }
			public short ToPage { get => nToPage; set => nToPage = value; }
			public short MinPage { get => nMinPage; set => nMinPage = value; }
			public short MaxPage { get => nMaxPage; set => nMaxPage = value; }
			public short Copies { get => nCopies; set => nCopies = value; }
			public WndProc PrintHook { get => lpfnPrintHook; set => lpfnPrintHook = value; }
		}

		internal static IPrintDlgSettings CreatePrintDlgSettings()
			=> IntPtr.Size == 8 ? (IPrintDlgSettings)new PrintDlg64() : new PrintDlg32();

		internal static bool PrintDlg(IPrintDlgSettings settings)
			=> settings is PrintDlg64 dlg64 ? PrintDlg64Native(dlg64) : PrintDlg32Native((PrintDlg32)settings);

		[DllImport("comdlg32.dll", EntryPoint = "PrintDlg", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool PrintDlg64Native([In, Out] PrintDlg64 lppd);

		[DllImport("comdlg32.dll", EntryPoint = "PrintDlg", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool PrintDlg32Native([In, Out] PrintDlg32 lppd);

		/// <summary>
		/// Opens the printer driver's own properties dialog on the settings' DEVMODE; what the user confirms there
		/// goes back into the settings and their default page settings.
		/// </summary>
		internal static void OpenPrinterPropertiesDialog(IntPtr hwndOwner, PrinterSettings settings, IntPtr printDlg)
		{
			const int DM_OUT_BUFFER = 2, DM_IN_PROMPT = 4, DM_IN_BUFFER = 8, IDOK = 1;
			IntPtr hDevMode = settings.GetHdevmode(settings.DefaultPageSettings);
			try
			{
				IntPtr devMode = GlobalLock(hDevMode);
				int result = DocumentProperties(hwndOwner, IntPtr.Zero, settings.PrinterName, devMode, devMode, DM_IN_BUFFER | DM_IN_PROMPT | DM_OUT_BUFFER);
				GlobalUnlock(hDevMode);
				if (result == IDOK)
				{
					settings.SetHdevmode(hDevMode);
					settings.DefaultPageSettings.SetHdevmode(hDevMode);
				}
			}
			finally
			{
				GlobalFree(hDevMode);
			}
		}

		internal static int HiWord(uint value) => (int)((value >> 16) & 0xFFFF);

		internal static uint GetDlgItemInt(IntPtr hDlg, int nIDDlgItem, bool translated, bool signed)
			=> GetDlgItemInt(hDlg, nIDDlgItem, IntPtr.Zero, signed);

		[DllImport("user32.dll")]
		private static extern uint GetDlgItemInt(IntPtr hDlg, int nIDDlgItem, IntPtr lpTranslated, bool bSigned);

		[DllImport("user32.dll")]
		internal static extern bool SetDlgItemInt(IntPtr hDlg, int nIDDlgItem, uint uValue, bool bSigned);

		[DllImport("user32.dll")]
		internal static extern uint IsDlgButtonChecked(IntPtr hDlg, int nIDButton);

		[DllImport("user32.dll")]
		internal static extern bool CheckDlgButton(IntPtr hDlg, int nIDButton, uint uCheck);

		[DllImport("user32.dll")]
		internal static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

		[DllImport("user32.dll")]
		internal static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

		[DllImport("user32.dll")]
		internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("user32.dll")]
		internal static extern bool GetWindowRect(IntPtr hWnd, ref NativeRect lpRect);

		[DllImport("user32.dll")]
		internal static extern bool ScreenToClient(IntPtr hWnd, ref NativePoint lpPoint);

		[DllImport("user32.dll")]
		internal static extern bool SetWindowPos(HandleRef hWnd, HandleRef hWndInsertAfter, int x, int y, int cx, int cy, int flags);

		[DllImport("user32.dll")]
		internal static extern bool PostMessage(HandleRef hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		internal static extern IntPtr SetFocus(HandleRef hWnd);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetWindowTextLength(IntPtr hWnd);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		[DllImport("winspool.drv", CharSet = CharSet.Auto)]
		private static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32.dll")]
		private static extern bool GlobalUnlock(IntPtr hMem);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GlobalFree(IntPtr hMem);
	}
}
