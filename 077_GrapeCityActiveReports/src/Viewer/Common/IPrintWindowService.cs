using System;

namespace GrapeCity.ActiveReports.Viewer.Common
{
	/// <summary>
	/// A service that is used by ViewerControl to open print setup dialog in owner context.
	/// </summary>
	internal interface IPrintWindowService
	{
		/// <summary>
		/// Sets owner handle for modal dialog window.
		/// </summary>
		/// <param name="owner"></param>
		void SetOwnerPrintDialog(IntPtr owner);

		/// <summary>
		/// Indicates if dialog should be TopMost.
		/// </summary>
		bool TopMost { get; }
	}
}
