/*
 * Declares the Win32 imports used by the OLE Insert Object dialog. The ole32 calls map files and
 * ProgIDs to class ids and back, the oledlg call runs the dialog itself, and the user32 calls find
 * a window's parent and move the window.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;


namespace GrapeCity.ActiveReports.Design.Win.Internal { 
	
	
	internal sealed class NativeMethods2
	{

		/// <summary>
		/// Returns an HRESULT. Zero means success, and classid then holds the class tied to the
		/// file.
		/// </summary>
		[DllImport("ole32.dll", CharSet=CharSet.Unicode)]
		public static extern int GetClassFile(
		[MarshalAs(UnmanagedType.LPWStr)] string filePathAndName,
		out Guid classid);

		[DllImport("ole32.dll", CharSet=CharSet.Unicode)]
		public static extern int CLSIDFromProgID(
		[MarshalAs(UnmanagedType.LPWStr)] string progId,
		out Guid clsid);

		[DllImport("ole32.dll", CharSet = CharSet.Unicode)]
		public static extern int ProgIDFromCLSID([In] ref Guid clsidId,
		[Out, MarshalAs(UnmanagedType.LPWStr)] out string lpszProgID);

		
		[DllImport("oledlg.dll", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int OleUIInsertObject( [In, Out] ref OleConstants.OleInsertObjectParams lpOleUIInsertObject);

		[DllImport("user32.dll", ExactSpelling=true, CharSet=CharSet.Auto)]
		public static extern IntPtr GetParent(IntPtr hWnd);

		/// <summary>
		/// HandleRef keeps the wrapping object reachable for the duration of the native call.
		/// </summary>
		[DllImport("user32.dll", ExactSpelling=true, CharSet=CharSet.Auto)]
		public static extern bool SetWindowPos(HandleRef hWnd, HandleRef hWndInsertAfter, int x, int y, int cx, int cy, int flags);
	}//NativeMethods2
}
