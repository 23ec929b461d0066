namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The Windows messages that the designer's forms and surfaces handle in WndProc (the values of the Win32 WM_ constants).
	/// </summary>
	internal enum WindowMessage
	{
		CREATE = 0x0001,
		SIZE = 0x0005,
		PAINT = 0x000F,
		ACTIVATEAPP = 0x001C,
		GETMINMAXINFO = 0x0024,
		WINDOWPOSCHANGING = 0x0046,
		WINDOWPOSCHANGED = 0x0047,
		CONTEXTMENU = 0x007B,
		NCCALCSIZE = 0x0083,
		NCHITTEST = 0x0084,
		NCACTIVATE = 0x0086,
		NCLBUTTONDBLCLK = 0x00A3,
		KEYFIRST = 0x0100,
		KEYUP = 0x0101,
		CHAR = 0x0102,
		SYSKEYDOWN = 0x0104,
		MOUSEFIRST = 0x0200,
		LBUTTONDOWN = 0x0201,
		RBUTTONDOWN = 0x0204,
		MBUTTONDOWN = 0x0207,
		MOUSEWHEEL = 0x020A,
		SIZING = 0x0214,
		ENTERSIZEMOVE = 0x0231,
		EXITSIZEMOVE = 0x0232,
		USER = 0x0400,
		/// <summary>The form's own message (WM_USER + 2) that it posts itself after a non-client activation, to take the focus.</summary>
		NCACTIVATERECVD = USER + 2,
	}
}
