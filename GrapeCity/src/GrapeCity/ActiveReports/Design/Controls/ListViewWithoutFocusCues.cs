/*
 * A ListView set to details view with full-row selection. Its constructor reads Handle, which
 * creates the native window, and sends it WM_CHANGEUISTATE.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ListViewWithoutFocusCues : ListView
	{
		public ListViewWithoutFocusCues()
		{
			View = View.Details;
			FullRowSelect = true;

			// WM_CHANGEUISTATE
			NativeMethods.SendMessage(Handle, 0x127, MakeLong(1, 1), IntPtr.Zero);
		}
		/// <summary>
		/// Each part is masked to 15 bits and the high part is shifted up 16 bits, so MakeLong(1,
		/// 1) gives 65537 (0x10001).
		/// </summary>
		private IntPtr MakeLong(int lowPart, int highPart)
		{
			short lowOrder = IntLoWord(lowPart);
			short highOrder = IntLoWord(highPart);
			int word = 65536 * (int)(highOrder);
			return (IntPtr)(lowOrder | word);
		}

		private short IntLoWord(int word)
		{
			return (short)(word & short.MaxValue);
		}
	}  
}
