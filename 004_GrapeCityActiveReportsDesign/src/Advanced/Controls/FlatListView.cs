/*
 * A list view that turns on double-buffered painting and, on message 131, clears the WS_HSCROLL
 * bit from its window style before normal handling. Static wrappers choose 32- or 64-bit
 * window-long calls by pointer size.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal partial class FlatListView : ListView
    {
        internal FlatListView()
        {
            // These styles, with AllPaintingInWmPaint and ResizeRedraw, make the control redraw
            // its whole surface on each resize.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 131)
            {
                int currentStyle = GetWindowLong(this.Handle, GWL_STYLE);
                // The style is written back only when the bit is set; the base handler runs in
                // both cases.
                if ((currentStyle & WS_HSCROLL) == WS_HSCROLL)
                {
                    SetWindowLong(this.Handle, GWL_STYLE, (currentStyle & ~WS_HSCROLL));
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
            // IntPtr.Size is 4 in a 32-bit process. The (int)(long) cast keeps only the low 32
            // bits of a 64-bit result.
            if (IntPtr.Size == 4)
                return (int)GetWindowLong32(hWnd, nIndex);
            else
                return (int)(long)GetWindowLongPtr64(hWnd, nIndex);
        }

        public static int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong)
        {
            if (IntPtr.Size == 4)
                return (int)SetWindowLongPtr32(hWnd, nIndex, dwNewLong);
            else
                return (int)(long)SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
        }
    }
}
