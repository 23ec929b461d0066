/*
 * Accepts a native window handle as the print dialog's owner and reports whether the owner is
 * topmost.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal interface IPrintDialogOwner
	{
		void SetOwnerPrintDialog(IntPtr owner);
		bool TopMost { get; }
	}
}
