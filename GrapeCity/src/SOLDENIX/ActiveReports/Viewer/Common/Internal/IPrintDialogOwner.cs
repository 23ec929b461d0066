/*
 * Accepts a window handle to own the print dialog and reports whether it is topmost.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    using System;

    internal interface IPrintDialogOwner
    {
        void SetOwnerPrintDialog(IntPtr owner);
        bool TopMost { get; }
    }
}
