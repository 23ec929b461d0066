/*
 * Declares one sink for WinForms user input. Click and double-click arrive as plain EventArgs,
 * mouse actions as MouseEventArgs, and keys as key event arguments.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	internal interface IUserInputConsumer
	{
		void ConsumeClick(EventArgs a);
		void ConsumeDoubleClick(EventArgs a);
		void ConsumeMouseMove(MouseEventArgs a);
		void ConsumeMouseUp(MouseEventArgs a);
		void ConsumeMouseDown(MouseEventArgs a);
		void ConsumeKeyDown(KeyEventArgs a);
		void ConsumeKeyUp(KeyEventArgs a);
		void ConsumeKeyPress(KeyPressEventArgs a);
	}
}
