using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    /// <summary>
    /// The window-style calls FlatListView makes to hide its horizontal scrollbar (written for the build: the
    /// declarations its other piece holds are in no version of the tree).
    /// </summary>
    internal partial class FlatListView
    {
        private const int GWL_STYLE = -16;
        private const int WS_HSCROLL = 0x00100000;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLongPtr32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, long dwNewLong);
    }
}
