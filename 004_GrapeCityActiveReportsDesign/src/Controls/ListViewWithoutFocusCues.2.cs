/*
 * A list view in List mode with full-row selection that sends WM_UPDATEUISTATE to itself when it
 * is constructed, setting the hide-focus flag so that no focus rectangle is drawn.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// Encapsulate the implementation of hide selected/unselect focus rectangle on a listview.
    /// </summary>
    internal class ListViewWithoutFocusCues : ListView
    {
        private const int WM_UPDATEUISTATE = 0x127;
        private const int UIS_SET = 1;
        private const int UISF_HIDEFOCUS = 1;

        public ListViewWithoutFocusCues()
        {
            base.View = View.List;
            base.FullRowSelect = true;
            // Reading Handle forces the native window to be created here.
            NativeMethods.SendMessage(this.Handle, WM_UPDATEUISTATE,
                            MakeLong(UIS_SET, UISF_HIDEFOCUS), IntPtr.Zero);
        }

        private static IntPtr MakeLong(int low, int high)
        {
            short loWord = IntLoWord(low);
            short hiWord = IntLoWord(high);
            // For example, MakeLong(1, 1) gives 1 * 0x10000 = 0x10000, which OR 1 makes 0x10001:
            // UIS_SET in the low word and UISF_HIDEFOCUS in the high word.
            int word = 0x10000 * hiWord;
            return (IntPtr)(loWord | word);
        }

        /// <summary>
        /// Low 15 bit of an integer.
        /// </summary>
        private static short IntLoWord(int a)
        {
            return (short)(a & 0x7fff);
        }
    }
}
