using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal static partial class NativeMethods
    {
        /// <summary>ShowWindow's command that shows a window in its current size and position without activating it.</summary>
        internal const int SW_SHOWNOACTIVATE = 4;

        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Where a tab control hit test landed (the Win32 TCHT_ values).</summary>
        [Flags]
        public enum TCHITTESTFLAGS
        {
            TCHT_NOWHERE = 1,
            TCHT_ONITEMICON = 2,
            TCHT_ONITEMLABEL = 4,
            TCHT_ONITEM = TCHT_ONITEMICON | TCHT_ONITEMLABEL
        }

        public partial struct TCHITTESTINFO
        {
            public Point pt;
            public TCHITTESTFLAGS flags;

            public TCHITTESTINFO(Point pt)
            {
                this.pt = pt;
                // The flags start as TCHT_ONITEM for every hit-test made from a point.
                flags = TCHITTESTFLAGS.TCHT_ONITEM;
            }
        }
    }
}
