/*
 * A details-view, full-row-select list that hides keyboard focus cues. Its constructor sends a
 * change-UI-state message to its own handle, and reading Handle there creates the window first.
 * MakeLong packs the action into the low word and the flag into the high word of that message's
 * wParam.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// ListView that hides its focus cues.
    /// refer https://stackoverflow.com/questions/2011263/disabling-keyboard-cues/2198177
    /// </summary>
    internal class ListViewWithoutFocusCues : ListView
    {
        private const int WM_CHANGEUISTATE = 0x0127;
        private const int UIS_SET = 1;
        private const int UISF_HIDEFOCUS = 0x1;

        public ListViewWithoutFocusCues()
        {
            View = System.Windows.Forms.View.Details;
            FullRowSelect = true;

            // Hide focus cues
            NativeMethods.SendMessage(Handle, WM_CHANGEUISTATE, MakeLong(UIS_SET, UISF_HIDEFOCUS), IntPtr.Zero);
        }

        private IntPtr MakeLong(int wLow, int wHigh)
        {
            short low = IntLoWord(wLow);
            short high = IntLoWord(wHigh);
            // The high word is shifted up by multiplying by 65536. With UIS_SET and UISF_HIDEFOCUS
            // both 1, this gives 65536 + 1 = 0x10001.
            int product = (65536) * (int)high;
            return (IntPtr)(low | product);
        }

        /// <summary>
        /// low-order word
        /// </summary>
        private short IntLoWord(int word)
        {
            return (short)(word & 0x7FFF);
        }
    }
}
