/*
 * A ListView that hides its horizontal scroll bar by clearing the scroll-bar style bit whenever it
 * receives window message 131. It clears the bit before the base ListView handles that message.
 * The static GetWindowLong and SetWindowLong wrappers choose the 32-bit or pointer-sized user32
 * entry point from IntPtr.Size. The constructor turns on double buffering and a full repaint on
 * resize.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    internal class HScrollHiddenListView : ListView
    {
        private const int GWL_STYLE = -16;
        private const int WS_HSCROLL = 0x100000;

        /// <summary>
        /// These two import pairs map to different user32 exports, and callers should use the
        /// GetWindowLong and SetWindowLong wrappers below rather than pick one directly.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowLong32(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLongPtr32(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, int dwNewLong);

        internal HScrollHiddenListView()
        {
            this.SetStyle(
                ControlStyles.ResizeRedraw |
                ControlStyles.DoubleBuffer |
                ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override void WndProc(ref Message m)
        {
            // The style is changed before base.WndProc runs, so the base handling of this message
            // already sees the window without the horizontal bar.
            if (m.Msg == 131)
            {
                var style = GetWindowLong(this.Handle, GWL_STYLE);
                // The style is written back only when the bit is set, which avoids a SetWindowLong
                // call on every such message.
                if ((style & WS_HSCROLL) == WS_HSCROLL)
                {
                    SetWindowLong(this.Handle, GWL_STYLE, style & ~WS_HSCROLL);
                }
                base.WndProc(ref m);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        public static int GetWindowLong(IntPtr hWnd, int nIndex)
        {
            // An IntPtr.Size of 4 means a 32-bit process, where only the non-Ptr entry point is
            // used.
            if (IntPtr.Size == 4)
            {
                return (int)GetWindowLong32(hWnd, nIndex);
            }
            // The pointer-sized result is cast through long and then truncated to int, which keeps
            // the low 32 bits where the style flags live.
            return (int)(long)GetWindowLongPtr64(hWnd, nIndex);
        }

        public static int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong)
        {
            if (IntPtr.Size == 4)
            {
                return (int)SetWindowLongPtr32(hWnd, nIndex, dwNewLong);
            }
            return (int)(long)SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
        }
    }
}
