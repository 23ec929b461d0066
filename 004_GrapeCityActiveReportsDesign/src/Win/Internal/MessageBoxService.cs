/*
 * Shows a standard WinForms message box with the given owner, text, caption, buttons and icon; the
 * button the user picks is not returned.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class MessageBoxService : IMessageBoxService
	{
		public void Show(IWin32Window owner, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
#pragma warning disable DCFA0010 // IDisposable objects should be disposed of before they go out of scope
			MessageBox.Show(owner, message, caption, buttons, icon);
#pragma warning restore DCFA0010 // IDisposable objects should be disposed of before they go out of scope
		}
	}
}
